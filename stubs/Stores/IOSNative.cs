// Stand-in for the iOS native StoreKit plugin (App Store in-app purchases and a native pop-up).
// It is a stand-in because the real SDK and an App Store can't be had here. Called members only.
// The store answers a little later in the frame loop, like a real store dialog, and answers
// unpaid (State Failed) unless StandIn.Stores.Paid is true (set by tests only).
using System;
using System.Collections.Generic;
using UnityEngine;

// A MonoBehaviour singleton like the game's own: the first T found in the scene, else a new
// GameObject named after T carrying a fresh T.
public abstract class ISN_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	static T s_Instance;

	// A new run in the same process (StandIn.Engine.Reset) finds or makes a new one.
	static ISN_Singleton()
	{
		UnityEngine.Object.staticCaches.Add(() => s_Instance = null);
	}

	public static T Instance {
		get {
			if (s_Instance == null) {
				s_Instance = UnityEngine.Object.FindObjectOfType(typeof(T)) as T;
			}
			if (s_Instance == null) {
				GameObject go = new GameObject(typeof(T).Name);
				s_Instance = go.AddComponent(typeof(T)) as T;
			}
			return s_Instance;
		}
	}

	public static T instance {
		get { return Instance; }
	}
}

public enum InAppPurchaseState
{
	Purchased,
	Restored,
	Deferred,
	Failed
}

public class ISN_Error
{
	public int Code { get; private set; }
	public string Description { get; private set; }

	public ISN_Error(int code, string description)
	{
		Code = code;
		Description = description;
	}
}

public class ISN_Result
{
	public bool IsSucceeded { get; private set; }
	public ISN_Error Error { get; private set; }

	public ISN_Result(bool succeeded, ISN_Error error = null)
	{
		IsSucceeded = succeeded;
		Error = error;
	}
}

public class IOSStoreKitResult : ISN_Result
{
	public string ProductIdentifier { get; private set; }
	public InAppPurchaseState State { get; private set; }

	public IOSStoreKitResult(string productIdentifier, InAppPurchaseState state, ISN_Error error = null)
		: base(state == InAppPurchaseState.Purchased || state == InAppPurchaseState.Restored, error)
	{
		ProductIdentifier = productIdentifier;
		State = state;
	}
}

public class IOSStoreKitRestoreResult : ISN_Result
{
	public IOSStoreKitRestoreResult(bool succeeded, ISN_Error error = null) : base(succeeded, error) { }
}

public class IOSStoreKitVerificationResponse
{
	public int status;
	public string originalJSON = string.Empty;
}

public class IOSProductTemplate
{
	public string Id { get; private set; }
	public bool IsAvaliable { get; private set; }

	public IOSProductTemplate(string id, bool available)
	{
		Id = id;
		IsAvaliable = available;
	}
}

public class IOSInAppPurchaseManager : ISN_Singleton<IOSInAppPurchaseManager>
{
	// Answer delay of the store "dialog", in seconds of game time.
	const float Delay = 0.1f;
	// StoreKit error codes: payment cancelled by the user; unknown product.
	const int PaymentCancelled = 2;
	const int ProductNotAvailable = 5;

	public static event Action<IOSStoreKitVerificationResponse> OnVerificationComplete;
	public static event Action<ISN_Result> OnStoreKitInitComplete;
	public static event Action<IOSStoreKitResult> OnTransactionComplete;
	public static event Action<IOSStoreKitRestoreResult> OnRestoreComplete;

	readonly List<string> productIds = new List<string>();
	readonly List<IOSProductTemplate> products = new List<IOSProductTemplate>();
	bool storeLoaded;

	// A new run in the same process (StandIn.Engine.Reset) starts with no listeners.
	static IOSInAppPurchaseManager()
	{
		UnityEngine.Object.staticCaches.Add(() => {
			OnVerificationComplete = null;
			OnStoreKitInitComplete = null;
			OnTransactionComplete = null;
			OnRestoreComplete = null;
		});
	}

	public List<IOSProductTemplate> Products {
		get { return products; }
	}

	public void AddProductId(string productId)
	{
		if (!productIds.Contains(productId))
			productIds.Add(productId);
	}

	public void LoadStore()
	{
		StandIn.Engine.Later(Delay, () => {
			// Every product id the game registered exists in the store.
			products.Clear();
			foreach (string id in productIds)
				products.Add(new IOSProductTemplate(id, true));
			storeLoaded = true;
			Action<ISN_Result> h = OnStoreKitInitComplete;
			if (h != null) h(new ISN_Result(true));
		});
	}

	public void BuyProduct(string productId)
	{
		bool paid = StandIn.Stores.Paid;
		StandIn.Engine.Later(Delay, () => {
			IOSStoreKitResult result;
			if (!storeLoaded || !productIds.Contains(productId)) {
				Debug.Log("[store] App Store purchase " + productId + ": product not available");
				result = new IOSStoreKitResult(productId, InAppPurchaseState.Failed,
					new ISN_Error(ProductNotAvailable, "Product " + productId + " is not available"));
			} else if (paid) {
				Debug.Log("[store] App Store purchase " + productId + ": paid");
				result = new IOSStoreKitResult(productId, InAppPurchaseState.Purchased);
			} else {
				Debug.Log("[store] App Store purchase " + productId + ": not paid");
				result = new IOSStoreKitResult(productId, InAppPurchaseState.Failed,
					new ISN_Error(PaymentCancelled, "Payment cancelled"));
			}
			Action<IOSStoreKitResult> h = OnTransactionComplete;
			if (h != null) h(result);
		});
	}

	public void RestorePurchases()
	{
		bool paid = StandIn.Stores.Paid;
		StandIn.Engine.Later(Delay, () => {
			IOSStoreKitRestoreResult result;
			if (paid) {
				Debug.Log("[store] App Store restore: restored");
				result = new IOSStoreKitRestoreResult(true);
			} else {
				Debug.Log("[store] App Store restore: nothing was bought");
				result = new IOSStoreKitRestoreResult(false, new ISN_Error(PaymentCancelled, "No purchases to restore"));
			}
			Action<IOSStoreKitRestoreResult> h = OnRestoreComplete;
			if (h != null) h(result);
		});
	}
}

public static class IOSNativePopUpManager
{
	public static void showMessage(string title, string message)
	{
		Debug.Log(title + ": " + message);
	}
}
