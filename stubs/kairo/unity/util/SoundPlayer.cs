// Stand-in for the sound player: channels 0 (BGM) and 1 (SE) with volume and mute; plays silent clips.
using kairo.unity.ui;

namespace kairo.unity.util
{
	public class SoundPlayer
	{
		public const int CHANNELS = 2;
		public const int VOLUME_MAX = 255;

		private static readonly SoundPlayer instance_ = new SoundPlayer();

		private readonly int[] volume_ = { VOLUME_MAX, VOLUME_MAX };
		private readonly bool[] mute_ = new bool[CHANNELS];
		// Settings in force on the output (applied at once, and again by ReflectVolumeAndMute).
		private readonly int[] outVolume_ = { VOLUME_MAX, VOLUME_MAX };
		private readonly bool[] outMute_ = new bool[CHANNELS];
		private readonly Sound[] playing_ = new Sound[CHANNELS];

		private SoundPlayer()
		{
		}

		public static SoundPlayer GetInstance()
		{
			return instance_;
		}

		/// volume: 0..255.
		public void SetVolume(int channel, int volume)
		{
			volume_[channel] = System.Math.Max(0, System.Math.Min(VOLUME_MAX, volume));
			outVolume_[channel] = volume_[channel];
		}

		public void SetMute(int channel, bool mute)
		{
			mute_[channel] = mute;
			outMute_[channel] = mute;
			if (mute && playing_[channel] != null)
			{
				playing_[channel].Stop();
			}
		}

		/// Puts the channel settings in force on the output again.
		public void ReflectVolumeAndMute()
		{
			for (int i = 0; i < CHANNELS; i++)
			{
				outVolume_[i] = volume_[i];
				outMute_[i] = mute_[i];
			}
		}

		/// Plays the clip on its channel (BGM clips on 0, others on 1); a muted channel stays silent.
		public void Play(Sound sound)
		{
			if (sound == null)
			{
				return;
			}
			int ch = sound.GetSoundType() == Sound.TYPE_BGM ? 0 : 1;
			if (outMute_[ch] || outVolume_[ch] == 0)
			{
				return;
			}
			if (playing_[ch] != null && playing_[ch] != sound)
			{
				playing_[ch].Stop();
			}
			sound.Play();
			playing_[ch] = sound;
		}

		/// Whether the channel is muted on the output (tests read it).
		public bool IsMute(int channel)
		{
			return outMute_[channel];
		}
	}
}
