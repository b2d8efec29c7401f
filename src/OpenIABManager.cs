/*
 * Wraps the OpenIAB billing plugin in a singleton that other scripts reach through instance. Start
 * subscribes handlers to the OpenIABEventManager events, maps one sku and then initialises
 * OpenIAB, so the handlers are in place before init runs. purchase stores the caller's name and
 * sku in shared fields. The success and failure events later read those fields to pick which of
 * ShopMan or menu to notify. Only the values from the most recent purchase call are held at any
 * time.
 */
using UnityEngine;
using System.Collections.Generic;
using OnePF;

public class OpenIABManager : MonoBehaviour {
	#region Singleton Instance
	private static OpenIABManager s_Instance = null;
	
	/// <summary>
	/// Searches the scene first and creates a new GameObject only if no OpenIABManager exists. The
	/// result is cached in s_Instance, so later reads skip both steps.
	/// </summary>
	public static OpenIABManager instance {
		get{
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(OpenIABManager)) as OpenIABManager;
			}	
			if (s_Instance == null) {
				GameObject obj = new GameObject("OpenIABManager");
				s_Instance = obj.AddComponent(typeof(OpenIABManager)) as OpenIABManager;
				Debug.Log("Could not locate an OpenIABManager object.  AManager was Generated Automaticly.");
			}
			return s_Instance;
		}
	}
	#endregion	
	
	//============================================
	#region Public Vars
	#endregion	
	
	//============================================
	#region Public Vars
	#endregion
	
	#region Private Vars
	private bool _isInitialized;
	/// <summary>
	/// Becomes true only in billingSupportedEvent, together with _isInitialized; if billing is
	/// unsupported it stays false.
	/// </summary>
	public bool isStoreInitialized;
	
	private int _column;
	private int _row;

	/// <summary>
	/// Used as both the app-side id and the Google store id in initSkus.
	/// </summary>
	private const string SKU = "sku";

	private const float X_OFFSET = 10f;
	private const float Y_OFFSET = 10f;
	private const int SMALL_SCREEN_SIZE = 800;
	private const int LARGE_FONT_SIZE = 34;
	private const int SMALL_FONT_SIZE = 24;
	private const int LARGE_WIDTH = 380;
	private const int SMALL_WIDTH = 160;
	private const int LARGE_HEIGHT = 100;
	private const int SMALL_HEIGHT = 40;
	
	private string _label = string.Empty;
	private string currentPurchaseSku = string.Empty;
	
	public string googlePublicKey = string.Empty;
	#endregion
	//=============================================
	#region Constructors
	#endregion
	
	//=============================================
	#region Public Methods
	#endregion
	
	//=============================================
	#region Private Methods
	//----------------------------------
	#region MonoBehaviour Methods

    string callingProgram = string.Empty;

    void Start() {
        dbug(">>>> OpenIAbManager.Start");
        // Listen to all events for illustration purposes

        OpenIABEventManager.billingSupportedEvent += billingSupportedEvent;

        OpenIABEventManager.billingNotSupportedEvent += billingNotSupportedEvent;

        OpenIABEventManager.queryInventorySucceededEvent += queryInventorySucceededEvent;

        OpenIABEventManager.queryInventoryFailedEvent += queryInventoryFailedEvent;

        OpenIABEventManager.purchaseSucceededEvent += purchaseSucceededEvent;

        OpenIABEventManager.purchaseFailedEvent += purchaseFailedEvent;

        OpenIABEventManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;

        OpenIABEventManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;


        // The sku mapping is done before initSettings calls OpenIAB.init.
        initSkus();
        initSettings();
    }

    private void initSkus() {
        OpenIAB.mapSku(SKU, OpenIAB_Android.STORE_GOOGLE, SKU);

    }

    /// <summary>
    /// checkInventory is false, so no inventory is fetched during init; inventory comes from the
    /// queryInventory call made in billingSupportedEvent. Timeouts are 20000 ms for the inventory
    /// check and 10000 ms for store discovery.
    /// </summary>
    private void initSettings() {

        string base64EncodedPublicKey1 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_1";

        string base64EncodedPublicKey2 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_2";

        string base64EncodedPublicKey3 = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_3";

        Options opt = new Options();

        opt.checkInventoryTimeoutMs = 20000;

        opt.discoveryTimeoutMs = 10000;

        opt.checkInventory = false;

        opt.verifyMode = OptionsVerifyMode.VERIFY_SKIP;

        opt.prefferedStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE, OpenIAB_Android.STORE_AMAZON, OpenIAB_Android.STORE_YANDEX};

        // Three stores are listed as preferred, but only the Google store is made available, and
        // storeKeys holds a key only for it.
        opt.availableStoreNames = new string[] { OpenIAB_Android.STORE_GOOGLE };

        opt.storeKeys = new Dictionary<string, string> { { OpenIAB_Android.STORE_GOOGLE, base64EncodedPublicKey1} };

        // The store that installed the app is tried first, then the best-fitting available store.
        opt.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;

        OpenIAB.init(opt);
    }

    // Optional. Can be called once.
    public void queryInventory() {
        dbug("OpenIABManager.queryInventory");
        // Only the "green" sku is queried. Results arrive in queryInventorySucceededEvent or
        // queryInventoryFailedEvent.
        OpenIAB.queryInventory(new string[] { "green" });
    }

    /// <summary>
    /// callingProg must be exactly "ShopMan" or "menu" for the outcome to reach a caller. Any other
    /// value still starts the purchase, but the result only ends up in _label.
    /// </summary>
    public void purchase(string sku, string callingProg) {
        callingProgram = callingProg;

        currentPurchaseSku = sku;
        OpenIAB.purchaseProduct(sku, string.Empty);
    }

    private void consume(string sku){
        OpenIAB.consumeProduct(Purchase.CreateFromSku(sku));
    }

    /// <summary>
    /// Called by OpenIAB after init when billing is available, and this is the point that starts
    /// the inventory query.
    /// </summary>
    private void billingSupportedEvent() {
        aa.instance.billingSupported = true;
        _isInitialized = true;
        isStoreInitialized = true;
        dbug("billingSupportedEvent");
        queryInventory(); 
    }

    private void billingNotSupportedEvent(string error) {
        aa.instance.billingSupported = false;
        dbug("billingNotSupportedEvent: " + error);
    }

    private void queryInventorySucceededEvent(Inventory inventory) {
        dbug("queryInventorySucceededEvent: " + inventory);

        // A null inventory is only logged, and _label keeps its previous value.
        if (inventory != null) {
            _label = inventory.ToString();

            List<Purchase> purchases = inventory.GetAllPurchases();

            for (int i = 0; i < purchases.Count; i++) {
                dbug("this user has bought product: " + purchases[i].Sku);
				// Owned products are only printed for "testpinkhat" and "adfree"; nothing is
				// granted or restored here.
				switch (purchases[i].Sku) {
				case "testpinkhat":
					print ("ppppppppp You have purchase the pink hat");
				break;
					
				case "adfree":
					print ("ppppppppp You have purchase adfree");
					break;
				}
            }

        } else {
            dbug("inventory is empty");
        }
    }
    
    private void queryInventoryFailedEvent(string error) {
        dbug("queryInventoryFailedEvent: " + error);
        _label = error;
    }

    /// <summary>
    /// Each recognised sku is consumed before the caller's success method runs. For example,
    /// purchase("zcoins5000", "menu") leads to consumeProduct and then
    /// menu.instance.successPurchase_5000zcoins("ok"). Skus outside the matching switch are neither
    /// consumed nor reported.
    /// </summary>
    private void purchaseSucceededEvent(Purchase purchase) {
        dbug("purchaseSucceededEvent: " + purchase);
        _label = "PURCHASED:" + purchase.ToString();

        // ShopMan handles only the two coin packs, while menu also handles adfree and special1 to
        // special5.
        if (callingProgram == "ShopMan") {
            switch (purchase.Sku) {
            case "zcoins1000":
                OpenIAB.consumeProduct(purchase);
                ShopMan.instance.successPurchase_1000zcoins("ok");
			break;
            case "zcoins5000":
                OpenIAB.consumeProduct(purchase);
                ShopMan.instance.successPurchase_5000zcoins("ok");
			break;
            }

        } else if (callingProgram == "menu") {
            switch (purchase.Sku) {

			case "zcoins1000":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_1000zcoins("ok");
				break;
			case "zcoins5000":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_5000zcoins("ok");
				break;
			case "adfree":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_adfree("ok");
				break;
			case "special1":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_special1("ok");
				break;
			case "special2":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_special2("ok");
				break;
			case "special3":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_special3("ok");
				break;
			case "special4":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_special4("ok");
				break;
			case "special5":
				OpenIAB.consumeProduct(purchase);
				menu.instance.successPurchase_special5("ok");
				break;
			}
		}

        // Cleared after both success and failure; purchase sets it again before the next buy.
        currentPurchaseSku = string.Empty;
    }

    /// <summary>
    /// The failure event carries no purchase, so routing uses the stored currentPurchaseSku and
    /// callingProgram. The error message is passed on to the caller's fail method.
    /// </summary>
    private void purchaseFailedEvent(int errorCode, string errorMessage) {
        dbug("purchaseFailedEvent: " + errorMessage);
        _label = "Purchase Failed: " + errorMessage;

        if (callingProgram == "ShopMan") {
            switch (currentPurchaseSku) {
            case "zcoins1000":
                ShopMan.instance.failPurchase_1000zcoins(errorMessage);
                break;
            case "zcoins5000":
                ShopMan.instance.failPurchase_5000zcoins(errorMessage);
                break;
            }

        }else if (callingProgram == "menu") {
            switch (currentPurchaseSku) {

			case "zcoins1000":
				menu.instance.failPurchase_1000zcoins(errorMessage);
				break;
			case "zcoins5000":
				menu.instance.failPurchase_5000zcoins(errorMessage);
				break;
			case "adfree":
				menu.instance.failPurchase_adfree(errorMessage);
				break;
			case "special1":
				menu.instance.failPurchase_special1(errorMessage);
				break;
			case "special2":
				menu.instance.failPurchase_special2(errorMessage);
				break;
			case "special3":
				menu.instance.failPurchase_special3(errorMessage);
				break;
			case "special4":
				menu.instance.failPurchase_special4(errorMessage);
				break;
			case "special5":
				menu.instance.failPurchase_special5(errorMessage);
				break;
			}

        }

        currentPurchaseSku = string.Empty;
    }

    /// <summary>
    /// Consume results only update _label; callers have already been notified on purchase success.
    /// </summary>
    private void consumePurchaseSucceededEvent(Purchase purchase) {
        dbug("consumePurchaseSucceededEvent: " + purchase);
        _label = "CONSUMED: " + purchase.ToString();
    }

    private void consumePurchaseFailedEvent(string error) {
        dbug("consumePurchaseFailedEvent: " + error);
        _label = "Consume Failed: " + error;
    }

    /// <summary>
    /// The body is empty, so every dbug call in this class produces no output.
    /// </summary>
    private void dbug(string msg){
	}
	#endregion
	//----------------------------------
	#region Event Methods
	#endregion
	//----------------------------------
	#region Coroutines
	#endregion
	//----------------------------------
	#endregion	
}
