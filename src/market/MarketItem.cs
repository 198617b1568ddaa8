namespace market
{
	/// <summary>
	/// An item of the old market catalogue: a convert type and an item id. Its payload has the
	/// same form as MarketConvert.MarketConvertList's, so Market.CheckBuy finds its purchases.
	/// </summary>
	public class MarketItem
	{
		public int type_;
		public int itemID_;

		public MarketItem(int type, int itemID)
		{
			this.type_ = type;
			this.itemID_ = itemID;
		}

		public string DeveloperPayload()
		{
			return "" + type_ + "\t" + itemID_;
		}
	}
}
