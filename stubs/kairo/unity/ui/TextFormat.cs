// Framework: a text format spec "size,color,outline" (fields may be empty), usable where a string is.
using System;

namespace kairo.unity.ui
{
	public class TextFormat
	{
		private readonly string format_;
		private readonly int size_;

		private TextFormat(string format)
		{
			format_ = format ?? string.Empty;
			string[] f = format_.Split(',');
			int size;
			if (f.Length > 0 && int.TryParse(f[0].Trim(), out size))
			{
				size_ = size;
			}
		}

		public static TextFormat Create(string format)
		{
			return new TextFormat(format);
		}

		/// <summary>Font size from the first field; 0 keeps the current font.</summary>
		public int GetSize()
		{
			return size_;
		}

		public override string ToString()
		{
			return format_;
		}

		public static implicit operator string(TextFormat f)
		{
			return f == null ? null : f.format_;
		}
	}
}
