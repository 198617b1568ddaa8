// Framework: one record of paid currency used, reported to the game's server.
namespace kairo.unity.system.payment
{
	public class PaymentDataRecord
	{
		private readonly string productId_;
		private readonly string orderId_;
		private readonly int amount_;
		private readonly int kind_;
		private string purchaseToken_;
		private bool send_;
		private long timeStamp_;

		/// kind: the record kind (MyBilling reports spent medals as 2).
		public PaymentDataRecord(string productId, string orderId, int amount, int kind)
		{
			productId_ = productId;
			orderId_ = orderId;
			amount_ = amount;
			kind_ = kind;
		}

		public void SetPurchaseToken(string token)
		{
			purchaseToken_ = token;
		}

		/// Whether the record still has to be sent.
		public void SetSendFlags(bool send)
		{
			send_ = send;
		}

		public bool IsSend()
		{
			return send_;
		}

		public void SetTimeStamp(long time)
		{
			timeStamp_ = time;
		}

		/// One line for the server: product, order, amount, kind, time, token.
		public override string ToString()
		{
			return productId_ + "," + orderId_ + "," + amount_ + "," + kind_ + "," + timeStamp_ + "," + purchaseToken_;
		}
	}
}
