using System;
using System.Reflection;
using data;
using form;
using game;
using kairo.unity.ui;
using main;
using Xunit;

namespace tests
{
	/// <summary>
	/// Research, the item shop and smith, the recruitment agency, the exchange, and the item menus
	/// (consumables, equipment, survival skills), reached from the main menu as the player does on
	/// a new island, whose map already has a research house, an item shop, an agency and an exchange.
	/// </summary>
	public class ShopJobsTests
	{
		private const int MAIN_BUILD = 0, MAIN_ACTIONS = 2, MAIN_ITEMS = 3;
		private const int ACT_RESEARCH = 0, ACT_ITEM_SHOP = 1, ACT_AGENCY = 2, ACT_EXCHANGE = 3;
		private const int ITEMS_EQUIP = 0, ITEMS_CONS = 1, ITEMS_SURVIVAL = 2;

		private static FormManager Fm()
		{
			return FormManager.GetInstance();
		}

		private static SubForm Top()
		{
			return Fm().GetTopForm() as SubForm;
		}

		// Opens the island's main menu (GameForm's soft key) on a new game.
		private static AppData OpenMenu()
		{
			AppData a = GameFixture.NewGame();
			Fm().ChangeCurrentForm(a.frmGame_, false);
			// The island's opening events (the research house's list among them) play first.
			for (int i = 0; i < 40; i++)
			{
				if (Fm().GetTopForm() is GameForm)
				{
					GameFixture.Frames(1);
				}
				else
				{
					GameFixture.Press(Canvas.KEY_SELECT);
				}
			}
			Fm().Push(a.frmGame_.menu_);
			GameFixture.Frames(1);
			return a;
		}

		// Moves down to the row and chooses it, then reads through any talk it starts.
		private static void Choose(int row)
		{
			for (int i = 0; i < row; i++)
			{
				GameFixture.Press(Canvas.KEY_DOWN);
			}
			GameFixture.Press(Canvas.KEY_SELECT);
			CloseTalks();
		}

		private static void CloseTalks()
		{
			GameFixture.Frames(2);
			for (int i = 0; i < 20 && Top() != null && Top().type_ == 0; i++)
			{
				GameFixture.Press(Canvas.KEY_SELECT);
			}
		}

		// Presses fire until the form of type closes (its animations skip on fire).
		private static void FireUntilClosed(int type)
		{
			for (int i = 0; i < 30 && GameFixture.FindType(type) != null; i++)
			{
				GameFixture.Press(Canvas.KEY_SELECT);
			}
			Assert.Null(GameFixture.FindType(type));
		}

		private static int Point(AppData a, Player.POINT p)
		{
			return a.player_.GetResearchPoint(p);
		}

		/// <summary>
		/// The research house on the island opens 行動 in the main menu; 研究 takes the WOOD invested
		/// (20 into 建築の研究, whose first level costs 20); an hour later the finished form (type
		/// 39) comes up and its find, the 旅行代理店 chip, is added.
		/// </summary>
		[Fact]
		public void ResearchTakesWoodAndFinishesWithItsFind()
		{
			AppData a = OpenMenu();
			try
			{
				Assert.True(GameFixture.Drawn("行動"));
				Choose(MAIN_ACTIONS);
				Choose(ACT_RESEARCH);
				Assert.Equal(17, Top().type_);
				Research res = a.researchList_[0];
				ChipModel travel = a.chipModel_[9];
				int chips = travel.num_;
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				for (int i = 0; i < 19; i++)
				{
					GameFixture.Press(Canvas.KEY_RIGHT);
				}
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(10, Point(a, Player.POINT.WOOD));
				Assert.Equal(20, res.investPoint_);

				Fm().ChangeCurrentForm(a.frmGame_, false);
				bool finishedForm = false;
				// The completion talk names the research, once: count the windows that show it.
				int talks = 0;
				kairo.unity.form.FormBase talk = null;
				for (int i = 0, after = 0; i < 5000 && after < 100; i++, after += res.end_)
				{
					finishedForm |= GameFixture.FindType(39) != null;
					if (Graphics.GetDrawnStrings().Exists(s => s.Contains("研究『")) && talk != Fm().GetTopForm())
					{
						Assert.Contains(Graphics.GetDrawnStrings(), s => s.Contains("研究『" + res.name_ + "』"));
						talk = Fm().GetTopForm();
						talks++;
					}
					if (Fm().GetTopForm() is GameForm)
					{
						GameFixture.Frames(1);
					}
					else
					{
						GameFixture.Press(Canvas.KEY_SELECT);
					}
				}
				Assert.True(finishedForm);
				Assert.Equal(1, talks);
				Assert.Equal(1, res.end_);
				Assert.Equal(chips + 1, travel.num_);
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}

		/// <summary>
		/// The item shop (rank 0) offers 木の棒 but not the rank-1 炎の剣; buying takes the price
		/// from the money; a shortfall (銅の剣, 200, with none left) offers medals, 3 for 300; selling
		/// 木の棒 gives its sale price (50 / 20).
		/// </summary>
		[Fact]
		public void ItemShopBuysSellsAndExchangesMedalsOnAShortfall()
		{
			AppData a = OpenMenu();
			try
			{
				Choose(MAIN_ACTIONS);
				Choose(ACT_ITEM_SHOP);
				Assert.NotNull(GameFixture.FindType(51));
				Assert.Equal(50, a.player_.GetMoney());
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.True(GameFixture.Drawn("木の棒"));
				Assert.False(GameFixture.Drawn("炎の剣"));
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(0, a.player_.GetMoney());
				Assert.Equal(1, a.equipList_[0].GetNum());

				GameFixture.Frames(a.GetEffectMaxFrame(19) + 1);
				GameFixture.Press(Canvas.KEY_DOWN);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(99, Top().dialogId_);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(300, a.player_.GetMoney());
				Assert.Equal(2, Point(a, Player.POINT.GOLD));
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(100, a.player_.GetMoney());
				Assert.Equal(1, a.equipList_[1].GetNum());

				GameFixture.Frames(a.GetEffectMaxFrame(19) + 1);
				GameFixture.Press(Canvas.KEY_SOFT2);
				GameFixture.Press(Canvas.KEY_DOWN);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(102, a.player_.GetMoney());
				Assert.Equal(0, a.equipList_[0].GetNum());
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}

		/// <summary>
		/// The shop's 装備品の強化 (smith, type 68) takes the GOLD cost of a 守りの指輪 (accessory,
		/// level 0: 3) and raises its level, which frees a slot (2 to 1).
		/// </summary>
		[Fact]
		public void SmithTakesGoldAndRaisesTheLevel()
		{
			AppData a = OpenMenu();
			try
			{
				Equip ring = a.equipList_[4];
				ring.Add(1);
				Choose(MAIN_ACTIONS);
				Choose(ACT_ITEM_SHOP);
				Choose(2);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.NotNull(GameFixture.FindType(68));
				FireUntilClosed(68);
				CloseTalks();
				Assert.Equal(2, Point(a, Player.POINT.GOLD));
				Assert.Equal(1, ring.strengthen_);
				Assert.Equal(1, ring.GetSlotNum());
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}

		/// <summary>
		/// The agency's cheap draw takes GACHA_COST[0] medals and adds the chosen card: a companion
		/// (to the captured list), an equipment or a consumable, exactly one.
		/// </summary>
		[Fact]
		public void AgencyDrawTakesItsCostAndAddsOne()
		{
			AppData a = OpenMenu();
			try
			{
				int cost = ((int[])typeof(SubForm).GetField("GACHA_COST", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[0];
				a.player_.AddResearchPoint(1, Player.POINT.GOLD, cost - Point(a, Player.POINT.GOLD), SubForm.GET_COIN_TYPE.IN_GAME);
				// The draw picks among companions already met; a new island has met none.
				a.enemyList_[0].otherFind_ = 0;
				int before = Owned(a);
				Choose(MAIN_ACTIONS);
				Choose(ACT_AGENCY);
				Assert.Equal(43, Top().type_);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Frames(20);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(0, Point(a, Player.POINT.GOLD));
				Assert.Equal(before + 1, Owned(a));
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}

		private static int Owned(AppData a)
		{
			int n = a.player_.captureEnemy_.Size();
			foreach (Equip e in a.equipList_)
			{
				n += e.GetNum();
			}
			foreach (Consumables c in a.consList_)
			{
				n += c.GetNum();
			}
			return n;
		}

		/// <summary>
		/// The exchange (換金屋) hands over to the billing screen, whose purchase is answered
		/// unpaid: no medals. Short of WOOD for a 研究所 (20 with 10), the build menu turns medals
		/// into points at 3 each: 4 medals for 12.
		/// </summary>
		[Fact]
		public void ExchangeBuysNoMedalsUnpaidAndTurnsMedalsIntoPoints()
		{
			AppData a = OpenMenu();
			try
			{
				Choose(MAIN_ACTIONS);
				Choose(ACT_EXCHANGE);
				Assert.IsType<system.form.BillingForm>(Fm().GetTopForm());
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Frames(5);
				Assert.True(GameFixture.Drawn("購入されませんでした"));
				Assert.Equal(5, Point(a, Player.POINT.GOLD));

				Fm().ChangeCurrentForm(a.frmGame_, false);
				a.player_.AddResearchPoint(1, Player.POINT.WOOD, -20, SubForm.GET_COIN_TYPE.IN_GAME);
				Fm().Push(a.frmGame_.menu_);
				GameFixture.Frames(1);
				Choose(MAIN_BUILD);
				GameFixture.Press(Canvas.KEY_DOWN);
				GameFixture.Press(Canvas.KEY_DOWN);
				GameFixture.Press(Canvas.KEY_RIGHT);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(99, Top().dialogId_);
				GameFixture.Press(Canvas.KEY_SELECT);
				// The shortage notice under it closes next; the build menu then exchanges.
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(22, Point(a, Player.POINT.WOOD));
				Assert.Equal(1, Point(a, Player.POINT.GOLD));
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}

		/// <summary>
		/// 消耗品 → やくそう: 作成 (type 26) takes its FOOD cost (5) and adds one; つかう on a hurt
		/// companion heals it and takes one.
		/// </summary>
		[Fact]
		public void ConsumableCreateTakesItsCostAndUseHeals()
		{
			AppData a = OpenMenu();
			try
			{
				Consumables herb = a.consList_[0];
				Enemy partner = (Enemy)a.player_.enemyBox_.ElementAt(0);
				partner.battleHP_ = 1;
				int herbs = herb.GetNum();
				Choose(MAIN_ITEMS);
				Choose(ITEMS_CONS);
				GameFixture.Press(Canvas.KEY_SELECT);
				Choose(1);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				FireUntilClosed(26);
				Assert.Equal(25, Point(a, Player.POINT.FOOD));
				Assert.Equal(herbs + 1, herb.GetNum());

				GameFixture.Press(Canvas.KEY_SELECT);
				Choose(0);
				Assert.Equal(21, Top().type_);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Frames(100);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.True(1 < partner.battleHP_);
				Assert.Equal(herbs, herb.GetNum());
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}

		/// <summary>
		/// そうび: 合成 of a 守りの指輪 with a 軽いくつ takes both and adds their result, a 水のお守り
		/// (HP+10); equipping it (strengthened to one slot) raises the companion's HP.
		/// </summary>
		[Fact]
		public void SynthesisMakesTheResultAndEquippingRaisesParameters()
		{
			AppData a = OpenMenu();
			try
			{
				Equip ring = a.equipList_[4], shoes = a.equipList_[5], charm = a.equipList_[7];
				ring.Add(1);
				shoes.Add(1);
				Choose(MAIN_ITEMS);
				Choose(ITEMS_EQUIP);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				FireUntilClosed(32);
				Assert.Equal(0, ring.GetNum());
				Assert.Equal(0, shoes.GetNum());
				Assert.Equal(1, charm.GetNum());

				charm.strengthen_ = 2;
				Enemy partner = (Enemy)a.player_.enemyBox_.ElementAt(0);
				int hp = partner.GetParam(0);
				GameFixture.Press(Canvas.KEY_DOWN);
				GameFixture.Press(Canvas.KEY_DOWN);
				GameFixture.Press(Canvas.KEY_SELECT);
				Choose(1);
				Assert.Equal(21, Top().type_);
				GameFixture.Press(Canvas.KEY_SELECT);
				FireUntilClosed(21);
				Assert.Equal(hp + charm.GetParam(0), partner.GetParam(0));
				Assert.Equal(0, charm.GetNum());
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}

		/// <summary>
		/// ｻﾊﾞｲﾊﾞﾙ: the level-up (type 24) of a found つるはし takes its points (10 WOOD) and raises
		/// the level by one.
		/// </summary>
		[Fact]
		public void SurvivalLevelUpTakesItsPointsAndRaisesTheLevel()
		{
			AppData a = OpenMenu();
			try
			{
				Survival pick = a.survivalList_[0];
				pick.Find();
				Choose(MAIN_ITEMS);
				Choose(ITEMS_SURVIVAL);
				GameFixture.Press(Canvas.KEY_SELECT);
				GameFixture.Press(Canvas.KEY_SELECT);
				FireUntilClosed(24);
				Assert.Equal(20, Point(a, Player.POINT.WOOD));
				Assert.Equal(1, pick.GetLv());
			}
			finally
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
		}
	}
}
