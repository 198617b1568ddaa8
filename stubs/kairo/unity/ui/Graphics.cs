// Stand-in for the renderer: draws nothing, records strings (centre of each string's box, canvas pixels).
using System;
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Graphics
	{
		// Anchors, as the callers use them: 2 centres text on x, 4 puts its right end at x
		// (numbers), 34 centres a text box both ways.
		public const int LEFT = 1;
		public const int HCENTER = 2;
		public const int RIGHT = 4;
		public const int TOP = 16;
		public const int VCENTER = 32;
		public const int BOTTOM = 64;

		public static readonly int WHITE = 0xFFFFFF;

		// Every string drawn since the last BeginFrame, as "x,y: text"; x,y is the centre of the
		// string's box on the canvas, after origin and anchor.
		public static readonly List<string> drawnStrings_ = new List<string>();

		// Frame number, so an offscreen renders at most once per frame.
		internal static int frameNo_;

		// Where (0, 0) of this graphics lies on the canvas (an offscreen's draw position).
		private readonly float baseX_;
		private readonly float baseY_;
		// The origin, already on the canvas (base included).
		private float originX_;
		private float originY_;
		private int color_;
		private float[] clip_;
		private readonly Stack<float[]> clipStack_ = new Stack<float[]>();
		private int fontSize_ = Font.DEFAULT_SIZE;
		private readonly Stack<int> fontStack_ = new Stack<int>();
		private Matrix matrix_ = new Matrix();
		private bool linearFilter_;

		public Graphics()
		{
		}

		// A graphics for an offscreen drawn at (x, y) on the canvas: its strings land where they show.
		internal Graphics(float x, float y)
		{
			baseX_ = originX_ = x;
			baseY_ = originY_ = y;
		}

		/// <summary>Starts a frame: clears the recorded strings.</summary>
		public static void BeginFrame()
		{
			lock (drawnStrings_)
			{
				drawnStrings_.Clear();
			}
			frameNo_++;
		}

		/// <summary>A copy of the strings recorded this frame.</summary>
		public static List<string> GetDrawnStrings()
		{
			lock (drawnStrings_)
			{
				return new List<string>(drawnStrings_);
			}
		}

		/// <summary>Restores the state a frame starts with (origin, clip, font, transform).</summary>
		public void Reset()
		{
			originX_ = baseX_;
			originY_ = baseY_;
			color_ = 0;
			clip_ = null;
			clipStack_.Clear();
			fontSize_ = Font.DEFAULT_SIZE;
			fontStack_.Clear();
			matrix_ = new Matrix();
		}

		internal static void Record(string line)
		{
			lock (drawnStrings_)
			{
				drawnStrings_.Add(line);
			}
		}

		// Records text whose anchor point is (x, y) in this graphics' coordinates.
		private void RecordText(string text, float x, float y, int anchor)
		{
			if (text == null)
			{
				return;
			}
			string[] lines = text.Replace("\r", string.Empty).Split('\n');
			Font font = Font.GetFont(fontSize_);
			int h = font.GetHeight();
			float top = originY_ + y;
			if ((anchor & VCENTER) != 0)
			{
				top -= h * lines.Length / 2f;
			}
			else if ((anchor & BOTTOM) != 0)
			{
				top -= h * lines.Length;
			}
			for (int i = 0; i < lines.Length; i++)
			{
				string line = lines[i];
				if (line.Trim().Length == 0)
				{
					continue;
				}
				int w = font.StringWidth(line);
				float left = originX_ + x;
				if ((anchor & HCENTER) != 0)
				{
					left -= w / 2f;
				}
				else if ((anchor & RIGHT) != 0)
				{
					left -= w;
				}
				float cx = left + w / 2f;
				float cy = top + h * i + h / 2f;
				if (!InClip(cx, cy))
				{
					continue;
				}
				Record((int)Math.Floor(cx) + "," + (int)Math.Floor(cy) + ": " + line);
			}
		}

		private bool InClip(float x, float y)
		{
			if (clip_ == null)
			{
				return true;
			}
			return clip_[0] <= x && x < clip_[0] + clip_[2] && clip_[1] <= y && y < clip_[1] + clip_[3];
		}

		public static int GetColorOfRGB(int r, int g, int b)
		{
			return ((r & 255) << 16) | ((g & 255) << 8) | (b & 255);
		}

		public static bool CheckAlphaRectEnable()
		{
			return true;
		}

		// Settings of the real renderer: nothing here draws, so they change nothing.
		public static void SetAutoTextLayout(bool enable)
		{
		}

		public static void SetOutlineWidth(float width)
		{
		}

		// --- state ---

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetColor(int r, int g, int b)
		{
			color_ = GetColorOfRGB(r, g, b);
		}

		public void SetColor(int a, int r, int g, int b)
		{
			color_ = ((a & 255) << 24) | GetColorOfRGB(r, g, b);
		}

		public int GetColor()
		{
			return color_;
		}

		public void SetOrigin(float x, float y)
		{
			originX_ = baseX_ + x;
			originY_ = baseY_ + y;
		}

		public int GetOriginX()
		{
			return (int)(originX_ - baseX_);
		}

		public int GetOriginY()
		{
			return (int)(originY_ - baseY_);
		}

		public void SetClip(float x, float y, float w, float h)
		{
			clip_ = new float[] { originX_ + x, originY_ + y, w, h };
		}

		/// <summary>Narrows the clip to the rectangle; with push the old clip comes back on PopClip.</summary>
		public void ClipRect(float x, float y, float w, float h, bool push)
		{
			if (push)
			{
				clipStack_.Push(clip_);
			}
			float[] rc = new float[] { originX_ + x, originY_ + y, w, h };
			if (clip_ != null)
			{
				float l = Math.Max(rc[0], clip_[0]);
				float t = Math.Max(rc[1], clip_[1]);
				float r = Math.Min(rc[0] + rc[2], clip_[0] + clip_[2]);
				float b = Math.Min(rc[1] + rc[3], clip_[1] + clip_[3]);
				rc = new float[] { l, t, Math.Max(0, r - l), Math.Max(0, b - t) };
			}
			clip_ = rc;
		}

		public void PopClip()
		{
			clip_ = clipStack_.Count > 0 ? clipStack_.Pop() : null;
		}

		public void ClearClip()
		{
			clip_ = null;
		}

		// Image clip, blending and flipping only affect pixels, which the stand-in never draws.
		public void SetImageClip(int x, int y, int w, int h)
		{
		}

		public void ClearImageClip()
		{
		}

		public void PushFont(int size)
		{
			fontStack_.Push(fontSize_);
			fontSize_ = size;
		}

		public void PopFont()
		{
			if (fontStack_.Count > 0)
			{
				fontSize_ = fontStack_.Pop();
			}
		}

		public Font GetFont()
		{
			return Font.GetFont(fontSize_);
		}

		/// <summary>The font a format would use; none given means the current font.</summary>
		public Font GetFont(TextFormat format)
		{
			if (format != null && format.GetSize() > 0)
			{
				return Font.GetFont(format.GetSize());
			}
			return Font.GetFont(fontSize_);
		}

		public int StringWidth(string text)
		{
			return Font.GetFont(fontSize_).StringWidth(text);
		}

		public void SetRenderMode()
		{
		}

		public void SetRenderMode(int mode, int src)
		{
		}

		public void SetRenderMode(int mode, int src, int dst)
		{
		}

		public void SetFlipMode(int mode)
		{
		}

		/// <summary>The current transform, copied into m (or a new matrix when m is null).</summary>
		public Matrix GetMatrix(Matrix m)
		{
			if (m == null)
			{
				m = new Matrix();
			}
			m.Set(matrix_);
			return m;
		}

		public void SetMatrix(Matrix m)
		{
			matrix_ = new Matrix();
			if (m != null)
			{
				matrix_.Set(m);
			}
		}

		public bool IsLinearFilter()
		{
			return linearFilter_;
		}

		public void LinearFilter(bool enable)
		{
			linearFilter_ = enable;
		}

		// --- drawing: shapes and images leave no trace ---

		public void FillRect(float x, float y, float w, float h)
		{
		}

		public void DrawRect(float x, float y, float w, float h)
		{
		}

		public void DrawLine(float x1, float y1, float x2, float y2, float width)
		{
		}

		public void FillArc(int x, int y, int w, int h, int start, int angle)
		{
		}

		public void CopyArea(int x, int y, int w, int h, int dx, int dy)
		{
		}

		public void DrawImage(Image img, float x, float y)
		{
			if (img != null && img.owner_ != null)
			{
				img.owner_.RenderAt(originX_ + x, originY_ + y);
			}
		}

		public void DrawImage(Image img, float x, float y, int u, int v, int w, int h)
		{
			DrawImage(img, x, y);
		}

		public void DrawScaledImage(Image img, float x, float y, float w, float h, int u, int v, int sw, int sh)
		{
			DrawImage(img, x, y);
		}

		// --- text: recorded ---

		public void DrawString(object text, float x, float y)
		{
			RecordText(text == null ? null : text.ToString(), x, y, TOP | LEFT);
		}

		public void DrawString(object text, float x, float y, int anchor)
		{
			RecordText(text == null ? null : text.ToString(), x, y, anchor);
		}

		/// <summary>Text drawn with a format string (see TextFormat).</summary>
		public void DrawString(string format, string text, float x, float y)
		{
			DrawString(TextFormat.Create(format), text, x, y, TOP | LEFT);
		}

		public void DrawString(TextFormat format, string text, float x, float y, int anchor)
		{
			bool sized = format != null && format.GetSize() > 0;
			if (sized)
			{
				PushFont(format.GetSize());
			}
			RecordText(text, x, y, anchor);
			if (sized)
			{
				PopFont();
			}
		}

		public void DrawString2(object text, float x, float y)
		{
			RecordText(text == null ? null : text.ToString(), x, y, TOP | LEFT);
		}

		public void DrawString2(object text, float x, float y, int anchor)
		{
			RecordText(text == null ? null : text.ToString(), x, y, anchor);
		}

		public void DrawStringBold(string text, int x, int y, int outlineColor)
		{
			RecordText(text, x, y, TOP | LEFT);
		}

		public void DrawStringBold(string text, int x, int y, int outlineColor, int anchor)
		{
			RecordText(text, x, y, anchor);
		}

		/// <summary>Text in a span of width from x: align HCENTER centres it, RIGHT ends it at the right.</summary>
		public void DrawText(string text, float x, float y, float width, int align)
		{
			if ((align & HCENTER) != 0)
			{
				RecordText(text, x + width / 2, y, TOP | HCENTER);
			}
			else if ((align & RIGHT) != 0)
			{
				RecordText(text, x + width, y, TOP | RIGHT);
			}
			else
			{
				RecordText(text, x, y, TOP | LEFT);
			}
		}
	}
}
