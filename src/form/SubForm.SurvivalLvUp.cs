/*
 * Draws the item list window with its category tabs and the popups layered over it, and runs the
 * falling-token animation and result step for survival level-ups, item creation, combining and
 * strengthening. DrawItemList reads ary1_ as rows of {JInteger kind, item} and, in steps 1 to 3,
 * draws a popup for the row at select_. InitSurvivalLvUp instead fills ary1_ with int[] tokens
 * derived from the cost, and ProSurvivalLvUp moves them each frame before applying the result. The
 * same fields (ary1_, value1_ to value4_, processStep_, frame_) carry different meanings in the
 * list and in the animation, so each must be set up by the matching init before drawing or
 * processing. Costs and materials are only deducted in ProSurvivalLvUp's step 3.
 */
namespace form {
using System;
using data;
using game;
using java.lang;
using java.util;
using kairo;
using kairo.unity;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using surface;

public partial class SubForm: MyFormBase, JRunnable {

    /// <summary>
    /// Draws only for processStep_ 0 to 3. Step 0 is the interactive list; steps 1 to 3 draw the
    /// same list under a centered popup for the selected row.
    /// </summary>
    private void DrawItemList(Graphics g) {
        int w = 223;
        int h = 174;

        if (processStep_ == 0 || processStep_ == 1 || processStep_ == 2 || processStep_ == 3) {
            apdat_.DrawWindow(g, w, h, WINDOW_OFFSET_Y, "どうぐ一覧", true);
            // value1_ indexes this array as the selected tab, both for highlighting and for the
            // empty-list message, so it has to stay within 0 to 3.
            String[] types = { "すべて", "そうび", "消耗品", "ｻﾊﾞｲﾊﾞﾙ" };
            //draw tap
            g.SetColor(172, 164, 110);
            g.FillRect(5, 21, 213, 19);
            // The smaller English font is pushed only for the tab labels and popped right after
            // the loop, so later text keeps the current font.
            if (Language.English()) {
                g.PushFont(10);
            }
            // Tabs sit 53 px apart from x 6, with labels centered in each; tab 2, for example,
            // starts at 112 and its label is centered at 138.
            for ( int i = 0; i < types.Length; ++i ) {
                int width_each = 53;
                apdat_.resCom_.DrawSeb(g, 6 + i * width_each, 22, 2, value1_ == i ? 1 : 0);
                g.SetColor(value1_ == i ? Graphics.GetColorOfRGB(97, 92, 55) : Graphics.GetColorOfRGB(221, 198, 33));
                g.DrawString(types[i], 6 + i * width_each + width_each / 2, 26, 2);
                // Only the outer tabs get 40 px of extra touch margin on their outer side, so taps
                // just past the edge still reach them.
                int left = i == 0 ? 40 : 0;
                int right = i == types.Length - 1 ? 40 : 0;
                if (processStep_ == 0) {
                    // Tab touches carry 0x170000 plus the tab index and are registered only in
                    // step 0, so a popup blocks tab switching.
                    GameView.AddTouch( g, 24, 6 + width_each * i, 22, apdat_.resCom_.seb[2], 0, 0x170000 | i,
                                     TouchOption.Create().Margin( left, right, 40, 0 ) );
                }
            }
            if (Language.English()) {
                g.PopFont();
            }
            int width = 53;
            // The arrows beside the selected tab move outward by frame_/12%3, cycling through 0, 1
            // and 2 px every 12 frames; frame_ 30 gives 2.
            apdat_.resCom_.DrawSeb(g, 6 + value1_ * width - 1 - frame_ / 12 % 3, 31, 27, 0);
            apdat_.resCom_.DrawSeb(g, 6 + value1_ * width + 52 + frame_ / 12 % 3, 31, 27, 1);

            apdat_.DrawBox(g, 9, 41, 204, 109);
            if (processStep_ == 0) {
                DrawScroll(g, 215, 41, 109, ary1_.Size(), 6);
            }
            // With no rows this returns before the description text, the dimming and the popups,
            // so the popups' ElementAt(select_) is only reached when a row exists.
            if (ary1_.Size() == 0) {
                String text = "なにもありません";
                if (value1_ != 0) {
                    text = Language.LT("<0>はありません", types[value1_]);
                }
                g.SetColor( AppData.COLOR_FONT_GRAY );
                g.DrawString(text, w / 2, 50, 2);
                return;
            }
            String menu = String.Empty;
            // Rows start at cy -3 and step by INTERVAL 17, so the third visible row's highlight is
            // drawn at y 48 - 3 + 34 = 79.
            int cy = -3;
            int INTERVAL = 17;
            // At most 6 rows are drawn, starting at scrollValue_; the loop stops early at the end
            // of the list.
            for (int i_2 = scrollValue_; i_2 < scrollValue_ + 6; ++i_2) {
                if (ary1_.Size() <= i_2) {
                    break;
                }
                // Kind 0 is an Equip, 1 a Consumables and 2 a Survival; any other kind gets only
                // its highlight and touch area.
                Object[] obj = (Object[])ary1_.ElementAt(i_2);
                int classType = ((JInteger)obj[0]).IntValue();
                if (i_2 == select_) {
                    g.SetColor(AppData.COLOR_COMMAND_BG);
                    g.FillRect(17, 48 + cy, 189, 15);
                    // The cursor appears only in step 0 and only while this form is the top form.
                    if (processStep_ == 0 && apdat_.IsTopForm(this)) {
                        apdat_.resCom_.DrawSeb(g, 213, 55 + cy, 5);
                    }
                }
                if (processStep_ == 0) {
                    // The touch id holds the row's absolute index in ary1_, not its visible slot.
                    GameView.AddTouch( g, 11, 17, 48 + cy, 189, 15, 0x20000 | i_2, TouchOption.Create(16) );
                }
                bool is_new = false;

                if (classType == 0) {     //装備
                    Equip e = (Equip)obj[1];
                    // new_ 0 marks an item as new. Drawing a row clears newDelete_, so only rows
                    // scrolled into view are affected.
                    is_new = e.new_ == 0;
                    e.newDelete_ = 0;
                    if (i_2 == select_) {
                        // The selected row's description is kept in menu and drawn under the box
                        // after the loop.
                        menu = e.GetExplain();
                    }
                    e.DrawIcon(g, 20, 48 + cy);
                    g.SetColor( e.GetNum() != 0 ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_GRAY );
                    g.DrawString(e.name_, 41, 50 + cy);
                    apdat_.resCom_.DrawSeb(g, 134, 56 + cy, 30, 1);
                    // The slot count appears only when it is greater than 1.
                    if (1 < e.GetSlotNum()) {
                        apdat_.DrawNumImage(g, 57, (long)e.GetSlotNum(), 137, 55 + cy);
                    }
                    apdat_.DrawNumImage(g, 49, (long)e.GetNum(), 183, 51 + cy, 0, 2);
                } else if (classType == 1) {//消耗品
                    Consumables e = (Consumables)obj[1];
                    is_new = e.new_ == 0;
                    e.newDelete_ = 0;
                    if (i_2 == select_) {
                        menu = e.explain_;
                    }
                    e.DrawIcon(g, 20, 48 + cy);
                    g.SetColor(e.GetNum() != 0 ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_GRAY);
                    g.DrawString(e.name_, 41, 50 + cy);
                    apdat_.DrawNumImage(g, 49, (long)e.GetNum(), 183, 51 + cy, 0, 2);
                } else if (classType == 2) {//サバイバル
                    Survival e = (Survival)obj[1];
                    is_new = e.new_ == 0;
                    e.newDelete_ = 0;
                    if (i_2 == select_) {
                        menu = e.explain_;
                    }
                    e.DrawIcon(g, 20, 48 + cy);
                    // break_ 1 both colors the name black and chooses the durability meter over
                    // the repair text below.
                    g.SetColor(e.break_ == 1 ? AppData.COLOR_FONT_BLACK : AppData.COLOR_FONT_GRAY);
                    g.DrawString(e.name_, 41, 50 + cy);

                    // The level shown is the one after the upgrade, GetLv() + 1.
                    if (e.IsLvup()) {
                        g.SetColor( AppData.COLOR_FONT_GRAY );
                        g.DrawString("Lv " + (e.GetLv() + 1), 122, 50 + cy);
                    }
                    if (!e.IsNotLife()) {
                        if (e.break_ == 1) {
                            apdat_.DrawMater(g, apdat_.resCom_, 47, 170, 52 + cy, e.GetLifeRatio());
                        }else {
                            g.DrawString("修理中",164, 50 + cy );
                        }
                    }
                }
                if (is_new) {
                    apdat_.resCom_.DrawSeb(g, 4, 52 + cy, 20);
                }
                cy += INTERVAL;
            }

            //text
            g.SetColor(222, 222, 222);
            g.FillRect(151, 42, 2, 107);
            g.SetColor( AppData.COLOR_FONT_BLUE );
            g.DrawString(menu, w / 2, 155, 2);

            // Without CheckQuality the popup is drawn over an undimmed list.
            if (apdat_.CheckQuality()) {
                //処理中は背景を暗くする
                if (processStep_ == 1 || processStep_ == 2 || processStep_ == 3) {
                    // Half-transparent black covers the whole window, then the render mode is
                    // reset so the popup draws normally.
                    g.SetRenderMode(1, 128, 127);
                    g.SetColor(0, 0, 0);
                    g.FillRect(0, 0, w, h);
                    g.SetRenderMode();
                }
            }

            if (processStep_ == 1) {
                //調査員の体とコマンド表示
                Object[] obj = (Object[])ary1_.ElementAt(select_);
                // The cast requires select_ to point at a kind-2 row when step 1 is drawn.
                Survival s = (Survival)obj[1];
                Vector ary = s.GetLvupPoint();
                // One row per cost entry, or a single row for the max-level message when the cost
                // list is null.
                int pointH = 0;
                if (ary != null) {
                    pointH = ary.Size() * INTERVAL;
                }else {
                    pointH = INTERVAL;
                }
                int addH = s.IsNotLife() ? - INTERVAL : 0;
                int menuW = 142;
                // Height is 75 + pointH + addH; two cost entries with durability give 75 + 34 =
                // 109, or 92 without durability.
                int menuH = 17 + 17 + 4 + 17 + 20 + pointH + addH;
                // SetOrigin centers the popup, so every coordinate after this is popup-relative.
                g.SetOrigin((SCREEN_WIDTH - menuW) / 2, (SCREEN_HEIGHT - menuH) / 2 + WINDOW_OFFSET_Y);
                apdat_.DrawMiniWindow(g, 0, 0, menuW, menuH);
                String n = s.name_ + " Lv " + (s.GetLv() + 1);
                g.SetColor( AppData.COLOR_FONT_BLACK );
                g.DrawString(n, menuW / 2, 4, 2);
                // The icon goes 20 px left of the centered title's left edge.
                int x = menuW / 2 - g.GetFont(null).StringWidth(n) / 2 - 20;
                s.DrawIcon(g, x, 2);
                // ys lifts the cost box by 17 when the durability row is left out.
                int ys = (s.IsNotLife() ? - INTERVAL : 0);
                if (!s.IsNotLife()){
                    g.SetColor( AppData.COLOR_FONT_BLUE );
                    g.DrawString("耐久度", 60, 22, 4);
                    g.SetColor( AppData.COLOR_FONT_BLACK );
                    g.DrawString("" + s.life_, 85, 23, 4);
                    apdat_.DrawMater(g, apdat_.resCom_, 47, 88, 26, s.GetLifeRatio());
                }
                apdat_.DrawBox(g, 9, 37 + ys, 127, 16 + pointH);
                if (ary != null) {
                    for (int i = 0; i < ary.Size(); ++i) {
                        // Each cost entry is {point type, amount}; element 0 picks both the icon
                        // frame and the Player.POINT that is checked.
                        int[] data = (int[])ary.ElementAt(i);
                        int index = 0;
                        int val = 1;
                        g.SetColor(181, 232, 205);
                        g.FillRect(17, 46 + i * 17 + ys, 16, 16);
                        apdat_.resCom_.DrawSeb(g, 17, 46 + i * 17 + ys, 44, data[index]);
                        int seb = 49;
                        // Number image 45 marks an amount the player cannot cover; 49 is used
                        // otherwise.
                        if (apdat_.player_.GetResearchPoint((Player.POINT)data[index]) < data[val]) {
                            seb = 45;
                        }
                        apdat_.DrawNumImage(g, seb, data[val], 50, 49 + i * 17 + ys, 2, 2);
                    }
                    g.SetColor( AppData.COLOR_FONT_GRAY );
                    // The label is centered beside the cost rows: two rows put it at 48 + 8 + ys.
                    g.DrawString("消費", 82, 48 + (pointH - INTERVAL)/ 2 + ys);
                }else {
                    g.SetColor( AppData.COLOR_FONT_BLUE );
                    g.DrawString("ﾚﾍﾞﾙは最大です", 66, 48 + ys, 2);
                }

                g.SetColor( AppData.COLOR_FONT_BLACK );
                // With no cost list the command becomes a plain return instead of the level-up
                // command.
                DrawCommand(g, ary == null ? "もどる" : "ﾚﾍﾞﾙｱｯﾌﾟ", menuW / 2, menuH - 18, 2, true, true, Click());
            } else if (processStep_ == 2) {
                //工具作成
                Object[] obj = (Object[])ary1_.ElementAt(select_);
                // Step 2 requires the selected row to be a Consumables.
                Consumables s = (Consumables)obj[1];
                Vector ary = s.GetCreatePoint();
                int pointH = 0;
                if (ary != null) {
                    pointH = ary.Size() * INTERVAL;
                }else {
                    pointH = INTERVAL;
                }
                int menuW = 146;
                // Height is 83 + pointH, and ys is fixed at -16 since there is no durability row.
                int menuH = 17 + 17 + 4 + 17 + 20 + pointH + 8;
                g.SetOrigin((SCREEN_WIDTH - menuW) / 2, (SCREEN_HEIGHT - menuH) / 2 + WINDOW_OFFSET_Y);
                apdat_.DrawMiniWindow(g, 0, 0, menuW, menuH);

                g.SetColor( AppData.COLOR_FONT_BLACK );
                g.DrawString(s.name_, menuW / 2, 4, 2);
                int x = menuW / 2 - g.GetFont(null).StringWidth(s.name_) / 2 - 20;
                s.DrawIcon(g, x, 2);
                int ys = -16;
                apdat_.DrawBox(g, 9, 37 + ys, 131, 16 + pointH);
                bool enoughMaterial = true;
                if (ary != null) {
                    for (int i = 0; i < ary.Size(); ++i) {
                        int[] data = (int[])ary.ElementAt(i);
                        int index = 0;
                        int val = 1;
                        g.SetColor(181, 232, 205);
                        g.FillRect(17, 46 + i * 17 + ys, 16, 16);
                        apdat_.resCom_.DrawSeb(g, 17, 46 + i * 17 + ys, 44, data[index]);
                        int seb = 49;
                        // The need is scaled by createNum_, so an amount of 3 with createNum_ 4
                        // needs 12; any short entry also turns the quantity red.
                        if (apdat_.player_.GetResearchPoint((Player.POINT)data[index]) < data[val] * createNum_) {
                            enoughMaterial = false;
                            seb = 45;
                        }
                        apdat_.DrawNumImage(g, seb, data[val] * createNum_, 50, 49 + i * 17 + ys, 2, 2);
                    }
                    g.SetColor( AppData.COLOR_FONT_GRAY );
                    g.DrawString("消費", 82, 48 + (pointH - INTERVAL)/ 2 + ys);
                }

                // subH is the quantity row just below the cost box.
                int subH = 37 + ys + 16 + pointH + 2 + 2;
                // value2_ 0 means the quantity row has focus: it is highlighted and gets two 24 px
                // touch areas, ids 0x10 and 0x12, with 240 px outward margins; otherwise tapping
                // the row sends Drug(0xD0000).
                if (value2_ == 0) {
                    g.SetColor( AppData.COLOR_COMMAND_BG );
                    g.FillRect(11 + 4 + 4 + 4 + 2 + 1, subH, 95, 15);
                    int cx = 9 - 2;
                    int touchY = subH + 4 - 8;
                    int margin = 20;
                    GameView.AddTouch(g, 21, cx, touchY, 24, 24, 0x10, TouchOption.Create().Margin( 240, 10, margin, margin ));
                    GameView.AddTouch(g, 20, cx + 109, touchY, 24, 24, 0x12, TouchOption.Create().Margin( 10, 240, margin, margin ));
                } else {
                    AddTouch(g, 11 + 4, subH, 115, 17 - 2, Drug(0xD0000));
                }
                //値段表示
                g.SetColor( AppData.COLOR_FONT_BLACK );
                apdat_.DrawNumImage(g, enoughMaterial ? 49 : 45, createNum_, menuW/2 - 16, subH + 2, 0, 2);
                g.DrawString("個", menuW / 2 + 16, subH + 2, 2);

                // The create command is active and highlighted only while value2_ is 1.
                DrawCommand(g, "作成する", menuW / 2, menuH - 18, 2, value2_ == 1, value2_ == 1, Drug(0xD0001));
            } else if (processStep_ == 3) {
                Object[] goods = (Object[])ary1_.ElementAt(select_);
                int index = ((JInteger)goods[0]).IntValue();

                // Step 3 requires the selected row to be an Equip with compItem_.
                Equip comp = (Equip)goods[1];

                int menuW = 142;
                // Height is 94 + 17 per material; two materials give 128.
                int menuH = 17 + 17 + 4 + 17 + comp.compItem_.Length * INTERVAL + 4 + 33 + 2;
                g.SetOrigin((SCREEN_WIDTH - menuW) / 2, (SCREEN_HEIGHT - menuH) / 2 + WINDOW_OFFSET_Y);
                apdat_.DrawMiniWindow(g, 0, 0, menuW, menuH);
                // The name turns red when none of this equipment is held.
                g.SetColor( comp.GetNum() <= 0 ? Graphics.GetColorOfRGB( 255, 0, 0 ) : AppData.COLOR_FONT_BLACK );
                g.DrawString(comp.name_, menuW / 2, 4, 2);
                int x = menuW / 2 - g.GetFont(null).StringWidth(comp.name_) / 2 - 20;
                comp.DrawIcon(g, x, 2);
                g.SetColor( AppData.COLOR_FONT_BLACK );
                g.DrawString("+", menuW / 2, 4 + INTERVAL, 2);

                // Material rows start one INTERVAL lower to leave room for the "+" line.
                int clientOffsetY = INTERVAL;

                //素材表示   materials
                bool isAllItemOk = true;
                for (int i = 0; i < comp.compItem_.Length; ++i) {
                    // Entries are {0, equip index, count} or {1, wood amount}; other kinds are
                    // skipped.
                    int[] item = comp.compItem_[i];
                    if (item[0] == 0) {//装備
                        Equip t = apdat_.equipList_[item[1]];
                        //アイコン
                        t.DrawIcon(g, 12, 19 + i * INTERVAL + clientOffsetY);
                        //名前
                        bool isOk = item[2] <= t.GetNum();
                        if (!isOk) {
                            isAllItemOk = false;
                        }
                        g.SetColor( isOk ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB( 255, 0, 0 ) );
                        g.DrawString(t.name_, 33, 21 + i * INTERVAL + clientOffsetY);
                        apdat_.resCom_.DrawSeb(g, 102, 23 + i * INTERVAL + clientOffsetY, isOk ? 49 : 45, 13);
                        apdat_.DrawNumImage(g, isOk ? 49 : 45, item[2], 113, 22 + i * INTERVAL + clientOffsetY);
                    } else if (item[0] == 1) {
                        //アイコン
                        apdat_.resCom_.DrawSeb(g, 12, 19 + i * INTERVAL + clientOffsetY, 44, 1);
                        //名前
                        bool isOk = item[1] <= apdat_.player_.GetResearchPoint(Player.POINT.WOOD);
                        if (!isOk) {
                            isAllItemOk = false;
                        }
                        g.SetColor( isOk ? AppData.COLOR_FONT_BLACK : Graphics.GetColorOfRGB( 255, 0, 0 ) );
                        g.DrawString(Player.GetPointName(Player.POINT.WOOD), 33, 21 + i * INTERVAL + clientOffsetY);
                        apdat_.resCom_.DrawSeb(g, 102, 23 + i * INTERVAL + clientOffsetY, isOk ? 49 : 45, 13);
                        apdat_.DrawNumImage(g, isOk ? 49 : 45, item[1], 113, 22 + i * INTERVAL + clientOffsetY);
                    }
                }
                // The result box sits one row below the last material.
                clientOffsetY = 21 + comp.compItem_.Length * INTERVAL + 17;

                apdat_.DrawBox(g, 9, clientOffsetY, 127, 33);
                String text = "？？？？？を作る";
                // The result's name is shown only when compOk_ is 0 and compResult_ is not -1;
                // otherwise the placeholder stays.
                if (comp.compOk_ == 0 && comp.compResult_ != -1) {
                    text = apdat_.equipList_[comp.compResult_].name_;
                }
                // The result row is highlighted only at value2_ 0, but its touch area is
                // registered either way.
                if (value2_ == 0) {
                    g.SetColor( AppData.COLOR_COMMAND_BG );
                    g.FillRect(16, clientOffsetY + 9, 113, 15);
                    apdat_.resCom_.DrawSeb(g, 131, clientOffsetY + 16 + 2, 5);
                }
                AddTouch(g, 11 + 5, clientOffsetY + 9, 113, 17 - 2, Drug(0xD0000));
                //追加素材の数を表示
                g.SetColor( isAllItemOk ? AppData.COLOR_FONT_BLUE : Graphics.GetColorOfRGB( 255, 0, 0 ) );
                g.DrawString(text, menuW / 2, clientOffsetY + 12 - 1, 2);

                //戻すコマンド
                g.SetColor( AppData.COLOR_FONT_BLACK );
                DrawCommand(g, "戻る", menuW / 2, menuH - 18, 2, value2_ == 1, value2_ == 1, Drug(0xD0001));
            }
        }
    }

    /// <summary>
    /// compEquip_ is what InitSurvivalLvUp and ProSurvivalLvUp read for strengthening and
    /// combining.
    /// </summary>
    public static SubForm CreateSmithEquip(Equip e) {
        SubForm f = new SubForm(TYPE_SMITH_EQUIP);
        f.compEquip_ = e;
        return f;
    }

    /// <summary>
    /// Builds the falling tokens as int[] {kind, y}, plus an equip index for equipment materials;
    /// negative y starts above view. It reads lvupSurvival_, createCons_, createNum_ or compEquip_
    /// depending on type_, and sets the fall speed and count.
    /// </summary>
    private void InitSurvivalLvUp() {
        SetEvent(2);
        ary1_ = new Vector();
        Vector v = null;
        int num = 1;
        // Types 32 and TYPE_SMITH_EQUIP leave v null and take their tokens from compEquip_ below.
        if (type_ == 32) {//ツール作成
        } else if (type_ == 24) {//サバイバルレベルアップ
            v = lvupSurvival_.GetLvupPoint();
        } else if (type_ == 26) {//サバイバル作成
            v = createCons_.GetCreatePoint();
            // Costs are multiplied by createNum_ only for type 26.
            num = createNum_;
        } else if (type_ == TYPE_SMITH_EQUIP){ //強化
        }

        int y = 0;

        if (type_ == TYPE_SMITH_EQUIP) {//強化
            int interval = 24;
            // One kind-1 token per unit of strengthen cost, 24 px apart; the assignment runs
            // before the store, so a cost of 3 gives y -24, -48 and -72.
            int total = compEquip_.GetStrengthenCost();
            for (int i = 0; i < total; ++i) {
                ary1_.AddElement(new int[] { 1, y = y - interval });
            }
        }else if (type_ == 24 || type_ == 26) {//サバイバル
            // v has to be non-null here, since both types 24 and 26 read it.
            for (int i = 0; i < v.Size(); ++i) {
                int[] data = (int[])v.ElementAt(i);
                int total = 0;
                int value = data[1] * num;
                // Costs below 5 show one token per point. Larger costs show 5 tokens plus one per
                // 100 and one per remaining 10. For example, a value of 250 would give
                // 5 + 2 + 5 = 12 tokens.
                if (data[1] < 5) {
                    total = value;
                }else {
                    total = 5;
                    total += value / 100;
                    total += value % 100 / 10;
                }
                // Survival tokens are 12 px apart, the first at y 0.
                for (int j = 0; j < total; ++j) {
                    ary1_.AddElement(new int[] { data[0], y });
                    y -= 12;
                }
            }
        }else{//合成
            // This branch covers type 32 and every other type not matched above.
            int interval = 24;
            for (int i = 0; i < compEquip_.compItem_.Length; ++i) {
                int[] item = compEquip_.compItem_[i];
                if (item[0] == 0) {//装備
                    for (int j = 0; j < item[2]; ++j) {
                        // One token per required piece, carrying the equip index as a third
                        // element.
                        ary1_.AddElement(new int[] { 0, y = y - interval, item[1] });
                    }
                } else if (item[0] == 1) {//木材
                    for (int j = 0; j < item[1]; ++j) {
                        ary1_.AddElement(new int[] { 1, y = y - interval });
                    }
                }
            }
        }
        // Speed is 3 plus one per 20 tokens, capped at 12: 45 tokens give 5, and 180 or more give
        // 12.
        value1_ = 3;
        value1_ += ary1_.Size() / 20;
        if (12 < value1_) {
            value1_ = 12;
        }
        // value2_ holds the starting token count.
        value2_ = ary1_.Size();
    }

    /// <summary>
    /// Per-frame update; it returns Pop()'s result when finishing and true otherwise.
    /// </summary>
    private bool ProSurvivalLvUp() {
        // The counter wraps before it can overflow.
        value4_ = (value4_ + 1) % int.MaxValue;
        // forceNext skips ahead in every step.
        bool forceNext = canvas_.CheckKeyPulse(0x100000);
        if ( processStep_ == 0 ) {
            if (forceNext) {
                // Clearing the tokens sends this frame into the else branch, so the step can end
                // at once.
                ary1_.RemoveAllElements();
            }
            if (0 < ary1_.Size()) {
                // While tokens fall the body animation keeps looping through GetNextLoopFrame.
                int[] loop = apdat_.player_.GetNextLoopFrame(type_ != TYPE_SMITH_EQUIP ? 33 : 34, frame_);
                frame_ = loop[0];
            } else {
                // Looking at frame_ + 1 lets step 1 start only when loop[1] is 0 or on a forced
                // press.
                int[] loop = apdat_.player_.GetNextLoopFrame(type_ != TYPE_SMITH_EQUIP ? 33 : 34, frame_ + 1);
                if (loop[1] == 0 || forceNext) {
                    // value2_ -6 makes step 1's counter start six frames before 0.
                    frame_ = 33;
                    value3_ = 0;
                    value2_ = -6;
                    processStep_ = 1;
                    return true;
                }
                loop = apdat_.player_.GetNextLoopFrame(type_ != TYPE_SMITH_EQUIP ? 33 : 34, frame_);
                frame_ = loop[0];
            }
            // The loop runs backwards so RemoveElementAt does not shift entries not yet visited.
            for (int i = ary1_.Size() - 1; 0 <= i; --i) {
                int[] pos = (int[])ary1_.ElementAt(i);
                // value1_ is the fall speed set in InitSurvivalLvUp (3 to 12). Tokens start at
                // negative y and are removed once they pass 62.
                pos[1] += value1_;
                if (62 < pos[1]) {
                    ary1_.RemoveElementAt(i);
                }
            }
        } else if (processStep_ == 1) {
            // value3_ stays 0 until CheckEffectHit reports a hit for the current value2_, then
            // climbs by one per frame and holds at 30.
            value2_++;
            if (value3_ == 0) {
                if (apdat_.CheckEffectHit(17, value2_)) {
                    value3_++;
                }
            } else {
                value3_++;
                if (30 < value3_) {
                    value3_ = 30;
                }
            }
            int max = apdat_.resBody_.seb[type_ != TYPE_SMITH_EQUIP ? 33 : 34].GetMaxFrame();
            frame_++;
            // frame_ is held on the sprite's last frame.
            if (max - 1 < frame_) {
                frame_ = max - 1;
            }
            // Step 2 needs both the last frame and value3_ at 30; a forced press sets both.
            if (frame_ == max - 1 && value3_ == 30  || forceNext) {
                frame_ = max - 1;
                value3_ = 30;
                value2_ = 0;
                processStep_ = 2;
            }
        } else if (processStep_ == 2) {
            value2_++;
            // Step 2 waits until value2_ passes 20, 21 frames from 0.
            if (20 < value2_ || forceNext) {
                frame_ = 0;
                value2_ = 20;
                processStep_ = 3;
            }
        } else if (processStep_ == 3) {
            SetSoftLabel(AppData.softLabels_[0], AppData.softLabels_[3], null, null);
            // frame_ loops over sprite 42's frames while waiting for input.
            frame_ = (frame_ + 1) % apdat_.resBody_.seb[42].GetMaxFrame();
            if (forceNext || apdat_.IsPushSoftLabel(3)) {
                if (type_ == 32) {//アイテム作成
                    for (int i = 0; i < compEquip_.compItem_.Length; ++i) {
                        int[] item = compEquip_.compItem_[i];
                        if (item[0] == 0) {//装備
                            // Each equipment material loses its count; wood is taken back as
                            // negative research points.
                            apdat_.equipList_[item[1]].Add(- item[2]);
                        } else if (item[0] == 1) {//木材
                            apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, - item[1], GET_COIN_TYPE.IN_GAME);
                        }
                    }
                    // One of the combined equipment is used up, then the result is granted if
                    // compResult_ is set.
                    compEquip_.Add(- 1);
                    compEquip_.compOk_ = 0;
                    if (compEquip_.compResult_ != -1) {
                        apdat_.equipList_[compEquip_.compResult_].Add(1);
                    }
                } else if (type_ == 24) {//サバイバルレベルアップ
                    // The cost is read before LvUp, so it is charged at the current level; a null
                    // list deducts nothing.
                    Vector v = lvupSurvival_.GetLvupPoint();
                    if (v != null) {
                        for (int i = 0; i < v.Size(); ++i) {
                            int[] data = (int[])v.ElementAt(i);
                            apdat_.player_.AddResearchPoint(1, (Player.POINT)data[0], - data[1], GET_COIN_TYPE.IN_GAME);
                        }
                    }
                    lvupSurvival_.LvUp();
                    //サバイバルレベルアップ時にイベントが起きる
                    if (lvupSurvival_.searchPlace_ == 14) {
                        apdat_.eventList_[526].ExeEvent(lvupSurvival_.GetSearchEffectValue() + "\t");
                    } else if (lvupSurvival_.searchPlace_ == 15) {
                        apdat_.eventList_[529].ExeEvent(lvupSurvival_.GetSearchEffectValue() + "\t");
                    } else if (lvupSurvival_.searchPlace_ == 8) {
                        apdat_.eventList_[532].ExeEvent(lvupSurvival_.GetSearchEffectValue() + "\t");
                    }
                } else if (type_ == 26) {//アイテム作成
                    // createNum_ items are added, then the scaled cost is deducted; 3 wood at
                    // createNum_ 4 takes 12.
                    createCons_.Add(createNum_);
                    Vector v = createCons_.GetCreatePoint();
                    if (v != null) {
                        for (int i = 0; i < v.Size(); ++i) {
                            int[] data = (int[])v.ElementAt(i);
                            apdat_.player_.AddResearchPoint(1, (Player.POINT)data[0], - (data[1] * createNum_), GET_COIN_TYPE.IN_GAME);
                        }
                    }
                } else if (type_ == TYPE_SMITH_EQUIP) {//強化
                    // The gold cost is read before strengthen_ is raised.
                    apdat_.player_.AddResearchPoint(1, Player.POINT.GOLD, - compEquip_.GetStrengthenCost(), GET_COIN_TYPE.IN_GAME);
                    compEquip_.strengthen_++;
                    //暗転開始
                    frame_ = 0;
                    // Strengthening moves to step 4 instead of returning Pop().
                    processStep_ = 4;
                    return true;
                }
                return Pop();
            }
        } else if (processStep_ == 4) {//強化後の暗幕処理
            // In step 4 frame_ only counts up; the step advances only on a forced press. The first
            // press at or below 20 sets frame_ to 20, and a later one runs event 192 and returns
            // Pop().
            frame_++;
            if (forceNext) {
                if (frame_ <= 20) {
                    frame_ = 20;
                    return true;
                }else{
                    apdat_.eventList_[192].ExeEvent();//暗幕が上がった状態で、このイベントを呼ぶ
                    return Pop();
                }
            }
        }
        return true;
    }
}
}
