/*
 * Runs the per-frame input handling and drawing for a SubForm that shows an ally's status, plus an
 * equipment picker opened from it. ProEnemyState reads keys and soft labels and updates the shared
 * fields focus_ (index into list1_, whose entries index the player's enemyBox_), scrollValue_ (one
 * of four pages), value1_ (equipment row) and result_; DrawEnemyState then draws from those same
 * fields. Type 33 browses and edits allies, type 36 shows targetEnemy_ with a two-way choice, and
 * type 37 lets the player part with an ally through follow-up dialogs. InitEquipList must fill
 * ary1_ and select_ before ProEquipList runs its list-then-confirm steps and applies ChangeEquip
 * to slot value1_ of targetEnemy_. mode_ 1 blocks equipment changes and tracking.
 */
using data;
using java.lang;
using java.util;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        private bool ProEnemyState()
        {
            // The old focus and page are kept so that any change made by this frame's keys can be
            // detected below and handled on its own.
            int prevFocus = focus_;
            int prevScroll = scrollValue_;
            // frame_ wraps before reaching int.MaxValue, so the blink test frame_/8%2 in
            // DrawEnemyState never sees a negative value.
            frame_ = (frame_ + 1)%2147483647;
            if (type_ == 33)
            {
                if (canvas_.CheckKeyRepeat(65536))
                {
                    // Adding the length before the modulo keeps the index non-negative: with
                    // focus_ 0 and 5 entries, (0 - 1 + 5) % 5 gives 4, so the cursor wraps to the
                    // last ally.
                    focus_ = ((focus_ - 1) + list1_.Length)%list1_.Length;
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    focus_ = ((focus_ + 1) + list1_.Length)%list1_.Length;
                }
                if (mode_ == 0)
                {
                    // In mode 0, page 1 takes the horizontal keys itself further down, moving
                    // value1_ row by row and leaving the page only past its first or last row.
                    // Here they change the page only on the other three pages.
                    if (scrollValue_ != 1)
                    {
                        if (canvas_.CheckKeyRepeat(131072))
                        {
                            scrollValue_ = ((scrollValue_ - 1) + 4)%4;
                        }
                        if (canvas_.CheckKeyRepeat(524288))
                        {
                            scrollValue_ = ((scrollValue_ + 1) + 4)%4;
                        }
                    }
                }
                else if (mode_ == 1)
                {
                    if (canvas_.CheckKeyRepeat(131072))
                    {
                        scrollValue_ = ((scrollValue_ - 1) + 4)%4;
                    }
                    if (canvas_.CheckKeyRepeat(524288))
                    {
                        scrollValue_ = ((scrollValue_ + 1) + 4)%4;
                    }
                }
                // On a change of ally or page, the frame ends here, so the same key press cannot
                // also act on the new page.
                if (prevFocus != focus_ || prevScroll != scrollValue_)
                {
                    value1_ = 0;
                    // On reaching page 1, the slot cursor starts on the last row. Example: two
                    // equipped items and a free slot in mode 0 give three rows, so value1_ becomes
                    // 2, the add row.
                    if (scrollValue_ == 1)
                    {
                        Enemy shown = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
                        int slotCount = (shown.GetEquip()).Size();
                        if (mode_ == 0)
                        {
                            // In mode 0, one extra row for adding equipment is counted whenever
                            // GetEquipEmptySlot is above zero. The same count is repeated at each
                            // place where rows are counted on page 1.
                            slotCount += 0 < shown.GetEquipEmptySlot() ? 1 : 0;
                        }
                        value1_ = slotCount - 1;
                    }
                    return true;
                }
                // Tracking with the confirm key is offered only on pages 0 and 3, and only in mode
                // 0.
                bool canTrack = false;
                if (scrollValue_ == 0)
                {
                    SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
                    if (mode_ == 0)
                    {
                        canTrack = true;
                    }
                }
                else if (scrollValue_ == 1)
                {
                    if (mode_ == 1)
                    {
                        SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
                        // While mode_ is 1, the confirm key on the equipment page shows a message
                        // dialog instead of opening the picker.
                        if (canvas_.CheckKeyPulse(1048576))
                        {
                            return Push(MakeDialog("戦闘中は変更できません"));
                        }
                    }
                    else if (mode_ == 0)
                    {
                        // A non-null dialog_ here means a child form pushed earlier has just
                        // returned control. After the type 34 equipment form, value1_ is reset to
                        // the last row because the number of rows may have changed. dialog_ is
                        // then cleared so this runs only once.
                        if (dialog_ != null)
                        {
                            if (dialog_.type_ == 34)
                            {
                                Enemy edited = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
                                int editSlots = (edited.GetEquip()).Size();
                                if (mode_ == 0)
                                {
                                    editSlots += 0 < edited.GetEquipEmptySlot() ? 1 : 0;
                                }
                                value1_ = editSlots - 1;
                            }
                            dialog_ = null;
                        }
                        SetSoftLabel(AppData.softLabels_[15], AppData.softLabels_[3], null, null);
                        Enemy selected = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
                        // rowCount uses the same rule as the block above, so the cursor wraps
                        // within the rows DrawEnemyState actually shows.
                        int rowCount = (selected.GetEquip()).Size();
                        if (mode_ == 0)
                        {
                            rowCount += 0 < selected.GetEquipEmptySlot() ? 1 : 0;
                        }
                        if (canvas_.CheckKeyRepeat(131072))
                        {
                            // Moving up past row 0 leaves the equipment page for the previous
                            // page, with value1_ held at 0.
                            value1_--;
                            if (value1_ < 0)
                            {
                                value1_ = 0;
                                scrollValue_ = ((scrollValue_ - 1) + 4)%4;
                                return true;
                            }
                        }
                        if (canvas_.CheckKeyRepeat(524288))
                        {
                            // Moving down past the last row wraps value1_ to 0 and moves on to
                            // page 2. Example: with rowCount 3 and value1_ 2, the result is 0, so
                            // scrollValue_ becomes 2.
                            value1_ = (value1_ + 1)%rowCount;
                            if (value1_ == 0)
                            {
                                scrollValue_ = ((scrollValue_ + 1) + 4)%4;
                                return true;
                            }
                        }
                        if (canvas_.CheckKeyPulse(1048576))
                        {
                            // The picker opens only if at least one equipListed item has GetNum
                            // above zero. It receives the slot row and the enemy, which
                            // InitEquipList reads as value1_ and targetEnemy_.
                            for (int i = 0; i < apdat_.equipList_.Length; i++)
                            {
                                if (0 < apdat_.equipList_[i].GetNum())
                                {
                                    dialog_ = new SubForm(34);
                                    dialog_.value1_ = value1_;
                                    dialog_.targetEnemy_ = selected;
                                    return Push(dialog_);
                                }
                            }
                            return Push(MakeDialog("装備できるものがありません"));
                        }
                        // Soft label 15, labelled only on this page in mode 0, calls RemoveEquip
                        // on the highlighted row.
                        if (apdat_.IsPushSoftLabel(15))
                        {
                            selected.RemoveEquip(value1_);
                            return true;
                        }
                    }
                }
                else if (scrollValue_ == 2)
                {
                    SetSoftLabel(AppData.softLabels_[14], AppData.softLabels_[3], null, null);
                    if (apdat_.IsPushSoftLabel(14))
                    {
                        return Push(new SubForm(38));
                    }
                }
                if (scrollValue_ == 3)
                {
                    SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
                    if (mode_ == 0)
                    {
                        canTrack = true;
                    }
                }
                if (canTrack && canvas_.CheckKeyPulse(1048576))
                {
                    // The ally's entry in humans_[2] is matched by reference on enemyModel_. The
                    // game form then focuses it with camera mode 1. All sub-forms are removed even
                    // when no match is found.
                    Enemy tracked = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
                    for (int i = 0; i < (apdat_.humans_[2]).Size(); i++)
                    {
                        game.Human human = (game.Human) (apdat_.humans_[2]).ElementAt(i);
                        if (human.enemyModel_ == tracked)
                        {
                            apdat_.frmGame_.focus_ = human;
                            apdat_.frmGame_.cameraMode_ = 1;
                            break;
                        }
                    }
                    return apdat_.RemoveAllSubForms();
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    return Pop();
                }
            }
            else if (type_ == 36)
            {
                // Type 36 only turns the pages and flips result_ between 0 and 1. DrawEnemyState
                // highlights the command that result_ points at, and the confirm key closes the
                // form with result_ left as chosen.
                if (canvas_.CheckKeyRepeat(131072))
                {
                    scrollValue_ = ((scrollValue_ - 1) + 4)%4;
                }
                if (canvas_.CheckKeyRepeat(524288))
                {
                    scrollValue_ = ((scrollValue_ + 1) + 4)%4;
                }
                // Either vertical key flips the choice. Because of the else, the confirm key is
                // not read in a frame where a vertical key repeated.
                if (canvas_.CheckKeyRepeat(65536) || canvas_.CheckKeyRepeat(262144))
                {
                    result_ = (result_ + 1)%2;
                }
                else if (canvas_.CheckKeyPulse(1048576))
                {
                    return Pop();
                }
            }
            else if (type_ == 37)
            {
                // With no ally that can be parted with, this form closes and a message dialog is
                // pushed in its place.
                if (list1_.Length <= 0)
                {
                    Pop();
                    return Push(MakeDialog("別れられる仲間は\n戦闘メンバー以外です"));
                }
                if (dialog_ != null)
                {
                    // The dialog's mode_ records which question was asked: 0 for the yes/no prompt
                    // and -1 for the two-button prompt used when event flag 7 is set. result_
                    // holds the button index that was chosen.
                    int answer = dialog_.result_;
                    int question = dialog_.mode_;
                    dialog_ = null;
                    // Parting is confirmed by button 0 of the yes/no prompt or button 1 of the
                    // two-button prompt. In mode 0 only the enemyBox_ index is returned in
                    // result_. Otherwise event 12 runs with the ally's name and the ally is
                    // removed.
                    if (0 == question && 0 == answer || -1 == question && 1 == answer)
                    {
                        if (mode_ == 0)
                        {
                            result_ = list1_[focus_];
                        }
                        else
                        {
                            Enemy parted = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
                            apdat_.eventList_[12].ExeEvent(parted.name_);
                            apdat_.player_.GoodBayEnemy(list1_[focus_]);
                        }
                        return Pop();
                    }
                    // Button 0 of the two-button prompt moves the ally to the master list while
                    // that list would hold at most 30 entries after adding. Example: with 29
                    // masters, 29 + 1 <= 30 passes; with 30 it fails and event 150 runs instead.
                    // Either way the form closes.
                    if (-1 == question && 0 == answer)
                    {
                        if (apdat_.player_.GetMasterSize() + 1 <= 30)
                        {
                            Enemy apprentice = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
                            apdat_.player_.AddMaster(-1, apprentice.name_, apprentice.id_, apprentice.Lv_, apprentice.personality_,
                                apprentice.GetParam(-1, false));
                            apdat_.player_.GoodBayEnemy(list1_[focus_]);
                        }
                        else
                        {
                            apdat_.eventList_[150].ExeEvent();
                        }
                        return Pop();
                    }
                }
                if (canvas_.CheckKeyRepeat(131072))
                {
                    scrollValue_ = ((scrollValue_ - 1) + 4)%4;
                }
                if (canvas_.CheckKeyRepeat(524288))
                {
                    scrollValue_ = ((scrollValue_ + 1) + 4)%4;
                }
                if (canvas_.CheckKeyRepeat(65536))
                {
                    focus_ = ((focus_ - 1) + list1_.Length)%list1_.Length;
                }
                if (canvas_.CheckKeyRepeat(262144))
                {
                    focus_ = ((focus_ + 1) + list1_.Length)%list1_.Length;
                }
                if (canvas_.CheckKeyPulse(1048576))
                {
                    Enemy chosen = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
                    // Event flag 7 decides which prompt is shown. Event 148 runs just before the
                    // two-button variant is built.
                    if (apdat_.player_.CheckEventFlag(7))
                    {
                        apdat_.eventList_[148].ExeEvent();
                        dialog_ = MakeDialog(Language.LT("<0>と\n別れますか", chosen.name_), "師匠へ\t別れる", 0);
                        dialog_.mode_ = -1;
                    }
                    else
                    {
                        dialog_ = MakeDialog(Language.LT("<0>と\n本当に別れますか", chosen.name_),
                            BUTTONSTR_HAI_IIE, 1);
                        dialog_.mode_ = 0;
                    }
                    return Push(dialog_);
                }
                if (apdat_.IsPushSoftLabel(3))
                {
                    // On cancel, result_ is set to -1 so that it cannot be read as an enemyBox_
                    // index.
                    result_ = -1;
                    return Pop();
                }
            }
            return true;
        }

        private void DrawEnemyState(Graphics g)
        {
            // windowWidth/2 is used below as the x position for every centred string, drawn with
            // anchor 2.
            int windowWidth = 223;
            int windowHeight = 174;
            Enemy e = null;
            // Types 33 and 37 draw the window with a focus position out of list1_.Length and show
            // the focused ally. Type 36 draws a plain window and shows targetEnemy_.
            if (type_ == 33
                || type_ == 37)
            {
                DrawWindow(g, windowWidth, windowHeight, WINDOW_OFFSET_Y,
                    "仲間のステータス", focus_, list1_.Length, true);
                e = (Enemy) (apdat_.player_.enemyBox_).ElementAt(list1_[focus_]);
            }
            else if (type_ == 36)
            {
                apdat_.DrawWindow(g, windowWidth, windowHeight, WINDOW_OFFSET_Y, "あたらしい仲間", true);
                e = targetEnemy_;
            }
            if (e.IsForce())
            {
                // A badge is drawn for allies where IsForce is true. Its frame is 0 when
                // GetForceID is below 3 and 1 otherwise.
                apdat_.resWindowItem_.DrawSeb(g, 11, 30, 3, e.GetForceID() < 3 ? 0 : 1);
            }
            g.SetColor(Graphics.GetColorOfRGB(134, 92, 72));
            g.DrawString(e.name_, Language.English() ? 38 : 33, 26);
            // The header shows rank stars on every page except the equipment page, where it shows
            // the equipment slot summary instead.
            if (scrollValue_ != 1)
            {
                g.SetColor(AppData.COLOR_FONT_BLUE);
                g.DrawString("ﾗﾝｸ", Language.English() ? 110 : 122, 26);
                if (type_ == 36)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        apdat_.resCom_.DrawSeb(g, 148 + i*10, 32, 30, 0);
                    }
                    // For type 36 the filled stars blink, on for 8 frames and off for 8. racialLv_
                    // + 1 stars are filled: with racialLv_ 2, three of the five stars light up.
                    if (frame_/8%2 == 0)
                    {
                        for (int j = 0; j < e.racialLv_ + 1; j++)
                        {
                            apdat_.resCom_.DrawSeb(g, 148 + j*10, 32, 30, 1);
                        }
                    }
                }
                else
                {
                    for (int k = 0; k < 5; k++)
                    {
                        // Star k is filled when k <= racialLv_, which fills the same racialLv_ + 1
                        // stars without blinking.
                        apdat_.resCom_.DrawSeb(g, 148 + k*10, 32, 30, k <= e.racialLv_ ? 1 : 0);
                    }
                }
            }
            else
            {
                DrawEquipSlot(g, e, 111, 23);
            }
            DrawScroll(g, 215, 44, 109, 4, 1);
            apdat_.DrawBox(g, 9, 41, 204, 109);
            if (scrollValue_ == 0)
            {
                // A smaller font is pushed for English text. Each PushFont in this method is
                // matched by a PopFont under the same condition, so the font stack is left as it
                // was found.
                if (Language.English())
                {
                    g.PushFont(9);
                }
                g.SetColor(203, 203, 203);
                g.DrawRect(14, 44, 76, 55);
                // The clip keeps the animated portrait inside its framed box. Background layer 0
                // and foreground layer 1 of resEvent_ are drawn under and over the enemy sprite.
                g.SetClip(15f, 45f, 75f, 54f);
                resEvent_.DrawSeb(g, 14f, 22f, 0, 0, 0);
                // SetSeb and Frame run on every draw, so the portrait animates at the draw rate.
                e.SetSeb(2);
                e.Frame();
                e.Draw(g, 53, 93, 0);
                resEvent_.DrawSeb(g, 14f, 22f, 0, 0, 1);
                g.ClearClip();
                apdat_.DrawBalloon(g, 13, 52, 60, 0, 27);
                apdat_.DrawNumImage(g, 49, (long) e.GetParam(-1), 70, 44, 0, 4);
                DrawExBox(g, 95, 44, 114, 56);
                string[] labels =
                {
                    Enemy.GetParamName(7),
                    Enemy.GetParamName(0),
                    Enemy.GetParamName(1)
                };
                for (int row = 0; row < labels.Length; row++)
                {
                    // Each label is drawn twice, first in light grey one pixel lower and then in
                    // blue, to give it a drop shadow.
                    g.SetColor(Graphics.GetColorOfRGB(209, 209, 209));
                    g.DrawString(labels[row], 108, 49 + row*19);
                    g.SetColor(AppData.COLOR_FONT_BLUE);
                    g.DrawString(labels[row], 108, 48 + row*19);
                }
                int gaugeWidth = 56;
                bool limited = e.ChekcLimit();
                // When ChekcLimit is true, the level number moves 7 pixels left to make room for
                // the marker drawn at 161.
                apdat_.DrawNumImage(g, 48, e.Lv_, 158 + (limited ? -7 : 0), 48, 0, 2);
                if (limited)
                {
                    apdat_.resCom_.DrawSeb(g, 161, 45, 85);
                }
                // The experience bar spans only the current level. nextExp is the width of the
                // level band and gainedExp is the progress within it. The ratio is read as a
                // percentage because it is scaled by gaugeWidth / 100. Example: if the band starts
                // at 100, the next level is at 200 and exp_ is 150, the result should be 50, a bar
                // 28 pixels wide.
                int nextExp = Enemy.GetLvExp(e.Lv_ + 1) - Enemy.GetLvExp(e.Lv_);
                int gainedExp = e.exp_ - Enemy.GetLvExp(e.Lv_);
                int ratio = AppData.GetRatio(gainedExp, nextExp);
                g.SetColor(Graphics.GetColorOfRGB(11, 108, 74));
                g.FillRect(131f, 58f, (float)gaugeWidth, 2f);
                g.SetColor(Graphics.GetColorOfRGB(26, 255, 174));
                g.FillRect(131f, 58f, (float)((ratio*gaugeWidth)/100), 2f);
                int[][] gauges =
                {
                    new int[] {e.battleHP_, e.GetParam(0)},
                    new int[] {e.battleMP_, e.GetParam(2)}
                };
                for (int row = 0; row < gauges.Length; row++)
                {
                    int[] gauge = gauges[row];
                    int current = 0;
                    int max = 1;
                    // percent is the share of the maximum, floored by integer division. Example:
                    // 12 of 40 HP gives 30, which counts as low, so the number style 54 and the
                    // other bar colour are used.
                    int percent = (gauge[current] * 100) / gauge[max];
                    bool low = percent <= 30;
                    apdat_.DrawNumImage(g, low ? 54 : 49, gauge[current], 152,
                        66 + (row*18), 0, 4);
                    apdat_.resCom_.DrawSeb(g, 156, 66 + (row*18), 49, 0x10);
                    apdat_.DrawNumImage(g, 49, gauge[max], 166,
                        66 + (row*18));
                    g.SetColor(Graphics.GetColorOfRGB(11, 108, 74));
                    g.FillRect(131f, 77 + (row*18), (float)gaugeWidth, 2f);
                    g.SetColor(low
                        ? Graphics.GetColorOfRGB(251, 78, 0x16)
                        : Graphics.GetColorOfRGB(26, 255, 174));
                    g.FillRect(131f, 77 + (row*18), (float)((gaugeWidth*percent)/100), 2f);
                }
                DrawExBox(g, 12, 102, 197, 44);
                g.SetColor(AppData.COLOR_FONT_BLUE);
                g.DrawString("性格", 17, 110);
                g.DrawString("特徴", 17, 129);
                g.SetColor(Graphics.GetColorOfRGB(134, 92, 72));
                g.DrawString(e.GetPersonalityStr(), Language.English() ? 57 : 47, 110);
                e.DrawFeature(g, Language.English() ? 45 : 60, 129,
                    Graphics.GetColorOfRGB(134, 92, 72), 24);
                int[][] stats =
                {
                    new int[] {2, e.GetParam(4)},
                    new int[] {3, e.GetParam(6)},
                    new int[] {4, e.GetParam(8)},
                    new int[] {6, e.GetParam(10)}
                };
                for (int row = 0; row < stats.Length; row++)
                {
                    int[] stat = stats[row];
                    // The four stats form a 2x2 grid. Rows 0 to 3 land at (105,111), (158,111),
                    // (105,130) and (158,130).
                    int x = (row%2)*53 + 105;
                    int y = ((row/2)*19) + 111;
                    int nameIndex = 0;
                    int valueIndex = 1;
                    g.SetColor(Graphics.GetColorOfRGB(209, 209, 209));
                    g.DrawString(Enemy.GetParamVeryShortName(stat[nameIndex]), x, y + 1);
                    g.SetColor(AppData.COLOR_FONT_BLUE);
                    g.DrawString(Enemy.GetParamVeryShortName(stat[nameIndex]), x, y);
                    apdat_.DrawNumImage(g, 49, stat[valueIndex], x + 30, y, 0, 2);
                }
                if (Language.English())
                {
                    g.PopFont();
                }
            }
            else if (scrollValue_ == 1)
            {
                if (type_ == 33
                    || type_ == 37)
                {
                    Vector equips = e.GetEquip();
                    int rowY = 51;
                    string text = string.Empty;
                    for (int slot = 0; slot < (equips).Size(); slot++)
                    {
                        // The vector from GetEquip holds boxed indices into equipList_, and the
                        // slot number matches the row numbering used by value1_.
                        Equip equip = apdat_.equipList_[((JInteger) (equips).ElementAt(slot)).IntValue()];
                        // Only type 33 in mode 0 highlights the cursor row. text picks up that
                        // row's explanation for the lower text area.
                        if (slot == value1_
                            && type_ == 33 && mode_ == 0)
                        {
                            text = equip.GetExplain();
                            g.SetColor(AppData.COLOR_COMMAND_BG);
                            g.FillRect(17f, -4 + rowY, 188f, 16f);
                            apdat_.resCom_.DrawSeb(g, 211f, 4 + rowY, 5);
                        }
                        if (type_ == 33
                            && mode_ == 0)
                        {
                            // Touch ids combine 0xc0000 with the row index, so a tapped row uses
                            // the same numbering as value1_. The add row gets index equips.Size().
                            GameView.AddTouch(g, 3, 17, -4 + rowY, 160, 16, 0xc0000 | slot,
                                TouchOption.Create(16));
                        }
                        g.SetColor(AppData.COLOR_FONT_BLUE);
                        g.DrawString(Language.LT("ｽﾛｯﾄ<0>", slot + 1), 20f, rowY - 2);
                        equip.DrawIcon(g, 68, rowY - 4);
                        g.SetColor(AppData.COLOR_FONT_BLACK);
                        g.DrawString(equip.name_, 89f, rowY - 2);
                        apdat_.DrawNumStar(g, equip.GetSlotNum(), 184, rowY + 3);
                        rowY += 15;
                    }
                    if (type_ == 33
                        && mode_ == 0 &&
                        0 < e.GetEquipEmptySlot())
                    {
                        // A value1_ at or past the number of equipped items means the cursor is on
                        // the add row.
                        if (value1_ >= (equips).Size())
                        {
                            g.SetColor(AppData.COLOR_COMMAND_BG);
                            g.FillRect(17f, -4 + rowY, 188f, 16f);
                            apdat_.resCom_.DrawSeb(g, 211f, 4 + rowY, 5);
                        }
                        GameView.AddTouch(g, 3, 17, -4 + rowY, 188, 16, 0xc0000 | (equips).Size(),
                            TouchOption.Create(16));
                        g.SetColor(AppData.COLOR_FONT_BLUE);
                        g.DrawString("装備を追加する", windowWidth/2, rowY - 1, 2);
                    }
                    g.SetColor(Graphics.GetColorOfRGB(185, 168, 159));
                    g.FillRect(10f, 128f, 202f, 1f);
                    if (type_ == 33)
                    {
                        if (mode_ == 1)
                        {
                            if (0 < StringEx.Length(text))
                            {
                                g.SetColor(AppData.COLOR_FONT_GRAY);
                                g.DrawString(text, windowWidth/2, 133, 2);
                            }
                            g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
                            g.DrawString("戦闘中は変更できません", windowWidth/2, 155, 2);
                        }
                        else
                        {
                            if (Language.English())
                            {
                                g.PushFont(8);
                            }
                            if (0 < StringEx.Length(text))
                            {
                                g.SetColor(AppData.COLOR_FONT_GRAY);
                                g.DrawString(text, windowWidth/2, 133, 2);
                                g.SetColor(AppData.COLOR_FONT_GRAY);
                                g.DrawString("タッチ", 16f, 155f);
                                g.SetColor(AppData.COLOR_FONT_BLUE);
                                g.DrawString("装備の変更", 58, 155);
                                g.SetColor(AppData.COLOR_FONT_GRAY);
                                g.DrawString("左ｿﾌﾄｷｰ", 130, 155);
                                g.SetColor(AppData.COLOR_FONT_BLUE);
                                g.DrawString("外す", 177, 155);
                                if (Language.English())
                                {
                                    g.PopFont();
                                }
                            }
                            else
                            {
                                // The "remaining slots" line is positioned by IsJapaneseStyle and
                                // Language.English, with the star count drawn between its two text
                                // pieces.
                                int textX = AppData.IsJapaneseStyle() ? 70 : 145;
                                int textY = Language.English() ? 135 : 133;
                                g.SetColor(AppData.COLOR_FONT_GRAY);
                                g.DrawString("あと", textX, textY, 4);
                                apdat_.DrawNumStar(g, e.GetEquipEmptySlot(), textX + 5, textY + 5);
                                g.DrawString("まで装備できます", textX + 15, textY);
                                if (Language.English())
                                {
                                    g.PopFont();
                                }
                                g.SetColor(AppData.COLOR_FONT_BLUE);
                                g.DrawString("タッチで装備の変更", windowWidth/2, 155, 2);
                            }
                        }
                    }
                }
                else if (type_ == 36)
                {
                    g.SetColor(AppData.COLOR_FONT_GRAY);
                    g.DrawString("何も装備していません", windowWidth/2, 51, 2);
                }
            }
            else if (scrollValue_ == 2)
            {
                // With more than 10 skills, the column header and divider are left out and every
                // row moves up 18 pixels to make room. Example: 12 skills give 6 rows from y 50 to
                // y 130.
                if (10 < (int) (e.GetSkillIndex()).Size())
                {
                    for (int i = 0; i < (int) (e.GetSkillIndex()).Size(); i++)
                    {
                        int index = ((int[]) (e.GetSkillIndex()).ElementAt(i))[0];
                        Skill skill = apdat_.skillList_[index];
                        // Skills fill two columns 103 pixels apart, with even positions on the
                        // left and a new row after every pair.
                        int x = 15 + ((i%2)*103);
                        int y = 68 + ((i/2)*16) - 18;
                        g.SetColor(AppData.COLOR_FONT_BLACK);
                        g.DrawString(skill.name_, x, y);
                        g.SetColor(AppData.COLOR_FONT_GRAY);
                        g.DrawString(skill.useMP_, x + 88, y, 4);
                    }
                }
                else
                {
                    g.SetColor(AppData.COLOR_FONT_GRAY);
                    if (Language.English())
                    {
                        g.PushFont(9);
                    }
                    for (int col = 0; col < 2; col++)
                    {
                        g.DrawString("名称", 26 + (col*104), 48);
                        g.DrawString("消費MP", 69 + (col*104), 48);
                    }
                    if (Language.English())
                    {
                        g.PopFont();
                    }
                    g.SetColor(Graphics.GetColorOfRGB(185, 168, 159));
                    g.FillRect(10f, 62f, 202f, 1f);
                    // An empty skill list shows a single grey message in place of the rows.
                    if (0 < (int) (e.GetSkillIndex()).Size())
                    {
                        if (Language.English())
                        {
                            g.PushFont(10);
                        }
                        for (int i = 0; i < (int) (e.GetSkillIndex()).Size(); i++)
                        {
                            int index = ((int[]) (e.GetSkillIndex()).ElementAt(i))[0];
                            Skill skill = apdat_.skillList_[index];
                            int x = 15 + ((i%2)*103);
                            int y = 68 + ((i/2)*16);
                            g.SetColor(AppData.COLOR_FONT_BLACK);
                            g.DrawString(skill.name_, x, y);
                            g.SetColor(AppData.COLOR_FONT_GRAY);
                            g.DrawString(skill.useMP_, x + 88, y, 4);
                        }
                        if (Language.English())
                        {
                            g.PopFont();
                        }
                    }
                    else
                    {
                        g.SetColor(Graphics.GetColorOfRGB(124, 124, 124));
                        g.DrawString("何も覚えていません", 111, 98, 2);
                    }
                }
                if (type_ == 33)
                {
                    g.SetColor(AppData.COLOR_FONT_BLUE);
                    if (Language.English())
                    {
                        g.PushFont(10);
                    }
                    g.DrawString("ﾚﾍﾞﾙｱｯﾌﾟや装備品で特技を覚えます", windowWidth/2, 155, 2);
                    if (Language.English())
                    {
                        g.PopFont();
                    }
                }
            }
            // Page 3 shows where the ally was caught and the enemy type's description from
            // enemyList_.
            if (scrollValue_ == 3)
            {
                g.SetColor(AppData.COLOR_FONT_BLUE);
                if (Language.English())
                {
                    g.PushFont(11);
                }
                g.DrawString("捕まえた場所", 53, 66, 2);
                if (Language.English())
                {
                    g.PopFont();
                }
                g.SetColor(Graphics.GetColorOfRGB(201, 247, 193));
                g.FillRect(95f, 45f, 111f, 56f);
                g.SetColor(AppData.COLOR_FONT_GRAY);
                // A capture island or area of -1 is shown as "--" rather than used as an index.
                g.DrawString(e.captureIsland_ == -1 ? "--" : apdat_.islandList_[e.captureIsland_].GetName(), 113, 59);
                g.DrawString(e.captureArea_ == -1 ? "--" : apdat_.areaList_[e.captureArea_].name_, 113, 76);
                g.SetColor(Graphics.GetColorOfRGB(221, 199, 192));
                g.DrawRect(12f, 104f, 197f, 40f);
                g.SetColor(AppData.COLOR_FONT_BLACK);
                g.DrawString(apdat_.enemyList_[e.id_].explain_, windowWidth/2, 118, 2);
            }
            // Page-specific hints come last. Type 33 in mode 0 shows the tracking hint on pages 0
            // and 3, which are the pages where ProEnemyState allows tracking.
            if (type_ == 33)
            {
                if (scrollValue_ == 3 || scrollValue_ == 0)
                {
                    if (mode_ == 0)
                    {
                        g.SetColor(AppData.COLOR_FONT_BLUE);
                        g.DrawString("タッチで追跡します", windowWidth/2, 155, 2);
                        GameView.AddTouch(4, TouchOption.Create(2));
                    }
                }
            }
            else if (type_ == 36)
            {
                g.SetColor(AppData.COLOR_FONT_BLACK);
                // Both command buttons take their highlight from result_, the same value type 36
                // flips in ProEnemyState.
                DrawCommand(g, "仲間にする", 55, 155, result_ == 0, result_ == 0, Drug(0x100000));
                DrawCommand(g, "逃がす", 139, 155, result_ == 1, result_ == 1, Drug(0x100001));
            }
            else if (type_ == 37)
            {
                // Type 37 draws a single highlighted parting button together with a touch area.
                g.SetColor(AppData.COLOR_COMMAND_BG);
                g.FillRect(77f, 153f, 57f, 15f);
                apdat_.resCom_.DrawSeb(g, 81, 168, 0x1f);
                apdat_.resCom_.DrawSeb(g, 141, 161, 5);
                g.SetColor(Graphics.GetColorOfRGB(255, 0, 0));
                g.DrawString("別れる", 110, 155, 2);
                GameView.AddTouch(g, 4, 77, 153, 57, 15);
            }
        }

        private void InitEquipList()
        {
            // The picker lists only equipment with GetNum above zero. newDelete_ is set to 1 on
            // every entry, including those left out, and ProEquipList checks this field when the
            // picker closes.
            ary1_ = new Vector();
            for (int i = 0; i < apdat_.equipList_.Length; i++)
            {
                Equip equip = apdat_.equipList_[i];
                equip.newDelete_ = 1;
                if ((equip.GetNum()) <= 0)
                {
                    continue;
                }
                ary1_.AddElement(equip);
            }
            // The cursor starts on the item now in slot value1_. When IndexOf finds nothing and
            // returns -1, for example from the add row, the cursor falls back to the first entry.
            select_ = (ary1_).IndexOf(targetEnemy_.GetEquip(value1_));
            if (select_ < 0)
            {
                select_ = 0;
            }
        }

        private bool ProEquipList()
        {
            // Step 0 is the scrolling list and step 1 is a confirmation phase that starts after a
            // successful CheckEquip.
            if (0 == processStep_)
            {
                value4_ = (value4_ + 1)%2147483647;
                SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
                // ScrollControl is given the list size and 6 rows per page.
                ScrollControl((ary1_).Size(), 6);
                if (canvas_.CheckKeyPulse(1048576))
                {
                    Equip equip = (Equip) (ary1_).ElementAt(select_);
                    // CheckEquip result 0 moves to confirmation, resetting frame_ for the delay in
                    // step 1. Results 3 and 2 show messages, and 2 also runs event 155. Any other
                    // result leaves the picker unchanged.
                    int check = targetEnemy_.CheckEquip(equip, value1_);
                    if (0 == check)
                    {
                        apdat_.PlaySe(8);
                        frame_ = 0;
                        processStep_ = 1;
                        return true;
                    }
                    if (3 == check)
                    {
                        return Push(MakeDialog("装備ｽﾛｯﾄが足りません"));
                    }
                    if (2 == check)
                    {
                        Push(MakeDialog("武器は二つ装備できません"));
                        apdat_.eventList_[155].ExeEvent();
                        return true;
                    }
                }
                else if (apdat_.IsPushSoftLabel(3))
                {
                    // On cancel, entries whose find_ is not 1 and whose newDelete_ is 0 get new_
                    // set to 1. Since InitEquipList set newDelete_ to 1 on every entry, only
                    // entries reset to 0 elsewhere are marked.
                    for (int i = 0; i < apdat_.equipList_.Length; i++)
                    {
                        Equip listed = apdat_.equipList_[i];
                        if (1 == listed.find_)
                        {
                            continue;
                        }
                        if (0 == listed.newDelete_)
                        {
                            listed.new_ = 1;
                        }
                    }
                    return Pop();
                }
            }
            if (1 == processStep_)
            {
                // Both soft labels are set to the same label during confirmation, so the cancel
                // label is not offered.
                SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[0], null, null);
                bool pushed = canvas_.CheckKeyPulse(1048576);
                frame_++;
                // The equipment only changes after more than 10 frames of the confirmation step
                // and another press. An earlier press sets frame_ to 20 instead.
                if (10 < frame_
                    && pushed)
                {
                    Equip chosen = (Equip) (ary1_).ElementAt(select_);
                    // The chosen item is applied to slot value1_ of targetEnemy_. It is marked new
                    // under the same find_ and newDelete_ test used on cancel, and the picker then
                    // closes.
                    targetEnemy_.ChangeEquip(chosen, value1_);
                    if (0 == chosen.find_ &&
                        0 == chosen.newDelete_)
                    {
                        chosen.new_ = 1;
                    }
                    return Pop();
                }
                if (pushed)
                {
                    frame_ = 20;
                }
            }
            return true;
        }
    }
}
