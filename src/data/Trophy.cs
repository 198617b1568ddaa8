using java.io;
using kairo.unity.util;
using ui = kairo.unity.ui;
using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// A trophy (褒章品). Player.OneHourProcess queues the trophy event once CheckTerm passes; the
	/// event ends with SetClearTime, which marks it won in game year/month and makes it known.
	/// </summary>
	public class Trophy : BaseData
	{
		/// <summary>Condition: money, compared with Comp.</summary>
		public const int TERM_MONEY = 0;
		/// <summary>Condition: enemies captured in all.</summary>
		public const int TERM_CAPTURE = 1;
		/// <summary>Condition: guests who visited in all.</summary>
		public const int TERM_GUEST = 2;
		/// <summary>Condition: areas completely conquered (Area.perfect_ 0).</summary>
		public const int TERM_PERFECT_AREA = 3;
		/// <summary>Condition: islands explored (Island.IsFindIsland).</summary>
		public const int TERM_FIND_ISLAND = 4;
		/// <summary>Condition: areas whose search has ended.</summary>
		public const int TERM_CLEAR_AREA = 5;
		/// <summary>Condition: researches found.</summary>
		public const int TERM_RESEARCH = 6;
		/// <summary>Condition: event value has run (sign ignored).</summary>
		public const int TERM_EVENT = 7;
		/// <summary>Condition: player event flag value is on (sign ignored).</summary>
		public const int TERM_FLAG = 8;
		/// <summary>Condition: the clear ratio of island row[3], compared with Comp.</summary>
		public const int TERM_ISLAND_RATIO = 9;
		/// <summary>Condition: enemies found in the picture book.</summary>
		public const int TERM_FIND_ENEMY = 10;

		/// <summary>Name.</summary>
		public string name_ = string.Empty;

		/// <summary>Icon cell column in the item icon sheet.</summary>
		public int iconU_;

		/// <summary>Icon cell row in the item icon sheet.</summary>
		public int iconV_;

		/// <summary>Event started when the trophy is won; -1 = none.</summary>
		public int callEvent_ = -1;

		/// <summary>Points the trophy adds to the final score.</summary>
		public long clearPoint_;

		/// <summary>Conditions, every row must pass: {TERM_*, sign (FixEvent.Comp), value[, arg]}.</summary>
		public int[][] term_;

		/// <summary>Explanation shown for a known trophy.</summary>
		public string explain_ = string.Empty;

		/// <summary>0 = known (listed); 1 = unknown. Carried over to the next game.</summary>
		public sbyte find_ = 1;

		/// <summary>0 = won but not looked at yet.</summary>
		public int new_;

		/// <summary>Set to 1 when the list opens and to 0 for each entry drawn; decides which get new_ cleared.</summary>
		public int newDelete_;

		/// <summary>Game year it was won; -1 = not won.</summary>
		private int clearYear_ = -1;

		/// <summary>Game month it was won.</summary>
		private int clearMonth_;

		public Trophy()
		{
		}

		/// <summary>
		/// Row layout: I id, S name, I iconU, I iconV, I callEvent, I clearPoint,
		/// DA term (rows {TERM_*, sign, value[, arg]}), S explain.
		/// In the explain text a tab is a line break and ';' stands for ','.
		/// </summary>
		public static Trophy UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Trophy data = new Trophy();
			data.id_ = ss.GetInt();
			data.name_ = ss.GetString();
			data.iconU_ = ss.GetInt();
			data.iconV_ = ss.GetInt();
			data.callEvent_ = ss.GetInt();
			data.clearPoint_ = ss.GetInt();
			data.term_ = ss.GetDoubleArray();
			data.explain_ = ss.GetString().Replace('\t', '\n').Replace(';', ',');
			return data;
		}

		/// <summary>A carried-over game gets find_ back from AppData.LoadNextGame afterwards.</summary>
		public override void NewGame()
		{
			find_ = 1;
			new_ = 0;
			newDelete_ = 0;
			clearYear_ = -1;
			clearMonth_ = 0;
		}

		public override void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, find_);
			StreamUtil.WriteInt(os, new_);
			StreamUtil.WriteInt(os, clearYear_);
			StreamUtil.WriteInt(os, clearMonth_);
		}

		public override void Load(InputStream stream)
		{
			find_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadInt(stream);
			clearYear_ = StreamUtil.ReadInt(stream);
			clearMonth_ = StreamUtil.ReadInt(stream);
		}

		public bool IsClear()
		{
			return clearYear_ != -1;
		}

		/// <summary>Marks the trophy won in the given game year and month; it becomes known and new.</summary>
		public void SetClearTime(int year, int month)
		{
			clearYear_ = year;
			clearMonth_ = month;
			find_ = 0;
			new_ = 0;
		}

		public int GetClearYear()
		{
			return clearYear_;
		}

		public int GetClearMonth()
		{
			return clearMonth_;
		}

		public string GetExplainText()
		{
			return explain_;
		}

		/// <summary>True when the trophy is not won yet and every condition row passes. No rows never pass.</summary>
		public bool CheckTerm()
		{
			if (IsClear() || term_ == null || term_.Length <= 0)
			{
				return false;
			}
			for (int i = 0; i < term_.Length; i++)
			{
				if (!CheckOne(term_[i]))
				{
					return false;
				}
			}
			return true;
		}

		private static bool CheckOne(int[] row)
		{
			int type = row[0];
			int sign = (1 < row.Length) ? row[1] : FixEvent.COMPARA_OVER;
			int value = (2 < row.Length) ? row[2] : 0;
			game.Player player = apdat_.player_;
			switch (type)
			{
			case TERM_MONEY:
				return FixEvent.Comp(value, sign, player.GetMoney());
			case TERM_CAPTURE:
				return FixEvent.Comp(value, sign, player.allCaptureNum_);
			case TERM_GUEST:
				return FixEvent.Comp(value, sign, player.allGuestVisitNum_);
			case TERM_PERFECT_AREA:
			case TERM_CLEAR_AREA:
			{
				int n = 0;
				for (int i = 0; i < apdat_.areaList_.Length; i++)
				{
					Area a = apdat_.areaList_[i];
					if (a == null)
					{
						continue;
					}
					if (type == TERM_PERFECT_AREA ? a.perfect_ == 0 : a.searchEnd_ == 0)
					{
						n++;
					}
				}
				return FixEvent.Comp(value, sign, n);
			}
			case TERM_FIND_ISLAND:
			{
				int n = 0;
				for (int i = 0; i < apdat_.islandList_.Length; i++)
				{
					if (apdat_.islandList_[i].IsFindIsland())
					{
						n++;
					}
				}
				return FixEvent.Comp(value, sign, n);
			}
			case TERM_RESEARCH:
			{
				int n = 0;
				for (int i = 0; i < apdat_.researchList_.Length; i++)
				{
					if (apdat_.researchList_[i] != null && apdat_.researchList_[i].find_ == 0)
					{
						n++;
					}
				}
				return FixEvent.Comp(value, sign, n);
			}
			case TERM_EVENT:
				return main.AppData.CheckLength(apdat_.eventList_, value) && apdat_.eventList_[value].CheckEvent();
			case TERM_FLAG:
				return player.CheckEventFlag(value);
			case TERM_ISLAND_RATIO:
			{
				int index = (3 < row.Length) ? row[3] : 0;
				return FixEvent.Comp(value, sign, apdat_.islandList_[index].GetClearAreaRatio());
			}
			case TERM_FIND_ENEMY:
			{
				int n = 0;
				for (int i = 0; i < apdat_.enemyList_.Length; i++)
				{
					if (apdat_.enemyList_[i] != null && apdat_.enemyList_[i].IsFind())
					{
						n++;
					}
				}
				return FixEvent.Comp(value, sign, n);
			}
			}
			return false;
		}

		/// <summary>Draws the icon, won or not.</summary>
		public void Draw(ui.Graphics g, int x, int y)
		{
			Draw(g, x, y, IsClear());
		}

		/// <summary>
		/// Draws the icon with its top-left at x, y. shine draws it as won (the win event shows it
		/// before SetClearTime); otherwise it is darkened.
		/// </summary>
		public void Draw(ui.Graphics g, int x, int y, bool shine)
		{
			int[] p_data = apdat_.resCom_.seb[61].GetSprite(0, 0);
			ui.Image img = apdat_.resCom_.img[p_data[1]];
			g.DrawImage(img, x, y, iconU_ * p_data[4], iconV_ * p_data[5], p_data[4], p_data[5]);
			if (!shine)
			{
				g.SetRenderMode(1, 128, 127);
				g.SetColor(0, 0, 0);
				g.FillRect(x, y, p_data[4], p_data[5]);
				g.SetRenderMode();
			}
		}
	}
}
