/*
 * Controls the heads-up display as a singleton that is found in the scene or created on first use.
 * Other managers call showHudScreen with a screen name; it hides the current controls and screens,
 * then turns on the requested screen and the buttons that fit it. Fire buttons, reticle, ammo and
 * gas are worked out again each time from GameManager's held item, camera mode and drive state,
 * and from the counts in aa. Alerts, chat lines, the loading splash and the death screen fade in
 * and out with LeanTween alpha tweens.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class hud : MonoBehaviour {
	
	public GameObject alertMessage;
	public GameObject lastChatMessage;
	public GameObject 	hudThirdPerson; //2d hud screen for in-game third person HUD
	public GameObject 	hudFirstPerson; //2d hud screen for first person overlay
	public GameObject 	hudInVehicle; //2d hud for in vehicle overlay (gauges)
	public GameObject 	hudOutVehicle; //2d hud for out of vehicle
	public GameObject 	hudPlayer; //3d model of player
	public GameObject 	hudScope; //2d hud of scope overlay
	public GameObject 	hudBackgroundBlur; //3d background for env. blur (not in game)
	public GameObject 	hudHealthBar; //special health spinning hud
	public GameObject 	hudZcoins; //container top right with zcoins
	public GameObject 	hudMasterIcon; //circle icon that shows on master client
	public GameObject 	hudPlayerIcon;
	public TextMesh 	lastChat;
	public TextMesh 	zcoinsText;
	public TextMesh 	zcoinsTextShadow;
	public TextMesh 	ammoText;
	public TextMesh 	ammoTextShadow;
	public TextMesh 	gasText;
	public TextMesh 	gasTextShadow;
	public GameObject 	hudLoading; //loading splash screen
	public GameObject 	hudDead; //you dies text
	public GameObject 	hudBloodFrame; //overlay for first person when shot
	public GameObject 	hudAmmo; 
	public GameObject 	hudGas; 
	public GameObject 	hudReticle; 
	public GameObject 	hudControls; //main hud onscreen controllers
	public GameObject 	hudInventory; //hud screen for inventory
	public GameObject 	hudShop; //hud screen for shopping
	public GameObject 	hudPause; //hud screen for pause
	public GameObject 	hudChat; //hud screen for chat
	public GameObject 	hudTalk; //hud screen for talking
	public TextMesh 	hudLoadingMessage; 
	public TextMesh 	dieMessage; 
	
	public GameObject nonscopebuttons1; //buttons that show before scoping
	public GameObject nonscopebuttons2; 
	
	public GameObject rightPanel;
	public GameObject BtnMenu;
	public GameObject BtnShop;
	public GameObject BtnInventory;
	public GameObject BtnFire;
	public GameObject BtnFire_punch;
	public GameObject BtnFire_melee;
	public GameObject BtnFire_gun;
	public GameObject BtnJump;
	public GameObject BtnPause; //not being used here
	public GameObject BtnVehicle;
	public GameObject BtnScope;
	public GameObject BtnHeadLights;
	public GameObject BtnCam;
	public GameObject BtnChat;
	public GameObject BtnTalk;
	/// <summary>
	/// Holds the last name passed to showHudScreen, including names the switch does not handle.
	/// </summary>
	private string cscreen;
	//variables
	private static hud s_Instance = null;

	/// <summary>
	/// Looks for an existing hud in the scene on first access. If there is none, it creates an
	/// empty "hud" GameObject with this component, so callers never get null.
	/// </summary>
	public static hud instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType(typeof(hud)) as hud;
			}
			
			if (s_Instance == null) {
				GameObject hud = new GameObject("hud");
				s_Instance = hud.AddComponent(typeof(hud)) as hud;
				Debug.Log("Could not locate an hud object.  hud was Generated Automaticly.");
			}
			
			return s_Instance;
		} 
	}
	int nx = 1;
	// Use this for initialization
	public void Start () {
		// An empty message only clears the alert text. The two zero-length alpha tweens hide the
		// chat line and the blood frame at once.
		origrot = hudPlayer.transform.rotation;
		showAlert ("", "", 0);
		LeanTween.alpha (lastChatMessage, 0, 0);
		LeanTween.alpha (hudBloodFrame, 0, 0);
		hideAllScreens();
	}
	
	public void startup(){
		
	}
	
	public void showButtons(string thebtns) {
		
	}
	
	/// <summary>
	/// Every case except "scope" and "none" calls hideAllScreens, so at most one full screen is
	/// open after the switch. Names the switch does not handle only update cscreen.
	/// </summary>
	public void showHudScreen(string thescreen) {
		cscreen = thescreen;
		
		switch (cscreen) {
		case "playing":
			hideAllScreens();
			showControls();
			break;
			
		case "inventory":
			hideControls();
			hideAllScreens();
			// showHudPlayer forces the preview model to show the item currently held again, even
			// if that item has not changed.
			InvManager.instance.hudimgSelected.active = false;
			showScreen(hudInventory);
			hudPlayer.GetComponent<hudPlayer>().playIdle();
			hudPlayer.GetComponent<hudPlayer>().showHudPlayer();
			break;
			
		case "shop":
			hideControls();
			hideAllScreens();
			ShopMan.instance.showGetBoxes();
			showScreen(hudShop);
			ShopMan.instance.showZcoinsRemaining();
			break;
		case "chat":
			hideControls();
			hideAllScreens();
			// hideAllScreens has already called ChatMan.closeChat, so openChat must come after it.
			showScreen(hudChat);
			ChatMan.instance.openChat();
			break;
		case "talk":
			hideControls();
			hideAllScreens();
			showScreen(hudTalk);
			break;
		case "pause":
			Debug.Log("HUD showHudScreen before functions");
			hideControls();
			hideAllScreens();
			Debug.Log("HUD showHudScreen after functions");
			showScreen(hudPause);
			break;
		case "scope":
			// This does not call hideAllScreens. The scope overlay opens on top of whatever screen
			// is showing, and only the scope and fire buttons stay usable.
			hideControls();
			BtnScope.active = true;
			BtnFire.active = true;
			showScreen(hudScope);
			break;
		case "die":
			hideControls();
			hideAllScreens();
			showDieScreen();
			break;
		case "car":
			hideControls();
			hideAllScreens();
			showCarControls();
			break;
		case "none":
			break;
		
		default:
			break;
		}
	}
	
	/// <summary>
	/// The zcoins container is hidden by hideControls and is not turned back on here.
	/// </summary>
	public void showControls() {
		hudHealthBar.active = true;
		showFireBtns();
		showgas();
		refreshReticle();
		
		BtnMenu.active = true;
		BtnInventory.active = true;
		BtnFire.active = true;
		BtnJump.active = true;
		BtnVehicle.active = true;
		BtnHeadLights.active = false;
		BtnCam.active = true;
		BtnShop.active = true;
		BtnChat.active = true;
		BtnTalk.active = true;
	}

	public void hideControls() {
		BtnMenu.active = false;
		BtnInventory.active = false;
		BtnFire.active = false;
		BtnJump.active = false;
		BtnVehicle.active = false;
		BtnScope.active = false;
		BtnCam.active = false;
		BtnShop.active = false;
		BtnHeadLights.active = false;
		BtnChat.active = false;
		BtnTalk.active = false;
		hudHealthBar.active = false;
		hudZcoins.active = false;
		hudAmmo.active = false;
		hudReticle.active = false;
		hudGas.active = false;

	}
	
	/// <summary>
	/// Also closes chat through ChatMan, so opening any screen other than "chat" drops an open
	/// chat.
	/// </summary>
	public void hideAllScreens() {
		hideControls();
		dieMessage.gameObject.active = false;
		hudInventory.active = false;
		hudAmmo.active = false;
		hudGas.active = false;
		hudReticle.active = false;
		hudChat.active = false;
		hudTalk.active = false;
		ChatMan.instance.closeChat();
		hudShop.active = false;
		hudPause.active = false;
		hudScope.active = false;
		hudDead.active = false;
		hudHealthBar.active = false;
		hudZcoins.active = false;
	}
	
	
	void showScreen(GameObject thescreen) {
		Debug.Log ("HUD showScreen " + thescreen.name);
		// The shared style is set to "none" first, so the switch takes the plain activation
		// branch.
		aa.instance.ppHudAnimationStyle = "none";
		switch (aa.instance.ppHudAnimationStyle) {
		
		case "none":
			thescreen.active = true;
			break;
			
		case "zoomRotateY":
			LeanTween.moveY (thescreen, -50, 0.001f);
			thescreen.active = true;
			LeanTween.moveY (thescreen, 0, 0.25f);
			LeanTween.rotateY (thescreen, 720, 0.25f);
			break;
			
		case "scaleUp":
			LeanTween.scale (thescreen, new Vector3 (0.1f, 0.1f, 0.1f), 0.001f );
			thescreen.active = true;
			LeanTween.scale (thescreen, new Vector3 (1.0f, 1.0f, 1.0f), 0.25f).setEase(LeanTweenType.easeOutQuad);
			break;

		}
	}
	void hideScreen(GameObject thescreen) {
		switch (aa.instance.ppHudAnimationStyle) {
			
		case "none":
			returnToPlay();
			break;
			
		case "zoomRotateY":
			LeanTween.moveY (thescreen, -50, 0.25f);
			LeanTween.rotateY (thescreen, -720, 0.25f).setOnComplete(returnToPlay);
			break;
		case "scaleUp":
			LeanTween.scale (thescreen, new Vector3 (0.1f, 0.1f, 0.1f), 0.25f).setOnComplete(returnToPlay);
			break;
		}
	}

	void returnToPlay() {
	}		
	
	void refreshInventoryScreen() {
	}
	

	void dbug (string msg) {
		Debug.Log (msg);
	}
	
	private Quaternion origrot;
	private bool rotating;

	
	private void hideNonScopeButtons() {
		nonscopebuttons1.active = false;
		nonscopebuttons2.active = false;
	}
	
		
	public void backgroundBlur(string onoff) {
	}
	
	public void setLoadingMessage (string themessage) {
		// Once "ok" hides the renderer, nothing in this method turns it back on. Later messages
		// change the text but stay invisible.
		if (themessage == "ok") {
			hudLoadingMessage.text = themessage;
			hudLoadingMessage.GetComponent<Renderer>().enabled = false;
		} else {
			hudLoadingMessage.text = themessage;
			StartCoroutine(pauseSec(.01f));
		}
	}
	public void showLoadingScreen(){
		hudLoading.active = true;
	}
	public void fadeLoadingScreen(){
		LeanTween.alpha (hudLoading, 0, 2.0f).setOnComplete(introAnimComplete);
	}
	public void hideLoadingScreen(){
		hudLoading.active = false;
	}
	
	public void startIntro() {
		// Grows the splash by 1.3 on each axis over 2 s while fading it; for example, a scale of
		// (1,1,1) becomes (1.3,1.3,1.3). introAnimComplete then hides the splash and enters
		// "playing".
		dd ("hud start intro dissolve");
		float nposz = hudLoading.transform.position.z - 3;
		Vector3 ns = hudLoading.transform.localScale;
		ns.x *= 1.3f;
		ns.y *= 1.3f;
		ns.z *= 1.3f;
		LeanTween.scale(hudLoading,ns, 2.0f);
		LeanTween.alpha (hudLoading, 0, 2.0f).setOnComplete(introAnimComplete);
	}
	void introAnimComplete() {
		dd ("introAnimComplete!!!!!!!!!!!!!");
		hudLoading.active = false;

		showFireBtns ();
		showammo ();
		showgas ();
		showHudScreen ("playing");
		
		
	}
	void showDieScreen(){
		hudLoading.active = false;
		hudMasterIcon.active = false;
		hudPlayerIcon.active = false;
		setDieMessage(string.Empty);
		hudDead.active = true;
		// The move tween's target is the current height, so it only acts as a 2 s timer before the
		// reason text appears, while the alpha fades in over 3 s.
		float hy = hudDead.transform.position.y;
		LeanTween.alpha (hudDead, 1.0f, 3.0f);
		LeanTween.moveY (hudDead, hy, 2.0f).setOnComplete(showDieMessage);
	}
	void showDieMessage(){
		dieMessage.gameObject.active = true;
		setDieMessage (GameManager.instance.dieReason);
	}
	public void setDieMessage(string msg) {
		dieMessage.text = msg;
	}
	
	/// <summary>
	/// Each call flips the rotation on or off. Update applies it only while GameManager.state is
	/// "inventory".
	/// </summary>
	public void rotatePlayer () {

		if (rotating){
			rotating = false;
		} else {
			rotating = true;
		}
	}
	
	/// <summary>
	/// Turns the model at 25 degrees per second around Y, so a full turn takes 360 / 25 = 14.4 s at
	/// any frame rate.
	/// </summary>
	void Update() {
		if (GameManager.instance.state == "inventory") {
			if (rotating) {
				hudPlayer.transform.Rotate(0, 25 * Time.deltaTime, 0);
			}
		}
	}
	
	public void showzcoins() {
		zcoinsText.text = aa.instance.ppzcoins.ToString();
		zcoinsTextShadow.text = aa.instance.ppzcoins.ToString();
	}
		
	void dd(string msg) {
	}
	
	/// <summary>
	/// Hides all fire variants and then enables one. An empty group gives the punch button. A group
	/// starting with "hand-gun" gives the gun button and ammo, plus scope for the sniper groups.
	/// Anything else gives the melee button.
	/// </summary>
	public void showFireBtns(){
		BtnFire_punch.active = false;
		BtnFire_melee.active = false;
		BtnFire_gun.active = false;
		BtnScope.active = false;
		hudAmmo.SetActive (false);
		if (GameManager.instance.holdItemGroup == string.Empty) {
			BtnFire_punch.active = true;
		} else if (GameManager.instance.holdItemGroup.StartsWith ("hand-gun")) {
			BtnFire_gun.active = true;
			BtnScope.active = shouldShowScope ();
			hudAmmo.SetActive (true);
			showammo ();
		} else {
			BtnFire_melee.active = true;
		}
	}
	
	void hideFireBtns(){
		BtnFire_punch.active = false;
		BtnFire_melee.active = false;
		BtnFire_gun.active = false;
		hudAmmo.active = false;
	}
	
	public void showammo() {
		ammoText.text = aa.instance.ppammo.ToString();
		ammoTextShadow.text = aa.instance.ppammo.ToString();
	}

	/// <summary>
	/// Gas and headlight controls appear only while currentDriveState is "driving", and the fuel
	/// value is then copied to both the text and its shadow.
	/// </summary>
	public void showgas () {
		if (GameManager.instance.currentDriveState == "driving") {
			BtnHeadLights.active = true;
			hudGas.active = true;
			gasText.text = aa.instance.ppfuel.ToString();
			gasTextShadow.text = aa.instance.ppfuel.ToString();
		} else {
			BtnHeadLights.active = false;
			hudGas.active = false;
		}
	}
	
	/// <summary>
	/// The layout for when the player is in a vehicle. showgas runs last, so gas and headlights end
	/// up hidden if the drive state is not "driving".
	/// </summary>
	private void showCarControls() {
		BtnMenu.active = true;
		BtnInventory.active = false;
		BtnFire.active = false;
		BtnJump.active = false;
		BtnVehicle.active = true;
		BtnScope.active = false;
		BtnCam.active = true;
		BtnShop.active = false;
		BtnHeadLights.active = true;
		BtnChat.active = true;
		BtnTalk.active = true;
		hudHealthBar.active = true;
		hudAmmo.active = false;
		hudReticle.active = false;
		hudGas.active = true;
		showgas();

	}
	/// <summary>
	/// The reticle needs both a "hand-gun" item and the first-person camera.
	/// </summary>
	public void refreshReticle() {
		if (GameManager.instance.holdItemGroup.StartsWith ("hand-gun") && GameManager.instance.camMode == "firstperson") {
			hudReticle.active = true;
		} else {
			hudReticle.active = false;
		}
	}
	bool shouldShowScope () {
		if (GameManager.instance.holdItemGroup.Contains ("gunautosniper") || GameManager.instance.holdItemGroup.Contains ("gunm24")) {
			return true;
		} else {
			return false;
		}
	}
	
	
	
	IEnumerator pauseSec(float ttime) {
		yield return new WaitForSeconds (ttime);
	}
	
	public void showKilledPlayer (string killedPlayerName) {
		showAlert("You killed " + killedPlayerName, "red", 8.0f);
	}
	
	public void showAlert (string msg, string ccolor, float timefade) {
		// An empty message clears the text and returns before any tween or colour change.
		if (msg == string.Empty) {
			alertMessage.GetComponent<TextMesh>().text = msg;
			return;
		}
		// Cancels any fade already running and makes the alert fully visible, so a new alert
		// restarts its own timer.
		LeanTween.cancel (alertMessage);
		LeanTween.alpha (alertMessage, 1.0f, 0.0f);
		
		// A timefade of -1 leaves the alert visible; any other value fades it to transparent over
		// that many seconds.
		if (timefade != -1) {
		  	LeanTween.alpha (alertMessage, 0f, timefade);
		}
		// Colours other than "red", "green" and "white" keep whatever colour the material already
		// has.
		if (ccolor == "red") {
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.red;
		} else if (ccolor == "green") {
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.green;
		} else if (ccolor == "white") {
			alertMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.white;
		}
		alertMessage.GetComponent<TextMesh>().text = msg;
	}
	
	/// <summary>
	/// Always shows the line in white and fades it out over 7 s, restarting any fade already in
	/// progress.
	/// </summary>
	public void showLatestChat (string msg) {
		LeanTween.cancel (lastChatMessage);
		LeanTween.alpha (lastChatMessage, 1.0f, 0.0f);
		LeanTween.alpha (lastChatMessage, 0f, 7);
		lastChatMessage.GetComponent<TextMesh>().GetComponent<Renderer>().material.color = Color.white;
		lastChatMessage.GetComponent<TextMesh>().text = msg;
	}
	

}
