using java.io;
using kairo.unity.util;
using ui = kairo.unity.ui;
using StringArrayStream = ext.util.StringArrayStream;

namespace data
{
	/// <summary>
	/// An area of an island: a patch of map that starts hidden or fogged and is opened by
	/// exploring its courses. The flags follow the game's rule that 0 means yes: hide_ 0 hidden,
	/// searchEnd_ 0 explored (fog gone), perfect_ 0 completely conquered, new_ 0 not entered yet,
	/// drawObject_ 0 landmarks shown, forceBreak_ 0 opened for building.
	/// </summary>
	public class Area : BaseData
	{
		/// <summary>Highest area level.</summary>
		public const int LV_MAX = 99;

		/// <summary>Area levels per rank star (GetRankLv).</summary>
		public const int RANK_STEP = 20;

		/// <summary>Name.</summary>
		public string name_ = string.Empty;

		/// <summary>Level at the start of a game.</summary>
		public int firstLv_ = 1;

		/// <summary>Current level; sets the enemies' level and the rank stars.</summary>
		public int lv_ = 1;

		/// <summary>Total experience; GetLvExp(lv_ + 1) reaches the next level.</summary>
		public int exp_;

		/// <summary>Value of hide_ at the start of a game.</summary>
		public sbyte firstHide_;

		/// <summary>0 = hidden; set to 1 when the area is found (SubForm type 44 find sequence).</summary>
		public int hide_;

		/// <summary>Value of searchEnd_ at the start of a game.</summary>
		public sbyte firstSearchEnd_ = 1;

		/// <summary>0 = explored; 1 = still under fog.</summary>
		public int searchEnd_ = 1;

		/// <summary>0 = the area opens for building as soon as it is explored; 1 = an event opens it.</summary>
		public int break_;

		/// <summary>0 = opened for building.</summary>
		public int forceBreak_ = 1;

		/// <summary>0 = completely conquered once.</summary>
		public int perfect_ = 1;

		/// <summary>0 = never departed to yet (shown as new).</summary>
		public int new_;

		/// <summary>0 = the landmarks in eventObj_ are drawn on the map until the area is explored.</summary>
		public int drawObject_ = 1;

		/// <summary>Food it costs to depart.</summary>
		public int departureCost_;

		/// <summary>Course indices of the area.</summary>
		public int[] course_;

		/// <summary>Landmarks: {seb in resGame_, x offset, y offset}.</summary>
		public int[][] eventObj_;

		/// <summary>Person shown when the area is explored; -1 = none.</summary>
		public int clearFindChar_ = -1;

		/// <summary>Hint shown before the area is explored.</summary>
		public string beforeTxt_ = string.Empty;

		/// <summary>Client giving beforeTxt_; -1 = none.</summary>
		public int beforeClient_ = -1;

		/// <summary>Text shown once the area is explored.</summary>
		public string afterTxt_ = string.Empty;

		/// <summary>Client giving afterTxt_; -1 = none.</summary>
		public int afterClient_ = -1;

		/// <summary>Island index, set by the boot loader from Island.area_; -1 = none.</summary>
		public int islandIndex_ = -1;

		public Area()
		{
		}

		/// <summary>
		/// Row layout: I id, S name, I lv, B hide (0 hidden at start), B searchEnd (1 fogged at
		/// start), B break, I departureCost, IA course, DA eventObj (rows {seb, x, y}),
		/// I clearFindChar, S beforeTxt, I beforeClient, S afterTxt, I afterClient.
		/// In the texts a tab is a line break and ';' stands for ','.
		/// </summary>
		public static Area UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = main.AppData.GetInstance();
			}
			StringArrayStream ss = new StringArrayStream(s);
			Area data = new Area();
			data.id_ = ss.GetInt();
			data.name_ = ss.GetString();
			data.firstLv_ = ss.GetInt();
			data.firstHide_ = ss.GetByte();
			data.firstSearchEnd_ = ss.GetByte();
			data.break_ = ss.GetByte();
			data.departureCost_ = ss.GetInt();
			data.course_ = ss.GetIntArray();
			data.eventObj_ = ss.GetDoubleArray();
			data.clearFindChar_ = ss.GetInt();
			data.beforeTxt_ = ss.GetString().Replace('\t', '\n').Replace(';', ',');
			data.beforeClient_ = ss.GetInt();
			data.afterTxt_ = ss.GetString().Replace('\t', '\n').Replace(';', ',');
			data.afterClient_ = ss.GetInt();
			if (data.firstLv_ < 1)
			{
				data.firstLv_ = 1;
			}
			data.NewGame();
			return data;
		}

		public override void NewGame()
		{
			lv_ = firstLv_;
			exp_ = GetLvExp(lv_);
			hide_ = firstHide_;
			searchEnd_ = firstSearchEnd_;
			forceBreak_ = 1;
			perfect_ = 1;
			new_ = 0;
			drawObject_ = 1;
		}

		/// <summary>Write order: lv, exp, hide, searchEnd, forceBreak, perfect, new, drawObject.</summary>
		public override void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, lv_);
			StreamUtil.WriteInt(os, exp_);
			StreamUtil.WriteByte(os, hide_);
			StreamUtil.WriteByte(os, searchEnd_);
			StreamUtil.WriteByte(os, forceBreak_);
			StreamUtil.WriteByte(os, perfect_);
			StreamUtil.WriteByte(os, new_);
			StreamUtil.WriteByte(os, drawObject_);
		}

		public override void Load(InputStream stream)
		{
			lv_ = StreamUtil.ReadInt(stream);
			exp_ = StreamUtil.ReadInt(stream);
			hide_ = StreamUtil.ReadByte(stream);
			searchEnd_ = StreamUtil.ReadByte(stream);
			forceBreak_ = StreamUtil.ReadByte(stream);
			perfect_ = StreamUtil.ReadByte(stream);
			new_ = StreamUtil.ReadByte(stream);
			drawObject_ = StreamUtil.ReadByte(stream);
		}

		public bool IsHide()
		{
			return hide_ == 0;
		}

		/// <summary>The island the area belongs to, or null.</summary>
		public Island GetIsLand()
		{
			if (islandIndex_ < 0)
			{
				return null;
			}
			return apdat_.islandList_[islandIndex_];
		}

		/// <summary>True when the search under way is on one of this area's courses.</summary>
		public bool CheckSearchCourse(SearchCourse sc)
		{
			if (sc == null || sc.GetCourse() == null)
			{
				return false;
			}
			return sc.GetCourse().GetArea() == this;
		}

		/// <summary>The courses that can be chosen: those of this area whose hide_ is not 0.</summary>
		public java.util.Vector GetOpenCourse()
		{
			java.util.Vector v = new java.util.Vector();
			for (int i = 0; i < course_.Length; i++)
			{
				Course c = apdat_.courseList_[course_[i]];
				if (c != null && c.hide_ != 0)
				{
					v.AddElement(c);
				}
			}
			return v;
		}

		/// <summary>Food it costs to depart to the area.</summary>
		public int GetDepartureCost()
		{
			return departureCost_;
		}

		/// <summary>Total experience needed to reach level lv: 10 × lv × (lv - 1), so level 2 needs 20 and level 3 needs 60.</summary>
		public static int GetLvExp(int lv)
		{
			if (lv <= 1)
			{
				return 0;
			}
			return 10 * lv * (lv - 1);
		}

		/// <summary>Rank stars of the area: one per RANK_STEP levels, at most 4. Survival tools below it cannot work here.</summary>
		public int GetRankLv()
		{
			int rank = lv_ / RANK_STEP;
			if (4 < rank)
			{
				rank = 4;
			}
			return rank;
		}

		/// <summary>
		/// Adds experience. Returns true when the level went up (by one at most; the rest of the
		/// experience stays for the next call). Level LV_MAX takes no more.
		/// </summary>
		public bool AddExp(int add)
		{
			if (LV_MAX <= lv_)
			{
				exp_ = GetLvExp(LV_MAX);
				return false;
			}
			exp_ += add;
			if (GetLvExp(lv_ + 1) <= exp_)
			{
				lv_++;
				return true;
			}
			return false;
		}

		/// <summary>Draws landmark index at its sprite set's current frame.</summary>
		public void DrawObject(ui.Graphics g, int index, int x, int y)
		{
			int[] o = eventObj_[index];
			DrawObject(g, index, x, y, apdat_.resGame_.seb[o[0]].GetCurFrame());
		}

		/// <summary>Draws landmark index at frame (wrapped to its length), placed by its offsets.</summary>
		public void DrawObject(ui.Graphics g, int index, int x, int y, int frame)
		{
			int[] o = eventObj_[index];
			int ox = (1 < o.Length) ? o[1] : 0;
			int oy = (2 < o.Length) ? o[2] : 0;
			int max = apdat_.resGame_.seb[o[0]].GetMaxFrame();
			if (max <= 0)
			{
				max = 1;
			}
			if (frame < 0)
			{
				frame = 0;
			}
			apdat_.resGame_.DrawSeb(g, x + ox, y + oy, o[0], frame % max);
		}
	}
}
