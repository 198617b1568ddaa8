// Stand-in for a sound clip: silent; a one-shot ends at once, a loop plays until stopped.
namespace kairo.unity.ui
{
	public class Sound
	{
		public const int TYPE_BGM = 0;
		public const int TYPE_SE = 1;

		private int type_ = TYPE_SE;
		// Loop count; -1 loops for ever.
		private int loop_;
		private int state_ = ResourceManager.SOUND_STATE_END;

		internal Sound()
		{
		}

		public void SetSoundType(int type)
		{
			type_ = type;
		}

		public int GetSoundType()
		{
			return type_;
		}

		public void SetLoop(int loop)
		{
			loop_ = loop;
		}

		/// <summary>A silent clip: a looping one stays playing, any other has ended already.</summary>
		public void Play()
		{
			state_ = loop_ < 0 ? ResourceManager.SOUND_STATE_PLAY : ResourceManager.SOUND_STATE_END;
		}

		public void Stop()
		{
			state_ = ResourceManager.SOUND_STATE_END;
		}

		public int GetState()
		{
			return state_;
		}
	}
}
