/*
 * Drives the game's front-end menu scene. Start resets the scene, then the boot coroutine polls
 * until the shared aa object finishes booting; bootComplete loads saved prefs into the UI, fetches
 * news and starts retrying the Photon connection. Button presses arrive through tapUIbutton while
 * state is "menu" and switch panel groups or start purchases, coupon checks, score downloads and
 * game launches. Solo, join and create all copy room choices into photonVars and pubs, set state
 * to "loadlevel" and disconnect. OnDisconnectedFromPhoton then loads the game scene. Store and
 * restore results come back through the public success, fail and complete callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;

public class menu : Photon.MonoBehaviour {
	
	#region vars
	/// <summary>
	/// Purchase-type and game-name strings kept with the menu's other per-session UI state.
	/// </summary>
	private string currentPurchaseType=string.Empty;
	/// <summary>
	/// Scene name passed to Application.LoadLevel when a game starts; it is set in the inspector.
	/// </summary>
	public string loadLev=string.Empty;
	private string platform="windows";
	/// <summary>
	/// Menu state machine: "boot" until bootComplete, "menu" while taps are accepted, "loadlevel"
	/// once a game launch has begun, and "exit" once quitting has begun. tapUIbutton ignores every
	/// tap unless the value is "menu".
	/// </summary>
	private string state="boot";
	private string currentMenuGroup=string.Empty;
	private string currentPanel=string.Empty;
	private string currentNewGameName=string.Empty;
	private string currentGameName=string.Empty;
	/// <summary>
	/// Row of arooms chosen in clickActiveGame; OnConfirmActiveGame reads it after the password
	/// check, so it must stay valid until then.
	/// </summary>
	private int pendingActiveGame=-1;
	/// <summary>
	/// Upper-cased, trimmed password of the pending room, compared with what the player types in
	/// clickPassword.
	/// </summary>
	private string pendingPassword=string.Empty;
	/// <summary>
	/// Tag of the open confirmation dialog; clickDialog chooses its action by this value, so
	/// getDialog must set it before the panel is shown.
	/// </summary>
	private string currentDialog=string.Empty;
	public Transform activeGamesContainer;
	public Transform top50zkillsContainer;
	public Transform top50pkillsContainer;
	public GameObject btnActiveGame;
	public GameObject btnTop50;
	public GameObject hintText;
	public GameObject blackScreen;
	public GameObject menuplayer;
	public GameObject menuUI;
	public GameObject txtLeadersNoConnection;
	public Slider drawDistance;
	private bool showingAd=false;
	private bool showingVideo=false;
	/// <summary>
	/// True from the start of a store purchase until endPurchase; hideMenuPanels clears it on every
	/// menu-group change.
	/// </summary>
	private bool showingPurchase=false;
	/// <summary>
	/// Blocks a second coupon request while one is in flight; checkCoupon clears it on every
	/// outcome.
	/// </summary>
	private bool checkingCoupon=false;
	private bool gotScores=false;
	private bool gettingScores=false;
	private bool loading=false;
	private Collider2D hitCol2D;
	public Camera cameraHud;
	private RaycastHit hit;
	private float tapposx;
	private Ray touchRay;
	private RaycastHit touchHit;
	private Vector2 touchPos;
	/// <summary>
	/// Z coins earned from reward videos in this menu session only; it feeds the "earned" label and
	/// is not saved.
	/// </summary>
	private int zcoinsEarned=0;
	/// <summary>
	/// Shop checkmarks, indexed the same way as shopPurchase's type number (0 to 7). An active mark
	/// blocks buying that item again.
	/// </summary>
	public GameObject[] shopCheckMarks;
	private bool connected=false;
	public GameObject loadingScreen;
	public Text txtPasswordMsg;
	public Text txtPassword;
	public GameObject imgpassFail;
	public GameObject imgpassSuccess;
	public GameObject panelPasswordCon;
	public GameObject panelFrontPage;
	public GameObject panelMulti;
	public GameObject panelSolo;
	public GameObject panelShop;
	public GameObject panelReward;
	public GameObject panelFree;
	public GameObject panelSettings;
	public GameObject panelLeaders;
	public GameObject panelDialog;
	public GameObject panelPassword;
	public GameObject txtDialog;
	public GameObject panelActiveGames;
	public GameObject panelCreateGame;
	public GameObject panelJoinRandom;
	public GameObject panelEarnedZcoins;
	public GameObject panelFreeZcoins;
	public GameObject panelShopItems;
	public GameObject panelShopCoupon;
	public GameObject panelSettingsQuality;
	public GameObject panelSettingsSens;
	public GameObject panelSettingsNoclip;
	public GameObject panelServer;
	public GameObject panelPublicPrivate;
	public GameObject chkCouponVerified;
	public Text txtCouponMessage;
	public Text txtActiveGamesTitle;
	public Text txtZcoinBalance;
	public Text txtCouponCode;
	public Text txtzkills;
	public Text txtpkills;
	private bool havezkills=false;
	private bool havepkills=false;
	private bool gettingzkills=false;
	private bool gettingpkills=false;
	public GameObject zkillsRotater;
	public GameObject pkillsRotater;
	public GameObject txtEarnedZcoins;
	/// <summary>
	/// Room table of up to 100 rows by 9 columns, rebuilt by getRooms: 0 name, 1 player count, 2
	/// fixed "16", 3 max players, 4 private flag, 5 server, 6 no-pvp flag, 7 password, 8 start
	/// date.
	/// </summary>
	private string[,] arooms=null;
	/// <summary>
	/// Rows of arooms filled by the last getRooms call; buildGameButtons reads only this many.
	/// </summary>
	private int numrooms=0;
	/// <summary>
	/// Listed rooms with fewer than 16 players. It decides whether the multiplayer group opens on
	/// the game list, and whether joinRandom may proceed.
	/// </summary>
	private int numroomsavailable=0;
	/// <summary>
	/// News endpoint; getNews expects its reply as "news|thanks" followed by "xxx".
	/// </summary>
	private string PHPgetNewsURL="http://www.islandapi.example/getNews.php";
	private float tryConnectTimeCount=0;
	public float tryConnectTime=3;
	private bool clickedFreePrize=false;
	private bool showFreeStuff=false;
	private string PHPcheckCouponURL="http://www.islandapi.example/checkcoupon.php";
	private int totplayers=0;
	private int totgames=0;
	private string getzkillsURL="http://www.islandapi.example/getzkills.php";
	private string getpkillsURL="http://www.islandapi.example/getpkills.php";
	public GameObject btnMenuFree;
	public GameObject btnMenuMulti;
	private string newGameName="Zombie Island";
	private string setuserdata="http://www.islandapi.example/setuserdata.php";
	public GameObject networkSpinner;
	public Text txtNews;
	public Text txtThanks;
	public Text txtNewGameName;
	public Text txtPlayerName;
	public Text txtTotGames;
	public Text txtTotPlayers;
	public Text txtroom_mp;
	public Text txtroom_ps;
	public Toggle txtroom_pv;
	private bool showingRestore=false;
	/// <summary>
	/// Per-session guards so a repeated success callback for the same special pack delivers its
	/// contents only once.
	/// </summary>
	private bool gotspec1=false;
	private bool gotspec2=false;
	private bool gotspec3=false;
	private bool gotspec4=false;
	private bool gotspec5=false;
	
	#endregion
	
	#region singleton

  private static menu s_Instance = null;

  /// <summary>
  /// Lazily finds the menu component in the scene and caches it; if none exists, it creates a
  /// GameObject carrying a new menu component so callers always get an instance.
  /// </summary>
  public static menu instance {
    get {
      if(s_Instance == null) {
        
        s_Instance = FindObjectOfType(typeof(menu)) as menu;
      }
      
      if (s_Instance == null)
      {
        var obj = new GameObject("menu");
        s_Instance = obj.AddComponent(typeof (menu)) as menu;
        
        Debug.Log ("Could not locate an AdManager object.  AManager was Generated Automaticly.");
      }
      
      return s_Instance;
    }
  }
  #endregion
  
  
	#region standard methods
	/// <summary>
	/// Scene entry point. It restores normal time and input, clears leftover coroutines, seeds the
	/// room table, hides the pop-up panels and starts the boot poll.
	/// </summary>
	void Start () {
		
		Time.timeScale=1;
		Input.ResetInputAxes();
		StopAllCoroutines();
		showingAd=false;
		aa.instance.gaScreen("Start game " + aa.instance.gameVersion);
		blackScreen.SetActive(true);
		// Allocates the 100-room table. Row 0 is pre-filled, but numrooms stays 0 until getRooms
		// runs, so no button is built from this seed.
		arooms=new string[100,9];
		arooms[0,0]="room1";
		arooms[0,1]="10";
		arooms[0,2]="16";
		arooms[0,3]=string.Empty;
		arooms[0,4]=string.Empty;
		arooms[0,5]=string.Empty;
		arooms[0,6]=string.Empty;
		arooms[0,7]=string.Empty;
		arooms[0,8]=string.Empty;
		
		foreach(GameObject go in shopCheckMarks){
			go.SetActive(false);
		}
		panelEarnedZcoins.SetActive(false);
		panelFreeZcoins.SetActive(false);
		txtLeadersNoConnection.SetActive(false);
		chkCouponVerified.SetActive(false);
		txtCouponMessage.text=string.Empty;
		txtCouponCode.text="Enter coupon code here...";
		// Started by name so it can also be stopped by name.
		StartCoroutine("boot");
	}
	
	/// <summary>
	/// Restarts itself after a zero wait, so it checks aa.instance.bootsequence once per frame.
	/// Each pass starts a fresh coroutine and ends the old one, until the value reaches 1 and
	/// bootComplete runs.
	/// </summary>
	private IEnumerator boot(){
		if(aa.instance.bootsequence!=1){
			yield return new WaitForSeconds(0f);
			dd("booting...");
			StartCoroutine("boot");
		} else { 
			bootComplete();
		}
	}
	
	/// <summary>
	/// Runs once after boot. It stops the boot poll, then applies saved prefs to the UI and opens
	/// the front page. The Photon connect loop starts last, after state is "menu", so taps work
	/// while the connection is still pending.
	/// </summary>
	private void bootComplete(){
		dd(">>menu.bootcomplete");
		StopAllCoroutines();
		aa.instance.savekills();
		PHPgetNews();
		LeanTween.alpha(blackScreen, 0f,2);
		aa.instance.ppsessions=aa.instance.ppsessions+1;
		// Prize counter cycle: 0 flags free stuff and becomes 1, then 1, 2 and 3 each add one, and
		// anything above 3 resets to 0. The counter reaches 4 and then returns to 0 for the next
		// session, so free stuff comes up every fifth session.
		if(aa.instance.ppprizecounter==0){
			showFreeStuff=true;
			aa.instance.ppprizecounter+=1;
		} else if(aa.instance.ppprizecounter>3){
			aa.instance.ppprizecounter=0;
		}else {
			aa.instance.ppprizecounter+=1;
		}
		// Saves the session and prize counters before any UI work so they persist even if the menu
		// is left early.
		aa.instance.savePlayerPrefs();
		showPlayerClothing();
		txtPlayerName.GetComponent<InputField>().text=aa.instance.ppplayerName;
		btnMenuFree.SetActive(false);
		updateZcoins();
		// The ad-free checkmark (index 2) is the only one rebuilt from saved prefs; the other
		// marks start hidden each session.
		if(aa.instance.ppnoads==1){
			shopCheckMarks[2].SetActive(true);
		}else{
			shopCheckMarks[2].SetActive(false);
		}
		initSettings();
		state="menu";
		currentMenuGroup="frontpage";
		showMenu();
		// Connecting last lets OnJoinedLobby enable the multiplayer button and fill the room list
		// once the lobby is reached.
		StartCoroutine("connectToPhoton");
		

	}
	
	void Update () {
		// Escape (the Android back key) starts the exit flow; exit itself ignores repeats.
		if (Input.GetKeyUp(KeyCode.Escape)){
			exit();
		}
	}
	
	
	/// <summary>
	/// Switches to the game scene once; the loading flag blocks a second call, for example from
	/// both the disconnect callback and an ad callback. It saves prefs, hides the menu, shows the
	/// loading screen with a random hint, then loads loadLev.
	/// </summary>
	private void loadLevel(){
		if(!loading){
			print(">>>menu.loadlevel()");
			// Adds a random 11 to 32 (the int Range excludes 33) to the coin balance. With 49990
			// coins the sum is 50001 to 50022, which is above 50000 and sets ppturd to 1. A saved
			// ppoldturd of 1 sets it regardless of the balance.
			int turd=aa.instance.ppzcoins+UnityEngine.Random.Range(11, 33);
			if(turd>50000 || aa.instance.ppoldturd==1){
				aa.instance.ppturd=1;
			} else {
				aa.instance.ppturd=0;
			}
			print("oldpturd=" + aa.instance.ppoldturd + " ppturd=" + aa.instance.ppturd);
			aa.instance.savePlayerPrefs();
			menuUI.SetActive(false);
			menuplayer.SetActive(false);
			loadingScreen.SetActive(true);
			hintText.SetActive(true);
			hintText.GetComponent<Text>().text=getHint();
			StartCoroutine(pauseSec(15));
			loading=true;
			dd("loading game...");
			Application.LoadLevel(loadLev);
		}
	}
		
	
	private void dd(string msg){
		Debug.Log (msg);
	}

	#endregion
	
	#region menu interface

	/// <summary>
	/// Single entry point for every menu button, keyed by the button's name string. Group buttons
	/// set currentMenuGroup and call showMenu, sub-panel buttons set currentPanel and call
	/// showPanel, and the rest start actions. Taps outside the "menu" state are dropped before the
	/// click sound plays.
	/// </summary>
	public void tapUIbutton(string btnName){
		if(state!="menu"){
			dd("cannot tap because state=" + state);
			return;
		}
		dd("click " + btnName);
		SoundManager.instance.playSound("buttonClick", Vector3.zero); 
		switch(btnName){
		case "btnMenuFrontPage":
			currentMenuGroup="frontpage";
			showMenu();
			break;
		case "btnMenuMulti":
			currentMenuGroup="multi";
			showMenu();
			break;
		case "btnMenuSolo":
			currentMenuGroup="solo";
			showMenu();
			break;
		case "btnMenuSettings":
			currentMenuGroup="settings";
			showMenu();
			break;
		case "btnMenuShop":
			currentMenuGroup="shop";
			showMenu();
			break;	
		case "btnMenuShopItems":
			currentPanel="shopitems";
			showPanel();
			break;
		case "btnMenuShopCoupon":
			currentPanel="shopcoupon";
			showPanel();
			break;
		case "btnMenuReward":
			currentMenuGroup="reward";
			showMenu();
			break;
		case "btnMenuFree":
			currentMenuGroup="free";
			showMenu();
			break;
		case "btnMenuLeaders":
			currentMenuGroup="leaders";
			showMenu();
			break;
		case "btnMenuActiveGames":
			currentPanel="activegames";
			showPanel();
			addButton();
			break;
		case "btnMenuCreateGame":
			currentPanel="creategame";
			showPanel();
			break;
		case "btnMenuJoinRandom":
			currentPanel="joinrandom";
			showPanel();
			break;
		case "btnSolo":	
			startGameSolo();
			break;
		case "btnCreateGame":
			// validCreateGame clamps the max-players field to the range 2 to 16 before
			// createNewGame reads it.
			if(validCreateGame()){
				createNewGame();
			}
			break;

		case "btnJoinRandom":
			joinRandom();
			break;
		case "btnWatchReward":
			showRewardVideo();
			break;
		case "btnSaveName":
			savePlayerName();
			break;		
		case "btnRedeemCoupon":
			redeemCoupon();
			break;
		case "btnRestorePurchases":
			restorePurchases();
			break;
		case "showinterad":
			break;
		case "showbanner":
			break;
		case "btnRewards":
			break;
		// Shop buttons map to type numbers 0 to 7, and those numbers also index shopCheckMarks.
		case "btnShopBuy1000":
			shopPurchase(0);
			break;
		case "btnShopBuy5000":
			shopPurchase(1);
			break;
		case "btnShopNoAds":
			shopPurchase(2);
			break;
		case "btnShopSpecial1":
			shopPurchase(3);
			break;
		case "btnShopSpecial2":
			shopPurchase(4);
			break;
		case "btnShopSpecial3":
			shopPurchase(5);
			break;
		case "btnShopSpecial4":
			shopPurchase(6);
			break;
		case "btnShopSpecial5":
			shopPurchase(7);
			break;
		// Quality is applied and stored by aa.setQuality, while sensitivity and noclip are written
		// here and saved at once.
		case "btnQuality1":
			aa.instance.setQuality(1);
			break;
		case "btnQuality2":
			aa.instance.setQuality(2);
			break;
		case "btnQuality3":
			aa.instance.setQuality(3);
			break;
		case "btnSens1":
			aa.instance.ppsens=1;
			aa.instance.savePlayerPrefs();
			break;
		case "btnSens2":
			aa.instance.ppsens=2;
			aa.instance.savePlayerPrefs();
			break;
		case "btnSens3":
			aa.instance.ppsens=3;
			aa.instance.savePlayerPrefs();
			break;
		case "btnNoclipOff":
			aa.instance.ppnoclip=0;
			aa.instance.savePlayerPrefs();
			break;
		case "btnNoclipOn":
			aa.instance.ppnoclip=1;
			aa.instance.savePlayerPrefs();
			break;
		case "btnMenuRate":
			Debug.Log("btnMenuRate pressed");
			RatePlugin.show("com.example.experimentz");
			break;
		case "exit":
			Application.Quit();
			break;
		}
		
	}
	
	
	/// <summary>
	/// Shows the menu player, hides every group panel, then activates the panel of currentMenuGroup
	/// and sets up its default sub-panel. An unknown group name leaves everything hidden except the
	/// player.
	/// </summary>
	private void showMenu(){
		dd("showmenu=" + currentMenuGroup);
		menuplayer.SetActive(true);
		switch(currentMenuGroup){
		case "frontpage":
			hideMenuPanels();
			currentPanel=string.Empty;
			panelFrontPage.SetActive(true);
			break;
		case "multi":
			hideMenuPanels();
			// Refreshes the room table and rebuilds the list buttons before choosing the
			// sub-panel, so the choice uses current counts. With zero joinable rooms, the
			// create-game panel opens instead.
			getRooms();
			buildGameButtons();

			if(numroomsavailable>0){
				currentPanel="activegames";
				showPanel();
			} else {
				currentPanel="creategame";
				showPanel();
			}
			panelMulti.SetActive(true);
			break;
		case "solo":
			hideMenuPanels();
			currentPanel=string.Empty;
			panelSolo.SetActive(true);
			break;
		case "shop":
			hideMenuPanels();
			currentPanel="shopitems";
			showPanel();
			panelShop.SetActive(true);
			break;
		case "reward":
			hideMenuPanels();
			currentPanel=string.Empty;
			panelReward.SetActive(true);
			break;
		case "settings":
			hideMenuPanels();
			currentPanel=string.Empty;
			panelSettings.SetActive(true);
			break;
		case "free":
			hideMenuPanels();
			currentPanel=string.Empty;
			panelFree.SetActive(true);
			break;
		case "leaders":
			hideMenuPanels();
			currentPanel=string.Empty;
			// Shows the locally stored kill counts before the online leaderboards are fetched.
			txtzkills.GetComponent<InputField>().text=aa.instance.ppzkills.ToString();
			txtpkills.GetComponent<InputField>().text=aa.instance.pppkills.ToString();
			panelLeaders.SetActive(true);
			getScores();
			break;
		}
	}
	
	/// <summary>
	/// Also calls endPurchase, so leaving a panel group clears an unfinished purchase flag and
	/// refreshes the coin label.
	/// </summary>
	private void hideMenuPanels(){
		endPurchase();
		panelMulti.SetActive(false);
		panelSolo.SetActive(false);
		panelShop.SetActive(false);
		panelReward.SetActive(false);
		panelSettings.SetActive(false);
		panelLeaders.SetActive(false);
		panelPassword.SetActive(false);
		panelFree.SetActive(false);
		panelFrontPage.SetActive(false);
		panelDialog.SetActive(false);
		panelPasswordCon.SetActive(false);
	}
	
	/// <summary>
	/// Hides all five sub-panels, then shows the one named in currentPanel; an unmatched name, such
	/// as empty, leaves them all hidden.
	/// </summary>
	private void showPanel(){
		panelActiveGames.SetActive(false);
		panelCreateGame.SetActive(false);
		panelJoinRandom.SetActive(false);
		panelShopItems.SetActive(false);
		panelShopCoupon.SetActive(false);
		switch(currentPanel){
		case "activegames":
				// The 3D menu player is hidden while the games list is open.
				menuplayer.SetActive(false);
				panelActiveGames.SetActive(true);
			break;
		case "creategame":
			// Each time the create panel opens, it proposes a new random game name.
			newGameName=aa.instance.getRandomGameName();
			txtNewGameName.GetComponent<InputField>().text=newGameName;
			panelCreateGame.SetActive(true);
			break;
		case "joinrandom":
			panelJoinRandom.SetActive(true);
			break;
		case "shopitems":
			panelShopItems.SetActive(true);
			break;
		case "shopcoupon":
			panelShopCoupon.SetActive(true);
			break;
		}
	}
	#endregion
	
	#region ads gamekit
	/// <summary>
	/// Reward-video success: adds 20 coins, saves, and adds 20 to the session total. After three
	/// videos the label reads "60 Z coins earned".
	/// </summary>
	public void OnCompletedRewardVideo(){
		dd("menu - success video");
		showingVideo=false;
		panelEarnedZcoins.SetActive(true);
		aa.instance.ppzcoins+=20;
		aa.instance.savePlayerPrefs();
		zcoinsEarned+=20;
		txtEarnedZcoins.GetComponent<Text>().text=zcoinsEarned + " Z coins earned";
		updateZcoins();
		SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
	}
	
	public void OnFailedRewardVideo(){
		dd("menu - failed video");
		showingVideo=false;
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
	}
	
	public void OnClosedRewardVideo(){
		dd("menu - closed video");
		showingVideo=false;
	}
	
	private void showRewardVideo(){
		AdMediator.showVideo();
	}
	
	/// <summary>
	/// Runs the quit sequence once: it sets state to "exit" and saves prefs. With ads removed it
	/// quits at once; otherwise it shows an exit interstitial. Setting state first also makes
	/// tapUIbutton ignore further taps.
	/// </summary>
	private void exit(){
	
		if(state!="exit"){
			dd("XXX Exit - Saving prefs, showing final ad...");
			state="exit";	
			aa.instance.savePlayerPrefs();
			if(aa.instance.ppnoads==1){
				OnAdComplete_menuExit();
			} else {
				AdMediator.showInterstitialExit();
			}
		}
	}
	
	public void OnAdComplete_menuExit(){
		dd("XXXXXXXXXXXXXX Exit application");
		Application.Quit();
	}
	
	private IEnumerator finalAd() {
		yield return new WaitForSeconds(.2f);
		showFinalAd();
	}
	
	/// <summary>
	/// Clears pending input and stops every coroutine on this component, including the connect
	/// retry and any score or coupon request.
	/// </summary>
	private void showFinalAd(){
   			Input.ResetInputAxes();
			StopAllCoroutines();
	}
	#endregion
	
	#region multiplayer & lobby
	
	/// <summary>
	/// Connect loop. While not connected, it calls ConnectUsingSettings with the
	/// "gameName-gameVersion" string, waits one second and restarts itself. It ends on its own once
	/// connected, or when OnJoinedLobby stops it by name.
	/// </summary>
	private IEnumerator connectToPhoton() {
		dd("menu.connectToPhoton...");
		if(PhotonNetwork.connected==false) {
			dd("try connect to " + aa.instance.gameName + "-" + aa.instance.gameVersion);
			PhotonNetwork.ConnectUsingSettings( aa.instance.gameName + "-" + aa.instance.gameVersion );

		yield return new WaitForSeconds(1);
		
			StartCoroutine("connectToPhoton");
		}
	}
	
	/// <summary>
	/// Photon lobby callback. It ends the connect loop, hides the spinner, enables the multiplayer
	/// button and loads the first room list.
	/// </summary>
	void OnJoinedLobby() {
        dd("aa.OnJoinedLobby...");
		StopCoroutine("connectToPhoton");
		networkSpinner.SetActive(false);
		btnMenuMulti.GetComponent<Button>().interactable=true;
		getRooms();
	}
	
	
	private void PHPgetNews(){
		StartCoroutine(getNews());
	}
	
	/// <summary>
	/// Downloads the news text. A request error leaves both labels unchanged. On success, the text
	/// before the first "|" is the news, and the text between that "|" and the next "xxx" is the
	/// thanks line; "Hi|Bobxxx" gives "Hi" and "Bob". Both markers must be present, or Substring
	/// throws.
	/// </summary>
	private IEnumerator getNews(){
		dd("loading news scores");
		WWW hs_get = new WWW(PHPgetNewsURL);
		
		yield return hs_get;
		if (hs_get.error != null){
		}	else{
			string ret=hs_get.text;
			int index=ret.IndexOf("|");
			int start=ret.IndexOf("|")+1;
			int end=ret.IndexOf("xxx", start);
			string theNews=ret.Substring(0, index);
			string theThanks=ret.Substring(start, (end-start));
			txtNews.text=theNews;
			txtThanks.text=theThanks;
		}
	}
	
	/// <summary>
	/// Rebuilds the active-games list from arooms. GetComponentsInChildren includes the container
	/// itself, so the name check keeps the container and destroys every old button below it.
	/// </summary>
	private void buildGameButtons(){
		GameObject[] activeGames=GameObject.FindGameObjectsWithTag("activegame");
		Transform[] children = activeGamesContainer.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children){
			if(child.gameObject.name!="activeGamesList"){
				Destroy(child.gameObject);
			}
		}
		dd("NUMROOMS=" + numrooms + " availabe=" + numroomsavailable);
		checknetwork();
		for(int i=0;i<numrooms;i++){
			int numP=int.Parse(arooms[i,1]);
			int maxP=16;
			dd("create active game btn " + arooms[i,0] + " " + numP);
			dd("arooms[i,3]=" + arooms[i,3]);
			// Rows filled by getRooms always get a max-players default, so this branch only logs
			// rows where column 3 is still null.
			if(arooms[i,3]==null){
				dd("ERROR arrom 1,3 is null");
			} else {
				maxP=int.Parse(arooms[i,3].Trim());
				createGameButton(arooms[i,0], numP, i, maxP, arooms[i,4].Trim(), arooms[i,6].Trim());
			}
		}
	}
	
	/// <summary>
	/// Builds one list entry. It fills the name and "players/max" labels, shows the lock icon for
	/// private rooms ("1"), and hides the pvp icon when no-pvp is "1". Only rooms with free slots
	/// get a click handler; full ones are made non-interactive.
	/// </summary>
	private void createGameButton(string gameName, int numPlayers, int gameNumber, int maxplayers, string pubprivate, string nopvp){
		
		GameObject newbtn=Instantiate(btnActiveGame) as  GameObject;
		
		foreach(Transform child in newbtn.transform){
			if(child.gameObject.name=="txtGameName")child.GetComponent<Text>().text=gameName;
			if(child.gameObject.name=="txtPlayerCount")child.GetComponent<Text>().text=numPlayers.ToString() + "/" + maxplayers.ToString();
			if(child.gameObject.name=="imgLock"){
				if(pubprivate=="1"){
					child.gameObject.SetActive(true);
				} else {
					child.gameObject.SetActive(false);
				}
			}
			if(child.gameObject.name=="imgpvp"){
				if(nopvp=="1"){
					child.gameObject.SetActive(false);
				} else {
					child.gameObject.SetActive(true);
				}
			}
			
		}
		
		if(numPlayers<maxplayers){
			// The lambda captures this call's gameNumber, so each button passes its own row index
			// to clickActiveGame.
			newbtn.GetComponent<Button>().onClick.AddListener(()=>{clickActiveGame(gameNumber);});
		}else {
			newbtn.GetComponent<Button>().interactable=false;
		}
		newbtn.transform.SetParent(activeGamesContainer, false);
	}
	
	private void addButton(){
	}
	
	/// <summary>
	/// Copies Photon's room list into arooms and recounts totals. A null list is treated as empty.
	/// Room filters come from custom properties mp, pp, sv, pv, ps and sd, and missing ones default
	/// to 8 max players, public, server 1 and pvp on. Past 100 rooms, the array write throws
	/// IndexOutOfRangeException; the catch skips the room without advancing i, so extra rooms are
	/// dropped.
	/// </summary>
	private void getRooms(){
		int i=0;
		numroomsavailable=0;
		totplayers=totgames=0;
		foreach (RoomInfo game in PhotonNetwork.GetRoomList() ?? new RoomInfo[0]){
			Debug.Log("Getroomlist, Room=" +  game.name + " , players=" + game.playerCount + " room count " + arooms.Length);
			try{
				arooms[i,0]=game.name;
				arooms[i,1]=game.playerCount.ToString();
				arooms[i,2]="16";
				//The game filters
				ExitGames.Client.Photon.Hashtable sp=game.customProperties;
				arooms[i,3]=(string)sp["mp"];
				arooms[i,4]=(string)sp["pp"];
				arooms[i,5]=(string)sp["sv"];
				arooms[i,6]=(string)sp["pv"];
				arooms[i,7]=(string)sp["ps"];
				arooms[i,8]=(string)sp["sd"];
				
				Debug.Log("maxplayers=" + arooms[i,3]);
				
				if(arooms[i,3]==null)arooms[i,3]="8";
				if(arooms[i,4]==null)arooms[i,4]="0";
				if(arooms[i,5]==null)arooms[i,5]="1";
				if(arooms[i,6]==null)arooms[i,6]="0";
				totplayers+=game.playerCount;
				totgames+=1;
				i++;
				// Availability is judged against a fixed 16 players, not the room's own
				// max-players value.
				if(game.playerCount<16) numroomsavailable++;
			}catch(IndexOutOfRangeException){
				
				Debug.Log ("IndexOutOfRangeException catched at GetRooms");
			}
		}
		numrooms=i;
		Debug.Log ("tot players=" + totplayers + " tot games=" + totgames);
		showGameStats();
	}
	
	private void showGameStats(){
		txtTotGames.text=totgames.ToString();
		txtTotPlayers.text=totplayers.ToString();
	}
	
	/// <summary>
	/// Marks a solo launch in photonVars and pubs, and sets state to "loadlevel" before touching
	/// the network. When connected, Disconnect leads to OnDisconnectedFromPhoton, which then loads
	/// the level. Only when already offline does it load directly.
	/// </summary>
	private void startGameSolo(){
		dd("startGameSolo");
		photonVars.instance.gameMode="SinglePlayer";
		photonVars.instance.photonIntent="solo";
		photonVars.instance.photonRoomName="Solo Explore";
		Singleton<pubs>.Instance.lastGameMode="SinglePlayer";
		Singleton<pubs>.Instance.lastRoomName="Solo Explore";
		state="loadlevel";

		if(PhotonNetwork.inRoom){
		PhotonNetwork.LeaveRoom();
		}
		if(PhotonNetwork.connected){
		dd("solo a");	
		PhotonNetwork.Disconnect();	
		}else{
			Debug.Log ("Starting solo game");
			loadLevel();
		}
		
	}
	
    void OnPhotonMaxCccuReached(){
        Debug.Log ("MAX CCU REACHED");
        Debug.Log ("MAX CCU REACHED");
        Debug.Log ("MAX CCU REACHED");
        Debug.Log ("MAX CCU REACHED");
        Debug.Log ("MAX CCU REACHED");
    }
	
	/// <summary>
	/// Does nothing unless a room has space. The level loads from the disconnect callback because
	/// state becomes "loadlevel" first.
	/// </summary>
	public void joinRandom(){
		if(numroomsavailable<=0)return;
		photonVars.instance.gameMode="MultiPlayer";
		photonVars.instance.photonIntent="join random";
		state="loadlevel";
		PhotonNetwork.Disconnect();
	}
	#endregion
	
	#region prefs
	/// <summary>
	/// Saves the name, draw distance, sensitivity and noclip choices from the settings widgets. A
	/// sensitivity radio matching none of the three buttons saves 2, and any noclip value other
	/// than "btnNoclipOff" saves 1.
	/// </summary>
	private void savePlayerName(){
		dd("name=" + txtPlayerName.GetComponent<InputField>().text);
		aa.instance.ppplayerName=txtPlayerName.GetComponent<InputField>().text;
		
		dd("drawdist=" + drawDistance.value);
		aa.instance.ppdrawdist=(int)drawDistance.value;
		
		if(panelSettingsSens.GetComponent<RadioButtons>().currentValue=="btnSens1"){
			aa.instance.ppsens=1;
			print("sens=" + aa.instance.ppsens);
		} else if (panelSettingsSens.GetComponent<RadioButtons>().currentValue=="btnSens2"){
			aa.instance.ppsens=2;
			print("sens=" + aa.instance.ppsens);
		} else if (panelSettingsSens.GetComponent<RadioButtons>().currentValue=="btnSens3"){
			aa.instance.ppsens=3;
			print("sens=" + aa.instance.ppsens);
		} else {
			aa.instance.ppsens=2;
			print("sens=" + aa.instance.ppsens);
		}
		
		if(panelSettingsNoclip.GetComponent<RadioButtons>().currentValue=="btnNoclipOff"){
			aa.instance.ppnoclip=0;
		} else {
			aa.instance.ppnoclip=1;
		}
		aa.instance.savePlayerPrefs();
	}
	private void updateZcoins(){
		txtZcoinBalance.text="You have " + aa.instance.ppzcoins + " z coins";
	}
	#endregion
	
	#region purchaing
	private void doShopPurchase(){
	}

	/// <summary>
	/// Store request for the 1000-coin pack, guarded by showingPurchase. The result arrives through
	/// successPurchase_1000zcoins or failPurchase_1000zcoins.
	/// </summary>
	private void purchase_1000zcoins(){
		dd("menu.purchaseTest()");
		if(!showingPurchase){
			if(!startPurchase()){
				return;
			}
			showingPurchase=true;
			OpenIABManager.instance.purchase("zcoins1000", "menu");      
		}
	}
	
	/// <summary>
	/// Sends one restore request at a time; either OnRestoreComplete callback clears showingRestore
	/// so another can be sent.
	/// </summary>
	private void restorePurchases(){
		dd("menu.restorePurchases()");
		if(!showingRestore){
			showingRestore=true;
			InappManager.instance.restorePurchases();
		}
	}
	
	public void OnRestoreCompleteSuccess(){
		Debug.Log("menu.OnRestoreCompleteSuccess...change ppnoad ad free to true");
		showingRestore=false;
	}
	
	public void OnRestoreCompleteFail(){
		Debug.Log("menu.OnRestoreCompleteFail...could not restore purchases");
		showingRestore=false;
	}
	
	private void purchase_5000zcoins(){
		dd("menu.purchaseTest()");
		if(!showingPurchase){
			if(!startPurchase()){
				return;
			}
			showingPurchase=true;
			OpenIABManager.instance.purchase("zcoins5000", "menu");  
				   
		}
	}

	private void showAlertMessage(string msg, string ccolor, float timefade){
	}
	
	#region ui buy methods
	/// <summary>
	/// Starts a store purchase for shop slot theptype (0 to 7). An active checkmark means the item
	/// was already bought and stops here. Types 4, 5 and 7 fill the backpack, so if it holds items
	/// the player must confirm first, and the purchase begins from clickDialog. Otherwise the store
	/// request goes out at once.
	/// </summary>
	private void shopPurchase(int theptype){
		dd("process purchase button " + theptype);
		if(shopCheckMarks[theptype].active){
			dd("already have purchase  " + theptype);
			return;
		}
		if(!startPurchase()){
			return;
		}
		// Set before the confirm dialog appears; declining clears it through endPurchase in
		// clickDialog.
		showingPurchase=true;
		int haveitems=0;
		switch(theptype)
		{
		case 0:
			OpenIABManager.instance.purchase("zcoins1000", "menu");  
			dd("menu.shoppurchase theptype=zcoins1000");
			break;
		case 1:
			OpenIABManager.instance.purchase("zcoins5000", "menu"); 
			dd("menu.shoppurchase theptype=zcoins5000"); 
			break;
		case 2:
			OpenIABManager.instance.purchase("adfree", "menu");  
			break;
		case 3:
			OpenIABManager.instance.purchase("special1", "menu");  
			break;
		case 4:
			
			dd("click  special2");
			haveitems=haveBackPackItems();
			if(haveitems>0){
				getDialog("You already have " + haveitems + " item(s) in your backpack. Is OK to fill your backpack with 16 random items?","confirmspecial2");
			} else {
				OnConfirmSpecial2();
			}
			break;
		case 5:
			haveitems=haveBackPackItems();
			if(haveitems>0){
				getDialog("You already have " + haveitems + " item(s) in your backpack. Is OK to fill your backpack with 16 random items?","confirmspecial3");
			} else {
				OnConfirmSpecial3();
			}
			break;
		case 6:
			OpenIABManager.instance.purchase("special4", "menu");  
			break;
		case 7:
			haveitems=haveBackPackItems();
			if(haveitems>0){
				getDialog("You already have " + haveitems + " item(s) in your backpack. Is OK to fill your backpack with 16 random items?","confirmspecial5");
			} else {
				OnConfirmSpecial5();
			}
			break;
		}
		
	}
	
	/// <summary>
	/// Runs before every shop purchase. A balance above 50000 is reset to 50 and the label
	/// refreshed. It returns true in every case.
	/// </summary>
	private bool startPurchase(){
		if(aa.instance.ppzcoins>50000){
			aa.instance.ppzcoins=50;
			updateZcoins();
		}
		return true;
	}
	
	/// <summary>
	/// Common end of every purchase outcome: it allows a new purchase and redraws the coin balance.
	/// </summary>
	private void endPurchase(){
		showingPurchase=false;
		updateZcoins();
	}
	

	
	
	/// <summary>
	/// Store success for the 1000-coin pack. It adds the coins, saves, ticks checkmark 0 for this
	/// session and ends the purchase.
	/// </summary>
	public void successPurchase_1000zcoins(string msg){
		dd("menu.successPurchase_1000zcoins..msg=" + msg);
		aa.instance.ppzcoins+=1000;
		aa.instance.savePlayerPrefs();
		shopCheckMarks[0].SetActive(true);
		SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
		showAlertMessage("Purchase successful.","green",-1);
		endPurchase();
	}
	
	public void failPurchase_1000zcoins(string msg){
		dd("menu.failPurchase_1000zcoins..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		showAlertMessage("Purchase not completed.","red",-1);
		endPurchase();
	}
	
	public void successPurchase_5000zcoins(string msg){
		dd("menu.successPurchase_5000zcoins..msg=" + msg);
		aa.instance.ppzcoins+=5000;
		aa.instance.savePlayerPrefs();
		shopCheckMarks[1].SetActive(true);
		SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
		showAlertMessage("Purchase successful.","green",-1);
		endPurchase();
	}
	
	public void failPurchase_5000zcoins(string msg){
		dd("Menu failPurchase_5000zcoins..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		endPurchase();
	}
	
	/// <summary>
	/// Sets ppnoads and saves it through aa, and also writes a separate "noads_bought" PlayerPrefs
	/// key that is flushed at once.
	/// </summary>
	public void successPurchase_adfree(string msg){
		dd("menu.successPurchase_adfree..msg=" + msg);
		makeAdFree();
		aa.instance.savePlayerPrefs();
		PlayerPrefs.SetInt ("noads_bought", 1);
       	PlayerPrefs.Save();
		shopCheckMarks[2].SetActive(true);
		SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
		showAlertMessage("Purchase successful.","green",-1);
		endPurchase();
	}
	
	public void failPurchase_adfree(string msg){
		dd("Menu failPurchase_adfree..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		endPurchase();
	}

	/// <summary>
	/// The gotspec1 guard delivers the pack once per session. A repeated callback also skips
	/// endPurchase, so showingPurchase keeps its current value.
	/// </summary>
	public void successPurchase_special1(string msg){
		dd("menu.successPurchase_special..msg=" + msg);
		if(!gotspec1){
			gotspec1=true;
			deliverSpecial(1);
			aa.instance.savePlayerPrefs();
			shopCheckMarks[3].SetActive(true);
			SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
			showAlertMessage("Purchase successful.","green",-1);
			endPurchase();
		}
	}
	
	public void failPurchase_special1(string msg){
		dd("Menu failPurchase_special..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		endPurchase();
	}
	
	public void successPurchase_special2(string msg){
		dd("menu.successPurchase_special..msg=" + msg);
		if(!gotspec2){
			gotspec2=true;
			deliverSpecial(2);
			aa.instance.savePlayerPrefs();
			shopCheckMarks[4].SetActive(true);
			SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
			showAlertMessage("Purchase successful.","green",-1);
			endPurchase();
		}
	}
	
	public void failPurchase_special2(string msg){
		dd("Menu failPurchase_special..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		endPurchase();
	}
	
	public void successPurchase_special3(string msg){
		dd("menu.successPurchase_special..msg=" + msg);
		if(!gotspec3){
			gotspec3=true;
			deliverSpecial(3);
			aa.instance.savePlayerPrefs();
			shopCheckMarks[5].SetActive(true);
			SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
			showAlertMessage("Purchase successful.","green",-1);
			endPurchase();
		}
	}
	
	public void failPurchase_special3(string msg){
		dd("Menu failPurchase_special..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		endPurchase();
	}
	
	public void successPurchase_special4(string msg){
		dd("menu.successPurchase_special..msg=" + msg);
		if(!gotspec4){
			gotspec4=true;
			deliverSpecial(4);
			aa.instance.savePlayerPrefs();
			shopCheckMarks[6].SetActive(true);
			SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
			showAlertMessage("Purchase successful.","green",-1);
			endPurchase();
		}
	}
	
	public void failPurchase_special4(string msg){
		dd("Menu failPurchase_special..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		endPurchase();
	}
	
	public void successPurchase_special5(string msg){
		dd("menu.successPurchase_special..msg=" + msg);
		if(!gotspec5){
			gotspec5=true;
			deliverSpecial(5);
			aa.instance.savePlayerPrefs();
			shopCheckMarks[7].SetActive(true);
			SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
			showAlertMessage("Purchase successful.","green",-1);
			endPurchase();
		}
	}
	
	public void failPurchase_special5(string msg){
		dd("Menu failPurchase_special..msg=" + msg);
		SoundManager.instance.playSound("purchaseFail", Vector3.zero); 
		endPurchase();
	}
	
	/// <summary>
	/// Grants the contents of special pack 1 to 5 to the saved player data. It does not save for
	/// packs 1 and 4, so callers save afterwards. Packs that fill the backpack or add guns save
	/// inside those helpers. A number outside 1 to 5 grants nothing.
	/// </summary>
	private void deliverSpecial(int specialno){
		
		switch(specialno){
		case 1:
			makeAdFree();
			aa.instance.ppzcoins+=5000;
			aa.instance.ppammo+=200;
			aa.instance.ppfuel+=200;
			break;
		case 2:
			aa.instance.ppzcoins+=4000;
			fillBackPack();
			break;
		case 3:
			makeAdFree();
			aa.instance.ppzcoins+=3000;
			aa.instance.ppammo+=1000;
			getAllGuns();
			break;
		case 4:
			makeAdFree();
			aa.instance.ppzcoins+=4000;
			aa.instance.ppfuel+=1000;
			break;
		case 5:
			makeAdFree();
			aa.instance.ppzcoins+=10000;
			aa.instance.ppfuel+=3000;
			aa.instance.ppammo+=3000;
			fillBackPack();
			break;
			
		}
	}
	#endregion
	#endregion coupons and ads free
	
	#region free and coupon
	/// <summary>
	/// Starts a coupon check unless one is already running. It clears the verified tick and shows a
	/// waiting message until checkCoupon answers.
	/// </summary>
	private void redeemCoupon(){
		if(!checkingCoupon){
			chkCouponVerified.SetActive(false);
			txtCouponMessage.text="Checking your coupon...";
			checkingCoupon=true;
			StartCoroutine(checkCoupon());
		}
	}
	
	/// <summary>
	/// Sends the typed code to the coupon endpoint. The extra "dummy" parameter changes with
	/// Time.time, so repeated checks use different URLs.
	/// </summary>
	private IEnumerator checkCoupon(){
		chkCouponVerified.SetActive(false);
		string phpcall=PHPcheckCouponURL + "?ccode=" + txtCouponCode.GetComponent<InputField>().text;
		phpcall=phpcall + "&dummy=" + Time.time;
		dd("checking coupon " + phpcall);
		WWW hs_get = new WWW(phpcall);
		yield return hs_get;
		// A usable reply has "xxx" at index 2 or later, leaving room for the two-character status
		// before it. A network error, or a marker that is missing or too early, shows the generic
		// failure message.
		if (hs_get.error != null || hs_get.text.IndexOf("xxx")<2){
			chkCouponVerified.SetActive(false);
			txtCouponMessage.text="Sorry, not able to redeem coupon now.";
			checkingCoupon=false;
		}	
		else {
			dd(hs_get.text);
			string ret=hs_get.text;
			int index=ret.IndexOf("xxx");
			ret=ret.Substring(0,index);
			// First character is the result ("0" already used, "1" valid, anything else invalid),
			// and the second is the reward type. For "13xxx", processCoupon("3") grants 5000
			// coins, 2000 ammo and 2000 fuel.
			string successfail=ret.Substring(0,1);
			string ctype=ret.Substring(1,1);
			txtCouponMessage.text=ret;
			checkingCoupon=false;
			if(successfail=="0"){
				txtCouponMessage.text="Redeemed already!";
			} else if(successfail=="1"){
				chkCouponVerified.SetActive(true);
				txtCouponMessage.text="Redeeming...";
				processCoupon(ctype);			
			}
			else {
				txtCouponMessage.text="Coupon code not valid :(";
			}
		}

	}
	
	
	
	/// <summary>
	/// Random.Range with ints excludes the upper bound, so i is 1 to 21; 21 falls to the default
	/// case, making 21 equally likely hints.
	/// </summary>
	private string getHint(){
		int i=UnityEngine.Random.Range(1,22);
		switch(i){
		case 1:
			return "Hint: Get comfortable with the controls and check your settings in the menu.";
		case 2:
			return "Hint: Game running slow? Check your graphics level in settings.";
		case 3:
			return "Hint: It's best to be in first person mode when using guns!";
		case 4:
			return "Hint: If you run out of ammo, a fast way to get more, is the store!";
		case 5:
			return "Hint: Team up with friends to survive longer.";
		case 6:
			return "Hint: Check our Twitter and Google+ Pages for free coupons and more.";
		case 7:
			return "Hint: If your are the host player, be sure to keep the game in the foreground";
		case 8:
			return "Hint: Master the controls to survive the longest!";
		case 9:
			return "Hint: This game is still alpha! Expect glitches and bugs and crashes";
		case 10:
			return "Hint: Follow our social media, for upcoming features and updates.";
		case 11:
			return "Hint: Watch Reward videos for free Z coins";
		case 12:
			return "Hint: Eat and drink to stay healthy.";
		case 13:
			return "Hint: Use bandages, food , water and vitamins for a health boost.";
		case 14:
			return "Hint: If using an older device, avoid games with many players.";
		case 15:
			return "Hint: You can have passengers when driving!";
		case 16:
			return "Hint: Find special gun camos in the shop!";
		case 17:
			return "Hint: Please email any bugs and we will try to fix them.";
		case 18:
			return "Hint: We will respond to your emails! support@islandapi.example";
		case 19:
			return "Hint: We are always happy to hear your suggestions, post on our social media or email us!";
		case 20:
			return "Hint: Follow our social media, and find exclusive contests and coupons.";
		default:
			return "Hint: Tap the vehicle button when close to a car to drive.";
		}
	}
	
	/// <summary>
	/// Only changes the in-memory flag; callers save prefs afterwards.
	/// </summary>
	private void makeAdFree(){
		aa.instance.ppnoads=1;
		Debug.Log("Saved noads with value 1");
	}
	
	
	/// <summary>
	/// Dresses the 3D menu player from saved inventory slots. Children whose names start with a
	/// clothing prefix are tagged "clothes". The group of each equipped item (the text before ":")
	/// goes into a comma list, and a clothing renderer is enabled only if its object name appears
	/// in that list. The hand item's group is then passed to hudPlayer as the held item.
	/// </summary>
	private void showPlayerClothing(){
		string allgroups=string.Empty;
		List<GameObject> allcomponents = new List<GameObject>();
		Transform[] allChildren = menuplayer.transform.GetComponentsInChildren<Transform>();
		foreach(Transform child in allChildren){
			if(child.gameObject.name.StartsWith("face")){child.gameObject.tag="clothes";}
			if(child.gameObject.name.StartsWith("feet")){child.gameObject.tag="clothes";}
			if(child.gameObject.name.StartsWith("head")){child.gameObject.tag="clothes";}
			if(child.gameObject.name.StartsWith("legs")){child.gameObject.tag="clothes";}
			if(child.gameObject.name.StartsWith("tops")){child.gameObject.tag="clothes";}
			if(child.gameObject.tag=="clothes"){
				allcomponents.Add(child.gameObject);
			}
		}
		allgroups=allgroups + getGroup(aa.instance.ppinvHead) + ",";
		allgroups=allgroups + getGroup(aa.instance.ppinvFace) + ",";
		allgroups=allgroups + getGroup(aa.instance.ppinvTops) + ",";
		allgroups=allgroups + getGroup(aa.instance.ppinvLegs) + ",";
		allgroups=allgroups + getGroup(aa.instance.ppinvFeet) + ",";
		allgroups=allgroups + getGroup(aa.instance.ppinvHand) + ",";
		foreach (GameObject comp in allcomponents){
			// This is a substring test on the joined list, so "hat2" is shown when the head slot
			// holds "hat2:ab12"; an empty slot contributes only a comma.
			if(allgroups.Contains(comp.name)){
				comp.GetComponent<Renderer>().enabled=true;
			} else {
				comp.GetComponent<Renderer>().enabled=false;
			}
		}
		
		string ghand=getGroup(aa.instance.ppinvHand);
		if(ghand!=string.Empty){
			menuplayer.GetComponent<hudPlayer>().setHoldItem(ghand);
		}
	}
	
	/// <summary>
	/// Strips the instance suffix from an inventory entry: "hand-gunm24:x9Qa" gives "hand-gunm24".
	/// A name without ":" is returned whole, and an empty one stays empty.
	/// </summary>
	private string getGroup(string itemName){
		if(itemName==string.Empty){
			return string.Empty; 
		}
		if(itemName.Contains(":")){
			return itemName.Substring(0, itemName.IndexOf(":"));
		}	
		return itemName;
	}
	
	private IEnumerator pauseSec(float ttime){
		yield return new WaitForSeconds(ttime);
	}

	#endregion
	#region settings
	/// <summary>
	/// Pushes saved quality, sensitivity and noclip values into their radio groups and sets each
	/// default, so the settings panel opens on the stored choices. Quality or sensitivity values
	/// outside 1 to 3 leave their group untouched. Any noclip value other than 0 selects On.
	/// </summary>
	private void initSettings(){
		
		if(aa.instance.ppgraphicsQuality==1){
			panelSettingsQuality.GetComponent<RadioButtons>().defaultValue="btnQuality1";
			panelSettingsQuality.GetComponent<RadioButtons>().ForceToValue("btnQuality1");
		}else if(aa.instance.ppgraphicsQuality==2){
			panelSettingsQuality.GetComponent<RadioButtons>().defaultValue="btnQuality2";
			panelSettingsQuality.GetComponent<RadioButtons>().ForceToValue("btnQuality2");
		}else if(aa.instance.ppgraphicsQuality==3){
			panelSettingsQuality.GetComponent<RadioButtons>().defaultValue="btnQuality3";
			panelSettingsQuality.GetComponent<RadioButtons>().ForceToValue("btnQuality3");
		}
		
		if(aa.instance.ppsens==1){
			panelSettingsSens.GetComponent<RadioButtons>().ForceToValue("btnSens1");
			panelSettingsSens.GetComponent<RadioButtons>().defaultValue="btnSens1";
			print("init sens=" + aa.instance.ppsens);
		}else if(aa.instance.ppsens==2){
			panelSettingsSens.GetComponent<RadioButtons>().ForceToValue("btnSens2");
			panelSettingsSens.GetComponent<RadioButtons>().defaultValue="btnSens2";
			print("init sens=" + aa.instance.ppsens);
		}else if(aa.instance.ppsens==3){
			panelSettingsSens.GetComponent<RadioButtons>().ForceToValue("btnSens3");
			panelSettingsSens.GetComponent<RadioButtons>().defaultValue="btnSens3";
			print("init sens=" + aa.instance.ppsens);
		}
		
		if(aa.instance.ppnoclip==0){
			panelSettingsNoclip.GetComponent<RadioButtons>().ForceToValue("btnNoclipOff");
			panelSettingsNoclip.GetComponent<RadioButtons>().defaultValue="btnNoclipOff";
		} else {
			panelSettingsNoclip.GetComponent<RadioButtons>().ForceToValue("btnNoclipOn");
			panelSettingsNoclip.GetComponent<RadioButtons>().defaultValue="btnNoclipOn";
		}

		drawDistance.value=aa.instance.ppdrawdist;
	}
	#endregion
	#region dialogs
	private void hideDialog(){
		panelDialog.SetActive(false);
	}
	
	/// <summary>
	/// Records which confirmation is pending before showing the dialog, so clickDialog can route
	/// the answer.
	/// </summary>
	private void getDialog(string msg, string dialog){
		currentDialog=dialog;
		txtDialog.GetComponent<Text>().text=msg;
		panelDialog.SetActive(true);
	}
	
	/// <summary>
	/// Routes the dialog answer for the special-pack confirmations. "yes" sends the store request;
	/// any other choice plays the fail sound and ends the purchase that shopPurchase had flagged.
	/// An unknown currentDialog does nothing and leaves the panel open.
	/// </summary>
	public void clickDialog(string choice){
		switch(currentDialog){
		case "confirmspecial2":
			panelDialog.SetActive(false);
			if(choice=="yes"){
				OnConfirmSpecial2();
			} else {
				SoundManager.instance.playSound("purchaseFail", Vector3.zero);
				endPurchase();
			}
			break;
		case "confirmspecial3":
			panelDialog.SetActive(false);
			if(choice=="yes"){
				OnConfirmSpecial3();
			} else {
				SoundManager.instance.playSound("purchaseFail", Vector3.zero);
				endPurchase();
			}
			break;
		case "confirmspecial5":
			panelDialog.SetActive(false);
			if(choice=="yes"){
				OnConfirmSpecial5();
			} else {
				SoundManager.instance.playSound("purchaseFail", Vector3.zero);
				endPurchase();
			}
			break;
		}
	}
	
	private void getPassword(string msg){
		txtPasswordMsg.GetComponent<Text>().text=msg;
		txtPassword.GetComponent<Text>().text=string.Empty;
		panelPassword.SetActive(true);
	}
	
	/// <summary>
	/// "ok" compares the typed text, trimmed and upper-cased, with pendingPassword. For example
	/// "secret " matches a stored "SECRET". A match hides the panel and joins the room, while a
	/// mismatch leaves it open with the fail icon. Any other choice closes the panel without
	/// joining.
	/// </summary>
	public void clickPassword(string choice){
		if(choice=="ok"){
			if(txtPassword.GetComponent<Text>().text.Trim().ToUpper()==pendingPassword){
				imgpassFail.SetActive(false);
				imgpassSuccess.SetActive(true);
				panelPassword.SetActive(false);
				SoundManager.instance.playSound("purchaseSuccess", Vector3.zero);
				OnConfirmActiveGame();
			} else {
				imgpassFail.SetActive(true);
				imgpassSuccess.SetActive(false);
				SoundManager.instance.playSound("purchaseFail", Vector3.zero);
			}
			
		} else {
			imgpassFail.SetActive(true);
			imgpassSuccess.SetActive(false);
			panelPassword.SetActive(false);
			OnCancelClickActiveGame();
		}
	}
	
	private void OnCancelClickActiveGame(){
	
	}
	
	private void OnConfirmSpecial2(){
		OpenIABManager.instance.purchase("special2", "menu");
	}
	
	private void OnConfirmSpecial3(){
		OpenIABManager.instance.purchase("special3", "menu");
	}
	
	private void OnConfirmSpecial5(){
		OpenIABManager.instance.purchase("special5", "menu");
	}
	#endregion
	
	#region util methods
	/// <summary>
	/// Counts non-empty entries among the first 16 inventory slots. A null entry is not equal to
	/// the empty string, so it is counted.
	/// </summary>
	private int haveBackPackItems(){
		dd("haveBackPackItems()...");
		int tot=0;
		for(int n=0;n<16;n++){
			if(aa.instance.ppinvs[n]!=string.Empty){
				tot+=1;
			}
		}
		return tot;
	}
	
	/// <summary>
	/// Grants the reward for coupon type "1" to "5", then saves, refreshes the balance and plays
	/// the success sound. An unknown type grants nothing, but the save, refresh and sound still
	/// run.
	/// </summary>
	private void processCoupon(string ctype){
		switch(ctype){
		case "1":
			aa.instance.ppzcoins+=500;
			aa.instance.ppammo+=100;
			aa.instance.ppfuel+=100;
			txtCouponMessage.text="You got 500 Z coins, 100 ammo and 100 fuel";
			break;
		case "2":
			aa.instance.ppzcoins+=1000;
			aa.instance.ppammo+=500;
			aa.instance.ppfuel+=500;
			txtCouponMessage.text="You got 1000 Z coins, 500 ammo and 500 fuel";
			break;
		case "3":
			aa.instance.ppzcoins+=5000;
			aa.instance.ppammo+=2000;
			aa.instance.ppfuel+=2000;
			txtCouponMessage.text="You got 5000 Z coins, 2000 ammo and 2000 fuel";
			break;
		case "4":
			aa.instance.ppzcoins+=10000;
			aa.instance.ppammo+=5000;
			aa.instance.ppfuel+=5000;
			txtCouponMessage.text="You got 10000 Z coins, 5000 ammo and 5000 fuel";
			break;
		case "5":
			makeAdFree();
			txtCouponMessage.text="Ads removed.";
			break;
		}
		aa.instance.savePlayerPrefs();
		updateZcoins();
		SoundManager.instance.playSound("purchaseSuccess", Vector3.zero); 
	
	}
	
	/// <summary>
	/// Fills all 16 slots with distinct random item types. Each pick is checked against a
	/// comma-joined list of chosen names and skipped if already present. The slot only advances on
	/// an accepted pick, so the loop runs until 16 distinct items are found. Every entry is "item:"
	/// plus a 4-character random suffix, written to both the named field and ppinvs.
	/// </summary>
	private void fillBackPack(){
		int slot=0;
		string randomItems=string.Empty;
		string randItem=string.Empty;
		while(slot<16){
			randItem=aa.instance.getRandomInvItem();
			if(randomItems.Contains(randItem + ",")){
				//already have this one
			} else {
				randomItems=randomItems +randItem + ",";
			
				switch(slot){
					case 0:
                    		// Each slot lives in two places, the numbered ppinvN field and
                    		// ppinvs[slot], and both are set to the same string.
                    		aa.instance.ppinv1=randItem + ":" + aa.instance.randString(4);
                    		aa.instance.ppinvs[slot]=aa.instance.ppinv1;
                    		break;
	                case 1:
	                    aa.instance.ppinv2=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv2;
	                    break;
	                case 2:
	                    aa.instance.ppinv3=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv3;
	                    break;
	                case 3:
	                    aa.instance.ppinv4=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv4;
	                    break;
	                case 4:
	                    aa.instance.ppinv5=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv5;
	                    break;
	                case 5:
	                    aa.instance.ppinv6=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv6;
	                    break;
	                case 6:
	                    aa.instance.ppinv7=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv7;
	                    break;
	                case 7:
	                    aa.instance.ppinv8=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv8;
	                    break;
	                case 8:
	                    aa.instance.ppinv9=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv9;
	                    break;
	                case 9:
	                    aa.instance.ppinv10=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv10;
	                    break;
	                case 10:
	                    aa.instance.ppinv11=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv11;
	                    break;
	                case 11:
	                    aa.instance.ppinv12=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv12;
	                    break;
	                case 12:
	                    aa.instance.ppinv13=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv13;
	                    break;
	                case 13:
	                    aa.instance.ppinv14=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv14;
	                    break;
	                case 14:
	                    aa.instance.ppinv15=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv15;
	                    break;
	                case 15:
	                    aa.instance.ppinv16=randItem + ":" + aa.instance.randString(4);
	                    aa.instance.ppinvs[slot]=aa.instance.ppinv16;
	                    break;
	                }
				slot=slot+1;
			}
		}
		aa.instance.savePlayerPrefs();
	}
	
	/// <summary>
	/// Adds the seven listed guns. First, each gun takes the lowest empty slot. Any guns left over
	/// then overwrite slots holding clothing (tops, legs, feet, face or head), lowest first. With 4
	/// empty slots, guns 0 to 3 go there and guns 4 to 6 replace the first three clothing entries.
	/// Guns that find no slot in either pass are not added.
	/// </summary>
	private void getAllGuns(){
		int filled=0;
		string[] allguns=new string[7];
		allguns[0]="hand-guncarbine";
		allguns[1]="hand-gunm24";
		allguns[2]="hand-gunm24electrovibe";
		allguns[3]="hand-gunm24nskull";
		allguns[4]="hand-gunm24sweetleaf";
		allguns[5]="hand-guncarbinemg";
		allguns[6]="hand-gunautosniper";
		for(int i=0;i<7;i++){
			string agun=allguns[i];
			for(int n=0;n<16;n++){
				if(aa.instance.ppinvs[n]==string.Empty){
					filled++;
					switch(n){
						case 0:
	                    	aa.instance.ppinv1=agun + ":" + aa.instance.randString(4);
	                    	aa.instance.ppinvs[n]=aa.instance.ppinv1;
	                    	break;
	                	case 1:
		                    aa.instance.ppinv2=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv2;
		                    break;
		                case 2:
		                    aa.instance.ppinv3=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv3;
		                    break;
		                case 3:
		                    aa.instance.ppinv4=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv4;
		                    break;
		                case 4:
		                    aa.instance.ppinv5=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv5;
		                    break;
		                case 5:
		                    aa.instance.ppinv6=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv6;
		                    break;
		                case 6:
		                    aa.instance.ppinv7=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv7;
		                    break;
		                case 7:
		                    aa.instance.ppinv8=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv8;
		                    break;
		                case 8:
		                    aa.instance.ppinv9=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv9;
		                    break;
		                case 9:
		                    aa.instance.ppinv10=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv10;
		                    break;
		                case 10:
		                    aa.instance.ppinv11=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv11;
		                    break;
		                case 11:
		                    aa.instance.ppinv12=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv12;
		                    break;
		                case 12:
		                    aa.instance.ppinv13=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv13;
		                    break;
		                case 13:
		                    aa.instance.ppinv14=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv14;
		                    break;
		                case 14:
		                    aa.instance.ppinv15=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv15;
		                    break;
		                case 15:
		                    aa.instance.ppinv16=agun + ":" + aa.instance.randString(4);
		                    aa.instance.ppinvs[n]=aa.instance.ppinv16;
		                    break;
					}
					// Breaks out of the slot search so each gun fills only one slot.
					break;
				}
			}
		}
		// The first pass tries the guns in order, so the number placed equals the index of the
		// first gun still missing, and the second pass starts there.
		int gunsspace=filled;
		filled=0;
		//replace clothes with the remaining guns
		if(gunsspace<7){
			for(int g=gunsspace;g<7;g++){
				string agun=allguns[g];
				for(int n=0;n<16;n++){
					if(aa.instance.ppinvs[n].Contains("tops") ||  aa.instance.ppinvs[n].Contains("legs") || aa.instance.ppinvs[n].Contains("feet") || aa.instance.ppinvs[n].Contains("face") || aa.instance.ppinvs[n].Contains("head")){
						filled++;
						switch(n){
							case 0:
		                    	aa.instance.ppinv1=agun + ":" + aa.instance.randString(4);
		                    	aa.instance.ppinvs[n]=aa.instance.ppinv1;
		                    	break;
		                	case 1:
			                    aa.instance.ppinv2=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv2;
			                    break;
			                case 2:
			                    aa.instance.ppinv3=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv3;
			                    break;
			                case 3:
			                    aa.instance.ppinv4=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv4;
			                    break;
			                case 4:
			                    aa.instance.ppinv5=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv5;
			                    break;
			                case 5:
			                    aa.instance.ppinv6=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv6;
			                    break;
			                case 6:
			                    aa.instance.ppinv7=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv7;
			                    break;
			                case 7:
			                    aa.instance.ppinv8=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv8;
			                    break;
			                case 8:
			                    aa.instance.ppinv9=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv9;
			                    break;
			                case 9:
			                    aa.instance.ppinv10=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv10;
			                    break;
			                case 10:
			                    aa.instance.ppinv11=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv11;
			                    break;
			                case 11:
			                    aa.instance.ppinv12=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv12;
			                    break;
			                case 12:
			                    aa.instance.ppinv13=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv13;
			                    break;
			                case 13:
			                    aa.instance.ppinv14=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv14;
			                    break;
			                case 14:
			                    aa.instance.ppinv15=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv15;
			                    break;
			                case 15:
			                    aa.instance.ppinv16=agun + ":" + aa.instance.randString(4);
			                    aa.instance.ppinvs[n]=aa.instance.ppinv16;
			                    break;
						}
						break;
					}
				}
			}
		}
		aa.instance.savePlayerPrefs();
	}
	#endregion
	
	#region SERVER
	/// <summary>
	/// Photon disconnect callback, and the point where every game launch continues. When state is
	/// "loadlevel", it counts a session, records the last mode and room in pubs, and loads the
	/// level. A disconnect in any other state only logs.
	/// </summary>
	private void OnDisconnectedFromPhoton() {
      	dd("menu.OnDisconnectedFromPhoton");
		if(state=="loadlevel"){
			Singleton<pubs>.Instance.sessions++;
			Singleton<pubs>.Instance.lastGameMode=photonVars.instance.gameMode;
			Singleton<pubs>.Instance.lastRoomName=photonVars.instance.photonRoomName;
			if(aa.instance.ppnoads!=0){
				loadLevel();
			} else {
				loadLevel();
			}
			
		}
    }
	
	/// <summary>
	/// Loads the level after an ad only if a launch is pending; loadLevel's own flag stops a second
	/// load.
	/// </summary>
	public void OnAdComplete_menu(){
		dd("OnAdComplete_menu Ad complete...loading level");
		if(state=="loadlevel"){
			loadLevel();
		}
	}
	
	private IEnumerator levelAd() {
		dd("level ad");
		yield return new WaitForSeconds(.1f);
		showLevelAd();
	}
	
	/// <summary>
	/// Clears input and stops all of this component's coroutines before a level ad.
	/// </summary>
	private void showLevelAd(){
		dd("show level ad");
   		Input.ResetInputAxes();
		StopAllCoroutines();
	}
	
	#endregion
	#region leaders methods
	
	/// <summary>
	/// Destroys old leaderboard rows under both containers. GetComponentsInChildren includes each
	/// container, and the name test decides which object is kept.
	/// </summary>
	private void clearTop50(){
		Transform[] children = top50pkillsContainer.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children){
			if(child.gameObject.name!="zkillsList"){
				Destroy(child.gameObject);
			}
		}
		children = top50zkillsContainer.transform.GetComponentsInChildren<Transform>(true);
		foreach (Transform child in children){
			if(child.gameObject.name!="pkillsList"){
				Destroy(child.gameObject);
			}
		}
	}
	
	private void buildTop50zkillsButtons(){
		for(int i=0;i<20;i++){
			createTop50Button("sdkfjskdfjksdjf", i*1000, "zkills");
		}
	}
	
		private void buildTop50pkillsButtons(){
		for(int i=0;i<20;i++){
			createTop50Button("sdf sdofkdf thtr", i*5434, "pkills");
		}
	}
	

	/// <summary>
	/// Builds one non-clickable leaderboard row with the name and score, and adds it to the zkills
	/// container when stype is "zkills", or to the pkills container otherwise.
	/// </summary>
	private void createTop50Button(string playerName, int score, string stype){
		dd ("creatingbutton name=" + playerName + " score=" + score + " type=" + stype);
		GameObject newbtn=Instantiate(btnTop50) as  GameObject;
		
		foreach(Transform child in newbtn.transform){
			dd("checking ui btn =" + child.gameObject.name);
			if(child.gameObject.name=="txtPlayerName")child.GetComponent<Text>().text=playerName;
			if(child.gameObject.name=="txtPlayerScore")child.GetComponent<Text>().text=score.ToString();
		}
		
		
		newbtn.GetComponent<Button>().interactable=false;
		if(stype=="zkills"){
			newbtn.transform.SetParent(top50zkillsContainer, false);
		} else {
			newbtn.transform.SetParent(top50pkillsContainer, false);
		}
		
	}	
	
	
	
	private void showScores(){
		clearTop50();
    	buildTop50zkillsButtons();
		buildTop50pkillsButtons();
	}
	
	/// <summary>
	/// Starts each leaderboard download only when it is neither running nor already loaded. A
	/// success is kept for the rest of the session, so later visits do not fetch again; a failure
	/// allows a retry on the next visit.
	/// </summary>
	private void getScores(){
		if(!gettingzkills && !havezkills){
			gettingzkills=true;
			StartCoroutine(getzkills());
		}
		if(!gettingpkills && !havepkills){
			gettingpkills=true;
			StartCoroutine(getpkills());
		}
	}
	
	/// <summary>
	/// Fetches the zombie-kill board with a changing dummy parameter. On error the rotater object
	/// stays visible and havezkills stays false. On success it is hidden and the text is parsed
	/// into rows.
	/// </summary>
	private IEnumerator getzkills(){
		dd("menu.getzkills");
		string phpcall=getzkillsURL;
		phpcall=phpcall + "?dummy=" + Time.time;
		dd("checking scores " + phpcall);
		WWW hs_get = new WWW(phpcall);
		yield return hs_get;
		if (hs_get.error != null){
			dd("error=" + hs_get.error);
			havezkills=false;
			zkillsRotater.SetActive(true);
			gettingzkills=false;
		}	
		else {	
			dd ("OK..." + hs_get.text);
			havezkills=true;
			zkillsRotater.SetActive(false);
			gettingzkills=false;
			splitScores(hs_get.text, "zkills");
		}
	}
	
	private IEnumerator getpkills(){
		dd("menu.getpkills");
		string phpcall=getpkillsURL;
		phpcall=phpcall + "?dummy=" + Time.time;
		dd("checking scores " + phpcall);
		WWW hs_get = new WWW(phpcall);
		yield return hs_get;
		if (hs_get.error != null){
			dd("error=" + hs_get.error);
			havepkills=false;
			pkillsRotater.SetActive(true);
			gettingpkills=false;
		}	
		else {	
			dd ("OK..." + hs_get.text);
			havepkills=true;
			pkillsRotater.SetActive(false);
			gettingpkills=false;
			splitScores(hs_get.text, "pkills");
		}
	}
	
	/// <summary>
	/// Parses the board text: entries are split by '~', and each entry's name and score by ';'.
	/// "bob;120~amy;95~" makes rows for bob 120 and amy 95, and the empty last entry is skipped. A
	/// missing score gives 0, while a non-numeric one makes int.Parse throw.
	/// </summary>
	private void splitScores(string names, string ltype){
		string[] entries = names.Split('~');
		for (int i = 0; i <= entries.Length - 1; i++){
			string[] parts = entries[i].Split(';');
			dd ("array " + i + "=" + entries[i]);
			if(entries[i].Trim()!=string.Empty){
				string pname=string.Empty;
				int pscore=0;
				
				for (int n=0;n<=parts.Length-1;n++){
					if(n==0){
						dd("name=" + parts[n].Trim());
						pname=parts[n].Trim();
					}
					if(n==1){
						dd("score=" + parts[n].Trim());
						pscore=int.Parse(parts[n].Trim());
					}
					
				}
				createTop50Button(pname, pscore, ltype);
			}
		}
	}

	#endregion
	#region create game
	
	/// <summary>
	/// Clamps the max-players field to 2 to 16 and always allows creation. Unparsable text counts
	/// as 0 and becomes "2"; "40" becomes "16"; in-range text is left as typed.
	/// </summary>
	private bool validCreateGame(){
		int maxPlayers=0;
		int.TryParse(txtroom_mp.GetComponent<InputField>().text.Trim(), out maxPlayers);
		if(maxPlayers<2){
			txtroom_mp.GetComponent<InputField>().text="2";
		} else if(maxPlayers>16){
			txtroom_mp.GetComponent<InputField>().text="16";
		}
		
		return true;
		

	}
	
	/// <summary>
	/// Collects the create-game form into photonVars and pubs, then disconnects so the disconnect
	/// callback loads the level. The name keeps only allowed characters and is cut to 30, so
	/// "Zombie Island #2" becomes "ZombieIsland2". Public maps to "0" and private to "1". The ASIA,
	/// USA and EUROPE servers map to "0", "1" and "2", and an unmatched choice leaves room_sv as it
	/// was.
	/// </summary>
	private void createNewGame(){
		newGameName=txtNewGameName.GetComponent<InputField>().text;
		newGameName=RemoveSpecialCharacters(newGameName);
		if(newGameName.Length>30){
			newGameName=newGameName.Substring(0,30);
		}
		newGameName=newGameName.Trim();
		print("create new game  " + newGameName);
		photonVars.instance.gameMode="MultiPlayer";
		photonVars.instance.photonIntent="new game";
		photonVars.instance.photonRoomName=newGameName;
		Singleton<pubs>.Instance.room_mp=txtroom_mp.GetComponent<InputField>().text.Trim();
		if(panelPublicPrivate.GetComponent<RadioButtons>().currentValue=="btnPublic"){
			Singleton<pubs>.Instance.room_pp="0";
		} else {
			Singleton<pubs>.Instance.room_pp="1";
		}
		if(panelServer.GetComponent<RadioButtons>().currentValue=="btnServerASIA"){
			Singleton<pubs>.Instance.room_sv="0";
		} else if (panelServer.GetComponent<RadioButtons>().currentValue=="btnServerUSA"){
			Singleton<pubs>.Instance.room_sv="1";
		} else if (panelServer.GetComponent<RadioButtons>().currentValue=="btnServerEUROPE"){
			Singleton<pubs>.Instance.room_sv="2";
		}
		if(txtroom_pv.GetComponent<Toggle>().isOn){
			Singleton<pubs>.Instance.room_pv="1";
		} else {
			Singleton<pubs>.Instance.room_pv="0";
		}
		// Stored upper-cased so it matches the upper-cased comparison clickPassword makes on
		// joining.
		Singleton<pubs>.Instance.room_ps=txtroom_ps.GetComponent<InputField>().text.Trim().ToUpper();
		Singleton<pubs>.Instance.room_sd=System.DateTime.Now.ToString();
		Singleton<pubs>.Instance.room_td="0";
		state="loadlevel";
		PhotonNetwork.Disconnect();
	}
	#endregion
	#region create game btn panel
	/// <summary>
	/// Handles a click on a room entry. A private room ("1") with a non-empty password opens the
	/// password prompt; public rooms, and private ones without a password, join at once.
	/// </summary>
	public void clickActiveGame(int gameNumber){
		imgpassFail.SetActive(false);
		imgpassSuccess.SetActive(false);
		pendingActiveGame=gameNumber;
		if(arooms[gameNumber,4]=="1"){
			pendingPassword=arooms[gameNumber,7].Trim().ToUpper();
			if(pendingPassword==string.Empty){
				OnConfirmActiveGame();
			} else {
				getPassword(arooms[gameNumber,0].Trim() + " is a private game. Please enter the password.");
			}
		} else {
			OnConfirmActiveGame();
		}
		
	}
	
	/// <summary>
	/// Copies the chosen room's columns into photonVars and pubs for the game scene, sets state to
	/// "loadlevel" and disconnects, which leads to the level load.
	/// </summary>
	private void OnConfirmActiveGame(){
		photonVars.instance.gameMode="MultiPlayer";
		photonVars.instance.photonIntent="join game";
		photonVars.instance.photonRoomName=arooms[pendingActiveGame,0];
		Singleton<pubs>.Instance.room_mp=arooms[pendingActiveGame,3];
		Singleton<pubs>.Instance.room_pp=arooms[pendingActiveGame,4];
		Singleton<pubs>.Instance.room_sv=arooms[pendingActiveGame,5];
		Singleton<pubs>.Instance.room_pv=arooms[pendingActiveGame,6];
		Singleton<pubs>.Instance.room_ps=arooms[pendingActiveGame,7];
		Singleton<pubs>.Instance.room_sd=arooms[pendingActiveGame,8];
		state="loadlevel";
		PhotonNetwork.Disconnect();
	}
	
	/// <summary>
	/// Shows the password field only when a private room is selected.
	/// </summary>
	public void clickPublicPrivate(){
		if(panelPublicPrivate.GetComponent<RadioButtons>().currentValue=="btnPublic"){
			panelPasswordCon.SetActive(false);
		} else {
			panelPasswordCon.SetActive(true);
		}
	}
	
	public void clickServer(){
		
	
	}
	#endregion
	
	#region network
	/// <summary>
	/// Writes Photon's connection, lobby, room and player counters to the log; it changes no state.
	/// </summary>
	private void checknetwork(){
		dd("xxxxxxxxx network check:");
		dd("connected=" + PhotonNetwork.connected);
		dd("connectedandready=" + PhotonNetwork.connectedAndReady);
		dd("offlineMode=" + PhotonNetwork.offlineMode);
		dd("connectedandready=" + PhotonNetwork.connectedAndReady);
		if(PhotonNetwork.inRoom){
			dd(" we are in room :" + PhotonNetwork.inRoom + " room name=" + PhotonNetwork.room.name);
			foreach(PhotonPlayer player in PhotonNetwork.playerList){
				dd("  -->  player " + player.name + ", ID=" + player.ID);
			}
		}
		dd("inLobby=" + PhotonNetwork.insideLobby);
		dd("inRoom=" + PhotonNetwork.inRoom);
		dd("isMasterClient=" + PhotonNetwork.isMasterClient);
		dd("isNonMasterClientInRoom=" + PhotonNetwork.isNonMasterClientInRoom);
		dd("isMessageQueueRunning=" + PhotonNetwork.isMessageQueueRunning);
		dd("countOfPlayers=" + PhotonNetwork.countOfPlayers);
		dd("countOfPlayerinRooms=" + PhotonNetwork.countOfPlayersInRooms);
	}
	
	#endregion
	
	#region utilities
	
   /// <summary>
   /// Keeps only ASCII letters, digits and the characters . ! $ * ( ) _; spaces and everything else
   /// are dropped. The buffer is as long as the input, idx counts the kept characters, and the
   /// result is built from the first idx entries.
   /// </summary>
   public static string RemoveSpecialCharacters(string str) { 
      char[] buffer = new char[str.Length]; 
      int idx = 0; 
      foreach (var ch in str) { 
      	if( (ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch == '.') || (ch == '!') || (ch== '$') || (ch=='*') || (ch=='(') || (ch==')') || (ch=='_')){ 
          buffer[idx] = ch; 
          idx++; 
        } 
      }
      return new string(buffer, 0, idx); 
   } 
	
	#endregion
}
