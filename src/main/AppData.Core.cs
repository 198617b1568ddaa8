using System;
using form;
using data;
using game;
using kairo.unity.ui;
using kairo.unity.util;
using java.util;

namespace main
{
/// <summary>
/// Core of the shared application data: the singleton, the forms it holds, the player and world,
/// the resource sets, the data tables and the constants the forms index with.
/// </summary>
public partial class AppData
{
        //===============================================================
        // Singleton
        //===============================================================

        /// <summary>The one instance; forms and data classes cache it in their own apdat_.</summary>
        public static AppData apdat_;

        /// <summary>
        /// Creates the instance on first use. The field is set before the forms are made, so a
        /// form that reaches GetInstance while being built gets the same instance.
        /// </summary>
        public static AppData GetInstance()
        {
                if (apdat_ == null)
                {
                        apdat_ = new AppData();
                        apdat_.Setup();
                }
                return apdat_;
        }

        private AppData()
        {
        }

        /// <summary>
        /// Makes the long-lived forms and the empty saves. The boot form reads frmTitle_, the title
        /// returns to frmBoot_ and both the title and the battle hand over to frmGame_.
        /// </summary>
        private void Setup()
        {
                date_ = JCalendar.GetInstance();
                sysSave_ = CreateSystemSave();
                humans_ = NewHumans();
                frmBoot_ = new BootForm();
                frmTitle_ = new TitleForm();
                frmGame_ = new GameForm();
        }

        //===============================================================
        // Forms
        //===============================================================

        public BootForm frmBoot_;
        public TitleForm frmTitle_;
        public GameForm frmGame_;
        /// <summary>The battle shown as the current form; GameForm makes a new one per battle.</summary>
        public BattleForm frmBattle_;
        /// <summary>A medal notice waiting for the game form; it pushes and clears it.</summary>
        public system.form.BillingForm receiveMedalDialog_;
        /// <summary>Set while the game form is current: market items may then be handed over.</summary>
        public static bool receiveMarketItemOk = false;

        //===============================================================
        // Saves
        //===============================================================

        /// <summary>System save: record store 0, record 0.</summary>
        public Property sysSave_;
        /// <summary>Game save of the running game; null on the title screen.</summary>
        public Property save_;
        /// <summary>Step reached by the last SaveGame, shown when a save fails.</summary>
        public object saveLine_ = 0;
        /// <summary>Weekly ranking reply "rank,count,score"; null when none arrived.</summary>
        public long[] rankInfo_;

        //===============================================================
        // Player and world
        //===============================================================

        public Player player_;
        public WorldMap worldMap_;
        /// <summary>People on the maps, by Human.SEB_TYPE: 0 residents, 1 guests, 2 companions.</summary>
        public Vector[] humans_;
        public const int HUMAN_TYPE_NUM = 3;
        /// <summary>Market purchases waiting to be handed to the game: {MarketConvertData, int[]{type, id}}.</summary>
        public Vector purchaseItemEvent_ = new Vector();
        /// <summary>Work calendar for GetCalendar.</summary>
        public JCalendar date_;
        public int[] getVisitOrderPosition_tmp = new int[2];
        /// <summary>Depth lines drawn by the debug build (type, x, y).</summary>
        public Vector depthCheck_ = kairo.common.cfg.Config.DEBUG ? new Vector() : null;

        //===============================================================
        // Resource sets (record store 1, record = RSID)
        //===============================================================

        public ResourceManager resCom_;
        public ResourceManager resChip_;
        public ResourceManager resSound_;
        public ResourceManager resGame_;
        public ResourceManager resVehicle_;
        public ResourceManager resBody_;
        public ResourceManager resEffect_;
        public ResourceManager resHead_;
        public ResourceManager resEnemy_;
        public ResourceManager resWorldChip_;
        public ResourceManager resWindowItem_;
        public ResourceManager resChinpan_;
        public ResourceManager resInstallBonus_;
        /// <summary>Title art (record 1/4), loaded and freed by the title form.</summary>
        public ResourceManager resTitle_;

        //===============================================================
        // Data tables (record store 1, record 0, in scr.inf order)
        //===============================================================

        public ChipModel[] chipModel_;
        public VehicleModel[] vehicleList_;
        public data.Character[] charList_;
        public Survival[] survivalList_;
        public Enemy[] enemyList_;
        public Stage[] stageList_;
        public Group[] groupList_;
        public Course[] courseList_;
        public Motion[] motionList_;
        public Island[] islandList_;
        public WorldChipModel[] worldChipModelList_;
        public Talk[] talkList_;
        public FixEvent[] eventList_;
        public static string[] eventMsgs_;
        public News[] newsList_;
        public SearchEvent[] searchEventList_;
        public Skill[] skillList_;
        public Research[] researchList_;
        public Consumables[] consList_;
        public Area[] areaList_;
        public Client[] clientList_;
        public Equip[] equipList_;
        public SkillGroup[] skillGroup_;
        public string[] helpText_;
        public string[] occupationList_;
        public Rebuild[] rebuildList_;
        public Harvest[] harvestList_;
        public Trophy[] trophyList_;
        public Lineup[] lineupList_;
        public string[] notesList_;
        public Install[] installList_;
        /// <summary>Skill effects, from the jar in record 1/21.</summary>
        public SkillEffect[] skillEffectList_;

        //===============================================================
        // Constants
        //===============================================================

        /// <summary>
        /// Resource file names by record store and record. Row 1 names the records of store 1 by
        /// RSID; the sound set is loaded through RSFILENAMESS[1][5]. A name is the record's path
        /// under the data root, the same data RecordStore.ReadRecord(store, record) returns.
        /// </summary>
        public static readonly object[][] RSFILENAMESS = new object[][] {
                new object[] { "rs0/0", "rs0/1", "rs0/2", "rs0/3", "rs0/4" },
                new object[] {
                        "rs1/0", "rs1/1", "rs1/2", "rs1/3", "rs1/4", "rs1/5", "rs1/6", "rs1/7", "rs1/8", "rs1/9",
                        "rs1/10", "rs1/11", "rs1/12", "rs1/13", "rs1/14", "rs1/15", "rs1/16", "rs1/17", "rs1/18", "rs1/19",
                        "rs1/20", "rs1/21", "rs1/22", "rs1/23", "rs1/24", "rs1/25", "rs1/26" },
                new object[] { "rs2/0", "rs2/1" },
        };

        // Sound: channel 0 plays BGM, channel 1 effects. A saved level 0..5 times 51 is the volume.
        public const int CHANNEL_BGM = 0;
        public const int CHANNEL_SE = 1;
        public const int SOUND_BGM_VOLUME = 51;
        public const int SOUND_SE_VOLUME = 51;

        /// <summary>
        /// Sound indices that are music (type 0). All others are effects. 2 (battle intro),
        /// 5 (title intro, also the ending fanfare) and 25 (island intro) play once; the rest loop.
        /// 0/1 battle, 3 day, 4 night, 6 title, 7 sailing.
        /// </summary>
        public static readonly int[] BGM = { 0, 1, 2, 3, 4, 5, 6, 7, 25 };
        public const int BGM_NONE = -1;
        /// <summary>Plays once; the title and the ending both wait for its end, then play 6.</summary>
        public const int BGM_INTRO = 5;
        public const int BGM_TITLE = 6;

        /// <summary>Named sound effects.</summary>
        public enum Se
        {
                /// <summary>The coin chime of the gold-get and received-market screens.</summary>
                SE_REWARD = 17,
        }

        /// <summary>Named effect sets of resEffect_.</summary>
        public enum Effect
        {
                /// <summary>The sparkle drawn behind a gained reward.</summary>
                EFA_REWARD = 19,
        }

        /// <summary>resCom_ seb of the blinking selection cursor.</summary>
        public const int SEB_CURSOR = 5;
        /// <summary>Font size of the translated title caption.</summary>
        public const int FONT_STRING_KAITAKU = 12;

        // Text and window colours (0xRRGGBB).
        public const int COLOR_FONT_BLACK = 0x1E1E1E;
        public const int COLOR_FONT_BLUE = 0x3C64C8;
        public const int COLOR_FONT_GRAY = 0x808080;
        public const int COLOR_COMMAND_BG = 0xC8C8FF;
        public const int COLOR_COMMAND_TEXT = 0x1E1E1E;
        public const int COLOR_SELECT_BG = 0x9FBDFF;
        public const int DEF_COLOR_BLACK = 0x000000;
        public const int COLOR_WINDOW_FRAME = 0x4C5BA2;
        public const int COLOR_WINDOW_BG = 0xF4F0E0;
        public const int COLOR_BOX_FRAME = 0x7D9E74;
        public const int COLOR_BOX_BG = 0xFFFFF4;

        /// <summary>
        /// Soft-key labels, indexed by the numbers the forms pass to SetSoftLabel and
        /// IsPushSoftLabel: 3 back, 7 save, 8 menu, 11 site, 21 map select, 27 next map,
        /// 28 cancel the road stroke, 32 notes.
        /// </summary>
        public static readonly string[] softLabels_ = {
                "",             // 0
                "決定",         // 1
                "終了",         // 2
                "戻る",         // 3
                "はい",         // 4
                "いいえ",       // 5
                "次へ",         // 6
                "ｾｰﾌﾞ",         // 7
                "ﾒﾆｭｰ",         // 8
                "閉じる",       // 9
                "選択",         // 10
                "ｻｲﾄ",          // 11
                "ｽｷｯﾌﾟ",        // 12
                "ﾍﾙﾌﾟ",         // 13
                "一覧",         // 14
                "はずす",       // 15
                "入替え",       // 16
                "回転",         // 17
                "入力",         // 18
                "並替え",       // 19
                "詳細",         // 20
                "ﾏｯﾌﾟ",         // 21
                "拡大",         // 22
                "縮小",         // 23
                "作戦",         // 24
                "手動",         // 25
                "早送り",       // 26
                "切替",         // 27
                "取消",         // 28
                "逃げる",       // 29
                "必殺",         // 30
                "購入",         // 31
                "注意事項",     // 32
        };

        /// <summary>Four grid steps: up, right, down, left. (d + 2) % 4 is the opposite.</summary>
        public static readonly int[][] DIRECT1 = {
                new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };
        /// <summary>The steps tried by the route searches, in search order.</summary>
        public static readonly int[][] DIRECT3 = {
                new int[] { 0, -1 }, new int[] { 1, 0 }, new int[] { 0, 1 }, new int[] { -1, 0 } };
        /// <summary>DIRECT1 index of each DIRECT3 step (for the per-direction chip tables).</summary>
        public static readonly int[] DIRECT3_DIR = { 0, 1, 2, 3 };

        /// <summary>
        /// Queue places of visitors waiting at a building, in steps of 8 by 4 pixels from the cell
        /// centre, for direction 0; GetVisitOrderPosition turns them for the other directions.
        /// </summary>
        public static readonly int[][] VISIT_QUEUE_OFFSET = {
                new int[] { 2, 0 }, new int[] { 3, 0 }, new int[] { 4, 0 }, new int[] { 5, 0 },
                new int[] { 6, 0 }, new int[] { 7, 0 }, new int[] { 8, 0 }, new int[] { 9, 0 } };

        //===============================================================
        // System save layout (sysSave_)
        //===============================================================

        public const int INT_SYS_VERSION = 0;
        public const int INT_SYS_BGM = 3;
        public const int INT_SYS_SE = 4;
        /// <summary>The slot last played; the title starts its cursor there.</summary>
        public const int INT_SYS_SELECT_SAVE = 5;
        /// <summary>State of the normal save of slot n at 6 + n: NO_SAVE or the packed game time.</summary>
        public const int INT_SYS_SAVE = 6;
        /// <summary>State of the suspend (auto) save of slot n at 8 + n.</summary>
        public const int INT_SYS_SAVE_AUTO = 8;
        public const int INT_SYS_PLAY_BONUS = 13;
        /// <summary>Screen orientation (-1 turns with the device); the game form applies it.</summary>
        public const int INT_SYS_ORIENTATION = 20;
        /// <summary>The orientation that fits the ad banner is kept in the applied slot.</summary>
        public const int INT_SYS_AD_ORIENTATION = INT_SYS_ORIENTATION;
        public const int INT_SYS_PAD_MODE = 22;
        public const int INT_SYS_BOOT_COUNT = 23;
        public const int INT_SYS_ORIENTATION_USER = 26;
        /// <summary>1 while ads are shown; the ad-off purchase sets 0.</summary>
        public const int INT_SYS_AD = 27;
        public const int INT_SYS_INSTALL_BONUS = 28;
        public const int INT_SYS_END = 32;

        /// <summary>Clear-point high score (and its island name in strs[0]).</summary>
        public const int LNG_SYS_HIGH_SCORE = 0;
        /// <summary>Money high score (and its island name in strs[1]).</summary>
        public const int LNG_SYS_MONEY_HIGH_SCORE = 1;
        public const int LNG_SYS_END = 4;

        /// <summary>Island name of slot n's normal save at 2 + n, of its suspend save at 6 + n.</summary>
        public const int STR_SYS_SAVE_NAME = 2;
        public const int STR_SYS_SAVE_AUTO_NAME = 6;
        /// <summary>Money of slot n's normal save at 4 + n, of its suspend save at 8 + n.</summary>
        public const int STR_SYS_SAVE_MONEY = 4;
        public const int STR_SYS_SAVE_AUTO_MONEY = 8;
        public const int STR_SYS_END = 16;

        /// <summary>Carry-over data for the next game, written by SaveNextGame in bins 1..14.
        /// Bin 1 (survival levels) is always written, so it tells whether any exists.</summary>
        public const int BIN_SYS_INHERITANCE_DATA = 1;
        /// <summary>Service data (device id and service blocks) handed to KairoService.Init.</summary>
        public const int BIN_SYS_SERVICE = 12;
        /// <summary>Enemies that may walk on the title: a count, then one byte each (0 = may).</summary>
        public const int BIN_SYS_TITLE_SCENE = 15;
        public const int BIN_SYS_END = 20;

        /// <summary>Save-state value of an empty slot.</summary>
        public const int NO_SAVE = -1;
        /// <summary>Save slots on the title.</summary>
        public const int SAVE_SLOT_NUM = 2;

        /// <summary>Version written into the saves (BootForm's CLIENT_VER).</summary>
        public const int SAVE_VERSION = 215;

        private static Vector[] NewHumans()
        {
                Vector[] humans = new Vector[HUMAN_TYPE_NUM];
                for (int i = 0; i < humans.Length; i++)
                {
                        humans[i] = new Vector();
                }
                return humans;
        }
}
}
