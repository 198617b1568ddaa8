/*
 * Runs the luck-draw screen and the area-reveal sequences of the sub form. ChoiceGachaItem picks a
 * {type, index} prize, and DrawGacha paints the card grid held in ary1_, steered by processStep_,
 * tmpStep_, value2_ and select_. The break-area and find-area forms share one offscreen image: the
 * Init methods create it with DynamicRender and GetLayout and load the target island's map, and
 * ProBreakArea then fades, zooms, glides the cursor to the area and reveals its chips ring by
 * ring. ProBreakArea and DrawOffScreenBreak both re-sort the same ary1_ list every frame, one by
 * distance rank and one by screen Y.
 */
using System;


using java.lang;
using java.util;

using game;
using main;
using data;
using form;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.util;

namespace form
{
	public partial class SubForm : MyFormBase, JRunnable
	{
		/// <summary>
		/// Returns {type, index}, where type is 0 enemy, 1 equipment or 2 consumable and index
		/// points into the matching list; highPrice widens the enemy and equipment pools.
		/// </summary>
		private int[] ChoiceGachaItem(bool highPrice)
		{
			int TYPE_ENEMY  = 0;
			int TYPE_EQUIP  = 1;
			int TYPE_CONS   = 2;

			int rand = AppData.GetRandInt(101);
			int randType = TYPE_CONS;

			if (rand <= 10)
			{		//  10% の確率
				randType = TYPE_CONS;
			}
			else if(10 < rand && rand <= 30)
			{		//  20% の確率
				randType = TYPE_EQUIP;
			}
			else
			{		//  70% の確率
				randType = TYPE_ENEMY;
			}

			int[] array = new int[]{ randType , 0 };

			// Any exception inside the selection falls back to the first consumable, so callers
			// always get a two-element array.
			try
			{
					if (highPrice)
					{
							if (randType == TYPE_ENEMY)
							{
									//  最も高価な商品のインデックスを走査する
									int maxIndex = int.MinValue;
									// Finds the highest index of any found enemy; the high-price
									// pool is every enemy from 0 up to that index, found or not.
									for (int i = 0; i < apdat_.enemyList_.Length; i++)
									{
											Enemy enemy = apdat_.enemyList_[i];
											if (enemy.IsFind())
											{
													if (maxIndex < i)
													{
															maxIndex = i;
													}
											}
									}
									int retIndex = -1;
									// Adding one makes the bound inclusive, so the highest found
									// enemy can be drawn too.
									maxIndex += 1;
									int loopCounter = 0;
									// Retries until an enemy is accepted; each outer pass makes up
									// to maxIndex random tries.
									while (retIndex == -1)
									{
											for (int i = 0; i < maxIndex && i < apdat_.enemyList_.Length; i++)
											{
													int randomIndex = AppData.GetRandInt(maxIndex);

													Enemy enemy = apdat_.enemyList_[randomIndex];
													int nCaptureRatio = 100 - enemy.captureRatio_;
													// Enemies with a low capture ratio are accepted more
													// easily. The bar rises by one every 10 passes, e.g.
													// a capture ratio of 100 gives a bar of 0 at first
													// and 3 after 30 passes, so no enemy is ruled out
													// for good.
													if (AppData.GetRandInt(101) <= (nCaptureRatio + loopCounter / 10))
													{
															retIndex = randomIndex;
															break;
													}
											}
											loopCounter++;
									}
									array[1] = retIndex;
							}
							else if (randType == TYPE_EQUIP)
							{
									int randomIndex = AppData.GetRandInt(apdat_.equipList_.Length);
									array[1] = randomIndex;
							}
					}
					else
					{
							if (randType == TYPE_ENEMY)
							{
									// The low-price pool holds only enemies the player has already
									// found.
									Vector maxIndexVector = new Vector();
									for (int i = 0; i < apdat_.enemyList_.Length; i++)
									{
											Enemy enemy = apdat_.enemyList_[i];
											if (enemy.IsFind() == false)
											{
													continue;
											}
											maxIndexVector.AddElement(new int[] { i });
									}
									int retIndex = -1;
									int loopCounter = 0;
									while (retIndex == -1)
									{
											for (int i = 0; i < maxIndexVector.Size(); i++)
											{
												int randomIndex = ((int[])maxIndexVector.ElementAt(AppData.GetRandInt(maxIndexVector.Size())))[0];

													Enemy enemy = apdat_.enemyList_[randomIndex];
													int nCaptureRatio = 100 - enemy.captureRatio_;
													// Same weighting as the high-price course, but the
													// bar grows ten times more slowly, one step per 100
													// passes.
													if (AppData.GetRandInt(101) <= (nCaptureRatio + loopCounter / 100))
													{
															retIndex = randomIndex;
															break;
													}
											}
											loopCounter++;
									}
									array[1] = retIndex;
							}
							else if (randType == TYPE_EQUIP)
							{
									// Stays 0 when every equipment item is excluded.
									int retIndex = 0;

									Vector maxIndexVector = new Vector();
									for (int i = 0; i < apdat_.equipList_.Length; i++)
									{
											Equip equip = apdat_.equipList_[i];
											// Equipment with find_ equal to 1 is left out of the
											// low-price pool.
											if (equip.find_ == 1)
											{
													continue;
											}
											// Items with more than 3 original slots are left out
											// as well.
											if (3 < equip.GetSlotOriginalNum())
											{
													continue;
											}
											maxIndexVector.AddElement(new int[] { i });
									}
									if (0 < maxIndexVector.Size())
									{
											retIndex = ((int[])maxIndexVector.ElementAt(AppData.GetRandInt(maxIndexVector.Size())))[0];
									}
									array[1] = retIndex;
							}
					}

					if (randType == TYPE_CONS)
					{
							int randomIndex = 0;
							// Makes as many random tries as there are consumables; if all of them
							// land on excluded items, index 0 is returned.
							for (int i = 0; i < apdat_.consList_.Length; i++)
							{
									int rand_index = AppData.GetRandInt(apdat_.consList_.Length);
									if (apdat_.consList_[rand_index].IsNotForSale())
									{
											continue;
									}
									// The low-price course also skips items with a negative shop
									// rank.
									if (false == highPrice && apdat_.consList_[rand_index].shopRank_ < 0)
									{
										continue;
									}
									randomIndex = rand_index;
									break;
							}
							array[1] = randomIndex;
					}
			}
			catch (System.Exception e)
			{
					if (kairo.common.cfg.Config.DEBUG)
					{
							kairo.unity.util.Log.Info(e);
					}
					// The same fallback as an empty pick, the first consumable.
					return new int[] { TYPE_CONS, 0 };
			}
			return array;
		}

		/// <summary>
		/// Draws the luck-draw window. Each ary1_ entry is an int[] record whose slots are named by
		/// the local constants below; a record shows its prize face and its numbered card back
		/// separately, depending on the hide flags.
		/// </summary>
		private void DrawGacha(Graphics g)
		{
			const int FORM_W = 223;
			const int FORM_H = 174;
			
			apdat_.DrawWindow(g, FORM_W, FORM_H, WINDOW_OFFSET_Y, "運試し", true);
			apdat_.resWindowItem_.DrawSeb(g, 7, 21, 14);
			apdat_.resGame_.DrawSeb(g, 40,  38, 26, 0);
			g.SetColor(88,33, 2);
			g.DrawString("おまかせ人材ｾﾝﾀｰ", FORM_W / 2, 26, 2);

			apdat_.resGame_.DrawSeb(g ,182, 38, 26, 0);

			apdat_.DrawBox(g, 9, 41, 204, 109);
			g.SetColor(166, 137, 50);
			g.DrawRect(22, 46, 179, 79);

			g.SetClip(23, 47, 178, 78);

			apdat_.resWindowItem_.DrawSeb(g, 23, 47, 16);
			int PX = 0;
			int PY = 1;
			int TYPE = 2;
			int VALUE = 3;
			int FRAME = 4;
			int BACK_HIDE = 5;
			int BACK_X = 6;
			int BACK_Y = 7;
			int ITEM_HIDE = 8;
			int LEVEL = 9;

			int TYPE_ENEMY = 0;
			int TYPE_EQUIP = 1;
			int TYPE_CONS = 2;
			for(int i=0;i<ary1_.Size();i++)
			{
				int[] item1 = (int[])ary1_.ElementAt(i);
				// A prize face is drawn only when it is not hidden and has a valid type and value;
				// -1 in either marks an empty slot.
				if (item1[ITEM_HIDE] == 0 && item1[TYPE] != -1 && item1[VALUE] != -1)
				{
					// In step 4, before opening, the chosen card's face gets the highlight square
					// as well.
					if (processStep_ == 4 && tmpStep_ == 0 && i == value2_)
					{
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(item1[PX] - 16, item1[PY] - 33 - 2 + 4, 33, 33);
					}
					if (item1[TYPE] == TYPE_ENEMY)
					{
						apdat_.enemyList_[item1[VALUE]].Draw(g, item1[PX], item1[PY], 0, 2, item1[FRAME]);
						apdat_.resCom_.DrawSeb(g, item1[PX] - 14 + 2, item1[PY] - 1, 15);

						apdat_.DrawNumImage(g, 41, item1[LEVEL], item1[PX] + 1 + 2, item1[PY] - 2);

					}
					else if (item1[TYPE] == TYPE_EQUIP)
					{
						apdat_.equipList_[item1[VALUE]].DrawIcon(g, item1[PX] - 8, item1[PY] - 16);
					}
					else if (item1[TYPE] == TYPE_CONS)
					{
						apdat_.consList_[item1[VALUE]].DrawIcon(g, item1[PX] - 8, item1[PY] - 16);
					}
				}

				// The card back covers the prize until BACK_HIDE is set.
				if (item1[BACK_HIDE] == 0)
				{
					apdat_.resWindowItem_.DrawSeb(g, item1[BACK_X], item1[BACK_Y], 15);

					// In step 3 the card at value2_ is the cursor, marked by the highlight square,
					// two arrows and a pointer.
					if (processStep_ == 3 && value2_ == i)
					{
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(item1[BACK_X] - 16, item1[BACK_Y] - 33 - 2, 33, 33);

						apdat_.resCom_.DrawSeb(g, item1[BACK_X] - 23, item1[BACK_Y] - 27, 27, 0);
						apdat_.resCom_.DrawSeb(g, item1[BACK_X] + 23, item1[BACK_Y] - 27, 27, 1);
						apdat_.resCom_.DrawSeb(g, item1[BACK_X] + 25, item1[BACK_Y] - 16, 5);
					}
					else if(processStep_ == 4 && tmpStep_ == 0 && value2_ == i)
					{
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(item1[BACK_X] - 16, item1[BACK_Y] - 33 - 2, 33, 33);
					}
					if (processStep_ == 3)
					{
						// Only step 3 makes the backs touchable; the touch id carries the card
						// index in its low bits.
						AddTouch(g, item1[BACK_X] - 16, item1[BACK_Y] - 33 - 2, 33, 33, Drug(851968 | i));
					}

					// Cards are numbered from 1 for display while indexes start at 0.
					apdat_.DrawNumImage(g, 42, i + 1, item1[BACK_X], item1[BACK_Y] - 23, 0, 2);
				}
			}
			// This overlay is drawn after all cards but still inside the clip, with its frame
			// taken from value1_.
			apdat_.resWindowItem_.DrawSeb(g, 23, 47, 18, value1_);
			g.ClearClip();

			apdat_.clientList_[4].Draw(g, 191, 123);

			if (processStep_ == 1)
			{
				apdat_.DrawBalloon(g, 17, 190, 106);
			}
			else if(processStep_ == 2)
			{
				apdat_.DrawBalloon(g, 18, 190, 106);
			}


			g.SetColor(main.AppData.COLOR_FONT_GRAY);
			if (processStep_ == 1)
			{
				string text;
				if (select_ == 0)
				{
					text = "<0><1>枚で普通の仲間がみつかるかも";
				}
				else
				{
					text = "<0><1>枚でいい仲間がみつかるかも";
				}
				// The message fills in the point name and the cost of the selected course; select_
				// 0 is the cheap course and 1 the high-price one.
				text = Language.LT(text, Player.GetPointName(Player.POINT.GOLD) + "\t" + GACHA_COST[select_]);
				TextLayout.Draw(g, text, FORM_W / 2 - 96, 132, 192, 12, main.AppData.COLOR_FONT_GRAY, 6, 34);

				g.SetColor(AppData.COLOR_COMMAND_BG);
				// The highlight moves 106 pixels per course, matching the two buttons below.
				g.FillRect(15 + select_ * 106, 154, 84, 15);

				apdat_.resCom_.DrawSeb(g, 17, 154, 44, 2);
				TextLayout.Draw(g, "格安コース", 33, 154, 64, 15, main.AppData.COLOR_FONT_BLACK, 6, 33);
				// The two courses get touch ids 131072 and 131073, the low bit being the course
				// index.
				AddTouch(g, 15, 154, 85, 15, Drug(131072));

				apdat_.resCom_.DrawSeb(g, 123, 154, 44, 2);
				TextLayout.Draw(g, "高級コース", 139, 154, 64, 15, main.AppData.COLOR_FONT_BLACK, 6, 33);
				AddTouch(g, 121, 154, 85, 15, Drug(131073));

				apdat_.resCom_.DrawSeb(g, 106 + select_ * 106, 161, 5);
			}
			else if (processStep_ == 3)
			{
				g.DrawString("好きな番号を選んでください", FORM_W / 2, 132, 2);
			}
			else if (processStep_ == 4)
			{
				if(tmpStep_ == 0 || tmpStep_ == -1)
				{
					g.DrawString("さぁ、開封してみましょう!", FORM_W / 2, 132, 2);
					surface.GameView.AddTouch(4);
				}
				else if (tmpStep_ == 2)
				{
					// After opening, the name comes from the list named by the chosen card's type.
					int[] item1 = (int[])ary1_.ElementAt(value2_);
					string itemName = string.Empty;
					if (item1[TYPE] == TYPE_ENEMY)
					{
						itemName = apdat_.enemyList_[item1[VALUE]].name_;
					}
					else if (item1[TYPE] == TYPE_EQUIP)
					{
						itemName = apdat_.equipList_[item1[VALUE]].name_;
					}
					else if (item1[TYPE] == TYPE_CONS)
					{
						itemName = apdat_.consList_[item1[VALUE]].name_;
					}

					g.DrawString(Language.LT("", itemName), FORM_W / 2, 132, 2);
					surface.GameView.AddTouch(4);
				}
			}
		}

		/// <summary>
		/// Makes a type 44 form for the given area; Init and Pro then run the break-area sequence.
		/// </summary>
		public static SubForm CreateBreakArea(Area area)
		{
			SubForm form = new SubForm(44);
			form.breakArea_ = area;
			return form;
		}

		/// <summary>
		/// Prepares the break-area sequence: it rebuilds the offscreen image, finds or loads the
		/// map slot for the area's island, and chooses whether to start with a fade.
		/// </summary>
		private void InitBreakArea()
		{
			if(imgGameScreenFindArea_!=null)
			{
				imgGameScreenFindArea_.Dispose();
			}
			// Any previous offscreen image is disposed above so only one is kept alive.
			imgGameScreenFindArea_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRender), null, new Offscreen.GetLayoutMethod(GetLayout), 0, 1);

			bDrawGameOffscreen_ = true;

			int startStageId = apdat_.player_.GetCurrentMap().id_;
			int nextStageId = breakArea_.GetIsLand().id_;

			processStep_ = 0;

			oldCurrentMapIndex_ = apdat_.player_.currentMapIndex_;
			reserveMapType_ = -1;

			// The loop does not stop early, so if several slots hold the island, the last one
			// wins.
			for (int i = 0; i < apdat_.player_.map_.Length; i++)
			{
				if(apdat_.player_.map_[i] != null && apdat_.player_.map_[i].id_ == nextStageId)
				{
					reserveMapType_ = i;
				}
			}
			// When the island is not loaded, it goes into slot 2, replacing what was there, and a
			// fade is required.
			if(reserveMapType_ == -1)
			{
				processStep_ = -2;
				if (apdat_.player_.map_[2] != null)
				{
					apdat_.player_.map_[2].Dispose();
				}
				apdat_.player_.map_[2] = Map.CreateMap(nextStageId, false);
				reserveMapType_ = 2;
			}

			// A fade is also needed in game mode 1 or when the area's island differs from the
			// current map.
			if (apdat_.frmGame_.mode_ == 1 || startStageId != nextStageId)
			{
				processStep_ = -2;
			}

			int[] tmp = apdat_.player_.GetCursor();
			selectX_ = tmp[0];
			selectY_ = tmp[1];
			orgScale_ = apdat_.frmGame_.scale_;
		}

		/// <summary>
		/// Steps -2 and -1 fade out, switch maps and fade back in; step 0 zooms and moves the
		/// cursor; step 1 reveals the chips; step 3 restores the original zoom.
		/// </summary>
		private bool ProBreakArea()
		{
			if(processStep_ == -2)
			{
				apdat_.frmGame_.refreshTopBar_ = true;

				fadeFrame_++;
				// The map switch happens once fadeFrame_ passes 10, that is on the 11th fade-out
				// frame.
				if(10 < fadeFrame_)
				{
					// The cursor is read again after the switch because it now belongs to the new
					// map.
					apdat_.player_.currentMapIndex_ = reserveMapType_;

					apdat_.frmGame_.ChangeState(0);
					int[] tmp = apdat_.player_.GetCursor();
					selectX_ = tmp[0];
					selectY_ = tmp[1];
					apdat_.frmGame_.SetCursor(selectX_, selectY_, false);

					fadeFrame_ = 0;
					processStep_ = -1;
				}
			}
			else if (processStep_ == -1)
			{
				apdat_.frmGame_.refreshTopBar_ = true;

				formMan_.DrawAllForms();

				fadeFrame_++;
				if (10 < fadeFrame_)
				{
					processStep_ = 0;
				}
			}

			// This is a separate if rather than an else branch, so step 0 starts in the same frame
			// that step -1 finishes.
			if (processStep_ == 0)
			{
				formMan_.DrawAllForms();

				scaleFrame_ ++;

				// For the first 20 frames only the zoom eases toward 100, and the cursor start is
				// re-read each frame so the later glide begins from where the zoom leaves it.
				if (scaleFrame_ <= 20)
				{
					int a = apdat_.frmGame_.scale_;
					apdat_.frmGame_.SetScale(Graph.Easing(a, 100, 20, scaleFrame_, 100));

					int[] tmp = apdat_.player_.GetCursor();
					selectX_ = tmp[0];
					selectY_ = tmp[1];

					return true;
				}

				// The area's parent chip is the target of the cursor glide.
				MapChip mc =  apdat_.player_.GetCurrentMap().GetAreaParent(breakArea_, true);
				frame_++;
				if (frame_ < 60)
				{
					// If the area has no parent chip on the current map, the search flag is
					// cleared and the form closes.
					if (mc == null)
					{
						if (breakArea_ != null)
						{
							breakArea_.searchEnd_ = 0;
						}
						return Pop();
					}
					// The cursor eases toward a point 30 right and 15 below the parent chip's draw
					// position.
					int cx = Graph.Easing(selectX_, mc.GetDrawX() + 30, 40, frame_, 80);
					int cy = Graph.Easing(selectY_, mc.GetDrawY() + 15, 40, frame_, 80);
					apdat_.player_.SetCursor(cx, cy);
					apdat_.frmGame_.SetCursor(cx, cy, false);
				}
				else
				{
					// At frame 60 the area's chips are unhidden and turned into records: model,
					// draw position, height, frame, alpha 0, cover alpha 200, easing frame 0, map
					// position and Manhattan distance from the parent.
					Vector v = apdat_.player_.GetCurrentMap().GetAreChips(mc);

					ary1_ = new Vector();
					for (int i = 0; i < v.Size(); i++)
					{
						MapChip mapChip = (MapChip)v.ElementAt(i);
						mapChip.hide_ = 0;

						int id = mapChip.GetModelID();
						int px = mapChip.GetDrawX();
						int py = mapChip.GetDrawY();
						int height = mapChip.GetHeight();
						int frame = mapChip.GetFrame();

						int mapX = mapChip.GetAX();
						int mapY = mapChip.GetAY();
						int xx = JMath.Abs(mc.GetAX() - mapX);
						int yy = JMath.Abs(mc.GetAY() - mapY);

						int[] item1 = new int[] { id, px, py, height, frame, 0, 200, 0, mapX, mapY, xx + yy };

						ary1_.AddElement(item1);
					}

					int RANK = 10;
					// Sorts the records so chips nearer the parent come first; a parent chip has
					// distance 0.
					for (int i = 0; i < ary1_.Size() - 1; i++)
					{
						for (int j = ary1_.Size() - 1; j > i; j--)
						{
							int[] item1 = (int[])ary1_.ElementAt(i);
							int[] item2 = (int[])ary1_.ElementAt(j);
							if (item1[RANK] > item2[RANK])
							{
								ary1_.SetElementAt(item2, i);
								ary1_.SetElementAt(item1, j);
							}
						}
					}
					processStep_ = 1;
				}
			}
			else if(processStep_ == 1)
			{
				formMan_.DrawAllForms();

				// EASING_BASE_RANK is local, so it is rebuilt each frame as the loop passes
				// through the chips in rank order.
				int EASING_BASE_RANK = 0;
				int ALPHA  = 5;
				int ALPHA2 = 6;
				int EASING_FRAME = 7;
				int CHIP_RANK = 10;

				// DrawOffScreenBreak reorders ary1_ by screen Y when it draws, so the rank order
				// must be restored before the wave loop.
				for (int i = 0; i < ary1_.Size() - 1; i++)
				{
					for (int j = ary1_.Size() - 1; j > i; j--)
					{
						int[] item1 = (int[])ary1_.ElementAt(i);
						int[] item2 = (int[])ary1_.ElementAt(j);
						if (item1[CHIP_RANK] > item2[CHIP_RANK])
						{
							ary1_.SetElementAt(item2, i);
							ary1_.SetElementAt(item1, j);
						}
					}
				}

				bool end_flag = false;
				for(int i=0;i<ary1_.Size();i++)
				{
					int[] item1 = (int[])ary1_.ElementAt(i);
					// Only chips whose rank is at or below the base are animating, so the reveal
					// spreads outward one ring at a time.
					if (item1[CHIP_RANK] <= EASING_BASE_RANK)
					{
						int max_frame = 12;
						item1[EASING_FRAME] ++;

						item1[ALPHA] = Graph.Easing(0, 255, max_frame, item1[EASING_FRAME], 80);
						item1[ALPHA2] = Graph.Easing(200, 0, max_frame, item1[EASING_FRAME], 80);

						// After 3 of its 12 frames a chip lets the next ring start, e.g. rank 0
						// starts at frame 1 and rank 1 at the frame after it passes 3.
						if (max_frame / 4 < item1[EASING_FRAME])
						{
							EASING_BASE_RANK = item1[CHIP_RANK] + 1;
						}
						// The sequence ends when the last chip, which has the highest rank, has
						// passed its 12 frames.
						if (i == ary1_.Size() - 1)
						{
							if (max_frame < item1[EASING_FRAME])
							{
								end_flag = true;
							}
						}
					}
				}
				if (end_flag)
				{
					// The chips are hidden again once the reveal is finished.
					Vector v = apdat_.player_.GetCurrentMap().GetAreChips(apdat_.player_.GetCurrentMap().GetAreaParent(breakArea_, true));
					for (int i = 0; i < v.Size(); i++)
					{
						MapChip mapChip = (MapChip)v.ElementAt(i);
						mapChip.hide_ = 1;
					}
					breakArea_.searchEnd_ = 0;
					// forceBreak_ is cleared only when break_ is 0.
					if (breakArea_.break_ == 0)
					{
						breakArea_.forceBreak_ = 0;
					}
					apdat_.player_.UpdataMapInfo();
					apdat_.ExeEvent(GetId());

					// Event 31 runs once, when it has not been checked yet, the island is not the
					// home island, and a chip in the home map's port list 1 has no area.
					if (apdat_.eventList_[31].CheckEvent() == false && breakArea_.GetIsLand().homeIsland_ == 0)
					{
						Map m =  apdat_.player_.GetHomeMap();
						for (int i = 0; i < m.ports_[1].Size(); i++)
						{
							MapChip chip = (MapChip)m.ports_[1].ElementAt(i);
							if (chip.GetArea() == null)
							{
								apdat_.eventList_[31].ExeEvent();
								break;
							}
						}
					}

					// If the zoom changed, step 3 eases it back before closing and handles the
					// cleanup there.
					if (apdat_.frmGame_.scale_ != orgScale_)
					{
						processStep_ = 3;
						scaleFrame_ = 0;
						return true;
					}

					if (imgGameScreenFindArea_ != null)
					{
						imgGameScreenFindArea_.Dispose();
						imgGameScreenFindArea_ = null;
					}
					bDrawGameOffscreen_ = false;

					// On a character-search map the form is replaced by the return-home form
					// instead of simply closing.
					if (apdat_.player_.IsCharSearchMap())
					{
						processStep_ = 2;
						Pop();
						return Push(SubForm.CreateReturnHome(true));

					}
					return Pop();
				}
			}else if (processStep_ == 3)
			{
				formMan_.DrawAllForms();

				scaleFrame_++;

				if (scaleFrame_ <= 20)
				{
					// Eases from the current scale toward the saved one over 20 frames, then
					// disposes the offscreen image and closes the same way as step 1.
					apdat_.frmGame_.SetScale(Graph.Easing(apdat_.frmGame_.scale_, orgScale_, 20, scaleFrame_, 100));
					return true;
				}

				if (imgGameScreenFindArea_ != null)
				{
					imgGameScreenFindArea_.Dispose();
					imgGameScreenFindArea_ = null;
				}
				bDrawGameOffscreen_ = false;

				if (apdat_.player_.IsCharSearchMap())
				{
					Pop();
					return Push(SubForm.CreateReturnHome(true));

				}
				return Pop();
			}
			return true;
		}

		private void DrawBreakArea(Graphics g)
		{
			// Steps -2 and -1 draw the fade, with true selecting the fade-out half.
			if(processStep_ == -2 || processStep_ == -1)
			{
				FadeEffect(g, processStep_ == -2, fadeFrame_);
			}

			g.ClearClip();

			g.SetRenderMode();
			if (imgGameScreenFindArea_ != null)
			{
				// Scales the game-sized region of the offscreen image onto the view area, so the
				// larger image can follow zoom changes.
				g.DrawScaledImage(imgGameScreenFindArea_.Image, GameForm.VIEW_X, GameForm.VIEW_Y, 
					GameForm.VIEW_W, GameForm.VIEW_H, GameForm.VIEW_X, GameForm.VIEW_Y, 
					apdat_.frmGame_.GetGameWidth(), apdat_.frmGame_.GetGameHeight());
			}
		}

		/// <summary>
		/// Makes a type 45 form; it shares the offscreen drawing with the break-area form through
		/// DynamicRender.
		/// </summary>
		public static SubForm CreateFindArea(Area area)
		{
			SubForm form = new SubForm(45);
			form.breakArea_ = area;
			return form;
		}

		/// <summary>
		/// The offscreen image is the game size times 100/60 plus one, e.g. a width of 180 gives
		/// 301.
		/// </summary>
		private void GetLayout(out int width, out int height, out Image.Format format, out Image.Filter filterMode)
		{
			width = view_.GetGameWidth() * 100 / 60 + 1;
			height = view_.GetGameHeight() * 100 / 60 + 1;
			format = Image.Format.ARGB;
			filterMode = Image.Filter.LINEAR;
		}

		/// <summary>
		/// Render callback for the offscreen image; the form type decides which overlay is drawn
		/// over the game view.
		/// </summary>
		private bool DynamicRender(Graphics g, Offscreen offscreen)
		{
			if (type_ == 44)
			{
				if(bDrawGameOffscreen_)
				{
					apdat_.frmGame_.DrawOffscreen(g, offscreen);
				}
				DrawOffScreenBreak(g);
				return true;
			}
			else if(type_ == 45)
			{
				// The find-area form draws nothing into the offscreen image outside steps 1 to 6.
				if (processStep_ == 1 || processStep_ == 2 || processStep_ == 4 || processStep_ == 3
					|| processStep_ == 5 || processStep_ == 6)
				{
					if (bDrawGameOffscreen_)
					{
						apdat_.frmGame_.DrawOffscreen(g, offscreen);
					}
					DrawOffScreen(g);
				}
				return true;
			}
			return true;
		}

		private void DrawOffScreenBreak(Graphics g)
		{
			// The shared view size is updated from the game size before any clipping.
			GameForm.VIEW_W = apdat_.frmGame_.GetGameWidth();
			GameForm.VIEW_H = apdat_.frmGame_.GetGameHeight();
			if (processStep_ == 1)
			{
				g.SetClip(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);

				int MODEL_ID = 0;
				int PX = 1;
				int PY = 2;
				int HEIGHT = 3;
				int FRAME = 4;
				int ALPHA = 5;
				int ALPHA2 = 6;

				int RANK = 10;
				// Sorts by screen Y so lower chips are drawn over higher ones; this is why the
				// rank order has to be restored in ProBreakArea.
				for (int i = 0; i < ary1_.Size() - 1; i++)
				{
					for (int j = ary1_.Size() - 1; j > i; j--)
					{
						int[] item1 = (int[])ary1_.ElementAt(i);
						int[] item2 = (int[])ary1_.ElementAt(j);
						if (item1[PY] > item2[PY])
						{
							ary1_.SetElementAt(item2, i);
							ary1_.SetElementAt(item1, j);
						}
					}
				}

				// Converts map draw positions into screen positions using the camera.
				int px = (int)GameForm.VIEW_X - apdat_.frmGame_.camX_;
				int py = (int)GameForm.VIEW_Y - apdat_.frmGame_.camY_;

				// The found character is drawn at the area origin under the chips so the fading
				// chips appear on top of it.
				if (breakArea_.clearFindChar_ != -1)
				{
					MapChip area_origin = apdat_.player_.GetCurrentMap().GetAreaParent(breakArea_, true);

					apdat_.charList_[breakArea_.clearFindChar_].Draw(g, area_origin.GetDrawX() + 30 + px, area_origin.GetDrawHeightY() + 15 + py, 48, 3);
				}

				for (int i = 0; i < ary1_.Size(); i++)
				{
					int[] item1 = (int[])ary1_.ElementAt(i);
					int px2 = item1[PX] + px;
					int py2 = item1[PY] + py;
					int height = 0;
					if(item1[HEIGHT] != 0)
					{
						height = ChipModel.heightList[item1[HEIGHT]];
						py2 -= height;
					}
					// A chip is drawn only once its alpha has begun to rise.
					if (item1[ALPHA] != 0)
					{
						if (item1[ALPHA] != 0)
						{
							g.SetRenderMode(1, item1[ALPHA], 255 - item1[ALPHA]);
						}
						ChipModel model;
						model = apdat_.chipModel_[item1[MODEL_ID]];

						bool isGround = model.CheckType(19);

						if (item1[HEIGHT] != 0)
						{
							ChipModel land = apdat_.chipModel_[(int)apdat_.chipModel_[item1[MODEL_ID]].heightType_];
							apdat_.resChip_.DrawSeb(g, px2, py2, land.seb_, item1[HEIGHT]);
						}
						// Ground chips with no height are drawn directly, while chips of type 21
						// get the sea image drawn beneath them.
						if (isGround && height == 0)
						{
							apdat_.resChip_.DrawSeb(g, px2, py2, model.seb_, item1[FRAME]);
						}
						else if (model.CheckType(21))
						{
							ChipModel sea = apdat_.chipModel_[ChipModel.SEA_INDEX];

							apdat_.resChip_.DrawSeb(g, px2, py2, sea.seb_, 0);
							apdat_.resChip_.DrawSeb(g, px2, py2, model.seb_, item1[FRAME]);
						}
						else
						{
							apdat_.resChip_.DrawSeb(g, px2, py2, model.seb_, item1[FRAME]);
						}
						g.SetRenderMode();

						// The character is drawn again over the rank 0 chip, the parent, using
						// frame 2 instead of 3.
						if (item1[RANK] == 0 && breakArea_.clearFindChar_ != -1)
						{
							apdat_.charList_[breakArea_.clearFindChar_].Draw(g, px2 + 30, py2 + 15, 48, 2);
						}
					}
					// The cover image fades from 200 to 0 over the chip; it is blended only when
					// CheckQuality allows it and is drawn solid otherwise.
					if (item1[ALPHA2] != 0)
					{
						if (item1[ALPHA2] != 0 && apdat_.CheckQuality())
						{
							g.SetRenderMode(1, item1[ALPHA2], 255 - item1[ALPHA2]);
						}

						if (item1[HEIGHT] != 0)
						{
							apdat_.resGame_.DrawSeb(g, px2, py2 , 15, item1[HEIGHT]);
						}
						apdat_.resGame_.DrawSeb(g ,px2, py2 , 14, 0);
						g.SetRenderMode();
					}
				}
				g.ClearClip();
			}
		}

		/// <summary>
		/// Draws the find-area cover chips. Its records use a different slot layout from the
		/// break-area records: Y at 1, type at 3, height at 9 and alpha at 12.
		/// </summary>
		private void DrawOffScreen(Graphics g)
		{
			int camX_ = apdat_.frmGame_.camX_;
			int camY_ = apdat_.frmGame_.camY_;
			int px = (int)GameForm.VIEW_X - camX_;
			int py = (int)GameForm.VIEW_Y - camY_;

			GameForm.VIEW_W = apdat_.frmGame_.GetGameWidth();
			GameForm.VIEW_H = apdat_.frmGame_.GetGameHeight();

			int PX = 0;
			int PY = 1;
			int TYPE = 3;
			int HEIGHT = 9;

			int ALPHA  = 12;
			int alpha = 0;
			if (apdat_.player_.searchCourse_ != null)
			{
				alpha = apdat_.player_.searchCourse_.openHeight_;
			}
			// The clip is shortened by the search course's open height so covers are not drawn
			// under that panel.
			g.SetClip(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H - alpha);
			for (int i = 0; i < ary1_.Size() - 1; i++)
			{
				for (int j = ary1_.Size() - 1; j > i; j--)
				{
					int[] item1 = (int[])ary1_.ElementAt(i);
					int[] item2 = (int[])ary1_.ElementAt(j);
					if (item1[PY] > item2[PY])
					{
						ary1_.SetElementAt(item2, i);
						ary1_.SetElementAt(item1, j);
					}
				}
			}

			for (int i = 0; i < ary1_.Size(); i++)
			{
				int[] item1 = (int[])ary1_.ElementAt(i);

				// Records with type 0 get no cover.
				if(item1[TYPE] == 0)
				{
					continue;
				}
				int px2 = item1[PX] + px;
				int py2 = item1[PY] + py;
				int height = 0;
				if(item1[HEIGHT] != 0)
				{
					height = ChipModel.heightList[item1[HEIGHT]];
					py2 -= height;
				}
				// In step 2 each chip's own alpha sets the blend, while other steps use a fixed
				// blend.
				if (apdat_.CheckQuality())
				{
					if (processStep_ == 2)
					{
						g.SetRenderMode(1, 200, item1[ALPHA]);
					}
					else
					{
						g.SetRenderMode(1, 200, 55);
					}
				}
				if (item1[HEIGHT] != 0)
				{
					apdat_.resGame_.DrawSeb(g, px2, py2, 15, item1[HEIGHT]);
				}
				apdat_.resGame_.DrawSeb(g ,px2, py2 , 14, 0);
				g.SetRenderMode();
			}
		}


		/// <summary>
		/// Prepares the find-area form the same way InitBreakArea does, except that it sets
		/// processStep_ only when a fade is needed.
		/// </summary>
		private void InitFindArea()
		{
			if(imgGameScreenFindArea_!=null)
			{
				imgGameScreenFindArea_.Dispose();
			}
			imgGameScreenFindArea_ = Offscreen.CreateOffscreen(new Offscreen.RenderMethod(DynamicRender), null, new Offscreen.GetLayoutMethod(GetLayout), 0, 1);

			bDrawGameOffscreen_ = true;

			int startStageId = apdat_.player_.GetCurrentMap().id_;
			int nextStageId = breakArea_.GetIsLand().id_;

			oldCurrentMapIndex_ = apdat_.player_.currentMapIndex_;
			reserveMapType_ = -1;

			for (int i = 0; i < apdat_.player_.map_.Length; i++)
			{
				if(apdat_.player_.map_[i] != null && apdat_.player_.map_[i].id_ == nextStageId)
				{
					reserveMapType_ = i;
				}
			}
			if(reserveMapType_ == -1)
			{
				processStep_ = -2;
				if (apdat_.player_.map_[2] != null)
				{
					apdat_.player_.map_[2].Dispose();
				}
				apdat_.player_.map_[2] = Map.CreateMap(nextStageId, false);
				reserveMapType_ = 2;
			}

			if (apdat_.frmGame_.mode_ == 1 || startStageId != nextStageId)
			{
				processStep_ = -2;
			}

			int[] tmp = apdat_.player_.GetCursor();
			selectX_ = tmp[0];
			selectY_ = tmp[1];
			orgScale_ = apdat_.frmGame_.scale_;
		}
	}
}
