// Stand-in for the OnePF OpenIAB Unity plugin (Google Play / Amazon / Yandex in-app billing).
// It is a stand-in because the real SDK and a store app can't be had here. Called members only.
// The store answers like a real store dialog, a little later in the frame loop, and it answers
// unpaid (purchaseFailedEvent) unless StandIn.Stores.Paid is true (set by tests only).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
	public static class OpenIAB_Android
	{
		public const string STORE_GOOGLE = "google";
		public const string STORE_AMAZON = "amazon";
		public const string STORE_YANDEX = "yandex";
	}

	public enum OptionsVerifyMode
	{
		VERIFY_EVERYTHING,
		VERIFY_SKIP
	}

	public enum SearchStrategy
	{
		INSTALLER,
		INSTALLER_THEN_BEST_FIT
	}

	public class Options
	{
		public int checkInventoryTimeoutMs;
		public int discoveryTimeoutMs;
		public bool checkInventory;
		public OptionsVerifyMode verifyMode;
		public string[] prefferedStoreNames = new string[0];
		public string[] availableStoreNames = new string[0];
		public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
		public SearchStrategy storeSearchStrategy;
	}

	public class Purchase
	{
		public string Sku { get; private set; }

		public static Purchase CreateFromSku(string sku)
		{
			Purchase p = new Purchase();
			p.Sku = sku;
			return p;
		}

		public override string ToString()
		{
			return "{Purchase sku=" + Sku + "}";
		}
	}

	public class Inventory
	{
		readonly List<Purchase> purchases = new List<Purchase>();

		public List<Purchase> GetAllPurchases()
		{
			return new List<Purchase>(purchases);
		}

		public override string ToString()
		{
			return "{Inventory purchases=" + purchases.Count + "}";
		}
	}

	public static class OpenIABEventManager
	{
		public static event Action billingSupportedEvent;
		public static event Action<string> billingNotSupportedEvent;
		public static event Action<Inventory> queryInventorySucceededEvent;
		public static event Action<string> queryInventoryFailedEvent;
		public static event Action<Purchase> purchaseSucceededEvent;
		public static event Action<int, string> purchaseFailedEvent;
		public static event Action<Purchase> consumePurchaseSucceededEvent;
		public static event Action<string> consumePurchaseFailedEvent;

		// A new run in the same process (StandIn.Engine.Reset) starts with no listeners.
		static OpenIABEventManager()
		{
			UnityEngine.Object.staticCaches.Add(() => {
				billingSupportedEvent = null;
				billingNotSupportedEvent = null;
				queryInventorySucceededEvent = null;
				queryInventoryFailedEvent = null;
				purchaseSucceededEvent = null;
				purchaseFailedEvent = null;
				consumePurchaseSucceededEvent = null;
				consumePurchaseFailedEvent = null;
			});
		}

		internal static void RaiseBillingSupported() { Action h = billingSupportedEvent; if (h != null) h(); }
		internal static void RaiseQueryInventorySucceeded(Inventory inv) { Action<Inventory> h = queryInventorySucceededEvent; if (h != null) h(inv); }
		internal static void RaisePurchaseSucceeded(Purchase p) { Action<Purchase> h = purchaseSucceededEvent; if (h != null) h(p); }
		internal static void RaisePurchaseFailed(int code, string message) { Action<int, string> h = purchaseFailedEvent; if (h != null) h(code, message); }
		internal static void RaiseConsumeSucceeded(Purchase p) { Action<Purchase> h = consumePurchaseSucceededEvent; if (h != null) h(p); }
		internal static void RaiseConsumeFailed(string error) { Action<string> h = consumePurchaseFailedEvent; if (h != null) h(error); }
	}

	public static class OpenIAB
	{
		// Answer delay of the store "dialog", in seconds of game time.
		const float Delay = 0.1f;
		// Error codes: the user left the store dialog without paying, or billing was asked for
		// before init answered.
		const int UserCancelled = 1;
		const int NotSetUp = 3;

		static bool initialized;

		// A new run in the same process (StandIn.Engine.Reset) starts with billing not set up.
		static OpenIAB()
		{
			UnityEngine.Object.staticCaches.Add(() => initialized = false);
		}

		// One store here, and the game's skus are its skus.
		public static void mapSku(string sku, string storeName, string storeSku)
		{
		}

		public static void init(Options options)
		{
			StandIn.Engine.Later(Delay, () => {
				initialized = true;
				OpenIABEventManager.RaiseBillingSupported();
			});
		}

		public static void queryInventory(string[] skus)
		{
			// Nothing has ever been bought from this store, so the inventory is empty.
			StandIn.Engine.Later(Delay, () => OpenIABEventManager.RaiseQueryInventorySucceeded(new Inventory()));
		}

		public static void purchaseProduct(string sku, string developerPayload = "")
		{
			bool paid = StandIn.Stores.Paid;
			StandIn.Engine.Later(Delay, () => {
				if (!initialized) {
					Debug.Log("[store] Google Play purchase " + sku + ": billing not set up");
					OpenIABEventManager.RaisePurchaseFailed(NotSetUp, "Billing service is not set up");
				} else if (paid) {
					Debug.Log("[store] Google Play purchase " + sku + ": paid");
					OpenIABEventManager.RaisePurchaseSucceeded(Purchase.CreateFromSku(sku));
				} else {
					Debug.Log("[store] Google Play purchase " + sku + ": not paid");
					OpenIABEventManager.RaisePurchaseFailed(UserCancelled, "User cancelled the purchase of " + sku);
				}
			});
		}

		public static void consumeProduct(Purchase purchase)
		{
			StandIn.Engine.Later(Delay, () => {
				if (purchase == null)
					OpenIABEventManager.RaiseConsumeFailed("No purchase to consume");
				else
					OpenIABEventManager.RaiseConsumeSucceeded(purchase);
			});
		}
	}
}
