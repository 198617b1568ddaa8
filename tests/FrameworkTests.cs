using System;
using System.Collections.Generic;
using form;
using kairo.unity.ui;
using main;
using Xunit;

namespace tests
{
	/// <summary>
	/// The form stack and frame loop as the game joins them: form.FormManager's hooks around each
	/// frame, and a form that pages and closes itself on key pulses.
	/// </summary>
	public class FrameworkTests
	{
		/// <summary>
		/// FormManager.PreUpdate: when a talk window follows another with a different speaker, the
		/// new one waits 5 frames (drawing nothing of its own) before it shows; the same speaker
		/// goes on at once. Updated counts every frame.
		/// </summary>
		[Fact]
		public void TalkWindowWaitsFiveFramesWhenTheSpeakerChanges()
		{
			AppData apdat = GameFixture.Boot();
			GameFixture.BackToTitle();
			FormManager fm = FormManager.GetInstance();
			GameFixture.Frames(1);
			string mayor = apdat.clientList_[0].name_;
			string fisher = apdat.clientList_[1].name_;

			// Talk type 3 is a client; humanCharaIndex_ picks which.
			SubForm first = SubForm.MakeTalkForm("こんにちは", null, 3, 0, null);
			fm.Push(first);
			GameFixture.Frames(1);
			Assert.True(GameFixture.Drawn(mayor), "the first talk window shows on its first frame");
			fm.Pop();

			SubForm next = SubForm.MakeTalkForm("やあ", null, 3, 1, null);
			fm.Push(next);
			int loops = fm.loopCounter_;
			for (int i = 0; i < 4; i++)
			{
				GameFixture.Frames(1);
				Assert.False(GameFixture.Drawn(fisher), "frame " + (i + 1) + " of the wait drew the new speaker");
			}
			GameFixture.Frames(1);
			Assert.True(GameFixture.Drawn(fisher), "the new speaker shows after the wait");
			Assert.Equal(loops + 5, fm.loopCounter_);
			fm.Pop();

			SubForm same = SubForm.MakeTalkForm("またね", null, 3, 1, null);
			fm.Push(same);
			GameFixture.Frames(1);
			Assert.True(GameFixture.Drawn(fisher), "the same speaker goes on without a wait");
			fm.Pop();
			Assert.Same(apdat.frmTitle_, fm.GetTopForm());
		}

		/// <summary>
		/// A talk window's pages (tab-separated) advance on SELECT pulses: a press while a page is
		/// still being revealed shows it whole, the next goes to the next page, and a press on the
		/// last page takes the window off the stack.
		/// </summary>
		[Fact]
		public void TalkWindowPagesOnSelectAndClosesAfterItsLastPage()
		{
			AppData apdat = GameFixture.Boot();
			GameFixture.BackToTitle();
			FormManager fm = FormManager.GetInstance();
			string page1 = "むかしむかしあるしまに";
			string page2 = "にまいめ";
			SubForm talk = SubForm.MakeTalkForm(page1 + "\t" + page2, null, 3, 0, null);
			fm.Push(talk);
			GameFixture.Frames(1);
			Assert.False(GameFixture.Drawn(page1), "a page is revealed a few characters a frame");

			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.True(GameFixture.Drawn(page1), "SELECT while revealing shows the page whole");

			GameFixture.Press(Canvas.KEY_SELECT);
			GameFixture.Frames(1);
			Assert.Same(talk, fm.GetTopForm());
			Assert.True(GameFixture.Drawn(page2), "the next SELECT turns to the second page");

			GameFixture.Press(Canvas.KEY_SELECT);
			Assert.False(talk.IsAlive());
			Assert.Same(apdat.frmTitle_, fm.GetTopForm());
		}
	}
}
