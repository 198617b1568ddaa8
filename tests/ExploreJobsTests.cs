using System;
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
	/// Exploring, areas, the world map, sailing, battles and capture, companions and masters,
	/// played on the game's forms with keys.
	/// </summary>
	public class ExploreJobsTests
	{
		private static FormBase Top()
		{
			return FormManager.GetInstance().GetTopForm();
		}

		private static int TopType()
		{
			SubForm s = Top() as SubForm;
			return s != null ? s.type_ : -1;
		}

		private static void Fire()
		{
			GameFixture.Press(Canvas.KEY_SELECT);
		}

		private static void Key(int bits)
		{
			GameFixture.Press(bits);
		}

		private static int Point(AppData a, Player.POINT p)
		{
			return a.player_.GetResearchPoint(p);
		}

		/// <summary>A new game whose first companion has level lv (strong enough to win the first battles).</summary>
		private static AppData NewGame(int lv)
		{
			AppData a = GameFixture.NewGame();
			Enemy partner = (Enemy)a.player_.enemyBox_.ElementAt(0);
			Enemy strong = a.enemyList_[partner.id_].GetInitEnemy(lv);
			strong.name_ = partner.name_;
			a.player_.enemyBox_.RemoveAllElements();
			a.NewGame(0, strong, "テスト島", false, false);
			FormManager.GetInstance().ChangeCurrentForm(a.frmGame_, false);
			Idle(a);
			return a;
		}

		/// <summary>
		/// Runs the game as a player who reads every window through: fire on talks, news, events and
		/// dialogs (their first button) and in battles (fight, attack, first target), until done.
		/// </summary>
		private static bool Play(AppData a, Func<bool> done, int steps)
		{
			for (int i = 0; i < steps; i++)
			{
				if (done())
				{
					return true;
				}
				if (Top() == a.frmGame_)
				{
					GameFixture.Frames(10);
				}
				else
				{
					Fire();
				}
			}
			return done();
		}

		/// <summary>Reads the windows through until the island takes keys (no fade, no trophy banner running).</summary>
		private static void Idle(AppData a)
		{
			Assert.True(Play(a, () => Top() == a.frmGame_ && a.player_.trophyEvent_.Size() == 0
				&& (int)GameFixture.Field(a.frmGame_, "fadeType_") == GameForm.FADE_NONE, 400), "island busy: " + Top());
		}

		/// <summary>Fires on the island (or world map) until the form of type opens, reading talks through.</summary>
		private static void FireUntil(AppData a, int type)
		{
			for (int i = 0; i < 20 && TopType() != type; i++)
			{
				ReadTalks();
				if (Top() == a.frmGame_)
				{
					Fire();
					GameFixture.Frames(3);
				}
			}
			Assert.True(type == TopType(), "no form " + type + ": " + Top());
		}

		/// <summary>Runs frames until text is drawn, reading talks through.</summary>
		private static bool WaitDrawn(string text, int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				if (Graphics.GetDrawnStrings().Exists(s => s.Contains(text)))
				{
					return true;
				}
				ReadTalks();
				GameFixture.Frames(1);
			}
			return false;
		}

		/// <summary>Fires on talk, event and news windows until none is on top.</summary>
		private static void ReadTalks()
		{
			for (int i = 0; i < 50 && (TopType() == 0 || TopType() == 4 || TopType() == 8 || TopType() == 9); i++)
			{
				Fire();
			}
		}

		/// <summary>Puts GameForm's cursor on cell ax,ay of the map shown (as the arrow keys would).</summary>
		private static void At(AppData a, int ax, int ay)
		{
			// The middle of the chip's top face, raised by its height (what a touch picks too).
			MapChip chip = a.player_.GetCurrentMap().mapchips_[ay][ax];
			a.frmGame_.SetCursor(chip.GetDrawX() + 30, chip.GetDrawHeightY() + 10);
		}

		/// <summary>The world map through soft key 21 (its map select, then 周辺の島), cursor on the island.</summary>
		private static void WorldMapAt(AppData a, int island)
		{
			a.player_.EventFlagOn(Player.FLAG_WORLD_MAP_OK); // the boat research done
			Assert.True(Play(a, () =>
			{
				a.frmGame_.SetStateSoftLabel();
				return Top() == a.frmGame_ && Canvas.GetInstance().GetSoftLabel(0) == AppData.softLabels_[21];
			}, 100));
			Key(Canvas.KEY_SOFT1);
			Assert.True(3 == a.frmGame_.state_, "map select: " + Top() + " soft " + Canvas.GetInstance().GetSoftLabel(0));
			Key(Canvas.KEY_RIGHT);
			Fire();
			GameFixture.Frames(30);
			Assert.True(4 == a.frmGame_.state_, "world map: " + Top());
			WorldChip chip = a.worldMap_.GetParentChip(a.islandList_[island]);
			a.frmGame_.SetCursor(chip.GetDrawX() + 10, chip.GetDrawY() + 5);
		}

		[Fact]
		public void ExploreACourseFromTheAreaChip()
		{
			AppData a = NewGame(40);
			Area forest = a.areaList_[0];
			At(a, 6, 15); // はじまりの森's parent chip
			GameFixture.FireOnChip(a);
			FireUntil(a, 22);
			Assert.True(Play(a, () => TopType() == 22, 20), "area select: " + Top());
			int food = Point(a, Player.POINT.FOOD);
			for (int i = 0; i < 30 && TopType() == 22; i++)
			{
				Fire(); // 探検に出発
			}
			Assert.Equal(28, TopType());
			Assert.Equal(food - forest.GetDepartureCost(), Point(a, Player.POINT.FOOD));
			bool searched = false;
			Assert.True(Play(a, () =>
			{
				searched |= a.player_.state_ == Player.STATE_SEARCH && a.player_.searchCourse_.GetCourse().GetArea() == forest;
				return TopType() == 40;
			}, 3000), "no search end: " + Top());
			Assert.True(searched);
			// Confirming the result ends the search.
			Assert.True(Play(a, () => a.player_.searchCourse_ == null, 300));
			// The person rescued on the way moved into a house: 住民1人.
			Assert.Equal(2, a.humans_[0].Size());
			Human resident = (Human)a.humans_[0].ElementAt(1);
			Assert.Equal(resident.id_, a.player_.GetHomeMap().mapchips_[resident.homeY_][resident.homeX_].building_.humanHouseID_);
		}

		[Fact]
		public void SearchEndGrantsTheReservedLootOnConfirm()
		{
			AppData a = GameFixture.NewGame();
			FormManager.GetInstance().ChangeCurrentForm(a.frmGame_, false);
			Course course = a.courseList_[0];
			a.player_.GoSearchArea(course);
			int herb = a.consList_[0].GetNum();
			int wood = Point(a, Player.POINT.WOOD);
			long money = a.player_.GetMoney();
			a.player_.AddReserveCasket(0, new int[] { Course.GET_EVENT_TYPE_ITEM, 0 });
			a.player_.AddReserveCasket(0, new int[] { Course.GET_EVENT_TYPE_POINT, (int)Player.POINT.WOOD, 7 });
			a.player_.AddReserveCasket(0, new int[] { Course.GET_EVENT_TYPE_MONEY, 100 });
			a.Push(SubForm.CreateSearchEnd(a.player_.searchCourse_));
			GameFixture.Frames(1);
			Assert.Equal(40, TopType());
			for (int i = 0; i < 600 && Canvas.GetInstance().GetSoftLabel(1) != AppData.softLabels_[3]; i++)
			{
				GameFixture.Frames(1);
			}
			Assert.Equal(herb, a.consList_[0].GetNum()); // nothing before the confirm
			Key(Canvas.KEY_SOFT2);
			Assert.Equal(herb + 1, a.consList_[0].GetNum());
			Assert.Equal(wood + 7, Point(a, Player.POINT.WOOD));
			Assert.Equal(money + 100, a.player_.GetMoney());
			Assert.Equal(0, a.player_.reserveCasket_.Size());
		}

		[Fact]
		public void BreakAnAreaOfAnIslandNotLoadedLoadsItsMap()
		{
			AppData a = GameFixture.NewGame();
			FormManager.GetInstance().ChangeCurrentForm(a.frmGame_, false);
			Area volcano = a.areaList_[a.islandList_[2].area_[0]];
			Assert.Equal(1, volcano.searchEnd_);
			a.Push(SubForm.CreateBreakArea(volcano));
			GameFixture.Frames(1);
			Assert.Equal(2, a.player_.map_[2].id_);
			Assert.True(Play(a, () => Top() == a.frmGame_, 400));
			Assert.Equal(0, volcano.searchEnd_);
			// Finding an area shows it and the talk follows.
			Area cave = a.areaList_[1];
			a.Push(SubForm.CreateFindArea(cave));
			GameFixture.Frames(1);
			Assert.Equal(45, TopType());
			Assert.True(Play(a, () => Top() == a.frmGame_, 400));
			Assert.False(cave.IsHide());
		}

		[Fact]
		public void InvestInAnIslandByHelicopter()
		{
			AppData a = NewGame(1);
			WorldMapAt(a, 1);
			FireUntil(a, 46);
			Fire(); // 投資する (the talk about investing follows)
			Assert.True(Play(a, () => TopType() == 46, 20));
			for (int i = 0; i < 3; i++)
			{
				Key(Canvas.KEY_DOWN); // 観光 流通 商店 交通
			}
			long money = a.player_.GetMoney();
			Fire();
			Assert.Equal(1, TopType());
			Fire(); // はい
			Assert.Equal(money - a.islandList_[1].investEnvent_[3][0][0], a.player_.GetMoney());
			Assert.True(Play(a, () => a.player_.heliState_ == 1, 40), "no helicopter");
			// The helicopter lands, the money arrives (type 47) and the island's 交通 rises; its
			// event opens the car road (type 54, flag 2).
			bool invest = false, road = false;
			Assert.True(Play(a, () =>
			{
				invest |= TopType() == 47;
				road |= TopType() == 54;
				return a.player_.heliState_ == 0 && Top() == a.frmGame_;
			}, 2000));
			Assert.True(invest && road);
			Assert.Equal(1, a.islandList_[1].investEnventStep_[3]);
			Assert.True(a.player_.CheckEventFlag(Player.FLAG_ROAD_OK));
		}

		[Fact]
		public void ExploringTheMysteryIslandCostsTwoGold()
		{
			AppData a = NewGame(1);
			a.islandList_[2].hide_ = 1; // found
			a.worldMap_.UpdataMapInfo();
			WorldMapAt(a, 2);
			FireUntil(a, 46);
			int gold = Point(a, Player.POINT.GOLD);
			Fire();
			Assert.Equal(1, TopType()); // "GOLDを2個消費して火山島に出発しますか"
			Fire();
			Assert.Equal(gold - 2, Point(a, Player.POINT.GOLD));
			Assert.Equal(2, a.player_.searchIslandIndex_);
		}

		[Fact]
		public void SailToAnIslandMeetTheSeaAndArrive()
		{
			AppData a = NewGame(99); // the pirates among the sea encounters can wipe out a weaker one
			WorldMapAt(a, 1);
			FireUntil(a, 46);
			Key(Canvas.KEY_RIGHT); // 探検する
			Fire();
			ReadTalks();
			Assert.Equal(1, TopType());
			Fire(); // はい
			bool battle = false, arrived = false;
			Assert.True(Play(a, () =>
			{
				if (!battle && a.player_.human_.mapMoveMode_ != 0 && a.player_.mapApperEnemyCount_ > 1)
				{
					// The encounter timer runs out at sea until the first battle; after it the game's
					// own 200-400 frame timer runs (forcing every encounter makes ~30 battles).
					a.player_.mapApperEnemyCount_ = 1;
				}
				battle |= Top() is BattleForm;
				arrived |= TopType() == 50;
				return a.player_.currentMapIndex_ == 1 && Top() == a.frmGame_;
			}, 3000), "not on the island: " + Top());
			Assert.True(battle, "no sea battle");
			Assert.True(arrived);
			Assert.Equal(1, a.player_.GetCurrentMap().id_);
			// Finding an island (event 202 on ヤシの浜辺) shows it on the world map.
			a.eventList_[202].ExeEvent();
			bool found = false;
			Assert.True(Play(a, () => { found |= TopType() == 57; return Top() == a.frmGame_; }, 200));
			Assert.True(found);
			Assert.False(a.islandList_[2].IsHide());
		}

		[Fact]
		public void SeaTilesBelongToTheSeaRegionOfAnIsland()
		{
			AppData a = GameFixture.Boot();
			int sea = 0;
			foreach (WorldChip[] row in a.worldMap_.mapchips_)
			{
				foreach (WorldChip chip in row)
				{
					if (chip.GetModel().sea_ == 0)
					{
						sea++;
						Assert.NotNull(chip.GetIsland());
						Assert.False(chip.IsSelect(true)); // the sea is no island to select
					}
				}
			}
			Assert.True(0 < sea);
		}

		[Fact]
		public void WinningGivesExperienceAndLosingWipesOut()
		{
			AppData a = NewGame(5);
			Enemy partner = (Enemy)a.player_.enemyBox_.ElementAt(0);
			int exp = partner.exp_;
			GameFixture.Battle(a, 0, 1);
			Assert.True(Play(a, () => Top() == a.frmGame_, 600), "battle did not end: " + Top());
			Assert.True(exp < partner.exp_);
			// A level 1 companion against the pirates wipes out and the game goes back to the island.
			AppData b = NewGame(1);
			GameFixture.Battle(b, 7, 30);
			bool wiped = false;
			Assert.True(Play(b, () =>
			{
				wiped |= Graphics.GetDrawnStrings().Exists(s => s.Contains("全滅しました"));
				return Top() == b.frmGame_;
			}, 600));
			Assert.True(wiped);
		}

		[Fact]
		public void CaptureIsForOrdinaryGroupsAndTheCaughtOneJoins()
		{
			AppData a = NewGame(1);
			// The net in an event battle (the pirates) is refused; in an ordinary one it is thrown.
			foreach (int gid in new int[] { 7, 0 })
			{
				GameFixture.Battle(a, gid, 1);
				Assert.True(WaitDrawn("どうぐ", 400));
				bool refused = false, thrown = false;
				foreach (int k in new int[] { Canvas.KEY_DOWN, Canvas.KEY_SELECT, Canvas.KEY_DOWN, Canvas.KEY_SELECT, Canvas.KEY_SELECT })
				{
					Key(k); // どうぐ, 無のあみ, the enemy
					for (int i = 0; i < 8; i++)
					{
						refused |= Graphics.GetDrawnStrings().Exists(s => s.Contains("今は捕獲できない"));
						thrown |= Graphics.GetDrawnStrings().Exists(s => s.Contains("無のあみを投げた"));
						GameFixture.Frames(1);
					}
				}
				thrown |= WaitDrawn("無のあみを投げた", 60);
				Assert.True(gid == 7 ? refused && !thrown : thrown && !refused, "group " + gid + ": refused " + refused + ", thrown " + thrown + " " + string.Join("|", Graphics.GetDrawnStrings()));
				FormManager.GetInstance().ChangeCurrentForm(a.frmGame_, false);
			}
			// A caught enemy comes to the island as type 35 and joins the box.
			int box = a.player_.enemyBox_.Size();
			a.player_.captureEnemy_.AddElement(a.enemyList_[6].GetInitEnemy(1));
			GameFixture.Frames(2);
			Assert.Equal(35, ((SubForm)FormManager.GetInstance().GetForm(1)).type_);
			Assert.Equal(36, TopType()); // あたらしい仲間: 仲間にする
			Assert.True(Play(a, () => TopType() == 1, 20)); // 名前を変更しますか
			Key(Canvas.KEY_RIGHT);
			Fire(); // いいえ
			Assert.True(Play(a, () => Top() == a.frmGame_, 40));
			Assert.Equal(box + 1, a.player_.enemyBox_.Size());
		}

		[Fact]
		public void SwappedBattleMembersHoldInTheNextBattle()
		{
			AppData a = NewGame(1);
			Enemy second = a.enemyList_[6].GetInitEnemy(1);
			a.player_.AddEnemyBox(second);
			second.SetForceID(1);
			Enemy first = (Enemy)a.player_.enemyBox_.ElementAt(0);
			a.Push(SubForm.CreateBattleEdit(0));
			GameFixture.Frames(1);
			Play(a, () => TopType() == 19, 10);
			Fire(); // the member in slot 0
			Assert.Equal(27, TopType());
			Fire(); // 入替え
			Key(Canvas.KEY_RIGHT);
			Fire(); // with slot 1
			Assert.Equal(0, second.GetForceID());
			Assert.Equal(1, first.GetForceID());
			BattleForm battle = GameFixture.Battle(a, 0, 1);
			GameFixture.Frames(2);
			Assert.Equal(second, ((Fighter)battle.force_[0].ElementAt(0)).model_);
		}

		[Fact]
		public void CompanionStatusItemAndParting()
		{
			AppData a = NewGame(1);
			for (int i = 0; i < 3; i++)
			{
				a.player_.AddEnemyBox(a.enemyList_[6].GetInitEnemy(1)); // the fourth stays on the island
			}
			a.player_.EventFlagOn(Player.FLAG_GOOD_BAY_OK);
			Enemy partner = (Enemy)a.player_.enemyBox_.ElementAt(0);
			// Status from the list.
			SubForm list = new SubForm(21);
			GameFixture.SetField(list, "mode_", -4);
			a.Push(list);
			GameFixture.Frames(1);
			Fire();
			Assert.Equal(33, TopType());
			Key(Canvas.KEY_SOFT2);
			Key(Canvas.KEY_SOFT2);
			// A herb on a hurt companion.
			partner.battleHP_ = 1;
			int herbs = a.consList_[0].GetNum();
			SubForm use = new SubForm(21);
			GameFixture.SetField(use, "mode_", -1);
			GameFixture.SetField(use, "consItem_", a.consList_[0]);
			a.Push(use);
			GameFixture.Frames(1);
			Fire();
			Assert.True(Play(a, () => a.consList_[0].GetNum() < herbs, 40));
			Assert.True(1 < partner.battleHP_);
			// Parting with the one off the battle members.
			FormManager.GetInstance().ChangeCurrentForm(a.frmGame_, false);
			int box = a.player_.enemyBox_.Size();
			a.Push(SubForm.CreateEnemyGoodBay(1));
			GameFixture.Frames(1);
			Assert.Equal(37, TopType());
			Fire();
			Key(Canvas.KEY_LEFT);
			Fire(); // はい
			Assert.Equal(box - 1, a.player_.enemyBox_.Size());
			// A master house built on the island opens 師匠へ: the one parted with that way becomes a master.
			const int MASTER_HOUSE = 22;
			a.player_.AddResearchPoint(1, Player.POINT.WOOD, 100);
			Idle(a);
			At(a, 3, 3);
			a.frmGame_.BuildMode(MASTER_HOUSE);
			Fire();
			Assert.Equal(MASTER_HOUSE, a.player_.GetHomeMap().mapchips_[3][3].GetModelID());
			Assert.True(Play(a, () => a.player_.CheckEventFlag(Player.FLAG_MASTER_OK), 3000), "the master house did not open the masters");
			a.Push(SubForm.CreateEnemyGoodBay(1));
			GameFixture.Frames(1);
			Fire();
			ReadTalks();
			Fire(); // 師匠へ
			Assert.Equal(box - 2, a.player_.enemyBox_.Size());
			Assert.Equal(1, a.player_.GetMasterSize());
		}

		[Fact]
		public void SecretSpellGoesOutByMailAndComesBack()
		{
			AppData a = NewGame(1);
			SubForm masters = SubForm.CreateMasterList(0);
			a.Push(masters);
			GameFixture.Frames(1);
			// A wrong spell on an empty slot.
			Fire();
			Assert.True(panel.MainPanel.SubmitText("abc"));
			GameFixture.Frames(2);
			Assert.Contains(Graphics.GetDrawnStrings(), s => s.Contains("秘密の呪文がちがいます"));
			Fire();
			// A friend's spell (made the way the game exports one) makes a master.
			java.io.ByteArrayOutputStream dos = new java.io.ByteArrayOutputStream();
			foreach (short v in new short[] { 6, 12, 2, 30 })
			{
				kairo.unity.util.StreamUtil.WriteShort(dos, v);
			}
			Fire();
			Assert.True(panel.MainPanel.SubmitText(AppData.PasswordEncode(dos.ToByteArray())));
			Assert.True(Play(a, () => TopType() == 63 && a.player_.GetMasterSize() == 1, 20));
			// Export: the master menu's 秘密の呪文 mails the spell.
			int calls = UnityEngine.AndroidJavaClass.GetCalls().Length;
			Fire();
			Assert.Equal(64, TopType());
			Fire(); // 秘密の呪文 (mode 0 has no 師匠にする)
			GameFixture.Frames(2);
			string[] all = UnityEngine.AndroidJavaClass.GetCalls();
			string mail = null;
			for (int i = calls; i < all.Length; i++)
			{
				if (all[i].Contains("launchMailer"))
				{
					mail = all[i];
				}
			}
			Assert.NotNull(mail);
			string spell = mail.Substring(mail.LastIndexOf('\n') + 1).TrimEnd(')');
			// Part with the master, then the mailed spell brings the same master back.
			short[] before = (short[])a.player_.GetMaster(0).Clone();
			a.player_.RemoveMaster(0);
			Fire();
			Assert.True(panel.MainPanel.SubmitText(spell));
			Assert.True(Play(a, () => TopType() == 63 && a.player_.GetMasterSize() == 1, 20));
			Assert.Equal(new short[] { before[0], before[1], before[2], before[3] }, new short[] { a.player_.GetMaster(0)[0], a.player_.GetMaster(0)[1], a.player_.GetMaster(0)[2], a.player_.GetMaster(0)[3] });
		}
	}
}
