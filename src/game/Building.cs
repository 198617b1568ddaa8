/*
 * Represents one building placed on a map chip: its construction progress, its harvest or work
 * progress, an optional resident, its stat parameters and its history of earlier chips. Static
 * model data is looked up through modelID_ in the shared AppData chip model table, and the
 * building stores only its own state on top of that. Save and Load write and read this state as
 * one fixed byte sequence, so both must keep the same field order.
 */
using data;
using main;
using java.lang;
using java.io;
using java.util;

using kairo.unity.util;

namespace game
{
	public class Building
	{
		/// <summary>
		/// Shared AppData instance, fetched by whichever constructor runs first; every method that
		/// reads chip models or humans depends on it being set.
		/// </summary>
		private static AppData apdat_ = null;
		
		public MapChip mapChip_;
		public int modelID_;
		
		/// <summary>
		/// Zero means the building is finished (see IsBuild); the default of 1 means it is not.
		/// </summary>
		public sbyte build_ = 1;
		public int buildTime_;
		public sbyte buildWorker_ = 1;
		public int humanHouseID_ = -1;
		public int workProgressNow_;
		
		
		public sbyte harvestIcon_ = -1;
		public sbyte reserveHarvest_ = - 1; //予約された収穫済み収穫物
		
		public sbyte rebuild_ = 1; //再建築不可建物 false ok true
		public sbyte rebuildOk_ = 1; //再建築できる
		public Vector buildHistory_ = new Vector(); //建築過去チップ履歴
		
		public short[] param_;
		
		public sbyte rebuildWait_;
		
		public sbyte height_; //元のチップの高さ
		
		public int frame_;
		
		public Vector shopHarvest_ = new Vector(); //商品開発または収穫物に残っている数(>=モデルで定義された商品に対して))
		public const int SHOP_HARVEST_MAX = 5; //ショップ開発のときの初期数
		public const int GUEST_QUEUE_MAX = 5; //ショップ開発　お客様待ち最大数
		public sbyte downGradeFrame_;
		
		
		public Building ()
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
		}
		
		/// <summary>
		/// Copies height and frame from the chip, then applies model type checks in priority order:
		/// type 32 forces height 2, otherwise type 6 forces 1, otherwise a beach chip forces 1
		/// unless the model has type 19.
		/// </summary>
		public Building (MapChip chip, ChipModel model, sbyte build)
		{
			if (apdat_ == null) {
				apdat_ = AppData.GetInstance();
			}
			
			mapChip_ = chip;
			modelID_ = model.id_;
			build_ = build;
			buildTime_ = 0;
			buildWorker_ = 1;
			humanHouseID_ = -1;
			workProgressNow_ = 0;
			harvestIcon_ = -1;
			reserveHarvest_ = - 1;
			rebuild_ = 1;
			rebuildOk_ = 1;
			rebuildWait_ = 0;
			height_ = chip.height_;
			frame_ = chip.frame_;
			
			if (model.CheckType(32)) {
				height_ = 2;
			} else if (model.CheckType(6)) {
				height_ = 1;
			} else if (chip.IsBeach() && ! model.CheckType(19)) {
				height_ = 1;
			}
			
			buildHistory_ = new Vector();
			// A per-building parameter array is allocated only when the model's circleEffect_ is
			// zero; otherwise GetParam reads the model's values alone.
			param_ = null;
			if (0 == model.circleEffect_) {
				param_ = new short[ 4 ];
			}
		}
		
		
		/// <summary>
		/// Returns the band for the absolute parameter value, with the sign kept. Because the loop
		/// keeps overwriting key, it ends on the highest threshold not above the value. Example:
		/// type 0 at 30 passes 1, 15 and 25, so key is 30; a value of -30 gives -30.
		/// </summary>
		public int GetParamRank ( int type )
		{
			int val = GetParam( type );
			bool nega = val < 0;
			val = JMath.Abs(val);
			if (val == 0) {
				return 0;
			}
			
			int key = 0;
			for (int idx = 0; idx < tmpParamRankList[type].Length; idx ++) {
				int dat = tmpParamRankList[type][idx];
				if (dat <= val) {
					key = (idx + 1) * 10;
				}
			}
			return nega ? - key : key;
		}
		
		/// <summary>
		/// Finds the band [min, max) that holds the value and scales it against max. Example: type
		/// 0 at 30 falls in [25, 75), giving 30*100/75 = 40. Values at or above the last entry
		/// return 100.
		/// </summary>
		public int GetParamRatio ( int type )
		{
			int val = GetParam( type );
			if (val <= 0) {
				return 0;
			}
			
			for (int i = 1; i < tmpParamRankList[type].Length; i ++) {
				int min = tmpParamRankList[type][i - 1];
				int max = tmpParamRankList[type][i];
				if (min <= val && val < max) {
					return val * 100 / max;
				}
				
			}
			return 100;
		}
		
		
		private static int[][] tmpParamRankList = new int[][]
		{new int[]{1, 15, 25, 75, 250}, //収益
		new int[]{10, 30, 50, 80, 150}, //クオリティ
		new int[]{1, 5, 25, 125, 500}, //食料
		new int[]{1, 15, 25, 75, 250} //住宅
		};
		
		public bool IsBuild ()
		{
			return build_ == 0;
		}
		
		/// <summary>
		/// Maps construction progress to three frames. Example: buildTime_ 30 of 40 gives 75, so
		/// frame 2; 40–74 gives 1.
		/// </summary>
		public int GetBuildFrame ()
		{
			int progressNow = buildTime_;
			int progressMax = GetBuildTimeMax();
			
			int progressRatio = progressNow * 100 / progressMax;
			if (75 <= progressRatio) {
				return 2;
			} else if (40 <= progressRatio) {
				return 1;
			}
			return 0;
		}
		
		public bool IsEmptyHouse ()
		{
			return humanHouseID_ == - 1;
		}
		
		/// <summary>
		/// The param_ and buildHistory_ blocks each start with a flag byte, where 0 means data
		/// follows and 1 means none. Only the first short of each history entry is written.
		/// mapChip_ is neither written here nor restored by Load.
		/// </summary>
		public void Save ( OutputStream os )
		{
			StreamUtil.WriteInt(os, modelID_);
			StreamUtil.WriteByte(os, build_);
			StreamUtil.WriteInt(os, buildTime_);
			StreamUtil.WriteByte(os, buildWorker_);
			StreamUtil.WriteInt(os, humanHouseID_);
			StreamUtil.WriteInt(os, workProgressNow_);
			StreamUtil.WriteByte(os, harvestIcon_);
			StreamUtil.WriteByte(os, reserveHarvest_);
			if (null != param_) {
				StreamUtil.WriteByte(os, ( sbyte )0);
				for (int i = 0; i < 4; i ++) {
					StreamUtil.WriteShort(os, param_[ i ]);
				}
			} else {
				StreamUtil.WriteByte(os, (sbyte) 1);
			}
			StreamUtil.WriteByte(os, rebuild_);
			StreamUtil.WriteByte(os, rebuildOk_);
			StreamUtil.WriteByte(os, rebuildWait_);
			
			StreamUtil.WriteByte(os, height_);
			StreamUtil.WriteInt(os, frame_);
			
			if (0 < buildHistory_.Size()) {
				StreamUtil.WriteByte(os, ( sbyte )0);
				StreamUtil.WriteInt(os, buildHistory_.Size());
				for (int i = 0; i < buildHistory_.Size(); i ++) {
					StreamUtil.WriteShort(os, ((short[]) buildHistory_.ElementAt(i))[0]);
				}
			} else {
				StreamUtil.WriteByte(os, ( sbyte )1);
			}
			
			// The shopHarvest_ count is stored in a single signed byte.
			StreamUtil.WriteByte(os, (sbyte) shopHarvest_.Size());
			for (int i = 0; i < shopHarvest_.Size(); i ++) {
				short model = ((short[]) shopHarvest_.ElementAt(i))[ 0 ];
				StreamUtil.WriteShort(os, model);
			}
		}
		
		public void Load ( InputStream var_in )
		{
			modelID_ = StreamUtil.ReadInt(var_in);
			build_ = StreamUtil.ReadByte(var_in);
			buildTime_ = StreamUtil.ReadInt(var_in);
			buildWorker_ = StreamUtil.ReadByte(var_in);
			humanHouseID_ = StreamUtil.ReadInt(var_in);
			workProgressNow_ = StreamUtil.ReadInt(var_in);
			harvestIcon_ = StreamUtil.ReadByte(var_in);
			reserveHarvest_ = StreamUtil.ReadByte(var_in);
			if (0 == StreamUtil.ReadByte(var_in)) {
				param_ = new short[ 4 ];
				for (int i = 0; i < param_.Length; i ++) {
					param_[ i ] = StreamUtil.ReadShort(var_in);
				}
			} else {
				param_ = null;
			}
			
			rebuild_ = StreamUtil.ReadByte(var_in);
			rebuildOk_ = StreamUtil.ReadByte(var_in);
			rebuildWait_ = StreamUtil.ReadByte(var_in);
			height_ = StreamUtil.ReadByte(var_in);
			frame_ = StreamUtil.ReadInt(var_in);
			
			// History entries are rebuilt as one-element short arrays, the same shape that Save
			// and GetDestructModel read.
			buildHistory_ = new Vector();
			if (0 == StreamUtil.ReadByte(var_in)) {
				int size = StreamUtil.ReadInt(var_in);
				for (int i = 0; i < size; i ++) {
					buildHistory_.AddElement(new short[]{StreamUtil.ReadShort(var_in)});
				}
			}
			int num = StreamUtil.ReadByte(var_in);
			shopHarvest_ = new Vector();
			for (int i = 0; i < num; i ++) {
				short model = StreamUtil.ReadShort(var_in);
				shopHarvest_.AddElement(new short[] {model});
			}
		}
		
		public bool CheckHarvest ()
		{
			return apdat_.chipModel_[ modelID_ ].IsHarvest();
		}
		
		public int GetBuildTimeMax ()
		{
			// A zero or negative model build time is clamped to 1 so that GetBuildFrame never
			// divides by zero.
			return 0 >= apdat_.chipModel_[ modelID_ ].buildTime_ ? 1 : apdat_.chipModel_[ modelID_ ].buildTime_;
		}
		
		public int GetWorkProgressMax ()
		{
			return 0 >= apdat_.chipModel_[ modelID_ ].harvestTime_ ? 1 : apdat_.chipModel_[ modelID_ ].harvestTime_;
		}
		
		public void AddWorkProgress ( int add )
		{
			workProgressNow_ += add;
			
			// For these chips the frame follows progress: ratio/20 - 1, clamped to 0..3. Example:
			// 50 of 100 gives 50/20 - 1 = 1, and 100% gives 4, which is clamped to 3.
			if (apdat_.chipModel_[ modelID_ ].IsExHarvestChip()) {
				int ratio = workProgressNow_ * 100 / GetWorkProgressMax();
				frame_ = ratio / 20 - 1;
				if (3 < frame_) {
					frame_ = 3;
				}
				if (frame_ < 0) {
					frame_ = 0;
				}
			}
		}
		
		public int GetWorkProgressRatio ()
		{
			return workProgressNow_ * 100 / GetWorkProgressMax();
		}
		
		/// <summary>
		/// Scans every human list for a human whose home coordinates equal this chip's and whose id
		/// matches humanHouseID_. Humans with a negative home coordinate are skipped. Returns null
		/// when nothing matches.
		/// </summary>
		public Human GetHouseHuman ()
		{
			if (humanHouseID_ == - 1) {
				return null;
			}
			Human ret = null;
			for (int i = 0; i < apdat_.humans_.Length; i ++) {
				Vector lis = apdat_.humans_[i];
				for (int j = 0; j < lis.Size(); j ++) {
					Human h = ( Human ) lis.ElementAt(j);
					if (h.homeX_ < 0 || h.homeY_ < 0) {
						continue;
					}
					
					if (h.homeX_ == mapChip_.GetAX() && h.homeY_ == mapChip_.GetAY() && h.id_ == humanHouseID_) {
						return ret = h;
					}
				}
			}
			return ret;
		}
		
		/// <summary>
		/// With no own array, the model value is used as is. Otherwise the building's own entry is
		/// added to the model's base value.
		/// </summary>
		public int GetParam ( int type )
		{
			if (param_ == null && AppData.CheckLength(apdat_.chipModel_[modelID_].param_, type)) {
				return apdat_.chipModel_[ modelID_ ].param_[ type ];
			}
			if (! AppData.CheckLength(param_, type)) {
				return 0;
			}
			int ret = param_[ type ] + apdat_.chipModel_[ modelID_ ].param_[ type ];
			return ret;
		}
		
		
		/// <summary>
		/// Negative parameters 0 and 3 count as zero. Example: guestPrice_ 10 with params 30 and 15
		/// gives 10 + 45/20 = 12. Returns 0 when the model has no guest price.
		/// </summary>
		public int GetGuestPrice ()
		{
			ChipModel model = apdat_.chipModel_[ modelID_ ];
			if (0 < model.guestPrice_) {
				int quality = GetParam(0);
				if (quality < 0) {
					quality = 0;
				}
				int luxury = GetParam(3);
				if (luxury < 0) {
					luxury = 0;
				}
				return model.guestPrice_ + (quality + luxury) / 20;
			}
			return 0;
		}
		
		public int GetOneMonthCost ()
		{
			return apdat_.chipModel_[ modelID_ ].maintenanceCost_;
		}
		
		public ChipModel GetModel ()
		{
			return apdat_.chipModel_[ modelID_ ];
		}
		/// <summary>
		/// Uses the model recorded first in buildHistory_ if any exists, otherwise the current
		/// model.
		/// </summary>
		public ChipModel GetDestructModel ()
		{
			if (0 < buildHistory_.Size()) {
				int id = ( ( short[] ) buildHistory_.FirstElement() ) [ 0 ];
				return apdat_.chipModel_[ id ];
			}
			return GetModel();
		}
		
		public bool IsRebuild ()
		{
			return 0 < buildHistory_.Size();
		}
		public bool IsShopChip ()
		{
			return 0 < GetModel().guestPrice_;
		}
		/// <summary>
		/// True while fewer than SHOP_HARVEST_MAX entries are held, so it reports "not full" rather
		/// than "no entries".
		/// </summary>
		public bool IsShopHarvestEmpty ()
		{
			return shopHarvest_.Size() < SHOP_HARVEST_MAX;
		}
	}
}
