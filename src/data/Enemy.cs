/*
 * Represents a monster, both as a species record loaded by UnPack from packed master data and as
 * an individual made from that record by GetInitEnemy or GetGachaEnemy. Stats live in defParam_ as
 * pairs: each even slot is the value at the current level and the odd slot after it is the Lv99
 * target. AdjustParam rebuilds the even slots from originParam whenever the level changes.
 * Experience, equipment and skills look up the shared apdat_ tables (enemyList_, equipList_,
 * skillList_, skillGroup_) by id. A species saves only its discovery record through Save/Load,
 * while an individual saves everything through BoxSave/BoxLoad, and Draw assembles the sprite
 * parts of one Seb animation frame.
 */
using System;
using java.lang;
namespace data
{
	using java.util;
	using ext.util;
	using java.io;
	using kairo.unity.ui;
	using kairo.unity.util;
	using main;
	using Exception = System.Exception;
	using JInteger = java.lang.JInteger;
	using JSystem = java.lang.JSystem;
	/// <summary>
	/// An instance read by UnPack is the species template; GetInitEnemy and GetGachaEnemy on it
	/// return new individuals that copy its values and then drift through levels, equipment and
	/// skills.
	/// </summary>
	public class Enemy : BaseData
	{
		public Enemy()
		{
		}

		private const int DRAW_W = 80;

		/// <summary>
		/// Source y used in place of the row value 120 when a sprite part asks to be drawn
		/// mirrored.
		/// </summary>
		private const int DRAW_H = 60;

		public const int ATTRIBUTE_NONE = 0;

		public const int ATTRIBUTE_FLAME = 1;

		public const int ATTRIBUTE_WATER = 2;

		public const int ATTRIBUTE_WIND = 3;

		public const int ATTRIBUTE_STONE = 4;

		public const int ATTRIBUTE_THUNDER = 5;

		/// <summary>
		/// When true, Draw doubles every body part and its shadow through DrawScaledImage instead
		/// of drawing at 1:1.
		/// </summary>
		public static bool scaleDraw_ = false;

		/// <summary>
		/// Indexed by the ATTRIBUTE_* values 0..5; DrawFeature prints the entry for attribute_.
		/// </summary>
		public static string[] attributeStrList_ = new string[] {"無", "火", "水", "風", "土", "雷"};

		public sbyte firstFriend_;

		public int imgID_;

		public int size_;

		public int attribute_;

		public int captureRatio_;

		public int exp_;

		/// <summary>
		/// Base wise value, kept outside defParam_ and addressed through PARAM_WISE.
		/// </summary>
		private int defWise_;

		public const int RACIAL_WISE_ADD = 2;

		/// <summary>
		/// Negative so it can never index defParam_; GetParam, SetAddParam, AddParam and
		/// GetAddParam branch on it to use defWise_ and addWise_ instead.
		/// </summary>
		public const int PARAM_WISE = -1;

		/// <summary>
		/// Even constants name the value at the current level and the odd constant after each names
		/// its Lv99 target; GetInitEnemy and AdjustParam write only the even slot of each pair.
		/// </summary>
		public const int PARAM_HP_MAX = 0;

		public const int PARAM_HP_LIMIT = 1;

		public const int PARAM_MP_MAX = 2;

		public const int PARAM_MP_LIMIT = 3;

		public const int PARAM_ATK_MAX = 4;

		public const int PARAM_ATK_LIMIT = 5;

		public const int PARAM_DEF_MAX = 6;

		public const int PARAM_DEF_LIMIT = 7;

		public const int PARAM_SPD_MAX = 8;

		public const int PARAM_SPD_LIMIT = 9;

		public const int PARAM_WORK_MAX = 10;

		public const int PARAM_WORK_LIMIT = 11;

		public const int PARAM_WORK_HP_MAX = 12;

		public const int PARAM_WORK_HP_LIMIT = 13;

		public static int PARAM_END = 14;

		/// <summary>
		/// For a species this is the raw packed data; for an individual it is a copy that
		/// GetGachaEnemy may scale and AdjustParam rewrites at each level.
		/// </summary>
		private int[] defParam_;

		public int[][] casket_;

		public int skillType_;

		public sbyte AIType_;

		public int[] auraDef_;

		public int Lv_;

		public int personality_;

		public const int RACIAL_MAX_LV = 5;

		/// <summary>
		/// Racial level from GetRacialLv (0..4). It sets the growth bonus in AdjustParam and
		/// chooses which skill list LearnSkill reads.
		/// </summary>
		public int racialLv_;

		private int addWise_;

		/// <summary>
		/// Per-stat bonuses added on top of defParam_ in GetParam; SetAddParam and AddParam never
		/// let an entry drop below 0.
		/// </summary>
		private int[] addParam_;

		/// <summary>
		/// Current HP and MP in battle; GetInitEnemy and AdjustParam refill them to the HP and MP
		/// slots, and IsDead checks HP at or below 0.
		/// </summary>
		public int battleHP_;

		public int battleMP_;

		public int battleAura_;

		public int lastFindRacialLv_;

		/// <summary>
		/// Unmodified copy of the species defParam_ taken in GetInitEnemy. AdjustParam reads each
		/// even entry as the base, so repeated level-ups start from the same number and do not
		/// compound.
		/// </summary>
		private int[] originParam;

		public const int EQUIP_MAX = 5;

		public const int LV_MAX = 99;

		/// <summary>
		/// Current animation index and frame; SetSeb and Frame advance them, and the short Draw
		/// overloads use them.
		/// </summary>
		public int workSeb_;

		public int workFrame_;

		/// <summary>
		/// Flash countdown in Draw calls: SetFlash sets it to 2 and each Draw lowers it by one,
		/// stopping at 0.
		/// </summary>
		public int workFlash_;

		/// <summary>
		/// Experience scaled by 100. AddExp replaces exp_ with workExp_/100 whenever the two
		/// differ, so callers set this value before they call AddExp, as ItemLvUp and DojoLvup do.
		/// </summary>
		public int workExp_;

		public int battleGetExp_;

		public sbyte battleAI_;

		/// <summary>
		/// Level range of the species growth bonus, read from the enemyList_ entry in AdjustParam
		/// and IsGrowUp.
		/// </summary>
		public int growStart_;

		public int growEnd_;

		public const int NAME_HP = 0;

		public const int NAME_MP = 1;

		public const int NAME_ATK = 2;

		public const int NAME_DEF = 3;

		public const int NAME_SPD = 4;

		public const int NAME_WISE = 5;

		public const int NAME_WORK = 6;

		public const int NAME_LV = 7;

		public const int SIZE_S = 0;

		public const int SIZE_M = 1;

		public const int SIZE_L = 2;

		public const int EQUIP_ERR_NO = 0;

		public const int EQUIP_ERR_NULL = 1;

		public const int EQUIP_ERR_WEPON_OVER = 2;

		public const int EQUIP_ERR_SLOT_OVER = 3;

		/// <summary>
		/// Positions inside each skill_ entry, which is an int pair of skill id and the id of the
		/// equipment that gave it, or -1 for a learned skill.
		/// </summary>
		public const int SKILL_ID = 0;

		public const int SKILL_EQUIP = 1;

		/// <summary>
		/// Row indices into paramRankList_ for GetParamRank.
		/// </summary>
		public const int PARAM_RANK_EXP = 0;

		public const int PARAM_RANK_HP = 1;

		public const int PARAM_RANK_MP = 2;

		public const int PARAM_RANK_ATK = 3;

		public const int PARAM_RANK_DEF = 4;

		public const int PARAM_RANK_SPD = 5;

		public const int PARAM_RANK_WORK = 6;

		public static readonly string[] combiAttributeList_ = new string[] {"なし", "良い", "悪い", "無属性ダメージ", "無属性攻撃"};

		/// <summary>
		/// Each row holds four rising thresholds. GetParamRank returns i+1 for the first threshold
		/// the value is below, and 5 if it passes them all. For example, an HP target of 700 is
		/// below only 820 and 1160, so it gets rank 3.
		/// </summary>
		private static readonly int[][] paramRankList_ = new int[][]
		                                                 {
			                                                 new int[]
				                                                 {8, 15, 20, 30}, new int[]
				                                                                  {350, 620, 820, 1160}, 
			                                                 new int[]
				                                                 {50, 90, 120, 170}, new int[]
				                                                                     {90, 160, 210, 300}, 
			                                                 new int[]
				                                                 {30, 50, 70, 100}, new int[]
				                                                                    {60, 110, 140, 200}, 
			                                                 new int[]
				                                                 {50, 90, 120, 170}
		                                                 };

		public string name_ = string.Empty;

		public string explain_ = string.Empty;

		public string criticalWord_ = string.Empty;

		public string deadWord_ = string.Empty;

		public int boxID_ = -1;

		public sbyte work_ = 1;

		/// <summary>
		/// -1 means the monster is in no party; IsMainForce treats ids 0 to 2 as the main party.
		/// </summary>
		private sbyte forceID_ = -1;

		public int equipMax_ = 1;

		/// <summary>
		/// Equipment ids stored as JInteger, each an index into apdat_.equipList_.
		/// </summary>
		private Vector equip_ = new Vector();

		/// <summary>
		/// Entries are int[2] arrays indexed by SKILL_ID and SKILL_EQUIP.
		/// </summary>
		private Vector skill_ = new Vector();

		public int captureIsland_ = -1;

		public int captureArea_ = -1;

		public int lastFindIsland_ = -1;

		public int lastFindArea_ = -1;

		public int lastFindLv_ = 1;

		/// <summary>
		/// IsFind treats 0 in otherFind_ or isCapture_ as proof that the species has been met.
		/// </summary>
		public sbyte otherFind_ = 1;

		public sbyte isCapture_ = 1;

		/// <summary>
		/// -1 means not downed; IsDown tests exactly this value.
		/// </summary>
		public short downMaxLv_ = -1;

		public sbyte friend_ = 1;

		/// <summary>
		/// Static cache shared by every Enemy, built on the first Draw. It holds one copy of the
		/// first sprite of each frame of seb[0], and shadows use entry size_+1.
		/// </summary>
		private static int[][] shadowSp_ = null;

		/// <summary>
		/// Indexed by attribute_ in GetHitEffectSkl.
		/// </summary>
		private int[] HIT_DEF_EFFECT = new int[] {1, 2, 3, 4, 5, 6};

		public const int PERSONALITY_TYPE_NONE = 0;

		public const int PERSONALITY_TYPE_SPEEDY = 1;

		public const int PERSONALITY_TYPE_WORK = 2;

		public const int PERSONALITY_TYPE_DEFENCE = 3;

		public const int PERSONALITY_TYPE_WISE = 4;

		public const int PERSONALITY_TYPE_ATTACK = 5;

		public const int PERSONALITY_TYPE_EXP = 6;

		public const int PERSONALITY_ADD_HP = 0;

		public const int PERSONALITY_ADD_MP = 1;

		public const int PERSONALITY_ADD_ATK = 2;

		public const int PERSONALITY_ADD_DEF = 3;

		public const int PERSONALITY_ADD_SPD = 4;

		public const int PERSONALITY_ADD_WORK = 5;

		public const int PERSONALITY_ADD_WISE = 6;

		public const int PERSONALITY_ADD_EXP = 7;

		public const int PERSONALITY_ADD_AURA = 8;

		/// <summary>
		/// Indexed by personality_, whose values 0..6 follow the PERSONALITY_TYPE_* constants.
		/// </summary>
		public static string[] personalityStr = new string[] {"へいぼん", "てきぱき", "働き者", "がんこ", "かしこい", "怒りんぼ", "すなお"};

		/// <summary>
		/// Text colour for each attribute, indexed by attribute_ in DrawFeature.
		/// </summary>
		private int[] colorTable_ = new int[]
		                            {
			                            Graphics.GetColorOfRGB(134, 92, 72), Graphics.GetColorOfRGB(255, 30, 30), Graphics.GetColorOfRGB(30, 20, 255), 
			                            Graphics.GetColorOfRGB(30, 255, 30), Graphics.GetColorOfRGB(128, 64, 0), Graphics.GetColorOfRGB(224, 224, 0)
		                            };

		public static string GetParamName(int type) { return GetParamName(type, false); }
		/// <summary>
		/// Maps a NAME_* id to a label. The short flag changes only the attack, defence, speed and
		/// work labels, and an unknown id gives an empty string.
		/// </summary>
		public static string GetParamName(int type, bool _short)
		{
			// LV
			if (type == NAME_LV)
			{
				return "LV";

				// HP
			}
			else if (type == NAME_HP)
			{
				return "HP";

				// MP
			}
			else if (type == NAME_MP)
			{
				return "MP";

				// 攻撃
			}
			else if (type == NAME_ATK)
			{
				return _short ? "攻撃" : "攻撃力";

				// 防御
			}
			else if (type == NAME_DEF)
			{
				return _short ? "防御" : "防御力";

				// 素早さ
			}
			else if (type == NAME_SPD)
			{
				return _short ? "早さ" : "素早さ";
			}

			// 賢さ
			else if (type == NAME_WISE)
			{
				return "賢さ";

				// 労働
			}
			else if (type == NAME_WORK)
			{
				return _short ? "労働" : "労働力";
			}

			return string.Empty;
		}

		/// <summary>
		/// One-character labels for the same NAME_* ids; an unknown id gives an empty string.
		/// </summary>
		public static string GetParamVeryShortName(int type)
		{
			// LV
			if (type == NAME_LV)
			{
				return "LV";

				// HP
			}
			else if (type == NAME_HP)
			{
				return "HP";

				// MP
			}
			else if (type == NAME_MP)
			{
				return "MP";

				// 攻撃
			}
			else if (type == NAME_ATK)
			{
				return "攻";

				// 防御
			}
			else if (type == NAME_DEF)
			{
				return "防";

				// 素早さ
			}
			else if (type == NAME_SPD)
			{
				return "早";
			}

			// 賢さ
			else if (type == NAME_WISE)
			{
				return "賢";

				// 労働
			}
			else if (type == NAME_WORK)
			{
				return "労";
			}

			return string.Empty;
		}

		/// <summary>
		/// Reads fields in a fixed order that must match the packed data. It also sets the shared
		/// apdat_ on first use, because parameter lookups and drawing read it later.
		/// </summary>
		public static Enemy UnPack(string s)
		{
			if (apdat_ == null)
			{
				apdat_ = AppData.GetInstance();
			}

			Enemy e = new Enemy();

			ext.util.StringArrayStream sas = new ext.util.StringArrayStream(s);

			e.id_ = sas.GetInt();
			e.name_ = sas.GetString();
			e.firstFriend_ = (sbyte) sas.GetByte();
			e.imgID_ = sas.GetInt();
			e.size_ = sas.GetInt();
			e.attribute_ = sas.GetInt();
			e.captureRatio_ = sas.GetInt();
			e.exp_ = sas.GetInt();
			e.defWise_ = sas.GetInt();
			e.defParam_ = sas.GetIntArray();
			e.explain_ = sas.GetString();
			e.criticalWord_ = sas.GetString();
			e.deadWord_ = sas.GetString();
			e.casket_ = sas.GetDoubleArray();
			e.skillType_ = sas.GetInt();
			e.AIType_ = (sbyte) sas.GetByte();
			e.auraDef_ = sas.GetIntArray();
			e.growStart_ = sas.GetInt();
			e.growEnd_ = sas.GetInt();

			return e;
		}

		/*
		*	初回データ作成
		*/
		
		public override void NewGame()
		{
			// Resets only the species discovery record, the same seven fields that Save and Load
			// move.
			lastFindIsland_ = -1;
			lastFindArea_ = -1;
			lastFindLv_ = 1;
			lastFindRacialLv_ = 0;

			otherFind_ = 1;
			isCapture_ = 1;
			downMaxLv_ = -1;
		}

		/// <summary>
		/// Write order must match Load field for field.
		/// </summary>
		public override void Save(OutputStream os)
		{
			StreamUtil.WriteInt(os, lastFindIsland_);
			StreamUtil.WriteInt(os, lastFindArea_);
			StreamUtil.WriteInt(os, lastFindLv_);
			StreamUtil.WriteInt(os, lastFindRacialLv_);
			StreamUtil.WriteByte(os, otherFind_);
			StreamUtil.WriteByte(os, isCapture_);
			StreamUtil.WriteShort(os, downMaxLv_);
		}

		public override void Load(InputStream @in)
		{
			lastFindIsland_ = StreamUtil.ReadInt(@in);
			lastFindArea_ = StreamUtil.ReadInt(@in);
			lastFindLv_ = StreamUtil.ReadInt(@in);
			lastFindRacialLv_ = StreamUtil.ReadInt(@in);
			otherFind_ = StreamUtil.ReadByte(@in);
			isCapture_ = StreamUtil.ReadByte(@in);
			downMaxLv_ = StreamUtil.ReadShort(@in);
		}

		/// <summary>
		/// Builds a new individual at level lv from this species. A level at or above 99 is stored
		/// as 99 with the Lv99 experience total.
		/// </summary>
		public Enemy GetInitEnemy(int lv)
		{
			Enemy e = new Enemy();

			e.Lv_ = lv;
			e.id_ = id_;
			e.name_ = name_;
			if (LV_MAX <= e.Lv_)
			{
				e.exp_ = GetLvExp(LV_MAX);
				e.Lv_ = LV_MAX;
			}
			else
			{
				e.exp_ = GetLvExp(lv);
			}

			e.imgID_ = imgID_;
			e.size_ = size_;
			e.attribute_ = attribute_;
			e.defWise_ = defWise_;
			e.skillType_ = skillType_;
			e.AIType_ = AIType_;

			// The two arrays are separate copies, so changes to the individual leave this species
			// array and its base copy untouched.
			e.defParam_ = new int[defParam_.Length];
			e.originParam = new int[defParam_.Length];

			for (int i = 0; i < e.defParam_.Length; i++)
			{
				// 基本情報をコピー
				e.defParam_[i] = defParam_[i];

				// 項目を補正前と補正を移す
				e.originParam[i] = defParam_[i];

				// Lv99の時の補正をかける
				if (i % 2 == 1)
				{
					// Linear interpolation from base to target: with base 10, target 109 and lv
					// 50, addVal is 99*50/99 = 50, so the current value becomes 60.
					int minI = i - 1;
					int maxI = i;

					int minVal = e.originParam[minI];
					int maxVal = e.defParam_[maxI];

					int addVal = ((maxVal - minVal) * lv) / LV_MAX;
					int val = minVal + addVal;

					// 初期値代入
					e.defParam_[minI] = val;
				}
			}

			// A new individual starts with full HP and MP.
			e.battleHP_ = e.defParam_[PARAM_HP_MAX];
			e.battleMP_ = e.defParam_[PARAM_MP_MAX];

			e.boxID_ = -1;
			e.work_ = 1;
			e.forceID_ = -1;

			e.equipMax_ = 1;
			e.equip_ = new Vector();

			// All bonuses start at 0.
			e.addParam_ = new int[defParam_.Length];

			e.skill_ = new Vector();

			// 個性
			e.personality_ = -1;
			// Each row pairs a weight with a personality, in the order of the PERSONALITY_TYPE_*
			// constants, so the row index is stored as the type.
			int[][] r = new int[][]
			            {
				            new int[] {60, PERSONALITY_TYPE_NONE}, new int[] {40, PERSONALITY_TYPE_SPEEDY}, new int[] {40, PERSONALITY_TYPE_WORK}, 
				            new int[] {40, PERSONALITY_TYPE_DEFENCE}, new int[] {40, PERSONALITY_TYPE_WISE}, new int[] {40, PERSONALITY_TYPE_ATTACK}, 
				            new int[] {40, PERSONALITY_TYPE_EXP}
			            };

			// Each pass tries the rows in order and takes the first one whose random draw is at or
			// below its weight, so earlier rows are favoured. After 100 passes without a hit the
			// personality falls back to NONE.
			for (int loop = 0; loop < 100 && e.personality_ == -1; loop++)
			{
				for (int i = 0; i < r.Length; i++)
				{
					if (AppData.GetRandInt(101) <= r[i][0])
					{
						e.personality_ = i;
						break;
					}
				}
			}

			if (e.personality_ == -1)
			{
				e.personality_ = PERSONALITY_TYPE_NONE;
			}

			e.captureIsland_ = -1;
			e.captureArea_ = -1;

			return e;
		}

		public int GetSizeHeight(bool scale)
		{
			return GetSizeHeight(size_, scale);
		}

		public static int GetSizeHeight() { return GetSizeHeight(SIZE_S, false); }
		/// <summary>
		/// Sprite heights are 20, 32 and 54 for S, M and L, doubled when scale is set; any other
		/// size gives 0.
		/// </summary>
		public static int GetSizeHeight(int size, bool scale)
		{
			int height = 0;

			if (size == SIZE_S)
			{
				height = 20;
			}

			if (size == SIZE_M)
			{
				height = 32;
			}

			if (size == SIZE_L)
			{
				height = 54;
			}

			return scale ? height*2 : height;
		}

		/*
		*  敵
		*/

		public void RemoveForce()
		{
			forceID_ = -1;
		}

		public void SetForceID(int num)
		{
			forceID_ = (sbyte) num;
		}

		public int GetForceID()
		{
			return forceID_;
		}

		public bool IsDown()
		{
			return !(downMaxLv_ == -1);
		}

		public bool IsForce()
		{
			return !(forceID_ == -1);
		}

		public bool IsDead()
		{
			// Dead means HP at or below zero.
			return battleHP_ <= 0;
		}

		/// <summary>
		/// True only for party ids 0, 1 and 2.
		/// </summary>
		public bool IsMainForce()
		{
			return forceID_ != -1 && forceID_ < 3;
		}

		/// <summary>
		/// Sorts in place a Vector of game.Fighter by the force id of each model_, lowest first, so
		/// -1 entries come first. For each i it compares against every later element from the end
		/// and swaps when i holds the larger id.
		/// </summary>
		public static void ForceIDSort(Vector v)
		{
			for (int i = 0; i < v.Size() - 1; i++)
			{
				for (int j = v.Size() - 1; j > i; j--)
				{
					game.Fighter f = (game.Fighter) v.ElementAt(i);
					game.Fighter f2 = (game.Fighter) v.ElementAt(j);
					if (f.model_.GetForceID() > f2.model_.GetForceID())
					{
						v.SetElementAt(f2, i);
						v.SetElementAt(f, j);
					}
				}
			}
		}

		/// <summary>
		/// Starts a flash only when none is running, so repeated calls do not extend it.
		/// </summary>
		public void SetFlash(bool flash)
		{
			if (flash && workFlash_ <= 0)
			{
				workFlash_ = 2;
			}
		}

		/// <summary>
		/// Draws with opt set, which keeps only parts whose image id is 300 or more and skips the
		/// body, effects and shadow.
		/// </summary>
		public void DrawOpt(Graphics g, int x, int y, int height, int seb, int frame)
		{
			Draw(g, x, y, height, seb, frame, 0 < workFlash_, true, false, true);
		}

		public void Draw(Graphics g, int x, int y) { Draw(g, x, y, 0); }
		/// <summary>
		/// Uses the stored animation and frame and turns flash on while workFlash_ is still
		/// counting down.
		/// </summary>
		public void Draw(Graphics g, int x, int y, int height)
		{
			Draw(g, x, y, height, workSeb_, workFrame_, 0 < workFlash_, true, false, false);
		}

		public void Draw(Graphics g, int x, int y, int height, int seb, int frame)
		{
			Draw(g, x, y, height, seb, frame, 0 < workFlash_, true, false, false);
		}

		public void Draw(Graphics g, int x, int y, int height, int seb, int frame, bool shadow, bool battle)
		{
			Draw(g, x, y, height, seb, frame, 0 < workFlash_, shadow, battle, false);
		}

		public void Draw(Graphics g, int x, int y, int height, int seb, int frame, bool flash, bool shadow,
		                         bool battle)
		{
			Draw(g, x, y, height, seb, frame, flash, shadow, battle, false);
		}

		public void Draw(Graphics g, int x, int y, int height, int seb, int frame, bool flash, bool shadow,
		                         bool battle, bool opt)
		{
			// An explicit flash and a pending countdown both light the sprite, and every call uses
			// up one step of the countdown.
			flash = flash || 0 < workFlash_;

			workFlash_--;
			if (workFlash_ < 0)
			{
				workFlash_ = 0;
			}

			// Built once, from animation 0 and the first sprite of each of its frames.
			if (shadowSp_ == null)
			{
				// SEBの数だけ用意する
				Seb seb_ = apdat_.resEnemy_.seb[0];
				shadowSp_ = new int[seb_.GetMaxFrame()][];
				for (int i = 0; i < shadowSp_.Length; i++)
				{
					int[] newSp = seb_.GetSprite(i, 0);
					shadowSp_[i] = new int[newSp.Length];
					JSystem.Arraycopy(newSp, 0, shadowSp_[i], 0, newSp.Length);
				}
			}

			bool reverse = false;
			try
			{
				// Each part is an int array: [1] is the image id or a negative effect code,
				// [2],[3],[4],[5] are passed as the source rectangle, [6],[7] are offsets added to
				// x and y, and [8] non-zero requests a mirror. Any exception stops drawing
				// silently, and finally restores flip mode.
				int[][] sp = apdat_.resEnemy_.seb[seb].GetSprites(frame);
				Image[] argb = apdat_.resEnemy_.img;
				for (int i = 0; i < sp.Length; i++)
				{
					int[] parts = sp[i];
					reverse = false;

					// 画像エフェクト
					if (parts[1] < 0)
					{
						// Negative ids are effects. Only animation 37 draws one, code -99, taken
						// from common sprite 44, and every other negative part is skipped.
						if (seb == 37)
						{
							if (opt)
							{
								continue;
							}

							// 投網
							if (parts[1] == -99)
							{
								int ox = 0, oy = 0;
								// Size M shifts the net left 4 and up 8, and size L shifts it left
								// 12 and up 16.
								if (size_ == 1)
								{
									ox = -4;
									oy = -8;
								}
								if (size_ == 2)
								{
									ox = -12;
									oy = -16;
								}

								Image img = apdat_.resCom_.img[apdat_.resCom_.seb[44].GetSprite(0, 0)[1]];
								int py = parts[3];
								// A row of 120 or more means draw mirrored: exactly 120 reads from
								// row DRAW_H (60), and larger values read from row 0. Otherwise
								// parts[8] decides.
								if (120 <= py)
								{
									reverse = true;
									if (py == 120)
									{
										py = DRAW_H;
									}
									else
									{
										py = 0;
									}
								}
								else if (parts[8] != 0)
								{
									reverse = true;
								}
								if (reverse)
								{
									g.SetFlipMode(1);
								}
								g.DrawImage(img, (x + parts[6] + ox), (y + parts[7] + oy), parts[2], py, parts[4], parts[5]);
								if (reverse)
								{
									g.SetFlipMode(0);
								}
							}
						}

						continue;
					}

					// 横長フレーム
					if (300 <= parts[1])
					{
						int ox = 0, oy = 0;
						if (size_ == 1)
						{
							ox = -4;
							oy = -8;
						}
						if (size_ == 2)
						{
							ox = -12;
							oy = -28;
						}

						g.DrawImage(argb[parts[1]], (x + parts[6] + ox), (y + parts[7] + height + 1 + oy), parts[2], parts[3],
						            parts[4], parts[5]);
					}
					else
					{
						if (opt)
						{
							continue;
						}

						if (scaleDraw_)
						{
							// 影
							if (shadow)
							{
								// Shadow uses cached entry size_+1, so S, M and L read entries 1,
								// 2 and 3.
								int[] shadowParts = shadowSp_[size_ + 1];

								// Doubled horizontal position of the part; subtracting the full
								// shadow width then centres the doubled shadow on it.
								int xx = (parts[6] + 40)*2;
								int add = 0;

								g.DrawScaledImage(apdat_.resEnemy_.img[shadowParts[1]], (x + xx - shadowParts[4]), (y + add),
								                  shadowParts[4]*2, shadowParts[5]*2, shadowParts[2], shadowParts[3], shadowParts[4], shadowParts[5]);
							}

							// フラッシュ
							if (flash)
							{
								g.SetRenderMode(1, 255, 255);
							}

							int py = parts[3];
							if (120 <= py)
							{
								reverse = true;
								if (py == 120)
								{
									py = DRAW_H;
								}
								else
								{
									py = 0;
								}
							}
							else if (parts[8] != 0)
							{
								reverse = true;
							}
							if (reverse)
							{
								g.SetFlipMode(1);
								// When scaled and mirrored, x is shifted by the part width, and
								// that shift is undone after this part is drawn.
								x += parts[4];
							}
							// Body parts always come from image imgID_; parts[1] only chooses
							// between effect, wide and body handling.
							g.DrawScaledImage(argb[imgID_], (x + (parts[6]*2)), (y + (parts[7]*2) + height + 2), (parts[4]*2),
							                  (parts[5]*2), parts[2], py, parts[4], parts[5]);
							if (reverse)
							{
								g.SetFlipMode(0);
								x -= parts[4];
							}

							if (flash)
							{
								// フラッシュ終了
								g.SetRenderMode();
							}
						}
						else
						{
							// 影
							if (shadow)
							{
								int[] shadowParts = shadowSp_[size_ + 1];

								int xx = parts[6] + 40;
								// In battle the shadow sits DRAW_H below the part offset;
								// elsewhere it sits at y.
								int yy = battle ? parts[7] + DRAW_H : 0;

								// The unscaled shadow is centred by subtracting half its width.
								g.DrawImage(apdat_.resEnemy_.img[shadowParts[1]], (x + xx - shadowParts[4]/2), (y + yy), shadowParts[2],
								            shadowParts[3], shadowParts[4], shadowParts[5]);
							}

							// フラッシュ
							if (flash)
							{
								g.SetRenderMode(1, 255, 255);
							}

							int py = parts[3];
							if (120 <= py)
							{
								reverse = true;
								if (py == 120)
								{
									py = DRAW_H;
								}
								else
								{
									py = 0;
								}
							}
							else if (parts[8] != 0)
							{
								reverse = true;
							}
							if (reverse)
							{
								g.SetFlipMode(1);
							}
							g.DrawImage(argb[imgID_], (x + parts[6]), (y + parts[7] + height + 1), parts[2], py, parts[4], parts[5]);
							if (reverse)
							{
								g.SetFlipMode(0);
							}

							if (flash)
							{
								// フラッシュ終了
								g.SetRenderMode();
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// Restores normal drawing when an exception skipped the per-part flip reset.
				if (reverse)
				{
					g.SetFlipMode(0);
				}
			}
		}

		/// <summary>
		/// Write order must match BoxLoad. Equipment and skills are written as a count followed by
		/// their entries.
		/// </summary>
		public void BoxSave(OutputStream os)
		{
			StreamUtil.WriteInt(os, id_);
			StreamUtil.WriteString(os, name_);

			StreamUtil.WriteInt(os, imgID_);
			StreamUtil.WriteInt(os, size_);
			StreamUtil.WriteInt(os, attribute_);
			StreamUtil.WriteInt(os, defWise_);
			ext.util.Lib.WriteIntArray(os, defParam_);

			StreamUtil.WriteInt(os, battleHP_);
			StreamUtil.WriteInt(os, battleMP_);
			StreamUtil.WriteInt(os, battleAura_);

			StreamUtil.WriteInt(os, boxID_);
			StreamUtil.WriteByte(os, work_);
			StreamUtil.WriteByte(os, forceID_);

			StreamUtil.WriteInt(os, Lv_);
			StreamUtil.WriteInt(os, exp_);
			StreamUtil.WriteInt(os, racialLv_);

			StreamUtil.WriteInt(os, equipMax_);
			StreamUtil.WriteInt(os, equip_.Size());
			for (int i = 0; i < equip_.Size(); i++)
			{
				JInteger n = (JInteger) equip_.ElementAt(i);
				StreamUtil.WriteInt(os, n.IntValue());
			}

			ext.util.Lib.WriteIntArray(os, addParam_);
			StreamUtil.WriteInt(os, personality_);

			StreamUtil.WriteInt(os, skill_.Size());
			for (int i = 0; i < skill_.Size(); i++)
			{
				int[] a = (int[]) skill_.ElementAt(i);
				ext.util.Lib.WriteIntArray(os, a);
			}

			StreamUtil.WriteInt(os, captureIsland_);
			StreamUtil.WriteInt(os, captureArea_);

			ext.util.Lib.WriteIntArray(os, originParam);
			StreamUtil.WriteInt(os, addWise_);
			StreamUtil.WriteInt(os, battleGetExp_);
			StreamUtil.WriteByte(os, battleAI_);
		}

		/// <summary>
		/// Rebuilds equip_ and skill_ as new Vectors from counts in the stream, so anything they
		/// held before is dropped.
		/// </summary>
		public void BoxLoad(InputStream @in)
		{
			id_ = StreamUtil.ReadInt(@in);
			name_ = StreamUtil.ReadString(@in);

			imgID_ = StreamUtil.ReadInt(@in);
			size_ = StreamUtil.ReadInt(@in);
			attribute_ = StreamUtil.ReadInt(@in);
			defWise_ = StreamUtil.ReadInt(@in);
			defParam_ = ext.util.Lib.ReadIntArray(@in);

			battleHP_ = StreamUtil.ReadInt(@in);
			battleMP_ = StreamUtil.ReadInt(@in);
			battleAura_ = StreamUtil.ReadInt(@in);

			boxID_ = StreamUtil.ReadInt(@in);
			work_ = StreamUtil.ReadByte(@in);
			forceID_ = StreamUtil.ReadByte(@in);

			Lv_ = StreamUtil.ReadInt(@in);
			exp_ = StreamUtil.ReadInt(@in);
			racialLv_ = StreamUtil.ReadInt(@in);

			equipMax_ = StreamUtil.ReadInt(@in);
			int too = StreamUtil.ReadInt(@in);
			equip_ = new Vector();
			for (int i = 0; i < too; i++)
			{
				int n = StreamUtil.ReadInt(@in);
				equip_.AddElement(new JInteger(n));
			}

			addParam_ = ext.util.Lib.ReadIntArray(@in);
			personality_ = StreamUtil.ReadInt(@in);

			too = StreamUtil.ReadInt(@in);
			skill_ = new Vector();
			for (int i = 0; i < too; i++)
			{
				int[] id = ext.util.Lib.ReadIntArray(@in);
				skill_.AddElement(id);
			}

			captureIsland_ = StreamUtil.ReadInt(@in);
			captureArea_ = StreamUtil.ReadInt(@in);

			originParam = ext.util.Lib.ReadIntArray(@in);
			addWise_ = StreamUtil.ReadInt(@in);
			battleGetExp_ = StreamUtil.ReadInt(@in);
			battleAI_ = StreamUtil.ReadByte(@in);
		}

		/// <summary>
		/// Frame restarts only when the animation actually changes, so repeated calls with the same
		/// id keep the animation running.
		/// </summary>
		public void SetSeb(int seb)
		{
			if (workSeb_ != seb)
			{
				workFrame_ = 0;
			}
			workSeb_ = seb;
		}

		public void Frame()
		{
			int max = apdat_.resEnemy_.seb[workSeb_].GetMaxFrame();
			// Wraps to 0 after the last frame; with 4 frames, frame 3 goes to 0.
			workFrame_ = (workFrame_ + 1)%max;
		}

		public void Reset()
		{
			workFrame_ = 0;
		}

		/// <summary>
		/// Compares against GetParam with equipment included, so gear that raises HP or MP can make
		/// the monster not full.
		/// </summary>
		public bool IsLifeMax()
		{
			if (battleHP_ < GetParam(PARAM_HP_MAX))
			{
				return false;
			}
			if (battleMP_ < GetParam(PARAM_MP_MAX))
			{
				return false;
			}
			return true;
		}

		public int GetParam(int type)
		{
			return GetParam(type, true);
		}

		/// <summary>
		/// Returns the base plus bonus, and adds equipment bonuses only when equip is set.
		/// Equipment adds only to the current-value stats and wise, so Lv99 targets get nothing.
		/// </summary>
		public int GetParam(int type, bool equip)
		{
			int param = 0;

			// 賢さ
			if (type != PARAM_WISE)
			{
				param = defParam_[type] + addParam_[type];
			}
			else
			{
				// 賢さ　
				param = defWise_ + addWise_;
				// 性格補正
				int r = GetPersonalityRatio(PERSONALITY_ADD_WISE);
				// Personality 4 gives a flat 10. For example, wise 5 plus bonus 3 becomes 18, then
				// capped at 99 before equipment is added.
				if (0 < r)
				{
					param += r;
				}

				// 限界値を超えていた場合は
				if (LV_MAX < param)
				{
					param = LV_MAX;
				}
			}

			if (equip)
			{
				for (int i = 0; i < equip_.Size(); i++)
				{
					int id = ((JInteger) equip_.ElementAt(i)).IntValue();
					Equip eq = apdat_.equipList_[id];

					if (type == PARAM_HP_MAX)
					{
						param += eq.GetParam(PERSONALITY_ADD_HP);
					}
					if (type == PARAM_MP_MAX)
					{
						param += eq.GetParam(PERSONALITY_ADD_MP);
					}
					if (type == PARAM_ATK_MAX)
					{
						param += eq.GetParam(PERSONALITY_ADD_ATK);
					}
					if (type == PARAM_DEF_MAX)
					{
						param += eq.GetParam(PERSONALITY_ADD_DEF);
					}
					if (type == PARAM_SPD_MAX)
					{
						param += eq.GetParam(PERSONALITY_ADD_SPD);
					}
					if (type == PARAM_WORK_MAX)
					{
						param += eq.GetParam(PERSONALITY_ADD_WORK);
					}
					if (type == PARAM_WISE)
					{
						param += eq.GetParam(PERSONALITY_ADD_WISE);
					}
				}
			}

			return param;
		}

		/// <summary>
		/// Returns the live array, not a copy; GetGachaEnemy scales it in place.
		/// </summary>
		public int[] GetParamPlane()
		{
			return defParam_;
		}

		/// <summary>
		/// Replaces the bonus outright, where AddParam adds to it.
		/// </summary>
		public void SetAddParam(int type, int val)
		{
			if (type == PARAM_WISE)
			{
				addWise_ = val;
				// Added values never go below 0.
				if (addWise_ < 0)
				{
					addWise_ = 0;
				}
				return;
			}

			addParam_[type] = val;
			if (addParam_[type] < 0)
			{
				addParam_[type] = 0;
			}
		}

		public int GetAddParam(int type)
		{
			if (type == PARAM_WISE)
			{
				return addWise_;
			}
			return addParam_[type];
		}

		public void AddParam(int type, int val)
		{
			if (type == PARAM_WISE)
			{
				addWise_ += val;
				if (addWise_ < 0)
				{
					addWise_ = 0;
				}
				return;
			}

			addParam_[type] += val;
			if (addParam_[type] < 0)
			{
				addParam_[type] = 0;
			}
		}

		/// <summary>
		/// Picks a racial level 0..4 from a weight table chosen by area level.
		/// </summary>
		public static int GetRacialLv(int areaLv)
		{
			int[][] backBone =
				new int[][]
				{
					new int[] {80, 15, 5, 0, 0}, new int[] {40, 40, 5, 0, 0}, 
					new int[] {20, 60, 10, 0, 0}, new int[] {5, 70, 18, 2, 0}, new int[] {0, 60, 25, 10, 0}, 
					new int[] {0, 20, 30, 10, 0}, new int[] {0, 10, 40, 15, 5}, 
					new int[] {0, 5, 50, 20, 5}, new int[] {0, 5, 50, 30, 5}, new int[] {0, 0, 50, 40, 10}, 
					new int[] {0, 0, 50, 40, 15}
				};

			// Every 4 area levels moves one row down, capped at the last row. For example, area
			// level 13 uses row 3 {5,70,18,2,0}.
			int no = areaLv/4;
			if (backBone.Length <= no)
			{
				no = backBone.Length - 1;
			}

			// A random column is drawn, and zero weights are drawn again. The column is accepted
			// when a second draw is at or below its weight. Every row has a positive weight, so
			// the loop can end.
			while (true)
			{
				int line = AppData.GetRandInt(backBone[no].Length);
				if (backBone[no][line] <= 0)
				{
					continue;
				}

				if (AppData.GetRandInt(101) <= backBone[no][line])
				{
					return line;
				}
			}
		}

		public static int GetLvExp(int Lv)
		{
			// Integer steps truncate: Lv 2 gives 4/2*8 = 16, Lv 3 gives 9/2 = 4 then *12 = 48, and
			// Lv 99 gives 4900*396 = 1,940,400.
			int exp = Lv*Lv/2*(Lv*4);
			return exp;
		}

		/// <summary>
		/// Returns the number of levels gained. It refuses to grow at the player level limit or at
		/// 99, and otherwise caps experience at the Lv99 total, derives the level, and recomputes
		/// stats and skills when the level rises.
		/// </summary>
		public int AddExp(int add)
		{
			// レベル制限
			if (IsLvLimit())
			{
				exp_ = GetLvExp(Lv_);
				return 0;

				// Lv99
			}
			else if (LV_MAX <= Lv_)
			{
				exp_ = GetLvExp(LV_MAX);
				Lv_ = LV_MAX;
				return 0;
			}

			exp_ += add;
			// エクスプログバグ対策
			if (exp_ != workExp_/100)
			{
				exp_ = workExp_/100;
			}

			if (GetLvExp(LV_MAX) < exp_)
			{
				exp_ = GetLvExp(LV_MAX);
			}

			// With workExp_ = 1600, exp_ becomes 16, which is exactly the Lv2 total, so toLv is 2.
			int toLv = GetExpLv();
			int gapLv = toLv - Lv_;
			if (0 < gapLv)
			{
				Lv_ = toLv;
				AdjustParam(Lv_);
				LearnSkill(true);
				return gapLv;
			}

			return 0;
		}

		/// <summary>
		/// Returns the highest level whose total is at or below exp_. AddExp caps exp_ at the Lv99
		/// total beforehand, which bounds the loop.
		/// </summary>
		private int GetExpLv()
		{
			int Lv = 1;

			for (int i = 1;; i++)
			{
				if (GetLvExp(i + 1) <= exp_)
				{
					Lv = i + 1;
				}
				else
				{
					break;
				}
			}
			return Lv;
		}

		/// <summary>
		/// Adds 5 experience per step, as 500 in workExp_ units, until AddExp reports a level
		/// gained.
		/// </summary>
		public void ItemLvUp()
		{
			// Lv99
			if (LV_MAX <= Lv_)
			{
				exp_ = GetLvExp(LV_MAX);
				Lv_ = LV_MAX;
				return;
			}

			workExp_ = exp_*100;
			while (true)
			{
				workExp_ += 500;
				if (AddExp(1) != 0)
				{
					break;
				}
			}
		}

		/// <summary>
		/// Adds the whole amount in one call and reports whether any level was gained.
		/// </summary>
		public bool DojoLvup(int exp)
		{
			// Lv99
			if (LV_MAX <= Lv_)
			{
				exp_ = GetLvExp(LV_MAX);
				Lv_ = LV_MAX;
				return false;
			}

			workExp_ = exp_*100;
			workExp_ += exp*100;

			return AddExp(1) != 0;
		}

		/// <summary>
		/// Recomputes each current value from the base in originParam toward a target adjusted for
		/// personality and growth, then refills HP and MP. The odd target slot itself is not
		/// changed. The growth range comes from the species entry in enemyList_.
		/// </summary>
		public void AdjustParam(int lv)
		{
			Enemy a = apdat_.enemyList_[id_];
			for (int i = 0; i < defParam_.Length; i++)
			{
				// Lv99の時の補正をかける
				if (i % 2 == 1)
				{
					int minI = i - 1;
					int maxI = i;

					int minVal = originParam[minI];
					int maxVal = defParam_[maxI];

					int personalityType = -1;
					if (i == PARAM_HP_LIMIT)
					{
						personalityType = PERSONALITY_ADD_HP;
					}
					if (i == PARAM_MP_LIMIT)
					{
						personalityType = PERSONALITY_ADD_MP;
					}
					if (i == PARAM_ATK_LIMIT)
					{
						personalityType = PERSONALITY_ADD_ATK;
					}
					if (i == PARAM_DEF_LIMIT)
					{
						personalityType = PERSONALITY_ADD_DEF;
					}
					if (i == PARAM_SPD_LIMIT)
					{
						personalityType = PERSONALITY_ADD_SPD;
					}
					if (i == PARAM_WORK_LIMIT)
					{
						personalityType = PERSONALITY_ADD_WORK;
					}

					int personalityRatio = GetPersonalityRatio(personalityType);
					// Personality percentages scale the target; for example, 110 for speed turns
					// 200 into 220.
					if (personalityType != -1 && 0 < personalityRatio)
					{
						maxVal = (maxVal*personalityRatio)/100;
					}

					// The work pair gets no growth bonus. The others get it when lv is inside the
					// species growth range or past its end.
					if (i != PARAM_WORK_MAX && i != PARAM_WORK_LIMIT)
					{
						if ((a.growStart_ <= lv && lv <= a.growEnd_) || a.growEnd_ <= lv)
						{
							int lvParam = (racialLv_ + 1)*3;
							int lvUpVal = (maxVal*lvParam)/100;
							if (lvUpVal <= 0)
							{
								lvUpVal = 1;
							}

							int sub = 0;
							// Adds lvUpVal once per level from growStart_ up to lv, stopping
							// before growEnd_. For example, target 200 at racial level 1 gives 6%,
							// or 12 per level, and range 10..20 at lv 15 adds it 6 times, making
							// 272. A base of 20 then gives 20 + 252*15/99 = 58.
							for (int j = a.growStart_; j < a.growEnd_ && j <= lv; j++)
							{
								sub += lvUpVal;
							}

							maxVal += sub;
						}
					}

					int addVal = ((maxVal - minVal)*lv)/LV_MAX;
					int val = minVal + addVal;

					// 初期値代入
					defParam_[minI] = val;
				}
			}

			battleHP_ = defParam_[PARAM_HP_MAX];
			battleMP_ = defParam_[PARAM_MP_MAX];
		}

		/// <summary>
		/// True while the level lies inside the species growth range, ends included.
		/// </summary>
		public bool IsGrowUp()
		{
			Enemy a = apdat_.enemyList_[id_];
			return a.growStart_ <= Lv_ && !(Lv_ > a.growEnd_);
		}

		public int CheckEquip(Equip equip)
		{
			return CheckEquip(equip, -1);
		}

		/// <summary>
		/// Checks whether equip could be added, or could replace the item at changeIndex, which is
		/// left out of both checks. Only one item of type 0 may be worn, and the total slots may
		/// not exceed equipMax_. For example, equipMax_ 3 with 2 slots used rejects a 2-slot item.
		/// </summary>
		public int CheckEquip(Equip equip, int changeIndex)
		{
			if (equip == null)
			{
				return EQUIP_ERR_NULL;
			}

			if (equip.type_ == 0)
			{
				for (int i = 0; i < equip_.Size(); i++)
				{
					if (i == changeIndex)
					{
						continue;
					}

					int id = ((JInteger) equip_.ElementAt(i)).IntValue();
					if (apdat_.equipList_[id].type_ == 0)
					{
						return EQUIP_ERR_WEPON_OVER;
					}
				}
			}

			if (GetEquipSlot(changeIndex) + equip.GetSlotNum() > equipMax_)
			{
				return EQUIP_ERR_SLOT_OVER;
			}

			return EQUIP_ERR_NO;
		}

		public int GetEquipSlot()
		{
			return GetEquipSlot(-1);
		}

		/// <summary>
		/// Sums the slot counts of equipped items, skipping changeIndex; -1 skips nothing.
		/// </summary>
		public int GetEquipSlot(int changeIndex)
		{
			int slotNum = 0;

			for (int i = 0; i < equip_.Size(); i++)
			{
				if (changeIndex == i)
				{
					continue;
				}

				int id = ((JInteger) equip_.ElementAt(i)).IntValue();
				slotNum += apdat_.equipList_[id].GetSlotNum();
			}
			return slotNum;
		}

		public int GetEquipEmptySlot()
		{
			return GetEquipEmptySlot(-1);
		}

		public int GetEquipEmptySlot(int changeIndex)
		{
			return equipMax_ - GetEquipSlot(changeIndex);
		}

		/// <summary>
		/// Live list; changes made through it bypass stock counts and equipment skills.
		/// </summary>
		public Vector GetEquip()
		{
			return equip_;
		}

		/// <summary>
		/// Returns null when index is at or past the end of the list.
		/// </summary>
		public Equip GetEquip(int index)
		{
			if (index < equip_.Size())
			{
				int id = ((JInteger) equip_.ElementAt(index)).IntValue();
				return apdat_.equipList_[id];
			}
			return null;
		}

		/// <summary>
		/// Needs a passing CheckEquip and at least one item in stock. It grants the item's skill,
		/// records the id, and takes one item from stock.
		/// </summary>
		public bool Equip(Equip equip)
		{
			if (CheckEquip(equip) != EQUIP_ERR_NO)
			{
				return false;
			}

			if (equip.GetNum() <= 0)
			{
				return false;
			}

			AddEquipSkill(equip);

			equip_.AddElement(new JInteger(equip.id_));
			equip.Add(-1);
			return true;
		}

		/// <summary>
		/// Drops every skill tagged with this equipment id and returns the item to stock. HP and MP
		/// are then lowered if the new maximums are below them.
		/// </summary>
		public void RemoveEquip(int removeIndex)
		{
			if (0 <= removeIndex && removeIndex < equip_.Size())
			{
				int id = ((JInteger) equip_.ElementAt(removeIndex)).IntValue();

				// スキルを削除
				for (int i = skill_.Size() - 1; 0 <= i; i--)
				{
					int[] al = (int[]) skill_.ElementAt(i);
					if (id == al[SKILL_EQUIP])
					{
						skill_.RemoveElementAt(i);
					}
				}

				apdat_.equipList_[id].Add(1);

				equip_.RemoveElementAt(removeIndex);

				// カレントを超えた場合に
				if (GetParam(PARAM_HP_MAX) < battleHP_)
				{
					battleHP_ = GetParam(PARAM_HP_MAX);
				}
				if (GetParam(PARAM_MP_MAX) < battleMP_)
				{
					battleMP_ = GetParam(PARAM_MP_MAX);
				}
			}
		}

		/// <summary>
		/// Does no CheckEquip of its own, so callers check with the same changeIndex first.
		/// Removing before adding drops the old item's skill, and inserting at changeIndex keeps
		/// the equipment order.
		/// </summary>
		public void ChangeEquip(Equip newEquip, int changeIndex)
		{
			RemoveEquip(changeIndex);

			newEquip.Add(-1);
			AddEquipSkill(newEquip);
			equip_.InsertElementAt(new JInteger(newEquip.id_), changeIndex);
		}

		/// <summary>
		/// The first type-0 item with an attack skill overrides the attribute-based effect.
		/// </summary>
		public int GetHitEffectSkl()
		{
			// 属性の効果はこちら
			int eff = HIT_DEF_EFFECT[attribute_];

			for (int i = 0; i < equip_.Size(); i++)
			{
				int id = ((JInteger) equip_.ElementAt(i)).IntValue();
				Equip e = apdat_.equipList_[id];
				if (e.type_ == 0 && e.atkSkl_ != -1)
				{
					return e.atkSkl_;
				}
			}
			return eff;
		}

		/// <summary>
		/// The first type-0 item that sets an attribute overrides the monster's own.
		/// </summary>
		public int GetAttackAttribute()
		{
			int attribute = attribute_;
			for (int i = 0; i < equip_.Size(); i++)
			{
				int id = ((JInteger) equip_.ElementAt(i)).IntValue();
				Equip e = apdat_.equipList_[id];
				if (e.type_ == 0 && e.overwriteAttribute_ != -1)
				{
					return e.overwriteAttribute_;
				}
			}
			return attribute;
		}

		// 0 属性なし攻撃対無属性
		// 1 無属性攻撃を対弱点
		// 2 無属性攻撃を対抵抗
		// 3 無属性攻撃を対無効
		// 4 無属性攻撃を対耐性
		public int CheckAttribute(int giveAtt)
		{
			// Weaknesses run in a cycle: flame to water, water to thunder, thunder to stone, stone
			// to wind, wind to flame. For example, a WATER monster hit by THUNDER returns 1.
			int none = 0;

			int bad = 1;
			int good = 2;
			int no = 3;
			int strong = 4;

			// 属性なし　攻撃対受け　
			if (giveAtt == ATTRIBUTE_NONE && attribute_ == ATTRIBUTE_NONE)
			{
				return none;
			}

			// 片方が無属性
			if (giveAtt == ATTRIBUTE_NONE || attribute_ == ATTRIBUTE_NONE)
			{
				if (attribute_ == ATTRIBUTE_NONE && giveAtt != ATTRIBUTE_NONE)
				{
					return no;
				}

				if (attribute_ != ATTRIBUTE_NONE && giveAtt == ATTRIBUTE_NONE)
				{
					return strong;
				}
			}

			if (giveAtt == attribute_)
			{
				return good;
			}

			if (attribute_ == ATTRIBUTE_FLAME && giveAtt == ATTRIBUTE_WATER)
			{
				return bad;
			}

			if (attribute_ == ATTRIBUTE_WATER && giveAtt == ATTRIBUTE_THUNDER)
			{
				return bad;
			}

			if (attribute_ == ATTRIBUTE_WIND && giveAtt == ATTRIBUTE_FLAME)
			{
				return bad;
			}

			if (attribute_ == ATTRIBUTE_STONE && giveAtt == ATTRIBUTE_WIND)
			{
				return bad;
			}

			if (attribute_ == ATTRIBUTE_THUNDER && giveAtt == ATTRIBUTE_STONE)
			{
				return bad;
			}

			return none;
		}

		/// <summary>
		/// Adds attSub_[1] from every worn item whose attSub_[0] matches the incoming attribute.
		/// </summary>
		public int SubAttackAttribute(int giveAtt)
		{
			int sub = 0;
			for (int i = 0; i < equip_.Size(); i++)
			{
				int id = ((JInteger) equip_.ElementAt(i)).IntValue();
				Equip e = apdat_.equipList_[id];
				if (0 < e.attSub_.Length && e.attSub_[0] == giveAtt)
				{
					sub += e.attSub_[1];
				}
			}
			return sub;
		}

		public void DrawFeature(Graphics g, int x, int y, int color, int limitWidth)
		{
			// Draws the attribute icon, then its name 11 pixels to the right in the colour for
			// that attribute.
			apdat_.resCom_.DrawSeb(g, x, y, 78, attribute_); // 属性アイコン
			g.SetColor(colorTable_[attribute_]);
			g.DrawText(attributeStrList_[attribute_], (x + 11), y, limitWidth, 0);
		}

		public void DrawAttribute(Graphics g, int x, int y)
		{
			apdat_.resCom_.DrawSeb(g, x, y, 78, attribute_); // 属性アイコン	
		}

		/// <summary>
		/// Returns every equipped item to stock and empties the list, walking backwards so removals
		/// do not shift the indices still to visit.
		/// </summary>
		public void Goodbay()
		{
			for (int i = equip_.Size() - 1; 0 <= i; i--)
			{
				int id = ((JInteger) equip_.ElementAt(i)).IntValue();
				apdat_.equipList_[id].Add(1);
				equip_.RemoveElementAt(i);
			}
		}

		/// <summary>
		/// Tags the skill with the equipment id so RemoveEquip can later remove exactly what this
		/// item granted.
		/// </summary>
		public bool AddEquipSkill(Equip equip)
		{
			if (equip == null)
			{
				return false;
			}

			if (equip.skill_ == -1)
			{
				return false;
			}

			return _addSkill(apdat_.skillList_[equip.skill_], true, equip.id_);
		}

		public bool AddSkill(Skill skill, bool find)
		{
			return _addSkill(skill, find, -1);
		}

		/// <summary>
		/// Refuses a skill id that is already held and returns true only when it adds one. With
		/// find set, it also marks the shared Skill object by setting find_ to 0.
		/// </summary>
		private bool _addSkill(Skill skill, bool find, int itemIndex)
		{
			if (skill == null)
			{
				return false;
			}

			// 確認
			for (int i = 0; i < skill_.Size(); i++)
			{
				int[] al = (int[]) skill_.ElementAt(i);
				if (skill.id_ == al[SKILL_ID])
				{
					return false;
				}
			}

			// 一見レベルの時に初めて習得したスキルの初期化
			if (find)
			{
				skill.find_ = 0;
			}

			skill_.AddElement(new int[] {skill.id_, itemIndex});

			return true;
		}

		public void ClearSkill()
		{
			skill_.RemoveAllElements();
		}

		public Vector GetSkillIndex()
		{
			return skill_;
		}

		/// <summary>
		/// Matches on skill id only, whatever the source of the skill.
		/// </summary>
		public bool CheckSkill(Skill targetSkill)
		{
			if (targetSkill == null)
			{
				return false;
			}

			for (int i = 0; i < skill_.Size(); i++)
			{
				int[] sk = (int[]) skill_.ElementAt(i);
				if (sk[SKILL_ID] == targetSkill.id_)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Met if it was seen somewhere or if either flag is 0.
		/// </summary>
		public bool IsFind()
		{
			return lastFindIsland_ != -1 || lastFindArea_ != -1 || isCapture_ == 0 || otherFind_ == 0;
		}

		/// <summary>
		/// Ranks experience or a Lv99 target, the odd slot, against paramRankList_. A value of 0,
		/// or an unknown type, gives 0 without any lookup.
		/// </summary>
		public int GetParamRank(int type)
		{
			int param = 0;
			if (type == PARAM_RANK_EXP)
			{
				param = exp_;
			}
			if (type == PARAM_RANK_HP)
			{
				param = defParam_[PARAM_HP_LIMIT];
			}
			if (type == PARAM_RANK_MP)
			{
				param = defParam_[PARAM_MP_LIMIT];
			}
			if (type == PARAM_RANK_ATK)
			{
				param = defParam_[PARAM_ATK_LIMIT];
			}
			if (type == PARAM_RANK_DEF)
			{
				param = defParam_[PARAM_DEF_LIMIT];
			}
			if (type == PARAM_RANK_SPD)
			{
				param = defParam_[PARAM_SPD_LIMIT];
			}
			if (type == PARAM_RANK_WORK)
			{
				param = defParam_[PARAM_WORK_LIMIT];
			}

			// そもそもパラメータが0だった場合は無視する
			if (param == 0)
			{
				return 0;
			}

			int rank = -1;
			for (int i = 0; i < paramRankList_[type].Length; i++)
			{
				if (param < paramRankList_[type][i])
				{
					rank = i + 1;
					break;
				}
			}

			// 上位の者、という事で
			if (rank == -1)
			{
				rank = 5;
			}

			return rank;
		}

		/// <summary>
		/// Makes a new individual with a random quality roll and records the encounter on this
		/// species.
		/// </summary>
		public Enemy GetGachaEnemy(int lv, int racialLv)
		{
			bool log = false;

			Enemy e = GetInitEnemy(lv);

			e.battleGetExp_ = exp_;

			if (log)
			{
				Log.Info(e.name_);
			}

			if (log)
			{
				Log.Info("lv=" + e.Lv_);
			}

			e.racialLv_ = racialLv;
			if (log)
			{
				Log.Info("種族レベル=" + e.racialLv_);
			}

			// 全補正値
			int percent = 100;
			// The total percentage is 100 plus racialLv times GetRand(10, 15) plus GetRand(-10,
			// 10). For example, racial level 2 with draws 12 and -3 gives 121.
			int i2 = 0;

			// 種族補正をかける
			i2 = e.racialLv_*AppData.GetRand(10, 15);
			percent += i2;
			if (log)
			{
				Log.Info("種族追加=" + i2 + "合算=" + percent);
			}

			// 生まれ持った個人個人の差
			i2 = AppData.GetRand(-10, 10);
			percent += i2;
			if (log)
			{
				Log.Info("ランダム=" + i2 + "合算=" + percent);
			}

			// ステータスにかける
			int[] plane = e.GetParamPlane();
			// Scales both current values and Lv99 targets. originParam stays unscaled, so
			// AdjustParam then moves from the unscaled base toward the scaled target.
			for (int i = 0; i < plane.Length; i++)
			{
				int ii = plane[i];
				plane[i] = (plane[i]*percent)/100;
				if (log)
				{
					Log.Info("i=" + i + ":" + ii + "→" + e.GetParam(i));
				}
			}

			// この段階でもう一度Lv補正
			e.AdjustParam(lv);
			
			// 賢さ
			e.SetAddParam(PARAM_WISE, AppData.GetRand(1, (e.racialLv_ + 1)*2));
			// Equipment slots grow with racial level and are capped at EQUIP_MAX (5).
			e.equipMax_ = AppData.GetRand(1, e.racialLv_ + 1 + 1);

			if (5 < e.equipMax_)
			{
				e.equipMax_ = 5;
			}

			// Updates this species' discovery record, not the new individual, raising the best
			// level and racial level seen.
			otherFind_ = 0;

			// とりあえず、
			if (lastFindLv_ < e.Lv_)
			{
				lastFindLv_ = e.Lv_;
			}
			if (lastFindRacialLv_ < e.racialLv_)
			{
				lastFindRacialLv_ = e.racialLv_;
			}

			e.LearnSkill(true);

			return e;
		}

		/// <summary>
		/// Adds every skill in the species list for this racial level whose minimum level has been
		/// reached. Each entry is {minLv, skillId}, and duplicates are skipped, so calling again
		/// after a level-up adds only new skills. Lookup errors are logged and ignored.
		/// </summary>
		public void LearnSkill(bool find)
		{
			try
			{
				int[][] list = apdat_.skillGroup_[apdat_.enemyList_[id_].skillType_].list_[racialLv_];
				int minLv_ = 0;
				int skl_ = 1;

				for (int i = 0; i < list.Length; i++)
				{
					int[] findList = list[i];
					if (findList[minLv_] <= Lv_)
					{
						AddSkill(apdat_.skillList_[findList[skl_]], find);
					}
				}
			}
			catch (Exception e)
			{
				Log.Info(e);
				Log.Info("add skill err");
			}
		}

		/// <summary>
		/// Sets find_ to 0 on every skill this monster holds.
		/// </summary>
		public void FindSkill()
		{
			for (int i = 0; i < skill_.Size(); i++)
			{
				int[] al = (int[]) skill_.ElementAt(i);
				apdat_.skillList_[al[SKILL_ID]].find_ = 0;
			}
		}

		public string GetPersonalityStr()
		{
			return personalityStr[personality_];
		}

		/// <summary>
		/// Returns a percentage for the boosted stat of each personality, used by AdjustParam, or
		/// the flat 10 that GetParam adds to wise. Any other pairing returns 0, which callers treat
		/// as no change.
		/// </summary>
		public int GetPersonalityRatio(int type)
		{
			if (personality_ == 0)
			{
				return 0;
			}

			if (personality_ == 1)
			{
				if (type == PERSONALITY_ADD_SPD)
				{
					return 110;
				}
			}
			else if (personality_ == 2)
			{
				if (type == PERSONALITY_ADD_WORK)
				{
					return 130;
				}
			}
			else if (personality_ == 3)
			{
				if (type == PERSONALITY_ADD_DEF)
				{
					return 110;
				}
			}
			else if (personality_ == 4)
			{
				if (type == PERSONALITY_ADD_WISE)
				{
					return 10;
				}
			}
			else if (personality_ == 5)
			{
				if (type == PERSONALITY_ADD_ATK)
				{
					return 110;
				}
				if (type == PERSONALITY_ADD_AURA)
				{
					return 150;
				}
			}
			else if (personality_ == 6)
			{
				if (type == PERSONALITY_ADD_EXP)
				{
					return 120;
				}
			}

			return 0;
		}

		public bool IsLvLimit()
		{
			// With no survival entry 14 the level cap is 20; otherwise it is the entry's search
			// effect value.
			Survival sa = apdat_.player_.GetSurvival(14);
			if (sa == null)
			{
				if (20 <= Lv_)
				{
					return true;
				}
			}
			else
			{
				if (sa.GetSearchEffectValue() <= Lv_)
				{
					return true;
				}
			}
			return false;
		}

		public bool IsLvMax()
		{
			return LV_MAX <= Lv_;
		}

		/// <summary>
		/// True when the player level limit blocks growth before Lv99.
		/// </summary>
		public bool ChekcLimit()
		{
			return !IsLvMax() && IsLvLimit();
		}
	}
}
