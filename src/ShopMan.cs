/*
 * Drives an in-game shop screen. Four inspector-assigned object arrays form item groups, and one
 * item of the selected group is shown at a time. Buttons routed through processBtn switch group,
 * step through items, buy the shown item with ppzcoins, or start a coin-pack purchase through
 * InappManager. showItem picks the group array and restores its saved index, showObject activates
 * that item and reads its description and cost from InvManager, and showPrevNextButtons stores the
 * index back for that group. The showingPurchase flag, set by startPurchase and cleared by
 * endPurchase, makes processBtn ignore every button while a coin-pack purchase is pending.
 */
using UnityEngine;


public class ShopMan : MonoBehaviour {
	
	
	//---------------------------------------
	public GameObject purchaseSpinner;
	public GameObject hudgetok;
	public GameObject hudgetnotok;
	//---------------------------------------
	
	private string currentItemGroup = "weapons";
	private string lastItemGroup = string.Empty;
	/// <summary>
	/// Name of the displayed object, which buyItem passes through aa.instance.adjustName to get the
	/// key it adds to the backpack.
	/// </summary>
	private string currentItemName = string.Empty;
	
	/// <summary>
	/// Index into currentObjects for the shown item, kept within 0..maxItemsInGroup-1 by prevItem
	/// and nextItem; the four per-group fields below let a group reopen on the item last viewed in
	/// it.
	/// </summary>
	private int currentItem;
	private int currentItem_clothing;
	private int currentItem_weapons;
	private int currentItem_foodmeds;
	private int currentItem_extra;
	
	private GameObject[] currentObjects;
	
	public TextMesh itemDescription;
	public TextMesh itemDescriptionS;
	public TextMesh itemCost;
	
	public TextMesh zcoinsRemaining;
	public GameObject alertMessage;
	
	
	/// <summary>
	/// Cost of the shown item, refreshed by showObject; buyItem and showGetBoxes both compare it
	/// against ppzcoins.
	/// </summary>
	private int currentItemCost;
	
	private string purchaseType = "internal";
	
	//----------------------------------------------------------------
	//class shared
	
	public float animSpeed = 0.5f;
	
	/// <summary>
	/// True from startPurchase until endPurchase; while set, processBtn returns at once and the
	/// coin-pack methods do not start another store request.
	/// </summary>
	private bool showingPurchase;
	
	private int maxItemsInGroup;
	
	public GameObject groupSelectedBG;
	
	public GameObject shopPrevBtn;
	public GameObject shopNextBtn;
	
	public GameObject imgHolder0;
	public GameObject imgHolder1;
	
	
	private int imgholder;
	
	
	public GameObject[] clothing;
	public GameObject[] weapons;
	public GameObject[] foodmeds;
	public GameObject[] extra;
	
	public GameObject shopImage;

	
	private float imgCenterX;
	private float imgLeftX;
	private float imgRightX;
	private float IMGY;
	private float IMGZ;
	
	private float origScaleX;
	private Vector3 origScale;
	
	private Color imgOrigColor;
	
	//----------------------------------------------------------------
	
	static ShopMan s_Instance = null;
	/// <summary>
	/// Finds the scene's ShopMan with FindObjectOfType and caches it; if there is none it creates a
	/// GameObject with a new ShopMan, so the getter does not return null.
	/// </summary>
	static public ShopMan instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType (typeof(ShopMan)) as ShopMan;
			}
			if (s_Instance == null) {
				GameObject obj = new GameObject ("ShopMan");
				s_Instance = obj.AddComponent (typeof(ShopMan)) as ShopMan;
				Debug.Log ("Could not locate an ShopMan object.  AManager was Generated Automaticly.");
			}
			return s_Instance;
		}
	}
	
	// Use this for initialization
	public void Start () {
	
		purchaseSpinner.active = false;
		
		hudgetok.active = false;
		hudgetnotok.active = false;
	
		showZcoinsRemaining();
	
		// An empty message with timefade -1 blanks the alert text and starts no fade-out.
		showAlertMessage(string.Empty, "red", -1);
	
		// Every item starts hidden so only the one showObject activates is visible.
		foreach(GameObject go in clothing) {
			go.active = false;
		}	
		
		foreach(GameObject go in weapons) {
			go.active = false;
		}	
		
		foreach(GameObject go in foodmeds) {
			go.active = false;
		}	
		
		foreach(GameObject go in extra) {
			go.active = false;
		}		
		
		currentItem = 0;
		currentItemGroup = "weapons";
		
		// The weapons array must hold at least one object, since showObject indexes it at
		// currentItem 0.
		showItem();
		
	}
	
	public void processBtn(GameObject btnGO) {
		if(showingPurchase == true) {
			return;
		}
		
		string theBtnName = btnGO.name;
		
		dd("process shop button=" + theBtnName);
		
		SoundManager.instance.playSound("buttonClick",transform.position,1,1,false,null);
		
		// Any name outside the prev/next/get/buy set is handled as a group tab: the highlight
		// moves under it and the group switch runs. Coin-pack buttons also pass this test, so they
		// move the highlight and call showItem with the group unchanged before their own branch
		// below starts a purchase.
		if(theBtnName != "prevBtn" && theBtnName != "nextBtn" && theBtnName != "getBtn" && theBtnName != "getBtnBig" && theBtnName != "shopBuyItemBigBtn") {			
			
			groupSelectedBG.active = true;
			// Only x and y follow the pressed button; z is fixed at -4.
			groupSelectedBG.transform.position = new Vector3(btnGO.transform.position.x,btnGO.transform.position.y,-4);
			
			switch(theBtnName) {
				case "shopClothingBtn":
					currentItemGroup = "clothing";
					break;
				case "shopWeaponsBtn":
					currentItemGroup = "weapons";
					break;
				case "shopFoodMedsBtn":
					currentItemGroup = "foodmeds";
					break;
				case "shopExtrasBtn":
					currentItemGroup = "extra";
					break;
				}
			
			showItem();
			
		}
		
		if(theBtnName == "prevBtn") {
		
			prevItem();
			
		}
		
		if(theBtnName == "nextBtn") {
		
			nextItem();
			
		}
		
		//-----------------------------------------------------------------------
		
		if(theBtnName == "getBtn" || theBtnName == "getBtnBig") {
			purchaseType = "internal"; //internal or external
			buyItem ();
		}
		
		
		if(theBtnName == "shopBuyItemBigBtn") {
			// The big buy button also hides the group highlight before buying the shown item.
			groupSelectedBG.active = false;
			purchaseType = "internal"; //internal or external	
			buyItem ();			
		}

		// Coin-pack buttons hand off to purchase_1000zcoins or purchase_5000zcoins, which start
		// the store request only if no purchase is already pending.
		if(theBtnName == "shopZcoinOption1Btn") {
			groupSelectedBG.active = true;
			groupSelectedBG.transform.position = new Vector3(btnGO.transform.position.x,btnGO.transform.position.y,-4);
			purchaseType = "external";
			purchase_1000zcoins();
		}
		
		if(theBtnName == "shopZcoinOption2Btn") {
			groupSelectedBG.active = true;
			groupSelectedBG.transform.position = new Vector3(btnGO.transform.position.x,btnGO.transform.position.y,-4);
			purchaseType = "external";
			purchase_5000zcoins();
		}
		
		//-----------------------------------------------------------------------
		
		//show or hide getbtnsmall/getbtnlarge
		showGetBoxes();
		
	
	}
	
	void dd(string msg) {
	}
	
	/// <summary>
	/// Points currentObjects and maxItemsInGroup at the selected group and restores that group's
	/// saved index before drawing it; an unmatched group name skips straight to showGetBoxes.
	/// </summary>
	void showItem() {
		dd ("show item " + currentItemGroup);
		switch(currentItemGroup) {
			
			case "clothing":
				currentItem = currentItem_clothing;
						
				maxItemsInGroup = clothing.Length;
				currentObjects = clothing;
				showObject(false,string.Empty);
			
				break;
				
			case "weapons":			
				currentItem = currentItem_weapons;
				maxItemsInGroup = weapons.Length;
				currentObjects = weapons;
				showObject(false,string.Empty);
			
				break;
			
			case "foodmeds":
			
				currentItem = currentItem_foodmeds;
				maxItemsInGroup = foodmeds.Length;
				currentObjects = foodmeds;
				showObject(false,string.Empty);
			
				break;
				
			case "extra":	
			
				currentItem = currentItem_extra;			
				maxItemsInGroup = extra.Length;
				currentObjects = extra;
				showObject(false,string.Empty);				
			
				break;				
		
			}
				
		
		showGetBoxes(); //to be sure
	
	}
	
	void prevItem () {
		
		// At index 0 the press does nothing, so currentItem never goes below zero.
		if(currentItem == 0) {

			//nothing?
			
		} else {
			
			currentItem--;
	
			showObject(true,"prev");		
				
			
		}
	
	}
	
	void nextItem () {
		
		// Stops at the last index: with 5 objects in the group, currentItem tops out at 4.
		if(currentItem == maxItemsInGroup-1) {

			//nothing?
			
		} else {
			
			currentItem++;
	
			showObject(true,"next");		
				
			
		}
	
	}
	
	/// <summary>
	/// Hides every item in all four groups, not just the current one, so an item from the
	/// previously viewed group does not stay active. It then activates the indexed object and
	/// refreshes the description, cost, get boxes and arrows.
	/// </summary>
	void showObject (bool anim, string dir) {
		
		//hide all
		foreach(GameObject go in clothing) {
			go.active = false;
		}	
		
		foreach(GameObject go in weapons) {
			go.active = false;
		}	
		
		foreach(GameObject go in foodmeds) {
			go.active = false;
		}	
		
		foreach(GameObject go in extra) {
			go.active = false;
		}			
		
		currentObjects[currentItem].active = true;
		dd ("show object=" + currentObjects[currentItem]);
		
		currentItemName = currentObjects[currentItem].name;
		
		//--------------------------------------------------
		// show item description and cost
		itemDescription.text = InvManager.instance.getItemDescription(currentObjects[currentItem].name);
		// Both description text meshes receive the same text from InvManager.
		itemDescriptionS.text = InvManager.instance.getItemDescription(currentObjects[currentItem].name);
		//--------------------------------------------------
		
		currentItemCost = InvManager.instance.getItemCost(currentObjects[currentItem].name);
		
		itemCost.text = "Costs " + currentItemCost.ToString() + " Z Coins";
	
		//--------------------------------------------------
		// show or hide "get" boxes
		showGetBoxes();
	
	
		//--------------------------------------------------
		// show or hide prevnext button at boundaries
		showPrevNextButtons();
	}
	
	/// <summary>
	/// Hides the next button at the last index and the prev button at index 0, so a one-item group
	/// shows neither. It also writes currentItem back into the current group's saved index, which
	/// showItem reads when that group is selected again.
	/// </summary>
	void showPrevNextButtons () {
		if(currentItem == 0) {
			shopNextBtn.active = true;
		}	
		
		if(currentItem == maxItemsInGroup-1) {
			shopNextBtn.active = false;
		} else {
			shopNextBtn.active = true;
		}
		
		if(currentItem == 0) {
			shopPrevBtn.active = false;
		} else {
			shopPrevBtn.active = true;
		}

		//--------------------------------------------------
		// save the respective currentitem
		switch(currentItemGroup) {
		case "clothing":
			currentItem_clothing = currentItem;
			break;
		case "weapons":
			currentItem_weapons = currentItem;
			break;
		case "foodmeds":
			currentItem_foodmeds = currentItem;
			break;
		case "extra":
			currentItem_extra = currentItem;
			break;					
		}
		
	}
	
	
	
	//----------------------------------------------------------------------
	
	void purchase_1000zcoins() {
		dd ("ShopMan.purchaseTest()");

		// The showingPurchase check stops a second store request from starting while one is
		// pending.
		if(showingPurchase == false) {
			startPurchase();
			
			InappManager.instance.buyItem("zcoins1000","ingame");
		}
	}
	
	//------------------------------------------------------------------
	public void successPurchase_1000zcoins (string msg) {
		// Adds 1000 to ppzcoins; endPurchase then saves through aa.instance.savePlayerPrefs,
		// clears the pending flag and redraws the balance.
		dd ("ShopMan.successPurchase_1000zcoins..msg=" + msg);

		//add zcoins!
		aa.instance.ppzcoins += 1000;


		SoundManager.instance.playSound("purchaseSuccess",Vector3.zero,1,1,false,null);
		
		showAlertMessage("Purchase successful.","green",-1);
		
		endPurchase();
	}

	public void failPurchase_1000zcoins (string msg) {
		// A failed purchase leaves the balance unchanged but still runs endPurchase, so the shop
		// accepts buttons again.
		dd ("ShopMan.failPurchase_1000zcoins..msg=" + msg);
		
		SoundManager.instance.playSound("purchaseFail",Vector3.zero,1,1,false,null);
		
		showAlertMessage("Purchase not completed.","red",-1);		
		
		endPurchase();
	}
	//-------------------
	
	void purchase_5000zcoins() {
		
		dd ("ShopMan.purchaseTest()");
		
		if(showingPurchase == false) {
			startPurchase();
			
			InappManager.instance.buyItem("zcoins5000","ingame");
		}
	}
	
	//------------------------------------------------------------------
	public void successPurchase_5000zcoins (string msg) {
		dd ("ShopMan.successPurchase_5000zcoins..msg=" + msg);
		
		//add zcoins!
		aa.instance.ppzcoins += 5000;
		
		
		SoundManager.instance.playSound("purchaseSuccess",Vector3.zero,1,1,false,null);
		
		showAlertMessage("Purchase successful.","green",-1);
		
		endPurchase();
	}
	
	public void failPurchase_5000zcoins (string msg) {
		dd ("ShopMan.failPurchase_5000zcoins..msg=" + msg);
		
		SoundManager.instance.playSound("purchaseFail",Vector3.zero,1,1,false,null);
		
		showAlertMessage("Purchase not completed.","red",-1);		
		
		endPurchase();
	}
	
	void queryInventory() {
	
	}
	
	void startPurchase() {
		showingPurchase = true;
		
		// pauseReason stays "shop" until endPurchase resets it to empty.
		FocusMan.instance.pauseReason = "shop";
		
		purchaseSpinner.active = true;
	}
	
	void endPurchase() {
		// Saving comes first, so a coin grant from the success handlers is saved before the
		// pending flag is cleared.
		aa.instance.savePlayerPrefs();
		
		showingPurchase = false;
		
		FocusMan.instance.pauseReason = string.Empty;
		
		purchaseSpinner.active = false;
		
		showZcoinsRemaining();
	}

	public void showZcoinsRemaining() {
		zcoinsRemaining.text = "You have " + aa.instance.ppzcoins.ToString() + " Z Coins";
	}
	
	void showAlertMessage(string msg, string ccolor, float timefade) {
	
		// Cancels any running tween on the alert and snaps its alpha to 1. With timefade -1 it
		// stays visible; otherwise it fades to 0 over timefade seconds. A colour other than red,
		// green or white keeps the previous colour.
		LeanTween.cancel(alertMessage);
		
		LeanTween.alpha(alertMessage,1,0);
		
		if(timefade == -1) {
			//forever
		} else {
			LeanTween.alpha(alertMessage,0,timefade); // specify the target
		}
		
		if(ccolor == "red") {
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.red;
		} else if (ccolor == "green") {
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.green;
		} else if (ccolor == "white") {
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.white;
		}
		
		alertMessage.GetComponent<TextMesh>().text = msg;
	}
	
	//------------------------------------------------------------
	//
	void buyItem() {

		
		//check if can buy
		if(currentItemCost > aa.instance.ppzcoins) {
			
			// Reached only when cost exceeds the balance: a 300-coin item with 300 coins passes
			// the check, but with 299 this alert shows and nothing is bought.
			showAlertMessage("Buy more Z Coins","red",3);
			SoundManager.instance.playSound("purchaseFail",Vector3.zero,1,1,false,null);
			return;
		}
		
		//check for space in backpack
		if(InvManager.instance.backPackSlotsUsed() < 16) {
			
			// The backpack counts as full at 16 used slots; below that the item is added under the
			// name returned by aa.instance.adjustName.
			string theKeyName = aa.instance.adjustName(currentItemName);
			InvManager.instance.addBackPackItem(theKeyName,null);
			
			
			
			SoundManager.instance.playSound("purchaseSuccess",Vector3.zero,1,1,false,null);
			
			//deduct z coins
			aa.instance.ppzcoins -= currentItemCost;
			// The cost was deducted just above, after the item was added; the label is redrawn to
			// match.
			showZcoinsRemaining();
			
			showAlertMessage("OK, added item to backpack","white",5);
		} else {
			showAlertMessage("Your backpack is full!","red",3);
			SoundManager.instance.playSound("purchaseFail",Vector3.zero,1,1,false,null);
		}
		
	}
	
	//------------------------------------------------------------
	public void showGetBoxes() {
	
		// Clears both boxes and then shows exactly one: hudgetok when ppzcoins covers the cost (an
		// equal amount counts), otherwise hudgetnotok.
		hudgetok.active = false;
		hudgetnotok.active = false;
		
		if(aa.instance.ppzcoins >= currentItemCost) {
			hudgetok.active = true;
		} else {
			hudgetnotok.active = true;
		}
	}
	
	//------------------------------------------------------------
	
	
}
