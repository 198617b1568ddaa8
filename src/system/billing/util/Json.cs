using System.Text.Json.Nodes;

namespace system.billing.util
{
	/// <summary>
	/// Reads the store receipts. A receipt may come wrapped (Payload, then json and signature);
	/// AdjustJson flattens it into one object of purchase fields.
	/// </summary>
	public class Json
	{
		/// <summary>
		/// Returns the purchase data of the receipt as one flat JSON object, with the signature
		/// beside it. productId and purchaseTime are filled in only when the receipt lacks them.
		/// </summary>
		public static string AdjustJson(string receipt, string productId, string purchaseTime)
		{
			JsonObject data = Parse(receipt);
			if (data == null) {
				data = new JsonObject();
			}
			JsonObject payload = Parse(ReadJSon(receipt, "Payload"));
			string signature = null;
			if (payload != null) {
				signature = ReadJSon(payload.ToJsonString(), "signature");
				data = Parse(ReadJSon(payload.ToJsonString(), "json"));
				if (data == null) {
					data = payload;
				}
			}
			if (signature != null && !data.ContainsKey("signature")) {
				data["signature"] = signature;
			}
			if (!data.ContainsKey("productId") && productId != null) {
				data["productId"] = productId;
			}
			if (!data.ContainsKey("purchaseTime") && purchaseTime != null) {
				data["purchaseTime"] = purchaseTime;
			}
			return data.ToJsonString();
		}

		/// <summary>
		/// The value of a top-level key as text (strings unquoted), or null when the text is not
		/// a JSON object or lacks the key.
		/// </summary>
		public static string ReadJSon(string json, string tag)
		{
			JsonObject obj = Parse(json);
			JsonNode node = null;
			if (obj == null || !obj.TryGetPropertyValue(tag, out node) || node == null) {
				return null;
			}
			if (node is JsonValue && node.GetValueKind() == System.Text.Json.JsonValueKind.String) {
				return node.GetValue<string>();
			}
			return node.ToJsonString();
		}

		private static JsonObject Parse(string json)
		{
			if (string.IsNullOrEmpty(json)) {
				return null;
			}
			try {
				return JsonNode.Parse(json) as JsonObject;
			}
			catch (System.Text.Json.JsonException) {
				// Not JSON: the caller treats it as a receipt without fields.
				return null;
			}
		}
	}
}
