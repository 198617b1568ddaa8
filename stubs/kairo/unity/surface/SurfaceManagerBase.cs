// Framework: the canvas's surfaces in drawing order; lays them out, draws them and routes touches to them.
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	public class SurfaceManagerBase
	{
		// Drawn in order; the last is on top and is hit-tested first.
		public List<SurfaceBase> surfaceList_ = new List<SurfaceBase>();

		private int layoutWidth_ = -1;
		private int layoutHeight_ = -1;
		private int layoutOrientation_ = -1;
		// The surface the current gesture went down on.
		private SurfaceBase captured_;

		public SurfaceManagerBase()
		{
		}

		/// <summary>Lays the surfaces out again when forced, the first time, or when the canvas size or orientation changed.</summary>
		public virtual void CheckScreenRotation(bool force)
		{
			Canvas canvas = Canvas.GetInstance();
			IApplication app = IApplication.GetCurrentApp();
			int w = canvas.GetWidth2();
			int h = canvas.GetHeight2();
			int o = app != null ? app.GetOrientation() : 0;
			if (!force && w == layoutWidth_ && h == layoutHeight_ && o == layoutOrientation_)
			{
				return;
			}
			AdjustSurfaceLayout();
			// Read again: the layout may change the canvas (fullscreen).
			layoutWidth_ = canvas.GetWidth2();
			layoutHeight_ = canvas.GetHeight2();
			layoutOrientation_ = o;
		}

		/// <summary>Places the surfaces: by default each covers the whole canvas.</summary>
		public virtual void AdjustSurfaceLayout()
		{
			Canvas canvas = Canvas.GetInstance();
			foreach (SurfaceBase s in surfaceList_)
			{
				s.SetLocation(0, 0);
				s.SetSize(canvas.GetWidth2(), canvas.GetHeight2());
			}
		}

		/// <summary>Drops every surface's touch areas (a frame's drawing registers them anew).</summary>
		public void ClearComponents()
		{
			foreach (SurfaceBase s in surfaceList_)
			{
				s.ClearComponents();
			}
		}

		/// <summary>Draws the surfaces in order, then their touch areas.</summary>
		public virtual void Draw(Graphics g)
		{
			foreach (SurfaceBase s in surfaceList_)
			{
				s.Draw(g);
			}
			DrawComponents(g);
		}

		public virtual void DrawComponents(Graphics g)
		{
			foreach (SurfaceBase s in surfaceList_)
			{
				s.DrawComponents(g);
			}
		}

		/// <summary>A finger down at canvas (x, y): the topmost surface with an area there takes the gesture.</summary>
		public void TouchDown(float x, float y)
		{
			captured_ = null;
			for (int i = surfaceList_.Count - 1; i >= 0; i--)
			{
				SurfaceBase s = surfaceList_[i];
				if (s.TouchDown(x, y))
				{
					captured_ = s;
					return;
				}
			}
		}

		public void TouchUp(float x, float y)
		{
			if (captured_ != null)
			{
				SurfaceBase s = captured_;
				captured_ = null;
				s.TouchUp(x, y);
			}
		}
	}
}
