namespace system.notification
{
	/// <summary>
	/// Local notifications. KairoService takes the one instance when it is made.
	/// </summary>
	public class MyNotify
	{
		private static MyNotify instance_;

		private MyNotify()
		{
		}

		public static MyNotify GetInstance()
		{
			if (instance_ == null) {
				instance_ = new MyNotify();
			}
			return instance_;
		}
	}
}
