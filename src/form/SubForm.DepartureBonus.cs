/*
 * Draws and runs several SubForm screens that share the form's own fields (processStep_, frame_,
 * value1_, value2_, mode_, select_, ary1_, list1_): an exploration-area panel, a departure
 * animation, a play-time bonus offer, a gold-received dialog, and list setup for enemy screens.
 * Static Create methods build a SubForm with a numeric type and preset fields. Pro methods advance
 * the state once per tick and return Pop or Push when the form closes or hands off, and Draw
 * methods render from that state. Most screens step processStep_ through phases timed by frame_.
 * The bonus screen hands its stored amount to a gold dialog, which then replaces itself with a
 * type 7 form.
 */
namespace form
{
	using data;
	using game;
	using kairo.unity.form;
	using kairo.unity.graph;
	using kairo.unity.ui;
	using kairo.unity.util;
	using main;
	using surface;
	using System;
	using java.util;

	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		private void DrawAreaSelect(Graphics graphics)
		{
			// Nothing is drawn while processStep_ is 3, or when the event resource or the chip's
			// area is missing; the body below uses both.
			if (3 == processStep_ || resEvent_ == null || chip_.GetArea() == null)
			{
				return;
			}
			// num and num2 are the window size; they are reused below for the dimming rectangle
			// and for centering text at num / 2.
			int num = 223;
			int num2 = 174;
			apdat_.DrawWindow(graphics, num, num2, WINDOW_OFFSET_Y, "探検エリア", true);
			Area area = chip_.GetArea();
			Island isLand = area.GetIsLand();
			apdat_.resGame_.DrawSeb(graphics, 22f, 37f, 24);
			graphics.SetColor(AppData.COLOR_FONT_BLACK);
			string text = isLand.GetName();
			// When homeIsland_ is 0, the player's own island name replaces the island's stored
			// name.
			if (0 == isLand.homeIsland_)
			{
				text = apdat_.player_.islandName_;
			}
			graphics.DrawString(text, 41f, 26f);
			graphics.SetColor(AppData.COLOR_FONT_BLUE);
			graphics.DrawString("開拓", 162f, 26f, 4);
			graphics.SetColor(255, 255, 255);
			graphics.DrawRect(164f, 26f, 52f, 11f);
			graphics.SetColor(254, 191, 83);
			graphics.FillRect(165f, 27f, 51f, 10f);
			// Fills the gauge in 10-pixel cells: each full 20 of the ratio draws effect frame 0, a
			// remainder of 10 to 19 draws frame 1, and less than 10 is dropped. For example, 55
			// draws frame 0 at x 166 and 176, then frame 1 at 186. A ratio of 0 or less draws
			// nothing.
			int clearAreaRatio = isLand.GetClearAreaRatio();
			int num3 = 0;
			while (0 < clearAreaRatio)
			{
				if (0 <= clearAreaRatio - 20)
				{
					apdat_.DrawEffect(graphics, 166 + num3, 28, 18, 0);
					clearAreaRatio -= 20;
					num3 += 10;
				}
				else
				{
					if (0 > clearAreaRatio - 10)
					{
						break;
					}
					apdat_.DrawEffect(graphics, 166 + num3, 28, 18, 1);
					clearAreaRatio -= 10;
					num3 += 10;
				}
			}
			apdat_.DrawBox(graphics, 9, 41, 204, 109);
			DrawScroll(graphics, num - 7, 40, 109, 2, 1);
			// scrollValue_ picks the page: 0 shows preview, cost, title and progress track; 1
			// shows the area's text and the client's advice.
			if (scrollValue_ == 0)
			{
				graphics.SetColor(232, 232, 232);
				graphics.FillRect(15f, 44f, 60f, 60f);
				// The clip keeps the chip drawing inside the 60x60 preview square.
				graphics.SetClip(15f, 44f, 60f, 60f);
				chip_.Draw(graphics, 15, 65, area.searchEnd_);
				graphics.ClearClip();
				graphics.SetColor(AppData.COLOR_FONT_BLACK);
				graphics.DrawString("費用", 12f, 92f);
				apdat_.resCom_.DrawSeb(graphics, 37f, 92f, 44, 0);
				apdat_.DrawNumImage(graphics, 48, area.GetDepartureCost(), 67, 93, 0, 2);
				if (1 == area.searchEnd_)
				{
					// Bobs one pixel up and down, switching every 4 frames.
					apdat_.resCom_.DrawSeb(graphics, 44f, 65 - frame_ / 4 % 2, 53, 2);
				}
				apdat_.resGame_.DrawSeb(graphics, 85f, 46f, 17, 0, 0);
				string str = area.name_ + " Lv" + area.lv_;
				// The title is centered on x 146. When new_ is 0, a 15-pixel icon is drawn first,
				// so its width is counted in the centering and the text starts 15 pixels further
				// right.
				int num4 = (graphics.GetFont(null).StringWidth(str) + ((0 != area.new_) ? 0 : 15)) / 2;
				int num5 = 146 - num4;
				if (0 == area.new_)
				{
					apdat_.resCom_.DrawSeb(graphics, num5, 51f, 59);
					num5 += 15;
				}
				graphics.SetColor(AppData.COLOR_FONT_BLACK);
				graphics.DrawString(str, num5, 51f);
				graphics.SetColor(232, 232, 232);
				graphics.DrawRect(83f, 70f, 123f, 33f);
				graphics.SetColor(195, 195, 195);
				graphics.DrawRect(84f, 71f, 121f, 31f);
				// For searchEnd_ 1 the 31 rows of the track box are shaded one by one, with each
				// grey level taken from Graph.Easing at row i; otherwise the event resource is
				// drawn there.
				if (1 == area.searchEnd_)
				{
					for (int i = 0; i < 31; i++)
					{
						int num6 = kairo.unity.graph.Graph.Easing(139, 195, 31, i, 80);
						graphics.SetColor(num6, num6, num6);
						graphics.FillRect(85f, 72 + i, 120f, 1f);
					}
				}
				else
				{
					apdat_.DrawLong(graphics, resEvent_, 0, 0, -1, 86, 72, 120);
				}
				// num7 is the player's offset along the 112-pixel track. It is used only when the
				// player's course belongs to this area; a search ratio of 50 gives 112 * 50 / 100
				// = 56, so the player is drawn at x 144.
				int num7 = 0;
				if (area.CheckSearchCourse(apdat_.player_.searchCourse_))
				{
					int num8 = 112;
					num7 = num8 * apdat_.player_.searchCourse_.GetSearchRatio() / 100;
				}
				apdat_.player_.Draw(graphics, 88 + num7, 98, 1, frame_ % apdat_.resBody_.seb[1].GetMaxFrame());
				// End markers at x 86 and 198 (86 + 112) frame the track line drawn between them.
				for (int i = 0; i < 2; i++)
				{
					int num9 = 112;
					graphics.SetColor(255, 138, 0);
					graphics.DrawRect(86 + i * num9, 95f, 5f, 4f);
					graphics.SetColor(255, 217, 0);
					graphics.FillRect(86 + i * num9 + 1, 96f, 4f, 3f);
				}
				graphics.SetColor(255, 138, 0);
				graphics.FillRect(92f, 97f, 106f, 1f);

				if (area.CheckSearchCourse(apdat_.player_.searchCourse_))
				{
					// The ratio number follows the player sprite, using the same num7 offset.
					apdat_.DrawNumImage(graphics, 41, apdat_.player_.searchCourse_.GetSearchRatio(), 88 + num7 - 3 + 8, 91, 0, 4);
					apdat_.resCom_.DrawSeb(graphics, 88 + num7 + 4 + 1, 91f, 41, 11);
				}
				DrawBattleMembar(graphics, num / 2, 105, 2, false);
			}
			else if (1 == scrollValue_)
			{
				graphics.SetColor(208, 233, 247);
				graphics.DrawRect(17f, 47f, 188f, 72f);
				graphics.SetColor(129, 192, 227);
				graphics.DrawRect(19f, 49f, 184f, 68f);
				// searchEnd_ 0 picks afterTxt_ and afterClient_; any other value keeps the before
				// fields.
				string text2 = area.beforeTxt_;
				int num10 = area.beforeClient_;
				if (0 == area.searchEnd_)
				{
					text2 = area.afterTxt_;
					num10 = area.afterClient_;
				}
				kairo.unity.ui.TextLayout.Draw(graphics, text2, 26f, 56f, 168f, 69f, AppData.COLOR_FONT_BLACK, 10, 0);
				// A client index of -1 means no client block. Any other value indexes clientList_.
				if (-1 != num10)
				{
					graphics.SetColor(AppData.COLOR_FONT_GRAY);
					graphics.DrawString(Language.LT("<0>さんの情報", apdat_.clientList_[num10].name_), (float)(num / 2), 129f, 2);
					apdat_.clientList_[num10].Draw(graphics, 193, 142);
					// Integer average of the force members' levels. An empty force leaves 0, which
					// avoids dividing by zero.
					int num11 = 0;
					Vector force = apdat_.player_.GetForce();
					if (0 < force.Size())
					{
						for (int i = 0; i < force.Size(); i++)
						{
							Enemy enemy = (Enemy)force.ElementAt(i);
							num11 += enemy.Lv_;
						}
						num11 /= force.Size();
					}
					// The gap between the average level and the area level picks the balloon: 5 or
					// more gives 7, 0 to 4 gives 8, -2 to -1 gives 9, -5 to -3 gives 10, -7 to -6
					// gives 11, and anything lower keeps 12. For example, average 18 in a level 20
					// area gives -2 and balloon 9.
					int num12 = num11 - area.lv_;
					int key = 12;
					if (5 <= num12)
					{
						key = 7;
					}
					else if (0 <= num12)
					{
						key = 8;
					}
					else if (-2 <= num12)
					{
						key = 9;
					}
					else if (-5 <= num12)
					{
						key = 10;
					}
					else if (-7 <= num12)
					{
						key = 11;
					}
					apdat_.DrawBalloon(graphics, key, 193, 125);
				}
			}


			// flag means the player's current course lies in this very area. If state_ is 0 in
			// that case, flag2 takes over, and the normal commands are drawn with the right one
			// reading 続きから再開 instead of 探検に出発.
			bool flag = null != apdat_.player_.searchCourse_ && chip_.GetArea() == apdat_.player_.searchCourse_.GetCourse().GetArea();
			bool flag2 = false;
			if (flag && null != apdat_.player_.searchCourse_ && 0 == apdat_.player_.state_)
			{
				flag = false;
				flag2 = true;
			}
			// With a course under way here, the left label is plain text. The right side shows a
			// moving notice when state_ is 1, otherwise a cancel button registered as touch 4.
			if (flag)
			{
				graphics.SetColor(AppData.COLOR_FONT_GRAY);
				graphics.DrawString((!apdat_.player_.IsCharSearchMap()) ? "ﾒﾝﾊﾞｰ変更" : "家に帰る", (float)(Language.English() ? 15 : 38), 155f);
				if (1 == apdat_.player_.state_)
				{
					graphics.SetColor(AppData.COLOR_FONT_BLACK);
					graphics.DrawString("移動中です", 145f, 155f);
					apdat_.resCom_.DrawSeb(graphics, 137f, 168f, 31);
				}
				else
				{
					graphics.SetColor(AppData.COLOR_COMMAND_BG);
					graphics.FillRect(131f, 154f, 65f, 15f);
					graphics.SetColor(255, 0, 0);
					graphics.DrawString("中断する", 145f, 155f);
					apdat_.resCom_.DrawSeb(graphics, 137f, 168f, 31);
					apdat_.resCom_.DrawSeb(graphics, 203f, 161f, 5);
					GameView.AddTouch(graphics, 4, 131, 154, 65, 15);
				}
			}
			else
			{
				graphics.SetColor(AppData.COLOR_FONT_BLACK);
				// value2_ chooses the highlighted command (0 left, 1 right). The active highlight
				// and the last argument apply only while processStep_ is 0; in other steps the
				// argument is null.
				DrawCommand(graphics, (!apdat_.player_.IsCharSearchMap()) ? "ﾒﾝﾊﾞｰ変更" : "家に帰る", (Language.English() ? 15 : 38), 155, value2_ == 0, 0 == value2_ && 0 == processStep_, (0 != processStep_) ? null : Drug(851968));
				DrawCommand(graphics, flag2 ? "続きから再開" : "探検に出発", 131, 155, 1 == value2_, 1 == value2_ && 0 == processStep_, (0 != processStep_) ? null : Drug(851969));
			}


			// Step 1 dims the panel through a render mode and overlays a centered course list. Its
			// height grows 17 pixels per extra open course; three courses give 96 + 34 = 130.
			if (1 == processStep_)
			{
				graphics.SetRenderMode(1, 128, 127);
				graphics.SetColor(0, 0, 0);
				graphics.FillRect(0f, 0f, num, num2);
				graphics.SetRenderMode();
				Vector openCourse = chip_.GetArea().GetOpenCourse();
				int num13 = 17;
				int num14 = (openCourse.Size() - 1) * num13;
				int num15 = 146;
				int num16 = 96 + num14;
				graphics.SetOrigin((SCREEN_WIDTH - num15) / 2, (SCREEN_HEIGHT - num16) / 2 + WINDOW_OFFSET_Y);
				apdat_.DrawMiniWindow(graphics, 0, 0, num15, num16);
				apdat_.DrawBox(graphics, 11, 23, 127, 50 + num14);
				graphics.SetColor(AppData.COLOR_FONT_BLACK);
				graphics.DrawString("コースの選択", (float)(num15 / 2), 9f, 2);
				for (int i = 0; i < openCourse.Size(); i++)
				{
					Course course = (Course)openCourse.ElementAt(i);
					if (i == value1_)
					{
						graphics.SetColor(AppData.COLOR_SELECT_BG);
						graphics.FillRect(18f, 40 + i * num13, 111f, 15f);
						apdat_.resCom_.DrawSeb(graphics, 137f, 47 + i * num13, 5);
					}
					// Each row's touch value ORs 0xC0000 with the row index, so the index sits in
					// the low bits.
					GameView.AddTouch(graphics, 3, 18, 40 + i * num13, 111, 15, 0xC0000 | i);
					graphics.SetColor(AppData.COLOR_FONT_BLACK);
					graphics.DrawString(course.name_, 44f, 42 + i * num13);
				}
				graphics.SetColor(AppData.COLOR_FONT_BLUE);
				graphics.DrawString("タッチで探検に出発", (float)(num15 / 2), num16 - 19, 2);
			}
		}

		/// <summary>
		/// Builds a type 28 form carrying the message. An empty text is replaced by a default line
		/// when drawn.
		/// </summary>
		public static SubForm CreateDepartureEvent(string text)
		{
			return new SubForm(28)
			{
				text_ = text
			};
		}

		/// <summary>
		/// ary1_ holds the player at index 0 as {x in tenths, frame}, starting at 120 (x 12). It
		/// then holds one {enemy, {x in tenths, frame}} pair per force member, starting at -12 and
		/// spaced 22 pixels further left each, so member 1 sits at x -34. Odd members start on
		/// frame 5, so neighbours start on different frames.
		/// </summary>
		private void InitDepartureEvent()
		{
			Vector force = apdat_.player_.GetForce();
			ary1_ = new Vector();
			ary1_.AddElement(new int[]
			{
				120,
				0
			});
			for (int i = 0; i < force.Size(); i++)
			{
				data.Enemy enemy = (data.Enemy)force.ElementAt(i);
				int value = -(i * 22) - 12;
				int num = (0 == i % 2) ? 0 : 5;
				ary1_.AddElement(new object[]
				{
					enemy,
					new int[]
					{
						value * 10,
						num
					}
				});
			}
			jingle_ = 16;
			SetEvent(2);
		}

		/// <summary>
		/// Runs four animation steps per tick while the key checked with 1048576 is held, otherwise
		/// one. Each step moves every entry 18 tenths of a pixel right, wraps its frame to the
		/// matching sprite's frame count, and advances frame_. After frame 40 the soft labels
		/// appear, and that key or soft label 3 closes the form. Past frame 120 it closes on its
		/// own.
		/// </summary>
		private bool ProDepartureEvent()
		{
			int num = (!canvas_.CheckKeyState(1048576)) ? 1 : 4;
			for (int i = 0; i < num; i++)
			{
				for (int j = 0; j < ary1_.Size(); j++)
				{
					int num2 = 0;
					int num3 = 1;
					int num4 = 18;
					if (j == 0)
					{
						int[] array = (int[])ary1_.ElementAt(j);
						array[num2] += num4;
						array[num3] = (array[num3] + 1) % apdat_.resBody_.seb[18].GetMaxFrame();
					}
					else
					{
						object[] array2 = (object[])ary1_.ElementAt(j);
						int[] array = (int[])array2[1];
						array[num2] += num4;
						array[num3] = (array[num3] + 1) % apdat_.resEnemy_.seb[2].GetMaxFrame();
					}
				}
				frame_ = (frame_ + 1) % 2147483647;
			}
			if (40 < frame_)
			{
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
				if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))
				{
					return Pop();
				}
			}
			if (120 < frame_)
			{
				return Pop();
			}
			return true;
		}

		/// <summary>
		/// When CheckEnemyTruck is true, a sprite is drawn 20 pixels behind the player and every
		/// enemy shifts 20 pixels left. Positions are divided by 10 because ary1_ stores tenths of
		/// a pixel.
		/// </summary>
		private void DrawDepartureEvent(Graphics g)
		{
			int num = 218;
			int num2 = 179;
			apdat_.DrawWindow(g, num, num2, WINDOW_OFFSET_Y, "イベント", true);
			apdat_.DrawBox(g, 10, 26, 198, 144);
			resEvent_.DrawSeb(g, 19f, 34f, 0);
			g.SetClip(20f, 35f, 178f, 78f);
			bool flag = apdat_.player_.CheckEnemyTruck();
			// Entries are drawn from last to first, so the player at index 0 is painted over the
			// enemies.
			for (int i = ary1_.Size() - 1; 0 <= i; i--)
			{
				int num3 = 0;
				int num4 = 1;
				if (i == 0)
				{
					int[] array = (int[])ary1_.ElementAt(i);
					if (flag)
					{
						apdat_.resGame_.DrawSeb(g, array[num3] / 10 - 20, 101f, 33, array[num4] % apdat_.resGame_.seb[33].GetMaxFrame());
					}
					apdat_.player_.Draw(g, array[num3] / 10, 101, 1, array[num4]);
				}
				else
				{
					object[] array2 = (object[])ary1_.ElementAt(i);
					data.Enemy enemy = (data.Enemy)array2[0];
					int[] array = (int[])array2[1];
					int num5 = 0;
					enemy.Draw(g, array[num3] / 10 + ((!flag) ? 0 : -20) + num5, 101, 0, 2, array[num4]);
					// Dead members get balloon 0, which bobs one pixel. Even and odd entries
					// alternate every 4 frames.
					if (enemy.IsDead())
					{
						int num6 = 0;
						if (frame_ / 4 % 2 == 0 && i % 2 == 0)
						{
							num6 = 1;
						}
						if (frame_ / 4 % 2 == 1 && i % 2 == 1)
						{
							num6 = 1;
						}
						apdat_.DrawBalloon(g, 0, array[num3] / 10 + ((!flag) ? 0 : -20), 101 - enemy.GetSizeHeight(data.Enemy.scaleDraw_) + 4 + num6);
					}
				}
			}
			g.ClearClip();
			int num7 = 0;
			// The text strip's clip height eases open to 54 over the first 40 frames, then stays
			// at 54.
			if (40 >= frame_)
			{
				num7 = kairo.unity.graph.Graph.Easing(0, 54, 40, frame_, 80);
			}
			else
			{
				num7 = 54;
			}
			g.SetClip(0f, 114f, num, num7);
			string str = Language.LT("", text_);
			if (0 >= java.lang.StringEx.Length(text_))
				str = "未開の探検地帯に向かいます";
			// The grey copy one pixel lower gives the blue text a shadow.
			g.SetColor(214, 214, 214);
			g.DrawString(str, (float)(num / 2), 137f, 2);
			g.SetColor(AppData.COLOR_FONT_BLUE);
			g.DrawString(str, (float)(num / 2), 136f, 2);
			// Blinks, toggling every 8 frames.
			if (frame_ / 8 % 2 == 0)
			{
				apdat_.resCom_.DrawSeb(g, 195f, 163f, 19, 3);
			}
			g.ClearClip();
			GameView.AddTouch(4);
		}

		private void InitPlayBonus()
		{
		}

		/// <summary>
		/// value1_ works as a played flag, so sound 17 starts only on the first tick. Steps 0 to 2
		/// each last 11 ticks, because frame_ resets only after passing 10. In step 3, either of
		/// two keys toggles select_ between the two commands. Confirming choice 0 moves the amount
		/// in sysSave_.ints[13] into a gold dialog, zeroes the stored amount, saves, and swaps this
		/// form for the dialog. Choice 1 just closes.
		/// </summary>
		private bool ProPlayBonus()
		{
			if (0 == value1_)
			{
				value1_ = 1;
				apdat_.PlaySe(17);
			}
			formMan_.DrawAllForms();
			if (3 > processStep_)
			{
				int num = 10;
				frame_++;
				if (num < frame_)
				{
					frame_ = 0;
					processStep_++;
				}
			}
			else if (3 == processStep_)
			{
				frame_ = (frame_ + 1) % apdat_.resBody_.seb[42].GetMaxFrame();
				if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144))
				{
					select_ = (select_ + 1) % 2;
				}
				if (canvas_.CheckKeyPulse(1048576))
				{
					if (0 == select_)
					{
						SubForm form = CreateGoldGetDialog(apdat_.sysSave_.ints[13], 0, true);
						apdat_.sysSave_.ints[13] = 0;
						// Any save exception is caught and ignored. The amount is already cleared
						// in memory, and the dialog opens anyway.
						try
						{
							apdat_.SaveSystem();
						}
						catch (Exception)
						{
						}
						Pop();
						return Push(form);
					}
					return Pop();
				}
			}
			return true;
		}

		/// <summary>
		/// Step 0 grows the band from 1 pixel to full width and 66 high over 10 frames. Later steps
		/// draw it full size. The box slides in from 240 pixels right in step 1, the amount counts
		/// up in step 2, and the commands become active only in step 3.
		/// </summary>
		private void DrawPlayBonus(Graphics graphics)
		{
			if (0 == processStep_)
			{
				int num = view_.GetGameWidth() / 2;
				// Vertical center: 120 plus the window offset, plus half of any game height beyond
				// 240.
				int num2 = 120 + WINDOW_OFFSET_Y + (view_.GetGameHeight() - 240) / 2;
				int num3 = 1;
				int num4 = 1;
				int num5 = 10;
				if (num5 >= frame_)
				{
					num3 = Graph.Easing(1, view_.GetGameWidth(), num5, frame_, 80);
					num4 = Graph.Easing(1, 66, num5, frame_, 80);
				}
				graphics.SetColor(101, 160, 182);
				graphics.FillRect(num - num3 / 2, num2 - num4 / 2, num3, num4);
				graphics.SetColor(130, 181, 197);
				graphics.FillRect(num - num3 / 2, num2 - num4 / 2 + 5, num3, 1f);
				graphics.FillRect(num - num3 / 2, num2 - num4 / 2 + num4 - 5, num3, 1f);
			}
			else if (0 < processStep_)
			{
				int num6 = view_.GetGameWidth() / 2;
				int num7 = 120 + WINDOW_OFFSET_Y + (view_.GetGameHeight() - 240) / 2;
				int num8 = view_.GetGameWidth();
				int num9 = 66;
				graphics.SetColor(101, 160, 182);
				graphics.FillRect(num6 - num8 / 2, num7 - num9 / 2, num8, num9);
				graphics.SetColor(130, 181, 197);
				graphics.FillRect(num6 - num8 / 2, num7 - num9 / 2 + 5, num8, 1f);
				graphics.FillRect(num6 - num8 / 2, num7 - num9 / 2 + num9 - 5, num8, 1f);
				int num10 = (view_.GetGameWidth() - 240) / 2;
				int num11 = (view_.GetGameHeight() - 240) / 2;
				graphics.SetOrigin(num10, num11);
				int num12 = 0;
				int num13 = 0;
				if (1 == processStep_)
				{
					int num14 = 10;
					if (frame_ < num14)
					{
						num12 = Graph.Easing(240, 0, num14, frame_, 80);
					}
				}
				DrawExBox(graphics, 18 + num12, 100 + WINDOW_OFFSET_Y + 4 + num13, 204, 54);
				// The origin moves to the box corner plus the centering offset, so the coordinates
				// that follow are relative to the box; negative y reaches above it.
				graphics.SetOrigin(18 + num12 + num10, 100 + WINDOW_OFFSET_Y + 4 + num13 + num11);
				apdat_.resGame_.DrawSeb(graphics, 43f, -23f, 17, 0, 0);
				graphics.SetColor(AppData.COLOR_FONT_BLACK);
				graphics.DrawString("ﾌﾟﾚｲ時間ﾎﾞｰﾅｽ", 106f, -19f, 2);
				apdat_.resCom_.DrawSeb(graphics, 61f, 11f, 44, 2);
				int num15 = 0;
				if (2 == processStep_)
				{
					int num16 = 10;
					if (frame_ < num16)
					{
						num15 = Graph.Easing(0, apdat_.sysSave_.ints[13], num16, frame_, 80);
					}
					else
					{
						num15 = apdat_.sysSave_.ints[13];
					}
				}
				apdat_.DrawNumImage(graphics, 42, (3 != processStep_) ? num15 : apdat_.sysSave_.ints[13], 90, 12, 0, 2);
				apdat_.resCom_.DrawSeb(graphics, 102f, 13f, 12);
				// The (最大です) note shows only in step 3, once the stored amount reaches
				// PLAY_BONUS_MAX.
				if (cfg.MyConfig.PLAY_BONUS_MAX <= apdat_.sysSave_.ints[13] && 3 == processStep_)
				{
					graphics.SetColor(AppData.COLOR_FONT_GRAY);
					graphics.DrawString("(最大です)", 137f, 12f);
				}
				graphics.SetColor(AppData.COLOR_FONT_BLACK);
				bool flag = 3 == processStep_;
				DrawCommand(graphics, "受け取る", 43, 37, 0 == select_ && flag, 0 == select_ && flag, Drug(131072));
				DrawCommand(graphics, "また次回", 116, 37, 1 == select_ && flag, 1 == select_ && flag, Drug(131073));
				apdat_.player_.Draw(graphics, 13, 50, 42, (3 != processStep_) ? 0 : frame_);
				graphics.SetClip(0f, 0f, num8, 54f);
				apdat_.resGame_.DrawSeb(graphics, 188f, 60f, 27);
				graphics.ClearClip();
			}
		}

		/// <summary>
		/// value1_ is the amount and mode_ chooses whether event 153 runs on close. add true stores
		/// value2_ 0, which credits the gold when the dialog closes.
		/// </summary>
		public static SubForm CreateGoldGetDialog(int value, int mode, bool add)
		{
			return new SubForm(30)
			{
				value1_ = value,
				mode_ = mode,
				value2_ = ((!add) ? 1 : 0)
			};
		}

		private void InitGoldGetDialog()
		{
		}

		/// <summary>
		/// Step 0 plays effect 19 until frame_ wraps back to 0. Step 1 lasts 11 ticks. Step 2 adds
		/// 409 per tick until frame_ passes 4096, which takes 11 ticks (4090 is not enough, 4499
		/// is). Step 3 waits for the key or soft label 3. It then credits gold when value2_ is 0,
		/// runs event 153 when mode_ is 0, and replaces itself with a type 7 form.
		/// </summary>
		private bool ProGoldGetDialog()
		{
			if (0 == processStep_)
			{
				frame_ = (frame_ + 1) % apdat_.GetEffectMaxFrame(19);
				if (0 == frame_)
				{
					frame_ = 0;
					processStep_ = 1;
				}
			}
			else if (1 == processStep_)
			{
				frame_++;
				if (10 < frame_)
				{
					frame_ = 0;
					processStep_ = 2;
				}
			}
			else if (2 == processStep_)
			{
				frame_ += 409;
				if (4096 < frame_)
				{
					frame_ = 0;
					processStep_ = 3;
				}
			}
			else if (3 == processStep_)
			{
				SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
				frame_ = (frame_ + 1) % 2147483647;
				if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))
				{
					if (0 == value2_)
					{
						apdat_.player_.AddResearchPoint(1, Player.POINT.GOLD, value1_, GET_COIN_TYPE.START_UP);
					}
					if (0 == mode_)
					{
						apdat_.eventList_[153].ExeEvent();
					}
					Pop();
					return Push(new SubForm(7));
				}
			}
			return true;
		}

		private void DrawGoldGetDialog(Graphics g)
		{
			int num = 214;
			int num2 = 117;
			apdat_.DrawWindow(g, num, num2, WINDOW_OFFSET_Y, "報告", true);
			apdat_.DrawBox(g, 6, 24, 202, 85);
			apdat_.resWindowItem_.DrawSeb(g, 11f, 28f, 0);
			int num3 = 0;
			apdat_.resCom_.DrawSeb(g, 18f, 46 + num3 - 3, 44, 2);
			apdat_.DrawNumImage(g, 42, value1_, 45, 45 + num3, 0, 2);
			apdat_.resCom_.DrawSeb(g, 56f, 47 + num3, 12);
			if (0 == processStep_)
			{
				apdat_.DrawEffect(g, 27, 52, 19, frame_);
			}
			int num4 = 0;
			if (3 == processStep_)
			{
				num4 = frame_ % apdat_.resBody_.seb[42].GetMaxFrame();
			}
			apdat_.player_.Draw(g, 49, 89, 42, num4);
			g.SetClip(123f, 41f, 88f, 16f);
			int num5 = 0;
			// During step 1 the label slides in from 80 pixels right over 10 frames.
			if (1 == processStep_)
			{
				num5 = kairo.unity.graph.Graph.Easing(80, 0, 10, frame_, 80);
			}
			g.SetColor(AppData.COLOR_FONT_BLUE);
			if (1 <= processStep_)
			{
				g.DrawString(Language.LT("<0>をGET!", Player.GetPointName(Player.POINT.GOLD)), 125 + num5, 43f);
			}
			g.ClearClip();
			if (2 <= processStep_)
			{
				num3 = 0;
				if (2 == processStep_)
				{
					// Graph.Bezier writes its point into array. Only the y element is used, as the
					// sprite's vertical offset, while frame_ climbs toward 4096 in step 2.
					int[] array = new int[2];
					Graph.Bezier(0, 0, 0, -5, 0, 0, frame_, array);
					num3 = array[1];
				}
				apdat_.resCom_.DrawSeb(g, 111f, 51 + num3 - 4, 53, 7);
			}
			if (3 == processStep_)
			{
				g.SetColor(AppData.COLOR_FONT_BLACK);
				// English text fits on one line; the other text is split over two lines at y 65
				// and 82.
				if (Language.English())
				{
					g.DrawString(Language.LT("<0>を発見して手にいれました。", Player.GetPointName(Player.POINT.GOLD)), 95f, 65f);
				}
				else
				{
					g.DrawString(Player.GetPointName(Player.POINT.GOLD) + "を発見して手に", 95f, 65f);
					g.DrawString("いれました。", 95f, 82f);
				}
				if (frame_ / 8 % 2 == 0)
				{
					apdat_.resCom_.DrawSeb(g, 195f, 102f, 19, 3);
				}
			}
			GameView.AddTouch(4);
		}

		/// <summary>
		/// Builds a type 37 form. InitEnemyState fills its list of enemies outside the force.
		/// </summary>
		public static SubForm CreateEnemyGoodBay(int mode)
		{
			return new SubForm(37)
			{
				mode_ = mode
			};
		}

		/// <summary>
		/// The list is copied into the form, so later writes to the caller's array do not reach it.
		/// focus_ falls back to 0 when AppData.CheckLength rejects it for the list. mode_ 1 marks a
		/// form opened with callBattle set.
		/// </summary>
		public static SubForm CreateEnemyState(int[] list, int focus, bool callBattle)
		{
			SubForm subForm = new SubForm(33);
			subForm.list1_ = new int[list.Length];
			java.lang.JSystem.Arraycopy(list, 0, subForm.list1_, 0, list.Length);
			subForm.focus_ = focus;
			if (!main.AppData.CheckLength(list, focus))
			{
				subForm.focus_ = 0;
			}
			subForm.mode_ = ((!callBattle) ? 0 : 1);
			return subForm;
		}

		/// <summary>
		/// Type 33 on page 1 puts value1_ on the last equipment row. In mode_ 0 it also counts one
		/// extra row when an empty slot exists; three items plus an empty slot give value1_ 3. Type
		/// 36 clears result_. Type 37 collects the indices of non-force enemies and sets result_ to
		/// -1.
		/// </summary>
		private void InitEnemyState()
		{
			if (33 == type_)
			{
				if (1 == scrollValue_)
				{
					data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[focus_]);
					int num = enemy.GetEquip().Size();
					if (0 == mode_)
					{
						num += (0 < enemy.GetEquipEmptySlot()) ? 1 : 0;
					}
					value1_ = num - 1;
				}
			}
			else if (36 == type_)
			{
				result_ = 0;
			}
			else if (37 == type_)
			{
				// Indices are first wrapped in one-element arrays to go into the Vector, then
				// unpacked into list1_ in their original order.
				Vector vector = new Vector();
				for (int i = 0; i < apdat_.player_.enemyBox_.Size(); i++)
				{
					data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(i);
					if (enemy.IsForce())
					{
						continue;
					}
					vector.AddElement(new int[]
					{
						i
					});
				}
				list1_ = new int[vector.Size()];
				for (int i = 0; i < list1_.Length; i++)
				{
					list1_[i] = ((int[])vector.ElementAt(i))[0];
				}
				result_ = -1;
			}
			SetEvent(2);
		}
	}
}
