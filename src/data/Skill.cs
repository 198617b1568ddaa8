/*
 * Holds one skill definition parsed from a delimited string, plus find_ and new_ flags that
 * NewGame resets and Save and Load write and read in the same order. GetTargetType groups skill
 * types into two target kinds, GetExplain returns the stored explanation or assembles one from
 * range and type, and GetEffectNum draws an effect amount from a two-value range. GetEffectCopy
 * returns a copy of the shared effect entry named by effectID_.
 */
using ext.util;
using java.io;
using java.lang;
using kairo.unity.util;
using main;

namespace data
{
	public class Skill : BaseData
	{
		public const int TYPE_ATTACK = 0;

		public const int TYPE_HEAL = 1;

		public const int TYPE_REVIVE = 2;

		public const int TYPE_ANTIDOTE = 3;

		public const int TYPE_ANTICONFU = 4;

		public const int TYPE_ANTIPARA = 5;

		public const int TYPE_ANTISLEEP = 6;

		public const int TYPE_POISON = 7;

		public const int TYPE_CONFU = 8;

		public const int TYPE_PARALYSIS = 9;

		public const int TYPE_SLEEP = 10;

		public const int TYPE_ATK_UP = 11;

		public const int TYPE_DEF_UP = 12;

		public const int TYPE_SPD_UP = 13;

		public const int TYPE_ATK_DOWN = 14;

		public const int TYPE_DEF_DOWN = 15;

		public const int TYPE_SPD_DOWN = 16;

		public const int TYPE_ALL_STATE_HEAL = 17;

		public const int TYPE_AURA_UP = 18;

		public const int RANGE_SINGLE = 0;

		public const int RANGE_ALL = 1;

		public const int ATTRIBUTE_NONE = 0;

		public const int ATTRIBUTE_FLAME = 1;

		public const int ATTRIBUTE_WATER = 2;

		public const int ATTRIBUTE_WIND = 3;

		public const int ATTRIBUTE_STONE = 4;

		public const int ATTRIBUTE_THUNDER = 5;

		/// <summary>
		/// One of the TYPE_ constants; it drives GetTargetType and the fallback text in GetExplain.
		/// </summary>
		public int type_;

		/// <summary>
		/// RANGE_SINGLE or RANGE_ALL; only 0 counts as single in GetExplain, and any other value
		/// reads as all.
		/// </summary>
		public int range_;

		public int attribute_;

		/// <summary>
		/// Holds the two bounds passed to AppData.GetRand by GetEffectNum, so it needs at least two
		/// elements.
		/// </summary>
		public int[] effectNum_;

		public int useMP_;

		/// <summary>
		/// Index into skillEffectList_ used by GetEffectCopy.
		/// </summary>
		public int effectID_;

		public int hitRatio_;

		public string explain_;

		public sbyte new_;

		public string name_ = string.Empty;

		/// <summary>
		/// 1 until the skill is found; NewGame restores 1.
		/// </summary>
		public sbyte find_ = 1;

		public Skill()
		{
		}

		/// <summary>
		/// Fields are read in a fixed order from one stream and lazily fetch the shared AppData
		/// first.
		/// </summary>
		public static Skill UnPack(string s)
		{
			if (BaseData.apdat_ == null)
			{
				BaseData.apdat_ = AppData.GetInstance();
			}
			StringArrayStream stringArrayStream = new StringArrayStream(s);
			return new Skill
			{
				id_ = stringArrayStream.GetInt(),
				name_ = stringArrayStream.GetString(),
				type_ = stringArrayStream.GetInt(),
				range_ = stringArrayStream.GetInt(),
				attribute_ = stringArrayStream.GetInt(),
				effectNum_ = stringArrayStream.GetIntArray(),
				useMP_ = stringArrayStream.GetInt(),
				effectID_ = stringArrayStream.GetInt(),
				hitRatio_ = stringArrayStream.GetInt(),
				explain_ = stringArrayStream.GetString()
			};
		}

		/// <summary>
		/// Returns a copy of the effect so the caller can change it without touching the shared
		/// list entry.
		/// </summary>
		public SkillEffect GetEffectCopy()
		{
			return BaseData.apdat_.skillEffectList_[this.effectID_].GetCopy();
		}

		public override void NewGame()
		{
			this.find_ = 1;
			this.new_ = 0;
		}

		public override void Save(OutputStream os)
		{
			StreamUtil.WriteByte(os, this.find_);
			StreamUtil.WriteByte(os, this.new_);
		}

		public override void Load(InputStream stream)
		{
			this.find_ = StreamUtil.ReadByte(stream);
			this.new_ = StreamUtil.ReadByte(stream);
		}

		/// <summary>
		/// Returns 0 for attack, inflicted ailments (7 to 10) and parameter-down types (14 to 16);
		/// every other type, including values outside 0 to 18, returns 1.
		/// </summary>
		public int GetTargetType()
		{
			int result = 0;
			int result2 = 1;
			if (this.type_ == 0)
			{
				return result;
			}
			if (this.type_ == 1)
			{
				return result2;
			}
			if (this.type_ == 2)
			{
				return result2;
			}
			if (this.type_ == 3)
			{
				return result2;
			}
			if (this.type_ == 4)
			{
				return result2;
			}
			if (this.type_ == 5)
			{
				return result2;
			}
			if (this.type_ == 6)
			{
				return result2;
			}
			if (this.type_ == 7)
			{
				return result;
			}
			if (this.type_ == 8)
			{
				return result;
			}
			if (this.type_ == 9)
			{
				return result;
			}
			if (this.type_ == 10)
			{
				return result;
			}
			if (this.type_ == 11)
			{
				return result2;
			}
			if (this.type_ == 12)
			{
				return result2;
			}
			if (this.type_ == 13)
			{
				return result2;
			}
			if (this.type_ == 14)
			{
				return result;
			}
			if (this.type_ == 15)
			{
				return result;
			}
			if (this.type_ == 16)
			{
				return result;
			}
			if (this.type_ == 17)
			{
				return result2;
			}
			if (this.type_ == 18)
			{
				return result2;
			}
			return result2;
		}

		/// <summary>
		/// A non-empty stored explanation wins; otherwise text is built as a range prefix followed
		/// by a type-specific phrase.
		/// </summary>
		public string GetExplain()
		{
			if (0 < StringEx.Length(this.explain_))
			{
				return this.explain_;
			}
			string text = string.Empty;
			if (this.range_ == 0)
			{
				text = "1体";
			}
			else
			{
				text = "全体";
			}
			if (this.type_ == 0)
			{
				// Attack text inserts the attribute name from Enemy.attributeStrList_, indexed by
				// attribute_.
				text = text + "に" + Enemy.attributeStrList_[this.attribute_] + "属性攻撃";
			}
			if (this.type_ == 1)
			{
				text += "を回復";
			}
			if (this.type_ == 2)
			{
				text += "を大ケガから復帰";
			}
			if (this.type_ == 3)
			{
				text += "の毒をなおします";
			}
			if (this.type_ == 4)
			{
				text += "の混乱をなおします";
			}
			if (this.type_ == 5)
			{
				text += "の麻痺をなおします";
			}
			if (this.type_ == 6)
			{
				text += "を起こします";
			}
			if (this.type_ == 7)
			{
				text += "を毒にします";
			}
			if (this.type_ == 8)
			{
				text += "を混乱にします";
			}
			if (this.type_ == 9)
			{
				text += "を麻痺にします";
			}
			if (this.type_ == 10)
			{
				text += "を眠らせます";
			}
			if (this.type_ == 11)
			{
				// Types 11 to 13 and 14 to 16 name parameters 2, 3 and 4 through
				// Enemy.GetParamName, matching the ATK, DEF and SPD order of the type constants.
				text = text + "の" + Enemy.GetParamName(2, false) + "をアップ";
			}
			if (this.type_ == 12)
			{
				text = text + "の" + Enemy.GetParamName(3, false) + "をアップ";
			}
			if (this.type_ == 13)
			{
				text = text + "の" + Enemy.GetParamName(4, false) + "をアップ";
			}
			if (this.type_ == 14)
			{
				text = text + "の" + Enemy.GetParamName(2, false) + "をダウン";
			}
			if (this.type_ == 15)
			{
				text = text + "の" + Enemy.GetParamName(3, false) + "をダウン";
			}
			if (this.type_ == 16)
			{
				text = text + "の" + Enemy.GetParamName(4, false) + "をダウン";
			}
			if (this.type_ == 17)
			{
				text += "の状態異常をすべてなおします";
			}
			if (this.type_ == 18)
			{
				text += "のオーラをアップ";
			}
			// A type with no phrase returns just the range prefix.
			return text;
		}

		/// <summary>
		/// Uses effectNum_[0] and effectNum_[1] as the two arguments to AppData.GetRand.
		/// </summary>
		public int GetEffectNum()
		{
			return AppData.GetRand(this.effectNum_[0], this.effectNum_[1]);
		}
	}
}
