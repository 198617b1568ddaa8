/*
 * Models one research entry: a list of tiers parsed from a delimited string, plus per-save
 * progress that Save and Load write and read in the same fixed order. Each hour OneHourProcess
 * adds investPoint_ to progressPoint_, and once that reaches GetCost it pushes a research-end sub
 * form. ResearchEnd then applies the current tier's find script, starts its event, clears both
 * point counters, may advance end_ and raises totalAddCost_. end_ indexes info_, so GetCost,
 * GetInfoData, GetNowInfo and ResearchEnd need end_ below info_.Length, which CheckStart and
 * OneHourProcess test first.
 */
using ext.util;
using java.io;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using System;

namespace data
{
	public class Research : BaseData
	{
		/// <summary>
		/// Column of the icon cell; DrawIcon multiplies it by the sprite width sprite[4] to find
		/// the source x.
		/// </summary>
		public sbyte iconU_;

		/// <summary>
		/// Row of the icon cell; DrawIcon multiplies it by the sprite height sprite[5] to find the
		/// source y.
		/// </summary>
		public sbyte iconV_;

		/// <summary>
		/// Added to totalAddCost_ on every ResearchEnd, so each completion makes later runs dearer.
		/// </summary>
		public int addCost_;

		/// <summary>
		/// One record per tier, indexed by end_.
		/// </summary>
		public Research.ResearchInfo[] info_;

		/// <summary>
		/// Number of completed tiers; when it reaches info_.Length CheckStart returns 4 and
		/// OneHourProcess stops adding progress.
		/// </summary>
		public int end_;

		/// <summary>
		/// Points added to progressPoint_ each hour; a value above zero is what IsExeNow treats as
		/// running.
		/// </summary>
		public int investPoint_;

		public int progressPoint_;

		/// <summary>
		/// Running sum of addCost_ added onto every tier cost, e.g. cost_ 100 and addCost_ 20 give
		/// GetCost 140 after two completions.
		/// </summary>
		public int totalAddCost_;

		public sbyte new_;

		public sbyte newDelete_;

		/// <summary>
		/// CheckStart returns the literals 0, 1 and 4, which match OK, NOTFIND and ALL_END here.
		/// </summary>
		public const int CHECK_STATE_OK = 0;

		public const int CHECK_STATE_NOTFIND = 1;

		public const int CHECK_STATE_FIND_ALL_END = 2;

		public const int CHECK_STATE_EXE_NOW = 3;

		public const int CHECK_STATE_ALL_END = 4;

		public string name_ = string.Empty;

		public sbyte endBreak_ = 1;

		/// <summary>
		/// When 1, ResearchEnd advances end_ to the next tier; any other value keeps the same tier
		/// for the next run.
		/// </summary>
		public sbyte notLvup_ = 1;

		/// <summary>
		/// 1 means not yet found: CheckStart returns 1 and IsFind is false until this becomes 0.
		/// </summary>
		public sbyte find_ = 1;

		public Research()
		{
		}

		/// <summary>
		/// Fields are read in a fixed order; the tier count comes before the tier records, each
		/// read from the same stream.
		/// </summary>
		public void UnPack(string s)
		{
			// The shared AppData is fetched lazily so DrawIcon, OneHourProcess and ResearchEnd can
			// use it later.
			if (BaseData.apdat_ == null)
			{
				BaseData.apdat_ = AppData.GetInstance();
			}
			StringArrayStream stringArrayStream = new StringArrayStream(s);
			this.id_ = stringArrayStream.GetInt();
			this.name_ = stringArrayStream.GetString();
			this.iconU_ = stringArrayStream.GetByte();
			this.iconV_ = stringArrayStream.GetByte();
			this.endBreak_ = stringArrayStream.GetByte();
			this.notLvup_ = stringArrayStream.GetByte();
			this.addCost_ = stringArrayStream.GetInt();
			this.info_ = new Research.ResearchInfo[stringArrayStream.GetInt()];
			for (int i = 0; i < this.info_.Length; i++)
			{
				this.info_[i] = new Research.ResearchInfo();
				this.info_[i].UnPack(stringArrayStream);
			}
		}

		public override void NewGame()
		{
			this.find_ = 1;
			this.end_ = 0;
			this.investPoint_ = 0;
			this.progressPoint_ = 0;
			this.totalAddCost_ = 0;
			this.new_ = 0;
		}

		public override void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, this.find_);
			StreamUtil.WriteInt(os, this.end_);
			StreamUtil.WriteInt(os, this.investPoint_);
			StreamUtil.WriteInt(os, this.progressPoint_);
			StreamUtil.WriteInt(os, this.totalAddCost_);
			StreamUtil.WriteByte(os, this.new_);
		}

		public override void Load(InputStream stream)
		{
			this.find_ = StreamUtil.ReadByte(stream);
			this.end_ = StreamUtil.ReadInt(stream);
			this.investPoint_ = StreamUtil.ReadInt(stream);
			this.progressPoint_ = StreamUtil.ReadInt(stream);
			this.totalAddCost_ = StreamUtil.ReadInt(stream);
			this.new_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// The found check comes first, so an unfound entry reports 1 even when all tiers are done.
		/// </summary>
		public int CheckStart()
		{
			if (this.find_ == 1)
			{
				return 1;
			}
			if (this.info_.Length <= this.end_)
			{
				return 4;
			}
			return 0;
		}

		public bool IsFind()
		{
			return this.find_ == 0;
		}

		public bool IsExeNow()
		{
			return 0 < this.investPoint_;
		}

		/// <summary>
		/// Percent of the current cost reached, computed in long so the multiply by 100 cannot
		/// overflow int, e.g. 45 of 150 gives 30.
		/// </summary>
		public int GetProgressRatio()
		{
			long cost = (long)this.GetCost();
			long num = (long)this.progressPoint_;
			return (int)(num * 100L / cost);
		}

		public int GetOneHourRatio()
		{
			return this.GetOneHourRatio(this.investPoint_);
		}

		/// <summary>
		/// Percent of the cost gained per hour, rounded up to 1 when a nonzero point count
		/// truncates to 0, e.g. 3 of 400 gives 1 rather than 0.
		/// </summary>
		public int GetOneHourRatio(int point)
		{
			long cost = (long)this.GetCost();
			long num = (long)point;
			int num2 = (int)(num * 100L / cost);
			return (num2 != 0 || num == 0L) ? num2 : 1;
		}

		public Research.ResearchInfo GetInfoData()
		{
			return this.info_[this.end_];
		}

		public void DrawIcon(Graphics g, int x, int y)
		{
			int[] sprite = BaseData.apdat_.resCom_.seb[67].GetSprite(0, 0);
			Image image = BaseData.apdat_.resCom_.img[sprite[1]];
			g.DrawImage(image, (float)x, (float)y, (int)this.iconU_ * sprite[4], (int)this.iconV_ * sprite[5], sprite[4], sprite[5]);
		}

		/// <summary>
		/// Returns false when idle or when every tier is done; otherwise the result is that of
		/// Push, and progressPoint_ may run past the cost.
		/// </summary>
		public bool OneHourProcess()
		{
			if (this.investPoint_ <= 0 || this.end_ >= this.info_.Length)
			{
				return false;
			}
			this.progressPoint_ += this.investPoint_;
			if (this.GetCost() <= this.progressPoint_)
			{
				return BaseData.apdat_.Push(form.SubForm.CreateResearchEnd(this));
			}
			return false;
		}

		public Research.ResearchInfo GetNowInfo()
		{
			return this.info_[this.end_];
		}

		public int GetCost()
		{
			return this.info_[this.end_].cost_ + this.totalAddCost_;
		}

		/// <summary>
		/// Each findScript_ row is [kind, index, ...]; kind 0 finds a survival entry, 1 adds chips,
		/// 2 adds consumables, 3 adds one equipment item.
		/// </summary>
		public void ResearchEnd()
		{
			string str = string.Empty;
			for (int i = 0; i < this.info_[this.end_].findScript_.Length; i++)
			{
				int[] array = this.info_[this.end_].findScript_[i];
				if (array[0] == 0)
				{
					BaseData.apdat_.survivalList_[array[1]].Find();
					// Search place 10 sets event flag 1 and runs event 32; place 14 appends its
					// effect value plus a tab to str, which is passed on to the tier event.
					if (BaseData.apdat_.survivalList_[array[1]].searchPlace_ == 10)
					{
						BaseData.apdat_.player_.EventFlagOn(1);
						BaseData.apdat_.eventList_[32].ExeEvent();
					}
					else if (BaseData.apdat_.survivalList_[array[1]].searchPlace_ == 14)
					{
						str = str + BaseData.apdat_.survivalList_[array[1]].GetSearchEffectValue() + "\t";
					}
				}
				if (array[0] == 1)
				{
					// Chip count defaults to 1 when the row has no third value, and values of zero
					// or less are also raised to 1.
					int num = 1;
					if (2 < array.Length)
					{
						num = array[2];
					}
					if (num <= 0)
					{
						num = 1;
					}
					// The find-chip form is pushed before Add, while find_ is still 1, i.e. on the
					// first acquisition.
					if (BaseData.apdat_.chipModel_[array[1]].find_ == 1)
					{
						BaseData.apdat_.Push(form.SubForm.CreateFindChip(BaseData.apdat_.chipModel_[array[1]].findEvMsg_, BaseData.apdat_.chipModel_[array[1]].id_));
					}
					BaseData.apdat_.chipModel_[array[1]].Add(num);
				}
				if (array[0] == 2)
				{
					BaseData.apdat_.consList_[array[1]].Add(array[2]);
				}
				if (array[0] == 3)
				{
					BaseData.apdat_.equipList_[array[1]].Add(1);
				}
			}
			// The tier event runs only when its index is valid for eventList_.
			if (AppData.CheckLength(BaseData.apdat_.eventList_, this.info_[this.end_].event_))
			{
				BaseData.apdat_.eventList_[this.info_[this.end_].event_].StartEvent(-99, 0, str);
			}
			this.progressPoint_ = 0;
			this.investPoint_ = 0;
			if (this.notLvup_ == 1)
			{
				this.end_++;
			}
			// The cost increase applies even when notLvup_ keeps end_ unchanged.
			this.totalAddCost_ += this.addCost_;
		}

		public class ResearchInfo
		{
			public const int GET_SURVIVAL = 0;

			public const int GET_BUILD = 1;

			public const int GET_ITEM = 2;

			public const int GET_EQUIP = 3;

			public int cost_;

			public int[][] findScript_;

			public int event_;

			public string explain_;

			public ResearchInfo()
			{
			}

			public void UnPack(StringArrayStream sa)
			{
				this.cost_ = sa.GetInt();
				this.findScript_ = sa.GetDoubleArray();
				this.event_ = sa.GetInt();
				// Tabs become newlines and then "<br>", so a stored tab is a line break in the
				// explanation markup.
				this.explain_ = sa.GetString().Replace('\t', '\n');
				this.explain_ = StringUtil.Replace(this.explain_, "\n", "<br>");
			}
		}
	}
}
