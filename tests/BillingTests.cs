using System.Collections.Generic;
using System.Reflection;
using form;
using java.util;
using kairo.unity.ui;
using kairo.unity.util;
using main;
using market;
using system;
using system.billing;
using system.billing.ui;
using system.form;
using UnityEngine.Purchasing;
using Xunit;

namespace tests
{
	/// <summary>
	/// The billing rules as the game joins them: MyBilling's hand-over of store purchases (medal
	/// cap, one grant per order, the ad-off item) and Market's saved purchase list. The store owns
	/// nothing unless the test itself buys (StoreBase.TestAddPurchase).
	/// </summary>
	public class BillingTests
	{
		private const string PACK_100 = "medal_100_case0";
		private const string AD_OFF = "ad_off_case0";

		// The deliveries as the service makes them: the store is asked what it owns (KairoService
		// at start), the owned consumables are taken and their tasks carried out (its per-frame run).
		private static void Deliver(MyBilling billing)
		{
			billing.UpdateBillingItems(false);
			billing.UpdateApplyTask(false);
			if (billing.CheckNextConsume())
			{
				billing.RegistApplyTask(true);
			}
			billing.UpdateApplyTask(true);
		}

		// Leaves MyBilling (shared by all tests) as the boot left it, even after a failed test:
		// the store owns nothing, waiting tasks are carried out (a saved and read back task is
		// free to run again) and the consume records are dropped.
		private static void ForgetPurchases(AppData a)
		{
			MyBilling billing = MyBilling.GetInstance();
			FormManager fm = FormManager.GetInstance();
			StoreBase.TestRemovePurchase(PACK_100);
			StoreBase.TestRemovePurchase(AD_OFF);
			fm.ChangeCurrentForm(a.frmGame_, false);
			SetFreeMedals(a, 0);
			billing.UpdateBillingItems(true);
			billing.Load(billing.Write());
			billing.UpdateApplyTask(true);
			for (int i = 0; i < 10 && !(fm.GetTopForm() is GameForm); i++)
			{
				GameFixture.Press(Canvas.KEY_SELECT);
			}
			billing.consumeInfoList_ = new Vector<ConsumeInfo>();
			foreach (BillingItem item in billing.GetItems())
			{
				MyItem my = item as MyItem;
				if (my != null)
				{
					my.info_ = null;
					my.consumeInfoList_ = new Vector<ConsumeInfo>();
				}
			}
			fm.ChangeCurrentForm(a.frmGame_, false);
		}

		private static void SetFreeMedals(AppData a, int n)
		{
			a.player_.AddResearchPoint(1, game.Player.POINT.GOLD, n - a.GetTicketNum());
		}

		/// <summary>
		/// A bought medal pack is handed over through its notice (nothing before it closes), once;
		/// the same order delivered again by the store, after the billing data was saved and read
		/// back as at the next start, is refused.
		/// </summary>
		[Fact]
		public void MedalPurchaseIsGrantedOnceAndItsOrderIsRefusedWhenDeliveredAgain()
		{
			AppData a = GameFixture.NewGame();
			FormManager fm = FormManager.GetInstance();
			MyBilling billing = MyBilling.GetInstance();
			try
			{
				fm.ChangeCurrentForm(a.frmGame_, false);
				GameFixture.Frames(1);
				SetFreeMedals(a, 50);
				StoreBase.TestAddPurchase(PACK_100, ProductType.Consumable);
				List<Product> delivered = StoreOwned();

				Deliver(billing);
				BillingForm notice = fm.GetTopForm() as BillingForm;
				Assert.NotNull(notice);
				Assert.Equal(50, a.GetTicketNum());
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.False(notice.IsAlive());
				Assert.Equal(150, a.GetTicketNum());
				Assert.Equal(100, billing.GetPurchaseMedal());
				Assert.True(KairoService.GetInstance().IsAdmobSale());

				billing.Load(billing.Write());
				StoreRedeliver(delivered);
				Deliver(billing);
				Assert.Same(a.frmGame_, fm.GetTopForm());
				Assert.Equal(150, a.GetTicketNum());
			}
			finally
			{
				ForgetPurchases(a);
			}
		}

		/// <summary>
		/// MyBilling refuses a pack that would take the medals past 999 (900 + 100) and keeps its
		/// task; once the player holds 899, the next delivery hands it over, up to exactly 999.
		/// </summary>
		[Fact]
		public void MedalPackPastTheCapWaitsUntilItFits()
		{
			AppData a = GameFixture.NewGame();
			FormManager fm = FormManager.GetInstance();
			MyBilling billing = MyBilling.GetInstance();
			try
			{
				fm.ChangeCurrentForm(a.frmGame_, false);
				GameFixture.Frames(1);
				SetFreeMedals(a, 900);
				StoreBase.TestAddPurchase(PACK_100, ProductType.Consumable);
				Deliver(billing);
				Assert.Same(a.frmGame_, fm.GetTopForm());
				Assert.Equal(900, a.GetTicketNum());

				SetFreeMedals(a, 899);
				Deliver(billing);
				Assert.IsType<BillingForm>(fm.GetTopForm());
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(999, a.GetTicketNum());
			}
			finally
			{
				ForgetPurchases(a);
			}
		}

		/// <summary>
		/// The ad-off purchase screen (BillingForm 4, as the title opens it) buys nothing while the
		/// store owns no ad-off purchase, nor does the ad setting turn ads off; a store purchase is
		/// handed over and ends the ads, and when the store stops reporting it the ads come back.
		/// </summary>
		[Fact]
		public void AdOffStaysUnboughtWithoutAPurchase()
		{
			AppData a = GameFixture.NewGame();
			FormManager fm = FormManager.GetInstance();
			MyBilling billing = MyBilling.GetInstance();
			KairoService service = KairoService.GetInstance();
			BillingItem adOff = billing.GetItem(MyBilling.ITEM_AD_OFF);
			try
			{
				fm.ChangeCurrentForm(a.frmGame_, false);
				a.sysSave_.ints[AppData.INT_SYS_AD] = 0;
				BillingForm shop = new BillingForm(BillingForm.TYPE_AD_OFF, true);
				shop.item_ = adOff;
				fm.Push(shop);
				GameFixture.Frames(1);
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.Equal(BillingItem.STATE_SALE, adOff.GetState());
				Assert.False(adOff.CheckProvision(false));
				Assert.True(service.IsAdmobSale());

				fm.ChangeCurrentForm(a.frmGame_, false);
				StoreBase.TestAddPurchase(AD_OFF, ProductType.Subscription);
				Deliver(billing);
				Assert.Equal(BillingItem.STATE_PURCHASED, adOff.GetState());
				GameFixture.Press(Canvas.KEY_SELECT);
				Assert.True(adOff.CheckProvision(false));
				Assert.False(service.IsAdmobSale());

				StoreBase.TestRemovePurchase(AD_OFF);
				billing.UpdateBillingItems(true);
				billing.UpdateApplyTask(true);
				Assert.False(adOff.CheckProvision(false));
				Assert.True(service.IsAdmobSale());
			}
			finally
			{
				ForgetPurchases(a);
			}
		}

		/// <summary>
		/// Market.Setup reads back the purchase list SaveMarket wrote: only purchases still in
		/// force are listed (a cancelled one is not), orders already bought leave the order list
		/// while open ones stay, and a saved payload finds its product (AppData.GetMarketProductId).
		/// </summary>
		[Fact]
		public void MarketSavesAndLoadsItsPurchaseList()
		{
			GameFixture.Boot();
			GameFixture.UseFreshSaveDir();
			Market.Setup();
			Market m = Market.GetInstance();
			try
			{
				Vector<Market.PurchaseSaveData> list = (Vector<Market.PurchaseSaveData>)GameFixture.Field(m, "purchaseList_");
				Assert.Equal(0, list.Size());
				list.Add(new Market.PurchaseSaveData("medal_100", 1400000000000L, "3\t1", (int)Market.PurchaseState.PURCHASED));
				list.Add(new Market.PurchaseSaveData("medal_30", 1400000001000L, "2\t0", (int)Market.PurchaseState.CANCELED));
				m.orderItemList_.Add(new Market.OrderItemData("medal_100", "3\t1"));
				m.orderItemList_.Add(new Market.OrderItemData("medal_500", "5\t2"));
				m.SaveMarket();
				m.RemovePurchaseList();
				m.RemoveAllOrderItem();

				Market.Setup();
				Vector<Market.PurchaseSaveData> got = m.GetPurchaseList();
				Assert.Equal(1, got.Size());
				Assert.Equal("medal_100", got.ElementAt(0).productID_);
				Assert.Equal(1400000000000L, got.ElementAt(0).buyTime_);
				Assert.Equal("medal_100", AppData.GetMarketProductId("3\t1"));
				Assert.Null(AppData.GetMarketProductId("2\t0"));
				Assert.False(m.CheckOrder("medal_100", "3\t1"));
				Assert.True(m.CheckOrder("medal_500", "5\t2"));
			}
			finally
			{
				m.RemovePurchaseList();
				m.RemoveAllOrderItem();
			}
		}

		// What the store stand-in reports as owned now, and a report of those same orders again
		// (as a store does when a purchase was not acknowledged): the stand-in has no hook for
		// that, so its list is reached directly.
		private static List<Product> StoreOwned()
		{
			MethodInfo get = typeof(StoreBase).GetMethod("GetOwned", BindingFlags.Static | BindingFlags.NonPublic);
			return (List<Product>)get.Invoke(null, null);
		}

		private static void StoreRedeliver(List<Product> products)
		{
			FieldInfo owned = typeof(StoreBase).GetField("owned_", BindingFlags.Static | BindingFlags.NonPublic);
			((List<Product>)owned.GetValue(null)).AddRange(products);
		}
	}
}
