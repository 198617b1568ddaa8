/*
 * Runs and draws a shop sub-screen with a three-entry menu for buying, selling and strengthening
 * equipment. ProItemShop is called once per frame and moves through processStep_ states: 0 runs
 * opening events, 1 is the menu, 2 is the buy or sell list, and 3 is the strengthen list. It
 * charges or credits the player as it goes. DrawItemShop renders whichever state is current from
 * the same shared fields (mode_, value2_, ary1_, select_, scrollValue_, text_, value3_), so it
 * must be kept in step with that state machine. GetShoppingList builds the list of kind/item pairs
 * both methods read, and SetShopBalloon sets the speech text and how long it lasts.
 * GetDialogExchangeMoney builds a medal-exchange offer when money is short, and the gold shop
 * entry hands control to a BillingForm.
 */
using game;
using main;
using data;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.surface;
using kairo.unity.ui;
using kairo.unity.util;
using java.lang;
using java.util;
using system.form;

namespace form
{
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// Per-frame update for the shop; it always returns true except where it returns Pop() or
        /// the result of pushing a form. It counts down the effect and balloon timers, then
        /// dispatches on processStep_. State changes take effect on the next call because each
        /// branch only sets processStep_.
        /// </summary>
        private bool ProItemShop()
        {
            // value3_ is the success-effect countdown. It returns early while the value was at
            // least 1 on entry, so an effect lasting N frames freezes all input for N calls. For
            // example, starting at 2 it goes 1 (return), 0 (return), then -1, which is clamped to
            // 0 and processing continues. The balloon timer below is also paused during this time.
            value3_--;
            if (value3_ < 0)
            {
                value3_ = 0;
            }
            else
            {
                return true;
            }
            // value1_ is the balloon lifetime set by SetShopBalloon. Once it falls below zero the
            // text is cleared, and DrawItemShop then shows the tab row instead of the balloon. A
            // lifetime of 40 keeps the text for 41 unblocked calls.
            value1_--;
            if (value1_ < 0)
            {
                value1_ = 0;
                text_ = null;
            }
            // frame_ wraps to 0 instead of overflowing. Drawing uses frame_ / 12 % 2 to wobble the
            // tab cursor.
            frame_ = (frame_ + 1) % int.MaxValue;
            // These are the kind codes shared with GetShoppingList: 0 is every kind, 1 equipment,
            // 2 consumables, 3 chips, and 4 is the number of tabs. mode1 doubles as the starting
            // tab, and mode2 to mode4 are compared with the kind stored in each list entry.
            int mode1 = 0;
            int mode2 = 1;
            int mode3 = 2;
            int mode4 = 3;
            int modeAll = 4;
            // On the first call it tries event 108 and, only if that returns false, event 107;
            // either way it moves to the menu. A single pass is guaranteed because processStep_
            // never returns to 0 in this method.
            if (processStep_ == 0)
            {
                if (!apdat_.eventList_[108].ExeEvent())
                {
                    apdat_.eventList_[107].ExeEvent();
                }
                processStep_ = 1;
            }
            else
            {
                if (processStep_ == 1)
                {
                    // The greeting is reset every frame while the menu is shown, so its 40-frame
                    // lifetime never runs out here. Confirming a choice overwrites it, and because
                    // processStep_ changes in the same call the new text is not overwritten on the
                    // next frame.
                    SetShopBalloon("いらっしゃい");
                    // The menu has three entries and wraps at both ends; adding maxMode keeps the
                    // operand non-negative. For example, stepping back from mode_ 0 gives (0 - 1 +
                    // 3) % 3 = 2.
                    int maxMode = 3;
                    if (canvas_.CheckKeyRepeat(131072))
                    {
                        mode_ = (mode_ - 1 + maxMode) % maxMode;
                    }
                    if (canvas_.CheckKeyRepeat(524288))
                    {
                        mode_ = (mode_ + 1 + maxMode) % maxMode;
                    }
                    // Confirming a menu entry sets the prompt balloon for that mode, then builds
                    // the list the next state works on.
                    if (canvas_.CheckKeyPulse(1048576))
                    {
                        string text = string.Empty;
                        if (mode_ == 0)
                        {
                            text = "何を買いますか?";
                        }
                        if (mode_ == 1)
                        {
                            text = "何を売ってくれますか?";
                        }
                        if (mode_ == 2)
                        {
                            text = "何を強化しますか?";
                        }
                        SetShopBalloon(text);
                        // Buy and sell start on the every-kind tab with the cursor at the top.
                        // Strengthen instead collects every equipment entry whose find_ is not 1,
                        // in equipList_ order, and moves to state 3. The list reuses ary1_, but
                        // here it holds bare Equip objects rather than kind/item pairs.
                        if (mode_ == 0 || mode_ == 1)
                        {
                            select_ = 0;
                            value2_ = mode1;
                            ary1_ = GetShoppingList(mode_, mode1);
                            processStep_ = 2;
                        }
                        else
                        {
                            select_ = 0;
                            scrollValue_ = 0;
                            ary1_ = new Vector();
                            for (int i = 0; i < apdat_.equipList_.Length; i++)
                            {
                                Equip equip = apdat_.equipList_[i];
                                if (equip.find_ == 1)
                                {
                                    continue;
                                }
                                ary1_.AddElement(equip);
                            }
                            processStep_ = 3;
                        }
                    }
                    else if (apdat_.IsPushSoftLabel(3))
                    {
                        // Leaving the shop through soft label 3 runs event 109, or event 110 if
                        // that returns false. It then sets new_ to 1 on every item whose
                        // newDelete_ is 0. Since drawing a list row sets newDelete_ to 0, this
                        // clears the new marker only for items that were actually drawn while the
                        // shop was open.
                        if (!apdat_.eventList_[109].ExeEvent())
                        {
                            apdat_.eventList_[110].ExeEvent();
                        }
                        for (int j = 0; j < apdat_.equipList_.Length; j++)
                        {
                            Equip equip2 = apdat_.equipList_[j];
                            if (equip2.newDelete_ == 0)
                            {
                                equip2.new_ = 1;
                            }
                        }
                        for (int k = 0; k < apdat_.consList_.Length; k++)
                        {
                            Consumables consumables = apdat_.consList_[k];
                            if (consumables.newDelete_ == 0)
                            {
                                consumables.new_ = 1;
                            }
                        }
                        for (int l = 0; l < apdat_.chipModel_.Length; l++)
                        {
                            ChipModel chipModel = apdat_.chipModel_[l];
                            // chipModel_ can hold null slots, which are skipped here and in
                            // GetShoppingList.
                            if (chipModel == null)
                            {
                                continue;
                            }
                            if (chipModel.newDelete_ == 0)
                            {
                                chipModel.new_ = 1;
                            }
                        }
                        // Returns whatever Pop reports, so the caller sees the result of closing
                        // this form rather than the usual true.
                        return Pop();
                    }
                }
                else
                {
                    if (processStep_ == 2)
                    {
                        // Two key codes cycle value2_ through the four tabs, wrapping at both
                        // ends, for example (3 + 1 + 4) % 4 = 0. A tab change drops the balloon,
                        // rebuilds the list for the new kind and moves the cursor and scroll back
                        // to the top.
                        int prevType = value2_;
                        if (canvas_.CheckKeyRepeat(65536))
                        {
                            value2_ = (value2_ - 1 + modeAll) % modeAll;
                        }
                        if (canvas_.CheckKeyRepeat(262144))
                        {
                            value2_ = (value2_ + 1 + modeAll) % modeAll;
                        }
                        if (prevType != value2_)
                        {
                            SetShopBalloon(null);
                            ary1_ = GetShoppingList(mode_, value2_);
                            select_ = 0;
                            scrollValue_ = 0;
                        }
                        // ScrollControl moves select_ and scrollValue_ over a window of six
                        // visible rows and is skipped for an empty list.
                        if (0 < ary1_.Size())
                        {
                            ScrollControl(ary1_.Size(), 6);
                        }
                        // The size and index checks stop an empty or shortened list from reaching
                        // ElementAt; in that case the confirm key does nothing.
                        if (canvas_.CheckKeyPulse(1048576) && 0 < ary1_.Size() && select_ < ary1_.Size())
                        {
                            // Each entry is an object[] whose first element is a JInteger kind
                            // code and whose second is the item, as built by GetShoppingList.
                            object[] entry = (object[])ary1_.ElementAt(select_);
                            int kind = ((JInteger)entry[0]).IntValue();
                            formMan_.DrawAllForms();
                            if (mode_ == 0)
                            {
                                // bought stays false when any check refuses the purchase. Most
                                // refusals return straight away, so the sound and effect below run
                                // only after a charge has been made.
                                bool bought = false;
                                if (kind == mode2)
                                {
                                    Equip equip3 = (Equip)entry[1];
                                    // Holding 99 or more refuses the purchase, so the count can
                                    // reach at most 99 through this shop.
                                    if (99 < equip3.GetNum() + 1)
                                    {
                                        SetShopBalloon("これ以上持てません");
                                        return true;
                                    }
                                    // price_ is a pair: element 0 picks the currency (0 for money,
                                    // 1 for GOLD points) and element 1 is the amount. Any other
                                    // currency code leaves bought false and nothing is charged.
                                    if (equip3.price_[0] == 0)
                                    {
                                        if (apdat_.player_.GetMoney() < equip3.price_[1])
                                        {
                                            SetShopBalloon("お金がたりません");
                                            // The exchange dialog is given only the shortfall. For
                                            // example, a price of 500 with 320 held asks for 180.
                                            // If GetDialogExchangeMoney returns null because too
                                            // many medals would be needed, only the balloon is
                                            // shown.
                                            dialogExchangeMoney_ = GetDialogExchangeMoney(equip3.price_[1] - apdat_.player_.GetMoney(), Player.POINT.GOLD);
                                            if (dialogExchangeMoney_ != null)
                                            {
                                                base.Push(dialogExchangeMoney_);
                                            }
                                            return true;
                                        }
                                        bought = true;
                                        apdat_.player_.AddMoney(2, -equip3.price_[1]);
                                        equip3.Add(1);
                                        SetShopBalloon("ありがとうございます");
                                    }
                                    else if (equip3.price_[0] == 1)
                                    {
                                        // GOLD-point purchases offer no exchange dialog; the
                                        // balloon just names the point type that is lacking.
                                        if (apdat_.player_.GetResearchPoint(Player.POINT.GOLD) < equip3.price_[1])
                                        {
                                            SetShopBalloon(Language.LT("<0>がたりません", Player.GetPointName(Player.POINT.GOLD)));
                                            return true;
                                        }
                                        bought = true;
                                        apdat_.player_.AddResearchPoint(1, Player.POINT.GOLD, -equip3.price_[1], GET_COIN_TYPE.IN_GAME);
                                        equip3.Add(1);
                                        SetShopBalloon("ありがとうございます");
                                    }
                                }
                                else
                                {
                                    if (kind == mode3)
                                    {
                                        Consumables consumables2 = (Consumables)entry[1];
                                        if (99 < consumables2.GetNum() + 1)
                                        {
                                            SetShopBalloon("これ以上持てません");
                                            return true;
                                        }
                                        if (apdat_.player_.GetMoney() < consumables2.price_)
                                        {
                                            SetShopBalloon("お金がたりません");
                                            dialogExchangeMoney_ = GetDialogExchangeMoney(consumables2.price_ - apdat_.player_.GetMoney(), Player.POINT.GOLD);
                                            if (dialogExchangeMoney_ != null)
                                            {
                                                base.Push(dialogExchangeMoney_);
                                            }
                                            return true;
                                        }
                                        bought = true;
                                        apdat_.player_.AddMoney(2, -consumables2.price_);
                                        consumables2.Add(1);
                                        SetShopBalloon("ありがとうございます");
                                    }
                                    else
                                    {
                                        if (kind == mode4)
                                        {
                                            // Chip purchases are checked only against money; this
                                            // branch has no holding-limit check.
                                            ChipModel chipModel2 = (ChipModel)entry[1];
                                            if (apdat_.player_.GetMoney() < chipModel2.shopBuyPrice_)
                                            {
                                                SetShopBalloon("お金がたりません");
                                                dialogExchangeMoney_ = GetDialogExchangeMoney(chipModel2.shopBuyPrice_ - apdat_.player_.GetMoney(), Player.POINT.GOLD);
                                                if (dialogExchangeMoney_ != null)
                                                {
                                                    base.Push(dialogExchangeMoney_);
                                                }
                                                return true;
                                            }
                                            bought = true;
                                            apdat_.player_.AddMoney(2, -chipModel2.shopBuyPrice_);
                                            // For a chip whose find_ is 1, a find-chip form with
                                            // its message and id is pushed before the count is
                                            // increased.
                                            if (chipModel2.find_ == 1)
                                            {
                                                base.Push(CreateFindChip(chipModel2.findEvMsg_, chipModel2.id_));
                                            }
                                            chipModel2.Add(1);
                                            SetShopBalloon("ありがとうございます");
                                        }
                                    }
                                }
                                // A successful purchase plays sound 15 and sets value3_ to the
                                // length of effect 19. That both blocks input at the top of this
                                // method and drives the effect drawn on the selected row.
                                if (bought)
                                {
                                    apdat_.PlaySe(15);
                                    value3_ = apdat_.GetEffectMaxFrame(19);
                                }
                            }
                            else
                            {
                                // Sell branch: each kind first needs at least one held, and point
                                // payouts are refused if they would push the total past its
                                // maximum.
                                if (kind == mode2)
                                {
                                    Equip equip4 = (Equip)entry[1];
                                    if (equip4.GetNum() <= 0)
                                    {
                                        SetShopBalloon("もっていないようですね");
                                        return true;
                                    }
                                    // GetSalePrice uses the same currency/amount pair layout as
                                    // price_.
                                    int[] salePrice = equip4.GetSalePrice();
                                    // Selling is refused only when a GOLD payout would exceed the
                                    // cap. For example, with a max of 100, 95 held and a payout of
                                    // 10, 105 > 100 and the sale is refused. Money payouts have no
                                    // cap check here.
                                    if (salePrice[0] == 1 && apdat_.player_.GetResearchPointMax(Player.POINT.GOLD) < apdat_.player_.GetResearchPoint(Player.POINT.GOLD) + salePrice[1])
                                    {
                                        SetShopBalloon(Language.LT("<0>の最大を超えますよ", Player.GetPointName(Player.POINT.GOLD)));
                                        return true;
                                    }
                                    // The item is removed and the effect started before the payout
                                    // is credited.
                                    equip4.Add(-1);
                                    value3_ = apdat_.GetEffectMaxFrame(19);
                                    if (salePrice[0] == 0)
                                    {
                                        apdat_.player_.AddMoney(2, salePrice[1]);
                                    }
                                    else
                                    {
                                        if (salePrice[0] == 1)
                                        {
                                            apdat_.player_.AddResearchPoint(1, Player.POINT.GOLD, salePrice[1], GET_COIN_TYPE.IN_GAME);
                                        }
                                    }
                                }
                                else
                                {
                                    if (kind == mode3)
                                    {
                                        // Consumables always sell for money.
                                        Consumables consumables3 = (Consumables)entry[1];
                                        if (consumables3.GetNum() <= 0)
                                        {
                                            SetShopBalloon("もっていないようですね");
                                            return true;
                                        }
                                        consumables3.Add(-1);
                                        value3_ = apdat_.GetEffectMaxFrame(19);
                                        apdat_.player_.AddMoney(2, consumables3.GetSalePrice());
                                    }
                                    else
                                    {
                                        if (kind == mode4)
                                        {
                                            // Chips sell for WOOD points rather than money, with
                                            // the same cap check as GOLD equipment sales.
                                            ChipModel chipModel3 = (ChipModel)entry[1];
                                            if (chipModel3.num_ <= 0)
                                            {
                                                SetShopBalloon("もっていないようですね");
                                                return true;
                                            }
                                            if (apdat_.player_.GetResearchPointMax(Player.POINT.WOOD) < apdat_.player_.GetResearchPoint(Player.POINT.WOOD) + chipModel3.shopSalePrice_)
                                            {
                                                SetShopBalloon(Player.GetPointName(Player.POINT.WOOD) + "の最大を超えますよ");
                                                return true;
                                            }
                                            chipModel3.Add(-1);
                                            value3_ = apdat_.GetEffectMaxFrame(19);
                                            apdat_.player_.AddResearchPoint(1, Player.POINT.WOOD, chipModel3.shopSalePrice_, GET_COIN_TYPE.IN_GAME);
                                        }
                                    }
                                }
                                // This sound and thanks balloon follow the sale branch; refused
                                // sales have already returned above.
                                apdat_.PlaySe(8);
                                SetShopBalloon("ありがとうございます");
                            }
                        }
                        else
                        {
                            // Backing out of the list drops it and resets the cursor so the menu
                            // starts clean; the mode_ choice is kept.
                            if (apdat_.IsPushSoftLabel(3))
                            {
                                ary1_ = null;
                                select_ = 0;
                                scrollValue_ = 0;
                                processStep_ = 1;
                            }
                        }
                    }
                    else
                    {
                        if (processStep_ == 3)
                        {
                            // dialog_ holds only the strengthen confirmation created below. It is
                            // cleared as soon as it is read, so its answer is acted on once. A
                            // result of 0 pushes the smith form for the equipment under the
                            // cursor.
                            if (dialog_ != null)
                            {
                                int result = dialog_.result_;
                                dialog_ = null;
                                if (result == 0)
                                {
                                    Equip equip5 = (Equip)ary1_.ElementAt(select_);
                                    return base.Push(CreateSmithEquip(equip5));
                                }
                            }
                            // The same six-row scrolling as the shop list is used, but over bare
                            // Equip entries.
                            if (0 < ary1_.Size())
                            {
                                ScrollControl(ary1_.Size(), 6);
                            }
                            if (canvas_.CheckKeyPulse(1048576))
                            {
                                // With an empty list, or a cursor past the end, the confirm key is
                                // consumed and nothing else happens.
                                if (ary1_.Size() <= select_)
                                {
                                    return true;
                                }
                                Equip equip6 = (Equip)ary1_.ElementAt(select_);
                                // If the item cannot be strengthened further, a message dialog is
                                // pushed instead.
                                if (!equip6.IsStrengthen())
                                {
                                    return base.Push(MakeDialog("これ以上強化できません"));
                                }
                                // If the cost fits within the GOLD points held, a yes/no dialog is
                                // opened and remembered in dialog_. Otherwise a point-check dialog
                                // is pushed without being stored. For example, a cost of 30 with
                                // 25 held takes the point-check path.
                                if (equip6.GetStrengthenCost() <= apdat_.player_.GetResearchPoint(Player.POINT.GOLD))
                                {
                                    // The three tab-separated arguments fill <0>, <1> and <2> of
                                    // the template: the point name, the cost and the equipment
                                    // name.
                                    dialog_ = MakeDialog(Language.LT("<0><1>個を使い\n<2>を強化しますか", Player.GetPointName(Player.POINT.GOLD) + "\t" + equip6.GetStrengthenCost() + "\t" + equip6.name_), BUTTONSTR_HAI_IIE);
                                    return base.Push(dialog_);
                                }
                                return base.Push(CreatePointCheckDialog(Player.POINT.GOLD));
                            }
                            else
                            {
                                if (apdat_.IsPushSoftLabel(3))
                                {
                                    ary1_ = null;
                                    select_ = 0;
                                    scrollValue_ = 0;
                                    processStep_ = 1;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a dialog offering to turn medals into the missing money or points, and records
        /// the request in needPointType_, needMoney_ and needCoin_ on this form. The coin count is
        /// the need divided by the per-coin rate (MONEY_BY_ONE_COIN for GOLD, 3 for any other
        /// type), plus one. For example, a need of 10 at rate 3 gives 3 + 1 = 4, and an exact need
        /// of 9 also gives 4. It returns null when the count is over EXCHANGE_COIN_UPPER_LIMIT, and
        /// callers check for that before pushing.
        /// </summary>
        public SubForm GetDialogExchangeMoney(long needMoney, Player.POINT needPointType)
        {
            needPointType_ = needPointType;
            needMoney_ = needMoney;
            needCoin_ = (int)(needMoney_ / (needPointType_ == Player.POINT.GOLD ? MONEY_BY_ONE_COIN : 3)) + 1;
            if (needCoin_ > EXCHANGE_COIN_UPPER_LIMIT)
            {
                return null;
            }
            // The medal count and the localised point name are joined with a tab to fill <0> and
            // <1>. The dialog is tagged with dialogId_ 99.
            SubForm subForm = MakeDialog(MyFormBase.LT("メダル<0>枚を<1>に変えますか", string.Concat(needCoin_, "\t", MyFormBase.LT(POINT_NAMES[needPointType]))), BUTTONSTR_HAI_IIE);
            subForm.dialogId_ = 99;
            return subForm;
        }

        /// <summary>
        /// Draws the shop for the current processStep_. States 0 to 2 share the list window, with
        /// the menu overlaid in state 1, and state 3 has its own strengthen layout. It also
        /// registers touch regions whose codes carry the tab, row or menu index in their low bits,
        /// and it sets newDelete_ on each drawn item.
        /// </summary>
        private void DrawItemShop(Graphics g)
        {
            if (processStep_ != 3)
            {
                int boxW = 223;
                int boxH = 174;
                apdat_.DrawWindow(g, boxW, boxH, WINDOW_OFFSET_Y, "パンプキン商会", true);
                // A live balloon replaces the tab row. Because the menu refreshes the greeting
                // every frame, the tabs are seen only in the list state once the balloon expires
                // or is cleared.
                if (text_ != null)
                {
                    apdat_.resGame_.DrawSeb(g, 26f, 40f, 43);
                    apdat_.resCom_.DrawSeb(g, 36f, 21f, 70);
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    g.DrawString(text_, (float)(boxW / 2), 24f, 2);
                }
                else
                {
                    string[] tabNames = new string[]{"すべて","そうび","消耗品","チップ"};
                    if (Language.English())
                    {
                        g.PushFont(10);
                    }
                    // Four tabs, each 53 pixels wide, start at x = 6 + i * 53. The selected tab
                    // uses sprite frame 1 and dark text. The first tab passes 40 as its first
                    // margin argument and the last tab as its second, widening the touch area at
                    // the outer ends.
                    for (int i = 0; i < 4; i++)
                    {
                        int tabW = 53;
                        apdat_.resCom_.DrawSeb(g, (float)(6 + i * 53), 22f, 2, (value2_ == i) ? 1 : 0);
                        g.SetColor((value2_ == i) ? Graphics.GetColorOfRGB(97, 92, 55) : Graphics.GetColorOfRGB(221, 198, 33));
                        g.DrawString(tabNames[i], (float)(6 + i * 53 + tabW / 2), 26f, 2);
                        int left = (i == 0) ? 40 : 0;
                        int right = (i == 4 - 1) ? 40 : 0;
                        surface.GameView.AddTouch(g, 24, 6 + i * 53, 22, apdat_.resCom_.seb[2], 0, 1441792|i, TouchOption.Create().Margin(left, right, 40, 0));
                    }
                    if (Language.English())
                    {
                        g.PopFont();
                    }
                    int cursorTabW = 53;
                    // Cursor sprites on either side of the selected tab move one pixel apart and
                    // back every 12 frames: frame_ 0 to 11 gives an offset of 0, and 12 to 23
                    // gives 1.
                    apdat_.resCom_.DrawSeb(g, (float)(6 + value2_ * cursorTabW - 1 - frame_ / 12 % 2), 31f, 27, 0);
                    apdat_.resCom_.DrawSeb(g, (float)(6 + value2_ * cursorTabW + 52 + frame_ / 12 % 2), 31f, 27, 1);
                }
                apdat_.DrawBox(g, 9, 41, 204, 109);
                // ary1_ is null after backing out to the menu, and then only the empty box is
                // drawn.
                if (ary1_ != null)
                {
                    DrawScroll(g, 215, 41, 109, ary1_.Size(), 6);
                    string explain = string.Empty;
                    int kindEquip = 1;
                    int kindCons = 2;
                    int kindChip = 3;
                    int rowY = -3;
                    int rowH = 17;
                    // Only the six rows starting at scrollValue_ are drawn, 17 pixels apart. rowY
                    // starts at -3, so the first row's highlight is at y 45.
                    for (int j = scrollValue_; j < scrollValue_ + 6; j++)
                    {
                        if (j >= ary1_.Size())
                        {
                            break;
                        }
                        object[] entry = (object[])ary1_.ElementAt(j);
                        int kind = ((JInteger)entry[0]).IntValue();
                        if (j == select_)
                        {
                            g.SetColor(AppData.COLOR_COMMAND_BG);
                            g.FillRect(13f, (float)(48 + rowY), 197f, 15f);
                            if (processStep_ == 0 && apdat_.IsTopForm(this))
                            {
                                apdat_.resCom_.DrawSeb(g, 213f, (float)(55 + rowY), 5);
                            }
                        }
                        // Each visible row gets a touch region whose code carries the row index j,
                        // matching the index select_ uses.
                        surface.GameView.AddTouch(g, 11, 13, 48 + rowY, 197, 15, 131072|j, TouchOption.Create(16));
                        if (kind == kindEquip)
                        {
                            Equip equip = (Equip)entry[1];
                            if (j == select_)
                            {
                                explain = equip.GetExplain();
                            }
                            // Setting newDelete_ to 0 marks the item as seen. GetShoppingList
                            // resets it to 1 for every scanned item, and leaving the shop clears
                            // the new marker for the ones still at 0.
                            equip.newDelete_ = 0;
                            equip.DrawIcon(g, 14, 48 + rowY);
                            int colorId = 49;
                            int color = AppData.COLOR_FONT_BLACK;
                            int[] sale = null;
                            // In buy mode the price is drawn in red when the player cannot afford
                            // it in its currency. In sell mode the sale price is shown with no
                            // affordability colouring.
                            if (mode_ == 0)
                            {
                                sale = equip.price_;
                                if (sale[0] == 0)
                                {
                                    if (apdat_.player_.GetMoney() < sale[1])
                                    {
                                        colorId = 45;
                                        color = Graphics.GetColorOfRGB(255, 0, 0);
                                    }
                                }
                                else
                                {
                                    if (sale[0] == 1)
                                    {
                                        if (apdat_.player_.GetResearchPoint(Player.POINT.GOLD) < sale[1])
                                        {
                                            colorId = 45;
                                            color = Graphics.GetColorOfRGB(255, 0, 0);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                sale = equip.GetSalePrice();
                            }
                            g.SetColor(color);
                            if (Language.English())
                            {
                                g.PushFont(10);
                            }
                            g.DrawString(equip.name_, 32f, (float)(50 + rowY));
                            if (Language.English())
                            {
                                g.PopFont();
                            }
                            if (equip.new_ == 0)
                            {
                                apdat_.resCom_.DrawSeb(g, 2f, (float)(51 + rowY), 20);
                            }
                            apdat_.resCom_.DrawSeb(g, (float)(Language.English() ? 116 : 105), (float)(56 + rowY), 30, 1);
                            // The slot count is drawn only when it is above 1; the sprite before
                            // it is drawn regardless.
                            if (1 < equip.GetSlotNum())
                            {
                                apdat_.DrawNumImage(g, 57, (long)equip.GetSlotNum(), Language.English() ? 119 : 108, 55 + rowY);
                            }
                            // Money prices are right-aligned at x 176 with a sprite after them.
                            // GOLD prices draw the point icon (frame 2) and a number at x 168. The
                            // held count always goes at x 200.
                            if (sale[0] == 0)
                            {
                                apdat_.DrawNumImage(g, colorId, (long)sale[1], 176, 51 + rowY, 0, 4);
                                apdat_.resCom_.DrawSeb(g, 177f, (float)(51 + rowY), colorId, 17);
                            }
                            else
                            {
                                if (sale[0] == 1)
                                {
                                    apdat_.resCom_.DrawSeb(g, 136f, (float)(51 + rowY - 3), 44, 2);
                                    apdat_.DrawNumImage(g, colorId, (long)sale[1], 168, 51 + rowY, 0, 2);
                                }
                            }
                            apdat_.DrawNumImage(g, 49, (long)equip.GetNum(), 200, 51 + rowY, 0, 2);
                        }
                        else
                        {
                            if (kind == kindCons)
                            {
                                Consumables consumables = (Consumables)entry[1];
                                if (j == select_)
                                {
                                    explain = consumables.explain_;
                                }
                                consumables.newDelete_ = 0;
                                consumables.DrawIcon(g, 14, 48 + rowY);
                                int colorId = 49;
                                int color = AppData.COLOR_FONT_BLACK;
                                int price = 0;
                                if (mode_ == 0)
                                {
                                    price = consumables.price_;
                                    if (apdat_.player_.GetMoney() < consumables.price_)
                                    {
                                        colorId = 45;
                                        color = Graphics.GetColorOfRGB(255, 0, 0);
                                    }
                                }
                                else
                                {
                                    price = consumables.GetSalePrice();
                                }
                                g.SetColor(color);
                                if (Language.English())
                                {
                                    g.PushFont(10);
                                }
                                g.DrawString(consumables.name_, 35f, (float)(50 + rowY));
                                if (Language.English())
                                {
                                    g.PopFont();
                                }
                                if (consumables.new_ == 0)
                                {
                                    apdat_.resCom_.DrawSeb(g, 2f, (float)(51 + rowY), 20);
                                }
                                apdat_.DrawNumImage(g, colorId, (long)price, 176, 51 + rowY, 0, 4);
                                apdat_.resCom_.DrawSeb(g, 177f, (float)(51 + rowY), colorId, 17);
                                apdat_.DrawNumImage(g, 49, (long)consumables.GetNum(), 200, 51 + rowY, 0, 2);
                            }
                            else
                            {
                                if (kind == kindChip)
                                {
                                    ChipModel chipModel = (ChipModel)entry[1];
                                    if (j == select_)
                                    {
                                        explain = chipModel.explain_;
                                    }
                                    chipModel.newDelete_ = 0;
                                    int colorId = 49;
                                    int color = AppData.COLOR_FONT_BLACK;
                                    // Chips turn red only in buy mode, where their money price is
                                    // checked.
                                    if (mode_ == 0 && apdat_.player_.GetMoney() < chipModel.shopBuyPrice_)
                                    {
                                        colorId = 45;
                                        color = Graphics.GetColorOfRGB(255, 0, 0);
                                    }
                                    g.SetColor(color);
                                    if (Language.English())
                                    {
                                        g.PushFont(10);
                                    }
                                    g.DrawString(chipModel.name_, 32f, (float)(50 + rowY));
                                    if (Language.English())
                                    {
                                        g.PopFont();
                                    }
                                    if (chipModel.new_ == 0)
                                    {
                                        apdat_.resCom_.DrawSeb(g, 2f, (float)(51 + rowY), 20);
                                    }
                                    // Buy mode shows the money price. Sell mode shows the point
                                    // icon with frame 1, in contrast to frame 2 for GOLD-priced
                                    // equipment, together with shopSalePrice_, matching the WOOD
                                    // payout in ProItemShop.
                                    if (mode_ == 0)
                                    {
                                        apdat_.DrawNumImage(g, colorId, (long)chipModel.shopBuyPrice_, 176, 51 + rowY, 0, 4);
                                        apdat_.resCom_.DrawSeb(g, 177f, (float)(51 + rowY), colorId, 17);
                                    }
                                    else
                                    {
                                        apdat_.resCom_.DrawSeb(g, 136f, (float)(51 + rowY - 3), 44, 1);
                                        apdat_.DrawNumImage(g, colorId, (long)chipModel.shopSalePrice_, 168, 51 + rowY, 0, 2);
                                    }
                                    apdat_.DrawNumImage(g, 49, (long)chipModel.num_, 200, 51 + rowY, 0, 2);
                                }
                            }
                        }
                        // While value3_ counts down, effect 19 plays on the selected row,
                        // advancing as the countdown falls. For example, with a maximum of 20,
                        // value3_ 20 draws frame 0 and value3_ 1 draws frame 19. The non-negative
                        // check skips drawing if value3_ ever exceeds the maximum.
                        if (j == select_ && 0 < value3_)
                        {
                            int effectMaxFrame = apdat_.GetEffectMaxFrame(19);
                            int effectFrame = effectMaxFrame - value3_;
                            if (0 <= effectFrame)
                            {
                                apdat_.DrawEffect(g, 201, 55 + rowY, 19, effectFrame);
                            }
                        }
                        rowY += rowH;
                    }
                    // Two grey separator lines at x 125 and 187 divide the name, price and count
                    // columns. The selected item's explanation is centred under the box and is
                    // empty when no row is selected.
                    g.SetColor(222, 222, 222);
                    g.FillRect(125f, 42f, 2f, 107f);
                    g.FillRect(187f, 42f, 2f, 107f);
                    g.SetColor(AppData.COLOR_FONT_BLUE);
                    g.DrawString(explain, (float)(boxW / 2), 155f, 2);
                }
                // The menu is drawn over the list window. When CheckQuality allows, a
                // half-transparent black fill dims the window first.
                if (processStep_ == 1)
                {
                    if (apdat_.CheckQuality())
                    {
                        g.SetRenderMode(1, 128, 127);
                        g.SetColor(0, 0, 0);
                        g.FillRect(0f, 0f, (float)boxW, (float)boxH);
                        g.SetRenderMode();
                    }
                    int boxW2 = 142;
                    int boxH2 = 81;
                    // The origin is moved so the 142 by 81 menu box is centred on screen and its
                    // contents use local coordinates. It is reset at the end so later drawing is
                    // not offset.
                    g.SetOrigin((float)((SCREEN_WIDTH - boxW2) / 2), (float)((SCREEN_HEIGHT - boxH2) / 2 + WINDOW_OFFSET_Y));
                    apdat_.DrawMiniWindow(g, 0, 0, boxW2, boxH2);
                    apdat_.DrawBox(g, 9, 3, 127, 71);
                    int menuRowH = 21;
                    int menuOffsetY = 6;
                    g.SetColor(AppData.COLOR_COMMAND_BG);
                    // The highlight bar and arrow follow mode_ in 21-pixel steps, matching the row
                    // spacing of the menu labels below.
                    g.FillRect(14f, (float)(12 + mode_ * menuRowH - 2 - 6 + menuOffsetY), 118f, 16f);
                    apdat_.resCom_.DrawSeb(g, 12f, (float)(18 + mode_ * menuRowH - 6 + menuOffsetY), 6);
                    g.SetColor(AppData.COLOR_FONT_BLACK);
                    string[] menuNames = new string[]{"買う","売る","装備品の強化"};
                    for (int k = 0; k < menuNames.Length; k++)
                    {
                        g.DrawString(menuNames[k], (float)(boxW2 / 2), (float)(6 + k * menuRowH + menuOffsetY), 2);
                        // Each menu row gets a touch region whose code carries the entry index k.
                        surface.GameView.AddTouch(g, 3, 14, 12 + k * menuRowH - 2 - 6 + menuOffsetY, 118, 16, 1376256|k);
                    }
                    g.SetOrigin(0f, 0f);
                }
            }
            else
            {
                // The strengthen view has column headers for name and cost. It lists the equipment
                // gathered when the menu entry was confirmed.
                if (processStep_ == 3)
                {
                    int boxW3 = 223;
                    int boxH3 = 174;
                    apdat_.DrawWindow(g, boxW3, boxH3, WINDOW_OFFSET_Y, "パンプキン商会", true);
                    g.SetColor(142, 82, 21);
                    g.DrawString("装備名", 32f, 27f);
                    g.DrawString("費用", 169f, 27f);
                    apdat_.DrawBox(g, 9, 41, 204, 109);
                    DrawScroll(g, 215, 41, 109, ary1_.Size(), 6);
                    // An empty list draws a message and returns early, which also keeps the footer
                    // lookup below from indexing an empty list.
                    if (ary1_.Size() <= 0)
                    {
                        g.SetColor(AppData.COLOR_FONT_BLACK);
                        g.DrawString("強化できるものがありません", (float)(boxW3 / 2), 48f, 2);
                        return;
                    }
                    int rowY = -3;
                    int rowH = 17;
                    for (int l = scrollValue_; l < scrollValue_ + 6; l++)
                    {
                        if (l >= ary1_.Size())
                        {
                            break;
                        }
                        if (l == select_)
                        {
                            g.SetColor(AppData.COLOR_COMMAND_BG);
                            g.FillRect(13f, (float)(48 + rowY), 197f, 15f);
                            if (processStep_ == 0 && apdat_.IsTopForm(this))
                            {
                                apdat_.resCom_.DrawSeb(g, 213f, (float)(55 + rowY), 5);
                            }
                        }
                        surface.GameView.AddTouch(g, 11, 13, 48 + rowY, 197, 15, 131072|l, TouchOption.Create(16));
                        Equip equip2 = (Equip)ary1_.ElementAt(l);
                        equip2.DrawIcon(g, 14, 48 + rowY);
                        g.SetColor(AppData.COLOR_FONT_BLACK);
                        if (Language.English())
                        {
                            g.PushFont(10);
                        }
                        g.DrawString(equip2.name_, 32f, (float)(50 + rowY));
                        if (Language.English())
                        {
                            g.PopFont();
                        }
                        // Level positions shift right in English. The strengthen count is drawn
                        // only when it is above 0.
                        int levelX = Language.English() ? 160 : 134;
                        apdat_.resCom_.DrawSeb(g, (float)(levelX - 32 + 3 + 5), (float)(56 + rowY), 30, 1);
                        if (0 < equip2.GetStrengthenNum())
                        {
                            apdat_.DrawNumImage(g, 57, (long)equip2.GetStrengthenNum(), levelX + 3 - 32 + 3 + 5, 55 + rowY);
                        }
                        // Items that can still be strengthened show the GOLD icon and cost, in
                        // black when affordable and red otherwise. Items that cannot show sprite
                        // 17 instead.
                        if (equip2.IsStrengthen())
                        {
                            apdat_.resCom_.DrawSeb(g, 163f, (float)(45 + rowY + 3), 44, 2);
                            apdat_.DrawNumImage(g, (equip2.GetStrengthenCost() <= apdat_.player_.GetResearchPoint(Player.POINT.GOLD)) ? 49 : 45, (long)equip2.GetStrengthenCost(), 186, 48 + rowY + 3);
                        }
                        else
                        {
                            apdat_.resCom_.DrawSeb(g, 166f, (float)(45 + rowY + 3 + 3), 17);
                        }
                        rowY += rowH;
                    }
                    // The footer describes the item under the cursor: for an upgradable item, the
                    // stat that may rise and the remaining count; otherwise a red message that no
                    // more strengthening is possible.
                    Equip equip3 = (Equip)ary1_.ElementAt(select_);
                    if (equip3.IsStrengthen())
                    {
                        g.SetColor(AppData.COLOR_FONT_BLACK);
                        if (Language.English())
                        {
                            g.PushFont(10);
                        }
                        g.DrawString(Language.LT("<0>がｱｯﾌﾟするかも", equip3.GetStrengthenStr()), 14f, 155f);
                        g.DrawString(Language.LT("残り<0>回", (long)equip3.GetStrengthenNum()), (float)(Language.English() ? 140 : 166), 155f);
                        if (Language.English())
                        {
                            g.PopFont();
                        }
                        return;
                    }
                    g.SetColor(255, 0, 0);
                    g.DrawString("これ以上強化できません", (float)(boxW3 / 2), 155f, 2);
                }
            }
        }

        /// <summary>
        /// Builds the list of {JInteger kind, item} entries for a shop mode and a tab. Kinds are
        /// added in the order equipment, consumables, chips, and type 0 merges all three. Mode 0
        /// (buy) keeps items that report they can be bought and whose shopRank_ is within the
        /// player's shop level for that kind. Mode 1 (sell) keeps items held at least once, and
        /// chips must also report IsShop. Any other mode yields an empty list. Every item scanned,
        /// listed or not, gets newDelete_ 1.
        /// </summary>
        private Vector GetShoppingList(int mode, int type)
        {
            Vector list = new Vector();
            int typeAll = 0;
            int typeEquip = 1;
            int typeCons = 2;
            int typeChip = 3;
            if (mode == 0)
            {
                if (type == typeEquip || type == typeAll)
                {
                    for (int i = 0; i < apdat_.equipList_.Length; i++)
                    {
                        Equip equip = apdat_.equipList_[i];
                        equip.newDelete_ = 1;
                        if (equip.IsBuy() && equip.shopRank_ <= apdat_.player_.shoppingEquipLv_)
                        {
                            list.AddElement(new object[]{new JInteger(typeEquip), equip});
                        }
                    }
                }
                if (type == typeCons || type == typeAll)
                {
                    for (int j = 0; j < apdat_.consList_.Length; j++)
                    {
                        Consumables consumables = apdat_.consList_[j];
                        consumables.newDelete_ = 1;
                        if (consumables.IsBuy() && consumables.shopRank_ <= apdat_.player_.shoppingItemLv_)
                        {
                            list.AddElement(new object[]{new JInteger(typeCons), consumables});
                        }
                    }
                }
                if (type == typeChip || type == typeAll)
                {
                    for (int k = 0; k < apdat_.chipModel_.Length; k++)
                    {
                        ChipModel chipModel = apdat_.chipModel_[k];
                        if (chipModel == null)
                        {
                            continue;
                        }
                        chipModel.newDelete_ = 1;
                        if (chipModel.IsShop() && chipModel.shopRank_ <= apdat_.player_.shoppingChipLv_)
                        {
                            list.AddElement(new object[]{new JInteger(typeChip), chipModel});
                        }
                    }
                }
            }
            else
            {
                if (mode == 1)
                {
                    if (type == typeEquip || type == typeAll)
                    {
                        for (int l = 0; l < apdat_.equipList_.Length; l++)
                        {
                            Equip equip2 = apdat_.equipList_[l];
                            equip2.newDelete_ = 1;
                            if (0 < equip2.GetNum())
                            {
                                list.AddElement(new object[]{new JInteger(typeEquip), equip2});
                            }
                        }
                    }
                    if (type == typeCons || type == typeAll)
                    {
                        for (int m = 0; m < apdat_.consList_.Length; m++)
                        {
                            Consumables consumables2 = apdat_.consList_[m];
                            consumables2.newDelete_ = 1;
                            if (0 < consumables2.GetNum())
                            {
                                list.AddElement(new object[]{new JInteger(typeCons), consumables2});
                            }
                        }
                    }
                    if (type == typeChip || type == typeAll)
                    {
                        for (int n = 0; n < apdat_.chipModel_.Length; n++)
                        {
                            ChipModel chipModel2 = apdat_.chipModel_[n];
                            if (chipModel2 == null)
                            {
                                continue;
                            }
                            chipModel2.newDelete_ = 1;
                            if (chipModel2.IsShop() && 0 < chipModel2.num_)
                            {
                                list.AddElement(new object[]{new JInteger(typeChip), chipModel2});
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Passing null clears the balloon at once with a lifetime of 0. Any other text gets a
        /// 40-frame lifetime, counted down in ProItemShop.
        /// </summary>
        private void SetShopBalloon(string text)
        {
            text_ = text;
            value1_ = ((text_ == null) ? 0 : 40);
        }

        private void InitGoldShop()
        {
        }

        private void RefreshMarketList(bool force)
        {
        }

        private void RefreshShopBalloon(bool reflect)
        {
        }

        /// <summary>
        /// The shop pops itself and pushes a BillingForm in its place, doing both in a single call.
        /// </summary>
        private bool ProGoldShop()
        {
            Pop();
            base.Push(new BillingForm(3, false));
            return true;
        }

        private void DrawGoldShop(Graphics g)
        {
        }

        /// <summary>
        /// Returns a new SubForm of type TYPE_CHIP_INFO with chip_ set to the given map chip
        /// through an object initializer.
        /// </summary>
        public static SubForm CreateChipInfo(MapChip chip)
        {
            return new SubForm(TYPE_CHIP_INFO)
            {
                chip_ = chip
            };
        }
    }
}
