// Framework: an int kept obscured in memory (XOR with a per-instance key), changeable.
using System;

namespace ext.util
{
	public class ExInt
	{
		private readonly int key_ = Random.Shared.Next(int.MinValue, int.MaxValue);
		private int value_;

		public ExInt() : this(0)
		{
		}

		public ExInt(int v)
		{
			Set(v);
		}

		public int Get()
		{
			return value_ ^ key_;
		}

		public void Set(int v)
		{
			value_ = v ^ key_;
		}

		public void Add(int v)
		{
			Set(Get() + v);
		}

		public override string ToString()
		{
			return Get().ToString();
		}
	}
}
