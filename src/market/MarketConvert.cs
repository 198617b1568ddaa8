/*
 * Holds the store item catalogue parsed from newline-separated text. dataAry holds item
 * definitions, each with a type and a name and price per language. listAry groups product entries
 * by the dataAry index they point to, and AnalyzeMarketItems sorts each group by itemID_.
 * SetCsvInfo parses key=value lines into a CSV version and two status strings, and reports whether
 * the version changed. The version lives in a static Property saved to and loaded from record
 * RSMARKET_LIST of store 2; Setup must run first because every later step uses save_.
 */
using System;
using java.util;
using kairo.unity.io;
using kairo.common.cfg;
using kairo.unity.util;
using java.lang;
using ext.util;
//===============================================================
// マーケット情報変換クラス
//===============================================================
namespace market
{
public class MarketConvert {


	//-----------------------------------------------------------------
	// マーケットのリストを格納する場所
	// アイテム DB
	//-----------------------------------------------------------------
	public class MarketConvertData {

		/// <summary>
		/// A value of 0 marks a debug-only entry, which AnalyzeMarketItems drops unless
		/// Config.DEBUG is set.
		/// </summary>
		public sbyte debug_;
		public int type_;
		public int managed_;

		public const int TYPE_AD_OFF = 0;
		public const int TYPE_MEDAL_10 = 1;
		public const int TYPE_MEDAL_35 = 2;
		public const int TYPE_MEDAL_100 = 3;
		public const int TYPE_MEDAL_200 = 4;
		public const int TYPE_MEDAL_500 = 5;

		/// <summary>
		/// Normal, DEBUG and CHECK variants map to the same count, so 2, 102 and 108 all return 35.
		/// Ad-off and unknown types return -1.
		/// </summary>
		public static int GetTypeToMedal(int type){
			if(type == TYPE_MEDAL_10){
				return 10;
			}else if(type == TYPE_MEDAL_35){
				return 35;
			}else if(type == TYPE_MEDAL_100){
				return 100;
			}else if(type == TYPE_MEDAL_200){
				return 200;
			}else if(type == TYPE_MEDAL_500){
				return 500;
			}else if(type == TYPE_MEDAL_10_DEBUG){
				return 10;
			}else if(type == TYPE_MEDAL_35_DEBUG){
				return 35;
			}else if(type == TYPE_MEDAL_100_DEBUG){
				return 100;
			}else if(type == TYPE_MEDAL_200_DEBUG){
				return 200;
			}else if(type == TYPE_MEDAL_500_DEBUG){
				return 500;
			}else if(type == TYPE_MEDAL_10_CHECK){
				return 10;
			}else if(type == TYPE_MEDAL_35_CHECK){
				return 35;
			}else if(type == TYPE_MEDAL_100_CHECK){
				return 100;
			}else if(type == TYPE_MEDAL_200_CHECK){
				return 200;
			}else if(type == TYPE_MEDAL_500_CHECK){
				return 500;
			}
			return -1;
		}

		/// <summary>
		/// True for 0, 100 and 106.
		/// </summary>
		public static bool IsAdOfftype(int type){
			if(type == TYPE_AD_OFF){
				return true;
			}else if(type == TYPE_AD_OFF_DEBUG){
				return true;
			}else if(type == TYPE_AD_OFF_CHECK){
				return true;
			}
			return false;
		}

		public const int TYPE_AD_OFF_DEBUG = 100;
		public const int TYPE_MEDAL_10_DEBUG = 101;
		public const int TYPE_MEDAL_35_DEBUG = 102;
		public const int TYPE_MEDAL_100_DEBUG = 103;
		public const int TYPE_MEDAL_200_DEBUG = 104;
		public const int TYPE_MEDAL_500_DEBUG = 105;

		public const int TYPE_AD_OFF_CHECK = 106;
		public const int TYPE_MEDAL_10_CHECK = 107;
		public const int TYPE_MEDAL_35_CHECK = 108;
		public const int TYPE_MEDAL_100_CHECK = 109;
		public const int TYPE_MEDAL_200_CHECK = 110;
		public const int TYPE_MEDAL_500_CHECK = 111;

		private String showNameJapanese_;
		private String showNameEnglish_;
		private int priceYen_;
		private int priceDollar_;
		public String explain_;
		
		private MarketConvertData(){
			
		}
		
		/// <summary>
		/// Fields are read in fixed order: debug byte, type, managed, Japanese name, English name,
		/// yen price, dollar price, explanation.
		/// </summary>
		public static MarketConvertData UnPack(String dat){
			StringArrayStream sar = new StringArrayStream(dat);
			MarketConvertData mcd = new MarketConvertData();
			mcd.debug_ = sar.GetByte();
			mcd.type_ = sar.GetInt();
			mcd.managed_ = sar.GetInt();
			mcd.showNameJapanese_ = sar.GetString();
			mcd.showNameEnglish_  = sar.GetString();
			mcd.priceYen_  = sar.GetInt();
			mcd.priceDollar_  = sar.GetInt();
			mcd.explain_  = sar.GetString();
			return mcd;
		}
		
		public String GetName(){
			return Language.Japanese() ? showNameJapanese_ : showNameEnglish_;
		}
		
		/// <summary>
		/// The yen price is used when the language is Japanese; otherwise the dollar price.
		/// </summary>
		public int GetPraice(){
			return Language.Japanese() ? priceYen_ : priceDollar_;
		}
	}

	//-----------------------------------------------------------------
	// リスト DB
	//-----------------------------------------------------------------
	public class MarketConvertList {

		public String productID_;
		/// <summary>
		/// Must be a valid index into dataAry, because GetData and DeveloperPayload index it
		/// directly.
		/// </summary>
		public int dataIndex_;
		public int itemID_;

		private MarketConvertList(){
			
		}

		/// <summary>
		/// The referenced data's type, a tab, then itemID_; type 3 with item 12 gives "3\t12".
		/// Market matches orders and purchases against this string.
		/// </summary>
		public String DeveloperPayload(){
			return "" + dataAry[dataIndex_].type_ + "\t" + itemID_;
		}

		public MarketConvertData GetData(){
			return dataAry[dataIndex_];
		}

		/// <summary>
		/// Fields are read in the order product ID, data index, item ID.
		/// </summary>
		public static MarketConvertList UnPack(String dat){
			StringArrayStream sar = new StringArrayStream(dat);
			MarketConvertList mcl = new MarketConvertList();
			mcl.productID_ = sar.GetString();
			mcl.dataIndex_ = sar.GetInt();
			mcl.itemID_ = sar.GetInt();
			return mcl;
		}
	}
	
	// csvから変換して入れ込む 変換データ格納場所
	// - 配列順: key Id で格納
	// - 1配列につき1キー
	// - ↑全体集計
	public static MarketConvertList[][] listAry = new MarketConvertList[0][];
	/// <summary>
	/// Both arrays start empty, so IsDataNone is true until AnalyzeMarketItems succeeds; listAry[i]
	/// holds the entries whose dataIndex_ is i.
	/// </summary>
	public static MarketConvertData[] dataAry = new MarketConvertData[0];

	//---------------------------------
	// 定義フィールド
	// - インフォーメーション CSVバージョンアップ : 0
	//   Key = ver
	// - 文字列 CSVインフォーメーション : 1 
	//   Key = ver , state_jp , state_en
	//   state[0] Key
	//   state[1] comamnd
	//---------------------------------
	public static readonly Property[] defSaveP_ = { };
	public const int SAVE_P_END = 0;
	public const int SAVE_I_CSV_VERSION = 0;
	public const int SAVE_S_CSV_DATA = 0;
	public const int SAVEB_END = 0;

	private const int CSV_INFO_VERSION = 0;
	private const int CSV_INFO_STATE_JP = 1;
	private const int CSV_INFO_STATE_EN = 2;

	/// <summary>
	/// -1 means no CSV version has been seen; SetCsvInfo compares against the stored value.
	/// </summary>
	private static int[] defSaveI_ = { -1 };
	private static long[] defSaveL_ = { };
	private static string[] defSaveS_ = { String.Empty };
	private static readonly byte[][] defSaveB_ = { };

	public static Property save_ = null;

	//---------------------------------
	// csvファイルの状態
	//---------------------------------
	public static String[] csvInfo_ = { "NG", "NG" };
	public static bool csvListEnable_ = false; // カタログなどの処理でデータがいるかチェック用
	
	public MarketConvert(){
	}

	//---------------------------------
	// セットアップ ( ゲーム開始時に1度だけ )
	//---------------------------------
	public static void Setup(){
		// InitSaveData must come first, because InitParams writes into save_.
		InitSaveData();
		InitParams();
	}

	//-----------------------------------------------------------------
	// ■セーブデータの初期化
	//-----------------------------------------------------------------
	public static void InitSaveData(){
		save_ = new Property(
			defSaveP_,
			defSaveI_,
			defSaveL_,
			defSaveS_,
			defSaveB_
			);
	}

	//-----------------------------------------------------------------
	// ■変数全て初期化
	//-----------------------------------------------------------------
	public static void InitParams(){
		// Clears the catalogue, the stored CSV string and version, and the status values back to
		// their start state.
		MarketConvert.listAry = new MarketConvertList[0][];
		MarketConvert.dataAry = new MarketConvertData[0];
		MarketConvert.save_.strs[SAVE_S_CSV_DATA] = String.Empty;
		MarketConvert.save_.ints[SAVE_I_CSV_VERSION] = -1;
		MarketConvert.csvInfo_ = new String[]{"NG", "NG"};
		MarketConvert.csvListEnable_ = false;
	}


	/// <summary>
	/// Each call resets both status strings to "NG", so a key missing from info reverts to "NG",
	/// and unknown keys are ignored. For "ver=5\nstate_jp=OK" the version becomes 5, csvInfo_[0]
	/// becomes "OK", and the result is true if the earlier version was, say, -1.
	/// </summary>
	public static bool SetCsvInfo(String info){
		String[] strs = StringUtil.Split(info, "\n");
		int preVer = MarketConvert.save_.ints[MarketConvert.SAVE_I_CSV_VERSION];
		MarketConvert.csvInfo_ = new String[]{"NG", "NG"};
		for(int i = 0 ; i < strs.Length ; i++){
			String[] state = StringUtil.Split(strs[i], "=");
			int index = GetCommandIndex(infoCommad, state[0]);
			if(index == CSV_INFO_VERSION){
				MarketConvert.save_.ints[MarketConvert.SAVE_I_CSV_VERSION] = JInteger.ParseInt(state[1]);
			}else if(index == CSV_INFO_STATE_JP){
				MarketConvert.csvInfo_[0] = state[1];
			}else if(index == CSV_INFO_STATE_EN){
				MarketConvert.csvInfo_[1] = state[1];
			}
		}
		if(Config.DEBUG){
			if(MarketConvert.save_.ints[MarketConvert.SAVE_I_CSV_VERSION] != preVer){
				Log.Info("/**");
				Log.Info("/* MarketConvert.setCsvInfo()");
				Log.Info("/* ver" + preVer + " → " + MarketConvert.save_.ints[MarketConvert.SAVE_I_CSV_VERSION]);
				Log.Info("/* csv DL");
				Log.Info("*/");
			}
		}
		// バージョンチェック時
		return (MarketConvert.save_.ints[MarketConvert.SAVE_I_CSV_VERSION] != preVer);
	}

	private static string[] infoCommad = {"ver", "state_jp", "state_en"};
	/// <summary>
	/// Always searches infoCommad, whatever list is passed. The position returned matches the
	/// CSV_INFO_ constants; no match gives -1.
	/// </summary>
	private static int GetCommandIndex(string[] list,string str){
		for(int i = 0 ; i < MarketConvert.infoCommad.Length ; i++){
			if(MarketConvert.infoCommad[i].Equals(str)){
				return i;
			}
		}
		return -1;
	}

	// セーブ
	public static void SaveMarketListInfo(){
		// Writes save_ to record RSMARKET_LIST; exceptions reach the caller, and the store is
		// closed in finally.
		RecordStore rs = null;
		try{
			rs = RecordStore.OpenRecordStore(2);
			// セーブするレベル1.データ作成
			byte[] dat = save_.ToByteArray();
			// セーブするレベル2.セーブ 
			rs.WriteRecord(Market.RSMARKET_LIST, dat);
		}finally{
			if(rs != null){
				rs.CloseRecordStore();
			}
			rs = null;
		}
	}

	// ロード
	public static bool LoadMarketListInfo(){
		// Returns false on any failure, including an empty store; save_ is reset to defaults
		// before loading.
		RecordStore rs = null;
		try{
			rs = RecordStore.OpenRecordStore(2);
			if(rs.GetNumRecords() == 0){
				throw new Exception("レコードストアが存在しません");
			}
			byte[] dat = RecordStore.ReadRecord(2, Market.RSMARKET_LIST);
			InitSaveData();
			save_.Load(dat);
		}catch(Exception e){
			if(Config.DEBUG){
				Log.Info("MarketConvert.MarketConvertData.loadMarketListInfo():ロードに失敗");
				Log.Info(e);
			}
			return false;
		}finally{
			if(rs != null){
				rs.CloseRecordStore();
			}
			rs = null;
		}
		return true;
	}

	//-----------------------------------------------------------------
	// ■ 箱(PFにしまっている)の中から金額と数を取り出す
	//-----------------------------------------------------------------
	public static bool IsDataNone(){
		// True when either array is null or empty.
		return (listAry == null || listAry.Length <= 0) || (dataAry == null || dataAry.Length <= 0);
	}

	// 検索
	public static MarketConvertData GetMarketConvertData(int type,int id){
		// Linear search across every group, matching the referenced data's type and itemID_;
		// returns the first hit, or null.
		for(int i = 0 ; i < listAry.Length ; i++){
			MarketConvertList[] list = listAry[i];
			for(int j = 0 ; j < list.Length ; j++){
				if(list[j].GetData().type_ == type && list[j].itemID_ == id){
					return list[j].GetData();
				}
			}
		}
		return null;
	}

	// 解析
	public static void AnalyzeMarketItems(String dat, bool force){
		// Skips the work when data is already present unless force is set. Expected input: a count
		// of data lines, those lines, a count of list lines, then those lines.
		if(!force && !IsDataNone()){
			return;
		}
		try{
			StringArrayStream sc = new StringArrayStream(dat, "\n");
			MarketConvert.dataAry = new MarketConvertData[sc.GetInt()];
			for (int i = 0; i < dataAry.Length; i++) {
				MarketConvert.dataAry [i] = MarketConvertData.UnPack (sc.GetString());
			}
			int count = sc.GetInt();
			// リストのセット
			Vector[] list = new Vector[MarketConvert.dataAry.Length];
			for (int i = 0; i < list.Length; i++) {
				list [i] = new Vector();
			}
			for (int i = 0 ; i < count ; i++) {
				MarketConvertList mcl = MarketConvertList.UnPack(sc.GetString());
				// デバッグデバイスチェック
				if(mcl.GetData().debug_ == 0){
					if(Config.DEBUG){
						Log.Info("ID=" + i + ":デバッグデータが含まれます[" + mcl.GetData().GetName() + "]");
					}else{
						continue;
					}
				}
				// TESTデバイスチェック
				if(Market.IsTestCode(mcl.productID_)){
					if(Config.DEBUG){
						Log.Info("ID=" + i + ":Test ProductIDが含まれます[" + mcl.productID_ + "]");
					}else{
						continue;
					}
				}
				// Grouped by the definition each entry references.
				list[mcl.dataIndex_].AddElement (mcl);
			}
			for(int i = 0 ; i < list.Length ; i++){
				Vector v = list[i];
				// Exchange sort into ascending itemID_: for 5,2,9, j=0 compares position 0 with
				// k=2 (5 and 9, kept) and then k=1 (5 and 2, swapped), giving 2,5,9.
				for(int j = 0 ; j < v.Size() - 1 ; j++){
					for(int k = v.Size() - 1 ; k > j ; k--){
						MarketConvertList pre = (MarketConvertList)v.ElementAt(j);
						MarketConvertList curr = (MarketConvertList)v.ElementAt(k);
						if(pre.itemID_ > curr.itemID_){
							v.SetElementAt(curr, j);
							v.SetElementAt(pre, k);
						}
					}
				}
			}
			MarketConvert.listAry = new MarketConvertList[list.Length][];
			for (int i = 0; i < list.Length; i++) {
				Vector v = list [i];
				MarketConvert.listAry [i] = new MarketConvertList[v.Size()];
				for (int j = 0; j < v.Size(); j++) {
					MarketConvert.listAry[i][j] = (MarketConvertList)v.ElementAt (j);
				}
			}
		} catch (Exception e) {
			if(Config.DEBUG){
				Log.Info(e);
			}
			// On any parse failure both arrays are emptied, so IsDataNone is true again and a
			// later call without force can retry.
			MarketConvert.dataAry = new MarketConvertData[0];
			MarketConvert.listAry = new MarketConvertList[0][];
		}
	}
}
}
