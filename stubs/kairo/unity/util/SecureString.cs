// Framework: a string kept obscured in memory (chars XORed with a per-instance key).
using System;

namespace kairo.unity.util
{
	public class SecureString
	{
		private readonly char key_;
		private readonly char[] value_;

		public SecureString(string s)
		{
			if (s == null)
			{
				throw new ArgumentNullException("s");
			}
			key_ = (char)Random.Shared.Next(1, 0xFFFF);
			value_ = new char[s.Length];
			for (int i = 0; i < s.Length; i++)
			{
				value_[i] = (char)(s[i] ^ key_);
			}
		}

		public string Get()
		{
			char[] c = new char[value_.Length];
			for (int i = 0; i < c.Length; i++)
			{
				c[i] = (char)(value_[i] ^ key_);
			}
			return new string(c);
		}

		public int Length()
		{
			return value_.Length;
		}

		public int IndexOf(int ch)
		{
			return Get().IndexOf((char)ch);
		}

		public bool StartsWith(string prefix)
		{
			return Get().StartsWith(prefix, StringComparison.Ordinal);
		}

		/// null stays null.
		public static SecureString ValueOf(string s)
		{
			return s == null ? null : new SecureString(s);
		}

		/// The plain text, or null for null.
		public static string ToString(SecureString s)
		{
			return s == null ? null : s.Get();
		}

		public override string ToString()
		{
			return Get();
		}

		/// Equal to a SecureString or a string with the same text.
		public override bool Equals(object o)
		{
			if (o is SecureString)
			{
				return ((SecureString)o).Get() == Get();
			}
			return o is string && (string)o == Get();
		}

		public override int GetHashCode()
		{
			return Get().GetHashCode();
		}

		public static explicit operator string(SecureString s)
		{
			return ToString(s);
		}

		public static explicit operator SecureString(string s)
		{
			return ValueOf(s);
		}
	}
}
