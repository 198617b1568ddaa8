// Stand-in for Unity IAP: product kinds, with Unity's values.
namespace UnityEngine.Purchasing
{
	public enum ProductType
	{
		Consumable = 0,
		NonConsumable = 1,
		Subscription = 2,
	}
}
