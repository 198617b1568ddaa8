// Framework: a surface (a layer of the canvas) with its touch areas, hit-testing and gesture tracking.
using System;
using System.Collections.Generic;
using kairo.unity.ui;

namespace kairo.unity.surface
{
	public class SurfaceBase
	{
		// Moves shorter than this (surface pixels) still count as a tap.
		private const int TAP_SLOP = 4;

		protected float x_;
		protected float y_;
		protected int width_;
		protected int height_;
		// Percent: 100 draws one surface pixel as one canvas pixel.
		protected float scaleRatio_ = 100f;

		// Touch areas registered since the last frame began drawing, in order.
		protected readonly List<TouchComponent> components_ = new List<TouchComponent>();

		// The latest touch point (surface pixels).
		public int lastTouchX;
		public int lastTouchY;

		private bool touching_;
		private TouchComponent firstComponent_;
		private int downX_;
		private int downY_;

		public SurfaceBase()
		{
		}

		// ---- placement ----

		public float GetX()
		{
			return x_;
		}

		public float GetY()
		{
			return y_;
		}

		public void SetLocation(float x, float y)
		{
			x_ = x;
			y_ = y;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		public void SetSize(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public void SetHeight(int height)
		{
			height_ = height;
		}

		public float GetScaleRatio()
		{
			return scaleRatio_;
		}

		public void SetScaleRatio(float ratio)
		{
			scaleRatio_ = ratio > 0 ? ratio : 100f;
		}

		/// <summary>Canvas x to surface x.</summary>
		public float ToSurfaceX(float canvasX)
		{
			return (canvasX - x_) * 100f / scaleRatio_;
		}

		public float ToSurfaceY(float canvasY)
		{
			return (canvasY - y_) * 100f / scaleRatio_;
		}

		// ---- touch areas ----

		/// <summary>Registers a touch area (surface pixels) for this frame.</summary>
		public TouchComponent AddComponent(int id, float x, float y, float width, float height, int value, TouchOption option)
		{
			TouchComponent c = new TouchComponent(this, id, x, y, width, height, value, option);
			components_.Add(c);
			return c;
		}

		/// <summary>Registers a touch area given in g's coordinates (its origin applied).</summary>
		public TouchComponent AddComponent(Graphics g, int id, float x, float y, float width, float height, int value, TouchOption option)
		{
			return AddComponent(id, g.GetOriginX() + x, g.GetOriginY() + y, width, height, value, option);
		}

		/// <summary>Registers the box of a sprite-set frame drawn at (x, y) in g's coordinates.</summary>
		public TouchComponent AddComponent(Graphics g, int id, float x, float y, Seb seb, int frame, int value, TouchOption option)
		{
			int[] rc = seb.GetBoundingRect();
			int[] part = seb.GetSprite(frame, 0);
			return AddComponent(g, id, x + part[6], y + part[7], Math.Max(1, part[4]), Math.Max(1, part[5] > 0 ? part[5] : rc[3]), value, option);
		}

		/// <summary>Registers the whole surface as one touch area.</summary>
		public TouchComponent AddComponent(int id, int value, TouchOption option)
		{
			return AddComponent(id, 0, 0, width_ * 100f / scaleRatio_, height_ * 100f / scaleRatio_, value, option);
		}

		public void ClearComponents()
		{
			components_.Clear();
		}

		/// <summary>The area registered with id and value this frame, or null.</summary>
		public TouchComponent GetComponent(int id, int value)
		{
			for (int i = components_.Count - 1; i >= 0; i--)
			{
				if (components_[i].id == id && components_[i].value == value)
				{
					return components_[i];
				}
			}
			return null;
		}

		/// <summary>The area at the surface point (the one registered last wins), or null.</summary>
		public TouchComponent GetComponentAt(float x, float y)
		{
			for (int i = components_.Count - 1; i >= 0; i--)
			{
				if (components_[i].Contains(x, y))
				{
					return components_[i];
				}
			}
			return null;
		}

		/// <summary>True while a finger is down on this surface.</summary>
		public bool IsTouch()
		{
			return touching_;
		}

		/// <summary>True while a gesture is going on that began on an area with this id.</summary>
		public bool CheckFirstTouch(int id)
		{
			return touching_ && firstComponent_ != null && firstComponent_.id == id;
		}

		// ---- gestures (the surface manager feeds canvas pixels) ----

		/// <summary>A finger goes down: true if it landed on one of this surface's areas.</summary>
		public bool TouchDown(float canvasX, float canvasY)
		{
			int sx = (int)Math.Floor(ToSurfaceX(canvasX));
			int sy = (int)Math.Floor(ToSurfaceY(canvasY));
			TouchComponent c = GetComponentAt(sx, sy);
			if (c == null)
			{
				return false;
			}
			touching_ = true;
			firstComponent_ = c;
			downX_ = lastTouchX = sx;
			downY_ = lastTouchY = sy;
			OnTouch(new TouchEvent(TouchEvent.TYPE_DOWN, sx, sy, 0, 0, c));
			return true;
		}

		/// <summary>The finger lifts: a tap if it hardly moved, then the release.</summary>
		public void TouchUp(float canvasX, float canvasY)
		{
			if (!touching_)
			{
				return;
			}
			int sx = (int)Math.Floor(ToSurfaceX(canvasX));
			int sy = (int)Math.Floor(ToSurfaceY(canvasY));
			int dx = sx - lastTouchX;
			int dy = sy - lastTouchY;
			lastTouchX = sx;
			lastTouchY = sy;
			TouchComponent c = firstComponent_;
			if (Math.Abs(sx - downX_) < TAP_SLOP && Math.Abs(sy - downY_) < TAP_SLOP)
			{
				OnTouch(new TouchEvent(TouchEvent.TYPE_TAP, sx, sy, 0, 0, c));
			}
			touching_ = false;
			OnTouch(new TouchEvent(TouchEvent.TYPE_UP, sx, sy, dx, dy, c));
			firstComponent_ = null;
		}

		/// <summary>
		/// A touch event on one of this surface's areas. Subclasses give areas their meaning
		/// (a plain surface has none).
		/// </summary>
		protected virtual void OnTouch(TouchEvent e)
		{
		}

		/// <summary>Paints the surface itself (a plain surface has nothing of its own).</summary>
		public virtual void Draw(Graphics g)
		{
		}

		/// <summary>Outlines this frame's touch areas.</summary>
		public virtual void DrawComponents(Graphics g)
		{
			foreach (TouchComponent c in components_)
			{
				g.DrawRect(c.x, c.y, c.width, c.height);
			}
		}
	}
}
