// Framework: text box layout (wrapping to a width, typewriter reveal, scrolling); drawing is recorded.
using System;
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class TextLayout
	{
		// Characters revealed per Frame().
		private const int REVEAL_STEP = 2;

		private string text_ = string.Empty;
		private float width_ = 240;
		private float height_ = 240;
		private int color_;
		private int lineSpace_;
		private int shown_;

		public TextLayout()
		{
		}

		/// <summary>New text; it starts hidden and is revealed by Frame() or at once by Flush().</summary>
		public void SetText(object text)
		{
			text_ = Normalize(text == null ? string.Empty : text.ToString());
			shown_ = 0;
		}

		public void SetSize(float width, float height)
		{
			width_ = width;
			height_ = height;
		}

		public void SetColor(int color)
		{
			color_ = color;
		}

		public void SetLineSpace(int space)
		{
			lineSpace_ = space;
		}

		/// <summary>Reveals a few more characters.</summary>
		public void Frame()
		{
			shown_ = Math.Min(text_.Length, shown_ + REVEAL_STEP);
		}

		/// <summary>Reveals the whole text.</summary>
		public void Flush()
		{
			shown_ = text_.Length;
		}

		public bool IsEnd()
		{
			return shown_ >= text_.Length;
		}

		public void Draw(Graphics g, int x, int y)
		{
			Draw(g, x, y, 0);
		}

		/// <summary>Draws the revealed text at (x, y), scrolled up by scroll pixels, within the box height.</summary>
		public void Draw(Graphics g, int x, int y, int scroll)
		{
			Font font = g.GetFont();
			int lh = font.GetHeight() + lineSpace_;
			List<string> lines = Wrap(text_.Substring(0, Math.Min(shown_, text_.Length)), width_, font);
			for (int i = 0; i < lines.Count; i++)
			{
				int ly = i * lh - scroll;
				if (ly < 0 || ly + font.GetHeight() > height_ + 0.5f)
				{
					continue;
				}
				g.DrawString(lines[i], x, y + ly, Graphics.TOP | Graphics.LEFT);
			}
		}

		/// <summary>
		/// Draws text wrapped into the box (x, y, w, h) in one go. anchor HCENTER centres each line,
		/// VCENTER centres the block in the box.
		/// </summary>
		public static void Draw(Graphics g, string text, float x, float y, float w, float h, int color, int lineSpace, int anchor)
		{
			if (text == null)
			{
				return;
			}
			Font font = g.GetFont();
			int lh = font.GetHeight() + lineSpace;
			List<string> lines = Wrap(Normalize(text), w, font);
			float top = y;
			if ((anchor & Graphics.VCENTER) != 0)
			{
				top = y + (h - (lines.Count * lh - lineSpace)) / 2f;
			}
			for (int i = 0; i < lines.Count; i++)
			{
				float ly = top + i * lh;
				if ((anchor & Graphics.HCENTER) != 0)
				{
					g.DrawString(lines[i], x + w / 2f, ly, Graphics.TOP | Graphics.HCENTER);
				}
				else
				{
					g.DrawString(lines[i], x, ly, Graphics.TOP | Graphics.LEFT);
				}
			}
		}

		private static string Normalize(string text)
		{
			return text.Replace("\r", string.Empty).Replace("<br>", "\n").Replace("<BR>", "\n");
		}

		// Breaks at newlines and wherever the next character would pass the width.
		private static List<string> Wrap(string text, float width, Font font)
		{
			List<string> lines = new List<string>();
			foreach (string para in text.Split('\n'))
			{
				int start = 0;
				for (int i = 1; i <= para.Length; i++)
				{
					if (i - start > 1 && font.StringWidth(para.Substring(start, i - start)) > width)
					{
						lines.Add(para.Substring(start, i - 1 - start));
						start = i - 1;
					}
				}
				lines.Add(para.Substring(start));
			}
			return lines;
		}
	}
}
