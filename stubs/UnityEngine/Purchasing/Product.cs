// Stand-in for Unity IAP: a store product with its definition and receipt.
namespace UnityEngine.Purchasing
{
	public class Product
	{
		public ProductDefinition definition;
		/// The store receipt (Unity IAP form: Store, TransactionID, Payload).
		public string receipt;

		public Product(ProductDefinition definition, string receipt)
		{
			this.definition = definition;
			this.receipt = receipt;
		}
	}
}
