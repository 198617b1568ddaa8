// Stand-in for the app store: owns no purchase unless a test makes one (TestAddPurchase); knows the paid-currency products.
using System;
using System.Collections.Generic;
using kairo.unity.io;
using UnityEngine.Purchasing;

namespace kairo.unity.util
{
	public static class StoreBase
	{
		private static readonly object lock_ = new object();
		private static readonly List<Product> owned_ = new List<Product>();
		private static string paymentProduct_;
		private static int orderSeq_;

		/// The product name of the paid currency (set by the billing manager's Init).
		internal static void SetPaymentProduct(string name)
		{
			paymentProduct_ = name;
		}

		/// True for a product of the paid currency (its id names it, e.g. "medal_10_case0").
		public static bool IsPaymentProduct(string productId)
		{
			return productId != null && !string.IsNullOrEmpty(paymentProduct_) && productId.Contains(paymentProduct_);
		}

		/// The purchases the store reports as owned now.
		internal static List<Product> GetOwned()
		{
			lock (lock_)
			{
				return new List<Product>(owned_);
			}
		}

		/// Consumes an owned purchase: the store no longer reports it.
		internal static void Consume(string productId, string orderId)
		{
			lock (lock_)
			{
				owned_.RemoveAll(p => p.definition.storeSpecificId == productId && OrderOf(p) == orderId);
			}
		}

		private static string OrderOf(Product p)
		{
			return StoreReceipt.Field(p.receipt, "orderId");
		}

		/// Test hook, used by nothing but tests: the store reports a purchase of productId as owned
		/// (with a receipt the game's server will accept) until it is consumed or removed.
		/// Returns the order id.
		public static string TestAddPurchase(string productId, ProductType type)
		{
			lock (lock_)
			{
				orderSeq_++;
				string orderId = "GPA.0000-0000-0000-" + orderSeq_.ToString("D5");
				long time = ClockTime.GetTime();
				string receipt = StoreReceipt.Make(productId, orderId, time);
				owned_.Add(new Product(new ProductDefinition(productId, type), receipt));
				GameServer.RegisterReceipt(productId, orderId);
				return orderId;
			}
		}

		/// Test hook: the store no longer reports purchases of productId (e.g. a lapsed subscription).
		public static void TestRemovePurchase(string productId)
		{
			lock (lock_)
			{
				owned_.RemoveAll(p => p.definition.storeSpecificId == productId);
			}
		}
	}
}
