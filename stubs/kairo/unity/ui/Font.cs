// Stand-in for the renderer's font: fixed metrics (half-width characters half the size), no glyphs.
using System;
using System.Collections.Generic;

namespace kairo.unity.ui
{
	public class Font
	{
		internal const int DEFAULT_SIZE = 12;

		private static readonly Dictionary<int, Font> fonts_ = new Dictionary<int, Font>();

		private readonly int size_;

		private Font(int size)
		{
			size_ = size > 0 ? size : DEFAULT_SIZE;
		}

		internal static Font GetFont(int size)
		{
			lock (fonts_)
			{
				Font f;
				if (!fonts_.TryGetValue(size, out f))
				{
					f = new Font(size);
					fonts_[size] = f;
				}
				return f;
			}
		}

		public int GetSize()
		{
			return size_;
		}

		public int GetHeight()
		{
			return size_;
		}

		/// <summary>Width of one full-width character.</summary>
		public int GetWidth()
		{
			return size_;
		}

		public int StringWidth(object text)
		{
			if (text == null)
			{
				return 0;
			}
			string s = text.ToString();
			float w = 0;
			foreach (char c in s)
			{
				w += IsHalfWidth(c) ? size_ / 2f : size_;
			}
			return (int)Math.Ceiling(w);
		}

		private static bool IsHalfWidth(char c)
		{
			return c < 0x0100 || (c >= 0xFF61 && c <= 0xFF9F);
		}
	}
}
