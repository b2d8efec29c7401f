/*
 * A Unity component that wraps an iOS StoreKit purchase manager. It registers the product ids and
 * event handlers, asks the store to load, starts purchases and restores, and sends the store's
 * answers back to the screen that started the purchase. buyItem keeps the caller's screen tag in
 * returnto. When a transaction event arrives later, the product id and that tag decide which menu
 * or ShopMan success or failure method runs. Only the tags "menu" and "ingame" are acted on, and
 * only the two coin packs ever reach ShopMan; restore results always go to menu.
 */
using UnityEngine;
using System.Collections.Generic;


public class InappManager : MonoBehaviour
{

    /// <summary>
    /// Cached component returned by instance. It is filled on first access, either from the scene
    /// or from a newly created GameObject.
    /// </summary>
    private static InappManager s_Instance = null;

    /// <summary>
    /// Guards init so the product ids and event handlers are added only once per component, while
    /// LoadStore still runs on every call.
    /// </summary>
    bool IsInitialized;
   
    static Dictionary<string, int> numReq;
    static Dictionary<string, int> itemIdx;

    /// <summary>
    /// Screen tag of the most recent buyItem caller, read when a transaction result arrives. Each
    /// buyItem overwrites it, so a late result is routed to whichever screen called last. While it
    /// is still empty, or holds any tag other than "menu" or "ingame", no screen callback runs.
    /// </summary>
    public string returnto = string.Empty;

    /// <summary>
    /// Never returns null. It first searches the scene for an existing component; if none is found,
    /// it builds a GameObject named InappManager and adds one, and that new component's Start then
    /// runs init.
    /// </summary>
    public static InappManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = FindObjectOfType(typeof(InappManager)) as InappManager;
            }
            if (s_Instance == null)
            {
                GameObject go = new GameObject("InappManager");
                s_Instance = go.AddComponent(typeof(InappManager)) as InappManager;
                Debug.Log("Could not locate an InappManager object.  InappManager was Generated Automaticly.");
            }
            return s_Instance;
        }
    }

    /// <summary>
    /// Loads the store as soon as the component starts. A later call to init only reloads the
    /// store, because the guard skips re-adding ids and handlers.
    /// </summary>
    void Start()
    {
        init();
    }

    public void init()
    {
        if (IsInitialized == false)
        {
            //--------------------------------------
            //  ADD PRODUCTS IDS
            //--------------------------------------

            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("zcoins1000");
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("zcoins5000");
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("adfree");
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("special1");
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("special2");
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("special3");
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("special4");
            ISN_Singleton<IOSInAppPurchaseManager>.Instance.AddProductId("special5");

            //--------------------------------------
            //  REGISTER LISTENERS
            //--------------------------------------

            IOSInAppPurchaseManager.OnVerificationComplete += HandleOnVerificationComplete;

            // These events are static, so each InappManager instance that runs init adds its own
            // handlers. Two instances would each receive every store event.
            IOSInAppPurchaseManager.OnStoreKitInitComplete += OnStoreKitInitComplete;

            IOSInAppPurchaseManager.OnTransactionComplete += OnTransactionComplete;

            IOSInAppPurchaseManager.OnRestoreComplete += OnRestoreComplete;


            IsInitialized = true;
        }

        // Runs outside the guard so that repeated init calls ask StoreKit to load the products
        // again.
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.LoadStore();
    }

    public void buyItem(string productId, string callingProgram)
    {
        Debug.Log("InappManager.buyitem=" + productId);
        // The tag must be stored before BuyProduct, because the result comes back asynchronously
        // through OnTransactionComplete and reads returnto then.
        returnto = callingProgram;
        Debug.Log("return to in buyitem=" + returnto);
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.BuyProduct(productId);
    }

    public void restorePurchases() 
    {
        Debug.Log("InappManager.restorepurchases...");
        ISN_Singleton<IOSInAppPurchaseManager>.Instance.RestorePurchases();
    }

    private void UnlockProducts(string productIdentifier)
    {
        Debug.Log("successful purchase=" + productIdentifier + " return to=" + returnto);
        // Picks the success callback from the product id and the caller tag. For example,
        // buyItem("zcoins5000", "ingame") followed by a Purchased result calls
        // ShopMan.instance.successPurchase_5000zcoins. "adfree" bought from "ingame" reaches no
        // screen, and an id not listed here falls through with no action.
        switch (productIdentifier)
        {
            case "zcoins1000":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_1000zcoins(string.Empty);
                }
                else if (returnto == "ingame")
                {
                   ShopMan.instance.successPurchase_1000zcoins(string.Empty);
                }
                break;

            case "zcoins5000":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_5000zcoins(string.Empty);
                }
                else if (returnto == "ingame")
                {
                    ShopMan.instance.successPurchase_5000zcoins(string.Empty);
                }
                break;


            case "adfree":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_adfree(string.Empty);
                }
                break;



            case "special1":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_special1(string.Empty);
                }
                break;




            case "special2":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_special2(string.Empty);
                }
                break;




            case "special3":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_special3(string.Empty);
                }
                break;
            case "special4":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_special4(string.Empty);
                }
                break;
           
            case "special5":
                if (returnto == "menu")
                {
                    menu.instance.successPurchase_special5(string.Empty);
                }
                break;
           
        }
    }

    void OnTransactionComplete (IOSStoreKitResult result) {
		Debug.Log ("OnTransactionComplete: " + result.ProductIdentifier);
		Debug.Log ("OnTransactionComplete: state: " + result.State);


        // Of these states, only Purchased grants the product. Restored, Deferred and Failed are
        // only logged in this switch, and Failed is handled again below.
        switch(result.State) {
			
		case InAppPurchaseState.Purchased:
			Debug.Log ("InappManager.OnTransactionComplete...Purchased ");
                UnlockProducts(result.ProductIdentifier);
			break;
		case InAppPurchaseState.Restored:
			Debug.Log ("InappManager.OnTransactionComplete...Restored ");
			break;
		case InAppPurchaseState.Deferred:
			//Transaction is pending some external action such as Ask to Buy
			break;
		case InAppPurchaseState.Failed:
			Debug.Log ("Transaction failed with error, code: " + result.Error.Code);
			Debug.Log ("Transaction failed with error, description: " + result.Error.Description);
			break;

		}

        // On failure the user sees the store's error code and description. The failure callbacks
        // mirror UnlockProducts: both coin packs can route to menu or ShopMan, and every other
        // product routes only to menu.
        if (result.State == InAppPurchaseState.Failed)
        {
            IOSNativePopUpManager.showMessage("Transaction Failed", "Error code: " + result.Error.Code + "\n" + "Error description:" + result.Error.Description);

            switch (result.ProductIdentifier)
            {
                case "zcoins1000":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_1000zcoins(string.Empty);
                    }
                    else if (returnto == "ingame")
                    {
                       ShopMan.instance.failPurchase_1000zcoins(string.Empty);
                    }
                    break;

                case "zcoins5000":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_5000zcoins(string.Empty);
                    }
                    else if (returnto == "ingame")
                    {
                        ShopMan.instance.failPurchase_5000zcoins(string.Empty);
                    }
                    break;

                case "adfree":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_adfree(string.Empty);
                    }
                    break;


                case "special1":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_special1(string.Empty);
                    }
                    break;


                case "special2":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_special2(string.Empty);
                    }
                    break;

                case "special3":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_special3(string.Empty);
                    }
                    break;

                case "special4":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_special4(string.Empty);
                    }
                    break;

                case "special5":
                    if (returnto == "menu")
                    {
                        menu.instance.failPurchase_special5(string.Empty);
                    }
                    break;
            }
        }
        else
        {
            // Every state other than Failed, including Purchased, Restored and Deferred, shows a
            // popup with the product id and its state name.
            IOSNativePopUpManager.showMessage("Store Kit Response", "product " + result.ProductIdentifier + " state: " + result.State.ToString());

        }
	}


    /// <summary>
    /// Handles the result of RestorePurchases as a whole, not per product. On success it notifies
    /// menu and stores "noads_bought" = 1 whichever products were restored, and Save writes the
    /// preference out at once.
    /// </summary>
    private void OnRestoreComplete(IOSStoreKitRestoreResult res) {
        if(res.IsSucceeded) {
            IOSNativePopUpManager.showMessage("Success", "Restore Compleated");
            Debug.Log("InAppManager.OnRestoreComplete...success...");
            menu.instance.OnRestoreCompleteSuccess();
            PlayerPrefs.SetInt("noads_bought",1);
            PlayerPrefs.Save();
        } else {
            // On failure the popup title carries the error code and its body the description,
            // after which menu is told the restore failed.
            IOSNativePopUpManager.showMessage("Error: " + res.Error.Code, res.Error.Description);
            Debug.Log("InAppManager.OnRestoreComplete...fail.." + res.Error.Description);
            menu.instance.OnRestoreCompleteFail();
        }
        
    }

    //--------------------------------------
    //  SERVER RESPONSE LISTENERS
    //--------------------------------------

    void HandleOnVerificationComplete (IOSStoreKitVerificationResponse response) {
		// Only reports the verification status in a popup and logs the raw JSON; no purchase state
		// is changed here.
		IOSNativePopUpManager.showMessage ("Verification", "Transaction verification status: " + response.status.ToString ());
        Debug.Log("ORIGINAL JSON: " + response.originalJSON);
	}
    /// <summary>
    /// On success it counts the products StoreKit marks as available and logs that count, without
    /// unlocking or changing anything. A failed init is ignored here.
    /// </summary>
    private void OnStoreKitInitComplete(ISN_Result result) {
        if(result.IsSucceeded) {
            int availableProductsCounter = 0;
            foreach (IOSProductTemplate tpl in ISN_Singleton<IOSInAppPurchaseManager>.instance.Products) {
                if (tpl.IsAvaliable) {
                    availableProductsCounter++;
                }
            }

            Debug.Log("StoreKit Init Succeeded Available products count: " + availableProductsCounter);
        }
	}
	
}
