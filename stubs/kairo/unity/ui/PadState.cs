// Framework: pad directions and enter as key bits (the same bits as Canvas keys).
namespace kairo.unity.ui
{
	public static class PadState
	{
		public const int PAD_STATE_LEFT = Canvas.KEY_LEFT;
		public const int PAD_STATE_UP = Canvas.KEY_UP;
		public const int PAD_STATE_RIGHT = Canvas.KEY_RIGHT;
		public const int PAD_STATE_DOWN = Canvas.KEY_DOWN;
		public const int PAD_STATE_ENTER = Canvas.KEY_SELECT;
	}
}
