/*
 * Holds one chip definition (a map tile or building) and its per-game state. The static UnPack
 * builds a chip from a master-data string in a fixed field order, while NewGame, Add, Save and
 * Load manage new_, find_ and num_. Type, build-bit and shop checks read the unpacked fields;
 * drawing and harvest lookups go through the shared apdat_, which UnPack sets on first use, so
 * those calls need it set first. CheckType makes paved roads, rail roads and stations answer only
 * to TYPE_PERFECT_BLUE until player event flags are set, and GetVehiclePort and IsMenuShopChip
 * inherit that masking.
 */
using System;
using util = kairo.unity.util;
using ui = kairo.unity.ui;

namespace data {
	
	/// <summary>チップモデル</summary>
	public class ChipModel: BaseData {
		
		/// <summary>自然地形の種別ID。</summary>
		public const int TYPE_NATURE = 0;

		/// <summary>住宅の種別ID。</summary>
		public const int TYPE_HOME = 1;

		/// <summary>宿屋の種別ID。</summary>
		public const int TYPE_HOTEL = 2;

		/// <summary>畑の種別ID。</summary>
		public const int TYPE_FARM = 3;

		/// <summary>商店の種別ID。</summary>
		public const int TYPE_SHOP = 4;

		/// <summary>旅行代理店の種別ID。</summary>
		public const int TYPE_TOUR = 5;

		/// <summary>道路の種別ID。</summary>
		public const int TYPE_ROAD = 6;

		/// <summary>橋の種別ID。</summary>
		public const int TYPE_BRIDGE = 7;
		
		/// <summary>野良ハウスの種別ID。</summary>
		public const int TYPE_ENEMY_HOUSE = 8;

		/// <summary>発電所の種別ID。</summary>
		public const int TYPE_DYNAMO = 9;

		/// <summary>食料工場の種別ID。</summary>
		public const int TYPE_FOOD = 10;

		/// <summary>資材工場の種別ID。</summary>
		public const int TYPE_MATERIAL = 11;

		/// <summary>採掘場の種別ID。</summary>
		public const int TYPE_MINE = 12;

		/// <summary>研究所の種別ID。</summary>
		public const int TYPE_RESEARCH = 13;

		/// <summary>港の種別ID。</summary>
		public const int TYPE_WHARF = 14;

		/// <summary>ヘリポートの種別ID。</summary>
		public const int TYPE_HELIPORT = 15;

		/// <summary>貸切りバス停の種別ID。</summary>
		public const int TYPE_BUSSTOP = 16;

		/// <summary>駅の種別ID。</summary>
		public const int TYPE_STATION = 17;

		/// <summary>高さ見本の種別ID。</summary>
		public const int TYPE_HEIGHT = 18;


		/// <summary>ビーチの種別ID。</summary>
		public const int TYPE_BEACH = 19;

		/// <summary>海の種別ID</summary>
		public const int TYPE_SEA = 20;

		/// <summary>川の種別ID。</summary>
		public const int TYPE_RIVER = 21;

		/// <summary>道場の種別ID。</summary>
		public const int TYPE_DOJO = 22;

		/// <summary>設備の種別ID。</summary>
		public const int TYPE_SETUBI = 23;
		
		/// <summary>果樹の種別ID。</summary>
		public const int TYPE_FRUIT_TREE = 24;

		/// <summary>木材の種別ID。</summary>
		public const int TYPE_WOOT_TREE = 25;
		
		/// <summary>土壌の種別ID。</summary>
		public const int TYPE_SOIL = 26;
		
		/// <summary>線路の種別ID。</summary>
		public const int TYPE_RAIL_ROAD = 27;
		
		/// <summary>舗装道路の種別ID。</summary>
		public const int TYPE_PAVED_ROAD = 28;
		
		/// <summary>カードショップの種別ID。</summary>
		public const int TYPE_GACHA_SHOP = 29;
		
		/// <summary>クエストショップの種別ID。</summary>
		public const int TYPE_GOLD_SHOP = 30;
		
		/// <summary>道具屋の種別ID。</summary>
		public const int TYPE_ITEM_SHOP = 31;
		
		/// <summary>自動出現する橋の種別ID。</summary>
		public const int TYPE_BUID_BRIDGE = 32;
		
		/// <summary>海賊船の種別ID。</summary>
		public const int TYPE_PIRATE_SHIP = 33;
		
		/// <summary>パーフェクト青の種別ID</summary>
		public const int TYPE_PERFECT_BLUE = 34;

		/// <summary>防衛装備。[材料+2]の種別ID。</summary>
		public const int TYPE_MATERIAL_2 = 35;

		/// <summary>防衛装備。[食料+2]の種別ID。</summary>
		public const int TYPE_FOOD_2 = 36;


		/// <summary>海のインデックス。</summary>
		public static int SEA_INDEX = 0;

		/// <summary>高さ段階値。</summary>
		public static int[] heightList = new int[] { 0, 4, 10, 22, 34, 46 };

		/// <summary>チップモデル名</summary>
		public string name_;

		/// <summary>メインメニュー種別ID</summary>
		public sbyte menuTypeID_;

		/// <summary>表示順</summary>
		public int sortID_;

		/// <summary>チップ種別</summary>
		private sbyte type_;

		/// <summary>高さ種別</summary>
		public sbyte heightType_;
		
		/// <summary>セプアニメーションID</summary>
		public int seb_;

		/// <summary>歩くなら必要な時間（分）</summary>
		public int walkCost_;
		
		/// <summary>種別表示バーに付与するアイコンID。(-1で無し。)</summary>
		public sbyte typeIcon_;

		/// <summary>撤去でチップに戻るかどうか。</summary>
		public sbyte removeChip_;

		/// <summary>建造/撤去の可能/不可能判定用のビット値。</summary>
		public int buildInfo_;

		/// <summary>建造場所判定用のビット値。</summary>
		public int buildPlace_;

		/// <summary>ゲーム開始時に所持しているチップの所持数。</summary>
		public int firstGet_;

		/// <summary>所持数制限を設けるかどうか。(0=ある。1=なし。)</summary>
		public int noNumLimit_;

		/// <summary>生産コスト。</summary>
		public int buildCost_;

		/// <summary>生産消費時間（分）</summary>
		public int buildTime_;

		/// <summary>収穫までにかかる時間（分）</summary>
		public int harvestTime_;

		/// <summary>収穫時に消費する生存アイテムのリストインデックス値。</summary>
		public int useSurvivalItem_;

		/// <summary>収穫リストインデックス配列。[m][2] (0=確率。1=リストインデックス。)</summary>
		public int[][] harvest_;

		/// <summary>パラメタ配列。[TYPE_PARAM_MAX]</summary>
		public short[] param_;

		/// <summary>隠すかどうか。[0=隠さない。1=隠す。]</summary>
		public sbyte inHide_;
		
		/// <summary>周りを円にするかどうか。</summary>
		public sbyte circleEffect_;
		
		/// <summary>客が入る種別かどうか。</summary>
		public sbyte guestBuilding_;
		
		/// <summary>客の値段。</summary>
		public int guestPrice_;
		
		/// <summary>チップ１枚の維持費。</summary>
		public int maintenanceCost_;
		
		/// <summary>ショップランク。負=非販売。0以上=ランク値。</summary>
		public int shopRank_;
		
		/// <summary>買い取り値段。負=非販売。0以上=値段。</summary>
		public int shopBuyPrice_;
		
		/// <summary>売値段。負=非販売。0以上=値段。</summary>
		public int shopSalePrice_;
		
		/// <summary>状態説明文。</summary>
		public string explain_;
		
		/// <summary>家の回復力。</summary>
		public int houseHealPow_;
		
		/// <summary>家の作業力UP値。</summary>
		public int houseAddWorkPow_;
		
		/// <summary>家のグレードに必要な金額。</summary>
		public int houseGrade_;
		
		/// <summary>ゴーストハウスがらみのイベントが発生したときに見るメッセージ。</summary>
		public int findEvMsg_;

		/// <summary>新規入手フラグ。</summary>
		public sbyte new_;

		/// <summary>所持数。</summary>
		public int num_;
		
		/// <summary>建造物の面積の大きさ。</summary>
		public sbyte find_ = 1;
		
		/// <summary>NEWを切る。</summary>
		public sbyte newDelete_ = 1;
		

		/// <summary>ライフラインのチェックを省略した街で、活動制限する場合に見る、航空機発着地の空港チップ種ID。</summary>
		public const int VEHICLE_PORT_NONE = 0;
		
		/// <summary>ライフラインのチェックを省略した街で、活動制限する場合に見る、航空機発着地の空港チップ種ID。</summary>
		public const int VEHICLE_PORT_WHARF = 1;
		
		/// <summary>ライフラインのチェックを省略した街で、活動制限する場合に見る、航空機発着地の空港チップ種ID。</summary>
		public const int VEHICLE_PORT_HELIPORT = 2;
		
		/// <summary>ライフラインのチェックを省略した街で、活動制限する場合に見る、航空機発着地の空港チップ種ID。</summary>
		public const int VEHICLE_PORT_BUSSTOP = 3;
		
		/// <summary>ライフラインのチェックを省略した街で、活動制限する場合に見る、航空機発着地の空港チップ種ID。</summary>
		public const int VEHICLE_PORT_STATION = 4;
		
		/// <summary>ライフラインのチェックを省略した街で、活動制限する場合に見る、航空機発着地の空港チップ種ID。</summary>
		public const int VEHICLE_PORT_END = 5;
		
		
		/// <summary>ビルド種ID=建物</summary>
		public const int BUILD_TYPE_BUILD = 0;
		
		/// <summary>ビルド種ID=自然</summary>
		public const int BUILD_TYPE_PLANT = 1;
		
		
		/// <summary>パラメタID=文明度</summary>
		public const int PARAM_CIVILIZATION = 0;

		/// <summary>パラメタID=家にいる時間。</summary>
		public const int PARAM_AT_HOME = 1;

		/// <summary>パラメタID=電力効率</summary>
		public const int PARAM_ENERGY = 2;

		/// <summary>パラメタID=景観値</summary>
		public const int PARAM_SEE = 3;

		/// <summary>パラメタID=END</summary>
		public const int PARAM_END = 4;


		/// <summary>２０パーセント分の追加費用で破棄。</summary>
		public const int REPLACE_COST = 20;
		
		/// <summary>建造を可能にするビット値。</summary>
		public const int BUILD_INFO_BUILD_OK = 1 << 0;
		
		/// <summary>盤面撤去を可能にするビット値。</summary>
		public const int BUILD_INFO_REMOVE = 1 << 1;

		/// <summary>ビーチに建造可能。</summary>
		public const int BUILD_PLACE_BEACH = 1 << 0;
		
		/// <summary>海に建造可能。</summary>
		public const int BUILD_PLACE_SEA = 1 << 1;
		
		/// <summary>川に建造可能。</summary>
		public const int BUILD_PLACE_RIVER = 1 << 2;

		/// <summary>建造物に建造可能。</summary>
		public const int BUILD_PLACE_BUILD = 1 << 3;
		
		
		/// <summary>カテゴリID=建物。</summary>
		public const int CATEGORY_BUILD = 0;

		/// <summary>カテゴリID=自然物。</summary>
		public const int CATEGORY_NATURE = 1;

		/// <summary>カテゴリID=カード。</summary>
		public const int CATEGORY_CARD = 2;

		/// <summary>カテゴリID=END</summary>
		public const int CATEGORY_END = 3;

		/// <summary>カテゴリ名</summary>
		public static string[] CATEGORY_STR = { "設備", "建物", "自然" };
		
		/// <summary>深度値表示で、高さ見本に合わせる値を得る。</summary>
		/// <param name="height">高さ</param>
		public static int GetDepthHeight(int height) {
			// Scales a height against the top step of heightList (46). AppData.GetRatio(height,
			// 46) is multiplied by the constant TYPE_GACHA_SHOP (29), divided by 100, then
			// multiplied by 3 and divided by 4. All of this is integer arithmetic, so each step
			// truncates. For example, if GetRatio returned 100 the result is 29 * 100 / 100 * 3 /
			// 4 = 87 / 4 = 21.
			return ChipModel.TYPE_GACHA_SHOP * main.AppData.GetRatio(height, ChipModel.heightList[ChipModel.heightList.Length - 1]) / 100 * 3 / 4;
		}
		
		/// <summary>文字列からデータ生成。</summary>
		/// <param name="str">文字列</param>
		/// <returns>モデルインスタンス</returns>
		public static ChipModel UnPack( string str ) {
			// apdat_ is shared by every chip and is set here on the first unpack. Draw, DrawType,
			// CheckType and the harvest methods read it, so they rely on it being set before they
			// run.
			if ( apdat_ == null ) {
				apdat_ = main.AppData.GetInstance();
			}
			ChipModel inst = new ChipModel();
			ext.util.StringArrayStream dat = new ext.util.StringArrayStream( str );
			// Fields are read strictly in the order the master string stores them.
			// StringArrayStream reads sequentially, so inserting, removing or reordering any line
			// here shifts every later field.
			inst.id_               = dat.GetInt();
			inst.name_             = dat.GetString();
			inst.menuTypeID_       = dat.GetByte();
			inst.sortID_           = dat.GetInt();
			inst.type_             = dat.GetByte();
			inst.heightType_       = dat.GetByte();
			inst.seb_              = dat.GetInt();
			inst.walkCost_         = dat.GetInt();
			inst.typeIcon_         = dat.GetByte();
			inst.removeChip_       = dat.GetByte();
			inst.buildInfo_        = dat.GetInt();
			inst.buildPlace_       = dat.GetInt();
			inst.firstGet_         = dat.GetInt();
			inst.noNumLimit_       = dat.GetInt();
			inst.buildCost_        = dat.GetInt();
			inst.buildTime_        = dat.GetInt();
			inst.harvestTime_      = dat.GetInt();
			inst.useSurvivalItem_  = dat.GetInt();
			// Each row of harvest_ is read as [0]=rate and [1]=index into apdat_.harvestList_ by
			// GetHarvestReserve, GetHarvest, GetHarvestList and DrawHarvestIcon.
			inst.harvest_          = dat.GetDoubleArray();
			inst.param_            = dat.GetShortArray();
			inst.inHide_           = dat.GetByte();
			inst.circleEffect_     = dat.GetByte();
			inst.guestBuilding_    = dat.GetByte();
			inst.guestPrice_       = dat.GetInt();
			inst.maintenanceCost_  = dat.GetInt();
			inst.shopRank_         = dat.GetInt();
			inst.shopBuyPrice_     = dat.GetInt();
			inst.shopSalePrice_    = dat.GetInt();
			inst.explain_          = dat.GetString();
			inst.houseHealPow_     = dat.GetInt();
			inst.houseAddWorkPow_  = dat.GetInt();
			inst.houseGrade_       = dat.GetInt();
			inst.findEvMsg_        = dat.GetInt();
			
			// A build time of zero is raised to one, so no unpacked chip has a zero build time; a
			// stored 0 becomes 1 and a stored 30 stays 30.
			if (inst.buildTime_ == 0) {
				inst.buildTime_ = 1;
			}
			return inst;
		}
		
		public override void Save( java.io.OutputStream os ) {
			// Only per-game state is saved, as byte, byte, int. Load must read the same three
			// values in the same order; the unpacked definition fields are not part of the save.
			util.StreamUtil.WriteByte( os, this.new_  );
			util.StreamUtil.WriteByte( os, this.find_ );
			util.StreamUtil.WriteInt ( os, this.num_  );
		}
		
		public override void Load( java.io.InputStream stream ) {
			// Mirrors Save exactly: new_, find_, then num_.
			this.new_ = util.StreamUtil.ReadByte( stream );
			this.find_ = util.StreamUtil.ReadByte( stream );
			this.num_ = util.StreamUtil.ReadInt( stream );
		}
		
		public override void NewGame() {
			// Resets per-game state before granting the starting stock. find_ goes back to 1 and
			// the count to zero, and only house chips start flagged as new.
			this.new_ = 0;
			this.find_ = 1;
			this.num_ = 0;
			if (this.type_ == TYPE_HOME) {
				this.new_ = 1;
			}
			
			// Going through Add instead of assigning num_ also clears find_ when firstGet_ is
			// positive. A firstGet_ of 0 leaves find_ at 1, and a negative one is clamped to 0.
			Add( firstGet_ );
		}
		
		/// <summary>個数を増減。負の値を入れると減る。</summary>
		/// <param name="num">個数</param>
		public void Add( int num ) {
			// A negative num subtracts. The total is clamped below at zero but has no upper limit
			// here; for example num_ 2 with Add(-5) gives 0.
			this.num_ += num;
			if ( this.num_ < 0 ) {
				this.num_ = 0;
			}
			
			// find_ is cleared to 0 as soon as the count is positive, and Add never sets it back
			// to 1, so it stays cleared once the chip has been owned. Only NewGame and Load set it
			// again.
			if (0 < this.num_) {
				this.find_ = 0;
			}
		}
		
		/// <summary>インスタンス描画</summary>
		/// <param name="g">ui.Graphics</param>
		/// <param name="x">x描画位置</param>
		/// <param name="y">y描画位置</param>
		public void Draw(ui.Graphics g, int ofx, int ofy) {
			// River chips are layered: the chip at SEA_INDEX in apdat_.chipModel_ is drawn first
			// at the same position, then the river's own animation on top of it. Swapping the two
			// calls would paint the base over the river.
			if (this.type_ == TYPE_RIVER) {
				ChipModel base_model = apdat_.chipModel_[SEA_INDEX];
				apdat_.resChip_.DrawSeb(g, ofx, ofy, base_model.seb_);
			}
			apdat_.resChip_.DrawSeb(g, ofx, ofy, this.seb_);
		}
		
		/// <summary>インスタンス描画</summary>
		/// <param name="g">ui.Graphics</param>
		/// <param name="x">x描画位置</param>
		/// <param name="y">y描画位置</param>
		/// <param name="frame">アニメフレーム</param>
		public void Draw(ui.Graphics g, int x, int y, int frame) {
			// Same layering as the other Draw overload. Only the river's own animation receives
			// frame; the sea base is drawn without it.
			if (this.type_ == TYPE_RIVER) {
				ChipModel base_model = apdat_.chipModel_[SEA_INDEX];
				apdat_.resChip_.DrawSeb(g, x, y, base_model.seb_);
			}
			apdat_.resChip_.DrawSeb(g, x, y, this.seb_, frame);
		}
		
		/// <summary>種別ごとに描画。</summary>
		/// <param name="g">描画インスタンス</param>
		/// <param name="x">x描画位置</param>
		/// <param name="y">y描画位置</param>
		public void DrawType(ui.Graphics g, int x, int y) {
			// -1 means no type icon. Home maps to frame 0, hotel to 1, farm and stray house share
			// 2, shop is 3 and tour is 4; any other type returns without drawing.
			int img_index = -1;
			if (this.type_ == TYPE_HOME) {
				img_index = 0;
			}
			if (this.type_ == TYPE_HOTEL) {
				img_index = 1;
			}
			if (this.type_ == TYPE_FARM || this.type_ == TYPE_ENEMY_HOUSE) {
				img_index = 2;
			}
			if (this.type_ == TYPE_SHOP) {
				img_index = 3;
			}
			if (this.type_ == TYPE_TOUR) {
				img_index = 4;
			}
			if (img_index == -1) {
				return;
			}
			
			// Passes the value of TYPE_MINE (12) and the chosen img_index to
			// resWindowItem_.DrawSeb.
			apdat_.resWindowItem_.DrawSeb( g, x, y, ChipModel.TYPE_MINE, img_index );
		}

		/// <summary>種別ごとに降りてくる効果アイコン描画</summary>
		/// <param name="g">描画インスタンス</param>
		/// <param name="x">x描画位置</param>
		/// <param name="y">y描画位置</param>
		public void DrawBuildIcon(ui.Graphics g, int x, int y) {
		}


		/// <summary>ビットチェック。</summary>
		/// <param name="flag">検索対象。</param>
		/// <param name="bit">チェックビット値。</param>
		public bool BitCheck( int flag, int bit ) {
			// True when any bit of bit is also set in flag, so a multi-bit mask passes if just one
			// bit matches. For example flag 5 and bit 6 share bit 4 and give true.
			return ( ( flag & bit ) != 0 );
		}

		/// <summary>種別が、引数で指定した種別と等しいか。(例外チェック付き。)</summary>
		/// <param name="type">種別値</param>
		/// <returns>結果(true/false)</returns>
		public bool CheckType( int type ) {
			// Without a player, every type is compared directly. With a player, paved roads before
			// event flag 2, and rail roads or stations before event flag 3, answer only to
			// TYPE_PERFECT_BLUE. For example, an unflagged station gives false for
			// CheckType(TYPE_STATION) and true for CheckType(TYPE_PERFECT_BLUE).
			if (apdat_.player_ != null) {
				if (this.type_ == TYPE_PAVED_ROAD && apdat_.player_.CheckEventFlag(2) == false) {
					return ( TYPE_PERFECT_BLUE == type );
				} else if (this.type_ == TYPE_RAIL_ROAD || this.type_ == TYPE_STATION) {
					if (apdat_.player_.CheckEventFlag(3) == false) {
						return ( TYPE_PERFECT_BLUE == type );
					}
				}
			}
			// Reached when there is no player, when the relevant flag is set, or when the chip is
			// any other type.
			return ( this.type_ == type );
		}

		/// <summary>種別が、引数で指定した種別と等しいか。(例外チェック無し。)</summary>
		/// <param name="type">種別値</param>
		/// <returns>結果(true/false)</returns>
		public bool CheckOriginalType( int type ) {
			// Compares the stored type directly, skipping the event-flag masking that CheckType
			// applies.
			return ( this.type_ == type );
		}

		/// <summary>種別を得る。</summary>
		/// <returns>種別値</returns>
		public int GetOriginalType() {
			return this.type_;
		}

		/// <summary>家チップ種別に一致しているかどうか。</summary>
		public bool IsHouseChip() {
			// Stray houses count as houses here, unlike CheckType(TYPE_HOME).
			return ( ( this.type_ == ChipModel.TYPE_HOME ) || ( this.type_ == ChipModel.TYPE_ENEMY_HOUSE ) );
		}

		/// <summary>収穫情報リストを確認する。</summary>
		/// <returns>true=収穫可能。false=収穫不可能。</returns>
		public bool IsHarvest() {
			// GetHarvestList checks this first. GetHarvestReserve does not, so it needs harvest_
			// to be non-null and non-empty before it is called.
			return ( ( this.harvest_ != null ) && ( 0 < this.harvest_.Length ) );
		}
		
		/// <summary>確率判定を行い、収穫のリザーブインデックスを得る。</summary>
		/// <returns>収穫のリザーブインデックス</returns>
		public int GetHarvestReserve() {
			// Picks a random row and keeps it if a roll from GetRandInt(101) is at most that row's
			// rate in column 0, so rows with higher rates win more often. After 1000 failed tries
			// it falls back to row 0, so the method always returns.
			for ( int i = 0; i < 1000; i++ ) {
				int reserve = main.AppData.GetRandInt( this.harvest_.Length );
				if ( main.AppData.GetRandInt( 100 + 1 ) <= this.harvest_[reserve][0] ) {				
					return reserve;
				}
			}
			return 0;
		}
		
		/// <summary>確率判定を行い、収穫リストの内容を得る。</summary>
		/// <param name="index">収穫の場合は０始まり。sortの場合は１始まり。</param>
		/// <returns>収穫リストの内容</returns>
		public int GetHarvest( int index ) {
			// Chooses a row of the harvest list selected by harvest_[index][1], using column 1 of
			// each script row as that row's rate.
			int harvest = 0;
			try {
				int[][] list = apdat_.harvestList_[this.harvest_[index][1]].script_;
				int column = 1;//確率の列
				// Walks the rows in order, up to 100 times, and returns the first row whose roll
				// from AppData.Random(101) is at most its rate, so earlier rows get the first
				// chance on each pass. If no row passes in 100 passes, the loop ends and harvest
				// stays 0.
				if ( 1 < list.Length ) {
					for ( int i = 0; i < 100; i++ ) {
						for ( int j = 0; j < list.Length; j++ ){
							int value = main.AppData.Random( 100 + 1 );
							if ( value <= list[j][column] ){
								return j;
							}
						}
					}
				} else {
					//収穫リストの内容が一つしか無い場合は確率抽選無しで0を返す。
					return 0;
				}
			} catch ( System.Exception ) {
				// Any exception, such as an index outside harvest_ or harvestList_, yields row 0
				// instead of propagating.
				harvest = 0;
			}
			return harvest;
		}
		
		
		/// <summary>収穫情報、収穫フレーム情報を作成して、フレーム種別毎のフレーム番号を返す。(収穫ダイアログのアイコンフレーム描画で使用。)</summary>
		/// <returns>int[]=フレーム番号。</returns>
		public int[] GetHarvestList() {
			// Chips without harvest rows get null.
			if ( ! IsHarvest() ) {
				return null;
			}
			
			// Each harvest list contributes a Vector of int[] pairs from GetHarvestInfo, read
			// below as [0]=frame kind and [1]=frame count.
			java.util.Vector vharvest = new java.util.Vector();
			for ( int index = 0; index < this.harvest_.Length; index++ ) {
				vharvest.AddElement( apdat_.harvestList_[this.harvest_[index][1]].GetHarvestInfo() );
			}
			
			//最大の値を抽出するので、フィールドで管理しておく必要は無しです。
			int[] frames = new int[ 3 ];
			// Keeps the largest count for each frame kind across all lists. Kinds must be 0, 1 or
			// 2 to fit the three slots.
			for ( int i = 0; i < vharvest.Size(); i++ ) {
				java.util.Vector sub = (java.util.Vector)vharvest.ElementAt( i );
				for ( int j = 0; j < sub.Size(); j++ ) {
					int[] info = (int[])sub.ElementAt( j );
					if ( frames[info[0]] < info[1] ) {
						frames[info[0]] = info[1];
					}
				}
			}
			// Each positive maximum is halved with a floor of 1, and zero stays zero. For example
			// 7 becomes 3, 2 becomes 1, and 1 halves to 0 and is raised back to 1.
			for ( int i = 0; i < frames.Length; i++ ) {
				if ( 0 < frames[i] ) {
					frames[i] = frames[i] / 2;
					if ( frames[i] <= 0 ) {
						frames[i] = 1;
					}
				}
			}

			return frames;
		}
		
		/// <summary>収穫インデックスの最初の収穫品アイコンを描画する。</summary>
		/// <param name="g">描画インスタンス</param>
		/// <param name="index">収穫品配列のインデックス</param>
		/// <param name="x">x位置</param>
		/// <param name="y">y位置</param>
		public void DrawHarvestIcon( ui.Graphics g, int index, int x, int y ) {
			// Both the harvest_ row and the harvestList_ index it points to are bounds-checked
			// with AppData.CheckLength; an out-of-range value draws nothing.
			if ( ! main.AppData.CheckLength( this.harvest_, index ) ) {
				return;
			}
			if ( ! main.AppData.CheckLength( apdat_.harvestList_, this.harvest_[ index ][ 1 ] ) ) {
				return;
			}
			
			apdat_.harvestList_[this.harvest_[index][1]].DrawIcon( g, x, y );
		}

		/// <summary>航空機発着地の空港チップ種ID種ID値を得る。</summary>
		/// <returns>航空機発着地の空港チップ種ID値。０で無し。</returns>
		public int GetVehiclePort() {
			// Uses CheckType, so a masked station (event flag 3 unset) is not matched and yields
			// VEHICLE_PORT_NONE.
			if ( this.CheckType( ChipModel.TYPE_WHARF ) ) {
				return ChipModel.VEHICLE_PORT_WHARF;
			} else if ( this.CheckType( ChipModel.TYPE_HELIPORT ) ) {
				return ChipModel.VEHICLE_PORT_HELIPORT;
			} else if ( this.CheckType( ChipModel.TYPE_BUSSTOP ) ) {
				return ChipModel.VEHICLE_PORT_BUSSTOP;
			} else if ( this.CheckType( ChipModel.TYPE_STATION ) ) {
				return ChipModel.VEHICLE_PORT_STATION;
			}
			
			return ChipModel.VEHICLE_PORT_NONE;
		}
		
		/// <summary>盤面上の種別により、建造種ビルドIDを得る。</summary>
		public int GetBuildType() {
			int build_id;
			// Only TYPE_NATURE maps to BUILD_TYPE_PLANT. Every other type, including rivers, trees
			// and soil, counts as a building.
			if ( this.type_ == TYPE_NATURE ) {
				build_id = ChipModel.BUILD_TYPE_PLANT;
			} else {
				build_id = ChipModel.BUILD_TYPE_BUILD;
			}
			
			return build_id;
		}

		/// <summary>建造、撤去情報のビットチェック用。</summary>
		/// <param name="bit">チェックビット値。</param>
		/// <returns>結果(true/false)</returns>
		public bool CheckBuildInfo( int bit ) {
			return util.BitUtil.Check( this.buildInfo_, bit );
		}
		
		/// <summary>建造場所のビットチェック用。</summary>
		/// <param name="bit">チェックビット値。</param>
		/// <returns>結果(true/false)</returns>
		public bool CheckBuildPlace( int bit ) {
			return util.BitUtil.Check( this.buildPlace_, bit );
		}
		
		/// <summary>カテゴリ値を得る。</summary>
		/// <returns>カテゴリ定数</returns>
		public int Category() {
			// The category is the stored menu type ID as is, with no range check against
			// CATEGORY_END.
			return this.menuTypeID_;
		}
		
		/// <summary>ショップ情報か。</summary>
		/// <returns>true=ショップ情報。false=非ショップ情報。</returns>
		public bool IsShop() {
			// A chip counts as a shop item only when rank, buy price and sale price are all zero
			// or more; any one negative value excludes it.
			return !( this.shopRank_ < 0 || this.shopBuyPrice_ < 0 || this.shopSalePrice_ < 0 );
		}
		
		/// <summary>収穫値の変化する建造物(果樹、原木、土壌)か。</summary>
		/// <returns>true=収穫値の変化する建造物。false=収穫値の変化しない建造物。</returns>
		public bool IsExHarvestChip() {
			return ( ( this.type_ == ChipModel.TYPE_FRUIT_TREE ) || ( this.type_ == ChipModel.TYPE_WOOT_TREE ) || ( this.type_ == ChipModel.TYPE_SOIL ) );
		}
		
		/// <summary>フィールド画面でモデルを隠し込み表示に変更しない盤上チップ種か。</summary>
		/// <returns>true=対象。false=対象外。</returns>
		public bool IsNoAnimeModel() {
			// True for sea, beach, river, road, wharf, houses, the masking type, harvest-changing
			// chips and menu shop chips. The menu shop test goes through CheckType, while the
			// other tests compare the stored type.
			return ( this.type_ == TYPE_SEA || this.type_ == TYPE_PERFECT_BLUE ||  this.type_ == TYPE_BEACH || this.type_ == TYPE_RIVER || this.type_ == TYPE_HOME || this.type_ == TYPE_ENEMY_HOUSE || this.type_ == TYPE_ROAD || this.type_ == TYPE_WHARF || IsExHarvestChip() || IsMenuShopChip() );
		}

		/// <summary>
		/// True for card, quest and item shops, tested through CheckType so the same event-flag
		/// masking applies.
		/// </summary>
		public bool IsMenuShopChip() {
			return ( CheckType( ChipModel.TYPE_GACHA_SHOP ) || CheckType( ChipModel.TYPE_GOLD_SHOP ) || CheckType( ChipModel.TYPE_ITEM_SHOP ) );
		}
	}
}
