namespace system.billing.util
{
	/// <summary>
	/// One store purchase, read from the purchase data of a receipt (see Json.AdjustJson).
	/// </summary>
	public class Purchase
	{
		private string itemType_;	// "inapp" or "subs"
		private string json_;
		private string signature_;
		private string orderId_;
		private long purchaseTime_;

		public Purchase(string itemType, string json, string signature)
		{
			this.itemType_ = itemType;
			this.json_ = json;
			this.signature_ = signature;
			this.orderId_ = Json.ReadJSon(json, "orderId");
			// A missing or unreadable time counts as 0, before every cutoff date.
			long.TryParse(Json.ReadJSon(json, "purchaseTime"), out this.purchaseTime_);
		}

		public string GetOrderId()
		{
			return this.orderId_;
		}

		public long GetPurchaseTime()
		{
			return this.purchaseTime_;
		}
	}
}
