// Stand-in for Unity IAP: the store id and kind of a product.
namespace UnityEngine.Purchasing
{
	public class ProductDefinition
	{
		public string storeSpecificId;
		public ProductType type;

		public ProductDefinition(string storeSpecificId, ProductType type)
		{
			this.storeSpecificId = storeSpecificId;
			this.type = type;
		}
	}
}
