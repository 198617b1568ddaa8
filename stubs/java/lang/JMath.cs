// Framework: Java-style Math (java.lang.Math).
namespace java.lang
{
	public static class JMath
	{
		// As in Java, the most negative value stays as it is instead of throwing.
		public static int Abs(int v)
		{
			return unchecked(v < 0 ? -v : v);
		}

		public static long Abs(long v)
		{
			return unchecked(v < 0 ? -v : v);
		}

		public static float Abs(float v)
		{
			return System.Math.Abs(v);
		}

		public static double Abs(double v)
		{
			return System.Math.Abs(v);
		}
	}
}
