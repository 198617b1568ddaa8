// Stand-in for a resource set: blank images, sprite sets and silent sounds, enough for every index the game uses.
namespace kairo.unity.ui
{
	public class ResourceManager
	{
		public const int SOUND_STATE_PLAY = 2;
		public const int SOUND_STATE_END = 3;

		// Media states: a clip that has finished (or not started) is prefetched.
		public static class mediaState
		{
			public const int STATE_PREFETCHED = SOUND_STATE_END;
		}

		internal const int IMAGES = 64;
		internal const int SEBS = 256;
		internal const int SOUNDS = 64;

		public Image[] img;
		public Seb[] seb;
		public Sound[] sound;

		/// <summary>Names the image, sprite and sound lists inside the data Load reads (the placeholders need none).</summary>
		public ResourceManager(string imgList, string sebList, string soundList, object option4, object option5, object option6, object option7)
		{
		}

		/// <summary>
		/// Loads a resource archive: given as bytes it holds images and sprite sets, given by name
		/// (a record path) it is a sound archive. Both are placeholders here: blank art, silent clips.
		/// </summary>
		public void Load(object source, int mode)
		{
			if (source is byte[])
			{
				img = new Image[IMAGES];
				for (int i = 0; i < img.Length; i++)
				{
					img[i] = new Image(Seb.PART_SIZE * 16, Seb.PART_SIZE * 16);
				}
				seb = new Seb[SEBS];
				for (int i = 0; i < seb.Length; i++)
				{
					seb[i] = new Seb(this);
				}
				if (sound == null)
				{
					sound = new Sound[0];
				}
			}
			else
			{
				if (source == null)
				{
					throw new System.ArgumentNullException("source");
				}
				sound = new Sound[SOUNDS];
				for (int i = 0; i < sound.Length; i++)
				{
					sound[i] = new Sound();
				}
				if (img == null)
				{
					img = new Image[0];
					seb = new Seb[0];
				}
			}
		}

		/// <summary>Releases the set: sounds stop; the blank art stays readable.</summary>
		public void Dispose()
		{
			if (sound != null)
			{
				foreach (Sound s in sound)
				{
					if (s != null)
					{
						s.Stop();
					}
				}
			}
		}

		public void DrawSeb(Graphics g, float x, float y)
		{
			DrawSeb(g, x, y, 0, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index)
		{
			DrawSeb(g, x, y, index, -1);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame)
		{
			seb[index].DrawFrame(g, x, y, img, frame, -1);
		}

		// Anchored at (x, y) by anchor (Graphics anchor bits); the blank stand-in draws it as DrawSeb.
		public void DrawSebAnchor(Graphics g, float x, float y, int index, int frame, int anchor) { seb[index].DrawFrame(g, x, y, img, frame, -1); }
		public void DrawSeb(Graphics g, float x, float y, int index, int frame, int flip)
		{
			seb[index].DrawFrame(g, x, y, img, frame, flip);
		}

		public void DrawSeb(Graphics g, float x, float y, int index, int frame, int flip, int alpha, int scale)
		{
			seb[index].DrawFrame(g, x, y, img, frame, flip);
		}
	}
}
