namespace game
{
	using System;

	using data;
	using kairo.unity.graph;
	using kairo.unity.io;
	using kairo.unity.math;
	using kairo.unity.ui;
	using kairo.unity.util;
	using main;
	using java.io;
	using java.lang;
	using ext.util;
	using java.util;
	using system.billing;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using Log = kairo.unity.util.Log;


	public class Player
	{

		/// <summary>
		/// Byte-encoded copy of money_, rebuilt by UpdataPointBytes and compared by CheckPoints; a
		/// difference between the two is reported and the copy is then re-synced from money_.
		/// </summary>
		private byte[] moneyBytes_;
		/// <summary>
		/// One 4-byte encoded copy per entry of researchPoint_, indexed by POINT, kept in step the
		/// same way as moneyBytes_.
		/// </summary>
		private byte[][] researchPointBytes_;

		/// <summary>
		/// Cap on coinHistory_ entries; AddCoinHistory drops the oldest entry once the list holds
		/// this many.
		/// </summary>
		public const int COIN_HISTORY_MAX_NUM = 65536;
		public const int GAME_END_YEAR = 5;

		public string islandName_ = Language.LT("とこなつ島", string.Empty);

		public java.util.Vector delayEventStock_ = new java.util.Vector();

		public const string defIslandName = "とこなつ島";

		/// <summary>初期キャラ</summary>
		public const string firstFriendName_ = "ペッタロウ";
		/// <summary>キャラ情報-</summary>
		public Human human_;
		/// <summary>
		/// Money balance; read it through GetMoney and change it only through AddMoney so the byte
		/// copy stays in step.
		/// </summary>
		private long money_;

		/// <summary>
		/// Money sources; each is a first index into moneyTable_, and MONEY_TYPE_END equals that
		/// table's first dimension of 3.
		/// </summary>
		public const int MONEY_TYPE_GUEST = 0;
		public const int MONEY_TYPE_RUNNING = 1;
		public const int MONEY_TYPE_OTHER = 2;
		public const int MONEY_TYPE_END = 3;

		//--☆MAP
		/// <summary>施設とかの経過時間に合わせて増加する</summary>
		public long[][][] moneyTable_;
		/// <summary>
		/// Island of the selected or current search map, an index into apdat_.islandList_; -1 means
		/// none, in which case LoadSearchMap and GetSearchIsland return null.
		/// </summary>
		public int searchIslandIndex_ = -1;
		/// <summary>
		/// Index into apdat_.courseList_ of the course being searched, or -1 when no search is
		/// active; ResetSearch sets it back to -1.
		/// </summary>
		public int searchAreaIndex_ = -1;

		public int sailingBottomState_ = 1;

		/// <summary>
		/// Free stocks of food, wood and gold indexed by POINT; purchased medals are kept by
		/// MyBilling and only added in when GetResearchPoint reads gold.
		/// </summary>
		private int[] researchPoint_;
		public const int START_GOLD_NUM = 5; // 初期ゴールド
		/// <summary>
		/// addType values, used as the first index into the three point tables.
		/// </summary>
		public const int RESEARCH_ADD_HARVEST = 0;
		public const int RESEARCH_ADD_OTHER = 1;
		/// <summary>
		/// Each point table is [addType][0 and 1][0 for gains, 1 for losses]; AddResearchPoint adds
		/// the absolute amount into both middle slots, so both receive every change.
		/// </summary>
		public int[][][] foodPointTable_;
		public int[][][] woodPointTable_;
		public int[][][] goldPointTable_;

		//--仲間状態
		/// <summary>所持敵上限</summary>
		public const int ENEMY_BOX_MAX = 45;
		/// <summary>所持している敵</summary>
		public java.util.Vector enemyBox_;
		/// <summary>フォース編成上限</summary>
		public const int FORCE_LINE_MAX = 3;
		public const int FORCE_MAX = 3;
		public const int WORKER_MAX = 3;
		public int forceIndex_;

		//--マップ
		public const int MAP_HOME = 0;
		public const int MAP_SEARCH = 1;
		public const int MAP_TMP = 2;
		public const int MAP_END = 3;
		/// <summary>作成したマップ情報</summary>
		public Map[] map_;
		/// <summary>現在どのマップをみているか</summary>
		public int currentMapIndex_;

		public const int MAP_TYPE_HOME = 0; // ホーム
		public const int MAP_TYPE_WORLD = 1; // ワールド
		public const int MAP_TYPE_SEARCH = 2; // 探索(捜索時に入れた場所以外のマップはローカルのみ)
		/// <summary>
		/// Values of state_: normal, travelling after GoSearchMap or GoSearchArea, and searching.
		/// </summary>
		public const int STATE_NORMAL = 0;
		public const int STATE_GOING = 1;
		public const int STATE_SEARCH = 2;
		public int state_;
		public float sailingMoveLengthNow_;
		public float sailingMoveLengthMax_;
		/// <summary>
		/// Values of sailingBottomState_; IsSailing is true only while the bar is open.
		/// </summary>
		public const int SAILING_BOTTOM_STATE_OPEN = 0;
		public const int SAILING_BOTTOM_STATE_CLOSE = 1;
		/// <summary>
		/// Current height of the sailing bar in pixels, eased by SailingBottomUpData between 0 and
		/// BOTTOM_HEIGHT.
		/// </summary>
		public int sailingBottomHeight_;
		/// <summary>
		/// Frames since the bar last changed state, held at 80 by SailingBottomUpData once it gets
		/// there.
		/// </summary>
		public int sailingBottomFrame_;
		public const int BOTTOM_HEIGHT = 41;
		/// <summary>
		/// Active search over a course; replaced by GoSearchArea and disposed by ProSearch when the
		/// search ends.
		/// </summary>
		public SearchCourse searchCourse_;

		/// <summary>
		/// Indices into eventFlag_. Four of them (FLAG_CAPTURE_EVENT_GROUP, FLAG_HIGH_SPEED,
		/// FLAG_SHOW_MENU_MARKET_HISTORY, FLAG_AUTO_BATTLE_OK) are answered from
		/// apdat_.sysSave_.ints by CheckEventFlag, EventFlagOn and EventFlagOff; the same numbers
		/// also serve in this class as slot indices into sysSave_ and save_ and as ChipModel type
		/// values.
		/// </summary>
		public const int FLAG_RESEARCH_OK = 0;
		public const int FLAG_WORLD_MAP_OK = 1;
		public const int FLAG_ROAD_OK = 2;
		public const int FLAG_RAIL_ROAD_OK = 3;
		public const int FLAG_ITEM_SHOP_OK = 4;
		public const int FLAG_GACHA_OK = 5;
		public const int FLAG_GOLD_SHOP_OK = 6;
		public const int FLAG_MASTER_OK = 7;
		public const int FLAG_GOOD_BAY_OK = 8;
		public const int FLAG_SHOP_HARVEST_OK = 9;
		public const int FLAG_CAPTURE_EVENT_GROUP = 10;
		public const int FLAG_ENDING = 11;
		public const int FLAG_HIGH_SPEED = 12;
		public const int FLAG_HARD_MODE = 13;
		public const int FLAG_AUTO_BATTLE_OK = 14;
		public const int FLAG_SHOW_MENU_MARKET_HISTORY = 15;
		public const int FLAG_EXPL_CUSTOMER_FOLLOW = 16;
		public const int FLAG_END = 17;

		/// <summary>
		/// One byte per flag where 0 means on and 1 means off; the constructor starts every entry
		/// at 1.
		/// </summary>
		private byte[] eventFlag_ = new byte[FLAG_END];

		/// <summary>
		/// Extra food and wood capacity summed from storage chips by UpdataMapInfo and added to the
		/// base of 50 in GetResearchPointMax.
		/// </summary>
		private int addFoodPointMax_;
		private int addWoodPointMax_;

		/// <summary>
		/// Pending trophy finds as int[]{trophy index, state, count}; OneHourProcess only adds to
		/// it while it is empty.
		/// </summary>
		public java.util.Vector trophyEvent_ = new java.util.Vector();

		/// <summary>
		/// Cursor on the search map, used by GetCursor and SetCursor when currentMapIndex_ is
		/// MAP_SEARCH.
		/// </summary>
		public int searchMapCursorX_;
		public int searchMapCursorY_;

		public int shoppingEquipLv_ = 0;
		public int shoppingItemLv_ = 0;
		public int shoppingChipLv_ = 0;

		public java.util.Vector tourVehicle_;
		/// <summary>
		/// Hours spent on the search map while state_ is STATE_NORMAL; OneHourProcess forces a
		/// return home when it passes 23.
		/// </summary>
		public int searchIslandReturnTime_;

		/// <summary>
		/// Caskets gathered during a search as object[]{JInteger type, int[] info}; cleared by
		/// ResetSearch.
		/// </summary>
		public java.util.Vector reserveCasket_ = new java.util.Vector();

		public int allCaptureNum_;

		public int allGuestVisitNum_;

		public int playTime_;

		/// <summary>
		/// MASTER_MAX_NUM bounds the ids AddMaster hands out; the MASTER_* constants after it are
		/// slots of each short[] master record: model, level, personality, wise, home x, home y and
		/// id.
		/// </summary>
		public const int MASTER_MAX_NUM = 30;
		public const int MASTER_PARAM_MODEL_ID = 0;
		public const int MASTER_PARAM_LV = 1;
		public const int MASTER_PARAM_PERSONALITY = 2;
		public const int MASTER_PARAM_WISE = 3;
		/// <summary>
		/// MASTER_HOME_X and MASTER_HOME_Y are also the save_.ints slots that hold the home map
		/// cursor in InitHuman, GetCursor and SetCursor.
		/// </summary>
		public const int MASTER_HOME_X = 4;
		public const int MASTER_HOME_Y = 5;
		public const int MASTER_ARY_ID = 6;
		public const int MASTER_END = 7;
		/// <summary>
		/// Master records as short[MASTER_END]; GetMaster() hands out this same Vector, so callers
		/// can change it directly.
		/// </summary>
		private java.util.Vector masterList_ = new java.util.Vector();

		public java.util.Vector mapEnemy_ = new java.util.Vector();
		public int mapApperEnemyCount_ = -1;
		public java.util.Vector captureEnemy_ = new java.util.Vector();

		/// <summary>
		/// Two counters saved with the player; Load replaces the array with whatever length was
		/// stored.
		/// </summary>
		public int[] guestNum_ = new int[2];
		public java.util.Vector marketHistory_ = new java.util.Vector();

		public sbyte autoBattleMode_ = 1;
		public sbyte autoCapture_ = 1;

		public int destroyTeam_;
		/// <summary>
		/// Battle in progress, stepped by ProAutoBattle and saved with the player when not null.
		/// </summary>
		public form.BattleForm frmBattle_;
		/// <summary>
		/// Also the value 20 passed to ChipModel.CheckType when placing residents and enemies.
		/// </summary>
		public const int ENEMY_LV_FIRST_LIMIT = 20;

		/// <summary>
		/// Gold changes, newest first, as long[]{time, GET_COIN_TYPE, old total, new total}, capped
		/// at COIN_HISTORY_MAX_NUM.
		/// </summary>
		public kairo.unity.util.FastVector<long[]> coinHistory_;

		public const int CASKET_TYPE_RED = 0;
		public const int CASKET_TYPE_WOOD = 1;
		public const int CASKET_TYPE_BAG = 2;
		/// <summary>
		/// 調査用ヘリ 
		/// 0:なし
		/// 1:投資地へ移動
		/// 2:本拠地へ帰還
		/// </summary>
		public const int HELI_STATE_NONE = 0;
		public const int HELI_STATE_GO_ISLAND = 1;
		public const int HELI_STATE_RETURN_HOME = 2;
		/// <summary>
		/// Helicopter flight: a HELI_STATE_* value, a step 0 to 4 within the flight as run by
		/// ProHeli, and positions and heights scaled by 4096 so the low 12 bits hold sub-pixel
		/// fractions.
		/// </summary>
		public int heliState_;
		public int heliStep_;
		public int heliPosX_;
		public int heliPosY_;
		public int heliHeight_;
		public int heliFrame_;
		public int heliWait_;
		public int heliGoalX_;
		public int heliGoalY_;
		public int heliGoalHeight_;
		public int heliInvestType_;
		/// <summary>
		/// Island id the helicopter is flying to, -1 when idle or returning.
		/// </summary>
		public int heliGoIsland_ = -1;

		// ボス戦時の速さ
		public const int MEET_SPEED_NORMAL = 0;
		public const int MEET_SPEED_HIGH = 1;
		public const int MEET_SPEED_FORCE = 2;
		public const int MEET_SPEED_WARP = 3;

		/// <summary>
		/// Index of the player character in apdat_.humans_[0] as read by Load; LoadFinal turns it
		/// into human_.
		/// </summary>
		private int loadHumanTmpIndex_ = -1;
		/// <summary>
		/// Result buffer shared by every GetNextLoopFrame call.
		/// </summary>
		private int[] getNextLoopFrameTmp_ = new int[2];
		/// <summary>
		/// Cached home island index for GetHomeIsland, -1 until first found.
		/// </summary>
		private int tmpHomeIslandID_ = -1;

		/// <summary>
		/// Set by CheckPoints when a stored value disagrees with its byte copy.
		/// </summary>
		private static bool cheatCheck_ = false;
		/// <summary>
		/// AppData singleton, set by the parameterless constructor; the Player(bool) constructor
		/// leaves it as it was, so methods that use it depend on an earlier construction.
		/// </summary>
		private static AppData apdat_ = null;

		/// <summary>
		/// 初期化のみ
		/// </summary>
		public Player(bool init)
		{

		}

		/// <summary>
		/// Builds a new game: 50 money, 30 food and 30 wood (MASTER_MAX_NUM serves as that amount),
		/// 5 gold, empty tables, a home map built from the home island, all event flags off except
		/// the two mirrored from sysSave_, and an idle helicopter.
		/// </summary>
		public Player()
		{
			apdat_ = AppData.GetInstance();
			enemyBox_ = new java.util.Vector();
			forceIndex_ = 0;
			money_ = 50;
			researchPoint_ = new int[3];
			researchPoint_[(int)POINT.FOOD] = MASTER_MAX_NUM;
			researchPoint_[(int)POINT.WOOD] = MASTER_MAX_NUM;
			researchPoint_[(int)POINT.GOLD] = START_GOLD_NUM;
			// The byte copies must exist before AddMoney, which calls CheckPoints first.
			UpdataPointBytes();
			AddMoney(MONEY_TYPE_OTHER, 0);
			// Each table is [3][2][2]: addType or money type, two copies, gain or loss.
			foodPointTable_ = java.util.JTool.MakeArray<int[][][]>(new int[]{3, 2, 2});
			woodPointTable_ = java.util.JTool.MakeArray<int[][][]>(new int[]{3, 2, 2});
			goldPointTable_ = java.util.JTool.MakeArray<int[][][]>(new int[]{3, 2, 2});
			moneyTable_ = java.util.JTool.MakeArray<long[][][]>(new int[]{3, 2, 2});
			currentMapIndex_ = MAP_HOME;
			map_ = new Map[3];

			//--島リストから、本拠地を探す
			int homeIsland_index = 0;
			// The first island with homeIsland_ equal to 0 becomes the home; if none matches,
			// island 0 is used.
			for (int i = 0; i < apdat_.islandList_.Length; i++)
			{
				data.Island island = apdat_.islandList_[i];
				if (island.homeIsland_ == 0)
				{
					homeIsland_index = i;
					break;
				}
			}
			map_[MAP_HOME] = Map.CreateMap(homeIsland_index, true);
			map_[MAP_SEARCH] = null;
			state_ = STATE_NORMAL;

			searchIslandIndex_ = homeIsland_index;
			searchAreaIndex_ = -1;

			eventFlag_ = new byte[FLAG_END];
			// Flags start off (1); FLAG_HIGH_SPEED and FLAG_CAPTURE_EVENT_GROUP start on when
			// sysSave_.ints slot 11 or 15 respectively is already 1, which matches what
			// CheckEventFlag reports for them.
			for (int i = 0; i < eventFlag_.Length; i++)
			{
				eventFlag_[i] = 1;
				if (i == FLAG_HIGH_SPEED)
				{
					if (apdat_.sysSave_.ints[FLAG_ENDING] == 1)
					{
						eventFlag_[i] = 0;
					}
				}
				if (i == FLAG_CAPTURE_EVENT_GROUP)
				{
					if (apdat_.sysSave_.ints[FLAG_SHOW_MENU_MARKET_HISTORY] == 1)
					{
						eventFlag_[i] = 0;
					}
				}
			}

			shoppingEquipLv_ = 0;
			shoppingItemLv_ = 0;
			shoppingChipLv_ = 0;

			InitHeli();
			tourVehicle_ = new java.util.Vector();
			coinHistory_ = new kairo.unity.util.FastVector<long[]>();
		}

		/// <summary>
		/// Re-encodes money_ into 8 bytes and each research point into 4 bytes, allocating the
		/// arrays on first use; call it after every write to money_ or researchPoint_, since a
		/// stale copy makes the next CheckPoints report a mismatch.
		/// </summary>
		private void UpdataPointBytes()
		{
			if (moneyBytes_ == null)
			{
				moneyBytes_ = new byte[8];
			}
			if (researchPointBytes_ == null)
			{
				// Sized from researchPoint_ on the first call; later calls reuse these arrays.
				researchPointBytes_ = java.util.JTool.MakeArray<byte[][]>(new int[]{researchPoint_.Length, 4});
			}
			EncodeUtil.LongToByteAry(money_, moneyBytes_, false);
			for (int i = 0; i < researchPointBytes_.Length; i++)
			{
				EncodeUtil.IntToByteAry(researchPoint_[i], researchPointBytes_[i], false);
			}
		}

		/// <summary>
		/// Free gold only; GetResearchPoint(POINT.GOLD) also counts purchased medals.
		/// </summary>
		public int GetGoldPoint()
		{
			return researchPoint_[(int)POINT.GOLD];
		}

		/// <summary>
		/// Decodes each byte copy and compares it with the live value; on a difference it logs in
		/// debug builds, sets cheatCheck_ and reports a counter named check_money, check_food,
		/// check_wood or check_medal. The copies are then rebuilt from the live values, so the live
		/// value is what remains.
		/// </summary>
		public void CheckPoints()
		{
			bool pointUp = false;
			if (EncodeUtil.ByteAryToLong(moneyBytes_, false) != money_)
			{
				if (kairo.common.cfg.Config.DEBUG)
				{
					Log.Info("お金異常値検出:" + EncodeUtil.ByteAryToLong(moneyBytes_, false) + "→" + money_);
				}
				cheatCheck_ = true;
				// Errors from the report are swallowed so the check does not stop the caller.
				try
				{
					cfg.MyConfig.ConnectAccessCounter("check_money");
				}
				catch (System.Exception)
				{
				}
				pointUp = true;
			}
			for (int i = 0; i < researchPointBytes_.Length; i++)
			{
				if (EncodeUtil.ByteAryToInt(researchPointBytes_[i], false) != researchPoint_[i])
				{
					if (kairo.common.cfg.Config.DEBUG)
					{
						Log.Info(GetPointName((POINT)i) + "異常値検出:" + EncodeUtil.ByteAryToInt(researchPointBytes_[i], false) + "→" + researchPoint_[i]);
					}
					cheatCheck_ = true;

					// Names sent for POINT indices 0, 1 and 2.
					string pointType = string.Empty;
					if (i == (int)POINT.FOOD) pointType = "food";
					if (i == (int)POINT.WOOD) pointType = "wood";
					if (i == (int)POINT.GOLD) pointType = "medal";
					try
					{
						cfg.MyConfig.ConnectAccessCounter("check_" + pointType);
					}
					catch (System.Exception)
					{
					}
				}
				pointUp = true;
			}
			if (pointUp)
			{
				UpdataPointBytes();
			}
		}

		/// <summary>
		/// Display names for the three stocks; END gives an empty string.
		/// </summary>
		public static string GetPointName(POINT type)
		{
			string name = string.Empty;
			if (type == POINT.FOOD)
			{
				name = "食料";
			}
			if (type == POINT.WOOD)
			{
				name = "木材";
			}
			if (type == POINT.GOLD)
			{
				name = "ﾒﾀﾞﾙ";
			}
			return name;
		}

		/// <summary>
		/// Snapshot of every flag as CheckEventFlag reports it, so the four sysSave_-backed flags
		/// appear with their sysSave_ value rather than their eventFlag_ byte.
		/// </summary>
		public bool[] GetEventFlag()
		{
			bool[] pAry = new bool[eventFlag_.Length];
			for (int i = 0; i < pAry.Length; i++)
			{
				pAry[i] = CheckEventFlag(i);
			}
			return pAry;
		}

		/// <summary>
		/// Creates the player character at the first house in the home map, marks that house as its
		/// home and adds it to humans_[0]; throws when the home map has no house.
		/// </summary>
		public void InitHuman()
		{
			//--住人
			Map homeMap = GetHomeMap();

			if (0 < homeMap.housePos_.Size())
			{
				MapChip pos = (MapChip)homeMap.housePos_.ElementAt(0);
				human_ = new Human(0, 0);
				human_.homeX_ = (short)pos.GetAX();
				human_.homeY_ = (short)pos.GetAY();
				int[] cellCenter = Map.GetCellCenter(pos.GetAX(), pos.GetAY());
				human_.SetPosition(cellCenter[0], cellCenter[1], 2);
				// The home map cursor starts on the house: the cell center, with the y value
				// reduced by GameForm.VIEW_Y.
				apdat_.save_.ints[MASTER_HOME_X] = cellCenter[0];
				apdat_.save_.ints[MASTER_HOME_Y] = cellCenter[1] - form.GameForm.VIEW_Y;
				pos.building_.humanHouseID_ = human_.id_;
				human_.ChangeState(1);
				human_.SetMap(homeMap);
				((java.util.Vector)apdat_.humans_[0]).AddElement(human_);
			}
			else
			{
				throw new System.Exception("住居がありません");
			}
		}

		/// <summary>
		/// Records a gold change after it has been applied: the current total minus addValue is
		/// taken as the old total. With 120 gold after adding 20, the entry holds 100 and 120.
		/// </summary>
		public void AddCoinHistory(long time, form.SubForm.GET_COIN_TYPE eGetCoinType, POINT type, int addValue)
		{
			int beforeNum = GetResearchPoint(type);
			AddCoinHistory(time, eGetCoinType, beforeNum - addValue, beforeNum);
		}

		/// <summary>
		/// Inserts the newest entry at index 0; once COIN_HISTORY_MAX_NUM entries exist it first
		/// removes the last, oldest one so the size stays at the cap.
		/// </summary>
		public void AddCoinHistory(long time, form.SubForm.GET_COIN_TYPE eGetCoinType, int oldNum, int newNum)
		{
			if (coinHistory_.Size() >= COIN_HISTORY_MAX_NUM)
			{
				coinHistory_.RemoveElementAt(coinHistory_.Size() - 1);
			}

			coinHistory_.InsertElementAt(new long[]{time, (int) eGetCoinType, oldNum, newNum}, 0);

			RemoveNullCoinHistory();
		}

		/// <summary>
		/// Drops null entries; the index steps back after each removal so the element that moves
		/// into slot i is also checked.
		/// </summary>
		public void RemoveNullCoinHistory()
		{
			for (int i = 0; i < coinHistory_.Size(); i++)
			{
				if (coinHistory_.ElementAt(i) == null)
				{
					coinHistory_.RemoveElementAt(i--);
				}
			}
		}

		/// <summary>
		/// Adds a resident to the home map near the player's home cell and gives it the house
		/// nearest to where it lands; human_ must already exist.
		/// </summary>
		public void AddMapResident(int index)
		{
			Map map = GetHomeMap();
			//--住人
			Human h = new Human(0, index);
			h.homeX_ = -1;
			h.homeY_ = -1;
			h.moveHP_ = 0;
			h.workX_ = -1;
			h.workY_ = -1;
			h.ChangeState(1);
			h.moveHP_ = h.GetMoveHPMax();
			h.SetMap(map);
			MapChip pos = null;
			// Up to 1000 random cells within two cells of the player's home in each direction;
			// null chips and chips whose model has type 20 or 34 are rejected.
			for (int i = 0; i < 1000; i++)
			{
				int x = AppData.GetRand(human_.homeX_ - 2, human_.homeX_ + 2);
				int y = AppData.GetRand(human_.homeY_ - 2, human_.homeY_ + 2);
				MapChip chip = map.GetAryMapChip(x, y);
				if(chip != null)
				{
					if(chip.GetModel().CheckType(ENEMY_LV_FIRST_LIMIT) || chip.GetModel().CheckType(34))
					{
						continue;	
					}
					pos = chip;
					break;
				}
			}
			int[] cellCenter = null;
			if (pos != null)
			{
				cellCenter = Map.GetCellCenter(pos.GetAX(), pos.GetAY());
				// Residents are drawn 8 pixels below the cell center.
				h.SetPosition((float) cellCenter[0], (float) (cellCenter[1] + 8), 2);
			}
			else
			{
				// If no cell was accepted, the resident starts at the player's home cell.
				cellCenter = Map.GetCellCenter((int) human_.homeX_, (int) human_.homeY_);
				h.SetPosition(cellCenter[0], cellCenter[1] + 8, 2);
			}

			// The nearest house is looked up from the landing point; without one the resident
			// keeps home -1, -1.
			MapChip houseChip = map.GetNearHumanHouse(cellCenter[0],
				cellCenter[1]);
			if (houseChip != null)
			{
				h.homeX_ = (short)houseChip.GetAX();
				h.homeY_ = (short)houseChip.GetAY();
				houseChip.building_.humanHouseID_ = h.id_;
			}

			((java.util.Vector)apdat_.humans_[0]).AddElement(h);
		}

		/// <summary>
		/// Puts a captured enemy on the home map as a Human in apdat_.humans_[2]; returns at once
		/// if one already exists for this enemy, so repeated calls add it only once.
		/// </summary>
		public void AddMapEnemy(data.Enemy e)
		{
			int tryNo = 0;

			Map map = GetHomeMap();
			for (int idx = 0; idx < ((java.util.Vector)apdat_.humans_[2]).Size(); idx++)
			{
				Human h = (Human)((java.util.Vector)apdat_.humans_[2]).ElementAt(idx);
				if (h.enemyModel_ == e)
				{
					return;
				}
			}

			tryNo = 1;

			// The Human is added to the list before its fields are set, so the catch block below
			// still leaves it in the list, with default settings.
			e.work_ = 0;
			Human newHuman = new Human(2, e.boxID_);
			((java.util.Vector)apdat_.humans_[2]).AddElement(newHuman);
			tryNo = 2;

			newHuman.homeX_ = -1;
			newHuman.homeY_ = -1;
			newHuman.workX_ = -1;
			newHuman.workY_ = -1;
			newHuman.enemyModel_ = e;
			newHuman.moveHP_ = newHuman.GetMoveHPMax();
			newHuman.ChangeState(0);
			newHuman.SetMap(map);
			tryNo = 3;
			try
			{
				// Collects empty enemy houses and picks one at random; with none, it falls back to
				// a random spot near the player's home as in AddMapResident, then to the home cell
				// itself, and the enemy gets no house.
				java.util.Vector pos = new java.util.Vector();
				for (int i = 0; i < map.enemyHousePos_.Size(); i++)
				{
					MapChip chip = (MapChip)map.enemyHousePos_.ElementAt(i);
					if (chip.building_.IsEmptyHouse())
					{
						pos.AddElement(chip);
					}
				}

				tryNo = 4;
				if (0 < pos.Size())
				{
					int index = AppData.GetRandInt(pos.Size());
					MapChip chip = (MapChip)pos.ElementAt(index);
					newHuman.homeX_ = (short)chip.GetAX();
					newHuman.homeY_ = (short)chip.GetAY();
					int[] chipCenter = Map.GetCellCenter(chip.GetAX(), chip.GetAY());
					newHuman.SetPosition(chipCenter[0], chipCenter[1] + 8, 2);
					MapChip c = map.GetAryMapChip(chip.GetAX(), chip.GetAY());
					c.building_.humanHouseID_ = newHuman.id_;
				}
				else
				{
					MapChip pos2 = null;
					for (int i = 0; i < 1000; i++)
					{
						int x = AppData.GetRand(human_.homeX_ - 2, human_.homeX_ + 2);
						int y = AppData.GetRand(human_.homeY_ - 2, human_.homeY_ + 2);
						MapChip chip = map.GetAryMapChip(x, y);
						if(chip != null)
						{
							if(chip.GetModel().CheckType(ENEMY_LV_FIRST_LIMIT) || chip.GetModel().CheckType(34))
							{
								continue;
							}
							pos2 = chip;
							break;
						}
					}
					if (pos2 != null)
					{
						int[] chipCenter = Map.GetCellCenter(pos2.GetAX(), pos2.GetAY());
						newHuman.SetPosition(chipCenter[0], chipCenter[1] + 8, 2);
					}
					else
					{
						int[] chipCenter = null;
						chipCenter = Map.GetCellCenter((int) human_.homeX_, (int) human_.homeY_);
						newHuman.SetPosition(chipCenter[0], chipCenter[1] + 8, 2);
					}
				}
				// While the player is searching, off the home map or moving between maps, only
				// force members get the placement below; other enemies return here as placed
				// above.
				if (apdat_.player_.state_ == STATE_SEARCH || !IsCurrentMapIsHome(human_.map_)
					|| human_.mapMoveMode_ != 0)
				{
					tryNo = 8;
					if (!e.IsForce())
					{
						return;
					}
					//--航海中は一人ずつ加えていく
					if (!IsCurrentMapIsHome(human_.map_) || human_.mapMoveMode_ != 0)
					{
						// When the player is off the home map or moving, the force member appears
						// at the first entry of the home map's ports_[1] list, if any, with state
						// 4 and step 1; otherwise it stands on the player.
						java.util.Vector wp = map_[MAP_HOME].ports_[1];
						if (0 < wp.Size())
						{
							MapChip wpc = (MapChip)wp.ElementAt(0);
							int[] wpp = Map.GetCellCenter(wpc.GetAX(), wpc.GetAY());
							newHuman.SetPosition(wpp[0], wpp[1] + 8, 2);
						}
						newHuman.state_ = 4;
						newHuman.processStep_ = 1;
					}
					else
					{
						newHuman.SetPosition(human_.x_, human_.y_, 2);
					}
					// hide_ is cleared only for force members handled in this branch.
					newHuman.hide_ = 0;
				}
			}
			catch (System.Exception)
			{
				// Any exception during placement resets home and work to -1 and puts the enemy on
				// the player.
				if (kairo.common.cfg.Config.DEBUG)
				{
					Log.Info("仲間追加エラーデフォルトを設定");
				}
				//--設定にエラーが起きてもデフォルトにして進める
				newHuman.homeX_ = -1;
				newHuman.homeY_ = -1;
				newHuman.workX_ = -1;
				newHuman.workY_ = -1;
				newHuman.ChangeState(0);
				newHuman.SetPosition(human_.x_, human_.y_, 2);
			}
		}

		/// <summary>
		/// Releases the enemy at enemyBox_ position index: calls Goodbay, removes every home-map
		/// Human tied to it and clears their houses, then removes it from enemyBox_.
		/// </summary>
		public void GoodBayEnemy(int index)
		{
			data.Enemy g = (data.Enemy)apdat_.player_.enemyBox_.ElementAt(index);
			g.Goodbay();
			// Walks backwards so RemoveElementAt does not shift entries not yet visited.
			for (int idx = ((java.util.Vector)apdat_.humans_[2]).Size() - 1; 0 <= idx; idx--)
			{
				Human h = (Human)((java.util.Vector)apdat_.humans_[2]).ElementAt(idx);
				if (h.enemyModel_ == g)
				{
					MapChip chip = map_[MAP_HOME].GetAryMapChip((int) h.homeX_, (int) h.homeY_, true);
					if (chip != null)
					{
						chip.building_.humanHouseID_ = -1;
					}
					map_[MAP_HOME].RebuildCheck(chip);
					((java.util.Vector)apdat_.humans_[2]).RemoveElementAt(idx);
				}
			}
			apdat_.player_.enemyBox_.RemoveElementAt(index);
		}

		/// <summary>
		/// Adds a master unless one with the same model, level, personality and wise values exists.
		/// A new one runs event 151 with its name (the enemy model name when name is null or
		/// empty); a duplicate runs event 154 instead.
		/// </summary>
		public void AddMaster(int addIndex, string name, int modelID, int lv, int personality, int wise)
		{
			short homeX = (short)(-1);
			short homeY = (short)(-1);
			bool okFlg = true;

			for (int i = 0; i < masterList_.Size(); i++)
			{
				short[] d = (short[])masterList_.ElementAt(i);
				if (d[MASTER_PARAM_MODEL_ID] != modelID)
				{
					continue;
				}
				if (d[MASTER_PARAM_LV] != lv)
				{
					continue;
				}
				if (d[MASTER_PARAM_PERSONALITY] != personality)
				{
					continue;
				}
				if (d[MASTER_PARAM_WISE] != wise)
				{
					continue;
				}
				okFlg = false;
				break;
			}
			if (okFlg)
			{
				if (name == null || name.Length <= 0)
				{
					name = apdat_.enemyList_[modelID].name_;
				}
				apdat_.eventList_[151].ExeEvent(name);
				// addIndex -1 asks for the lowest id in 0 to MASTER_MAX_NUM - 1 not used by any
				// record; with ids 0, 1 and 3 in use it picks 2. If all 30 are taken, the list
				// size is used.
				short index = (short)addIndex;
				if (index == -1)
				{
					for (int i = 0; i < MASTER_MAX_NUM; i++)
					{
						bool ok = true;
						for (int m = 0; m < masterList_.Size(); m++)
						{
							short[] s = (short[])masterList_.ElementAt(m);
							if (s[MASTER_ARY_ID] == i)
							{
								ok = false;
								break;
							}
						}
						if (ok)
						{
							index = (short)i;
							break;
						}
					}
				}
				if (index == -1)
				{
					index = (short)masterList_.Size();
				}
				// New masters start without a home position (-1, -1).
				masterList_.AddElement(new short[]{(short) modelID, (short) lv, (short) personality, (short) wise, homeX, homeY, index});
			}
			else
			{
				apdat_.eventList_[154].ExeEvent();
			}
		}

		/// <summary>
		/// Looks up by the stored id in MASTER_ARY_ID, not by list position; null when absent.
		/// </summary>
		public short[] GetMaster(int index)
		{
			for (int i = 0; i < masterList_.Size(); i++)
			{
				short[] pAry = (short[])masterList_.ElementAt(i);
				if (index == pAry[MASTER_ARY_ID])
				{
					return pAry;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the master whose saved home cell equals (ax, ay); null when none.
		/// </summary>
		public short[] GetMaster(int ax, int ay)
		{
			for (int i = 0; i < masterList_.Size(); i++)
			{
				short[] pAry = (short[])masterList_.ElementAt(i);
				if (pAry[MASTER_HOME_X] == ax && pAry[MASTER_HOME_Y] == ay)
				{
					return pAry;
				}
			}
			return null;
		}

		public java.util.Vector GetMaster()
		{
			return masterList_;
		}

		/// <summary>
		/// Removes the first record with the given id; an unknown id does nothing.
		/// </summary>
		public void RemoveMaster(int index)
		{
			for (int i = 0; i < masterList_.Size(); i++)
			{
				short[] pAry = (short[])masterList_.ElementAt(i);
				if (index == pAry[MASTER_ARY_ID])
				{
					masterList_.RemoveElementAt(i);
					return;
				}
			}
		}

		public int GetMasterSize()
		{
			return masterList_.Size();
		}

		/// <summary>
		/// Runs CheckPoints before reading, so a mismatched copy is reported and re-synced first.
		/// </summary>
		public long GetMoney()
		{
			CheckPoints();
			return money_;
		}

		/// <summary>
		/// Adds val (negative to spend) and re-encodes the byte copy. While the ending flag is off,
		/// a new high balance stores islandName_ in sysSave_.strs[1] along with the score. Then the
		/// absolute value is tallied in moneyTable_[type][0 and 1][0 for gains, 1 for losses]; a
		/// type outside the table skips the tally.
		/// </summary>
		public void AddMoney(int type, long val)
		{
			CheckPoints();
			money_ += val;
			UpdataPointBytes();

			if (!CheckEventFlag(FLAG_ENDING))
			{
				if (apdat_.GetMoneyHighScore() < money_)
				{
					apdat_.sysSave_.strs[1] = islandName_;
					apdat_.SetMoneyHighScore(money_);
				}
			}
			if (!AppData.CheckLength(moneyTable_, type))
			{
				return;
			}
			int mode = 0;
			int opt = 1;
			// A val of 0 counts as a gain and adds nothing.
			int idx = val < 0 ? 1 : 0;
			moneyTable_[type][mode][idx] += JMath.Abs(val);
			moneyTable_[type][opt][idx] += JMath.Abs(val);
		}

		/// <summary>
		/// Gold includes medals bought through MyBilling; food and wood are the stored stock.
		/// </summary>
		public int GetResearchPoint(POINT type)
		{
			CheckPoints();
			int val = researchPoint_[(int)type];
			if (type == POINT.GOLD) {
				val += system.billing.MyBilling.GetInstance().GetPurchaseMedal();
			}
			return val;
		}

		/// <summary>
		/// 所持ポイント最大容量の割合を返す
		/// </summary>
		public int GetResearchPointRatio(POINT type)
		{
			// Percentage of capacity with integer division, capped at 100; purchased medals are
			// not counted. For 30 food out of 80 capacity: 3000 / 80 = 37.
			int ratio = researchPoint_[(int)type] * 100 / GetResearchPointMax(type);
			if (100 < ratio)
			{
				ratio = 100;
			}
			return ratio;
		}

		/// <summary>
		/// Changes one stock, clamps it to 0 through GetResearchPointMax and re-encodes the byte
		/// copy. A non-zero gold change also logs before and after totals, purchased medals
		/// included, to coinHistory_. The absolute change is tallied into that stock's table under
		/// addType; an addType outside the table skips the tally.
		/// </summary>
		public void AddResearchPoint(int addType, POINT type, int val, form.SubForm.GET_COIN_TYPE eGetCoinType = form.SubForm.GET_COIN_TYPE.IN_GAME)
		{
			int org_val = val;
			// Taken before any change so the coin history gets the true starting total.
			int beforeNum = researchPoint_[(int)type] + system.billing.MyBilling.GetInstance().GetPurchaseMedal();

			CheckPoints();

			// ゴールドの場合は有料分と無料分で分ける
			MyBilling billing = MyBilling.GetInstance();
			// Spending gold first goes through MyBilling.SubPurchaseMedal with the positive
			// amount; its return value, negated, is what comes off the free stock.
			if (type == POINT.GOLD && val < 0)
			{
				val = billing.SubPurchaseMedal(-val);
				val = -val;
			}

			// Clamping follows the add: 40 food with capacity 50 plus 20 gives 60, stored as 50,
			// while the tally below still records 20.
			researchPoint_[(int)type] += val;
			if (GetResearchPointMax(type) < researchPoint_[(int)type])
			{
				researchPoint_[(int)type] = GetResearchPointMax(type);
			}
			if (researchPoint_[(int)type] < 0)
			{
				researchPoint_[(int)type] = 0;
			}
			UpdataPointBytes();

			if (type == POINT.GOLD && org_val != 0)
			{
				int afterNum = researchPoint_[(int)type] + system.billing.MyBilling.GetInstance().GetPurchaseMedal();
				AddCoinHistory(kairo.unity.util.ClockTime.GetTime(), eGetCoinType, beforeNum, afterNum);			
			}
			// The gain or loss slot is picked from val after the billing step.
			int modeSub = val < 0 ? 1 : 0;

			int[][][] table = null;
			if ((int)type == (int)POINT.FOOD)
			{
				table = foodPointTable_;
			}
			if (type == POINT.WOOD)
			{
				table = woodPointTable_;
			}
			if (type == POINT.GOLD)
			{
				table = goldPointTable_;
			}

			if (!AppData.CheckLength(table, addType))
			{
				return;
			}
			int modePpe = 0;
			int modeOption = 1;
			table[addType][modePpe][modeSub] += JMath.Abs(val);
			table[addType][modeOption][modeSub] += JMath.Abs(val);
		}

		/// <summary>
		/// Food and wood hold 50 plus the storage added by UpdataMapInfo, gold holds 999, any other
		/// type 100, and no result exceeds 999.
		/// </summary>
		public int GetResearchPointMax(POINT type)
		{
			int max = 100;
			if ((int)type == (int)POINT.FOOD)
			{
				max = 50 + addFoodPointMax_;
			}
			if (type == POINT.WOOD)
			{
				max = 50 + addWoodPointMax_;
			}
			if (type == POINT.GOLD)
			{
				max = 999;
			}
			return 999 < max ? 999 : max;
		}

		/// <summary>
		/// Appends an enemy with the smallest box id not already in use: the ids are sorted on a
		/// copy and the first position whose id differs from its index is taken. Ids 0, 1, 3 give
		/// 2; ids 0, 1, 2 give 3.
		/// </summary>
		public void AddEnemyBox(data.Enemy capture)
		{
			java.util.Vector boxCopy = new java.util.Vector();
			for (int i = 0; i < enemyBox_.Size(); i++)
			{
				boxCopy.AddElement((data.Enemy)enemyBox_.ElementAt(i));
			}
			// Sorts the copy by boxID_ ascending so each slot i can be compared with i.
			for (int i = 0; i < boxCopy.Size() - 1; i++)
			{
				for (int idx = boxCopy.Size() - 1; idx > i; idx--)
				{
					data.Enemy g1 = (data.Enemy)boxCopy.ElementAt(i);
					data.Enemy g2 = (data.Enemy)boxCopy.ElementAt(idx);
					if (g1.boxID_ > g2.boxID_)
					{
						boxCopy.SetElementAt(g2, i);
						boxCopy.SetElementAt(g1, idx);
					}
				}
			}
			int boxCopyNo = -1;
			for (int i = 0; i < boxCopy.Size(); i++)
			{
				data.Enemy g = (data.Enemy)boxCopy.ElementAt(i);
				if (g.boxID_ != i)
				{
					boxCopyNo = i;
					break;
				}
			}
			if (boxCopyNo == -1)
			{
				boxCopyNo = boxCopy.Size();
			}
			capture.boxID_ = boxCopyNo;
			enemyBox_.AddElement(capture);
		}

		/// <summary>
		/// Call after the human lists are loaded: replaces human_ with the entry at the index Load
		/// read.
		/// </summary>
		public void LoadFinal()
		{
			if (loadHumanTmpIndex_ != -1)
			{
				human_ = (Human)apdat_.humans_[0].ElementAt(loadHumanTmpIndex_);
			}
		}

		/// <summary>
		/// 指定したマップを取得します。
		/// </summary>
		public Map GetMap(int index)
		{
			return map_[index];
		}

		public Map GetHomeMap()
		{
			return map_[MAP_HOME];
		}

		public Map GetSearchMap()
		{
			return map_[MAP_SEARCH];
		}

		/// <summary>
		/// Falls back to the home map when the current slot is empty, for example MAP_SEARCH before
		/// LoadSearchMap.
		/// </summary>
		public Map GetCurrentMap()
		{
			return map_[currentMapIndex_] == null ? map_[MAP_HOME] : map_[currentMapIndex_];
		}

		public data.Island GetCurrentIsland()
		{
			return apdat_.islandList_[GetCurrentMap().id_];
		}

		/// <summary>
		/// Compares map ids rather than slots.
		/// </summary>
		public bool IsCurrentMapIsHome()
		{
			return GetCurrentMap().id_ == map_[MAP_HOME].id_;
		}

		/// <summary>
		/// A null map counts as not home.
		/// </summary>
		public bool IsCurrentMapIsHome(Map map)
		{
			return map != null && map.id_ == map_[MAP_HOME].id_;
		}

		/// <summary>
		/// 選択した探索マップの島に移動する
		/// </summary>
		public void GoSearchMap(int index)
		{
			// Disposes any previous search map; the new one is built later by LoadSearchMap.
			if (map_[MAP_SEARCH] != null)
			{
				map_[MAP_SEARCH].Dispose();
			}
			searchMapCursorX_ = 0;
			searchMapCursorY_ = 0;
			searchIslandIndex_ = index;
			human_.ClearWork();
			human_.ClearScript();
			human_.ClearFukidashi();
			human_.AddCommandState(6); // 探索マップに移動
			// Every force member gets its work, script and speech bubbles cleared before its new
			// command, as the player does above.
			for (int i = 0; i < apdat_.humans_[(int)Human.SEB_TYPE.ENEMY].Size(); i++)
			{
				Human h = (Human)apdat_.humans_[2].ElementAt(i);
				if (h.enemyModel_.IsForce())
				{
					h.ClearWork();
					h.ClearScript();
					h.ClearFukidashi();
					h.AddCommandState(4); // 自分のホームのマップがある島に移動
				}
			}

			state_ = STATE_GOING;
		}

		/// <summary>
		/// 探索マップ情報をロードして、探索する島に移動する
		/// </summary>
		public Map LoadSearchMap()
		{
			// Rebuilds the search map from searchIslandIndex_, refreshes it and copies its cursor
			// into searchMapCursorX_ and searchMapCursorY_.
			if (searchIslandIndex_ == -1)
			{
				return null;
			}
			map_[MAP_SEARCH] = Map.CreateMap(searchIslandIndex_, false);
			map_[MAP_SEARCH].UpdataMapInfo(false);
			searchMapCursorX_ = map_[MAP_SEARCH].curX_;
			searchMapCursorY_ = map_[MAP_SEARCH].curY_;
			return map_[MAP_SEARCH];
		}

		public data.Island GetSearchIsland()
		{
			if (searchIslandIndex_ == -1)
			{
				return null;
			}
			return apdat_.islandList_[searchIslandIndex_];
		}

		/// <summary>
		/// Refreshes every map, recomputes food and wood capacity from storage chips on the home
		/// map, re-clamps both stocks to it, turns on flags for built facilities, and refreshes the
		/// world map and the game form's offscreen image.
		/// </summary>
		public void UpdataMapInfo()
		{
			for (int i = 0; i < map_.Length; i++)
			{
				if (map_[i] != null)
				{
					map_[i].UpdataMapInfo(false);
				}
			}
			//--食料の倉庫情報最大量を調べます。
			addFoodPointMax_ = 0;
			// Each food storage chip whose model has type 10 adds 30 and any other adds 100; one
			// of each gives 130, so capacity becomes 50 + 130 = 180.
			for (int i = 0; i < map_[0].foodStockPos_.Size(); i++)
			{
				MapChip chip = (MapChip)map_[0].foodStockPos_.ElementAt(i);
				data.ChipModel model = chip.GetModel();
				if (model.CheckType(FLAG_CAPTURE_EVENT_GROUP))
				{
					addFoodPointMax_ += MASTER_MAX_NUM;
				}
				else
				{
					addFoodPointMax_ += 100;
				}
			}

			//--木材最大量
			addWoodPointMax_ = 0;
			// Wood storage works the same way, with type 11.
			for (int i = 0; i < map_[0].woodStockPos_.Size(); i++)
			{
				MapChip chip = (MapChip)map_[0].woodStockPos_.ElementAt(i);
				data.ChipModel model = chip.GetModel();
				if (model.CheckType(FLAG_ENDING))
				{
					addWoodPointMax_ += MASTER_MAX_NUM;
				}
				else
				{
					addWoodPointMax_ += 100;
				}
			}
			// Adding 0 re-clamps both stocks, so a stock above a reduced capacity is cut down to
			// it.
			AddResearchPoint(1, POINT.WOOD, 0, form.SubForm.GET_COIN_TYPE.IN_GAME);
			AddResearchPoint(1, POINT.FOOD, 0, form.SubForm.GET_COIN_TYPE.IN_GAME);

			// A finished research house or shop on the home island opens its entry of the action
			// menu; a finished master house opens the masters.
			if (IsReseachOk())
			{
				EventFlagOn(FLAG_RESEARCH_OK);
			}
			for (int i = 0; i < map_[0].menuShop_.Size(); i++)
			{
				data.ChipModel model = ((MapChip)map_[0].menuShop_.ElementAt(i)).GetModel();
				if (model.CheckType(data.ChipModel.TYPE_ITEM_SHOP))
				{
					EventFlagOn(FLAG_ITEM_SHOP_OK);
				}
				if (model.CheckType(data.ChipModel.TYPE_GACHA_SHOP))
				{
					EventFlagOn(FLAG_GACHA_OK);
				}
				if (model.CheckType(data.ChipModel.TYPE_GOLD_SHOP))
				{
					EventFlagOn(FLAG_GOLD_SHOP_OK);
				}
			}
			// Scans every home map chip for a dojo building whose IsBuild() returns false; finding
			// one turns FLAG_MASTER_OK on.
			for (int i = 0; i < map_[0].mapchips_.Length; i++)
			{
				for (int j = 0; j < map_[0].mapchips_[i].Length; j++)
				{
					MapChip chip = map_[0].mapchips_[i][j];
					if (chip.building_ != null && !chip.building_.IsBuild() && chip.GetModel().CheckType(data.ChipModel.TYPE_DOJO))
					{
						EventFlagOn(FLAG_MASTER_OK);
					}
				}
			}

			apdat_.worldMap_.UpdataMapInfo();
			apdat_.frmGame_.ResetOffscreen();
		}

		/// <summary>
		/// ユーザー所持島の中の研究所館があるか
		/// </summary>
		public bool IsReseachOk()
		{
			return 0 < map_[0].reseachHousePos_.Size();
		}

		/// <summary>
		/// Slot of the given map in map_, compared by reference; -1 if absent.
		/// </summary>
		public int MapIndexOf(Map map)
		{
			for (int i = 0; i < map_.Length; i++)
			{
				if (map_[i] == map)
				{
					return i;
				}
			}
			return -1;
		}

		public data.Course GetSearchCourse()
		{
			if (searchAreaIndex_ == -1)
			{
				return null;
			}
			return apdat_.courseList_[searchAreaIndex_];
		}

		/// <summary>
		/// Starts travel to a course. A different area or island clears the search and replaces
		/// searchCourse_; the same course keeps the current search. The player gets command 7 and
		/// each force member command 2. Any exception logs in debug builds and returns to
		/// STATE_NORMAL with the search cleared.
		/// </summary>
		public void GoSearchArea(data.Course course)
		{
			try
			{
				int area_index = course.id_;
				int island_index = course.GetArea().GetIsLand().id_;
				if (searchAreaIndex_ != area_index || searchIslandIndex_ != island_index)
				{
					ResetSearch();
					// An area_index of -1 leaves searchCourse_ unchanged.
					data.Course searchArea = (area_index == -1) ? null : apdat_.courseList_[area_index];
					if (searchArea != null)
					{
						if (searchCourse_ != null)
						{
							searchCourse_.Dispose();
						}
						searchCourse_ = new SearchCourse(searchArea);
					}
				}
				searchAreaIndex_ = area_index;
				searchIslandIndex_ = island_index;
				human_.ClearWork();
				human_.ClearScript();
				human_.ClearFukidashi();
				human_.AddCommandState(7); // 捜索エリアに移動
				for (int i = 0; i < apdat_.humans_[(int)Human.SEB_TYPE.ENEMY].Size(); i++)
				{
					Human h = (Human)apdat_.humans_[2].ElementAt(i);
					if (h.enemyModel_.IsForce())
					{
						h.ClearWork();
						h.ClearScript();
						h.ClearFukidashi();
						h.AddCommandState(2); // mainに戻る
					}
				}
				state_ = STATE_GOING;
			}
			catch (System.Exception th)
			{
				if (kairo.common.cfg.Config.DEBUG)
				{
					Log.Info(th);
				}
				state_ = STATE_NORMAL;
				ResetSearch();
			}
		}

		/// <summary>
		/// Steps the search; when searchCourse_.ProSearch returns true, a forced end sends the
		/// player home (if in state 1) and an empty event list simply ends the search, each
		/// clearing and disposing searchCourse_.
		/// </summary>
		public void ProSearch()
		{
			if (searchCourse_ != null && searchCourse_.ProSearch())
			{
				if (searchCourse_.IsForceEnd())
				{
					ResetSearch();
					if (human_.state_ == 1)
					{
						human_.script_.RemoveAllElements();
						human_.GoHome();
					}
					searchCourse_.Dispose();
					searchCourse_ = null;
				}
				else if (searchCourse_.event_.Size() <= 0)
				{
					ResetSearch();
					searchCourse_.Dispose();
					searchCourse_ = null;
				}
			}
		}

		public void DrawSearch(kairo.unity.ui.Graphics g, int ofx, int ofy, int areaW, int areaH)
		{
			if (searchCourse_ != null)
			{
				searchCourse_.DrawSearch(g, ofx, ofy, areaW, areaH);
			}
		}

		/// <summary>
		/// Clears the course index and any reserved caskets; searchCourse_ itself is left to the
		/// caller.
		/// </summary>
		public void ResetSearch()
		{
			searchAreaIndex_ = -1;
			RemoveReserveCasket();
		}

		/// <summary>
		/// Restarting the frame count makes SailingBottomUpData ease over a fresh 80 frames.
		/// </summary>
		public void ChangeSailingBottomState(int state)
		{
			sailingBottomState_ = state;
			sailingBottomFrame_ = 0;
		}

		public void ClearSailingBottomInfo()
		{
			sailingBottomState_ = SAILING_BOTTOM_STATE_CLOSE;
			sailingBottomFrame_ = 0;
			sailingBottomHeight_ = 0;
		}

		public bool IsSailing()
		{
			return sailingBottomState_ == SAILING_BOTTOM_STATE_OPEN;
		}

		/// <summary>
		/// Eases sailingBottomHeight_ over 80 frames toward 41 when open or 0 when closed, snapping
		/// to 41 once within 2 pixels; after 80 frames the count stays at 80 and the height no
		/// longer changes.
		/// </summary>
		public void SailingBottomUpData()
		{
			const int total = 80;
			sailingBottomFrame_++;
			if (sailingBottomFrame_ < total)
			{
				if (sailingBottomState_ == SAILING_BOTTOM_STATE_OPEN)
				{
					sailingBottomHeight_ = Graph.Easing(sailingBottomHeight_, BOTTOM_HEIGHT, total,
						sailingBottomFrame_, 50);
					if (JMath.Abs(BOTTOM_HEIGHT - sailingBottomHeight_) <= 2)
					{
						sailingBottomHeight_ = BOTTOM_HEIGHT;
					}
				}
				else if (sailingBottomState_ == SAILING_BOTTOM_STATE_CLOSE)
				{
					sailingBottomHeight_ = Graph.Easing(sailingBottomHeight_, 0, total, sailingBottomFrame_, 50);
				}
			}
			else
			{
				sailingBottomFrame_ = total;
			}
		}

		/// <summary>
		/// Resumes a search that still has events, otherwise starts it afresh.
		/// </summary>
		public void StartSearch()
		{
			if (searchCourse_ != null)
			{
				if (0 < searchCourse_.event_.Size())
				{
					searchCourse_.ReStart();
				}
				else
				{
					searchCourse_.StartSearch();
				}
			}
		}

		/// <summary>
		/// 人のアニメーションループ処理
		/// </summary>
		public int[] GetNextLoopFrame(int sebID, int frame)
		{
			// Returns {next frame, 1 for a plain step or 0 when a loop marker was followed} in a
			// buffer shared by all calls. The frame advances by one; if that frame's first sprite
			// has -99 in slot 1, its slot 2 gives the frame to jump to. On the last frame the
			// frame comes back unchanged with 1.
			Seb seb = apdat_.resBody_.seb[sebID];
			int maxFrame = seb.GetMaxFrame();
			getNextLoopFrameTmp_[0] = 0;
			getNextLoopFrameTmp_[1] = 1;
			if (frame + 1 < maxFrame)
			{
				frame++;
				int[] s = seb.GetSprite(frame, 0);
				if (s[1] == -99)
				{
					frame = s[2];
					getNextLoopFrameTmp_[1] = 0;
				}
			}
			getNextLoopFrameTmp_[0] = frame;
			return getNextLoopFrameTmp_;
		}

		/// <summary>
		/// Both overloads draw the character model through apdat_.player_ rather than this
		/// instance's own fields.
		/// </summary>
		public void Draw(kairo.unity.ui.Graphics g, int x, int y, int seb) { Draw(g, x, y, seb, 0); }
		public void Draw(kairo.unity.ui.Graphics g, int x, int y, int seb, int frame)
		{
			apdat_.charList_[apdat_.player_.human_.characterIndex_].Draw(g, x, y, seb, frame);
		}

		public data.Character GetCharacter()
		{
			return apdat_.charList_[apdat_.player_.human_.characterIndex_];
		}

		/// <summary>
		/// Base force size 3 plus searchEffect_[0] from every survival entry with searchPlace_ 8
		/// whose find_ is not 1; two such entries with effect 1 give 5.
		/// </summary>
		public int GetForceMax()
		{
			int max = FORCE_MAX;
			for (int i = 0; i < apdat_.survivalList_.Length; i++)
			{
				data.Survival s = apdat_.survivalList_[i];

				if (s.find_ == 1)
				{
					continue;
				}

				if (s.searchPlace_ == 8)
				{
					max += s.GetLvData().searchEffect_[0];
				}
			}
			return max;
		}

		/// <summary>
		/// True when any survival entry with searchPlace_ 8 has find_ other than 1.
		/// </summary>
		public bool CheckEnemyTruck()
		{
			for (int i = 0; i < apdat_.survivalList_.Length; i++)
			{
				data.Survival s = apdat_.survivalList_[i];
				if (s.find_ == 1)
				{
					continue;
				}
				if (s.searchPlace_ == 8)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// 発見処理
		/// </summary>
		public data.Survival GetSurvival(int type)
		{
			// First survival entry of the given searchPlace_ whose find_ is not 1, or null.
			for (int i = 0; i < apdat_.survivalList_.Length; i++)
			{
				data.Survival s = apdat_.survivalList_[i];
				if (s.find_ == 1)
				{
					continue;
				}
				if (s.searchPlace_ != type)
				{
					continue;
				}
				return s;
			}
			return null;
		}

		/// <summary>
		/// Force members of enemyBox_ in a new Vector, sorted by GetForceID ascending.
		/// </summary>
		public java.util.Vector GetForce()
		{
			java.util.Vector pos = new java.util.Vector();
			for (int idx = 0; idx < enemyBox_.Size(); idx++)
			{
				data.Enemy e = (data.Enemy)enemyBox_.ElementAt(idx);
				if (e.IsForce())
				{
					pos.AddElement(e);
				}
			}
			for (int i = 0; i < pos.Size() - 1; i++)
			{
				for (int idx = pos.Size() - 1; idx > i; idx--)
				{
					data.Enemy e1 = (data.Enemy)pos.ElementAt(i);
					data.Enemy e2 = (data.Enemy)pos.ElementAt(idx);
					if (e1.GetForceID() > e2.GetForceID())
					{
						pos.SetElementAt(e2, i);
						pos.SetElementAt(e1, idx);
					}
				}
			}
			return pos;
		}

		/// <summary>
		/// Marks every enemy friend_ = 1, then checks the main force: with exactly three main
		/// members, none dead and all sharing one attribute_, those three get friend_ = 0 and true
		/// is returned; otherwise all stay at 1 and false is returned.
		/// </summary>
		public bool SetEnemyFriend()
		{
			for (int idx = 0; idx < enemyBox_.Size(); idx++)
			{
				data.Enemy e = (data.Enemy)enemyBox_.ElementAt(idx);
				e.friend_ = 1;
			}
			java.util.Vector force = GetForce();
			bool ok = false;
			int attribute = -1;
			int count = 0;
			for (int idx = 0; idx < force.Size(); idx++)
			{
				data.Enemy e = (data.Enemy)force.ElementAt(idx);
				if (!e.IsMainForce())
				{
					continue;
				}
				ok = true;
				count++;
				// The first main member fixes the attribute the rest must match.
				if (e.IsDead() || (attribute != -1 && attribute != e.attribute_))
				{
					ok = false;
					break;
				}
				if (attribute == -1)
				{
					attribute = e.attribute_;
				}
			}

			if (ok && count == 3)
			{
				for (int idx = 0; idx < force.Size(); idx++)
				{
					data.Enemy e = (data.Enemy)force.ElementAt(idx);
					if (e.IsMainForce())
					{
						e.friend_ = 0;
					}
					else
					{
						e.friend_ = 1;
					}
				}
			}
			else
			{
				ok = false;
				for (int idx = 0; idx < enemyBox_.Size(); idx++)
				{
					data.Enemy e = (data.Enemy)enemyBox_.ElementAt(idx);
					e.friend_ = 1;
				}
			}
			return ok;
		}

		/// <summary>
		/// Each reserved casket also adds 2 achieve points to the active search.
		/// </summary>
		public void AddReserveCasket(int casketType, int[] info)
		{
			if (searchCourse_ != null)
			{
				searchCourse_.AddAchievePoint(2);
			}
			reserveCasket_.AddElement(new object[]{new JInteger(casketType), info});
		}

		public void RemoveReserveCasket()
		{
			reserveCasket_.RemoveAllElements();
		}

		/// <summary>
		/// Flags 12, 10, 15 and 14 are read from sysSave_.ints slots 11, 15, 16 and 17; the rest
		/// are on when their eventFlag_ byte is 0. Out-of-range indices return false.
		/// </summary>
		public bool CheckEventFlag(int index)
		{
			if (!AppData.CheckLength(eventFlag_, index))
			{
				return false;
			}
			if (index == FLAG_HIGH_SPEED)
			{
				return apdat_.sysSave_.ints[FLAG_ENDING] == 1;
			}
			if (index == FLAG_CAPTURE_EVENT_GROUP)
			{
				return apdat_.sysSave_.ints[FLAG_SHOW_MENU_MARKET_HISTORY] == 1;
			}
			if (index == FLAG_SHOW_MENU_MARKET_HISTORY)
			{
				return apdat_.sysSave_.ints[FLAG_EXPL_CUSTOMER_FOLLOW] == 1;
			}
			if (index == FLAG_AUTO_BATTLE_OK)
			{
				return apdat_.sysSave_.ints[FLAG_END] == 1;
			}
			return eventFlag_[index] == 0;
		}

		/// <summary>
		/// Turns a flag on: writes 0 to its eventFlag_ byte and, for the four mirrored flags, 1 to
		/// the matching sysSave_ slot.
		/// </summary>
		public void EventFlagOn(int index)
		{
			if (!AppData.CheckLength(eventFlag_, index))
			{
				return;
			}
			if (index == FLAG_HIGH_SPEED)
			{
				apdat_.sysSave_.ints[FLAG_ENDING] = 1;
			}
			if (index == FLAG_CAPTURE_EVENT_GROUP)
			{
				apdat_.sysSave_.ints[FLAG_SHOW_MENU_MARKET_HISTORY] = 1;
			}
			if (index == FLAG_SHOW_MENU_MARKET_HISTORY)
			{
				apdat_.sysSave_.ints[FLAG_EXPL_CUSTOMER_FOLLOW] = 1;
			}
			if (index == FLAG_AUTO_BATTLE_OK)
			{
				apdat_.sysSave_.ints[FLAG_END] = 1;
			}
			eventFlag_[index] = 0;
		}

		/// <summary>
		/// Turns a flag off only in debug builds, reversing each write of EventFlagOn.
		/// </summary>
		public void EventFlagOff(int index)
		{
			if (!kairo.common.cfg.Config.DEBUG)
			{
				return;
			}
			if (!AppData.CheckLength(eventFlag_, index))
			{
				return;
			}
			if (index == FLAG_HIGH_SPEED)
			{
				apdat_.sysSave_.ints[FLAG_ENDING] = 0;
			}
			if (index == FLAG_CAPTURE_EVENT_GROUP)
			{
				apdat_.sysSave_.ints[FLAG_SHOW_MENU_MARKET_HISTORY] = 0;
			}
			if (index == FLAG_SHOW_MENU_MARKET_HISTORY)
			{
				apdat_.sysSave_.ints[FLAG_EXPL_CUSTOMER_FOLLOW] = 0;
			}
			if (index == FLAG_AUTO_BATTLE_OK)
			{
				apdat_.sysSave_.ints[FLAG_END] = 0;
			}
			eventFlag_[index] = 1;
		}

		/// <summary>
		/// 時間ごと処理
		/// </summary>
		public bool OneHourProcess()
		{
			// Counts hours on the search map while idle; on the 24th hour it resets the count,
			// runs event 184 and returns whether the return-home form was pushed. Any hour outside
			// that condition resets the count to 0.
			if (IsCharSearchMap() && state_ == STATE_NORMAL)
			{
				searchIslandReturnTime_++;
				if (24 - 1 < searchIslandReturnTime_)
				{
					searchIslandReturnTime_ = 0;
					apdat_.eventList_[184].ExeEvent();
					return apdat_.Push(form.SubForm.CreateReturnHome(true));
				}
			}
			else
			{
				searchIslandReturnTime_ = 0;
			}

			// 捕獲隊員彫像の発見判定
			if (trophyEvent_.Size() <= 0)
			{
				// Only while no trophy find is pending: every trophy whose CheckTerm holds is
				// queued with state 0 and count 0.
				for (int i = 0; i < apdat_.trophyList_.Length; i++)
				{
					if (apdat_.trophyList_[i].CheckTerm())
					{
						int index = i;
						int state = 0;
						int count = 0;
						trophyEvent_.AddElement(new int[]{index, state, count});
					}
				}
			}

			// With a research house on the home map, research entries get their hourly step in
			// order until one returns true, which ends the call with true.
			if (IsReseachOk())
			{
				data.Research[] researchList = apdat_.researchList_;
				for (int i = 0; i < researchList.Length; i++)
				{
					if (researchList[i].OneHourProcess())
					{
						return true;
					}
				}
			}
			return false;
		}

		// 調査用ヘリ
		public void InitHeli()
		{
			// Resets all helicopter state to idle.
			heliState_ = HELI_STATE_NONE;
			heliGoIsland_ = -1;
			heliStep_ = 0;
			heliPosX_ = 0;
			heliPosY_ = 0;
			heliHeight_ = 0;
			heliFrame_ = 0;
			heliWait_ = 0;
			heliGoalX_ = 0;
			heliGoalY_ = 0;
			heliGoalHeight_ = 0;
			heliInvestType_ = 0;
		}

		/// <summary>
		/// Sends the helicopter from the home island chip to chip. Positions are draw coordinates
		/// offset by (10, 5) and scaled by 4096; heights are the negated index-3 bounding-rect
		/// value of the chip sprite minus 5, scaled the same way.
		/// </summary>
		public void GoInvestHeli(WorldChip chip, int investType)
		{
			WorldChip home = apdat_.worldMap_.homeIslandChip_;
			heliState_ = HELI_STATE_GO_ISLAND;
			heliGoIsland_ = chip.GetIsland().id_;
			heliStep_ = 0;
			heliPosX_ = (home.GetDrawX() + 10) * 4096;
			heliPosY_ = (home.GetDrawY() + 5) * 4096;
			heliHeight_ = -(apdat_.resWorldChip_.seb[home.GetModel().seb_].GetBoundingRect()[3] - 5) * 4096;
			heliFrame_ = 0;
			heliWait_ = 0;
			heliGoalX_ = (chip.GetDrawX() + 10) * 4096;
			heliGoalY_ = (chip.GetDrawY() + 5) * 4096;
			heliGoalHeight_ = -(apdat_.resWorldChip_.seb[chip.GetModel().seb_].GetBoundingRect()[3] - 5) * 4096;
			heliInvestType_ = investType;
		}

		/// <summary>
		/// Starts the trip back from the last goal to the home island chip; heliInvestType_ keeps
		/// the value set by GoInvestHeli.
		/// </summary>
		public void ReturnInvestHeli()
		{
			WorldChip home = apdat_.worldMap_.homeIslandChip_;
			heliState_ = HELI_STATE_RETURN_HOME;
			heliGoIsland_ = -1;
			heliStep_ = 0;
			heliPosX_ = heliGoalX_;
			heliPosY_ = heliGoalY_;
			heliHeight_ = heliGoalHeight_;
			heliFrame_ = 0;
			heliWait_ = 0;
			heliGoalX_ = (home.GetDrawX() + 10) * 4096;
			heliGoalY_ = (home.GetDrawY() + 5) * 4096;
			heliGoalHeight_ = -(apdat_.resWorldChip_.seb[home.GetModel().seb_].GetBoundingRect()[3] - 5) * 4096;
		}

		/// <summary>
		/// Advances one frame of a flight: wait with speeding rotor (step 0), climb (1), fly (2),
		/// descend to the goal height (3), land with slowing rotor (4). Arrival at an island
		/// returns the result of pushing the invest form; arrival home returns to HELI_STATE_NONE
		/// with a popup.
		/// </summary>
		public bool ProHeli()
		{
			if (heliState_ == HELI_STATE_NONE)
			{
				return false;
			}

			if (heliState_ == HELI_STATE_GO_ISLAND || heliState_ == HELI_STATE_RETURN_HOME)
			{
				if (heliStep_ == 0)
				{
					// 待ちーアニメーション
					heliWait_++;
					if (heliWait_ <= 50)
					{
						// Frames per animation step fall from 6 at the start to 1 at wait 50; at
						// wait 20 the value is 4, so every fourth frame advances.
						int value = (5 - (heliWait_ / 10)) + 1;
						if ((heliWait_ % value) == 0)
						{
							heliFrame_ = ((heliFrame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame());
						}
					}
					else
					{
						heliWait_ = 0;
						heliStep_ = 1;
					}
				}
				else if (heliStep_ == 1)
				{
					// 飛び立つ
					heliFrame_ = ((heliFrame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame());
					heliWait_++;
					if (heliWait_ <= 40)
					{
						// Climbs over 40 frames toward -10 * 4096 * 4, that is 40 pixels up in
						// fixed point.
						heliHeight_ = Graph.Easing(heliHeight_, -10 * 4096 * 4, 40, heliWait_, 30);
					}
					else
					{
						heliWait_ = 0;
						heliStep_ = 2;
					}
				}
				else if (heliStep_ == 2)
				{
					heliFrame_ = ((heliFrame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame());
					// Half a pixel per frame. dx and dy are whole-pixel deltas and dist is their
					// length scaled by 4096, so each step moves dx * 2048 / length in fixed point;
					// for dx 30 and dy 40 the length is 50 and x grows by 1228 (about 0.3 px) per
					// frame, y by 1638.
					int speed = 4096 / 2;
					long dx = (heliGoalX_ / 4096) - (heliPosX_ / 4096);
					long dy = (heliGoalY_ / 4096) - (heliPosY_ / 4096);
					long dist = KairoMath.Sqrt((dx * dx) + (dy * dy)) * 4096;

					// Flying ends once the scaled distance is at most half a pixel.
					if (dist <= speed)
					{
						heliStep_ = 3;
					}
					else
					{
						heliPosX_ += (int) ((((dx * 4096) * speed) / dist));
						heliPosY_ += (int) ((((dy * 4096) * speed) / dist));
					}
				}
				else if (heliStep_ == 3)
				{
					heliFrame_ = ((heliFrame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame());
					heliWait_++;
					if (heliWait_ <= 80)
					{
						heliHeight_ = Graph.Easing(heliHeight_, heliGoalHeight_, 80, heliWait_, 30);
					}
					else
					{
						heliWait_ = 0;
						heliStep_ = 4;
					}
				}
				else if (heliStep_ == 4)
				{
					// 着陸
					heliWait_++;
					if (heliWait_ <= 50)
					{
						// Landing slows the rotor: one frame per step at first, up to six at wait
						// 50.
						int value = (heliWait_ / 10) + 1;
						if ((heliWait_ % value) == 0)
						{
							heliFrame_ = ((heliFrame_ + 1) % apdat_.resGame_.seb[38].GetMaxFrame());
						}
					}
					else
					{
						heliWait_ = 0;
						if (heliState_ == HELI_STATE_GO_ISLAND)
						{
							return apdat_.Push(new form.SubForm(form.SubForm.TYPE_INVEST_ISLAND));
						}
						else
						{
							heliState_ = HELI_STATE_NONE;
							apdat_.AddPopup("投資先から帰還しました");
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Draws the helicopter in two passes: with shadow false only sprite part 1, raised by the
		/// flight height; with shadow true every other part, offset by the height of the world chip
		/// under the helicopter. Sprite 38 is used, drawn flipped, when the goal lies left of the
		/// current x.
		/// </summary>
		public void DrawHeli(kairo.unity.ui.Graphics g, int ofx, int ofy, bool shadow)
		{
			if (heliState_ == HELI_STATE_GO_ISLAND || heliState_ == HELI_STATE_RETURN_HOME)
			{
				int seb = 37;
				if (heliGoalX_ < heliPosX_)
				{
					seb = 38;
				}
				int[][] anime = apdat_.resGame_.seb[seb].GetSprites(heliFrame_);
				Image[] img = apdat_.resGame_.img;
				bool isFlip = (seb == 38);
				for (int i = 0; i < anime.Length; i++)
				{
					int[] s = anime[i];
					// Parts with a negative image index are skipped.
					if (s[1] < 0)
					{
						continue;
					}

					int offY = 0;
					int subX = 0;
					bool draw = false;
					if (i == 1)
					{
						// プレイヤーの場合は影
						offY = heliHeight_ / 4096;
						draw = true;
						if (shadow)
						{
							draw = false;
						}
					}
					else if (shadow)
					{
						draw = true;
						int[] worldPos = WorldMap.GetCellLocation(heliPosX_ / 4096, heliPosY_ / 4096);
						WorldChip chip = apdat_.worldMap_.GetAryMapChip(worldPos[0], worldPos[1]);
						if (chip != null)
						{
							offY = -(apdat_.resWorldChip_.seb[chip.GetModel().seb_].GetBoundingRect()[3] - 5);
						}
						subX = (isFlip) ? 0 : 0;
					}

					if (draw)
					{
						if (isFlip)
						{
							g.SetFlipMode(1);
						}
						// Sprite slots 6 and 7 offset the part from the helicopter's pixel
						// position; slots 2 to 5 are passed through to DrawImage.
						g.DrawImage(img[s[1]], subX + s[6] + (heliPosX_ / 4096) + ofx,
							offY + s[7] + (heliPosY_ / 4096) + ofy, s[2], s[3], s[4], s[5]);
						if (isFlip)
						{
							g.SetFlipMode(0);
						}
					}
				}
			}
		}

		/// <summary>
		/// キャラくーそる
		/// </summary>
		private static int[] cursorTmp_ = new int[2];

		/// <summary>
		/// Returns a static buffer shared by every call and instance; copy it before calling again.
		/// The home cursor lives in save_.ints slots 4 and 5, the search cursor in this object, the
		/// temporary one in map_[MAP_TMP]; an empty temporary map leaves the previous contents in
		/// the buffer.
		/// </summary>
		public int[] GetCursor()
		{
			if (currentMapIndex_ == MAP_HOME)
			{
				cursorTmp_[0] = apdat_.save_.ints[MASTER_HOME_X];
				cursorTmp_[1] = apdat_.save_.ints[MASTER_HOME_Y];
			}
			else if (currentMapIndex_ == MAP_SEARCH)
			{
				cursorTmp_[0] = searchMapCursorX_;
				cursorTmp_[1] = searchMapCursorY_;
			}
			else if (currentMapIndex_ == MAP_TMP)
			{
				if (map_[MAP_TMP] != null)
				{
					cursorTmp_[0] = map_[MAP_TMP].curX_;
					cursorTmp_[1] = map_[MAP_TMP].curY_;
				}
			}
			return cursorTmp_;
		}

		public void SetCursor(int x, int y)
		{
			SetCursor(currentMapIndex_, x, y);
		}

		/// <summary>
		/// Writes to the same store GetCursor reads for the given map slot; MAP_TMP without a map
		/// does nothing.
		/// </summary>
		public void SetCursor(int type, int x, int y)
		{
			if (type == MAP_HOME)
			{
				apdat_.save_.ints[MASTER_HOME_X] = x;
				apdat_.save_.ints[MASTER_HOME_Y] = y;
			}
			else if (type == MAP_SEARCH)
			{
				searchMapCursorX_ = x;
				searchMapCursorY_ = y;
			}
			else if (type == MAP_TMP)
			{
				if (map_[MAP_TMP] != null)
				{
					map_[MAP_TMP].curX_ = x;
					map_[MAP_TMP].curY_ = y;
				}
			}
		}

		/// <summary>
		/// キャラが捜索中マップにいるか
		/// </summary>
		public bool IsCharSearchMap()
		{
			// Both compare a map id with the one human_ is on, so human_ must be set.
			return (map_[MAP_SEARCH] != null && map_[MAP_SEARCH].id_ == human_.map_.id_);
		}

		/// <summary>
		/// キャラがホームマップにいるか
		/// </summary>
		public bool IsCharHomeMap()
		{
			return (map_[MAP_HOME] != null && map_[MAP_HOME].id_ == human_.map_.id_);
		}

		/// <summary>
		/// Cached after the first lookup; same home rule as the constructor, except that null is
		/// returned when no island matches.
		/// </summary>
		public data.Island GetHomeIsland()
		{
			if (tmpHomeIslandID_ != -1)
			{
				return apdat_.islandList_[tmpHomeIslandID_];
			}
			for (int i = 0; i < apdat_.islandList_.Length; i++)
			{
				data.Island island = apdat_.islandList_[i];
				if (island.homeIsland_ == 0)
				{
					tmpHomeIslandID_ = i;
					return island;
				}
			}
			return null;
		}

		/// <summary>
		/// データ作成
		/// </summary>
		public void Save(java.io.OutputStream os)
		{
			// Field order here is the file format: Load reads the same fields in the same order,
			// so a new field must go into both at matching positions.
			StreamUtil.WriteLong(os, money_);
			Lib.WriteIntArray(os, researchPoint_);

			StreamUtil.WriteInt(os, enemyBox_.Size());
			for (int i = 0; i < enemyBox_.Size(); i++)
			{
				data.Enemy e = (data.Enemy)enemyBox_.ElementAt(i);
				e.BoxSave(os);
			}

			StreamUtil.WriteInt(os, forceIndex_);
			map_[MAP_HOME].Save(os);
			// Only the search map id is stored; Load rebuilds that map with Map.CreateMap.
			StreamUtil.WriteInt(os, (map_[MAP_SEARCH] != null) ? map_[MAP_SEARCH].id_ : -1);
			StreamUtil.WriteInt(os, currentMapIndex_);
			StreamUtil.WriteInt(os, state_);

			StreamUtil.WriteInt(os, searchIslandIndex_);
			StreamUtil.WriteInt(os, searchAreaIndex_);

			// The player character is stored as its index in the home human list and resolved by
			// LoadFinal.
			StreamUtil.WriteInt(os, apdat_.humans_[(int)Human.SEB_TYPE.HOME].IndexOf(human_));

			StreamUtil.WriteFloat(os, sailingMoveLengthNow_);
			StreamUtil.WriteFloat(os, sailingMoveLengthMax_);
			StreamUtil.WriteInt(os, sailingBottomState_);
			StreamUtil.WriteInt(os, sailingBottomHeight_);
			StreamUtil.WriteInt(os, sailingBottomFrame_);

			StreamUtil.WriteInt(os, delayEventStock_.Size());
			for (int i = 0; i < delayEventStock_.Size(); i++)
			{
				DelayEvent d = (DelayEvent)delayEventStock_.ElementAt(i);
				d.Save(os);
			}
			// Presence byte: 0 means a search course follows, 1 means none; frmBattle_ uses the
			// same convention below.
			if (searchCourse_ != null)
			{
				StreamUtil.WriteByte(os, 0);
				searchCourse_.Save(os);
			}
			else
			{
				StreamUtil.WriteByte(os, 1);
			}
			StreamUtil.WriteInt(os, reserveCasket_.Size());

			for (int i = 0; i < reserveCasket_.Size(); i++)
			{
				object[] reserve = (object[])reserveCasket_.ElementAt(i);
				JInteger casketType = (JInteger)reserve[0];
				int[] info = (int[])reserve[1];
				StreamUtil.WriteInt(os, casketType.IntValue());
				Lib.WriteIntArray(os, info);
			}

			StreamUtil.WriteInt(os, eventFlag_.Length);
			for (int i = 0; i < eventFlag_.Length; i++)
			{
				StreamUtil.WriteByte(os, eventFlag_[i]);
			}

			StreamUtil.WriteInt(os, captureEnemy_.Size());
			for (int i = 0; i < captureEnemy_.Size(); i++)
			{
				data.Enemy e = (data.Enemy)captureEnemy_.ElementAt(i);
				e.BoxSave(os);
			}
			StreamUtil.WriteInt(os, heliState_);
			StreamUtil.WriteInt(os, heliGoIsland_);
			StreamUtil.WriteInt(os, heliStep_);
			StreamUtil.WriteInt(os, heliPosX_);
			StreamUtil.WriteInt(os, heliPosY_);
			StreamUtil.WriteInt(os, heliHeight_);
			StreamUtil.WriteInt(os, heliFrame_);
			StreamUtil.WriteInt(os, heliWait_);
			StreamUtil.WriteInt(os, heliGoalX_);
			StreamUtil.WriteInt(os, heliGoalY_);
			StreamUtil.WriteInt(os, heliGoalHeight_);
			StreamUtil.WriteInt(os, heliInvestType_);
			StreamUtil.WriteInt(os, searchMapCursorX_);
			StreamUtil.WriteInt(os, searchMapCursorY_);
			StreamUtil.WriteInt(os, shoppingEquipLv_);
			StreamUtil.WriteInt(os, shoppingItemLv_);
			StreamUtil.WriteInt(os, shoppingChipLv_);
			StreamUtil.WriteInt(os, tourVehicle_.Size());
			for (int i = 0; i < tourVehicle_.Size(); i++)
			{
				Vehicle v = (Vehicle)tourVehicle_.ElementAt(i);
				v.Save(os);
			}
			StreamUtil.WriteInt(os, searchIslandReturnTime_);
			StreamUtil.WriteInt(os, allCaptureNum_);
			StreamUtil.WriteInt(os, allGuestVisitNum_);
			StreamUtil.WriteInt(os, trophyEvent_.Size());
			for (int i = 0; i < trophyEvent_.Size(); i++)
			{
				Lib.WriteIntArray(os, (int[])trophyEvent_.ElementAt(i));
			}
			// Per addType, the food, wood and gold tables are interleaved; Load reads them back
			// the same way.
			for (int i = 0; i < foodPointTable_.Length; i++)
			{
				Lib.WriteIntDoubleArray(os, foodPointTable_[i]);
				Lib.WriteIntDoubleArray(os, woodPointTable_[i]);
				Lib.WriteIntDoubleArray(os, goldPointTable_[i]);
			}
			for (int i = 0; i < moneyTable_.Length; i++)
			{
				Lib.WriteLongDoubleArray(os, moneyTable_[i]);
			}
			StreamUtil.WriteInt(os, playTime_);
			StreamUtil.WriteInt(os, destroyTeam_);
			StreamUtil.WriteInt(os, masterList_.Size());
			for (int i = 0; i < masterList_.Size(); i++)
			{
				Lib.WriteShortArray(os, (short[])masterList_.ElementAt(i));
			}

			StreamUtil.WriteInt(os, mapEnemy_.Size());
			for (int i = 0; i < mapEnemy_.Size(); i++)
			{
				Lib.WriteIntArray(os, (int[])mapEnemy_.ElementAt(i));
			}
			StreamUtil.WriteInt(os, mapApperEnemyCount_);
			StreamUtil.WriteString(os, islandName_);
			Lib.WriteIntArray(os, guestNum_);
			StreamUtil.WriteInt(os, marketHistory_.Size());
			for (int i = 0; i < marketHistory_.Size(); i++)
			{
				StreamUtil.WriteString(os, (string)marketHistory_.ElementAt(i));
			}
			StreamUtil.WriteByte(os, autoBattleMode_);

			sbyte flag = frmBattle_ != null ? (sbyte) (0) : (sbyte) (1);
			StreamUtil.WriteByte(os, flag);
			if(flag == 0)
			{
				frmBattle_.Save(os);
			}
			
			StreamUtil.WriteByte(os, autoCapture_);
			StreamUtil.WriteInt(os, coinHistory_.Size());
			for (int i = 0; i < coinHistory_.Size(); i++)
			{
				Lib.WriteLongArray(os, coinHistory_.ElementAt(i));
			}
		}

		/// <summary>
		/// データ戻し
		/// </summary>
		public void Load(java.io.InputStream var_in)
		{
			// Restores the fields written by Save. A few branches depend on state: sailing floats
			// use the old iOS reader when save_.ints[15] is 1, market history is read only while
			// bytes remain, and coin history only when save_.ints[14] is 1.
			money_ = StreamUtil.ReadLong(var_in);
			// The array length comes from the stream and replaces the array made by the
			// constructor.
			researchPoint_ = Lib.ReadIntArray(var_in);
			enemyBox_ = new java.util.Vector();
			int length = StreamUtil.ReadInt(var_in);
			for (int i = 0; i < length; i++)
			{
				data.Enemy e = new data.Enemy();
				e.BoxLoad(var_in);
				enemyBox_.AddElement(e);
			}
			forceIndex_ = StreamUtil.ReadInt(var_in);
			map_ = new Map[3];
			map_[MAP_HOME] = Map.Load(var_in);
			int searchMapID = StreamUtil.ReadInt(var_in);
			map_[MAP_SEARCH] = null;
			if (searchMapID != -1)
			{
				if (kairo.common.cfg.Config.DEBUG)
				{
					Log.Info("マップロード");
				}
				// Map contents come from CreateMap, not from the stream.
				map_[MAP_SEARCH] = Map.CreateMap(searchMapID, false);
			}

			currentMapIndex_ = StreamUtil.ReadInt(var_in);
			state_ = StreamUtil.ReadInt(var_in);
			searchIslandIndex_ = StreamUtil.ReadInt(var_in);
			searchAreaIndex_ = StreamUtil.ReadInt(var_in);
			// Resolved to human_ by LoadFinal.
			loadHumanTmpIndex_ = StreamUtil.ReadInt(var_in);

			if (apdat_.save_.ints[FLAG_SHOW_MENU_MARKET_HISTORY] == 1)
			{
				sailingMoveLengthNow_ = StreamUtil.ReadFloat_iOS_OLD(var_in);
				sailingMoveLengthMax_ = StreamUtil.ReadFloat_iOS_OLD(var_in);
			}
			else
			{
				sailingMoveLengthNow_ = StreamUtil.ReadFloat(var_in);
				sailingMoveLengthMax_ = StreamUtil.ReadFloat(var_in);
			}
			sailingBottomState_ = StreamUtil.ReadInt(var_in);
			sailingBottomHeight_ = StreamUtil.ReadInt(var_in);
			sailingBottomFrame_ = StreamUtil.ReadInt(var_in);
			delayEventStock_ = new java.util.Vector();
			length = StreamUtil.ReadInt(var_in);
			for (int i = 0; i < length; i++)
			{
				DelayEvent d = new DelayEvent();
				d.Load(var_in);
				delayEventStock_.AddElement(d);
			}
			if (StreamUtil.ReadByte(var_in) == 0)
			{
				searchCourse_ = SearchCourse.Load(var_in);
			}
			length = StreamUtil.ReadInt(var_in);
			reserveCasket_ = new java.util.Vector();
			for (int i = 0; i < length; i++)
			{
				int type = StreamUtil.ReadInt(var_in);
				int[] info = Lib.ReadIntArray(var_in);
				reserveCasket_.AddElement(new object[]{new JInteger(type), info});
			}

			length = StreamUtil.ReadInt(var_in);
			// At most FLAG_END flags are taken; indices not in the stream keep their current
			// values.
			for (int i = 0; i < length && i < eventFlag_.Length; i++)
			{
				eventFlag_[i] = (byte)StreamUtil.ReadByte(var_in);
			}

			length = StreamUtil.ReadInt(var_in);
			captureEnemy_ = new java.util.Vector();
			for (int i = 0; i < length; i++)
			{
				data.Enemy e = new data.Enemy();
				e.BoxLoad(var_in);
				captureEnemy_.AddElement(e);
			}

			heliState_ = StreamUtil.ReadInt(var_in);
			heliGoIsland_ = StreamUtil.ReadInt(var_in);
			heliStep_ = StreamUtil.ReadInt(var_in);
			heliPosX_ = StreamUtil.ReadInt(var_in);
			heliPosY_ = StreamUtil.ReadInt(var_in);
			heliHeight_ = StreamUtil.ReadInt(var_in);
			heliFrame_ = StreamUtil.ReadInt(var_in);
			heliWait_ = StreamUtil.ReadInt(var_in);
			heliGoalX_ = StreamUtil.ReadInt(var_in);
			heliGoalY_ = StreamUtil.ReadInt(var_in);
			heliGoalHeight_ = StreamUtil.ReadInt(var_in);
			heliInvestType_ = StreamUtil.ReadInt(var_in);
			
			searchMapCursorX_ = StreamUtil.ReadInt(var_in);
			searchMapCursorY_ = StreamUtil.ReadInt(var_in);
			shoppingEquipLv_ = StreamUtil.ReadInt(var_in);
			shoppingItemLv_ = StreamUtil.ReadInt(var_in);
			shoppingChipLv_ = StreamUtil.ReadInt(var_in);

			length = StreamUtil.ReadInt(var_in);
			tourVehicle_ = new java.util.Vector();
			for (int i = 0; i < length; i++)
			{
				Vehicle v = new Vehicle();
				v.Load(var_in);
				tourVehicle_.AddElement(v);
			}
			
			searchIslandReturnTime_ = StreamUtil.ReadInt(var_in);
			allCaptureNum_ = StreamUtil.ReadInt(var_in);
			allGuestVisitNum_ = StreamUtil.ReadInt(var_in);

			trophyEvent_ = new java.util.Vector();
			length = StreamUtil.ReadInt(var_in);
			for (int i = 0; i < length; i++) {
				trophyEvent_.AddElement(Lib.ReadIntArray(var_in));
			}

			foodPointTable_ = JTool.MakeArray<int[][][]>(new int[]{3, 2, 2});
			woodPointTable_ = JTool.MakeArray<int[][][]>(new int[]{3, 2, 2});
			goldPointTable_ = JTool.MakeArray<int[][][]>(new int[]{3, 2, 2});

			for (int i = 0; i < foodPointTable_.Length; i++)
			{
				foodPointTable_[i] = Lib.ReadIntDoubleArray(var_in);
				woodPointTable_[i] = Lib.ReadIntDoubleArray(var_in);
				goldPointTable_[i] = Lib.ReadIntDoubleArray(var_in);
			}

			moneyTable_ = JTool.MakeArray<long[][][]>(new int[]{3, 2, 2});
			for (int i = 0; i < moneyTable_.Length; i++)
			{
				moneyTable_[i] = Lib.ReadLongDoubleArray(var_in);
			}
			playTime_ = StreamUtil.ReadInt(var_in);
			destroyTeam_ = StreamUtil.ReadInt(var_in);
			masterList_ = new java.util.Vector();
			length = StreamUtil.ReadInt(var_in);
			for (int i = 0; i < length; i++)
			{
				masterList_.AddElement(Lib.ReadShortArray(var_in));
			}
			mapEnemy_ = new java.util.Vector();
			length = StreamUtil.ReadInt(var_in);
			for (int i = 0; i < length; i++)
			{
				mapEnemy_.AddElement(Lib.ReadIntArray(var_in));
			}
			mapApperEnemyCount_ = StreamUtil.ReadInt(var_in);
			islandName_ = StreamUtil.ReadString(var_in);
			guestNum_ = Lib.ReadIntArray(var_in);
			marketHistory_ = new java.util.Vector();
			if (0 < var_in.Available())
			{
				length = StreamUtil.ReadInt(var_in);
				for (int i = 0; i < length; i++)
				{
					marketHistory_.AddElement(StreamUtil.ReadString(var_in));
				}
			}
			// v1 to v2 change the stored payload to the actual market product id for compatibility
			for (int i = 0; i < marketHistory_.Size(); i++)
			{
				// Entries that map to a product id are replaced in place; others stay as they are.
				string payload = (string) marketHistory_.ElementAt(i);
				string productId = main.AppData.GetMarketProductId(payload);
				if (productId == null) continue;
				marketHistory_.RemoveElementAt(i);
				marketHistory_.InsertElementAt(productId, i);
				if (kairo.common.cfg.Config.DEBUG)
				{
					kairo.unity.util.Log.Info("#### v2 productId/payload" + productId + "/" + payload);
				}
			}

			autoBattleMode_ = StreamUtil.ReadByte(var_in);
			sbyte flag = StreamUtil.ReadByte(var_in);
			frmBattle_ = null;
			if(flag == 0)
			{
				frmBattle_ = new form.BattleForm();
				frmBattle_.Load(var_in);
			}

			autoCapture_ = StreamUtil.ReadByte(var_in);
			if (AppData.GetInstance().save_ != null &&
				AppData.GetInstance().save_.ints[FLAG_AUTO_BATTLE_OK] == 1)
			{
				length = StreamUtil.ReadInt(var_in);
				coinHistory_ = new kairo.unity.util.FastVector<long[]>();
				for (int i = 0; i < length; i++)
				{
					coinHistory_.AddElement(Lib.ReadLongArray(var_in));
				}
				RemoveNullCoinHistory();
			}

			// Re-encodes the byte copies from the loaded values so the next CheckPoints sees them
			// as matching.
			UpdataPointBytes();
		}

		/// <summary>
		/// True when the id is not in the market history yet.
		/// </summary>
		public bool CheckMarketHistory(string marketID)
		{
			for (int i = 0; i < marketHistory_.Size(); i++)
			{
				string s = (string)marketHistory_.ElementAt(i);
				if (s.Equals(marketID))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Steps the saved battle once per call; when its update returns false the battle is
		/// finished and dropped. Returns true whenever a battle existed at the start of the call.
		/// </summary>
		public bool ProAutoBattle()
		{
			if (frmBattle_ != null)
			{
				if (!frmBattle_._updata())
				{
					frmBattle_.Finish();
					frmBattle_ = null;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Meeting speed from the first survival entry with searchPlace_ 15 whose find_ is not 1:
		/// level 0, 1 and 2 give high, force and warp; other levels or no entry give normal.
		/// </summary>
		public int GetMeetingSpeed()
		{
			data.Survival s = GetSurvival(15);
			if (s != null)
			{
				int lv = s.GetLv();
				if (lv == 0)
				{
					return MEET_SPEED_HIGH;
				}
				else if (lv == 1)
				{
					return MEET_SPEED_FORCE;
				}
				else if (lv == 2)
				{
					return MEET_SPEED_WARP;
				}
			}
			return MEET_SPEED_NORMAL;
		}

		/// <summary>
		/// Stock kinds; the numeric values index researchPoint_, researchPointBytes_ and the
		/// per-stock tables, and END equals the count of three.
		/// </summary>
		public enum POINT : int
		{
			FOOD = 0,
			WOOD = 1,
			GOLD = 2,
			END = 3,
		}
	}
}
