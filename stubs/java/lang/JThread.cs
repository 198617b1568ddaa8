// Framework: Java-style thread (java.lang.Thread) over System.Threading.Thread.
using System.Threading;

namespace java.lang
{
	public class JThread
	{
		private readonly Thread thread_;

		public JThread(JRunnable runnable)
		{
			thread_ = new Thread(runnable.Run);
			// Background here, while Java threads are non-daemon by default.
			thread_.IsBackground = true;
		}

		public JThread(ThreadStart start)
		{
			thread_ = new Thread(start);
			thread_.IsBackground = true;
		}

		public void Start()
		{
			thread_.Start();
		}

		public static void Sleep(int ms)
		{
			Thread.Sleep(ms);
		}

		public static void Yield()
		{
			Thread.Yield();
		}
	}
}
