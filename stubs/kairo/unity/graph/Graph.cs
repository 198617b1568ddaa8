// Framework: interpolation curves (easing with a strength, quadratic Bezier in 4096 fixed point).
using System;

namespace kairo.unity.graph
{
	public static class Graph
	{
		// Strength 0 is linear; 1..100 ease out (fast start), -1..-100 ease in (slow start).
		public const int EASING_NONE = 0;
		// Heavy gates: slow to start, then fast (a full ease in).
		public const int EASING_GATINGOPEN = -100;

		public static int Easing(int start, int end, int maxFrame, int frame)
		{
			return Easing(start, end, maxFrame, frame, EASING_NONE);
		}

		/// <summary>Value between start and end at frame of maxFrame, curved by strength (percent).</summary>
		public static int Easing(int start, int end, int maxFrame, int frame, int strength)
		{
			if (maxFrame <= 0 || frame >= maxFrame)
			{
				return end;
			}
			if (frame <= 0)
			{
				return start;
			}
			double t = (double)frame / maxFrame;
			double p = Math.Max(-100, Math.Min(100, strength)) / 100.0;
			double f;
			if (p >= 0)
			{
				f = (1 - p) * t + p * (1 - (1 - t) * (1 - t));
			}
			else
			{
				f = (1 + p) * t - p * t * t;
			}
			return start + (int)Math.Round((end - start) * f);
		}

		public static int[] Bezier(int x0, int y0, int x1, int y1, int x2, int y2, int t)
		{
			return Bezier(x0, y0, x1, y1, x2, y2, t, null);
		}

		/// <summary>
		/// Point at t (0..4096) on the quadratic curve from (x0, y0) to (x2, y2) with control point
		/// (x1, y1), written into result (a new int[2] when null) and returned.
		/// </summary>
		public static int[] Bezier(int x0, int y0, int x1, int y1, int x2, int y2, int t, int[] result)
		{
			if (result == null)
			{
				result = new int[2];
			}
			long u = 4096 - t;
			long tt = t;
			result[0] = (int)((u * u * x0 + 2 * u * tt * x1 + tt * tt * x2) / (4096L * 4096L));
			result[1] = (int)((u * u * y0 + 2 * u * tt * y1 + tt * tt * y2) / (4096L * 4096L));
			return result;
		}
	}
}
