/*
 * Runs one frame of update and drawing for a general-purpose sub-window. The integer `type_`,
 * fixed when the form is built, decides how it behaves. `Update` first does shared housekeeping: a
 * wait countdown, clearing the key buffer when several keys are held, jingle playback, BGM restart
 * and advancing shared sprites. It then dispatches on `type_`. Some types handle menu choices and
 * dialog answers inline, and the rest hand the frame to a dedicated `Pro...` method whose result
 * is returned. Menu branches read the choice from `FrameMenu`, push a new `SubForm` or another
 * form, and usually end with `RemoveAllMenuForms`. `Draw` moves the graphics origin to the window
 * position, calls `_draw`, and resets the origin and clip afterwards.
 */
using kairo.common.cfg;
using kairo.unity;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using data;
using game;
using java.util;
using java.lang;
using main;
using ext.util;
using system.form;
using Object = System.Object;
using Exception = System.Exception;

namespace form
{
   
    public partial class SubForm : MyFormBase, JRunnable
    {
        /// <summary>
        /// The result comes from the push, pop, form change or `Pro...` handler that ends the
        /// frame. Branches that do not return fall through to `SetSoftlabel` and return true.
        /// </summary>
        public override bool Update()
        {
            // The base update runs before anything else, so it still happens on frames that the
            // wait countdown cuts short.
            base.Update();
            // `a` is the `FormManager` singleton. It is used below to pop forms and to inspect the
            // bottom form, while `formMan_` is used for drawing, removing and replacing forms.
            FormManager a = FormManager.GetInstance();
            // The flag is cleared at the start of every update, and nothing later in this method
            // sets it again.
            this.untilActiveHide_ = false;
            // 更新・描画まち
            if (wait_ > 0)
            {
                // While `wait_` is positive, all forms are redrawn but no input is handled. For
                // example, with `wait_` = 3 the first two frames decrement it to 2 and then 1 and
                // return early. The third frame reaches 0 and continues into normal processing.
                formMan_.DrawAllForms();
                wait_--;
                if (wait_ > 0)
                {
                    return true;
                }
            }
            // Counts how many of four specific keys are held this frame. If two or more are held
            // together, the whole key buffer is discarded, so that combination is not acted on as
            // input.
            int num = 0;
            if (this.canvas_.CheckKeyState(131072))
            {
                num++;
            }
            if (this.canvas_.CheckKeyState(524288))
            {
                num++;
            }
            if (this.canvas_.CheckKeyState(65536))
            {
                num++;
            }
            if (this.canvas_.CheckKeyState(262144))
            {
                num++;
            }
            if (num > 1)
            {
                this.canvas_.ClearKeyBuffer();
            }
            // The modulus keeps the counter from overflowing: from 2147483646 the next value is
            // (2147483646 + 1) % 2147483647 = 0.
            this.loopCounter_ = (this.loopCounter_ + 1) % 2147483647;
            // A value of -1 means no jingle is pending. The field is reset right after playback,
            // so a requested jingle plays only once.
            if (this.jingle_ != -1)
            {
                this.apdat_.PlayJingle(this.jingle_);
            }
            this.jingle_ = -1;
            // The empty branch makes type 40 skip the BGM check. Types 57, 54 and 10 also skip it.
            // For other types, when the bottom form on the stack has id 2, the game form is asked
            // to play its BGM on every update.
            if (this.type_ == 40)
            {
            }
            else if (this.type_ != 57 && this.type_ != 54 && this.type_ != 10 && 0 < a.GetFormsNum())
            {
                FormBase formBase = a.GetForm(0);
                if (formBase.GetId() == 2)
                {
                    this.apdat_.frmGame_.PlayBGM();
                }
            }
            // The money-exchange dialog takes priority over all type handling. When it consumes
            // the frame, a sub-form of type `TYPE_GOTO_EXCHANGE_MONEY` also pops itself, and every
            // other type just ends the frame.
            if (UpdateDialogExchangeMoney())
            {
                if (type_ == TYPE_GOTO_EXCHANGE_MONEY)
                    Pop();
                return true;
            }
            // Three shared sprite animations (indices 5, 6 and 20) advance once per frame for
            // every type, unless the exchange dialog has taken the frame.
            this.apdat_.resCom_.seb[5].Frame();
            this.apdat_.resCom_.seb[6].Frame();
            this.apdat_.resCom_.seb[20].Frame();
            // Types 1 and 12 are button pickers whose selection wraps at both ends. With 3 buttons
            // and `select_` 0, the 65536 key gives (0 - 1 + 3) % 3 = 2, and the 262144 key from 2
            // gives 0. Confirming stores the index in `result_` and pops. Soft label 3 pops
            // without touching `result_`.
            if (type_ == 1 || type_ == 12)
            {
                if (this.canvas_.CheckKeyRepeat(262144))
                {
                    this.select_ = (this.select_ + 1) % this.selectButtons_.Length;
                }
                else if (this.canvas_.CheckKeyRepeat(65536))
                {
                    this.select_ = (this.select_ - 1 + this.selectButtons_.Length) % this.selectButtons_.Length;
                }
                else if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                {
                    this.result_ = this.select_;
                    a.Pop();
                    // The site is opened after the pop, and only for type 12 when the first button
                    // was chosen.
                    if (type_ == 12 && result_ == 0)
                    {
                        Canvas.OpenBrowser(Config.URL_SITE);
                    }
                }
                else if (this.apdat_.IsPushSoftLabel(3))
                {
                    a.Pop();
                }
            }
            else if (type_ == 2)
            {
                // Type 2 places child menus beside the main menu at `x_` + 74 and one 19-pixel row
                // per `mainMenuSelect_`. For example, `x_` 10, `y_` 20 and selection 2 give (84,
                // 58). `FrameMenu` returns null until a choice is made, and its first element is
                // the chosen id.
                int num2 = 74;
                int num3 = x_ + num2;
                int num4 = this.y_ + 19 * mainMenuSelect_;
                int[] array = this.FrameMenu();
                if (array != null)
                {
                    int num5 = array[0];
                    if (num5 == 10)
                    {
                        // Event 119 runs before the type 16 form is pushed.
                        this.apdat_.eventList_[119].ExeEvent();
                        return base.Push(new SubForm(16));
                    }
                    else if (num5 == 11)
                    {
                        return base.Push(new SubForm(18, num3, num4));
                    }
                    else if (num5 == 12)
                    {
                        return base.Push(new SubForm(TYPE_ACTION_MENU, num3, num4));
                    }
                    else if (num5 == 13)
                    {
                        return base.Push(new SubForm(TYPE_ITEM_MENU, num3, num4));
                    }
                    else if (num5 == 14)
                    {
                        return base.Push(new SubForm(42, num3, num4));
                    }
                    else if (num5 == 0)
                    {
                        return base.Push(new SubForm(3, num3, num4));
                    }
                    else if (num5 == 45)
                    {
                        // Choice 45 pushes no form. After the offerwall call it falls through to
                        // removing the menus like any other unmatched id.
                        system.form.TapjoyForm.ShowOfferwall();
                    }
                    // Any id not matched above, including 45, closes all menu forms without
                    // opening anything.
                    return this.apdat_.RemoveAllMenuForms();
                }
                else if (this.apdat_.IsPushSoftLabel(7))
                {
                    // Soft label 7 pushes a type 7 sub-form, which the type 7 branch below handles
                    // as the save sequence, and then clears the menus.
                    base.Push(new SubForm(7));
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == 3)
            {
                // These local ids are stored in `dialogId_` when a confirmation is opened, so the
                // answer can be matched to its question later.
                int TYPE_CONFIRM_SAVE_TITLE = 0;
                int TYPE_CONFIRM_BACK_TITLE = 1;
                int TYPE_CONFIRM_BBS = 2;
                // The pending dialog's answer and id are copied and `dialog_` is cleared before
                // acting, so each answer is handled at most once. Result 0 is the confirming
                // choice. Any other answer just continues with the menu.
                if (this.dialog_ != null)
                {
                    int result = dialog_.result_;
                    int dialogId = this.dialog_.dialogId_;
                    this.dialog_ = null;
                    if (result == 0)
                    {
                        if (dialogId == TYPE_CONFIRM_BBS)
                        {
                            Canvas.OpenBrowser(Config.URL_SITE);
                        }
                        else if (dialogId == TYPE_CONFIRM_SAVE_TITLE)
                        {
                            // Confirming the quit dialog removes every form from the manager.
                            return this.formMan_.RemoveAllForms();
                        }
                        else if (dialogId == TYPE_CONFIRM_BACK_TITLE)
                        {
                            // Confirming the back-to-title dialog replaces the current form with
                            // the title form.
                            return this.formMan_.ChangeCurrentForm(this.apdat_.frmTitle_, false);
                        }
                    }
                }
                // Ids 1, 2 and 3 push sub-forms of types 7, 5 and 6. Id 41 pushes a billing form,
                // and id 44 calls the introduction. Ids 5 and 9 open confirmations and return at
                // once, so the menus stay open until they are answered. All other ids fall through
                // to menu removal.
                int[] array2 = this.FrameMenu();
                if (array2 != null)
                {
                    int num6 = array2[0];
                    if (num6 == 1)
                    {
                        base.Push(new SubForm(7));
                    }
                    else if (num6 == 41)
                    {
                        base.Push(new BillingForm(5, true));
                    }
                    else if (num6 == 2)
                    {
                        base.Push(new SubForm(5));
                    }
                    else if (num6 == 3)
                    {
                        base.Push(new SubForm(6));
                    }
                    else if (num6 == 44)
                    {
                        AppData.CallIntroduction(1);
                    }
                    
                    else if (num6 == 5)
                    {
                        // The tab separates the two choices, and the dialog handling above treats
                        // result 0 (the first choice) as confirming.
                        this.dialog_ = this.MakeDialog("ゲームを終了します", "はい\tいいえ", 1);
                        this.dialog_.dialogId_ = TYPE_CONFIRM_SAVE_TITLE;
                        return base.Push(this.dialog_);
                    }
                    else if (num6 == 9)
                    {
                        this.dialog_ = this.MakeDialog("ゲームを終了して\nタイトルへ戻ります", "はい\tいいえ", 1);
                        this.dialog_.dialogId_ = TYPE_CONFIRM_BACK_TITLE;
                        return base.Push(this.dialog_);
                    }
                    
                    return this.apdat_.RemoveAllMenuForms();
                }
                else if (this.apdat_.IsPushSoftLabel(11))
                {
                    // Soft label 11 opens the site but leaves the menu open.
                    Canvas.OpenBrowser(Config.URL_SITE);
                }
            }
            else if (type_ == 13)
            {
                // Type 13: if the dialog was answered 0, the form pops with the `result_` (1 or 2)
                // stored when that dialog was opened. Any other answer clears the dialog and keeps
                // the menu. Choice 6 pops immediately with `result_` 0.
                if (this.dialog_ != null)
                {
                    if (this.dialog_.result_ == 0)
                    {
                        return this.Pop();
                    }
                    this.dialog_ = null;
                }
                int[] array3 = this.FrameMenu();
                if (array3 != null)
                {
                    int num7 = array3[0];
                    if (num7 == 6)
                    {
                        this.result_ = 0;
                        return this.Pop();
                    }
                    else if (num7 == 7)
                    {
                        this.result_ = 1;
                        this.dialog_ = this.MakeDialog("今のセーブデータに\n上書きされます", "はい\tいいえ", 1);
                        return base.Push(this.dialog_);
                    }
                    else if (num7 == 8)
                    {
                        this.result_ = 2;
                        this.dialog_ = this.MakeDialog("今のセーブデータは\n消えてしまいます", "はい\tいいえ", 1);
                        return base.Push(this.dialog_);
                    }
                }
            }
            else if (type_ == 0)
            {
                // Type 0 shows a sequence of texts. Confirm flushes text that is still being laid
                // out. Once the text has ended, confirm moves to the next entry. With two texts,
                // confirming index 1 makes `textIdx_` 2 and pops the form.
                this.textLay_.Frame();
                if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                {
                    if (this.textLay_.IsEnd())
                    {
                        this.textIdx_++;
                        if (this.textIdx_ < this.textAry_.Length)
                        {
                            this.textLay_.SetText(this.textAry_[this.textIdx_]);
                        }
                        else
                        {
                            return this.Pop();
                        }
                    }
                    else
                    {
                        this.textLay_.Flush();
                    }
                }
            }
            else if (type_ == 4)
            {
                // Type 4 accepts confirm only once `frame_` reaches 17, and this branch does not
                // advance `frame_` itself. The debug key jumps it straight to 17 and counts as the
                // confirm in the same frame.
                if (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64))
                {
                    this.frame_ = 17;
                }
                if (this.frame_ >= 17)
                {
                    if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                    {
                        return this.Pop();
                    }
                }
            }
            else if (type_ == 5)
            {
                return this.ProConfig();
            }
            else if (type_ == 6)
            {
                // Type 6 pages through `helpText_` with wraparound in both directions. `num8`
                // keeps the old page, so the text is reset and flushed only on a frame where the
                // page actually changed.
                this.frame_ = (this.frame_ + 1) % 2147483647;
                int num8 = this.page_;
                if (this.canvas_.CheckKeyPulse(1048576) || this.canvas_.CheckKeyRepeat(262144))
                {
                    this.page_ = (this.page_ + 1) % this.apdat_.helpText_.Length;
                }
                if (this.canvas_.CheckKeyRepeat(65536))
                {
                    this.page_ = (this.page_ - 1 + this.apdat_.helpText_.Length) % this.apdat_.helpText_.Length;
                }
                if (num8 != this.page_)
                {
                    this.textLay_.SetText(this.apdat_.helpText_[this.page_]);
                    this.textLay_.Flush();
                }
                if (this.apdat_.IsPushSoftLabel(3, 1048576))
                {
                    return this.Pop();
                }
                // The failure dialog is pushed only when opening the notes page reports false.
                if (this.apdat_.IsPushSoftLabel(32) && !Canvas.OpenBrowser(ext.util.Lib.GetNotesUrl()))
                {
                    return base.Push(this.MakeDialog("通信に失敗しました"));
                }
            }
            else if (type_ == 7)
            {
                // Type 7 runs as a small state machine. State 0 only moves to 1, so one whole
                // frame passes before the save starts. State 1 performs the save, and state 2
                // waits for the soft label before popping.
                if (this.saveState_ == 0)
                {
                    this.saveState_ = 1;
                }
                else if (this.saveState_ == 1)
                {
                    try
                    {
                        AppData.Gc();
                        // The normal save always runs, the auto-save slot is written as well when
                        // `saveAuto_` is set, and `mode_` -99 adds `SaveNextGame`. An exception at
                        // any step replaces the message with a failure text containing `saveLine_`
                        // and the exception. The state still moves to 2 in both cases.
                        this.apdat_.SaveGame(false);
                        if (this.saveAuto_)
                        {
                            this.apdat_.SaveGame(true);
                        }
                        if (mode_ == -99)
                        {
                            AppData.Gc();
                            apdat_.SaveNextGame();
                        }
                        this.text_ = "ゲームセーブ完了";
                    }
                    catch (Exception ex)
                    {
                        if (Config.PRINT)
                        {
                            Log.Info(ex);
                        }
                        this.text_ = string.Concat(new object[]
                        {
                            "セーブに失敗しました【",
                            this.apdat_.saveLine_,
                            "】",
                            ex
                        });
                    }
                    this.saveState_ = 2;
                }
                else if (this.saveState_ == 2 && this.apdat_.IsPushSoftLabel(3, 1048576))
                {
                    return this.Pop();
                }
            }
            else if (type_ == 8)
            {
                // Type 8: `frame_` cycles through 0 to 19. The arrow keys wrap `page_` within
                // `pagesNum_`, but confirm increments without wrapping and pops once the last page
                // is passed. With 3 pages, confirming on page 2 closes the form.
                this.frame_ = (this.frame_ + 1) % 20;
                if (this.canvas_.CheckKeyRepeat(65536))
                {
                    this.page_ = (this.page_ - 1 + this.pagesNum_) % this.pagesNum_;
                }
                if (this.canvas_.CheckKeyRepeat(262144))
                {
                    this.page_ = (this.page_ + 1 + this.pagesNum_) % this.pagesNum_;
                }
                if (this.canvas_.CheckKeyPulse(1048576) || (Config.DEBUG_CMD && this.canvas_.CheckKeyState(64)))
                {
                    this.page_++;
                    if (this.page_ >= this.pagesNum_)
                    {
                        return this.Pop();
                    }
                }
                if (this.apdat_.IsPushSoftLabel(3))
                {
                    return this.Pop();
                }
            }
            else if (type_ == 9)
            {
                // Type 9 is a countdown: `value1_` drops by one per update, and the form pops when
                // it reaches 0 or below. A start of 30 therefore closes the form on the 30th
                // update.
                this.value1_--;
                if (this.value1_ <= 0)
                {
                    return this.Pop();
                }
            }
            else if (type_ == 10)
            {
                return this.ProClearPoint();
            }
            else if (type_ == 16)
            {
                return this.ProBuild();
            }
            else if (type_ == 17)
            {
                return this.ProResearch();
            }
            else if (type_ == 18)
            {
                int[] array4 = this.FrameMenu();
                if (array4 != null)
                {
                    int num9 = array4[0];
                    if (num9 == 43)
                    {
                        // Choice 43 moves the suspended battle from the player to `apdat_` and
                        // clears the player's reference, so only `apdat_` holds it. It sets
                        // `initCansel_` and moves each fighter of force 0 down by 25. After
                        // switching to the battle form, execution still falls through to menu
                        // removal.
                        this.apdat_.frmBattle_ = this.apdat_.player_.frmBattle_;
                        this.apdat_.player_.frmBattle_ = null;
                        this.apdat_.frmBattle_.initCansel_ = true;
                        Vector vector = this.apdat_.frmBattle_.force_[0];
                        for (int i = 0; i < vector.Size(); i++)
                        {
                            Fighter fighter = (Fighter)vector.ElementAt(i);
                            fighter.y_ += 25f;
                        }
                        this.formMan_.ChangeCurrentForm(this.apdat_.frmBattle_, false);
                    }
                    else if (num9 == 42)
                    {
                        base.Push(new SubForm(TYPE_OPERATIONS));
                    }
                    else if (num9 == 15)
                    {
                        // The mode passed to `CreateBattleEdit` reduces to this rule: 2 when the
                        // player is on a char-search map or `state_` is non-zero, whether or not
                        // `searchCourse_` is set, and 0 otherwise.
                        int num10 = 0;
                        if (this.apdat_.player_.IsCharSearchMap())
                        {
                            num10 = 2;
                        }
                        else if (this.apdat_.player_.searchCourse_ != null)
                        {
                            if (this.apdat_.player_.state_ != 0)
                            {
                                num10 = 2;
                            }
                        }
                        else if (this.apdat_.player_.state_ != 0)
                        {
                            num10 = 2;
                        }
                        base.Push(this.CreateBattleEdit(num10));
                    }
                    else if (num9 == 16)
                    {
                        this.apdat_.eventList_[132].ExeEvent();
                        SubForm subForm = new SubForm(21);
                        // The type 21 list is given `mode_` -4 before it is pushed.
                        subForm.mode_ = -4;
                        base.Push(subForm);
                    }
                    else if (num9 == 17)
                    {
                        this.apdat_.eventList_[133].ExeEvent();
                        base.Push(this.CreateMasterList(0));
                    }
                    else if (num9 == 18)
                    {
                        base.Push(this.CreateEnemyGoodBay(1));
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == 19)
            {
                return this.ProBattleEdit();
            }
            else if (type_ == 21)
            {
                return this.ProEnemyList();
            }
            else if (type_ == 22)
            {
                return this.ProAreaSelect();
            }
            else if (type_ == 23)
            {
                return this.ProItemList();
            }
            else if (type_ == 24 || type_ == 26 || type_ == 32 || type_ == TYPE_SMITH_EQUIP)
            {
                return this.ProSurvivalLvUp();
            }
            else if (type_ == 25)
            {
                int[] array5 = this.FrameMenu();
                if (array5 != null)
                {
                    int num11 = array5[0];
                    // Type 25 defaults `result_` to -1, so closing or failing a check reports
                    // nothing. To use the item it must be owned. A `limit_` of 1 only runs event
                    // 7, while any other limit runs event 8 and sets `result_` 0.
                    this.result_ = -1;
                    if (num11 == 31)
                    {
                        if (0 < this.consItem_.GetNum())
                        {
                            if (this.consItem_.limit_ == 1)
                            {
                                this.apdat_.eventList_[7].ExeEvent(this.consItem_.name_);
                            }
                            else
                            {
                                this.apdat_.eventList_[8].ExeEvent(this.consItem_.name_);
                                this.result_ = 0;
                            }
                        }
                        else
                        {
                            base.Push(this.MakeDialog(Language.LT("<0>を\nもっていません", this.consItem_.name_)));
                        }
                    }
                    else if (num11 == 32)
                    {
                        // `IsCreate` 0 allows creation (`result_` 1). Value 1 shows the
                        // cannot-create dialog, and any other value shows the cannot-create-more
                        // dialog.
                        int num12 = this.consItem_.IsCreate();
                        if (num12 == 0)
                        {
                            this.result_ = 1;
                        }
                        else if (num12 == 1)
                        {
                            base.Push(this.MakeDialog(Language.LT("<0>は作成できません", this.consItem_.name_)));
                        }
                        else
                        {
                            base.Push(this.MakeDialog(Language.LT("<0>を\nこれ以上作成できません", this.consItem_.name_)));
                        }
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == 27)
            {
                return this.ProBattleEditChangeMenu();
            }
            else if (type_ == 28)
            {
                return this.ProDepartureEvent();
            }
            else if (type_ == 29)
            {
                return this.ProPlayBonus();
            }
            else if (type_ == 30)
            {
                return this.ProGoldGetDialog();
            }
            else if (type_ == 31)
            {
                int[] array6 = this.FrameMenu();
                if (array6 != null)
                {
                    int num13 = array6[0];
                    // Type 31 equipment menu: both choices require owning at least one. Choice 36
                    // also needs `CheckComp` to pass and reports 0, while choice 37 reports 1.
                    // `result_` stays -1 otherwise.
                    this.result_ = -1;
                    if (num13 == 36)
                    {
                        if (this.equipItem_.GetNum() <= 0)
                        {
                            // 「<0>を持っていません」
                            base.Push(this.MakeDialog(Language.LT("<0>を持っていません",this.equipItem_.name_)));
                        }
                        else if (this.equipItem_.CheckComp())
                        {
                            this.result_ = 0;
                        }
                        else
                        {
                            base.Push(this.MakeDialog("この装備は合成できません"));
                        }
                    }
                    else if (num13 == 37)
                    {
                        if (this.equipItem_.GetNum() <= 0)
                        {
                            // 「<0>を持っていません」
                            base.Push(this.MakeDialog(Language.LT("<0>を持っていません",this.equipItem_.name_)));
                        }
                        else
                        {
                            this.result_ = 1;
                        }
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == 33 || type_ == 36 || type_ == 37)
            {
                return this.ProEnemyState();
            }
            else if (type_ == 34)
            {
                return this.ProEquipList();
            }
            else if (type_ == 35)
            {
                return this.ProCaptureEvent();
            }
            else if (type_ == 38)
            {
                return this.ProSkillList();
            }
            else if (type_ == 39)
            {
                return this.ProResearchEnd();
            }
            else if (type_ == 14)
            {
                return this.ProNewGame();
            }
            else if (type_ == 40)
            {
                return this.ProSearchEnd();
            }
            else if (type_ == 41)
            {
                return this.ProPictureBook();
            }
            else if (type_ == 42)
            {
                int[] array7 = this.FrameMenu();
                if (array7 != null)
                {
                    int num14 = array7[0];
                    if (num14 == 26)
                    {
                        // Each id from 26 to 30 opens its matching info sub-form, and every path,
                        // matched or not, then removes the menus.
                        base.Push(new SubForm(TYPE_MY_ISLAND_INFO));
                    }
                    else if (num14 == 27)
                    {
                        base.Push(new SubForm(TYPE_MONEY_TABLE));
                    }
                    else if (num14 == 28)
                    {
                        base.Push(new SubForm(41));
                    }
                    else if (num14 == 29)
                    {
                        base.Push(new SubForm(TYPE_REBUILD_PICTURE_BOOK));
                    }
                    else if (num14 == 30)
                    {
                        base.Push(new SubForm(TYPE_TROPHY));
                    }
                    return this.apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == TYPE_INVEST_ISLAND)
            {
                return ProInvestIsland();
            }
            else if (type_ == TYPE_ACTION_MENU)
            {
                int[] arr = this.FrameMenu();
                if (arr != null)
                {
                    int menu = arr[0];
                    // The home map's shop chips are scanned once per choice. Model types 31, 29
                    // and 30 set the item, equipment and gold shop flags, and a research house
                    // counts as present when `reseachHousePos_` is non-empty. Each menu id opens
                    // its form only if the matching facility exists, and otherwise runs a
                    // dedicated event.
                    Vector maps = apdat_.player_.GetHomeMap().menuShop_;
                    bool findHouse = 0 < apdat_.player_.GetHomeMap().reseachHousePos_.Size();
                    bool itemShop = false;
                    bool equipShopFind = false;
                    bool goldShop = false;
                    for (int i = 0; i < maps.Size(); i++)
                    {
                        MapChip mapChip = (MapChip)maps.ElementAt(i);
                        if( mapChip.GetModel().CheckType(31) )
                        {
                            itemShop = true;   
                        }
                        if( mapChip.GetModel().CheckType(29) )
                        {
                            equipShopFind = true;
                        }
                        if( mapChip.GetModel().CheckType(30) )
                        {
                            goldShop = true;                          
                        }                      
                    }

                    if (menu == 21)
                    {
                        if (equipShopFind == true)
                        {
                            base.Push(new SubForm(43));
                        }
                        else
                        {
                            apdat_.eventList_[103].ExeEvent();
                        }
                    }
                    else if (menu == 22)
                    {
                        if (goldShop == true)
                        {
                            base.Push(new SubForm(TYPE_GOLD_SHOP));
                        }
                        else
                        {
                            apdat_.eventList_[104].ExeEvent();
                        }
                    }
                    else if (menu == 20)
                    {
                        if( itemShop == true )
                        {
                            base.Push(new SubForm(TYPE_ITEM_SHOP));
                        }
                        else
                        {
                            apdat_.eventList_[105].ExeEvent();
                        }
                    }
                    else if (menu == 19)
                    {
                        if (findHouse == true)
                        {
                            apdat_.eventList_[140].ExeEvent();
                            base.Push(new SubForm(17));
                        }
                        else
                        {
                            apdat_.eventList_[30].ExeEvent();
                        }
                    }
                    else if (menu == 46)
                    {
                        // Choice 46 pushes a save sub-form and then an install form, returning
                        // before menu removal.
                        base.Push(new SubForm(7));
                        return base.Push(new InstallForm(0));
                    }
                    return apdat_.RemoveAllMenuForms();
                }
            }
            else if (type_ == TYPE_ITEM_MENU)
            {
                int[] arr = FrameMenu();
                if (arr != null)
                {
                    int menu = arr[0];
                    // Ids 23, 24 and 25 map to modes 1, 2 and 3, and any other id gives mode 0.
                    // The type 23 item list receives the mode in `value1_`. Id 25 additionally
                    // runs event 175 when survival 8 exists.
                    int mode = 0;
                    if (menu == 23)
                    {
                        mode = 1; apdat_.eventList_[130].ExeEvent();
                    }
                    if (menu == 24)
                    {
                        mode = 2;
                    }
                    if (menu == 25)
                    {
                        mode = 3; apdat_.eventList_[134].ExeEvent();
                        if (apdat_.player_.GetSurvival(8) != null)
                        {
                            apdat_.eventList_[175].ExeEvent();
                        }
                    }                    
                    base.Push(new SubForm(23) { value1_ = mode } );
                    return apdat_.RemoveAllMenuForms();
                }
            }            
            else if (type_ == TYPE_ARRIVE_ISLAND)
            {
                return ProArriveIslnad();
            }
            else if (type_ == TYPE_ITEM_SHOP)
            {
                return ProItemShop();
            }            
            else if (type_ == TYPE_GOLD_SHOP)
            {
                return ProGoldShop();
            }
            else if (type_ == TYPE_CHIP_INFO)
            {
                return ProChipInfo();
            }
            else if (type_ == TYPE_OPEN_ROAD)
            {
                return ProOpenRoad();
            }
            else if (type_ == TYPE_GAME_EVENT)
            {
                return ProGameEvent();
            }
            else if (type_ == TYPE_VIEW_CHANGE)
            {
                return ProViewChange();
            }
            else if (type_ == TYPE_FIND_ISLAND)
            {
                return ProFindIsland();
            }
            else if (type_ == 43)
            {
                return ProGacha();
            }
            else if (type_ == TYPE_ISLAND_ALL_CLEAR)
            {
                return ProIslandAllClaer();
            }
            else if (type_ == 44)
            {
                // `r` is true when the handler returns false. In that case the captured area image
                // is disposed and released. Returning `!r` passes the handler's own result through
                // unchanged.
                bool r = !ProBreakArea();
                if (r && imgGameScreenFindArea_ != null)
                {
                    imgGameScreenFindArea_.Dispose();
                    imgGameScreenFindArea_ = null;
                }
                return !r;
            }
            else if (type_ == 45)
            {
                bool r = !ProFindArea();
                if (r && imgGameScreenFindArea_ != null)
                {
                    imgGameScreenFindArea_.Dispose();
                    imgGameScreenFindArea_ = null;
                }
                return !r;
            }
            else if (type_ == 46)
            {
                return ProIslandInfo();
            }
            else if (type_ == TYPE_TROPHY)
            {
                return ProTrophy();
            }
            else if (type_ == TYPE_MONEY_TABLE)
            {
                return ProMoneyTable();
            }
            else if (type_ == TYPE_MY_ISLAND_INFO)
            {
                return ProMyIslandInfo();
            }
            else if (type_ == TYPE_REBUILD_PICTURE_BOOK)
            {
                return ProRebuildPictureBook();
            }
            else if (type_ == TYPE_MASTER_LIST)
            {
                return ProMasterList();
            }
            else if (type_ == TYPE_MASTER_MENU)
            {
                return ProMasterMenu();
            }
            else if (type_ == TYPE_MASTER_HOUSE)
            {
                return ProMasterHouse();
            }
            else if (type_ == TYPE_SHOW_RESERVE_CASKET)
            {
                return ProShowReserveCasket();
            }
            else if (type_ == TYPE_CHECK_MARKET_LIST)
            {
                return ProCheckMarketList();
            }
            else if (type_ == TYPE_BATTLE_WIN)
            {
                return ProBattleWin();
            }
            else if (type_ == TYPE_OPERATIONS)
            {
                return ProOperations();
            }
            else if (type_ == TYPE_LINEUP)
            {
                return ProLineup();
            }
            else if (type_ == TYPE_MARKET_NOTES)
            {
                return ProMarketNotes();
            }
            else if (type_ == TYPE_USER_SEND)
            {
                return ProUserSend();
            }
            else if (type_ == TYPE_PASS_DECODE)
            {
                return ProPassDecode();
            }
            else if (type_ == TYPE_RECOVERY_RECEIVE)
            {
                return ProRecoveryReceive();
            }
            else if (type_ == TYPE_HTTP_CONNECT_ERR)
            {
                return ProHttpConnectErr();
            }
            else if (type_ == TYPE_REVIEW)
            {
                // Type `TYPE_REVIEW` acts only after its dialog is answered: result 0 opens a
                // store review page, and any answer closes the form.
                if (dialog_ != null)
                {
                    int result = dialog_.result_;
                    dialog_ = null;
                    if (result == 0)
                    {
                        Canvas.OpenBrowser("http://appli.docomomarket.ne.jp/f/REV001_PM1_001?uid=NULLGWDOCOMO&form.appliId=YOUR_APP_ID&fm=itp&cmpcd=AA0001");
                    }
                    return Pop();
                }
            }
            else if (type_ == TYPE_POINT_CHECK_DIALOG)
            {
                return ProPointCheckDialog();
            }
            else if (type_ == TYPE_RECEIVED_MARKET)
            {
                return ProRecivedMarket();
            }
            else if (type_ == TYPE_TOTAL_RANK)
            {
                return ProTotalRank();
            }
            else if (type_ == TYPE_AD_OFF_SHOP)
            {
                return ProAdOffShop();
            }
            else if (type_ == TYPE_VEHICLE_SELECT)
            {
                return ProVehicleSelect();
            }
            else if (type_ == TYPE_INSTALL_BONUS)
            {
                return ProInstallBonus();
            }
            else if (type_ == TYPE_USER_AGREEMENT)
            {
                return ProUserAgreement();
            }
            else if (type_ == TYPE_BONUS_OLDPURCHASE)
            {
                return ProBonusOldPurchase();
            }
            else if (type_ == TYPE_HIGH_SCORE)
            {
                return ProHighScore();
            }

            // Reached only by branches that did not return, such as menus still awaiting a choice
            // or dialogs not yet answered.
            SetSoftlabel();
            return true;
        }
        /// <summary>
        /// Public entry that forwards to the base pop, used by the branches above.
        /// </summary>
        public bool Pop()
        {
            return base.Pop();
        }
        
        public override void Draw(Graphics g)
        {
            base.Draw(g);
            int num = this.x_;
            int num2 = this.y_;
            // The offset is recomputed on every draw: it is half of `GameForm.VIEW_Y` while the
            // game form is at the bottom of the stack, and 0 otherwise.
            WINDOW_OFFSET_Y = 0;
            if (formMan_.GetForm(0) == this.apdat_.frmGame_)
            {
                WINDOW_OFFSET_Y = GameForm.VIEW_Y / 2;
            }
            bool flag = false;
            // These types draw a 240×240 window centred on the game area. For example, a 480×320
            // area offsets it by (120, 40).
            if (this.type_ == 13 || this.type_ == 27 || this.type_ == 31 || this.type_ == TYPE_MASTER_MENU || this.type_ == 25)
            {
                num += (view_.GetGameWidth() - 240) / 2;
                num2 += (view_.GetGameHeight() - 240) / 2;
                flag = true;
            }
            // The screen size fields are refreshed from the view on every draw before `_draw`
            // reads them.
            SCREEN_WIDTH = view_.GetGameWidth();
            SCREEN_HEIGHT = view_.GetGameHeight();
            // Menus that were not centred are shifted right by the view's side padding.
            if (!flag && this.IsMenu())
            {
                num += view_.GetSidePadX();
                if (this.pad_.GetMode() != 2)
                {
                }
            }
            // Moving the origin lets `_draw` work in window-local coordinates. The `finally` block
            // restores the origin to 0,0 and clears the clip even if `_draw` throws, so later
            // drawing starts from a clean state.
            g.SetOrigin((float)num, (float)num2);
            try
            {
                this._draw(g);
            }
            finally
            {
                g.SetOrigin(0f, 0f);
                g.ClearClip();
            }
        }
    }
}
