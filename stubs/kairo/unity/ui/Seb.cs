// Stand-in for a sprite set: blank art with fixed frames, each frame one 16x16 part from image 0.
namespace kairo.unity.ui
{
	public class Seb
	{
		// Frames per sprite set (animations divide and take modulo by it).
		internal const int FRAMES = 20;
		internal const int PART_SIZE = 16;

		// Part layout: [0] flags, [1] image index, [2] u, [3] v, [4] width, [5] height,
		// [6] x offset, [7] y offset, [8] [9] spare.

		private readonly ResourceManager manager_;
		// sprites_[frame][part]
		private readonly int[][][] sprites_;
		private int curFrame_;

		internal Seb(ResourceManager manager)
		{
			manager_ = manager;
			sprites_ = new int[FRAMES][][];
			for (int f = 0; f < FRAMES; f++)
			{
				sprites_[f] = new int[][] { new int[] { 0, 0, 0, 0, PART_SIZE, PART_SIZE, 0, 0, 0, 0 } };
			}
		}

		public ResourceManager GetManager()
		{
			return manager_;
		}

		public int GetMaxFrame()
		{
			return sprites_.Length;
		}

		public int GetCurFrame()
		{
			return curFrame_;
		}

		/// <summary>Advances the animation one frame, looping.</summary>
		public void Frame()
		{
			curFrame_ = (curFrame_ + 1) % sprites_.Length;
		}

		// A negative frame means the current one; others wrap into range.
		private int FrameIndex(int frame)
		{
			if (frame < 0)
			{
				return curFrame_;
			}
			return frame % sprites_.Length;
		}

		public int[][] GetSprites(int frame)
		{
			return sprites_[FrameIndex(frame)];
		}

		public int[][] GetSprites(int frame, int sub)
		{
			return GetSprites(frame);
		}

		public int[] GetSprite(int frame, int part)
		{
			int[][] parts = sprites_[FrameIndex(frame)];
			return parts[part % parts.Length];
		}

		public int[] GetSprite(int frame, int part, int sub)
		{
			return GetSprite(frame, part);
		}

		/// <summary>{x, y, width, height} around every part of every frame.</summary>
		public int[] GetBoundingRect()
		{
			int l = int.MaxValue, t = int.MaxValue, r = int.MinValue, b = int.MinValue;
			foreach (int[][] parts in sprites_)
			{
				foreach (int[] p in parts)
				{
					l = System.Math.Min(l, p[6]);
					t = System.Math.Min(t, p[7]);
					r = System.Math.Max(r, p[6] + p[4]);
					b = System.Math.Max(b, p[7] + p[5]);
				}
			}
			return new int[] { l, t, r - l, b - t };
		}

		public void Draw(Graphics g, float x, float y, Image[] img)
		{
			Draw(g, x, y, img, -1);
		}

		public void Draw(Graphics g, float x, float y, Image[] img, int frame)
		{
			DrawFrame(g, x, y, img, frame, -1);
		}

		/// <summary>Draws every part of a frame (nothing shows: the art is blank).</summary>
		public void DrawFrame(Graphics g, float x, float y, Image[] img, int frame, int flip)
		{
			foreach (int[] p in GetSprites(frame))
			{
				Image image = img != null && p[1] >= 0 && p[1] < img.Length ? img[p[1]] : null;
				g.DrawImage(image, x + p[6], y + p[7], p[2], p[3], p[4], p[5]);
			}
		}
	}
}
