// Framework: math helpers.
using System;

namespace kairo.unity.util
{
	public static class FastMath
	{
		public static double Sqrt(int v)
		{
			return Math.Sqrt(v);
		}
	}
}
