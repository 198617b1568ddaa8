// Framework: Java String instance methods as statics (length, charAt, substring, getBytes).
using System.Text;

namespace java.lang
{
	public static class StringEx
	{
		public static int Length(string s)
		{
			return s.Length;
		}

		public static char CharAt(string s, int index)
		{
			return s[index];
		}

		/// Like String.substring(begin, end): end is exclusive.
		public static string SubstringJ(string s, int begin, int end)
		{
			return s.Substring(begin, end - begin);
		}

		/// Like String.getBytes() with the platform charset (UTF-8).
		public static byte[] GetBytes(string s)
		{
			return Encoding.UTF8.GetBytes(s);
		}
	}
}
