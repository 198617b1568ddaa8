// Framework: a long kept obscured in memory (XOR with a per-instance key).
using System;

namespace kairo.unity.util
{
	public class SecureLong
	{
		private readonly long key_;
		private readonly long value_;

		public SecureLong() : this(0L)
		{
		}

		public SecureLong(long v)
		{
			key_ = Random.Shared.NextInt64(long.MinValue, long.MaxValue);
			value_ = v ^ key_;
		}

		public long Get()
		{
			return value_ ^ key_;
		}

		public static explicit operator long(SecureLong s)
		{
			return s.Get();
		}

		public static explicit operator SecureLong(long v)
		{
			return new SecureLong(v);
		}

		public override bool Equals(object o)
		{
			if (o is SecureLong)
			{
				return ((SecureLong)o).Get() == Get();
			}
			return o is long && (long)o == Get();
		}

		public override int GetHashCode()
		{
			return Get().GetHashCode();
		}

		public override string ToString()
		{
			return Get().ToString();
		}
	}
}
