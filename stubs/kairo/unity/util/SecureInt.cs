// Framework: an int kept obscured in memory (XOR with a per-instance key).
using System;

namespace kairo.unity.util
{
	public class SecureInt
	{
		private readonly int key_;
		private readonly int value_;

		public SecureInt() : this(0)
		{
		}

		public SecureInt(int v)
		{
			key_ = Random.Shared.Next(int.MinValue, int.MaxValue);
			value_ = v ^ key_;
		}

		public int Get()
		{
			return value_ ^ key_;
		}

		public static explicit operator int(SecureInt s)
		{
			return s.Get();
		}

		public static explicit operator SecureInt(int v)
		{
			return new SecureInt(v);
		}

		public override bool Equals(object o)
		{
			if (o is SecureInt)
			{
				return ((SecureInt)o).Get() == Get();
			}
			return o is int && (int)o == Get();
		}

		public override int GetHashCode()
		{
			return Get();
		}

		public override string ToString()
		{
			return Get().ToString();
		}
	}
}
