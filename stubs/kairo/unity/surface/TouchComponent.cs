// Framework: a touch area registered on a surface while drawing (surface pixels).
namespace kairo.unity.surface
{
	public class TouchComponent
	{
		public int id;
		public int value;
		// Where the area was painted (its top-left).
		public int paintX;
		public int paintY;
		public float x;
		public float y;
		public float width;
		public float height;
		public TouchOption option;
		public SurfaceBase surface;

		public TouchComponent(SurfaceBase surface, int id, float x, float y, float width, float height, int value, TouchOption option)
		{
			this.surface = surface;
			this.id = id;
			this.value = value;
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
			this.option = option;
			paintX = (int)x;
			paintY = (int)y;
		}

		/// <summary>A key naming the area by id and value, kept across frames.</summary>
		public long GetKey()
		{
			return ((long)id << 32) | (uint)value;
		}

		public static int GetId(long key)
		{
			return (int)(key >> 32);
		}

		public static int GetValue(long key)
		{
			return (int)(key & 0xFFFFFFFFL);
		}

		/// <summary>Whether the surface point (px, py) lies in the area or its margins.</summary>
		public bool Contains(float px, float py)
		{
			float l = x, t = y, r = x + width, b = y + height;
			if (option != null)
			{
				l -= option.marginLeft_;
				r += option.marginRight_;
				t -= option.marginTop_;
				b += option.marginBottom_;
			}
			return l <= px && px < r && t <= py && py < b;
		}
	}
}
