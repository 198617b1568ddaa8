using System.Threading;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using form;
using main;

namespace system.form
{
	/// <summary>
	/// The language button of the title screen and the language list it opens. Choosing another
	/// language runs the title's callback, which restarts from the boot form.
	/// </summary>
	public class LanguageForm : MyFormBase
	{
		/// <summary>
		/// Touch kind of the button; the button keeps its touches (OnTouchEvent).
		/// </summary>
		private const int TOUCH_KIND = 40;
		/// <summary>
		/// List row touches; the low 16 bits carry the row.
		/// </summary>
		private const int TOUCHTYPE_ROW = 0x3C0000;
		private const int WIDTH = 64;
		private const int HEIGHT = 18;
		private const int ROW_HEIGHT = 20;

		private static readonly string[] CODES = { "ja-JP", "en-US", "zh-CN", "zh-TW", "ko-KR" };
		private static readonly string[] NAMES = { "日本語", "English", "简体中文", "繁體中文", "한국어" };

		/// <summary>
		/// The title's callback from the last DrawButton.
		/// </summary>
		private static ThreadStart changed_;

		private int select_;

		private LanguageForm() : base(14)
		{
		}

		/// <summary>
		/// The list entry of a language code: the same code, else the same language.
		/// </summary>
		private static int IndexOf(string code)
		{
			int index = System.Array.IndexOf(CODES, code);
			for (int i = 0; index < 0 && i < CODES.Length; i++) {
				if (code != null && code.StartsWith(CODES[i].Substring(0, 2))) {
					index = i;
				}
			}
			return index < 0 ? 0 : index;
		}

		/// <summary>
		/// Draws the button at the right of the screen at y.
		/// </summary>
		public static void DrawButton(Graphics g, ThreadStart changed, int y)
		{
			changed_ = changed;
			int x = surface.SurfaceManager.view_.GetGameWidth() - WIDTH - 20;
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(x, y, WIDTH, HEIGHT);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(NAMES[IndexOf(Language.GetLanguageCode())], x + WIDTH / 2, y + 2, Image.TOP | Image.HCENTER);
			surface.GameView.AddTouch(g, TOUCH_KIND, x, y, WIDTH, HEIGHT);
		}

		/// <summary>
		/// False when the touch was on the button (a tap opens the list).
		/// </summary>
		public static bool OnTouchEvent(TouchEvent e)
		{
			if (e.component == null || e.component.id != TOUCH_KIND) {
				return true;
			}
			if (e.type == TouchEvent.TYPE_TAP) {
				FormManager.GetInstance().Push(new LanguageForm());
			}
			return false;
		}

		public override bool Init()
		{
			base.Init();
			select_ = IndexOf(Language.GetLanguageCode());
			SetSoftLabel(0, 3);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				select_ = (select_ - 1 + CODES.Length) % CODES.Length;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				select_ = (select_ + 1) % CODES.Length;
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				bool change = select_ != IndexOf(Language.GetLanguageCode());
				Pop();
				if (change) {
					Language.SetLanguageCode(CODES[select_]);
					changed_();
				}
				return true;
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			g.SetOrigin(0, 0);
			int[] rect = DrawWindow(g, 160, CODES.Length * ROW_HEIGHT + 36, "Language", 6, 6, 6, MyFormBase.WNDFLAG_BOX);
			int x = rect[WNDRET_BOX_LEFT] + 2;
			int w = rect[WNDRET_BOX_WIDTH] - 4;
			for (int i = 0; i < CODES.Length; i++) {
				int y = rect[WNDRET_BOX_TOP] + 4 + i * ROW_HEIGHT;
				if (i == select_) {
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(x, y - 2, w, ROW_HEIGHT - 2);
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(NAMES[i], x + w / 2, y, Image.TOP | Image.HCENTER);
				surface.GameView.AddTouch(g, 11, x, y - 2, w, ROW_HEIGHT - 2, TOUCHTYPE_ROW | i);
			}
		}

		public override int GetTouchValue(int type, int index)
		{
			if ((type & -65536) == TOUCHTYPE_ROW) {
				return select_;
			}
			return base.GetTouchValue(type, index);
		}

		public override void SetTouchValue(int type, int value)
		{
			if ((type & -65536) == TOUCHTYPE_ROW) {
				select_ = value;
				return;
			}
			base.SetTouchValue(type, value);
		}
	}
}
