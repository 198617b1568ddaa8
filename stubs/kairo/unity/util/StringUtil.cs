// Framework: string helpers (padding, "<n>" argument filling, splitting, reading text tables).
using System;
using System.Collections.Generic;
using System.Text;
using java.io;
using kairo.unity.io;

namespace kairo.unity.util
{
	public static class StringUtil
	{
		/// Right-aligns s in len characters, padded with spaces.
		public static string FormatString(string s, int len)
		{
			return FormatString(s, len, ' ', false);
		}

		/// Right-aligns s in len characters, padded with pad ("5", 2, '0' gives "05").
		public static string FormatString(string s, int len, char pad)
		{
			return FormatString(s, len, pad, false);
		}

		/// As above; cut: a text longer than len keeps only its last len characters.
		public static string FormatString(string s, int len, char pad, bool cut)
		{
			if (s == null)
			{
				s = string.Empty;
			}
			if (s.Length < len)
			{
				return new string(pad, len - s.Length) + s;
			}
			if (cut && s.Length > len)
			{
				return s.Substring(s.Length - len);
			}
			return s;
		}

		/// Fills "<0>", "<1>"... in text with the tab-separated args.
		public static string Replace(string text, string args)
		{
			if (text == null)
			{
				return null;
			}
			string[] a = Split(args == null ? string.Empty : args, "\t");
			for (int i = 0; i < a.Length; i++)
			{
				text = text.Replace("<" + i + ">", a[i]);
			}
			return text;
		}

		/// Every occurrence of oldStr in text becomes newStr.
		public static string Replace(string text, string oldStr, string newStr)
		{
			if (text == null || string.IsNullOrEmpty(oldStr))
			{
				return text;
			}
			return text.Replace(oldStr, newStr ?? string.Empty);
		}

		/// Splits on the separator text; empty pieces are kept. The separator "\r\n" is a line
		/// break: a "\n" alone also ends a line, and a '\r' before it is dropped.
		public static string[] Split(string s, string sep)
		{
			return Split(s, sep, false, false, false);
		}

		public static string[] Split(string s, string sep, bool ignoreEmpty)
		{
			return Split(s, sep, false, ignoreEmpty, false);
		}

		/// trim: pieces are trimmed of white space; ignoreEmpty: empty pieces are left out;
		/// anyChar: every character of sep is a separator by itself.
		public static string[] Split(string s, string sep, bool trim, bool ignoreEmpty, bool anyChar)
		{
			if (s == null)
			{
				return new string[0];
			}
			string[] parts;
			if (anyChar)
			{
				parts = s.Split(sep.ToCharArray());
			}
			else if (sep == "\r\n")
			{
				parts = s.Split('\n');
				for (int i = 0; i < parts.Length; i++)
				{
					if (parts[i].EndsWith("\r"))
					{
						parts[i] = parts[i].Substring(0, parts[i].Length - 1);
					}
				}
			}
			else
			{
				parts = s.Split(sep);
			}
			List<string> ret = new List<string>(parts.Length);
			foreach (string p0 in parts)
			{
				string p = trim ? p0.Trim() : p0;
				if (ignoreEmpty && p.Length == 0)
				{
					continue;
				}
				ret.Add(p);
			}
			return ret.ToArray();
		}

		/// Reads a text table: one row per line, '\r' dropped, empty lines and lines starting
		/// with '#' left out. utf8: UTF-8 text (otherwise Shift_JIS).
		public static string[] LoadStringArray(InputStream stream, bool utf8)
		{
			byte[] data = StreamUtil.Read(stream);
			string text = GetEncoding(utf8).GetString(data);
			if (text.Length > 0 && text[0] == '\uFEFF')
			{
				text = text.Substring(1);
			}
			List<string> rows = new List<string>();
			foreach (string line0 in text.Split('\n'))
			{
				string line = line0.Replace("\r", string.Empty);
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				rows.Add(line);
			}
			return rows.ToArray();
		}

		/// The table named name inside the archive.
		public static string[] LoadStringArray(JarInflater jar, string name, bool utf8)
		{
			return LoadStringArray(jar.GetInputStream(name), utf8);
		}

		private static Encoding GetEncoding(bool utf8)
		{
			if (utf8)
			{
				return Encoding.UTF8;
			}
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			return Encoding.GetEncoding("shift_jis");
		}
	}
}
