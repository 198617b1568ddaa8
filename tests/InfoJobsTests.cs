using System;
using System.Collections.Generic;
using System.Linq;
using data;
using form;
using game;
using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using main;
using system.billing;
using system.billing.ui;
using system.form;
using system.install;
using UnityEngine;
using Xunit;

namespace tests
{
	/// <summary>
	/// Issue 13's jobs played through the game's forms: the info screens, news, talks and game
	/// events, the high score and net ranking, the purchase history, the ad-off button, the
	/// members screen and install-bonus notice, the offer wall and the site links.
	/// </summary>
	public class InfoJobsTests
	{
		// SubForm types (internal to the game).
		private const int TYPE_GAME_EVENT = 55;
		private const int TYPE_TROPHY = 59;
		private const int TYPE_MONEY_TABLE = 60;
		private const int TYPE_MY_ISLAND_INFO = 61;
		private const int TYPE_REBUILD_PICTURE_BOOK = 62;
		private const int TYPE_ACTION_MENU = 48;
		private const int TYPE_POINT_CHECK_DIALOG = 78;
		private const int TYPE_TOTAL_RANK = 80;
		private const int TYPE_INSTALL_BONUS = 84;
		private const int TYPE_HIGH_SCORE = 87;

		private static FormBase Top()
		{
			return FormManager.GetInstance().GetTopForm();
		}

		private static SubForm TopSub()
		{
			return Top() as SubForm;
		}

		/// <summary>Taps the centre of the drawn text (as the host's tap: touch, then the frames it takes).</summary>
		private static void Tap(string text)
		{
			string line = Graphics.GetDrawnStrings().Find(s => s.EndsWith(": " + text, StringComparison.Ordinal));
			Assert.True(line != null, "not drawn: " + text);
			string[] xy = line.Substring(0, line.IndexOf(':')).Split(',');
			Canvas canvas = Canvas.GetInstance();
			canvas.Touch(int.Parse(xy[0]), int.Parse(xy[1]));
			for (int i = 0; i < 10 && canvas.HasPendingTouch(); i++)
			{
				GameFixture.Frames(1);
			}
		}

		/// <summary>A new game with the island on top and the opening talk read through.</summary>
		private static AppData Island()
		{
			AppData a = GameFixture.NewGame();
			FormManager.GetInstance().ChangeCurrentForm(a.frmGame_, false);
			Read(a);
			return a;
		}

		/// <summary>Reads through the windows over the island (talks, news, events) with SELECT.</summary>
		private static void Read(AppData a)
		{
			for (int i = 0; i < 200; i++)
			{
				if (Top() == a.frmGame_)
				{
					GameFixture.Frames(8);
					if (Top() == a.frmGame_)
					{
						return;
					}
				}
				GameFixture.Press(Canvas.KEY_SELECT);
			}
			Assert.Fail("the island stays covered by " + Top());
		}

		/// <summary>Opens a menu window over the island and picks its row (counted from the top).</summary>
		private static void Pick(int type, int row)
		{
			FormManager.GetInstance().Push(new SubForm(type, 0, 0));
			GameFixture.Frames(1);
			for (int i = 0; i < row; i++)
			{
				GameFixture.Press(Canvas.KEY_DOWN);
			}
			GameFixture.Press(Canvas.KEY_SELECT);
		}

		/// <summary>Runs frames while the condition holds (at most 10 s, for a worker thread).</summary>
		private static void WaitFrames(Func<bool> condition)
		{
			System.Diagnostics.Stopwatch sw = System.Diagnostics.Stopwatch.StartNew();
			while (condition() && sw.Elapsed < TimeSpan.FromSeconds(10))
			{
				GameFixture.Frames(1);
				System.Threading.Thread.Sleep(1);
			}
		}

		private static int Gold(AppData a)
		{
			return a.player_.GetResearchPoint(Player.POINT.GOLD);
		}

		/// <summary>
		/// The info menu's five rows open island info (61), income and expense (60), the
		/// battle encyclopedia (41), the rebuild encyclopedia (62) and the trophies (59). An empty
		/// trophy list closes at once; a won trophy is listed. A rebuild hint takes 5 medals and
		/// shows the condition; with fewer medals the shortage dialog comes instead.
		/// </summary>
		[Fact]
		public void InfoScreensShowWhatIsReachedAndAHintCostsFiveMedals()
		{
			AppData a = Island();
			int[] types = { TYPE_MY_ISLAND_INFO, TYPE_MONEY_TABLE, 41, TYPE_REBUILD_PICTURE_BOOK };
			string[] shown = { a.player_.GetHomeIsland().GetName(), "来客数", "ケモノ図鑑", "改築条件図鑑" };
			for (int row = 0; row < types.Length; row++)
			{
				Pick(42, row);
				Assert.Equal(types[row], TopSub().type_);
				Assert.True(Graphics.GetDrawnStrings().Exists(s => s.Contains(shown[row])), shown[row]);
				if (row < 3)
				{
					GameFixture.Press(Canvas.KEY_SOFT2);
					Assert.Same(a.frmGame_, Top());
				}
			}

			// The rebuild encyclopedia is open: its first row is still hidden.
			SubForm book = TopSub();
			Rebuild first = (Rebuild)((java.util.Vector)GameFixture.Field(book, "ary1_")).ElementAt(0);
			Assert.Equal(1, first.find_);
			int gold = Gold(a);
			Assert.True(5 <= gold);
			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.Equal(1, TopSub().type_);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Frames(1);
			Assert.Equal(0, first.find_);
			Assert.Equal(gold - 5, Gold(a));
			GameFixture.Press(Canvas.KEY_SOFT2);
			GameFixture.Press(Canvas.KEY_SOFT2);
			Assert.Same(a.frmGame_, Top());

			// Short of medals: the same hint brings the shortage dialog and reveals nothing.
			first.find_ = 1;
			a.player_.AddResearchPoint(1, Player.POINT.GOLD, 4 - Gold(a));
			Pick(42, 3);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.Equal(1, first.find_);
			Assert.Equal(4, Gold(a));
			// The home island has an exchange house: the shortage dialog (78) offers to buy medals.
			FormManager fm = FormManager.GetInstance();
			Assert.Equal(TYPE_POINT_CHECK_DIALOG, ((SubForm)fm.GetForm(fm.GetFormsNum() - 2)).type_);
			GameFixture.Frames(1);
			Assert.True(Graphics.GetDrawnStrings().Exists(s => s.Contains(Player.GetPointName(Player.POINT.GOLD) + "が足りません")));
			a.RemoveAllSubForms();

			// Trophies: none known closes the list at once; a won one is listed by name.
			Pick(42, 4);
			GameFixture.Frames(1);
			Assert.Same(a.frmGame_, Top());
			a.trophyList_[0].SetClearTime(a.save_.ints[1], a.save_.ints[2]);
			Pick(42, 4);
			Assert.Equal(TYPE_TROPHY, TopSub().type_);
			GameFixture.Frames(1);
			Assert.True(GameFixture.Drawn(a.trophyList_[0].name_));
			GameFixture.Press(Canvas.KEY_SOFT2);
			Assert.Same(a.frmGame_, Top());
		}

		/// <summary>
		/// News, talks and game events as the code fires them: the first house's event 120 runs at
		/// once (its news and its talk); an island's investment step queues event 210, whose talk
		/// and then guest window (55) open on the island's frames, the guest becoming known; event
		/// 220's talk is followed by its effect, 500 money.
		/// </summary>
		[Fact]
		public void EventsOpenTheirWindowsPageThroughAndApplyTheirEffects()
		{
			AppData a = Island();
			a.eventList_[FixEvent.EV_FIRST_BUILD_SELECT_HOUSE].ExeEvent();
			List<int> shown = new List<int>();
			for (int i = 0; i < 20 && TopSub() != null; i++)
			{
				GameFixture.Frames(1);
				shown.Add(TopSub().type_);
				if (TopSub().type_ == 8)
				{
					Assert.True(GameFixture.Drawn(a.newsList_[0].title_));
				}
				GameFixture.Press(Canvas.KEY_SELECT);
			}
			Assert.Contains(8, shown);
			Assert.Contains(0, shown);
			Read(a);

			Island island = a.islandList_[1];
			Character guest = (Character)island.GetGuest().ElementAt(0);
			Assert.Equal(1, guest.find_);
			island.AddLvInvest(0);
			GameFixture.Frames(1);
			Assert.Equal(0, TopSub().type_);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Frames(1);
			Assert.Equal(TYPE_GAME_EVENT, TopSub().type_);
			Assert.Equal(0, guest.find_);
			GameFixture.Frames(20);
			Assert.True(Graphics.GetDrawnStrings().Exists(s => s.Contains(guest.name_)));
			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.Same(a.frmGame_, Top());

			long money = a.player_.GetMoney();
			a.eventList_[220].StartEvent(Talk.TALK_DEFAULT, 0, island.GetName());
			GameFixture.Frames(1);
			Assert.Equal(0, TopSub().type_);
			Assert.Equal(money, a.player_.GetMoney());
			Read(a);
			Assert.Equal(money + 500, a.player_.GetMoney());

			// An event-message step (command 4, message kind 0) opens the event window (4) after the talk.
			a.eventList_[212].ExeEvent();
			shown.Clear();
			for (int i = 0; i < 20 && TopSub() != null; i++)
			{
				GameFixture.Frames(1);
				shown.Add(TopSub().type_);
				GameFixture.Press(Canvas.KEY_SELECT);
			}
			Assert.Equal(new[] { 0, 4 }, shown.Distinct());
			Assert.Same(a.frmGame_, Top());
		}

		/// <summary>
		/// The title's high score (87) shows the best clear point and the best money
		/// (Player.AddMoney keeps it); its ranking button sends the score and shows the server's
		/// list, or "通信に失敗しました" while the server is down.
		/// </summary>
		[Fact]
		public void HighScoreShowsTheBestMoneyAndTheRankingOrItsFailure()
		{
			AppData a = GameFixture.NewGame();
			FormManager fm = FormManager.GetInstance();
			a.player_.AddMoney(Player.MONEY_TYPE_OTHER, 1234);
			long best = a.player_.GetMoney();
			a.player_.AddMoney(Player.MONEY_TYPE_OTHER, -1000);
			Assert.Equal(best, a.GetMoneyHighScore());
			a.sysSave_.lngs[AppData.LNG_SYS_HIGH_SCORE] = 987654;
			try
			{
				GameFixture.BackToTitle();
				fm.Push(new SubForm(TYPE_HIGH_SCORE));
				GameFixture.Frames(1);
				Assert.True(GameFixture.Drawn("最高所持金"));
				Assert.True(GameFixture.Drawn(MyFormBase.YEN("Ｇ", best)));
				Assert.True(GameFixture.Drawn("987,654P"));

				Tap("Netﾗﾝｷﾝｸﾞ");
				SubForm rank = TopSub();
				Assert.Equal(TYPE_TOTAL_RANK, rank.type_);
				// The ranking is fetched on the form's worker thread.
				WaitFrames(() => (int)GameFixture.Field(rank, "processStep_") < 2 && rank.IsAlive());
				Assert.Same(rank, Top());
				string[] ranks = (string[])GameFixture.Field(rank, "ranks_");
				Assert.True(Array.Exists(ranks, r => r.EndsWith(",987654", StringComparison.Ordinal)), string.Join(" | ", ranks));
				GameFixture.Press(Canvas.KEY_SOFT2);

				Environment.SetEnvironmentVariable("GAME_SERVER_DOWN", "1");
				GameFixture.Frames(1);
				Tap("Netﾗﾝｷﾝｸﾞ");
				WaitFrames(() => TopSub() != null && TopSub().type_ == TYPE_TOTAL_RANK);
				GameFixture.Frames(1);
				Assert.Equal(1, TopSub().type_);
				Assert.True(GameFixture.Drawn("通信に失敗しました"));
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_DOWN", null);
				a.sysSave_.lngs[AppData.LNG_SYS_HIGH_SCORE] = 0;
				GameFixture.BackToTitle();
			}
		}

		/// <summary>
		/// System → 購入履歴 opens the history (BillingForm 5): no paid medals, the medals spent
		/// in the game listed; its 詳細 key hands the store's log to the device's dialog.
		/// </summary>
		[Fact]
		public void PurchaseHistoryListsTheMedalsSpentAndNothingBought()
		{
			AppData a = Island();
			int gold = Gold(a);
			a.player_.AddResearchPoint(1, Player.POINT.GOLD, -1);
			Pick(3, 1);
			Assert.IsType<BillingForm>(Top());
			GameFixture.Frames(1);
			Assert.True(GameFixture.Drawn("有料ﾒﾀﾞﾙ 0枚  所持ﾒﾀﾞﾙ " + (gold - 1) + "枚"));
			Assert.True(GameFixture.Drawn(SubForm.GET_COIN_TYPE_STR[0]));
			Assert.True(GameFixture.Drawn(gold + "→" + (gold - 1)));
			int calls = AndroidJavaClass.GetCalls().Length;
			GameFixture.Press(Canvas.KEY_SOFT1);
			string[] after = AndroidJavaClass.GetCalls();
			Assert.Equal(calls + 1, after.Length);
			Assert.StartsWith("plugin.Utility.showPurchaseLog(購入履歴, " + MyBilling.GetInstance().GetPurchaseLog().Size() + ",", after[calls]);
			GameFixture.Press(Canvas.KEY_SOFT2);
			Assert.Same(a.frmGame_, Top());
		}

		/// <summary>
		/// The title's 広告を消す button opens the ad-off purchase (BillingForm 4); the store
		/// sells nothing, so the purchase ends unbought and the ads stay on.
		/// </summary>
		[Fact]
		public void TitleAdOffButtonEndsUnboughtAndTheAdsStay()
		{
			AppData a = GameFixture.Boot();
			FormManager fm = FormManager.GetInstance();
			fm.ChangeCurrentForm(a.frmTitle_, true);
			GameFixture.Frames(40);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Frames(20);
			Tap("広告を消す");
			GameFixture.Frames(1);
			Assert.IsType<BillingForm>(Top());
			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.Equal(1, TopSub().type_);
			Assert.True(GameFixture.Drawn("購入されませんでした"));
			Assert.Equal(BillingItem.STATE_SALE, MyBilling.GetInstance().GetItem(MyBilling.ITEM_AD_OFF).GetState());
			Assert.Equal(1, a.sysSave_.ints[AppData.INT_SYS_AD]);
			Assert.True(system.KairoService.GetInstance().IsAdmobSale());
			GameFixture.BackToTitle();
		}

		/// <summary>
		/// 行動 → ﾒﾝﾊﾞｰｽﾞ opens the members screen over a save; an app the device lacks opens
		/// its store page and gives nothing. A bonus that arrives asks for the install-bonus
		/// notice (sysSave_.ints[28]), which the save writes; the notice (84) clears it.
		/// </summary>
		[Fact]
		public void MembersOpenTheStoreAndABonusBringsTheNotice()
		{
			AppData a = Island();
			Install ins = a.installList_[0];
			try
			{
				FormManager.GetInstance().Push(new SubForm(TYPE_ACTION_MENU, 0, 0));
				GameFixture.Frames(1);
				GameFixture.Press(Canvas.KEY_UP);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.IsType<InstallForm>(Top());
				int gold = Gold(a);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(ins.url_, Canvas.openedUrls_[Canvas.openedUrls_.Count - 1]);
				Assert.Equal(gold, Gold(a));
				Assert.False(ins.IsGet());

				// The device now reports the app: its bonus is given.
				MyInstall.GetInstance().GiveBonus(ins);
				Assert.Equal(gold + ins.bonusNum_, Gold(a));
				Assert.Equal(1, a.sysSave_.ints[AppData.INT_SYS_INSTALL_BONUS]);
				GameFixture.Press(Canvas.KEY_SOFT2);
				GameFixture.Frames(3);
				Assert.Equal(7, TopSub().type_);
				Assert.True(GameFixture.Drawn("ゲームセーブ完了"));
				Assert.True(a.LoadSystem());
				Assert.Equal(1, a.sysSave_.ints[AppData.INT_SYS_INSTALL_BONUS]);
				a.RemoveAllSubForms();

				FormManager.GetInstance().Push(new SubForm(TYPE_INSTALL_BONUS));
				GameFixture.Frames(1);
				Assert.True(GameFixture.Drawn("インストールボーナス"));
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Same(a.frmGame_, Top());
				Assert.Equal(0, a.sysSave_.ints[AppData.INT_SYS_INSTALL_BONUS]);
			}
			finally
			{
				ins.getTime_.Set(0L);
				MyInstall.GetInstance().Init();
				a.RemoveAllSubForms();
			}
		}

		/// <summary>
		/// The main menu's ボーナス shows the offer wall through the device; back on the island
		/// its balance is asked for, and with none reported no medal is given.
		/// </summary>
		[Fact]
		public void BonusMenuShowsTheOfferWallAndGivesNothingWithoutABalance()
		{
			AppData a = Island();
			int gold = Gold(a);
			int calls = AndroidJavaClass.GetCalls().Length;
			FormManager.GetInstance().Push(a.frmGame_.menu_);
			GameFixture.Frames(1);
			GameFixture.Press(Canvas.KEY_UP);
			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Frames(2);
			List<string> made = new List<string>(AndroidJavaClass.GetCalls()).GetRange(calls, AndroidJavaClass.GetCalls().Length - calls);
			Assert.Equal(new[] { "plugin.Utility.showOfferwall()", "plugin.Utility.getOfferwallBalance()" }, made.ToArray());
			Assert.Same(a.frmGame_, Top());
			Assert.Equal(gold, Gold(a));
		}

		/// <summary>
		/// The System menu's サイト key opens the site and How to play's 注意事項 key the notes,
		/// at the addresses the code builds.
		/// </summary>
		[Fact]
		public void SiteAndNotesKeysOpenTheirAddresses()
		{
			AppData a = Island();
			FormManager.GetInstance().Push(new SubForm(3, 0, 0));
			GameFixture.Frames(1);
			GameFixture.Press(Canvas.KEY_SOFT1);
			Assert.Equal(Config.URL_SITE, Canvas.openedUrls_[Canvas.openedUrls_.Count - 1]);
			a.RemoveAllSubForms();
			Pick(3, 3);
			Assert.Equal(6, TopSub().type_);
			GameFixture.Press(Canvas.KEY_SOFT1);
			Assert.Equal(ext.util.Lib.GetNotesUrl(), Canvas.openedUrls_[Canvas.openedUrls_.Count - 1]);
			a.RemoveAllSubForms();
		}

		/// <summary>
		/// An event run at once (120: a talk, then a news) shows its windows in its script's order,
		/// over a form the player had open, which is back on top after them.
		/// </summary>
		[Fact]
		public void AnEventsWindowsShowInTheOrderOfItsScript()
		{
			AppData a = Island();
			List<int> expected = new List<int>();
			foreach (int[] line in a.eventList_[FixEvent.EV_FIRST_BUILD_SELECT_HOUSE].moveScript_)
			{
				if (line[0] == 0 || line[0] == 2)
				{
					expected.Add(line[0] == 0 ? 0 : 8); // talk (0), news (8)
				}
			}
			SubForm opened = new SubForm(3, 0, 0);
			FormManager.GetInstance().Push(opened);
			a.eventList_[FixEvent.EV_FIRST_BUILD_SELECT_HOUSE].ExeEvent();
			List<int> shown = new List<int>();
			FormBase last = null;
			for (int i = 0; i < 20 && Top() != opened; i++)
			{
				GameFixture.Frames(1);
				if (Top() != last)
				{
					last = Top();
					shown.Add(TopSub().type_); // a talk pages on in one window
				}
				GameFixture.Press(Canvas.KEY_SELECT);
			}
			Assert.Equal(new[] { 0, 8 }, expected);
			Assert.Equal(expected, shown);
			a.RemoveAllSubForms();
		}
	}
}
