/*
 * Runs three screens of one form: the animated rearrangement window, the creature picture book,
 * and the gacha. DrawBuild opens its window over three frames using frame_, then draws the
 * category tabs and a scrolled 2-by-3 grid of entries from buildList_. It also registers touch
 * regions and draws a bottom bar with the selected entry's name and cost. The picture book's logic
 * and drawing share processStep_, page_, selectX_, selectY_ and value1_: step 0 is a 12-per-page
 * list and step 1 is one creature's detail page. InitGacha fills ary1_ with three card parameter
 * arrays, which ProGacha walks through processStep_ 0 to 4: intro events, choosing a gacha kind, a
 * one-shot animation, choosing a card and awarding it, and a tap-driven reveal sequenced by
 * tmpStep_ and frame_.
 */
namespace form
{
    using UnityEngine;
    using kairo.unity.ui;
    using kairo.unity.form;
    using kairo.unity.surface;
    using kairo.unity.util;
    using kairo.unity.graph;
    using surface = surface;
    using data = data;

    //=======================================================================
    //サブフォーム
    //=======================================================================
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
		//****************************************
		//描画処理
		//****************************************
		//================================
		//再配置フォーム
		//================================
        private void DrawBuild(kairo.unity.ui.Graphics g)
        {
            // compCount is the number of draw calls the window takes to open. Sizes below are
            // scaled by frame_/compCount, so with frame_ 1 the gold frame is (164+2)*1/3 = 55
            // pixels wide, then 110, then the full 166.
            int compCount = 3;
            int windowWidth = 164;
            int windowHeight = 187;
            // The window's visible left edge is originX + 64 (topX below), so originX sits 64
            // pixels left of a horizontally centred window. originY centres the 240-pixel-tall
            // layout vertically and adds 4.
            int originX = view_.GetGameWidth() / 2 - windowWidth / 2 - 64;
            int originY = 4 + (view_.GetGameHeight() - 240) / 2;

            // frame_ grows by one per draw and stays at compCount once reached, so every later
            // frame draws at full size.
            this.frame_++;
            if (this.frame_ > compCount)
            {
                this.frame_ = compCount;
            }

            int topX = originX + 64;
            int topY = originY + 24;
            int rate = this.frame_;

            //金枠
            g.SetColor(61, 60, 56);
            // Three outlines, each scaled by rate: a dark one a pixel outside the window, then two
            // gold ones with the last one a pixel smaller, giving a two-tone border.
            g.DrawRect(topX - 1, topY - 1, (windowWidth + 4) * rate / compCount, ((windowHeight - 1) + 2) * rate / compCount);
            g.SetColor(177, 123, 33);
            g.DrawRect(topX, topY, (windowWidth + 2) * rate / compCount, (windowHeight - 1) * rate / compCount);
            g.SetColor(142, 99, 27);
            g.DrawRect(topX, topY, (windowWidth + 2) * rate / compCount - 1, (windowHeight - 1) * rate / compCount - 1);

            {
                int width = 53;
                string[] buildCategory = data.ChipModel.CATEGORY_STR;
                // categoryType holds the ChipModel.Category() value for each tab index; it has
                // three entries, for tabs 0 to 2.
                int[] categoryType = new int[] { 0, 1, 2 };
                for (int i = 0; i < buildCategory.Length; i++)
                {
                    // size is the percentage scale handed to DrawSeb: 33, 66 and then 100 as the
                    // window opens.
                    int size = 100 * this.frame_ / compCount;
                    int x = originX + 66 + width * i;
                    // The touch value carries the tab index in its low bits (0x00050000 | i). The
                    // extra margin enlarges the hit area beyond the drawn tab.
                    surface.GameView.AddTouch(g, 0x00000003, x, originY + 20 + 6, 54, 20, (0x00050000) | i, TouchOption.Create().Margin(0, 0, 30, 0));
                    // This call passes null graphics and its result is used as x, y, width and
                    // height for the backing fill below. The same image is then drawn for real
                    // with g after the fill, so the fill sits behind it.
                    int[] result = apdat_.DrawSeb(null, x, originY + 20 + 6, apdat_.resCom_.seb[2], apdat_.resCom_.img, i == this.buildCategory_ ? 1 : 0, size, size);
						
					// The third tab's backing fill is widened by 5 pixels.
					if (i == 2) {
						result[2]+=5;
					}
						
					g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(222, 167, 75));
					g.FillRect(result[0] - 1, result[1] - 1, result[2] + 2, result[3] + 2);
						
					apdat_.DrawSeb(g, x, originY + 20 + 6, apdat_.resCom_.seb[2], apdat_.resCom_.img, i == this.buildCategory_ ? 1 : 0, size, size);

                    // The selected tab's label uses a dark colour and the others a light one; both
                    // are drawn at the tab's horizontal centre.
                    if (i == this.buildCategory_)
                    {
                        g.SetColor(101, 92, 77);
                        g.DrawString(buildCategory[i], x + width / 2, originY + 31 - 2, 2);
                    }
                    else
                    {
                        g.SetColor(234, 208, 150);
                        g.DrawString(buildCategory[i], x + width / 2, originY + 31 - 2, 2);
                    }

                    //新しく入手した家具か
                    bool isNewChip = false;
                    // A tab gets the NEW tag when any non-null chip of its category has find_ and
                    // new_ both different from 1. The search stops at the first such chip.
                    for (int j = 0; j < apdat_.chipModel_.Length; j++)
                    {
                        
                        if (apdat_.chipModel_[j] != null && apdat_.chipModel_[j].find_ != 1 && apdat_.chipModel_[j].new_ != 1)
                        {
                            if (apdat_.chipModel_[j].Category() == categoryType[i])
                            {
                                isNewChip = true;
                                break;
                            }
                        }
                    }
                    if (isNewChip)
                    {
                        //NEWタグ
                        apdat_.resCom_.DrawSeb(g, x, originY + 23, 20);
                    }
                }
            }

            //構造物
            int option_Width = 78;
            int option_Height = 54;
            // Six slots in 2 columns by 3 rows: j % 2 is the column and j / 2 the row. The list
            // entry shown is scrollValue_ * 2 + j, so scrollValue_ counts scrolled rows; for
            // example scrollValue_ 2 and j 3 shows entry 7 in column 1, row 1.
            for (int j = 0; j < 6; j++)
            {
                int width = (j % 2);
                int height = (j / 2);
                
                int size = 100 * this.frame_ / compCount;
               	// Bottom-row slots use image frame 4 and the others frame 2. One is added when the
               	// slot holds the selected entry, giving its highlighted frame.
               	int type = height == 2 ? 4 : 2;
		                        
                int[] result = apdat_.DrawSeb(null, originX - 2 + 69 + option_Width * width, originY + 46 + option_Height * height, apdat_.resCom_.seb[2], apdat_.resCom_.img, type + (this.select_ == scrollValue_ * 2 + j ? 1 : 0), size, size);
					
				// The backing fill rectangle is nudged per column and row: the left column grows
				// one pixel leftward, the right column 7 pixels wider, and the bottom row one
				// pixel taller.
				if (width == 0) {
					result[0]--;
					result[2]++;
				}
				if (width == 1) {
					result[2]+=7;
				}
				if (height == 2) {
					result[3]++;
				}
					
				g.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(222, 167, 75));
				g.FillRect(result[0] - 1, result[1] - 1, result[2] + 2, result[3] + 2);
					
				apdat_.DrawSeb(g, originX - 2 + 69 + option_Width * width, originY + 46 + option_Height * height, apdat_.resCom_.seb[2], apdat_.resCom_.img, type + (this.select_ == scrollValue_ * 2 + j ? 1 : 0), size, size);

                // Every slot registers a touch whose size grows with frame_, even past the end of
                // the list. Its value is 0x00020000 | list index, and left-column slots get an
                // extra 10-pixel left margin.
                surface.GameView.AddTouch(g, 0x0000000B, originX + 66 + option_Width * width, originY + 46 + option_Height * height, (option_Width + 1) * this.frame_ / compCount, (option_Height + 2) * this.frame_ / compCount, 0x00020000 | (scrollValue_ * 2 + j),
					TouchOption.Create(16).
					Margin(width == 0 ? 10 : 0, 0, 0, 0));

                int index = scrollValue_ * 2 + j;
                // Slots beyond the end of the current category's list keep their frame and touch
                // but draw no content.
                if (index < buildList_[buildCategory_].Length)
                {
                    // Clipping to the slot interior keeps icons, tags and counts inside their
                    // slot; it is cleared again after each slot.
                    g.SetClip(originX + 69 + option_Width * width, originY + 49 + option_Height * (j / 2) - 1, (option_Width - 5) * this.frame_ / compCount, (option_Height - 3) * this.frame_ / compCount - 1);
                    topX = originX + 69 + option_Width * width + (option_Width - 60) / 2 - 2;
                    topY = originY + 49 + option_Height * height + 44 - 2 - 25;
                    int[] items = buildList_[buildCategory_][index];
                    // An entry's first value -1 is the removal entry and -2 the layout-swap entry,
                    // as the bottom bar's labels show. Otherwise item[1] indexes chipModel_ and
                    // item[0] is the count drawn when noNumLimit_ is 1.
                    if (items[0] == -1)
                    {
                        apdat_.resGame_.seb[5].Draw(g, topX, topY, apdat_.resGame_.img, -1);
                    }
                    else if (items[0] == -2)
                    {
                        apdat_.resCom_.DrawSeb(g, topX - 6, topY - 12, 75);
                    }
                    else
                    {
                        //マス位置から描画座標を求める
                        int tileX = 1;
                        int tileY = 1;
                        int drawX = topX - (-tileX + tileY) * 30 / 2;
                        int drawY = topY - (-tileX - tileY) * 15 / 4;
                        data.ChipModel chipModel = apdat_.chipModel_[items[1]];
                        chipModel.Draw(g, drawX, drawY - 2);
                        chipModel.DrawType(g, drawX + 13, drawY + 24);
                        apdat_.frmGame_.DrawNoHouseInfo(g, chipModel, drawX + 6, drawY - 2 - 22);

                        //構造物Newタグ
                        if (chipModel.new_ == 0)
                        {
                            apdat_.resCom_.DrawSeb(g, originX + 69 + option_Width * width + 2, originY + 49 + option_Height * (j / 2) + 3, 20);
                        }
                        if (chipModel.noNumLimit_ == 1)
                        {
                            // For chips with noNumLimit_ equal to 1, the count item[0] is drawn
                            // with a leading ":" near the slot's top-right corner.
                            topX = originX + 69 + option_Width * width + (option_Width - 5);
                            topY = originY + 49 + option_Height * (j / 2);

                            apdat_.DrawNumImage(g, 24, ":" + items[0], topX - 2, topY + 3, 2, 4);
                        }
                    }
                    g.ClearClip();
                }
            }

            // The scrollbar touch is given the list's row count, rounded up, with 3 visible rows.
            // For example 7 entries give (7 + 1) / 2 = 4 rows.
            surface.GameView.AddTouch(g, 0x0000000E, originX + 64 + windowWidth - 6 + 1, originY + 46 + 1, 3, 163, 0x00040000,
				TouchOption.Create(new int[]{
					(buildList_[buildCategory_].Length+1)/2, 
					3, 
					0x00020000}));

            // The left and right arrows move back and forth with loopCounter_ modulo
            // 20, divided by 5 for a slow bob.
            surface.GameView.AddTouch(g, 0x00000012, originX + 64 + 10 - (loopCounter_ % 20) / 5 - 5, originY + 31 + 4, apdat_.resCom_.seb[27], 0, 0x00000010, 
				TouchOption.Create().
				Margin(20, 5, 20, 5));

            // (loopCounter_ % 20) / 5 cycles through 0 to 3. The left arrow subtracts it and this
            // right arrow adds it, so both arrows sway outward together.
            surface.GameView.AddTouch(g, 0x00000012, originX + 64 + windowWidth - 10 + (loopCounter_ % 20) / 5, originY + 31 + 4, apdat_.resCom_.seb[27], 1, 0x00000012, 
				TouchOption.Create().
				Margin(5, 20, 20, 5));

            //--------------------
            //下部ウィンドウ
            //--------------------
            int softWidth = view_.GetSideSoftWidth();
            int softHeight = view_.GetGameHeight() - 240;
            int width2 = view_.GetGameWidth() - softWidth * 2;
            int originX2 = g.GetOriginX();
            int originY2 = g.GetOriginY();
            try
            {
                g.SetOrigin(softWidth, softHeight);
                apdat_.frmGame_.DrawDownBar(g, 0, 218, width2);

                // select_ is an absolute index into the current category's list, not a slot
                // number. Nothing is written when it is past the end.
                if (select_ < buildList_[this.buildCategory_].Length)
                {
                    int[] selectData = buildList_[this.buildCategory_][select_];
                    string resultStr = string.Empty;
                    int cost = 0;
                    if (selectData[0] == -1)
                    {
						// The removal entry costs nothing. Its label switches to the
						// recycle-removal text when GetSurvival(11) returns non-null.
						resultStr = "撤去";
						if (apdat_.player_.GetSurvival(11) != null) {
							resultStr = "リサイクル撤去";
						}
                    }
                    else if (selectData[0] == -2)
                    {
                        resultStr = "配置交換";
                        // The layout swap has a fixed cost of 20.
                        cost = 20;
                    }
                    else
                    {
                        data.ChipModel chipModel = apdat_.chipModel_[selectData[1]];
                        resultStr = chipModel.name_;
                        cost = chipModel.buildCost_;
                    }

                    // When there is a cost, it is drawn with number image 45 if the player's wood
                    // points are below it, or 49 otherwise. The current wood follows after a
                    // separator.
                    if (0 < cost)
                    {
                        apdat_.resCom_.DrawSeb(g, 10, 221, 44, 1);
                        apdat_.DrawNumImage(g, apdat_.player_.GetResearchPoint(game.Player.POINT.WOOD) < cost ? 45 : 49, cost, 28, 224);
                        //開始座標X
                        int startX = main.AppData.GetNumWidth(cost) * 9;
                        apdat_.resCom_.DrawSeb(g, 28 + startX + 2, 223, 48, 16);
                        apdat_.DrawNumImage(g, 48, apdat_.player_.GetResearchPoint(game.Player.POINT.WOOD), 28 + startX + 2 + 9 + 2, 224);

                        //開拓ポイント不足時は吹き出しを表示
                        if (apdat_.player_.GetResearchPoint(game.Player.POINT.WOOD) < cost)
                        {
                            apdat_.DrawBalloon(g, 4, 32, 221);
                        }
                    }

                    int fontTopMargin = 224;
                    g.SetColor(201, 220, 104);
                    // The name is moved up by the per-type value configData_[type_][2].
                    g.DrawString(resultStr, apdat_.frmGame_.ANCRX(232), fontTopMargin - configData_[this.type_][2], 4);
                }
            }
            finally
            {
                g.SetOrigin(originX2, originY2);
            }

            {
                // The cursor frame goes to select_'s position relative to the first visible row.
                // For example select_ 5 with scrollValue_ 1 gives offset 3, which is column 1, row
                // 1.
                int width = (select_ - scrollValue_ * 2) % 2;
                int height = (select_ - scrollValue_ * 2) / 2;

                apdat_.resCom_.seb[5].Draw(g, originX + 135 + option_Width * width - 0, 80 + option_Height * height - 2 + (view_.GetGameHeight() - 240) / 2, apdat_.resCom_.img, -1);
            }
        }

        //================================
        //描画ピクチャーフォーム
        //================================
        //ピクチャーフォームを初期化する
		private void InitPictureBook() {
			// Initialisation only sets event 2; page and cursor fields are left as they are.
			SetEvent(2);
		}
		
        //ピクチャーフォームのロジック(True:描画 False:フォームを抜ける)
        private bool ProPictureBook()
        {
            // Step 0 is the list: 2 columns of 6 rows, so 12 entries per page, numbered down each
            // column first. Paging wraps at both ends using pageMax from GetPageMax.
            if (processStep_ == 0)
            {
                const int PAGE_MAX_X = 2;
                const int PAGE_MAX_Y = 6;

				int pageMax = main.AppData.GetPageMax(apdat_.enemyList_.Length, PAGE_MAX_X * PAGE_MAX_Y);

                if (canvas_.CheckKeyRepeat(65536))
                {
                    // Moving left past column 0 wraps to column 1 of the previous page. For
                    // example page 0 with pageMax 3 goes to (0 - 1 + 3) % 3 = 2.
                    this.selectX_--;
                    if (selectX_ < 0)
                    {
                        this.selectX_ = PAGE_MAX_X - 1;
						this.page_ = (page_ - 1 + pageMax) % pageMax;
                    }
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    // Moving right from column 1 wraps to column 0, and only that wrap advances
                    // the page.
                    this.selectX_ = (selectX_ + 1 + PAGE_MAX_X) % PAGE_MAX_X;
                    if (selectX_ == 0)
                    {
						this.page_ = (page_ + 1 + pageMax) % pageMax;
                    }
                }
                if (canvas_.CheckKeyRepeat(131072))
                {
                    // Vertical movement wraps within the 6 rows of the current page and never
                    // changes page.
                    this.selectY_ = (selectY_ - 1 + PAGE_MAX_Y) % PAGE_MAX_Y;
                }
                if (canvas_.CheckKeyRepeat(524288))
                {
                    this.selectY_ = (selectY_ + 1 + PAGE_MAX_Y) % PAGE_MAX_Y;
                }

                if (canvas_.CheckKeyPulse(1048576))
                {
                    // The list index is page * 12 + column * 6 + row. For example page 1, column
                    // 1, row 3 gives 12 + 6 + 3 = 21.
                    int selectIndex = page_ * (PAGE_MAX_X * PAGE_MAX_Y) + selectX_ * PAGE_MAX_Y + selectY_;
                    if (selectIndex < apdat_.enemyList_.Length)
                    {
                        // Confirming an undiscovered entry does nothing and stays on the list.
                        // Indices past the list end are ignored as well.
                        if (!apdat_.enemyList_[selectIndex].IsFind())
                        {
                            return true;
                        }
                        this.value1_ = selectIndex;
                        processStep_ = 1;
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // The result of Pop() is returned directly as this form's keep-running flag.
                    return Pop();
                }
            }
            else if (processStep_ == 1)
            {
                // Step 1 shows one creature. Left and right step backwards or forwards, wrapping,
                // and skip undiscovered entries. Each search is bounded by the list length, so
                // with nothing discovered it ends back on the starting entry.
                if (canvas_.CheckKeyRepeat(65536))
                {
                    for (int i = 0; i < apdat_.enemyList_.Length; i++)
                    {
                        this.value1_ = (value1_ - 1 + apdat_.enemyList_.Length) % apdat_.enemyList_.Length;
                        if (apdat_.enemyList_[value1_].IsFind())
                        {
                            break;
                        }
                    }
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    for (int i = 0; i < apdat_.enemyList_.Length; i++)
                    {
                        this.value1_ = (value1_ + 1 + apdat_.enemyList_.Length) % apdat_.enemyList_.Length;
                        if (apdat_.enemyList_[value1_].IsFind())
                        {
                            break;
                        }
                    }
                }
                //一覧に戻る
                if (canvas_.CheckKeyPulse(1048576) || apdat_.IsPushSoftLabel(3))
                {
                    // Back to the list with the cursor on the creature being viewed; page, column
                    // and row come from value1_, with value1_ / 12 giving value1_'s page.
                    this.page_ = value1_ / 12;
                    // For example value1_ 21 gives page 1, column (21 - 12) / 6 = 1 and row 9 % 6
                    // = 3.
                    this.selectX_ = (value1_ - page_ * 12) / 6;
                    this.selectY_ = (value1_ - page_ * 12) % 6;
                    processStep_ = 0;
                    return true;
                }
            }

            // Every other path keeps the form running.
            return true;
        }

        //================================
        //描画ピクチャーフォーム
        //================================
        private void DrawPictureBook(kairo.unity.ui.Graphics g)
        {
            if (processStep_ == 0)
            {
                int windowWidth = 223;
                int windowHeight = 174;
                // The list view passes page_ and the page count as the window's counter. The
                // detail view below passes value1_ and the list length instead.
                DrawWindow(g, windowWidth, windowHeight, WINDOW_OFFSET_Y, "ケモノ図鑑", page_, main.AppData.GetPageMax(apdat_.enemyList_.Length, 12), true);


                //探しているケモノ表示エリア
                apdat_.DrawBox(g, 9, 23, 204, 111);

                //ケモノリストエリア
                g.SetColor(222, 202, 169);
                g.DrawRect(16, 27, 191, 103);
                for (int i = 0; i < 2; i++)
                {
                    int width = i * 95;

                    //ファイルエリア
                    g.SetColor(222, 202, 169);
                    g.DrawRect(18 + width, 27, 91, 102);
                    g.SetColor(223, 210, 194);
                    g.DrawRect(19 + width, 28, 89, 100);

                    for (int j = 0; j < 5; j++)
                    {
                        int height = j * 17;
                        g.SetColor(243, 236, 225);
                        g.FillRect(20 + width, 43 + height, 88, 1);
                        g.FillRect(20 + width, 45 + height, 88, 1);
                        g.SetColor(243, 231, 204);
                        g.FillRect(20 + width, 44 + height, 88, 1);
                    }

                }
                g.SetColor(197, 174, 142);
                // A dotted divider of 19 small squares, 5 pixels apart, runs between the two
                // columns.
                for (int i = 0; i < 19; i++)
                {
                    g.DrawRect(110, 32 + i * 5, 2, 2);
                }

                // Rows are iterated outside and columns inside, but the index is still
                // column-first, matching ProPictureBook's selection index.
                for (int j = 0; j < 6; j++)
                {
                    for (int i = 0; i < 2; i++)
                    {
                        if (selectX_ == i && selectY_ == j)
                        {
                            //群れ選択背景
                            g.SetColor(main.AppData.COLOR_COMMAND_BG);
                            g.FillRect(20 + i * 95, 29 + j * 17, 88, 14);


                            //選択マーク
                            apdat_.resCom_.DrawSeb(g, 20 + i * 95 - 8 - 2, 29 + j * 17 + 9, 6);
                        }

                        int index = page_ * 12 + i * 6 + j;
                        // CheckLength guards the lookup, so slots past the list end count as
                        // undiscovered. Only discovered slots give their touch option 16, and the
                        // touch value encodes row * 100 + column.
                        bool isFind = main.AppData.CheckLength(apdat_.enemyList_, index) ? apdat_.enemyList_[index].IsFind() : false;

                        //描画エリアをタッチ追加
                        surface.GameView.AddTouch(g, 0x00000019, 20 + i * 95, 29 + j * 17, 88, 14, (0x00180000) | (j * 100 + i), isFind ? TouchOption.Create(16) : null);

                        //リストの表示
                        if (index < apdat_.enemyList_.Length)
                        {
                            data.Enemy enemy = apdat_.enemyList_[index];

						int width = 20 + i * 95;
						int height = 29 + j * 17;

                        if (enemy.IsFind())
                        {
							g.SetColor(main.AppData.COLOR_FONT_BLACK);
							
							// In English a smaller font is pushed for the name and popped straight
							// after, so later text keeps the previous font.
							if (Language.English()) {
                          		g.PushFont(10);
                      		 }
							
							g.DrawString(enemy.name_, width + 23, height + 1);
							
							if (Language.English()) {
                          		g.PopFont();
                      		 }
                        }
                        else
                        {
                            // Undiscovered creatures get a grey bar and a placeholder name instead
                            // of their real name.
                            g.SetColor(128, 128, 128);
                            g.FillRect(width, height, 88, 14);
                            g.SetColor(255, 255, 255);
                            g.DrawString("????", width + 23, height + 1);
                        }

                        // Entry numbers are shown starting from 1.
                        apdat_.DrawNumImage(g, 60, index + 1, width + 11, height + 3, 0, 2);
                        }
                    }
                }

                //詳細エリア
                apdat_.DrawBox(g, 9, 135, 204, 35);

                //ケモノのアイコン
                int selectIndex = page_ * 12 + selectX_ * 6 + selectY_;
                if (selectIndex < apdat_.enemyList_.Length)
                {
                    data.Enemy enemy = apdat_.enemyList_[selectIndex];
                    if (!enemy.IsFind())
                    {
                        return;
                    }
                    // -1 marks an unknown island or area. The "last found" text needs both to be
                    // known; otherwise the habitat-unknown text is drawn.
                    data.Island lastFindIsld = enemy.lastFindIsland_ != -1 ? apdat_.islandList_[this.apdat_.enemyList_[selectIndex].lastFindIsland_] : null;
                    data.Area lastFindArea = enemy.lastFindArea_ != -1 ? apdat_.areaList_[this.apdat_.enemyList_[selectIndex].lastFindArea_] : null;

                    g.SetClip(18, 137, 51, 31);

                    //表示座標設定
                    enemy.SetSeb(2);
                    // SetSeb(2) and Frame() are called on every draw, so the creature animates
                    // while it is shown.
                    enemy.Frame();
                    enemy.Draw(g, 42, 165 - 28 + 28, 0);

                    g.ClearClip();

                    g.SetColor(143, 143, 143);
                    if (lastFindIsld != null && lastFindArea != null)
                    {
                        g.DrawString(Language.LT("最後に<0>の", lastFindIsld.GetName()), 195, 154 - 15, 4);
                        g.DrawString2(Language.LT("<co=0,50,255><0></co> で発見", lastFindArea.name_), 195, 154, 4);
                    }
                    else
                    {
                        g.DrawString("生息地不明", 136, 146, 2);
                    }
                }
            }
            else if (processStep_ == 1)
            {
                int windowWidth = 223;
                int windowHeight = 174;
                DrawWindow(g, windowWidth, windowHeight, WINDOW_OFFSET_Y, "ケモノ図鑑", value1_, apdat_.enemyList_.Length, true);

                apdat_.DrawBox(g, 9, 41, 204, 109);

                //選択しているケモノを図鑑に表示
                data.Enemy monster = apdat_.enemyList_[value1_];

                g.SetColor(main.AppData.COLOR_FONT_GRAY);

                g.DrawString(monster.name_, 55, 41 - 15, 2);

                g.SetColor(main.AppData.COLOR_FONT_BLUE);
                g.DrawString("EXP", 104, 27);

                // The rank is shown only when isCapture_ is 0. Otherwise -1 draws five empty
                // slots.
                this.DrawParamLv(g, 134, 27, monster.isCapture_ == 0 ? monster.GetParamRank(0) : -1);

                g.SetColor(128, 128, 128);
                g.DrawRect(17, 44, 76, 55);

                g.SetClip(18, 45, 75, 54);
                // Frames 0 and 1 of resEvent_ are drawn behind and in front of the creature, all
                // inside the clip.
                resEvent_.DrawSeb(g, 18, 22, 0, 0, 0);
                monster.SetSeb(2);
                monster.Frame();
                monster.Draw(g, 54, 93 - 28 + 28, 0);

                resEvent_.DrawSeb(g, 18, 22, 0, 0, 1);

                g.ClearClip();

                //パラメータ
                TextLayout.Draw(g, "基準Lv", 103, 51, 52, 12, main.AppData.COLOR_FONT_BLUE, 6, 33);
                TextLayout.Draw(g, "発見ﾗﾝｸ", 103, 67, 52, 12, main.AppData.COLOR_FONT_BLUE, 6, 33);
                TextLayout.Draw(g, "特徴", 103, 83, 52, 12, main.AppData.COLOR_FONT_BLUE, 6, 33);

                //値
                g.SetColor(main.AppData.COLOR_FONT_BLACK);
                g.DrawString(monster.lastFindLv_, 186, 52);
                for (int i = 0; i < 5; i++)
                {
                    // Marker i is lit (frame 1) when lastFindRacialLv_ is at least i. So a value
                    // of 0 lights one marker and a value of 2 lights three.
                    apdat_.resCom_.DrawSeb(g, 160 + i * 10, 72 - 1 + 1, 30, monster.lastFindRacialLv_ < i ? 0 : 1);
                }
                if (monster.isCapture_ == 0)
                {

                    monster.DrawFeature(g, 165, 83 + 0, kairo.unity.ui.Graphics.GetColorOfRGB(134, 92, 72), 24);
                }
                else
                {
                    g.DrawString("不明", 180, 83, 2);
                }
                //各種パラメータ詳細
                int[][] paramCol = new int[][] {
				new int[]{0, 1},
				new int[]{1, 2},
				new int[]{2, 3},
				new int[]{3, 4},
				new int[] {4, 5},
				new int[]{6, 6}
			};
                g.SetColor(main.AppData.COLOR_FONT_BLUE);
                for (int i = 0; i < paramCol.Length; i++)
                {
                    int[] param = paramCol[i];
                    int x = 25 + (i % 2) * 90;
                    int y = 106 + (i / 2) * 14;

                    TextLayout.Draw(g, data.Enemy.GetParamVeryShortName(param[0]), x - 4, y - 2, 20, 13, main.AppData.COLOR_FONT_BLUE, 6, 34);

                    if (monster.isCapture_ == 0)
                    {
                        this.DrawParamLv(g, x + 18, y - 1, monster.GetParamRank(param[1]));
                    }
                    else
                    {
                        this.DrawParamLv(g, x + 18, y - 1, -1);
                    }
                }
                g.SetColor(main.AppData.COLOR_FONT_BLACK);
                g.DrawString(monster.explain_, windowWidth / 2, 155, 2);
            }
        }

        //ランク感覚表記
        private void DrawParamLv(kairo.unity.ui.Graphics g, int x, int y, int lv)
        {
            // Five empty slots are always drawn, then the first lv are overdrawn. They use frame
            // 1, or frame 2 for every slot when lv is exactly 5. A negative lv leaves all five
            // empty.
            const int MAX = 5;
            for (int i = 0; i < MAX; i++)
            {
                apdat_.resWindowItem_.DrawSeb(g, x + i * 13, y, 17, 0);
            }

            if (lv < 0)
            {
                return;
            }

            for (int i = 0; i < lv; i++)
            {
                apdat_.resWindowItem_.DrawSeb(g, x + i * 13, y, 17, MAX == lv ? 2 : 1);
            }
        }

        //================================
        //ガチャフォーム
        //================================
        //ガチャフォームを初期化する
        private void InitGacha()
        {
            // Each card's array holds 12 values. Index 0 is the current x, 2 the item type, 3 the
            // item index, 4 the animation frame, 5 the back-hidden flag, 7 the back's y, 8 the
            // item-hidden flag, 9 the level, and 10 and 11 the start x and y. The cards start at x
            // 51, 111 and 171.
            ary1_ = new java.util.Vector();

            for (int i = 0; i < 3; i++)
            {
                int x = 51 + 60 * i;
                int y = 102;

                int[] param = new int[]
                {
                    x, y, -1, -1, 0,
                    0, x, y, 1, 1,
                    x, y
                };
                ary1_.AddElement(param);
            }
            // The cursor starts on the middle card: 3 / 2 = 1.
            value2_ = ary1_.Size() / 2;
        }

        //ガチャフォームのロジック(True:描画 False:フォームを抜ける)
        private bool ProGacha()
        {
			int ITEM_MONSTER = 0;
            int ITEM_EQUIP = 1;
            int ITEM_CONS = 2;


            if (processStep_ == 0)
            {
				// Event 115 runs only when event 116 does not execute. Step 1 follows either way.
				if (!apdat_.eventList_[116].ExeEvent()) {
					apdat_.eventList_[115].ExeEvent();
				}
				
				processStep_ = 1;
                return true;
            }
            else if (processStep_ == 1)
            {
                SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[3]);
                if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144))
                {
                    // Either horizontal key advances the gacha kind by one and wraps around
                    // GACHA_COST.
                    select_ = (select_ + 1) % GACHA_COST.Length;
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    //選択した種類のガチャをするのに、必要なコインがあるか
                    if (GACHA_COST[select_] <= apdat_.player_.GetResearchPoint(game.Player.POINT.GOLD))
                    {
                        value1_ = 0;
                        processStep_ = 2;
                        return true;
                    }

                    return Push(this.CreatePointCheckDialog(game.Player.POINT.GOLD));
                }

                if (apdat_.IsPushSoftLabel(3))
                {
					if (!apdat_.eventList_[117].ExeEvent()) {
						apdat_.eventList_[118].ExeEvent();
					}
                    return Pop();
                }
            }
            else if (processStep_ == 2)
            {
                SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[0]);
                // value1_ steps through seb[18]'s frames once. When it wraps to 0 it is set back
                // to the last frame and step 3 begins, so the animation holds its final frame.
                // With 10 frames it runs 1 to 9, then 0 becomes 9.
                value1_ = (value1_ + 1) % apdat_.resWindowItem_.seb[18].GetMaxFrame();
                if (value1_ == 0)
                {
                    value1_ = apdat_.resWindowItem_.seb[18].GetMaxFrame() - 1;
                    processStep_ = 3;
                }
            }
            else if (processStep_ == 3)
            {
                if (canvas_.CheckKeyRepeat(65536))
                {
                    // The card cursor wraps among the cards in ary1_.
                    value2_ = (value2_ - 1 + ary1_.Size()) % ary1_.Size();
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    value2_ = (value2_ + 1 + ary1_.Size()) % ary1_.Size();
                }

                if (canvas_.CheckKeyPulse(1048576))
                {
                    // The selected kind's cost in gold is deducted before the draw.
                    apdat_.player_.AddResearchPoint(1, game.Player.POINT.GOLD, -GACHA_COST[select_], SubForm.GET_COIN_TYPE.IN_GAME);

                    //持っているケモノの中で一番レベルの高いレベルを求める
                    int lastHighLv = int.MinValue;
                    {
                        for (int i = 0; i < apdat_.player_.enemyBox_.Size(); i++)
                        {
                            data.Enemy enemy = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(i);
							
							if (lastHighLv < enemy.Lv_) {
								lastHighLv = enemy.Lv_;
							}
                        }
                    }

                    //配列のインデックス
                    int TYPE = 2;
                    int enemyIndex = 3;
                    int paramIndex = 9;

                    bool containsMonster = false;
                    // ケモノが含まれるまで最大10回抽選し直す
                    for (int safetyCounter = 0; safetyCounter < 10 && !containsMonster; safetyCounter++)
                    {
                        for (int i = 0; i < ary1_.Size(); i++)
                        {
                            int[] chance = ChoiceGachaItem(select_ == 1);
                            int[] paramAry = (int[])ary1_.ElementAt(i);
                            paramAry[TYPE] = chance[0];
                            paramAry[enemyIndex] = chance[1];

                            // モンスターが出たとき
                            if (chance[0] == ITEM_MONSTER)
                            {
                                // ケモノレベル選択
                                paramAry[paramIndex] = main.AppData.GetRand(1, lastHighLv);
                                if (99 < paramAry[paramIndex])
                                {
                                    paramAry[paramIndex] = 99;
                                }
                            }
                        }

                        // モンスター入手チェック
                        for (int i = 0; i < ary1_.Size(); i++)
                        {
                            int[] paramAry = (int[])ary1_.ElementAt(i);
                            if (paramAry[TYPE] == ITEM_MONSTER)
                            {
                                containsMonster = true;
                                break;
                            }
                        }

                        if (!containsMonster)
                        {
                            kairo.unity.util.Log.Info("モンスター含まれず=" + safetyCounter, null);
                        }
                    }
                    
                    //選択した位置の配列を取得
                    int[] parentParamAry = (int[])ary1_.ElementAt(value2_);

                    // Only the chosen card is awarded; the other two are just revealed.
                    if (parentParamAry[TYPE] == ITEM_MONSTER)
                    {
                        int BONUS = 0;

                        if (select_ == 0)
                        {
							// Kind 0 quarters the level and kind 1 halves it, with 1 as the
							// minimum. For example 30 becomes 7 or 15.
							parentParamAry[paramIndex] /= 4;
							if (parentParamAry[paramIndex] <= 1) {
								parentParamAry[paramIndex] = 1;
							}						

							// The bonus index is picked by rejection: choose an index uniformly
							// and keep it when a random draw with bound 101 is at most its weight,
							// so larger weights are kept more often.
							int[] typeProbability = new int[]{60, 30, 10};
		                            
							while (true) {
								int retIndex = main.AppData.GetRandInt(typeProbability.Length);
								if (main.AppData.GetRandInt(101) <= typeProbability[retIndex]) {
									BONUS = retIndex;
									break;
								}
							}
						} else {
							parentParamAry[paramIndex] /= 2;
							if (parentParamAry[paramIndex] <= 1) {
								parentParamAry[paramIndex] = 1;
							}						
							int[] typeProbability = new int[]{10, 30, 50, 10, 5};
		
							while (true) {
								int retIndex = main.AppData.GetRandInt(typeProbability.Length);
								if (main.AppData.GetRandInt(101) <= typeProbability[retIndex]) {
									BONUS = retIndex;
									break;
								}
							}
						}
						
						// The awarded creature is built from the chosen card's entry with the
						// reduced level and the bonus, then added to captureEnemy_.
						data.Enemy gachaEnemy = apdat_.enemyList_[parentParamAry[enemyIndex]].GetGachaEnemy(parentParamAry[paramIndex], BONUS);
						apdat_.player_.captureEnemy_.AddElement(gachaEnemy);
					}
                    else if (parentParamAry[TYPE] == ITEM_EQUIP)
                    {
                        apdat_.equipList_[parentParamAry[enemyIndex]].Add(1);
                    }
                    else if (parentParamAry[TYPE] == ITEM_CONS)
                    {
                        apdat_.consList_[parentParamAry[enemyIndex]].Add(1);
                    }
                    // The reveal starts waiting for a tap (tmpStep_ -1) with frame_ reset.
                    // processStep_ is already 4, so the next call of this method runs the reveal.
                    tmpStep_ = -1;
                    frame_ = 0;
                    processStep_ = 4;

                    cfg.MyConfig.ConnectAccessCounter("gacha_" + this.select_, cfg.MyConfig.COUNT_STATE_ANALYTICS);

					SubForm subForm = new SubForm(7);
					// A new SubForm of type 7 is pushed with automatic saving enabled, and the
					// push result is returned.
					subForm.saveAuto_ = true;
                    return Push(subForm);
                }
            }
            else if (processStep_ == 4)
            {
                // These constants name slots of each card's parameter array, matching InitGacha's
                // layout.
                int PX = 0;
                int TYPE = 2;
                int FRAME = 4;
                int BACK_HIDE = 5;

                int BACK_Y = 7;
                int ITEM_HIDE = 8;
                int START_X = 10;
                int START_Y = 11;
                bool tap = canvas_.CheckKeyPulse(1048576);
                if (this.tmpStep_ == -1)
                {
                    if (tap)
                    {
                        this.tmpStep_ = 0;
                    }
                }
                else if (this.tmpStep_ == 0)
                {
                    // Phase 0 lasts 80 frames: the backs ease upward for 40 frames, then the
                    // second half restarts its easing time at frame_ - 40. A tap jumps to frame
                    // 80, which is drawn once before the next call ends the phase.
                    this.frame_++;
                    if (tap)
                    {
                        this.frame_ = 80;
                    }

                    if (this.frame_ <= 40)
                    {
                        for (int i = 0; i < this.ary1_.Size(); i++)
                        {
                            int[] parentParamAry = (int[])ary1_.ElementAt(i);
                            parentParamAry[ITEM_HIDE] = 0;
                            parentParamAry[BACK_Y] = Graph.Easing(parentParamAry[START_Y], parentParamAry[START_Y] - 5, 40, frame_, 80);
                        }
                    }
                    else if (this.frame_ <= 80)
                    {
                        for (int i = 0; i < this.ary1_.Size(); i++)
                        {
                            int[] parentParamAry = (int[])ary1_.ElementAt(i);
                            parentParamAry[ITEM_HIDE] = 0;
                            parentParamAry[BACK_Y] = Graph.Easing(parentParamAry[START_Y] - 5, 20, 20, frame_ - 40, 80);
                        }
                    }
                    else
                    {
                        // After frame 80, every card but the chosen one has its item hidden. All
                        // backs are hidden and reset to y 0.
                        for (int i = 0; i < this.ary1_.Size(); i++)
                        {
                            int[] parentParamAry = (int[])ary1_.ElementAt(i);
                            // At the end of the shuffle phase every card except the chosen one has
                            // ITEM_HIDE set to 1, and all have BACK_HIDE set.
                            parentParamAry[ITEM_HIDE] = value2_ == i ? 0 : 1;
                            parentParamAry[BACK_HIDE] = 1;
                            parentParamAry[BACK_Y] = 0;
                        }
                        this.frame_ = 0;
                        this.tmpStep_ = 1;
                    }
                }
                else if (this.tmpStep_ == 1)
                {
                    // Phase 1 slides the chosen card from its start x toward x 111, the middle
                    // card's position, over 40 frames. A tap jumps to frame 40, and the following
                    // call moves to phase 2.
                    this.frame_++;

                    int[] parentParamAry = (int[])ary1_.ElementAt(value2_);

                    if (tap)
                    {
                        this.frame_ = 40;
                    }
                    if (this.frame_ <= 40)
                    {
                        parentParamAry[PX] = Graph.Easing(parentParamAry[START_X], 111, 30, frame_, 80);
                    }
                    else
                    {
                        this.frame_ = 0;
                        this.tmpStep_ = 2;
                    }
                }
                else if (this.tmpStep_ == 2)
                {
                    SetSoftLabel(main.AppData.softLabels_[0], main.AppData.softLabels_[3]);
                    int[] parentParamAry = (int[])ary1_.ElementAt(value2_);

                    // A monster card's animation frame loops through resEnemy_'s seb[2] frame
                    // count while the result is shown.
                    if (parentParamAry[TYPE] == ITEM_MONSTER)
                    {
                        parentParamAry[FRAME] = (parentParamAry[FRAME] + 1) % apdat_.resEnemy_.seb[2].GetMaxFrame();
                    }
                    if (tap || apdat_.IsPushSoftLabel(3))
                    {
						// Leaving runs event 117, or event 118 when 117 does not execute, the same
						// as leaving from step 1.
						if (!apdat_.eventList_[117].ExeEvent()) {
							apdat_.eventList_[118].ExeEvent();
						}
                        return Pop();
                    }

                }
            }
            // Every other path keeps the form running.
            return true;
        }
    }
}
