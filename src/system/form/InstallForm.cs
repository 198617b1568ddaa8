using data;
using game;
using kairo.unity.ui;
using form;
using main;
using system.install;

namespace system.form
{
	/// <summary>
	/// The members screen (mode 0, from the action menu): the maker's apps with their install
	/// bonus. Choosing an app that is installed gives its bonus; otherwise its store page opens.
	/// The caller saves the game when the screen closes.
	/// </summary>
	public class InstallForm : MyFormBase
	{
		/// <summary>
		/// Row touches; the low 16 bits carry the row.
		/// </summary>
		private const int TOUCHTYPE_ROW = 0x3F0000;
		private const int ROWS = 5;
		private const int ROW_HEIGHT = 30;

		private int select_;
		private int scroll_;

		/// <summary>
		/// mode 0, the list from the action menu, is the only mode.
		/// </summary>
		public InstallForm(int mode) : base(12)
		{
		}

		public override bool Init()
		{
			base.Init();
			MyInstall.GetInstance().Sync();
			select_ = 0;
			scroll_ = 0;
			SetSoftLabel(0, 3);
			return true;
		}

		public override bool Update()
		{
			base.Update();
			Install[] list = apdat_.installList_;
			if (list == null || list.Length == 0) {
				Pop();
				return Push(LT("対象のアプリはありません"));
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				select_ = (select_ - 1 + list.Length) % list.Length;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				select_ = (select_ + 1) % list.Length;
			}
			// Keep the chosen row in view.
			if (select_ < scroll_) {
				scroll_ = select_;
			}
			if (scroll_ + ROWS <= select_) {
				scroll_ = select_ - ROWS + 1;
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT)) {
				return Decide(list[select_]);
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			return true;
		}

		private bool Decide(Install ins)
		{
			if (ins.IsGet()) {
				return Push(LT("ボーナスは受け取り済みです"));
			}
			MyInstall install = MyInstall.GetInstance();
			if (install.CheckBonus(ins)) {
				install.GiveBonus(ins);
				return Push(LT("<0>のボーナスを受け取りました", ins.name_));
			}
			// Not installed yet: off to its store page.
			Canvas.OpenBrowser(ins.url_);
			return true;
		}

		private string BonusText(Install ins)
		{
			switch (ins.bonusType_) {
			case Course.GET_EVENT_TYPE_POINT:
				return Player.GetPointName((Player.POINT)ins.bonusID_) + " " + ins.bonusNum_;
			case Course.GET_EVENT_TYPE_ITEM:
				return apdat_.consList_[ins.bonusID_].name_ + " x" + ins.bonusNum_;
			case Course.GET_EVENT_TYPE_EQUIP:
				return apdat_.equipList_[ins.bonusID_].name_ + " x" + ins.bonusNum_;
			case Course.GET_EVENT_TYPE_BUILD:
				return apdat_.chipModel_[ins.bonusID_].name_ + " x" + ins.bonusNum_;
			case Course.GET_EVENT_TYPE_MONEY:
				return YEN(ins.bonusNum_);
			}
			return string.Empty;
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			Install[] list = apdat_.installList_;
			if (list == null) {
				return;
			}
			g.SetOrigin(0, 0);
			int[] rect = DrawWindow(g, 220, ROWS * ROW_HEIGHT + 40, "ﾒﾝﾊﾞｰｽﾞ", 6, 6, 6, MyFormBase.WNDFLAG_BOX);
			int x = rect[WNDRET_BOX_LEFT] + 2;
			int w = rect[WNDRET_BOX_WIDTH] - 4;
			for (int i = scroll_; i < scroll_ + ROWS && i < list.Length; i++) {
				Install ins = list[i];
				int y = rect[WNDRET_BOX_TOP] + 4 + (i - scroll_) * ROW_HEIGHT;
				if (i == select_) {
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(x, y - 2, w, ROW_HEIGHT - 2);
				}
				g.SetColor(ins.IsGet() ? AppData.COLOR_FONT_GRAY : AppData.COLOR_FONT_BLACK);
				g.DrawString(ins.name_, x + 4, y);
				g.DrawString(BonusText(ins), x + 4, y + 14);
				g.DrawString(ins.IsGet() ? "受取済" : "ｲﾝｽﾄｰﾙ", x + w - 4, y, Image.TOP | Image.RIGHT);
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
