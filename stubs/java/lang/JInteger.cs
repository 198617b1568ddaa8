// Framework: Java-style boxed int and int parsing (java.lang.Integer).
using System.Globalization;

namespace java.lang
{
	public class JInteger
	{
		public const int MaxValue = int.MaxValue;

		private readonly int value_;

		public JInteger(int value)
		{
			value_ = value;
		}

		public int IntValue()
		{
			return value_;
		}

		/// Like Integer.parseInt: an optional sign and decimal digits; anything else throws.
		public static int ParseInt(string s)
		{
			return int.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
		}

		// Java Integer compares by value (Vector.IndexOf relies on it).
		public override bool Equals(object obj)
		{
			return obj is JInteger && ((JInteger)obj).value_ == value_;
		}

		public override int GetHashCode()
		{
			return value_;
		}

		public override string ToString()
		{
			return value_.ToString(CultureInfo.InvariantCulture);
		}
	}
}
