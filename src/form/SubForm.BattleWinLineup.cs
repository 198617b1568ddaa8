/*
 * Runs several SubForm screens, each as an Init, Pro and Draw method: the end-of-adventure clear
 * point tally, the market purchase list that applies bought coins to the player, a battle-win
 * screen wrapping a BattleCommand, the auto-battle settings, a recommended-info pager and the
 * purchase notes pager. Each Pro method reads input and advances processStep_ along with shared
 * counters such as frame_, value1_, value2_ and select_. The matching Draw method reads the same
 * fields to choose what to show, so a step's state must be set in Pro before Draw runs. ary1_
 * holds a different list per screen: int arrays of enemy placements, pairs of purchase data and a
 * JBoolean flag, or the player's force.
 */
using java.lang;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using market;
using surface;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// 冒険終了時の、クリアポイント表記を描く
		/// </summary>
		void DrawClearPoint(
		kairo.unity.ui.Graphics g)
		{
			// The field scene is centred horizontally on w / 2 (107) with its baseline at y 76,
			// and enemy offsets are added to that point.
			int w = 214;
			int h = 178;
			// Step 1 only draws the window through the overload that takes value1_ and 15; the
			// field and rows start from step 2.
			if(processStep_ == 1)
			{
				DrawMoveWindow(g, "ｸﾘｱﾎﾟｲﾝﾄの計算", WINDOW_OFFSET_Y, w, h, value1_, 15, true);
			}

			// These index each int[] in ary1_: an enemyList_ id, x and y offsets from the scene
			// centre, the animation (seb), its frame, and a fade alpha.
			int OFFSET_ID = 0;
			int OFFSET_X = 1;
			int OFFSET_Y = 2;
			int OFFSET_SEB = 3;
			int OFFSET_FRAME = 4;
			int OFFSET_ALPHA = 5;
			if(processStep_ == 4
			|| processStep_ == 2
			|| processStep_ == 3
			|| processStep_ == 5
			|| processStep_ == 6
			|| processStep_ == 7)
			{
				// Steps 2 to 7 share the window and field; only step 7 switches the title.
				int[] pos = DrawMoveWindow(g, processStep_ == 7 ? "おつかれさま" : "ｸﾘｱﾎﾟｲﾝﾄの計算", WINDOW_OFFSET_Y, w, h, true);
				// From here on, coordinates are relative to the window position that
				// DrawMoveWindow returned.
				g.SetOrigin(pos[0], pos[1]);
				//フィールドと主人公の描画
				if(processStep_ == 2)
				{
					// Step 2 fills the 180x80 field with black, then fades the player in with an
					// alpha eased from 0 toward 255 by value1_ over a span of 10.
					g.SetColor(0, 0, 0);
					g.FillRect(16, 19, 180, 80);
					int alpha = kairo.unity.graph.Graph.Easing(0, 255, 10, value1_);
					// Each blended draw uses weights alpha and 255 - alpha and is followed by the
					// no-argument SetRenderMode call, so later draws are not blended.
					g.SetRenderMode(1, alpha, 255 - alpha);
					apdat_.player_.Draw(g, w / 2, 76, 2);
					g.SetRenderMode();
					for(int i = 0; i < ary1_.Size(); i++)
					{
						int[] ary = (int[])ary1_.ElementAt(i);
						// Enemies whose alpha is zero or below are skipped entirely rather than
						// drawn invisibly.
						if(ary[OFFSET_ALPHA] <= 0)
						{
							continue;
						}
						g.SetRenderMode(1, ary[OFFSET_ALPHA], 255 - ary[OFFSET_ALPHA]);
						data.Enemy mst = apdat_.enemyList_[ary[OFFSET_ID]];
						// SetSeb followed by Reset shows the stored animation at its first frame
						// as a still pose.
						mst.SetSeb(ary[OFFSET_SEB]);
						mst.Reset();
						mst.Draw(g, w / 2 + ary[OFFSET_X], 76 + ary[OFFSET_Y]);
						g.SetRenderMode();
					}
				}
				else if(processStep_ == 3)
				{
					// Step 3 draws the event background first, then a black overlay whose alpha
					// eases from 255 down to 0 over 20 steps of value1_, so the background is
					// revealed under the unblended player and enemies.
					g.SetColor(0, 0, 0);
					resEvent_.DrawSeb(g, 16, 19);
					int alpha = kairo.unity.graph.Graph.Easing(255, 0, 20, value1_);
					g.SetRenderMode(1, alpha, 255 - alpha);
					g.FillRect(16, 19, 180, 80);
					g.SetRenderMode();
					apdat_.player_.Draw(g, w / 2, 76, 2);
					for(int i = 0; i < ary1_.Size(); i++)
					{
						int[] ary = (int[])ary1_.ElementAt(i);
						data.Enemy mst = apdat_.enemyList_[ary[OFFSET_ID]];
						mst.SetSeb(ary[OFFSET_SEB]);
						mst.Reset();
						mst.Draw(g, w / 2 + ary[OFFSET_X], 76 + ary[OFFSET_Y]);
					}
				}	
				else
				{
					// Steps 4 to 7 loop the player's animation 15 using frame_ modulo that
					// animation's frame count, and draw enemies with their stored animation and
					// frame.
					resEvent_.DrawSeb(g, 16, 19);
					apdat_.player_.Draw(g, w / 2, 76, 15, frame_ % apdat_.resBody_.seb[15].GetMaxFrame());
					for(int i = 0; i < ary1_.Size(); i++)
					{
						int[] ary = (int[])ary1_.ElementAt(i);
						data.Enemy mst = apdat_.enemyList_[ary[OFFSET_ID]];
						mst.Draw(g, w / 2 + ary[OFFSET_X], 76 + ary[OFFSET_Y], 0
						, ary[OFFSET_SEB], ary[OFFSET_FRAME]
						);
					}
					//スコアの計算情報を置く
					if(processStep_ == 6
					|| processStep_ == 7)
					{
						g.SetColor(255, 204, 217);
						g.DrawRect(27, 25, 164, 20);
						g.SetColor(252, 255, 213);
						g.FillRect(28, 26, 163, 19);
						g.SetColor(main.AppData.COLOR_FONT_BLACK);
						g.DrawString("最終ｽｺｱ",		34,	30);
						apdat_.resCom_.DrawSeb(g, 81, 31, 72, GetClearPointRank(totalPoint_));
						apdat_.DrawCommaNum(g, 48, totalPoint_, 186, 31, 4);
						if(processStep_ == 6)
						{
							// Halving value1_ plays effect 19 at half speed, and it stops drawing
							// once it passes the effect's last frame.
							if(value1_ / 2 < apdat_.GetEffectMaxFrame(19))
							{
								apdat_.DrawEffect(g, 85, 35, 19, value1_ / 2);
							}
						}
						else
						{
							// In step 7, image 79 blinks only while totalPoint_ exceeds
							// sysSave_.lngs[0]; frame_ / 12 % 2 toggles it every 12 frames.
							if(apdat_.sysSave_.lngs[0] < totalPoint_)
							{
								if(frame_ / 12 % 2 == 0)
								{
									apdat_.resCom_.DrawSeb(g, 131, 16, 79);
								}
							}
						}
					}

				}
			}
			// Step 4 shows value2_ row bars 22 pixels apart starting at y 106; every earlier row
			// is drawn whole and only the last one grows in over 8 steps of value1_.
			if(processStep_ == 4)
			{
				int waitWay = 8;
				for(int i = 0; i < value2_; i++)
				{
					if(i == value2_ - 1)
					{
						// Index 4 of sprites 0 and 1 gives the target widths; part 0 widens to
						// lftX, the other parts take width lftY, and part 1 also shifts right by
						// lftX so it follows part 0.
						int ofX = apdat_.resWindowItem_.seb[10].GetSprite(0,0)[4];
						int ofY = apdat_.resWindowItem_.seb[10].GetSprite(0,1)[4];
						int lftX = kairo.unity.graph.Graph.Easing(0, ofX, waitWay, value1_);
						int lftY = kairo.unity.graph.Graph.Easing(0, ofY, waitWay, value1_);
						int[][] sprs = apdat_.resWindowItem_.seb[10].GetSprites(0);
						for(int j = 0; j < sprs.Length; j++)
						{
							int[] spr = sprs[j];
							Image img = apdat_.resWindowItem_.img[spr[1]];
							int x = spr[2];
							int y = spr[3];
							int height = spr[5];
							g.DrawImage(img, 4 + (j == 1 ? lftX: 0), 106 + i * 22, x, y
								, (j == 0 ? lftX : lftY), height);
						}
					}
					else
					{
						apdat_.resWindowItem_.DrawSeb(g, 4, 106 + i * 22, 10, 1);
					}
				}
			}
			else if(processStep_ == 5 //	加算時
			|| processStep_ == 6//	結果
			|| processStep_ == 7)//	個別描画
			{
				// Steps 5 to 7 draw all three row bars, then fill in the text rows.
				for(int i = 0; i < 3; i++)
				{
					apdat_.resWindowItem_.DrawSeb(g, 4, 106 + i * 22, 10, 1);
				}
				// Rows map to clearPoint_[0], [1] and [2], each comma-separated with a P suffix;
				// the third is wrapped in a red colour tag for DrawString2.
				string[][] clearInfo = new string[][]{
					new string[]{"ﾄﾛﾌｨ合計"
						, main.AppData.CommaSeparate(clearPoint_[0]) + "P"},
					new string[]{"最終資金"
						, main.AppData.CommaSeparate(clearPoint_[1]) + "P"},
					new string[]{"全滅回数"
						, "<co=255,0,0>" + main.AppData.CommaSeparate(clearPoint_[2]) + "P</co>"}
				};
				// Step 5 reveals one row per 10 of value1_, so value1_ 25 shows two rows; the i <
				// Length guard caps it at three.
				int max = processStep_ == 5 ? value1_ / 10 : clearInfo.Length;
				for(int i = 0; i < max && i < clearInfo.Length; i++)
				{
					string[] temp = clearInfo[i];
					g.SetColor(255, 255, 255);
					g.DrawString(temp[0], 49, 111 + i * 22, 2);
					g.SetColor(0x0f, 0x3c, 0x5e);
					g.DrawString2(temp[1],192, 111 + i * 22, 4);
				}
			}//  個別描画	
			surface.GameView.AddTouch(4);
		}
		/// <summary>
		/// The form passes itself to the thread as its JRunnable; step 0 of ProCheckMarketList then
		/// waits for th_ to become null.
		/// </summary>
		void InitCheckMarketList()
		{
			th_ = new java.lang.JThread(this);
			th_.Start();
			processStep_ = 0;
		}
		bool ProCheckMarketList()
		{
			if(processStep_ == 0)
			{
				#region	モード０	通信中
				// Once th_ is null, the list is built and step 1 is set before the checks, so a
				// failed download or an empty list replaces this form with an error form or a
				// dialog.
				if(th_ == null)
				{
					ary1_ = UpdataMarketInfo();
					frame_ = 0;
					processStep_ = 1;
					if(!downloadResult_)
					{
						Pop();
						return Push(new SubForm(TYPE_HTTP_CONNECT_ERR));
					}
					if(ary1_.Size() <= 0)
					{
						Pop();
						return Push(MakeDialog("購入履歴がありません\n時間がかかる場合があります"));
					}
				}
				else
				{//接続完了報告まち
					// frame_ cycles from 0 to 15 while waiting, which drives the four-dot
					// connecting text in DrawCheckMarketList.
					frame_ = (frame_ + 1) % (4 * 4);
				}
				#endregion	モード０	通信中
			}
			else if(processStep_ == 1)
			{
				#region	モード１	購入情報の表示中
				SetSoftLabel(0, 3);
				// Modulo MaxValue wraps frame_ to 0 when it reaches MaxValue, before it can
				// overflow.
				frame_ = (frame_ + 1) % java.lang.JInteger.MaxValue;
				ScrollControl(ary1_.Size(), 6);
				if(canvas_.CheckKeyPulse(main.KeyMap.KY_DECIDE))
				{
					// A decision on a row beyond the list, or on an entry whose flag is false, is
					// ignored.
					if(ary1_.Size() <= select_)
					{
						return true;
					}
					object[] ary = (object[])ary1_.ElementAt(select_);
					Market.PurchaseSaveData data = (Market.PurchaseSaveData)ary[0];
					bool enable = ((java.lang.JBoolean)ary[1]).BooleanValue();
					if(!enable)
					{
						return true;
					}
					string[] split = data.GetSplitDeveloperPayload();
					int convertType = JInteger.ParseInt(split[0]);
					int medalNum = MarketConvert.MarketConvertData.GetTypeToMedal(convertType);
					// A medal entry is refused, and event 197 runs instead, if it would push GOLD
					// past its maximum; with a max of 999, 990 held and 10 medals, 1000 > 999
					// refuses it.
					if(0 < medalNum && apdat_.player_.GetResearchPointMax(game.Player.POINT.GOLD) < apdat_.player_.GetResearchPoint(game.Player.POINT.GOLD) + medalNum)
					{
						apdat_.eventList_[197].ExeEvent();//	コイン上限オーバー
						return true;
					}
					// value2_ becomes the frame counter for the step 2 animation.
					value2_ = 0;
					processStep_ = 2;
				}
				else if(apdat_.IsPushSoftLabel(3))
				{
					Pop();
					// After closing, every open form with id 5 that is a TYPE_GOLD_SHOP SubForm
					// triggers event 198, once per such form.
					for(int i = 0; i < formMan_.GetFormsNum(); i++)
					{
						kairo.unity.form.FormBase form = formMan_.GetForm(i);
						if(form.GetId() == 5)
						{
							SubForm subForm = (SubForm)form;
							if(subForm.type_ == TYPE_GOLD_SHOP)
							{
								apdat_.eventList_[198].ExeEvent();//	ゴールドショップアップデート
							}
						}
					}
					return true;
				}
				#endregion	モード１	購入情報の表示中
			}//	モード１	購入情報の表示中
			else if(processStep_ == 2)
			{
				#region	モード2	メダルGET演出中
				// The step lasts long enough for effect 19 at half speed plus the digit jump table
				// before the purchase is applied.
				int wait = apdat_.GetEffectMaxFrame(19) * 2 + game.Human.TJumpTable.Length;
				value2_++;
				if(wait < value2_)
				{
					object[] ary = (object[])ary1_.ElementAt(select_);
					Market.PurchaseSaveData data = (Market.PurchaseSaveData)ary[0];
					bool someCheck = ((java.lang.JBoolean)ary[1]).BooleanValue();
					string[] split = data.GetSplitDeveloperPayload();
					int convertType = JInteger.ParseInt(split[0]);
					int medalNum = MarketConvert.MarketConvertData.GetTypeToMedal(convertType);
					// The payload is added to marketHistory_ and the list is rebuilt, so every
					// entry's flag is evaluated again by CheckMarketHistory against the new
					// history.
					apdat_.player_.marketHistory_.AddElement(data.developerPayload_);
					if(0 < medalNum)
					{
						apdat_.player_.AddResearchPoint(1, game.Player.POINT.GOLD, medalNum, SubForm.GET_COIN_TYPE.IN_GAME);
					}
					ary1_ = UpdataMarketInfo();
					formMan_.DrawAllForms();
					processStep_ = 1;
				}	
				#endregion	モード2	メダルGET演出中
			}
			return true;
		}
		/// <summary>
		/// Builds pairs of purchase data and a JBoolean: ad-off types always get false, and the
		/// others take CheckMarketHistory's result. Pairs flagged true are placed first and false
		/// ones after, each group in purchase-list order; an empty purchase list gives an empty
		/// vector.
		/// </summary>
		java.util.Vector UpdataMarketInfo()
		{
			java.util.Vector result = new java.util.Vector();
			java.util.Vector has = new java.util.Vector();
			java.util.Vector hasnot = new java.util.Vector();
			Market market = Market.GetInstance();
			java.util.Vector<Market.PurchaseSaveData> marketList = market.GetPurchaseList();
			for(int i = 0; i < marketList.Size(); i++)
			{
				Market.PurchaseSaveData purchaseData = (Market.PurchaseSaveData)marketList.ElementAt(i);
				string[] split = purchaseData.GetSplitDeveloperPayload();
				if(MarketConvert.MarketConvertData.IsAdOfftype(JInteger.ParseInt(split[0])))
				{//	削除されていないか。
					hasnot.AddElement(new object[]{purchaseData, new java.lang.JBoolean(false)});
				}
				else
				{
					JBoolean flag = new JBoolean(apdat_.player_.CheckMarketHistory(purchaseData.developerPayload_));
					if(flag.BooleanValue())
					{
						has.AddElement(new object[]{purchaseData, flag});
					}
					else
					{
						hasnot.AddElement(new object[]{purchaseData, flag});
					}
				}
			}
			//	表示の優先順序を配慮
			for(int i = 0; i < has.Size(); i++)
			{
				result.AddElement(has.ElementAt(i));
			}
			for(int i = 0; i < hasnot.Size(); i++)
			{
				result.AddElement(hasnot.ElementAt(i));
			}
			return result;
		}
		void DrawCheckMarketList(
		kairo.unity.ui.Graphics g)
		{
			if(th_ != null)
			{
				g.SetOrigin(0, 0);
				DrawWindow(g, 210, 110, "メッセージ", 12, 9, 28, MyFormBase.WNDFLAG_BOX);
				// While the thread runs, four characters follow the text: one dot for each 4 of
				// frame_, padded with spaces, so frame_ 9 gives two dots and two spaces.
				int frameEight = 4;
				string anime = MyFormBase.LT("通信中");
				for(int i = 0; i < frameEight * 1; i++)
				{
					if((i) < frame_ / frameEight)
					{
						anime = anime + ".";
					}
					else
					{
						anime = anime + " ";
					}
				}
				TextLayout.Draw(g, anime, 14, 29, 182, 53, Graphics.GetColorOfRGB(0x06, 0x06, 0x06), 6, 34);
			}
			//	購入情報の表示中
			else if(processStep_ == 1
			|| processStep_ == 2)
			{
				//	ダイアログ画像
				int w = 223;
				int h = 174;
				// Steps 1 and 2 show the purchase list; step 2 adds the coin animation on the
				// footer.
				g.SetOrigin(0, 0);
				apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y / 2, "購入情報 ", true);
				apdat_.resGame_.DrawSeb(g, 26, 40, 44);
				apdat_.resCom_.DrawSeb(g, 36, 21, 70);
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString2("タッチでゲームに反映します", w / 2 + 2 + 6
				,24, 2);
				apdat_.DrawBox(g, 9, 41, 204, 109);
				DrawScroll(g, 215, 41, 109, ary1_.Size(), 6);
				int num = 0;
				// Up to six rows are shown from scrollValue_, and num spaces them 16 pixels apart.
				for(int i = scrollValue_; i < scrollValue_ + 6
				&& i < ary1_.Size(); i++)
				{
					object[] ary = (object[])ary1_.ElementAt(i);
					Market.PurchaseSaveData data = (Market.PurchaseSaveData)ary[0];
					bool someCheck = ((java.lang.JBoolean)ary[1]).BooleanValue();
					string[] split = data.GetSplitDeveloperPayload();
					int convertType = JInteger.ParseInt(split[0]);
					int medalNum = MarketConvert.MarketConvertData.GetTypeToMedal(convertType);
					MarketConvert.MarketConvertData convertData = MarketConvert.GetMarketConvertData(convertType, JInteger.ParseInt(split[1]));
					if(select_ == i)
					{
						g.SetColor(main.AppData.COLOR_COMMAND_BG);
						g.FillRect(13, 48 + num * 16, 193, 15);
						apdat_.resCom_.DrawSeb(g, 213, 54 + num * 16, 5);
					}
					if(processStep_ == 1)
					{
						// Touch areas exist only in step 1, each carrying 131072 OR'd with the row
						// index.
						surface.GameView.AddTouch(g, 11, 13, 48
						 + num * 16, 193, 15, 131072 | i, kairo.unity.surface.TouchOption.Create(16));
						
					}
					int ofX = 6;
					// Ad-off entries show their name, and medal entries show a coin icon with the
					// count; text is grey when the entry's flag is false.
					if(MarketConvert.MarketConvertData.IsAdOfftype(convertType))
					{
						g.SetColor(someCheck ? main.AppData.COLOR_FONT_BLACK : main.AppData.COLOR_FONT_GRAY);
						g.DrawString(MyFormBase.LT(
							convertData.GetName()), 84 + ofX, 50 + num * 16, 4);
					}
					else if(0 < medalNum)
					{
						apdat_.resCom_.DrawSeb(g, 20, 48 + num * 16, 44, 2);
						apdat_.DrawNumImage(g, someCheck ? 48 : 49, medalNum, 53 + ofX, 51 + num * 16, 0, 4);
						g.SetColor(someCheck ? main.AppData.COLOR_FONT_BLACK : main.AppData.COLOR_FONT_GRAY);
						g.DrawString("個ｾｯﾄ", 54 + ofX, 50 + num * 16);
					}
					// buyTime_ is read as milliseconds; MONTH counts from zero, so 1 is added, and
					// the day is zero-padded to two digits, so March 5 gives 3 and 05.
					java.util.JCalendar calendar = java.util.JCalendar.GetInstance();
					calendar.SetTimeInMillis(data.buyTime_);
					g.SetColor(someCheck ? main.AppData.COLOR_FONT_BLUE : main.AppData.COLOR_FONT_GRAY);
					g.DrawString(kairo.unity.util.Language.LT(
					"<0>/<1>購入"
					 ,StringUtil.FormatString(calendar.Get(java.util.JCalendar.MONTH) + 1 +"", 0, '0')
					 +"\t" + StringUtil.FormatString(calendar.Get(java.util.JCalendar.DATE) +"", 2, '0')
					), 96, 50 + num * 16);
					g.SetColor(someCheck ? main.AppData.COLOR_FONT_BLACK : main.AppData.COLOR_FONT_GRAY);
					g.DrawString(someCheck ? "うけとる" : "取得済", 178, 50 + num * 16, 2);
					num++;
				}
				g.SetColor(main.AppData.COLOR_FONT_BLUE);
				g.DrawString("現在", 11, 155);
				// The footer reads the entry at select_ directly, so select_ must index an
				// existing entry here.
				object[] ary1 = (object[])ary1_.ElementAt(select_);
				Market.PurchaseSaveData data1 = (Market.PurchaseSaveData)ary1[0];
				bool someCheck1 = ((java.lang.JBoolean)ary1[1]).BooleanValue();
				string[] split1 = data1.GetSplitDeveloperPayload();
				int convertType1 = JInteger.ParseInt(split1[0]);
				int medalNum1 = MarketConvert.MarketConvertData.GetTypeToMedal(convertType1);
				MarketConvert.MarketConvertData convertData1 = MarketConvert.GetMarketConvertData(convertType1, JInteger.ParseInt(split1[1]));
				
				if(0 < medalNum1)
				{
					apdat_.resCom_.DrawSeb(g, 37, 153, 44, 2);
					apdat_.DrawNumImage(g, 48, apdat_.player_.GetResearchPoint(game.Player.POINT.GOLD), 76, 156, 0, 4);
				}

				//	演出中
				if(processStep_ == 2)
				{
					if(value2_ / 2 < apdat_.GetEffectMaxFrame(19))
					{
						apdat_.resEffect_.DrawSeb(g, 98, 160
						, 19, value2_ / 2);
					}
					int idx = 0;
					if(0 < medalNum1)
					{
						// Slot 0 draws symbol frame 14 and each later slot draws a digit with
						// frame value character minus '0', 8 pixels apart. Each glyph starts its
						// jump 2 frames after the previous one and is lifted by TJumpTable while
						// its own counter is in range.
						int seb = 1 + main.AppData.GetNumWidth(medalNum1);
						string newMoney = medalNum1 + "";
						for(int i = 0; i < seb; i++)
						{
							int wait = value2_ - i * 2;
							int x = 87 + idx;
							int y = 156;
							if(0 <= wait && wait < game.Human.TJumpTable.Length)
							{
								y -= game.Human.TJumpTable[wait];
							}
							if(i == 0)
							{
								apdat_.resCom_.DrawSeb(g, x, y + 1, 48, 14);
								idx += 8;

							}
							else
							{
								apdat_.resCom_.DrawSeb(g, x, y, 48, java.lang.StringEx.CharAt(newMoney, i - 1) - 48);
								idx += 8;
							}
						}
					}
				}

				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString("タッチでゲット", 122, 155);


				DrawFAQFrame(g, w / 2, h + 1);
			}
		}

		public static SubForm CreateBattleWin(game.BattleCommand com)
		{
			// The command is stored through the initializer, and InitBattleWin initialises it
			// before use.
			return new SubForm(TYPE_BATTLE_WIN) { command_ = com };
		}
		void InitBattleWin()
		{
			command_.Init();
		}
		bool ProBattleWin()
		{
			// Every frame redraws all forms and flags the top bar for refresh, then closes the
			// form once the command's Updata returns false.
			formMan_.DrawAllForms();
			apdat_.frmGame_.refreshTopBar_ = true;
			if(!command_.Updata())
			{
				return Pop();
			}
			return true;
		}
		void DrawBattleWin(
		kairo.unity.ui.Graphics g)
		{
			command_.Draw(g, 0, 0);
		}
		//	司令塔
		/// <summary>
		/// おまかせ作戦司令のキャラを選択
		/// </summary>
		void InitOperations()
		{
			// ary1_ holds the force members, which the operation steps cast to data.Enemy.
			ary1_ = apdat_.player_.GetForce();
		}
		bool ProOperations()
		{
			frame_ = (frame_ + 1) % java.lang.JInteger.MaxValue;
			if(processStep_ == 0)
			{
				// Step 0 takes two passes: first it pushes a dialog defaulting to the current
				// autoBattleMode_, then it reads result_. Result 0 sets mode 0, runs event 194 and
				// moves to step 1; any other result sets mode 1 and closes.
				if(dialog_ != null)
				{
					int r = dialog_.result_;
					dialog_ = null;
					apdat_.player_.autoBattleMode_ = (sbyte)(r == 0 ? 0 : 1);
					if(r == 0)
					{
						apdat_.eventList_[194].ExeEvent();
						processStep_ = 1;
					}
					else
					{
						return Pop();
					}
				}
				else
				{
					dialog_ = MakeDialog("戦闘を仲間にまかせますか", BUTTONSTR_HAI_IIE, apdat_.player_.autoBattleMode_);
					return Push(dialog_);
				}
			}
			//	最前面
			else if(processStep_ == 1)
			{
				// Rows are 0 for tactics, 1 for capture and 2 for decide; up and down wrap, so
				// moving up from row 0 gives (0 - 1 + 3) % 3 = 2.
				int OPERATIONS_SORTIE = 0;
				int OPERATIONS_CAPTURE = 1;
				int OPERATIONS_NUM = 3;
				if(canvas_.CheckKeyRepeat(main.KeyMap.KY_U))
				{
					value1_ = (value1_ - 1 + OPERATIONS_NUM) % OPERATIONS_NUM;
				}
				if(canvas_.CheckKeyRepeat(main.KeyMap.KY_D))
				{
					value1_ = (value1_ + 1 + OPERATIONS_NUM) % OPERATIONS_NUM;
				}
				// On the capture row, left or right toggles autoCapture_ between 0 and 1; deciding
				// on it keeps step 1.
				if(value1_ == OPERATIONS_CAPTURE)
				{
					if(canvas_.CheckKeyRepeat(main.KeyMap.KY_L)
					|| canvas_.CheckKeyRepeat(main.KeyMap.KY_R))
					{
						apdat_.player_.autoCapture_ = (sbyte)(apdat_.player_.autoCapture_ == 0 ? 1 : 0);
					}
					else if(canvas_.CheckKeyPulse(main.KeyMap.KY_DECIDE)
					|| apdat_.IsPushSoftLabel(3))
					{
						processStep_ = 1;
					}
				}
				// Deciding on row 0 opens member selection, and deciding on row 2 closes; soft
				// label 3 closes from any row.
				if(canvas_.CheckKeyPulse(main.KeyMap.KY_DECIDE))
				{
					if(value1_ == OPERATIONS_SORTIE)
					{
						processStep_ = 2;
					}
					else if(value1_ == OPERATIONS_CAPTURE)
					{
						;
					}
					else
					{
						return Pop();
					}
				}
				else if(apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			//	モンスター選抜
			else if(processStep_ == 2)
			{
				// Step 2 scrolls three visible members; left or right switches the selected
				// member's battleAI_ between 0 and 2, and decide or soft label 3 returns to step
				// 1.
				ScrollControl(ary1_.Size(), 3);

				data.Enemy mst = (data.Enemy)ary1_.ElementAt(select_);
				if(canvas_.CheckKeyRepeat(main.KeyMap.KY_L)
				|| canvas_.CheckKeyRepeat(main.KeyMap.KY_R))
				{
					mst.battleAI_ = (sbyte)(mst.battleAI_ == 0 ? 2 : 0);
				}
				else if(canvas_.CheckKeyPulse(main.KeyMap.KY_DECIDE)
				|| apdat_.IsPushSoftLabel(3))
				{
					processStep_ = 1;
				}
			}
			return true;
		}
		void DrawOperations(
		kairo.unity.ui.Graphics g)
		{
			int barW = 223;
			int barH = 174;
			if(processStep_ == 1 || processStep_ == 2)
			{
				// Only steps 1 and 2 draw; rows are 21 pixels high with three visible, and the
				// buttons pass 786432 OR'd with the row constant to Drug.
				apdat_.DrawWindow(g, 223, 174, WINDOW_OFFSET_Y, "おまかせ作戦司令", true);
				int OPERATIONS_SORTIE = 0;
				int OPERATIONS_CAPTURE = 1;
				int OPERATIONS_DECIDED = 2;
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				this.DrawCommand(g, "作戦変更", barW / 2, 26, 2, value1_ == OPERATIONS_SORTIE
				, value1_ == OPERATIONS_SORTIE && processStep_ == 1, Drug(786432 | OPERATIONS_SORTIE));
				apdat_.DrawBox(g, 9, 41, 204, 68);
				int num = 0;
				DrawScroll(g, barW - 8, 41, 69, ary1_.Size(), 3);
				for(int i = scrollValue_; i < scrollValue_ + 3
				&& i < ary1_.Size(); i++)
				{
					int h = 21;
					if(processStep_ == 2)
					{
						surface.GameView.AddTouch(g, 11, 12, 44 + num, 198, 20, 131072 | i, kairo.unity.surface.TouchOption.Create(new int[]{ int.MaxValue }));
					}
					if(i == select_ && processStep_ == 2)
					{
						g.SetColor(main.AppData.COLOR_COMMAND_BG);
						g.FillRect(12, 44 + num, 198, 20);
						this.AddTouchLR(g, 122, 54 + num - 11, 69);
					}
					data.Enemy mst = (data.Enemy)ary1_.ElementAt(i);
					g.SetColor(255, 207, 186);
					g.FillRect(13, 45 + num, 19, 19);
					// Only the selected member in step 2 advances its animation, while the others
					// reset to their first frame; the icon is clipped to 18x18 and offset by the
					// height difference from size 0.
					mst.SetSeb(3);
					if(i == select_ && processStep_ == 2)
					{
						mst.Frame();
					}
					else
					{
						mst.Reset();
					}

					g.SetClip(13, 45 + num, (18), (18));
					mst.Draw(g, 21, 63 + num + 2 + (mst.GetSizeHeight(false) - data.Enemy.GetSizeHeight(0, false)) / 2, 0);
					g.ClearClip();
					g.SetColor(main.AppData.COLOR_COMMAND_BG);
					g.DrawRect(12, 44 + num, 19, 19);
					g.SetColor(main.AppData.COLOR_FONT_BLACK);
					g.DrawString(mst.name_, 35, 48 + num);
					// battleAI_ 0 shows 攻撃 and any other value shows 特技, followed by 重視, with a
					// space between them when En() is true.
					g.DrawString(MyFormBase.LT(mst.battleAI_ == 0 ? "攻撃" : "特技") + (MyFormBase.En() ? " " : "") + MyFormBase.LT(("重視")), 134, 48 + num);
					if(mst.IsForce())
					{
						// The force marker uses variant 0 for force ids below 3 and variant 1
						// otherwise.
						apdat_.resWindowItem_.DrawSeb(g, 13, 45 + num, 3, mst.GetForceID() < 3 ? 0 : 1);
					}
					num += (h);
				}
				g.SetColor(0xc9, 0xf7, 0xc1);
				g.FillRect(99, 44, 2, 61);
				apdat_.DrawBox(g, 9, 110, 204, 21);
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				g.DrawString("自動捕獲", 25, 114);
				if(processStep_ == 1)
				{
					this.AddTouch(g, 150, 114, 45, 13, Drug(786432 | OPERATIONS_CAPTURE));
					if(value1_ == OPERATIONS_CAPTURE)
					{
						this.AddTouchLR(g, 144 - 1, 109 + 1, 57);
						g.SetColor(main.AppData.COLOR_COMMAND_BG);
						g.FillRect(150, 114, 45, 13);
					}
				}
				g.SetColor(processStep_ == 1 ? main.AppData.COLOR_FONT_BLACK : main.AppData.COLOR_FONT_GRAY);
				// autoCapture_ 0 shows する, so 0 means capturing is on.
				g.DrawString(apdat_.player_.autoCapture_ == 0 ? "する" : "しない", 173, 115, 2);
				apdat_.DrawBox(g, 9, 132, 204, 21);
				g.SetColor(main.AppData.COLOR_FONT_BLACK);
				// The hint depends on step and row: the decide row gets none, and in step 2 a
				// battleAI_ other than 0 or 2 leaves it empty.
				string comment = "";
				if(processStep_ == 1)
				{
					if(value1_ == OPERATIONS_SORTIE)
					{
						comment = "戦闘中の行動方針を決めます";
					}
					else if(value1_ == OPERATIONS_CAPTURE)
					{
						if(apdat_.player_.autoCapture_ == 0)
						{
							comment = "敵が弱っている場合に捕獲します";	
						}
						else
						{
							comment = "自動捕獲をしません";
						}
					}
				}
				else if(processStep_ == 2)
				{
					data.Enemy monster = (data.Enemy)ary1_.ElementAt(select_);
					if(monster.battleAI_ == 0)
					{
						comment = "主に通常攻撃をします";
					}
					if(monster.battleAI_ == 2)
					{
						comment = "主に特技を使用します";
					}
				}
				g.DrawString(comment, barW / 2, 136, 2);
				g.SetColor(processStep_ == 1 ? main.AppData.COLOR_FONT_BLACK : main.AppData.COLOR_FONT_GRAY);
				// The decide button gets a touch action only in step 1, and null in step 2.
				DrawCommand(g, "決定", barW / 2, 156, 2, value1_ == OPERATIONS_DECIDED, value1_ == OPERATIONS_DECIDED, processStep_ == 1 ? Drug(786432 | OPERATIONS_DECIDED) : null);
			}
		}
		void InitLineup()
		{
		}
		bool ProLineup()
		{
			// Left and right wrap value1_ through lineupList_; decide opens the entry's url_ only
			// if CheckLength accepts the index.
			int MAX = apdat_.lineupList_.Length;
			if(canvas_.CheckKeyRepeat(main.KeyMap.KY_L))
			{
				value1_ = (value1_ - 1 + MAX) % MAX;
			}
			if(canvas_.CheckKeyRepeat(main.KeyMap.KY_R))
			{
				value1_ = (value1_ + 1 + MAX) % MAX;
			}
			if(canvas_.CheckKeyPulse(main.KeyMap.KY_DECIDE))
			{
				if(!main.AppData.CheckLength((object[])apdat_.lineupList_, value1_))
				{
					return true;
				}
				data.Lineup lineup = apdat_.lineupList_[value1_];
				Canvas.OpenBrowser(lineup.url_);
			}
			else if(apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			return true;
		}
		void DrawLineup(
		kairo.unity.ui.Graphics g)
		{
			int barW = 212;
			int barH = 110;
			// The window is given value1_ and the list length alongside its title.
			DrawWindow(g, barW, barH, WINDOW_OFFSET_Y, "オススメ情報", value1_, apdat_.lineupList_.Length, true);
			data.Lineup lineup = apdat_.lineupList_[value1_];
			apdat_.DrawBox(g, 13, 24, 186, 57);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			ext.util.Lib.DrawString2(g, lineup.explain_, barW / 2, 37, 2, 10);
			g.SetColor(main.AppData.COLOR_FONT_BLACK);
			DrawCommand(g, "サイトへ接続", barW / 2, 88, 2, true, true, Click());
		}
		void InitMarketNotes()
		{
			// The layout is 146 by 124 pixels; SetText is always followed by Flush, here and
			// whenever ProMarketNotes changes page.
			textLay_ = new kairo.unity.ui.TextLayout();
			textLay_.SetSize(146, 126 - 2);
			textLay_.SetLineSpace(6);
			textLay_.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
			textLay_.SetText(apdat_.notesList_[page_]);
			textLay_.Flush();
		}
		bool ProMarketNotes()
		{
			frame_ = (frame_ + 1) % java.lang.JInteger.MaxValue;
			int oldPage = page_;
			// Decide or right moves forward and left moves back, wrapping at both ends; the text
			// is rebuilt only when page_ actually changed.
			if(canvas_.CheckKeyPulse(main.KeyMap.KY_DECIDE)
			|| canvas_.CheckKeyRepeat(main.KeyMap.KY_R))
			{
				page_ = (page_ + 1) % apdat_.notesList_.Length;
			}
			if(canvas_.CheckKeyRepeat(main.KeyMap.KY_L))
			{
				page_ = (page_ - 1 + apdat_.notesList_.Length) % apdat_.notesList_.Length;
			}
			if(oldPage != page_)
			{
				textLay_.SetText(apdat_.notesList_[page_]);
				textLay_.Flush();
			}
			if(apdat_.IsPushSoftLabel(3, main.KeyMap.KY_DECIDE))
			{
				return Pop();
			}
			return true;
		}
		void DrawMarketNotes(
		kairo.unity.ui.Graphics g)
		{
			int barW = 180;
			int barH = 180;
			// The window is given page_ and the page count alongside its title.
			DrawWindow(g, barW, barH, WINDOW_OFFSET_Y, "購入の注意点", page_, apdat_.notesList_.Length, true);
			apdat_.DrawBox(g, 8, 27, 166, 143 + 4);
			textLay_.Draw(g, 20, 41);
		}
		void InitUserSend()
		{
			// Both the name and the message begin as empty strings.
			sendName_ = "";
			sendAsk_ = "";
		}
	}
}
