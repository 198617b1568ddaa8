// Framework: the running application (the game's app class derives from it); screen, orientation and UI-thread queue, device parts stand-ins.
using System;
using System.Collections.Generic;
using System.Threading;
using kairo.unity.form;

namespace kairo.unity.ui
{
	public class IApplication
	{
		public delegate object UIMethod();

		// The design width the game lays out for; a scale ratio of 100 means this many pixels.
		private const int BASE_WIDTH = 240;

		private static IApplication current_;

		private int width_ = 240;
		private int height_ = 400;
		// Quarter turns 0..3 the screen is locked to.
		private int orientation_;
		private readonly Queue<Action> uiQueue_ = new Queue<Action>();

		/// <summary>The newest application made is the current one.</summary>
		public IApplication()
		{
			current_ = this;
		}

		public static IApplication GetCurrentApp()
		{
			return current_;
		}

		public virtual FormManagerBase GetFormManager()
		{
			return FormManagerBase.GetCurrent();
		}

		/// <summary>Sets the screen size in pixels (host).</summary>
		public void SetSize(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}

		/// <summary>Pixels per 100 design pixels across the short side of the screen.</summary>
		public float GetScaleRatio(bool pad)
		{
			return Math.Min(width_, height_) * 100f / BASE_WIDTH;
		}

		/// <summary>{width, height} of the design view that fills the screen width.</summary>
		public int[] GetViewport()
		{
			int w = Math.Min(width_, height_);
			int h = Math.Max(width_, height_);
			return new int[] { BASE_WIDTH, h * BASE_WIDTH / w };
		}

		/// <summary>True when the device's natural orientation is landscape.</summary>
		public bool IsSide()
		{
			return false;
		}

		public int GetOrientation()
		{
			return orientation_;
		}

		/// <summary>Locks the screen to a quarter-turn orientation 0..3, or -1 to follow the sensor.</summary>
		public void SetOrientation(int orientation)
		{
			if (orientation >= 0)
			{
				orientation_ = orientation % 4;
			}
		}

		/// <summary>Back to following the sensor (the stand-in device has none: the screen stays as it is).</summary>
		public void ResetOrientation()
		{
		}

		/// <summary>Whether the app has the focus (the stand-in device never takes it away).</summary>
		public bool Focus()
		{
			return true;
		}

		public string GetPackageName()
		{
			return "app.example.island";
		}

		/// <summary>Runs the action now (wait) or on the next frame.</summary>
		public object RunOnUiThread(ThreadStart action, bool wait)
		{
			if (wait)
			{
				action();
				return null;
			}
			lock (uiQueue_)
			{
				uiQueue_.Enqueue(() => action());
			}
			return null;
		}

		/// <summary>Runs the method now and returns its result (wait), or on the next frame and returns null.</summary>
		public object RunOnUiThread(UIMethod method, bool wait)
		{
			if (wait)
			{
				return method();
			}
			lock (uiQueue_)
			{
				uiQueue_.Enqueue(() => method());
			}
			return null;
		}

		/// <summary>Runs the actions queued for this frame (the frame loop calls it).</summary>
		public void RunQueuedUi()
		{
			while (true)
			{
				Action a;
				lock (uiQueue_)
				{
					if (uiQueue_.Count == 0)
					{
						return;
					}
					a = uiQueue_.Dequeue();
				}
				a();
			}
		}
	}
}
