// Stand-in for the renderer's image: a blank picture with a size; an offscreen's image renders on draw.
namespace kairo.unity.ui
{
	public class Image
	{
		public const int HCENTER = Graphics.HCENTER;
		public const int VCENTER = Graphics.VCENTER;
		public const int LEFT = Graphics.LEFT;
		public const int RIGHT = Graphics.RIGHT;
		public const int TOP = Graphics.TOP;
		public const int BOTTOM = Graphics.BOTTOM;

		public enum Format
		{
			Format_565,
			RGB,
			ARGB,
		}

		public enum Filter
		{
			Nearest,
			LINEAR,
		}

		private readonly int width_;
		private readonly int height_;

		// Set when the image is an offscreen's buffer.
		internal Offscreen owner_;

		internal Image(int width, int height)
		{
			width_ = width;
			height_ = height;
		}

		public int GetWidth()
		{
			return width_;
		}

		public int GetHeight()
		{
			return height_;
		}
	}
}
