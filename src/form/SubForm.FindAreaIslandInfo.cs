/*
 * Runs two per-frame sub-form sequences on the shared SubForm fields. ProFindArea moves
 * processStep_ through an area-unlock animation. It may fade to another map, then zooms and pans
 * to the area's parent chip, drops in and reveals the area's chips left to right, pops in the
 * area's event objects and a name label, and finally fades back or restores the scale before Pop.
 * DrawFindArea renders the same steps from the fields ProFindArea updates, so both must agree on
 * each processStep_ value and on the int[] slots in ary1_ and ary2_. The island-info part builds a
 * SubForm(46) for a WorldChip, and InitIslandInfo picks the first choice in value1_. ProIslandInfo
 * then runs the departure and investment menu, the investment list and a helicopter animation.
 */
namespace form
{
	using kairo.common.cfg;
	using kairo.unity.form;
	using kairo.unity.graph;
	using kairo.unity.ui;
	using kairo.unity.util;
	using JRunnable = java.lang.JRunnable;
	using Log = kairo.unity.util.Log;
	/// <summary>
	/// サブフォーム
	/// </summary>
	public partial class SubForm : MyFormBase, JRunnable
	{
		#region エリア探索
		/// <summary>
		/// Advances the find-area sequence by one frame and returns false once it has popped
		/// itself. Every step except 7 first checks breakArea_.hide_ and pops at once if the area
		/// is already hidden. Step 7 is exempt because it runs after step 4 has set hide_ to 1.
		/// </summary>
		private bool ProFindArea()
		{
			if (processStep_ != 7)
			{
				if (breakArea_.hide_ == 1)
				{
					Pop();
					return false;
				}
			}
			
			// Indices into the 13-slot int[] built for each chip in ary1_: AA_Y is the drawn y
			// (from GetDrawY() - 200), AA_WAIT the start wait, AA_INITY the start y, A_Y the final
			// GetDrawY(), A_AX GetAX() and A_ALPHA the alpha.
			const int AA_Y = 1;
			const int AA_WAIT = 2;
			// Slot 3 holds the chip's state: 0 waiting, 1 falling, 2 settling, 3 landed, and 4
			// once step 1 completes. Slot 4 (AA_COUNT) is the frame counter for the current state.
			const int AA_STATE = 3;
			const int AA_COUNT = 4;
			const int AA_INITY = 6;
			
			const int A_Y = 8;
			const int A_AX = 10;
			const int A_ALPHA = 12;
			
			formMan_.DrawAllForms();
			
			//Find準備
			if (processStep_ == - 2)
			{
				apdat_.frmGame_.refreshTopBar_ = true;

				fadeFrame_ ++;
				// After 10 fade frames the map switches to reserveMapType_, and the cursor is
				// re-read from the player for that map before step -1 fades back in.
				if (10 < fadeFrame_)
				{
					apdat_.player_.currentMapIndex_ = reserveMapType_;
					apdat_.frmGame_.ChangeState(0);
					int[] pos = apdat_.player_.GetCursor();
					selectX_ = pos[0];
					selectY_ = pos[1];
					apdat_.frmGame_.SetCursor(selectX_, selectY_);
					fadeFrame_ = 0;
					processStep_ = - 1;
				}
			}
			else if (processStep_ == - 1)
			{
				apdat_.frmGame_.refreshTopBar_ = true;
				formMan_.DrawAllForms();
				fadeFrame_ ++;
				if (10 < fadeFrame_)
				{
					processStep_ = 0;
				}
			}
			else if (processStep_ == 0)
			{
				scaleFrame_ ++;
				// Zooms toward scale 100 over 20 frames before anything else,
				// and the cursor is only re-read during this time.
				if (scaleFrame_ <= 20)
				{
					// s0 is taken from the current scale on each frame rather than saved once, so
					// each call eases from wherever the previous frame left the scale.
					int s0 = apdat_.frmGame_.scale_;
					apdat_.frmGame_.SetScale(Graph.Easing(s0, 100, 20, scaleFrame_, 100));
					int[] pos = apdat_.player_.GetCursor();
					selectX_ = pos[0];
					selectY_ = pos[1];
					return true;
				}
				// Runs on every frame after the zoom, including each frame of the pan.
				apdat_.frmGame_.ResetOffscreen();
				
				// The parent chip is looked up again on each frame. A null parent during the pan
				// marks the area hidden and ends the sequence.
				game.MapChip parent = apdat_.player_.GetCurrentMap().GetAreaParent(breakArea_, true);
				frame_ ++;
				// Pans the cursor from the saved select position to the parent chip for
				// 60 frames, then builds the chip list on the next frame.
				if (frame_ < 60)
				{
					if (parent == null)
					{
						breakArea_.hide_ = 1;
						apdat_.player_.UpdataMapInfo();
						if (Config.DEBUG)
						{
							Log.Info("エリア解禁エラー終了");
						}
						Pop();
						return false;
					}
					// The ease lasts 40 frames while the pan runs for 59. For example, a parent
					// drawn at (100, 50) gives a target of (130, 65).
					int x = Graph.Easing(selectX_, parent.GetDrawX() + 30, 40, frame_, 80);
					int y = Graph.Easing(selectY_, parent.GetDrawY() + 15, 40, frame_, 80);
					apdat_.player_.SetCursor(x, y);
					apdat_.frmGame_.SetCursor(x, y);
				}
				else
				{
					// A null chip list means the area was already unlocked, so the form pops
					// without touching hide_.
					java.util.Vector obj = apdat_.player_.GetCurrentMap().GetAreChips(parent);
					if (obj == null)
					{
						if (Config.DEBUG)
						{
							Log.Info("エリア解禁済");
						}
						Pop();
						return false;
					}

                    ary1_ = new java.util.Vector();
					int iCount = 0;
					// Chips are taken in random order by removing a random index on each pass. The
					// k-th pick gets a start wait of k*10, and step 1 drops that wait by 20 per
					// frame, so two chips start per frame: picks 0 and 1 start on frame 1, and
					// picks 2 and 3 (waits 20 and 30) start on frame 2.
					while (0 < obj.Size())
					{
						int r = main.AppData.GetRandInt(obj.Size());
						game.MapChip mapObj = ((game.MapChip) obj.ElementAt(r));
						int x = mapObj.GetDrawX();
						// Each chip starts 200 pixels above its drawn y with alpha 55.
						int y = mapObj.GetDrawY() - 200;
						int initt = iCount * 10;
						int s = 0;
						int count = 0;
						int x2 = x;
						int y2 = y;
						int x3 = mapObj.GetDrawX();
						int y3 = mapObj.GetDrawY();
						int height = mapObj.GetHeight();
						int ax = mapObj.GetAX();
						int ay = mapObj.GetAY();
						int alpha = 55;
                        ary1_.AddElement(new int[]{
                                x, y, initt, s, count, x2, y2, x3, y3, height, ax, ay, alpha
                            }
                        );
						obj.RemoveElementAt(r);
						iCount ++;
					}
					processStep_ = 1;
				}
			}
			//オブジェ出現
			else if (processStep_ == 1)
			{
				int moveFrame = 10;
				// complete is judged from the states as they stood before this frame's updates, so
				// step 2 begins one frame after the last chip reaches state 3.
				bool complete = true;
				for (int i = 0; i < ary1_.Size(); i++)
				{
					int[] cAry = ((int[]) ary1_.ElementAt(i));
					if (cAry[AA_STATE] != 3)
					{
						complete = false;
					}

					if (cAry[AA_STATE] == 0)
					{
						// The wait in slot 2 drops by 20 each frame. The chip starts
						// moving once the wait reaches 0 or below.
						cAry[AA_WAIT] -= 20;
						if (cAry[AA_WAIT] <= 0)
						{
							cAry[AA_COUNT] = 0;
							cAry[AA_STATE] = 1;
						}
					}
					else if (cAry[AA_STATE] == 1)
					{
						cAry[AA_COUNT] ++;
						if (cAry[AA_COUNT] <= moveFrame)
						{
							// The chip falls from its start y to 5 pixels below its final y over
							// moveFrame (10) frames. State 2 then lifts it back over 5 frames.
							cAry[AA_Y] = Graph.Easing(cAry[AA_INITY], cAry[A_Y] + 5, moveFrame, cAry[AA_COUNT], 80);
						}
						else
						{
							cAry[AA_Y] = cAry[A_Y] + 5;
							cAry[AA_COUNT] = 0;
							cAry[AA_STATE] = 2;
						}
					}
					else if (cAry[AA_STATE] == 2)
					{
						cAry[AA_COUNT] ++;
						if (cAry[AA_COUNT] <= moveFrame / 2)
						{
							cAry[AA_Y] = Graph.Easing(cAry[A_Y] + 5, cAry[A_Y], moveFrame / 2, cAry[AA_COUNT], 80);
						}
						else
						{
							cAry[AA_COUNT] = 0;
							cAry[AA_Y] = cAry[A_Y];
							cAry[AA_STATE] = 3;
						}
					}
					else if (cAry[AA_STATE] == 3)
					{
					}
				}
				if (complete)
				{
					for (int i = 0; i < ary1_.Size(); i++)
					{
						int[] cAry = ((int[]) ary1_.ElementAt(i));
						// Resetting every counter to 0 lets step 2 reuse slot 4 as the reveal
						// counter.
						cAry[AA_STATE] = 4;
						cAry[AA_COUNT] = 0;
					}
					processStep_ = 2;
				}
			}
			//左から順番に消していく
			else if (processStep_ == 2)
			{
				// Sorts ary1_ in place by AX, ascending, by swapping pairs. Once the list is
				// sorted, later frames leave it unchanged.
				for (int i = 0; i < ary1_.Size() - 1; i++)
				{
					for (int j = ary1_.Size() - 1; i < j; j--)
					{
						int[] cAry = ((int[]) ary1_.ElementAt(i));
						int[] cAry2 = ((int[]) ary1_.ElementAt(j));
						if (cAry[A_AX] > cAry2[A_AX])
						{
							ary1_.SetElementAt(cAry2, i);
							ary1_.SetElementAt(cAry, j);
						}
					}
				}
				// currentAx starts at the smallest AX. Chips at or left of it advance, and once a
				// chip's counter passes 1 the threshold becomes its AX + 1, letting the next
				// column start in the same pass. With AX values 0, 0, 1: on frame 1 both column-0
				// chips count to 1. On frame 2 they reach 2, the threshold becomes 1, and the
				// column-1 chip counts 1. On frame 4 that chip reaches 3 and kieteru is set.
				int currentAx = ((int[]) ary1_.ElementAt(0))[A_AX];
				bool kieteru = false;
				for (int i = 0; i < ary1_.Size(); i++)
				{
					int[] cAry = ((int[]) ary1_.ElementAt(i));
					if (cAry[A_AX] <= currentAx)
					{
						cAry[AA_COUNT] ++;
						cAry[A_ALPHA] = main.AppData.Easing2(55, 255, 2, cAry[AA_COUNT], 80);
						if (1 < cAry[AA_COUNT])
						{
							currentAx = cAry[A_AX] + 1;
						}
					}
					// Only the last, rightmost chip decides completion, once its counter exceeds
					// 2.
					if (i == ary1_.Size() - 1 && 2 < cAry[AA_COUNT])
					{
						kieteru = true;
					}
				}

				if (kieteru)
				{
					game.MapChip parent = apdat_.player_.GetCurrentMap().GetAreaParent(breakArea_, true);
					if (0 < breakArea_.eventObj_.Length)
					{
						// ary2_ gets one entry per event object, each placed at the parent's draw
						// x + 30 and height y + 15, with waits 0, 10, 20 and so on. Step 3 uses
						// slot 3 as the effect frame (-1 means none) and slot 6 as the phase, and
						// slot 5 holds the event-object index.
						ary2_ = new java.util.Vector();
						for (int i = 0; i < breakArea_.eventObj_.Length; i++)
						{
							int x = parent.GetDrawX() + 30;
							int y = parent.GetDrawHeightY() + 15;
							int initWait = i * 10;
							int state = - 1;
							int count = 0;
							int j = i;
							int alpha = 0;
							ary2_.AddElement(new int[]
							         {
							         	x, y, initWait, state, count, j, alpha
							         }
							);
						}
						processStep_ = 3;
					}
					else
					{
						// With no event objects, step 3 is skipped and step 4 starts from the same
						// values. value1_ is the effect frame, value2_ the label counter, value3_
						// = 1 stops the effect, and value4_ = 1 keeps the label hidden.
						value1_ = 0;
						value2_ = 0;
						value3_ = 0;
						value4_ = 1;
						processStep_ = 4;
					}
				}
			}
			//オブジェ出現
			else if (processStep_ == 3)
			{
				int qq = 2;
				int mm = 3;
				int kk = 4;
				int ww = 6;
				
				bool complete = true;

				// Each entry goes through these phases: 0 counts its wait down by 1 per frame
				// (object i leaves after 10*i + 1 frames), 1 starts the effect, 2 waits for effect
				// frame 16, 3 rises for 31 frames, and 4 rests.
				for (int i = 0; i < ary2_.Size(); i++)
				{
					int[] cAry = ((int[]) ary2_.ElementAt(i));
					if (cAry[ww] != 4)
					{
						complete = false;
					}
					if (cAry[mm] != - 1)
					{
						// The effect frame wraps modulo effect 35's frame count. On the wrap it
						// returns to -1, so the effect stops drawing.
						cAry[mm] = (cAry[mm] + 1) % apdat_.GetEffectMaxFrame(35);
						if (cAry[mm] == 0)
						{
							cAry[mm] = - 1;
						}
					}

					if (cAry[ww] == 0)
					{
						cAry[qq] --;
						if (cAry[qq] < 0)
						{
							cAry[ww] = 1;
						}
					}
					else if (cAry[ww] == 1)
					{
						cAry[mm] = 0;
						cAry[ww] = 2;
					}
					else if (cAry[ww] == 2)
					{
						if (16 <= cAry[mm])
						{
							cAry[ww] = 3;
						}
					}
					else if (cAry[ww] == 3)
					{
						cAry[kk] ++;
						if (30 < cAry[kk])
						{
							cAry[kk] = 0;
							cAry[ww] = 4;
						}
					}
					else if (cAry[ww] == 4)
					{
						cAry[kk] ++;
					}
				}
				// As in step 1, the check uses the phases as they were before this frame's
				// updates.
				if (complete)
				{
					value1_ = 0;
					value2_ = 0;
					value3_ = 0;
					value4_ = 1;
					processStep_ = 4;
				}
			}
			else if (processStep_ == 4)
			{
				if (ary2_ != null)
				{
					// Keeps slot 4 counting so the count passed to DrawObject for resting objects
					// goes on advancing.
					for (int i = 0; i < ary2_.Size(); i++)
					{
						int[] cAry = ((int[]) ary2_.ElementAt(i));
						
						int x = 4;
						cAry[x] ++;
					}
				}
				// Plays effect 35 on the parent once. From frame 16 the label shows (value4_ = 0),
				// and when the frame wraps to 0, value3_ = 1 stops the effect.
				if (value3_ == 0)
				{
					value1_ = (value1_ + 1) % apdat_.GetEffectMaxFrame(35);
					
					if (16 <= value1_)
					{
						value4_ = 0;
					}
					if (value1_ == 0)
					{
						value3_ = 1;
					}
				}
				if (value4_ == 0)
				{
					value2_ ++;
					// The sequence ends after the label has been counted for 41 frames.
					if (40 < value2_)
					{
						// charMap is true when the current map index matches the character's map
						// (0 for the home map, 1 for the search map). In that case the area is
						// hidden here; otherwise steps 5 and 6 fade back to oldCurrentMapIndex_
						// first.
						bool charMap = ((apdat_.player_.IsCharHomeMap() && apdat_.player_.currentMapIndex_ == 0)
							|| (apdat_.player_.IsCharSearchMap() && apdat_.player_.currentMapIndex_ == 1));
						if (charMap)
						{
							breakArea_.hide_ = 1;
							breakArea_.drawObject_ = 0;
							apdat_.player_.UpdataMapInfo();
							// If the zoom left the scale away from orgScale_, step 7 eases it back
							// over 20 frames before popping.
							if (apdat_.frmGame_.scale_ != orgScale_)
							{
								scaleFrame_ = 0;
								processStep_ = 7;
								return true;
							}
							Pop();
							return false;
						}
						else
						{
							fadeFrame_ = 0;
							processStep_ = 5;
						}
					}
				}
			}
			else if (processStep_ == 5)
			{
				apdat_.frmGame_.refreshTopBar_ = true;

				fadeFrame_ ++;
				if (10 < fadeFrame_)
				{
					// Restores the map shown before the sequence and re-reads the cursor for it.
					apdat_.player_.currentMapIndex_ = oldCurrentMapIndex_;
					apdat_.frmGame_.ChangeState(0);
					int[] pos = apdat_.player_.GetCursor();
					selectX_ = pos[0];
					selectY_ = pos[1];
					apdat_.frmGame_.SetCursor(selectX_, selectY_);
					fadeFrame_ = 0;
					processStep_ = 6;
				}
			}
			else if (processStep_ == 6)
			{
				apdat_.frmGame_.refreshTopBar_ = true;
				formMan_.DrawAllForms();
				fadeFrame_ ++;
				if (10 < fadeFrame_)
				{
					// The area is hidden only after the fade back to the original map has
					// finished.
					breakArea_.hide_ = 1;
					breakArea_.drawObject_ = 0;
					apdat_.player_.UpdataMapInfo();
					Pop();
					return false;
				}
			}
			else if (processStep_ == 7)
			{
				scaleFrame_ ++;
				if (scaleFrame_ <= 20)
				{
					// Uses the same per-frame easing as step 0, but toward orgScale_.
					apdat_.frmGame_.SetScale(Graph.Easing(apdat_.frmGame_.scale_, orgScale_, 20, scaleFrame_, 100));
					return true;
				}
				else
				{
					bDrawGameOffscreen_ = false;
					Pop();
					return false;
				}
			}
			return true;
		}
		
		/// <summary>
		/// Draws the frame for the current processStep_. It shows the fade during -2/-1 and 5/6,
		/// and for steps 1 to 6 the captured screen image scaled onto the view plus the event
		/// objects and the level and name label. ox and oy turn map draw positions into screen
		/// positions by subtracting the camera.
		/// </summary>
		private void DrawFindArea(Graphics g)
		{
			if (processStep_ == - 2 || processStep_ == - 1)
			{
				// Passes true on the first step of each pair (-2 and 5) and false on the second.
				FadeEffect(g, processStep_ == - 2, fadeFrame_);
			}
			if (processStep_ == 1 || processStep_ == 2 || processStep_ == 4 || processStep_ == 3 || (processStep_ == 5) || (processStep_ == 6))
			{
                if (imgGameScreenFindArea_ != null)
                {
                    g.DrawScaledImage(imgGameScreenFindArea_.Image, GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H,
                        GameForm.VIEW_X, GameForm.VIEW_Y, apdat_.frmGame_.GetGameWidth(), apdat_.frmGame_.GetGameHeight());
                }
                int ox = GameForm.VIEW_X - apdat_.frmGame_.camX_;
				int oy = GameForm.VIEW_Y - apdat_.frmGame_.camY_;
				if (ary2_ != null)
				{
					if (processStep_ == 3 || processStep_ == 4)
					{
						int x = 0;
						int y = 1;
						int z = 3;
						int count = 4;
						int state = 6;
						int i = 5;
						
						for (int it = 0; it < ary2_.Size(); it++)
						{
							int[] cAry = ((int[]) ary2_.ElementAt(it));
							
							if (cAry[state] == 3)
							{
								// The Bezier parameter grows by 204 per frame and is clamped at
								// 4096, so it stops growing after 21 frames. Its y control points
								// 0, -40, 0 start and end at 0, so the object rises and lands back
								// in place.
								int z2 = 204 * cAry[count];
								if (4096 < z2)
								{
									z2 = 4096;
								}
								
								int py = Graph.Bezier(0, 0, 0, - 40, 0, 0, z2)[1];
								breakArea_.DrawObject(g, cAry[i], cAry[x] + ox, cAry[y] + oy + py);
							}
							else if (cAry[state] == 4)
							{
								breakArea_.DrawObject(g, cAry[i], cAry[x] + ox, cAry[y] + oy, cAry[count]);
							}
							
							// The effect is drawn while slot 3 is not -1, shifted by the event
							// object's x offset from eventObj_.
							if (cAry[z] != - 1)
							{
								int partsXTmp = breakArea_.eventObj_[cAry[i]][1];
								apdat_.DrawEffect(g, cAry[x] + ox + partsXTmp, cAry[y] + oy, 35, cAry[z]);
							}
						}
					}
				}
				if (processStep_ == 4)
				{
					game.MapChip m = apdat_.player_.GetCurrentMap().GetAreaParent(breakArea_, true);
					int x = m.GetDrawX() + 30 + ox;
					int y = m.GetDrawY() + 15 + oy;
					
					if (value4_ == 0)
					{
						// Same clamp as above. The label's y control points go from 0 through -80
						// to -42, so it rises and settles 42 pixels above the parent's height y.
						int count = 204 * value2_;
						if (4096 < count)
						{
							count = 4096;
						}
						
						int hy = Graph.Bezier(0, 0, 0, - 80, 0, - 42, count)[1];
						int x2 = m.GetDrawX() - 61 + 30 + ox;
                        int y2 = m.GetDrawHeightY() + hy + oy;
						apdat_.resGame_.DrawSeb(g, x2, y2, 17);
						apdat_.DrawNumImage(g, 48, breakArea_.lv_, x2 + 63 + 6, y2 + 20 + 1, 0, 2);
						g.SetColor(30, 30, 30);
						string str = breakArea_.name_;
						g.DrawString(str, x2 + 61, y2 + 4, 2);
					}
					
					if (value3_ == 0)
					{
						apdat_.DrawEffect(g, x, y, 35, value1_);
					}
				}
                g.ClearClip();
            }
			if ((processStep_ == 5) || (processStep_ == 6))
			{
				FadeEffect(g, processStep_ == 5, fadeFrame_);
			}
		}
		#endregion

		#region 島情報
        /// <summary>
        /// Creates the island-info sub-form (type 46) for the given world chip. InitIslandInfo
        /// skips setup when wChip_ is null, and ProIslandInfo pops on null.
        /// </summary>
        public static SubForm CreateIslnadInfo(game.WorldChip island)
		{
			return new SubForm(46) { wChip_ = island };
		}

		/// <summary>
		/// Chooses the starting value of value1_, where 0 selects investing when CheckInvest allows
		/// it. The value is 0 if homeIsland_ or noHuman_ is 0 or investing is possible. Otherwise
		/// it is 1 when the player's search map is this island, 0 when searchIslandIndex_ is this
		/// island, and 1 in any other case.
		/// </summary>
		private void InitIslandInfo()
		{
			if (wChip_ != null)
			{
				SetEvent(2);
				data.Island island = wChip_.GetIsland();
				if (island.homeIsland_ == 0 || island.noHuman_ == 0 || island.CheckInvest())
				{
					value1_ = 0;
				}
				else
				{
					game.Map m = apdat_.player_.GetSearchMap();
					if (m != null && m.id_ == island.id_)
					{
						value1_ = 1;
					}
					else
					{
						if (apdat_.player_.searchIslandIndex_ == island.id_)
						{
							value1_ = 0;
						}
						else
						{
							value1_ = 1;
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Step 0 is the island menu, step 1 the list of open investments, and step 2 the
		/// helicopter animation after paying. dialog_ holds a confirmation pushed on an earlier
		/// call; the next call reads its result and clears it, so each result is handled once.
		/// </summary>
		private bool ProIslandInfo()
		{
			if (wChip_ == null)
			{
				return Pop();
			}
			
			data.Island island = wChip_.GetIsland();
			
			if (processStep_ == 0)
			{
				if (dialog_ != null)
				{
					int dtype = dialog_.type_;
					int dresult = dialog_.result_;
					dialog_ = null;
					if (dtype == 1)
					{
						// Result 0 of a type-1 dialog confirms departure. The player goes to the
						// search map, 2 gold is spent when colosseumFlag_ is 0, and this form is
						// replaced by the departure event.
						if (dresult == 0)
						{
							apdat_.player_.GoSearchMap(island.id_);
							if (island.colosseumFlag_ == 0)
							{
								apdat_.player_.AddResearchPoint(1, game.Player.POINT.GOLD, - 2, SubForm.GET_COIN_TYPE.IN_GAME);
							}
							Pop();
							return Push(CreateDepartureEvent(island.GetName()));
						}
					}
				}
				
				//やられてない かつ 拠点ではない
				if (island.homeIsland_ == 0)
				{
				}
				//setupか放棄
				else if (island.noHuman_ == 0)
				{
				}
				else if (island.CheckInvest())
				{
					//出発中もしくは捜索中
					if (apdat_.player_.searchIslandIndex_ != island.id_ && apdat_.player_.searchIslandIndex_ != apdat_.player_.GetHomeIsland().id_)
					{
						// When the search target is neither this island nor the home island,
						// value1_ is held at 0 and cannot be toggled.
						value1_ = 0;
					}
					//投資の場合もしくは拠点探索の場合
					else if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144))
					{
						// Either repeat key flips value1_ between 0 and 1.
						value1_ = (value1_ + 1) % 2;
					}
				}
				// メニュー(出発)で
				if (canvas_.CheckKeyPulse(1048576))
				{
					game.Map m1 = apdat_.player_.GetSearchMap();
					
					java.util.Vector force_ = apdat_.player_.GetForce();
					int aliveLen = 0;
					// aliveLen counts living force members whose force ID is below 3. A count of
					// zero blocks departure through event 23.
					for (int i = 0; i < force_.Size(); i++)
					{
						data.Enemy enemy = ((data.Enemy) force_.ElementAt(i));
						if (enemy.GetForceID() < 3)
						{
							//生きているモンスター
							if (!enemy.IsDead())
							{
								aliveLen ++;
							}
						}
					}
					
					bool create = false;
					if (island.homeIsland_ == 0)
					{
						// homeIsland_ 0 closes the menu and returns the game view to map 0 with
						// the player cursor.
						apdat_.player_.currentMapIndex_ = 0;
						apdat_.frmGame_.mode_ = 0;
						apdat_.frmGame_.SetPlayerCursor(false);
						apdat_.frmGame_.ChangeState(0);
						return Pop();
					}
					//放棄
					else if (island.noHuman_ == 0)
					{
						create = true;
					}
					else
					{
						//投資
						if (value1_ == 0 && island.CheckInvest())
						{
							// Investing is refused while heliState_ is 1 or 2. Otherwise event 141
							// runs and step 1 opens with the first investment selected.
							if (apdat_.player_.heliState_ == 1)
							{
								//飛行中
								return Push(MakeDialog(Language.LT("<0>へ向かっています", apdat_.islandList_[apdat_.player_.heliGoIsland_].GetName())));
							}
							else if (apdat_.player_.heliState_ == 2)
							{
								//戻り中
								return Push(MakeDialog(Language.LT("<0>へ戻っています", apdat_.worldMap_.homeIslandChip_.GetIsland().GetName())));
							}
							else
							{
								value2_ = 0;
								apdat_.eventList_[141].ExeEvent();
								// 投資 
								processStep_ = 1;
								return true;
							}
						}
						//探検  捜索
						create = true;
					}
					if (create)
					{
						// These checks run in order, so exploring a home-island course blocks
						// every later case. A player whose search map is already this island is
						// simply switched to map 1 at the human's position.
						if (apdat_.player_.state_ != 0 && apdat_.player_.searchCourse_ != null && apdat_.player_.searchCourse_.GetCourse().GetArea().GetIsLand() == apdat_.player_.GetHomeIsland())
						{
							string m = Language.LT("<0>の\n<1>を探検中です", apdat_.player_.GetHomeIsland().GetName() + "\t" + apdat_.player_.searchCourse_.GetCourse().name_);
							return Push(MakeDialog(m));
						}
						//出発中
						else if (m1 != null && m1.id_ == island.id_)
						{
							apdat_.player_.currentMapIndex_ = 1;
							int mapx = (int) apdat_.player_.human_.x_;
							int mapy = (int) apdat_.player_.human_.y_;
							apdat_.player_.SetCursor(1, mapx, mapy);
							apdat_.frmGame_.mode_ = 0;
							apdat_.frmGame_.SetCursor(mapx, mapy);
							apdat_.frmGame_.ChangeState(0);
							return Pop();
						}
						else if (apdat_.player_.searchIslandIndex_ == island.id_)
						{
							//捜索中
							return true;
						}
						else if (m1 != null && m1.id_ != island.id_)
						{
							//探検中
							apdat_.eventList_[179].ExeEvent();
							return true;
						}
						else if (apdat_.player_.state_ != 0 && apdat_.player_.searchIslandIndex_ != apdat_.player_.GetHomeIsland().id_)
						{
							return Push(MakeDialog(Language.LT("<0>に向かっています", apdat_.islandList_[apdat_.player_.searchIslandIndex_].GetName())));
						}
						else if (aliveLen <= 0)
						{
							apdat_.eventList_[23].ExeEvent();
							return true;
						}
						
						// Departure costs 2 gold when colosseumFlag_ is 0. The confirmation is
						// kept in dialog_ so that step 0 can read its result on a later call.
						if (island.colosseumFlag_ == 0)
						{
							if (apdat_.player_.GetResearchPoint(game.Player.POINT.GOLD) < 2)
							{
								return Push(CreatePointCheckDialog(game.Player.POINT.GOLD));
							}
							else
							{
								dialog_ = MakeDialog(Language.LT("<0>を<1>個消費して\n<2>に出発しますか", game.Player.GetPointName(game.Player.POINT.GOLD) + "\t" + 2 + "\t" + island.GetName()), BUTTONSTR_HAI_IIE);
							}
						}
						else
						{
							dialog_ = MakeDialog(Language.LT("<0>に\n出発しますか", island.GetName()), BUTTONSTR_HAI_IIE);
						}
                        return Push(dialog_);
					}
				}
				else if (apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			//see island invest
			else if (processStep_ == 1)
			{
				// Each entry in ary is an int[] whose slot 0 indexes investEnvent_. That
				// investment's cost is investEnvent_[idx][investEnventStep_[idx]][0].
				java.util.Vector ary = island.GetOpenInvest();
				
				// invest
				if (dialog_ != null)
				{
					int dresult = dialog_.result_;
					dialog_ = null;
					if (dresult == 0)
					{
						// A confirmed dialog charges the cost of the entry at value2_ and starts
						// step 2 with its counters reset.
						tmpStep_ = 0;
						value3_ = 0;
						value4_ = 0;
						frame_ = 0;
                        int i = ((int[])ary.ElementAt(value2_))[0];
						
                        apdat_.player_.AddMoney(2, - island.investEnvent_[i][island.investEnventStep_[i]][0]);
						processStep_ = 2;
						return true;
					}
				}
				
				// check length
				if (ary.Size() <= 0)
				{
					processStep_ = 0;
					return true;
				}
				
				// left right
				int size = ary.Size();
				if (canvas_.CheckKeyRepeat(131072))
				{
					// Adding size before the modulo keeps the index non-negative. With size 3 and
					// value2_ 0, the first key gives (0 - 1 + 3) % 3 = 2.
					value2_ = (value2_ - 1 + size) % size;
				}
				if (canvas_.CheckKeyRepeat(524288))
				{
					value2_ = (value2_ + 1 + size) % size;
				}
				
				// select investid
				if (canvas_.CheckKeyPulse(1048576) && value2_ < ary.Size())
				{
					int idx = ((int[]) ary.ElementAt(value2_))[0];
					// A maxed investment ignores the key, and too little money shows a message
					// instead of the confirmation.
					if (island.IsInvestMax(idx))
					{
						return true;
					}
					int m = island.investEnvent_[idx][island.investEnventStep_[idx]][0];
					if (apdat_.player_.GetMoney() < m)
					{
						return Push(MakeDialog("お金がたりません"));
					}
					
					dialog_ = MakeDialog(Language.LT("<0>に\n投資しますか", island.GetName()), BUTTONSTR_HAI_IIE);
                    return Push(dialog_);
                }
				
				// exit
				if (apdat_.IsPushSoftLabel(3))
				{
					processStep_ = 0;
				}
			}
			// invest heli
			else if (processStep_ == 2)
			{
				// tmpStep_ 0 waits 20 frames, 1 speeds up sprite 38, 2 eases value4_ from 0 to 80
				// over 30 frames, and 3 scrolls selectX_ until the key sends the helicopter. A key
				// press skips each phase.
				SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0], null, null);
				bool pushKey = canvas_.CheckKeyPulse(1048576);
				
				if (tmpStep_ == 0)
				{
					value3_ ++;
					if (20 <= value3_ || pushKey)
					{
						value3_ = 0;
						tmpStep_ = 1;
					}
				}
				else if (tmpStep_ == 1)
				{
					value3_ ++;
					if (pushKey)
					{
						// Pressing the key jumps the counter ahead to 51 to shorten
						// the spin-up.
						value3_ = 51;
					}
					if (value3_ <= 50)
					{
						// interval shrinks as value3_ grows, from 6 for values 1 to 9 down to 1 at
						// 50. For example, value3_ 23 gives 5 - 2 + 1 = 4, so the sprite advances
						// every fourth frame.
						int interval = 5 - value3_ / 10 + 1;
						if (value3_ % interval == 0)
						{
							frame_ = (frame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame();
						}
					}
					else
					{
						value3_ = 0;
						tmpStep_ = 2;
					}
				}
				else if (tmpStep_ == 2)
				{
					frame_ = (frame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame();
					value3_ ++;
					if (pushKey)
					{
						// 81 is past 30, so a key press ends the ease on this frame.
						value3_ = 81;
					}
					if (value3_ <= 30)
					{
						value4_ = Graph.Easing(0, 80, 30, value3_, 80);
					}
					else
					{
						value4_ = 80;
						tmpStep_ = 3;
					}
				}
				else if (tmpStep_ == 3)
				{
					selectX_ += 2048;
					if (pushKey)
					{
						// The investment index is looked up again from the current open list at
						// value2_.
						int idx = ((int[]) island.GetOpenInvest().ElementAt(value2_))[0];

						apdat_.player_.GoInvestHeli(wChip_, idx);
						return Pop();
					}
				}
			}

			return true;
		}
		#endregion
	}
}
