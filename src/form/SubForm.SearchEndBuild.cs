/*
 * Shows the end-of-exploration results screen and runs a three-category build menu. DrawSearchEnd
 * is a stage-driven painter. It draws nothing on its own schedule; it reads processStep_,
 * tmpStep_, value1_, value2_ and frame_, which are advanced elsewhere, and draws the panels for
 * the current stage. InitBuild fills buildList_ and resets buildCategory_. ProBuild reads both
 * each frame, so InitBuild has to run before ProBuild. Menu entries whose first value is negative
 * are actions rather than buildable chips: -1 leads to DestructMode and -2 to ReplaceMode.
 */
using java.io;
using java.util;
using java.lang;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.graph;
using kairo.unity.form;
using kairo.unity.system;
using kairo.unity.util;
using main;
using surface;
using data;
using game;

namespace form
{

	public partial class SubForm : MyFormBase, JRunnable
	{
		private void DrawSearchEnd(Graphics g)
		{
			// num is passed to DrawMoveWindow as its width-like argument, along with num2. It is
			// also halved later to centre the reward label inside the window.
			int num = 214;
			int num2 = 178;
			Course course = endCourse_.GetCourse();
			Area area = course.GetArea();
			Island island = area.GetIsLand();
			GameView.AddTouch(4);
			if (processStep_ == 0)
			{
				// The title's y position is 167 plus an eased offset between 0 and -40, driven by
				// value1_ over 10 steps. Japanese uses font size 20 and other languages use 11.
				int y = 167 + Graph.Easing(0, -40, 10, value1_, 0);
				int num3 = view_.GetGameWidth() / 2;
				apdat_.resWindowItem_.DrawSeb(g, (float)num3, (float)y, 11, 0, 0, 0, 0);
				g.SetColor(246, 230, 10);
				g.PushFont(Language.Japanese() ? 20 : 11);
				g.DrawStringBold("探検終了", num3 - g.GetFont(null).GetWidth() * 4, y + 4, Graphics.GetColorOfRGB(146, 104, 73));
				g.PopFont();
			}
			if (processStep_ == 1)
			{
				DrawMoveWindow(g, "探索の完了", WINDOW_OFFSET_Y, num, num2, value1_, 15, true);
			}
			// Steps 2 to 8 share one framed panel showing the player, an optional truck and one
			// icon per found casket.
			if (processStep_ == 2 || processStep_ == 3 || processStep_ == 4 || processStep_ == 5 || processStep_ == 6 || processStep_ == 7 || processStep_ == 8)
			{
				int[] array = DrawMoveWindow(g, "探索の完了", WINDOW_OFFSET_Y, num, num2, true);
				// All later coordinates are relative to the window position that DrawMoveWindow
				// returns.
				g.SetOrigin((float)array[0], (float)array[1]);
				resEvent_.DrawSeb(g, 16f, 19f, 0, 0, 0, 0, 0);
				// The clip keeps the walking player and the caskets inside the panel. It is
				// cleared before the panel's overlay layer (frame argument 1) is drawn on top.
				g.SetClip(18f, 21f, 178f, 78f);
				apdat_.player_.Draw(g, charPos_, 91, 2, frame_ % apdat_.resBody_.seb[2].GetMaxFrame());
				// Caskets start 23 pixels right of the player, or 46 when the truck is drawn. For
				// example, charPos_ 10 gives 33, or 56 with the truck.
				int num4 = charPos_ + 23;
				if (apdat_.player_.CheckEnemyTruck())
				{
					apdat_.resGame_.DrawSeb(g, (float)(charPos_ + 20), 91f, 36, frame_ % apdat_.resGame_.seb[36].GetMaxFrame(), 1, 0, 0);
					num4 += 23;
				}
				for (int i = 0; i < apdat_.player_.reserveCasket_.Size(); i++)
				{
					// Each reserveCasket_ entry is an object[]: [0] is a JInteger casket kind and
					// [1] is an int[] describing its contents.
					object[] array2 = (object[])apdat_.player_.reserveCasket_.ElementAt(i);
					int intValue = ((JInteger)array2[0]).IntValue();
					int num5 = 0;
					// frame_/4%2 alternates between 0 and 1 every 4 frames. So only casket 0 or
					// casket 1 lifts by 2 pixels, later caskets never bob, and none bob during
					// step 5.
					if (frame_ / 4 % 2 == i && processStep_ != 5)
					{
						num5 = -2;
					}
					// Kind 1 uses sprite 35, kind 2 uses 54, and any other kind uses 26.
					int index = 26;
					if (intValue == 1)
					{
						index = 35;
					}
					if (intValue == 2)
					{
						index = 54;
					}
					// A list1_ value of 1 selects frame 0, otherwise frame 1. list1_ needs at
					// least as many entries as there are caskets.
					apdat_.resGame_.DrawSeb(g, num4 + i * 20, 91 + num5, index, (list1_[i] != 1) ? 1 : 0, 1, 0, 0);
				}
				// In step 5, once tmpStep_ is 1, a label grows out showing the contents of the
				// casket at index value2_.
				if (processStep_ == 5 && tmpStep_ == 1)
				{
					object[] array3 = (object[])apdat_.player_.reserveCasket_.ElementAt(value2_);
					int intValue2 = ((JInteger)array3[0]).IntValue();
					// array4[0] is the content kind, array4[1] an id or amount, and array4[2] a
					// count used by kind 0. A kind other than 0, 1, 2, 3, 4 or 6 leaves the width
					// at 0.
					int[] array4 = (int[])array3[1];
					int num6 = 0;
					// num7 is the padding on each side, so the width is padding, then icon and
					// text, then padding. For example, a kind 4 amount whose text is 40 pixels
					// wide gives 6+40+6 = 52.
					int num7 = 6;
					if (array4[0] == 0)
					{
						num6 = num7 + 16 + 9 + AppData.GetNumWidth(array4[2]) * 8 + num7;
					}
					if (array4[0] == 1)
					{
						num6 = num7 + 16 + 3 + g.GetFont(null).StringWidth(apdat_.consList_[array4[1]].name_) + num7;
					}
					if (array4[0] == 2)
					{
						num6 = num7 + 16 + 3 + g.GetFont(null).StringWidth(apdat_.equipList_[array4[1]].name_) + 4 + 12 + num7;
					}
					if (array4[0] == 3)
					{
						num6 = num7 + 24 + g.GetFont(null).StringWidth(apdat_.chipModel_[array4[1]].name_) + num7;
					}
					if (array4[0] == 4)
					{
						num6 = num7 + g.GetFont(null).StringWidth(AppData.CommaSeparate(array4[1]) + "Ｇ") + num7;
					}
					if (array4[0] == 6)
					{
						num6 = num7 + 24 + g.GetFont(null).StringWidth(apdat_.researchList_[array4[1]].name_) + num7;
					}
					// The box width eases from 1 to num6 over 5 steps of value1_ and is centred in
					// num. With num 214 and width 52, num9 is 107-26 = 81.
					int num8 = Graph.Easing(1, num6, 5, value1_, 0);
					int num9 = num >> 1;
					num9 -= num8 >> 1;
					int num10 = 25;
					// The box is only drawn while num8 exceeds 2, which keeps the inner fill width
					// num8-2 positive.
					if (1 < num8 - 1)
					{
						g.SetColor(255, 204, 217);
						g.DrawRect((float)num9, 25f, (float)(num8 - 1), 20f);
						g.SetColor(252, 255, 213);
						g.FillRect((float)(num9 + 1), 26f, (float)(num8 - 2), 19f);
						// Contents appear from value1_ 5 onwards, once the 5-step widening has
						// finished.
						if (5 <= value1_)
						{
							g.SetColor(AppData.COLOR_FONT_BLACK);
							if (array4[0] == 0)
							{
								apdat_.resCom_.DrawSeb(g, (float)(num9 + 4 - 2), (float)(num10 + 3 - 2), 44, array4[1], 0, 0, 0);
								apdat_.resCom_.DrawSeb(g, (float)(num9 + 17 + 3), (float)(num10 + 5 + 2), 48, 13, 0, 0, 0);
								apdat_.DrawNumImage(g, 48, (long)array4[2], num9 + 29 + 2, num10 + 4 + 2);
							}
							if (array4[0] == 1)
							{
								apdat_.consList_[array4[1]].DrawIcon(g, num9 + 4, num10 + 3);
								g.DrawString(apdat_.consList_[array4[1]].name_, (float)(num9 + 23), (float)(num10 + 4));
							}
							if (array4[0] == 2)
							{
								apdat_.equipList_[array4[1]].DrawIcon(g, num9 + 4, num10 + 3);
								int width = g.GetFont(null).StringWidth(apdat_.equipList_[array4[1]].name_);
								g.DrawString(apdat_.equipList_[array4[1]].name_, (float)(num9 + 23), (float)(num10 + 4));
								apdat_.DrawNumStar(g, apdat_.equipList_[array4[1]].GetSlotNum(), num9 + 23 + width + 4 + 5, num10 + 6 + 4);
							}
							if (array4[0] == 3)
							{
								apdat_.resCom_.DrawSeb(g, (float)(num9 + 4), (float)(num10 + 8 - 12), 66, (int)apdat_.chipModel_[array4[1]].typeIcon_, 0, 0, 0);
								g.DrawString(apdat_.chipModel_[array4[1]].name_, (float)(num9 + 30), (float)(num10 + 4));
							}
							if (array4[0] == 4)
							{
								g.DrawString(AppData.CommaSeparate(array4[1]) + "Ｇ", (float)(num9 + 4), (float)(num10 + 4));
							}
							if (array4[0] == 6)
							{
								apdat_.resCom_.DrawSeb(g, (float)(num9 + 4), (float)(num10 + 8 - 12), 66, 0, 0, 0, 0);
								g.DrawString(apdat_.researchList_[array4[1]].name_, (float)(num9 + 30), (float)(num10 + 4));
							}
						}
						// Effect 19 plays at half speed, so it lasts twice its frame count. Sprite
						// 12 appears once value1_/2 exceeds 2, that is from value1_ 6.
						if (value1_ < apdat_.GetEffectMaxFrame(19) * 2)
						{
							apdat_.DrawEffect(g, 108, 50, 19, value1_ / 2, 0, false, 0);
						}
						if (2 < value1_ / 2)
						{
							apdat_.resCom_.DrawSeb(g, 93f, 46f, 12, 0, 0, 0, 0);
						}
					}
				}
				g.ClearClip();
				resEvent_.DrawSeb(g, 16f, 19f, 0, 0, 1, 0, 0);
			}
			// Step 2 reveals value2_ rows. Earlier rows are drawn whole, while the newest row
			// eases its two pieces from zero to their natural widths (sprite value [4]) over 8
			// steps.
			if (processStep_ == 2)
			{
				int aniSpeed = 8;
				for (int i = 0; i < value2_; i++)
				{
					if (i == value2_ - 1)
					{
						int x = apdat_.resWindowItem_.seb[10].GetSprite(0, 0, 0)[4];
						int x2 = apdat_.resWindowItem_.seb[10].GetSprite(0, 1, 0)[4];
						int left = Graph.Easing(0, x, aniSpeed, value1_, 0);
						int right = Graph.Easing(0, x2, aniSpeed, value1_, 0);
						int[][] sprites = apdat_.resWindowItem_.seb[10].GetSprites(0, 0);
						for (int j = 0; j < sprites.Length; j++)
						{
							int[] array5 = sprites[j];
							Image image = apdat_.resWindowItem_.img[array5[1]];
							// Piece 0 uses the eased left width. Piece 1 is shifted right by that
							// width and uses the eased right width.
							g.DrawImage(image, 4 + ((j == 1) ? left : 0), 106 + i * 22, array5[2], array5[3], (j == 0) ? left : right, array5[5]);
						}
					}
					else
					{
						apdat_.resWindowItem_.DrawSeb(g, 4f, (float)(106 + i * 22), 10, 1, 0, 0, 0);
					}
				}
			}
			if (processStep_ == 3 || processStep_ == 4 || processStep_ == 5)
			{
				for (int i = 0; i < 3; i++)
				{
					apdat_.resWindowItem_.DrawSeb(g, 4f, (float)(106 + i * 22), 10, 1, 0, 0, 0);
				}
				// Three result rows: the course with its level and clear count, the area
				// completion, and the casket count. Which completion string shows depends on
				// whether area.perfect_ is non-zero.
				string[][] array6 = {
					new string[]
					{
						course.name_,
						"Lv" + area.lv_,
						Language.LT("<0>回目", course.clearNum_)
					},
					new string[]
					{
						"ｴﾘｱ制覇",
						(area.perfect_ != 0) ? "制覇" : "完全制覇"
					},
					new string[]
					{
						"発見宝箱",
						Language.LT("<0>個", apdat_.player_.reserveCasket_.Size())
					}
				};
				// Step 3 reveals rows one at a time as value2_ grows; steps 4 and 5 show all three
				// rows.
				int num11 = (processStep_ == 3) ? value2_ : array6.Length;
				for (int k = 0; k < num11; k++)
				{
					string[] array7 = array6[k];
					g.SetColor(255, 255, 255);
					g.DrawString(array7[0], 49f, (float)(111 + k * 22), 2);
					g.SetColor(15, 60, 94);
					if (k == 0)
					{
						int x3 = 104;
						// For en-US the first row uses font size 10 and moves its right column 10
						// pixels further. PushFont and PopFont stay paired because both test the
						// same condition.
						if (Language.GetLanguageCode() == "en-US")
						{
							g.PushFont(10);
						}
						g.DrawString(array7[1], (float)x3, (float)(111 + k * 22));
						x3 = 192;
						if (Language.GetLanguageCode() == "en-US")
						{
							x3 += 10;
						}
						g.DrawString(array7[2], (float)x3, (float)(111 + k * 22), 4);
						if (Language.GetLanguageCode() == "en-US")
						{
							g.PopFont();
						}
					}
					if (k == 1)
					{
						// The completion value is hidden in steps 3 and 4 unless perfectFirstGet_
						// is 1. Step 4 draws it separately below, with an effect, and step 5 shows
						// it plainly.
						if (perfectFirstGet_ == 1 || processStep_ == 5)
						{
							apdat_.resCom_.DrawSeb(g, 105f, 131f, 65, (area.perfect_ != 0) ? 1 : 2, 0, 0, 0);
							g.DrawString(array7[1], 192f, (float)(111 + k * 22), 4);
						}
					}
					if (k == 2)
					{
						g.DrawString(array7[1], 192f, (float)(111 + k * 22), 4);
					}
				}
				if (processStep_ == 4)
				{
					apdat_.resCom_.DrawSeb(g, 105f, 131f, 65, (area.perfect_ != 0) ? 1 : 2, 0, 0, 0);
					g.DrawString(array6[1][1], 192f, 133f, 4);
					if (value1_ / 2 < apdat_.GetEffectMaxFrame(19))
					{
						apdat_.DrawEffect(g, 113, 137, 19, value1_ / 2, 0, false, 0);
						apdat_.resCom_.DrawSeb(g, 98f, 121f, 12, 0, 0, 0, 0);
					}
				}
			}
			// Steps 6 to 8 replace the course rows with an island summary: clear info, a segmented
			// ratio bar and an achievement meter.
			if (processStep_ == 6 || processStep_ == 7 || processStep_ == 8)
			{
				for (int i = 0; i < 3; i++)
				{
					apdat_.resWindowItem_.DrawSeb(g, 4f, (float)(106 + i * 22), 10, 1, 0, 0, 0);
				}
				string[] array8 = new string[]
				{
					island.GetName(),
					"開拓率",
					"達成度"
				};
				int num12 = 3;
				for (int k = 0; k < num12; k++)
				{
					g.SetColor(255, 255, 255);
					g.DrawString(array8[k], 49f, (float)(111 + k * 22), 2);
					g.SetColor(15, 60, 94);
					if (k == 0)
					{
						g.SetColor(15, 60, 94);
						g.DrawString(island.GetClearInfoStr(), 152f, (float)(111 + k * 22), 2);
					}
					if (k == 1)
					{
						apdat_.resWindowItem_.DrawSeb(g, 125f, 131f, 9, 0, 0, 0, 0);
						// Each full 20 of the ratio draws a full segment, a remainder of 10 to 19
						// draws a half segment, and under 10 stops. Each segment advances 10
						// pixels. For example, 75 gives three full segments, then a half segment,
						// leaving 5.
						int num13 = island.GetClearAreaRatio();
						int num14 = 0;
						while (0 < num13)
						{
							if (0 <= num13 - 20)
							{
								apdat_.resWindowItem_.DrawSeb(g, (float)(126 + num14), 131f, 9, 1, 0, 0, 0);
								num13 -= 20;
								num14 += 10;
							}
							else
							{
								if (0 > num13 - 10)
								{
									break;
								}
								apdat_.resWindowItem_.DrawSeb(g, (float)(126 + num14), 131f, 9, 2, 0, 0, 0);
								num13 -= 10;
								num14 += 10;
							}
						}
					}
					if (k == 2)
					{
						apdat_.DrawMater(g, 58, 129, 155, island.GetAchieveRatio());
						// Integer percent of achievePoint_ over achieveMax_, shown as at least 1.
						// For example, 3*100/400 = 0, which is displayed as 1.
						int num15 = achievePoint_ * 100 / island.achieveMax_;
						if (num15 <= 0)
						{
							num15 = 1;
						}
						// In step 7 with tmpStep_ 0 the number slides in from -80 as value1_
						// grows. From tmpStep_ 1 and in step 8 it stays fully in place at 5.
						int num16 = (processStep_ == 7 && tmpStep_ == 0) ? value1_ : 0;
						if ((processStep_ == 7 && tmpStep_ == 1) || processStep_ == 8)
						{
							num16 = 5;
						}
						g.SetClip(174f, 153f, 34f, 15f);
						int num17 = Graph.Easing(-80, 0, 5, num16, 0);
						apdat_.resCom_.DrawSeb(g, (float)(177 + num17), 156f, 48, 14, 0, 0, 0);
						apdat_.DrawNumImage(g, 48, (long)num15, 186 + num17, 155);
						g.ClearClip();
						// Gold is only shown when some was gained and the number has settled. The
						// burst effect plays only during step 7.
						if (0 < getGoldNum_)
						{
							if (tmpStep_ == 1 || processStep_ == 8)
							{
								if (processStep_ == 7 && value1_ < apdat_.GetEffectMaxFrame(19) * 2)
								{
									apdat_.DrawEffect(g, 148, 154, 19, value1_ / 2, 0, false, 0);
								}
								if (2 < value1_ / 2 || processStep_ == 8)
								{
									apdat_.resCom_.DrawSeb(g, 121f, 146f, 44, 2, 0, 0, 0);
									apdat_.DrawNumImage(g, 48, (long)getGoldNum_, 139, 150);
									apdat_.resCom_.DrawSeb(g, 148f, 148f, 12, 0, 0, 0, 0);
								}
							}
						}
					}
				}
			}
			// In step 8 the prompt sprite blinks, on for 8 frames and off for 8.
			if (processStep_ == 8 && frame_ / 8 % 2 == 0)
			{
				apdat_.resCom_.DrawSeb(g, 201f, 172f, 19, 3, 0, 0, 0);
			}
		}

		/// <summary>
		/// Groups chip indices into three lists by menuTypeID_, which must be 0 to 2. Null entries
		/// and chips with find_ 1 are skipped. The chip with removeChip_ 0 is not listed but
		/// remembered in num2 for the action entries; if several match, the last one wins.
		/// </summary>
		private void InitBuild()
		{
			int num = 0;
			try
			{
				Vector vector = new Vector();
				Vector[] array = new Vector[3];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = new Vector();
				}
				int num2 = -1;
				for (int j = 0; j < apdat_.chipModel_.Length; j++)
				{
					ChipModel chipModel = apdat_.chipModel_[j];
					if (chipModel == null)
					{
						continue;
					}
					if (chipModel.removeChip_ == 0)
					{
						num2 = j;
					}
					else if (chipModel.find_ != 1)
					{
						array[(int)chipModel.menuTypeID_].AddElement(new JInteger(j));
					}
				}
				// Bubble sort by ascending sortID_. The strict comparison keeps equal sortIDs in
				// their original order.
				for (int k = 0; k < array.Length; k++)
				{
					vector = array[k];
					for (int l = 0; l < vector.Size() - 1; l++)
					{
						for (int m = vector.Size() - 1; m > l; m--)
						{
							if (apdat_.chipModel_[((JInteger)vector.ElementAt(m - 1)).IntValue()].sortID_ > apdat_.chipModel_[((JInteger)vector.ElementAt(m)).IntValue()].sortID_)
							{
								object obj = vector.ElementAt(m);
								vector.SetElementAt(vector.ElementAt(m - 1), m);
								vector.SetElementAt(obj, m - 1);
							}
						}
					}
				}
				// Category 0 reserves two leading slots when survival 13 exists, otherwise one.
				bool flag = apdat_.player_.GetSurvival(13) != null;
				buildList_ = new int[3][][];
				for (int n = 0; n < array.Length; n++)
				{
					int num3 = 0;
					if (n == 0)
					{
						if (flag)
						{
							num3 = 2;
						}
						else
						{
							num3 = 1;
						}
					}
					// Each entry is {num_, chip index}. The reserved leading slots stay null until
					// they are filled below.
					buildList_[n] = new int[array[n].Size() + num3][];
					for (int num4 = 0; num4 < array[n].Size(); num4++)
					{
						int index = ((JInteger)array[n].ElementAt(num4)).IntValue();
						buildList_[n][num4 + num3] = new int[]
						{
							apdat_.chipModel_[index].num_,
							index
						};
					}
				}
				// With the flag, the layout [null, null, A, B, C...] becomes [A, -1, B, -2, C...].
				// This puts the destroy and replace actions in the second column of the first two
				// rows, and needs at least two chips in category 0. Without the flag, [null, A,
				// B...] becomes [A, -1, B...].
				if (flag)
				{
					buildList_[0][0] = buildList_[0][2];
					buildList_[0][1] = new int[]
					{
						-1,
						num2
					};
					buildList_[0][2] = buildList_[0][3];
					buildList_[0][3] = new int[]
					{
						-2,
						num2
					};
				}
				else
				{
					buildList_[0][0] = buildList_[0][1];
					buildList_[0][1] = new int[]
					{
						-1,
						num2
					};
				}
				// num only marks progress for the error log; the caught exception is logged and
				// rethrown.
				num = 5;
				buildCategory_ = 0;
			}
			catch (System.Exception ex)
			{
				Log.Info(ex);
				Log.Info("err=" + num, null);
				throw ex;
			}
		}

		private bool ProBuild()
		{
			// All forms are redrawn every call. Input is ignored until frame_ reaches 3.
			formMan_.DrawAllForms();
			int num = 3;
			if (frame_ >= num)
			{
				// num2 is the highest selectable index of a two-column grid. It is at least 5 and
				// forced odd so the last row has both columns. A length of 9 gives 8, raised to 9,
				// so select_ can pass the list end; confirming checks that.
				int num2 = 5;
				if (buildList_[buildCategory_].Length - 1 > num2)
				{
					num2 = buildList_[buildCategory_].Length - 1;
				}
				if (num2 % 2 == 0)
				{
					num2++;
				}
				int num3 = 0;
				// Moves back one row. From the first row it wraps to the last row but keeps the
				// column. With num2 7, select_ 1 wraps to 7 and select_ 0 wraps to 6.
				if (canvas_.CheckKeyRepeat(131072))
				{
					if (select_ - 2 >= 0)
					{
						select_ -= 2;
					}
					else
					{
						int num4 = select_ % 2;
						select_ = num2;
						if (select_ % 2 != num4)
						{
							select_ = AppData.ClampMin(select_ - 1, 0);
						}
					}
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					if (select_ + 2 <= num2)
					{
						select_ += 2;
					}
					else
					{
						int num4 = select_ % 2;
						select_ = 0;
						if (select_ % 2 != num4)
						{
							select_ = AppData.ClampMax(select_ + 1, num2);
						}
					}
				}
				// Inside a row this changes column. Pushing past the outer column sets num3
				// instead, which switches category.
				if (canvas_.CheckKeyRepeat(65536))
				{
					if (select_ % 2 == 1)
					{
						select_--;
					}
					else
					{
						num3 = -1;
					}
				}
				if (canvas_.CheckKeyRepeat(262144))
				{
					if (select_ % 2 == 0)
					{
						select_++;
					}
					else
					{
						num3 = 1;
					}
				}
				if (num3 != 0)
				{
					// The +3 keeps the modulo non-negative so the category cycles 0 to 2. Moving
					// to the previous category lands on its second column.
					buildCategory_ = (buildCategory_ + num3 + 3) % 3;
					scrollValue_ = 0;
					select_ = 0;
					if (num3 == -1)
					{
						select_++;
					}
				}
				// Keeps the selected row inside a 3-row window. For example, select_ 8 is row 4,
				// which moves scrollValue_ from 0 to 2.
				int num5 = 3;
				int num6 = select_ / 2;
				if (num6 >= scrollValue_ + num5)
				{
					scrollValue_ = num6 - (num5 - 1);
				}
				if (num6 < scrollValue_)
				{
					scrollValue_ = num6;
				}
				if (canvas_.CheckKeyPulse(1048576) && select_ < buildList_[buildCategory_].Length)
				{
					int[] array = buildList_[buildCategory_][select_];
					if (array[0] == -1)
					{
						if (apdat_.frmGame_.DestructMode(array[1]))
						{
							return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
						}
					}
					else
					{
						if (array[0] == -2)
						{
							// Replacing has a fixed cost of 20 wood points, checked before
							// ReplaceMode.
							if (apdat_.player_.GetResearchPoint(Player.POINT.WOOD) < 20)
							{
								return Push(CreatePointCheckDialog(Player.POINT.WOOD));
							}
							apdat_.frmGame_.ReplaceMode(array[1]);
							return formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
						}
						ChipModel chipModel = apdat_.chipModel_[array[1]];
						// When points are short, a check dialog is pushed, and an exchange dialog
						// for the shortfall is pushed when one is returned. The menu stays open.
						if (apdat_.player_.GetResearchPoint(Player.POINT.WOOD) < chipModel.buildCost_)
						{
							Push(CreatePointCheckDialog(Player.POINT.WOOD));
							dialogExchangeMoney_ = GetDialogExchangeMoney(chipModel.buildCost_ - apdat_.player_.GetResearchPoint(Player.POINT.WOOD), Player.POINT.WOOD);
							if (dialogExchangeMoney_ != null)
							{
								Push(dialogExchangeMoney_);
							}
							return true;
						}
						// If BuildMode fails, control falls through to the soft-label checks. On
						// success, certain original chip types fire a mapped event and the chip's
						// explanation becomes the only popup.
						if (apdat_.frmGame_.BuildMode(array[1]))
						{
							apdat_.frmGame_.buildEffectWait_ = 0;
							formMan_.ChangeCurrentForm(apdat_.frmGame_, false);
							int originalType = chipModel.GetOriginalType();
							int num7 = -1;
							if (originalType == 1)
							{
								num7 = 120;
							}
							if (originalType == 8)
							{
								num7 = 121;
							}
							if (originalType == 26)
							{
								num7 = 122;
							}
							if (originalType == 0)
							{
								num7 = 123;
							}
							if (originalType == 25)
							{
								num7 = 124;
							}
							if (originalType == 9)
							{
								num7 = 129;
							}
							if (num7 != -1)
							{
								apdat_.eventList_[num7].ExeEvent();
							}
							apdat_.RemoveAllPopup();
							apdat_.AddPopup(chipModel.explain_);
							return true;
						}
					}
				}
			}
			// Soft label 3 closes the menu. Soft label 14 opens chip info through a temporary
			// MapChip, but only for real chips, since action entries have a negative first value.
			if (apdat_.IsPushSoftLabel(3))
			{
				return Pop();
			}
			if (apdat_.IsPushSoftLabel(14) && select_ < buildList_[buildCategory_].Length)
			{
				int[] array2 = buildList_[buildCategory_][select_];
				if (0 <= array2[0])
				{
					ChipModel cm = apdat_.chipModel_[array2[1]];
					MapChip mapChip = new MapChip(null, -1, -1);
					mapChip._initParam(true, cm.id_, 1);
					return Push(CreateChipInfo(mapChip));
				}
			}
			return true;
		}
	}
}
