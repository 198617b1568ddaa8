using System;
using kairo.unity.ui;
using kairo.unity.util;

namespace main
{
/// <summary>
/// Music and sound effects over resSound_. Music plays on channel 0, one track at a time; an
/// effect asked for during a frame is held and played once, after the frame's update.
/// </summary>
public partial class AppData
{
        /// <summary>Music track playing now, or BGM_NONE.</summary>
        private int bgmNo_ = BGM_NONE;
        /// <summary>Effect waiting for PlaySeFinal, or -1.</summary>
        private int seRequest_ = -1;

        private Sound GetSound(int no)
        {
                if (!cfg.MyConfig.SOUND_LOAD_OK || resSound_ == null || resSound_.sound == null)
                {
                        return null;
                }
                if (no < 0 || resSound_.sound.Length <= no)
                {
                        return null;
                }
                return resSound_.sound[no];
        }

        /// <summary>
        /// Plays music track no; BGM_NONE stops the music. Asking again for the track already
        /// playing keeps it going (the island asks every frame); a one-shot track that has ended
        /// starts again.
        /// </summary>
        public void PlayBgm(int no)
        {
                Sound now = GetSound(bgmNo_);
                if (no == bgmNo_ && no != BGM_NONE)
                {
                        if (now == null || now.GetState() != ResourceManager.SOUND_STATE_END)
                        {
                                return;
                        }
                }
                if (now != null)
                {
                        now.Stop();
                }
                bgmNo_ = no;
                Sound next = GetSound(no);
                if (next != null)
                {
                        SoundPlayer.GetInstance().Play(next);
                }
        }

        /// <summary>Asks for effect no this frame; the first asked wins.</summary>
        public void PlaySe(int no)
        {
                if (seRequest_ == -1)
                {
                        seRequest_ = no;
                }
        }

        /// <summary>Plays the effect asked for during the frame (called by the form manager after each update).</summary>
        public void PlaySeFinal()
        {
                int no = seRequest_;
                seRequest_ = -1;
                if (no == -1)
                {
                        return;
                }
                Sound se = GetSound(no);
                if (se != null)
                {
                        SoundPlayer.GetInstance().Play(se);
                }
        }

        /// <summary>A short fanfare: plays at once and takes the place of any effect asked for this frame.</summary>
        public void PlayJingle(int no)
        {
                seRequest_ = -1;
                Sound jingle = GetSound(no);
                if (jingle != null)
                {
                        SoundPlayer.GetInstance().Play(jingle);
                }
        }
}
}
