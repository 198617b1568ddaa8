/*
 * Implements several SubForm modes, each as a per-tick Pro method that advances processStep_ and
 * returns the result of Push, Pop or true, paired with a Draw method that renders according to the
 * same processStep_. The modes share fields: ary1_ holds the mode's list, select_ and scrollValue_
 * hold cursor and scroll position, value1_ and frame_ hold per-mode counters, and dialog_ holds a
 * pushed child form whose result_ and type_ are read on a later tick. The capture flow chains
 * child dialogs, enemy-box updates and a result scene. The research-end flow builds rows from the
 * research's findScript_ entries, animates them one by one, and calls ResearchEnd only when the
 * player dismisses the final list.
 */
using UnityEngine;
using game;
using main;
using surface;
using data;
using form;
using panel;
using kairo.unity.ui;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.util;
using kairo.unity.graph;
using java;

namespace form
{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		/// <summary>
		/// Draws only in steps 0 and 1. ary1_ holds Equip objects and select_ indexes it. value1_
		/// is the slot passed to both DrawEquipSlot and CheckEquip. When CheckEquip returns 0, the
		/// preview slots blink: value4_ / 8 % 2 toggles every 8 ticks. Results 3 and 2 each produce
		/// a warning label instead.
		/// </summary>
		private void DrawEquipList(Graphics g)
		{
			if (this.processStep_ == 0 || this.processStep_ == 1)
			{
				int num = 223;
				int num2 = 174;
				apdat_.DrawWindow(g, num, num2, WINDOW_OFFSET_Y, "そうび一覧", true);
				apdat_.resWindowItem_.DrawSeb(g, 9f, 21f, 7);
				g.SetColor(97, 92, 55);
				g.DrawText("そうび", 13f, 26f, 47f, 2);
				data.Equip equip = (data.Equip)this.ary1_.ElementAt(this.select_);
				data.Enemy enemy = this.targetEnemy_;
				this.DrawEquipSlot(g, enemy, 111, 23, this.value1_);
				int num3 = enemy.CheckEquip(equip, this.value1_);
				if (this.value4_ / 8 % 2 == 0 && num3 == 0)
				{
					for (int i = 0; i < equip.GetSlotNum(); i++)
					{
						// Each preview cell sits 20 px to the right of the previous one, starting
						// at the enemy's current equip slot for value1_. The sprite variant is 1
						// for a nonzero type_ and 2 otherwise.
						apdat_.resWindowItem_.DrawSeb(g, 111 + enemy.GetEquipSlot(this.value1_) * 20 + i * 20, 23f, 1, (equip.type_ != 0) ? 1 : 2);
					}
				}
				string text = string.Empty;
				if (num3 == 3)
				{
					text = "不足";
				}
				else if (num3 == 2)
				{
					text = "武器ｵｰﾊﾞｰ";
				}
				if (0 < java.lang.StringEx.Length(text))
				{
					// The label box is 12 px wider than the text and centred on x 159. For
					// example, a 40 px text gives num4 = 52 and num6 = 133.
					int num4 = g.GetFont(null).StringWidth(text) + 12;
					int num5 = 17;
					int num6 = 159 - num4 / 2;
					int num7 = 22;
					g.SetColor(254, 170, 97);
					g.DrawRect((float)num6, (float)num7, (float)(num4 - 1), (float)(num5 - 1));
					g.SetColor(254, 249, 245);
					g.DrawRect((float)(num6 + 1), (float)(num7 + 1), (float)(num4 - 2 - 1), (float)(num5 - 2 - 1));
					g.SetColor(255, 220, 110);
					g.FillRect((float)(num6 + 2), (float)(num7 + 2), (float)(num4 - 4), (float)(num5 - 4));
					g.SetColor(255, 0, 0);
					g.DrawString(text, (float)(num6 + 6), (float)(num7 + 3));
				}
				DrawScroll(g, 216, 42, 109, this.ary1_.Size(), 6);
				apdat_.DrawBox(g, 9, 41, 204, 109);
				int num8 = 0;
				string text2 = null;
				// Shows six rows starting at scrollValue_, spaced 16 px apart. It stops early once
				// j passes the last index, so a short list leaves the remaining rows blank.
				for (int j = this.scrollValue_; j < this.scrollValue_ + 6; j++)
				{
					if (this.ary1_.Size() - 1 < j)
					{
						break;
					}
					if (this.select_ == j)
					{
						g.SetColor(AppData.COLOR_COMMAND_BG);
						g.FillRect(17f, (float)(48 + num8), 189f, 15f);
						if (this.processStep_ == 0)
						{
							apdat_.resCom_.DrawSeb(g, 211f, (float)(56 + num8), 5);
						}
					}
					if (this.processStep_ == 0)
					{
						// The row index j is ORed into the touch value, so the touch handler can
						// tell which row was hit. Touches are registered only while selecting
						// (step 0).
						GameView.AddTouch(g, 11, 17, 48 + num8, 189, 15, 131072 | j, TouchOption.Create(16));
					}
					data.Equip equip2 = (data.Equip)this.ary1_.ElementAt(j);
					// Drawing a row sets newDelete_ to 0 on that Equip, so merely being displayed
					// changes the item's state.
					equip2.newDelete_ = 0;
					if (text2 == null)
					{
						equip2.DrawIcon(g, 20, 48 + num8);
					}
					g.SetColor(AppData.COLOR_FONT_BLACK);
					g.DrawString(equip2.name_, 41f, (float)(49 + num8));
					apdat_.DrawNumStar(g, equip2.GetSlotNum(), 134, 55 + num8);
					apdat_.DrawNumImage(g, 49, (long)equip2.GetNum(), 194, 51 + num8, 0, 4);
					// A marker is drawn beside rows whose new_ is 0.
					if (equip2.new_ == 0)
					{
						apdat_.resCom_.DrawSeb(g, 4f, (float)(48 + num8 + 4), 20);
					}
					num8 += 16;
				}
				g.SetColor(222, 222, 222);
				g.FillRect(151f, 42f, 2f, 106f);
				g.SetColor(AppData.COLOR_FONT_BLUE);
				// The explanation always belongs to the selected equip, not to the top visible
				// row. It is centred at num / 2.
				g.DrawString(equip.GetExplain(), (float)(num / 2), 155f, 2);
				if (this.processStep_ == 1)
				{
					// Step 1 keeps the list visible and overlays the result for the selected
					// equip.
					this.DrawEquipResult(g, (data.Equip)this.ary1_.ElementAt(this.select_), this.targetEnemy_, this.frame_);
				}
			}
		}

		private void InitCaptureEvent()
		{
			SetEvent(2);
		}

		/// <summary>
		/// Step 0 runs event 9 and pushes a type 36 child that shares targetEnemy_. Step 1 handles
		/// that child's answer or a replacement choice. Step 2 handles the rename question. Step 3
		/// waits on the result scene.
		/// </summary>
		private bool ProCaptureEvent()
		{
			if (this.processStep_ == 0)
			{
				apdat_.eventList_[9].ExeEvent();
				this.dialog_ = new SubForm(36);
				this.dialog_.targetEnemy_ = this.targetEnemy_;
				this.processStep_ = 1;
				return base.Push(this.dialog_);
			}
			if (this.processStep_ == 1)
			{
				if (this.dialog_ != null)
				{
					// The result and type are copied and dialog_ is cleared before branching, so a
					// dialog is read only once.
					int result_ = this.dialog_.result_;
					int type_ = this.dialog_.type_;
					this.dialog_ = null;
					bool flag = false;
					// For a type 37 child, a result other than -1 is an index into enemyBox_. That
					// enemy is removed through GoodBayEnemy, and flag makes the capture proceed as
					// if accepted. A result of -1 reopens the type 36 dialog.
					if (type_ == 37)
					{
						if (result_ != -1)
						{
							data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(result_);
							apdat_.eventList_[12].ExeEvent(enemy.name_);
							apdat_.player_.GoodBayEnemy(result_);
							flag = true;
						}
						else
						{
							this.dialog_ = new SubForm(36);
							this.dialog_.targetEnemy_ = this.targetEnemy_;
							return base.Push(this.dialog_);
						}
					}
					if (type_ == 36 || flag)
					{
						// Result 0 from type 36, or a completed removal, accepts the capture. Any
						// other answer runs event 12 and closes the form.
						if (result_ == 0 || flag)
						{
							this.processStep_ = 2;
							// Capacity is 45: with 44 enemies the new one is added (44 + 1 <= 45);
							// with 45 the code runs event 11 and offers CreateEnemyGoodBay,
							// returning to step 1.
							if (apdat_.player_.enemyBox_.Size() + 1 <= 45)
							{
								apdat_.player_.AddEnemyBox(this.targetEnemy_);
								game.Player player_ = apdat_.player_;
								java.util.Vector force = player_.GetForce();
								// Value 2 remains unless a free force slot is found. It selects
								// the three-line message in DrawCaptureEvent.
								this.value1_ = 2;
								int forceMax = player_.GetForceMax();
								// Gives targetEnemy_ the first index whose force entry has a
								// different ID, or else the first index past the end of force. For
								// example, IDs 0,1,3 with a max of 5 give slot 2; IDs 0,1,2 give
								// slot 3.
								if (0 < forceMax - force.Size())
								{
									for (int i = 0; i < forceMax; i++)
									{
										if (i < force.Size())
										{
											data.Enemy enemy2 = (data.Enemy)force.ElementAt(i);
											if (enemy2.GetForceID() != i)
											{
												this.targetEnemy_.SetForceID(i);
												// Slots below 3 select message 0 and higher slots
												// select message 1.
												this.value1_ = ((i < 3) ? 0 : 1);
												break;
											}
										}
										else
										{
											this.targetEnemy_.SetForceID(i);
											this.value1_ = ((i < 3) ? 0 : 1);
											break;
										}
									}
								}
								apdat_.eventList_[10].ExeEvent(this.targetEnemy_.name_);
								// With processStep_ now 2, this yes/no dialog's result is read in
								// the step 2 branch.
								this.dialog_ = MakeDialog(Language.LT("<0>の\n名前を変更しますか", this.targetEnemy_.name_), "はい	いいえ");
								return base.Push(this.dialog_);
							}
							apdat_.eventList_[11].ExeEvent();
							this.dialog_ = this.CreateEnemyGoodBay(0);
							this.processStep_ = 1;
							return base.Push(this.dialog_);
						}
						apdat_.eventList_[12].ExeEvent(this.targetEnemy_.name_);
						return Pop();
					}
				}
			}
			else if (this.processStep_ == 2)
			{
				if (this.dialog_ != null)
				{
					this.jingle_ = 16;
					// Step 3 is set before the answer is checked, so both answers lead to the
					// result scene.
					this.processStep_ = 3;
					if (this.dialog_.result_ == 0)
					{
						// The soft labels are blanked and pushed to the canvas before the name
						// panel opens. The finally block restores them even if Show throws.
						base.SetSoftLabel(string.Empty, string.Empty);
						this.canvas_.UpdateSoftLabel();
						this.dialog_ = null;
						try
						{
							MainPanel mainPanel = new MainPanel("名前の変更", this.targetEnemy_.name_, 10);
							// A null name keeps the existing name. Either way, the top bar is
							// flagged for refresh and all forms are redrawn.
							mainPanel.Show(this.canvas_, delegate(string name)
							{
								if (name != null)
								{
									this.targetEnemy_.name_ = name;
								}
								apdat_.frmGame_.refreshTopBar_ = true;
								this.formMan_.DrawAllForms();
							});
							return true;
						}
						finally
						{
							this.SetSoftlabel();
						}
					}
					this.dialog_ = null;
				}
			}
			else if (this.processStep_ == 3)
			{
				// A pulse before frame 21 only jumps frame_ to 20, skipping the reveal. The next
				// tick makes it 21, so a second pulse is needed to close. For example, a press at
				// frame 5 sets frame_ to 20 and the next press closes the scene.
				bool flag2 = this.canvas_.CheckKeyPulse(1048576);
				this.frame_++;
				if (20 < this.frame_ && flag2)
				{
					// Closing finalizes the capture: FindSkill, then AddMapEnemy. Event 156 and
					// flag 8 run on every capture made while the box holds more than 3 enemies.
					this.targetEnemy_.FindSkill();
					apdat_.player_.AddMapEnemy(this.targetEnemy_);
					if (3 < apdat_.player_.enemyBox_.Size())
					{
						apdat_.eventList_[156].ExeEvent();
						apdat_.player_.EventFlagOn(8);
					}
					return Pop();
				}
				if (flag2)
				{
					this.frame_ = 20;
				}
			}
			return true;
		}

		/// <summary>
		/// Renders only step 3. The scene is clipped to the picture frame. The player animation
		/// loops over the length of body sprite 42, and the effect blinks on alternate cycles of
		/// effect sprite 23.
		/// </summary>
		private void DrawCaptureEvent(Graphics g)
		{
			if (this.processStep_ == 3)
			{
				GameView.AddTouch(4);
				int num = 218;
				int num2 = 179;
				apdat_.DrawWindow(g, num, num2, WINDOW_OFFSET_Y, "イベント", true);
				apdat_.DrawBox(g, 10, 26, 198, 144);
				g.SetColor(AppData.COLOR_FONT_GRAY);
				g.DrawRect(19f, 34f, 179f, 79f);
				g.SetClip(20f, 35f, 178f, 78f);
				this.resEvent_.DrawSeb(g, 19f, 34f, 0);
				if (apdat_.player_.CheckEnemyTruck())
				{
					apdat_.resGame_.DrawSeb(g, 62f, 101f, 33, 0);
				}
				apdat_.player_.Draw(g, 82, 101, 42, this.frame_ % apdat_.resBody_.seb[42].GetMaxFrame());
				this.targetEnemy_.SetSeb(3);
				this.targetEnemy_.Frame();
				this.targetEnemy_.Draw(g, 135, 101, 0);
				if (this.frame_ / apdat_.resEffect_.seb[23].GetMaxFrame() % 2 == 0)
				{
					apdat_.resEffect_.DrawSeb(g, 106f, 64f, 23, this.frame_);
				}
				g.ClearClip();
				// The text clip height eases from 0 to 56 over 20 frames, so the message slides
				// into view as frame_ grows.
				g.SetClip(10f, 114f, 200f, (float)Graph.Easing(0, 56, 20, this.frame_, 80));
				string[] array = null;
				if (this.value1_ == 0)
				{
					array = new string[]
					{
						Language.LT("<0>が仲間になった!", this.targetEnemy_.name_)
					};
				}
				else if (this.value1_ == 1)
				{
					array = new string[]
					{
						Language.LT("<0>が仲間になった!", this.targetEnemy_.name_),
						"元気に運搬車に入って行った"
					};
				}
				else if (this.value1_ == 2)
				{
					array = new string[]
					{
						Language.LT("<0>が仲間になった!", this.targetEnemy_.name_),
						"仲間がいっぱいで",
						"島に向かいました。"
					};
				}
				g.SetColor(AppData.COLOR_FONT_BLUE);
				// The block is centred vertically. For three lines num3 is 123, and the lines draw
				// at y 121, 136 and 151.
				int num3 = 137 - (array.Length - 1) * 7;
				for (int i = 0; i < array.Length; i++)
				{
					g.DrawString(array[i], (float)(num / 2), (float)(num3 + i * 15 - 2), 2);
				}
				apdat_.resCom_.seb[29].Frame();
				apdat_.resCom_.DrawSeb(g, 192f, 163f, 29);
				g.ClearClip();
			}
		}

		/// <summary>
		/// Builds one int[] { skill index, count } for each skill whose find_ is not 1. The count
		/// is the number of enemyBox_ members whose CheckSkill returns true. The cost grows with
		/// skills × box size.
		/// </summary>
		private void InitSkillList()
		{
			this.ary1_ = new java.util.Vector();
			for (int i = 0; i < apdat_.skillList_.Length; i++)
			{
				data.Skill skill = apdat_.skillList_[i];
				if (skill.find_ != 1)
				{
					int num = 0;
					for (int j = 0; j < apdat_.player_.enemyBox_.Size(); j++)
					{
						data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(j);
						if (enemy.CheckSkill(skill))
						{
							num++;
						}
					}
					this.ary1_.AddElement(new int[]
					{
						i,
						num
					});
				}
			}
		}

		private bool ProSkillList()
		{
			// An empty list pops this form and pushes a message dialog in its place.
			if (this.ary1_.Size() <= 0)
			{
				Pop();
				return base.Push(MakeDialog("発見された特技はありません"));
			}
			base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);
			if (0 < this.ary1_.Size())
			{
				if (this.canvas_.CheckKeyRepeat(65536))
				{
					// Adding the size before the modulo keeps the index non-negative. With 5
					// entries, moving up from 0 gives (0 - 1 + 5) % 5 = 4, and moving down from 4
					// wraps to 0.
					this.select_ = (this.select_ - 1 + this.ary1_.Size()) % this.ary1_.Size();
				}
				if (this.canvas_.CheckKeyRepeat(262144))
				{
					this.select_ = (this.select_ + 1 + this.ary1_.Size()) % this.ary1_.Size();
				}
			}
			if (apdat_.IsPushSoftLabel(3) || this.canvas_.CheckKeyPulse(1048576))
			{
				return Pop();
			}
			return true;
		}

		private void DrawSkillList(Graphics g)
		{
			// An empty list is popped in ProSkillList, so nothing is drawn here.
			if (this.ary1_.Size() <= 0)
			{
				return;
			}
			int width = 223;
			int height = 126;
			base.DrawWindow(g, width, height, WINDOW_OFFSET_Y, "発見した特技図鑑", this.select_, this.ary1_.Size(), true);
			int[] array = (int[])this.ary1_.ElementAt(this.select_);
			data.Skill skill = apdat_.skillList_[array[0]];
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(skill.name_, (float)(width / 2), 25f, 2);
			g.SetColor(AppData.COLOR_FONT_GRAY);
			g.DrawString("消費", 159f, 25f);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString((long)skill.useMP_, 197f, 25f, 2);
			apdat_.DrawBox(g, 9, 41, 204, 61);
			g.SetColor(AppData.COLOR_FONT_BLACK);
			g.DrawString(skill.explain_, (float)(width / 2), 66f, 2);
			// array[1] is the count stored by InitSkillList. Zero selects the alternate line.
			if (0 < array[1])
			{
				g.DrawString(Language.LT("<0>体が覚えています", (long)array[1]), (float)(width / 2), 106f, 2);
				return;
			}
			g.DrawString("誰も覚えていません", (float)(width / 2), 106f, 2);
		}

		/// <summary>
		/// Mode 39 runs ProResearchEnd and DrawResearchEnd on the given research.
		/// </summary>
		public static SubForm CreateResearchEnd(data.Research res)
		{
			return new SubForm(39)
			{
				research_ = res
			};
		}

		/// <summary>
		/// Nothing to prepare; ary1_ is built in ProResearchEnd once the report is acknowledged.
		/// </summary>
		private void InitResearchEnd()
		{
		}

		private bool ProResearchEnd()
		{
			// The sound plays on the first tick, and input is ignored until frame 11 so an earlier
			// press cannot dismiss the report.
			if (this.processStep_ == 0)
			{
				this.frame_++;
				if (this.frame_ == 1)
				{
					apdat_.PlaySe(17);
				}
				if (10 < this.frame_ && this.canvas_.CheckKeyPulse(1048576))
				{
					apdat_.eventList_[13].ExeEvent(this.research_.name_);
					// When GetOneHourRatio is at most 1, the research does not finish.
					// progressPoint_ is reset to 70% of the cost (for example, cost 250 gives 175)
					// and the form closes.
					if (this.research_.GetOneHourRatio() <= 1)
					{
						this.research_.progressPoint_ = this.research_.GetCost() * 70 / 100;
						apdat_.eventList_[15].ExeEvent();
						return Pop();
					}
					apdat_.eventList_[14].ExeEvent();
					this.ary1_ = new java.util.Vector();
					for (int i = 0; i < this.research_.GetNowInfo().findScript_.Length; i++)
					{
						// Row layout: [0] script index, [1] phase, [2] phase timer, [3] x, [4] y,
						// [5] button flag, [6] arrow flag, [7] saved x, [8] saved y. Rows from the
						// fourth onward all start at y 113 (51 + 62), the third visible slot. For
						// example, i = 1 gives y 82 and i = 4 gives 113.
						this.ary1_.AddElement(new int[]
						{
							i,
							0,
							0,
							204,
							51 + ((i < 3) ? (i * 31) : 62),
							0,
							1,
							204,
							51 + ((i < 3) ? (i * 31) : 62)
						});
					}
					this.value1_ = 0;
					this.processStep_ = 1;
				}
			}
			else if (this.processStep_ == 1)
			{
				// value1_ is the row currently animating. Each row finishes its phases before the
				// next one starts.
				if (this.value1_ < this.ary1_.Size())
				{
					int num = 1;
					int num2 = 2;
					int num3 = 3;
					int num4 = 4;
					int num5 = 5;
					int num6 = 6;
					int num7 = 7;
					int num8 = 8;
					int[] array = (int[])this.ary1_.ElementAt(this.value1_);
					bool flag = this.canvas_.CheckKeyPulse(1048576);
					// Phase 0 slides the row in from x 204 to 20 over 20 ticks, and a key press
					// jumps to the end. From the fourth row on, earlier rows ease up 31 px over 5
					// ticks from their saved y to make room.
					if (array[num] == 0)
					{
						array[num2]++;
						if (array[num2] <= 20)
						{
							if (flag)
							{
								array[num2] = 20;
							}
							array[num3] = Graph.Easing(204, 20, 20, array[num2], 80);
							if (3 <= this.value1_)
							{
								for (int j = 0; j < this.value1_; j++)
								{
									int[] array2 = (int[])this.ary1_.ElementAt(j);
									array2[num4] = Graph.Easing(array2[num8], array2[num8] - 31, 5, array[num2], 80);
								}
							}
						}
						else
						{
							apdat_.PlaySe(15);
							array[num] = 1;
							array[num2] = 0;
							// Saves every row's current position as its new start, so the next
							// row's upward shift begins from where rows now stand.
							for (int k = 0; k < this.ary1_.Size(); k++)
							{
								int[] array3 = (int[])this.ary1_.ElementAt(k);
								array3[num7] = array3[num3];
								array3[num8] = array3[num4];
							}
						}
					}
					else if (array[num] == 1)
					{
						// Phase 1 holds the button flag for up to 5 ticks, or until a key press,
						// then clears it.
						array[num2]++;
						array[num5] = 1;
						if (5 < array[num2] || flag)
						{
							array[num2] = 0;
							array[num] = 2;
							array[num5] = 0;
						}
					}
					else if (array[num] == 2 || flag)
					{
						// Phase 2 clears the arrow flag and, after 10 ticks, advances to the next
						// row and scrolls to keep it in view.
						array[num2]++;
						array[num6] = 0;
						if (10 < array[num2])
						{
							this.value1_++;
							this.ScrollUpdate(this.value1_, 1, this.value1_ - 1);
						}
					}
				}
				else
				{
					// After the last row, the scroll is left at its final position: size - 3 for
					// three or more rows, otherwise 0.
					if (this.ary1_.Size() < 3)
					{
						this.scrollValue_ = 0;
					}
					else
					{
						this.scrollValue_ = this.ary1_.Size() - 2 - 1;
					}
					this.processStep_ = 2;
				}
			}
			else if (this.processStep_ == 2)
			{
				base.SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3]);
				int num9 = 1;
				// The scroll range shows three rows per position. Five rows give 3 positions (0 to
				// 2); fewer than 3 rows give one position per row.
				if (this.ary1_.Size() < 3)
				{
					num9 = this.ary1_.Size();
				}
				else
				{
					num9 = this.ary1_.Size() - 2;
				}
				if (this.canvas_.CheckKeyRepeat(131072))
				{
					this.scrollValue_ = (this.scrollValue_ - 1 + num9) % num9;
				}
				if (this.canvas_.CheckKeyRepeat(524288))
				{
					this.scrollValue_ = (this.scrollValue_ + 1 + num9) % num9;
				}
				if (this.canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))
				{
					// This is the only place in this flow where ResearchEnd is called.
					this.research_.ResearchEnd();
					return Pop();
				}
			}
			return true;
		}

		private void DrawResearchEnd(Graphics g)
		{
			if (this.processStep_ == 0)
			{
				int num = 214;
				int num2 = 117;
				apdat_.DrawWindow(g, num, num2, WINDOW_OFFSET_Y, "ﾁﾝﾊﾟﾝ少年から報告", true);
				apdat_.DrawBox(g, 6, 24, 202, 84);
				apdat_.resWindowItem_.DrawSeb(g, 11f, 28f, 0);
				apdat_.resWindowItem_.DrawSeb(g, 19f, 61f, 8);
				apdat_.resChinpan_.DrawSeb(g, 72f, 88f, 0);
				apdat_.resCom_.DrawSeb(g, 72f, 60f, 53, 7);
				apdat_.DrawNumResearchIcon(g, this.research_, 102, 41, this.research_.end_ + 1);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawText(this.research_.name_, 122f, 42f, 72f, 0);
				g.DrawString("研究に動きがあった", 94f, 65f);
				g.DrawString("ようです", 94f, 82f);
				// The continue arrow blinks every 8 frames.
				if (this.frame_ / 8 % 2 == 0)
				{
					apdat_.resCom_.DrawSeb(g, 195f, 102f, 19, 3);
				}
				GameView.AddTouch(4);
				return;
			}
			if (this.processStep_ == 1 || this.processStep_ == 2)
			{
				int num3 = 223;
				int num4 = 174;
				apdat_.DrawWindow(g, num3, num4, WINDOW_OFFSET_Y, "研究完成", true);
				apdat_.DrawBox(g, 9, 24, 204, 129);
				apdat_.DrawNumResearchIcon(g, this.research_, 33, 27, this.research_.end_ + 1);
				g.SetColor(AppData.COLOR_FONT_BLACK);
				g.DrawString(this.research_.name_, 53f, 29f);
				g.SetColor(AppData.COLOR_FONT_GRAY);
				g.DrawText("研究報告", 139f, 29f, 64f, 0);
				g.SetColor(195, 213, 229);
				g.FillRect(10f, 44f, 202f, 1f);
				g.DrawRect(17f, 49f, 187f, 95f);
				if (this.processStep_ == 1)
				{
					// The indicator follows value1_ - 2, clamped at 0, while rows are still
					// arriving.
					DrawScroll(g, 215, 45, 109, (this.value1_ - 2 < 0) ? 0 : (this.value1_ - 2), 1);
					g.SetClip(17f, 49f, 188f, 96f);
					// Rows are drawn from last to first, so earlier rows paint over later ones
					// that are sliding in beneath them.
					for (int i = this.ary1_.Size() - 1; 0 <= i; i--)
					{
						int num5 = 0;
						int num6 = 3;
						int num7 = 4;
						int num8 = 5;
						int num9 = 6;
						int[] array = (int[])this.ary1_.ElementAt(i);
						this.DrawFindResearchBox(g, this.research_.GetNowInfo().findScript_[array[num5]], array[num6], array[num7], (sbyte)array[num8], (sbyte)array[num9]);
					}
					g.ClearClip();
					apdat_.player_.Draw(g, 31, 169, 1, 0);
					apdat_.resChinpan_.DrawSeb(g, 194f, 169f, 0);
					return;
				}
				if (this.processStep_ == 2)
				{
					int num10 = 0;
					int num11 = 1;
					if (this.ary1_.Size() < 3)
					{
						num11 = this.ary1_.Size();
					}
					else
					{
						num11 = this.ary1_.Size() - 2;
					}
					DrawScroll(g, 215, 45, 109, num11, 1);
					// Draws up to three rows from scrollValue_ at fixed 31 px steps, ignoring the
					// stored animation positions.
					for (int j = this.scrollValue_; j < this.scrollValue_ + 3; j++)
					{
						if (this.ary1_.Size() <= j)
						{
							break;
						}
						int num12 = 0;
						int num13 = 5;
						int num14 = 6;
						int[] array2 = (int[])this.ary1_.ElementAt(j);
						this.DrawFindResearchBox(g, this.research_.GetNowInfo().findScript_[array2[num12]], 20, 51 + num10, (sbyte)array2[num13], (sbyte)array2[num14]);
						num10 += 31;
					}
					// frame_ is no longer read by ProResearchEnd in step 2, so it is reused here
					// to loop the player animation.
					this.frame_ = (this.frame_ + 1) % apdat_.resBody_.seb[42].GetMaxFrame();
					apdat_.player_.Draw(g, 31, 169, 42, this.frame_);
					apdat_.resChinpan_.DrawSeb(g, 194f, 169f, 1);
					apdat_.DrawBalloon(g, 15, 193, 150);
					this.DrawCommand(g, "了解", num3 / 2, 156, 2, true, true, this.Click());
				}
			}
		}

		/// <summary>
		/// Draws one 182×30 result box. scr[0] selects the kind (0 to 3), and scr[1] indexes the
		/// matching list: survival, chip model, cons or equip. For kinds 1 and 2, an optional
		/// scr[2] greater than 1 is drawn as a count. ClipRect is paired with the PopClip at the
		/// end.
		/// </summary>
		private void DrawFindResearchBox(Graphics g, int[] scr, int x, int y, sbyte button, sbyte arrow)
		{
			int num = 182;
			int num2 = 30;
			g.SetColor(195, 213, 229);
			g.DrawRect((float)x, (float)y, (float)(num - 1), (float)(num2 - 1));
			g.SetColor(244, 245, 241);
			g.FillRect((float)(x + 1), (float)(y + 1), (float)(num - 2), (float)(num2 - 2));
			g.ClipRect((float)(x + 1), (float)(y + 1), (float)(num - 2), (float)(num2 - 2), true);
			string str = string.Empty;
			string text = string.Empty;
			int num3 = 0;
			int num4 = 0;
			if (scr[0] == 0)
			{
				str = "動きｹﾞｯﾄ";
				data.Survival survival = apdat_.survivalList_[scr[1]];
				text = survival.name_;
				// A mainSeb_ of -1 draws the survival icon. Otherwise the player is drawn in pose
				// mainSeb_, with the listed values mapped to a specific frame and all others using
				// frame 0.
				if (survival.mainSeb_ != -1)
				{
					int num5 = 0;
					if (survival.mainSeb_ == 9)
					{
						num5 = 12;
					}
					if (survival.mainSeb_ == 25)
					{
						num5 = 12;
					}
					if (survival.mainSeb_ == 13)
					{
						num5 = 19;
					}
					if (survival.mainSeb_ == 12)
					{
						num5 = 17;
					}
					if (survival.mainSeb_ == 14)
					{
						num5 = 21;
					}
					if (survival.mainSeb_ == 38)
					{
						num5 = 37;
					}
					if (survival.mainSeb_ == 26)
					{
						num5 = 44;
					}
					apdat_.player_.Draw(g, x + 19, y + 25, survival.mainSeb_, num5);
				}
				else
				{
					survival.DrawIcon(g, x + 4 + 4, y + 9);
				}
			}
			if (scr[0] == 1)
			{
				str = "建築可能";
				apdat_.chipModel_[scr[1]].Draw(g, x + 4, y + 12);
				if (2 < scr.Length && 1 < scr[2])
				{
					apdat_.resCom_.DrawSeb(g, (float)(x + 4 + 60 + 8), (float)(y + 12 + 15 - 4 - 12), 48, 13);
					apdat_.DrawNumImage(g, 48, (long)scr[2], x + 4 + 60 + 8 + 8 + 9, y + 12 + 15 - 4 - 12 - 1);
				}
			}
			if (scr[0] == 2)
			{
				str = "道具GET";
				apdat_.consList_[scr[1]].DrawIcon(g, x + 8, y + 8);
				text = apdat_.consList_[scr[1]].name_;
				// Consumable names shift 12 px left and 2 px up to sit beside the icon.
				num3 = -12;
				num4 = -2;
				if (2 < scr.Length && 1 < scr[2])
				{
					apdat_.resCom_.DrawSeb(g, (float)(x + 4 + 60 + 8 + 8 + 6 + 2), (float)(y + 12 + 15 - 4 - 12), 48, 13);
					apdat_.DrawNumImage(g, 48, (long)scr[2], x + 4 + 60 + 8 + 8 + 9 + 8 + 2 + 2, y + 12 + 15 - 4 - 12 - 1);
				}
			}
			if (scr[0] == 3)
			{
				str = "装備GET";
				apdat_.equipList_[scr[1]].DrawIcon(g, x + 4, y + 8);
				text = apdat_.equipList_[scr[1]].name_;
			}
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(text, (float)(x + 37 + num3), (float)(y + 12 + num4));
			// A button value of 0 draws the gold box and any other value draws the plain white
			// box; arrow 0 adds the marker.
			if (button == 0)
			{
				g.SetColor(209, 169, 43);
				g.DrawRect((float)(x + 116), (float)(y + 6), 54f, 19f);
				g.SetColor(245, 196, 49);
				g.FillRect((float)(x + 116 + 1), (float)(y + 6 + 1), 53f, 18f);
			}
			else
			{
				g.SetColor(255, 255, 255);
				g.FillRect((float)(x + 116), (float)(y + 6), 55f, 20f);
			}
			g.SetColor(185, 104, 0);
			int width = 52;
			g.DrawText(str, (float)(x + 120), (float)(y + 10), (float)width, 0);
			if (arrow == 0)
			{
				apdat_.resCom_.DrawSeb(g, (float)(x + 172), (float)(y + 23), 19, 3);
			}
			g.PopClip();
		}

		private void InitNewGame()
		{
			this.ary1_ = new java.util.Vector();
			// Loading saved data falls back to the default list when bins[6] is empty.
			if (this.takeData_ && apdat_.sysSave_.bins[6].Length == 0)
			{
				this.takeData_ = false;
			}
			if (!this.takeData_)
			{
				for (int i = 0; i < apdat_.enemyList_.Length; i++)
				{
					if (apdat_.enemyList_[i].firstFriend_ != 1)
					{
						this.ary1_.AddElement(apdat_.enemyList_[i].GetInitEnemy(1));
					}
				}
			}
			else
			{
				java.io.ByteArrayInputStream byteArrayInputStream = new java.io.ByteArrayInputStream(apdat_.sysSave_.bins[6]);
				// Reads a count followed by that many ints from bins[6].
				int num = StreamUtil.ReadInt(byteArrayInputStream);
				int[] array = new int[num];
				for (int j = 0; j < array.Length; j++)
				{
					array[j] = StreamUtil.ReadInt(byteArrayInputStream);
				}
				byteArrayInputStream = null;
				// The first three entries come from the saved IDs, repeating the last ID when
				// fewer than three were saved. For example, saved [4, 7] yields 4, 7, 7. The
				// default list is then appended.
				for (int k = 0; k < 3; k++)
				{
					int num2 = (k < array.Length) ? array[k] : array[array.Length - 1];
					this.ary1_.AddElement(apdat_.enemyList_[num2].GetInitEnemy(1));
				}
				for (int l = 0; l < apdat_.enemyList_.Length; l++)
				{
					if (apdat_.enemyList_[l].firstFriend_ != 1)
					{
						this.ary1_.AddElement(apdat_.enemyList_[l].GetInitEnemy(1));
					}
				}
			}
			this.select_ = 1;
			this.textAry_ = new string[]
			{
				Language.LT("とこなつ島", string.Empty),
				Language.LT("ペッタロウ", string.Empty)
			};
			SetEvent(2);
		}
	}
}
