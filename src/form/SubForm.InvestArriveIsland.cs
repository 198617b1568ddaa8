/*
 * Draws and steps three SubForm screens: an island information window with its investment menu, an
 * investment cash-transport event, and an island-arrival banner. The fields processStep_ and
 * tmpStep_ act as coarse and fine phase numbers, and value1_ to value4_, frame_ and ary1_ carry
 * animation state from the Pro* update methods to the matching Draw* methods. Each Pro* method
 * runs once per frame, returns true to keep the form open and returns Pop() to close it. In the
 * island flags, a value of zero means the condition holds, and the flags are tested in a fixed
 * priority order. InitArriveIslnad loads resEvent_, which the arrival banner draws from.
 */
using data;
using game;
using main;
using surface;
using kairo.unity.graph;
using kairo.unity.io;
using kairo.unity.ui;
using kairo.unity.util;

namespace form {
	public partial class SubForm : MyFormBase, java.lang.JRunnable {
		/// <summary>
		/// Uses a 223x174 window. processStep_ 0 and 1 share the main layout, and step 1 then dims
		/// it and draws the investment menu on top. Step 2 draws the cash-transport departure scene
		/// instead.
		/// </summary>
		private void DrawIslandInfo(Graphics g) {
			int w = 223;
			int h = 174;
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "島の情報", true);
			
			Island island = wChip_.GetIsland();
			// Zero flags are tested in priority order: pirate ship, colosseum, home island,
			// uninhabited. An island with several zero flags shows only the first match. The
			// caption chain below uses the same order.
			if (island.pirateShipFlag_ == 0) {
				apdat_.resGame_.DrawSeb(g, 19, 39, 53);
			} else if (island.colosseumFlag_ == 0) {
				apdat_.resGame_.DrawSeb(g, 19, 39, 52);
			} else if (island.homeIsland_ == 0) {
				apdat_.resGame_.DrawSeb(g, 8, 23, 21, 0);
			} else if (island.noHuman_ == 0) {
				apdat_.resGame_.DrawSeb(g, 19, 39, 24);
			} else {
				apdat_.resWindowItem_.DrawSeb(g, 8, 24, 19);
			}
			
			// 島の名前
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(island.GetName(), 38, 25);
			
			// 開拓度
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString("開拓", 162, 26, 4);
			island.DrawClearAreaRatio(g, 164, 26);
			
			
			apdat_.DrawBox(g, 9, 41, 204, 109);
			
			if (processStep_ == 0 || processStep_ == 1) {
				g.SetColor(181, 126, 34);
				g.DrawRect(14, 44, 76, 53);
				g.SetColor(242, 227, 205);
				g.DrawRect(15, 45, 74, 51);
				// The clip keeps the gradient, island group and guests inside the 73x50 inner
				// frame until ClearClip.
				g.SetClip(16, 46, 73, 50);
				
				FillRect(g, 16, 46, 73, 50, new int[]{172, 207, 207}, new int[]{132, 161, 177}, 4);
				
				if (island.pirateShipFlag_ != 0) {
					apdat_.worldMap_.DrawIslandGroup(g, wChip_, 47, 66);
				} else {
					apdat_.worldMap_.DrawIslandGroup(g, wChip_, 43, 70);
				}
				
				if (island.homeIsland_ == 0) {
					// PLAYER
				} else {
					if (island.noHuman_ != 0) {
						// 住んでいる
						java.util.Vector ary = island.GetGuest();
						for (int i = 0; i < ary.Size(); i++) {
							// Guests are laid out centred on 52, spaced
							// 15 apart, with a 7 pixel nudge when half the guest
							// count is even.
							int x = (52 - ary.Size() / 2 * 15
								+ i * 15 + (ary.Size() / 2 % 2 == 0 ? 7 : 0));
							// With three guests, 3/2 is 1, which is odd, so there is no nudge and
							// x is 37, 52, 67. With four guests, 4/2 is 2, which is even, so 7 is
							// added and x is 29, 44, 59, 74.
							int y = 95;
							Character ch = (Character)ary.ElementAt(i);
							// A guest whose find_ is nonzero is drawn as sprite 32 instead of the
							// character.
							if (ch.find_ == 0) {
								ch.Draw(g, x, y, 2, 0);
							} else {
								apdat_.resGame_.DrawSeb(g, x, y, 32);
							}
						}
					}
				}
				g.ClearClip();
				
				
				
				
				// 小窓
				DrawExBox(g, 92, 44, 115, 54);
				// Achievement shown as a percentage of achieveMax_, scaled by 100;
				// integer division truncates, and achieveMax_ of zero would throw.
				int rate = island.achieveNow_ * 100 / island.achieveMax_;
				// pos of -16 lifts the achievement row to leave room for the investment total.
				// This happens only when both noHuman_ and homeIsland_ are nonzero.
				int pos = 0;
				bool flag = false;
				if (island.noHuman_ == 0 || island.homeIsland_ == 0) {
				} else {
					flag = true;
					pos = -16;
				}
				
				g.SetColor(134, 92, 72);
				TextLayout.Draw(g, "達成", 95, 66 + pos, 32, 12,
					Graphics.GetColorOfRGB(134, 92, 72), 6, 34);
				
				// 達成数
				apdat_.DrawMater(g, 58, 130, 67 + pos, rate);
				// For example, achieveNow_ 3 and achieveMax_ 8 give 300/8 = 37 percent.
				apdat_.DrawNumImage(g, 41, rate, 195, 67 + pos, 0, 4);
				apdat_.resCom_.DrawSeb(g, 196, 67 + pos, 41, 11); // %
				
				// 投資金の合計
				if (flag) {
					g.SetColor(134, 92, 72);
					TextLayout.Draw(g, "投資", 95, 67, 32, 12,
						Graphics.GetColorOfRGB(134, 92, 72), 6, 34);
					
					apdat_.DrawCommaNum(g, 49, island.GetTotalInvestMoney(), 182, 84);
					apdat_.resCom_.DrawSeb(g, 184, 83, 49, 12);
				}
				
				DrawExBox(g, 14, 100, 193, 46);
				g.SetColor(134, 92, 72);
				if (island.pirateShipFlag_ == 0) {
					g.DrawString("謎の帆船が出没しています", w / 2, 117, 2);
				} else if (island.colosseumFlag_ == 0) {
					g.DrawString("謎の島が出現しました", w / 2, 117, 2);
				} else if (island.homeIsland_ == 0) {
					g.DrawString("あなたの島", w / 2, 117, 2);
				} else if (island.noHuman_ == 0) {
					g.DrawString("人が住んでいない", w / 2, 109, 2);
					g.DrawString("無人の島", w / 2, 127, 2);
				} else {
					java.util.Vector ary = island.GetOpenInvest();
					if (0 < ary.Size()) {
						// 投資が開いている
						g.SetColor(134, 92, 72);
						for (int i = 0; i < ary.Size(); i++) {
							// The first entry of each open-investment element is the investment
							// id. The ids fill two columns 95 pixels apart and rows 19 pixels
							// apart, so id 3 lands at x 115, y 127.
							int id = ((int[])ary.ElementAt(i))[0];
							int x = 20 + id % 2 * 95;
							int y = 108 + id / 2 * 19;
							int step = island.investEnventStep_[id];
							g.DrawString(Island.investNames_[id], x, y);
							// One pip is drawn per level in investEnvent_[id]. Frame 1 (filled) is
							// used for levels below the current investEnventStep_.
							for (int j = 0; j < island.investEnvent_[id].Length; j++) {
								apdat_.resWindowItem_.DrawSeb(g, x + 29 + j * 11, y + 1, 17,
									j < step ? 1 : 0);
							}
							if (island.IsInvestMax(id)) {
								apdat_.resCom_.DrawSeb(g, x + 45, y + 8, 17);
							}
						}
					} else {
						g.DrawString("未開の島", w / 2, 109, 2);
						g.DrawString("誰か住んでいるかも…", w / 2, 127, 2);
					}
				}
				
				// 探検する
				Map map = apdat_.player_.GetSearchMap();
				string str = "探検する";
				bool ableInte = true;
				if (map != null && map.id_ == island.id_) {
					str = "様子を見る";
				} else if (apdat_.player_.searchIslandIndex_ == island.id_ ||
						(apdat_.player_.state_ != 0 &&
						apdat_.player_.searchIslandIndex_ != apdat_.player_.GetHomeIsland().id_)) {
					str = "移動中";
					ableInte = false;
				}
				// The command chain checks the home island first and has no separate pirate case,
				// so its order differs from the icon and caption chains.
				if (island.homeIsland_ == 0) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					DrawCommand(g, "様子を見る", w / 2, 155, 2, true, true, Click());
				} else if (island.colosseumFlag_ == 0) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					// The colosseum's explore button is built by hand: label, sprite, cost 2, and
					// an animated cursor. The background fill is padded 4 pixels per side. The
					// touch area (id 4) reaches 16 pixels left and right and 8 pixels above and
					// below the fill's edges.
					if ("探検する".Equals(str)) {
						int char_width = g.GetFont().StringWidth("探検する");
						int width = char_width + 2 + 16 + 2 + 10;
						int offset = 4;
						int offset_x = w / 2 - width / 2;
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(offset_x - offset, 154, width + offset * 2,
							g.GetFont().GetHeight() + 2);
						
						GameView.AddTouch(g, 4, offset_x - offset * 4, 154 - offset * 2,
							width + offset * 8, g.GetFont().GetHeight() + 2 + offset * 4);
						
						g.SetColor(AppData.COLOR_FONT_BLACK);
						g.DrawString("探検する", offset_x, 155);
						offset_x += char_width + 1;
						
						apdat_.resCom_.DrawSeb(g, offset_x, 153, 44, 2);
						offset_x += 17;
						
						// These are the same two number styles used for investment prices below,
						// where 45 marks a shortfall. Here 45 is chosen when the player has fewer
						// than 2 gold research points.
						int type = (apdat_.player_.GetResearchPoint(Player.POINT.GOLD) >= 2) ? 49 : 45;
						apdat_.DrawNumImage(g, type, 2, offset_x, 156);
						offset_x += 12;
						
						// The cursor frame wraps the sprite's current frame into its frame count.
						apdat_.resCom_.DrawSeb(g, offset_x + offset + 7, 161, 5, apdat_.resCom_.seb[5].GetCurFrame() % apdat_.resCom_.seb[5].GetMaxFrame());
					} else {
						DrawCommand(g, str, w / 2, 155, 2, ableInte,
							ableInte, Click());
					}
				} else if (island.noHuman_ == 0) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					DrawCommand(g, str, w / 2, 155, 2, ableInte,
						ableInte, Click());
				} else if (island.CheckInvest()) {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					DrawCommand(g, "投資する", 46, 155, value1_ == 0, value1_ == 0 && processStep_ == 0, processStep_ == 0 ? Drug(786432) : null);
					// If the search target is neither this island nor the home island, the label
					// is drawn grey and registers no command.
					if (apdat_.player_.searchIslandIndex_ != island.id_ && apdat_.player_.searchIslandIndex_ != apdat_.player_.GetHomeIsland().id_) {
						g.SetColor(128, 128, 128);
						g.DrawString(str, 132, 155);
					} else {
						DrawCommand(g, str, 132, 155, value1_ == 1 && ableInte, (value1_ == 1) && processStep_ == 0 && ableInte, processStep_ == 0 ? Drug(786433) : null);
					}
				} else {
					g.SetColor(AppData.COLOR_FONT_BLACK);
					DrawCommand(g, str, w / 2, 155, 2, ableInte,
						ableInte, Click());
				}
				
				// A 146-pixel-wide menu grows 15 pixels per open investment, so three investments
				// give a height of 98. If none are open, the method returns after the dim layer
				// and no menu is drawn.
				if (processStep_ == 1) {
					if (apdat_.CheckQuality()) {
						g.SetRenderMode(1, 128, 127);
						g.SetColor(0, 0, 0);
						g.FillRect(0, 0, w, h);
						g.SetRenderMode();
					}
					
					// 投資
					java.util.Vector ary = island.GetOpenInvest();
					if (ary.Size() <= 0) {
						return;
					}
					
					int mw = 146;
					int mh = 53 + ary.Size() * 15;
					// All later coordinates in this step are relative to the centred menu. The
					// origin is not reset before the method returns.
					g.SetOrigin((SCREEN_WIDTH - mw) / 2, (SCREEN_HEIGHT - mh) / 2 + WINDOW_OFFSET_Y);
					
					// 小窓
					apdat_.DrawMiniWindow(g, 0, 0, mw, mh);
					
					// 現在
					g.SetColor(AppData.COLOR_FONT_BLUE);
					g.DrawString("現在", 31, 7);
					
					// 現在値
					int mx = 61;
					int my = 7;
					
					// value2_ is the menu cursor and must index an existing element of ary.
					int id = ((int[])ary.ElementAt(value2_))[0];
					int step = island.investEnventStep_[id];
					// mx + 29 - 29 is just mx, so the pips start at the menu's current-value
					// column.
					for (int i = 0; i < island.investEnvent_[id].Length; i++) {
						apdat_.resWindowItem_.DrawSeb(g, mx + 29 - 29 + i * 11, my + 1, 17,
							i < step ? 1 : 0);
					}
					
					apdat_.DrawBox(g, 11, 23, mw - 19, 7 + ary.Size() * 15);
					for (int i = 0; i < ary.Size(); i++) {
						int ry = i * 15 + 1;
						if (i == value2_) {
							// 選択カーソル
							g.SetColor(AppData.COLOR_COMMAND_BG);
							g.FillRect(16, 25 + ry, mw - 29, 15);
							apdat_.resCom_.DrawSeb(g, 139, 31 + ry + 2, 5);
						}
						
						// 851968 has its low 16 bits clear, so OR-ing in i gives each row its own
						// touch code that carries the row index.
						GameView.AddTouch(g, 3, 16, 25 + ry, mw - 29, 15, 851968 | i);
						
						bool lack = false;
						bool flag2 = false;
						id = ((int[])ary.ElementAt(i))[0];
						// A maxed investment shows marker sprite 17 instead of a price. Otherwise
						// the price is entry 0 of the next level, investEnvent_[id][step][0]. If
						// the player's money is below it, the name turns red and the price uses
						// style 45.
						if (island.IsInvestMax(id)) {
							flag2 = true;
						} else if (apdat_.player_.GetMoney() <
								island.investEnvent_[id][island.investEnventStep_[id]][0]) {
							lack = true;
						}
						
						if (lack) {
							g.SetColor(255, 0, 0);
						} else {
							g.SetColor(AppData.COLOR_FONT_BLACK);
						}
						g.DrawString(Island.investNames_[id], 18, 27 + ry);
						apdat_.resCom_.DrawSeb(g, 54, 36 + ry + 3, 33, 0);
						if (flag2) {
							apdat_.resCom_.DrawSeb(g, 104, 28 + ry, 17);
						} else {
							int type = lack ? 45 : 49;
							apdat_.DrawCommaNum(g, type, island.investEnvent_[id][island.investEnventStep_[id]][0], 120, 28 + ry, 4);
							apdat_.resCom_.DrawSeb(g, 122, 28 + ry, type, 17);
						}
						
						if (i == value2_) {
							g.SetColor(AppData.COLOR_FONT_BLUE);
							g.DrawString(Island.investExplain_[id], mw / 2, 35 + ary.Size() * 15, 2);
						}
					}
				}
			} else if (processStep_ == 2) {
				resEvent_.DrawSeb(g, 21, 45, 0);
				g.SetClip(21, 45, 180, 80);
				if (tmpStep_ == 0) {
					apdat_.resGame_.DrawSeb(g, 84, 50, 39);
					DrawHeli(g, w / 2, 110, 0, 0);
					
					apdat_.resGame_.DrawSeb(g, 130, 114, 40);
					
					apdat_.DrawBalloon(g, 20, 130, 92 + value3_ / 4 % 2);
				} else {
					DrawHeli(g, w / 2 + selectX_ / 4096, 110, value4_, frame_);
					apdat_.resGame_.DrawSeb(g, 84, 50, 39);
				}
				g.ClearClip();
				
				g.SetColor(AppData.COLOR_FONT_BLUE);
				g.DrawString("現金輸送団が出発しました。", w / 2, 131, 2);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				DrawCommand(g, "了解", w / 2, 155, 2, tmpStep_ == 3,
					tmpStep_ == 3, Click());
			}
		}
		
		private void InitInvestIsland() {
			SetEvent(2);
		}
		
		/// <summary>
		/// Closes immediately when heliGoIsland_ is -1. Key 1048576, read as cancel, shortens each
		/// timed phase.
		/// </summary>
		private bool ProInvestIsland() {
			if (apdat_.player_.heliGoIsland_ == -1) {
				return Pop();
			}
			
			if (processStep_ == 0) {
				bool cancel = canvas_.CheckKeyState(1048576);
				
				// value2_ counts up to 50 while value1_ eases from 80 to 0. DrawInvestIsland uses
				// value1_ as the helicopter's lift. Cancel sets value2_ to 51 to jump to the end.
				if (tmpStep_ == 0) {
					frame_ = (frame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame();
					value2_ ++;
					if (cancel) {
						value2_ = 51;
					}
					if (value2_ <= 50) {
						value1_ = Graph.Easing(80, 0, 50, value2_, 80);
					} else {
						value1_ = 0;
						tmpStep_ = 1;
					}
				} else if (tmpStep_ == 1) {
					value1_ ++;
					if (cancel) {
						value1_ = 51;
					}
					if (value1_ <= 50) {
						// The animation slows as value1_ grows: the frame advances every inte
						// ticks. For example, value1_ 5 gives every tick, 25 gives every 3rd tick,
						// and 45 gives every 5th tick.
						int inte = value1_ / 10 + 1;
						if (value1_ % inte == 0) {
							frame_ = (frame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame();
						}
					} else {
						// Three money bags are queued with start delays of 0, 1 and 2 times
						// 20 frames, each 5 pixels higher than the last.
						ary1_ = new java.util.Vector();
						// Each bag is {x, y, state, time}. The bag with time 40 waits 41 ticks
						// before it moves, because it leaves state 0 only once time drops below
						// zero.
						for (int i = 0; i < 3; i++) {
							int x = 105;
							int y = 96 - i * 5;
							int state = 0;
							int time = 20 * i;
							ary1_.AddElement(new int[]{x, y, state, time});
						}
						// value1_ of 20 becomes the countdown in processStep_ 1 before any bag
						// moves.
						value1_ = 20;
						frame_ = 0;
						value2_ = 0;
						tmpStep_ = 0;
						processStep_ = 1;
					}
				}
			} else if (processStep_ == 1) {
				bool cancel = canvas_.CheckKeyState(1048576);
				if (tmpStep_ == 0) {
					value1_ --;
					if (cancel) {
						value1_ = -1;
					}
					if (value1_ > 0) {
						return true;
					}
					value1_ = 0;
					
					// Index 1 holds the bag's y, so the increment drops the bag one pixel as it
					// lands. State 0 waits out its time, then state 1 lasts 10 ticks, then state 2
					// counts as done.
					int offset_id = 1;
					int offset_state = 2;
					int offset_time = 3;
					int ary_size = ary1_.Size();
					int check = 0;
					for (int i = 0; i < ary_size; i++) {
						int[] value = (int[])ary1_.ElementAt(i);
						
						if (value[offset_state] == 0) {
							value[offset_time] --;
							// While cancel is reported, only the first unfinished bag advances one
							// state, and the method returns at once.
							if (value[offset_time] < 0 || cancel) {
								value[offset_time] = 10;
								value[offset_state] = 1;
								if (cancel) {
									return true;
								}
							}
						} else if (value[offset_state] == 1) {
							value[offset_time] --;
							if (value[offset_time] < 0 || cancel) {
								value[offset_id] ++;
								value[offset_state] = 2;
								if (cancel) {
									return true;
								}
							}
						} else {
							check ++;
						}
					}
					// When every bag is in state 2, tmpStep_ 1 begins.
					if (ary1_.Size() <= check) {
						tmpStep_ = 1;
						value1_ = 0;
						frame_ = 0;
					}
				} else if (tmpStep_ == 1) {
					// frame_ wraps at twice effect 19's frame count, and the draw uses frame_/2,
					// so the effect plays at half speed. The phase ends when frame_ wraps to zero.
					frame_ = (frame_ + 1) % (apdat_.GetEffectMaxFrame(19) * 2);
					if (frame_ == 0 || cancel) {
						tmpStep_ = 2;
						frame_ = 0;
					}
				} else if (tmpStep_ == 2) {
					frame_ ++;
					if (20 < frame_ || cancel) {
						frame_ = 0;
						tmpStep_ = 3;
					}
				} else if (tmpStep_ == 3) {
					frame_ ++;
					if (30 < frame_ || cancel) {
						frame_ = 0;
						tmpStep_ = 4;
					}
				} else if (tmpStep_ == 4) {
					// On confirmation, heliGoIsland_ and heliInvestType_ are read to raise the
					// investment level before ReturnInvestHeli is called.
					if (canvas_.CheckKeyPulse(1048576)) {
						apdat_.islandList_[apdat_.player_.heliGoIsland_].AddLvInvest(apdat_.player_.heliInvestType_);
						apdat_.player_.ReturnInvestHeli();
						return Pop();
					}
				}
			}
			return true;
		}
		
		/// <summary>
		/// Uses a 218x179 event window for the island named by heliGoIsland_. The island's client
		/// is drawn only when eventClientID_ is not -1.
		/// </summary>
		private void DrawInvestIsland(Graphics g) {
			int w = 218;
			int h = 179;
			
			apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "イベント", true);
			apdat_.DrawBox(g, 10, 26, w - 20, h - 35);
			
			resEvent_.DrawSeb(g, 19, 34, 0);
			apdat_.resWindowItem_.DrawSeb(g, 72, 35, 0);
			
			Island island = apdat_.islandList_[apdat_.player_.heliGoIsland_];
			if (island.eventClientID_ != -1) {
				apdat_.clientList_[island.eventClientID_].Draw(g, 131, 105);
			}
			
			g.SetClip(19, 34, 180, 80);
			
			if (processStep_ == 0) {
				if (tmpStep_ == 0) {
					DrawHeli(g, 85, 102, value1_, frame_);
				} else {
					DrawHeli(g, 85, 102, 0, frame_);
				}
			} else if (processStep_ == 1) {
				DrawHeli(g, 85, 102, 0, 0);
				apdat_.resGame_.DrawSeb(g, 96, 105, 41);
				
				bool env = false;
				int offset_x = 0;
				int offset_y = 1;
				int offset_state = 2;
				// Bags still in state 0 stay hidden. env records whether any bag is visible, and
				// balloon 82 appears only then.
				for (int i = 0; i < ary1_.Size(); i++) {
					int[] value = (int[])ary1_.ElementAt(i);
					
					if (value[offset_state] == 0) {
						continue;
					}
					env = true;
					apdat_.resCom_.DrawSeb(g, value[offset_x], value[offset_y], 69);
				}
				
				if (tmpStep_ == 0 && env) {
					apdat_.DrawBalloon(g, 21, 93, 82);
				} else if (tmpStep_ == 1) {
					apdat_.DrawEffect(g, 111, 84, 19, frame_ / 2);
				} else if (tmpStep_ == 2) {
					apdat_.DrawBalloon(g, 22, 131, 82);
				}
				
				g.ClearClip();
				
				if (tmpStep_ < 3) {
					g.SetColor(AppData.COLOR_FONT_BLUE);
					g.DrawString(Language.LT("<0>への", island.GetName()), w / 2, 127, 2);
					g.DrawString("投資金が到着したようです。", w / 2, 143, 2);
				} else {
					// At tmpStep_ 3 the pip count blinks between the current level and the next
					// one every 10 frames. At tmpStep_ 4 it shows the next level, and the max
					// marker appears once step reaches the level count.
					int type = apdat_.player_.heliInvestType_;
					int step = island.investEnventStep_[type];
					if (tmpStep_ == 3) {
						step += frame_ / 10 % 2;
					} else if (tmpStep_ == 4) {
						step ++;
					}
					
					g.SetColor(AppData.COLOR_FONT_BLUE);
					g.DrawString(Island.investNames_[type], 32, 126);
					apdat_.resCom_.DrawSeb(g, 66, 138, 33, 0);
					for (int i = 0; i < island.investEnvent_[type].Length; i++) {
						apdat_.resWindowItem_.DrawSeb(g, 86 + i * 11, 127, 17,
							i < step ? 1 : 0);
					}
					if (island.investEnvent_[type].Length <= step) {
						apdat_.resCom_.DrawSeb(g, 159, 128, 17);
					}
					
					if (tmpStep_ == 4) {
						g.SetColor(AppData.COLOR_FONT_BLUE);
						string str = "";
						// Only types 0 to 3 have a message. Any other type draws an empty string.
						if (type == 0) {
							str = "島への観光客が増えそうです";
						} else if (type == 1) {
							str = "島の流通が良くなりました";
						} else if (type == 2) {
							str = "お店を巡る数が増えそうです";
						} else if (type == 3) {
							str = "移動手段が向上しました";
						}				
						g.DrawString(str, w / 2, 146, 2);
					}
				}
			}
			
			g.ClearClip();
			
			g.SetColor(255, 204, 217);
			g.DrawRect(47, 39, 128, 20);
			g.SetColor(252, 255, 213);
			g.FillRect(48, 40, 127, 19);
			
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(island.GetName(), w / 2, 44, 2);
			
			GameView.AddTouch(4);
		}
		
		/// <summary>
		/// Draws sprite 37's parts for the given frame and skips any part with a negative image
		/// index. Entries 6 and 7 offset each part from x and y, and entries 2 to 5 pass straight
		/// to DrawImage. Only part 1 is raised by h.
		/// </summary>
		private void DrawHeli(Graphics g, int x, int y, int h, int frame) {
			int[][] cut = apdat_.resGame_.seb[37].GetSprites(frame);
			kairo.unity.ui.Image[] img = apdat_.resGame_.img;
			for (int i = 0; i < cut.Length; i++)  {
				int[] value = cut[i];
				if (value[1] < 0) {
					continue;
				}
				int ty = 0;
				if (i == 1) {
					ty = -h;
				}
				g.DrawImage(img[value[1]], value[6] + x, value[7] + y + ty, value[2], value[3], value[4], value[5]);
			}
		}
		
		
		/// <summary>
		/// value4_ is 0 when arriving by sea and 1 otherwise. The arrival draw uses it to choose
		/// between a walking figure and a helicopter.
		/// </summary>
		public static SubForm CreateArriveIsland(Island island, bool arriveSea) {
			return new SubForm(TYPE_ARRIVE_ISLAND) {
				island_ = island,
				value4_ = arriveSea ? 0 : 1
			};
		}
		
		private void InitArriveIslnad() {
			// Disposes any earlier resource set before the field is replaced.
			if (resEvent_ != null) {
				resEvent_.Dispose();
			}
			string id1 = 12.ToString();
			string id2 = 1.ToString();
			id1 = StringUtil.FormatString(id1, 2, '0');
			id2 = StringUtil.FormatString(id2, 2, '0');
			resEvent_ = new ResourceManager("img" + id1 + ".inf", "seb" + id2 + ".inf",
				null, null, null, null, null);
			resEvent_.Load(RecordStore.ReadRecord(1, 20), 3);
		}
		
		private bool ProArriveIslnad() {
			formMan_.DrawAllForms();
			// Taking the modulo wraps frame_ to 0 when it reaches int.MaxValue, so it never
			// overflows to a negative value.
			frame_ = (frame_ + 1) % int.MaxValue;
			if (processStep_ == 0) {
				// value1_ is capped at 10 and value2_ at 40. This keeps the draw's easing calls
				// inside their time range.
				value1_ ++;
				// Step 0 fades in over 10 frames, step 1 opens the band over 40 frames and sets
				// the jingle, step 2 waits 20 frames, and step 3 waits for
				// confirmation.
				if (10 <= value1_) {
					value1_ = 10;
					processStep_ = 1;
				}
			} else if (processStep_ == 1) {
				value2_ ++;
				if (40 < value2_) {
					jingle_ = 16;
					value2_ = 40;
					processStep_ = 2;
				}
			} else if (processStep_ == 2) {
				value3_ ++;
				if (20 < value3_) {
					processStep_ = 3;
				}
			} else if (processStep_ == 3) {
				if (canvas_.CheckKeyPulse(1048576)) {
					return Pop();
				}
			}
			
			return true;
		}
		
		private void DrawArriveIslnad(Graphics g) {
			GameView.AddTouch(4);
			
			// フェードアウト
			int r = Graph.Easing(0, 128, 10, value1_, 0);
			if (r != 0 && apdat_.CheckQuality()) {
				g.SetRenderMode(1, r, 0xFF - r);
				g.SetColor(0, 0, 0);
				g.FillRect(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
				g.SetRenderMode();
			}
			
			if (processStep_ != 0) {
				int w = view_.GetGameWidth();
				int h = view_.GetGameHeight();
				
				int cx = w / 2;
				int cy = h / 2;
				
				int width = 1;
				int height = 1;
				int time = 40;
				// The band grows from 1x1 to the full width and a height of 66 over 40 frames of
				// value2_, and stays centred on the screen.
				if (value2_ <= time) {
					width = Graph.Easing(1, w, time, value2_, 80);
					height = Graph.Easing(1, 66, time, value2_, 80);
				}
				cx -= width / 2;
				cy -= height / 2;
				g.SetClip(cx, cy, width, height);
				
				g.SetColor(101, 160, 182);
				g.FillRect(cx, cy, width, height);
				// The inner clip trims 3 pixels at the top and bottom only once the band is taller
				// than 7.
				if (1 < height - 6) {
					g.SetClip(cx, cy + 3, width, height - 6);
				}
				
				apdat_.DrawRepeat(g, resEvent_, 0, 0,
					cx, cy + 32 + 2, 0, w);
				
				FillRect(g, 0, cy + 3, w, 52, new int[]{50, 166, 219}, new int[]{182, 245, 255}, 2);
				
				for (int i = 0; i < GameForm.cloudPosRatio_.Length; i++) {
					// The layout is 240 wide and centred in a wider view. With w at 240, a ratio
					// of 50 gives x 0 and a ratio of 100 gives x 240.
					int x = 480 * GameForm.cloudPosRatio_[i] / 100 - 240 + (w - 240) / 2;
					
					int check = 4;
					// Even-numbered clouds step through the wave table every 8 frames, and
					// odd-numbered ones every 4.
					if (i % 2 == 0) {
						check = 8;
					}
					
					resEvent_.DrawSeb(g, x - width / 2, cy + GameForm.waveTable_[frame_ / check % GameForm.waveTable_.Length] / 2 + 10, 0, 0, 1);
				}
				
				// 到着
				if (0 < value3_) {
					string str = Language.LT("<0>に到着!!", island_.GetName());
					int len = 8 + g.GetFont().StringWidth(str) + 8;
					apdat_.DrawBox(g, w / 2 - len / 2, cy + 4, len, 21);
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(str, w / 2, cy + 10 - 1, 2);
				}
				
				// The default island is sprite 24, a pirate ship gives 53, and colosseum gives 52.
				// The colosseum test comes second, so it wins when both flags are zero.
				int id = 24;
				if (island_ != null) {
					if (island_.pirateShipFlag_ == 0) {
						id = 53;
					}
					if (island_.colosseumFlag_ == 0) {
						id = 52;
					}
				}
				// Only sprite 53 bobs up and down.
				int bob = (frame_ / 12 % 2 == 0 && id == 53) ? 1 : 0;
				apdat_.resGame_.DrawSeb(g, w - width / 2, cy + 60 + bob, id);
				
				// Only a sea arrival draws the body sprite beside the island.
				if (value4_ == 0) {
					apdat_.resBody_.DrawSeb(g, w - width / 2 - 30, cy + 60 + frame_ / 12 % 2, 51); // 人
				}
				
				if (id == 53) {
					if (value4_ == 0) {
						apdat_.player_.Draw(g, w - width / 2 - 30,
							cy + 60 + frame_ / 12 % 2 - 2, 50, frame_ % apdat_.resBody_.seb[50].GetMaxFrame());
					} else {
						// ヘリ
						int hx = w - width / 2 - 30 - 40;
						int hy = cy + 60 - 2 + frame_ / 12 % 2;
						// vehicleType_ 3 draws vehicle 7 at the map position. Other types draw
						// vehicle 5's sprite with the player clipped into a 24x20 box above it.
						if (apdat_.player_.human_.vehicleType_ == 3) {
							// カスタム
							apdat_.vehicleList_[7].DrawMap(g, hx, hy - 4, 0, 0, 1);
						} else {
							apdat_.resVehicle_.DrawSeb(g, hx, hy, apdat_.vehicleList_[5].seb_, 0, 1);
							g.SetColor(255, 0, 0);
							g.ClipRect(hx - 12, hy - 28, 24, 20, true);
							apdat_.player_.Draw(g, hx, hy, 1, 0);
							g.PopClip();
						}
					}
				} else {
					apdat_.player_.Draw(g, w - width / 2, cy + 49, 50,
							frame_ % apdat_.resBody_.seb[50].GetMaxFrame());
				}
				
				if (processStep_ == 3) {
					if (id == 53) {
						// When the helicopter is shown, the balloon moves 40 pixels left to stay
						// over it.
						apdat_.DrawBalloon(g, 23, w - width / 2 - 30 + (value4_ == 0 ? 0 : -40), cy + 33 + frame_ / 8 % 2 + 4 + 3);
					} else {
						apdat_.DrawBalloon(g, 23, w - width / 2, cy + 33 + frame_ / 8 % 2);
					}
				}
				
				// This second repeat strip is drawn after the characters, so it overlaps them and
				// bobs every 8 frames.
				apdat_.DrawRepeat(g, resEvent_, 0, 0,
					cx, cy + 32 + 2 + frame_ / 8 % 2 - 4, 2, w);
				
				g.ClearClip();
			}
		}
		
		private void InitItemShop() {
		}
	}
}
