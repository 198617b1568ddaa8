using System;
using System.Collections.Generic;
using form;
using game;
using kairo.unity.ui;
using main;
using Xunit;

namespace tests
{
	/// <summary>
	/// SubForm's menu rules as the game reaches them: the island's main menu (type 2) and the
	/// title's save-slot menu (type 13) with the yes/no dialogs it opens.
	/// </summary>
	public class SubFormTests
	{
		/// <summary>
		/// The main menu (type 2, GameForm's menu_) offers Build (建築) as its first row only on the
		/// home island; choices go by entry, not by row, so the first row away from home opens the
		/// companion menu (18) while at home it opens the build screen (16).
		/// </summary>
		[Fact]
		public void MainMenuListsBuildOnlyOnTheHomeMap()
		{
			AppData a = GameFixture.NewGame();
			FormManager fm = FormManager.GetInstance();
			Player p = a.player_;
			try
			{
				fm.ChangeCurrentForm(a.frmGame_, false);
				GameFixture.Frames(2);
				fm.Push(a.frmGame_.menu_);
				GameFixture.Frames(1);
				Assert.True(GameFixture.Drawn("建築"));
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.NotNull(GameFixture.FindType(16));

				fm.ChangeCurrentForm(a.frmGame_, false);
				int away = p.GetHomeMap().id_ == 0 ? 1 : 0;
				p.searchIslandIndex_ = away;
				p.LoadSearchMap();
				p.currentMapIndex_ = Player.MAP_SEARCH;
				fm.Push(a.frmGame_.menu_);
				GameFixture.Frames(1);
				Assert.False(GameFixture.Drawn("建築"));
				Assert.True(GameFixture.Drawn("仲間"));
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Null(GameFixture.FindType(16));
				Assert.NotNull(GameFixture.FindType(18));
			}
			finally
			{
				p.currentMapIndex_ = Player.MAP_HOME;
				fm.ChangeCurrentForm(a.frmGame_, false);
			}
		}

		/// <summary>
		/// A list longer than its window (the item list, type 23: a new game's 8 consumables in 6
		/// rows) keeps the chosen row in view: UP from the top wraps to the last row and scrolls
		/// the window to the end; DOWN from there wraps back to the top.
		/// </summary>
		[Fact]
		public void ListCursorWrapsAndTheWindowFollowsIt()
		{
			AppData a = GameFixture.NewGame();
			FormManager fm = FormManager.GetInstance();
			List<string> names = new List<string>();
			foreach (data.Consumables c in a.consList_)
			{
				if (c.find_ != 1)
				{
					names.Add(c.name_);
				}
			}
			Assert.Equal(8, names.Count);
			fm.ChangeCurrentForm(a.frmGame_, false);
			GameFixture.Frames(1);
			fm.Push(new SubForm(23));
			GameFixture.Frames(1);
			Assert.True(GameFixture.Drawn(names[5]) && !GameFixture.Drawn(names[6]));

			GameFixture.Press(Canvas.KEY_UP);
			Assert.True(GameFixture.Drawn(names[7]) && GameFixture.Drawn(names[2]));
			Assert.False(GameFixture.Drawn(names[1]));

			GameFixture.Press(Canvas.KEY_DOWN);
			Assert.True(GameFixture.Drawn(names[0]));
			Assert.False(GameFixture.Drawn(names[7]));
			fm.ChangeCurrentForm(a.frmGame_, false);
		}

		/// <summary>
		/// The title's save-slot menu (type 13 over a saved slot): UP from the first row wraps to
		/// the last (削除する); its yes/no dialog starts on いいえ, whose answer leaves the menu open
		/// and the slot kept; moving to はい and choosing it closes the menu with result 2 and the
		/// title erases the slot.
		/// </summary>
		[Fact]
		public void SaveSlotEraseAsksYesNoAndReturnsTheAnswerToTheTitle()
		{
			AppData a = GameFixture.NewGame();
			a.SaveGame(false);
			Assert.NotEqual(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE]);
			FormManager fm = FormManager.GetInstance();
			GameFixture.BackToTitle();
			GameFixture.Frames(1);
			GameFixture.Press(Canvas.KEY_SELECT); // skips the intro
			GameFixture.Press(Canvas.KEY_SELECT); // start: the save slots
			GameFixture.Press(Canvas.KEY_SELECT); // slot 0, saved game
			SubForm slotMenu = fm.GetTopForm() as SubForm;
			Assert.NotNull(slotMenu);
			Assert.Equal(13, slotMenu.type_);

			GameFixture.Press(Canvas.KEY_UP);
			GameFixture.Press(Canvas.KEY_SELECT);
			SubForm dialog = fm.GetTopForm() as SubForm;
			Assert.Equal(1, dialog.type_);
			GameFixture.Frames(1);
			Assert.True(GameFixture.Drawn("今のセーブデータは"));
			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.Equal(1, dialog.result_);
			Assert.Same(slotMenu, fm.GetTopForm());
			Assert.NotEqual(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE]);

			GameFixture.Press(Canvas.KEY_SELECT);
			dialog = fm.GetTopForm() as SubForm;
			Assert.Equal(1, dialog.type_);
			GameFixture.Press(Canvas.KEY_LEFT);
			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.Equal(0, dialog.result_);
			Assert.False(slotMenu.IsAlive());
			Assert.Equal(2, slotMenu.result_);
			GameFixture.Frames(1);
			Assert.Equal(AppData.NO_SAVE, a.sysSave_.ints[AppData.INT_SYS_SAVE]);
			Assert.Same(a.frmTitle_, fm.GetTopForm());
		}
	}
}
