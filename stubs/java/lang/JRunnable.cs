// Framework: Java-style runnable (java.lang.Runnable), run by JThread.
namespace java.lang
{
	public interface JRunnable
	{
		void Run();
	}
}
