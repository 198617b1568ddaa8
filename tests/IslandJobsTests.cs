using System;
using System.Reflection;
using data;
using form;
using game;
using kairo.unity.form;
using kairo.unity.ui;
using main;
using Xunit;

namespace tests
{
	/// <summary>
	/// The home island's jobs played on GameForm with keys: build, road, demolish,
	/// replace, chip info and rebuild, time and islanders, the play bonus and the ending.
	/// </summary>
	public class IslandJobsTests
	{
		private const int HOUSE = 5; // 住宅, cost 10, three in stock
		private const int COMPANION_HOUSE = 12; // 仲間の家
		private const int ROAD = 10;
		private const int BIG_HOUSE = 42; // 住宅 rebuilt next to flowers

		private static FormBase Top()
		{
			return FormManager.GetInstance().GetTopForm();
		}

		private static void Fire()
		{
			GameFixture.Press(Canvas.KEY_SELECT);
		}

		private static int Wood(AppData a)
		{
			return a.player_.GetResearchPoint(Player.POINT.WOOD);
		}

		/// <summary>A new game with the island on top and every talk or popup form read through.</summary>
		private static AppData Island()
		{
			AppData a = GameFixture.NewGame();
			FormManager.GetInstance().ChangeCurrentForm(a.frmGame_, false);
			Clear(a);
			return a;
		}

		/// <summary>Closes the forms over the island (talks, news, notices) as a player does.</summary>
		private static void Clear(AppData a)
		{
			for (int i = 0; i < 200; i++)
			{
				if (Top() == a.frmGame_)
				{
					GameFixture.Frames(8); // a fade holds the island for up to 6 frames
					if (Top() == a.frmGame_)
					{
						return;
					}
				}
				if (Canvas.GetInstance().GetSoftLabel(1) == AppData.softLabels_[3])
				{
					GameFixture.Press(Canvas.KEY_SOFT2);
				}
				else
				{
					Fire();
				}
			}
			Assert.Fail("the island stays covered by " + Top());
		}

		/// <summary>Puts GameForm's cursor on the centre of cell ax,ay (as the arrow keys would).</summary>
		private static MapChip At(AppData a, int ax, int ay)
		{
			int[] c = Map.GetCellCenter(ax, ay);
			a.frmGame_.SetCursor(c[0], c[1]);
			return a.player_.GetHomeMap().mapchips_[ay][ax];
		}

		/// <summary>The demolish model the build menu hands to DestructMode and ReplaceMode.</summary>
		private static int LotModel(AppData a)
		{
			int id = -1;
			foreach (ChipModel m in a.chipModel_)
			{
				if (m != null && m.removeChip_ == 0)
				{
					id = m.id_;
				}
			}
			return id;
		}

		private static void FindSurvival(AppData a, int place)
		{
			foreach (Survival s in a.survivalList_)
			{
				if (s.searchPlace_ == place)
				{
					s.Find();
				}
			}
			Assert.NotNull(a.player_.GetSurvival(place));
		}

		/// <summary>A cleared lot: the finished building demolition leaves, of the demolish model.</summary>
		private static bool IsLot(AppData a, MapChip c)
		{
			return c.building_ != null && !c.building_.IsBuild() && c.GetModelID() == LotModel(a);
		}

		/// <summary>
		/// A house on a free cell costs its WOOD and one from the limited stock; the same cell,
		/// now taken, is refused; with too little WOOD the popup shows and nothing is built; a
		/// homeless companion moves into a new companion house.
		/// </summary>
		[Fact]
		public void BuildCostsWoodAndStockAndRefusesTakenCellsAndShortWood()
		{
			AppData a = Island();
			GameForm gf = a.frmGame_;
			ChipModel house = a.chipModel_[HOUSE];
			int wood = Wood(a);
			int stock = house.num_;

			MapChip cell = At(a, 3, 3);
			gf.BuildMode(HOUSE);
			Fire();
			Assert.Equal(HOUSE, cell.GetModelID());
			Assert.True(cell.building_.IsBuild());
			Assert.Equal(wood - house.buildCost_, Wood(a));
			Assert.Equal(stock - 1, house.num_);

			Fire(); // the cell is taken now
			Assert.Equal(wood - house.buildCost_, Wood(a));
			Assert.Equal(stock - 1, house.num_);

			a.player_.AddResearchPoint(1, Player.POINT.WOOD, house.buildCost_ - 1 - Wood(a));
			MapChip other = At(a, 5, 3);
			Fire();
			Assert.Null(other.building_);
			Assert.True(GameFixture.Drawn("木材が足りません"));

			// A companion without a home moves into the nearest free companion house.
			Human pet = (Human)a.humans_[2].ElementAt(0);
			pet.GetHouseChip().building_.humanHouseID_ = -1;
			pet.homeX_ = pet.homeY_ = -1;
			a.player_.AddResearchPoint(1, Player.POINT.WOOD, 50);
			At(a, 9, 3);
			gf.BuildMode(COMPANION_HOUSE);
			Fire();
			Assert.Equal(COMPANION_HOUSE, a.player_.GetHomeMap().mapchips_[3][9].GetModelID());
			Assert.Equal(pet.id_, a.player_.GetHomeMap().mapchips_[pet.homeY_][pet.homeX_].building_.humanHouseID_);
		}

		/// <summary>A road stroke from a start to an end cell costs GetBuildRoadPrice in WOOD and lays road.</summary>
		[Fact]
		public void RoadStrokeCostsItsPriceAndLaysRoadCells()
		{
			AppData a = Island();
			GameForm gf = a.frmGame_;
			gf.BuildMode(ROAD);
			Assert.Equal(GameForm.STATE_BUILD_ROAD, gf.state_);
			GameFixture.Frames(1);
			Clear(a); // the road tutorial talk
			At(a, 3, 8);
			Fire();
			At(a, 8, 8);
			int price = gf.GetBuildRoadPrice();
			Assert.Equal(6 * a.chipModel_[ROAD].buildCost_, price);
			int wood = Wood(a);
			Fire();
			Assert.Equal(wood - price, Wood(a));
			for (int x = 3; x <= 8; x++)
			{
				Assert.Equal(ROAD, a.player_.GetHomeMap().mapchips_[8][x].GetModelID());
			}
		}

		/// <summary>
		/// Demolishing leaves a cleared lot and puts a limited building back in stock; WOOD
		/// comes back (half the cost) only with the recycling survival skill (place 11).
		/// </summary>
		[Fact]
		public void DemolishClearsTheCellAndRefundsHalfOnlyWithRecycling()
		{
			AppData a = Island();
			GameForm gf = a.frmGame_;
			ChipModel shop = a.chipModel_[8];
			int stock = shop.num_;
			int wood = Wood(a);
			MapChip cell = At(a, 12, 6);
			Assert.Equal(8, cell.GetModelID());
			gf.DestructMode(LotModel(a));
			Fire();
			Assert.True(IsLot(a, cell));
			Assert.Equal(wood, Wood(a));
			Assert.Equal(stock + 1, shop.num_);

			FindSurvival(a, 11);
			GameFixture.Frames(45); // the demolish effect ends
			MapChip house = At(a, 6, 4);
			Fire();
			Assert.True(IsLot(a, house));
			Assert.Equal(wood + a.chipModel_[HOUSE].buildCost_ / 2, Wood(a));
		}

		/// <summary>
		/// With the crane (place 13) a building moves onto a cleared lot for 20 WOOD; the two
		/// cells swap models, build history and harvest. A building is no destination.
		/// </summary>
		[Fact]
		public void ReplaceSwapsABuildingWithALotForTwentyWood()
		{
			AppData a = Island();
			GameForm gf = a.frmGame_;
			FindSurvival(a, 13);
			At(a, 8, 6);
			gf.DestructMode(LotModel(a));
			Fire(); // the street lamp goes: a lot
			Clear(a);
			MapChip source = At(a, 8, 4);
			java.util.Vector history = source.building_.buildHistory_;
			java.util.Vector harvest = source.building_.shopHarvest_;
			int wood = Wood(a);

			gf.ReplaceMode(LotModel(a));
			Fire(); // picks the house
			At(a, 4, 4);
			Fire(); // another building: refused
			Assert.Equal(wood, Wood(a));
			MapChip lot = At(a, 8, 6);
			Fire();
			Assert.Equal(wood - 20, Wood(a));
			Assert.Equal(HOUSE, lot.GetModelID());
			Assert.Same(history, lot.building_.buildHistory_);
			Assert.Same(harvest, lot.building_.shopHarvest_);
			Assert.Equal(LotModel(a), source.GetModelID());

			// 戻る leaves the swap also with the cursor on a free cell.
			Assert.Null(At(a, 3, 3).building_);
			GameFixture.Press(Canvas.KEY_SOFT2);
			Assert.Equal(GameForm.STATE_MAIN, gf.state_);
		}

		/// <summary>
		/// After a demolition next to it the house by the flowers can be rebuilt: firing on it
		/// opens the chip info (53), whose rebuild turns it into the big house; the master's house
		/// opens its own form (65).
		/// </summary>
		[Fact]
		public void ChipInfoRebuildTurnsTheHouseIntoItsTarget()
		{
			AppData a = Island();
			GameForm gf = a.frmGame_;
			At(a, 8, 6);
			gf.DestructMode(LotModel(a));
			Fire();
			GameFixture.Press(Canvas.KEY_SOFT2); // 戻る
			Assert.Equal(GameForm.STATE_MAIN, gf.state_);
			GameFixture.Frames(140); // the rebuild wait counts down, with its talks
			Clear(a);
			MapChip house = At(a, 4, 4);
			Assert.Equal(0, house.building_.rebuild_);
			GameFixture.FireOnChip(a);
			SubForm info = Assert.IsType<SubForm>(Top());
			Assert.Equal(53, info.type_);
			Fire(); // 改築する
			Fire(); // the one candidate
			GameFixture.Frames(21);
			Fire(); // 改築決定
			Assert.Equal(BIG_HOUSE, house.GetModelID());
			Clear(a);

			At(a, 12, 9);
			GameFixture.FireOnChip(a);
			Assert.Equal(65, Assert.IsType<SubForm>(Top()).type_);
		}

		/// <summary>
		/// Time and islanders: each MAIN step adds 13 game seconds, twice per frame at the fast
		/// speed; a new day (month) charges every building's upkeep; islanders walk and a harvest
		/// brings WOOD in.
		/// </summary>
		[Fact]
		public void TimeRunsTwiceAsFastAtHighSpeedAndTheDayChargesUpkeep()
		{
			AppData a = Island();
			a.save_.ints[3] = 12 * 3600;
			GameFixture.Frames(10);
			Assert.Equal(12 * 3600 + 130, a.save_.ints[3]);
			a.save_.ints[7] = 1;
			GameFixture.Frames(10);
			a.save_.ints[7] = 0;
			Assert.Equal(12 * 3600 + 390, a.save_.ints[3]);

			int upkeep = 0;
			foreach (MapChip[] row in a.player_.GetHomeMap().mapchips_)
			{
				foreach (MapChip c in row)
				{
					upkeep += c.building_ == null ? 0 : c.building_.GetOneMonthCost();
				}
			}
			Assert.True(0 < upkeep);
			Clear(a); // a window that opened meanwhile would hold the island's time
			a.humans_[1].RemoveAllElements(); // and no guest pays in the day's first frame
			long money = a.player_.GetMoney();
			int month = a.save_.ints[2];
			a.save_.ints[3] = 86400 - 13;
			GameFixture.Frames(1);
			Assert.Equal(month + 1, a.save_.ints[2]);
			Assert.Equal(money - upkeep, a.player_.GetMoney());

			Human islander = a.player_.human_;
			float x = islander.x_, y = islander.y_;
			int wood = Wood(a);
			a.save_.ints[3] = 8 * 3600;
			for (int i = 0; i < 40 && Wood(a) <= wood; i++)
			{
				GameFixture.Frames(100);
				Clear(a);
			}
			Assert.True(wood < Wood(a), "no harvest came in");
			Assert.True(x != islander.x_ || y != islander.y_);
		}

		/// <summary>At GameForm's second frame with play bonus medals waiting, type 29 then 30 add them to GOLD and save.</summary>
		[Fact]
		public void PlayBonusAddsTheWaitingMedalsAndSaves()
		{
			AppData a = Island();
			typeof(GameForm).GetField("playBonusCheck_", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0);
			a.sysSave_.ints[AppData.INT_SYS_PLAY_BONUS] = 3;
			int gold = a.player_.GetResearchPoint(Player.POINT.GOLD);
			GameFixture.Frames(2);
			Assert.Equal(29, Assert.IsType<SubForm>(Top()).type_);
			GameFixture.Frames(40);
			Fire(); // 受け取る
			Assert.Equal(30, Assert.IsType<SubForm>(Top()).type_);
			Assert.Equal(0, a.sysSave_.ints[AppData.INT_SYS_PLAY_BONUS]);
			for (int i = 0; i < 100 && ((SubForm)Top()).type_ == 30; i++)
			{
				Fire();
			}
			Assert.Equal(gold + 3, a.player_.GetResearchPoint(Player.POINT.GOLD));
			GameFixture.Frames(5);
			Assert.NotEqual(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE]);
		}

		/// <summary>
		/// In year 6, month 4 from 7:00 the clear point form (10) comes; closing it keeps the
		/// high score, sets the ending flag and writes the carry-over data.
		/// </summary>
		[Fact]
		public void TheEndingScoresAndWritesTheCarryOver()
		{
			AppData a = Island();
			a.sysSave_.lngs[0] = 0;
			a.sysSave_.bins[1] = null;
			a.save_.ints[1] = 6;
			a.save_.ints[2] = 4;
			a.save_.ints[3] = 7 * 3600 - 13;
			SubForm clear = null;
			FormManager fm = FormManager.GetInstance();
			for (int n = 0; n < 100 && clear == null; n++)
			{
				GameFixture.Frames(1);
				for (int i = 0; i < fm.GetFormsNum(); i++)
				{
					SubForm f = fm.GetForm(i) as SubForm;
					if (f != null && f.type_ == 10)
					{
						clear = f;
					}
				}
				if (clear == null && Top() != a.frmGame_)
				{
					Fire(); // a talk of the hour before
				}
			}
			Assert.NotNull(clear);
			long total = (long)GameFixture.Field(clear, "totalPoint_");
			for (int i = 0; i < 300 && !a.player_.CheckEventFlag(Player.FLAG_ENDING); i++)
			{
				GameFixture.Frames(5);
				if (Top() == clear)
				{
					Fire();
				}
				else
				{
					Clear(a);
				}
			}
			Assert.True(a.player_.CheckEventFlag(Player.FLAG_ENDING));
			Assert.Equal(total, a.sysSave_.lngs[0]);
			Assert.NotNull(a.sysSave_.bins[1]);
		}

		/// <summary>
		/// Islanders pay: the opening event opens the ship route from ヤシの実島, whose ship brings
		/// the island's guest; the guest queues at a shop and pays its guest price as guest money,
		/// then boards again and the ship sails home.
		/// </summary>
		[Fact]
		public void GuestsArriveByVehicleAndPayAtShops()
		{
			AppData a = Island();
			Assert.Equal(1, a.player_.tourVehicle_.Size());
			Vehicle ship = (Vehicle)a.player_.tourVehicle_.ElementAt(0);
			Assert.Equal(1, ship.islandID_);
			a.save_.ints[3] = 8 * 3600; // by day, so no night in a hotel
			long money = a.player_.GetMoney();
			long[] guestMoney = a.player_.moneyTable_[Player.MONEY_TYPE_GUEST][1];
			bool ashore = false;
			for (int i = 0; i < 80 && a.player_.GetMoney() == money; i++)
			{
				GameFixture.Frames(20);
				ashore |= 0 < a.humans_[(int)Human.SEB_TYPE.GUEST].Size();
				Clear(a);
			}
			Assert.True(ashore, "no guest came ashore");
			Assert.Equal(new[] { 1, 1 }, a.player_.guestNum_); // this year, this month
			Assert.True(money < a.player_.GetMoney(), "no guest paid");
			Assert.Equal(a.player_.GetMoney() - money, guestMoney[0]);
			for (int i = 0; i < 80 && ship.state_ == Vehicle.STATE_STAY; i++)
			{
				GameFixture.Frames(20);
				Clear(a);
			}
			Assert.Equal(Vehicle.STATE_BACK, ship.state_);
			Assert.Equal(0, a.humans_[(int)Human.SEB_TYPE.GUEST].Size());
		}
	}
}
