/*
 * Holds one scripted game event built from a packed string: a once-only flag, a condition script,
 * an action script and a run counter that is saved with the game. Events start either by inserting
 * a DelayEvent at the front of the player's delayEventStock_ (ExeAutoEvent checks the conditions
 * through Term first; StartEvent does not) or at once through ExeTutorial, which keeps calling the
 * static ExeEvent and pushing each form it returns. The static ExeEvent walks the action rows of
 * the event named by the DelayEvent, resuming where it last stopped, changes game state inline and
 * hands back a SubForm whenever something must be shown. Term and Comp evaluate the condition rows
 * against the shared apdat_ data.
 */
using System;
// Class: data.FixEvent
// Namespace: data
using form;
using game;
using java.io;
using java.lang;
using java.util;
using kairo.common.cfg;
using kairo.unity.util;
using main;

namespace data
{	
	/// <summary>
	/// Every row of termScript_ and moveScript_ is an int array whose first element is a command
	/// code and whose remaining elements are that command's arguments.
	/// </summary>
	public class FixEvent : data.BaseData
	{
		public FixEvent() : base()
		{
		}

		/// <summary>
		/// Event id constants; the values jump from 46 to 100 and from 199 to 522, and 176 is
		/// skipped, so they cannot be treated as one contiguous range.
		/// </summary>
		public const int EV_SEARCH_FIRST_EAT = 0;
		public const int EV_SEARCH_NOT_FOOD = 1;
		public const int EV_BATTLE_DESTROY_TALK = 2;
		public const int EV_BATTLE_DESTROY_CASKET_THROW = 3;
		public const int EV_BATTLE_ESCAPE_TALK = 4;
		public const int EV_BATTLE_ESCAPE_CASKET_THROW = 5;
		public const int EV_SEARCH_ERR_TALK = 6;
		public const int EV_NOT_USE_ITEM = 7;
		public const int EV_USE_ITEM = 8;
		public const int EV_CAPTURE_TALK = 9;
		public const int EV_CAPTURE_NAME_CHANGE_TALK = 10;
		public const int EV_CAPTURE_LIMIT_OVER_TALK = 11;
		public const int EV_CAPTURE_NOT_FRIEND = 12;
		public const int EV_RESEARCH_RESULT = 13;
		public const int EV_RESEARCH_RESULT_TRUE = 14;
		public const int EV_RESEARCH_RESULT_FALSE = 15;
		public const int EV_BATTLE_EDIT_MEMBER_NOT_REMOVE = 16;
		public const int EV_BATTLE_EDIT_MEMBER_NOT_CHANGE = 17;
		public const int EV_BATTLE_EDIT_NO_SUB_MEMBER = 18;
		public const int EV_BATTLE_EDIT_NO_MAIN_MEMBER = 19;
		public const int EV_BATTLE_EDIT_ALL_DEAD = 20;
		public const int EV_BATTLE_EDIT_LAST_REMOVE = 21;
		public const int EV_AREA_SELECT_SUSPEND_THROW_CASKET = 22;
		public const int EV_AREA_SELECT_MAIN_ALL_DEAD = 23;
		public const int EV_AREA_SELECT_UNDER_COST = 24;
		public const int EV_FIRST_TALK = 25;
		public const int EV_BUILD_ENEMY_HOUSE = 26;
		public const int EV_REMOVE_HOUSE = 27;
		public const int EV_RESEARCH_HOUSE_OK = 28;
		public const int EV_BUILD_RESEARCH_HOUSE = 29;
		public const int EV_BREAK_RESEARCH_HOUSE = 30;
		public const int EV_FIND_PORT = 31;
		public const int EV_COMPLETE_SHIP = 32;
		public const int EV_REBUILD_OK = 33;
		public const int EV_SEA_ROAD_OPEN = 34;
		public const int EV_CAR_ROAD_OPEN_TALK = 35;
		public const int EV_CAR_ROAD_OPEN_OK = 36;
		public const int EV_TRAIN_ROAD_OPEN_TALK = 37;
		public const int EV_TRAIN_ROAD_OPEN_OK = 38;
		public const int EV_ENEMY_LIVE_HOUSE_1 = 39;
		public const int EV_ENEMY_LIVE_HOUSE_2 = 40;
		public const int EV_ENEMY_LIVE_HOUSE_3 = 41;
		public const int EV_ENEMY_LIVE_HOUSE_4 = 42;
		public const int EV_ENEMY_LIVE_HOUSE_5 = 43;
		public const int EV_ENEMY_NO_HOUSE_1 = 44;
		public const int EV_ENEMY_NO_HOUSE_2 = 45;
		public const int EV_ENEMY_NO_HOUSE_3 = 46;
		public const int EV_BUILD_GOLD_SHOP = 100;
		public const int EV_BUILD_ITEM_SHOP = 101;
		public const int EV_BUILD_GACHA_SHOP = 102;
		public const int EV_DESTRUCT_GACHA_SHOP = 103;
		public const int EV_DESTRUCT_GOLD_SHOP = 104;
		public const int EV_DESTRUCT_ITEM_SHOP = 105;
		public const int EV_RESIDENT_NO_HOME = 106;
		public const int EV_SHOP_GREETING = 107;
		public const int EV_SHOP_FIRST_GREETING = 108;
		public const int EV_SHOP_FIRST_END_TALK = 109;
		public const int EV_SHOP_END_TALK = 110;
		public const int EV_GOLD_SHOP_GREETING = 111;
		public const int EV_GOLD_SHOP_FIRST_GREETING = 112;
		public const int EV_GOLD_SHOP_FIRST_END_TALK = 113;
		public const int EV_GOLD_SHOP_END_TALK = 114;
		public const int EV_GACHA_SHOP_GREETING = 115;
		public const int EV_GACHA_SHOP_FIRST_GREETING = 116;
		public const int EV_GACHA_FIRST_END_TALK = 117;
		public const int EV_GACHA_END_TALK = 118;
		public const int EV_FIRST_BUILD_SELECT = 119;
		public const int EV_FIRST_BUILD_SELECT_HOUSE = 120;
		public const int EV_FIRST_BUILD_SELECT_ENEMY_HOUSE = 121;
		public const int EV_FIRST_BUILD_SELECT_SOIL = 122;
		public const int EV_FIRST_BUILD_SELECT_NATURE = 123;
		public const int EV_FIRST_BUILD_SELECT_WOOD_TREE = 124;
		public const int EV_FIRST_REBUILD_OK = 125;
		public const int EV_FIRST_DOWN_GRADE = 126;
		public const int EV_FITST_NIGHT = 127;
		public const int EV_FIRST_MONING = 128;
		public const int EV_FIRST_BUILD_SELECT_DYNAMO = 129;
		public const int EV_FIRST_MENU_SELECT_EQUIP = 130;
		public const int EV_FIRST_MENU_SELECT_BATTLE_MEMBAR = 131;
		public const int EV_FIRST_MENU_SELECT_FRIEND_LIST = 132;
		public const int EV_FIRST_MENU_SELECT_MASTER_LIST = 133;
		public const int EV_FIRST_MENU_SELECT_SURVIVAL = 134;
		public const int EV_FIRST_BREAK_SURVIVAL = 135;
		public const int EV_FIRST_MAIN_HEAL_DEAD = 136;
		public const int EV_FIRST_VISIT_GUEST = 137;
		public const int EV_FIRST_FRIEND_MOVE = 138;
		public const int EV_FIRST_TRUCK_BATTLE = 139;
		public const int EV_FIRST_MENU_SELECT_RESEARCH = 140;
		public const int EV_FIRST_SELECT_INVEST = 141;
		public const int EV_FIRST_DESTRUCT_CHIP = 142;
		public const int EV_ENDING_TALK_1 = 143;
		public const int EV_ENDING_HIGH_SCORE = 144;
		public const int EV_ENDING_LOW_SCORE = 145;
		public const int EV_ENDING_TALK_2 = 146;
		public const int EV_REBUILD_START = 147;
		public const int EV_FIRST_GOOD_BAY = 148;
		public const int EV_TO_MASTER = 149;
		public const int EV_MASTER_FULL = 150;
		public const int EV_IS_MASTER = 151;
		public const int EV_NATURE_REBUILD = 152;
		public const int EV_FIRST_PLAY_BONUS = 153;
		public const int EV_EQUAL_MASTER_PARAM = 154;
		public const int EV_WEPON_OVER = 155;
		public const int EV_GOOD_BAY_OK = 156;
		public const int EV_FIRST_BATTLE_EARLY_MORNING = 157;
		public const int EV_FIRST_BATTLE_EVENING = 158;
		public const int EV_FIRST_BATTLE_NIGHT = 159;
		public const int EV_FIRST_BATTLE_DAY_TIME = 160;
		public const int EV_FIRST_NOT_BREAK_STAR = 161;
		public const int EV_SET_DOJO = 162;
		public const int EV_HEAL_SPOT_ADD_TALK = 163;
		public const int EV_BREAK_STONE_ADD_TALK = 164;
		public const int EV_BREAK_WOOD_ADD_TALK = 165;
		public const int EV_BREAK_GLASS_ADD_TALK = 166;
		public const int EV_SHOVEL_ADD_TALK = 167;
		public const int EV_GROW_ADD_TALK = 168;
		public const int EV_HEAL_SPOT_CHINPAN = 169;
		public const int EV_BREAK_STONE_CHINPAN = 170;
		public const int EV_BREAK_WOOD_CHINPAN = 171;
		public const int EV_BREAK_GLASS_CHINPAN = 172;
		public const int EV_SHOVEL_CHINPAN = 173;
		public const int EV_GROW_CHINPAN = 174;
		public const int EV_GET_CARRY_OPEN_MENU = 175;
		public const int EV_GET_BALLOON_RESEARCH = 177;
		public const int EV_FIRST_AURA = 178;
		public const int EV_OTHER_ISLAND_TO_OTHER_ISLAND = 179;
		public const int EV_FIRST_SHOP_HARVEST = 180;
		public const int EV_FIRST_GET_TROPHY = 181;
		public const int EV_MAP_BATTLE_DESTROY_TALK = 182;
		public const int EV_MASTER_OK = 183;
		public const int EV_RETURN_ISLAND_CHECK = 184;
		public const int EV_FIRST_SELECT_SKILL = 185;
		public const int EV_TAKE_DATA_TALK = 186;
		public const int EV_SHOP_NEW_ITEM = 187;
		public const int EV_BUY_CAPTURE_EVENT_GROUP = 188;
		public const int EV_FIRST_GUEST_FAR = 189;
		public const int EV_FIRST_MARKET_SELECT = 190;
		public const int EV_FIRST_MARKET_HISTORY = 191;
		public const int EV_FIRST_SMITH_END = 192;
		public const int EV_BUY_AUTO_BATTLE = 193;
		public const int EV_FIRST_SELECT_AUTO_BATTLE = 194;
		public const int EV_FIRST_GROW_UP_SEASON = 195;
		public const int EV_OFF_ADVERT = 196;
		public const int EV_MEDAL_GET_OVER = 197;
		public const int EV_WELCOME_BACK = 198;
		public const int EV_MARKET_ITEM_SOLD_OUT = 199;
		public const int EV_NO_HARVEST = 522;
		public const int EV_CREATE_END_LV_LIMIT_BREAK_EVENT = 526;
		public const int EV_CREATE_END_MEETING_SKILL_EVENT = 529;
		public const int EV_CARRY_LVUP = 532;
		public const int EV_SHOP_HTTP_ERR = 533;
		public const int EV_FIRST_BUILD_ROAD = 534;
		public const int EV_FIRST_SELECT_AREA = 535;
		public const int EV_ORDER_NOW = 536;
		public const int EV_NO_RECIVE_ORDER_ITEM = 537;
		public const int EV_BUY_TAKE_DATA = 538;
		/// <summary>
		/// Holds the values of EV_ENEMY_LIVE_HOUSE_1 to _5, and the next array holds
		/// EV_ENEMY_NO_HOUSE_1 to _3; these must be edited together with those constants.
		/// </summary>
		public static int[] liveHouseList = new int[] { 39, 40, 41, 42, 43 };
		public static int[] noHouseList = new int[] { 44, 45, 46 };
		/// <summary>
		/// When 0, every entry point refuses to start the event again once exeNum_ is above 0; any
		/// other value allows repeats.
		/// </summary>
		public sbyte oneLimit_;
		/// <summary>
		/// Condition rows read by Term; an event whose table is null or empty never passes Term.
		/// </summary>
		public int[][] termScript_;
		/// <summary>
		/// Action rows interpreted by the static ExeEvent, with row[0] matching one of the
		/// EVENT_TYPE_* codes.
		/// </summary>
		public int[][] moveScript_;
		/// <summary>
		/// Start count: set to 0 by NewGame, persisted by Save/Load and read by CheckEvent, so
		/// other events can test it through a TERM_MOVE_EVENT condition.
		/// </summary>
		public int exeNum_;
		/// <summary>
		/// These codes match the command values tested in the static ExeEvent; codes 25 to 28 share
		/// one branch there.
		/// </summary>
		public const int EVENT_TYPE_TALK = 0;
		public const int EVENT_TYPE_DELAY = 1;
		public const int EVENT_TYPE_NEWS = 2;
		public const int EVENT_TYPE_AREA_OPEN = 3;
		public const int EVENT_TYPE_EV_MSG = 4;
		public const int EVENT_TYPE_COURSE_OPEN = 5;
		public const int EVENT_TYPE_RESEARCH = 6;
		public const int EVENT_TYPE_AREA_REMOVE = 7;
		public const int EVENT_TYPE_RELEASE_HIDE = 8;
		public const int EVENT_TYPE_RELEASE_SEA_HIDE = 9;
		public const int EVENT_TYPE_ISLAND_INVEST_OK = 10;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_GUEST = 11;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_MOVE = 12;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_SHIP_OK = 13;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_ROAD_OK = 14;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_CAR_LV_UP = 15;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_RAILROAL_OK = 16;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_TRAIN_LV_UP = 17;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_SKY_OK = 18;
		public const int EVENT_TYPE_ISLAND_INVEST_ADD_SKY_LV_UP = 19;
		public const int EVENT_TYPE_SHOP_LV_UP_EQUIP = 20;
		public const int EVENT_TYPE_SHOP_LV_UP_ITEM = 21;
		public const int EVENT_TYPE_SHOP_LV_UP_MAPCHIP = 22;
		public const int EVENT_TYPE_RESCUE_EVENT = 23;
		public const int EVENT_TYPE_AREA_LV_UP = 24;
		public const int EVENT_TYPE_GET_CHIP = 25;
		public const int EVENT_TYPE_GET_ITEM = 26;
		public const int EVENT_TYPE_GET_EQUIP = 27;
		public const int EVENT_TYPE_GET_POINT = 28;
		public const int EVENT_TYPE_GET_MONEY = 29;
		/// <summary>
		/// These codes match the command values tested in Term; any other code is ignored and
		/// counts as passing.
		/// </summary>
		public const int TERM_AREA_CLEAR = 0;
		public const int TERM_ARRIVE_ISLAND = 1;
		public const int TERM_FOCUS_CAMERA = 2;
		public const int TERM_YEAR = 3;
		public const int TERM_MONTH = 4;
		public const int TERM_HOUR = 5;
		public const int TERM_MONEY = 6;
		public const int TERM_POINT = 7;
		public const int TERM_RESIDENT_ENEMY = 8;
		public const int TERM_MOVE_EVENT = 9;
		public const int TERM_HARD_MODE = 10;
		public const int TERM_ENEMY_ALL_LV = 11;
		/// <summary>
		/// Sign codes for Comp, where the first operand is the script's threshold and the second is
		/// the live value. For example, code 0 with threshold 1000 passes only when the live value
		/// is above 1000.
		/// </summary>
		public const int COMPARA_OVER_UP = 0;
		public const int COMPARA_OVER = 1;
		public const int COMPARA_UNDER = 2;
		public const int COMPARA_LESS = 3;
		public const int COMPARA_EQUAL = 4;
		public const int COMPARA_NOT_EQUAL = 5;
		/// <summary>
		/// Reads the fields in the fixed packed order: id, once-only byte, condition table, action
		/// table. It also fills the shared apdat_ if it is still null, so that the static helpers
		/// can use it. exeNum_ keeps its default of 0 until Load runs.
		/// </summary>
		public static FixEvent UnPack(string str)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			ext.util.StringArrayStream sa = new ext.util.StringArrayStream(str);
			data.FixEvent fe = new data.FixEvent();
			fe.id_ = sa.GetInt();
			fe.oneLimit_ = sa.GetByte();
			fe.termScript_ = sa.GetDoubleArray();
			fe.moveScript_ = sa.GetDoubleArray();
			return fe;
		}

		public override void NewGame()
		{
			exeNum_ = 0;
		}

		/// <summary>
		/// True once the event has been started at least once by any entry point.
		/// </summary>
		public bool CheckEvent()
		{
			return 0 < exeNum_;
		}

		public bool ExeAutoEvent(bool exe)
		{
			return ExeAutoEvent(exe, true);
		}

		/// <summary>
		/// The gates run in order: the caller's exe flag, then the once-only rule, then the
		/// conditions (skipped when term is false). Only when all three pass is the count raised
		/// and the DelayEvent inserted at index 0, which puts the most recently queued event first.
		/// </summary>
		public bool ExeAutoEvent(bool exe, bool term)
		{
			if (!exe)
			{
				return false;
			}
			if (oneLimit_ == 0 && 0 < exeNum_)
			{
				return false;
			}
			if (term && !Term(termScript_))
			{
				return false;
			}
			exeNum_++;
			game.DelayEvent ev = new game.DelayEvent(id_);
			((java.util.Vector)apdat_.player_.delayEventStock_).InsertElementAt(ev, 0);
			return true;
		}

		/// <summary>
		/// Same as ExeAutoEvent but with no condition check; the DelayEvent also carries charType,
		/// charIndex and rep, which are passed on to talk forms.
		/// </summary>
		public bool StartEvent(int charType, int charIndex, string rep)
		{
			if (oneLimit_ == 0 && 0 < exeNum_)
			{
				return false;
			}
			exeNum_++;
			game.DelayEvent ev = new game.DelayEvent(id_, charType, charIndex, rep);
			((java.util.Vector)apdat_.player_.delayEventStock_).InsertElementAt(ev, 0);
			return true;
		}

		public bool ExeEvent()
		{
			// Runs the event at once with charType -99, charIndex 0 and an empty rep.
			return ExeTutorial(-99, 0, string.Empty);
		}

		public bool ExeEvent(string rep)
		{
			return ExeTutorial(-99, 0, rep);
		}

		public bool ExeEvent(int charType, int charIndex, string rep)
		{
			return ExeTutorial(charType, charIndex, rep);
		}

		/// <summary>
		/// Runs synchronously instead of queuing. The DelayEvent exists only in this method, and
		/// the loop stops at the first null from ExeEvent. A null comes either from the end of the
		/// script or from a delay row, so the rows after a delay are not reached by this call.
		/// </summary>
		public bool ExeTutorial(int charType, int charIndex, string rep)
		{
			if (oneLimit_ == 0 && 0 < exeNum_)
			{
				return false;
			}
			exeNum_++;
			game.DelayEvent ev = new game.DelayEvent(id_, charType, charIndex, rep);
			while (true)
			{
				form.SubForm subForm = ExeEvent(ev, true);
				if (subForm != null)
				{
					apdat_.Push(subForm);
					continue;
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Each call first counts down delayFrame_ (only when delay is true), clamped at 0. It
		/// returns null while the event has finished or is still waiting. Otherwise it runs rows
		/// from exeLine_ until one needs a form, a delay row is hit or the script ends. For rows
		/// [[1,30],[0,5]] with delayFrame_ starting at 0, the first call sets the delay to 30 and
		/// returns null, and the talk form appears on the 31st call.
		/// </summary>
		public static form.SubForm ExeEvent(game.DelayEvent ev, bool delay)
		{
			if (delay)
			{
				ev.delayFrame_--;
			}
			if (ev.delayFrame_ < 0)
			{
				ev.delayFrame_ = 0;
			}
			if (ev.active_ == 1 || 0 < ev.delayFrame_)
			{
				return null;
			}
			string rep = ev.repParam_;
			// The method is static, so the script is found through ev.eventID_ in
			// apdat_.eventList_ and not through this instance.
			int[][] script = apdat_.eventList_[ev.eventID_].moveScript_;
			// Record the current command and row, so the catch block can log them if a row throws.
			int scriptID = -1;
			int lastLine = -1;
			try
			{
				while (ev.exeLine_ < script.Length)
				{
					int[] scr = script[ev.exeLine_];
					int com = scr[0];
					scriptID = com;
					lastLine = ev.exeLine_;
					// The pointer moves before the row is handled, so a returned form leaves
					// exeLine_ on the next row and the following call resumes there without
					// repeating this row.
					ev.exeLine_++;
					if (com == 0)
					{
						return form.SubForm.MakeTalkForm(scr[1], ev.charType_, ev.charIndex_, rep);
					}
					if (com == 1)
					{
						// The delay is counted down by later calls that pass delay=true; execution
						// resumes on the next row once it reaches 0.
						ev.delayFrame_ = scr[1];
						return null;
					}
					if (com == 2)
					{
						return form.SubForm.MakeNews(scr[1], rep);
					}
					if (com == 3)
					{
						return form.SubForm.CreateFindArea(apdat_.areaList_[scr[1]]);
					}
					if (com == 4)
					{
						// The second newline-separated field of the message entry selects the
						// handling. Types 0 and 1 give an event form, 3 and 4 give open-road forms
						// with road types 1 and 2, and any other type shows nothing, so execution
						// moves on to the next row.
						string[] list = kairo.unity.util.StringUtil.Split(main.AppData.eventMsgs_[scr[1]], "\n", true);
						int eventType = java.lang.JInteger.ParseInt(list[1]);
						// イベント発生時のメッセージかイベント拡張発生時のメッセージか
						if (eventType == 0 || eventType == 1)
						{
							return form.SubForm.MakeEvent(scr[1], rep);
						}

						int roadType = -1;
						if (eventType == 3)
						{
							roadType = 1;
						}
						if (eventType == 4)
						{
							roadType = 2;
						}
						if (roadType != -1)
						{
							return form.SubForm.CreateOpenRoadEvent(scr[1], roadType, string.Empty);
						}
					}
					else if (com == 5)
					{
						apdat_.courseList_[scr[1]].hide_ = 1;
					}
					else if (com == 6)
					{
						data.Research res = apdat_.researchList_[scr[1]];
						res.find_ = 0;
					}
					else if (com == 7)
					{
						// The map info is updated before ResetOffscreen, so the redraw uses the
						// area's new forceBreak_ value.
						apdat_.areaList_[scr[1]].forceBreak_ = 0;
						apdat_.player_.UpdataMapInfo();
						apdat_.frmGame_.ResetOffscreen();
						if (kairo.common.cfg.Config.DEBUG)
						{
							kairo.unity.util.Log.Info(apdat_.areaList_[scr[1]].name_ + ":break", null);
						}
					}
					else if (com == 8)
					{
						apdat_.islandList_[scr[1]].hide_ = 1;
					}
					else if (com == 9)
					{
						// The find form receives the world-map chip that contains the island, not
						// the island itself.
						return form.SubForm.CreateFindIsland(apdat_.worldMap_.GetParentChip(apdat_.islandList_[scr[1]]));
					}
					else if (com == 10)
					{
						apdat_.islandList_[scr[1]].investOk_[scr[2]] = 0;
					}
					else if (com == 11)
					{
						// Raises the island's guest allowance, then reveals the first guest among
						// the first addGuestNum_ entries whose find_ is 1. For example, if the
						// allowance becomes 2 and guest 0 has find_ 0 but guest 1 has find_ 1,
						// guest 1 is revealed. If no guest matches, no form is shown and the next
						// row runs.
						data.Island isl = apdat_.islandList_[scr[1]];
						isl.addGuestNum_++;
						java.util.Vector gst = isl.GetGuest();

						for (int i = 0; i < isl.addGuestNum_ && i < gst.Size(); i++)
						{
							data.Character gs = (data.Character)gst.ElementAt(i);
							if (gs.find_ == 1)
							{
								gs.find_ = 0;
								return form.SubForm.CreateFindGuest(scr[2], gs.id_);
							}
						}
					}
					else if (com == 12)
					{
						apdat_.islandList_[scr[1]].addGuestMove_++;
					}
					else if (com == 13)
					{
						data.Island isl = apdat_.islandList_[scr[1]];
						isl.visitShipLv_ = 0;
						// Unlike the car and train rows, this only changes state and returns no
						// form.
						isl.AddNewVehicle(0);
					}
					else if (com == 14)
					{
						data.Island isl = apdat_.islandList_[scr[1]];
						isl.visitCarLv_ = 0;
						return form.SubForm.CreateOpenRoad(0, isl.eventClientID_, isl.id_);
					}
					else if (com == 15)
					{
						// Raises the car level and shows a level-up form for the first vehicle
						// with moveType_ 1 whose lv_ equals the new level. If none matches,
						// execution continues silently. The train and sky rows below follow the
						// same pattern with moveType_ 2 and 3.
						apdat_.islandList_[scr[1]].visitCarLv_++;
						for (int i = 0; i < apdat_.vehicleList_.Length; i++)
						{
							if (apdat_.vehicleList_[i].moveType_ == 1 && apdat_.vehicleList_[i].lv_ == apdat_.islandList_[scr[1]].visitCarLv_)
							{
								return form.SubForm.CreateVehicleLvup(scr[2], i, apdat_.islandList_[scr[1]].GetName());
							}
						}
					}
					else if (com == 16)
					{
						data.Island isl = apdat_.islandList_[scr[1]];
						isl.visitTrainLv_ = 0;
						return form.SubForm.CreateOpenRoad(1, isl.eventClientID_, isl.id_);
					}
					else if (com == 17)
					{
						apdat_.islandList_[scr[1]].visitTrainLv_++;
						for (int i = 0; i < apdat_.vehicleList_.Length; i++)
						{
							if (apdat_.vehicleList_[i].moveType_ == 2 && apdat_.vehicleList_[i].lv_ == apdat_.islandList_[scr[1]].visitTrainLv_)
							{
								return form.SubForm.CreateVehicleLvup(scr[2], i, apdat_.islandList_[scr[1]].GetName());
							}
						}
					}
					else if (com == 18)
					{
						data.Island isl = apdat_.islandList_[scr[1]];
						isl.visitSkyLv_ = 0;
						isl.AddNewVehicle(3);
						return form.SubForm.CreateOpenRoadEvent(scr[2], 3, isl.GetName());
					}
					else if (com == 19)
					{
						apdat_.islandList_[scr[1]].visitSkyLv_++;
						for (int i = 0; i < apdat_.vehicleList_.Length; i++)
						{
							if (apdat_.vehicleList_[i].moveType_ == 3 && apdat_.vehicleList_[i].lv_ == apdat_.islandList_[scr[1]].visitSkyLv_)
							{
								return form.SubForm.CreateVehicleLvup(scr[2], i, apdat_.islandList_[scr[1]].GetName());
							}
						}
					}
					else if (com == 20)
					{
						apdat_.player_.shoppingEquipLv_++;
					}
					else if (com == 21)
					{
						apdat_.player_.shoppingItemLv_++;
					}
					else if (com == 22)
					{
						apdat_.player_.shoppingChipLv_++;
					}
					else if (com == 23)
					{
						return form.SubForm.CreateRescueEvent(scr[1], scr[2]);
					}
					else if (com == 24)
					{
						// The outer loop runs scr[2] times. Each pass feeds AddExp(1) until it
						// returns true, so every pass continues until AddExp reports true, and
						// both loops stop as soon as lv_ reaches 99.
						data.Area area = apdat_.areaList_[scr[1]];
						for (int i = 0; i < scr[2] && area.lv_ < 99; i++)
						{
							while (area.lv_ < 99 && !area.AddExp(1))
							{
							}
						}
					}
					else if (com == 25 || com == 26 || com == 27 || com == 28)
					{
						// The count in scr[2] is optional: it defaults to 1, and values below 1
						// become 1. The vehicle index in scr[3] is also optional. For example,
						// [26,7] adds one of consList_[7] directly, while [26,7,3,2] hands
						// everything to CreateGetEvent(2, 26, 7, 3) instead. A stored index of -1
						// behaves as if no index were given.
						int vehicleIndex = -1;
						int getNum = 1;
						if (2 < scr.Length)
						{
							getNum = scr[2];
						}
						if (3 < scr.Length)
						{
							vehicleIndex = scr[3];
						}
						if (getNum < 1)
						{
							getNum = 1;
						}
						if (vehicleIndex != -1)
						{
							return form.SubForm.CreateGetEvent(vehicleIndex, com, scr[1], getNum);
						}
						if (com == 25)
						{
							apdat_.chipModel_[scr[1]].Add(getNum);
						}
						if (com == 26)
						{
							apdat_.consList_[scr[1]].Add(getNum);
						}
						if (com == 27)
						{
							apdat_.equipList_[scr[1]].Add(getNum);
						}
						if (com == 28)
						{
							apdat_.player_.AddResearchPoint(1, (game.Player.POINT)scr[1], getNum, form.SubForm.GET_COIN_TYPE.IN_GAME);
						}
					}
					else if (com == 29)
					{
						// With a third element, scr[2] and scr[1] are passed to
						// CreateMoneyGetEvent; otherwise the amount is shown in a popup with comma
						// grouping and added to the player's money straight away.
						if (2 < scr.Length)
						{
							return form.SubForm.CreateMoneyGetEvent(scr[2], scr[1]);
						}
						apdat_.AddPopup(kairo.unity.util.Language.LT("<0>Ｇ入手しました", main.AppData.CommaSeparate(scr[1])));
						apdat_.player_.AddMoney(2, scr[1]);
					}
				}
			}
			catch (System.Exception e)
			{
				// Logs the command and row that failed, then rethrows.
				kairo.unity.util.Log.Info("err scr=" + scriptID + " line=" + lastLine, null);
				throw e;
			}
			// Reaching the end of the rows marks the event finished, so every later call returns
			// null immediately.
			ev.active_ = 1;
			return null;
		}

		/// <summary>
		/// Every condition row must pass; the first failure returns false, and an unknown code
		/// passes. A null or empty table returns false.
		/// </summary>
		private static bool Term(int[][] script)
		{
			if (script == null || script.Length <= 0)
			{
				return false;
			}
			for (int i = 0; i < script.Length; i++)
			{
				int[] scr = script[i];
				int com = scr[0];
				if (com == 0)
				{
					// This row fails when the area's searchEnd_ is 1.
					if (apdat_.areaList_[scr[1]].searchEnd_ == 1)
					{
						return false;
					}
				}
				else if (com == 1)
				{
					bool flg = false;
					// Passes only when the player's human has state_ 8 and stands on the map of
					// island scr[1].
					if (apdat_.player_.human_.state_ == 8)
					{
						game.Map m = apdat_.player_.human_.map_;
						if (m != null && m.id_ == apdat_.islandList_[scr[1]].mapIndex_)
						{
							flg = true;
						}
					}
					if (!flg)
					{
						return false;
					}
				}
				else if (com == 2)
				{
					// Passes when the current map belongs to any island in islandList_.
					game.Map m = apdat_.player_.GetCurrentMap();
					bool flg = false;
					for (int j = 0; j < apdat_.islandList_.Length; j++)
					{
						if (m.id_ == apdat_.islandList_[j].mapIndex_)
						{
							flg = true;
							break;
						}
					}
					if (!flg)
					{
						return false;
					}
				}
				else if (com == 3)
				{
					if (apdat_.save_.ints[1] != scr[1])
					{
						return false;
					}
				}
				else if (com == 4)
				{
					if (apdat_.save_.ints[2] != scr[1])
					{
						return false;
					}
				}
				else if (com == 5)
				{
					int time = apdat_.save_.ints[3];
					// The stored value is divided by 3600 to get the hour, so values from 7200 to
					// 10799 match an argument of 2.
					int hour = time / 3600;
					if (hour != scr[1])
					{
						return false;
					}
				}
				else if (com == 6)
				{
					if (!Comp(scr[1], scr[2], apdat_.player_.GetMoney()))
					{
						return false;
					}
				}
				else if (com == 7)
				{
					// Here the point type is in scr[1], which shifts the threshold and sign to
					// scr[2] and scr[3].
					if (!Comp(scr[2], scr[3], apdat_.player_.GetResearchPoint((game.Player.POINT)scr[1])))
					{
						return false;
					}
				}
				else if (com == 8)
				{
					if (!Comp(scr[1], scr[2], apdat_.humans_[2].Size()))
					{
						return false;
					}
				}
				else if (com == 9)
				{
					if (!apdat_.eventList_[scr[1]].CheckEvent())
					{
						return false;
					}
				}
				else if (com == 10)
				{
					if (!apdat_.player_.CheckEventFlag(13))
					{
						return false;
					}
				}
				else if (com == 11)
				{
					// Passes if at least one enemy in enemyBox_ has an Lv_ that satisfies the
					// comparison.
					Vector list = apdat_.player_.enemyBox_;
					bool b = false;
					for (int t = 0; t < list.Size() && !b; t++)
					{
						Enemy e = (Enemy)list.ElementAt(t);
						if (Comp(scr[1], scr[2], e.Lv_))
						{
							b = true;
							break;
						}
					}
					if (!b)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Only exeNum_ is persisted, because the scripts come from UnPack. The bytes written here
		/// must stay in step with what Load reads.
		/// </summary>
		public override void Save(OutputStream os)
		{
			kairo.unity.util.StreamUtil.WriteInt(os, exeNum_);
		}

		public override void Load(InputStream stream)
		{
			exeNum_ = kairo.unity.util.StreamUtil.ReadInt(stream);
		}

		/// <summary>
		/// Returns false for a sign outside 0 to 5.
		/// </summary>
		public static bool Comp(long num1, int sign, long num2)
		{
			if (sign == 0)
			{
				return num1 < num2;
			}
			if (sign == 1)
			{
				return num1 <= num2;
			}
			if (sign == 2)
			{
				return num1 >= num2;
			}
			if (sign == 3)
			{
				return num1 > num2;
			}
			if (sign == 4)
			{
				return num1 == num2;
			}
			if (sign == 5)
			{
				return num1 != num2;
			}
			return false;
		}
	}
}
