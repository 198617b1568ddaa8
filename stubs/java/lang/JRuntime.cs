// Framework: Java-style runtime (java.lang.Runtime): memory figures from the .NET GC.
using System;

namespace java.lang
{
	public class JRuntime
	{
		private static readonly JRuntime instance_ = new JRuntime();

		private JRuntime()
		{
		}

		public static JRuntime GetRuntime()
		{
			return instance_;
		}

		/// Bytes committed to the managed heap that are not in use.
		public long FreeMemory()
		{
			long free = GC.GetGCMemoryInfo().TotalCommittedBytes - GC.GetTotalMemory(false);
			return free < 0 ? 0 : free;
		}
	}
}
