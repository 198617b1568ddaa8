// Framework: the app clock, milliseconds since 1970-01-01 UTC.
using System;

namespace kairo.unity.util
{
	public static class ClockTime
	{
		public static long GetTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}
	}
}
