using System;
using System.Collections.Generic;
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
	/// The title's jobs played through the forms with keys: a later boot, a new game,
	/// save, continue, delete, settings, how to play, quit, and the carry-over to the next game.
	/// </summary>
	public class TitleJobsTests
	{
		/// <summary>System-save slot of the first-boot mark (BootForm.SAVE_INT_FIRST_BOOT).</summary>
		private const int INT_SYS_FIRST_BOOT = 19;

		private static FormManager Fm()
		{
			return FormManager.GetInstance();
		}

		private static FormBase Top()
		{
			return Fm().GetTopForm();
		}

		private static void Key(int bits)
		{
			GameFixture.Press(bits);
		}

		private static void Fire()
		{
			GameFixture.Press(Canvas.KEY_SELECT);
		}

		/// <summary>Presses the soft key showing the game's soft label n.</summary>
		private static void Soft(int n)
		{
			Canvas canvas = Canvas.GetInstance();
			string label = AppData.softLabels_[n];
			if (label.Equals(canvas.GetSoftLabel(0)))
			{
				Key(Canvas.KEY_SOFT1);
			}
			else
			{
				Assert.True(label.Equals(canvas.GetSoftLabel(1)), "no soft key shows " + label + " on " + Top());
				Key(Canvas.KEY_SOFT2);
			}
		}

		/// <summary>The title from its start, in a fresh save folder with a new system save; fire skips the intro.</summary>
		private static AppData FreshTitle()
		{
			AppData a = GameFixture.Boot();
			GameFixture.UseFreshSaveDir();
			a.InitSystemSaveData();
			a.SaveSystem();
			return Title();
		}

		/// <summary>The title started again over the system save in memory (as after a restart), intro skipped.</summary>
		private static AppData Title()
		{
			AppData a = GameFixture.Boot();
			Fm().ChangeCurrentForm(a.frmTitle_, true);
			GameFixture.Frames(2);
			Fire();
			Assert.Same(a.frmTitle_, Top());
			return a;
		}

		/// <summary>The home island on top, its opening talk read through.</summary>
		private static void ToIsland(AppData a)
		{
			if (Fm().GetFormIndex(a.frmGame_) < 0)
			{
				Fm().ChangeCurrentForm(a.frmGame_, false);
			}
			for (int i = 0; i < 100; i++)
			{
				if (Top() == a.frmGame_)
				{
					GameFixture.Frames(10);
					if (Top() == a.frmGame_)
					{
						return;
					}
				}
				Fire();
			}
			Assert.Fail("the island stays covered by " + Top());
		}

		private static object F(object o, string name)
		{
			return GameFixture.Field(o, name);
		}

		/// <summary>A later start runs the boot form again over the kept system save: it counts the start and keeps the slots.</summary>
		[Fact]
		public void ALaterBootKeepsTheSystemSaveAndCountsTheStart()
		{
			AppData a = FreshTitle();
			a.sysSave_.ints[AppData.INT_SYS_SAVE + 1] = AppData.PackSaveTime(2, 5, 3600);
			a.sysSave_.ints[INT_SYS_FIRST_BOOT] = 1;
			a.sysSave_.ints[AppData.INT_SYS_BOOT_COUNT] = 4;
			a.SaveSystem();
			a.sysSave_.ints[AppData.INT_SYS_SAVE + 1] = AppData.NO_SAVE;

			// As the title's language button does: back to the boot form.
			Fm().ChangeCurrentForm(a.frmBoot_, true);
			for (int i = 0; i < 3000 && Top() != a.frmTitle_; i++)
			{
				if (Top() is SubForm && Canvas.GetInstance().GetSoftLabel(1) == AppData.softLabels_[3])
				{
					Soft(3); // the lineup of a later start
				}
				GameFixture.Frames(1);
			}
			Assert.Same(a.frmTitle_, Top());
			Assert.Equal(5, a.sysSave_.ints[AppData.INT_SYS_BOOT_COUNT]);
			Assert.Equal(AppData.PackSaveTime(2, 5, 3600), a.sysSave_.ints[AppData.INT_SYS_SAVE + 1]);
			Assert.Equal(1, a.sysSave_.ints[INT_SYS_FIRST_BOOT]);
			Assert.Equal(215, a.sysSave_.ints[AppData.INT_SYS_VERSION]);
		}

		/// <summary>
		/// Start, an empty slot, the new-game form: names typed into the text entry, the third
		/// offered companion; the island then has that name and that companion. A cancelled entry
		/// keeps the name, an empty one is taken as typed.
		/// </summary>
		[Fact]
		public void TheNewGameFormStartsTheIslandWithTheTypedNamesAndTheChosenCompanion()
		{
			AppData a = FreshTitle();
			a.equipList_[4].strengthen_ = 2; // strengthened in an earlier game of this run
			Fire(); // スタート
			Fire(); // the empty slot
			SubForm form = Assert.IsType<SubForm>(Top());
			Assert.Equal(14, form.type_);
			java.util.Vector offered = (java.util.Vector)F(form, "ary1_");
			List<int> expect = new List<int>();
			foreach (Enemy e in a.enemyList_)
			{
				if (e.firstFriend_ != 1)
				{
					expect.Add(e.id_);
				}
			}
			Assert.Equal(expect.Count, offered.Size());

			Fire(); // the island name
			Assert.True(panel.MainPanel.Cancel());
			GameFixture.Frames(1);
			Assert.Equal("とこなつ島", ((string[])F(form, "textAry_"))[0]);
			Fire();
			Assert.True(panel.MainPanel.SubmitText(""));
			GameFixture.Frames(1);
			Assert.Equal("", ((string[])F(form, "textAry_"))[0]);
			Fire();
			Assert.True(panel.MainPanel.SubmitText("テスト島"));
			GameFixture.Frames(1);
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_RIGHT); // from the second companion to the third
			Key(Canvas.KEY_DOWN);
			Fire(); // the companion's name
			Assert.True(panel.MainPanel.SubmitText("ポチ"));
			GameFixture.Frames(1);
			Key(Canvas.KEY_DOWN);
			Fire(); // 冒険スタート
			GameFixture.Frames(2);

			Assert.True(Fm().GetFormIndex(a.frmGame_) >= 0);
			Assert.Equal("テスト島", a.player_.islandName_);
			Assert.Equal(1, a.player_.enemyBox_.Size());
			Enemy partner = (Enemy)a.player_.enemyBox_.ElementAt(0);
			Assert.Equal(expect[2], partner.id_);
			Assert.Equal("ポチ", partner.name_);
			Assert.Same(partner, a.player_.GetForce().ElementAt(0));
			Assert.Equal(0, a.equipList_[4].strengthen_);
		}

		/// <summary>Soft key 7 on the island saves the game; the title's slot then shows its island, money and time.</summary>
		[Fact]
		public void SaveFromTheIslandWritesTheSlotAndTheTitleShowsIt()
		{
			AppData a = GameFixture.NewGame();
			a.SaveSystem();
			ToIsland(a);
			a.player_.AddMoney(Player.MONEY_TYPE_OTHER, 1234 - a.player_.GetMoney());
			Soft(7);
			GameFixture.Frames(3);
			SubForm done = Assert.IsType<SubForm>(Top());
			Assert.Equal("ゲームセーブ完了", F(done, "text_"));
			Fire();
			Assert.Same(a.frmGame_, Top());
			int state = AppData.PackSaveTime(a.save_.ints[AppData.SAVE_INT_YEAR], a.save_.ints[AppData.SAVE_INT_MONTH], a.save_.ints[AppData.SAVE_INT_TIME]);
			Assert.Equal(state, a.sysSave_.ints[AppData.INT_SYS_SAVE]);

			a.InitSystemSaveData();
			Assert.True(a.LoadSystem());
			Title();
			Fire(); // スタート
			GameFixture.Frames(1);
			string drawn = string.Join("\n", Graphics.GetDrawnStrings());
			Assert.Contains(": テスト島", drawn);
			Assert.Contains(": " + MyFormBase.YEN("Ｇ", 1234), drawn);
			int[] time = a.SplitSaveTime(state);
			Assert.Contains(string.Format("{0,2}年 {1}月 {2:00}:{3:00}", time[0], time[1], time[2] / 100, time[2] % 100), drawn);
		}

		/// <summary>
		/// After a restart the slot's 続きから brings back the money, points, companions and map
		/// of the save; the suspend row brings back those of the auto save made at 8:00.
		/// </summary>
		[Fact]
		public void ContinueRestoresTheSavedGameAndTheSuspendRowTheAutoSave()
		{
			AppData a = GameFixture.NewGame();
			a.SaveSystem();
			ToIsland(a);
			Player p = a.player_;
			p.AddMoney(Player.MONEY_TYPE_OTHER, 4321 - p.GetMoney());
			p.AddResearchPoint(Player.RESEARCH_ADD_OTHER, Player.POINT.WOOD, 77 - p.GetResearchPoint(Player.POINT.WOOD));
			Enemy second = a.enemyList_[0].GetInitEnemy(1);
			p.AddEnemyBox(second);
			MapChip built = GameFixture.Build(p.GetHomeMap());
			int model = built.GetModelID();
			Soft(7);
			GameFixture.Frames(3);
			Fire();

			// The auto save at 8:00, with other money.
			p.AddMoney(Player.MONEY_TYPE_OTHER, 999 - p.GetMoney());
			a.save_.ints[AppData.SAVE_INT_TIME] = 8 * 3600 - 1;
			for (int i = 0; i < 200 && a.sysSave_.ints[AppData.INT_SYS_SAVE_AUTO] == AppData.NO_SAVE; i++)
			{
				GameFixture.Frames(1);
			}
			Assert.NotEqual(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE_AUTO]);
			long autoMoney = long.Parse(a.sysSave_.strs[AppData.STR_SYS_SAVE_AUTO_MONEY]);

			a.InitSystemSaveData();
			Assert.True(a.LoadSystem());
			Title();
			Fire(); // スタート
			Fire(); // the saved row
			Fire(); // 続きから
			GameFixture.Frames(1);
			Assert.True(Fm().GetFormIndex(a.frmGame_) >= 0);
			Assert.NotSame(p, a.player_);
			p = a.player_;
			Assert.Equal(4321, p.GetMoney());
			Assert.Equal(77, p.GetResearchPoint(Player.POINT.WOOD));
			Assert.Equal(2, p.enemyBox_.Size());
			Assert.Equal(second.id_, ((Enemy)p.enemyBox_.ElementAt(1)).id_);
			MapChip back = p.GetHomeMap().mapchips_[built.GetAY()][built.GetAX()];
			Assert.Equal(model, back.GetModelID());
			Assert.True(back.building_.IsBuild());
			Assert.ThrowsAny<System.IO.IOException>(() => a.LoadGame(1, false)); // the empty slot

			Title();
			Fire(); // スタート
			Key(Canvas.KEY_RIGHT); // the suspend row
			Fire();
			GameFixture.Frames(1);
			Assert.True(Fm().GetFormIndex(a.frmGame_) >= 0);
			Assert.Equal(autoMoney, a.player_.GetMoney());
			Assert.Equal(8, a.save_.ints[AppData.SAVE_INT_TIME] / 3600);
		}

		/// <summary>削除する, confirmed, empties the slot, also in the system save read back after a restart.</summary>
		[Fact]
		public void DeleteEmptiesTheSlotForGood()
		{
			AppData a = GameFixture.NewGame();
			a.SaveGame(false);
			Title();
			Fire(); // スタート
			Fire(); // the saved row
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_DOWN);
			Fire(); // 削除する
			SubForm ask = Assert.IsType<SubForm>(Top());
			Assert.StartsWith("今のセーブデータは", (string)F(ask, "text_"));
			Key(Canvas.KEY_LEFT); // はい
			Fire();
			GameFixture.Frames(2);
			Assert.Same(a.frmTitle_, Top());
			Assert.Equal(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE]);

			a.InitSystemSaveData();
			Assert.True(a.LoadSystem());
			Assert.Equal(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE]);
			Title();
			Fire();
			GameFixture.Frames(1);
			Assert.Contains(Graphics.GetDrawnStrings(), s => s.EndsWith(": 空きスロット", StringComparison.Ordinal));
		}

		/// <summary>Moves the open menu's cursor down to the entry MENU_STR[id] and picks it.</summary>
		private static void Pick(int id)
		{
			SubForm menu = Assert.IsType<SubForm>(Top());
			java.util.Vector menus = (java.util.Vector)F(menu, "menus_");
			for (int i = 0; i < menus.Size(); i++)
			{
				int row = (int)F(menu, menu.type_ == 2 ? "mainMenuSelect_" : "select_");
				if (((int[])menus.ElementAt(row))[0] == id)
				{
					Fire();
					return;
				}
				Key(Canvas.KEY_DOWN);
			}
			Assert.Fail("no menu entry " + id);
		}

		/// <summary>Menu, System and the entry MENU_STR[id] on the island.</summary>
		private static SubForm OpenSystemEntry(AppData a, int id)
		{
			ToIsland(a);
			Soft(8);
			Pick(0); // ｼｽﾃﾑ
			Pick(id);
			return Assert.IsType<SubForm>(Top());
		}

		/// <summary>
		/// Settings: the screen and the volumes change with LEFT/RIGHT; back saves the system
		/// save; the speed stays locked until the unlock flag is on.
		/// </summary>
		[Fact]
		public void SettingsChangeAndAreKeptTheSpeedOnlyOnceUnlocked()
		{
			AppData a = GameFixture.NewGame();
			SubForm config = OpenSystemEntry(a, 2); // 設定変更
			Assert.Equal(5, config.type_);
			Key(Canvas.KEY_RIGHT); // 速度優先
			Assert.Equal(0, a.save_.ints[AppData.SAVE_INT_QUALITY]);
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_LEFT); // speed: locked
			Assert.Equal(0, a.save_.ints[AppData.SAVE_INT_SPEED]);
			Key(Canvas.KEY_DOWN);
			for (int i = 0; i < 3; i++)
			{
				Key(Canvas.KEY_LEFT);
			}
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_RIGHT);
			Assert.Equal(0, a.sysSave_.ints[AppData.INT_SYS_BGM]);
			Assert.True(kairo.unity.util.SoundPlayer.GetInstance().IsMute(AppData.CHANNEL_BGM));
			Assert.Equal(4, a.sysSave_.ints[AppData.INT_SYS_SE]);
			Soft(3);
			Assert.NotSame(config, Top());

			a.InitSystemSaveData();
			Assert.True(a.LoadSystem());
			Assert.Equal(0, a.sysSave_.ints[AppData.INT_SYS_BGM]);
			Assert.Equal(4, a.sysSave_.ints[AppData.INT_SYS_SE]);
			// The screen setting is the game's: it comes back with the game's save.
			a.SaveGame(false);
			a.LoadGame(0, false);
			Assert.Equal(0, a.save_.ints[AppData.SAVE_INT_QUALITY]);

			a.player_.EventFlagOn(Player.FLAG_HIGH_SPEED);
			config = OpenSystemEntry(a, 2);
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_LEFT); // 高速
			Assert.Equal(1, a.save_.ints[AppData.SAVE_INT_SPEED]);
			Soft(3);
		}

		/// <summary>How to play: RIGHT turns to the next page, LEFT from the first wraps to the last.</summary>
		[Fact]
		public void HowToPlayPagesTurnAndWrap()
		{
			AppData a = GameFixture.NewGame();
			SubForm help = OpenSystemEntry(a, 3); // 遊び方
			Assert.Equal(6, help.type_);
			Assert.Equal(0, F(help, "page_"));
			Key(Canvas.KEY_RIGHT);
			Assert.Equal(1, F(help, "page_"));
			Key(Canvas.KEY_LEFT);
			Key(Canvas.KEY_LEFT);
			Assert.Equal(a.helpText_.Length - 1, F(help, "page_"));
			Soft(3);
		}

		/// <summary>System, ｹﾞｰﾑ終了, はい ends the program: the form stack empties.</summary>
		[Fact]
		public void QuitFromTheSystemMenuEndsTheProgram()
		{
			AppData a = GameFixture.NewGame();
			try
			{
				SubForm ask = OpenSystemEntry(a, 5); // ｹﾞｰﾑ終了
				Assert.Equal("ゲームを終了します", F(ask, "text_"));
				Key(Canvas.KEY_LEFT); // はい
				Fire();
				GameFixture.Frames(1);
				Assert.True(Fm().IsEmpty());
			}
			finally
			{
				GameFixture.BackToTitle();
			}
		}

		/// <summary>
		/// The ending (year 6, April) writes the carry-over; a new game then asks
		/// 引継データを使用しますか and offers the force's companions first. Started in hard
		/// mode, its battles meet stronger enemies.
		/// </summary>
		[Fact]
		public void ANewGameWithTheCarryOverOfTheEndingTakesItsCompanionsAndHardMode()
		{
			AppData a = GameFixture.NewGame();
			a.SaveSystem();
			ToIsland(a);
			Enemy partner = (Enemy)a.player_.enemyBox_.ElementAt(0);
			a.save_.ints[AppData.SAVE_INT_YEAR] = 6;
			a.save_.ints[AppData.SAVE_INT_MONTH] = 4;
			a.save_.ints[AppData.SAVE_INT_TIME] = 7 * 3600;
			for (int i = 0; i < 3000 && (a.sysSave_.bins[6].Length == 0 || Top() != a.frmGame_); i++)
			{
				if (Top() == a.frmGame_)
				{
					GameFixture.Frames(1);
				}
				else
				{
					Fire();
				}
			}
			Assert.True(a.player_.CheckEventFlag(Player.FLAG_ENDING));
			Assert.NotEmpty(a.sysSave_.bins[AppData.BIN_SYS_INHERITANCE_DATA]);

			a.InitSystemSaveData();
			Assert.True(a.LoadSystem());
			Title();
			Fire(); // スタート
			Key(Canvas.KEY_DOWN); // slot 2, empty
			Fire();
			SubForm ask = Assert.IsType<SubForm>(Top());
			Assert.Equal("引継データを使用しますか", F(ask, "text_"));
			Fire(); // はい
			GameFixture.Frames(1);
			SubForm form = Assert.IsType<SubForm>(Top());
			Assert.Equal(14, form.type_);
			Assert.True((bool)F(form, "takeData_"));
			Assert.Equal(partner.id_, ((Enemy)((java.util.Vector)F(form, "ary1_")).ElementAt(0)).id_);
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_LEFT); // the carried companion
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_DOWN);
			Key(Canvas.KEY_RIGHT); // ハードモード
			Fire();
			GameFixture.Frames(2);
			Assert.Equal(1, a.save_.ints[AppData.SAVE_INT_TAKE]);
			Assert.Equal(partner.id_, ((Enemy)a.player_.enemyBox_.ElementAt(0)).id_);
			Assert.True(a.player_.CheckEventFlag(Player.FLAG_HARD_MODE));
			int hardHp = FirstEnemyHp(GameFixture.Battle(a, 0, 1));
			// A normal game with the same carry-over meets weaker enemies.
			a.NewGame(1, a.enemyList_[partner.id_].GetInitEnemy(1), "テスト島", true, false);
			Assert.False(a.player_.CheckEventFlag(Player.FLAG_HARD_MODE));
			Assert.True(FirstEnemyHp(GameFixture.Battle(a, 0, 1)) < hardHp);
		}

		private static int FirstEnemyHp(BattleForm battle)
		{
			return ((Fighter)battle.force_[1].ElementAt(0)).model_.GetParam(Enemy.PARAM_HP_MAX);
		}
	}
}
