/*
 * Routes touch input and the coin-exchange dialogs of the sub form, and holds the static tables
 * those screens read. SetTouchValue keeps only the upper 16 bits of the incoming type and stores
 * the value in one of the form's state fields. Some of those codes also rebuild item lists, run
 * events or save the game, and any other code goes to the base class. OnTouchEvent switches build
 * categories when type_ is 16 and starts a ranking request on the high-score screen.
 * UpdateDialogExchangeMoney handles a finished confirmation once and may push the exchange built
 * by GetDialogExchangeMoneyFromCoin, which checks the balance and then moves points or money.
 */
using System;
using kairo.common;
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using surface;
using java.lang;
using java.util;
using game;
using system;
using system.form;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Eighty-eight rows of four ints each; every new int[4] row is all zeros.
		/// </summary>
		private static readonly int[][] configData_ = new int[][] {
			new int[4], new int[] { 0, 3, 0, 0 }, new int[] { 7, 3, 0, 1 }, new int[] { 11, 3, 0, 1 }, new int[4], new int[] { 0, 3, 13, 0 }, new int[] { 32, 3, 0, 0 }, new int[] { 0, 0, 13, 0 }, new int[] { 0, 3, 13, 0 }, new int[4],
			new int[4], new int[4], new int[4], new int[] { 0, 3, 0, 1 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 14, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 1 }, new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[4], new int[] { 0, 3, 0, 1 }, new int[4], new int[] { 0, 3, 0, 1 }, new int[4], new int[4],
			new int[4], new int[] { 0, 3, 0, 1 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[4], new int[4], new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[4],
			new int[4], new int[] { 0, 3, 0, 0 }, new int[] { 7, 3, 0, 1 }, new int[] { 0, 3, 0, 0 }, new int[4], new int[4], new int[] { 0, 3, 0, 0 }, new int[4], new int[] { 7, 3, 0, 1 }, new int[] { 7, 3, 0, 1 },
			new int[4], new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[4], new int[4], new int[4], new int[4], new int[4], new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 1 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[4],
			new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 }, new int[] { 0, 3, 0, 0 },
			new int[] { 0, 3, 0, 0 }, new int[4], new int[4], new int[] { 0, 3, 0, 0 }, new int[4], new int[4], new int[4], new int[] { 0, 3, 0, 0 }
		};

		private static readonly string[] MENU_STR = new string[] { "ｼｽﾃﾑ", "セーブ", "設定変更", "遊び方", "Netﾗﾝｷﾝｸﾞ", "ｹﾞｰﾑ終了", "続きから", "最初から", "削除する", "ﾀｲﾄﾙへ", "建築", "仲間", "行動", "道具", "情報", "戦闘ﾒﾝﾊﾞｰ", "仲間一覧", "師匠一覧", "別れる", "研究", "道具屋", "紹介所", "換金屋", "そうび", "消耗品", "ｻﾊﾞｲﾊﾞﾙ", "島の情報", "収支情報", "戦闘図鑑", "改築図鑑", "トロフィ", "つかう", "作成", "入替え", "ステータス", "装備変更", "合成", "装備する", "師匠にする", "秘密の呪文", "わかれる", "購入履歴", "作戦", "戦闘に参加", "紹介する", "ボーナス", "ﾒﾝﾊﾞｰｽﾞ" };
		/// <summary>
		/// Indexed by the GET_COIN_TYPE values below, so its eight labels must stay in the same
		/// order as that enum.
		/// </summary>
		public static string[] GET_COIN_TYPE_STR = { "ｹﾞｰﾑ中", "通信関連", "購入", "起動ﾎﾞｰﾅｽ", "有効期間切れ", "Tapjoy", "メンバーズ", "ｻﾎﾟｰﾄ" };
		//
		public enum GET_COIN_TYPE : int
		{
			IN_GAME = 0,
			COMMUNICATION = 1,
			PURCHASE = 2,
			START_UP = 3,
			EXPIRED = 4,
			TAPJOY = 5,
			BRIRILIN_CLUB = 6,
			SUPPORT = 7,
			/// <summary>
			/// Equals the label count of GET_COIN_TYPE_STR and is not a real source.
			/// </summary>
			MAX = 8,
		}
		//
		private static int[] POINT_ADD = new int[]{ 400, 400, 400, 400, 400, 1000000, 400, 400, 400, 400, 1000000 };
		/// <summary>
		/// POINT_ADD, POINT_MUL, POINT_STR and POINT_LINES are parallel, with eleven entries each,
		/// so an edit to one must keep the same index in the others.
		/// </summary>
		private static int[] POINT_MUL = new int[]{ 1, 3000, 300000, 2000, 70000, 100, 20000, 120000, 100000, 300, 100 };
		private static string[] POINT_STR = new string[]{ "最終資金  <0>円", "すしｺｲﾝ   <0>枚", "優勝ｺﾝｸｰﾙ <0>種", "ﾗﾝｷﾝｸﾞ    <0>点", "食材      <0>種", "小計 <0>P", "最高品質  <0>  ", "最高美味  <0>  ", "客層      <0>種", "来客      <0>人", "合計 <0>P !!" };
		/// <summary>
		/// The values 6 and 11 match the counts of entries up to and including the "小計" and "合計"
		/// rows of POINT_STR.
		/// </summary>
		private static int[] POINT_PAGE = new int[]{ 6, 11 };
		private static int[] POINT_LINES = new int[]{ 2, 1, 1, 1, 1, 1, 2, 2, 1, 1, 1 };

		public static int WINDOW_OFFSET_Y = 0;
		public static int SCREEN_WIDTH = 0;
		public static int SCREEN_HEIGHT = 0;


		/* ---------------------------------------------------------
		 * TOUCH EVENT
		 * --------------------------------------------------------- */
		override public void SetTouchValue(int type, int value)
		{
			// The low 16 bits of type are dropped here, so the default branch passes the masked
			// code to the base class, not the raw one.
			switch (type = (int)(type & 0xFFFF0000)) {
			case 131072:

				// The previous selection is kept so RefreshShopBalloon learns whether it changed,
				// and that check runs only in the gold shop at step 2.
				int select = select_;
				select_ = value;
				if ((type_ == TYPE_GOLD_SHOP) && (processStep_ == 2)) {
					RefreshShopBalloon(select_ != select);
				}
				break;
			case 786432:
				value1_ = value;
				break;
			case 851968:
				value2_ = value;
				break;
			case 917504:
				value3_ = value;
				break;
			case 983040:
				value4_ = value;
				break;
			case 1048576:
				result_ = value;
				break;
			case 1114112:
				selectX_ = value;
				break;
			case 1179648:
				selectY_ = value;
				break;
			case 1245184:
				// Packs two fields into one value; for example 1234 gives value1_ 12 and value2_
				// 34.
				value1_ = value / 100;
				value2_ = value % 100;
				break;
			case 327680:
				buildCategory_ = value;
				break;
			case 262144:
				scrollValue_ = value;
				break;
			case 1310720:
				focus_ = value;
				break;
			case 1376256:
				mode_ = value;
				break;
			// The list is built from the current mode_, so the 1376256 code must arrive first. The
			// selection and scroll reset to the top because the old indexes may not exist in the
			// new list.
			case 1441792:
				value2_ = value;
				SetShopBalloon(null);
				ary1_ = GetShoppingList(mode_, value2_);
				select_ = 0;
				scrollValue_ = 0;
				break;
			case 1507328:
				value1_ = value;
				// All forms are redrawn before the events run. value1_ 1 runs event 130, and 3
				// runs event 134 plus event 175 when survival 8 exists.
				if (formMan_ != null) {
					formMan_.DrawAllForms();
				}
				try {
					if (value1_ == 1) {
						apdat_.eventList_[130].ExeEvent();
					}
					if (value1_ == 3) {
						apdat_.eventList_[134].ExeEvent();
						if (apdat_.player_.GetSurvival(8) != null) {
							apdat_.eventList_[175].ExeEvent();
						}
					}
				} catch (System.Exception exception) {
					if (kairo.common.cfg.Config.DEBUG) {
						Log.Info(exception);
					}
				}
				select_ = 0;
				ary1_ = UpdataItemList(value1_);
				break;
			case 1572864:
				// Both of these codes pack the column below 100; for example 305 gives selectX_ 5
				// and selectY_ 3.
				selectX_ = value % 100;
				selectY_ = value / 100;
				break;
			case 2162688:
				selectX_ = value % 100;
				selectY_ = value / 100;
				break;
			case 2228224:
				// value1_ is fixed at 3 whatever its earlier value, and only value2_ takes the
				// touch value.
				value1_ = 3;
				value2_ = value;
				break;
			case 2293760:
				researchNumInputLR_ = value;
				break;
			case 2359296:
				mainMenuSelect_ = value;
				break;
			case 2424832:
				break;
			case 2555904:
				// A failed save is ignored so the browser still opens.
				try {
					apdat_.SaveGame(true);
				} catch (System.Exception) {
				}
				
				Canvas.OpenBrowser("http://support.example/android/faq/faq_gm79.html#billing");
				break;
			default:
				base.SetTouchValue(type, value);
				break;
			}
		}

		/* ---------------------------------------------------------
		 * TOUCH ON
		 * --------------------------------------------------------- */
		public override bool OnTouchEvent(TouchEvent e)
		{
			var c = e.component;
			// On this screen the method returns false for a handled category label or arrow tap,
			// and true for anything else.
			if (type_ == 16)
			{
				bool tresult = true;
				int diff = 0;
				switch (c.id)
				{
				case 3:
					// Only labels whose upper 16 bits equal the category code count; the low 16
					// bits hold the target category, so diff is the step from the current one.
					if ((c.value & -65536) != 327680)
						break;
					if (e.type == 1 || e.type == 2)
					{
						diff = (c.value & 65535) - buildCategory_;
					}
					tresult = false;
					break;
				case 18:
					if (e.type == 5)
					{
						// The effect moves left for component value 16 and right otherwise, and
						// diff follows the same direction.
						var eff = view_.AddEffect(0, c.paintX, c.paintY, (c.value == 16) ? 2 : 3, c);
						if (c.value == 16)
						{
							eff.vx_ = -10;
							diff = -1;
						}
						else
						{
							eff.vx_ = 10;
							diff = 1;
						}
						tresult = false;
					}
					break;
				}
				if (diff != 0)
				{
					// Wraps over three categories; for example category 0 with diff -1 gives
					// (0-1+3)%3 = 2, and category 2 with diff -2 gives 0.
					buildCategory_ = (buildCategory_ + diff + 3) % 3;
					// The list scrolls in rows of two, so five entries give (5+1)/2-1 = 2 as the
					// last row.
					scrollMaximum_ = ((buildList_[buildCategory_].Length + 1) / 2) - 1;
					scrollValue_ = 0;
					select_ = 0;
					// The new label is looked up by the same combined code that case 3 matches, so
					// the effect plays on it.
					TouchComponent label = view_.GetComponent(3, 327680 | buildCategory_);
					if (label != null)
					{
						view_.AddEffect(1, label.paintX, label.paintY, -1, label);
					}
				}
				return tresult;
			}


			if (type_ == TYPE_HIGH_SCORE)
			{
				int id = c.id;
				if (id == 34 && e.type == 5)
				{
					// Component 34 with event type 5 sends the first long in the system save,
					// turned into a string, to the ranking request.
					system.form.RankingForm.DoProcRanking(22, "0", apdat_.sysSave_.lngs[0].ToString());
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/* ---------------------------------------------------------
		 * コインより交換画面と交換処理
		 * --------------------------------------------------------- */
		public MyFormBase GetDialogExchangeMoneyFromCoin()
		{
			MyFormBase result = null;
			// With too few gold points, the billing form opens if event flag 6 is set, and a
			// not-enough-medals dialog opens otherwise.
			if (apdat_.player_.GetResearchPoint(Player.POINT.GOLD) < needCoin_)
			{
				if (apdat_.player_.CheckEventFlag(6))
				{
					result = new BillingForm(10, true);
				}
				else
				{
					result = MakeDialog(MyFormBase.LT("メダルがたりません"));
				}
			}
			else
			{
				// One coin gives 100 money for GOLD or 3 points of another type; for example
				// needCoin_ 5 gives 500 money or 15 points.
				int exchangeRate = ((needPointType_ == Player.POINT.GOLD) ? 100 : 3);
				result = MakeDialog(MyFormBase.LT("<0> <1> を手に入れた", POINT_NAMES[needPointType_] + "\t" + needCoin_ * exchangeRate));
				// The coins are subtracted before the reward is credited, and the dialog text is
				// built from the same rate.
				apdat_.player_.AddResearchPoint(1, Player.POINT.GOLD, -needCoin_, GET_COIN_TYPE.IN_GAME);
				if (needPointType_ == Player.POINT.GOLD)
				{
					apdat_.player_.AddMoney(2, needCoin_ * exchangeRate);
				}
				else
				{
					apdat_.player_.AddResearchPoint(1, needPointType_, needCoin_ * exchangeRate, GET_COIN_TYPE.IN_GAME);
				}
			}
			return result;
		}

		/* ---------------------------------------------------------
		 * ダイアログの処理
		 * --------------------------------------------------------- */
		private bool UpdateDialogExchangeMoney()
		{
			// Returns true whenever a dialog was pending and clears it, so each dialog result is
			// handled only once.
			if (dialogExchangeMoney_ != null)
			{
				// Dialog 99 confirmed with result 0 pushes the coin exchange, and dialog 98
				// confirmed with result 0 pushes billing form 9.
				if (dialogExchangeMoney_.dialogId_ == 99)
				{
					if (dialogExchangeMoney_.result_ == 0)
					{
						base.Push(GetDialogExchangeMoneyFromCoin());
					}
				}
				else
					if (dialogExchangeMoney_.dialogId_ == 98 && dialogExchangeMoney_.result_ == 0)
					{
					base.Push(new BillingForm(9, true));
					}
				dialogExchangeMoney_ = null;
				return true;
			}
			return false;
		}

		private static int[] drawMoveWindowPos_ = new int[2];
		private static int[] touchArea_ = new int[4];
		private static int[] touchCommand = new int[3];
		static bool checkOrderTalk_ = true;
		private static int[] shakeListX = new int[]
	{
		-1,
		1
	};
		private static int[] shakeListY = new int[]
	{
		0,
		-1,
		-2,
		0,
		1,
		2
	};
		internal static readonly int CONFIG_QUALITY = 0;
		internal static readonly int CONFIG_SPEED = 1;
		internal static readonly int CONFIG_BGM = 2;
		internal static readonly int CONFIG_SE = 3;
		internal static readonly int CONFIG_ORIENTATION = 4;
		/// <summary>
		/// CONFIG_NAMES and the value tables below are parallel arrays indexed by the CONFIG_*
		/// constants above.
		/// </summary>
		internal static readonly string[] CONFIG_NAMES = new string[]
	{
		"画面",
		"ｽﾋﾟｰﾄﾞ",
		"BGM",
		"効果音",
		"画面回転"
	};
		/// <summary>
		/// BGM and SE have no value names and a maximum of 6, while the other three options have
		/// two named values.
		/// </summary>
		internal static readonly string[][] CONFIG_VALUE_NAMES = new string[][]
	{
		new string[]
	{
		"描画優先",
		"速度優先"
	},
		new string[]
	{
		"高速",
		"普通"
	},
		new string[0],
		new string[0],
		new string[]
	{
		"自動",
		"固定"
	}
	};
		/// <summary>
		/// Each entry is a code whose upper 16 bits are set, like the type codes SetTouchValue
		/// masks; for example 393216 is 6 shifted left by 16.
		/// </summary>
		internal static readonly int[] CONFIG_VALUES = new int[]
	{
		393216,
		458752,
		524288,
		589824,
		720896
	};
		internal static readonly bool[] CONFIG_VALUE_REVERSE = new bool[]
	{
		true,
		true,
		false,
		false,
		false
	};
		internal static readonly int[] CONFIG_VALUE_MAX = new int[]
	{
		2,
		2,
		6,
		6,
		2
	};
		private static bool httpConnectErrFirst_ = true;
		internal static readonly int RESFRIEND_SEB_TRIAL = 0;

		internal static readonly int RESFRIEND_SEB_STUDENT = 1;

		internal static readonly int RESFRIEND_SEB_OBJ01 = 2;

		internal static readonly int RESFRIEND_SEB_EXCLAMATION_MARK00 = 3;

		internal static readonly int RESFRIEND_SEB_EFFECT00 = 4;

		internal static readonly int RESFRIEND_SEB_FOUNDATION = 5;

		internal static readonly int RESFRIEND_SEB_JUMP_ASSIST00 = 6;

		internal static readonly int RESFRIEND_SEB_JUMP_ASSIST01 = 7;

		internal static readonly int RESFRIEND_SEB_TALK_ASSIST00D = 8;

		internal static readonly int RESFRIEND_SEB_TALK_ASSIST00R = 9;

		internal static readonly int RESFRIEND_SEB_TALK_ASSIST01D = 10;

		internal static readonly int RESFRIEND_SEB_TALK_ASSIST01R = 11;

		internal static readonly int RESFRIEND_SEB_CLAP_ASSIST00D = 12;

		internal static readonly int RESFRIEND_SEB_CLAP_ASSIST00R = 13;

		internal static readonly int RESFRIEND_SEB_CLAP_ASSIST01D = 14;

		internal static readonly int RESFRIEND_SEB_CLAP_ASSIST01R = 15;

		internal static readonly int RESFRIEND_SEB_TICKET = 16;

		internal static readonly int RESFRIEND_SEB_NUM_TICKET = 17;

		internal static readonly int RESFRIEND_SEB_GET = 18;

		private class MarketText {
			public static string[][] texts = new string[][] {
				new string[] { "～ver 1.10", "Before v. 1.10" },
				new string[] { "資金決済法に基づく表記", "Fund Settlement Act Info" },
				new string[] { "ver 1.10以前に購入した\nメダルの未取得分 <co=003cFF><0>枚</co> が\nゲームデータに反映されました。", "<co=003cFF><0> medals</co> purchased\nbefore v. 1.10 have been\nreflected in your game." },
				new string[] { "データが反映されていない場合は", "If this is not reflected in your game," },
				new string[] { "タイトル画面で【復元】をお試しください。", "try selecting \"Restore\" from the title screen." },
				new string[] { "ﾒﾀﾞﾙ情報", "Medal Info" },
				new string[] { "無償分", "Free" },
				new string[] { "有償分", "Paid" },
				new string[] { "※無償分ﾒﾀﾞﾙは引き継ぎません。", "Note: Free medals will not transfer over." },
				new string[] { "ボーナスメダル <0>枚", "Bonus    <0> medals" }
			};

			public static string GetText(int index)
			{
				// Column 0 is Japanese and column 1 is English. The index wraps, so 12 reads row 2
				// of the ten rows.
				int idx = Language.Japanese() ? 0 : 1;
				return texts[index % texts.Length][idx];
			}
		}

	}
}
