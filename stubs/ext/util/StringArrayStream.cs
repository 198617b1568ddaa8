// Framework: reads the fields of one data-table row in order (the row split on a separator, "," by default).
using System;
using System.Globalization;

namespace ext.util
{
	public class StringArrayStream
	{
		private readonly string[] tokens_;
		private int pos_;

		public StringArrayStream(string row) : this(row, ",")
		{
		}

		public StringArrayStream(string row, string sep)
		{
			tokens_ = (row ?? string.Empty).Split(sep);
			pos_ = 0;
		}

		/// The next token; throws when the row has no more.
		public string GetString()
		{
			if (pos_ >= tokens_.Length)
			{
				throw new IndexOutOfRangeException("row has only " + tokens_.Length + " fields");
			}
			return tokens_[pos_++];
		}

		/// The next token as an int; an empty token is 0.
		public int GetInt()
		{
			string t = GetString().Trim();
			return t.Length == 0 ? 0 : int.Parse(t, NumberStyles.Integer, CultureInfo.InvariantCulture);
		}

		public sbyte GetByte()
		{
			return (sbyte)GetInt();
		}

		/// A count n, then n ints.
		public int[] GetIntArray()
		{
			int n = GetInt();
			int[] a = new int[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = GetInt();
			}
			return a;
		}

		/// A count n, then n values.
		public short[] GetShortArray()
		{
			int n = GetInt();
			short[] a = new short[n];
			for (int i = 0; i < n; i++)
			{
				a[i] = (short)GetInt();
			}
			return a;
		}

		/// A count n, then n int arrays, each count-prefixed ("2,2,5,6,1,9" is {{5,6},{9}}).
		public int[][] GetDoubleArray()
		{
			int n = GetInt();
			int[][] a = new int[n][];
			for (int i = 0; i < n; i++)
			{
				a[i] = GetIntArray();
			}
			return a;
		}
	}
}
