/*
 * Holds one search course. UnPack reads its definition in a fixed order, and Save and Load keep
 * only hide_ and clearNum_ per game. During a search the course loads its background resources,
 * rolls an enemy group from the normal groups plus the extended groups for the current time zone,
 * and rolls find results from the rock, wood, casket and grass tables. Both kinds of roll repeat a
 * random pick until a rate test passes. The static GetInfo turns the chosen table row into an
 * event record tagged with a GET_EVENT_TYPE constant.
 */
using util = kairo.unity.util;
using ui = kairo.unity.ui;

namespace data {
	/// <summary>コースモデル</summary>
	public class Course: BaseData {
		
		private const int LENGTH = 480;

//イベント配列用の定数//
		
		/// <summary>ポイント取得。</summary>
		public const int GET_EVENT_TYPE_POINT = 0;
		
		/// <summary>所持品取得。</summary>
		public const int GET_EVENT_TYPE_ITEM = 1;
		
		/// <summary>装備品取得。</summary>
		public const int GET_EVENT_TYPE_EQUIP = 2;
		
		/// <summary>建造物取得。</summary>
		public const int GET_EVENT_TYPE_BUILD = 3;
		
		/// <summary>お金。</summary>
		public const int GET_EVENT_TYPE_MONEY = 4;

		public const int GET_EVENT_TYPE_ENEMY = 5;
		
		public const int GET_EVENT_TYPE_RESEARCH = 6;
		
		/// <summary>地上を捜索する。</summary>
		public const int BACK_MOVE_TYPE_GROUND = 0;
		
		/// <summary>水上を捜索する。</summary>
		public const int BACK_MOVE_TYPE_WATER = 1;
		
		/// <summary>名前</summary>
		public string name_ = string.Empty;

		/// <summary>エリアのインデックス。-1で無し。</summary>
		public int areaIndex_ = -1;

		/// <summary>通常は表示しないエリア。0=表示しない。1=表示。</summary>
		public sbyte hide_;

		/// <summary>コース属性</summary>
		public int attribute_;

		/// <summary>捜索背景画像ＩＤ</summary>
		public int searchBackImg_;

		/// <summary>捜索背景移動タイプ</summary>
		public int searchBackMove_;

		/// <summary>捜索距離。負=制限なし/０以上=m単位の距離。</summary>
		public int searchLength_;
		
		/// <summary>奇襲の発生率</summary>
		public int surpriseEnemy_;
		
		/// <summary>イベント回数。インターバル回数が終わるとランダムイベント発生数。</summary>
		public int[] eventNum_;
		
		/// <summary>最初のイベントから次のイベントまでの間隔（短）。最初は５ｍ後。</summary>
		public int[] eventInterval_;

		/// <summary>固定イベント配列。[n][0=イベント種、1=イベントＩＤ、ｼｰﾝ]</summary>
		public int[][] fixEvent_;
		
		//ランダムイベント配列。[n][0=確率、1=イベント種、2=イベントＩＤ、ｼｰﾝ]
		public int[][] randomEvent_;

		/// <summary>バトル背景。-1=背景無し。以外=バトル画像のＩＤ値。</summary>
		public int battleBack_;


		//バトル配列。[n][0=確率、1=バトルＩＤ]

		/// <summary>グループ通常配列</summary>
		public int[][] battleGroup_;

		/// <summary>グループ拡張配列</summary>
		public int[][] battleExtGroup_;

		/// <summary>アイテム入手用：ポイント配列[0=確率][1=ポイントインデックス][2=最小値][3=最小値]。</summary>
		public int[][] getPoint_;

		/// <summary>アイテム入手用：お宝配列[0=確率][1=お宝ID][2=発見の説明文ＩＤ]。</summary>
		public int[][] getCasket_;

		/// <summary>アイテム入手用：岩アイテム配列[0=確率][1=アイテム取得量][2=ショップランク][3=一個の値段][4=指定無し]。</summary>
		public int[][] getRock_;

		/// <summary>アイテム入手用：木アイテム配列[0=確率][1=アイテム取得量][2=ショップランク][3=一個の値段][4=指定無し]。</summary>
		public int[][] getWood_;

		/// <summary>アイテム入手用：草アイテム配列[0=確率][1=アイテム取得量][2=ショップランク][3=一個の値段][4=指定無し]。</summary>
		public int[][] getGrass_;

		/// <summary>クリア回数。</summary>
		public int clearNum_;
		
		/// <summary>エリア毎のレベル値。０以外でＬｖ固定。</summary>
		public int areaTmpLv_;

		/// <summary>文字列からデータ生成。</summary>
		/// <param name="s">文字列</param>
		/// <returns>モデルインスタンス</returns>
		public static Course UnPack( string s ) {
			// Sets the shared apdat_ that ChoiceEnemyGroupIndex and GetArea read.
			if ( apdat_ == null ) {
				apdat_ = main.AppData.GetInstance();
			}
			ext.util.StringArrayStream dat = new ext.util.StringArrayStream( s );
			// Fields are read in stored order. areaIndex_ and clearNum_ are not in the string, so
			// areaIndex_ stays -1 after unpacking.
			return new Course(){
				id_              = dat.GetInt(),
				name_            = dat.GetString(),
				hide_            = dat.GetByte(),
				attribute_       = dat.GetInt(),
				searchBackImg_   = dat.GetInt(),
				searchBackMove_  = dat.GetInt(),
				searchLength_    = dat.GetInt(),
				surpriseEnemy_   = dat.GetInt(),
				eventNum_        = dat.GetIntArray(),
				eventInterval_   = dat.GetIntArray(),
				fixEvent_        = dat.GetDoubleArray(),
				randomEvent_     = dat.GetDoubleArray(),
				battleBack_      = dat.GetInt(),
				battleGroup_     = dat.GetDoubleArray(),
				battleExtGroup_  = dat.GetDoubleArray(),
				getPoint_        = dat.GetDoubleArray(),
				getCasket_       = dat.GetDoubleArray(),
				getRock_         = dat.GetDoubleArray(),
				getWood_         = dat.GetDoubleArray(),
				getGrass_        = dat.GetDoubleArray()
			};
		}
		
		/// <summary>ゲーム開始時に呼んで初期化。</summary>
		public override void NewGame() {
			this.clearNum_ = 0;
		}
		
		/// <summary>セーブ時に呼ばれる。</summary>
		/// <param name="os">セーブストリーム</param>
		public override void Save( java.io.OutputStream os ) {
			// Writes a byte then an int; Load reads them back in the same order.
			util.StreamUtil.WriteByte( os, this.hide_ );
			util.StreamUtil.WriteInt( os, this.clearNum_ );
		}
		
		/// <summary>ロード時に呼ばれる。</summary>
		/// <param name="stream">ロードストリーム</param>
		public override void Load( java.io.InputStream stream ) {
			this.hide_ = util.StreamUtil.ReadByte( stream );
			this.clearNum_ = util.StreamUtil.ReadInt( stream );
		}

		/// <summary>リソース情報を読み込む。</summary>
		/// <returns>リソースインスタンス</returns>
		public ui.ResourceManager LoadResource() {
			// Both IDs are padded to two characters with '0' by FormatString before being placed
			// in the resource file names.
			string imgID = util.StringUtil.FormatString( "" + this.searchBackImg_, 2, '0' );
			string sebID = util.StringUtil.FormatString( "" + this.searchBackMove_, 2, '0' );
			ui.ResourceManager res = new ui.ResourceManager( "img" + imgID + ".inf", "seb" + sebID + ".inf", null, null, null, null, null );
			res.Load( kairo.unity.io.RecordStore.ReadRecord( 1, 20 ), 3 );
			return res;
		}

		/// <summary>通常グループと拡張グループから戦闘配列を選んで、インデックスを返す。</summary>
		/// <returns>int[2]。[0]=バトル配列のインデックス。[1]=Ext(拡張グループ)の場合はTimeZone値。他の場合は-1。</returns>
		public int[] ChoiceEnemyGroupIndex() {
			java.util.Vector list = new java.util.Vector();
			// Each candidate is stored as {row, time zone}, where row is [0]=battle ID and
			// [1]=rate; normal groups carry -1 as their time zone. battleGroup_ must not be null.
			for ( int i = 0; i < this.battleGroup_.Length; i++ ) {//通常分格納。
				list.AddElement( new object[]{ this.battleGroup_[i], new java.lang.JInteger( -1 ) } );
			}
			
			if ( this.battleExtGroup_ != null ) {
				int timeZone = apdat_.GetTimeZone();
				for ( int i = 0; i < this.battleExtGroup_.Length; i++ ) {//拡張分格納。
					// Extended rows are [0]=time zone, [1]=battle ID and [2]=rate. Only rows
					// matching the current zone are added, reshaped into the same {ID, rate} form.
					if ( this.battleExtGroup_[i][0] == timeZone ) {
						list.AddElement( new object[]{ new int[]{ this.battleExtGroup_[i][1], this.battleExtGroup_[i][2] }, new java.lang.JInteger( timeZone ) } );
					}
				}
			}
			
			int[] ret = new int[]{ -1, -1 };
			// Repeats a random pick until a roll from GetRandInt(101) is at most the candidate's
			// rate, so the loop ends only once some candidate passes. It needs at least one
			// candidate whose rate can pass. The result pairs the battle ID with -1 or with the
			// matching time zone.
			while ( ret[0] == -1 ) {
				int reserve_index = main.AppData.GetRandInt( list.Size() );
				object[] record = (object[])list.ElementAt( reserve_index );
				int[] route = (int[])record[0];
				int timezone_index = ((java.lang.JInteger)record[1]).IntValue();
				if ( main.AppData.GetRandInt( 100 + 1 ) <= route[1] ) {
					ret[0] = route[0];
					ret[1] = timezone_index;
				}
			}
			return ret;
		}

		/// <summary>探索距離を得る。</summary>
		/// <returns>探索距離</returns>
		public int GetLength() {
			return this.searchLength_;
		}
		
		/// <summary>進行速度を得る。</summary>
		/// <returns>進行速度</returns>
		public float GetMoveSpeed() {
			// The speed is fixed for every course; no field affects it.
			return 1.625f;
		}
		
		/// <summary>岩入手情報を得る。[0]=入手アイテム種ID値(0=経験値、1=トレジャーＩＤ、2=装備品ＩＤ、3=設備Id、4=お金、5=敵捕獲、6=開発値)。[1]=(0o=経験値 => 経験値規模計算式ＩＤ値。1o=トレジャーＩＤ => NULL(無し)。2o=装備品ＩＤ => NULL(無し)。3o=設備ID => NULL(無し)。4o=お金 => お金規模計算式ＩＤ値。5o=敵捕獲 => NULL無し。6o=開発値 => 開発値規模計算式ＩＤ値。)</returns>
		public int[] GetRockInfo() {
			return GetInfo( this.getRock_ );
		}
		
		/// <summary>木入手情報を得る。[0]=入手アイテム種ID値(0=経験値、1=トレジャーＩＤ、2=装備品ＩＤ、3=設備Id、4=お金、5=敵捕獲、6=開発値)。[1]=(0o=経験値 => 経験値規模計算式ＩＤ値。1o=トレジャーＩＤ => NULL(無し)。2o=装備品ＩＤ => NULL(無し)。3o=設備ID => NULL(無し)。4o=お金 => お金規模計算式ＩＤ値。5o=敵捕獲 => NULL無し。6o=開発値 => 開発値規模計算式ＩＤ値。)</returns>
		public int[] GetWoodInfo() {
			return GetInfo( this.getWood_ );
		}
		
		/// <summary>お宝入手情報を得る。[0]=入手アイテム種ID値(0=経験値、1=トレジャーＩＤ、2=装備品ＩＤ、3=設備Id、4=お金、5=敵捕獲、6=開発値)。[1]=(0o=経験値 => 経験値規模計算式ＩＤ値。1o=トレジャーＩＤ => NULL(無し)。2o=装備品ＩＤ => NULL(無し)。3o=設備ID => NULL(無し)。4o=お金 => お金規模計算式ＩＤ値。5o=敵捕獲 => NULL無し。6o=開発値 => 開発値規模計算式ＩＤ値。)</returns>
		public int[] GetCasketInfo() {
			return GetInfo( this.getCasket_ );
		}
		
		/// <summary>草入手情報を得る。[0]=入手アイテム種ID値(0=経験値、1=トレジャーＩＤ、2=装備品ＩＤ、3=設備Id、4=お金、5=敵捕獲、6=開発値)。[1]=(0o=経験値 => 経験値規模計算式ＩＤ値。1o=トレジャーＩＤ => NULL(無し)。2o=装備品ＩＤ => NULL(無し)。3o=設備ID => NULL(無し)。4o=お金 => お金規模計算式ＩＤ値。5o=敵捕獲 => NULL無し。6o=開発値 => 開発値規模計算式ＩＤ値。)</returns>
		public int[] GetGrassInfo() {
			return GetInfo( this.getGrass_ );
		}

		/// <summary>入手情報を得る。[0]=入手アイテム種ID値(0=経験値、1=トレジャーＩＤ、2=装備品ＩＤ、3=設備Id、4=お金、5=敵捕獲、6=開発値)。[1]=(0o=経験値 => 経験値規模計算式ＩＤ値。1o=トレジャーＩＤ => NULL(無し)。2o=装備品ＩＤ => NULL(無し)。3o=設備ID => NULL(無し)。4o=お金 => お金規模計算式ＩＤ値。5o=敵捕獲 => NULL無し。6o=開発値 => 開発値規模計算式ＩＤ値。)</returns>
		public int[] GetInfo( int[][] info ) {
			// A null or empty table returns null, meaning nothing is found.
			if ( info == null || info.Length == 0 ) {
				return null;
			}
		
			int reserve_index = -1;
			// Uses the same rate test as ChoiceEnemyGroupIndex, with column 0 as the rate, and
			// keeps drawing rows until one passes.
			while ( reserve_index == -1 ) {//一つだけ当選して入手。
				int random_index = main.AppData.GetRandInt( info.Length );
				int rate = info[ random_index ][ 0 ];
				if ( main.AppData.GetRandInt( 100 + 1 ) <= rate ) {
					reserve_index = random_index;
				}
			}
			
			int[] dat = info[ reserve_index ];
			
			return GetInfo( dat );
		}

		public static int[] GetInfo(int[] dat){
			// Column 1 selects the kind. Kind 0 returns three values: the event type, dat[2], and
			// an amount rolled between dat[3] and dat[4]. Kinds 1 to 6 return the event type and
			// dat[2], and any other kind returns null. For example, {50, 4, 300} gives
			// {GET_EVENT_TYPE_MONEY, 300}.
			if ( dat[ 1 ] == 0 ) {//経験値
				return new int[]{ Course.GET_EVENT_TYPE_POINT, dat[ 2 ], main.AppData.GetRand( dat[ 3 ], dat[ 4 ] ) };
			}
			if ( dat[ 1 ] == 1 ) {//トレジャー
				return new int[]{ Course.GET_EVENT_TYPE_ITEM, dat[ 2 ] };
			}
			if ( dat[ 1 ] == 2 ) {//装備品
				return new int[]{ Course.GET_EVENT_TYPE_EQUIP, dat[ 2 ] };
			}
			if ( dat[ 1 ] == 3 ) {//設備
				return new int[]{ Course.GET_EVENT_TYPE_BUILD, dat[ 2 ] };
			}
			if ( dat[ 1 ] == 4 ) {//お金
				return new int[]{ Course.GET_EVENT_TYPE_MONEY, dat[ 2 ] };
			}
			if ( dat[ 1 ] == 5 ) {//敵捕獲
				return new int[]{ Course.GET_EVENT_TYPE_ENEMY, dat[ 2 ] };
			}
			if ( dat[ 1 ] == 6 ) {//開発値
				return new int[]{ Course.GET_EVENT_TYPE_RESEARCH, dat[ 2 ] };
			}
			return null;
		}
		
		/// <summary>このコースが属するエリア情報を返す。</summary>
		/// <returns>エリアインスタンス(null=エリア無し。)</returns>
		public Area GetArea() {
			// A negative index, including the -1 that UnPack leaves, returns null. Otherwise
			// areaIndex_ indexes apdat_.areaList_ with no bounds check.
			if ( this.areaIndex_ < 0 ) {
				return null;
			}
			return apdat_.areaList_[ this.areaIndex_ ];
		}
	}
}
