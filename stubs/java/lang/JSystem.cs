// Framework: Java-style System (java.lang.System): array copy, clock, gc.
using System;

namespace java.lang
{
	public static class JSystem
	{
		/// Like System.arraycopy; overlapping ranges of one array copy as if through a temporary.
		public static void Arraycopy(object src, int srcPos, object dest, int destPos, int length)
		{
			Array.Copy((Array)src, srcPos, (Array)dest, destPos, length);
		}

		/// Milliseconds since 1970-01-01 UTC.
		public static long CurrentTimeMillis()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		}

		public static void Gc()
		{
			GC.Collect();
		}
	}
}
