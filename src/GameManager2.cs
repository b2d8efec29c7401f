/*
 * Runs one game session in a Unity scene. It boots, joins a Photon room (online, or offline for
 * single player), spawns the local player, and on a non-master client waits for the inventory and
 * zombies to arrive. Only then does it switch to play. The string field state is the shared
 * switch: Update, the tap handlers and the disconnect callback all branch on it. Most waiting
 * steps are coroutines that restart themselves by name until a flag is set or a matching callback
 * stops them and moves the chain forward. The same class also drives the HUD taps, virtual
 * joysticks, camera swapping, gun firing, death and vehicle seating.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Meant to exist once per scene and be reached through the static instance property; the Photon
/// callbacks below are found by method name on this component.
/// </summary>
public class GameManager2: MonoBehaviour
{
	/// <summary>
	/// When true, initPlayer instantiates playerPrefab locally instead of through PhotonNetwork,
	/// and initPhoton uses fixed room settings of its own.
	/// </summary>
	public bool testing;
	public GameObject playerPrefab;

	private static GameManager2 s_Instance = null;

	/// <summary>
	/// Lazy singleton: the first read searches the scene with FindObjectOfType, and if nothing is
	/// found it creates a new GameObject carrying this component, so the getter never returns null;
	/// an instance made this way has none of its Inspector references assigned.
	/// </summary>
	public static GameManager2  instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType (typeof(GameManager2)) as GameManager2;
			}
			
			if (s_Instance == null) {
				GameObject go = new GameObject ("GameManager2");
				s_Instance = go.AddComponent (typeof(GameManager2)) as GameManager2;
				Debug.Log ("Could not locate an GameManager object.  AManager was Generated Automaticly.");
			}
			return s_Instance;
		}
	}
	
	
	
	/// <summary>
	/// Text shown on death; die overwrites it when killerType contains "zombie" or "player" and
	/// keeps the previous text otherwise.
	/// </summary>
	public string dieReason = "EATEN BY ZOMBIES.";
	public GameObject testingObjects;
	public GameObject playerCarCollider;


	// CAMERA
	private string carFocusMode = "third";


	// GAME MEMBERS
	public GameObject reticle;
	public GameObject testz;

	private string pauseReason = string.Empty;
	public bool showZombies = true;
	/// <summary>
	/// Index into VehicleMan.instance.cars of the car the local player sits in, or -1 when on foot;
	/// set by OnResultRequestSeat and reset only at the very end of OnResultRequestLeaveSeat.
	/// </summary>
	public int currentCarNumber = -1;
	public string currentDriveState = string.Empty;
	public float waterLevel;
	private float lostFocusTime;
	/// <summary>
	/// Car number of the vehicle trigger the player is standing in, or -1 when none; getInOutCar
	/// will not request a seat while it is -1.
	/// </summary>
	public int pendingCarNumber = -1;
	public string currentRemoteSeat = string.Empty;
	public bool startJump = true;
	/// <summary>
	/// connectToPhoton gives up once connectTrys exceeds this, so with 19 it makes 20 attempts
	/// spaced 2 seconds apart, roughly 40 seconds, before ConnectToServerFail.
	/// </summary>
	private int maxConnectTrys = 19;
	public bool onDrivableSurface = true;
	public float forwardSpeed = 10000;
	public float rotateSpeed = 100;
	public string camMode = string.Empty;
	public string camModeCar = "thirdperson";
	private Vector3 camPos = new Vector3(0f, 1.2f, 0f);
	/// <summary>
	/// Largest world-space distance a joystick pad may move from its outline; the same value
	/// divides the offset, so the axis values stay within -1 to 1.
	/// </summary>
	public float touchpadTravel = 1.5f;
	public string holdItemName = string.Empty;
	public string holdItemGroup = string.Empty;
	private string platform = string.Empty;
	public int testPlayer = -1;
	public Transform currentVehicle;
	/// <summary>
	/// Entry path read by startpoint; in this class it is only ever set to "start".
	/// </summary>
	private string gameState = "boot";

	private string guiState = "none";
	/// <summary>
	/// Main state machine string. Values used here include boot, start, init, playing, inventory,
	/// shop, pause, dead, exit, loading mainmenu, killing master client, master bumped and master
	/// lost focus; Update, tapbutton, getButtonClickSingle and OnDisconnectedFromPhoton each branch
	/// on it.
	/// </summary>
	public string state = "boot";
	private string laststate = string.Empty;
	private float buttonHeight = 90f;
	public GameObject currentRemotePlayer;
	public int currentRemoteCount;
	public bool IABpurchasing;
	public GameObject firePointGO, rightHandTrigger;
	public bool multi;

	// hinges
	private SmoothFollowCS smoothFollowCS;
	private SmoothFollowCSNew smoothFollowCSNew;
	private LocalPlayerMove lmove;
	private playerCollisions pCollisions;

	// CAMERAS
	public LayerMask firstPersonCameraCullMask;
	public GameObject firepoint;
	public ParticleSystem PSgunshotSmoke;
	public bool usingScope, incar;
	private bool nearVehicle;
	private bool downonleft, downonright, downonbutton;
	private float fireSlowDown;
	public GameObject spawnBox1;
	private Transform camfocus;
	private int xxx;
	private float timeStarted;
	public GameObject SoundManagerListener;
	private int disconnectTrys;
	private Vector2 scrollPosition;
	private bool paused;
	private bool showingAd, showingPurchase, showingGoogle;
	bool pendingMasterLostFocus;
	public bool masterLostFocus;
	int masterLostFocusCount;
	/// <summary>
	/// Number of one-second ticks masterOutOfFocus allows before killMasterClient; the check is
	/// count greater than max, so with 10 the disconnect comes on the eleventh tick, about 11
	/// seconds.
	/// </summary>
	public int maxMasterLostFocusCount = 10;
	private bool killingMasterClient;
	public bool wasMasterClient;
	public bool connectedWithMaster;
	public bool escapePressed;
	/// <summary>
	/// haveInventory and haveZombies are the flags the waitFor coroutines poll; haveCreatedPlayer
	/// stops createPlayer from spawning a second player when OnGotInventory is reached twice.
	/// </summary>
	public bool haveInventory, haveZombies, haveCreatedPlayer, haveBackPackInventory;
	public bool freezeTimeOnMenus = false;
	
	/// <summary>
	/// Joystick axes in the range -1 to 1. Update zeroes them each playing frame before reading
	/// input, and taps and gun shots also zero them, so a value only lasts while a drag keeps
	/// writing it.
	/// </summary>
	public float leftvert, lefthorz, rightvert, righthorz;
	private float rpadupdown, rpadleftright;
	private bool restartingMission;
	public LayerMask inventoryLayer;
	public LayerMask scopeAimAtLayers;
	public bool showingScope;
	public GameObject camFog;
	public bool animControls;
	public bool modalScreens;


	// attack controls
	public float torpedoForce = 5000f, fadeControlTime = 1f;



	public GameObject steerLeftOutline, steerLeftPad, steerRightOutline, steerRightPad;
	private Vector3 outlinePosLeft;
	private Vector3 outlinePosRight;

	// Cameras
	public Camera cameraHud;
	public Camera cameraMain;
	public GameObject playerCameraFirstPerson, playerCameraThirdPerson ;
	public GameObject cameraThirdPerson;
	public GameObject cameraFirstPerson;
	public GameObject cameraScope;
	public GameObject cameraCar;
	public GameObject cameraDie;
	public Camera cameraFog;
	public Camera cameraRadar;

	public float radarHeight= 1500f;

	private bool radar;
	private GameObject[] radarObs;
	public GameObject radarObject;
	public float timeRadar;
	private float timeRadarCount;
	
	// HUD
	public GameObject scope;
	public GameObject hudFrame,
					  hudscreenPause,
					  hudscreenDisconnected,
					  hudscreenOptions,
					  hudscreenSettings,
					  hudscreenInventory,
					  hudscreenDead,
					  hudscreenPlayers,
					  hudFireLeft, 
					  hudFireRight,
					  hudControls, 
					  hudScope; 
	public GameObject scopeAimer;
	public GameObject hudNonScopeButtons;
	public TextMesh scopeText;
	public GameObject hudGui, hudsubzone;
	public Color loliteButtonColor;

	private int scopeZoom= 1;
	private GameObject scopeTarget;
	private bool tweeningscope;
	public float coolDownCount;
	public float coolDownRight;
	/// <summary>
	/// Minimum seconds between gun shots; fireGun compares Time.time against coolDownCount, which
	/// is moved forward by this amount on each accepted press.
	/// </summary>
	public float coolDownTime = .1f;
	public float torpedoCoolDown = 1.0f;
	private float scopeRaycastFrequency = 1.0f;
	
	// fog and mist
	public GameObject snow;
	public float camclip;
	
	// physics
	private Rigidbody rb;

	// Components
	private Transform tr ;
	private CharacterController playercc;

	// Transforms
	private Vector3 moveDirection = Vector3.zero;

	// Game Objects
	public GameObject player;
	public GameObject blackFader;

	// temp vars

	private Vector3 vtemp;


	
	// input
	private RaycastHit hit;

	private Transform subFirePointLeft, subFirePointRight;
	float tapposx;
	private Ray touchRay;
	private RaycastHit touchHit;
	Vector2 touchPosition;
	bool tap = false;
	string tapButtonName;
	GameObject tapGO;
	GameObject tapPendingGO;
	/// <summary>
	/// These arrays are filled once in Awake, so HUD objects tagged or spawned later are never lit
	/// or unlit by loliteButtons.
	/// </summary>
	GameObject[] hudButtons;
	GameObject[] hudCheckboxes;
	GameObject[] hudRadioButtons;
	
	
	public float timeStartDelay=1f;
	private float timeStartDelayCount;
	
	// money
	public int timesPlayed;
	
	public float timeConnect;
	private float timeConnectCount;
	private int connectTrys;
	
	public float deadTime;
	private float deadTimeCount;
	public float checkPhotonTime = 1;
	private string prevState=string.Empty;
	
	
	// multiplayer
	public int missionNumber= 1;
	public float delayActivateRemote = 3.0f;

	private float delayActivateRemoteCount;
	
	// Use this for initialization
	
	private void Awake () {
		// Collects the HUD objects by tag before any Start runs, then hides every highlight so all
		// buttons begin unlit.
		dd("GameManager AWAKE==============================");


		
		// counters
		hudButtons = GameObject.FindGameObjectsWithTag("hudbtn");
		hudCheckboxes = GameObject.FindGameObjectsWithTag("hudcheckbox");
		hudRadioButtons = GameObject.FindGameObjectsWithTag("hudradiobutton");

		// Every object gathered above must carry a renderer, or this first unlit pass throws.
		loliteButtons();

		
	}
	
	/// <summary>
	/// Hides both joysticks and puts up the loading screen before the boot chain starts; everything
	/// after this is driven by coroutines and Photon callbacks.
	/// </summary>
	private void Start () {

		dd("GameManager.Start()");

		hideSteeringLeft();
		hideSteeringRight();

		hud.instance.setLoadingMessage("CONNECTING TO SERVER...");
		hud.instance.showLoadingScreen();
		
		bootUp();
		
	}
	

	private void bootUp(){
		dd ("mainmenu.bootUp...");
		state="boot";
		StartCoroutine("waitForBoot");
	}
	
	/// <summary>
	/// Polls once per frame (WaitForSeconds(0)) until aa.instance.bootsequence equals 1. Each round
	/// starts a fresh copy of itself by name and ends, so StopCoroutine("waitForBoot") would still
	/// halt the chain.
	/// </summary>
	IEnumerator waitForBoot(){
		
		dd ("mainmenu.waitforBoot...");
		
		if(aa.instance.bootsequence==1){
			
			bootUpComplete();
			
		}else{
			yield return new WaitForSeconds(0);
			StartCoroutine("waitForBoot");
		}
	}
	
	
	/// <summary>
	/// Sets both gameState and state to "start"; startpoint then routes "start" into initPhoton.
	/// </summary>
	private void bootUpComplete(){

		dd("GameManager.bootUpComplete...");
		
		aa.instance.gameLevel="main";
		
		platform = aa.instance.platform;
		timeStarted = Time.time;
		
		gameState="start";
		state="start";
		
		initGeneralSettings();
		
		startpoint();
		
	}
	


	
	
	
	/// <summary>
	/// "paused" is checked here, but setgameState uses "pause", so the pause menu still receives
	/// taps. The Escape and Menu keys are honoured in every state not listed, including dead and
	/// init.
	/// </summary>
	private void Update()
	{
		
		if(state =="loading level" ||  
		   state=="exit"  || 
		   state=="paused"){
			return;
		}
		
		// ESCAPE
		if(Input.GetKeyUp(KeyCode.Escape)){
			pressEscape();		
		}
		
		if(Input.GetKeyUp(KeyCode.Menu)){
			pressMenu();
		}
		

		switch(state){
		
			case "playing":
			
			// Zeroing first means released controls read as zero; getInputs then writes whatever
			// the touches or mouse supply this frame.
			leftvert=lefthorz=rightvert=righthorz=0;

			getInputs();

			moveplayer();

			break;
			
			case "inventory":
			
			getButtonClickSingle();

			break;
			
			case "shop":
			getButtonClickSingle();			
			break;
			
			case "pause":
			getButtonClickSingle();			
			break;
			
			case "dead":
			
			break;
		
		}

	}
	
	// this prevents the camera clear from taking over the whole screen
	private void OnGUI(){
		// The rect starts at the bottom-right corner of the screen, so the 1x1 button lies outside
		// the visible area and cannot be clicked.
		GUI.Button(new Rect(Screen.width, Screen.height, 1, 1), string.Empty);		
	}

	
	
	
	private void startpoint(){
		
		dd("GameManager startpoint...gameState=" + gameState);
		
		// Every listed value except "replaying" leads to initPhoton; "replaying" and any value not
		// listed do nothing, which leaves the session waiting.
		switch (gameState) {
		case "start":
			initPhoton();
			break;
		case "reconnecting":
			initPhoton();
			break;
		case "disconnected":
			initPhoton();
			break;
		case "replaying":
			
			break;
		case "restarting single":
			initPhoton();
			break;
			
		}
		
	}
	
	
	
	// called by photon
	public void OnPhotonInitSuccess(){
		dd("GameManager.OnPhotonInitSuccess()");
		checknetwork();
		wasMasterClient = PhotonNetwork.isMasterClient;

		connectedWithMaster = false;
		
		if(PhotonNetwork.isMasterClient){
			connectedWithMaster = true;
			initNewGame();
		}else{
			StartCoroutine("waitForHelloFromMaster");
		}
		
	}
	
	/// <summary>
	/// Checks every 0.1 seconds. When the flag is already true it simply ends; the game is started
	/// by OnConnectedWithMaster, which also stops this loop by name.
	/// </summary>
	IEnumerator waitForHelloFromMaster(){
		
		dd("GameManager.waitForHelloFromMaster...");
		
		if(!connectedWithMaster){
			yield return new WaitForSeconds(.1f);
			StartCoroutine("waitForHelloFromMaster");
		}
		
		
		
		
		
	}
	
	/// <summary>
	/// Sets the flag and stops the polling loop before initNewGame, so the game is initialised once
	/// per call from here and not again by the loop.
	/// </summary>
	public void OnConnectedWithMaster(){
		
		dd("GameManager.OnConnectedWithMaster...");
		
		connectedWithMaster = true;
		StopCoroutine("waitForHelloFromMaster");
		
		initNewGame();
		
	}
	
	/// <summary>
	/// Order matters: initGame resets flags and parks state at "init", network IDs come next, and
	/// initInventory finally leads to player creation and, after the zombies, to startGame.
	/// </summary>
	private void initNewGame(){
		dd("GameManager.initNewGame..........................");
		
		initGame();
		
		initNetworkObjects();
		
		initInventory();		
	}
	
	private void initGeneralSettings(){
		
		dd("GameManager.initGeneralSettings()");
		
	}
	
	
	/// <summary>
	/// MasterManager.startUp runs only in multiplayer, while setID runs in both modes.
	/// </summary>
	private void initNetworkObjects(){
		
		dd("GameManager.initNetworkObjects()");
		
		// always spawn in master manager to make sure we get ID 1
		
		if (multi) {
			MasterManager.instance.startUp();
		}
		MasterManager.instance.setID();
		
	}
	
	/// <summary>
	/// The master spawns the inventory itself and continues immediately. A non-master polls until
	/// haveInventory turns true or OnGotInventory is called directly.
	/// </summary>
	private void initInventory(){
		
		dd("GameManager.initInventory()");
		
		if(PhotonNetwork.isMasterClient){
			
			InvManager.instance.spawnInventory();
			
			haveInventory=true;
			OnGotInventory();
			
		}else{
			//	wait for master client to send inventory
			StartCoroutine("waitForInventory");
		}
		
		
	}
	
	/// <summary>
	/// Each round refreshes the loading message and, when the flag is still false, waits 0.1
	/// seconds and starts a new copy of itself.
	/// </summary>
	IEnumerator waitForInventory(){
		
		dd("GameManager.waitforinventory...");
		
		hud.instance.setLoadingMessage("waiting for inventory...");
		
		if(haveInventory){
			OnGotInventory();
		}
		else{
			yield return new WaitForSeconds(0.1f);
			StartCoroutine("waitForInventory");
		}
		
		
		
	}


	
	/// <summary>
	/// Stops the inventory poll by name, then creates the player; the haveCreatedPlayer guard
	/// inside createPlayer makes a repeated call harmless.
	/// </summary>
	public void OnGotInventory(){
		StopCoroutine("waitForInventory");
		createPlayer();
		
	}
	
	/// <summary>
	/// On the master, haveZombies is set before initZombiesMaster, and startGame waits until
	/// OnGotZombies is called. With showZombies false the master skips straight to OnGotZombies,
	/// and a non-master polls the flag instead.
	/// </summary>
	private void createPlayer(){
		dd ("gamemanager.createplayer()");



		if(!haveCreatedPlayer){
			
			haveCreatedPlayer=true;
			

			initPlayer();
			
			if(PhotonNetwork.isMasterClient){
				
				haveZombies=true;
								
				if(showZombies){
					ZombieManager.instance.initZombiesMaster();
				}else{
					OnGotZombies();
				}

				
			}else{	
				StartCoroutine("waitForZombies");	
			}
		}
	}
	
	IEnumerator waitForZombies(){
		
		dd("GameManager.waitForZombies...");
		
		hud.instance.setLoadingMessage("getting zombies...");
		
		if(haveZombies){
			OnGotZombies();
		}else {
			yield return new WaitForSeconds(0.1f);
			StartCoroutine("waitForZombies");
		}
		
	}
	
	
	/// <summary>
	/// Last gate before play: it only logs when the inventory flag is missing and still calls
	/// startGame.
	/// </summary>
	public void OnGotZombies(){
		haveZombies=true;

		StopCoroutine("waitForZombies");


        if (!haveInventory)
        {
            dd("XXXXXXXXXXXX ERROR have zombie but not inventory");
        }

		startGame();
	}
	
	/// <summary>
	/// showScope(false) switches to the first-person camera and the "playing" HUD screen;
	/// initPlayer later switches to third person. state becomes "init", so Update ignores input
	/// until startGame sets "playing".
	/// </summary>
	private void initGame(){

		dd("GameManager.initGame()");

		loliteButtons();
		
		// set up hud and auxillary menu systems
		showScope(false);
		
		showingAd=false;
		showingPurchase=false;
		killingMasterClient=false;
		masterLostFocus=false;
		
		paused=false;
		
		
		// set game state
		state="init";

		dd("============= GameManager.initGame =============");

	}
	
	
	
	/// <summary>
	/// Spawns the local player, then wires cameras, movement, inventory, audio and spawn position
	/// around it. The child named CamFocus is needed by the camera clip protector below, and a
	/// LocalPlayerMove component on the player is needed for lmove.
	/// </summary>
	private void initPlayer()
	{

		dd("GameManager.initPlayer()");
		
		if (testing)
		{
			
			dd("=========== testing ");
			player = Instantiate(playerPrefab, new Vector3(0, 0, 0), Quaternion.identity) as GameObject;
			player.name = "playerID1";
		}
		else
		{
			// Removes the CharacterController from every Player-tagged object already in the scene
			// before spawning, so the instance created next is the only one that keeps its
			// controller.
			var pps = GameObject.FindGameObjectsWithTag("Player");
			foreach (GameObject g in pps )
			{
				var cc = g.transform.GetComponent<CharacterController>();
				if(cc){
					Destroy(cc);
				}

			}
				
			
			player = PhotonNetwork.Instantiate("Player", new Vector3(0, 0, 0), Quaternion.identity, 0);
			
			// Uses the Photon player ID, so ID 3 gives "playerID3". The same string becomes the
			// PlayerManager nickname and appears in another client's death text as "KILLED BY
			// playerID3".
			player.name = "playerID" + PhotonNetwork.player.ID;
			
			
		}

		tr = player.transform;
		playercc = tr.GetComponent<CharacterController>();
		

		dd("player="  + player);
		
		GameObject weaponObject = null;
		GameObject camholder = null;
		List<GameObject> clothes = new List<GameObject>();
		
		var allChildren = tr.GetComponentsInChildren<Transform>();

		GameObject camFocusPivot = null;

		Transform zombieTarget = null;

		// Every child is tested against every rule, and the name-based tagging runs before the
		// clothes check in the same pass. So children named head*, face*, feet*, legs* or tops*,
		// plus anything already tagged clothes, end up in the clothes list.
		foreach (var child in allChildren) {
			
			if (child.gameObject.name == "weapon") {
				weaponObject = child.gameObject;
				dd("weapon=" + weaponObject);
			}
			
			if(child.gameObject.name=="CamFocus"){
				camFocusPivot=child.gameObject;
			}
			
			if(child.gameObject.name=="playerCarCollider"){
				playerCarCollider = child.gameObject;
				
			}
			
			if(child.gameObject.name=="rightHandTrigger"){
				rightHandTrigger = child.gameObject;
							
			}
			
			// layer body head
			if(child.gameObject.name=="BodyHead"){
				child.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			
			if (child.gameObject.name == "zombieTarget") {
					
					zombieTarget = child.gameObject.transform;
				}

			if (child.gameObject.name ==  "CAMERA") {
				
				camholder = child.gameObject;
			}
			
			if (child.gameObject.name.StartsWith( "head")) {
				
				child.gameObject.tag = "clothes";
				child.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			
			if (child.gameObject.name.StartsWith( "face")) {
				
				child.gameObject.tag = "clothes";
				child.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			
			if (child.gameObject.name == "BodyHead") {
				child.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			
			if (child.gameObject.name.StartsWith( "feet")) {	
				child.gameObject.tag = "clothes";
			}
			
			if (child.gameObject.name.StartsWith( "legs")) {	
				child.gameObject.tag = "clothes";
			}
			
			if (child.gameObject.name.StartsWith( "tops")) {	
				child.gameObject.tag = "clothes";
			}
			
			
			if (child.gameObject.tag == "clothes") {
				clothes.Add(child.gameObject);
			}
		}


		// set camera parent
		playerCameraThirdPerson.transform.parent = player.transform;
		playerCameraFirstPerson.transform.parent = player.transform;

		// cam pivot spine pos

		playerCameraThirdPerson.transform.localPosition = new Vector3(0, .87f, 0);
		playerCameraFirstPerson.transform.localPosition = new Vector3(0, .70f, 0);

		dd("weapon=" + weaponObject);
		
		dd("camfocus pivot=" + camFocusPivot);

        // The wall-clip protector on the third-person camera pivots on the CamFocus child found
        // above.
        cameraThirdPerson.GetComponent<ProtectCameraFromWallClip>().pivot = camFocusPivot.transform;
		
		player.GetComponent<CharacterController>().enabled = true;
		
		switchCamera("thirdperson");			
		
		lmove = tr.GetComponent<LocalPlayerMove>();


		lmove.spineCameraHolderFirst = playerCameraFirstPerson;
		lmove.spineCameraHolderThird = playerCameraThirdPerson;

		// Records the first-person holder position just set, (0, 0.70, 0), so LocalPlayerMove can
		// return the camera there after a jump.
		lmove.fpsCamJumpReturn = playerCameraFirstPerson.transform.localPosition;

		lmove.enabled = true;

		InvManager.instance.weaponBone= weaponObject;
		InvManager.instance.player=player;
		InvManager.instance.initPlayerBodyInventory(clothes);

        InvManager.instance.createBackPackInventory();
		// A non-master asks for its stored items, while the master already holds the inventory
		// locally.
		if(!PhotonNetwork.isMasterClient){
			InvManager.instance.requestPlayerItems();
		}

        PlayerManager.instance.player = player;


        PlayerManager.instance.nickname = "playerID" + PhotonNetwork.player.ID;

        PlayerManager.instance.initLocalPlayerProperies();


		// The capsule collider is switched off on foot. The audio listener moves from SoundManager
		// to the player so exactly one of those two is enabled.
		tr.GetComponent<CapsuleCollider>().enabled = false;

        SoundManager.instance.GetComponent<AudioListener>().enabled = false;
		tr.GetComponent<AudioListener>().enabled = true;
		
		// ground player
		
		Vector3 spos = SpawnMan.instance.spawnPlayerPosition();
		
		tr.position = spos;
		
		spos.y+=10;
		spos.z -= 20;
		
		// Random.Range with int arguments excludes the upper bound, so the starting yaw is a whole
		// number of degrees from -180 to 179.
		tr.Rotate(0f, Random.Range(-180,180), 0f);
		
        var children = GameObject.FindGameObjectsWithTag("camera");
    }




    /// <summary>
    /// Clears the loading text, starts the HUD intro and sets state to "playing", which enables
    /// input handling in Update.
    /// </summary>
    private void startGame(){

		dd("GameManager.startGame()");

		
		dd("===================== PLAYING");
		
		dd("===================== Showing Banner Ad");
		
		// start game loop
		hud.instance.setLoadingMessage(string.Empty);	
		hud.instance.startIntro();
		state="playing";
		
	}

	/// <summary>
	/// Resets the retry counter, then fills in game mode, intent and room name, using fixed values
	/// in test mode and values chosen by multi otherwise.
	/// </summary>
	private void initPhoton(){
		dd("GameManager.initPhoton..");
		
		connectTrys = 0;
		

	if(testing){
		dd("GameManager...TESTMODE..");
			if(multi){
				aa.instance.gameMode="MultiPlayer";
				aa.instance.photonIntent="create room";
				aa.instance.photonRoomName="room xxx";

			}else{
				aa.instance.gameMode="SinglePlayer";
				aa.instance.photonIntent="create room";
				aa.instance.photonRoomName="offlineroom";
			}
			
		}else{
		// set game mode
		if(multi){
                aa.instance.gameMode = "MultiPlayer";
                aa.instance.photonIntent = "create room";
                aa.instance.photonRoomName = "room xxx2";

            }
		else{
            aa.instance.gameMode = "SinglePlayer";
            aa.instance.photonIntent = "create room";
            aa.instance.photonRoomName = "offlineroom";
        }
		
		 multi = aa.instance.gameMode=="MultiPlayer";
		}
		
		
		dd("============ intent:");
		dd("aa.instance.gameVersion=" + aa.instance.gameVersion);
		dd("aa.instance.gameMode=" + aa.instance.gameMode);
		dd("aa.instance.photonIntent=" + aa.instance.photonIntent);
		dd("aa.instance.photonRoomName=" + aa.instance.photonRoomName);
		dd("============ ");

		// Multiplayer keeps the screen awake and connects with retries. Single player restores the
		// configured sleep timeout, leaves any room it is in and creates an unnamed room in PUN
		// offline mode, whose room callbacks then continue through OnJoinedRoom as online play
		// does.
		if(aa.instance.gameMode=="MultiPlayer"){

			Screen.sleepTimeout=SleepTimeout.NeverSleep;
			StartCoroutine("connectToPhoton");
		}
		else{

			Screen.sleepTimeout=aa.instance.dSetSleepTimeout;
			
		
			
			if(PhotonNetwork.connected && PhotonNetwork.inRoom){
				PhotonNetwork.LeaveRoom();
			}
			
			PhotonNetwork.offlineMode=true;
			PhotonNetwork.CreateRoom("");
		}
		
		
		
	}

	private void checknetwork(){
		dd("xxxxxxxxx network check:");
		dd("connected=" + PhotonNetwork.connected);
		dd("connectedandready=" + PhotonNetwork.connectedAndReady);
		dd("offlineMode=" + PhotonNetwork.offlineMode);
		dd("connectedandready=" +PhotonNetwork.connectedAndReady);
		
		
		if(PhotonNetwork.inRoom){
			dd(" we are in room :" + PhotonNetwork.inRoom+ " room name=" + PhotonNetwork.room.name);
			
			// show number of players
			
			foreach( PhotonPlayer p in PhotonNetwork.playerList){
				dd("  -->  player " + p.name + ", ID=" + p.ID);
			}
		}
		dd("isMasterClient=" + PhotonNetwork.isMasterClient);
		dd("isMessageQueueRunning=" + PhotonNetwork.isMessageQueueRunning);
		dd("countOfPlayers=" + PhotonNetwork.countOfPlayers);
		dd("countOfPlayerinRooms=" + PhotonNetwork.countOfPlayersInRooms);
		
		print("xxxxxxxxxxx end network check=====");
	}
	
	/// <summary>
	/// Each round, while not connected and connectTrys is still at most maxConnectTrys, it
	/// increments the count, connects with "gameName-gameVersion" as the version string, waits 2
	/// seconds and starts a new copy. Once the count passes the limit it calls ConnectToServerFail.
	/// The loading message shows the count, e.g. "CONNECTING TO SERVER...3".
	/// </summary>
	IEnumerator connectToPhoton(){
		
		dd("GameManager.connectToPhoton..." + aa.instance.gameName + "-" + aa.instance.gameVersion);
		
		if(!PhotonNetwork.connected){
			
			if(connectTrys>maxConnectTrys){

				ConnectToServerFail();
			}else{
				connectTrys++;
				PhotonNetwork.ConnectUsingSettings(aa.instance.gameName + "-" + aa.instance.gameVersion);
				yield return new WaitForSeconds(2f);
				//	wait a couple of secs before trying again
				StartCoroutine("connectToPhoton");
			}
			
		}
		
		hud.instance.setLoadingMessage("CONNECTING TO SERVER..." + connectTrys);
		
	}
	
	void  OnCreatedRoom() {
		dd ("GameManager.OnCreatedRoom..." + PhotonNetwork.room.name);
	}

	void OnPhotonCreateRoomFailed(){
		dd("GameManager.OnPhotonCreateRoomFailed...");
	}
	
	/// <summary>
	/// The shared entry into game initialisation for both online and offline rooms.
	/// </summary>
	void OnJoinedRoom(){
		dd("GameManager.OnJoinedRoom...");
OnPhotonInitSuccess();
		
	}
	
	void OnLeftRoom(){
		dd("GameManager.OnLeftRoom...");
	}
	void OnPhotonJoinRoomFailed(){
		
		dd("GameManager.OnPhotonJoinRoomFailed...");
	}
	
	/// <summary>
	/// Only multiplayer acts here: it stops the connect retries and carries out the stored intent.
	/// </summary>
	void OnJoinedLobby(){
		dd ("GameManager.OnJoinedLobby...");
		
		if(multi){
		StopCoroutine("connectToPhoton");
		doPhotonIntent();
		}else{
			dd("GameManager.OnJoinedLobby...what to do if single player?");
		}
		
	}
	
	/// <summary>
	/// "create room" and "join room" both use JoinOrCreateRoom, and "join random" falls back
	/// through OnPhotonRandomJoinFailed; any other intent does nothing.
	/// </summary>
	private void doPhotonIntent(){
		
		dd("GameManager.doPhotonIntent...intent=" + aa.instance.photonIntent);
		
		switch(aa.instance.photonIntent){
			
		case "create room":
			joinOrCreateRoom();
			break;
		case "join room":
			joinOrCreateRoom();
			break;
		case "join random":
			PhotonNetwork.JoinRandomRoom();   	// joining random room would be done.
			break;
		}
		
	}
	
	/// <summary>
	/// An empty room name is replaced by "Game-" followed by the result of randString(4) and stored
	/// back, so later reads see the same name. The room allows at most 10 players.
	/// </summary>
	private void joinOrCreateRoom(){

		dd("GameManager.joinOrCreateRoom...");
		
		if(aa.instance.photonRoomName==string.Empty){
			aa.instance.photonRoomName = "Game-" + aa.instance.randString(4);
		}

		
		RoomOptions ro = new RoomOptions(){maxPlayers=10};
		PhotonNetwork.JoinOrCreateRoom(aa.instance.photonRoomName, ro, TypedLobby.Default);
	}
	
	void OnLeftLobby(){
		dd ("GameManager.OnLeftLobby...");
	}
	


	void OnConnectedToMaster(){

		dd("GameManager.OnConnectedToMaster...");
    }

	void OnConnectedToPhoton(){
	
		dd ("GameManager.OnConnectedToPhoton...");
		
	}
	
	/// <summary>
	/// Falls back to joinOrCreateRoom only when Photon reports zero rooms; otherwise nothing
	/// further happens here.
	/// </summary>
	void  OnPhotonRandomJoinFailed() {
		dd("GameManager.OnPhotonRandomJoinFailed");
		if (PhotonNetwork.countOfRooms == 0) {
			dd("Gamemanager: no random rooms to join, try to create one...");
			joinOrCreateRoom();
		}
	}
	
	void  OnPhotonMaxCccuReached() {
		dd("GameManager.OnPhotonMaxCccuReached");
	}
	
	void  OnConnectionFail(DisconnectCause cause) {
		dd("GameManager.OnConnectionFail...cause:" + cause);
	}
	
	void  OnFailedToConnectToPhoton(DisconnectCause cause) {
		dd("GameManager.FailedToConnectToPhoton...cause:" + cause);
	}
	
	void  OnPhotonPlayerPropertiesChanged (object[] playerAndUpdatedProps){
		dd("GameManager.OnPhotonPlayerPropertiesChanged..." + playerAndUpdatedProps);
	}
	
	void OnPhotonInstantiate (PhotonMessageInfo info){
		dd("GameManager.OnPhotonInstantiate");
	}
	
	
	/// <summary>
	/// Refreshes the master ID and records whether this client is now the master.
	/// </summary>
	void OnMasterClientSwitched (PhotonPlayer newmasterclient){
		dd("GameManager.OnMasterClientSwitched: " + newmasterclient);
		
		
		MasterManager.instance.setID();
		
		if(PhotonNetwork.isMasterClient){

			

			wasMasterClient=true;
		}else{
			
			wasMasterClient=false;
			
		}
		
	}
	
	/// <summary>
	/// Only the master answers a newcomer. In turn it sends the hello, the full inventory, the
	/// zombie info and a day/night sync, the data a non-master polls for during its own startup.
	/// </summary>
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer){
		
		dd("OnPhotonPlayerConnected=" + newPlayer.ID);
		
		if(PhotonNetwork.isMasterClient){
			
			MasterManager.instance.sayHelloFromMaster(newPlayer.ID);

			// sending inventory

			dd("MasterClient is sending inventory...");
			
			InvManager.instance.sendFullInventory(newPlayer.ID);




			// send vehicles info
			
			dd("MasterClient is sending vehicle info...");

            


            dd("MasterClient is sending zombie info...");
			
			ZombieManager.instance.sendZombieInfo(newPlayer.ID);


			// send day night info
			
			dd("MasterClient is sending day night info...");

            	

			DayNightMan.instance.syncDayNight();
			
		}
		
	}
	
	/// <summary>
	/// The master adjusts the shared inventory for the departed player's ID.
	/// </summary>
	void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer){
		dd("OnPhotonPlayerDisconnected=" + oldPlayer.ID);
		
		if(PhotonNetwork.isMasterClient){
			
			InvManager.instance.reviseInventoryAfterPlayerLeft(oldPlayer.ID);


		}
	}
	
	/// <summary>
	/// Setting "loading mainmenu" first lets OnDisconnectedFromPhoton recognise this path and load
	/// the menu scene.
	/// </summary>
	private void loadMainMenu(){
		
		dd("GameManager.LoadMainMenu");

		state="loading mainmenu";
		
		StopCoroutine("connectToPhoton");
		
		
		OnAdComplete_mainmenuLoadLevel();

	}
	
	/// <summary>
	/// When connected, it disconnects and polls until the connection drops; otherwise it loads the
	/// menu scene at once.
	/// </summary>
	public void OnAdComplete_mainmenuLoadLevel(){
		
		dd("GameManager. OnAdComplete_mainmenuLoadLevel");
		
		showingAd=false;
		
		
		if(PhotonNetwork.connected){
			
			PhotonNetwork.Disconnect();
			StartCoroutine("disconnectFromPhoton");
			
		}else{
			loadLevelFinal();			
		}

	}
	
	/// <summary>
	/// Polls every 0.01 seconds. The counter is checked after incrementing, so the twenty-first
	/// connected round passes 20 and proceeds anyway; either way photonDisconnected resets the
	/// counter and loads the menu.
	/// </summary>
	IEnumerator disconnectFromPhoton(){
		
		dd ("disconnectFromPhoton..." + disconnectTrys);
		
		if(!PhotonNetwork.connected){
			disconnectTrys=0;
			photonDisconnected();
		}else{
			disconnectTrys++;
			if(disconnectTrys>20){
				photonDisconnected();
			}else{
				yield return new WaitForSeconds(.01f);
				StartCoroutine("disconnectFromPhoton");
			}
			
			
		}
		
	}
	
	private void photonDisconnected(){
		
		dd ("photonDisconnected");
		
		disconnectTrys=0;
		StopCoroutine("disconnectFromPhoton");
		
		loadLevelFinal();
		
	}
	
	/// <summary>
	/// Routes by state. A menu load continues to the scene load, a deliberate master kill becomes
	/// "master bumped", exit quits the app, and a drop while playing records "disconnect" as the
	/// pause reason.
	/// </summary>
	void OnDisconnectedFromPhoton(){
		
		dd ("GameManager.OnDisconnectedFromPhoton()...");
		
		MasterManager.instance.exit();
		
		if(state=="loading mainmenu"){
			
			// we are loading the main menu settings, let's go to main menu settings now...
			StopCoroutine("disconnectFromPhoton");
			loadLevelFinal();
			
		}
		
		else if(state=="killing master client"){
			dd ("OnDisconnectedFromPhoton()...killed master client?");
			killingMasterClient=false;
			state="master bumped";
		}
		else if(state=="exit"){
			
			showAdAndExit();
			
		}else{
			dd ("!!!!! OnDisconnectedFromPhoton().. state=" + state);
			if(state!="disconnected" && state!="start" && state!="pause"){
				dd ("disconnected, state not disconnected,start or pause?");
			}
			
			if(state=="playing"){
				pauseReason="disconnect";
			}else{
				dd ("disconnected, state =" + state);
			}
			
		}
		
	}
	
	/// <summary>
	/// Loads the scene by name through Application.LoadLevel, so "testmenu" must be in the build's
	/// scene list.
	/// </summary>
	private void loadLevelFinal(){
		
		dd ("============ End Game, go back to main menu");
		
		Application.LoadLevel("testmenu");
	}

	/// <summary>
	/// Pausing is handed to FocusMan by calling its OnApplicationPause(true) after storing a
	/// reason.
	/// </summary>
	private void pressEscape(){

		dd ("user pressed ESCAPE");
		
		escapePressed=true;
		
		FocusMan.instance.pauseReason="press escape";
		
		FocusMan.instance.OnApplicationPause(true);
	}

/// <summary>
/// state "exit" makes Update return early. When connected, quitting happens only once
/// OnDisconnectedFromPhoton sees "exit" and calls showAdAndExit.
/// </summary>
private void exitGame(){
			
		state="exit";
		
		StopCoroutine("connectToPhoton");
		
		if(PhotonNetwork.connected){
			PhotonNetwork.Disconnect();
		}else{
			showAdAndExit();
		}
	}
	
	/// <summary>
	/// showingAd is set and then cleared straight away by the completion handler, which quits.
	/// </summary>
	private void showAdAndExit(){

		showingAd=true;
		
		OnAdComplete_gamemanagerExit();
	}
	
	public void OnAdComplete_gamemanagerExit(){
		
		dd("GameManager.OnAdComplete_gameManagerExit");
		
		showingAd=false;
		quit();
	}
	
	/// <summary>
	/// Application.Quit has no effect inside the editor.
	/// </summary>
	private void quit(){
		
		dd("");
		Application.Quit();
	}
	
	/// <summary>
	/// Restores normal time and returns to the saved state, mapping a saved "paused" to "main
	/// menu".
	/// </summary>
	private void continueFromPause(){
		
		dd ("continueAfterPause(), lastState=" + laststate);
		
		paused=false;
		Time.timeScale=1f;


 
		if(laststate == "paused"){
			state="main menu";
		}else{
			state=laststate;
		}
	}
	
	
	/// <summary>
	/// The flag makes repeated calls do nothing. state is set before Disconnect so
	/// OnDisconnectedFromPhoton takes the "killing master client" branch.
	/// </summary>
	private void killMasterClient(){
		
		if(!killingMasterClient){
			killingMasterClient=true;
			
			StopCoroutine("masterOutOfFocus");
			state = "killing master client";
			PhotonNetwork.Disconnect();
		}
		
		
	}
	
	
	/// <summary>
	/// Saves the current state in laststate so cancelMasterFocusAlert can restore it, then starts
	/// the one-second countdown from zero.
	/// </summary>
	private void masterFocusAlert (){
		dd("GameManager. masterFocusAlert");
		
		if(!masterLostFocus){
			
			dd("GameManager.masterFocusAlert aaaaaa");
			
			masterLostFocus=true;
			laststate=state;
			state = "master lost focus";
			
			masterLostFocusCount=0;
			StartCoroutine("masterOutOfFocus");
		}else{
			
			dd("GameManager.masterFocusAlert already running...");
			
		}
	}
	
	private void cancelMasterFocusAlert(){
		
		if(masterLostFocus){
			
			masterLostFocus=false;
			state=laststate;
			StopCoroutine("masterOutOfFocus");
			dd("Cancelled masterOutOfFocusAlert, set state=" + state);
			
		}
	}
	
	
	/// <summary>
	/// Waits before counting, so the count after n rounds is n; once it passes
	/// maxMasterLostFocusCount the client disconnects itself.
	/// </summary>
	IEnumerator masterOutOfFocus(){
		dd("Coroutine masterOutOfFocus..." + masterLostFocusCount);
		
		yield return new WaitForSeconds(1f);
		
		masterLostFocusCount++;
		
		if(masterLostFocusCount>maxMasterLostFocusCount){
			killMasterClient();
		}else{

			StartCoroutine("masterOutOfFocus");			
		}
	}

	
	private void pressMenu(){
		dd("FFFFFFFFF PRESS MENU KEY?");
		
		FocusMan.instance.pauseReason="press menu";
		FocusMan.instance.OnApplicationPause(true);
		
	}
	
	/// <summary>
	/// Press-and-release tap: a press on a "hud"-layer object lights it and remembers it in
	/// tapPendingGO, and the action fires only if the release raycast hits that same object. It is
	/// called only in the inventory, shop and pause states.
	/// </summary>
	private void getButtonClickSingle(){
		
		if(aa.instance.platform=="android"){
			if (Input.touchCount > 0){
				Touch[] myTouches = Input.touches;
				
				float fingerSize=0;
				
				foreach(Touch touch in myTouches ){
					
					// tapPendingGO is cleared on every new touch, so a second finger going down
					// replaces the first finger's pending button.
					if(touch.phase == TouchPhase.Began){
						loliteButtons();
						tapPendingGO=null;
						tapGO=checktap2(touch.position);
						if(tapGO && LayerMask.LayerToName(tapGO.layer)=="hud"){
							dd("android tapped button=" + tapGO);
							hilite(tapGO);
							tapPendingGO=tapGO;
						}
					}
					
					// In the inventory state the Android path sends closeInventoryBtn and other
					// buttons to InvManager itself, while other states go through tapbutton;
					// FireBtn is ignored on this path.
					if(touch.phase == TouchPhase.Ended){
						
						
						loliteButtons();
						tapGO=checktap2(touch.position);
						if(tapGO && LayerMask.LayerToName(tapGO.layer)=="hud" && tapPendingGO==tapGO){
							
							if(tapGO.tag=="hudcheckbox"){
								
								checkbox(tapGO);
								
							}
							
							if(tapGO.tag=="hudradiobutton"){

								radiobutton(tapGO);
								
							}
							

							if(tapGO.name!="FireBtn"){
								
								if(state=="inventory"){
					
									if(tapGO.name=="closeInventoryBtn"){
										
										hud.instance.backgroundBlur("off");
										
										InvManager.instance.sendBodyItems();
										
										setgameState("playing");
										
									}else{
										InvManager.instance.processBtn(tapGO);
									}
								}else{
									
									tapbutton(tapGO);
								}
							}
						}
						tapPendingGO=null;
					}
					
				}
			}
		}else{
			
			
			// WEB
			
			
			if( Input.GetMouseButtonDown(0)) {
				
				
				//is the hit on a hud button
				
				tapGO=checktap2(Input.mousePosition);
				
				
				if(tapGO ){

					
					if(LayerMask.LayerToName(tapGO.layer)=="hud"){
						hilite(tapGO);
						
						tapPendingGO=tapGO;
					}else{
						tapPendingGO=null;
					}
					
				}
				
				
				// is the hit on an item in inventory
				
				if(state=="playing"){

					checkTapInventory(Input.mousePosition);

				}
				
			}
			
			// On mouse release the web path sends every matched button, checkbox and radio button
			// included, through tapbutton as well.
			if( Input.GetMouseButtonUp(0)) {
				
				
				loliteButtons();
				
				tapGO=checktap2(Input.mousePosition);
				
				if(tapGO && LayerMask.LayerToName(tapGO.layer)=="hud" && tapPendingGO==tapGO  ){
					
					dd("mouse TAP =" + tapGO.name);
					
					if(tapGO.tag=="hudcheckbox"){
						
						checkbox(tapGO);
						
					}
					
					if(tapGO.tag=="hudradiobutton"){

						radiobutton(tapGO);
						
					}

					tapbutton(tapGO);
					
				}
				tapPendingGO=null;
			}
		}
	}



	/// <summary>
	/// The checkbox component on the tapped object handles its own toggle.
	/// </summary>
	private void checkbox(GameObject theCheckbox){
		theCheckbox.GetComponent<hudCheckbox>().click();
	}
	
	/// <summary>
	/// The radio group component sits on the parent, and the tapped child is passed so the group
	/// can pick it.
	/// </summary>
	private void radiobutton(GameObject theRadiobutton){
		dd ("menu...click radio button...");
		theRadiobutton.transform.parent.GetComponent<hudRadiobutton>().click(theRadiobutton);
	}
	
	private void loliteButtonTween(GameObject btn){
		
		LeanTween.color(btn, loliteButtonColor, 2f);
		
	}
	
	
	
	
	/// <summary>
	/// A button is "lit" by showing its renderer; Untagged objects are never lit.
	/// </summary>
	private void hilite(GameObject btn){
		if(btn.tag!="Untagged"){
			btn.GetComponent<Renderer>().enabled=true;
		}
	}

	private void lolite(GameObject btn){

		btn.GetComponent<Renderer>().enabled = false;
		

	}
	
	/// <summary>
	/// Buttons and checkboxes need a MeshRenderer, while radio buttons need any Renderer; a missing
	/// one throws here.
	/// </summary>
	private void loliteButtons(){
		
		foreach( GameObject g in hudButtons){
			g.GetComponent<MeshRenderer>().enabled=false;
		}		
		
		foreach( GameObject g in hudCheckboxes){
			g.GetComponent<MeshRenderer>().enabled=false;
		}
		
		foreach( GameObject g in hudRadioButtons){
			g.GetComponent<Renderer>().enabled=false;
		}
		
	}
	


	
	/// <summary>
	/// Unlike getButtonClickSingle, this fires on the press itself and accepts any collider the HUD
	/// camera ray hits, with no layer check.
	/// </summary>
	private bool tappedButton(Vector2 pos){
		tapGO=checktap2(pos);
		if(tapGO){
			hilite(tapGO);
			tapbutton(tapGO);
			return true;
		}else{
			return false;
		}
		
	}

	private string checktap(Vector2 touchPosition){


			touchRay = cameraHud.ScreenPointToRay(touchPosition);

			if(Physics.Raycast(touchRay, out hit  )){
				
				return hit.collider.name;
			}
			
		return string.Empty;
	}
		
	/// <summary>
	/// Raycast without a distance or layer mask, so it returns the nearest collider of any layer
	/// along the HUD camera ray, or null when nothing is hit.
	/// </summary>
	private GameObject checktap2(Vector2 touchPosition){
		
		touchRay = cameraHud.ScreenPointToRay(touchPosition);
		
		if(Physics.Raycast(touchRay, out hit  )){
			
			return hit.collider.gameObject;
		}
		
		return null;
	}
	
	
	/// <summary>
	/// Casts from the main camera, which switchCamera keeps pointing at the active view, and
	/// reaches at most 20 units.
	/// </summary>
	private void checkTapInventory(Vector2 touchPosition){
		  
		touchRay = cameraMain.ScreenPointToRay(touchPosition);
		dd("checktapinventory...cameramin=" + cameraMain);

		// 1 << 8 is 256, so only layer 8 is hit. The name check below then requires that layer to
		// be named "inventory" before an item is taken.
		int mask = 1 << 8;
		
		if(Physics.Raycast(touchRay, out hit,20f, mask  )){
			
			GameObject g = hit.collider.gameObject;
			dd ("raycast hit " + g.name);
			
			// has to be an inventory item
			if(LayerMask.LayerToName(g.layer)=="inventory"){
				
				dd ("tapped inventory " + g.name);
				
				InvManager.instance.takeInventory(g.name);
				
			}
			
		}
	}
	
	/// <summary>
	/// state is set before the HUD changes. "dead" and any value not listed only change the state
	/// string.
	/// </summary>
	public void setgameState(string thestate ){
		
		state= thestate;
		
		dd("setting state=" + state);
		
		switch(state){

			case "playing":
				hud.instance.backgroundBlur("off");
				hud.instance.showHudScreen("playing");
				break;

		   	case "inventory":
				hud.instance.backgroundBlur("on");
				hud.instance.showHudScreen("inventory");
				break;

		   	case "shop":
				hud.instance.backgroundBlur("on");
				hud.instance.showHudScreen("shop");
				break;

		   	case "pause":
				hud.instance.backgroundBlur("on");
				hud.instance.showHudScreen("pause");
				break;

			case "scope":
				hud.instance.showHudScreen("scope");
				break;


			case "dead":
				break;

		} // end switch
		
	}
	
	
	/// <summary>
	/// The inventory and shop blocks run first and may switch the state, and then the general
	/// switch handles the same button name against the new state. closeInventoryBtn, for example,
	/// is handled both in the inventory block and in its own case.
	/// </summary>
	private void tapbutton(GameObject thebuttonGO){
		
		string buttonname= thebuttonGO.name;
		
		rightvert = leftvert = righthorz = lefthorz = 0;
		
		if(state=="inventory"){
			
			dd("gamestate=INVENTORY tap button name=" + buttonname);
			

            if(buttonname=="closeInventoryBtn"){
				
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1, 1, false,null);
				hud.instance.backgroundBlur("off");
				setgameState("playing");
			}
			
			else if(buttonname=="rotateBtn"){
				hud.instance.rotatePlayer();
			}else{
				InvManager.instance.processBtn(thebuttonGO);
			}
		}
		
		if(state=="shop"){
			
			dd("gamestate=SHOP tap button name=" + buttonname);
			
			if(buttonname=="closeShopBtn"){
				
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1, 1, false,null);
				hud.instance.backgroundBlur("off");
				setgameState("playing");
			}else{
				ShopMan.instance.processBtn(thebuttonGO);
			}

		}

		// FireBtn is the only button that does not play the click sound here.
		if(buttonname != "FireBtn"){
			SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1, 1, false,null);
		}
		
		// Menu-opening buttons hide both joysticks first, so they do not stay on screen behind the
		// menu.
		switch(buttonname){
			
		case "InventoryBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("inventory");
			break;
			
		case "ShopBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("shop");
			break;
		case "MenuBtn":
			
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("pause");
			
			break;
		case "PauseBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("pause");
			
			break;
		
		case "resumeGameBtn":
			
			setgameState("playing");
			
			break;
			
		case "exitGameBtn":
			
			InvManager.instance.savePlayerItems();
			exitGame();
			break;
			
			
		case "mainMenuBtn":
			
			InvManager.instance.savePlayerItems();
			loadMainMenu();
			break;
			
		case "closeShopBtn":
			break;
			
			
		case "btnHead":
			break;
			
		case "closeInventoryBtn":
			
			setgameState("playing");
			
			break;	
			
		case "FireBtn":
			lmove.clickAttackButton();
			clickAttackButton();
			
			break;
			
		case "JumpBtn":
			lmove.clickJumpButton();
			startJump=true;
			break;
			
		case "FirstPersonBtn":
			switchCamera("firstperson");
			
			break;

		case "ThirdPersonBtn":
			switchCamera("thirdperson");
			
			break;
			
		case "ScopeBtn":
			
			showScope(!hudScope.activeInHierarchy);
			break;
			
		case "VehicleBtn":
						getInOutCar();
			
			break;
			
		} // switch
		
		loliteButtons();
		
	}
	
	/// <summary>
	/// A name-driven version of tapbutton with no sound or state-specific blocks. It closes the
	/// inventory with "InventoryCloseBtn" rather than closeInventoryBtn.
	/// </summary>
	public void tapUIbutton(string thebutton){
		
		rightvert = leftvert = righthorz = lefthorz = 0;
		
		switch(thebutton){
			
		case "InventoryBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("inventory");
			break;
			
		case "MenuBtn":
			
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("pause");
			
			break;
			
		case "ShopBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("shop");
			break;
			
		case "PauseBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("pause");
			
			break;
			
		case "resumeGameBtn":
			
			setgameState("playing");
			
			break;
			
		case "exitGameBtn":
			
			InvManager.instance.savePlayerItems();
			exitGame();
			break;
			
			
		case "mainMenuBtn":
			
			InvManager.instance.savePlayerItems();
			loadMainMenu();
			break;
			
			
		case "closeShopBtn":
			break;
			
			
		case "btnHead":
			break;
			
		case "InventoryCloseBtn":
			
			setgameState("playing");
			
			break;	
			
		case "FireBtn":
			lmove.clickAttackButton();
			clickAttackButton();
			
			break;
			
		case "JumpBtn":
			lmove.clickJumpButton();
			startJump=true;
			break;
			
		// Toggles the car camera between views while seated, and otherwise toggles the on-foot
		// camera based on camMode.
		case "CamBtn":
			
			if(incar){
				if(camModeCar=="thirdperson"){
					carCamSwitch("firstperson");
				}else{
					carCamSwitch("thirdperson");
				}
			}else{
				if(camMode=="thirdperson"){
					switchCamera("firstperson");
				}else{
					switchCamera("thirdperson");
				}
			}
			
			break;		
			
		case "ScopeBtn":
			showScope(!hudScope.activeInHierarchy);
			break;
			
		case "VehicleBtn":
			getInOutCar();
			break;
			
		} // switch
		

	}
	
	
	
	/// <summary>
	/// The body is empty, so every dd call throughout the class discards its message.
	/// </summary>
	private void dd(string msg){
		
	}
	
	
	









	
	
	
	/// <summary>
	/// Stops the self-restarting polling coroutines so none of them runs during shutdown.
	/// </summary>
	public void  OnApplicationQuit (){
		StopAllCoroutines();
	}
	
	
	
	
	
	
	private void getInventoryItem(GameObject item){
		dd("Got item =" + item.name);
		
		
	}
	
	
	/// <summary>
	/// Deactivates all five camera objects and retags them "camera", then activates one and tags it
	/// MainCamera. This keeps Camera.main and cameraMain on the active view, which the gun ray and
	/// inventory taps use. An unknown name leaves every camera off.
	/// </summary>
	private void switchCamera(string thecam){
		
		camMode=thecam;
		
		cameraThirdPerson.SetActive(false);
		cameraFirstPerson.SetActive(false);
		cameraScope.SetActive(false);
		cameraCar.SetActive(false);
		cameraDie.SetActive(false);
		
		cameraThirdPerson.tag="camera";
		cameraFirstPerson.tag="camera";
		cameraScope.tag="camera";
		cameraCar.tag="camera";
		cameraDie.tag="camera";
		
		hud.instance.refreshReticle();
		
		// hud.refreshReticle runs after camMode is updated but before the new camera is active.
		switch(thecam){
			
			
		case "firstperson":
			cameraFirstPerson.SetActive(true);	
			cameraMain=cameraFirstPerson.GetComponent<Camera>();
			cameraMain.tag="MainCamera";
			break;
			
			
		case "thirdperson":
			cameraThirdPerson.SetActive(true);
			cameraMain=cameraThirdPerson.GetComponent<Camera>();
			cameraMain.tag="MainCamera";
			break;
			
		case "scope":
			cameraScope.SetActive(true);
			cameraMain=cameraScope.GetComponent<Camera>();
			cameraMain.tag="MainCamera";
			hud.instance.showHudScreen("scope");
			break;
			
		case "car":
			cameraCar.SetActive(true);
			cameraMain=cameraCar.GetComponent<Camera>();
			cameraMain.tag="MainCamera";
			hud.instance.showHudScreen("car");
			
			break;
			
		case "die":
			cameraDie.SetActive(true);
			cameraMain=cameraDie.GetComponent<Camera>();
			cameraMain.tag="MainCamera";
			hud.instance.showHudScreen("die");
			break;			
			
		} // end swtich

	}	
	
	
	/// <summary>
	/// Only the exact platform string "android" uses touch input; every other platform reads mouse
	/// and keyboard.
	/// </summary>
	private void getInputs(){
		


		if(aa.instance.platform=="android"){
			getInputAndroid();
		}else{
			getInputWeb();
		}
		
		
		
		
	}
	

	
	/// <summary>
	/// The screen splits into a left joystick and a right joystick at Screen.width/2, which is
	/// integer division: at width 1081 the split is 540, so a touch at x 540 belongs to the right
	/// side.
	/// </summary>
	private void getInputAndroid(){

		bool otherFingerMoved=false;
		
		foreach(Touch t in Input.touches){
			
			if(t.phase == TouchPhase.Began){
				
				didTapButton=tappedButton(t.position);
				

				if(!didTapButton){
					
					checkTapInventory(t.position);
				}
				

				
				
			}
			
			// Every new touch places that side's outline and pad under the finger and records the
			// finger ID, even when the same touch was also taken as a button tap above.
			if(t.phase == TouchPhase.Began){

				// finger on left side
				if (t.position.x < Screen.width/2) {
					
					showSteeringLeft();
					
					leftFingerId=t.fingerId;
					outlinePosLeft = cameraHud.ScreenToWorldPoint(t.position);
					outlinePosLeft.z= steerLeftOutline.transform.position.z;
					steerLeftOutline.transform.position=outlinePosLeft;
					outlinePosLeft.z= steerLeftPad.transform.position.z;
					steerLeftPad.transform.position=outlinePosLeft;
					
				}

				
				
				if (t.position.x >= Screen.width/2) {
					
					rightFingerId=t.fingerId;
					showSteeringRight();
					
					outlinePosRight = cameraHud.ScreenToWorldPoint(t.position);
					outlinePosRight.z= steerRightOutline.transform.position.z;
					steerRightOutline.transform.position=outlinePosRight;
					outlinePosRight.z= steerRightPad.transform.position.z;
					steerRightPad.transform.position=outlinePosRight;

					
					
				}
				
			}


			// if dragging on the left side
			if (t.phase == TouchPhase.Moved || t.phase==TouchPhase.Stationary) {
				
				// Only the finger recorded for a side may drive it; another finger moving on that
				// side sets otherFingerMoved.
				if (t.position.x < Screen.width/2) {
					
					// check pointer is dragging on left side too
					if(leftFingerId==t.fingerId){
						
						Vector3 touchPosition= cameraHud.ScreenToWorldPoint(t.position);
						touchPosition.z=steerLeftPad.transform.position.z;
						
						// Worked example with touchpadTravel 1.5: a finger 0.75 above the outline
						// gives leftvert 0.5; a finger 3 away is clamped to 1.5 and gives 1.0. The
						// pad itself glides toward the target at 10 units per second.
						Vector3 dir =  touchPosition - outlinePosLeft;
		
						Vector3 dest = outlinePosLeft +  Vector3.ClampMagnitude( dir  ,touchpadTravel);
		
						leftvert = (dest.y - steerLeftOutline.transform.position.y)/touchpadTravel;
						lefthorz = (dest.x - steerLeftOutline.transform.position.x)/touchpadTravel;
		
						steerLeftPad.transform.position = 
							Vector3.MoveTowards(steerLeftPad.transform.position, dest,  10f*Time.deltaTime);
						
					}else{
						// Once set, this stays true for the rest of the loop, so this touch and
						// every later touch in the same frame hide both joysticks.
						otherFingerMoved=true;
					}
					
				}
				
				if (t.position.x >= Screen.width/2) {
					
					
					if(rightFingerId == t.fingerId){
						
						Vector3 touchPosition= cameraHud.ScreenToWorldPoint(t.position);
						touchPosition.z=steerRightPad.transform.position.z;
						
						Vector3 dir =  touchPosition - outlinePosRight;
					
					
					Vector3 dest = outlinePosRight +  Vector3.ClampMagnitude( dir  ,touchpadTravel);
					
					rightvert = (dest.y - steerRightOutline.transform.position.y)/touchpadTravel;
					righthorz = (dest.x - steerRightOutline.transform.position.x)/touchpadTravel;
						
					steerRightPad.transform.position = 
						Vector3.MoveTowards(steerRightPad.transform.position, dest,  10f*Time.deltaTime);
					
					}else{
						otherFingerMoved=true;
					}
					
				}
				
			}
			
			
			
			// if net touches released
			if (t.phase == TouchPhase.Ended || t.phase==TouchPhase.Canceled || otherFingerMoved	) {


				// Ending any single touch eases both pads back toward their outlines and hides
				// both sides, not just the side whose finger lifted.
				steerLeftPad.transform.position = 
					Vector3.MoveTowards(steerLeftPad.transform.position, outlinePosLeft,  2f*Time.deltaTime);
				hideSteeringLeft();

				steerRightPad.transform.position = 
					Vector3.MoveTowards(steerRightPad.transform.position, outlinePosRight,  2f*Time.deltaTime);

				hideSteeringRight();
			}
		} // end foreach


		// didTapButton is a field set only on a new press, so its value from the last press
		// carries into later frames.
		if(didTapButton){
			
			hideSteeringLeft();
			hideSteeringRight();
			
		}
		
		
	}

	int rightFingerId;
	int leftFingerId;
	/// <summary>
	/// Finger IDs and the tap flag are kept as fields because they must persist across frames while
	/// a finger drags.
	/// </summary>
	bool didTapButton;
	
	
	/// <summary>
	/// Keyboard axes are read first, and a held mouse button then overwrites the axes for whichever
	/// half of the screen the cursor is on.
	/// </summary>
	private void getInputWeb(){


		// KEYBOARD

		
		lefthorz = Input.GetAxis("Horizontal");
		// The axis names "TurnLeftRight" and "LookUpDown" must be defined in the project's Input
		// settings, or GetAxis throws.
		leftvert = Input.GetAxis("Vertical");
		righthorz = Input.GetAxis("TurnLeftRight");
		rightvert = Input.GetAxis("LookUpDown");
		
		
		// MOUSE
		if(Input.GetMouseButtonDown(0)){
			didTapButton=tappedButton(Input.mousePosition);
			
			if(!didTapButton){
				checkTapInventory(Input.mousePosition);
			}
			
		}
		
		// A press places the joystick for the half under the cursor, whether or not the press also
		// hit a button.
		if(Input.GetMouseButtonDown(0)){

			if (Input.mousePosition.x < Screen.width/2) {

				showSteeringLeft();

				outlinePosLeft = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				outlinePosLeft.z= steerLeftOutline.transform.position.z;
				steerLeftOutline.transform.position=outlinePosLeft;
				outlinePosLeft.z= steerLeftPad.transform.position.z;
				steerLeftPad.transform.position=outlinePosLeft;
			}
			if (Input.mousePosition.x >= Screen.width/2) {
				
				showSteeringRight();
				
				outlinePosRight = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				outlinePosRight.z= steerRightOutline.transform.position.z;
				steerRightOutline.transform.position=outlinePosRight;
				outlinePosRight.z= steerRightPad.transform.position.z;
				steerRightPad.transform.position=outlinePosRight;
				
			}
		}
		
		
		// if dragging
		if(Input.GetMouseButton(0)){
			
			// The side is chosen by the cursor's current x, so dragging across the middle switches
			// to driving the other pad relative to that pad's last outline position.
			if (Input.mousePosition.x < Screen.width/2) {


				
				Vector3 touchPosition= cameraHud.ScreenToWorldPoint(Input.mousePosition);
				touchPosition.z=steerLeftPad.transform.position.z;

				Vector3 dir =  touchPosition - outlinePosLeft;

				Vector3 dest = outlinePosLeft +  Vector3.ClampMagnitude( dir  ,touchpadTravel);

				leftvert = (dest.y - steerLeftOutline.transform.position.y)/touchpadTravel;
				lefthorz = (dest.x - steerLeftOutline.transform.position.x)/touchpadTravel;


				steerLeftPad.transform.position = 
					Vector3.MoveTowards(steerLeftPad.transform.position, dest,  10f*Time.deltaTime);

				
			}
			if (Input.mousePosition.x >= Screen.width/2) {


				
				Vector3 touchPosition= cameraHud.ScreenToWorldPoint(Input.mousePosition);
				touchPosition.z=steerRightPad.transform.position.z;

				Vector3 dir =  touchPosition - outlinePosRight;

				Vector3 dest = outlinePosRight +  Vector3.ClampMagnitude( dir  ,touchpadTravel);

				rightvert = (dest.y - steerRightOutline.transform.position.y)/touchpadTravel;
				righthorz = (dest.x - steerRightOutline.transform.position.x)/touchpadTravel;


				steerRightPad.transform.position = 
					Vector3.MoveTowards(steerRightPad.transform.position, dest,  10f*Time.deltaTime);

			}
		}
		else{

			// While the button is up, both pads ease back at 2 units per second and are hidden
			// every frame.
			steerLeftPad.transform.position = 
				Vector3.MoveTowards(steerLeftPad.transform.position, outlinePosLeft,  2f*Time.deltaTime);

			steerRightPad.transform.position = 
				Vector3.MoveTowards(steerRightPad.transform.position, outlinePosRight,  2f*Time.deltaTime);

			hideSteeringLeft();
			hideSteeringRight();
		}
		
			// Also hides after a press that hit a button, since tappedButton has already acted on
			// it.
			if(didTapButton){
				
				hideSteeringLeft();
				hideSteeringRight();

			}
		
		
	}


	/// <summary>
	/// With animControls, any running fade is cancelled and alpha goes to 1 almost at once;
	/// otherwise the objects are simply activated.
	/// </summary>
	private void showSteeringLeft(){
		
		if(animControls){
			LeanTween.cancel(steerLeftOutline);
			LeanTween.cancel(steerLeftPad);
			LeanTween.alpha(steerLeftOutline, 1, .01f);
			LeanTween.alpha(steerLeftPad, 1, .01f);
			
		}else{
			steerLeftOutline.SetActive(true);
			steerLeftPad.SetActive(true);
		}
		
	}
	
	/// <summary>
	/// No new fade starts while one is still running on the object, so calling this every frame
	/// does not restart the fade.
	/// </summary>
	private void hideSteeringLeft(){
		
		if(animControls){
			
			if(!LeanTween.isTweening(steerLeftOutline)){	
				LeanTween.alpha(steerLeftOutline, 0, fadeControlTime);
			}
			if(!LeanTween.isTweening(steerLeftPad)){
				LeanTween.alpha(steerLeftPad, 0, fadeControlTime);
			}
		}else{
			steerLeftPad.SetActive(false);
			steerLeftOutline.SetActive(false);
		}
		
		
	}
	
	
	
	
	private void showSteeringRight(){
		
		
		if(animControls){
			
			LeanTween.cancel(steerRightOutline);
			LeanTween.cancel(steerRightPad);
			
			
			LeanTween.alpha(steerRightOutline, 1, .01f);
			LeanTween.alpha(steerRightPad, 1, .01f);
			
		}else{
			steerRightOutline.SetActive(true);
			steerRightPad.SetActive(true);
		}
		
		
	}
	
	private void hideSteeringRight(){
		
		if(animControls){
			
			
			
			if(!LeanTween.isTweening(steerRightOutline)){	
				LeanTween.alpha(steerRightOutline, 0, fadeControlTime);
			}
			if(!LeanTween.isTweening(steerRightPad)){
				LeanTween.alpha(steerRightPad, 0, fadeControlTime);
			}
			
		}else{
			steerRightPad.SetActive(false);
			steerRightOutline.SetActive(false);
		}
		
		
	}
	

	/// <summary>
	/// Stores the held item; the group string decides what the attack button does.
	/// </summary>
	public void setHoldItem(string itemName, string itemGroup){
		
		holdItemName=itemName;
		holdItemGroup=itemGroup;
		hud.instance.showFireBtns();
		
	}
	
	/// <summary>
	/// Only groups starting with "hand-gun" fire; any other held item makes the attack button do
	/// nothing here.
	/// </summary>
	private void clickAttackButton(){
		
		if(holdItemGroup.StartsWith("hand-gun")){
			dd("fire gun");
			fireGun();
			
		}
		
	}
	
	/// <summary>
	/// Fires one shot per accepted press: cooldown, ammo, a hand item with a firepoint, effects, a
	/// centre-screen raycast and damage, then the ammo is spent and saved.
	/// </summary>
	private void fireGun(){
		
		// save bullet in prefs
		
		if(Time.time>coolDownCount){
			
			// The cooldown is consumed before the ammo check, so an empty click also blocks the
			// next press. Example: a press at 5.00 with coolDownTime 0.1 accepts presses only
			// after 5.10.
			coolDownCount=Time.time+coolDownTime;
			
			
			if(aa.instance.ppammo<=0){
				SoundManager.instance.playSound("noammo", Vector3.zero, 1, 1, false, null);

				return;
			}
			
			leftvert=lefthorz=rightvert=righthorz=0;
			
			fireSlowDown=Time.time+.25f;
			
			dd ("current hand item=" + InvManager.instance.currentHandItem);
			
			// Tries to restore the hand item once, and returns without firing when it is still
			// missing or has no firepoint.
			if(InvManager.instance.currentHandItem == null){
				InvManager.instance.resetHandItem();
			}
			
			if(InvManager.instance.currentHandItem == null){
				dd ("XXXXXXXXXXXXXXX ERROR currentHanditem null? firepoint?");
				return;
			}
			
			if(InvManager.instance.currentHandItem.GetComponent<ItemProps>().firepoint == null){
				dd ("XXXXXXXXXXXXXXX ERROR currentHanditem firepoint?");
				return;
			}
			
			Transform firepoint = InvManager.instance.currentHandItem.GetComponent<ItemProps>().firepoint.transform;

            DamageMan.instance.gunSmokeAndSound(holdItemGroup, firepoint.position);

            lmove.recoil();
			
			// shoot ray
			
			Ray ray = cameraMain.ViewportPointToRay(new Vector3(.5f, .5f, 0));
			
			
			// The ray starts at the viewport centre of the active camera and reaches 2000 units
			// with no layer mask, so the first collider of any layer takes the hit.
			if(Physics.Raycast(ray, out hit, 2000f  )){
				
				dd ("Gun Hit collider=" + hit.collider.name + " tag=" + hit.collider.gameObject.tag +  " hit distance=" + hit.distance);


                // The damage value is 550, and the attacker is the local Photon player ID with
                // type "player".
                DamageMan.instance.hit("gun", holdItemGroup, 550, hit.collider.gameObject.transform.position, PhotonNetwork.player.ID, "player", hit.collider.gameObject, hit.point, hit.normal, 0f);

            }else{
				
				dd("bullet hit collider=null");
			}


			// Ammo is spent whether or not the ray hit anything, then saved and shown.
			aa.instance.ppammo=aa.instance.ppammo-1;
			
			aa.instance.savePlayerPrefs();
			
			hud.instance.showammo();
			
		}else{
			
			dd("Gun is cooling down "+  (coolDownCount - Time.time));
		}
		
	}
	
/// <summary>
/// Saves the reset items, sets state "dead", shows the death screen and camera, and returns to the
/// main menu after 4 seconds.
/// </summary>
public void die(string killerType, int killerID) {

		dd ("GameManger.die()");
		
		// Repeated kills while already dead are ignored, so the death sequence and the menu timer
		// run once.
		if(state=="dead"){
			return;
			
		}

        if(aa.instance.ppnoads != 1)
        {
            Debug.Log("ACA en gamemanager2");
        }
		aa.instance.resetItems();
		
		aa.instance.savePlayerPrefs();
		
		state="dead";
		
		// The checks are substring matches; zombie wins when a killer type contains both words.
		if(killerType.Contains("zombie")){
			dieReason="EATEN BY ZOMBIES.";

				
		}else if(killerType.Contains("player")){
			dieReason="KILLED BY playerID" + killerID;

		}


		hud.instance.showHudScreen("die");
		SoundManager.instance.playSound("deadMusic", Vector3.zero, 1, 1, false, null);

		switchCamera("die");



		// The death camera is placed 1.8 units above the player's position and aimed at the
		// player.
		Vector3 temploc = tr.position;
		
		temploc.y +=1.8f;
		cameraDie.transform.Rotate(0, 0, 45);
		cameraDie.transform.position=temploc;
		cameraDie.transform.LookAt(tr);

		StartCoroutine(loadMenu());
		
	}
	
	public void setCameraDieTarget(Transform targ){
		cameraDie.GetComponent<RotateAndOrbit>().activate(targ);
	}
	
	/// <summary>
	/// WaitForSeconds uses scaled time. Time is then set back to normal speed before the menu load.
	/// </summary>
	private IEnumerator loadMenu(){

		dd ("DEAD...should be playing animation...");
		
		yield return new WaitForSeconds(4);
		
		Time.timeScale = 1f;
		loadMainMenu();
	}
	
	/// <summary>
	/// Turning the scope off always returns to the first-person camera, whatever view was active
	/// before.
	/// </summary>
	private void showScope(bool showit){
		
		if(showit){
			hud.instance.showHudScreen("scope");		
			
			switchCamera("scope");
			usingScope=true;
		}else{
			switchCamera("firstperson");
			usingScope=false;
			hud.instance.showHudScreen("playing");
		}
	}
	
	
	/// <summary>
	/// Only sends a request. Seating happens when VehicleMan calls OnResultRequestSeat, and leaving
	/// happens in OnResultRequestLeaveSeat.
	/// </summary>
	public void getInOutCar(){
		dd("getinoutcar...");
		if(!incar){
			dd("not in car...");

			if(nearVehicle){
				dd("nearvehcile ..");
				

				if(pendingCarNumber == -1){
					dd("car# is -1");
					return;
				}

				dd("car# is " + pendingCarNumber);
				dd("requesting seat...");

				VehicleMan.instance.requestSeat(PhotonNetwork.player.ID, pendingCarNumber);
            
            }
			
		}else{
			dd ("request leave seat...");
            VehicleMan.instance.requestLeaveSeat(PhotonNetwork.player.ID, currentCarNumber, currentDriveState);
        }
		
	}
	
	/// <summary>
	/// Ignored while seated, so the pending number is not overwritten from inside a car.
	/// </summary>
	public void enterTriggerVehicle(GameObject thecar){
		if(!incar){
			nearVehicle=true;
			dd("car ob is " + thecar.name);
			
			pendingCarNumber=VehicleMan.instance.getCarNumber(thecar.name);
		}
		
	}
	
	/// <summary>
	/// Clearing to -1 makes getInOutCar refuse a seat request once the player leaves the trigger.
	/// </summary>
	public void exitTriggerVehicle(GameObject thecar){
		if(!incar){
			nearVehicle=false;
			pendingCarNumber=-1;
		}
	}
	
	/// <summary>
	/// seatState "full" changes nothing; any other value becomes currentDriveState, where "driving"
	/// means the driver and anything else a passenger.
	/// </summary>
	public void OnResultRequestSeat(int carNumber, string seatState){
		
		

		// The seat state is stored first because the steps below branch on it.
		if(seatState=="full"){
			dd ("car is full");
			
		}else{
			
			currentCarNumber= carNumber;
			currentDriveState= seatState;
			
			
			
			incar=true;
			

			dd ("GET IN CAR as " + currentDriveState);
			
			// player can't hit ground
			
			player.GetComponent<CharacterController>().enabled=false;
			
			// The CharacterController line above keeps the seated player from colliding with or
			// grounding against the car, and the hand trigger and held items are put away as well.
			lmove.rightHandTrigger.SetActive(false);
			
			InvManager.instance.putAwayHandItems();
			
			
			// move player
			
			player.transform.parent= VehicleMan.instance.cars[carNumber].transform;
			// currentCarNumber and currentVehicle must be set before carCamSwitch runs, since it
			// indexes carsFocusTP by the number and finds camFP under the vehicle.
			currentVehicle = VehicleMan.instance.cars[carNumber].transform;
			
			
			
			// driver seat zero
			if(currentDriveState=="driving"){
				
				player.transform.position=VehicleMan.instance.getDriverSeatPosition(carNumber);
				cameraCar.GetComponent<SmoothFollowCar> ().showInUpdate = false;

			}else{
				player.transform.position=VehicleMan.instance.getPassengerSeatPosition(carNumber);
				cameraCar.GetComponent<SmoothFollowCar> ().showInUpdate = true;

			}
			
			player.transform.localRotation=Quaternion.identity;
			
			
			// camera move
			switchCamera("car");
			
			
			// camera view
			carCamSwitch("thirdperson");
			
			
			// set driver or passenger
			lmove.carNumber=currentCarNumber;
			
			// LocalPlayerMove receives the car number and seat role before getincar, which is
			// given the same role.
			lmove.playerState=currentDriveState;

			dd ("currentdrivestate=" + currentDriveState);
			
			lmove.getincar(currentDriveState);
			
			// Only the driver enables and starts the car's user control; passengers just get the
			// car effects.
			if(currentDriveState=="driving"){
                VehicleMan.instance.cars[carNumber].GetComponent<CarUserControl>().enabled=true;
                VehicleMan.instance.cars[carNumber].GetComponent<CarUserControl>().startMove();
            }
			
			VehicleMan.instance.cars[carNumber].GetComponent<carEffects>().activate();
			
			
		}
		
		
		
	}
	
	/// <summary>
	/// Undoes seating in reverse. currentCarNumber stays valid until the last lines because every
	/// step here indexes cars by it.
	/// </summary>
	public void OnResultRequestLeaveSeat(){
		
		dd ("request leave seat confirmed");
		
		incar=false;
		
		VehicleMan.instance.cars[currentCarNumber].GetComponent<CarUserControl>().enabled=false;
		
		
		// 1) is player in driver's seat or passenger seat?
		// 2) put player outside the car
		
		currentVehicle= VehicleMan.instance.cars[currentCarNumber];
		
		// Detaching from the car first makes the exit position below a world position, not one
		// relative to the car.
		player.transform.parent=null;
		

		if(currentDriveState=="driving"){

			VehicleMan.instance.cars[currentCarNumber].GetComponent<carEffects>().deactivate();

			player.transform.position = VehicleMan.instance.getOutPositionDriver(currentCarNumber);
			

		}else{
			
			player.transform.position = VehicleMan.instance.getOutPositionPassenger(currentCarNumber);
			
		}

		// The player keeps only the car's yaw, so it stands upright beside a car that may be
		// tilted.
		player.transform.rotation=Quaternion.Euler(0, VehicleMan.instance.cars[currentCarNumber].transform.eulerAngles.y, 0);
		
		switchCamera("thirdperson");
			
		if(currentDriveState=="driving"){
			VehicleMan.instance.stopCar(currentCarNumber);
		}
		
		lmove.getoutcar();
		
		
		// can hit ground again
		player.GetComponent<CharacterController>().enabled=true;
		player.GetComponent<CapsuleCollider>().enabled=false;
		
		lmove.rightHandTrigger.SetActive(true);
		
		// Resetting to -1 and an empty role marks the player as on foot for the trigger handlers
		// and getInOutCar.
		currentCarNumber=-1;
		currentDriveState=string.Empty;
		


	}
	
	/// <summary>
	/// Handles another player entering a car on this client. The local player's own object is
	/// refused, since the local player is seated through OnResultRequestSeat.
	/// </summary>
	public void remotePlayerInCar(GameObject remoteplayer, string dstate, int carNumber){
		
		if(remoteplayer == player){
			dd ("XXXXXXXXXXXXXXX remote player is player");
		}else{
			dd ("rrrrrrrrrrr remotePlayerInCar remote player " + remoteplayer + " put in car ");
			
			remoteplayer.GetComponent<CapsuleCollider>().enabled=false;
			
			
			// If this client drives that car, its controls stay active; otherwise the car is
			// handed to remote driving and the car camera's showInUpdate is turned on.
			if(currentDriveState=="driving" && currentCarNumber == carNumber){
				// someone else entered our car, don't deactivate your controls
				dd ("passenger entered our car, do not deactivate...");
				
			}else{
				
				dd ("Our currentDriveState=" + currentDriveState + " remoteplayer " + remoteplayer + " is " + dstate + " in car " + carNumber);
				
				VehicleMan.instance.cars[carNumber].GetComponent<CarUserControl>().remoteDriver();
                cameraCar.GetComponent<SmoothFollowCar>().showInUpdate = true;

			}
			
			
			remoteplayer.transform.parent= VehicleMan.instance.cars[carNumber].transform;
			
			if(dstate=="driving"){
				remoteplayer.transform.position=VehicleMan.instance.getDriverSeatPosition(carNumber);
			}else{
				remoteplayer.transform.position=VehicleMan.instance.getPassengerSeatPosition(carNumber);
			}
			
			remoteplayer.transform.localRotation=Quaternion.identity;
			
			// remove controller
			CharacterController cc = remoteplayer.transform.GetComponent<CharacterController>();
			// The remote copy's controller is destroyed so it stops moving independently of the
			// car it is parented to.
			if(cc){Destroy(cc);}
			
		}
		
	}
	
	/// <summary>
	/// Remote counterpart of leaving a seat; the remote copy gets its capsule collider back.
	/// </summary>
	public void remotePlayerOutCar(GameObject remoteplayer, string dstate, int carNumber){
		
		if(remoteplayer==player){
			dd ("XXXXXXXXXXXXXXX ERROR remotePlayerOutCar");
		}else{

			remoteplayer.transform.parent=null;
			
			// The player is detached before this check, so an invalid car number still leaves it
			// unparented, just without an exit position.
			if(carNumber==-1){
				dd ("ERROR received car number = -1");
				return;
			}
			
			
			if(dstate=="driving"){
				remoteplayer.transform.position = VehicleMan.instance.getOutPositionDriver(carNumber);
			}else{
				remoteplayer.transform.position = VehicleMan.instance.getOutPositionPassenger(carNumber);
			}
			
			Quaternion newr = Quaternion.identity;
			newr.y= VehicleMan.instance.cars[carNumber].transform.rotation.y;
			remoteplayer.transform.rotation=newr;
			
			// Re-enables the capsule collider that remotePlayerInCar switched off.
			remoteplayer.GetComponent<CapsuleCollider>().enabled=true;
		}

	}
	
	/// <summary>
	/// When currentRemoteCount is 0, it bumps the count, waits one frame and runs again; on that
	/// second run it snaps currentRemotePlayer to its parent's origin.
	/// </summary>
	IEnumerator adjustseat(){
		
		if(currentRemoteCount==0){
			currentRemoteCount++;
			yield return new WaitForSeconds(0.0f);
			StartCoroutine("adjustseat");
		}
		else{
			adjustSeatPos();
		}
	}
	
	/// <summary>
	/// Zeroing local position and rotation seats the remote player exactly at its parent's origin.
	/// </summary>
	private void adjustSeatPos(){
		
		currentRemotePlayer.transform.localPosition=Vector3.zero;
		currentRemotePlayer.transform.localRotation=Quaternion.identity;
		
	}


	
	private void moveplayer(){
		
	}
	
	
	
	
	
	private IEnumerator pauseSec(){
		yield return new WaitForSeconds(1f);
		yield return 0;
	}	



	/// <summary>
	/// Reached after the connect retries run out, and goes straight to the menu scene without
	/// disconnecting.
	/// </summary>
	private void ConnectToServerFail(){
		
		print("Unable to connect to photon...");
		
		Application.LoadLevel( "testmenu" );
	}
	
	/// <summary>
	/// Stores the view in camModeCar for the CamBtn toggle, then either follows the car from
	/// outside or sits at the vehicle's camFP child.
	/// </summary>
	private void carCamSwitch(string themode){
		

		
		camModeCar=themode;
		
		switch(themode){
			
			
			
			//	3rd person
			
		case "thirdperson":
			
			// Unparented so SmoothFollowCar moves it freely toward the current car's third-person
			// focus.
			cameraCar.transform.parent=null;
			
			cameraCar.GetComponent<SmoothFollowCar>().enabled=true;
			
			
			
			cameraCar.GetComponent<SmoothFollowCar>().target 			= VehicleMan.instance.carsFocusTP[ currentCarNumber].transform;
			
			break;
			
			// first person
			
		case "firstperson":
			
			// Follow is disabled and the camera parented to camFP with zero local offsets, so it
			// turns with the car.
			cameraCar.GetComponent<SmoothFollowCar>().enabled=false;
			
			cameraCar.transform.rotation= Quaternion.identity;

			cameraCar.transform.parent=currentVehicle.Find("camFP").transform;
			cameraCar.transform.localPosition=Vector3.zero;
			cameraCar.transform.localRotation = Quaternion.identity;
	
			break;
			
		} // end switch
		
		
	}
	
}
