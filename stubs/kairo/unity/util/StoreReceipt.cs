// Stand-in for the app store: makes and reads store receipts in Unity IAP form (Store, TransactionID, Payload with the purchase json).
using System.Text.Json.Nodes;

namespace kairo.unity.util
{
	internal static class StoreReceipt
	{
		public static string Make(string productId, string orderId, long purchaseTime)
		{
			JsonObject purchase = new JsonObject();
			purchase["orderId"] = orderId;
			purchase["packageName"] = "app.example";
			purchase["productId"] = productId;
			purchase["purchaseTime"] = purchaseTime;
			purchase["purchaseState"] = 0;
			purchase["purchaseToken"] = "token." + orderId;
			JsonObject payload = new JsonObject();
			payload["json"] = purchase.ToJsonString();
			// The stand-in store does not sign.
			payload["signature"] = string.Empty;
			JsonObject receipt = new JsonObject();
			receipt["Store"] = "GooglePlay";
			receipt["TransactionID"] = orderId;
			receipt["Payload"] = payload.ToJsonString();
			return receipt.ToJsonString();
		}

		/// A field of the purchase json inside a receipt made by Make, or null.
		public static string Field(string receipt, string name)
		{
			JsonObject r = JsonNode.Parse(receipt) as JsonObject;
			JsonObject payload = JsonNode.Parse((string)r["Payload"]) as JsonObject;
			JsonObject purchase = JsonNode.Parse((string)payload["json"]) as JsonObject;
			JsonNode v = purchase[name];
			return v == null ? null : v.ToString();
		}
	}
}
