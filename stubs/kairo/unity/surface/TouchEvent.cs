// Framework: a touch event delivered to a surface (surface pixels).
namespace kairo.unity.surface
{
	public class TouchEvent
	{
		public const int TYPE_DOWN = 0;
		public const int TYPE_UP = 1;
		public const int TYPE_TAP = 5;
		public const int TYPE_MOVE = 8;

		public int type;
		// The point, and the move since the previous event.
		public int x;
		public int y;
		public int dx;
		public int dy;
		// Pinch change (percent).
		public int pinch;
		// The area the gesture began on.
		public TouchComponent component;

		public TouchEvent(int type, int x, int y, int dx, int dy, TouchComponent component)
		{
			this.type = type;
			this.x = x;
			this.y = y;
			this.dx = dx;
			this.dy = dy;
			this.component = component;
		}
	}
}
