// Framework: debug log, written to stderr only in debug builds or while debug print is on.
using System;
using kairo.common.cfg;

namespace kairo.unity.util
{
	public static class Log
	{
		private static bool Enabled()
		{
			return Config.DEBUG || Config.PRINT;
		}

		public static void Info(object msg)
		{
			if (Enabled())
			{
				Console.Error.WriteLine("[I] " + msg);
			}
		}

		/// The second argument is an optional tag (callers pass null).
		public static void Info(string msg, object tag)
		{
			if (Enabled())
			{
				Console.Error.WriteLine(tag == null ? "[I] " + msg : "[I] " + tag + ": " + msg);
			}
		}

		public static void Println(string msg)
		{
			if (Enabled())
			{
				Console.Error.WriteLine(msg);
			}
		}
	}
}
