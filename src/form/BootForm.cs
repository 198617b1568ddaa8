/*
 * Runs the startup screen. A background JThread (Run) moves state_ through boot, resource load,
 * server registration and a short bow wait. Meanwhile the UI thread's Update reacts to whatever
 * state Run has reached, and Draw paints a loading scene whose progress bar comes from loadCnt_
 * and loadMax_. Init must set the state and load the scene sprites before it starts the thread.
 * Load fills AppData with resource managers and data tables unpacked from archived records. Errors
 * end in STATE_ERROR, where Update shows a dialog and exits; success ends in STATE_FINISH, which
 * opens the title form or a version-up prompt.
 */
namespace form
{
    using java.lang;
    using java.util;
    using data;
    using ext.util;
    using game;
    using kairo.common.cfg;
    using kairo.unity.ad;
    using kairo.unity.form;
    using kairo.unity.io;
    using kairo.unity.ui;
    using kairo.unity.util;
    using main;
    using system;
    using ThreadLoadResource = ext.util.ThreadLoadResource;

    using System;
    using surface;

    /// <summary>
    /// Implements JRunnable, so the same object is both the form and the body of th_. Fields such
    /// as state_, bowWait_, loadCnt_ and loadMax_ are written by that thread and read by Update and
    /// Draw without any locking.
    /// </summary>
    public class BootForm : MyFormBase, JRunnable {
        private const int WAIT = 4;
        /// <summary>
        /// Version number of this client. It is written into the save on boot, used in
        /// access-counter keys and compared with the first line of regist_; a larger number there
        /// leads to the version-up path.
        /// </summary>
        private const int CLIENT_VER = 215;
        /// <summary>
        /// Host chosen by Lib.SetHost when Config.DEBUG is set; it is also passed to
        /// KairoService.Init.
        /// </summary>
        private const string LOG_DOMAIN = "dev.app.example";
        /// <summary>
        /// Host chosen when Config.DEBUG is off.
        /// </summary>
        private const string DOMAIN = "app.example";
        private const int KEY_NUM1 = 2;
        /// <summary>
        /// Key bit masks tested with Canvas CheckKeyPulse and CheckKeyRepeat.
        /// </summary>
        private const int KEY_UP = 131072;
        private const int KEY_DOWN = 524288;
        private const int KEY_SELECT = 1048576;
        /// <summary>
        /// Touch id tag. Its bits survive the 0xFFFF0000 mask in GetTouchValue and SetTouchValue,
        /// while the low bits carry the option row index (0 or 1) set in DrawOsumaiLink.
        /// </summary>
        private const int TS_FOCUS_LISTENER = 1310720;
        /// <summary>
        /// Indexes into sysSave_.ints and bins: last version written, first-boot flag, boot
        /// counter, device id bytes, and the chip-shop bytes passed through
        /// ThreadLoadResource.Load.
        /// </summary>
        private const int SAVE_INT_VERSION_WROTE = 0;
        private const int SAVE_INT_FIRST_BOOT = 19;
        private const int SAVE_INT_BOOT_COUNT = 23;
        private const int SAVE_BIN_DEVICE_ID = 12;
        private const int SAVE_BIN_CHIP_SHOP = 16;
        /// <summary>
        /// Resource ids handed to ThreadLoadResource; each maps to one AppData resource field in
        /// the getter and setter registered in Load.
        /// </summary>
        private const int RSID_COM = 1;
        private const int RSID_CHIP = 2;
        private const int RSID_SOUND = 5;
        private const int RSID_GAME = 6;
        private const int RSID_VEHICLE = 8;
        private const int RSID_BODY = 9;
        private const int RSID_EFFECT = 10;
        private const int RSID_HEAD = 11;
        private const int RSID_ENEMY = 12;
        private const int RSID_WORLD_CHIP = 18;
        private const int RSID_WINDOW_ITEM = 22;
        private const int RSID_CHINPAN = 23;
        private const int RSID_INSTALL_BONUS = 26;
        /// <summary>
        /// Animation counter running 0..15, reset by ChangeState. Draw appends one dot for each
        /// step of 4 past 4: frames 5 to 8 give one dot, and frame 9 gives two.
        /// </summary>
        private int frame_;
        /// <summary>
        /// Incremented on each LoadBox call, wrapping below int.MaxValue.
        /// </summary>
        private int loop_;
        /// <summary>
        /// Countdown that Run sets to 5 after registration and lowers every 50 ms. While it is
        /// nonzero, Draw shows a bow pose and stops the trailing dots; 0 means no wait.
        /// </summary>
        private int bowWait_;
        /// <summary>
        /// Progress total and count for the bar in LoadBox, written by the loader thread. Load sets
        /// the total to 32, and loadCnt_ advances inside ThreadLoadResource.Load and after each
        /// data table.
        /// </summary>
        private int loadMax_;
        private int loadCnt_;
        /// <summary>
        /// Selected option in the link panel: 0 opens the store link and 1 continues. ChangeState
        /// sets it to 1 on entering STATE_OSUMAI, and touch input writes it through SetTouchValue.
        /// </summary>
        private int focus_;
        /// <summary>
        /// Created only in the LOAD step, when the service reports ad sale and a random roll below
        /// 66 out of 100 passes. It is disposed and cleared after being shown.
        /// </summary>
        private InterstitialAd interstitial_;
        /// <summary>
        /// Reply whose first line is a version number. Update and Run split it on newlines and
        /// compare that number with CLIENT_VER.
        /// </summary>
        private byte[] regist_;
        /// <summary>
        /// Message text shown by the error dialogs in Update.
        /// </summary>
        private string error_;
        /// <summary>
        /// Loader thread running Run; Run clears it in its finally block on every exit path.
        /// </summary>
        private JThread th_;
        /// <summary>
        /// Exception behind the current error. It is sent with the save data when key bit 0x800 is
        /// held on the error screen.
        /// </summary>
        private Exception e_;
        /// <summary>
        /// One pair per state value 0 to 7, indexed by ChangeState. Each pair holds indexes into
        /// AppData.softLabels_ for the two soft keys, and all pairs start as zeros.
        /// </summary>
        private static readonly int[][] softLabels_ = new int[][] {new int[2], new int[2], new int[2], new int[2], new int[2], new int[2], new int[2], new int[2]};
        /// <summary>
        /// Indexes into resLoad_.seb for the boot-scene sprites.
        /// </summary>
        private const int RESLOAD_SEB_WAVE = 0;
        private const int RESLOAD_SEB_PARTS = 1;
        private const int RESLOAD_SEB_KAIRO = 2;
        private const int RESLOAD_SEB_MAN = 3;
        /// <summary>
        /// Frame indexes passed to DrawSeb; rows of cloud_ use 2 and 3.
        /// </summary>
        private const int PARTS_SIGNBOARD = 0;
        private const int PARTS_COMPANY = 1;
        private const int PARTS_BIG_CLOUD = 2;
        private const int PARTS_CLOUD = 3;
        /// <summary>
        /// Sprites for the boot scene, read from load.dat in Init and disposed in Finish.
        /// </summary>
        private ResourceManager resLoad_;
        /// <summary>
        /// One row per cloud: frame index, x, y and a bob offset. Update flips the offset between 0
        /// and 1 every 18 frames, and LoadBox adds it to y.
        /// </summary>
        private int[][] cloud_ = new int[][] {
            new int[] {2, -16, 77, 0},
            new int[] {3, 11, 36, 0},
            new int[] {3, 62, 60, 0},
            new int[] {2, 30, 50, 0},
            new int[] {2, 166, 79, 0},
            new int[] {2, 216, 70, 0},
            new int[] {3, 206, 62, 0},
            new int[] {3, 219, 17, 0}};
        /// <summary>
        /// Run follows the order BOOT, LOAD, REGIST, then FINISH. ERROR and VERSIONUP end the app
        /// from Update, and OSUMAI shows the link panel.
        /// </summary>
        private const int STATE_BOOT = 0;
        private const int STATE_DOWNLOAD = 1;
        private const int STATE_LOAD = 2;
        private const int STATE_REGIST = 3;
        private const int STATE_ERROR = 4;
        private const int STATE_FINISH = 5;
        private const int STATE_VERSIONUP = 6;
        private const int STATE_OSUMAI = 7;
        /// <summary>
        /// Current step. ChangeState writes it from both threads, and Update, Draw and Run read it.
        /// </summary>
        private int state_;
        /// <summary>
        /// When true on the error screen, Update shows the HTTP connection dialog, which leads back
        /// to the title. Run clears it before the boot counters.
        /// </summary>
        private bool httpErr_;
        /// <summary>
        /// waveFrame_ counts Update calls; waveLoop_ is the wave sprite frame derived from it.
        /// </summary>
        private int waveLoop_;
        private int waveFrame_;
        /// <summary>
        /// Entry of linkListBase shown by the link panel; the LINK_* constants index into it.
        /// </summary>
        private string[] linkList = linkListBase[1];
        private const int LINK_LIST_FOCUS = 1;
        /// <summary>
        /// Positions within a linkListBase entry: access-counter key, store link, three lines of
        /// panel text, and a trailing value.
        /// </summary>
        private const int LINK_ACCESS = 0;
        private const int LINK_URL = 1;
        private const int LINK_WORD_0 = 2;
        private const int LINK_WORD_1 = 3;
        private const int LINK_WORD_2 = 4;
        private const int LINK_COUNT = 5;
        /// <summary>
        /// Each entry holds the fields named by the LINK_* constants, in that order.
        /// </summary>
        private static readonly string[][] linkListBase = new string[][] {
            new string[] {"osumai",
                "market://details?id=" + "net.welmelia.android.apart_ja" + "&referrer=" + "utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3Dmujin_title%26utm_campaign%3Dbanner",
                "<co=254,248,76>無料☆</co>新作アプリ登場!!",
                "｢お住まい夢物語｣",
                "夢のマンション経営ｼﾐｭﾚｰｼｮﾝ",
                "" + 24},
            new string[] {"soccer",
                "market://details?id=" + "net.welmelia.android.soccer2_ja" + "&referrer=" + "utm_source%3Dappli%26utm_medium%3Dhouse_ad%26utm_content%3Dmujin_title%26utm_campaign%3Dbanner",
                "<co=254,248,76>無料☆</co>新作アプリ登場!!",
                "｢サッカークラブ物語2｣",
                "夢の最強チームをつくろう!",
                "" + 25},
        };
        /// <summary>
        /// Holds one instance of each type created by ClassLoad. Because it is static, the list is
        /// built once per process.
        /// </summary>
        private static Vector classLoad_;
        private static ThreadLoadResource.LoadSound ce;

        /// <summary>
        /// Passes 0 to MyFormBase; all other setup happens in Init.
        /// </summary>
        public BootForm()
            : base(0) {
        }

        public override String ToString() {
            return "BootForm:" + state_;
        }

        /// <summary>
        /// Fetches the singletons and loads the system save, creating record stores and default
        /// data through InitApp when none loads. It then starts the service with the device id from
        /// the save, loads the boot-scene sprites, sets STATE_BOOT and starts the loader thread.
        /// The state must be set before th_.Start, because Run reads state_ at once to pick its
        /// first step.
        /// </summary>
        public override bool Init() {
            base.Init();
            apdat_ = AppData.GetInstance();
            canvas_ = Canvas.GetInstance();
            formMan_ = FormManager.GetInstance();
            canvas_.DecideKeyState();
            // A false result from LoadSystem is treated as having no save: InitApp builds the
            // stores and writes defaults before sysSave_ is read below.
            if (!apdat_.LoadSystem()) {
                InitApp();
            }
            KairoService ks = KairoService.GetInstance();
            // Reads the device id bytes from the save, so the save must already be loaded or
            // created.
            ks.Init(CLIENT_VER, LOG_DOMAIN, DOMAIN, ((PropertyBase)apdat_.sysSave_).bins[SAVE_BIN_DEVICE_ID], 0, cfg.MyConfig.ROOT);

            Lib.Setup(apdat_);

            Lib.SetHost(Config.DEBUG ? LOG_DOMAIN : DOMAIN);
            canvas_.SetKeyRepeatInterval(10);
            canvas_.SetKeyDoubleInterval(4);
            // Built with all-null arguments; the Load call below then fills it from load.dat.
            resLoad_ = new ResourceManager(null, null, null,
                null, null, null, null);
            // Update and LoadBox use resLoad_.seb from the first frame, so this load must finish
            // before the form starts updating.
            resLoad_.Load(Storage.Read(3,
                false, "load.dat"), 3);
            loop_ = 0;
            bowWait_ = 0;
            ChangeState(STATE_BOOT);
            error_ = null;
            regist_ = null;
            // Run executes on this thread and sets th_ to null when it ends.
            th_ = new JThread(this);
            th_.Start();
            waveLoop_ = 0;
            waveFrame_ = 0;
            Graphics.SetOutlineWidth(0.5f);
            return true;
        }

        /// <summary>
        /// Runs once per frame on the UI thread. It advances the animation counters, then acts on
        /// the state Run has reached. ERROR shows one dialog and then exits or returns to the
        /// title; VERSIONUP opens the update page and exits. FINISH hands over to the title form or
        /// a version-up prompt, and OSUMAI handles the link panel.
        /// </summary>
        public override bool Update() {
            base.Update();
            // Key 1 toggles the debug display in every state of the boot screen.
            if (canvas_.CheckKeyPulse(KEY_NUM1)) {
                Config.SHOW_DEBUG = !Config.SHOW_DEBUG;
            }
            frame_ = (frame_ + 1) % 16;
            waveFrame_ = (waveFrame_ + 1) % 2147483647;
            // The wave sprite advances one frame every 4 updates and wraps at its frame count;
            // with 6 frames, waveFrame_ 30 gives 7 % 6 = 1.
            waveLoop_ = waveFrame_ / 4 % (int)resLoad_.seb[RESLOAD_SEB_WAVE].GetMaxFrame();
            // All clouds share one bob value, so they rise and fall together.
            for (int i1 = 0; i1 < cloud_.Length; i1++) {
                int[] item1 = cloud_[i1];
                item1[3] = waveFrame_ / 18 % 2;
            }
            // Error handling spans two frames: the first pushes a dialog and keeps it in dialog_,
            // and a later frame, once this form is back on top, acts on it.
            if (state_ == STATE_ERROR) {
                // A dialog has already been shown. The HTTP one returns to the title; any other
                // ends the app after an optional report.
                if (dialog_ != null) {
                    if (dialog_.type_ == SubForm.TYPE_HTTP_CONNECT_ERR) {
                        return formMan_.ChangeCurrentForm((FormBase)apdat_.frmTitle_, false);
                    }
                    // Holding key bit 0x800 sends the save data tagged with the error.
                    if ((canvas_.GetKeypadState() & 0x800) != 0) {
                        apdat_.SendSaveData("ERR[" + e_ + "]", true, e_);
                    }
                    return formMan_.RemoveAllForms();
                }
                if (httpErr_) {
                    dialog_ = new SubForm(SubForm.TYPE_HTTP_CONNECT_ERR);
                    return formMan_.Push(dialog_);
                }
                // Once resCom_ is loaded, the game-style SubForm dialogs can be drawn. An error
                // code of -1 picks the variant built by MakeNoMymenu.
                if (apdat_.resCom_ != null) {
                    if (Http.GetErrorCode() == -1) {
                        dialog_ = SubForm.MakeNoMymenu(error_);
                    }
                    else {
                        dialog_ = SubForm.MakeDialog(error_);
                    }
                    return formMan_.Push(dialog_);
                }
                // Without resCom_, a blocking system Dialog is used instead. In the -1 case, a
                // result of 4 from Show opens the site page.
                if (Http.GetErrorCode() == -1) {
                    Dialog dia1 = new Dialog(3, "ｴﾗｰ");
                    dia1.SetText(error_);
                    if (dia1.Show() == 4) {
                        Canvas.OpenBrowser(Config.URL_SITE);
                    }
                }
                else {
                    Dialog dia2 = new Dialog(0, "ｴﾗｰ");
                    dia2.SetText(error_);
                    dia2.Show();
                    if ((canvas_.GetKeypadState() & 0x800) != 0) {
                        apdat_.SendSaveData("ERR[" + e_ + "]", true, e_);
                    }
                }
                // After a system dialog, the app closes every form.
                return formMan_.RemoveAllForms();
            }
            // Reached on the frame after the version-up prompt: opens the update page, then closes
            // every form.
            if (state_ == STATE_VERSIONUP) {
                Canvas.VersionUp(Config.URL_VERSIONUP);
                return formMan_.RemoveAllForms();
            }
            // Set by Run when its work ends. With no regist_, the title form takes over. Otherwise
            // a first line above CLIENT_VER, such as 216 against 215, pushes a prompt and moves to
            // STATE_VERSIONUP.
            if (state_ == STATE_FINISH) {
                if (regist_ == null) {
                    formMan_.ChangeCurrentForm((FormBase)apdat_.frmTitle_, false);
                }
                else {
                    String[] line1 = StringUtil.Split(JString.New(regist_), "\n");
                    if (JInteger.ParseInt(line1[0]) > CLIENT_VER) {
                        formMan_.Push((FormBase)SubForm.MakeDialog("ｱﾌﾟﾘのﾊﾞｰｼﾞｮﾝｱｯﾌﾟを行います"));
                        ChangeState(STATE_VERSIONUP);
                    }
                    else {
                        formMan_.ChangeCurrentForm((FormBase)apdat_.frmTitle_, false);
                    }
                }
            }
            else if (state_ == STATE_OSUMAI) {
                // Up and down both toggle between the two options.
                if (canvas_.CheckKeyRepeat(KEY_UP)
                        || canvas_.CheckKeyRepeat(KEY_DOWN)) {
                    focus_ = (focus_ + 1) % 2;
                }
                // Option 0 counts the access under linkList[0] and opens linkList[1], staying on
                // this panel if the browser opens. A failure to open, or choosing option 1, moves
                // on to STATE_FINISH. A failing access count is only logged, and only in debug
                // builds.
                if (canvas_.CheckKeyPulse(KEY_SELECT)) {
                    if (focus_ == 0) {
                        try {
                            cfg.MyConfig
                                    .ConnectAccessCounter(linkList[0]);
                        }
                        catch (Exception e) {
                            if (Config.DEBUG) {
                                Log.Info(e);
                            }
                        }
                        try {
                            Canvas.OpenBrowser(linkList[1]);
                        }
                        catch (Exception) {
                            ChangeState(STATE_FINISH);
                        }
                    }
                    else {
                        ChangeState(STATE_FINISH);
                    }
                }
            }
            // Paces the UI loop at 50 ms per frame; the error and version-up branches return
            // before reaching it.
            JThread.Sleep(50);
            return true;
        }

        /// <summary>
        /// Clears a 240-wide strip in dark blue, centres a 240x240 origin in the game view, then
        /// draws the loading scene with a caption for the current state. BOOT, ERROR, FINISH and
        /// VERSIONUP draw only the background. In LOAD and REGIST, the trailing dots stop while
        /// bowWait_ is nonzero.
        /// </summary>
        public override void Draw(Graphics g) {
            base.Draw(g);
            g.SetColor(Graphics.GetColorOfRGB(0x00, 0x14, 0x42));
            g.FillRect(0, 0, 240, view_.GetGameHeight());
            // The origin offset centres the 240x240 scene; a 240x320 view gives (0, 40).
            g.SetOrigin((view_.GetGameWidth() - 240) / 2, (view_.GetGameHeight() - 240) / 2);
            if (state_ == STATE_BOOT) {
            }
            else if (state_ == STATE_DOWNLOAD) {
                String str1 = "初回起動中";
                str1 = Language.LT(str1, string.Empty);
                for (int i4 = 4; i4 < frame_; i4 += 4) {
                    str1 += ".";
                }
                // The bar shows loadCnt_ out of loadMax_ as both change during Load.
                LoadBox(g, str1, loadCnt_, loadMax_, 0);
            }
            else if (state_ == STATE_LOAD) {
                String str2 = "ｱﾌﾟﾘ起動中";
                str2 = Language.LT(str2, string.Empty);
                for (int i5 = 4; (i5 < frame_) && (bowWait_ == 0); i5 += 4) {
                    str2 += ".";
                }
                LoadBox(g, str2, loadCnt_, loadMax_, 0);
            }
            else if (state_ == STATE_REGIST) {
                // Uses a smaller font for English text. No progress bar is drawn because the
                // totals passed are 0.
                g.PushFont(Language.English() ? 10 : 11);
                String str4 = "ﾊﾞｰｼﾞｮﾝﾁｪｯｸ中";
                str4 = Language.LT(str4, string.Empty);
                for (int i7 = 4; (i7 < frame_) && (bowWait_ == 0); i7 += 4) {
                    str4 += ".";
                }
                LoadBox(g, str4, 0, 0, -8);
            }
            else if (state_ == STATE_OSUMAI) {
                // Scene drawn with no caption, with the link panel painted over it.
                LoadBox(g, string.Empty, 0, 0, -8);
                DrawOsumaiLink(g);
            }
        }

        public override bool Resume() {
            base.Resume();
            return true;
        }

        /// <summary>
        /// Releases the boot-scene sprites. resLoad_ is null afterwards, so Update and Draw must
        /// not run on this form again.
        /// </summary>
        public override bool Finish() {
            base.Finish();
            if (resLoad_ != null) {
                resLoad_.Dispose();
            }
            resLoad_ = null;
            return true;
        }

        /// <summary>
        /// Draws the scene in this order: wave, clouds, signboard, company, walker, figure,
        /// progress bar, caption. Six wave tiles placed 40 px apart cover 240 px. The bar appears
        /// only when num &gt; 0, with width cnt*64/num, so 16 of 32 gives 32 px.
        /// </summary>
        public void LoadBox(Graphics g, String str, int cnt, int num, int fontOff) {
            loop_ = (loop_ + 1) % 2147483647;
            for (int i1 = 0; i1 < 6; i1++) {
                resLoad_.DrawSeb(g, 40 * i1, 0, RESLOAD_SEB_WAVE, waveLoop_
                        % (int)resLoad_.seb[RESLOAD_SEB_WAVE].GetMaxFrame());
            }
            for (int i2 = 0; i2 < cloud_.Length; i2++) {
                int[] item = cloud_[i2];
                resLoad_.DrawSeb(g, item[1], item[2] + item[3],
                        PARTS_COMPANY, item[0]);
            }
            resLoad_.DrawSeb(g, 72, 108, PARTS_COMPANY, PARTS_SIGNBOARD);
            resLoad_.DrawSeb(g, 95, 228, PARTS_COMPANY, PARTS_COMPANY);
            resLoad_.DrawSeb(g, 227, 142
                    + waveFrame_ / 8 % 2, RESLOAD_SEB_MAN);
            // The idle figure bobs every 4 frames. While bowWait_ counts down, it shows pose 5 -
            // bowWait_ capped at 2: 5 gives 0, 4 gives 1, and 3 to 1 give 2.
            if (bowWait_ == 0) {
                resLoad_.DrawSeb(g, 25, 147 + waveFrame_ / 4 % 2,
                        RESLOAD_SEB_KAIRO, PARTS_SIGNBOARD);
            }
            else {
                int i3 = 5 - bowWait_;
                if (i3 > 2) {
                    i3 = 2;
                }
                resLoad_.DrawSeb(g, 25, 147,
                        RESLOAD_SEB_KAIRO, i3);
            }
            // The bar sits at (90, 133) and is 64 px wide when full. It has a dark band one pixel
            // lower, then four 1-pixel rows in brightening reds.
            if (num > 0) {
                int i4 = 64;
                int i5 = 90;
                int i6 = 133;
                int i7 = (cnt * i4) / num;
                g.SetColor(Graphics.GetColorOfRGB(0x2F, 0x07, 0x05));
                g.FillRect(i5, i6 + 1, i7, 4);
                g.SetColor(Graphics.GetColorOfRGB(0xFF, 0x00, 0x00));
                g.FillRect(i5, i6, i7, 1);
                g.SetColor(Graphics.GetColorOfRGB(0xFF, 0x26, 0x1C));
                g.FillRect(i5, i6 + 1, i7, 1);
                g.SetColor(Graphics.GetColorOfRGB(0xFF, 0x56, 0x3F));
                g.FillRect(i5, i6 + 2, i7, 1);
                g.SetColor(Graphics.GetColorOfRGB(0xFF, 0x78, 0x53));
                g.FillRect(i5, i6 + 3, i7, 1);
            }
            g.SetColor(Graphics.GetColorOfRGB(0xB6, 0x97, 0x68));
            // A light copy one pixel lower, then a dark copy on top, gives the caption a shadow.
            g.DrawString(str, 87 + fontOff, 120);
            g.SetColor(Graphics.GetColorOfRGB(0x1E, 0x1E, 0x1E));
            g.DrawString(str, 87 + fontOff, 119);
            g.SetClip(45, 0, 151, 240);
            g.ClearClip();
        }

        /// <summary>
        /// Resets frame_ and resets focus_ to 0, or to 1 for the link panel so the continue option
        /// starts selected. It then sets the soft labels from softLabels_[state], so state must be
        /// 0 to 7. Called from both threads.
        /// </summary>
        private void ChangeState(int state) {
            focus_ = 0;
            if (state == STATE_OSUMAI) {
                focus_ = 1;
            }
            int[] a1 = softLabels_[state];
            SetSoftLabel(main.AppData.softLabels_[a1[0]], main.AppData.softLabels_[a1[1]], null, null);
            state_ = state;
            frame_ = 0;
        }

        /// <summary>
        /// Creates the record store, opens store 0 and adds five records: one with argument 20480
        /// and four with 120*1024 = 122880. The store is closed even if adding fails, and then
        /// default system data is built and saved.
        /// </summary>
        private void InitApp() {
            RecordStore.CreateRecordStore();

            RecordStore recordStore1 = null;
            try {
                recordStore1 =
                        RecordStore.OpenRecordStore(0);
                recordStore1.AddRecord(20480);
                int i1 = 120;
                recordStore1.AddRecord(i1 * 1024);
                recordStore1.AddRecord(i1 * 1024);
                recordStore1.AddRecord(i1 * 1024);
                recordStore1.AddRecord(i1 * 1024);
            }
            finally {
                if (recordStore1 != null) {
                    recordStore1.CloseRecordStore();
                }
                recordStore1 = null;
            }
            apdat_.InitSystemSaveData();
            apdat_.SaveSystem();
        }

        /// <summary>
        /// Body of th_. Each step checks state_, so the order is fixed. BOOT writes the client
        /// version into the save, LOAD loads resources and may show an ad, and REGIST starts the
        /// service and reports boot counts and scores. A short bow wait then ends in STATE_FINISH.
        /// A failing step sets error_ and e_, switches to STATE_ERROR and returns.
        /// </summary>
        public void Run() {
            loadMax_ = 0;
            loadCnt_ = 0;
            // Runs first, before any state step.
            ClassLoad();
            try {
                if (state_ == STATE_BOOT) {
                    try {
                        // Only raises the stored version; a saved value above CLIENT_VER is left
                        // unchanged.
                        if (apdat_.sysSave_.ints[SAVE_INT_VERSION_WROTE] < CLIENT_VER) {
                            apdat_.sysSave_.ints[SAVE_INT_VERSION_WROTE] = CLIENT_VER;
                            apdat_.SaveSystem();
                        }
                        ChangeState(STATE_LOAD);
                    }
                    catch (Exception ex) {
                        if (Config.PRINT) {
                            Log.Info(ex);
                        }
                        e_ = ex;
                        error_ = "読み込みに失敗しました。";
                        ChangeState(STATE_ERROR);
                        return;
                    }
                }
                if (state_ == STATE_LOAD) {
                    try {
                        // The ad load starts before Load, and its state is polled only after Load
                        // returns. The roll passes for values 0 to 65, about two times in three.
                        if (KairoService.GetInstance().IsAdmobSale()
                            && Lib.Random(100) < 66){
                            interstitial_ = new InterstitialAd();
                            string unit1 = "@ja ADMOB_UNIT_ID_JA @en ADMOB_UNIT_ID_EN";
                            interstitial_.SetAdUnitId("ADMOB_UNIT_ID_JA"
                                    + unit1);
                            interstitial_.Load();
                        }
                        Load();
                        JThread.Sleep(100);
                        // The state moves to REGIST before the ad is shown, so Draw already shows
                        // the version-check caption.
                        ChangeState(STATE_REGIST);
                    }
                    catch (Exception ex) {
                        if (Config.PRINT) {
                            Log.Info(ex);
                        }
                        e_ = ex;
                        Log.Info("" + e_, null);
                        error_ = "読み込みに失敗しました。";
                        ChangeState(STATE_ERROR);
                        return;
                    }
                    // Waits in 10 ms steps while the ad is loading, then shows it. Any failure is
                    // ignored, and the ad is disposed either way.
                    if (interstitial_ != null) {
                        try {
                            while (interstitial_.GetState()
                                    == InterstitialAd.State.LOADING) {
                                JThread.Sleep(10);
                            }
                            interstitial_.Show();
                        }
                        catch (Exception e1) {
                            // do nothing.
                        }
                        finally {
                            if (interstitial_ != null) {
                                interstitial_.Dispose();
                                interstitial_ = null;
                            }
                        }
                    }
                }
                if (state_ == STATE_REGIST) {
                    try {
                        KairoService ks = KairoService.GetInstance();
                        // The root check stops the boot outside debug builds, saving the system
                        // data first.
                        if (ks.CheckRoot() && (!Config.DEBUG)) {
                            apdat_.SaveSystem();
                            error_ = "起動できません \n Root端末の場合は解除して下さい";
                            e_ = new Exception("root check");
                            ChangeState(STATE_ERROR);
                            return;
                        }
                        ks.Start();
                        // No forms left means the app is closing, so the rest of the boot is
                        // skipped.
                        if (formMan_.GetFormsNum() == 0) {
                            return;
                        }
                    }
                    catch (Exception ex) {
                        if (Config.PRINT) {
                            Log.Info(ex);
                        }
                        e_ = ex;
                        // For a failure in this step, the error text comes from Http.
                        error_ = Http.GetErrorText();
                        ChangeState(STATE_ERROR);
                        return;
                    }
                    // Boot counting and score upload. Failures here are only logged, so the boot
                    // still finishes.
                    try {
                        httpErr_ = false;
                        // On first boot, the flag and count are set to 1 and first_boot_215 is
                        // counted. Later boots add 1 to the count, wrapping at int.MaxValue, and
                        // count boot_215.
                        if (apdat_.sysSave_.ints[SAVE_INT_FIRST_BOOT] == 0) {
                            apdat_.sysSave_.ints[SAVE_INT_FIRST_BOOT] = 1;
                            apdat_.sysSave_.ints[SAVE_INT_BOOT_COUNT] = 1;
                            apdat_.SaveSystem();
                            cfg.MyConfig.ConnectAccessCounter("first_boot_"
                                    + CLIENT_VER);
                        }
                        else {
                            apdat_.sysSave_.ints[SAVE_INT_BOOT_COUNT] = (apdat_.sysSave_
                                    .ints[SAVE_INT_BOOT_COUNT] + 1)
                                    % int.MaxValue;
                            apdat_.SaveSystem();
                            cfg.MyConfig.ConnectAccessCounter("boot_"
                                    + CLIENT_VER);
                        }
                        // Only totals above 0 and below 1500000 are sent. The weekly reply is
                        // split on commas into three longs, so "12,340,9876" gives rankInfo_ {12,
                        // 340, 9876}. Other totals leave rankInfo_ null.
                        long total1 = apdat_.sysSave_.lngs[0];
                        apdat_.rankInfo_ = null;
                        int i2 = 1500000;
                        if ((total1 > 0) && (total1 < i2)) {
                            String str1 = cfg.MyConfig
                                    .SendWeeklyScore(total1);
                            if ((str1 == null) && (Config.DEBUG)) {
                                Log.Info("今週のランキング取得失敗", null);
                            }
                            if (str1 != null) {
                                String[] chalist1 = StringUtil.Split(
                                        JString.New(str1), ",");
                                apdat_.rankInfo_ = new long[3];
                                apdat_.rankInfo_[0] = JLong
                                        .ParseLong(chalist1[0]);
                                apdat_.rankInfo_[1] = JLong
                                        .ParseLong(chalist1[1]);
                                apdat_.rankInfo_[2] = JLong
                                        .ParseLong(chalist1[2]);
                            }
                            cfg.MyConfig.SendTotalScore(total1);
                        }
                        else if ((i2 <= total1) && (Config.DEBUG)) {
                            Log.Info("rank score over point=" + i2 + " < "
                                    + total1, null);
                        }
                    }
                    catch (Exception ex) {
                        if (Config.PRINT) {
                            Log.Info(ex);
                        }
                    }
                }
                try {
                    // A bow wait of 5 steps, skipped when regist_ reports a newer version or
                    // cannot be parsed.
                    bowWait_ = 5;
                    if (regist_ != null) {
                        String[] line1 = StringUtil.Split(JString.New(regist_), "\n");
                        if (JInteger.ParseInt(line1[0]) > CLIENT_VER) {
                            bowWait_ = 0;
                        }
                    }
                }
                catch (Exception e2) {
                    bowWait_ = 0;
                }
                // Five steps of 50 ms, about 250 ms in all; the select key ends it early. Draw
                // reads bowWait_ to pick the pose.
                while (bowWait_ > 0) {
                    try {
                        JThread.Sleep(50);
                    }
                    catch (System.Threading.ThreadAbortException e3) {
                    }
                    bowWait_--;
                    if (canvas_.CheckKeyPulse(KEY_SELECT)) {
                        bowWait_ = 0; // キャンセル
                    }
                }
                // Hands control to Update, which opens the title or the version-up prompt.
                ChangeState(STATE_FINISH);
            }
            finally {
                th_ = null;
            }
        }
        
        /// <summary>
        /// Called by Run on the loader thread. It sets a progress total of 32 and loads the
        /// resource managers through ThreadLoadResource, using callbacks mapped to AppData fields.
        /// It then unpacks skill effects and the data tables from archived records, adding to
        /// loadCnt_ as they finish. Any exception reaches Run, which shows the error screen.
        /// Finally it links courses to areas and areas to islands, which needs those three lists
        /// already filled.
        /// </summary>
        public void Load() {
            loadMax_ = 32;
            loadCnt_ = 0;
            JThread.Sleep(100);
            JSystem.Gc();
            JThread.Sleep(100);

            // Pairs of resource id and a second value passed to ThreadLoadResource.Init; only
            // RSID_CHIP has a value other than -1.
            Int32[][] optional1 = new Int32[][] {
                    new Int32[] { RSID_COM,
                    -1 },
                    new Int32[] { RSID_CHIP, 512 },
                    new Int32[] { RSID_VEHICLE,
                    -1 },
                    new Int32[] { RSID_BODY, -1 },
                    new Int32[] { RSID_HEAD, -1 },
                    new Int32[] { RSID_GAME, -1 },
                    new Int32[] { RSID_EFFECT,
                    -1 },
                    new Int32[] { RSID_ENEMY,
                    -1 },
                    new Int32[] { RSID_WORLD_CHIP,
                    -1 },
                    new Int32[] { RSID_WINDOW_ITEM,
                    -1 },
                    new Int32[] { RSID_CHINPAN,
                    -1 },
                    new Int32[] { RSID_INSTALL_BONUS,
                    -1 },
                    new Int32[] { RSID_SOUND,
                    -1 } };
            ThreadLoadResource.Init(optional1, null, null);
            // Getter the loader uses to read the current manager for an id; unknown ids give null.
            ThreadLoadResource
                    .RegistGetFunc(new ThreadLoadResource.GetResourceManager((rsId) => {
                        switch (rsId) {
                        case RSID_COM:
                            return apdat_.resCom_;

                        case RSID_CHIP:
                            return apdat_.resChip_;

                        case RSID_VEHICLE:
                            return apdat_.resVehicle_;

                        case RSID_BODY:
                            return apdat_.resBody_;

                        case RSID_HEAD:
                            return apdat_.resHead_;

                        case RSID_GAME:
                            return apdat_.resGame_;

                        case RSID_EFFECT:
                            return apdat_.resEffect_;

                        case RSID_ENEMY:
                            return apdat_.resEnemy_;

                        case RSID_WORLD_CHIP:
                            return apdat_.resWorldChip_;

                        case RSID_WINDOW_ITEM:
                            return apdat_.resWindowItem_;

                        case RSID_CHINPAN:
                            return apdat_.resChinpan_;

                        case RSID_INSTALL_BONUS:
                            return apdat_.resInstallBonus_;

                        case RSID_SOUND:
                            return apdat_.resSound_;
                        }
                        return null;
                    }));
            // Setter that stores a loaded manager in AppData. An id not listed throws, which stops
            // Load.
            ThreadLoadResource
                    .RegistSetFunc(new ThreadLoadResource.SetResourceManager((rsId, res) => {
                        switch (rsId) {
                        case RSID_COM:
                            apdat_.resCom_ = res;
                            break;

                        case RSID_CHIP:
                            apdat_.resChip_ = res;
                            break;

                        case RSID_VEHICLE:
                            apdat_.resVehicle_ = res;
                            break;

                        case RSID_BODY:
                            apdat_.resBody_ = res;
                            break;

                        case RSID_HEAD:
                            apdat_.resHead_ = res;
                            break;

                        case RSID_GAME:
                            apdat_.resGame_ = res;
                            break;

                        case RSID_EFFECT:
                            apdat_.resEffect_ = res;
                            break;

                        case RSID_ENEMY:
                            apdat_.resEnemy_ = res;
                            break;

                        case RSID_WORLD_CHIP:
                            apdat_.resWorldChip_ = res;
                            break;

                        case RSID_WINDOW_ITEM:
                            apdat_.resWindowItem_ = res;
                            break;

                        case RSID_CHINPAN:
                            apdat_.resChinpan_ = res;
                            break;

                        case RSID_INSTALL_BONUS:
                            apdat_.resInstallBonus_ = res;
                            break;

                        case RSID_SOUND:
                            apdat_.resSound_ = res;
                            break;

                        default:
                            throw new Exception("未対応のリソースID : " + rsId);
                        }
                    }));
            // Custom loading for the sound resource. After the file loads, sounds not found in
            // AppData.BGM get type 1. Sounds found get type 0 and loop -1 unless that BGM entry is
            // 2, 5 or 25. Null slots are skipped.
            ThreadLoadResource.RegistLoadSound(RSID_SOUND,
                    (res) => {
                        res.Load(main.AppData.RSFILENAMESS[1][RSID_SOUND],
                                3);
                        for (int i1 = 0; i1 < res.sound.Length; i1++) {
                            int i2 = main.AppData.Search(main.AppData.BGM,
                                    i1);
                            if (res.sound[i1] == null) {
                                continue;
                            }
                            if (i2 == -1) {
                                res.sound[i1]
                                        .SetSoundType(1);
                            }
                            else {
                                res.sound[i1]
                                        .SetSoundType(0);
                                if ((main.AppData.BGM[i2] != 2)
                                        && (main.AppData.BGM[i2] != 5)
                                        && (main.AppData.BGM[i2] != 25)) {
                                    res.sound[i1].SetLoop(-1);
                                }
                            }
                        }
                    });
            // Passes in the saved chip-shop bytes and stores the returned bytes back before
            // saving. loadCnt_ and loadMax_ go by ref, so the bar tracks this load.
            byte[] b1 = ThreadLoadResource.Load(((PropertyBase)apdat_.sysSave_).bins[SAVE_BIN_CHIP_SHOP],
                    ref loadCnt_, ref loadMax_);
            ((PropertyBase)apdat_.sysSave_).bins[SAVE_BIN_CHIP_SHOP] = b1;
            apdat_.SaveSystem();
            loadCnt_++;
            main.AppData.Gc();

            // Skill effects: list.inf in record (1, 21) names the entries, and each is unpacked in
            // list order into skillEffectList_.
            JarInflater ji1 = new JarInflater(RecordStore.ReadRecord(
                    1, 21));
            String[] chalist1 = StringUtil.LoadStringArray(ji1
                    .GetInputStream("list.inf"), true);
            apdat_.skillEffectList_ = new SkillEffect[chalist1.Length];
            for (int i2 = 0; i2 < chalist1.Length; i2++) {
                String str1 = JString.New(ji1.GetData(chalist1[i2]));
                apdat_.skillEffectList_[i2] = SkillEffect.UnPack(str1);
            }
            ji1.Close();
            ji1 = null;
            main.AppData.Gc();
            // The main data archive is record 0 of store 1; its scr.inf lists the table files in
            // the order they are read below.
            RecordStore recordStore1 = RecordStore.OpenRecordStore(
                    1);
            byte[] b2 = recordStore1.ReadRecord(0);
            recordStore1.CloseRecordStore();
            ji1 = null;

            loadCnt_++;
            // Index into chalist2. Every table read takes the next name, so the order of reads
            // must match scr.inf. On failure, jiGetNum1 - 1 names the file that was being read.
            int jiGetNum1 = 0;
            try {
                ji1 = new JarInflater(b2);
                String[] chalist2 = StringUtil.LoadStringArray(ji1,
                        "scr.inf", true);

                String[] chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.chipModel_ = new ChipModel[chalist3.Length];
                for (int i3 = 0; i3 < apdat_.chipModel_.Length; i3++) {
                    apdat_.chipModel_[i3] = ChipModel
                            .UnPack(chalist3[i3]);
                    // SEA_INDEX gets the index of the last chip model that passes CheckType(20),
                    // counted in the list as unpacked, before AdjustDataList.
                    if (apdat_.chipModel_[i3]
                            .CheckType(20)) {
                        ChipModel.SEA_INDEX = i3;
                    }
                }
                // AdjustDataList is given a different second argument for each table (0 here), and
                // its result replaces the array.
                apdat_.chipModel_ = (ChipModel[])apdat_
                        .AdjustDataList(apdat_.chipModel_,
                                0);
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.vehicleList_ = new VehicleModel[chalist3.Length];
                for (int i4 = 0; i4 < apdat_.vehicleList_.Length; i4++) {
                    apdat_.vehicleList_[i4] = VehicleModel
                            .UnPack(chalist3[i4]);
                }
                apdat_.vehicleList_ = (VehicleModel[])apdat_
                        .AdjustDataList(apdat_.vehicleList_,
                                2);
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.charList_ = new data.Character[chalist3.Length];
                for (int i5 = 0; i5 < apdat_.charList_.Length; i5++) {
                    apdat_.charList_[i5] = data.Character.UnPack(chalist3[i5]);
                }
                apdat_.charList_ = (data.Character[])apdat_.AdjustDataList(
                        apdat_.charList_, 3);
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.survivalList_ = new Survival[chalist3.Length];
                for (int i6 = 0; i6 < apdat_.survivalList_.Length; i6++) {
                    apdat_.survivalList_[i6] = new Survival();
                    apdat_.survivalList_[i6].UnPack(chalist3[i6]);
                }
                apdat_.survivalList_ = (Survival[])apdat_.AdjustDataList(
                        apdat_.survivalList_,
                        4);
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.enemyList_ = new Enemy[chalist3.Length];
                for (int i7 = 0; i7 < apdat_.enemyList_.Length; i7++) {
                    apdat_.enemyList_[i7] = Enemy.UnPack(chalist3[i7]);
                }
                apdat_.enemyList_ = (Enemy[])apdat_.AdjustDataList(
                        apdat_.enemyList_, 5);
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.stageList_ = new Stage[chalist3.Length];
                for (int i8 = 0; i8 < apdat_.stageList_.Length; i8++) {
                    apdat_.stageList_[i8] = Stage.UnPack(chalist3[i8]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.groupList_ = new Group[chalist3.Length];
                for (int i9 = 0; i9 < apdat_.groupList_.Length; i9++) {
                    apdat_.groupList_[i9] = Group.UnPack(chalist3[i9]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.courseList_ = new Course[chalist3.Length];
                for (int i10 = 0; i10 < apdat_.courseList_.Length; i10++) {
                    apdat_.courseList_[i10] = Course
                            .UnPack(chalist3[i10]);
                }
                apdat_.courseList_ = (Course[])apdat_.AdjustDataList(
                        apdat_.courseList_,
                        8);
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.motionList_ = new Motion[chalist3.Length];
                for (int i11 = 0; i11 < apdat_.motionList_.Length; i11++) {
                    apdat_.motionList_[i11] = Motion.UnPack(chalist3[i11]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.islandList_ = new Island[chalist3.Length];
                for (int i12 = 0; i12 < apdat_.islandList_.Length; i12++) {
                    apdat_.islandList_[i12] = Island.UnPack(chalist3[i12]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.worldChipModelList_ = new WorldChipModel[chalist3.Length];
                for (int i13 = 0; i13 < apdat_.worldChipModelList_.Length; i13++) {
                    apdat_.worldChipModelList_[i13] = WorldChipModel
                            .UnPack(chalist3[i13]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.talkList_ = new Talk[chalist3.Length];
                for (int i14 = 0; i14 < apdat_.talkList_.Length; i14++) {
                    apdat_.talkList_[i14] = Talk.UnPack(chalist3[i14]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.eventList_ = new FixEvent[chalist3.Length];
                for (int i15 = 0; i15 < apdat_.eventList_.Length; i15++) {
                    apdat_.eventList_[i15] = FixEvent.UnPack(chalist3[i15]);
                }
                apdat_.eventList_ = (FixEvent[])apdat_.AdjustDataList(
                        apdat_.eventList_,
                        6);
                loadCnt_++;
                // Event messages store line breaks as tabs, which are turned back into newlines
                // here.
                AppData.eventMsgs_ = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                for (int i16 = 0; i16 < AppData.eventMsgs_.Length; i16++) {
                    AppData.eventMsgs_[i16] = AppData.eventMsgs_[i16].Replace(
                            '\t', '\n');
                }
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.newsList_ = new News[chalist3.Length];
                for (int i17 = 0; i17 < apdat_.newsList_.Length; i17++) {
                    apdat_.newsList_[i17] = News.UnPack(chalist3[i17]);
                }
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.searchEventList_ = new SearchEvent[chalist3.Length];
                for (int i18 = 0; i18 < apdat_.searchEventList_.Length; i18++) {
                    apdat_.searchEventList_[i18] = SearchEvent
                            .UnPack(chalist3[i18]);
                }
                apdat_.searchEventList_ = (SearchEvent[])apdat_
                        .AdjustDataList(apdat_.searchEventList_,
                                7);
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.skillList_ = new Skill[chalist3.Length];
                for (int i21 = 0; i21 < apdat_.skillList_.Length; i21++) {
                    apdat_.skillList_[i21] = Skill.UnPack(chalist3[i21]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.researchList_ = new Research[chalist3.Length];
                for (int i22 = 0; i22 < apdat_.researchList_.Length; i22++) {
                    apdat_.researchList_[i22] = new Research();
                    apdat_.researchList_[i22].UnPack(chalist3[i22]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.consList_ = new Consumables[chalist3.Length];
                for (int i23 = 0; i23 < apdat_.consList_.Length; i23++) {
                    apdat_.consList_[i23] = Consumables
                            .UnPack(chalist3[i23]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.areaList_ = new Area[chalist3.Length];
                for (int i24 = 0; i24 < apdat_.areaList_.Length; i24++) {
                    apdat_.areaList_[i24] = Area.UnPack(chalist3[i24]);
                }
                apdat_.areaList_ = (Area[])apdat_.AdjustDataList(
                        apdat_.areaList_, 9);
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.clientList_ = new Client[chalist3.Length];
                for (int i25 = 0; i25 < apdat_.clientList_.Length; i25++) {
                    apdat_.clientList_[i25] = Client.UnPack(chalist3[i25]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.equipList_ = new Equip[chalist3.Length];
                for (int i26 = 0; i26 < apdat_.equipList_.Length; i26++) {
                    apdat_.equipList_[i26] = Equip.UnPack(chalist3[i26]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.skillGroup_ = new SkillGroup[chalist3.Length];
                for (int i27 = 0; i27 < apdat_.skillGroup_.Length; i27++) {
                    apdat_.skillGroup_[i27] = SkillGroup
                            .UnPack(chalist3[i27]);
                }
                loadCnt_++;
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                // In the help text, tabs become newlines and semicolons become commas. Only the
                // first entry is used, split into lines.
                for (int i28 = 0; i28 < chalist3.Length; i28++) {
                    chalist3[i28] = chalist3[i28].Replace('\t', '\n');
                    chalist3[i28] = chalist3[i28].Replace(';', ',');
                }
                apdat_.helpText_ = StringUtil.Split(chalist3[0], "\n",
                        false, true, false);
                apdat_.occupationList_ = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.rebuildList_ = new Rebuild[chalist3.Length];
                for (int i29 = 0; i29 < apdat_.rebuildList_.Length; i29++) {
                    apdat_.rebuildList_[i29] = Rebuild.UnPack(chalist3[i29]);
                }
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.harvestList_ = new Harvest[chalist3.Length];
                for (int i30 = 0; i30 < apdat_.harvestList_.Length; i30++) {
                    apdat_.harvestList_[i30] = Harvest.UnPack(chalist3[i30]);
                }
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.trophyList_ = new Trophy[chalist3.Length];
                for (int i31 = 0; i31 < apdat_.trophyList_.Length; i31++) {
                    apdat_.trophyList_[i31] = Trophy.UnPack(chalist3[i31]);
                }
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                apdat_.lineupList_ = new Lineup[chalist3.Length];
                for (int i32 = 0; i32 < apdat_.lineupList_.Length; i32++) {
                    apdat_.lineupList_[i32] = Lineup.UnPack(chalist3[i32]);
                }
                chalist3 = StringUtil.LoadStringArray(ji1,
                        chalist2[jiGetNum1++], true);
                // Same conversion for the notes, but the first entry is split on commas.
                for (int i33 = 0; i33 < chalist3.Length; i33++) {
                    chalist3[i33] = chalist3[i33].Replace('\t', '\n');
                    chalist3[i33] = chalist3[i33].Replace(';', ',');
                }
                apdat_.notesList_ = StringUtil.Split(chalist3[0], ",",
                        false, true, false);
                // install.txt is read by its own name, not through scr.inf.
                String[] download1 =
                    StringUtil.LoadStringArray(ji1, "install.txt", true);
                apdat_.installList_ = new Install[download1.Length];
                for (int i34 = 0; i34 < apdat_.installList_.Length; i34++) {
                    apdat_.installList_[i34] = new Install();
                    apdat_.installList_[i34]
                            .DataLoad(new ext.util.StringArrayStream(
                                    download1[i34]));
                }
            }
            catch (Exception e) {
                // In debug builds, logs which scr.inf entry failed, then rethrows so Run reports
                // the error. The archive is closed either way.
                if (Config.DEBUG) {
                    Log.Info("xls load err : " + (jiGetNum1 - 1), null);
                }
                throw e;
            }
            finally {
                if (ji1 != null) {
                    ji1.Close();
                }
                ji1 = null;
            }
            JThread.Sleep(100);
            JSystem.Gc();
            JThread.Sleep(100);
            // Back-links: every course listed by an area gets that area's index. Area 3 listing
            // courses 7 and 8 sets their areaIndex_ to 3. Null areas are skipped.
            for (int i1 = 0; i1 < apdat_.areaList_.Length; i1++) {
                Area obj1 = apdat_.areaList_[i1];
                if (obj1 == null) {
                    continue;
                }
                for (int i2 = 0; i2 < obj1.course_.Length; i2++) {
                    apdat_.courseList_[obj1.course_[i2]].areaIndex_ = i1;
                }
            }
            // In the same way, each area listed by an island gets islandIndex_ set to that
            // island's index.
            for (int i2 = 0; i2 < apdat_.islandList_.Length; i2++) {
                int[] h1 = apdat_.islandList_[i2].area_;
                for (int i3 = 0; i3 < h1.Length; i3++) {
                    apdat_.areaList_[h1[i3]].islandIndex_ = i2;
                }
            }
        }

        /// <summary>
        /// Creates one instance of each listed data, game and form type on the first call and keeps
        /// them in the static classLoad_. Later calls do nothing.
        /// </summary>
        private void ClassLoad() {
            if (classLoad_ == null) {
                classLoad_ = new Vector();
                classLoad_.AddElement(new Area());
                classLoad_.AddElement(new BaseData());
                classLoad_.AddElement(new data.Character());
                classLoad_.AddElement(new ChipModel());
                classLoad_.AddElement(new Client());
                classLoad_.AddElement(new Consumables());
                classLoad_.AddElement(new Course());
                classLoad_.AddElement(new Enemy());
                classLoad_.AddElement(new Equip());
                classLoad_.AddElement(new FixEvent());
                classLoad_.AddElement(new Group());
                classLoad_.AddElement(new Harvest());
                classLoad_.AddElement(new Island());
                classLoad_.AddElement(new Lineup());
                classLoad_.AddElement(new Motion());
                classLoad_.AddElement(new News());
                classLoad_.AddElement(new Rebuild());
                classLoad_.AddElement(new Research());
                classLoad_.AddElement(new SearchEvent());
                classLoad_.AddElement(new Skill());
                classLoad_.AddElement(new SkillEffect());
                classLoad_.AddElement(new SkillGroup());
                classLoad_.AddElement(new Stage());
                classLoad_.AddElement(new Survival());
                classLoad_.AddElement(new Talk());
                classLoad_.AddElement(new Trophy());
                classLoad_.AddElement(new VehicleModel());
                classLoad_.AddElement(new WorldChipModel());
                classLoad_.AddElement(new BattleCommand());
                classLoad_.AddElement(new Building());
                classLoad_.AddElement(new DelayEvent());
                classLoad_.AddElement(new Fighter());
                classLoad_.AddElement(new Human());
                classLoad_.AddElement(new game.Map());
                classLoad_.AddElement(new MapChip());
                classLoad_.AddElement(new Player(true));
                classLoad_.AddElement(new RouteNode());
                classLoad_.AddElement(new SearchCourse());
                classLoad_.AddElement(new WorldChip());
                classLoad_.AddElement(new WorldMap());
                classLoad_.AddElement(new Vehicle());
                classLoad_.AddElement(new SubForm());
            }
        }

        /// <summary>
        /// Covers the whole view with white under a changed render mode, then draws a 192x106 panel
        /// centred in the view. The panel has a gradient box with the three text lines of linkList
        /// and a box with two options 18 px apart. The focused option gets a background bar, a
        /// cursor sprite and bold text. The origin is reset even if drawing throws.
        /// </summary>
        private void DrawOsumaiLink(Graphics g) {
            g.SetRenderMode(1, 128, 127);
            g.SetOrigin(0, 0);
            g.SetColor(255, 255, 255);
            g.FillRect(0, 0, view_.GetGameWidth(), view_.GetGameHeight());
            g.SetRenderMode();
            int i1 = 192;
            int i2 = 106;
            // Centres the panel; a 240x320 view gives origin (24, 107).
            g.SetOrigin(view_.GetGameWidth() / 2 - i1 / 2, view_
                    .GetGameHeight()
                    / 2 - i2 / 2);
            try {
                g.SetColor(76, 91, 162);
                g.DrawRect(0, 0, i1 - 1, 61);
                g.DrawRect(1, 1, i1 - 2 - 1, 59);
                FillGradationRect(g, 2, 2, 188, 58,
                        GetColorOfRGB(0x88, 0xA9, 0xEF),
                        GetColorOfRGB(0x47, 0x82, 0xEF), 4);
                g.SetColor(255, 255, 255);
                g.DrawString2(linkList[LINK_WORD_0], i1 / 2, 10, 2);
                g.DrawString2(linkList[LINK_WORD_1], i1 / 2, 26, 2);
                g.DrawString2(linkList[LINK_WORD_2], i1 / 2, 42, 2);
                g.SetColor(9, 26, 66);
                g.DrawRect(0, 62, i1 - 1, 42);
                g.DrawRect(1, 62, i1 - 1 - 2, 41);
                g.SetColor(0, 66, 135);
                g.FillRect(2, 63, 188, 40);
                String[] strArray1 = new String[] { "さっそくﾀﾞｳﾝﾛｰﾄﾞ", "サバ島をあそぶ" };
                g.SetColor(AppData.COLOR_COMMAND_BG);
                // The highlight bar and cursor follow focus_: row 0 at y 65, row 1 at y 83.
                g.FillRect(40, 65 + focus_ * 18, 111, 17);
                apdat_.resCom_.seb[5].Frame();
                apdat_.resCom_.DrawSeb(g, 155, 65 + focus_ * 18
                        + 9, 5);
                for (int i3 = 0; i3 < strArray1.Length; i3++) {
                    // Each row registers a touch area whose id carries the row index in its low
                    // bits; GetTouchValue and SetTouchValue read it back.
                    GameView.AddTouch(g, 3, 40,
                            65 + i3 * 18, 111, 17,
                            TS_FOCUS_LISTENER | i3);
                    if (i3 == focus_) {
                        g.SetColor(255, 255, 255);
                        g.DrawStringBold(strArray1[i3], i1 / 2, 68 + i3 * 18, Graphics.GetColorOfRGB(74, 131, 239), 2);
                    }
                    else {
                        g.SetColor(255, 255, 255);
                        g.DrawString(strArray1[i3], i1 / 2, 68 + i3 * 18, 2);
                    }
                }
            }
            finally {
                g.SetOrigin(0, 0);
            }
        }

        /// <summary>
        /// Fills h rows in bands of step rows. Band i takes the colour i*step*1000/h thousandths of
        /// the way from startColor to endColor, per channel. For h 58 and step 4 there are 14
        /// bands; the last sits at 896 thousandths, so red going from 0x88 to 0x47 gives 136 - 58 =
        /// 78. Empty sizes draw nothing, and a step of 0 or less becomes 1.
        /// </summary>
        public static void FillGradationRect(Graphics g, int x, int y, int w, int h, int startColor,
                int endColor, int step) {
            if ((w <= 0) || (h <= 0)) {
                return;
            }
            if (step <= 0) {
                step = 1;
            }
            // Splits both packed 0xRRGGBB colours into separate channels.
            int i1 = (startColor & 0xFF0000) >> 16;
            int i2 = (startColor & 0xFF00) >> 8;
            int i3 = (startColor & 0xFF) >> 0;
            int i4 = (endColor & 0xFF0000) >> 16;
            int i5 = (endColor & 0xFF00) >> 8;
            int i6 = (endColor & 0xFF) >> 0;
            int i7 = 0;
            int i8 = 0;
            int i9 = 0;
            for (int i10 = 0; i10 < h / step; i10++) {
                int i11 = i10 * step * 1000 / h;
                i7 = i1 + (i4 - i1) * i11 / 1000;
                i8 = i2 + (i5 - i2) * i11 / 1000;
                i9 = i3 + (i6 - i3) * i11 / 1000;
                g.SetColor(i7, i8, i9);
                g.FillRect(x, y + i10 * step, w, step);
            }
            // Leftover rows below the last full band reuse that band's colour. In the 58-row
            // example, the 2 leftover rows start at y + 56. When h < step no band runs, so the
            // leftover fill uses (0, 0, 0).
            if ((h % step) != 0) {
                g.SetColor(i7, i8, i9);
                g.FillRect(x, y + h - h % step, w, h % step);
            }
        }
        /// <summary>
        /// Clamps each channel to 0..255 and packs them as 0xRRGGBB; (300, -5, 128) gives 0xFF0080.
        /// </summary>
        public static int GetColorOfRGB(int r, int g, int b)
        {
                if (r < 0) {
                        r = 0;
                }
                if (g < 0) {
                        g = 0;
                }
                if (b < 0) {
                        b = 0;
                }
                if (r > 255) {
                        r = 255;
                }
                if (g > 255) {
                        g = 255;
                }
                if (b > 255) {
                        b = 255;
                }
                return (r << 16) | (g << 8) | b;
        }

        /// <summary>
        /// Only the upper 16 bits of type are compared, so any touch id from DrawOsumaiLink reads
        /// focus_. Other types go to the base form.
        /// </summary>
        public override int GetTouchValue(int type, int index) {
            type = (int)(type & 0xFFFF0000);
            if (type != TS_FOCUS_LISTENER) {
            }
            else {
                return focus_;
            }
            return base.GetTouchValue(type, index);
        }

        /// <summary>
        /// A touch on a panel row stores the row index as focus_. Other types go to the base form.
        /// </summary>
        public override void SetTouchValue(int type, int value) {
            type = (int)(type & 0xFFFF0000);
            if (type != TS_FOCUS_LISTENER) {
                base.SetTouchValue(type, value);
                return;
            }
            focus_ = value;
        }
        
   		public override int GetHashCode(){ return base.GetHashCode(); }
    }
}
