using System;
using form;
using data;
using game;
using kairo.unity.io;
using kairo.unity.util;
using kairo.common.cfg;
using java.io;
using java.util;
using system;
using system.billing;

namespace main
{
/// <summary>
/// The saves. Record store 0 holds the system save in record 0 and the game saves in records
/// 1..4: slot n's normal save in 1 + n, its suspend (auto) save in 3 + n. Each record is a
/// Property written with ToByteArray.
/// </summary>
public partial class AppData
{
        //===============================================================
        // Game save layout (save_)
        //===============================================================

        public const int SAVE_INT_VERSION = 0;
        /// <summary>Game calendar: year from 1, month 1..12, seconds of the day.</summary>
        public const int SAVE_INT_YEAR = 1;
        public const int SAVE_INT_MONTH = 2;
        public const int SAVE_INT_TIME = 3;
        /// <summary>Screen: 1 draws with quality (the linear filter and the sky, lights, effects), 0 for speed.</summary>
        public const int SAVE_INT_QUALITY = 6;
        /// <summary>Speed: 1 runs the island twice per frame (unlocked by the ending), 0 normal.</summary>
        public const int SAVE_INT_SPEED = 7;
        public const int SAVE_INT_SLOT = 8;
        /// <summary>1 for a game started with carried-over data.</summary>
        public const int SAVE_INT_TAKE = 10;
        /// <summary>1: saved with coin history and full consume records (Player/ConsumeInfo read it as index 14).</summary>
        public const int SAVE_INT_FORMAT_V3 = 14;
        /// <summary>1: floats in the old iOS form (index 15 in Player/SkillEffect); this port writes 0.</summary>
        public const int SAVE_INT_FLOAT_OLD = 15;
        public const int SAVE_INT_END = 20;

        public const int SAVE_BIN_PLAYER = 0;
        public const int SAVE_BIN_TABLES = 1;
        public const int SAVE_BIN_HUMANS = 2;
        public const int SAVE_BIN_CONSUME = 3;
        public const int SAVE_BIN_SERVICE = 4;
        public const int SAVE_BIN_END = 8;

        /// <summary>A new game starts in year 1, April, 7:00.</summary>
        public const int START_YEAR = 1;
        public const int START_MONTH = 4;
        public const int START_TIME = 7 * 3600;

        private static readonly Property[] defSaveP_ = { };
        private readonly object saveLock_ = new object();

        //===============================================================
        // System save
        //===============================================================

        /// <summary>A system save with every slot at its default.</summary>
        private Property CreateSystemSave()
        {
                int[] ints = new int[INT_SYS_END];
                ints[INT_SYS_VERSION] = 0;
                ints[INT_SYS_BGM] = 3;
                ints[INT_SYS_SE] = 3;
                ints[INT_SYS_SELECT_SAVE] = 0;
                for (int i = 0; i < SAVE_SLOT_NUM; i++)
                {
                        ints[INT_SYS_SAVE + i] = NO_SAVE;
                        ints[INT_SYS_SAVE_AUTO + i] = NO_SAVE;
                }
                ints[INT_SYS_ORIENTATION] = -1;
                ints[INT_SYS_ORIENTATION_USER] = -1;
                ints[INT_SYS_PAD_MODE] = 1;
                ints[INT_SYS_AD] = 1;
                long[] lngs = new long[LNG_SYS_END];
                string[] strs = new string[STR_SYS_END];
                for (int i = 0; i < strs.Length; i++)
                {
                        strs[i] = string.Empty;
                }
                for (int i = 0; i < SAVE_SLOT_NUM; i++)
                {
                        strs[STR_SYS_SAVE_MONEY + i] = "0";
                        strs[STR_SYS_SAVE_AUTO_MONEY + i] = "0";
                }
                byte[][] bins = new byte[BIN_SYS_END][];
                for (int i = 0; i < bins.Length; i++)
                {
                        bins[i] = new byte[0];
                }
                return new Property(defSaveP_, ints, lngs, strs, bins);
        }

        /// <summary>Resets the system save to its defaults (a new install).</summary>
        public void InitSystemSaveData()
        {
                sysSave_ = CreateSystemSave();
        }

        /// <summary>
        /// Reads the system save from record 0 of store 0 over the defaults. False when there is
        /// none or it cannot be read; the boot form then sets up a new install.
        /// </summary>
        public bool LoadSystem()
        {
                byte[] data;
                try
                {
                        data = RecordStore.ReadRecord(0, 0);
                }
                catch (System.IO.IOException e)
                {
                        if (Config.PRINT)
                        {
                                Log.Info(e);
                        }
                        return false;
                }
                if (data == null || data.Length == 0)
                {
                        return false;
                }
                Property p = CreateSystemSave();
                try
                {
                        p.Load(data);
                }
                catch (System.IO.IOException e)
                {
                        // A cut-off record is treated like a missing one.
                        if (Config.PRINT)
                        {
                                Log.Info(e);
                        }
                        return false;
                }
                sysSave_ = p;
                return true;
        }

        /// <summary>
        /// Writes the system save. Once the service has started, its data (device id and service
        /// blocks) is taken into BIN_SYS_SERVICE first, so the next boot hands it back to Init.
        /// </summary>
        public void SaveSystem()
        {
                lock (saveLock_)
                {
                        // The service is not made here: before it starts there is nothing of it to keep.
                        kairo.unity.system.KairoBase ks = kairo.unity.system.KairoBase.GetInstance();
                        if (ks != null && ks.IsInit())
                        {
                                sysSave_.bins[BIN_SYS_SERVICE] = ks.Write();
                        }
                        RecordStore rs = RecordStore.OpenRecordStore(0);
                        try
                        {
                                rs.WriteRecord(0, sysSave_.ToByteArray());
                        }
                        finally
                        {
                                rs.CloseRecordStore();
                        }
                }
        }

        public long GetMoneyHighScore()
        {
                return sysSave_.lngs[LNG_SYS_MONEY_HIGH_SCORE];
        }

        /// <summary>Keeps the money record; it is written with the next system save.</summary>
        public void SetMoneyHighScore(long money)
        {
                sysSave_.lngs[LNG_SYS_MONEY_HIGH_SCORE] = money;
        }

        //===============================================================
        // Save-slot texts
        //===============================================================

        /// <summary>Game calendar packed as year*1000000 + month*10000 + hour*100 + minute.</summary>
        public static int PackSaveTime(int year, int month, int sec)
        {
                int hour = sec / 3600;
                int minute = sec % 3600 / 60;
                return year * 1000000 + month * 10000 + hour * 100 + minute;
        }

        /// <summary>
        /// Splits a save state into {year, month, hour*100 + minute}. The title splits the last
        /// value with /100 and %100.
        /// </summary>
        public int[] SplitSaveTime(int state)
        {
                if (state == NO_SAVE)
                {
                        return new int[] { 0, 0, 0 };
                }
                return new int[] { state / 1000000, state / 10000 % 100, state % 10000 };
        }

        private static int GetSaveRecord(int slot, bool suspend)
        {
                if (slot < 0 || SAVE_SLOT_NUM <= slot)
                {
                        throw new ArgumentOutOfRangeException("slot", "save slot " + slot);
                }
                return 1 + slot + (suspend ? SAVE_SLOT_NUM : 0);
        }

        //===============================================================
        // Game save
        //===============================================================

        private Property CreateGameSave(int slot)
        {
                int[] ints = new int[SAVE_INT_END];
                ints[SAVE_INT_VERSION] = SAVE_VERSION;
                ints[SAVE_INT_YEAR] = START_YEAR;
                ints[SAVE_INT_MONTH] = START_MONTH;
                ints[SAVE_INT_TIME] = START_TIME;
                ints[SAVE_INT_QUALITY] = 1;
                ints[SAVE_INT_SPEED] = 0;
                ints[SAVE_INT_SLOT] = slot;
                ints[SAVE_INT_FORMAT_V3] = 1;
                ints[SAVE_INT_FLOAT_OLD] = 0;
                byte[][] bins = new byte[SAVE_BIN_END][];
                for (int i = 0; i < bins.Length; i++)
                {
                        bins[i] = new byte[0];
                }
                return new Property(defSaveP_, ints, new long[4], new string[4] { "", "", "", "" }, bins);
        }

        /// <summary>
        /// Starts a game in slot: fresh tables, world, player and the chosen partner. With take
        /// the carried-over data of the last game is applied; hard mode then keeps only the
        /// records (picture books, trophies, masters, purchases) and starts with the first
        /// survival levels and no carried items, and turns on the hard-mode flag (stronger enemies).
        /// </summary>
        public void NewGame(int slot, Enemy partner, string islandName, bool take, bool hard)
        {
                save_ = CreateGameSave(slot);
                save_.ints[SAVE_INT_TAKE] = take ? 1 : 0;
                sysSave_.ints[INT_SYS_SELECT_SAVE] = slot;
                frmBattle_ = null;
                ClearGameObjects();
                ResetTables();
                humans_ = NewHumans();
                worldMap_ = LoadWorldMap();
                player_ = new Player();
                player_.islandName_ = islandName;
                if (take)
                {
                        LoadNextGame();
                        if (hard)
                        {
                                ResetCarriedStock();
                        }
                }
                if (hard)
                {
                        player_.EventFlagOn(Player.FLAG_HARD_MODE);
                }
                player_.InitHuman();
                if (partner != null)
                {
                        partner.SetForceID(0);
                        // The partner is a companion from the start: the encyclopedia and the agency know it.
                        enemyList_[partner.id_].isCapture_ = 0;
                        player_.AddEnemyBox(partner);
                        player_.AddMapEnemy(partner);
                }
                KairoService.GetInstance().NewGame(take);
        }

        /// <summary>Hard mode: survival levels, items and equipment start as in a first game.</summary>
        private void ResetCarriedStock()
        {
                ResetTable(survivalList_);
                ResetTable(consList_);
                ResetTable(equipList_);
        }

        /// <summary>
        /// Writes the running game to its slot, as the suspend save or the normal one, then
        /// records the slot's time, island name and money in the system save. saveLine_ tells
        /// how far it got when something throws.
        /// </summary>
        public void SaveGame(bool suspend)
        {
                lock (saveLock_)
                {
                        saveLine_ = 0;
                        if (save_ == null || player_ == null)
                        {
                                throw new InvalidOperationException("no game to save");
                        }
                        int slot = save_.ints[SAVE_INT_SLOT];
                        int record = GetSaveRecord(slot, suspend);
                        save_.ints[SAVE_INT_VERSION] = SAVE_VERSION;
                        save_.ints[SAVE_INT_FORMAT_V3] = 1;
                        save_.ints[SAVE_INT_FLOAT_OLD] = 0;
                        saveLine_ = 1;
                        ByteArrayOutputStream os = new ByteArrayOutputStream();
                        player_.Save(os);
                        save_.bins[SAVE_BIN_PLAYER] = os.ToByteArray();
                        saveLine_ = 2;
                        save_.bins[SAVE_BIN_TABLES] = SaveTables();
                        saveLine_ = 3;
                        save_.bins[SAVE_BIN_HUMANS] = SaveHumans();
                        saveLine_ = 4;
                        save_.bins[SAVE_BIN_CONSUME] = MyBilling.GetInstance().WriteConsumeInfo();
                        saveLine_ = 5;
                        save_.bins[SAVE_BIN_SERVICE] = KairoService.GetInstance().WriteGame();
                        saveLine_ = 6;
                        RecordStore rs = RecordStore.OpenRecordStore(0);
                        try
                        {
                                rs.WriteRecord(record, save_.ToByteArray());
                        }
                        finally
                        {
                                rs.CloseRecordStore();
                        }
                        saveLine_ = 7;
                        int state = PackSaveTime(save_.ints[SAVE_INT_YEAR], save_.ints[SAVE_INT_MONTH], save_.ints[SAVE_INT_TIME]);
                        sysSave_.ints[(suspend ? INT_SYS_SAVE_AUTO : INT_SYS_SAVE) + slot] = state;
                        sysSave_.strs[(suspend ? STR_SYS_SAVE_AUTO_NAME : STR_SYS_SAVE_NAME) + slot] = player_.islandName_;
                        sysSave_.strs[(suspend ? STR_SYS_SAVE_AUTO_MONEY : STR_SYS_SAVE_MONEY) + slot] = "" + player_.GetMoney();
                        sysSave_.ints[INT_SYS_SELECT_SAVE] = slot;
                        SaveSystem();
                        saveLine_ = 8;
                }
        }

        /// <summary>
        /// Loads slot's suspend or normal save: the tables are reset and read back, then the world,
        /// the player (maps, vehicles, events), the people, the billing records and the service's
        /// game data.
        /// </summary>
        public void LoadGame(int slot, bool suspend)
        {
                lock (saveLock_)
                {
                        byte[] data = RecordStore.ReadRecord(0, GetSaveRecord(slot, suspend));
                        if (data == null || data.Length == 0)
                        {
                                throw new System.IO.IOException("save slot " + slot + " is empty");
                        }
                        Property p = CreateGameSave(slot);
                        p.Load(data);
                        p.ints[SAVE_INT_SLOT] = slot;
                        save_ = p;
                        sysSave_.ints[INT_SYS_SELECT_SAVE] = slot;
                        frmBattle_ = null;
                        ClearGameObjects();
                        ResetTables();
                        humans_ = NewHumans();
                        worldMap_ = LoadWorldMap();
                        player_ = new Player();
                        // The rows are read after the new player is made, so nothing it sets up
                        // overwrites them, and before the player's maps are read over them.
                        LoadTables(save_.bins[SAVE_BIN_TABLES]);
                        player_.Load(new ByteArrayInputStream(save_.bins[SAVE_BIN_PLAYER]));
                        LoadHumans(save_.bins[SAVE_BIN_HUMANS]);
                        player_.LoadFinal();
                        MyBilling.GetInstance().LoadConsumeInfo(save_.bins[SAVE_BIN_CONSUME]);
                        if (0 < save_.bins[SAVE_BIN_SERVICE].Length)
                        {
                                KairoService.GetInstance().LoadGame(save_.bins[SAVE_BIN_SERVICE]);
                        }
                }
        }

        //===============================================================
        // Per-table saves
        //===============================================================

        /// <summary>
        /// The tables that carry per-game state, in save order. A row with no state writes
        /// nothing (BaseData's defaults).
        /// </summary>
        private Array[] GameTables()
        {
                return new Array[] {
                        chipModel_, vehicleList_, charList_, survivalList_, enemyList_, stageList_,
                        groupList_, courseList_, motionList_, islandList_, worldChipModelList_, talkList_,
                        eventList_, newsList_, searchEventList_, skillList_, researchList_, consList_,
                        areaList_, clientList_, equipList_, skillGroup_, rebuildList_, harvestList_,
                        trophyList_,
                };
        }

        private static void ResetTable(Array table)
        {
                if (table == null)
                {
                        return;
                }
                foreach (object o in table)
                {
                        BaseData row = o as BaseData;
                        if (row != null)
                        {
                                row.NewGame();
                        }
                }
        }

        /// <summary>Every table row back to its new-game state.</summary>
        private void ResetTables()
        {
                foreach (Array table in GameTables())
                {
                        ResetTable(table);
                }
        }

        /// <summary>
        /// Table count, then per table its row count and each row as a length-prefixed block (empty
        /// for a gap left by AdjustDataList), so a row that changes its layout cannot shift the
        /// others.
        /// </summary>
        private byte[] SaveTables()
        {
                ByteArrayOutputStream os = new ByteArrayOutputStream();
                Array[] tables = GameTables();
                StreamUtil.WriteInt(os, tables.Length);
                foreach (Array table in tables)
                {
                        int n = table == null ? 0 : table.Length;
                        StreamUtil.WriteInt(os, n);
                        for (int i = 0; i < n; i++)
                        {
                                BaseData row = table.GetValue(i) as BaseData;
                                ByteArrayOutputStream rowOs = new ByteArrayOutputStream();
                                if (row != null)
                                {
                                        row.Save(rowOs);
                                }
                                StreamUtil.Write(os, rowOs.ToByteArray(), true);
                        }
                }
                return os.ToByteArray();
        }

        private void LoadTables(byte[] data)
        {
                if (data == null || data.Length == 0)
                {
                        return;
                }
                ByteArrayInputStream @is = new ByteArrayInputStream(data);
                Array[] tables = GameTables();
                int tableNum = StreamUtil.ReadInt(@is);
                for (int t = 0; t < tableNum; t++)
                {
                        Array table = t < tables.Length ? tables[t] : null;
                        int n = StreamUtil.ReadInt(@is);
                        for (int i = 0; i < n; i++)
                        {
                                byte[] rowData = StreamUtil.Read(@is, true);
                                if (table == null || table.Length <= i || rowData == null || rowData.Length == 0)
                                {
                                        continue;
                                }
                                BaseData row = table.GetValue(i) as BaseData;
                                if (row != null)
                                {
                                        row.Load(new ByteArrayInputStream(rowData));
                                }
                        }
                }
        }

        //===============================================================
        // People
        //===============================================================

        /// <summary>Per type: the count, then each person as a length-prefixed block.</summary>
        private byte[] SaveHumans()
        {
                ByteArrayOutputStream os = new ByteArrayOutputStream();
                StreamUtil.WriteInt(os, humans_.Length);
                for (int t = 0; t < humans_.Length; t++)
                {
                        Vector v = humans_[t];
                        StreamUtil.WriteInt(os, v.Size());
                        for (int i = 0; i < v.Size(); i++)
                        {
                                ByteArrayOutputStream hOs = new ByteArrayOutputStream();
                                ((Human)v.ElementAt(i)).Save(hOs);
                                StreamUtil.Write(os, hOs.ToByteArray(), true);
                        }
                }
                return os.ToByteArray();
        }

        /// <summary>Rebuilds the people after the player (and so the maps and the companions) is loaded.</summary>
        private void LoadHumans(byte[] data)
        {
                humans_ = NewHumans();
                if (data == null || data.Length == 0)
                {
                        return;
                }
                ByteArrayInputStream @is = new ByteArrayInputStream(data);
                int typeNum = StreamUtil.ReadInt(@is);
                for (int t = 0; t < typeNum; t++)
                {
                        int n = StreamUtil.ReadInt(@is);
                        for (int i = 0; i < n; i++)
                        {
                                byte[] hData = StreamUtil.Read(@is, true);
                                if (t >= humans_.Length)
                                {
                                        continue;
                                }
                                Human h = new Human();
                                h.Load(new ByteArrayInputStream(hData));
                                humans_[t].AddElement(h);
                        }
                }
        }

        //===============================================================
        // World map
        //===============================================================

        /// <summary>Name of the world map in the map archive (record 1/3).</summary>
        public const string WORLD_MAP_FILE = "world.txt";

        /// <summary>The world map: the "version,rows,columns" file in the map archive.</summary>
        private WorldMap LoadWorldMap()
        {
                JarInflater ji = new JarInflater(RecordStore.ReadRecord(1, 3));
                try
                {
                        WorldMap map = new WorldMap();
                        map.UnPack(java.lang.JString.New(StreamUtil.Read(ji.GetInputStream(WORLD_MAP_FILE))));
                        return map;
                }
                finally
                {
                        ji.Close();
                }
        }

        //===============================================================
        // Play bonus
        //===============================================================

        /// <summary>Frames of play in one minute at the form loop's 20 frames per second.</summary>
        public const int PLAY_FRAMES_PER_MINUTE = 20 * 60;
        /// <summary>Minutes of play that earn one bonus medal.</summary>
        public const int PLAY_BONUS_MINUTES = 60;
        private int playFrames_;
        private int playMinutes_;

        /// <summary>
        /// Counts one frame of play on the island. True once per minute of play (the player's play
        /// time counts minutes); every PLAY_BONUS_MINUTES the bonus medals waiting for the next
        /// start grow by one, up to MyConfig.PLAY_BONUS_MAX.
        /// </summary>
        public bool PlayBonusCount()
        {
                playFrames_++;
                if (playFrames_ < PLAY_FRAMES_PER_MINUTE)
                {
                        return false;
                }
                playFrames_ = 0;
                playMinutes_++;
                if (PLAY_BONUS_MINUTES <= playMinutes_)
                {
                        playMinutes_ = 0;
                        if (sysSave_.ints[INT_SYS_PLAY_BONUS] < cfg.MyConfig.PLAY_BONUS_MAX)
                        {
                                sysSave_.ints[INT_SYS_PLAY_BONUS]++;
                        }
                }
                return true;
        }

        //===============================================================
        // Support
        //===============================================================

        /// <summary>
        /// Sends an error report to the support server; with withSave the system save (and the
        /// running game's save) go with it, so the data can be recovered.
        /// </summary>
        public void SendSaveData(string message, bool withSave, Exception e)
        {
                string text = message;
                if (e != null)
                {
                        text += "\n" + e;
                }
                byte[] data = null;
                if (withSave)
                {
                        ByteArrayOutputStream os = new ByteArrayOutputStream();
                        StreamUtil.Write(os, sysSave_.ToByteArray(), true);
                        StreamUtil.Write(os, save_ != null ? save_.ToByteArray() : new byte[0], true);
                        data = os.ToByteArray();
                }
                if (!cfg.MyConfig.SendSaveData(text, data) && Config.PRINT)
                {
                        Log.Info("SendSaveData: not sent", null);
                }
        }
}
}
