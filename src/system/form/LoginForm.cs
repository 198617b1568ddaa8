using kairo.unity.surface;
using kairo.unity.ui;
using form;
using main;

namespace system.form
{
	/// <summary>
	/// The sign-in button of the title screen (the game service of the device).
	/// </summary>
	public class LoginForm
	{
		/// <summary>
		/// Touch kind of the button; the button keeps its touches (OnTouchEvent).
		/// </summary>
		private const int TOUCH_KIND = 41;
		private const int WIDTH = 64;
		private const int HEIGHT = 18;

		private static bool signedIn_;

		public static void DrawButton(Graphics g, int x, int y)
		{
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(x, y, WIDTH, HEIGHT);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(MyFormBase.LT(signedIn_ ? "ログアウト" : "ログイン"), x + WIDTH / 2, y + 2, Image.TOP | Image.HCENTER);
			surface.GameView.AddTouch(g, TOUCH_KIND, x, y, WIDTH, HEIGHT);
		}

		/// <summary>
		/// False when the touch was on the button (a tap signs in or out).
		/// </summary>
		public static bool OnTouchEvent(TouchEvent e)
		{
			if (e.component == null || e.component.id != TOUCH_KIND) {
				return true;
			}
			if (e.type == TouchEvent.TYPE_TAP) {
				if (signedIn_) {
					native.AppPlugin.SignOut();
					signedIn_ = false;
				}
				else {
					native.AppPlugin.SignIn();
					signedIn_ = native.AppPlugin.IsSignedIn();
					if (!signedIn_) {
						FormManager.GetInstance().Push(SubForm.MakeDialog(MyFormBase.LT("ログインできませんでした")));
					}
				}
			}
			return false;
		}
	}
}
