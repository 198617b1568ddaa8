/*
 * Models a survival facility that is loaded from packed master data, with per-level data in LvData
 * and a small saved state: found, new and intact flags, the current level, and durability. Harvest
 * queries read effect rows of the current or a given level and return zero values while the
 * facility is unfound or broken. UseSubLife breaks it once durability reaches zero, while Find and
 * LvUp refill durability to the level's maximum. The level-up helpers build texts by comparing a
 * level with the next one. Save and Load persist only the state bytes and ints, not the master
 * data.
 */
using System;

namespace data
{
	using AppData = main.AppData;
	using StringArrayStream = ext.util.StringArrayStream;
	using Graphics = kairo.unity.ui.Graphics;
	using Image = kairo.unity.ui.Image;
	using StreamUtil = kairo.unity.util.StreamUtil;
	using InputStream = java.io.InputStream;
	using JString = java.lang.JString;
	using OutputStream = java.io.OutputStream;
	using Vector = java.util.Vector;
	
	public class Survival : BaseData
	{
        public const int TYPE_NONE              = 0;
        public const int TYPE_BREAK_WOOD        = 1;
        public const int TYPE_BREAK_ROCK        = 2;
        public const int TYPE_DIG               = 3;
        public const int TYPE_SLEEP             = 4;
        public const int TYPE_GROW              = 5;
        public const int TYPE_EAT               = 6;
        public const int TYPE_HARVEST_UP        = 7;
        public const int TYPE_CARRY             = 8;
        public const int TYPE_HUNGRY            = 9;
        public const int TYPE_MOVE_SEA          = 10;
        public const int TYPE_RECYCLE           = 11;
        public const int TYPE_MOVE_SKY          = 12;
        public const int TYPE_MAPCHIP_CHANGE    = 13;
        public const int TYPE_LV_LIMIT          = 14;
        public const int TYPE_HIGH_SPEED_MEETING = 15;
        public const int TYPE_KAIRO_MAN          = 16;

        // harvestAdd_ Index
        const int HARVEST_ADD_SPEED = 0;
        /// <summary>
        /// Slot indices in the array returned by GetHarvestAdd.
        /// </summary>
        const int HARVEST_ADD_HARVEST = 1;

        public string name_ = string.Empty;
        public int sort_;
        public int iconU_;
        public int iconV_;
        public int mainSeb_;
        public int searchPlace_;//場所検索
        public int special_;
        public string explain_ = string.Empty;
        public LvData[] lvData_;
        /// <summary>
        /// 1 until Find sets it to 0; while it is 1, every harvest query returns zero values.
        /// </summary>
        public sbyte find_ = 1;	// 未開放
        public sbyte new_;	// 新しく見つけたぜ
        /// <summary>
        /// 1 while intact. UseSubLife sets it to 0 when durability runs out, and Find restores it
        /// to 1.
        /// </summary>
        public sbyte break_ = 1;	// 壊れてないぜ
        int lv_;	// 現在のレベル
        public int life_;	// 現在の耐久値
        public sbyte newDelete_;
        /// <summary>
        /// Reused buffer: GetHarvestAdd returns this same array on every call, so callers must read
        /// or copy its values before calling again, as AddLvText does by summing them first.
        /// </summary>
        private int[] harvestAddTmp_ = new int[2];

        public Survival(){
        }

        /// <summary>
        /// Unlike the static UnPack of the other data classes, this fills the object in place. It
        /// reads the level count and then each LvData from the same stream in order.
        /// </summary>
        public void UnPack(string s)
        {
            if (apdat_ == null)
            {
                apdat_ = AppData.GetInstance();
            }
            StringArrayStream sa = new StringArrayStream(s);
            id_ = sa.GetInt();
            name_ = sa.GetString();
            sort_ = sa.GetInt();
            iconU_ = sa.GetInt();
            iconV_ = sa.GetInt();
            mainSeb_ = sa.GetInt();
            searchPlace_ = sa.GetInt();
            special_ = sa.GetInt();
            explain_ = sa.GetString();
            lvData_ = new LvData[sa.GetInt()];
            for (int i = 0; i < lvData_.Length; i++)
            {
                lvData_[i] = new LvData();
                lvData_[i].UnPack(sa);
            }
        }

        /// <summary>
        /// Resets only the saved state; the master data read by UnPack is kept.
        /// </summary>
        public override void NewGame()
        {
            find_ = 1;
            new_ = 0;
            break_ = 1;
            lv_ = 0;
            life_ = 0;
        }

        /// <summary>
        /// Writes three bytes, then two ints; Load reads exactly this order.
        /// </summary>
        public override void Save(OutputStream os)
        {
            StreamUtil.WriteByte(os, find_);
            StreamUtil.WriteByte(os, new_);
            StreamUtil.WriteByte(os, break_);
            StreamUtil.WriteInt(os, lv_);
            StreamUtil.WriteInt(os, life_);
        }

        public override void Load(InputStream stream)
        {
            find_ = StreamUtil.ReadByte(stream);
            new_ = StreamUtil.ReadByte(stream);
            break_ = StreamUtil.ReadByte(stream);
            lv_ = StreamUtil.ReadInt(stream);
            life_ = StreamUtil.ReadInt(stream);
        }

        public int[] GetHarvestAdd()
        {
            return GetHarvestAdd(lv_);
        }

        /// <summary>
        /// Looks for the first effect row of the level whose code is 1 and returns its elements 1
        /// and 2 as the speed and harvest bonuses, so a row {1, 5, 3} yields {5, 3}. Returns {0, 0}
        /// when the facility is undiscovered or broken, the level is past the last one, or the
        /// level has no effect rows.
        /// </summary>
        public int[] GetHarvestAdd(int Lv)
        {
            harvestAddTmp_[0] = 0;
            harvestAddTmp_[1] = 0;
            if (find_ == 1 || Lv >= lvData_.Length || lvData_[Lv].mainEffect_ == null || break_ == 0)
            {
                return harvestAddTmp_;
            }
            for (int i = 0; i < lvData_[Lv].mainEffect_.Length; i++)
            {
                int[] effect = lvData_[Lv].mainEffect_[i];
                if (effect[0] == 1)
                {
                    harvestAddTmp_[HARVEST_ADD_SPEED] = effect[1];
                    harvestAddTmp_[HARVEST_ADD_HARVEST] = effect[2];
                    break;
                }
            }
            return harvestAddTmp_;
        }

        public int GetHarvestSpeed()
        {
            return GetHarvestSpeed(lv_);
        }

        /// <summary>
        /// Uses the same guards as GetHarvestAdd, but returns element 1 of the first row whose code
        /// is 0, or 0 if there is no such row.
        /// </summary>
        public int GetHarvestSpeed(int lv)
        {
            if (find_ == 1 || lv >= lvData_.Length || lvData_[lv].mainEffect_ == null || break_ == 0)
            {
                return 0;
            }
            for (int i = 0; i < lvData_[lv].mainEffect_.Length; i++)
            {
                int[] effect = lvData_[lv].mainEffect_[i];
                //				采取速度	採集速度
                if (effect[0] == 0)
                {
                    return effect[1];
                }
            }
            return 0;
        }

        /// <summary>
        /// While the facility is undiscovered, has no main seb (-1) or is broken, returns the value
        /// of TYPE_RECYCLE in place of mainSeb_.
        /// </summary>
        public int GetHarvestSeb()
        {
            if (find_ == 1 || mainSeb_ == -1 || break_ == 0)
            {
                return TYPE_RECYCLE;
            }
            return mainSeb_;
        }

        /**
         * ダメージを与え、壊れているならtrue
         * 既に壊れた状態でも壊れているのでtrue返す
         * @param sub ダメージ
         * @return 壊れているかどうか
         */
        public bool UseSubLife(int sub)
        {
            // A facility that is already broken counts as broken, and its durability is left
            // unchanged.
            if (break_ == 0)
            {
                return true;
            }
            // Durability is clamped at 0 and the facility breaks: life_ 10 with sub 12 leaves
            // life_ 0 and break_ 0, and the call returns true.
            life_ -= sub;
            if (life_ <= 0)
            {
                life_ = 0;
                break_ = 0;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Durability as a truncated percentage, so life_ 37 of 120 gives 30. A maximum of 0 or
        /// below counts as 100 percent, which covers the negative maximum that IsNotLife checks
        /// for.
        /// </summary>
        public int GetLifeRatio()
        {
            if (lvData_[lv_].lifeMax_ <= 0)
            {
                return 100;
            }
            return life_ * 100 / lvData_[lv_].lifeMax_;
        }

        public bool IsNotLife()
        {
            return lvData_[lv_].lifeMax_ < 0;
        }

        public int GetLifeMax()
        {
            return lvData_[lv_].lifeMax_;
        }

        /**
         * 発見時に耐久値を最大にする
         */
        public void Find()
        {
            find_ = 0;
            life_ = lvData_[lv_].lifeMax_;
            break_ = 1;
        }

        /**
         * レベルアップで新しい状態
         */
        public void LvUp()
        {
            // Caps the level at the last LvData entry, so extra calls keep the top level but still
            // refill durability.
            lv_++;
            if (lv_ >= lvData_.Length)
            {
                lv_ = lvData_.Length - 1;
            }
            life_ = lvData_[lv_].lifeMax_;
        }

        public int GetLv()
        {
            return lv_;
        }

        public void SetLv(int lv)
        {
            lv_ = lv;
        }

        public void DrawIcon(Graphics g, int x, int y)
        {
            int[] spr = apdat_.resCom_.seb[63].GetSprite(0, 0);
            Image img = apdat_.resCom_.img[spr[1]];
            g.DrawImage(img, x, y, iconU_ * spr[4], iconV_ * spr[5], spr[4], spr[5]);
        }

        /// <summary>
        /// Collects the current level's positive level-up point entries as {index, amount} pairs.
        /// Returns null when none is positive or the level is past the end.
        /// </summary>
        public Vector GetLvupPoint()
        {
            if (lv_ >= lvData_.Length)
            {
                return null;
            }

            Vector vs = new Vector();
            for (int i = 0; i < lvData_[lv_].lvupPoint_.Length; i++)
            {
                if (0 < lvData_[lv_].lvupPoint_[i])
                {
                    vs.AddElement(new int[]{i, lvData_[lv_].lvupPoint_[i]});
                }
            }
            return vs.Size() == 0 ? null : vs;
        }

        /// <summary>
        /// Reads the lvupPoint_ of level 0 regardless of lv_ and returns true if any entry is
        /// positive.
        /// </summary>
        public bool IsLvup()
        {
            for (int i = 0; i < lvData_[0].lvupPoint_.Length;i++)
            {
                if (0 < lvData_[0].lvupPoint_[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Shows the number two above lv_ while lv_ + 1 is below the last index, otherwise the Max
        /// label. With 5 levels, lv_ 2 gives Lv 4, and lv_ 3 or 4 gives Lv Max.
        /// </summary>
        public string GetAddLvName()
        {
            if (lv_ + 1 < lvData_.Length - 1)
            {
                return name_ + " Lv " + (lv_ + 1 + 1);
            }
            return name_ + "Lv Max";
        }

        /// <summary>
        /// Lists level-up messages by comparing the current level with the next; at the last level
        /// it returns a single empty string. The durability message appears when the maximum rises.
        /// The harvest message appears at most once: when the speed rises, or failing that, when
        /// the sum of the two GetHarvestAdd values rises. Both harvest comparisons are still
        /// subject to the find_ and break_ guards.
        /// </summary>
        public string[] AddLvText()
        {
            if (lv_ + 1 >= lvData_.Length)
            {
                return new []{string.Empty};
            }

            Vector txt = new Vector();

            if (lvData_[lv_].lifeMax_ < lvData_[lv_ + 1].lifeMax_)
            {
                txt.AddElement(JString.New("耐久度があがった"));
            }

            if (GetHarvestSpeed(lv_) < GetHarvestSpeed(lv_ + 1))
            {
                txt.AddElement(JString.New("収穫量があがった"));
            }
            else
            {
                int[] harvestAdd = GetHarvestAdd(lv_);
                int h1 = harvestAdd[0] + harvestAdd[1];
                harvestAdd = GetHarvestAdd(lv_ + 1);
                int h2 = harvestAdd[0] + harvestAdd[1];
                if (h1 < h2)
                {
                    txt.AddElement(JString.New("収穫量があがった"));
                }
            }

            string[] str = new string[txt.Size()];
            for (int i = 0; i < str.Length; i++)
            {
                str[i] = (string)txt.ElementAt(i);
            }
            return str;
        }

        public LvData GetLvData()
        {
            return lvData_[lv_];
        }

        /// <summary>
        /// Returns AppData.GetRand applied to the first two entries of the current level's
        /// searchEffect_, so that array needs at least two entries.
        /// </summary>
        public int GetSearchEffectValue()
        {
            return AppData.GetRand(GetLvData().searchEffect_[0], GetLvData().searchEffect_[1]);
        }

        /// <summary>
        /// Master data for one level; UnPack reads its four fields in the order they are declared.
        /// </summary>
        public class LvData
        {
            public int[] lvupPoint_ = new int[3];
            public int lifeMax_;
            public int[][] mainEffect_;
            public int[] searchEffect_;

            public LvData(){
            }
            public void UnPack(StringArrayStream sa)
            {
                lvupPoint_ = sa.GetIntArray();
                lifeMax_ = sa.GetInt();
                mainEffect_ = sa.GetDoubleArray();
                searchEffect_ = sa.GetIntArray();
            }
        }
    }
}
