using java.lang;
using kairo.unity.ui;
using form;

namespace system.form
{
	/// <summary>
	/// "Connecting" screen shown over the game while KairoService delivers purchases on its
	/// thread. The thread sets close_ when it ends; the screen then closes.
	/// </summary>
	public class ConnectForm : MyFormBase
	{
		public static bool close_;

		/// <summary>
		/// The screen also closes after this long, in case the thread ended before it was made.
		/// </summary>
		private const long TIMEOUT = 30000;

		private long start_;
		private int frame_;

		public ConnectForm() : base(11)
		{
			close_ = false;
		}

		public override bool Init()
		{
			base.Init();
			start_ = JSystem.CurrentTimeMillis();
			frame_ = 0;
			return true;
		}

		public override bool Update()
		{
			base.Update();
			frame_ = (frame_ + 1) % 16;
			if (close_ || TIMEOUT < JSystem.CurrentTimeMillis() - start_) {
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			g.SetOrigin(0, 0);
			DrawWindow(g, 210, 110, "メッセージ", 12, 9, 28, MyFormBase.WNDFLAG_BOX);
			// One more dot every 4 frames, up to 3.
			string text = KairoText.LT("しばらくお待ちください");
			for (int i = 0; i < frame_ / 4; i++) {
				text += ".";
			}
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			g.DrawString(text, 105, 60, 2);
		}
	}
}
