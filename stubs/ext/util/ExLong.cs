// Framework: a long kept obscured in memory (XOR with a per-instance key), changeable.
using System;

namespace ext.util
{
	public class ExLong
	{
		private readonly long key_ = Random.Shared.NextInt64(long.MinValue, long.MaxValue);
		private long value_;

		public ExLong() : this(0L)
		{
		}

		public ExLong(long v)
		{
			Set(v);
		}

		public long Get()
		{
			return value_ ^ key_;
		}

		public void Set(long v)
		{
			value_ = v ^ key_;
		}

		public override string ToString()
		{
			return Get().ToString();
		}
	}
}
