/*
 * Holds one search event definition parsed from a delimited string: a one-time flag, shown-object
 * rows and four scripts (find, term, true, false). GetEventObj turns showObj_ rows into ten-slot
 * runtime records laid out by the OBJ_ constants, and the static Draw renders such a record using
 * the course's area. CheckTerm decides from termScript_ and survival state whether conditions
 * hold, and AddCommandFind, AddCommandTrue and AddCommandFalse convert script rows into queued
 * SearchCourse commands. exeNum_ is the only saved state and Check combines it with oneLimit_ to
 * decide availability.
 */
using ext.util;
using game;
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using main;

namespace data
{
	public class SearchEvent : BaseData
	{
		/// <summary>
		/// When zero the event is available only while exeNum_ is zero or less; any other value
		/// keeps it always available.
		/// </summary>
		public sbyte oneLimit_;

		/// <summary>
		/// Rows start with a SHOW_ type; the values after it depend on the type, as read in
		/// GetEventObj.
		/// </summary>
		public int[][] showObj_;

		/// <summary>
		/// Each script row begins with a kind code followed by its arguments; find, true and false
		/// rows use EVENT_TYPE_ codes, term rows use TERM_ codes.
		/// </summary>
		public int[][] findScript_;

		public int[][] termScript_;

		public int[][] trueScript_;

		public int[][] falseScript_;

		/// <summary>
		/// Execution count, the only value written by Save and read by Load.
		/// </summary>
		public int exeNum_;

		/// <summary>
		/// Values for slot 0 of a showObj_ row and of a runtime object record.
		/// </summary>
		public const int SHOW_OBJ_NAZO_ICON = 0;

		public const int SHOW_OBJ_BURIED = 1;

		public const int SHOW_OBJ_ROCK = 2;

		public const int SHOW_OBJ_WOOD = 3;

		public const int SHOW_ENEMY = 4;

		public const int SHOW_CAUGHT = 5;

		public const int SHOW_GROW = 6;

		public const int SHOW_CASKET = 7;

		public const int SHOW_HEAL_SPOT = 8;

		public const int SHOW_NONE = 9;

		public const int SHOW_OBJ_GRASS = 10;

		public const int SHOW_OBJ_CAVE = 11;

		public const int SHOW_CHINPAN = 12;

		public const int SHOW_CHARACTER = 13;

		public const int SHOW_WOOD_CASKET = 14;

		/// <summary>
		/// Kind codes for the first value of a find, true or false script row, dispatched in
		/// AddCommand.
		/// </summary>
		public const int EVENT_TYPE_EMOTION_ICON = 0;

		public const int EVENT_TYPE_WAIT = 1;

		public const int EVENT_TYPE_SEARCH_BATTLE = 2;

		public const int EVENT_TYPE_GET_POINT = 3;

		public const int EVENT_TYPE_CASKET = 4;

		public const int EVENT_TYPE_EX_BATTLE = 5;

		public const int EVENT_TYPE_CHAR_FREE = 6;

		public const int EVENT_TYPE_CHAR_TALK = 7;

		public const int EVENT_TYPE_RESCUE_EVENT = 8;

		public const int EVENT_TYPE_CALL_EVENT = 9;

		public const int EVENT_TYPE_END_SEARCH = 10;

		public const int EVENT_TYPE_SHOVEL = 11;

		public const int EVENT_TYPE_HAMMER = 12;

		public const int EVENT_TYPE_HATCHET = 13;

		public const int EVENT_TYPE_USE_ITEM_GROW = 14;

		public const int EVENT_TYPE_NONUSE_ITEM_GROW = 15;

		public const int EVENT_TYPE_FLYING_OBJ = 16;

		public const int EVENT_TYPE_EX_CASKET = 17;

		public const int EVENT_TYPE_TALK_ENEMY = 18;

		public const int EVENT_TYPE_SLEEP = 19;

		public const int EVENT_TYPE_USE_ITEM = 20;

		public const int EVENT_TYPE_BATTLE = 21;

		public const int EVENT_TYPE_IGNORE = 22;

		public const int EVENT_TYPE_DETOUR = 23;

		public const int EVENT_TYPE_GRASS = 24;

		public const int EVENT_TYPE_ADD_ACHIEVE = 25;

		public const int EVENT_TYPE_TALK = 26;

		public const int EVENT_TYPE_RESERVE_CASKET = 27;

		/// <summary>
		/// Kind codes for termScript_ rows; all four require the referenced survival entry to be
		/// found and broken.
		/// </summary>
		public const int TERM_DIG_CHECK = 0;

		public const int TERM_BREAK_CHECK = 1;

		public const int TERM_GROW_CHECK = 2;

		public const int TERM_SLEEP_CHECK = 3;

		public const int EMOTION_ICON_TEAR = 0;

		public const int EMOTION_ICON_HEART = 1;

		public const int EMOTION_ICON_HATENA = 2;

		public const int EMOTION_ICON_BIKKURI = 3;

		public const int EMOTION_ICON_MEAT = 4;

		public const int EMOTION_ICON_BATU = 5;

		public const int EMOTION_ICON_GLASSES = 6;

		public const int EMOTION_ICON_IMPACT = 7;

		/// <summary>
		/// Slot indexes of the ten-int record built by GetEventObj and read by Draw.
		/// </summary>
		public const int OBJ_TYPE = 0;

		public const int OBJ_X = 1;

		public const int OBJ_Y = 2;

		public const int OBJ_FRAME = 3;

		public const int OBJ_INDEX = 4;

		public const int OBJ_SHOW = 5;

		public const int OBJ_STATE = 6;

		public const int OBJ_VIEW_AREA = 7;

		public const int OBJ_NAZO_TYPE = 8;

		public const int OBJ_CAUGHT = 9;

		public SearchEvent()
		{
		}

		/// <summary>
		/// Fields are read in declaration order from one stream; exeNum_ is left for NewGame or
		/// Load to set.
		/// </summary>
		public static SearchEvent UnPack(string s)
		{
			if (BaseData.apdat_ == null)
			{
				BaseData.apdat_ = AppData.GetInstance();
			}
			StringArrayStream stringArrayStream = new StringArrayStream(s);
			return new SearchEvent
			{
				id_ = stringArrayStream.GetInt(),
				oneLimit_ = stringArrayStream.GetByte(),
				showObj_ = stringArrayStream.GetDoubleArray(),
				findScript_ = stringArrayStream.GetDoubleArray(),
				termScript_ = stringArrayStream.GetDoubleArray(),
				trueScript_ = stringArrayStream.GetDoubleArray(),
				falseScript_ = stringArrayStream.GetDoubleArray()
			};
		}

		public bool Check()
		{
			return this.oneLimit_ != 0 || 0 >= this.exeNum_;
		}

		public override void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, this.exeNum_);
		}

		public override void Load(InputStream stream)
		{
			this.exeNum_ = StreamUtil.ReadInt(stream);
		}

		public override void NewGame()
		{
			this.exeNum_ = 0;
		}

		/// <summary>
		/// Builds one record per showObj_ row as {type, x, y, frame 0, index, show 0, state 0, view
		/// area 1, random frame, caught 0}. For example row {4, 12, 5, -3} with offsets 100, 50
		/// becomes {4, 105, 47, 0, 12, 0, 0, 1, 0, 0}.
		/// </summary>
		public int[][] GetEventObj(int ofx, int ofy)
		{
			int[][] array = new int[this.showObj_.Length][];
			for (int i = 0; i < this.showObj_.Length; i++)
			{
				int[] array2 = this.showObj_[i];
				int num = array2[0];
				int num2 = ofx;
				int num3 = ofy;
				int num4 = 0;
				int num5 = 0;
				int num6 = 0;
				int num7 = 0;
				int num8 = 0;
				if (num == 0)
				{
					// Type 0 objects get a random starting frame within sprite set 30's frame
					// count.
					num8 = AppData.GetRandInt(BaseData.apdat_.resGame_.seb[30].GetMaxFrame());
				}
				else if (num == 4 || num == 5 || num == 13)
				{
					// Enemy, caught and character rows are laid out as [type, index, dx, dy], with
					// missing offsets treated as 0.
					num5 = array2[1];
					num2 += (2 < array2.Length) ? array2[2] : 0;
					num3 += (3 < array2.Length) ? array2[3] : 0;
				}
				else if (num == 7 || num == 12 || num == 14)
				{
					// Casket, chinpan and wooden casket rows are [type, dx, dy]; every other type
					// stays at the base offset.
					num2 += (1 < array2.Length) ? array2[1] : 0;
					num3 += (2 < array2.Length) ? array2[2] : 0;
				}
				array[i] = new int[]
				{
					num,
					num2,
					num3,
					num4,
					num5,
					num6,
					num7,
					1,
					num8,
					0
				};
			}
			return array;
		}

		/// <summary>
		/// Renders one record at its position plus the given offsets; a show slot of 1 hides it,
		/// and the rank overlay is drawn only when rank level plus one exceeds 1.
		/// </summary>
		public static void Draw(Graphics g, int[] obj, int ofx, int ofy, Course course)
		{
			int num = obj[0];
			int num2 = obj[1] + ofx;
			int num3 = obj[2] + ofy;
			int frame = obj[3];
			int num4 = obj[4];
			int num5 = obj[6];
			int num6 = obj[8];
			int num7 = obj[9];
			int num8 = course.GetArea().GetRankLv() + 1;
			if (obj[5] == 1)
			{
				return;
			}
			// Types 0 and 1 draw nothing while their state slot is 0.
			if (num == 0)
			{
				if (num5 == 0)
				{
					return;
				}
				// The type 0 icon is lowered by 3 plus the frame slot, so changing that slot moves
				// it vertically.
				BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)(num3 + 3 + obj[3]), 30, num6);
				return;
			}
			else if (num == 1)
			{
				if (num5 == 0)
				{
					return;
				}
				BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)(num3 + obj[3]), 28, 2);
				if (1 < num8)
				{
					BaseData.apdat_.resCom_.DrawSeb(g, (float)num2, (float)(num3 - 10), 30, num8);
					return;
				}
				return;
			}
			else
			{
				if (num == 2)
				{
					BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 28, 0);
					if (1 < num8)
					{
						BaseData.apdat_.resCom_.DrawSeb(g, (float)num2, (float)(num3 - 25), 30, num8);
						return;
					}
					return;
				}
				else if (num == 3)
				{
					BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 28, 1);
					if (1 < num8)
					{
						BaseData.apdat_.resCom_.DrawSeb(g, (float)num2, (float)(num3 - 25), 30, num8);
						return;
					}
					return;
				}
				else
				{
					// Type 6 shows the area level as a number and an 11-pixel vertical bar filled
					// by exp progress between this level and the next.
					if (num == 6)
					{
						BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 28, 3);
						BaseData.apdat_.DrawNumImage(g, 41, (long)course.GetArea().lv_, num2 + 10 + 1, num3 - 22, 0, 4);
						Area area = course.GetArea();
						int lvExp = Area.GetLvExp(area.lv_ + 1);
						int lvExp2 = Area.GetLvExp(area.lv_);
						int num9 = lvExp - lvExp2;
						int num10 = area.exp_ - Area.GetLvExp(area.lv_);
						// Progress percent is clamped to 0..100; for example halfway between
						// levels gives 50, and 11 * 50 / 100 fills 5 pixels.
						int num11 = num10 * 100 / num9;
						if (100 <= num11)
						{
							num11 = 100;
						}
						if (num11 <= 0)
						{
							num11 = 0;
						}
						int num12 = 11;
						int num13 = num12 * num11 / 100;
						if (0 < num13)
						{
							g.SetColor(8, 189, 95);
							g.FillRect((float)(num2 + 12 - 1), (float)(num3 - 12 - num13), 3f, (float)num13);
							// The lighter inner bar is drawn only when the fill exceeds 2 pixels,
							// leaving a 1-pixel darker rim at each end.
							if (0 < num13 - 2)
							{
								g.SetColor(115, 245, 100);
								g.FillRect((float)(num2 + 12 - 1), (float)(num3 - 12 - num13 + 1), 2f, (float)(num13 - 2));
								return;
							}
						}
					}
					else if (obj[0] == 4)
					{
						Enemy enemy = BaseData.apdat_.enemyList_[num4];
						enemy.Draw(g, num2, num3, 0, 3, frame);
					}
					else if (obj[0] == 5)
					{
						Character character = BaseData.apdat_.charList_[num4];
						int num14 = 37;
						// Caught slot 0 selects pose 40 plus an icon overhead; otherwise pose 37
						// is used.
						if (num7 == 0)
						{
							num14 = 40;
						}
						character.Draw(g, num2, num3, num14, frame);
						if (num14 == 40)
						{
							// frame / 4 % 2 moves the icon up one pixel for four frames and back
							// for four frames, giving a small bob.
							BaseData.apdat_.resCom_.DrawSeb(g, (float)num2, (float)(num3 - 19 - frame / 4 % 2), 53, 0);
						}
					}
					else if (obj[0] == 7)
					{
						BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 26, obj[3]);
					}
					else if (obj[0] == 8)
					{
						BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 28, 4);
					}
					else if (num == 10)
					{
						BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 28, 5);
						if (1 < num8)
						{
							BaseData.apdat_.resCom_.DrawSeb(g, (float)num2, (float)(num3 - 15), 30, num8);
						}
					}
					else if (num == 11)
					{
						BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 28, 6);
					}
					else if (num == 12)
					{
						// Chinpan uses image index 2 while the caught slot is 0 and index 0
						// otherwise.
						int index = 0;
						if (num7 == 0)
						{
							index = 2;
						}
						BaseData.apdat_.resChinpan_.DrawSeb(g, (float)num2, (float)num3, index);
					}
					else if (num == 13)
					{
						Character character2 = BaseData.apdat_.charList_[num4];
						int num15 = 37;
						character2.Draw(g, num2, num3, num15, frame);
					}
					else if (obj[0] == 14)
					{
						BaseData.apdat_.resGame_.DrawSeb(g, (float)num2, (float)num3, 35, obj[3]);
						return;
					}
					return;
				}
			}
		}

		public void AddCommandFind(SearchCourse area)
		{
			this.AddCommand(area, this.findScript_);
		}

		public void AddCommandTrue(SearchCourse area)
		{
			this.AddCommand(area, this.trueScript_);
		}

		public void AddCommandFalse(SearchCourse area)
		{
			this.AddCommand(area, this.falseScript_);
		}

		/// <summary>
		/// Commands are queued in row order; a kind code with no branch, such as 15, adds nothing.
		/// </summary>
		private void AddCommand(SearchCourse area, int[][] script)
		{
			for (int i = 0; i < script.Length; i++)
			{
				int[] array = script[i];
				int num = array[0];
				if (num == 0)
				{
					area.AddCommandEmotion(array[1]);
				}
				else if (num == 1)
				{
					area.AddCommandWait(array[1]);
				}
				else if (num == 2)
				{
					area.AddCommandSearchBattle();
				}
				else if (num == 3)
				{
					area.AddCommandGetPoint();
				}
				else if (num == 4)
				{
					// Codes 4 and 11 both queue a shovel command.
					area.AddCommandShovel();
				}
				else if (num == 5)
				{
					area.AddCommandBattle(array[1], -1);
				}
				else if (num == 6)
				{
					area.AddCommandCharFree();
				}
				else if (num == 7)
				{
					// Talk rows store the talk value second and the character third, so the
					// arguments are passed in swapped order.
					area.AddCommandTalkChar(array[2], array[1]);
				}
				else if (num == 8)
				{
					area.AddCommandResucueEvent(array[1], array[2]);
				}
				else if (num == 9)
				{
					area.AddCommandCallEvent(array[1]);
				}
				else if (num == 10)
				{
					area.AddCommandSearchEnd();
				}
				else if (num == 11)
				{
					area.AddCommandShovel();
				}
				else if (num == 12)
				{
					area.AddCommandDestructObj(34);
				}
				else if (num == 13)
				{
					area.AddCommandDestructObj(32);
				}
				else if (num == 14)
				{
					area.AddCommandCheckGrow();
				}
				else if (num == 16)
				{
					area.AddCommandFlyingObj(array[1]);
				}
				else if (num == 17)
				{
					// The casket info is stored on the course before the open command is queued.
					area.casketInfo_ = Course.GetInfo(array);
					area.AddCommandOpenExCasket();
				}
				else if (num == 18)
				{
					// The enemy command receives the leader of the group named by the row's third
					// value.
					area.AddCommandEnemy(array[1], BaseData.apdat_.groupList_[array[2]].GetGroupLeader());
				}
				else if (num == 19)
				{
					area.AddCommandSleep();
				}
				else if (num == 20)
				{
					area.AddCommandUseItem(array[1], array[2]);
				}
				else if (num == 21)
				{
					area.AddCommandNormalBattle();
				}
				else if (num == 22)
				{
					area.AddCommandIgnore();
				}
				else if (num == 23)
				{
					area.AddCommandDetour();
				}
				else if (num == 24)
				{
					area.AddCommandDestructObj(44);
				}
				else if (num == 25)
				{
					area.AddAchievePoint(6);
				}
				else if (num == 26)
				{
					area.AddCommandTalk(array[1]);
				}
				else if (num == 27)
				{
					// Builds a reserve-casket descriptor: sub-kind 0 keeps two values, sub-kinds 1
					// to 4 keep one, and other sub-kinds queue nothing.
					int num2 = array[1];
					int[] array2 = null;
					if (num2 == 0)
					{
						array2 = new int[]
						{
							num2,
							array[2],
							array[3]
						};
					}
					if (num2 == 1)
					{
						array2 = new int[]
						{
							num2,
							array[2]
						};
					}
					if (num2 == 2)
					{
						array2 = new int[]
						{
							num2,
							array[2]
						};
					}
					if (num2 == 3)
					{
						array2 = new int[]
						{
							num2,
							array[2]
						};
					}
					if (num2 == 4)
					{
						array2 = new int[]
						{
							num2,
							array[2]
						};
					}
					if (array2 != null)
					{
						area.AddCommandAddReserveCasket(array2);
					}
				}
			}
		}

		/// <summary>
		/// Returns true only when every row passes; an empty termScript_ or rows of other kinds
		/// never fail.
		/// </summary>
		public bool CheckTerm(SearchCourse searchCourse)
		{
			Course course = searchCourse.GetCourse();
			Area area = course.GetArea();
			for (int i = 0; i < this.termScript_.Length; i++)
			{
				int[] array = this.termScript_[i];
				int num = array[0];
				// All four term kinds fail while the referenced survival entry is unfound (find_
				// 1) or its break_ is 0.
				if (num == 0 || num == 1 || num == 2 || num == 3)
				{
					Survival survival = BaseData.apdat_.survivalList_[array[1]];
					if (survival.find_ == 1)
					{
						return false;
					}
					if (survival.break_ == 0)
					{
						return false;
					}
				}
				// Dig and break checks also fail when the survival level is below the area rank
				// level, running event 161 before returning false.
				if (num == 0 || num == 1)
				{
					Survival survival2 = BaseData.apdat_.survivalList_[array[1]];
					if (survival2.GetLv() < area.GetRankLv())
					{
						BaseData.apdat_.eventList_[161].ExeEvent();
						return false;
					}
				}
			}
			return true;
		}

		private static int[] tmpPos_ = new int[2];
	}
}
