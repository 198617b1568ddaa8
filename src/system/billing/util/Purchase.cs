namespace system.billing.util
{
	/// <summary>
	/// One store purchase, read from the purchase data of a receipt (see Json.AdjustJson).
	/// </summary>
	public class Purchase
	{
		private string orderId_;
		private long purchaseTime_;

		// The item type ("inapp" or "subs") and the signature are not read by the game.
		public Purchase(string itemType, string json, string signature)
		{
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
