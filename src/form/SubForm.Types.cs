using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using java.util;
using data;
using main;
using surface;
using system.form;

namespace form
{
	/// <summary>
	/// The screens whose Init, Update or Draw no other piece holds: the net ranking (80), the
	/// ad-off shop (81), the vehicle choice (82), the install bonus (84), the user agreement (85)
	/// and the high score (87).
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable
	{
		/* ---------------------------------------------------------
		 * NET RANKING (TYPE_TOTAL_RANK): Init and Pro are in SubForm.NetForms
		 * --------------------------------------------------------- */

		// Rows of the ranking shown at once (ProTotalRank scrolls by 10).
		private const int RANK_ROWS = 10;
		private const int RANK_ROW_HEIGHT = 13;

		/// <summary>
		/// The ranking: "connecting" while the worker asks the server, then ten rows from
		/// scrollValue_. A row is "rank,name,score" (fields after the third are not shown).
		/// </summary>
		private void DrawTotalRank(Graphics g)
		{
			int w = 218;
			int h = 190;
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, rankMode_ ? "週間ランキング" : "総合ランキング", true);
			apdat_.DrawBox(g, 6, 24, w - 12, h - 40);
			if (processStep_ < 2 || ranks_ == null)
			{
				string msg = LT("サーバーに問合せています");
				for (int i = 0; i < 4; i++)
				{
					msg += (i < frame_ / 4) ? "." : " ";
				}
				TextLayout.Draw(g, msg, 12, 80, w - 24, 32, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
				return;
			}
			DrawScroll(g, w - 11, 28, h - 48, ranks_.Length, RANK_ROWS);
			for (int i = scrollValue_; i < scrollValue_ + RANK_ROWS && i < ranks_.Length; i++)
			{
				int y = 30 + (i - scrollValue_) * RANK_ROW_HEIGHT;
				string[] row = StringUtil.Split(ranks_[i] != null ? ranks_[i] : string.Empty, ",", false);
				string rank = (0 < row.Length && row[0].Length != 0) ? row[0] : JString.ValueOf(i + 1);
				string name = (1 < row.Length) ? row[1] : string.Empty;
				string score = (2 < row.Length) ? row[2] : string.Empty;
				if (i == select_)
				{
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(10, y - 1, w - 24, RANK_ROW_HEIGHT);
					g.SetColor(AppData.COLOR_COMMAND_TEXT);
				}
				else
				{
					g.SetColor(AppData.COLOR_FONT_BLACK);
				}
				g.DrawString(rank, 32, y, 4);
				g.DrawString(name, 38, y);
				long value;
				g.DrawString(long.TryParse(score, out value) ? Comma(value) : score, w - 16, y, 4);
				GameView.AddTouch(g, 11, 10, y - 1, w - 24, RANK_ROW_HEIGHT, TOUCHVALUE_SELECT | i);
			}
		}

		/* ---------------------------------------------------------
		 * AD-OFF SHOP (TYPE_AD_OFF_SHOP)
		 * The purchase itself is the billing form's: this screen hands over to it.
		 * --------------------------------------------------------- */

		private void InitAdOffShop()
		{
			processStep_ = 0;
		}

		/// <summary>Gives its place to the billing form for the ad-off item (kind 4, item 0, as the title's button).</summary>
		private bool ProAdOffShop()
		{
			BillingForm form = new BillingForm(4, true);
			form.item_ = system.billing.MyBilling.GetInstance().GetItem(0);
			Pop();
			return Push(form);
		}

		private void DrawAdOffShop(Graphics g)
		{
			DrawWindow(g, 210, 110, "メッセージ", 12, 9, 28, WNDFLAG_BOX);
			g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
			TextLayout.Draw(g, LT("広告非表示の購入画面を開きます"), 30, 105, 180, 32, Graphics.GetColorOfRGB(6, 6, 6), 6, 34);
		}

		/* ---------------------------------------------------------
		 * VEHICLE CHOICE (TYPE_VEHICLE_SELECT)
		 * Lists the vehicles the player has (level 1 or more); result_ is the index chosen.
		 * --------------------------------------------------------- */

		private void InitVehicleSelect()
		{
			ary1_ = new Vector();
			for (int i = 0; i < apdat_.vehicleList_.Length; i++)
			{
				VehicleModel model = apdat_.vehicleList_[i];
				if (model != null && 0 < model.lv_)
				{
					ary1_.AddElement(new JInteger(i));
				}
			}
			select_ = 0;
			scrollValue_ = 0;
		}

		private bool ProVehicleSelect()
		{
			if (ary1_.Size() == 0)
			{
				Pop();
				return Push(MakeDialog("乗り物がありません"));
			}
			ScrollControl(ary1_.Size(), 6);
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
			{
				result_ = ((JInteger)ary1_.ElementAt(select_)).IntValue();
				return Pop();
			}
			if (apdat_.IsPushSoftLabel(3))
			{
				result_ = -1;
				return Pop();
			}
			return true;
		}

		private void DrawVehicleSelect(Graphics g)
		{
			int w = 223;
			int h = 174;
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "乗り物", true);
			apdat_.DrawBox(g, 9, 41, 204, 109);
			DrawScroll(g, 215, 41, 109, ary1_.Size(), 6);
			for (int i = scrollValue_; i < scrollValue_ + 6 && i < ary1_.Size(); i++)
			{
				int y = 49 + (i - scrollValue_) * 16;
				VehicleModel model = apdat_.vehicleList_[((JInteger)ary1_.ElementAt(i)).IntValue()];
				if (i == select_)
				{
					g.SetColor(AppData.COLOR_COMMAND_BG);
					g.FillRect(13, y, 195, 15);
					apdat_.resCom_.DrawSeb(g, 215, y + 7, 5);
				}
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(model.name_ + " Lv" + model.lv_, 20, y + 2);
				GameView.AddTouch(g, 11, 13, y, 195, 15, TOUCHVALUE_SELECT | i);
			}
		}

		/* ---------------------------------------------------------
		 * INSTALL BONUS (TYPE_INSTALL_BONUS)
		 * KairoService shows it at start-up while sysSave_.ints[28] is 1 and waits until it
		 * closes. It lists the install bonuses received and not yet seen; closing marks them
		 * seen and clears the request.
		 * --------------------------------------------------------- */

		private void InitInstallBonus()
		{
			ary1_ = new Vector();
			if (apdat_.installList_ != null)
			{
				for (int i = 0; i < apdat_.installList_.Length; i++)
				{
					Install ins = apdat_.installList_[i];
					if (ins.IsGet() && ins.new_ == 0)
					{
						ary1_.AddElement(ins);
					}
				}
			}
			jingle_ = 19;
			frame_ = 0;
		}

		private bool ProInstallBonus()
		{
			frame_ = (frame_ + 1) % int.MaxValue;
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT) || apdat_.IsPushSoftLabel(3))
			{
				for (int i = 0; i < ary1_.Size(); i++)
				{
					((Install)ary1_.ElementAt(i)).new_ = 1;
				}
				apdat_.sysSave_.ints[AppData.INT_SYS_INSTALL_BONUS] = 0;
				try
				{
					apdat_.SaveSystem();
				}
				catch (System.Exception e)
				{
					// The notice still closes; it comes back on the next start.
					apdat_.sysSave_.ints[AppData.INT_SYS_INSTALL_BONUS] = 1;
					Pop();
					return Push(MakeDialog(LT("セーブに失敗しました【<0>】", e.Message)));
				}
				return Pop();
			}
			return true;
		}

		private void DrawInstallBonus(Graphics g)
		{
			int w = 214;
			int h = 170;
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "インストールボーナス", true);
			apdat_.DrawBox(g, 6, 24, w - 12, h - 56);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			if (ary1_.Size() == 0)
			{
				TextLayout.Draw(g, LT("インストールありがとうございます！"), 12, 40, w - 24, 60, AppData.COLOR_FONT_BLACK, 6, 34);
			}
			else
			{
				g.DrawString(LT("ボーナスを受け取りました"), w / 2, 30, 2);
				for (int i = 0; i < ary1_.Size() && i < 5; i++)
				{
					Install ins = (Install)ary1_.ElementAt(i);
					int y = 48 + i * 16;
					g.DrawString(ins.name_, 14, y);
					g.DrawString("x" + ins.bonusNum_, w - 14, y, 4);
				}
			}
			DrawCommand(g, "了解", w / 2, h - 24, 2, true, true, Click());
		}

		/* ---------------------------------------------------------
		 * USER AGREEMENT (TYPE_USER_AGREEMENT): DrawUserAgreement is in SubForm.DrawHelpers
		 * Entry 0 opens the terms in the browser, entry 1 agrees: result_ 1, and the form closes.
		 * --------------------------------------------------------- */

		private void InitUserAgreement()
		{
			if (resFriend_ != null)
			{
				resFriend_.Dispose();
			}
			resFriend_ = new ResourceManager("img0.inf", "seb0.inf", null, null, null, null, null);
			resFriend_.Load(Storage.Read(3, false, "friend.dat"), 3);
			select_ = 0;
			result_ = -1;
		}

		private bool ProUserAgreement()
		{
			if (canvas_.CheckKeyRepeat(Canvas.KEY_UP) || canvas_.CheckKeyRepeat(Canvas.KEY_DOWN))
			{
				select_ = (select_ + 1) % 2;
			}
			if (canvas_.CheckKeyPulse(Canvas.KEY_SELECT))
			{
				if (select_ == 0)
				{
					if (!Canvas.OpenBrowser(ext.util.Lib.GetNotesUrl()))
					{
						return Push(MakeDialog("通信に失敗しました"));
					}
					// Having read the terms, the cursor moves on to agreeing.
					select_ = 1;
				}
				else
				{
					result_ = 1;
					return Pop();
				}
			}
			return true;
		}
	
		/* ---------------------------------------------------------
		 * HIGH SCORE (TYPE_HIGH_SCORE): Init and Pro are in SubForm.DrawHelpers
		 * The best clear point (sysSave_.lngs[0]) and its island (strs[0]), and the best money
		 * (lngs[1], kept by Player.AddMoney) and its island (strs[1]); the ranking button
		 * (touch 34, OnTouchEvent) sends the clear point and opens the net ranking.
		 * --------------------------------------------------------- */

		// Touch kind of the ranking button (SubForm.Touch's OnTouchEvent acts on it).
		private const int TOUCH_RANKING = 34;

		private void DrawHighScore(Graphics g)
		{
			int w = 214;
			int h = 150;
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "ハイスコア", true);
			apdat_.DrawBox(g, 6, 24, w - 12, 80);
			resEvent_.DrawSeb(g, 10, 28, 0);
			long score = apdat_.sysSave_.lngs[AppData.LNG_SYS_HIGH_SCORE];
			string island = apdat_.sysSave_.strs[AppData.LNG_SYS_HIGH_SCORE];
			long money = apdat_.sysSave_.lngs[AppData.LNG_SYS_MONEY_HIGH_SCORE];
			string moneyIsland = apdat_.sysSave_.strs[AppData.LNG_SYS_MONEY_HIGH_SCORE];
			g.SetColor(AppData.COLOR_FONT_BLACK);
			if (score <= 0 && money <= 0)
			{
				g.DrawString(LT("まだ記録がありません"), w / 2, 56, 2);
			}
			else
			{
				// Each record: its label and value on one line, the island it was made on below.
				g.DrawString(LT("クリアポイント"), 14, 30);
				g.DrawString(0 < score ? Comma(score) + "P" : "-", w - 14, 30, 4);
				g.DrawString(0 < score && island != null ? island : string.Empty, w / 2, 46, 2);
				g.DrawString(LT("最高所持金"), 14, 68);
				g.DrawString(0 < money ? YEN("Ｇ", money) : "-", w - 14, 68, 4);
				g.DrawString(0 < money && moneyIsland != null ? moneyIsland : string.Empty, w / 2, 84, 2);
			}
			// The ranking button.
			string label = LT("Netﾗﾝｷﾝｸﾞ");
			int bw = g.StringWidth(label) + 20;
			int bx = (w - bw) / 2;
			int by = 112;
			g.SetColor(AppData.COLOR_COMMAND_BG);
			g.FillRect(bx, by, bw, 16);
			g.SetColor(AppData.COLOR_COMMAND_TEXT);
			g.DrawString(label, w / 2, by + 2, 2);
			if (apdat_.IsTopForm(this))
			{
				GameView.AddTouch(g, TOUCH_RANKING, bx, by, bw, 16);
			}
		}
	}
}
