/*
 * Runs the game-event popups, view changes with fades, the island-discovery animation, an
 * island-clear form and the trophy list for SubForm. Each kind follows the same pattern. A static
 * Create method stores a kind, a mode_ and parameters in the shared fields. An Init method
 * prepares text and lookup indices. A Pro method runs once per frame and returns true to stay
 * open, or the result of Pop or Push to leave or open another form. A Draw method renders the
 * current state. The fields processStep_, frame_, fadeFrame_, value1_ to value4_, ary1_ and ary2_
 * are reused by every kind, so their meaning depends on the kind and mode.
 */
namespace form
{
	using KairoUiGraph = kairo.unity.graph.Graph;
	using Graphics = kairo.unity.ui.Graphics;
	using StringUtil = kairo.unity.util.StringUtil;

    public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
        /// <summary>
        /// Steps 0 and 1 draw only the fade, and step 3 draws the chips held in ary2_. Any other
        /// step draws nothing. Each ary2_ entry is an int[] holding X at 0, Y at 1, a height index
        /// at 2 and a model index at 10.
        /// </summary>
        private void DrawOpenRoad(Graphics g)
		{
			if (processStep_ == 0 || processStep_ == 1)
			{
				FadeEffect(g, processStep_ == 0, fadeFrame_);
				return;
			}
			if (processStep_ == 3)
			{
				g.SetClip(GameForm.VIEW_X, GameForm.VIEW_Y, GameForm.VIEW_W, GameForm.VIEW_H);
				int idxX = 0;
				int idxY = 1;
				int idxHeight = 2;
				int idxModel = 10;
				// Sorts ary2_ in place by ascending Y, so chips lower on screen are drawn later
				// and overlap the ones above. For each slot i, every later slot is compared from
				// the end and swapped when slot i holds the larger Y. For example, Ys [30,10,20]
				// become [20,10,30] after the j=2 swap and [10,20,30] after the j=1 swap.
				for (int i = 0; i < ary2_.Size() - 1; i++)
				{
					for (int j = ary2_.Size() - 1; j > i; j--)
					{
						int[] upper = (int[]) ary2_.ElementAt(i);
						int[] lower = (int[]) ary2_.ElementAt(j);
						if (upper[idxY] > lower[idxY])
						{
							ary2_.SetElementAt(lower, i);
							ary2_.SetElementAt(upper, j);
						}
					}
				}
				// Converts chip coordinates to screen coordinates by subtracting the camera
				// position and adding the view origin.
				int offsetX = GameForm.VIEW_X - apdat_.frmGame_.camX_;
				int offsetY = GameForm.VIEW_Y - apdat_.frmGame_.camY_;
				for (int k = 0; k < ary2_.Size(); k++)
				{
					int[] chip = (int[]) ary2_.ElementAt(k);
					int drawX = chip[idxX] + offsetX;
					int drawY = chip[idxY] + offsetY;
					int height = 0;
					// A height index of 0 means a flat chip. Any other index raises the chip by
					// heightList at that index and draws a base layer for that index under the
					// model.
					if (chip[idxHeight] != 0)
					{
						height = game.WorldMap.heightList[chip[idxHeight]];
						drawY -= height;
					}
					if (chip[idxHeight] != 0)
					{
						apdat_.resWorldChip_.DrawSeb(g, drawX, drawY, 0, chip[idxHeight]);
					}
					apdat_.resWorldChip_.DrawSeb(g, drawX, drawY, apdat_.worldChipModelList_[chip[idxModel]].seb_);
				}
				g.ClearClip();
			}
		}

		/// <summary>
		/// The CreateXxx event factories all build a TYPE_GAME_EVENT form, and mode_ selects the
		/// event. Mode 0 is rescue, 4 is find guest, 5 is find chip, 6 is an item gain, 7 is money
		/// and 8 is a vehicle level-up. Here value1_ is an index into vehicleList_, and rep is
		/// substituted into the message text.
		/// </summary>
		public static SubForm CreateVehicleLvup(int eventID, int modelID, string rep)
		{
			SubForm subForm = new SubForm(TYPE_GAME_EVENT);
			subForm.mode_ = 8;
			subForm.eventID_ = eventID;
			subForm.value1_ = modelID;
			subForm.text_ = rep;
			return subForm;
		}

		public static SubForm CreateRescueEvent(int eventID, int charIndex)
		{
			SubForm subForm = new SubForm(TYPE_GAME_EVENT);
			subForm.mode_ = 0;
			subForm.eventID_ = eventID;
			subForm.value1_ = charIndex;
			return subForm;
		}

		/// <summary>
		/// The mode comes from the caller. InitGameEvent and DrawGameEvent give 1, 2 and 3 road
		/// handling, using vehicle move types 1 to 3. Any other value gets only the plain message.
		/// </summary>
		public static SubForm CreateOpenRoadEvent(int eventID, int mode, string rep)
		{
			SubForm subForm = new SubForm(TYPE_GAME_EVENT);
			subForm.eventID_ = eventID;
			subForm.mode_ = mode;
			subForm.text_ = rep;
			return subForm;
		}

		public static SubForm CreateFindGuest(int eventID, int charID)
		{
			SubForm subForm = new SubForm(TYPE_GAME_EVENT);
			subForm.mode_ = 4;
			subForm.eventID_ = eventID;
			subForm.value1_ = charID;
			return subForm;
		}

		public static SubForm CreateFindChip(int eventID, int modelID)
		{
			SubForm subForm = new SubForm(TYPE_GAME_EVENT);
			subForm.mode_ = 5;
			subForm.eventID_ = eventID;
			subForm.value1_ = modelID;
			return subForm;
		}

		/// <summary>
		/// scrID decides what index refers to: 25 is chipModel_, 26 is consList_, 27 is equipList_
		/// and 28 is a player POINT value. With any other scrID the name stays empty, nothing is
		/// drawn and nothing is granted.
		/// </summary>
		public static SubForm CreateGetEvent(int eventID, int scrID, int index, int getNum)
		{
			SubForm subForm = new SubForm(TYPE_GAME_EVENT);
			subForm.mode_ = 6;
			subForm.eventID_ = eventID;
			subForm.value1_ = scrID;
			subForm.value2_ = index;
			subForm.value3_ = getNum;
			return subForm;
		}

		public static SubForm CreateMoneyGetEvent(int eventID, int money)
		{
			SubForm subForm = new SubForm(TYPE_GAME_EVENT);
			subForm.mode_ = 7;
			subForm.eventID_ = eventID;
			subForm.value1_ = money;
			return subForm;
		}

        private void InitGameEvent()
		{
			// Uses only the third line of the message for eventID_, so every message used here
			// needs at least three lines or the index fails.
			string[] lines = StringUtil.Split(main.AppData.eventMsgs_[eventID_], "\n", true);
			string body = lines[2];
			eventText_ = body;
			// Only CreateVehicleLvup and CreateOpenRoadEvent set text_. For the other factories it
			// is left as it is, and when it is null the template text is not changed.
			if (text_ != null)
			{
				eventText_ = StringUtil.Replace(eventText_, text_);
			}
			SetEvent(2);
			jingle_ = 19;
			if (mode_ == 0 || mode_ == 4)
			{
				eventText_ = apdat_.Replace(eventText_, apdat_.charList_[value1_].name_);
				return;
			}
			// For the road modes, value2_ becomes the first chip model whose original type is 16
			// (mode 1) or 17 (mode 2). It is -1 if none matches, and always -1 in mode 3. value3_
			// becomes the first level-0 vehicle with the matching move type, and stays 0 if none
			// is found. DrawGameEvent uses both.
			if (mode_ == 1 || mode_ == 2 || mode_ == 3)
			{
				value2_ = -1;
				if (mode_ == 1 || mode_ == 2)
				{
					int originalType = (mode_ == 1) ? 16 : 17;
					for (int i = 0; i < apdat_.chipModel_.Length; i++)
					{
						data.ChipModel chipModel = apdat_.chipModel_[i];
						if (chipModel == null)
						{
							continue;
						}
						if (chipModel.CheckOriginalType(originalType))
						{
							value2_ = i;
							break;
						}
					}
				}
				// The move type equals mode_ for modes 1 to 3.
				int moveType = -1;
				if (mode_ == 1)
				{
					moveType = 1;
				}
				if (mode_ == 2)
				{
					moveType = 2;
				}
				if (mode_ == 3)
				{
					moveType = 3;
				}
				value3_ = 0;
				for (int j = 0; j < apdat_.vehicleList_.Length; j++)
				{
					data.VehicleModel vehicleModel = apdat_.vehicleList_[j];
					if (vehicleModel == null)
					{
						continue;
					}
					if (vehicleModel.moveType_ == moveType && vehicleModel.lv_ == 0)
					{
						value3_ = j;
						break;
					}
				}
				return;
			}
			if (mode_ == 5)
			{
				eventText_ = apdat_.Replace(eventText_, apdat_.chipModel_[value1_].name_);
				return;
			}
			if (mode_ == 6)
			{
				// The item name and the count are passed to apdat_.Replace as one tab-separated
				// string. ProViewChange passes the two island names in the same form.
				string itemName = string.Empty;
				int scrID = value1_;
				int index = value2_;
				int getNum = value3_;
				if (scrID == 25)
				{
					itemName = apdat_.chipModel_[index].name_;
				}
				if (scrID == 26)
				{
					itemName = apdat_.consList_[index].name_;
				}
				if (scrID == 27)
				{
					itemName = apdat_.equipList_[index].name_;
				}
				if (scrID == 28)
				{
					itemName = game.Player.GetPointName((game.Player.POINT) index);
				}
				eventText_ = apdat_.Replace(eventText_, itemName + "\t" + getNum);
				return;
			}
			if (mode_ == 7)
			{
				// Fills the literal "<money>" token with the amount formatted by CommaSeparate.
				eventText_ = StringUtil.Replace(eventText_, "<money>", main.AppData.CommaSeparate(value1_));
				return;
			}
			// Level-up works like the road modes, but the chip type comes from the chosen
			// vehicle's move type. Because the vehicle index is already in value1_, value3_ is not
			// set here.
			if (mode_ == 8)
			{
				data.VehicleModel vehicleModel2 = apdat_.vehicleList_[value1_];
				value2_ = -1;
				if (vehicleModel2.moveType_ == 1 || vehicleModel2.moveType_ == 2)
				{
					int originalType2 = (vehicleModel2.moveType_ == 1) ? 16 : 17;
					for (int k = 0; k < apdat_.chipModel_.Length; k++)
					{
						data.ChipModel chipModel2 = apdat_.chipModel_[k];
						if (chipModel2 == null)
						{
							continue;
						}
						if (chipModel2.CheckOriginalType(originalType2))
						{
							value2_ = k;
							break;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rewards are granted only when the event is dismissed: a resident for mode 0, items or
		/// points for mode 6 and money for mode 7. Other modes just close. The debug key forces
		/// frame_ to 17 and also counts as confirm, which skips the wait.
		/// </summary>
		private bool ProGameEvent()
		{
			if (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))
			{
				frame_ = 17;
			}
			// frame_ is advanced by DrawGameEvent and not here. Input is therefore ignored until
			// 17 frames have been drawn, the same threshold at which the prompt icon appears.
			if (frame_ >= 17 && (canvas_.CheckKeyPulse(1048576) || (kairo.common.cfg.Config.DEBUG_CMD && canvas_.CheckKeyState(64))))
			{
				if (mode_ == 0)
				{
					apdat_.player_.AddMapResident(value1_);
				}
				else if (mode_ == 6)
				{
					int scrID = value1_;
					int index = value2_;
					int getNum = value3_;
					if (scrID == 25)
					{
						apdat_.chipModel_[index].Add(getNum);
					}
					if (scrID == 26)
					{
						apdat_.consList_[index].Add(getNum);
					}
					if (scrID == 27)
					{
						apdat_.equipList_[index].Add(getNum);
					}
					if (scrID == 28)
					{
						apdat_.player_.AddResearchPoint(1, (game.Player.POINT) index, getNum, GET_COIN_TYPE.IN_GAME);
					}
				}
				else if (mode_ == 7)
				{
					apdat_.player_.AddMoney(2, value1_);
				}
				return Pop();
			}
			return true;
		}

        /// <summary>
        /// Draws a 218×179 window. The text is revealed by a clip that grows 3 pixels per drawn
        /// frame and is capped at 53. At frame 10 it is 30 pixels high, at frame 17 it is 51, and
        /// from frame 18 it stays at the full 53.
        /// </summary>
        private void DrawGameEvent(Graphics g)
		{
			int width = 218;
			int height = 179;
			surface.GameView.AddTouch(4);
			apdat_.DrawWindow(g, width, height, WINDOW_OFFSET_Y, "イベント", true);
			apdat_.DrawBox(g, 10, 26, 198, 144);
			// frame_ is counted per draw call. Both the text reveal and the input gate in
			// ProGameEvent follow it.
			frame_++;
			int textHeight = frame_ * 3;
			if (textHeight >= 53)
			{
				textHeight = 53;
			}
			g.SetClip(18, 115, 182, textHeight);
			kairo.unity.ui.TextLayout.Draw(g, eventText_, 0, 115, width, 53, Graphics.GetColorOfRGB(37, 35, 54), 4, 34);
			// The scene area above the text shows the player on the left and, if enemyBox_ is not
			// empty, its first enemy on the right. The mode's subject is drawn in the middle.
			g.SetClip(18, 33, 182, 82);
			resEvent_.DrawSeb(g, 19, 36, 0);
			apdat_.player_.Draw(g, 44, 104, 42, frame_ % apdat_.resBody_.seb[42].GetMaxFrame());
			if (0 < apdat_.player_.enemyBox_.Size())
			{
				data.Enemy enemy = (data.Enemy) apdat_.player_.enemyBox_.FirstElement();
				apdat_.enemyList_[enemy.id_].Draw(g, 176, 104, 0, 34, frame_ % apdat_.resEnemy_.seb[34].GetMaxFrame());
			}
			apdat_.resWindowItem_.DrawSeb(g, 71, 37, 0);
			if (mode_ == 0 || mode_ == 4)
			{
				apdat_.charList_[value1_].Draw(g, width / 2, 100, 2, frame_ % apdat_.resBody_.seb[2].GetMaxFrame());
				apdat_.DrawBalloon(g, 22, width / 2, 82);
			}
			else if (mode_ == 1 || mode_ == 2 || mode_ == 3)
			{
				// chipOffset stays 0 when no chip matched in InitGameEvent. The vehicle is then
				// drawn without a raised chip under it.
				int chipOffset = 0;
				if (value2_ != -1)
				{
					data.ChipModel chipModel = apdat_.chipModel_[value2_];
					chipOffset = data.ChipModel.heightList[3] - 4;
					// The chip model whose index is the subject's heightType_ is drawn first as
					// the raised base, at height 3 here. The subject chip is then drawn on top at
					// 0. Modes 5 and 6 use height 2 instead.
					apdat_.chipModel_[apdat_.chipModel_[value2_].heightType_].Draw(g, width / 2 - 30, 80 - chipOffset, 3);
					chipModel.Draw(g, width / 2 - 30, 80 - chipOffset, 0);
				}
				if (mode_ == 1)
				{
					apdat_.vehicleList_[value3_].DrawMain(g, width / 2 - 4, 80 - chipOffset + 16, 0, frame_ / 8, 1);
				}
				else if (mode_ == 2)
				{
					apdat_.vehicleList_[value3_].DrawMain(g, width / 2 + 2 + 6, 80 - chipOffset + 16 - 3 + 2, 0, frame_ / 8, 2);
				}
				else if (mode_ == 3)
				{
					apdat_.vehicleList_[value3_].DrawMain(g, width / 2, 80 - chipOffset + 16 - 3 + 2 + 8, 0, frame_ / 8, 2);
				}
			}
			else if (mode_ == 5)
			{
				data.ChipModel chipModel2 = apdat_.chipModel_[value1_];
				int chipOffset2 = data.ChipModel.heightList[2] - 4;
				apdat_.chipModel_[apdat_.chipModel_[value1_].heightType_].Draw(g, width / 2 - 30, 80 - chipOffset2, 2);
				chipModel2.Draw(g, width / 2 - 30, 80 - chipOffset2, 0);
			}
			else if (mode_ == 6)
			{
				int scrID = value1_;
				int index = value2_;
				int getNum = value3_;
				if (scrID == 25)
				{
					data.ChipModel chipModel3 = apdat_.chipModel_[index];
					int chipOffset3 = data.ChipModel.heightList[2] - 4;
					apdat_.chipModel_[apdat_.chipModel_[index].heightType_].Draw(g, width / 2 - 30, 80 - chipOffset3, 2);
					chipModel3.Draw(g, width / 2 - 30, 80 - chipOffset3, 0);
				}
				if (scrID == 26 || scrID == 27 || scrID == 28)
				{
					// When more than one item is gained, the icon moves 16 pixels left to make
					// room for a separator and the count on its right.
					int iconShift = (1 < getNum) ? -16 : 0;
					if (scrID == 26)
					{
						apdat_.consList_[index].DrawIcon(g, width / 2 - 8 + iconShift, 80);
					}
					if (scrID == 27)
					{
						apdat_.equipList_[index].DrawIcon(g, width / 2 - 8 + iconShift, 80);
					}
					if (scrID == 28)
					{
						apdat_.resCom_.DrawSeb(g, width / 2 - 8 + iconShift, 80, 44, index);
					}
					if (1 < getNum)
					{
						apdat_.resCom_.DrawSeb(g, width / 2 - 2, 84, 24, 10);
						apdat_.DrawNumImage(g, 24, getNum, width / 2 + 20, 84, 0, 2);
					}
				}
			}
			else if (mode_ == 7)
			{
				apdat_.resCom_.DrawSeb(g, width / 2 - 10, 80, 69);
				apdat_.resCom_.DrawSeb(g, width / 2 + 7 - 10, 84, 69);
				apdat_.resCom_.DrawSeb(g, width / 2 + 4 - 10, 78, 69);
			}
			else if (mode_ == 8)
			{
				int chipOffset4 = 0;
				if (value2_ != -1)
				{
					data.ChipModel chipModel4 = apdat_.chipModel_[value2_];
					chipOffset4 = data.ChipModel.heightList[3] - 4;
					apdat_.chipModel_[apdat_.chipModel_[value2_].heightType_].Draw(g, width / 2 - 30, 80 - chipOffset4, 3);
					chipModel4.Draw(g, width / 2 - 30, 80 - chipOffset4, 0);
				}
				data.VehicleModel vehicleModel = apdat_.vehicleList_[value1_];
				if (vehicleModel.moveType_ == 1)
				{
					vehicleModel.DrawMain(g, width / 2 - 4, 80 - chipOffset4 + 16, 0, frame_ / 8, 1);
				}
				else if (vehicleModel.moveType_ == 2)
				{
					vehicleModel.DrawMain(g, width / 2 + 2 + 6, 80 - chipOffset4 + 16 - 3 + 2, 0, frame_ / 8, 2);
				}
				else if (vehicleModel.moveType_ == 3)
				{
					// Move type 3 vehicles above level 0 are drawn 12 pixels higher. Their
					// animation uses frame_ directly instead of frame_/8.
					vehicleModel.DrawMain(g, width / 2, 80 - chipOffset4 + 16 - 3 + 2 + 8 - ((vehicleModel.lv_ == 0) ? 0 : 12), 0, frame_, 2);
				}
			}
			g.ClearClip();
			// From frame 17 the prompt icon animates and shows that confirm is now accepted.
			if (frame_ >= 17)
			{
				apdat_.resCom_.seb[29].Frame();
				apdat_.resCom_.DrawSeb(g, 196, 162, 29);
			}
		}

		/// <summary>
		/// With checkDialog, the form starts at step -1 so ProViewChange asks before fading.
		/// Without it, step 0 fades at once.
		/// </summary>
		public static SubForm CreateReturnHome(bool checkDialog)
		{
			SubForm subForm = new SubForm(TYPE_VIEW_CHANGE);
			subForm.mode_ = 0;
			if (checkDialog)
			{
				subForm.processStep_ = -1;
			}
			else
			{
				subForm.processStep_ = 0;
			}
			return subForm;
		}

		public static SubForm CreateArriveSearchIsland()
		{
			SubForm subForm = new SubForm(TYPE_VIEW_CHANGE);
			subForm.mode_ = 1;
			return subForm;
		}

		public static SubForm CreateMoveCamera(int posX, int posY)
		{
			SubForm subForm = new SubForm(TYPE_VIEW_CHANGE);
			subForm.mode_ = 2;
			subForm.selectX_ = posX;
			subForm.selectY_ = posY;
			return subForm;
		}

		/// <summary>
		/// Skips both fades. It starts the camera pan at step 2, and fadeFrame_ is set to 10, the
		/// value the fade steps reach before moving on. wait is the pan length in frames, where 0
		/// means 40.
		/// </summary>
		public static SubForm CreateMoveCamera(int posX, int posY, int wait)
		{
			SubForm subForm = new SubForm(TYPE_VIEW_CHANGE);
			subForm.mode_ = 2;
			subForm.selectX_ = posX;
			subForm.selectY_ = posY;
			subForm.value1_ = wait;
			subForm.processStep_ = 2;
			subForm.fadeFrame_ = 10;
			return subForm;
		}

		private void InitViewChange()
		{
		}

		private bool ProViewChange()
		{
			// On the first pass a dialog is pushed. When this form runs again, dialog_ holds the
			// answer and is cleared before use. Result 1 starts the trip home, and any other
			// result closes without moving. If the player is already on the home map, the form
			// closes at once.
			if (mode_ == 0 && processStep_ == -1)
			{
				if (apdat_.player_.IsCharHomeMap())
				{
					return Pop();
				}
				if (dialog_ == null)
				{
					dialog_ = MakeDialog(kairo.unity.util.Language.LT("<0>の探検を続けますか\n<1>に戻りますか", apdat_.player_.GetSearchIsland().GetName() + "\t" + apdat_.player_.GetHomeIsland().GetName()), "続ける\t家に帰る");
					return Push(dialog_);
				}
				int result = dialog_.result_;
				dialog_ = null;
				if (result == 1)
				{
					processStep_ = 0;
				}
				else
				{
					return Pop();
				}
			}
			// All forms are redrawn every frame so the fade is drawn over the current scene.
			apdat_.frmGame_.refreshTopBar_ = true;
			formMan_.DrawAllForms();
			// In step 0 the screen fades out until fadeFrame_ passes 10, and the map is switched
			// while it is covered. Mode 0 moves to map 0, centres on the home cell and sends the
			// player and every force human in humans_[2] home. Mode 1 moves to map 1 at the wharf.
			// Mode 2 only moves back to the home map.
			if (processStep_ == 0)
			{
				fadeFrame_++;
				if (10 < fadeFrame_)
				{
					if (mode_ == 0)
					{
						apdat_.player_.currentMapIndex_ = 0;
						apdat_.frmGame_.ChangeState(0);
						int[] cellCenter = game.Map.GetCellCenter((int) apdat_.player_.human_.homeX_, (int) apdat_.player_.human_.homeY_);
						apdat_.player_.SetCursor(0, cellCenter[0], cellCenter[1]);
						apdat_.frmGame_.SetCursor(cellCenter[0], cellCenter[1], false);
						apdat_.player_.human_.GoHome(true);
						for (int i = 0; i < apdat_.humans_[2].Size(); i++)
						{
							game.Human human = (game.Human) apdat_.humans_[2].ElementAt(i);
							if (human.enemyModel_.IsForce())
							{
								human.AddCommandHide(1);
								human.GoHome(true);
							}
						}
					}
					else if (mode_ == 1)
					{
						apdat_.player_.currentMapIndex_ = 1;
						apdat_.frmGame_.ChangeState(0);
						game.Map searchMap = apdat_.player_.GetSearchMap();
						searchMap.SetWharfCurPos();
						apdat_.player_.SetCursor(1, searchMap.curX_, searchMap.curY_);
						apdat_.frmGame_.SetCursor(searchMap.curX_, searchMap.curY_);
					}
					else if (mode_ == 2)
					{
						apdat_.player_.currentMapIndex_ = 0;
						apdat_.frmGame_.ChangeState(0);
						int[] cellCenter2 = game.Map.GetCellCenter((int) apdat_.player_.human_.homeX_, (int) apdat_.player_.human_.homeY_);
						apdat_.player_.SetCursor(0, cellCenter2[0], cellCenter2[1]);
						apdat_.frmGame_.SetCursor(cellCenter2[0], cellCenter2[1], false);
					}
					fadeFrame_ = 0;
					processStep_ = 1;
				}
			}
			else if (processStep_ == 1)
			{
				// Step 1 fades back in. Mode 0 then makes the home island the search island,
				// disposes and clears map slot 1, and shows the arrival dialog. Mode 2 goes on to
				// the camera pan.
				fadeFrame_++;
				if (10 < fadeFrame_)
				{
					if (mode_ == 0)
					{
						apdat_.player_.searchIslandIndex_ = (int) apdat_.player_.GetHomeIsland().id_;
						if (apdat_.player_.map_[1] != null)
						{
							apdat_.player_.map_[1].Dispose();
						}
						apdat_.player_.map_[1] = null;
						Push(MakeDialog("帰ってきました"));
						return Pop();
					}
					if (mode_ == 1)
					{
						return Pop();
					}
					if (mode_ == 2)
					{
						processStep_ = 2;
						return true;
					}
					return Pop();
				}
			}
			else if (processStep_ == 2)
			{
				// Each frame eases from the cursor's current position, which is read again every
				// frame, toward selectX_ and selectY_. After the duration has elapsed the form
				// closes.
				int duration = (value1_ == 0) ? 40 : value1_;
				frame_++;
				if (frame_ < duration)
				{
					int[] cursor = apdat_.player_.GetCursor();
					int x = KairoUiGraph.Easing(cursor[0], selectX_, duration, frame_, 80);
					int y = KairoUiGraph.Easing(cursor[1], selectY_, duration, frame_, 80);
					apdat_.player_.SetCursor(0, x, y);
					apdat_.frmGame_.SetCursor(x, y, false);
				}
				else
				{
					return Pop();
				}
			}
			return true;
		}

		private void DrawViewChange(Graphics g)
		{
			FadeEffect(g, processStep_ == 0, fadeFrame_);
		}

		public static SubForm CreateFindIsland(game.WorldChip wChip)
		{
			SubForm subForm = new SubForm(TYPE_FIND_ISLAND);
			subForm.wChip_ = wChip;
			return subForm;
		}

		private void InitFindIsland()
		{
			processStep_ = 0;
		}

		/// <summary>
		/// Steps 0 and 1 fade out to world-map state 4 and back, with the cursor on the home
		/// island's parent chip. Step 2 pans to wChip_ over 30 frames. Step 3 pushes the island's
		/// chips outward with a sideways shake. Step 4 raises them from 80 pixels below. Step 5
		/// plays an effect and a name label, then closes.
		/// </summary>
		private bool ProFindIsland()
		{
			formMan_.DrawAllForms();
			apdat_.frmGame_.refreshTopBar_ = true;
			apdat_.frmGame_.ResetOffscreen();
			if (processStep_ == 0)
			{
				formMan_.DrawAllForms();
				apdat_.frmGame_.refreshTopBar_ = true;
				fadeFrame_++;
				if (10 < fadeFrame_)
				{
					apdat_.frmGame_.ChangeState(4);
					game.WorldChip parentChip = apdat_.worldMap_.GetParentChip(apdat_.player_.GetHomeIsland());
					apdat_.frmGame_.SetCursor(parentChip.GetDrawX(), parentChip.GetDrawY(), false);
					apdat_.frmGame_.drawExMapFlag_ = true;
					apdat_.PlayBgm(-1);
					fadeFrame_ = 0;
					processStep_ = 1;
				}
			}
			else if (processStep_ == 1)
			{
				apdat_.frmGame_.refreshTopBar_ = true;
				formMan_.DrawAllForms();
				fadeFrame_++;
				if (10 < fadeFrame_)
				{
					frame_ = 0;
					processStep_ = 2;
				}
			}
			else if (processStep_ == 2)
			{
				frame_++;
				if (frame_ < 30)
				{
					int x = KairoUiGraph.Easing(apdat_.frmGame_.mapCursorX_, wChip_.GetDrawX(), 30, frame_, 80);
					int y = KairoUiGraph.Easing(apdat_.frmGame_.mapCursorY_, wChip_.GetDrawY(), 30, frame_, 80);
					apdat_.frmGame_.SetCursor(x, y, false);
				}
				else
				{
					ary1_ = new java.util.Vector();
					java.util.Vector islandGroup = apdat_.worldMap_.GetIslandGroup((int) wChip_.islandID_);
					// Collects the AX range and the smallest and largest draw positions. clipW and
					// clipH hold the largest drawX_ and drawY_ until they are turned into a width
					// and a height below.
					int minAX = int.MaxValue;
					int maxAX = int.MinValue;
					int minDrawX = int.MaxValue;
					int minDrawY = int.MaxValue;
					int clipW = int.MinValue;
					int clipH = int.MinValue;
					for (int i = 0; i < islandGroup.Size(); i++)
					{
						game.WorldChip worldChip = (game.WorldChip) islandGroup.ElementAt(i);
						if (worldChip.GetAX() < minAX)
						{
							minAX = worldChip.GetAX();
						}
						if (maxAX < worldChip.GetAX())
						{
							maxAX = worldChip.GetAX();
						}
						if (worldChip.drawX_ < minDrawX)
						{
							minDrawX = worldChip.drawX_;
						}
						if (worldChip.drawY_ < minDrawY)
						{
							minDrawY = worldChip.drawY_;
						}
						if (clipW < worldChip.drawX_)
						{
							clipW = worldChip.drawX_;
						}
						if (clipH < worldChip.drawY_)
						{
							clipH = worldChip.drawY_;
						}
					}
					// The shared clip starts 18 pixels above the top chip and reaches 20 pixels
					// right of and 9 below the last chip origin. For drawX 100..160 and drawY
					// 50..80, this gives {100, 32, 80, 57}.
					minDrawY -= 18;
					clipW = clipW - minDrawX + 20;
					clipH = clipH - minDrawY + 9;
					// Chips with AX below the centre column slide to column minAX-1, and the
					// others to maxAX+1, keeping their AY. The end point uses X = AX*10 - AY*10
					// and Y = AY*5 + AX*5. With minAX 3, maxAX 6 and a centre of 4, a chip at AX 3
					// and AY 2 ends at (0, 20).
					int centerAX = minAX + (maxAX - minAX) / 2;
					for (int j = 0; j < islandGroup.Size(); j++)
					{
						game.WorldChip worldChip2 = (game.WorldChip) islandGroup.ElementAt(j);
						worldChip2.clip_ = new int[] { minDrawX, minDrawY, clipW, clipH };
						int startX = worldChip2.drawX_;
						int startY = worldChip2.drawY_;
						int endX = ((int) worldChip2.GetAX() < centerAX) ? ((minAX - 1) * 10 - (int) worldChip2.GetAY() * 10) : ((maxAX + 1) * 10 - (int) worldChip2.GetAY() * 10);
						int endY = ((int) worldChip2.GetAX() < centerAX) ? ((int) worldChip2.GetAY() * 5 + (minAX - 1) * 5) : ((int) worldChip2.GetAY() * 5 + (maxAX + 1) * 5);
						int work1 = 0;
						int work2 = 0;
						// Each entry pairs the int[] of start and end positions with its chip.
						// Later steps rewrite both the array and the chip's draw fields.
						ary1_.AddElement(new object[]
						{
							new int[] { startX, startY, endX, endY, work1, work2 },
							worldChip2
						});
					}
					frame_ = 0;
					apdat_.PlaySe(33);
					processStep_ = 3;
				}
			}
			else if (processStep_ == 3)
			{
				int idxStartX = 0;
				int idxStartY = 1;
				int idxEndX = 2;
				int idxEndY = 3;
				frame_++;
				apdat_.frmGame_.shakeX_ = frame_ % 2;
				if (frame_ <= 40)
				{
					for (int k = 0; k < ary1_.Size(); k++)
					{
						object[] entry = (object[]) ary1_.ElementAt(k);
						int[] pos = (int[]) entry[0];
						game.WorldChip worldChip3 = (game.WorldChip) entry[1];
						// Positions are eased in tenths of a pixel and divided back. During this
						// step Y is offset by 1.
						worldChip3.drawX_ = KairoUiGraph.Easing(pos[idxStartX] * 10, pos[idxEndX] * 10, 40, frame_, 80) / 10;
						worldChip3.drawY_ = KairoUiGraph.Easing(pos[idxStartY] * 10, pos[idxEndY] * 10, 40, frame_, 80) / 10 + 1;
					}
				}
				else
				{
					// After frame 40 the island's sea is hidden. Each chip jumps to its start
					// position moved 80 pixels lower, and the end slots are overwritten with that
					// lowered point so step 4 eases from there back to the start.
					processStep_ = 4;
					frame_ = 0;
					apdat_.islandList_[(int) wChip_.islandID_].hideSea_ = 1;
					for (int l = 0; l < ary1_.Size(); l++)
					{
						object[] entry2 = (object[]) ary1_.ElementAt(l);
						int[] pos2 = (int[]) entry2[0];
						game.WorldChip worldChip4 = (game.WorldChip) entry2[1];
						worldChip4.drawX_ = pos2[idxStartX];
						worldChip4.drawY_ = pos2[idxStartY] + 80;
						pos2[idxEndX] = pos2[idxStartX];
						pos2[idxEndY] = pos2[idxStartY] + 80;
					}
				}
			}
			else if (processStep_ == 4)
			{
				int idxStartX2 = 0;
				int idxStartY2 = 1;
				int idxEndX2 = 2;
				int idxEndY2 = 3;
				frame_++;
				if (frame_ < 60)
				{
					apdat_.frmGame_.shakeX_ = shakeListX[frame_ % shakeListX.Length];
				}
				else
				{
					apdat_.frmGame_.shakeX_ = 0;
				}
				if (frame_ <= 72)
				{
					for (int m = 0; m < ary1_.Size(); m++)
					{
						object[] entry3 = (object[]) ary1_.ElementAt(m);
						int[] pos3 = (int[]) entry3[0];
						game.WorldChip worldChip5 = (game.WorldChip) entry3[1];
						// The rise takes 60 frames. The loop runs to frame 72 so the chips hold
						// their final place while the vertical shake plays. The first shakeListY
						// entries are used at full size, and later frames cycle the list at half
						// size.
						worldChip5.drawX_ = KairoUiGraph.Easing(pos3[idxEndX2] * 10, pos3[idxStartX2] * 10, 60, frame_, 0) / 10;
						worldChip5.drawY_ = KairoUiGraph.Easing(pos3[idxEndY2] * 10, pos3[idxStartY2] * 10, 60, frame_, 0) / 10;
					}
					if (frame_ == 60)
					{
						apdat_.PlaySe(27);
					}
					if (60 <= frame_)
					{
						int shakeIndex = frame_ - 60;
						if (shakeIndex < shakeListY.Length)
						{
							apdat_.frmGame_.shakeY_ = shakeListY[shakeIndex];
						}
						else
						{
							apdat_.frmGame_.shakeY_ = shakeListY[shakeIndex % shakeListY.Length] / 2;
						}
					}
				}
				else
				{
					// After frame 72 the clips are removed and step 5 starts. value1_ becomes the
					// effect frame, value2_ the label timer, value3_ the effect-finished flag, and
					// value4_ the label-hidden flag, which starts at 1.
					for (int n = 0; n < ary1_.Size(); n++)
					{
						object[] entry4 = (object[]) ary1_.ElementAt(n);
						game.WorldChip worldChip6 = (game.WorldChip) entry4[1];
						worldChip6.clip_ = null;
					}
					value1_ = 0;
					value2_ = 0;
					value3_ = 0;
					value4_ = 1;
					processStep_ = 5;
				}
			}
			else if (processStep_ == 5)
			{
				// Effect 35 advances and wraps at its maximum frame. The label appears from effect
				// frame 16, and the effect stops once it wraps back to 0. The form closes after
				// the label has shown for 41 frames.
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
					value2_++;
					if (40 < value2_)
					{
						apdat_.frmGame_.drawExMapFlag_ = false;
						apdat_.player_.UpdataMapInfo();
						return Pop();
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Steps 2 to 4 draw nothing here. They animate only by changing the chips' drawX_ and
		/// drawY_.
		/// </summary>
		private void DrawFindIsland(Graphics g)
		{
			if (processStep_ == 0 || processStep_ == 1)
			{
				FadeEffect(g, processStep_ == 0, fadeFrame_);
				return;
			}
			if (processStep_ != 3)
			{
				if (processStep_ == 5)
				{
					int offsetX = GameForm.VIEW_X - apdat_.frmGame_.camX_;
					int offsetY = GameForm.VIEW_Y - apdat_.frmGame_.camY_;
					int labelX = wChip_.GetDrawX() + 10 + offsetX - 61;
					int labelY = wChip_.GetDrawY() + 5 + offsetY - 25 - 30;
					if (value4_ == 0)
					{
						// progress grows by 204 per label frame and is capped at 4096. The cap is
						// first reached at frame 21 (204×20 = 4080, 204×21 = 4284), and the second
						// Bezier coordinate gives the label's vertical bounce.
						int progress = 204 * value2_;
						if (4096 < progress)
						{
							progress = 4096;
						}
						int bounce = kairo.unity.graph.Graph.Bezier(0, 0, 0, -40, 0, -10, progress, null)[1];
						apdat_.resGame_.DrawSeb(g, labelX, labelY + bounce, 17, 0, 0);
						apdat_.resGame_.DrawSeb(g, labelX + 16, labelY + 16 + bounce, 24);
						g.SetColor(main.AppData.COLOR_FONT_BLACK);
						g.DrawString(wChip_.GetIsland().GetName(), (float) (wChip_.GetDrawX() + 10 + offsetX), (float) (labelY + 4 + bounce), 2);
					}
					if (value3_ == 0)
					{
						apdat_.DrawEffect(g, wChip_.GetDrawX() + 10 + offsetX, wChip_.GetDrawY() + 5 + offsetY, 35, value1_);
					}
				}
			}
		}

		public static SubForm CreateIslnadAllClear(data.Island island)
		{
			SubForm subForm = new SubForm(TYPE_ISLAND_ALL_CLEAR);
			subForm.island_ = island;
			return subForm;
		}

		private void InitIslandAllClaer()
		{
			ary1_ = new java.util.Vector();
		}

		private bool ProIslandAllClaer()
		{
			return true;
		}

		private void DrawIslandAllClaer(Graphics g)
		{
		}

		/// <summary>
		/// Marks every trophy with newDelete_ = 1 and lists those whose find_ is 0. Every entry of
		/// trophyList_ must be non-null.
		/// </summary>
		private void InitTrophy()
		{
			ary1_ = new java.util.Vector();
			for (int i = 0; i < apdat_.trophyList_.Length; i++)
			{
				data.Trophy trophy = apdat_.trophyList_[i];
				trophy.newDelete_ = 1;
				if (trophy.find_ == 0)
				{
					ary1_.AddElement(trophy);
				}
			}
		}

		private bool ProTrophy()
		{
			// An empty list closes the form at once.
			if (ary1_.Size() <= 0)
			{
				return Pop();
			}
			ScrollControl(ary1_.Size(), 4);
			// new_ is set only on listed trophies whose newDelete_ is 0. Since InitTrophy set it
			// to 1 for all of them, this covers only entries changed back to 0 after that.
			if (apdat_.IsPushSoftLabel(3))
			{
				for (int i = 0; i < ary1_.Size(); i++)
				{
					data.Trophy trophy = (data.Trophy) ary1_.ElementAt(i);
					if (trophy.newDelete_ == 0)
					{
						trophy.new_ = 1;
					}
				}
				return Pop();
			}
			return true;
		}
	}
}
