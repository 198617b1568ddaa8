	/*
	 * Draws the battle formation window and runs the frame-by-frame state machine that chooses a
	 * route and departs on an exploration. DrawBattleEdit lays out the slots of qlist1_ as panels.
	 * Each slot holds -1 or an index into the player's enemyBox_. The highlights come from
	 * value1_/value2_ and, in step 3, from selectX_/selectY_, and an info line shows HP and MP for
	 * the focused slot. InitAreaSelect loads the backdrop resource into resEvent_. ProAreaSelect
	 * then moves processStep_ from 0 (menu) through 1 (course choice) and 2 (casket warning) to 3
	 * (departure), reading a pushed dialog_'s answer on a later frame.
	 */
	using System;
	
	using kairo;

	using data;
	using game;
	using kairo.unity.ui;
	using kairo.unity.util;
	using kairo.unity.form;
	using main;
	using surface;
	using UnityEngine.Purchasing;

	namespace form
	{
	public partial class SubForm : MyFormBase, java.lang.JRunnable
	{
		// 戦力編成
		private void DrawBattleEdit( Graphics g )
		{
			// x and y place the window; they are used again at the end for the bottom button
			// sprite at (x/2, y+1).
			int x = 223;
			int y = 174;

			apdat_.DrawWindow(g, x, y, WINDOW_OFFSET_Y, "戦闘編成", true);

			apdat_.DrawBox(g, 9, 23, 204, 131);

			// Advances enemy sprite set 3 once per draw; its current frame becomes the addFrame
			// for highlighted enemies in step 3.
			apdat_.resEnemy_.seb[3].Frame();


			// With a force maximum below 4, one row of tall 60x108 panels is drawn from
			// qlist1_[0]. Otherwise every row of qlist1_ gets short 60x40 panels spaced 42 px
			// apart. Columns are 67 px apart in both layouts, so column 2 starts at dx = 14 + 134
			// = 148.
			if ( apdat_.player_.GetForceMax() < 4 )
			{
				// 敵グラフィック
				for ( int i = 0 ; i < qlist1_[0].Length ; i++ )
				{
					// The row index is fixed at 0, so this layout reads and highlights only the
					// first row.
					int j = 0;
					int dx = 14 + i * 67;
					int dy = 34;

					int sw = 60;
					int sh = sw + 48;

					// 選択
					GameView.AddTouch(g, 3, dx, dy, sw - 1, sh - 1, 851968 | i);

					g.SetColor( 222, 222, 222 );
					g.DrawRect( dx, dy, sw - 1, sh - 1 );
					g.DrawRect( dx, dy, sw - 1, 10 );

					g.SetColor( 202, 202, 202 );
					g.DrawRect( dx+1, dy+1+10, sw-2-1, sh-2-1-10+1 );

			        // -1 marks an empty slot, which leaves e null; any other value indexes
			        // enemyBox_.
			        int target = qlist1_[j][i];
			        Enemy e =  target == -1 ? null : (Enemy)apdat_.player_.enemyBox_.ElementAt( target );

			        g.SetColor( Graphics.GetColorOfRGB( 84, 156, 246 ) );
					g.FillRect( dx+1, dy+1, sw-2, 9 );


					// 名前
					apdat_.resWindowItem_.DrawSeb( g, dx+40, dy+3, 3, 0 );

					// レベル
					int vxLv = ( e != null ? 12 : 0 );
					if ( e != null )
					{
						e.DrawAttribute(g,dx+2,dy+3-2);

						// メニュー表示可能
						if ( !e.IsDead() )
						{
							// A living enemy whose friend_ is 0 gets a marker that blinks on while
							// (frame_/20) is even, so it is on for 20 frames and off for 20.
							if ( e.friend_ == 0 )
							{
								// The marker blinks, showing on even periods of 20
								// frames.
								if ( ( frame_ / 20 )%2 == 0 )
								{
									apdat_.resCom_.DrawSeb( g, dx+2, dy+3-2, 64, 1 );
								}
							}
						}
					}
					// vxLv shifts the level label 12 px right when an attribute icon occupies the
					// left edge.
					apdat_.resCom_.DrawSeb( g, dx+2+vxLv, dy+3-2+1, 57, 12 );
					if ( e != null )
					{
						apdat_.DrawNumImage(g, 57, e.Lv_, dx+21+vxLv, dy+2, 0, 4 );
					}
					else
					{
						// An empty slot shows two copies of sprite 57/10, 5 px apart, where the
						// level digits would be.
						apdat_.resCom_.DrawSeb(g,dx+12,dy+2,57,10);
						apdat_.resCom_.DrawSeb(g,dx+12+5,dy+2,57,10);
					}

					// 死亡しているときガラス効果
					if ( e != null )
					{
						if ( e.IsDead() )
						{
							// A dead enemy's picture area is darkened by a translucent black fill;
							// SetRenderMode() afterwards restores normal drawing for the rest of
							// the panel.
							g.SetRenderMode( 1, 255, 127 );
							g.SetColor( 0, 0, 0 );
							g.FillRect( dx+2, dy+12, sw-4, sh-4-10 );
							g.SetRenderMode();
						}
					}

					// sebp is the current frame of seb[6], which animates the cursor sprite drawn
					// beside the highlighted panel.
					int sebp = apdat_.resCom_.seb[6].GetCurFrame();

					// 選択しているときプレートを表示
					bool bPlate = (value1_ == j && value2_ == i);
					// bPlate compares value1_ with the row and value2_ with the column of this
					// panel.
					if ( bPlate )
					{
						g.ClearClip();

						int cx = 0;
						int cy = 0;
						int cv = 1;
						// Three nested rectangles (53x91, 51x89, 49x87) form a 3 px border. It is
						// green while departing in step 3 and orange otherwise.
						if ( processStep_ == 3 )
						{
							g.SetColor( Graphics.GetColorOfRGB( 124, 255, 155 ) );
							g.DrawRect( dx+3+cx, dy+12+cv+cy, 53, 91 );

							g.SetColor( Graphics.GetColorOfRGB( 124, 255, 155 ) );
							g.DrawRect( dx+3+2+cx, dy+12+2+cv+cy, 49, 87 );

							g.SetColor( Graphics.GetColorOfRGB( 73, 255, 198 ) );
							g.DrawRect( dx+3+1+cx, dy+12+1+cv+cy, 51, 89 );
						}
						else
						{
							g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
							g.DrawRect( dx+3+cx, dy+12+cv+cy, 53, 91 );

							g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
							g.DrawRect( dx+3+2+cx, dy+12+2+cv+cy, 49, 87 );

							g.SetColor( Graphics.GetColorOfRGB( 255, 189, 73 ) );
							g.DrawRect( dx+3+1+cx, dy+12+1+cv+cy, 51, 89 );
						}
						if ( processStep_ == 0 || processStep_ == 3 )
						{
							apdat_.resCom_.DrawSeb( g, dx-3, dy+62, 6, sebp );
						}
					}
					// In step 3, selectX_/selectY_ acts as a second cursor. It gets its own orange
					// border only when it sits on a different panel from value1_/value2_, so two
					// panels can be outlined at once.
					if ( processStep_ == 3 )
					{
						if ( selectX_ == i && selectY_ == j )
						{
							if ( selectX_ != value2_ || selectY_ != value1_ )
							{
								g.ClearClip();

								int cx = 0;
								int cy = 0;
								int cv = 1;
								g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
								g.DrawRect( dx+3+cx, dy+12+cv+cy, 53, 91 );

								g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
								g.DrawRect( dx+3+2+cx, dy+12+2+cv+cy, 49, 87 );

								g.SetColor( Graphics.GetColorOfRGB( 255, 189, 73 ) );
								g.DrawRect( dx+3+1+cx, dy+12+1+cv+cy, 51, 89 );

								apdat_.resCom_.DrawSeb( g, dx-3, dy+62, 6, sebp );
							}
						}

						// 敵絵
						if ( e != null )
						{
							e.SetSeb( 3 );

							// addFrame stays 0 unless this panel carries one of the two
							// highlights, so only highlighted enemies animate in step 3.
							int addFrame = 0;
							if ( bPlate || ( selectX_ == i && selectY_ == j && (selectX_ != value2_ || selectY_ != value1_ )) )
							{
								addFrame = apdat_.resEnemy_.seb[3].GetCurFrame();
							}

							// The sprite's base y is dy+71. It shifts by the difference between
							// this enemy's height and the default height, and drops 10 px more
							// when the enemy is dead.
							e.Draw(
								g,
								dx+31,
								dy+72-1+(e.GetSizeHeight(false)-Enemy.GetSizeHeight()) + ( e.IsDead() ? 10 : 0 ),
								0, 3, addFrame
								);
						}
						else
						{
							apdat_.resCom_.DrawSeb( g, dx+20, dy+56, 9, 5 );
						}
					}
					else
					{
						if ( e != null )
						{
							e.SetSeb( 3 );

							// Outside step 3, the enemy under the cursor advances its own
							// animation with Frame, and every other enemy is Reset so it holds
							// still.
							if ( bPlate )
							{
								e.Frame();
							}
							else
							{
								e.Reset();
							}

							e.Draw(
								g,
								dx+31,
								dy+72-1+(e.GetSizeHeight(false)-Enemy.GetSizeHeight()) + ( e.IsDead() ? 10 : 0 ),
								0
								);
						}
						else
						{
							apdat_.resCom_.DrawSeb( g, dx+20, dy+56, 9, 5 );
						}
					}
					if ( e != null )
					{
						if ( e.IsDead() )
						{
							// Balloon 0 is drawn over every dead enemy after its picture.
							apdat_.DrawBalloon( g, 0, dx+29, dy+34 );
						}
					}

					g.ClearClip();

					if ( e != null )
					{
						if ( e.friend_ == 0 )
						{
							// While value3_ is positive, a balloon and icon bob over non-friend
							// enemies. (value3_/4)%2 toggles every 4 ticks; for example value3_ =
							// 5 gives 1 and raises them by 1 px.
							if ( 0 < value3_ )
							{
								apdat_.DrawBalloon( g, 14, dx+29, dy+14-((value3_/4)%2)+3 , 10, 0 );
								apdat_.resCom_.DrawSeb( g, dx+9, dy-3-((value3_/4)%2)+3, 64, 0 );
							}
						}
					}

					if ( processStep_ == 3 )
					{
						if ( bPlate )
						{
							apdat_.DrawBalloon( g, 6, dx+29, dy+17 );
						}
					}
				}

			}
			else
			{
				// 固定
				g.SetColor( 202, 202, 202 );
				// A horizontal divider at y = 68 separates the first row from the rows below.
				g.DrawLine( 10, 68, 211, 68, 1 );

				// 敵グラフィック
				for ( int k = 0 ; k < qlist1_.Length ; k++ )
				{
					for ( int i = 0 ; i < qlist1_[k].Length ; i++ )
					{
						int dx = 14 + i * 67;
						// dy = 27 + k*42, so row 1 starts at 69, just under the divider.
						int dy = 26+1 + k * 42;

						int sw = 60;
						int sh = 40;

						// 選択
						GameView.AddTouch(g, 3, dx, dy, sw - 1, sh - 1, 1245184 | k * 100 + i);

						g.SetColor(222, 222, 222);
						g.DrawRect(dx,dy,sw-1,sh-1);
						g.DrawRect(dx,dy,sw-1,10);

						g.SetColor(202, 202, 202);
						g.DrawRect(dx+1, dy+1+10, sw-2-1, sh-2-1-10+1);

						int target = qlist1_[k][i];
						Enemy e = ( target == -1 ? null : (Enemy)apdat_.player_.enemyBox_.ElementAt( target ) );

						// The first row has a blue header and name sprite frame 0; later rows have
						// an orange header and frame 1.
						g.SetColor( k == 0 ? Graphics.GetColorOfRGB( 84, 156, 246 ) : Graphics.GetColorOfRGB( 255, 183, 133 ) );
						g.FillRect( dx+1, dy+1, sw-2, 9 );

						// 名前
						apdat_.resWindowItem_.DrawSeb( g, dx+ ( Language.English() ? 35 : 40 ), dy+3, 3, (k==0?0:1) );

						// レベル
						int vxLv = ( e != null ? 12 : 0 );
						if ( e != null )
						{
							e.DrawAttribute(g,dx+2,dy+3-2);

							// メニュー表示可能
							if ( !e.IsDead() )
							{
								if ( e.friend_ == 0 )
								{
									if ( ( frame_ / 20 )%2 == 0 )
									{
										apdat_.resCom_.DrawSeb( g, dx+2, dy+3-2, 64, 1 );
									}
								}
							}
						}
						apdat_.resCom_.DrawSeb( g, dx+2+vxLv, dy+3-2+1, 57, 12 );
						if ( e != null )
						{
							apdat_.DrawNumImage( g, 57, e.Lv_, dx+21+vxLv, dy+2, 0, 4 );
						}
						else
						{
							apdat_.resCom_.DrawSeb(g,dx+12,dy+2,57,10);
							apdat_.resCom_.DrawSeb(g,dx+12+5,dy+2,57,10);
						}


						// Clips to the 56x26 picture area so the backdrop, overlay and enemy art
						// cannot spill over the panel frame.
						g.SetClip( dx+2, dy+12, 56, 26 );
						// 敵の絵表示領域
						if ( k == 0 )
						{
							// Only the first row draws the resEvent_ backdrop tiled across the
							// panel. Later rows stay plain, except that empty slots are filled
							// gray.
							apdat_.DrawRepeat(g,resEvent_,0,0,dx+2,dy+12-4,-1,dx+2 + sw-4);
						}
						else 
						{
							if ( e == null )
							{
								g.SetColor(222, 222, 222);
								g.FillRect( dx+2, dy+12, 56, 26 );
							}
						}

						// 死亡しているときガラス効果
						if ( e != null )
						{
							if ( e.IsDead() )
							{
								g.SetRenderMode( 1, 255, 127 );
								g.SetColor( 0, 0, 0 );
								g.FillRect( dx+2, dy+12, sw-4, sh-4 );
								g.SetRenderMode();
							}
						}

						int sebp = apdat_.resCom_.seb[6].GetCurFrame();

						// 選択しているときプレートを表示
						bool bPlate = (value1_ == k && value2_ == i);
						if ( bPlate)
						{
							g.ClearClip();

							int cx = 0;
							int cy = 0;
							int cv = 1;
							if ( processStep_ == 3 )
							{
								g.SetColor( Graphics.GetColorOfRGB( 124, 255, 155 ) );
								g.DrawRect( dx+3+cx, dy+12+cv+cy, 53, 23 );

								g.SetColor( Graphics.GetColorOfRGB( 124, 255, 155 ) );
								g.DrawRect( dx+3+2+cx, dy+12+2+cv+cy, 49, 19 );

								g.SetColor( Graphics.GetColorOfRGB( 73, 255, 198 ) );
								g.DrawRect( dx+3+1+cx, dy+12+1+cv+cy, 51, 21 );
							}
							else
							{
								g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
								g.DrawRect( dx+3+cx, dy+12+cv+cy, 53, 23 );

								g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
								g.DrawRect( dx+3+2+cx, dy+12+2+cv+cy, 49, 19 );

								g.SetColor( Graphics.GetColorOfRGB( 255, 189, 73 ) );
								g.DrawRect( dx+3+1+cx, dy+12+1+cv+cy, 51, 21 );
							}
							if ( processStep_ == 0 || processStep_ == 3 )
							{
								apdat_.resCom_.DrawSeb( g, dx-3, dy+27, 6, sebp );
							}
							// The border is drawn unclipped, so the picture-area clip is set again
							// before the enemy art.
							g.SetClip( dx+2, dy+12, 56, 26 );
						}

						if ( processStep_ == 3 )
						{
							if ( selectX_ == i && selectY_ == k )
							{
								if ( selectX_ != value2_ || selectY_ != value1_ )
								{
									g.ClearClip();

									int cx = 0;
									int cy = 0;
									int cv = 1;
									g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
									g.DrawRect( dx+3+cx, dy+12+cv+cy, 53, 23 );

									g.SetColor( Graphics.GetColorOfRGB( 255, 148, 124 ) );
									g.DrawRect( dx+3+2+cx, dy+12+2+cv+cy, 49, 19 );

									g.SetColor( Graphics.GetColorOfRGB( 255, 189, 73 ) );
									g.DrawRect( dx+3+1+cx, dy+12+1+cv+cy, 51, 21 );

									apdat_.resCom_.DrawSeb( g, dx-3, dy+27, 6, sebp );

									g.SetClip( dx+2, dy+12, 56, 26 );
								}
							}

							if ( e != null )
							{
								e.SetSeb( 3 );

								int addFrame = 0;
								if ( bPlate || ( selectX_ == i && selectY_ == k && (selectX_ != value2_ || selectY_ != value1_ ) ) )
								{
									addFrame = apdat_.resEnemy_.seb[3].GetCurFrame();
								}

								e.Draw(
									g,
									dx+31,
									dy+37-1+(e.GetSizeHeight(false)-Enemy.GetSizeHeight()) + ( e.IsDead() ? 10 : 0 ),
									0, 3, addFrame
									);
							}
							else
							{
								apdat_.resCom_.DrawSeb( g, dx+20, dy+20+1, 9, 5 );
							}
						}
						else
						{
							if ( e != null )
							{
								e.SetSeb( 3 );

								if ( bPlate )
								{
									e.Frame();
								}
								else
								{
									e.Reset();
								}

								e.Draw(
									g,
									dx+31,
									dy+37-1+(e.GetSizeHeight(false)-Enemy.GetSizeHeight()) + ( e.IsDead() ? 10 : 0 ),
									0
									);
							}
							else
							{
								apdat_.resCom_.DrawSeb( g, dx+20, dy+20+1, 9, 5 );
							}
						}
						if ( e != null )
						{
							if ( e.IsDead() )
							{
								apdat_.DrawBalloon( g, 0, dx+29, dy+31 );
							}
						}

						g.ClearClip();

						if ( e != null )
						{
							if ( e.friend_ == 0 )
							{
								if ( 0 < value3_ )
								{
									apdat_.DrawBalloon( g, 14, dx+29, dy+14-((value3_/4)%2)+3 , 10, 0 );
									apdat_.resCom_.DrawSeb( g, dx+9, dy-3-((value3_/4)%2)+3, 64, 0 );
								}
							}
						}


						if ( processStep_ == 3 )
						{
							if ( bPlate )
							{
								apdat_.DrawBalloon( g, 6, dx+29, dy+17 );
							}
						}
					}
				}
			}

			// 情報
			int selectIndexInfo = qlist1_[value1_][value2_];
			// In step 3 the info line follows selectX_/selectY_ instead of the value1_/value2_
			// cursor.
			if ( processStep_ == 3 )
			{
				selectIndexInfo = qlist1_[selectY_][selectX_];
			}
			// An empty focused slot returns here, so neither the info line nor the bottom button
			// is drawn.
			if ( selectIndexInfo < 0 )
			{
				// 未設定
				return;
			}
			else
			{
				// The focused slot's index is looked up again in enemyBox_ to get the enemy whose
				// name, HP and MP are shown.
				Enemy te = (Enemy)apdat_.player_.enemyBox_.ElementAt( selectIndexInfo );

				g.SetColor( AppData.COLOR_FONT_BLUE );
				g.DrawString( te.name_, 10, 157);

				// HP
				g.SetColor( AppData.COLOR_FONT_GRAY );
				g.DrawString( "HP" , 76, 157);
				// Integer percentage, so 29 of 100 gives 29 and turns red, while 31 of 100 stays
				// gray. GetParam(0) is the denominator.
				bool bWarnHP = (te.battleHP_*100/te.GetParam(0) <= 30);
				string life = "";
				if ( bWarnHP )
				{
					// Only the current value is wrapped in the colour tag; the slash and the
					// maximum keep the gray set below.
					life = "<co=255,0,0>"
						 + te.battleHP_
						 + "</co>/"
						 + te.GetParam(0);
				}
				else
				{
					life = ""
						 + te.battleHP_
						 + "/"
						 + te.GetParam(0)
						 ;
				}
				g.SetColor( AppData.COLOR_FONT_GRAY );
				g.DrawString2( life , 119, 157, 2);

				// SP
				g.SetColor( AppData.COLOR_FONT_GRAY );
				g.DrawString( "MP" , 154, 157);
				// The HP flag and string are reused for MP, with GetParam(2) as the maximum.
				bWarnHP = (te.battleMP_*100/te.GetParam(2) <= 30);
					if ( bWarnHP )
				{
					life = "<co=255,0,0>"
						 + te.battleMP_
						 + "</co>/"
						 + te.GetParam(2);
				}
				else
				{
					life = ""
						 + te.battleMP_
						 + "/"
						 + te.GetParam(2)
						 ;
				}
				g.SetColor( AppData.COLOR_FONT_GRAY );
				g.DrawString2( life , 192, 157, 2);
			}
			if ( processStep_ == 3 )
			{
				// Step 3 shows frame 1 of sprite 23. Otherwise frame 0 appears only in mode_ 0 and
				// only when more than one slot is filled.
				apdat_.resWindowItem_.DrawSeb( g, x/2, y+1, 23, 1 );
			}
			else
			{
				if ( mode_ == 0 )
				{
					// 戻すボタンあり
					int hasEnemy = 0;
					for ( int k = 0 ; k < qlist1_.Length ; k++ )
					{
						for ( int i = 0 ; i < qlist1_[k].Length ; i++ )
						{
							if ( qlist1_[k][i] != -1 )
							{
								hasEnemy++;
							}
						}
					}
					// hasEnemy counts the non-empty slots across all rows. With just one filled
					// slot, the button is not drawn.
					if ( 1 < hasEnemy )
					{
						apdat_.resWindowItem_.DrawSeb( g, x/2, y+1, 23, 0 );
					}

				}
			}
		}

		/**
		 * 道選択
		 */
		private void InitAreaSelect()
		{
			// The menu cursor starts on option 1; in ProAreaSelect option 0 opens the battle edit
			// or the return home.
			value2_ = 1;
			try
			{
				// Loads the resource of the area's first open course. On any exception resEvent_
				// stays null, and ProAreaSelect then pops the form on its next call.
				resEvent_ = ((Course)chip_.GetArea().GetOpenCourse().ElementAt(0)).LoadResource();
			}
			catch(Exception e)
			{
				resEvent_ = null;
			}
		}

		/**
		 * 道選択
		 */
		private bool ProAreaSelect()
		{
			// Without a backdrop resource or an area, the form closes immediately.
			if ( resEvent_ == null || chip_.GetArea() == null )
			{
				return Pop();
			}

			// 特別イベント
			if ( apdat_.eventList_[535].ExeEvent() )
			{
				// When special event 535 runs, it consumes this frame.
				return true;
			}

			// bSearching is true when an exploration is underway in a different area. With player
			// state_ not 0, the player is told where they are exploring and the form closes.
			bool bSearching = false;
			if ( apdat_.player_.searchCourse_ != null )
			{
				bSearching = (chip_.GetArea() != apdat_.player_.searchCourse_.GetCourse().GetArea());
			}
			if ( bSearching )
			{
				if ( apdat_.player_.searchCourse_ != null && apdat_.player_.state_ != 0 )
				{
					string out_ = Language.LT("<0>を\n探検中です",apdat_.player_.searchCourse_.GetCourse().GetArea().name_);
					Push(MakeDialog(out_));
					return Pop();
				}
			}

			// Step 0 is the menu. Any dialog_ left from the previous frame is handled first.
			if ( processStep_ == 0 )
			{
				SetSoftLabel(AppData.softLabels_[0],AppData.softLabels_[3]);
				// Dialog mode 1 is the suspend confirmation; mode 2 is the continue/restart choice
				// shown for a resumed search.
				if ( dialog_ != null )
				{
					if ( dialog_.type_ == 1 )
					{
						if ( dialog_.mode_ == 1 )
						{
							if ( dialog_.result_ == 0 )
							{
								// 戦闘中断
								apdat_.player_.searchCourse_.AddCommandSuspend();
								dialog_ = null;
								return Pop();
							}
						}
						else if ( dialog_.mode_ == 2 )
						{
							if ( dialog_.result_ == 0 )
							{
								// -99 means "resume searchCourse_" rather than an index into the
								// open courses; steps 2 and 3 both test for it.
								value1_ = -99;
								processStep_ = 2;
								dialog_ = null;
								return false;
							}
							else if ( dialog_.result_ == 1 )
							{
								// リセット
								dialog_ = null;
								apdat_.player_.ResetSearch();
								// After a reset, more than one open course leads to course
								// selection. With a single course it goes straight to step 2,
								// using value1_ as already set.
								if ( 1 < chip_.GetArea().GetOpenCourse().Size() )
								{
									// 道の選択画面
									value1_ = 0;
									value2_ = 0;
									processStep_ = 1;
								}
								else
								{
									processStep_ = 2;
								}
								return false;
							}
						}
					}
					// Any other answer just discards the dialog so it is not read again.
					dialog_ = null;
				}
				if ( apdat_.IsPushSoftLabel(3) )
				{
					return Pop();
				}

				// frame_ wraps before overflowing; it drives the 20-frame marker blink in
				// DrawBattleEdit.
				frame_ = ( frame_ + 1 ) % int.MaxValue;

				// bCurSearch means an exploration is active in this very area. With state_ 0 it
				// becomes a resume instead (bReSearch).
				bool bCurSearch = (apdat_.player_.searchCourse_ != null)&&(chip_.GetArea() == apdat_.player_.searchCourse_.GetCourse().GetArea());

				bool bReSearch = false;
				if ( bCurSearch )
				{
					if ( apdat_.player_.searchCourse_ != null && apdat_.player_.state_ == 0 )
					{
						// 再開
						bCurSearch = false;
						bReSearch = true;
					}
				}

				if ( canvas_.CheckKeyRepeat(131072) || canvas_.CheckKeyRepeat(524288) )
				{
					// Either of these keys toggles scrollValue_ between 0 and 1.
					scrollValue_ = ( scrollValue_ + 1 ) % 2;
				}
				// 探検中でない時は移動可能
				if ( !bCurSearch )
				{
					// The menu cursor flips between 0 and 1; it is locked while a search here is
					// active.
					if ( canvas_.CheckKeyRepeat(65536) ||
						 canvas_.CheckKeyRepeat(262144) )
					{
						value2_ = ( value2_ + 1 ) % 2;
					}
				}

				if ( canvas_.CheckKeyPulse(1048576) )
				{
					if ( bCurSearch )
					{
						// 探検中断

						if ( apdat_.player_.state_ == 1 )
						{
							// 探検中断
							return true;
						}
						else
						{
							// The suspend prompt names the home island when IsCharSearchMap is
							// true.
							if ( apdat_.player_.IsCharSearchMap() )
							{
								// 探検を中断しますか
								dialog_ = MakeDialog(Language.LT("探検を中断し\n<0>に戻りますか", apdat_.player_.GetHomeIsland().GetName()), BUTTONSTR_HAI_IIE, 1 );
							}
							else
							{
								// 探検を中断しますか
								dialog_ = MakeDialog("探検を中断しますか", BUTTONSTR_HAI_IIE, 1 );
							}
							// mode_ 1 lets step 0 recognise the suspend answer on a later frame.
							dialog_.mode_ = 1;
							return Push(dialog_);
						}
					}

					if ( value2_ == 0 )
					{
						if ( apdat_.player_.IsCharSearchMap() )
						{
							// ホームに戻る
							Pop();
							// The current form is popped before the return-home form is pushed.
							return Push(CreateReturnHome(true));
						}

						dialog_ = CreateBattleEdit(0);
						return Push(dialog_);
					}

					// 出発できるか
					java.util.Vector forces = apdat_.player_.GetForce();
					// Counts party members with a force ID below 3 that are alive. Departure needs
					// at least one; otherwise event 23 runs.
					int friendNum = 0;
					for ( int i = 0 ; i < forces.Size() ; i++ )
					{
						Enemy force = (Enemy)forces.ElementAt(i);
						if ( force.GetForceID() < 3 && !force.IsDead() )
						{
							friendNum++;
						}
					}

					if ( !(0 < friendNum) )
					{
						apdat_.eventList_[23].ExeEvent();
						return true;
					}

					// 出発できるか
					if ( apdat_.player_.GetResearchPoint(Player.POINT.FOOD) < chip_.GetArea().GetDepartureCost() )
					{
						// Too little food runs event 24 and offers a coin exchange for the
						// shortfall. For example, a cost of 10 with 4 food asks for 6.
						apdat_.eventList_[24].ExeEvent(Player.GetPointName(Player.POINT.FOOD));

						// コイン交換できるか
						dialogExchangeMoney_  = GetDialogExchangeMoney( chip_.GetArea().GetDepartureCost() - apdat_.player_.GetResearchPoint(Player.POINT.FOOD), Player.POINT.FOOD );
						if ( dialogExchangeMoney_ != null )
						{
							Push(dialogExchangeMoney_);
						}

						return true;
					}

					java.util.Vector openRoute = chip_.GetArea().GetOpenCourse();

					// 道が一つのみ＋再開の場合は道選国画面へ移行しない
					if ( openRoute.Size() == 1 || bReSearch )
					{
						// With a single open course or a resume, value1_ is 0 and course selection
						// is skipped.
						value1_ = 0;

						if ( bReSearch )
						{
							// つづきから　はじめから
							string out_ = Language.LT("現在<0>%地点にいます", apdat_.player_.searchCourse_.GetSearchRatio()).Trim();
							// The two button labels are tab-separated; result 0 (continue) and 1
							// (restart) are handled under mode 2 in step 0.
							dialog_ = MakeDialog(out_, "つづきから\tはじめから", 0 );
							dialog_.mode_ = 2;
							return Push(dialog_);
						}
						else
						{
							processStep_ = 2;
						}
					}
					else
					{
						// Several open courses: both cursors reset and step 1 lets the player pick
						// one.
						value1_ = 0;
						value2_ = 0;
						processStep_ = 1;
					}
				}
			}
			else if ( processStep_ == 1 )
			{
				SetSoftLabel(AppData.softLabels_[0],AppData.softLabels_[3]);

				java.util.Vector openRoute = chip_.GetArea().GetOpenCourse();
				// 方向の選択
				if ( canvas_.CheckKeyRepeat(131072) )
				{
					// Wraps left: value1_ 0 with 3 courses gives (0 - 1 + 3) % 3 = 2.
					value1_ = ( value1_ - 1 + openRoute.Size() ) % openRoute.Size();
				}
				if ( canvas_.CheckKeyRepeat(524288) )
				{
					value1_ = ( value1_ + 1 + openRoute.Size() ) % openRoute.Size();
				}

				if ( canvas_.CheckKeyPulse(1048576) )
				{
					processStep_ = 2;
				}
				else if ( apdat_.IsPushSoftLabel(3) )
				{
					return Pop();
				}
			}
			else if ( processStep_ == 2 )
			{
				// A dialog_ here is the casket warning. Yes departs through step 3; No returns to
				// the menu.
				if ( dialog_ != null )
				{
					// 宝箱を失っても出発するか
					if ( dialog_.result_ == 0 )
					{
						processStep_ = 3;
						dialog_ = null;
						return true;
					}
					else
					{
						processStep_ = 0;
					}
					dialog_ = null;
				}
				else
				{
					java.util.Vector openRoute = chip_.GetArea().GetOpenCourse();
					Course preSelCourse = null;
					if ( value1_ != -99 )
					{
						preSelCourse = (Course)openRoute.ElementAt(value1_);

						// The warning appears only when the chosen course differs from the one
						// being searched and caskets are reserved.
						if (
							apdat_.player_.searchCourse_ != null
							&& apdat_.player_.searchCourse_.GetCourse().id_ != preSelCourse.id_
							&& 0 < apdat_.player_.reserveCasket_.Size()
							)
						{
							// 宝箱から離れるがよろしいか
							apdat_.eventList_[22].ExeEvent(apdat_.player_.searchCourse_.GetCourse().name_ + "\t" + apdat_.player_.reserveCasket_.Size());

							// 宝箱を失いますが出発しますか
							dialog_ = MakeDialog("宝箱を失いますが\n出発しますか", BUTTONSTR_HAI_IIE, 1 );
							return Push(dialog_);
						}
					}
					// Nothing to warn about, so departure happens on the next call.
					processStep_ = 3;
				}
			}
			else if ( processStep_ == 3 )
			{
				java.util.Vector openRoute = chip_.GetArea().GetOpenCourse();
				Course prevCourse = null;
				// value1_ -99 resumes the current searchCourse_; any other value starts the chosen
				// open course.
				if ( value1_ != -99 )
				{
					prevCourse = (Course)openRoute.ElementAt(value1_);
					apdat_.player_.GoSearchArea( prevCourse );
				}
				else
				{
					// 再開
					prevCourse = apdat_.player_.searchCourse_.GetCourse();
					apdat_.player_.GoSearchArea( apdat_.player_.searchCourse_.GetCourse() );
				}
				// The departure cost is subtracted from food here, after the checks in step 0.
				apdat_.player_.AddResearchPoint( 1, Player.POINT.FOOD, -chip_.GetArea().GetDepartureCost(), GET_COIN_TYPE.IN_GAME );

				// Sets the area's new_ flag to 1 as part of departing.
				chip_.GetArea().new_ = 1;

				Pop();
				// The departure event receives the course name only while the area's searchEnd_ is
				// 0, and an empty string otherwise.
				return Push(CreateDepartureEvent( ( chip_.GetArea().searchEnd_ == 0 ? prevCourse.name_ : string.Empty ) ));
			}

			// Reaching here means the frame was handled without closing the form.
			return true;
		}
	}
	}
