/*
 * Draws the companion list screen and runs the party formation screen for SubForm. DrawEnemyList
 * shows the members named by list1_ five to a page. value2_ picks one of five column sets, and a
 * footer for mode_ values -1 to -4 covers item use, equipping and hints. InitBattleEdit maps each
 * member's force ID into the qlist1_ grid, in rows of three, and has to run first. ProBattleEdit
 * then moves a cursor over that grid and adds, removes or swaps members by changing force IDs and
 * rebuilding the grid. processStep_ holds the current state, and child forms kept in dialog_ (a
 * slot menu whose results match those set by ProBattleEditChangeMenu, and a member picker) report
 * back through result_ on a later update.
 */
using System;
using kairo;
using kairo.unity;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.graph;
using kairo.unity.util;
using java.util;
using main;
using data;
using surface;
using apdat = main.AppData;

namespace form
{
    //---------------------------------------
    //	サブフォーム
    //---------------------------------------
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        //---------------------------------------
        //	敵一覧フォーム
        //---------------------------------------
        void DrawEnemyList(Graphics g)
        {
            // x/2 serves as the horizontal centre for the footer strings, and x - 16, y - 8 place
            // the blinking prompt icon.
            int x = 223, y = 174;
            
            // The page count is list1_.Length / 5 rounded up by the next line: 12 members give 2
            // full pages plus 1 for the remaining 2, so 3 pages.
            int page = list1_.Length / 5;
            page = 0 < list1_.Length % 5 ? page + 1 : page;
            
            // value1_ is the current page here and select_ the row within it, so value1_ * 5 +
            // select_ indexes list1_ throughout this method.
            DrawWindow(g, x, y, WINDOW_OFFSET_Y, "仲間一覧", value1_, page, true);
            
            g.SetColor(Graphics.GetColorOfRGB(134,92,72));
            g.DrawString("仲間の名前", 25, 26);
            
            g.SetColor(apdat.COLOR_FONT_BLUE);
            // value2_ picks the column set, both for this header and for every row below: 0 level
            // with HP and MP gauges, 1 parameters 4, 6 and 8, 2 equip slots, 3 the selected
            // member's equipment list, 4 attribute and personality.
            if(value2_ == 0 || value2_ == 1)
            {
                string[][] titleStr = new string[][]{new string[]{"LV", Enemy.GetParamName(0, true), Enemy.GetParamName(1, true)}, new string[]{Enemy.GetParamName(2, true), Enemy.GetParamName(3, true), Enemy.GetParamName(4, true)}};
                // The second header set is drawn 6 pixels further left, while the row values for
                // value2_ 1 stay at 120, 156 and 191.
                int shift = value2_ == 1 ? -6 : 0;
                int index = value2_ == 0 ? 0 : 1;
                g.DrawString(titleStr[index][0], 116 + shift, 27);
                g.DrawString(titleStr[index][1], 152 + shift, 27);
                g.DrawString(titleStr[index][2], 188 + shift, 27);
            }
            else if(value2_ == 2)
            {
                g.DrawString("装備スロット", 121, 26);
            }
            else if(value2_ == 3)
            {
                // With value2_ 3 the header strip shows the selected member's slots instead of
                // titles. The index check stops an empty row on the last page from reading past
                // list1_.
                int index = value1_ * 5 + select_;
                if(index < list1_.Length)
                {
                    Enemy e = (Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[index]);
                    DrawEquipSlot(g, e, 107, 24);
                    // When a pending item fits the member (CheckEquip returns 0), one overlay per
                    // slot the item needs is drawn just after the used slots. It appears only
                    // while value4_ / 8 is even, so it blinks in runs of eight values. The overlay
                    // frame depends on whether the item's type_ is 0.
                    if(equipItem_ != null && 0 == value4_/8%2 && e.CheckEquip(equipItem_) == 0)
                        for(int i=0;i<equipItem_.GetSlotNum();i++)
                            apdat_.resWindowItem_.DrawSeb(g, 103 + 4 + e.GetEquipSlot()*20 + i*20, 24, 1, equipItem_.type_ == 0 ? 2 : 1);
                }
            }
            else if(value2_ == 4)
            {
                g.DrawString("属性", 116, 27);
                g.DrawString("性格", 178, 27, 2);
            }
            
            apdat_.DrawBox(g, 9, 41, 204, 109);
            
            // y_ grows 21 pixels per row. equip_y stays -1 unless the value2_ 3 panel is drawn; it
            // then holds the selected row's y for the pointer drawn after the loop.
            int y_ = 0, equip_y = -1;
            // Five rows are walked even past the end of list1_, so empty rows on the last page
            // still get a highlight and touch areas.
            for(int i=value1_*5;i<value1_*5 + 5;i++)
            {
                int addY = 21;
                int selectIndex = value1_*5 + select_;
                
                if(i == selectIndex)
                {
                    g.SetColor(apdat.COLOR_COMMAND_BG);
                    g.FillRect(12, 44 + y_, 198, 20);
                }
                // Touch areas are registered only in step 0. The id is 131072 ORed with the row's
                // place in the page (0 to 4), so the third row gives 131074.
                if(processStep_ == 0)
                    surface.GameView.AddTouch(g, 3, 12, 44 + y_, 198, 20, 1024*32*4 | i - value1_*5);
                
                if(i < list1_.Length)
                {
                    Enemy e = (Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[i]);
                
                    g.SetColor(Graphics.GetColorOfRGB(255,207,186));
                    g.FillRect(13, 45 + y_, 19, 19);
                    // Only the selected member's sprite advances with Frame; the others are Reset,
                    // so only the cursor row animates.
                    e.SetSeb(3);
                    if(i == selectIndex)
                        e.Frame();
                    else
                        e.Reset();
                    g.SetClip(13, 45 + y_, 18, 18);
                    // The sprite is clipped to the 18-pixel cell and shifted down by half the
                    // amount its height exceeds Enemy.GetSizeHeight(0, false).
                    e.Draw(g, 21, 63 + y_ + 2 + (e.GetSizeHeight(false)-Enemy.GetSizeHeight(0, false))/2, 0);
                    g.ClearClip();
                    g.SetColor(apdat.COLOR_COMMAND_BG);
                    g.DrawRect(12, 44 + y_, 19, 19);
                    g.SetColor(apdat.COLOR_FONT_BLACK);
                    g.DrawString(e.name_, 35, 48 + y_);
                    // Members with a force ID get a marker. IDs 0 to 2, which form the first grid
                    // row, use one frame, and higher IDs use the other.
                    if(e.IsForce())
                        apdat_.resWindowItem_.DrawSeb(g, 13, 45 + y_, 3,(e.GetForceID() < 3 ? 0 : 1));
                    
                    // Step 1 with tmpStep_ 0 plays an effect over the selected member, timed by
                    // frame_.
                    if(processStep_ == 1 && tmpStep_ == 0 && i == selectIndex)
                        apdat_.DrawEffect(g, 21, 63 + y_ + 2 + (e.GetSizeHeight(false)-Enemy.GetSizeHeight(0, false)), 17, frame_);
                    
                    if(i == selectIndex && processStep_ == 0)
                        apdat_.resCom_.DrawSeb(g, 9, 55 + y_, 6);
                    
                    if(value2_ == 0)
                    {
                        // When ChekcLimit is true the level number moves 7 pixels left to make
                        // room for the extra sprite drawn at 125.
                        bool limit = e.ChekcLimit();
                        apdat_.DrawNumImage(g, 48, e.Lv_, 120 + (limit ? -7 : 0), 49 + y_, 0, 2);
                        if(limit) apdat_.resCom_.DrawSeb(g, 125, 47 + y_, 85);
                        
                        int w = 28;
                        int per = 0;
                        bool bad = false;
                        // Dead members show a sprite in place of the HP number and only the gauge
                        // background.
                        if(e.IsDead())
                        {
                            apdat_.resCom_.DrawSeb(g, 143, 48 + y_, 9, 0);
                            g.SetColor(11,108,74);
                            g.FillRect(143, 60 + y_, w, 2);
                        }
                        else
                        {
                            // per is HP as a truncated percent of parameter 0, and at 30 or below
                            // the number and bar switch to warning colours. For example, 45 of 150
                            // HP gives 30, so a warning and a bar 28 * 30 / 100 = 8 pixels wide.
                            per = e.battleHP_*100/e.GetParam(0);
                            bad = per <= 30;
                            apdat_.DrawNumImage(g, bad ? 54 : 49, e.battleHP_, 172, 49 + y_, 0, 4);
                            g.SetColor(11,108,74);
                            g.FillRect(143, 60 + y_, w, 2);
                            g.SetColor(bad ? Graphics.GetColorOfRGB(251,78,22) : Graphics.GetColorOfRGB(26,255,174));
                            g.FillRect(143, 60 + y_, w*per/100, 2);
                        }
                            
                        // MP uses the same percent, threshold and bar rule against parameter 2,
                        // and is drawn for dead members too.
                        per = e.battleMP_*100/e.GetParam(2);
                        bad = per <= 30;
                        apdat_.DrawNumImage(g, bad ? 54 : 49, e.battleMP_, 203, 49 + y_, 0, 4);
                        g.SetColor(11,108,74);
                        g.FillRect(178, 60 + y_, w, 2);
                        g.SetColor(bad ? Graphics.GetColorOfRGB(251,78,22) : Graphics.GetColorOfRGB(26,255,174));
                        g.FillRect(178, 60 + y_, w*per/100, 2);
                    }
                    else if(value2_ == 1)
                    {
                        apdat_.DrawNumImage(g, 48, e.GetParam(4), 120, 49 + y_, 0, 2);
                        apdat_.DrawNumImage(g, 48, e.GetParam(6), 156, 49 + y_, 0, 2);
                        apdat_.DrawNumImage(g, 48, e.GetParam(8), 191, 49 + y_, 0, 2);
                    }
                    else if(value2_ == 2)
                    {
                        // This is the same slot display as the header, drawn inside each row; the
                        // blinking overlay applies only to the selected row.
                        DrawEquipSlot(g, e, 104, 46 + y_);
                        if(i == selectIndex && 0 == value4_/8%2 && e.CheckEquip(equipItem_) == 0)
                            for(int j=0;j<equipItem_.GetSlotNum();j++)
                                apdat_.resWindowItem_.DrawSeb(g, 104 + e.GetEquipSlot()*20 + j*20, 46 + y_, 1, equipItem_.type_ == 0 ? 2 : 1);
                    }
                    else if(value2_ == 3 && i == selectIndex)
                    {
                        // For value2_ 3 only the selected row draws, and it covers the right half
                        // of the list with a framed panel listing its equipment, 21 pixels per
                        // entry.
                        g.SetColor(apdat.COLOR_COMMAND_BG);
                        g.DrawRect(103, 44, 106, 102);
                        
                        g.SetColor(Graphics.GetColorOfRGB(255,207,168));
                        g.DrawRect(104, 45, 104, 100);
                        
                        g.SetColor(Graphics.GetColorOfRGB(244,245,241));
                        g.FillRect(105, 46, 103, 99);
                        
                        // Only the first assignment sticks, keeping the selected row's y for the
                        // pointer sprite.
                        if(equip_y == -1) equip_y = 51 + y_;
                        
                        Vector equipList = e.GetEquip();
                        int equip_y_ = 0;
                        for(int j=0;j<equipList.Size();j++)
                        {
                            // GetEquip holds boxed integers that index apdat_.equipList_. Each
                            // entry shows its icon, its name and its slot count as stars.
                            int index = ((java.lang.JInteger)equipList.ElementAt(j)).IntValue();
                            apdat_.equipList_[index].DrawIcon(g, 105, 46 + equip_y_);
                            
                            g.SetColor(apdat.COLOR_FONT_BLACK);
                            g.DrawString(apdat_.equipList_[index].name_, 124, 48 + equip_y_);
                            apdat_.DrawNumStar(g, apdat_.equipList_[index].GetSlotNum(), 198, 53 + equip_y_);
                            equip_y_ += addY;
                        }
                        // If the pending item fits, an add prompt is shown under the last listed
                        // piece.
                        if(e.CheckEquip(equipItem_) == 0)
                        {
                            g.SetColor(apdat.COLOR_FONT_BLUE);
                            g.DrawString("装備を追加する", 103 + 26 + 27, 48 + equip_y_, 2);
                        }
                    }
                    else if(value2_ == 4)
                    {
                        e.DrawFeature(g, 116, 49 + y_, Graphics.GetColorOfRGB(134,92,72), 24);
                        g.SetColor(apdat.COLOR_FONT_BLACK);
                        g.DrawString(Enemy.personalityStr[e.personality_], 178, 49 + y_, 2);
                    }
                }
                else
                {
                    if(i == selectIndex && processStep_ == 0)
                        apdat_.resCom_.DrawSeb(g, 9, 55 + y_, 6);
                }
                y_ += addY;
            }
            // The divider is drawn after the rows so the highlight bars do not cover it.
            g.SetColor(Graphics.GetColorOfRGB(201,247,193));
            g.FillRect(99, 44, 2, 103);
            
            // The pointer joins the selected row to the equipment panel opened for value2_ 3.
            if(equip_y != -1)
                apdat_.resWindowItem_.DrawSeb(g, 98, equip_y, 5);
            
            // mode_ picks the footer line: -2 a swap hint, -1 item use, -3 equipping, -4 a details
            // hint.
            if(mode_ == -2)
            {
                g.SetColor(apdat.COLOR_FONT_BLUE);
                g.DrawString("タッチで入替えできます", x/2, 155, 2);
            }
            else if(mode_ == -1)
            {
                g.SetColor(apdat.COLOR_FONT_BLUE);
                // In step 1 with tmpStep_ 1 or 2, text_ slides up inside a clipped strip. frame is
                // capped at 20, so the easing ends there, and in tmpStep_ 2 an icon blinks every 8
                // values of frame_.
                if(processStep_ == 1 && (tmpStep_ == 1 || tmpStep_ == 2))
                {
                    g.SetClip(0, 149, x, 23);
                    int pos = 20, frame = frame_;
                    frame = pos < frame ? pos : frame;
                    g.DrawString(text_, x/2, 155 + (20 - Graph.Easing(0, 20, pos, frame, 20*4)), 2);
                    if(tmpStep_ == 2 && 0 == frame_/8%2)
                        apdat_.resCom_.DrawSeb(g, x - 16, y - 8, 19, 3);
                    g.ClearClip();
                }
                else
                {
                    // strToShow is only measured: its width places the remaining count just right
                    // of the centred line. A width of 100 gives x1 = 111 - 60 + 100 = 151 and the
                    // count at 163.
                    string strToShow = "タッチ｢" + consItem_.name_ + "｣使用 残";
                    string str2add = Language.LT("<co=128,128,128>タッチ｢</co><co=30,30,30><0></co><co=128,128,128>｣使用</co> <co=0,132,255>残</co>", consItem_.name_);
                    
                    g.DrawString2(str2add, x/2-10, 155, 2);
                    
                    int txtWidth = g.GetFont().StringWidth(strToShow);
                    int x1 = x/2 - (txtWidth + 21)/2 + g.GetFont().StringWidth(strToShow);
                    
                    // The measured width comes from the Japanese string rather than the displayed
                    // translation, and any other language moves the count 10 pixels further right.
                    if(Language.GetLanguageCode() != "ja-JP") x1 += 10;
                    
                    apdat_.DrawNumImage(g, 49, consItem_.GetNum(), x1 + 10 + 2, 156, 0, 2);
                }
            }
            else if(mode_ == -3)
            {
                // The equip footer needs a selected member. An empty row ends the whole method
                // here, so the equip result and the step-1 touch area below are skipped for that
                // call.
                int index = value1_*5 + select_;
                if(index < list1_.Length)
                {                
                    Enemy e = (Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[index]);
                    // Result 0 means the item fits, 3 and 2 show the no-free-slot and two-weapons
                    // warnings, and other results show no footer line.
                    int result = e.CheckEquip(equipItem_);
                    // During the step-2 result display the prompt stays even if the member no
                    // longer accepts the item.
                    if(result == 0 || processStep_ == 2)
                    {
                        // English pushes a smaller font here and pops it before the count, so the
                        // count keeps the normal font.
                        if(Language.GetLanguageCode() == "en-US") g.PushFont(10);
                        string strToShow = LT("<co=128,128,128>タッチ｢</co><co=30,30,30><0></co>", equipItem_.name_);
                        string str2 = LT("<co=128,128,128>｣装備</co> <co=0,132,255>残</co>");
                        // Colour tags are stripped from copies only to measure plain widths; the
                        // tagged strings are what DrawString2 draws.
                        string tmp = strToShow;string tmp2 = str2;
                        tmp = StringUtil.Replace(tmp, "<co=128,128,128>", string.Empty);
                        tmp = StringUtil.Replace(tmp, "</co>", string.Empty);
                        tmp = StringUtil.Replace(tmp, "<co=30,30,30>", string.Empty);
                        tmp2 = StringUtil.Replace(tmp2, "<co=128,128,128>", string.Empty);
                        tmp2 = StringUtil.Replace(tmp2, "</co>", string.Empty);
                        tmp2 = StringUtil.Replace(tmp2, "<co=0,132,255>", string.Empty);
                        int txtWidth = g.GetFont().StringWidth(tmp);
                        int txtWidth2 = g.GetFont().StringWidth(tmp2);
                        // The line is centred as one run: first text, 17 pixels for the stars,
                        // second text, then a 10-pixel gap before the count. x1 then advances by
                        // the first width, 13 for the stars, and the second width plus 10.
                        int x1 = x/2 - (txtWidth + 17 + txtWidth2 + 10)/2;
                        g.DrawString2(strToShow, x1, 156);
                        x1 += txtWidth;
                        apdat_.DrawNumStar(g, equipItem_.GetSlotNum(), x1 + 10 - 4, 161);
                        x1 += 13;
                        g.DrawString2(str2, x1, 156);
                        x1 += txtWidth2 + 10;
                        if(Language.GetLanguageCode() == "en-US") g.PopFont();
                        apdat_.DrawNumImage(g, 49, equipItem_.GetNum(), x1, 157, 0, 2);
                    }
                    else if(result == 3)
                    {
                        g.SetColor(255,0,0);
                        g.DrawString("空きｽﾛｯﾄがありません", x/2, 155, 2);
                    }
                    else if(result == 2)
                    {
                        g.SetColor(255,0,0);
                        g.DrawString("武器は二つ装備できません", x/2, 155, 2);
                    }
                
                    //赤：装備できない
                }
                else
                    return;
            }
            else if(mode_ == -4)
            {
                g.SetColor(apdat.COLOR_FONT_BLUE);
                g.DrawString("タッチで詳細", x/2, 155, 2);
            }
            
            
            // Step 2 overlays the equip result for the selected member, animated by frame_.
            if(processStep_ == 2)
            {
                int index = value1_*5 + select_;
                if(index < list1_.Length)
                {
                    Enemy enemy = (Enemy)apdat_.player_.enemyBox_.ElementAt(list1_[index]);
                    DrawEquipResult(g, equipItem_, enemy, frame_);
                }
            }
        
            // Step 1 registers only touch id 4, because the per-row areas are added in step 0
            // alone.
            if(processStep_ == 1)
                surface.GameView.AddTouch(4);
        }
        
        //---------------------------------------
        //	パーティ編成フォーム
        //---------------------------------------
        public static SubForm CreateBattleEdit(int mode)
        {
            // mode_ is set after construction; ProBattleEdit and the change menu branch on 0, 1
            // and 2.
            SubForm f = new SubForm(19);
            f.mode_ = mode;
            return f;
        }
        void InitBattleEdit()
        {
            // list1_ gets one entry per force slot, with -1 meaning empty. Each member whose force
            // ID is in range stores its box index there.
            list1_ = new int[apdat_.player_.GetForceMax()];
            for(int i=0;i<list1_.Length;i++)
                list1_[i] = -1;
            
            Vector enemyBox = apdat_.player_.enemyBox_;
            for(int i=0;i<enemyBox.Size();i++)
            {
                Enemy e = (Enemy)enemyBox.ElementAt(i);
                int forceID = e.GetForceID();
                
                // A member whose force ID is at or beyond the slot count loses it, so grid and box
                // agree. If two members share an ID, the later box index wins.
                if(forceID == -1) continue;
                
                if(forceID < list1_.Length)
                    list1_[forceID] = i;
                else
                    e.RemoveForce();
            }
                
            // The slots are cut into rows of three. The inner loop stops at the end of list1_, so
            // only the last row can be shorter, and force ID n sits at row n / 3, column n % 3.
            Vector[] qlist1 = new Vector[apdat.GetPageMax(list1_.Length, 3)];
            for(int i=0;i<qlist1.Length;i++)
            {
                qlist1[i] = new Vector();
                for(int j=i*3;j<i*3+3;j++)
                {
                    if(j >= list1_.Length) break;
                    
                    // Vector holds objects, so each index is wrapped in a one-element array and
                    // unwrapped when qlist1_ is built.
                    qlist1[i].AddElement(new int[]{list1_[j]});
                }
            }
            
            qlist1_ = new int[qlist1.Length][];
            for(int i=0;i<qlist1_.Length;i++)
            {
                qlist1_[i] = new int[qlist1[i].Size()];
                
                for(int j=0;j<qlist1_[i].Length;j++)
                    qlist1_[i][j] = ((int [])qlist1[i].ElementAt(j))[0];
            }
            
            // The previous event resource is disposed before it is replaced, so reopening does not
            // keep two loaded.
            if(resEvent_ != null) resEvent_.Dispose();
            string strin = StringUtil.FormatString("" + 0, 2, '0');
            string strseb = StringUtil.FormatString("" + 0, 2, '0');
            resEvent_ = new ResourceManager("img"+ strin +".inf", "seb"+ strseb +".inf", null, null, null, null, null);
            resEvent_.Load(RecordStore.ReadRecord(1, 20), 3);
            
            // In this form value1_ is the cursor's grid row and value2_ its column.
            value1_ = 0;
            value2_ = 0;
            
            // mode_ 1 first calls ReflectionParam on the battle form.
            if(mode_ == 1)
                apdat_.frmBattle_.ReflectionParam();
            
            // When SetEnemyFriend returns true, event 138 runs and value3_ starts a 30-call
            // countdown that ProBattleEdit lowers to zero.
            if(apdat_.player_.SetEnemyFriend())
            {
                apdat_.eventList_[138].ExeEvent();
                value3_ = 30;
            }
        }
        
        /// <summary>
        /// Runs once per update and returns true to keep the form. processStep_ is 0 for cursor and
        /// commands, 1 for the slot menu, 2 for waiting on the member picker and 3 for choosing a
        /// swap target.
        /// </summary>
        bool ProBattleEdit()
        {
            // While event 131 reports that it handled the update, nothing else in this form runs.
            if(apdat_.eventList_[131].ExeEvent())
                return true;
            
            // The modulo keeps frame_ from overflowing: at int.MaxValue - 1 the next value is
            // int.MaxValue % int.MaxValue, which is 0.
            frame_ = (frame_+1)%int.MaxValue;
            
            value3_--;
            if(value3_ < 0)
                value3_ = 0;
            
            if(processStep_ == 0)
            {
                // Modes 0 and 2 show soft label 15, whose press removes the selected member.
                if(mode_ == 0 || mode_ == 2)
                    SetSoftLabel(apdat.softLabels_[15], apdat.softLabels_[3]);
                else
                    SetSoftLabel(apdat.softLabels_[0], apdat.softLabels_[3]);
                
                if(canvas_.CheckKeyRepeat(131072))
                {
                    // Rows wrap, and the column is folded into the new row's length so the cursor
                    // never lands past a shorter row's end. With 3 rows, row 0 minus one gives (0
                    // - 1 + 3) % 3 = 2, and column 2 moving into a one-slot row becomes 0.
                    value1_ = (value1_ - 1 + qlist1_.Length)%qlist1_.Length;
                    value2_ = value2_%qlist1_[value1_].Length;
                }
                else if(canvas_.CheckKeyRepeat(524288))
                {
                    value1_ = (value1_ + 1 + qlist1_.Length)%qlist1_.Length;
                    value2_ = value2_%qlist1_[value1_].Length;
                }
                else if(canvas_.CheckKeyRepeat(65536))
                {
                    value2_ = (value2_ - 1 + qlist1_[value1_].Length)%qlist1_[value1_].Length;
                }
                else if(canvas_.CheckKeyRepeat(262144))
                {
                    value2_ = (value2_ + 1 + qlist1_[value1_].Length)%qlist1_[value1_].Length;
                }
                else if(canvas_.CheckKeyPulse(1048576))
                {
                    // On an empty slot, mode 2 only runs event 17. Mode 0 opens the member picker
                    // in step 2 if some member is outside the force, and otherwise runs event 18.
                    // Mode 1 opens the slot menu as for a filled slot.
                    if(qlist1_[value1_][value2_] == -1)
                    {
                        if(mode_ == 0 || mode_ == 2)
                        {
                            if(mode_ == 2)
                            {
                                apdat_.eventList_[17].ExeEvent();
                                return true;
                            }
                            
                            int count = 0;
                            for(int i=0;i<apdat_.player_.enemyBox_.Size();i++)
                            {
                                Enemy e = (Enemy)apdat_.player_.enemyBox_.ElementAt(i);
                                if(e.IsForce()) continue;
                                
                                count++;
                            }
                            if(0 < count)
                            {
                                processStep_ = 2;
                                
                                // The picker is a SubForm(21) with mode_ -2. Step 2 reads its
                                // result_ as the chosen member's boxID_, or -1.
                                dialog_ = new SubForm(21);
                                dialog_.mode_ = -2;
                                return Push(dialog_);
                            }
                            else
                            {
                                processStep_ = 0;
                                apdat_.eventList_[18].ExeEvent();
                            }
                        }
                        else
                            processStep_ = 1;
                    }
                    else
                        processStep_ = 1;
                }
                else if(apdat_.IsPushSoftLabel(3))
                {
                    // Closing needs at least one member in row 0, which holds force IDs 0 to 2.
                    // With none, event 19 runs and the form stays open.
                    int count = 0;
                    for(int i=0;i<qlist1_[0].Length;i++)
                        if(qlist1_[0][i] != -1)count++;
                    
                    if(count == 0)
                    {
                        apdat_.eventList_[19].ExeEvent();
                        return true;
                    }
                    
                    // Outside battle mode, and while player state_ is 0, the form closes without
                    // the HP check below.
                    if(mode_ != 1 && apdat_.player_.state_ == 0)
                        return Pop();
                    
                    //パーティ編成を辞める
                    bool flag = false;
                    // The screen only closes if someone in row 0 has battleHP_ above zero;
                    // otherwise event 20 runs and the screen stays open.
                    for(int i=0;i<qlist1_[0].Length;i++)
                    {
                        if(qlist1_[0][i] == -1) continue;
                        
                        Enemy e = (Enemy)apdat_.player_.enemyBox_.ElementAt(qlist1_[0][i]);
                        if(0 < e.battleHP_) flag = true;
                    }
                    if(!flag)
                    {
                        apdat_.eventList_[20].ExeEvent();
                        return true;
                    }
                    
                    return Pop();
                }
                else if(apdat_.IsPushSoftLabel(15))
                {
                    // Removing does nothing on an empty slot, and mode 2 only runs event 16.
                    if(qlist1_[value1_][value2_] == -1) return true;
                    
                    if(mode_ == 2)
                    {
                        apdat_.eventList_[16].ExeEvent();
                        return true;
                    }
                    
                    // All filled slots are counted so the last member cannot be removed: with one
                    // member, count - 1 is 0 and event 21 runs instead.
                    int count = 0;
                    for(int i=0;i<qlist1_.Length;i++)    
                        for(int j=0;j<qlist1_[i].Length;j++)
                            if(qlist1_[i][j] != -1)count++;
                            
                    if(count - 1 <= 0)
                    {
                        apdat_.eventList_[21].ExeEvent();
                        return true;
                    }
                    
                    Enemy e = (Enemy)apdat_.player_.enemyBox_.ElementAt(qlist1_[value1_][value2_]);
                    // Both the force ID and the grid cell are cleared, so they stay matched
                    // without a rebuild.
                    e.RemoveForce();
                    qlist1_[value1_][value2_] = -1;
                    formMan_.DrawAllForms();
                }
                
            }
            else if(processStep_ == 1)
            {
                SetSoftLabel(apdat.softLabels_[0], apdat.softLabels_[0]);
                
                if(dialog_ == null)
                {
                    // The slot menu is pushed once, near the cursor cell: column 1, row 2 gives x
                    // 6 + 67 + 4 = 77 and y 92 + 84 + WINDOW_OFFSET_Y. Its mode_ is 1 for an empty
                    // slot, 2 in battle mode and 0 otherwise.
                    dialog_ = new SubForm(27, 6 + value2_*67 + 4, 92 + value1_*42 + WINDOW_OFFSET_Y);
                    dialog_.mode_ = mode_ == 1 ? 2 : 0;
                    if(qlist1_[value1_][value2_] == -1) dialog_.mode_ = 1;
                    return Push(dialog_);
                }
                else
                {
                    // On the next update with dialog_ set, its result_ is taken and the form goes
                    // back to step 0 unless the result leads elsewhere.
                    int index = dialog_.result_;
                    dialog_ = null;
                    processStep_ = 0;
                    // Result 1 starts a swap in step 3 with its cursor on the current cell;
                    // results 2 and 3 open the status screen.
                    if(index == 1)
                    {
                        //編成
                        selectX_ = value2_;
                        selectY_ = value1_;
                        processStep_ = 3;
                    }
                    else if(index == 2 || index == 3)
                    {
                        //ステータス
                        Vector enemyBox = new Vector();
                        
                        // The status screen gets the filled slots in row-major order, and index_
                        // is the current cell's place among them. Rows [5, -1, 2] and [7] with the
                        // cursor on row 1, column 0 give list 5, 2, 7 and index 2.
                        int index_ = 0, index2_ = 0;
                        for(int i=0;i<qlist1_.Length;i++)
                        {
                            for(int j=0;j<qlist1_[i].Length;j++)
                            {
                                if(qlist1_[i][j] == -1)continue;
                                
                                enemyBox.AddElement(new int[]{qlist1_[i][j]});
                                if(i == value1_ && j == value2_)
                                    index_ = index2_;
                                
                                index2_++;
                            }
                        }
                        int[] list = new int[enemyBox.Size()];
                        for(int i=0;i<list.Length;i++)
                            list[i] = ((int [])enemyBox.ElementAt(i))[0];
                        // Battle mode is passed as the last flag, and result 3 also sets
                        // scrollValue_ to 1.
                        SubForm f = CreateEnemyState(list, index_, mode_ == 1);
                        if(index == 3) f.scrollValue_ = 1;
                        Push(f);
                    }
                }
            }
            else if(processStep_ == 2)
            {
                if(dialog_ != null)
                {
                    // result_ -1 leaves the grid unchanged. Any other value is matched against
                    // boxID_, not against the box position.
                    if(dialog_.result_ != -1)
                    {
                        //選択する
                        Vector enemyList = apdat_.player_.enemyBox_;
                        // The cell's previous occupant loses its force ID before the chosen member
                        // takes it.
                        if(qlist1_[value1_][value2_] != -1)
                            ((Enemy)enemyList.ElementAt(qlist1_[value1_][value2_])).RemoveForce();
                    
                        for(int i=0;i<enemyList.Size();i++)
                        {
                            Enemy e = (Enemy)enemyList.ElementAt(i);
                            if(e.boxID_ == dialog_.result_)
                            {
                                // The force ID is row * 3 + column: row 1, column 2 gives 5, which
                                // the rebuild maps back to 5 / 3 = 1 and 5 % 3 = 2.
                                e.SetForceID(value1_*3 + value2_%3);
                                break;
                            }
                        }
                    
                        // The grid is rebuilt from every member's force ID. The vacated cell is
                        // overwritten by the new member, so no reset is needed here.
                        for(int i=0;i<enemyList.Size();i++)
                        {
                            Enemy e = (Enemy)enemyList.ElementAt(i);
                            if(!e.IsForce()) continue;
                            
                            int forceID = e.GetForceID();
                            qlist1_[forceID/3][forceID%3] = i;
                        }
                        
                        if(apdat_.player_.SetEnemyFriend())
                        {
                            apdat_.eventList_[138].ExeEvent();
                            value3_ = 30;
                        }
                    }
                    
                    // Once a dialog has been read, step 2 always returns to step 0, even when
                    // nothing was chosen.
                    dialog_ = null;
                    processStep_ = 0;
                }
            }
            else if(processStep_ == 3)
            {
                SetSoftLabel(apdat.softLabels_[0], apdat.softLabels_[3]);
                if(canvas_.CheckKeyRepeat(131072))
                {
                    // The swap cursor wraps and folds its column the same way as the step-0
                    // cursor.
                    selectY_ = (selectY_ - 1 + qlist1_.Length)%qlist1_.Length;
                    selectX_ = selectX_%qlist1_[selectY_].Length;
                }
                else if(canvas_.CheckKeyRepeat(524288))
                {
                    selectY_ = (selectY_ + 1 + qlist1_.Length)%qlist1_.Length;
                    selectX_ = selectX_%qlist1_[selectY_].Length;
                }
                else if(canvas_.CheckKeyRepeat(65536))
                {
                    selectX_ = (selectX_ - 1 + qlist1_[selectY_].Length)%qlist1_[selectY_].Length;
                }
                else if(canvas_.CheckKeyRepeat(262144))
                {
                    selectX_ = (selectX_ + 1 + qlist1_[selectY_].Length)%qlist1_[selectY_].Length;
                }
                else if(canvas_.CheckKeyPulse(1048576))
                {
                    // Either cell may be empty. The two members exchange force IDs, and an empty
                    // source cell simply receives the target member.
                    Enemy e = null, e2 = null;
                    if(qlist1_[value1_][value2_] != -1)e = (Enemy)apdat_.player_.enemyBox_.ElementAt(qlist1_[value1_][value2_]);
                    if(qlist1_[selectY_][selectX_] != -1)e2 = (Enemy)apdat_.player_.enemyBox_.ElementAt(qlist1_[selectY_][selectX_]);
                    
                    int forceID = value1_*3 + value2_%3;
                    int forceID2 = selectY_*3 + selectX_%3;
                    
                    if(e != null) e.SetForceID(forceID2);
                    if(e2 != null) e2.SetForceID(forceID);
                    
                    // The grid is cleared before the rebuild; otherwise a member moved into an
                    // empty cell would also stay in its old cell.
                    for(int i=0;i<qlist1_.Length;i++)
                        for(int j=0;j<qlist1_[i].Length;j++)
                            qlist1_[i][j] = -1;
                    
                    for(int i=0;i<apdat_.player_.enemyBox_.Size();i++)
                    {
                        Enemy e3 = (Enemy)apdat_.player_.enemyBox_.ElementAt(i);
                        if(!e3.IsForce()) continue;
                        
                        int forceID3 = e3.GetForceID();
                        qlist1_[forceID3/3][forceID3%3] = i;
                    }
                    
                    // The main cursor follows to the target cell.
                    value1_ = selectY_;
                    value2_ = selectX_;
                    
                    // Only the value3_ countdown restarts here; event 138 is not run in this path.
                    if(apdat_.player_.SetEnemyFriend())
                        value3_ = 30;
                    
                    processStep_ = 0;
                    formMan_.DrawAllForms();
                }
                else if(apdat_.IsPushSoftLabel(3))
                {
                    // Cancelling the swap leaves all force IDs unchanged.
                    processStep_ = 0;
                    formMan_.DrawAllForms();
                }
            }
            return true;
        }
        
        /// <summary>
        /// Menu entries depend on mode_, and ProBattleEditChangeMenu turns entry ids 33, 34 and 35
        /// into result_ 1, 2 and 3.
        /// </summary>
        void InitBattleEditChangeMenu()
        {
            if(mode_ == 0)      //戦略画面から
            {
                AddMenu(33, 1);             //  編成
                AddMenu(34, 1);             //  反映
                AddMenu(35, 1);             //  ステータス
            }
            else if(mode_ == 1) //戦術画面から
            {
                AddMenu(33, 1);
            }
            else if(mode_ == 2) //戦略タイトル画面
            {
                AddMenu(33, 1);             //  編成
                AddMenu(34, 1);             //  反映
            }
        }
        bool ProBattleEditChangeMenu()
        {
            // A pulse of key 65536 or 262144 closes the menu without setting result_, so the
            // caller reads whatever result_ held before.
            if(canvas_.CheckKeyPulse(65536) || canvas_.CheckKeyPulse(262144))
                return apdat_.RemoveAllMenuForms();
            
            // FrameMenu returns null while no entry is chosen, and the menu keeps running.
            int[] retMenu = FrameMenu();
            if(retMenu == null) return true;
            
            int retIndex = retMenu[0];
            // Any other entry id leaves result_ at 0, which ProBattleEdit treats as no action.
            result_ = 0;
            
            if(retIndex == 33)          // 編成
                result_ = 1;
            else if(retIndex == 34)     // 反映
                result_ = 2;
            else if(retIndex == 35)     // ステータス
                result_ = 3;
            
            return apdat_.RemoveAllMenuForms(); // 「メニュー」フォームを閉じる
        }
    }
}
