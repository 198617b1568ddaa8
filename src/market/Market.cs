/*
 * Keeps two in-memory lists, completed purchases and pending orders, for one shared Market object,
 * and persists them as one Property blob in record RSMARKET_BUY of record store 2. CreateInstance
 * must run before Setup. Setup builds the default Property, creates the store's records on first
 * run, loads the saved lists, drops orders that already have a matching purchase, and writes the
 * result back. It also loads MarketConvert's list record, or resets it. Adding a purchase, adding
 * an order or removing an order with save=true rewrites the whole blob through SaveMarket, which
 * serializes each list into its own bins slot.
 */
using kairo.unity.io;
using kairo.unity.util;
using System;
using java.lang;
using java.util;
using java.io;
using kairo.common.cfg;
using system.billing.ui;

//===============================================================
// クラス [ Market ]
// マーケットを一括管理するデータ構造
//===============================================================
namespace market
{
public class Market {

	public const int MARKET_VERSION = 100;

	//===============================================================
	// フィールド( このクラスのDL元からその他をダウンロードする形式 )
	//===============================================================
	public const bool CONVERT_LIST_MODE = true;

	//===============================================================
	// フィールド( 課金制御関係 )
	//===============================================================
	public java.util.Vector<OrderItemData> orderItemList_ = new java.util.Vector<OrderItemData>();
	/// <summary>
	/// Replaced by a new vector on every LoadPurchaseSaveData, so callers should not keep a
	/// reference across a load; persisted in insertion order.
	/// </summary>
	private java.util.Vector<PurchaseSaveData> purchaseList_ = new java.util.Vector<PurchaseSaveData>();

	private const int SUPPORT_NONE = 0;
	private const int SUPPORT_YES = 1;
	private const int SUPPORT_NO = 2;

	// 定義フィールド
	internal static readonly int RSMARKET_BUY = 0;
	internal static readonly int RSMARKET_LIST = 1;

	private int isBillingSupported_;
	private int isSubscription_;

	private string debugDeveloperPayload_;

	private static String TAG = Config.DEBUG ? "Market" : String.Empty;
	/// <summary>
	/// Assigned only by CreateInstance; GetInstance returns null until then.
	/// </summary>
	private static Market instance_ = null;

	private static Object DownloadMarketList_lock = new Object();
	private static bool downloadMarketList_ = false;

	// Purchase State 経緯
	public enum PurchaseState
	{
		PURCHASED,
		CANCELED,
		REFUNDED,
	};

	/// <summary>
	/// One recorded purchase; purchaseState_ holds the int value of a PurchaseState member.
	/// </summary>
	public class PurchaseSaveData
	{
		public string productID_;
		public long buyTime_;
		public string developerPayload_;
		public int purchaseState_;
		public PurchaseSaveData(string ID, long time, string developerPayload, int purchaseState){
			productID_ = ID;
			buyTime_ = time;
			developerPayload_ = developerPayload;
			purchaseState_ = purchaseState;
		}
		
		/// <summary>
		/// Field order must match Load: product ID, time, payload, state. A null payload is written
		/// as an empty string, so after a reload it reads back as "" rather than null.
		/// </summary>
		public void Save(OutputStream os){
			StreamUtil.WriteString(os, productID_);
			StreamUtil.WriteLong(os, buyTime_);
			StreamUtil.WriteString(os, developerPayload_ == null ? String.Empty : developerPayload_);
			StreamUtil.WriteInt(os, purchaseState_);
		}
		/// <summary>
		/// C# evaluates arguments left to right, so the four reads happen in the order Save wrote
		/// them.
		/// </summary>
		public static PurchaseSaveData Load(InputStream ins) {
			return  new PurchaseSaveData(
				StreamUtil.ReadString(ins),
				StreamUtil.ReadLong(ins),
				StreamUtil.ReadString(ins),
				StreamUtil.ReadInt(ins));
		}
		/// <summary>
		/// Identity is product ID, time and payload; purchaseState_ is not compared, so
		/// AddPurchaseData treats the same purchase with a different state as a duplicate.
		/// </summary>
		public bool Equals(PurchaseSaveData dat){
			return dat != null && productID_.Equals(dat.productID_) && buyTime_ == dat.buyTime_ && developerPayload_.Equals(dat.developerPayload_);
		}
		/// <summary>
		/// Payloads built by MarketConvertList.DeveloperPayload have the form type, tab, itemID, so
		/// "3\t12" splits into {"3","12"}; a null or empty payload returns null.
		/// </summary>
		public string[] GetSplitDeveloperPayload(){
			if(developerPayload_ == null || developerPayload_.Length <= 0){
				return null;
			}
			return StringUtil.Split(developerPayload_, "\t");
		}
	}

	//===============================================================
	// フィールド( サーバーにデータがなかった時のために Saveしておくデータ ) 
	//===============================================================
	public class OrderItemData
	{
		/// <summary>
		/// A pending order, identified by the pair of product ID and payload.
		/// </summary>
		public string productID_;
		public string developerPayload_;

		/// <summary>
		/// Used only by Load, which overwrites both fields right away.
		/// </summary>
		private OrderItemData(){
			productID_ = String.Empty;
			developerPayload_ = String.Empty;
		}

		public OrderItemData(string productID,string developerPayload){
			productID_ = productID;
			developerPayload_ = developerPayload;
		}
		
		/// <summary>
		/// Writes two strings in the order Load reads them.
		/// </summary>
		public void Save(OutputStream os){
			StreamUtil.WriteString(os, productID_);
			StreamUtil.WriteString(os, developerPayload_);
		}
		public static OrderItemData Load(InputStream ins) {
			OrderItemData dat = new OrderItemData();
			dat.productID_ = StreamUtil.ReadString(ins);
			dat.developerPayload_ = StreamUtil.ReadString(ins);
			return dat;
		}
		/// <summary>
		/// Both fields must match; a null argument gives false.
		/// </summary>
		public bool Equals(OrderItemData dat){
			if(dat == null){
				return false;
			}
			return productID_.Equals(dat.productID_) && developerPayload_.Equals(dat.developerPayload_);
		}
	}

	// インスタンス生成
	private Market()
	{
	}
	
	// レコードストア生成（あった場合は作らない ※なかった場合は、設定を書き込む)
	private bool CreateRecordStore(){
		// Opens store 2 and, only when it holds no records, adds the two records addressed by
		// RSMARKET_BUY and RSMARKET_LIST and resets save_. Returns true only in that first-run
		// case, which tells Setup to write defaults; the store is closed in finally on every path.
		RecordStore rs = null;
		try{
			rs = RecordStore.OpenRecordStore(2);
			if(rs.GetNumRecords() == 0){
				rs.AddRecord(20*1024); // DAT.1
				rs.AddRecord(20*1024); // DAT.2
				InitSaveData();
				return true;
			}
		}finally{
			if(rs != null){
				rs.CloseRecordStore();
			}
			rs = null;
		}
		return false;
	}

	// セーブデータ初期化
	private void InitSaveData(){
		// Gives every default bins slot an empty array, then builds a fresh Property from the
		// defaults: version MARKET_VERSION, restore flag 0, both times 0, and empty purchase and
		// order bins.
		for(int i = 0 ; i < Market.SAVEB_END ; i++){
			defSaveB_[i] = new byte[0];
		}
		save_ = new Property(
			defSaveP_,
			defSaveI_,
			defSaveL_,
			defSaveS_,
			defSaveB_
			);
	}

	//===============================================================
	// フィールド( セーブデータ ) 
	//===============================================================

	private Object SaveMarket_lock = new Object();
	/// <summary>
	/// Static, so it spans every Market object, while SaveMarket_lock belongs to a single instance.
	/// </summary>
	private static bool saveLockFlag_ = false;

	// セーブ
	public void SaveMarket(){
		lock (SaveMarket_lock) {
			// Yields until no other save holds the flag.
			while(saveLockFlag_){
				if(Config.DEBUG){
					Log.Info("Thread.lock()");
				}
				JThread.Yield();
			}
			if(!saveLockFlag_){
				saveLockFlag_ = true;
			}
			RecordStore rs = null;
			try{
				rs = RecordStore.OpenRecordStore(2);
				// Both lists are re-serialized into their bins before ToByteArray, so the written
				// record always reflects the current in-memory lists.
				save_.bins[Market.SAVEB_PURCHASE_DATA] = this.PurchaseSaveDataToByteArray();
				save_.bins[Market.SAVEB_ORDER_DATA] = this.OrderItemDataToByteArray();
				rs.WriteRecord(RSMARKET_BUY, save_.ToByteArray());
				if(Config.DEBUG){
					Log.Info("--------------------------------     Market.saveMarket()    --------------------------------");
				}
			}finally{
				if(rs != null){
					rs.CloseRecordStore();
				}
				rs = null;
				// Cleared in finally so that a failed write does not leave later saves waiting
				// forever.
				saveLockFlag_ = false;
			}
		}
	}

	// ロード
	private bool LoadMarket(){
		// Any failure, including an empty store or unparsable bytes, returns false, and Setup then
		// falls back to defaults.
		RecordStore rs1 = null;
		try{
			// ロードの場合は、マーケットデータ(setup()時にロード済み)もアカウントデータもTHREADロックしない
			//（セーブ中にロードする場面はまずないようにする)
			rs1 = RecordStore.OpenRecordStore(2);
			if(rs1.GetNumRecords() == 0){
				throw new Exception("レコードストアが存在しません");
			}
			byte[] dat1 = RecordStore.ReadRecord(2, Market.RSMARKET_BUY);
			// Rebuilds save_ with default structure before Property.Load fills it from the stored
			// bytes.
			InitSaveData();
			save_.Load(dat1);

			// 内部データにセット
			LoadPurchaseSaveData(save_.bins[Market.SAVEB_PURCHASE_DATA]);
			// Each loader replaces its list; on bad bytes it empties the list and rethrows, which
			// ends up as false here.
			LoadOrderItemData(save_.bins[Market.SAVEB_ORDER_DATA]);


		}catch(OutOfMemoryException err){
			if(Config.DEBUG){
				Log.Info("Market.loadMarket():ロードに失敗:OutOfMemoryError");
				Log.Info(err);
			}
			return false;
		}catch(Exception e){
			if(Config.DEBUG){
				Log.Info("Market.loadMarket():ロードに失敗:Exception");
				Log.Info(e);
			}
			return false;
		}finally{
			if(rs1 != null){
				rs1.CloseRecordStore();
			}
			rs1 = null;
		}
		return true;
	}

	//===============================================================
	// OSバージョンチェック.
	//===============================================================
	public static bool CheckOsVersion(){
		// Has no condition, so the check always passes.
		return true;
	}

	//===============================================================
	// TEST MODE
	//===============================================================
	public const int TEST_PURCHASED = 0;
	public const int TEST_CANCELED = 1;
	public const int TEST_REFUNDED = 2;
	public const int TEST_ITEM_UNAVAILABLE = 3;
	/// <summary>
	/// Product IDs matched by IsTestCode; the entry at index i corresponds to the TEST_ constant
	/// whose value is i.
	/// </summary>
	public static String[] testCode =
	{
		"android.test.purchased",
		"android.test.canceled",
		"android.test.refunded",
		"android.test.item_unavailable" };
	
	//===============================================================
	// AdMob 表示制御
	//===============================================================
	public static void AdMobInvisible(){
		// Changes a process-wide setting on Config.
		Config.ADMOB_ENABLE = false;
	}

	//===============================================================
	// テストだとわかるコードかどうか判定
	//===============================================================
	public static bool IsTestCode(String ID){
		// Exact, case-sensitive comparison against each entry; a null ID matches nothing and gives
		// false.
		for(int i = 0 ; i < testCode.GetLength(0) ; i++){
			if(testCode[i].Equals(ID)){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Creates the object on the first call and returns the same object on every later call.
	/// </summary>
	public static Market CreateInstance()
	{
		if (Market.instance_ == null) {
			Market.instance_ = new Market();
		}
		return Market.instance_;
	}

	//---------------------------------
	// Getter / Setter
	//---------------------------------
	public static Market GetInstance()
	{
		// Never creates; before CreateInstance it returns null, and logs that in debug builds.
		if (Market.instance_ == null) {
			if(Config.DEBUG){
				Log.Info("インスタンスが生成されていません");
			}
		}
		return Market.instance_;
	}

	//---------------------------------
	// セットアップ ( ゲーム開始時に1度だけ )
	//---------------------------------
	public static void Setup(){
		// Does nothing if no instance exists. Any exception is caught and only logged in debug
		// builds, so a failure partway leaves whatever state had been reached.
		try{
			Market instance = GetInstance();
			if(instance == null){
				return;
			}
			// save_ must exist before CreateRecordStore or SaveMarket, because SaveMarket writes
			// into save_.bins.
			instance.InitSaveData();
			MarketConvert.Setup();
			// On first run both records are written with defaults so that the loads below can
			// succeed.
			if(instance.CreateRecordStore()){
				instance.SaveMarket();
				MarketConvert.SaveMarketListInfo();
			}
			if(instance.LoadMarket()){
				// 購入済みの注文は注文リストから外す
				for(int i = 0 ; i < instance.purchaseList_.Size() ; i++){
					// Removes pending orders that already have a purchase with the same product ID
					// and payload. save=false defers writing to the single SaveMarket after the
					// loop.
					PurchaseSaveData dat = instance.purchaseList_.ElementAt(i);
					instance.RemoveOrderItem(dat.productID_, dat.developerPayload_, false);
				}
				instance.SaveMarket();
			}else{
				// The stored data could not be read, so it is replaced with defaults and
				// overwritten.
				instance.InitSaveData();
				instance.SaveMarket();
			}
			// The same fallback for MarketConvert: reset its defaults and rewrite record
			// RSMARKET_LIST.
			if(!MarketConvert.LoadMarketListInfo()){
				MarketConvert.InitSaveData();
				MarketConvert.SaveMarketListInfo();
			}
		}catch(Exception e){
			if(Config.DEBUG){
				Log.Info("Market.setup()に失敗しました");
				Log.Info(e);
			}
		}
	}

	//---------------------------------
	// 購入情報
	//---------------------------------
	public java.util.Vector<PurchaseSaveData> GetPurchaseList(){
		// Returns a new vector holding the same objects, limited to PURCHASED entries; canceled
		// and refunded records stay stored but are filtered out.
		java.util.Vector<PurchaseSaveData> list = new java.util.Vector<PurchaseSaveData>();
		for(int i = 0 ; i < purchaseList_.Size() ; i++){
			PurchaseSaveData dat = purchaseList_.ElementAt(i);
			if(dat.purchaseState_ != (int)PurchaseState.PURCHASED){
				continue;
			}
			list.Add(dat);
		}
		return list;
	}

	public void RemovePurchaseList(){
		// Clears memory only; storage changes at the next SaveMarket.
		purchaseList_.RemoveAllElements();
	}

	/// <summary>
	/// Format: an int count, then each record as written by PurchaseSaveData.Save;
	/// LoadPurchaseSaveData reads the same layout.
	/// </summary>
	private byte[] PurchaseSaveDataToByteArray(){
		ByteArrayOutputStream os = new ByteArrayOutputStream();
		StreamUtil.WriteInt(os, purchaseList_.Size());
		for(int i = 0 ; i < purchaseList_.Size() ; i++){
			purchaseList_.ElementAt(i).Save(os);
		}
		return os.ToByteArray();
	}

	private void LoadPurchaseSaveData(byte[] dat){
		// Starts from an empty list; on a parse failure the list is emptied again and the
		// exception rethrown.
		purchaseList_ = new java.util.Vector<PurchaseSaveData>();
		try{
			ByteArrayInputStream ins = new ByteArrayInputStream(dat);
			int size = StreamUtil.ReadInt(ins);
			for(int i = 0 ; i < size ; i++){
				purchaseList_.Add(PurchaseSaveData.Load(ins));
			}
		}catch(Exception e){
			purchaseList_ = new java.util.Vector<PurchaseSaveData>();
			throw e;
		}
	}

	/// <summary>
	/// Matches on payload alone, in any purchase state.
	/// </summary>
	public bool CheckBuy(MarketItem item){
		for(int i = 0 ; i < purchaseList_.Size() ; i++){
			PurchaseSaveData dat = purchaseList_.ElementAt(i);
			if(dat.developerPayload_.Equals(item.DeveloperPayload())){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Requires both product ID and payload to match, in any purchase state.
	/// </summary>
	public bool CheckBuy(MarketConvert.MarketConvertList item){
		for(int i = 0 ; i < purchaseList_.Size() ; i++){
			PurchaseSaveData dat = purchaseList_.ElementAt(i);
			if(dat.productID_.Equals(item.productID_) && dat.developerPayload_.Equals(item.DeveloperPayload())){
				return true;
			}
		}
		return false;
	}

	public string GetPurchaseStringList(){
		// Builds the text from BillingManager's purchase log, not from purchaseList_. Each line is
		// the product ID followed by timestamps 0, 1 and 2 in brackets; an empty log yields only
		// the header text.
		Vector log = BillingManager.GetInstance().GetPurchaseLog();
		string str = 0 < log.Size() ? "購入情報\n" : "購入情報はありません";
		BillingManager manager = BillingManager.GetInstance();
		for(int i = 0 ; i < log.Size() ; i++){
			PurchaseRecord record = (PurchaseRecord)log.Get(i);
			BillingItem item = manager.GetItem(record.GetProductId());
			str += item.GetProductId();
			str = str + "[" + record.GetTimeStamp(0) + "]";
			str = str + "[" + record.GetTimeStamp(1) + "]";
			str = str + "[" + record.GetTimeStamp(2) + "]";
			str += "\n";
		}
		return str;
	}

	/// <summary>
	/// Returns false for null or for a duplicate under PurchaseSaveData.Equals. Otherwise it
	/// appends and saves. A failed save is only logged and still returns true, so memory can be
	/// ahead of storage.
	/// </summary>
	private bool AddPurchaseData(PurchaseSaveData data){
		if(data == null){
			return false;
		}
		for(int i = 0 ; i < purchaseList_.Size() ; i++){
			PurchaseSaveData dat = purchaseList_.ElementAt(i);
			if(dat.Equals(data)){
				return false;
			}
		}
		purchaseList_.Add(data);
		try{
			SaveMarket();
		}catch(Exception e){
			if(Config.DEBUG){
				Log.Info(e);
			}
		}
		return true;
	}

	//---------------------------------
	// 注文情報
	//---------------------------------
	private Object OrderItemDataToByteArray_lock = new Object();
	/// <summary>
	/// Same count-prefixed layout as the purchase list, with two strings per entry.
	/// </summary>
	private byte[] OrderItemDataToByteArray(){
		lock (OrderItemDataToByteArray_lock) {
			ByteArrayOutputStream os = new ByteArrayOutputStream();
			StreamUtil.WriteInt(os, orderItemList_.Size());
			for(int i = 0 ; i < orderItemList_.Size() ; i++){
				OrderItemData dat = orderItemList_.ElementAt(i);
				dat.Save(os);
			}
			return os.ToByteArray();
		}
	}

	private Object LoadOrderItemData_lock = new Object();
	/// <summary>
	/// Resets and rethrows on failure, the same way LoadPurchaseSaveData does.
	/// </summary>
	private void LoadOrderItemData(byte[] dat){
		lock (LoadOrderItemData_lock) {
			orderItemList_ = new java.util.Vector<OrderItemData>();
			try{
				ByteArrayInputStream ins = new ByteArrayInputStream(dat);
				int size = StreamUtil.ReadInt(ins);
				for(int i = 0 ; i < size ; i++){
					orderItemList_.Add(OrderItemData.Load(ins));
				}
			}catch(Exception e){
				orderItemList_ = new java.util.Vector<OrderItemData>();
				throw e;
			}
		}
	}

	private Object AddOrderItemData_lock = new Object();
	/// <summary>
	/// Does nothing if an equal order is already listed. Otherwise it appends the order, stores the
	/// current time in lngs[0], and saves; save errors are ignored.
	/// </summary>
	private void AddOrderItemData(OrderItemData dat){
		lock (AddOrderItemData_lock) {
			for(int i = 0 ; i < orderItemList_.Size() ; i++){
				if(orderItemList_.ElementAt(i).Equals(dat)){
					return;
				}
			}
			if(Config.DEBUG){
				Log.Info("Market.addOrderItemData() : " + dat.productID_ + " : " + dat.developerPayload_);
			}
			orderItemList_.Add(dat);
			try{
				save_.lngs[0] = JSystem.CurrentTimeMillis();
				if(Config.DEBUG){
					Log.Info("Market.addOrderItemData() order time=" + save_.lngs[0]);
				}
			}catch(Exception e){
				if(Config.DEBUG){
					Log.Info(e);
				}
			}
			try{
				SaveMarket();
			}catch(Exception){
			}
		}
	}

	public bool CheckOrder(MarketConvert.MarketConvertList item){
		return CheckOrder(item.productID_, item.DeveloperPayload());
	}

	/// <summary>
	/// Exact match on both product ID and payload.
	/// </summary>
	public bool CheckOrder(string productID, string developerPayload){
		for(int i = 0 ; i < orderItemList_.Size() ; i++){
			OrderItemData dat = orderItemList_.ElementAt(i);
			if(dat.productID_.Equals(productID) && dat.developerPayload_.Equals(developerPayload)){
				return true;
			}
		}
		return false;
	}

	private Object RemoveOrderItem_lock = new Object();
	/// <summary>
	/// Walks backward so that RemoveElementAt does not shift entries still to be visited; every
	/// match is removed, duplicates included. Returns whether anything was removed. Errors from the
	/// optional save are ignored.
	/// </summary>
	public bool RemoveOrderItem(string productID, string developerPayload, bool save){
		lock (RemoveOrderItem_lock) {
			bool removed = false;
			if(Config.DEBUG){
				Log.Info("removeOrderItem " + productID + ":" + developerPayload + " savemode=" + save);
			}
			for(int i = orderItemList_.Size() - 1 ; 0 <= i ; i--){
				OrderItemData dat = orderItemList_.ElementAt(i);
				if(Config.DEBUG){
					Log.Info("orderItemList_ " + i + " : " + dat.productID_ + ":" + dat.developerPayload_);
				}
				if(dat.productID_.Equals(productID) && dat.developerPayload_.Equals(developerPayload)){
					if(Config.DEBUG){
						Log.Info("Market.removeOrderItem() : " + productID + " : " + developerPayload);
					}
					orderItemList_.RemoveElementAt(i);
					removed = true;
				}
			}
			if(save){
				try{
					SaveMarket();
				}catch(Exception){
				}
			}
			return removed;
		}
	}

	private Object RemoveAllOrderItem_lock = new Object();
	/// <summary>
	/// Clears memory only; storage changes at the next SaveMarket.
	/// </summary>
	public void RemoveAllOrderItem(){
		lock (RemoveAllOrderItem_lock) {
			orderItemList_.RemoveAllElements();
		}
	}

	public int purchaseResponseState_ = PURCHASE_RESPONSE_NONE;
	public bool marketRespons_ = false;

	// フィールド定数
	public static long checkRestoreTime_ = 0L;
	public static long checkOrderRestoreTime_ = 0L;
	// Purchase Responce
	public const int PURCHASE_RESPONSE_NONE = 0;
	public const int PURCHASE_RESPONSE_BUY = 1;
	public const int PURCHASE_RESPONSE_CANCEL = 2;
	// Inventory Status
	public const int MANAGED = 0;
	public const int UNMANAGED = 1;
	public const int SUBSCRIPTION = 2;

	/// <summary>
	/// Defaults indexed by SAVEI_VERSION and SAVEI_RESTORE_FLAG.
	/// </summary>
	private readonly int[] defSaveI_ = { MARKET_VERSION, 0 };
	/// <summary>
	/// Defaults indexed by SAVEL_RESTORE_TIME and SAVEL_ORDER_TIME.
	/// </summary>
	private readonly long[] defSaveL_ = {0L,0L};
	private readonly String[] defSaveS_ = {};
	public static readonly Property[] defSysSaveP_ = { };
	public static readonly Property[] defSaveP_ = { };
	
	// Save データ
	private Property save_ = null;
	public const int SAVE_P_END = 0;
	public const int SAVEI_VERSION = 0; // マーケット version
	public const int SAVEI_RESTORE_FLAG = 1; // リストア不可フラグ
	public const int SAVEL_RESTORE_TIME = 0; // 前回リストアした時刻
	public const int SAVEL_ORDER_TIME = 1; // 購入した時刻
	/// <summary>
	/// Slot indexes into save_.bins; SAVEB_END is the slot count and the size of defSaveB_.
	/// </summary>
	public const int SAVEB_PURCHASE_DATA = 0; // 購入成功情報
	public const int SAVEB_ORDER_DATA = 1;
	public const int SAVEB_END = 2;
	/// <summary>
	/// Static and shared; InitSaveData overwrites its slots with empty arrays on every call.
	/// </summary>
	private static readonly byte[][] defSaveB_ = new byte[Market.SAVEB_END][];
}
}
