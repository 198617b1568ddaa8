// Framework: integer and hit-test math.
using System;
using kairo.unity.m3d4.util3d;

namespace kairo.unity.math
{
	public static class KairoMath
	{
		/// <summary>Integer square root (floor).</summary>
		public static int Sqrt(long value)
		{
			if (value <= 0)
			{
				return 0;
			}
			long r = (long)Math.Sqrt(value);
			while (r * r > value)
			{
				r--;
			}
			while ((r + 1) * (r + 1) <= value)
			{
				r++;
			}
			return (int)r;
		}

		/// <summary>Whether (px, py) lies in the rectangle (x, y, w, h), edges included.</summary>
		public static bool CheckHitPointRect(int px, int py, int x, int y, int w, int h)
		{
			return x <= px && px <= x + w && y <= py && py <= y + h;
		}

		/// <summary>Whether p lies in the triangle a, b, c (all in one plane), edges included.</summary>
		public static bool CheckHitPointTriangle(Vector3D p, Vector3D a, Vector3D b, Vector3D c)
		{
			// p is inside when it is on the same side of each edge as the opposite corner.
			return SameSide(p, a, b, c) && SameSide(p, b, c, a) && SameSide(p, c, a, b);
		}

		// Whether p and q lie on the same side of the line a-b (or on it).
		private static bool SameSide(Vector3D p, Vector3D q, Vector3D a, Vector3D b)
		{
			double ex = b.GetX() - a.GetX(), ey = b.GetY() - a.GetY(), ez = b.GetZ() - a.GetZ();
			double[] c1 = Cross(ex, ey, ez, p.GetX() - a.GetX(), p.GetY() - a.GetY(), p.GetZ() - a.GetZ());
			double[] c2 = Cross(ex, ey, ez, q.GetX() - a.GetX(), q.GetY() - a.GetY(), q.GetZ() - a.GetZ());
			return c1[0] * c2[0] + c1[1] * c2[1] + c1[2] * c2[2] >= 0;
		}

		private static double[] Cross(double ax, double ay, double az, double bx, double by, double bz)
		{
			return new double[] { ay * bz - az * by, az * bx - ax * bz, ax * by - ay * bx };
		}
	}
}
