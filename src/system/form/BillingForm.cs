using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using form;
using main;
using market;
using system.billing;
using system.billing.ui;

namespace system.form
{
	/// <summary>
	/// The billing screens, by type: 2 the hand-over notice of a purchase (its task is provisioned
	/// when the notice closes); 3, 9 and 10 the medal shop (10 opens because medals ran short);
	/// 4 the ad-off purchase of item_; 5 the medal history. popup: opened over another screen
	/// (false when it stands in for the exchange house).
	/// </summary>
	public class BillingForm : MyFormBase
	{
		public const int TYPE_NOTICE = 2;
		public const int TYPE_AD_OFF = 4;
		public const int TYPE_HISTORY = 5;
		public const int TYPE_SHOP_SHORT = 10;

		/// <summary>
		/// Shop row touches; the low 16 bits carry the row.
		/// </summary>
		private const int TOUCHTYPE_ROW = 0x3E0000;
		private const int ROWS = 6;
		private const int ROW_HEIGHT = 18;

		public BillingItem item_;

		private int type_;
		private bool popup_;
		private ApplyTask task_;
		// Shop: the medal packs on sale.
		private Vector list_ = new Vector();
		private int select_;
		private int scroll_;

		public BillingForm(int type, bool popup) : base(10)
		{
			this.type_ = type;
			this.popup_ = popup;
		}

		public BillingForm(int type, ApplyTask task) : base(10)
		{
			this.type_ = type;
			this.task_ = task;
			this.popup_ = true;
		}

		public override bool Init()
		{
			base.Init();
			MyBilling billing = MyBilling.GetInstance();
			select_ = 0;
			scroll_ = 0;
			list_ = new Vector();
			if (IsShop()) {
				// The packs sold now are the consumable medals; the numbered ones only restore
				// older purchases.
				Vector all = billing.GetItemList(true);
				for (int i = 0; i < all.Size(); i++) {
					BillingItem item = (BillingItem)all.ElementAt(i);
					if (item.Check(BillingItem.FLAG_CONSUME) && !item.Check(BillingItem.FLAG_NOTSALE)) {
						list_.AddElement(item);
					}
				}
			}
			if (type_ == TYPE_NOTICE) {
				SetSoftLabel(0, 9);
			}
			else if (type_ == TYPE_HISTORY) {
				SetSoftLabel(20, 3);
			}
			else {
				SetSoftLabel(0, 3);
			}
			return true;
		}

		private bool IsShop()
		{
			return type_ != TYPE_NOTICE && type_ != TYPE_AD_OFF && type_ != TYPE_HISTORY;
		}

		public override bool Update()
		{
			base.Update();
			bool decide = canvas_.CheckKeyPulse(Canvas.KEY_SELECT);
			if (type_ == TYPE_NOTICE) {
				if (decide || apdat_.IsPushSoftLabel(9)) {
					// Handed over while this form is on top, then closed.
					MyBilling.GetInstance().Provisioning(task_);
					return Pop();
				}
				return true;
			}
			if (apdat_.IsPushSoftLabel(3)) {
				return Pop();
			}
			if (type_ == TYPE_HISTORY) {
				int size = apdat_.player_ == null ? 0 : apdat_.player_.coinHistory_.Size();
				if (canvas_.CheckKeyRepeat(Canvas.KEY_UP) && 0 < scroll_) {
					scroll_--;
				}
				if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN) && scroll_ + ROWS < size) {
					scroll_++;
				}
				if (apdat_.IsPushSoftLabel(20)) {
					ShowPurchaseLog();
				}
				return true;
			}
			if (type_ == TYPE_AD_OFF) {
				if (decide && item_ != null && item_.GetState() == BillingItem.STATE_SALE) {
					return RequestPurchase(item_);
				}
				return true;
			}
			if (list_.Size() == 0) {
				return true;
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP)) {
				select_ = (select_ - 1 + list_.Size()) % list_.Size();
			}
			if (canvas_.CheckKeyRepeat(Canvas.KEY_DOWN)) {
				select_ = (select_ + 1) % list_.Size();
			}
			if (select_ < scroll_) {
				scroll_ = select_;
			}
			if (scroll_ + ROWS <= select_) {
				scroll_ = select_ - ROWS + 1;
			}
			if (decide) {
				BillingItem item = (BillingItem)list_.ElementAt(select_);
				// The hand-over refuses medals past the cap, so such a pack is not sold.
				if (MyBilling.TICKET_MAX < apdat_.GetTicketNum() + item.GetProvisionValue()) {
					return Push(LT("ﾒﾀﾞﾙは<0>枚までしか持てません", "" + MyBilling.TICKET_MAX));
				}
				return RequestPurchase(item);
			}
			return true;
		}

		/// <summary>
		/// After the store's purchase dialog the store is asked what it owns now. A purchase the
		/// server accepts is handed over through its apply task (a notice form for medals);
		/// otherwise nothing was bought.
		/// </summary>
		private bool RequestPurchase(BillingItem item)
		{
			MyBilling billing = MyBilling.GetInstance();
			billing.UpdateBillingItems(true, true);
			if (item.GetState() != BillingItem.STATE_PURCHASED) {
				return Push(LT("購入されませんでした"));
			}
			billing.RegistApplyTask(true);
			billing.UpdateApplyTask(true);
			return true;
		}

		/// <summary>
		/// The store's purchase log in the device's dialog, for an inquiry.
		/// </summary>
		private void ShowPurchaseLog()
		{
			PurchaseLogView view = new PurchaseLogView(LT("購入履歴"));
			view.SetLog(BillingManager.GetInstance().GetPurchaseLog().Size(), Market.GetInstance().GetPurchaseStringList(), true);
			view.Show();
		}

		/// <summary>
		/// A medal pack's name: its count and the set word of the item name ("ﾒﾀﾞﾙ|枚|枚ｾｯﾄ").
		/// </summary>
		private static string PackName(BillingItem item)
		{
			string[] parts = StringUtil.Split(item.GetName(), "|");
			return item.GetProvisionValue() + parts[parts.Length - 1];
		}

		public override void Draw(Graphics g)
		{
			base.Draw(g);
			g.SetOrigin(0, 0);
			if (type_ == TYPE_NOTICE) {
				DrawNotice(g);
			}
			else if (type_ == TYPE_AD_OFF) {
				DrawAdOff(g);
			}
			else if (type_ == TYPE_HISTORY) {
				DrawHistory(g);
			}
			else {
				DrawShop(g);
			}
		}

		private void DrawNotice(Graphics g)
		{
			int[] rect = DrawWindow(g, 214, 117, "報告", 6, 6, 28, MyFormBase.WNDFLAG_BOX);
			int x = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] / 2;
			int y = rect[WNDRET_BOX_TOP] + 8;
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(SecureString.ToString(task_.name_), x, y, Image.TOP | Image.HCENTER);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			if (MyBilling.TICKET_PRODUCT.Equals(SecureString.ToString(task_.provisionType_))) {
				g.DrawString(LT("ﾒﾀﾞﾙ <0>枚", "" + task_.provisionValueI_.Get()), x, y + 18, Image.TOP | Image.HCENTER);
			}
			g.DrawString("が届きました", x, y + 36, Image.TOP | Image.HCENTER);
			surface.GameView.AddTouch(4);
		}

		private void DrawAdOff(Graphics g)
		{
			int[] rect = DrawWindow(g, 220, 150, "広告OFF", 6, 6, 28, MyFormBase.WNDFLAG_BOX);
			int x = rect[WNDRET_BOX_LEFT] + 4;
			int y = rect[WNDRET_BOX_TOP] + 4;
			if (item_ == null) {
				return;
			}
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(item_.GetName(), x, y);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			string[] lines = StringUtil.Split(item_.GetExplain(), "<br>");
			for (int i = 0; i < lines.Length; i++) {
				g.DrawString(lines[i], x, y + 18 + i * 16);
			}
			int cx = rect[WNDRET_BOX_LEFT] + rect[WNDRET_BOX_WIDTH] / 2;
			int by = rect[WNDRET_BOX_BOTTOM] - 22;
			if (item_.GetState() != BillingItem.STATE_SALE) {
				g.DrawString("購入済み", cx, by, Image.TOP | Image.HCENTER);
				return;
			}
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(cx - 50, by - 2, 100, 18);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(item_.GetPrice(), cx, by, Image.TOP | Image.HCENTER);
			// Key 20: a select click.
			surface.GameView.AddTouch(g, 2, cx - 50, by - 2, 100, 18, 20);
		}

		private void DrawShop(Graphics g)
		{
			int[] rect = DrawWindow(g, popup_ ? 214 : 234, ROWS * ROW_HEIGHT + 64, "ﾒﾀﾞﾙ購入", 6, 24, 6, MyFormBase.WNDFLAG_BOX);
			int x = rect[WNDRET_BOX_LEFT] + 2;
			int w = rect[WNDRET_BOX_WIDTH] - 4;
			g.SetColor(AppData.COLOR_FONT_BLACK);
			string head = LT("所持ﾒﾀﾞﾙ <0>枚", "" + apdat_.GetTicketNum());
			if (type_ == TYPE_SHOP_SHORT) {
				head = LT("ﾒﾀﾞﾙがたりません") + " " + head;
			}
			g.DrawString(head, x, rect[WNDRET_BOX_TOP] - 20);
			for (int i = scroll_; i < scroll_ + ROWS && i < list_.Size(); i++) {
				BillingItem item = (BillingItem)list_.ElementAt(i);
				int y = rect[WNDRET_BOX_TOP] + 4 + (i - scroll_) * ROW_HEIGHT;
				if (i == select_) {
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(x, y - 2, w, ROW_HEIGHT - 2);
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(PackName(item), x + 4, y);
				g.DrawString(item.GetPrice(), x + w - 4, y, Image.TOP | Image.RIGHT);
				// Kind 11: the first touch picks the row, a second one buys.
				surface.GameView.AddTouch(g, 11, x, y - 2, w, ROW_HEIGHT - 2, TOUCHTYPE_ROW | i);
			}
		}

		private void DrawHistory(Graphics g)
		{
			int[] rect = DrawWindow(g, 230, ROWS * ROW_HEIGHT + 64, "購入履歴", 6, 24, 6, MyFormBase.WNDFLAG_BOX);
			int x = rect[WNDRET_BOX_LEFT] + 4;
			int right = rect[WNDRET_BOX_RIGHT] - 4;
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(LT("有料ﾒﾀﾞﾙ <0>枚", "" + MyBilling.GetInstance().GetPurchaseMedal()) + "  " + LT("所持ﾒﾀﾞﾙ <0>枚", "" + apdat_.GetTicketNum()), x, rect[WNDRET_BOX_TOP] - 20);
			FastVector<long[]> history = apdat_.player_ == null ? null : apdat_.player_.coinHistory_;
			if (history == null || history.Size() == 0) {
				g.DrawString("履歴がありません", x, rect[WNDRET_BOX_TOP] + 4);
				return;
			}
			JCalendar c = JCalendar.GetInstance();
			for (int i = scroll_; i < scroll_ + ROWS && i < history.Size(); i++) {
				// {time, coin type, count before, count after}
				long[] row = history.ElementAt(i);
				int y = rect[WNDRET_BOX_TOP] + 4 + (i - scroll_) * ROW_HEIGHT;
				c.SetTimeInMillis(row[0]);
				g.DrawString((c.Get(JCalendar.MONTH) + 1) + "/" + c.Get(JCalendar.DATE) + " " + StringUtil.FormatString("" + c.Get(JCalendar.HOUR_OF_DAY), 2, '0') + ":" + StringUtil.FormatString("" + c.Get(JCalendar.MINUTE), 2, '0'), x, y);
				g.DrawString(SubForm.GET_COIN_TYPE_STR[(int)row[1]], x + 78, y);
				g.DrawString(row[2] + "→" + row[3], right, y, Image.TOP | Image.RIGHT);
			}
		}

		/// <summary>
		/// The ad-off button of the title screen; null (nothing drawn) once the item is not on sale.
		/// frame 0 or 1 blinks it. Returns the touch area {x, y, w, h}.
		/// </summary>
		public static int[] DrawAdOffButtoan(Graphics g, int x, int y, int width, int height, int frame)
		{
			BillingItem item = MyBilling.GetInstance().GetItem(MyBilling.ITEM_AD_OFF);
			if (item == null || item.GetState() != BillingItem.STATE_SALE) {
				return null;
			}
			g.SetColor(frame == 0 ? 0xD04040 : 0xE87070);
			g.FillRect(x, y, width, height);
			g.SetColor(0xFFFFFF);
			g.DrawString(LT("広告を消す"), x + width / 2, y + 2, Image.TOP | Image.HCENTER);
			return new int[] { x, y, width, height };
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
