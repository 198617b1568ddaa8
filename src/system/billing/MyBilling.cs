/*
 * MyBilling adapts the generic BillingManager to two product kinds: the ad-off product and the
 * "medal" ticket product. A single instance, created on the first GetInstance call, keeps the app,
 * form manager and AppData in static fields, and Init hands the product table to the base class.
 * ExecuteApplyTask decides whether each apply or cancel task is granted at once, deferred through
 * a BillingForm, or refused at the ticket cap. Provisioning and Cancel apply the game-side effect
 * and then call the base. Per-item ConsumeInfo records are saved by WriteConsumeInfo and reloaded
 * by LoadConsumeInfo, which also rebuilds consumeInfoList_, the list that UpdateConsumeInfo,
 * GetPurchaseMedal and SubPurchaseMedal read and draw down.
 */
using System;
using System.Collections.Generic;

using kairo.common.cfg;
using kairo.unity.form;
using kairo.unity.ui;
using kairo.unity.util;
using kairo.unity.system.payment;

using form;

using game;
using system.form;
using system.billing.ui;
using system.billing.util;

using cfg;
using main;
using java.util;
using java.lang;
using java.io;

namespace system.billing {

	/// <summary>
	/// Every item this class handles is cast to MyItem, which works because Init passes MyItem as
	/// the item type to the base class.
	/// </summary>
	public class MyBilling : BillingManager {
		
		/// <summary>
		/// These static references are assigned in the private constructor, so they stay null until
		/// GetInstance has run once.
		/// </summary>
		internal static IApplication app_;
		
		internal static global::form.FormManager fm_;
		
		internal static AppData apdat_;
		
		public const int ITEM_AD_OFF = 0;
		/// <summary>
		/// ExecuteApplyTask refuses a ticket grant that would push the held count past this value;
		/// for example, 990 held plus 10 granted gives 1000, which is over 999, so the task returns
		/// false.
		/// </summary>
		public const int TICKET_MAX = 999;
		
		/// <summary>
		/// Compared with the task's provision type to pick the ticket branch, and also passed to
		/// the base Init as the ticket product.
		/// </summary>
		public const string TICKET_PRODUCT = "medal";
		public const string AD_OFF_PRODUCT = "ad";
		
		/// <summary>
		/// Holds purchase records for the current session: LoadConsumeInfo rebuilds it,
		/// Provisioning appends to it, and SortConsumeInfoList orders it. The index-based getters
		/// read it in that order.
		/// </summary>
		public Vector<ConsumeInfo> consumeInfoList_;
		
		/// <summary>
		/// IsVer2BillingItem treats any purchase time before this date, read in the AppData
		/// calendar time zone, as an older item.
		/// </summary>
		public const int BILLING_VER3_YEAR = 2014;
		public const int BILLING_VER3_MONTH = 6;
		public const int BILLING_VER3_DATE = 15;
		
		/// <summary>
		/// UpdateConsumeInfo locks on this object so that concurrent calls do not write the same
		/// expiry entry twice.
		/// </summary>
		private object UpdateConsumeInfo_lock = new object();
		
		/// <summary>
		/// Called only from GetInstance; it also sets the base class's static public key before any
		/// item is loaded.
		/// </summary>
		private MyBilling() {
			app_ = IApplication.GetCurrentApp();
			fm_ = (global::form.FormManager)app_.GetFormManager();
			apdat_ = AppData.GetInstance();
			BillingManager.BASE64_PUBLIC_KEY = new SecureString("YOUR_BASE64_PUBLIC_KEY");
			consumeInfoList_ = new Vector<ConsumeInfo>();
		}

		/// <summary>
		/// Each row has seven strings; isJp only changes the label and button text. There is one
		/// ad-off row marked "0000", 45 medal rows marked "0100" whose ids end in a two-digit
		/// suffix, and six "1100" rows without that suffix. Only the first row has "1" in the sixth
		/// column.
		/// </summary>
		private string[][] GetBillingTable() {

			// 日本のみ日本語で
			bool isJp = Language.Japanese();

			KairoService ks = KairoService.GetInstance();

			// The row order sets the item order in the base list, which matters to LoadConsumeInfo
			// because it reads GetItem(0).
			string[][] billingTable = {
				new string[] { "0", "0000", "ad_off_case0", "広告OFF+横回転", isJp ? "価格を見る" : "buy", "1", "月額：画面下部の広告を解除し<br>さらに横画面を設定可能です。" },
						
				new string[] { "10", "0100", "medal_10_case0_00", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "11", "0100", "medal_10_case0_01", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "12", "0100", "medal_10_case0_02", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "13", "0100", "medal_10_case0_03", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "14", "0100", "medal_10_case0_04", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "15", "0100", "medal_10_case0_05", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "16", "0100", "medal_10_case0_06", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "17", "0100", "medal_10_case0_07", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "18", "0100", "medal_10_case0_08", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "19", "0100", "medal_10_case0_09", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },

				new string[] { "100", "0100", "medal_35_case0_00", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "101", "0100", "medal_35_case0_01", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "102", "0100", "medal_35_case0_02", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "103", "0100", "medal_35_case0_03", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "104", "0100", "medal_35_case0_04", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "105", "0100", "medal_35_case0_05", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "106", "0100", "medal_35_case0_06", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "107", "0100", "medal_35_case0_07", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "108", "0100", "medal_35_case0_08", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "109", "0100", "medal_35_case0_09", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				
				new string[] { "200", "0100", "medal_100_case0_00", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "201", "0100", "medal_100_case0_01", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "202", "0100", "medal_100_case0_02", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "203", "0100", "medal_100_case0_03", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "204", "0100", "medal_100_case0_04", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "205", "0100", "medal_100_case0_05", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "206", "0100", "medal_100_case0_06", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "207", "0100", "medal_100_case0_07", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "208", "0100", "medal_100_case0_08", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "209", "0100", "medal_100_case0_09", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				
				new string[] { "300", "0100", "medal_200_case0_00", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "301", "0100", "medal_200_case0_01", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "302", "0100", "medal_200_case0_02", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "303", "0100", "medal_200_case0_03", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "304", "0100", "medal_200_case0_04", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "305", "0100", "medal_200_case0_05", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "306", "0100", "medal_200_case0_06", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "307", "0100", "medal_200_case0_07", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "308", "0100", "medal_200_case0_08", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "309", "0100", "medal_200_case0_09", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				
				new string[] { "400", "0100", "medal_500_case0_00", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "401", "0100", "medal_500_case0_01", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "402", "0100", "medal_500_case0_02", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "403", "0100", "medal_500_case0_03", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "404", "0100", "medal_500_case0_04", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
						
				new string[] { "510", "1100", "medal_10_case0", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "511", "1100", "medal_30_case0", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "512", "1100", "medal_100_case0", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "513", "1100", "medal_200_case0", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "514", "1100", "medal_500_case0", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
				new string[] { "515", "1100", "medal_850_case0", isJp ? "ﾒﾀﾞﾙ|枚|枚ｾｯﾄ" : "Medals||Medals", isJp ? "価格を見る" : "buy", "0", "" },
			};

			return billingTable;
			
		}

		/// <summary>
		/// instance_ is inherited from the base class; the first call creates the object, and every
		/// later call returns that same object cast back to MyItem's manager type.
		/// </summary>
		public static MyBilling GetInstance()
		{
			if (instance_ == null)
			{
				instance_ = new MyBilling();
			}
			return (MyBilling) instance_;
		}

		/// <summary>
		/// Must run before any other billing method, so that the base item list holds MyItem
		/// objects built from this table.
		/// </summary>
		public void Init() {
			Init<MyItem>(this.GetBillingTable(), TICKET_PRODUCT, null);
		}

		/// <summary>
		/// Always forwards false as the second flag of the base overload.
		/// </summary>
		public override void UpdateBillingItems(bool detail)
		{
			UpdateBillingItems(detail, false);
		}

		/// <summary>
		/// Returns false only when a ticket grant would exceed TICKET_MAX; every other path,
		/// including a deferred grant or an unknown type_, returns true.
		/// </summary>
		public override bool ExecuteApplyTask(ApplyTask task) {

			// プレゼントの場合は必ず話し掛ける
			if (task.IsGift() && task.talkText_ != null) {
				// A gift with talk text shows the talk form and is provisioned at once, skipping
				// the history check and the ticket cap.
				fm_.Push(SubForm.MakeTalkForm(task.talkCharaId_, SecureString.ToString(task.talkText_), ""));
				
				Provisioning(task);
				return true;
			}
			
			// A type_ of 0 means apply and 1 means cancel; any other value does nothing and still
			// returns true.
			if (task.type_ == 0) {
				// apply
				string pid = SecureString.ToString(task.productId_);
				// コンシューマブル防止
				string ppid = SecureString.ToString(task.provisionType_);
				// If the product id is already in the player's market history, the task is treated
				// as a repeat. In that case it only re-applies the ad-off setting and calls the
				// base Provisioning, so no tickets are granted again.
				bool consumeCheck = false;
				// The loop stops at once when there is no player, which leaves consumeCheck false.
				for (var t = 0; apdat_.player_ != null && t < apdat_.player_.marketHistory_.Size(); t++) {
					var history = (string)apdat_.player_.marketHistory_.ElementAt(t);
					if (history.Equals(pid)) {
						// コンシューマブルアイテム
						consumeCheck = true;
						break;
					}
				}

				if (consumeCheck) {

					if (ppid.Equals(AD_OFF_PRODUCT)) {
						FormBase topForm = fm_.GetTopForm();
						topForm.SetTouchValue(720896, -1);
						try {
							apdat_.SaveSystem();
						}
						catch (Exception e) {}
					}
					else if (ppid.Equals(TICKET_PRODUCT)) {
						// nothing to do
					}
					// Calls the base method directly rather than this class's Provisioning, so the
					// effects defined in this class are skipped.
					base.Provisioning(task);

					return true;
				}
				
				long nowTime = JSystem.CurrentTimeMillis();
				if (task.IsItem()) {
					if (task.provisionType_.Equals(TICKET_PRODUCT)) {
						// Even when the grant is refused, a purchase made on or after the cutoff
						// that has no ConsumeInfo gets one with a count of 0 at the current time,
						// so the purchase is still recorded.
						if (apdat_.GetTicketNum() + task.provisionValueI_.Get() > TICKET_MAX) {
							MyItem pritem = (MyItem)task.item_;
							if (task != null && task.item_ != null && task.item_.GetPurchase() != null
								// BillingVer3改修
								&& !IsVer2BillingItem(task.item_.GetPurchase().GetPurchaseTime()) 
								// BillingVer3の復元時に正しく取れていないので setConsumeInfoが上書きして消してしまうのを防ぐ
								&& pritem.info_ == null) {
								//購入時刻が、Ver2.0から導入。IsVer2BillingItem(task.item_.getPurchase().getPurchaseTime())
								//新規であれば、Ver2.0以降の実装をおこなう。
								
								pritem.info_ = new ConsumeInfo(task.item_, 0, nowTime);
							}
							return false; // 消費数が999を超える場合
						}

						// Within the cap, a purchase made on or after the cutoff gets a
						// ConsumeInfo if it has none, and Apply is called on it before the task is
						// provisioned or deferred.
						if (task != null && task.item_ != null && task.item_.GetPurchase() != null
							// BillingVer3改修
						    && !IsVer2BillingItem(task.item_.GetPurchase().GetPurchaseTime())){
							//購入時刻が、Ver2.0から導入。IsVer2BillingItem(task.item_.getPurchase().getPurchaseTime())
							//新規であれば、Ver2.0以降の実装をおこなう。

							MyItem pritem = (MyItem)task.item_;
						    if (pritem.info_ == null) {
						        pritem.info_ = new ConsumeInfo(pritem, 0, nowTime);
						    }							
							pritem.info_.Apply();

						}
					}
				}
				// With notice_ set, provisioning is left to a BillingForm in mode 2; otherwise the
				// task is provisioned now.
				if (task.notice_) {
					fm_.Push(new BillingForm(2, task));
				}else {
					Provisioning(task);
				}
			
			}else if (task.type_ == 1) {
				// cancel
				Cancel(task);
			}
			
			return true;
			
		}
		
		/// <summary>
		/// Applies the effect for the ad-off or ticket provision type, then always ends with the
		/// base Provisioning, whatever branch ran.
		/// </summary>
		public override void Provisioning(ApplyTask task) {

			String provisionType =
				SecureString.ToString(task.provisionType_);
			int provisionValue = task.provisionValueI_.Get();
			
			if (provisionType.Equals(AD_OFF_PRODUCT)) {
				// AD_OFF

				FormBase topForm = fm_.GetTopForm();
				// Save failures here are swallowed, so the in-memory change stays even if writing
				// fails.
				topForm.SetTouchValue(720896, -1);

				apdat_.sysSave_.ints[27] = 0;

				try {
					apdat_.SaveSystem();
				}
				catch (Exception e) {}

		        // Only noticed tasks run event 196, and any exception from it is ignored.
		        if (task.notice_) {
					try {
						apdat_.eventList_[196].ExeEvent();
					} catch (Exception) {}
				}
				// 課金履歴の更新
				MyItem peritem = (MyItem)task.item_;
				// The same new record goes into both the item's own list and the class-wide list,
				// and the coin history is credited with the provision value.
				ConsumeInfo consumeInfo = new ConsumeInfo(peritem, 0, JSystem.CurrentTimeMillis());
				peritem.consumeInfoList_.AddElement(consumeInfo);
				consumeInfoList_.AddElement(consumeInfo);
				if (apdat_.player_ != null) {
					apdat_.player_.AddCoinHistory(ClockTime.GetTime(), SubForm.GET_COIN_TYPE.PURCHASE,
						Player.POINT.GOLD, provisionValue);
				}

			}else if (provisionType.Equals(TICKET_PRODUCT)) {

				// ギフトの場合はメール文言を変える
				if (task.IsGift()) {
					
					// Gifts add tickets directly, typed as SUPPORT rather than PURCHASE.
					apdat_.AddTicket(provisionValue, 1, SubForm.GET_COIN_TYPE.SUPPORT);
					
				}else {
					
					// 広告OFF削除チェック
					// 一時的に
					if (apdat_.sysSave_.ints[27] == 1) {
						// Before a paid ticket grant, a stored value of 1 is reset to 0 and saved.
						apdat_.sysSave_.ints[27] = 0;
						try {
							apdat_.SaveSystem();
						}
						catch (Exception e) {}
					}

					if (task.item_ != null) {
						// purchaseTimeの見直し
						// BillingVer3.0の課金の場合もあるのでコンソームテーブルのcpurchaseTimeを利用させる
						long purchaseTime = JSystem.CurrentTimeMillis();
						// A task with no purchase, or one bought on or after the cutoff, takes the
						// ConsumeInfo path. A purchase before the cutoff only calls AddTicket.
						if (task.item_.GetPurchase() == null 
							|| !IsVer2BillingItem(task.item_.GetPurchase().GetPurchaseTime())){

						    // purchaseTime starts as the current time and is replaced by the
						    // store's purchase time when a purchase exists.
						    Purchase purchase = task.item_.GetPurchase();
						    if (purchase != null) {
						        purchaseTime = purchase.GetPurchaseTime();
						        Log.Info("purchaseTime = purchase.getPurchaseTime();", null);
						    }

						    MyItem peritem = (MyItem)task.item_;
						    if (peritem.info_ == null) {
						        peritem.info_ = new ConsumeInfo(task.item_, 0, purchaseTime);
						    }
						
						    peritem.info_.Apply();
						    apdat_.player_.AddCoinHistory(ClockTime.GetTime(), SubForm.GET_COIN_TYPE.PURCHASE,
						        Player.POINT.GOLD, provisionValue);
						    //消耗リストに積む
						    ConsumeInfo consumeInfo = new ConsumeInfo(task.item_, 0, purchaseTime);
							if (!consumeInfo.IsSetOrderId()) {
								RestoreOrderId(consumeInfo);
							}
						    peritem.consumeInfoList_.AddElement(consumeInfo);
						    consumeInfoList_.AddElement(consumeInfo);


						}

						else{
							apdat_.AddTicket(provisionValue, 1, SubForm.GET_COIN_TYPE.PURCHASE);
						}
					}else {
						//アイテムが存在しない場合はテスト
					}
					
				} 

			}
			
			base.Provisioning(task);
		}
		
		/// <summary>
		/// An ad-off cancel restores the touch value to the screen orientation; a ticket cancel
		/// does nothing here. The base Cancel always runs afterwards.
		/// </summary>
		public override void Cancel(ApplyTask task) {

			String provisionType =
				SecureString.ToString(task.provisionType_);
			int provisionValue = task.provisionValueI_.Get();
			
			if (provisionType.Equals(AD_OFF_PRODUCT)) {
				int orientation = app_.GetOrientation();
				if (app_.GetWidth() > app_.GetHeight()) {
					// In landscape the orientation is stepped by one modulo 4; for example, 3
					// becomes 0.
					orientation = (orientation + 1) % 4;
				}
				FormBase topForm = fm_.GetTopForm();
				topForm.SetTouchValue(720896, orientation);
				try {
					apdat_.SaveSystem();
				}
				catch (Exception e) {}
				
			}else if (provisionType.Equals(TICKET_PRODUCT)) {
				
			}
			
			base.Cancel(task);

		}
		
		/// <summary>
		/// Reports play in progress if the base says so, or if the form at index 0 is alive and its
		/// id is neither 0 nor 1.
		/// </summary>
		public override bool CheckPlayingGame() {
			if (base.CheckPlayingGame()) {
				return true;
			}
			FormBase form = fm_.GetForm(0);
			if (form != null) {
				if(form.IsAlive()) {
					int fid = form.GetId();
					if(fid != 0 && fid != 1) {
						return true;
					}
				}
			}
			return false;
		}

		public override void Load(byte[] data) {
			// The flag is true once Write or a non-empty LoadConsumeInfo has set system int 30 to
			// 1.
			base.Load<MyItem>(data, AppData.GetInstance().sysSave_.ints[30] == 1);
		}
		
		public override byte[] Write()
		{
			byte[] data = base.Write();
			// Set after the base write, so the flag is not part of the bytes returned here.
			AppData.GetInstance().sysSave_.ints[30] = 1;
			return data;
		}

		/// <summary>
		/// Only items in state 1 are touched: taking one marks it provisioned, and declining one
		/// drops its ConsumeInfo. Items in any other state are left alone.
		/// </summary>
		public override void TakePurchaseItem(system.billing.ui.BillingItem item, bool take) {
			if (item.state_.Get() == 1 && take) {
				item.provision_ = take;
			}
			if (item.state_.Get() == 1) {
				MyItem mitem = (MyItem)item;
				if(take) {
					item.provision_ = take;
				}else {
					mitem.info_ = null;
				}
			}
		}

		// マーケット購入時に付加する追加情報
		public override String GetMarketPurchaseFooterParam() {
			// Returns the configured host value with a leading "&".
			return "&" + MyConfig.URL_NEW_HOST;
		}

		// BillingVer3用の処理
		public byte[] WriteConsumeInfo() {
			// Writes a short item count, then for each item a short 0, or a short 1 followed by
			// the product id and the serialized info_. LoadConsumeInfo reads exactly this layout,
			// so the two must change together.
			ByteArrayOutputStream baos = null;
			try {
				baos = new ByteArrayOutputStream();
				Vector itemList = GetItemListAll();
				//アレイサイズをまずは書き込む
				StreamUtil.WriteShort(baos, (short)itemList.Size());
				for (int j=0; j < itemList.Size(); j++) {
					BillingItem billingItem = (BillingItem)itemList.ElementAt(j);
					MyItem per = (MyItem)billingItem;
					if (per.info_ == null) {
						//データがない場合は０を書き込んで終了
						StreamUtil.WriteShort(baos, (short)0);
					}else {
						//データがある場合は、１を書き込み＋データ内容を書き込む
						StreamUtil.WriteShort(baos, (short)1);
						//productIDの登録
						StreamUtil.WriteString(baos, billingItem.GetProductId());

						//コンシューマブルデータの書き込み
						per.info_.Serialize(baos);
					}
				}
				return baos.ToByteArray();
			}finally {
				if (baos != null) {
					baos.Close();
				}
				baos = null;
			}
		}
		
		/// <summary>
		/// Restores each item's info_ from WriteConsumeInfo data, then rebuilds consumeInfoList_
		/// from scratch and sorts it.
		/// </summary>
		public void LoadConsumeInfo(byte[] data) {
			
			ByteArrayInputStream bais = null;
			try {
				bais = new ByteArrayInputStream(data);
				// Empty data skips reading entirely, and in that case system int 30 is not set.
				if (0 < bais.Available()) {
					//読み取る件数
					int itemSize = StreamUtil.ReadShort(bais);
					for (int i = 0; i < itemSize; i++) {
						int getItemFlg = StreamUtil.ReadShort(bais);
						if (getItemFlg == 0) {
							continue;
						}

						//productIDを読み取り
						string productId = StreamUtil.ReadString(bais);
						BillingItem item = GetItem(productId);
						MyItem mitem = (MyItem)item;
						if (mitem == null) {
							continue;
						}
						ConsumeInfo info = new ConsumeInfo();
						info.Deserialize(bais, true);
						info.parent_ = mitem;
						mitem.info_ = info;
					}
					AppData.GetInstance().sysSave_.ints[30] = 1;
				}
				bais.Close();
				bais = null;
			}finally {
				if (bais != null) {
					bais.Close();
				}
				bais = null;
			}

			// Billing課金リストの方も。。見に行って
			// 課金の購入なのでmarket上のリストが入るBillingない情報使用を。一時的に保存
			// 存在チェック
			consumeInfoList_ = new Vector<ConsumeInfo>();

			// ここはPRODUCT_MAIN項目の存在チェック
			if (GetItem(0).CheckProvision(false)) {
				
				// If item 0 reports provisioned, it is listed first, with its purchase time or 0
				// when it has no purchase.
				BillingItem prod_main = GetItem(0);
				Purchase pur = prod_main.GetPurchase();
				ConsumeInfo info = new ConsumeInfo(prod_main, 0, pur == null ? 0 : pur.GetPurchaseTime());
				consumeInfoList_.AddElement(info);
			}

			// 購入済みのチケットの存在チェック
			Vector list = GetItemList(true);
			for (int i = 0; i < list.Size(); i++) {
				
				MyItem item = (MyItem)list.ElementAt(i);
				
				// 旧課金情報とチケットを使い切った情報を移してコンソームリスト全体を再構築する
				Vector<ConsumeInfo> infolist = item.consumeInfoList_;

				// 残りチケットを利用していない（消費していない）もの
				if (item.info_ != null && item.info_.IsAppli() && ProductCheck(item.info_)) {
					consumeInfoList_.Add(item.info_);
				}

				// 購入して全てを使い切ったもの
				for (int j = 0; j < infolist.Size(); j++) {
					ConsumeInfo info = infolist.ElementAt(j);
					if (ProductCheck(info)) {
						continue;
					}
					consumeInfoList_.AddElement(info);
				}
			}

			// 改めて新しい順にSortしなおす
			SortConsumeInfoList();
		}

		/// <summary>
		/// Passes only for payment products whose id has exactly four underscore-separated parts;
		/// for example, "medal_10_case0_00" has four and "medal_10_case0" has three.
		/// </summary>
		private static bool ProductCheck(ConsumeInfo info) {
			string productId = info.parent_.GetProductId();
			return StoreBase.IsPaymentProduct(productId) && productId.Split('_').Length == 4;
		}

		// 一番新しい時間で降順で並び替える
		// 起動時に課金かダウンロード状態の課金を取り直すから、そっちでjsonの順番も変わるから単純にObjectでアクセスしにくくなるのでソートだけはしておく。
		private void SortConsumeInfoList() {
			// This is an adjacent-swap sort that walks each pass from the end of the list. Because
			// both times are negated before the comparison, a later element with an earlier time
			// moves forward, so the list ends up in ascending order, oldest first.
			Vector<ConsumeInfo> infos = consumeInfoList_;

			int size = infos.Size();
			ConsumeInfo info1, info2;
			long time_txt1 = 0;
			long time_txt2 = 0;

			int type = 1;

			// 単純選択法
			for (int posCurrent = 0; posCurrent < size; posCurrent++) {
				// 現在位置以降を対象としてループ
				for (int index = size - 1; index > posCurrent; index--) {
					// 前後の要素と比較
					info1 = infos.ElementAt(index);
					info2 = infos.ElementAt(index - 1);
					time_txt1 = 0;
					time_txt2 = 0;

					time_txt1 = info1.GetPurchaseTime();
					time_txt2 = info2.GetPurchaseTime();

					// Example: times [5, 3] give -3 > -5, so the two swap, producing [3, 5].
					type = -1;
					time_txt1 *= type;
					time_txt2 *= type;

					// 時刻で比較
					if (time_txt1 > time_txt2) {
						// 要素の交換
						infos.SetElementAt(info1, index - 1);
						infos.SetElementAt(info2, index);
					}
				}
			}
		}
		
		// 購入リストから期限切れの項目を見つけて履歴に記録する
		public void UpdateConsumeInfo() {

			// For each consumable record past its validity period that does not have bit 2 set,
			// this logs an EXPIRED coin entry and then sets bit 2, so each record is logged at
			// most once. Nothing happens when there is no player.
			lock (UpdateConsumeInfo_lock) {
			
				if (apdat_.player_ == null) {
					return;
				}

				Vector<ConsumeInfo> infolist = consumeInfoList_;
				int num = infolist.Size();
				ConsumeInfo info;
				for (int i = 0; i < num; i++) {
					info =  infolist.ElementAt(i);
					if (!info.IsConsume()) {
						continue;
					}
					if (info.IsValidityPeriod()) {
						continue;
					}
					if (info.Check(2)) {
						continue;
					}

					// For example, with 40 medals held and 10 left on the record, the entry logs
					// 50 and 40.
					int remainNum = apdat_.GetMedalsNum() +
						info.GetConsumeLife(false);
					
					apdat_.player_.AddCoinHistory(info.GetPurchaseTime(),
						SubForm.GET_COIN_TYPE.EXPIRED,
						remainNum, apdat_.GetMedalsNum());
					
					info.BitOn(2);
				}
			}
		}


		// 消費アイテムの残数を取得
		public int GetPurchaseMedal() {
			// Sums the remaining life of every non-null consumable record; for example, records
			// with 10 and 5 left give 15.
			int medal = 0;
			Vector<ConsumeInfo> infolist = consumeInfoList_;
			ConsumeInfo info;
			for (int i = 0; i < infolist.Size(); i++) {
				info = infolist.ElementAt(i);
				if (info == null || !info.IsConsume()) {
					continue;
				}
				medal += info.GetConsumeLife();
			}
			return medal;
		}
		
		public int GetConsumeInfoNum() {
			return consumeInfoList_.Size();
		}
		public Vector<ConsumeInfo> GetConsumeInfoList() {
			return consumeInfoList_;
		}
		
		/// <summary>
		/// Returns 0 for a null or non-consumable record at that index.
		/// </summary>
		public int GetPurchaseMedal(int aryId) {
			Vector<ConsumeInfo> infolist = consumeInfoList_;
			ConsumeInfo info = infolist.ElementAt(aryId);
			if (info == null || !info.IsConsume()) {
				return 0;
			}
			return info.GetConsumeLife();
		}
		public ConsumeInfo GetConsumeInfo(int aryId) {
			return consumeInfoList_.ElementAt(aryId);
		}

		// 消費しきったところから消費していく
		public int SubPurchaseMedal(int sub) {
			// Draws the amount from the records in list order, which is oldest first after
			// sorting, and returns the part no record could cover. For example, sub 15 against
			// records holding 10 and 8 gives draws of 10 and 5 and returns 0.
			Vector<ConsumeInfo> infolist = consumeInfoList_;
			ConsumeInfo info;
			int size = infolist.Size();

			List<PaymentDataRecord> paymentInfo = new List<PaymentDataRecord>();
			PaymentDataRecord dataRecord = null;

			// billing3.0
			for (int i = 0; i < size; i++) {
				info = infolist.ElementAt(i);
				if (info == null || !info.IsConsume()) {
					continue;
				}

				int pre = sub;
				// 消費
				sub = info.SubConsumeLife(sub);

				// A record is reported only when it actually gave something and passes Check(4).
				if (pre == sub || !info.Check(4)) {
					continue;
				}

				int diff = pre - sub;
				dataRecord = new PaymentDataRecord(info.GetProductId(), info.GetOrderId(), diff,
				                                   2);

				// 時刻が帰ってない時は強制的に利用
				long timeStamp = ClockTime.GetTime();
				// A ClockTime of -1 means no server time is available, so the device time is used
				// instead.
				if (timeStamp == -1) {
					timeStamp = JSystem.CurrentTimeMillis();
				}
				dataRecord.SetTimeStamp(timeStamp);
				dataRecord.SetPurchaseToken("ex");
				dataRecord.SetSendFlags(true);
				paymentInfo.Add(dataRecord);
			}

			// All draws go to the service in one batch; if the call fails it is only logged, and
			// the local counts stay reduced.
			if (paymentInfo.Count > 0) {
				try {
					KairoService.GetInstance().UsePaymentMoney(paymentInfo, false);
				} catch (Exception e) {
					Log.Println("UsePaymentMoney ERROR.");
				}
			}
			return sub;
		}
		
		/// <summary>
		/// Returns true only when the purchase time is strictly before the cutoff; a purchase
		/// exactly at the cutoff gives a diff of 0 and returns false.
		/// </summary>
		public bool IsVer2BillingItem(long purchase_millsecond) {

			// 端末時刻の設定でゲームを遊んでいた場合、購入時間がBILLING_VER3_YEARの７月１日より前に設定されてしまい
			// BFの古ブン復元が前回の課金もコンシューマブルではなくマネージドアイテムとして判別されて消費できない問題を対応
			// BF修正時にMCやフライヤーの時間と合わせるためにフライヤーの時間(5月29日)に合わせて７月15日に変更
			JCalendar check = JCalendar.GetInstance();
			check.SetTimeZone(apdat_.GetCalendarTimeZone());
			check.Set(BILLING_VER3_YEAR, BILLING_VER3_MONTH, BILLING_VER3_DATE, 0, 0, 0);
			JCalendar purchase = JCalendar.GetInstance();
			purchase.SetTimeZone(apdat_.GetCalendarTimeZone());
			purchase.SetTimeInMillis(purchase_millsecond);
			
			long diff = purchase.GetTimeInMillis() - check.GetTimeInMillis();
			
			if (diff < 0) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Writes an int count, then the product id and remaining life of every purchased item
		/// whose info_ is set, whatever that remaining life is.
		/// </summary>
		public void SerializeV3HikitsugiConsumeInfo(ByteArrayOutputStream baos) {
			// consumeableのチケット保持情報を保存する処理
			Vector itemList = GetItemList(true); // Billing2.0以降のアイテムリスト.
			// Ver3に引き継ぐConsumeInfoを保持するリスト.
			Vector<ConsumeInfo> updateInfolist = new Vector<ConsumeInfo>();
			// 移行前のチケット保持情報を更新するリストを作成する
			for (int i = 0; i < itemList.Size(); i++) {
				BillingItem item = (BillingItem)itemList.ElementAt(i);
				MyItem myitem = (MyItem)item;
				// 消費数(プロダクトごとに保持しているチケット数)が0になったものはinfoは保存しない
				if (myitem.info_ != null) {
					updateInfolist.AddElement(myitem.info_);
				}
			}
			
			if (kairo.common.cfg.Config.PRINT) {
				Log.Info("## serializeV3HikitsugiConsumeInfo "+updateInfolist.Size(),null);
			}
			//アレイ数を保存しておく
			StreamUtil.WriteInt(baos, updateInfolist.Size());
			for (int j = 0; j < updateInfolist.Size(); j++) {
				ConsumeInfo o_info = updateInfolist.ElementAt(j);
				//書き込んだ順に読み出してチケットを設定することで対象productの更新を行う
				StreamUtil.WriteString(baos, o_info.parent_.GetProductId());
				StreamUtil.WriteInt(baos, o_info.GetConsumeLife());
				if (kairo.common.cfg.Config.PRINT) {
					Log.Info("## ver3の課金したﾁｹｯﾄの残り枚数を引き継ぐ "+o_info.parent_.GetProductId()+" "+o_info.GetConsumeLife(),null);
				}
			}
		}
		
		/// <summary>
		/// Reads the layout written by SerializeV3HikitsugiConsumeInfo; null or empty data is
		/// ignored.
		/// </summary>
		public void DeserializeV3HikitsugiConsumeInfo(byte[] data) {

			if (data == null || data.Length == 0) {
				return;
			}

			Vector itemList = GetItemList(true); // Billing2.0以降のアイテムリスト.
			long nowTime = JSystem.CurrentTimeMillis();
			ByteArrayInputStream bais = null;
			bais = new ByteArrayInputStream(data);

			int cnt = StreamUtil.ReadInt(bais);
			for (int i = 0; i < cnt; i++) {
				//product識別し値を元に戻す
				String prodectId = StreamUtil.ReadString(bais);
				int subcount = StreamUtil.ReadInt(bais);
				for(int j = 0; j < itemList.Size() ; j++) {
					BillingItem item = (BillingItem)itemList.ElementAt(j);
					if (prodectId.Equals(item.GetProductId())) {
						MyItem myitem = (MyItem)item;
						if (myitem.info_ == null) {
							myitem.info_ = new ConsumeInfo(item, 0, nowTime);
						}
						// Subtracting the current life minus the saved count sets the remaining
						// life to the saved value; for example, 30 current and 12 saved subtracts
						// 18, leaving 12.
						myitem.info_.SubConsumeLife(myitem.info_.GetConsumeLife() - subcount);
					}
				}
			}
			bais.Close();
		}


		/// <summary>
		/// Applies only when the id contains the payment product name. A type 1 id with four
		/// underscore parts returns false, any other non-zero type returns true, and type 0 or a
		/// non-matching id returns false.
		/// </summary>
		public override bool CheckPaymentProduct_NonConsumable(int productType, string productID, string paymentProduct) {

			if (productID.Contains(paymentProduct)) { // "medal"

				// 非消耗無料ガチャチケット
				if (productType == 1 && productID.Split('_').Length == 4) {
					return false;
				}
				else if (productType != 0) { // 非消耗はスルー
					return true;
				}
			}
			return false;
		}

		// Billing3.0、微妙な気もするが、最低限のガードとして
		private void RestoreOrderId(ConsumeInfo info) {
			// Scans the receipts from last to first and takes the order id of the first receipt
			// for the same product whose non-empty order id is not already held by any record in
			// consumeInfoList_.
			if (info.IsSetOrderId()) {
				return;
			}
			
			string productID = info.GetProductId();
			List<Receipt> receipts = GetReceipts();
			for (int i = receipts.Count - 1; i >= 0; i--) {
				// 未納品チェック
				if (productID == null) { continue;}
				if (receipts[i] == null) { continue;}

				string productID2 = receipts[i].GetProductID();
				string orderId = receipts[i].GetOrderId();
				if (productID2 == null) { continue;}
				if (orderId == null) { continue;}
				if (StringEx.Length(orderId) <= 0) { continue;}

				if (!productID.Equals(productID2)) { continue;}

				// 重複チェック
				bool check = false;
				for (int j = 0; j < consumeInfoList_.Size(); j++) {
					ConsumeInfo cinfo = consumeInfoList_.ElementAt(j);
					if (cinfo == null) { continue; }

					if (!productID2.Equals(cinfo.GetProductId())) { continue; }
					
					string cOrderId = cinfo.GetOrderId();
					if (cOrderId == null) { continue; }
					if (cOrderId.Length <= 0) { continue;}
					
					if (orderId.Equals(cOrderId)) {
						check = true;
						break;
					}
				}
				
				// 重複して無いのでこれは未納品
				if (!check) {
					info.SetOrderId(orderId);
					break;
				}
			}
		}
	}
}
