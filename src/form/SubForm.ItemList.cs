/*
 * Draws a research list window and runs the item-list screen of a sub-form whose state moves
 * through processStep_, with any child form held in dialog_. DrawResearch reads Research entries
 * from ary1_ together with select_, scrollValue_ and value1_ to value4_. At step 0 it draws a
 * scrolling list; at steps 1 to 3 it draws a detail view with overlays. InitItemList and
 * UpdataItemList fill ary1_ with two-element object arrays: a type code (0 equip, 1 consumable, 2
 * survival) and the item, filtered by the tab number in value1_. ProItemList runs once per frame.
 * At step 0 it handles tab changes, selection and the result of a closed child form; steps 1 to 3
 * check research points or materials before pushing a confirmation form.
 */
using System;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.io;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.graph;
using game;
using data;
using form;
using surface;
using main;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Step 0 draws up to six rows of ary1_. Steps 1, 2 and 3 draw the selected entry's detail,
		/// with step 3 adding an animation and step 2 adding a dimmed investment popup on top.
		/// </summary>
		private void DrawResearch(Graphics g)
		{
			// WW and WH are the window size used for centring; WW / 2 = 111 is the centre x of
			// every centred string.
			int WW = 223;
			int WH = 174;
			if (processStep_ == 0)
			{
				apdat_.DrawWindow(g, WW, WH, WINDOW_OFFSET_Y, "研究", true);
				apdat_.DrawBox(g, 9, 41, 204, 109);
				apdat_.resCom_.DrawSeb(g, (Language.English()) ? 28 : 51, 23.0f, 44, 1);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString("を投入して研究", WW / 2, 25.0f, 2);
				DrawScroll(g, 215, 41, 109, ary1_.Size(), 6);
				// Row y offset, which grows by 16 per row, so the highlight bars sit at 49, 65, 81
				// and so on.
				int offY = 0;
				if (Language.English())
					g.PushFont(9);
				// Starts at scrollValue_ and stops after six rows or at the end of the list, so a
				// short list draws fewer rows.
				for (int i = scrollValue_; i < scrollValue_ + 6 && i < ary1_.Size(); i++)
				{
					Research item = (Research)ary1_.ElementAt(i);
					// Clears newDelete_ only on rows that are actually drawn.
					item.newDelete_ = 0;
					if (i == select_)
					{
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(13.0f, (float)(49 + offY), 195.0f, 15.0f);
						apdat_.resCom_.DrawSeb(g, 215.0f, (float)(56 + offY), 5);
					}
					// The touch id keeps the row index in its low bits; row 3 gives 0x20003.
					GameView.AddTouch(g, 11, 13, 49 + offY, 195, 15, 0x20000 | i);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(item.name_, 20.0f, (float)(51 + offY));
					if (item.new_ == 0)
						apdat_.resCom_.DrawSeb(g, 2.0f, (float)(51 + offY + 2), 20);
					// A running research shows one icon with the next level (end_ + 1) and its
					// progress ratio instead of the per-level slots.
					if (item.IsExeNow())
					{
						int offX = 105;
						int offY2 = 49 + offY;
						apdat_.resWindowItem_.DrawSeb(g, offX, offY2, 1, 0);
						item.DrawIcon(g, offX + 1, offY2 - 1);
						apdat_.DrawNumImage(g, 57, item.end_ + 1, offX + 11, offY2 + 7);
						apdat_.resWindowItem_.DrawSeb(g, 124.0f, (float)(offY2 + 1), 2);
						apdat_.DrawNumImage(g, 41, item.GetProgressRatio(), 192, offY2 + 3, 0, 4);
						apdat_.resCom_.DrawSeb(g, 194.0f, (float)(offY2 + 3), 41, 11);
					}
					else
					{
						// Draws one slot per info_ entry, 18 px apart (slot 2 is at x 132). Slots
						// below end_ use variant 1. Each later slot draws the icon plus either its
						// level number j + 1 or a fixed image when notLvup_ is not 1.
						for (int j = 0; j < item.info_.Length; j++)
						{
							apdat_.resWindowItem_.DrawSeb(g, 96 + j * 18, 49 + offY, 1, (j < item.end_ ? 1 : 0));
							if (j >= item.end_)
							{
								item.DrawIcon(g, 97 + j * 18, 48 + offY);
								if (item.notLvup_ == 1)
									apdat_.DrawNumImage(g, 57, j + 1, 108 + j * 18, 57 + offY);
								else
									apdat_.resCom_.DrawSeb(g, (108 + j * 18 + 11 - 4) - 12 - 1, 57 + offY, 57, 13);
							}
						}
					}
					offY += 16;
				}
				if (Language.English())
					g.PopFont();
				g.SetColor(185, 168, 159);
				g.DrawLine(90.0f, 41.0f, 90.0f, 149.0f, 1.0f);
				string text = "タッチで研究内容を見る";
				int col = AppData.COLOR_FONT_BLUE;
				// The footer text follows CheckStart of the selected entry. Any nonzero result
				// turns it red, and 4 picks the "all done" message. ElementAt(select_) needs a
				// non-empty list here.
				int exeFlag = ((Research)ary1_.ElementAt(select_)).CheckStart();
				if (exeFlag != 0)
				{
					col = Graphics.GetColorOfRGB(255, 30, 30);
					if (exeFlag == 4)
						text = "すべての研究が完了しました";
					else
						text = "研究できません";
				}
				g.SetColor(col);
				g.DrawString(text, WW / 2, 155.0f, 2);
			}
			else if (processStep_ == 1 || processStep_ == 2 || processStep_ == 3)
			{
				// Steps 1 to 3 share this header, box, hourly-rate line and command button.
				DrawWindow(g, WW, WH, WINDOW_OFFSET_Y, "研究", select_, ary1_.Size(), true);
				Research item = (Research)ary1_.ElementAt(select_);
				if (item.new_ == 0)
				{
					item.newDelete_ = 0;
					apdat_.resCom_.DrawSeb(g, 9.0f, 27.0f, 20);
				}
				apdat_.DrawBox(g, 9, 41, 204, 109);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(item.name_, WW / 2, 25.0f, 2);
				// Places the icon 20 px left of the centred name; a name 60 px wide gives 111 - 30
				// - 20 = 61.
				int offX = WW / 2 - g.GetFont(null).StringWidth(item.name_) / 2 - 20;
				apdat_.resWindowItem_.DrawSeb(g, offX, 22.0f, 1, 0);
				item.DrawIcon(g, offX + 1, 21);
				if (item.notLvup_ == 1)
					apdat_.DrawNumImage(g, 57, item.end_ + 1, offX + 11, 29);
				else
					apdat_.resCom_.DrawSeb(g, offX + 11 - 4, 29.0f, 57, 13);
				if (item.IsExeNow())
				{
					apdat_.resWindowItem_.DrawSeb(g, 152.0f, 25.0f, 2);
					apdat_.DrawNumImage(g, 41, item.GetProgressRatio(), 210, 27, 0, 4);
					apdat_.resCom_.DrawSeb(g, 210.0f, 27.0f, 41, 11);
				}
				if (processStep_ == 1)
				{
					string explain = item.GetInfoData().explain_;
					// Adds the English layout tag only when it is missing, so redrawing each frame
					// never stacks it.
					if (En() && !explain.StartsWith("<po=m>"))
						explain = "<po=m>" + explain;
					g.SetColor(AppData.COLOR_FONT_BLACK);
					TextLayout.Draw(g, explain, 29.0f, 47.0f, 168.0f, 68.0f, AppData.COLOR_FONT_BLACK, 5, 0);
					apdat_.resChinpan_.DrawSeb(g, 195.0f, 129.0f, 1);
				}
				else if (processStep_ == 3)
				{
					resEvent_.DrawSeb(g, 21.0f, 46.0f, 0);
					apdat_.resWindowItem_.DrawSeb(g, 72.0f, 48.0f, 0);
					apdat_.resWindowItem_.DrawSeb(g, 80.0f, 90.0f, 8);
					apdat_.resChinpan_.DrawSeb(g, 121.0f, 107.0f, (1 < value4_) ? 1 : 0);
					if (value2_ == 0 || value2_ == 1 || value2_ == 2)
					{
						// When value2_ is 2 the image blinks: value3_ / 2 % 2 is 0 for counts 0
						// and 1 and 1 for counts 2 and 3, so it shows for two counts and hides for
						// two.
						if (value2_ == 0 || value2_ == 1 || (value2_ == 2 && value3_ / 2 % 2 == 0))
							apdat_.resCom_.DrawSeb(g, 100f, (float)(95 - Graph.Easing(0, 43, 20, value4_, 80)), 44, 1);
					}
					else
					{
						// Clamps value3_ - 2 at zero, so the name box eases in only after two
						// counts.
						int wait = (value3_ - 2 < 0) ? 0 : (value3_ - 2);
						int posY = Graph.Easing(5, 10, 20, wait, 80);
						DrawNamebox(g, -1, WW / 2, 53 + posY);
					}
				}
				g.SetColor(185, 168, 159);
				g.DrawLine(9.0f, 130.0f, 212.0f, 130.0f, 1.0f);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString(Language.LT("1時間で <0>％研究が進みます", item.GetOneHourRatio()), WW / 2, 134.0f, 2);
				apdat_.resCom_.DrawSeb(g, 14.0f, 153.0f, 44, 1);
				apdat_.DrawNumImage(g, 49, item.investPoint_, 64, 156, 0, 4);
				g.SetColor(AppData.COLOR_FONT_GRAY);
				g.DrawString("投入済", 68.0f, 155.0f);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				// At step 3 the button is live only once value2_ reaches 3; otherwise the invest
				// button responds only at step 1.
				if (processStep_ == 3)
					DrawCommand(g, "了解", 149, 155, value2_ == 3, value2_ == 3, (processStep_ == 3) ? Click() : null);
				else
					DrawCommand(g, "投資する", 149, 155, true, processStep_ == 1, (processStep_ == 1) ? Click() : null);
				if (processStep_ == 2)
				{
					// Step 2 covers the whole window in translucent black before drawing the popup
					// over it.
					g.SetRenderMode(1, 128, 127);
					g.SetColor(0, 0, 0);
					g.FillRect(0.0f, 0.0f, WW, WH);
					g.SetRenderMode();
					// With height 36, mh is 128 and py is 18, so the popup's top edge is WH / 2 -
					// 64 = 23.
					int height = 36;
					int mh = 92 + height;
					int py = height / 2;
					apdat_.DrawMiniWindow(g, WW / 2 - 73, WH / 2 - mh / 2, 146, mh);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(item.name_, WW / 2, 44 - py, 2);
					int nameOffX = WW / 2 - g.GetFont(null).StringWidth(item.name_) / 2 - 20;
					int offY = 42 - py;
					apdat_.resWindowItem_.DrawSeb(g, nameOffX, offY, 1, 0);
					item.DrawIcon(g, nameOffX + 1, offY - 1);
					apdat_.DrawNumImage(g, 57, item.end_ + 1, nameOffX + 11, offY + 7);
					g.SetColor(AppData.COLOR_FONT_BLUE);
					if (Language.English())
						g.PushFont(9);
					// Previews the hourly rate as if the pending amount value1_ were added to what
					// is already invested.
					g.DrawString(Language.LT("1時間で 研究 <0>% 進む", item.GetOneHourRatio(value1_ + item.investPoint_)), WW / 2, (float)(63 - py), 2);
					if (Language.English())
						g.PopFont();
					apdat_.DrawBox(g, 46, 78 - py, 129, 33 + height);
					int offYentry = 0;
					int shiftM = -16;
					g.SetColor(181, 232, 205);
					g.FillRect((float)(71 + shiftM), (float)(87 + offYentry), 16.0f, 16.0f);
					apdat_.resCom_.DrawSeb(g, (float)(71 + shiftM), (float)(87 + offYentry), 44, 1);
					if (focus_ == 1)
						AddTouch(g, 106, 87 + offYentry, 40, 15, Drug(1310720));
					if (focus_ == 0)
					{
						int offX2 = 96;
						int offY2 = 92 - py + 4 + 6;
						// move cycles 0, 1, 2, 3 every five draw_ ticks, nudging the two arrows
						// apart and back.
						int move = draw_ % 20 / 5;
						GameView.AddTouch(g, 29, offX2 - move, offY2 + 12, apdat_.resCom_.seb[27], 0, 16);
						move = draw_ % 20 / 5;
						GameView.AddTouch(g, 29, offX2 + move + 64, offY2 + 10, apdat_.resCom_.seb[27], 1, 18);
					}
					
					apdat_.DrawNumImage(g, 49, value1_, 145, 90 + offYentry, 2, 4);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					DrawCommand(g, "タッチで投資", WW / 2, 115 + offYentry + py, 2, focus_ == 1, focus_ == 1, Drug(1310721, 1));
				}
			}
		}
		
		/// <summary>
		/// The tab in value1_ selects the categories: 0 gives all three, 1 equip, 2 consumables, 3
		/// survival. Entries with find_ == 1 are skipped. Every scanned item in an included
		/// category, skipped or not, gets newDelete_ = 1.
		/// </summary>
		private void InitItemList()
		{
			java.util.Vector tmpVec = new java.util.Vector();
			ary2_ = new java.util.Vector();
			if (value1_ == 0 || value1_ == 1)
			{
				for (int i = 0; i < apdat_.equipList_.Length; i++)
				{
					Equip item = apdat_.equipList_[i];
					item.newDelete_ = 1;
					if (item.find_ == 1)
						continue;
					tmpVec.AddElement(new object[]
					{
						new java.lang.JInteger(0),
						item
					});
				}
			}
			if (value1_ == 0 || value1_ == 2)
			{
				for (int j = 0; j < apdat_.consList_.Length; j++)
				{
					Consumables item2 = apdat_.consList_[j];
					item2.newDelete_ = 1;
					if (item2.find_ == 1)
						continue;
					tmpVec.AddElement(new object[]
					{
						new java.lang.JInteger(1),
						item2
					});
				}
			}
			if (value1_ == 0 || value1_ == 3)
			{
				java.util.Vector survivalList = new java.util.Vector();
				for (int k = 0; k < apdat_.survivalList_.Length; k++)
				{
					Survival item3 = apdat_.survivalList_[k];
					item3.newDelete_ = 1;
					if (item3.find_ == 1)
						continue;
					survivalList.AddElement(new object[]
					{
						new java.lang.JInteger(2),
						item3
					});
				}
				// An exchange sort that puts the smallest sort_ at position l on each pass,
				// leaving survival entries in ascending sort_ order before they are appended.
				for (int l = 0; l < survivalList.Size() - 1; l++)
				{
					for (int m = survivalList.Size() - 1; m > l; m--)
					{
						object[] obj = (object[])survivalList.ElementAt(l);
						object[] obj2 = (object[])survivalList.ElementAt(m);
						Survival item4 = (Survival)obj[1];
						Survival item5 = (Survival)obj2[1];
						if (item4.sort_ > item5.sort_)
						{
							survivalList.SetElementAt(obj2, l);
							survivalList.SetElementAt(obj, m);
						}
					}
				}
				for (int n = 0; n < survivalList.Size(); n++)
				{
					tmpVec.Add(survivalList.ElementAt(n));
				}
			}
			ary1_ = tmpVec;
		}
		
		/// <summary>
		/// Per-frame handler. It returns the result of Push or Pop when it opens or closes a form,
		/// and true otherwise.
		/// </summary>
		private bool ProItemList()
		{
			if (processStep_ == 0)
			{
				// A child form has closed, so the code acts on its type and result and then drops
				// it. Type 32 only rebuilds the list.
				if (dialog_ != null)
				{
					if (dialog_.type_ == 25)
					{
						if (dialog_.result_ == 0)
						{
							Consumables item = dialog_.consItem_;
							// The item is read out before dialog_ is replaced, because the new
							// form needs it.
							dialog_ = null;
							dialog_ = new SubForm(21);
							dialog_.mode_ = -1;
							dialog_.consItem_ = item;
							return Push(dialog_);
						}
						// Result 1 on the consumable form starts the quantity popup with one unit.
						if (dialog_.result_ == 1)
						{
							value2_ = 0;
							createNum_ = 1;
							processStep_ = 2;
						}
					}
					if (dialog_.type_ == 31)
					{
						if (dialog_.result_ == 0)
						{
							value2_ = 0;
							processStep_ = 3;
						}
						else if (dialog_.result_ == 1)
						{
							Equip item2 = dialog_.equipItem_;
							dialog_ = null;
							dialog_ = new SubForm(21);
							dialog_.mode_ = -3;
							dialog_.equipItem_ = item2;
							return Push(dialog_);
						}
					}
					if (dialog_.type_ == 32)
					{
						ary1_ = UpdataItemList(value1_);
					}
					dialog_ = null;
				}
				else
				{
					// Wraps just below int.MaxValue so the counter never goes negative.
					frame_ = (frame_ + 1) % 2147483647;
					SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
					int tabNum = 4;
					int old = value1_;
					// Tabs wrap both ways; left on tab 0 gives (0 - 1 + 4) % 4 = 3.
					if (canvas_.CheckKeyRepeat(65536))
						value1_ = (value1_ - 1 + tabNum) % tabNum;
					if (canvas_.CheckKeyRepeat(262144))
						value1_ = (value1_ + 1 + tabNum) % tabNum;
					// On a tab change the code redraws, runs the tab's events, resets the
					// selection and rebuilds the list. Event 175 runs only when the player has
					// survival 8.
					if (old != value1_)
					{
						formMan_.DrawAllForms();
						if (value1_ == 1)
							apdat_.eventList_[130].ExeEvent();
						if (value1_ == 3)
						{
							apdat_.eventList_[134].ExeEvent();
							if (apdat_.player_.GetSurvival(8) != null)
								apdat_.eventList_[175].ExeEvent();
						}
						select_ = 0;
						ary1_ = UpdataItemList(value1_);
					}
					ScrollControl(ary1_.Size(), 6);
					// Confirm is ignored on an empty list. The entry's type code picks the equip
					// form (31), the consumable form (25), or step 1 for a survival entry that
					// IsLvup allows.
					if (canvas_.CheckKeyPulse(1048576) && 0 < ary1_.Size())
					{
						select2_ = 0;
						object[] obj = (object[])ary1_.ElementAt(select_);
						int type = ((java.lang.JInteger)obj[0]).IntValue();
						if (type == 0)
						{
							dialog_ = new SubForm(31, 136, 117);
							dialog_.equipItem_ = (Equip)obj[1];
							return Push(dialog_);
						}
						if (type == 1)
						{
							dialog_ = new SubForm(25, 136, 117);
							dialog_.consItem_ = (Consumables)obj[1];
							return Push(dialog_);
						}
						if (type == 2 && ((Survival)obj[1]).IsLvup())
							processStep_ = 1;
					}
					else if (apdat_.IsPushSoftLabel(3))
					{
						// On leaving, every unfound item whose newDelete_ is 0 gets new_ = 1
						// before the form pops.
						for (int i = 0; i < apdat_.equipList_.Length; i++)
						{
							Equip item = apdat_.equipList_[i];
							if (item.find_ == 1)
								continue;
							if (item.newDelete_ == 0)
								item.new_ = 1;
						}
						for (int k = 0; k < apdat_.consList_.Length; k++)
						{
							Consumables item2 = apdat_.consList_[k];
							if (item2.find_ == 1)
								continue;
							if (item2.newDelete_ == 0)
								item2.new_ = 1;
						}
						for (int m = 0; m < apdat_.survivalList_.Length; m++)
						{
							Survival item3 = apdat_.survivalList_[m];
							if (item3.find_ == 1)
								continue;
							if (item3.newDelete_ == 0)
								item3.new_ = 1;
						}
						return Pop();
					}
				}
			}
			else if (processStep_ == 1)
			{
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
				// Step 1 is entered only from a survival entry, so the cast holds while select_ is
				// unchanged.
				object[] obj2 = (object[])ary1_.ElementAt(select_);
				Survival survival = (Survival)obj2[1];
				java.util.Vector lvupPont = survival.GetLvupPoint();
				// Confirm always returns to step 0 first. The first point type the player lacks
				// opens a point-check form; if none is lacking, form 24 opens for the level-up.
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (lvupPont == null)
					{
						processStep_ = 0;
					}
					else
					{
						processStep_ = 0;
						for (int k = 0; k < lvupPont.Size(); k++)
						{
							int[] pointData = (int[])lvupPont.ElementAt(k);
							if (apdat_.player_.GetResearchPoint((Player.POINT)pointData[0]) < pointData[1])
								return Push(CreatePointCheckDialog((Player.POINT)pointData[0]));
						}
						dialog_ = new SubForm(24);
						dialog_.lvupSurvival_ = survival;
						return Push(dialog_);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					processStep_ = 0;
				}
			}
			else if (processStep_ == 2)
			{
				if (dialog_ != null)
				{
					dialog_ = null;
				}
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
				object[] obj3 = (object[])ary1_.ElementAt(select_);
				Consumables item4 = (Consumables)obj3[1];
				java.util.Vector createPoint = item4.GetCreatePoint();
				// Up or down toggles value2_ between 0, the quantity field, and 1.
				if (canvas_.CheckKeyRepeat(131072) || canvas_.CheckKeyRepeat(524288))
					value2_ = (value2_ + 1) % 2;
				if (value2_ == 0)
				{
					if (canvas_.CheckKeyRepeat(65536))
					{
						createNum_--;
						// The quantity never drops below 1.
						if (createNum_ < 1)
							createNum_ = 1;
					}
					if (canvas_.CheckKeyRepeat(262144))
					{
						// One more unit is allowed only if every cost times (createNum_ + 1) is
						// affordable. A cost of 3 with 10 points stops at 3 units, because 12
						// exceeds 10.
						bool canAdd = true;
						for (int m = 0; createPoint != null && m < createPoint.Size(); m++)
						{
							int[] pointData = (int[])createPoint.ElementAt(m);
							if (apdat_.player_.GetResearchPoint((Player.POINT)pointData[0]) < pointData[1] * (createNum_ + 1))
								canAdd = false;
						}
						if (canAdd)
							createNum_++;
						// Caps the stock after creation at 99; with 97 held, 3 becomes 2.
						if (99 < item4.GetNum() + createNum_)
							createNum_ = 99 - item4.GetNum();
					}
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					// The first confirm on the quantity field only moves the focus to 1; a second
					// confirm proceeds.
					if (value2_ == 0)
					{
						value2_ = 1;
						return true;
					}
					if (createPoint == null)
					{
						processStep_ = 0;
					}
					else
					{
						processStep_ = 0;
						// Rechecks each cost against the final quantity before form 26 receives
						// the item and count.
						for (int n = 0; n < createPoint.Size(); n++)
						{
							int[] pointData = (int[])createPoint.ElementAt(n);
							if (apdat_.player_.GetResearchPoint((Player.POINT)pointData[0]) < pointData[1] * createNum_)
								return Push(CreatePointCheckDialog((Player.POINT)pointData[0]));
						}
						dialog_ = new SubForm(26);
						dialog_.createCons_ = item4;
						dialog_.createNum_ = createNum_;
						return Push(dialog_);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					processStep_ = 0;
				}
			}
			else if (processStep_ == 3)
			{
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
				// Step 3 is the equip branch. Up or down toggles value2_, and confirm with value2_
				// 0 checks compItem_.
				if (canvas_.CheckKeyRepeat(131072) || canvas_.CheckKeyRepeat(524288))
					value2_ = (value2_ + 1) % 2;
				if (canvas_.CheckKeyPulse(1048576))
				{
					processStep_ = 0;
					if (value2_ == 0)
					{
						object[] obj4 = (object[])ary1_.ElementAt(select_);
						Equip item5 = (Equip)obj4[1];
						// In each compItem_ row, code 0 means equip index [1] needs [2] in stock,
						// and code 1 means [1] wood points. The first shortfall opens a message
						// instead of form 32.
						for (int i = 0; i < item5.compItem_.Length; i++)
						{
							int[] itemData = item5.compItem_[i];
							if (itemData[0] == 0)
							{
								Equip item6 = apdat_.equipList_[itemData[1]];
								bool enoughItem = itemData[2] <= item6.GetNum();
								if (!enoughItem)
									return Push(MakeDialog(Language.LT("<0>が足りません", item6.name_)));
							}
							else if (itemData[0] == 1)
							{
								bool enoughPoint = itemData[1] <= apdat_.player_.GetResearchPoint(Player.POINT.WOOD);
								if (!enoughPoint)
									return Push(CreatePointCheckDialog(Player.POINT.WOOD));
							}
						}
						dialog_ = new SubForm(32);
						dialog_.compEquip_ = item5;
						return Push(dialog_);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					processStep_ = 0;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Rebuilds the same tab-filtered list as InitItemList, but returns it without touching
		/// ary1_. It returns an empty list when apdat_ is null. Only survival items get newDelete_
		/// = 1 here.
		/// </summary>
		private java.util.Vector UpdataItemList(int type)
		{
			java.util.Vector tmpVec = new java.util.Vector();
			if (apdat_ == null)
				return tmpVec;
			if (type == 0 || type == 1)
			{
				for (int i = 0; i < apdat_.equipList_.Length; i++)
				{
					Equip item = apdat_.equipList_[i];
					if (item.find_ == 1)
						continue;
					tmpVec.AddElement(new object[]
					{
						new java.lang.JInteger(0),
						item
					});
				}
			}
			if (type == 0 || type == 2)
			{
				for (int j = 0; j < apdat_.consList_.Length; j++)
				{
					Consumables item2 = apdat_.consList_[j];
					if (item2.find_ == 1)
						continue;
					tmpVec.AddElement(new object[]
					{
						new java.lang.JInteger(1),
						item2
					});
				}
			}
			if (type == 0 || type == 3)
			{
				java.util.Vector survivalList = new java.util.Vector();
				for (int k = 0; k < apdat_.survivalList_.Length; k++)
				{
					Survival item3 = apdat_.survivalList_[k];
					item3.newDelete_ = 1;
					if (item3.find_ == 1)
						continue;
					survivalList.AddElement(new object[]
					{
						new java.lang.JInteger(2),
						item3
					});
				}
				// Same ascending sort_ exchange sort as in InitItemList.
				for (int l = 0; l < survivalList.Size() - 1; l++)
				{
					for (int m = survivalList.Size() - 1; m > l; m--)
					{
						object[] obj = (object[])survivalList.ElementAt(l);
						object[] obj2 = (object[])survivalList.ElementAt(m);
						Survival item4 = (Survival)obj[1];
						Survival item5 = (Survival)obj2[1];
						if (item4.sort_ > item5.sort_)
						{
							survivalList.SetElementAt(obj2, l);
							survivalList.SetElementAt(obj, m);
						}
					}
				}
				for (int n = 0; n < survivalList.Size(); n++)
				{
					tmpVec.Add(survivalList.ElementAt(n));
				}
			}
			return tmpVec;
		}
	}
}
