/*
 * Prepares a SubForm for the mode stored in type_. After base setup, Init resets the jingle and
 * frame counters and releases any held find-area image. One else-if chain on type_ then picks the
 * setup: some modes call AddMenu with fixed entry numbers, several gated on player event flags,
 * the home-map check, the battle form or Config.DEBUG; a few fill fields directly; most call one
 * helper. type_, and for some modes page_ and eventType_, must hold their values before Init is
 * called. SetSoftlabel runs last on every path, and Init always returns true.
 */
using kairo.unity;
using kairo.unity.util;
using kairo.unity.ui;
using kairo.unity.io;
using kairo.unity.form;
using kairo.common;
using kairo.common.cfg;
using UnityEngine;
using UnityEngine.Purchasing;

namespace form
{
    public partial class SubForm : MyFormBase, java.lang.JRunnable
    {
        /// <summary>
        /// Because the branches form one else-if chain, only the first comparison matching type_
        /// runs, so a named TYPE_ constant equal to an earlier literal would never reach its own
        /// branch. A type_ that matches nothing still gets base setup, the counter resets and
        /// SetSoftlabel.
        /// </summary>
        public override bool Init()
        {
            base.Init();
            // jingle_ goes back to -1 and frame_ to 0 on every Init, so a form opened again starts
            // these counters fresh whatever mode it is in.
            jingle_ = -1;
            frame_ = 0;
            // The find-area image is released whenever one is held, before any mode branch runs
            // and independent of the new type_.
            if (imgGameScreenFindArea_ != null)
            {
                imgGameScreenFindArea_.Dispose();
            }
            // Mode 2 sets the selection index to 0 and clears menus_ before its AddMenu calls; no
            // other branch in this method clears menus_.
            if (type_ == 2)
            {
                mainMenuSelect_ = 0;
                menus_ = null;
                // Entry 10 is offered only while the player's current map is the home map.
                if (apdat_.player_.IsCurrentMapIsHome())
                {
                    AddMenu(10, 1);
                }
                AddMenu(11, 1);
                // Entry 12 depends on flags 0, 4, 5 and 6, the same four flags that gate entries
                // 19 to 22 in the TYPE_ACTION_MENU branch. For example, with only flag 5 set,
                // entry 12 is added here and that branch would add 21 and 46.
                if (apdat_.player_.CheckEventFlag(0) || apdat_.player_.CheckEventFlag(4) || apdat_.player_.CheckEventFlag(5) || apdat_.player_.CheckEventFlag(6))
                {
                    AddMenu(12, 1);
                }
                AddMenu(13, 1);
                AddMenu(14, 1);
                AddMenu(0, 1);
                AddMenu(45, 1);
            }
            else if (type_ == 3)
            {
                AddMenu(1, 1);
                AddMenu(41, 1);
                AddMenu(2, 1);
                AddMenu(3, 1);
                // Entry 9 is added only when Config.DEBUG is true; otherwise this mode calls
                // AddMenu for 1, 41, 2, 3 and 5 only.
                if (kairo.common.cfg.Config.DEBUG)
                {
                    AddMenu(9, 1);
                }
                AddMenu(5, 1);
            }
            else if (type_ == 6)
            {
                // Mode 6 lays out the text at index page_ of helpText_ in a 146 by 124 area with
                // line spacing 6 and colour RGB(30, 30, 30). page_ must be a valid index into
                // helpText_ before Init runs. Flush is called only after size, spacing, colour and
                // text are all set.
                textLay_ = new TextLayout();
                textLay_.SetSize(146f, 124f);
                textLay_.SetLineSpace(6);
                textLay_.SetColor(kairo.unity.ui.Graphics.GetColorOfRGB(30, 30, 30));
                textLay_.SetText(apdat_.helpText_[page_]);
                textLay_.Flush();
                // Each number is turned into a string and passed to FormatString with width 2 and
                // fill '0', then wrapped with the "img" or "seb" prefix and ".inf". The five
                // trailing nulls fill the remaining constructor arguments.
                int number = 12;
                int number2 = 1;
                resEvent_ = new ResourceManager("img" + kairo.unity.util.StringUtil.FormatString(number + string.Empty, 2, '0') + ".inf", "seb" + kairo.unity.util.StringUtil.FormatString(number2 + string.Empty, 2, '0') + ".inf", null, null, null, null, null);
                // Must follow the constructor above. It reads record 1/20 and
                // passes 3 to Load.
                resEvent_.Load(RecordStore.ReadRecord(1, 20), 3);
            }
            else if (type_ == 5)
            {
                // Mode 5 takes value1_ and value2_ from slots 6 and 11 of the save's ints when
                // Init runs.
                value1_ = apdat_.save_.ints[6];
                value2_ = apdat_.save_.ints[11];
            }
            else if (type_ == 7)
            {
                // Mode 7 opens a dialog with a fixed title and an empty second text.
                InitDialog("ゲームセーブ中", string.Empty);
            }
            else
            {
                if (type_ == 10)
                {
                    InitClearPoint();
                }
                else if (type_ == 4)
                {
                    // Mode 4 needs eventType_ to be set before Init, since its value goes straight
                    // to SetEvent.
                    SetEvent(eventType_);
                }
                else if (type_ == 13)
                {
                    AddMenu(6, 1);
                    AddMenu(7, 1);
                    AddMenu(8, 1);
                }
                else if (type_ == 16)
                {
                    InitBuild();
                }
                else if (type_ == 17)
                {
                    InitResearch();
                }
                else if (type_ == 18)
                {
                    // Flag 7 is switched on before it is tested further down, so a positive
                    // GetMasterSize adds entry 17 in this same call. Moving EventFlagOn below the
                    // flag-7 check would leave 17 out the first time. Example: with master size 2
                    // and flag 7 unset, the flag is set and 17 is added.
                    if (0 < apdat_.player_.GetMasterSize())
                    {
                        apdat_.player_.EventFlagOn(7);
                    }
                    // Entries 43 and 15 test frmBattle_ in opposite ways: 43 while a battle form
                    // is set, 15 while it is null.
                    if (apdat_.player_.frmBattle_ != null)
                    {
                        AddMenu(43, 1);
                    }
                    if (apdat_.player_.CheckEventFlag(14))
                    {
                        AddMenu(42, 1);
                    }
                    if (apdat_.player_.frmBattle_ == null)
                    {
                        AddMenu(15, 1);
                    }
                    AddMenu(16, 1);
                    if (apdat_.player_.CheckEventFlag(7))
                    {
                        AddMenu(17, 1);
                    }
                    if (apdat_.player_.CheckEventFlag(8))
                    {
                        AddMenu(18, 1);
                    }
                }
                else if (type_ == 19)
                {
                    InitBattleEdit();
                }
                else if (type_ == 21)
                {
                    InitEnemyList();
                }
                else if (type_ == 22)
                {
                    InitAreaSelect();
                }
                else if (type_ == 23)
                {
                    InitItemList();
                }
                else if (type_ == 24 || type_ == 26 || type_ == 32 || type_ == TYPE_SMITH_EQUIP)
                {
                    InitSurvivalLvUp();
                }
                else if (type_ == 25)
                {
                    AddMenu(31, 1);
                    AddMenu(32, 1);
                }
                else if (type_ == 27)
                {
                    InitBattleEditChangeMenu();
                }
                else if (type_ == 28)
                {
                    InitDepartureEvent();
                }
                else if (type_ == 29)
                {
                    InitPlayBonus();
                }
                else if (type_ == 30)
                {
                    InitGoldGetDialog();
                }
                else if (type_ == 31)
                {
                    AddMenu(36, 1);
                    AddMenu(37, 1);
                }
                else if (type_ == 33 || type_ == 36 || type_ == 37)
                {
                    InitEnemyState();
                }
                else if (type_ == 34)
                {
                    InitEquipList();
                }
                else if (type_ == 35)
                {
                    InitCaptureEvent();
                }
                else if (type_ == 38)
                {
                    InitSkillList();
                }
                else if (type_ == 39)
                {
                    InitResearchEnd();
                }
                else if (type_ == 14)
                {
                    InitNewGame();
                }
                else if (type_ == 40)
                {
                    InitSearchEnd();
                }
                else if (type_ == 41)
                {
                    InitPictureBook();
                }
                else if (type_ == 42)
                {
                    AddMenu(26, 1);
                    AddMenu(27, 1);
                    AddMenu(28, 1);
                    AddMenu(29, 1);
                    AddMenu(30, 1);
                }
                else if (type_ == 43)
                {
                    InitGacha();
                }
                else if (type_ == 44)
                {
                    InitBreakArea();
                }
                else if (type_ == 45)
                {
                    InitFindArea();
                }
                else if (type_ == 46)
                {
                    InitIslandInfo();
                }
                else if (type_ == TYPE_INVEST_ISLAND)
                {
                    InitInvestIsland();
                }
                else if (type_ == TYPE_ACTION_MENU)
                {
                    // Flags 4, 5 and 6 are read into locals before any AddMenu call, while flag 0
                    // is read in its own if. AddMenu is called for 46 unconditionally, so this
                    // mode passes at least one entry even when all four flags are off.
                    bool flag = apdat_.player_.CheckEventFlag(4);
                    bool flag2 = apdat_.player_.CheckEventFlag(5);
                    bool flag3 = apdat_.player_.CheckEventFlag(6);
                    if (apdat_.player_.CheckEventFlag(0))
                    {
                        AddMenu(19, 1);
                    }
                    if (flag)
                    {
                        AddMenu(20, 1);
                    }
                    if (flag2)
                    {
                        AddMenu(21, 1);
                    }
                    if (flag3)
                    {
                        AddMenu(22, 1);
                    }
                    AddMenu(46, 1);
                }
                else if (type_ == TYPE_ITEM_MENU)
                {
                    AddMenu(23, 1);
                    AddMenu(24, 1);
                    AddMenu(25, 1);
                }
                else if (type_ == TYPE_ARRIVE_ISLAND)
                {
                    InitArriveIslnad();
                }
                else if (type_ == TYPE_ITEM_SHOP)
                {
                    InitItemShop();
                }
                else if (type_ == TYPE_GOLD_SHOP)
                {
                    InitGoldShop();
                }
                else if (type_ == TYPE_CHIP_INFO)
                {
                    InitChipInfo();
                }
                else if (type_ == TYPE_OPEN_ROAD)
                {
                    InitOpenRoad();
                }
                else if (type_ == TYPE_GAME_EVENT)
                {
                    InitGameEvent();
                }
                else if (type_ == TYPE_VIEW_CHANGE)
                {
                    InitViewChange();
                }
                else if (type_ == TYPE_FIND_ISLAND)
                {
                    InitFindIsland();
                }
                else if (type_ == TYPE_ISLAND_ALL_CLEAR)
                {
                    InitIslandAllClaer();
                }
                else if (type_ == TYPE_TROPHY)
                {
                    InitTrophy();
                }
                else if (type_ == TYPE_MONEY_TABLE)
                {
                    InitMoneyTable();
                }
                else if (type_ == TYPE_MY_ISLAND_INFO)
                {
                    InitMyIslandInfo();
                }
                else if (type_ == TYPE_REBUILD_PICTURE_BOOK)
                {
                    InitRebuildPictureBook();
                }
                else if (type_ == TYPE_MASTER_LIST)
                {
                    InitMasterList();
                }
                else if (type_ == TYPE_MASTER_MENU)
                {
                    InitMasterMenu();
                }
                else if (type_ == TYPE_MASTER_HOUSE)
                {
                    InitMasterHouse();
                }
                else if (type_ == TYPE_SHOW_RESERVE_CASKET)
                {
                    InitShowReserveCasket();
                }
                else if (type_ == TYPE_CHECK_MARKET_LIST)
                {
                    InitCheckMarketList();
                }
                else if (type_ == TYPE_BATTLE_WIN)
                {
                    InitBattleWin();
                }
                else if (type_ == TYPE_OPERATIONS)
                {
                    InitOperations();
                }
                else if (type_ == TYPE_LINEUP)
                {
                    InitLineup();
                }
                else if (type_ == TYPE_MARKET_NOTES)
                {
                    InitMarketNotes();
                }
                else if (type_ == TYPE_USER_SEND)
                {
                    InitUserSend();
                }
                else if (type_ == TYPE_PASS_DECODE)
                {
                    InitPassDecode();
                }
                else if (type_ == TYPE_RECOVERY_RECEIVE)
                {
                    InitRecoveryReceive();
                }
                else if (type_ == TYPE_HTTP_CONNECT_ERR)
                {
                    InitHttpConnectErr();
                }
                else if (type_ == TYPE_REVIEW)
                {
                    // The dialog is stored in dialog_ and pushed through base.Push, so later code
                    // in the class can reach the same instance that was pushed.
                    dialog_ = MakeDialog("ｹﾞｰﾑを終了して\nレビューを投稿します", BUTTONSTR_HAI_IIE, 1);
                    base.Push(dialog_);
                }
                else if (type_ == TYPE_POINT_CHECK_DIALOG)
                {
                    InitPointCheckDialog();
                }
                else if (type_ == TYPE_RECEIVED_MARKET)
                {
                    InitRecivedMarket();
                }
                else if (type_ == TYPE_TOTAL_RANK)
                {
                    InitTotalRank();
                }
                else if (type_ == TYPE_AD_OFF_SHOP)
                {
                    InitAdOffShop();
                }
                else if (type_ == TYPE_VEHICLE_SELECT)
                {
                    InitVehicleSelect();
                }
                else if (type_ == TYPE_INSTALL_BONUS)
                {
                    InitInstallBonus();
                }
                else if (type_ == TYPE_USER_AGREEMENT)
                {
                    InitUserAgreement();
                }
                else if (type_ == TYPE_BONUS_OLDPURCHASE)
                {
                    InitBonusOldPurchase();
                }
                else if (type_ == TYPE_HIGH_SCORE)
                {
                    InitHighScore();
                }
            }
            // SetSoftlabel runs after every branch, including when type_ matched nothing, so it
            // runs after whatever setup that branch did.
            SetSoftlabel();
            return true;
        }
    }
}
