// Framework: a byte value kept obscured in memory (XOR with a per-instance key), changeable.
using System;

namespace ext.util
{
	public class ExByte
	{
		private readonly int key_ = Random.Shared.Next(1, 256);
		private int value_;

		public ExByte(int v)
		{
			Set(v);
		}

		/// The value as a signed byte (-128..127), as it is written to streams.
		public int Get()
		{
			return (sbyte)(value_ ^ key_);
		}

		public void Set(int v)
		{
			value_ = (v & 0xFF) ^ key_;
		}

		public override string ToString()
		{
			return Get().ToString();
		}
	}
}
