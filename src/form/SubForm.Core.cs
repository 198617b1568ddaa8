using System.Collections.Generic;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using java.util;
using data;
using game;
using main;

namespace form
{
	/// <summary>
	/// The part of SubForm the other pieces share: its type numbers, fields, constructors and the
	/// factories that build the common dialogs, talk windows and event windows.
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable
	{
		/* ---------------------------------------------------------
		 * TYPES
		 * The Init/Update/Draw dispatch runs in type order.
		 * --------------------------------------------------------- */

		internal const int TYPE_INVEST_ISLAND = 47;
		internal const int TYPE_ACTION_MENU = 48;
		internal const int TYPE_ITEM_MENU = 49;
		internal const int TYPE_ARRIVE_ISLAND = 50;
		internal const int TYPE_ITEM_SHOP = 51;
		internal const int TYPE_GOLD_SHOP = 52;
		internal const int TYPE_CHIP_INFO = 53;
		internal const int TYPE_OPEN_ROAD = 54;
		internal const int TYPE_GAME_EVENT = 55;
		internal const int TYPE_VIEW_CHANGE = 56;
		internal const int TYPE_FIND_ISLAND = 57;
		internal const int TYPE_ISLAND_ALL_CLEAR = 58;
		internal const int TYPE_TROPHY = 59;
		internal const int TYPE_MONEY_TABLE = 60;
		internal const int TYPE_MY_ISLAND_INFO = 61;
		internal const int TYPE_REBUILD_PICTURE_BOOK = 62;
		internal const int TYPE_MASTER_LIST = 63;
		internal const int TYPE_MASTER_MENU = 64;
		internal const int TYPE_MASTER_HOUSE = 65;
		internal const int TYPE_SHOW_RESERVE_CASKET = 66;
		internal const int TYPE_CHECK_MARKET_LIST = 67;
		internal const int TYPE_SMITH_EQUIP = 68;
		internal const int TYPE_BATTLE_WIN = 69;
		internal const int TYPE_OPERATIONS = 70;
		internal const int TYPE_LINEUP = 71;
		internal const int TYPE_MARKET_NOTES = 72;
		internal const int TYPE_USER_SEND = 73;
		internal const int TYPE_PASS_DECODE = 74;
		internal const int TYPE_RECOVERY_RECEIVE = 75;
		internal const int TYPE_HTTP_CONNECT_ERR = 76;
		internal const int TYPE_REVIEW = 77;
		internal const int TYPE_POINT_CHECK_DIALOG = 78;
		internal const int TYPE_RECEIVED_MARKET = 79;
		internal const int TYPE_TOTAL_RANK = 80;
		internal const int TYPE_AD_OFF_SHOP = 81;
		internal const int TYPE_VEHICLE_SELECT = 82;
		internal const int TYPE_INSTALL_BONUS = 84;
		internal const int TYPE_USER_AGREEMENT = 85;
		internal const int TYPE_BONUS_OLDPURCHASE = 86;
		internal const int TYPE_HIGH_SCORE = 87;
		// Never pushed: only read after an exchange dialog.
		internal const int TYPE_GOTO_EXCHANGE_MONEY = 86;

		/* ---------------------------------------------------------
		 * OTHER CONSTANTS
		 * --------------------------------------------------------- */

		internal static readonly string BUTTONSTR_HAI_IIE = "はい\tいいえ";
		// The label of a dialog made without buttons.
		internal static readonly string BUTTONSTR_OK = "了解";
		// Labels of the site dialog shown for a "no my menu" error.
		internal static readonly string BUTTONSTR_SITE = "サイトへ\t閉じる";

		// One medal buys 100 money (the exchange pays needCoin_ * 100 for GOLD).
		internal const int MONEY_BY_ONE_COIN = 100;
		// At most 100 medals are offered in one exchange; the same 100 is a full-size scale.
		internal const int EXCHANGE_COIN_UPPER_LIMIT = 100;
		// Medals for the agency's cheap and premium course (select_ 0 and 1).
		internal static readonly int[] GACHA_COST = new int[] { 10, 30 };
		// What a medal exchange turns medals into: food, wood, or money for GOLD.
		internal static readonly Dictionary<Player.POINT, string> POINT_NAMES = new Dictionary<Player.POINT, string>
		{
			{ Player.POINT.FOOD, "食料" },
			{ Player.POINT.WOOD, "木材" },
			{ Player.POINT.GOLD, "お金" },
		};

		// Form id of every SubForm (FormManager and the draw code test GetId() == 5).
		internal const int FORM_ID = 5;

		/* ---------------------------------------------------------
		 * FIELDS
		 * --------------------------------------------------------- */

		// The kind of screen (TYPE_*, or the plain numbers 0..46).
		public int type_;
		// Top-left of a menu window; a centred window adds the centring offset in Draw.
		internal int x_;
		internal int y_;

		internal int mode_;
		internal int processStep_;
		internal int tmpStep_;
		internal int frame_;
		internal int frame2_;
		internal int fadeFrame_;
		internal int scaleFrame_;
		internal int loopCounter_;
		internal int jingle_ = -1;
		// Frames left during which the form only redraws the stack (FormManager sets 5).
		internal int wait_;
		// 1 while the form underneath is drawn through this one.
		internal int waitArg_;
		// Set for one frame to hide the form until it is active again.
		internal bool untilActiveHide_;

		// Selection state.
		internal int select_;
		internal int select2_;
		internal int selectX_;
		internal int selectY_;
		internal int focus_;
		internal int scrollValue_;
		internal int scrollMaximum_;
		internal int page_;
		internal int pagesNum_;
		internal int pressTime_;
		internal int mainMenuSelect_;
		// Menu entries: int[]{ id, enable } in the order added.
		internal Vector menus_;

		// General-purpose values each type uses its own way.
		internal int value1_;
		internal int value2_;
		internal int value3_;
		internal int value4_;
		internal int arg1_;
		internal int[] list1_;
		internal int[][] qlist1_;
		internal Vector ary1_;
		internal Vector ary2_;

		// Dialogs.
		internal string text_;
		internal string[] textAry_;
		internal int textIdx_;
		internal TextLayout textLay_;
		internal string[] selectButtons_;
		// Set by the caller to tell its dialogs apart when their result_ is read.
		public int dialogId_;
		// The pending medal-exchange dialog (see UpdateDialogExchangeMoney).
		internal SubForm dialogExchangeMoney_;
		internal int needCoin_;
		internal long needMoney_;
		internal Player.POINT needPointType_;

		// Talk window.
		internal int talkType_;
		public int humanCharaIndex_;

		// Event window and event art.
		internal int eventType_;
		internal int eventID_;
		internal string eventText_;
		internal int[] eventAnim_;
		// Image number of the event picture (the first line of an event message), -1 for the default.
		internal int eventImage_ = -1;
		internal ResourceManager resEvent_;
		internal ResourceManager resFriend_;

		// Newspaper.
		internal string newsHeadLine_;

		// Save window.
		internal int saveState_;
		internal bool saveAuto_;

		// New game.
		internal bool takeData_;
		internal Enemy targetEnemy_;

		// Build menu.
		internal int buildCategory_;
		internal int[][][] buildList_;

		// Research.
		internal Research research_;
		internal int researchNumInputLR_;

		// Items.
		internal Equip equipItem_;
		internal Equip compEquip_;
		internal Consumables consItem_;
		internal Consumables createCons_;
		internal Survival lvupSurvival_;
		internal int createNum_;

		// Map, islands and areas.
		internal MapChip chip_;
		internal Island island_;
		internal WorldChip wChip_;
		internal Area breakArea_;
		internal Offscreen imgGameScreenFindArea_;
		internal bool bDrawGameOffscreen_;
		internal int oldCurrentMapIndex_;
		internal int reserveMapType_;
		internal int orgScale_;

		// Search end.
		internal SearchCourse endCourse_;
		internal int achievePoint_;
		internal int charPos_;
		internal int getGoldNum_;
		internal int perfectFirstGet_;

		// Clear point.
		internal long[] clearPoint_;
		internal long totalPoint_;
		internal bool intro_;

		// Battle.
		internal BattleCommand command_;

		// Worker thread (Run in SubForm.DrawHelpers) and what it brings back.
		internal JThread th_;
		internal bool downloadResult_;
		internal byte[] receiveData_;
		internal bool rankMode_;
		internal string[] ranks_;
		internal market.MarketConvert.MarketConvertData marketItem_;

		// Inquiry and password screens.
		internal string sendName_;
		internal string sendAsk_;
		internal bool sendState_;
		internal int sendStep_;
		internal string passWord_;
		internal string passDecode_;

		/* ---------------------------------------------------------
		 * CONSTRUCTORS
		 * --------------------------------------------------------- */

		/// <summary>A form of no type; BootForm makes one only to load the class.</summary>
		public SubForm() : this(-1, 0, 0)
		{
		}

		public SubForm(int type) : this(type, 0, 0)
		{
		}

		/// <summary>A form of type; menus open their window at (x, y).</summary>
		public SubForm(int type, int x, int y) : base(FORM_ID)
		{
			type_ = type;
			x_ = x;
			y_ = y;
			result_ = -1;
			dialogId_ = -1;
		}

		/// <summary>True while the form is on the stack; KairoService waits on it.</summary>
		public bool CheckUsable()
		{
			return IsAlive();
		}

		public override bool Finish()
		{
			// The event art belongs to this form only.
			if (resEvent_ != null)
			{
				resEvent_.Dispose();
				resEvent_ = null;
			}
			if (resFriend_ != null)
			{
				resFriend_.Dispose();
				resFriend_ = null;
			}
			return base.Finish();
		}

		/// <summary>True for the menu kinds (column 3 of configData_): they stack and draw together.</summary>
		public bool IsMenu()
		{
			return 0 <= type_ && type_ < configData_.Length && configData_[type_][3] == 1;
		}

		/// <summary>The soft labels of this type: columns 0 and 1 of configData_ (left, right).</summary>
		public void SetSoftlabel()
		{
			if (type_ < 0 || configData_.Length <= type_)
			{
				SetSoftLabel(0, 0);
				return;
			}
			SetSoftLabel(configData_[type_][0], configData_[type_][1]);
		}

		/// <summary>The soft label text number n (SetSoftLabel takes it as a string).</summary>
		internal string createString(int n)
		{
			return AppData.softLabels_[n];
		}

		/* ---------------------------------------------------------
		 * DIALOGS
		 * --------------------------------------------------------- */

		/// <summary>A message with one acknowledge button.</summary>
		public static SubForm MakeDialog(string text)
		{
			return MakeDialog(text, null, 0);
		}

		/// <summary>A message with the tab-separated buttons cmds; result_ is the index chosen.</summary>
		public static SubForm MakeDialog(string text, string cmds)
		{
			return MakeDialog(text, cmds, 0);
		}

		/// <summary>As above, with the button defaultSelect chosen at first.</summary>
		public static SubForm MakeDialog(string text, string cmds, int defaultSelect)
		{
			SubForm form = new SubForm(1);
			form.InitDialog(text, cmds);
			form.select_ = defaultSelect;
			if (form.select_ < 0 || form.selectButtons_.Length <= form.select_)
			{
				form.select_ = 0;
			}
			return form;
		}

		/// <summary>
		/// The "not registered" error: a dialog whose first button opens the site (type 12).
		/// </summary>
		public static SubForm MakeNoMymenu(string text)
		{
			SubForm form = new SubForm(12);
			form.InitDialog(text, BUTTONSTR_SITE);
			return form;
		}

		/// <summary>Sets the message and the buttons (tab-separated; none gives one acknowledge button).</summary>
		internal void InitDialog(string text, string cmds)
		{
			text_ = LT(text != null ? text : string.Empty);
			if (cmds == null || cmds.Length == 0)
			{
				cmds = BUTTONSTR_OK;
			}
			selectButtons_ = StringUtil.Split(LT(cmds), "\t", false);
			if (selectButtons_ == null || selectButtons_.Length == 0)
			{
				selectButtons_ = new string[] { LT(BUTTONSTR_OK) };
			}
			select_ = 0;
		}

		// The first commit calls these statics through this; these forms pass the call on.
		internal SubForm MakeDialog(string text, params object[] none)
		{
			return SubForm.MakeDialog(text);
		}

		internal SubForm MakeDialog(string text, string cmds, int defaultSelect, params object[] none)
		{
			return SubForm.MakeDialog(text, cmds, defaultSelect);
		}

		internal SubForm CreateBattleEdit(int mode, params object[] none)
		{
			return SubForm.CreateBattleEdit(mode);
		}

		internal SubForm CreateMasterList(int mode, params object[] none)
		{
			return SubForm.CreateMasterList(mode);
		}

		internal SubForm CreateEnemyGoodBay(int mode, params object[] none)
		{
			return SubForm.CreateEnemyGoodBay(mode);
		}

		internal SubForm CreatePointCheckDialog(Player.POINT type, params object[] none)
		{
			return SubForm.CreatePointCheckDialog(type);
		}

		internal void DrawExBox(Graphics g, int x, int y, int w, int h, params object[] none)
		{
			SubForm.DrawExBox(g, x, y, w, h);
		}

		internal void FillRect(Graphics g, int x, int y, int w, int h, int[] startColor, int[] endColor, int step, params object[] none)
		{
			SubForm.FillRect(g, x, y, w, h, startColor, endColor, step);
		}

		internal void DrawEquipSlot(Graphics g, Enemy e, int x, int y, int changeIndex, params object[] none)
		{
			SubForm.DrawEquipSlot(g, e, x, y, changeIndex);
		}

		/* ---------------------------------------------------------
		 * TALK WINDOWS (type 0)
		 * --------------------------------------------------------- */

		/// <summary>Talk talkId spoken as the talk data says.</summary>
		public static SubForm MakeTalkForm(int talkId, int charType, int charIndex)
		{
			return MakeTalkForm(talkId, charType, charIndex, string.Empty, null);
		}

		/// <summary>Talk talkId with its &lt;n&gt; marks replaced by rep (tab-separated).</summary>
		public static SubForm MakeTalkForm(int talkId, int charType, int charIndex, string rep)
		{
			return MakeTalkForm(talkId, charType, charIndex, rep, null);
		}

		/// <summary>
		/// Talk talkId. The speaker is the one the talk data names (Talk.charIndex_: kind, then
		/// index); a talk that names none is spoken as charType with charIndex, or by the
		/// operator when that is TALK_DEFAULT (-99) too. name, if given, replaces the speaker's name.
		/// </summary>
		public static SubForm MakeTalkForm(int talkId, int charType, int charIndex, string rep, string name)
		{
			AppData apdat = AppData.GetInstance();
			Talk talk = apdat.talkList_[talkId];
			int own = talk.GetTalkType();
			if (own != Talk.TALK_DEFAULT)
			{
				charType = own;
				if (talk.charIndex_ != null && 1 < talk.charIndex_.Length)
				{
					charIndex = talk.charIndex_[1];
				}
			}
			else if (charType == Talk.TALK_DEFAULT)
			{
				charType = Talk.TYPE_OPERATOR;
			}
			return MakeTalkForm(talk.txt_, rep, charType, charIndex, name);
		}

		/// <summary>A line of talk from the speaker charaId (Talk.TYPE_*).</summary>
		public static SubForm MakeTalkForm(int charaId, string text, string rep)
		{
			return MakeTalkForm(text, rep, charaId, 0, null);
		}

		/// <summary>
		/// A talk window over text, one page per tab-separated part; rep fills the &lt;n&gt; marks.
		/// </summary>
		public static SubForm MakeTalkForm(string text, string rep, int charType, int charIndex, string name)
		{
			SubForm form = new SubForm(0);
			if (text == null)
			{
				text = string.Empty;
			}
			if (rep != null && rep.Length != 0)
			{
				text = StringUtil.Replace(text, rep);
			}
			text = text.Replace("<br>", "\n");
			List<string> pages = new List<string>();
			foreach (string page in text.Split('\t'))
			{
				if (page.Length != 0)
				{
					pages.Add(LT(page));
				}
			}
			if (pages.Count == 0)
			{
				pages.Add(string.Empty);
			}
			form.textAry_ = pages.ToArray();
			form.textIdx_ = 0;
			form.talkType_ = charType;
			form.humanCharaIndex_ = charIndex;
			form.text_ = name;
			form.textLay_ = new TextLayout();
			form.textLay_.SetSize(172f, 60f);
			form.textLay_.SetLineSpace(4);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			form.textLay_.SetText(form.textAry_[0]);
			return form;
		}

		/* ---------------------------------------------------------
		 * EVENT WINDOW (type 4) AND NEWSPAPER (type 8)
		 * --------------------------------------------------------- */

		/// <summary>
		/// The event message eventMsgs_[msgId]: line 0 the picture, line 1 the kind (0 with the
		/// jumping figures, 1 without), line 2 the text, whose &lt;n&gt; marks rep fills.
		/// </summary>
		public static SubForm MakeEvent(int msgId, string rep)
		{
			SubForm form = new SubForm(4);
			form.eventID_ = msgId;
			string[] lines = StringUtil.Split(AppData.eventMsgs_[msgId], "\n", true);
			form.eventImage_ = ParseIntOr(lines.Length > 0 ? lines[0] : null, -1);
			form.eventType_ = ParseIntOr(lines.Length > 1 ? lines[1] : null, 1);
			string body = string.Empty;
			for (int i = 2; i < lines.Length; i++)
			{
				body += (i == 2 ? string.Empty : "\n") + lines[i];
			}
			if (rep != null && rep.Length != 0)
			{
				body = StringUtil.Replace(body, rep);
			}
			form.eventText_ = LT(body);
			form.jingle_ = 19;
			return form;
		}

		/// <summary>
		/// Loads the event art: picture eventImage_ (12, the island picture, when none was
		/// given) with sprite set seb, both from record 1/20. Kind 0 also sets the three jumping
		/// figures going, each a few frames after the one before.
		/// </summary>
		internal void SetEvent(int seb)
		{
			if (resEvent_ != null)
			{
				resEvent_.Dispose();
			}
			int image = (0 <= eventImage_) ? eventImage_ : 12;
			resEvent_ = new ResourceManager("img" + StringUtil.FormatString(JString.ValueOf(image), 2, '0') + ".inf", "seb" + StringUtil.FormatString(JString.ValueOf(seb), 2, '0') + ".inf", null, null, null, null, null);
			resEvent_.Load(RecordStore.ReadRecord(1, 20), 3);
			if (type_ == 4)
			{
				eventType_ = seb;
				eventAnim_ = new int[] { 0, -6, -12 };
			}
		}

		/// <summary>News newsId: its title is the headline, its text the article, six lines to a page.</summary>
		public static SubForm MakeNews(int newsId, string rep)
		{
			AppData apdat = AppData.GetInstance();
			News news = apdat.newsList_[newsId];
			string text = news.text_ != null ? news.text_ : string.Empty;
			if (rep != null && rep.Length != 0)
			{
				text = StringUtil.Replace(text, rep);
			}
			SubForm form = new SubForm(8);
			form.newsHeadLine_ = LT(news.title_ != null ? news.title_ : string.Empty);
			form.text_ = LT(text);
			form.textLay_ = new TextLayout();
			form.textLay_.SetSize(NEWS_WIDTH, NEWS_LINES * NEWS_LINE_HEIGHT);
			form.textLay_.SetLineSpace(NEWS_LINE_HEIGHT - NEWS_FONT_HEIGHT);
			form.textLay_.SetColor(Graphics.GetColorOfRGB(30, 30, 30));
			form.textLay_.SetText(form.text_);
			form.textLay_.Flush();
			int lines = CountLines(form.text_, NEWS_WIDTH);
			form.pagesNum_ = System.Math.Max(1, (lines + NEWS_LINES - 1) / NEWS_LINES);
			form.jingle_ = 19;
			return form;
		}

		// The article box: 6 lines of 18 px (the draw scrolls 18 * 6 per page), 145 px wide.
		private const int NEWS_LINES = 6;
		private const int NEWS_LINE_HEIGHT = 18;
		private const int NEWS_FONT_HEIGHT = 12;
		private const int NEWS_WIDTH = 145;

		/// <summary>Lines text takes wrapped to width, a full-width letter being 12 px and a half-width one 6.</summary>
		private static int CountLines(string text, int width)
		{
			int lines = 0;
			foreach (string line in text.Split('\n'))
			{
				int w = 0;
				int n = 1;
				foreach (char c in line)
				{
					int cw = (c < 0x80 || (0xFF61 <= c && c <= 0xFF9F)) ? 6 : 12;
					if (width < w + cw)
					{
						n++;
						w = 0;
					}
					w += cw;
				}
				lines += n;
			}
			return lines;
		}

		private static int ParseIntOr(string s, int def)
		{
			if (s == null)
			{
				return def;
			}
			int v;
			return int.TryParse(s.Trim(), out v) ? v : def;
		}
	}
}
