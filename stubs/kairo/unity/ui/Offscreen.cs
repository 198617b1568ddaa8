// Stand-in for the renderer's offscreen buffer: a blank image whose render methods run when it is drawn.
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Offscreen
	{
		public delegate bool RenderMethod(Graphics g, Offscreen offscreen);

		public delegate void GetLayoutMethod(out int width, out int height, out Image.Format format, out Image.Filter filter);

		private static readonly List<Offscreen> live_ = new List<Offscreen>();

		private RenderMethod dynamicRender_;
		private RenderMethod staticRender_;
		private GetLayoutMethod layout_;
		private readonly int mode_;
		private readonly int buffers_;
		private Image image_;
		private Image.Format format_;
		private Image.Filter filter_;
		private bool staticDone_;
		private int renderedFrame_ = -1;
		private bool disposed_;

		private Offscreen(RenderMethod dynamicRender, RenderMethod staticRender, GetLayoutMethod layout, int mode, int buffers)
		{
			dynamicRender_ = dynamicRender;
			staticRender_ = staticRender;
			layout_ = layout;
			mode_ = mode;
			buffers_ = buffers;
			Layout();
		}

		/// <summary>
		/// Makes a buffer sized by layout. staticRender (may be null) paints once, dynamicRender
		/// each frame the buffer is drawn; a dynamic render that returns false keeps the old picture.
		/// </summary>
		public static Offscreen CreateOffscreen(RenderMethod dynamicRender, RenderMethod staticRender, GetLayoutMethod layout, int mode, int buffers)
		{
			Offscreen o = new Offscreen(dynamicRender, staticRender, layout, mode, buffers);
			lock (live_)
			{
				live_.Add(o);
			}
			return o;
		}

		/// <summary>Asks every live buffer to repaint its static layer the next time it is drawn.</summary>
		public static void InvalidateAll()
		{
			lock (live_)
			{
				foreach (Offscreen o in live_)
				{
					o.staticDone_ = false;
				}
			}
		}

		private void Layout()
		{
			int w = 1;
			int h = 1;
			format_ = Image.Format.ARGB;
			filter_ = Image.Filter.Nearest;
			if (layout_ != null)
			{
				layout_(out w, out h, out format_, out filter_);
			}
			image_ = new Image(w > 0 ? w : 1, h > 0 ? h : 1);
			image_.owner_ = this;
			staticDone_ = false;
		}

		public Image Image
		{
			get { return image_; }
		}

		// Runs the render methods (once per frame) as the buffer is drawn at (x, y) on the canvas.
		internal void RenderAt(float x, float y)
		{
			if (disposed_ || renderedFrame_ == Graphics.frameNo_)
			{
				return;
			}
			renderedFrame_ = Graphics.frameNo_;
			Graphics g = new Graphics(x, y);
			if (!staticDone_ && staticRender_ != null)
			{
				staticRender_(g, this);
			}
			staticDone_ = true;
			if (dynamicRender_ != null)
			{
				g.Reset();
				dynamicRender_(g, this);
			}
		}

		public void Dispose()
		{
			disposed_ = true;
			dynamicRender_ = null;
			staticRender_ = null;
			layout_ = null;
			lock (live_)
			{
				live_.Remove(this);
			}
		}
	}
}
