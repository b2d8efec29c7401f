/*
 * Runs one game session in a Unity scene. It waits for an external boot flag, connects through
 * Photon either online or in offline mode, and waits for the host's data. It then spawns and wires
 * up the local player and handles per-frame HUD input, cameras, shooting, vehicles, death and
 * leaving the game. Control moves through self-restarting coroutines and Photon callbacks: bootUp
 * → waitForBoot → bootUpComplete → startpoint → initPhoton, then OnJoinedRoom →
 * OnPhotonInitSuccess → initNewGame → OnGotInventory → initPlayer → startGame. The string field
 * state decides what LateUpdate does each frame and which branch OnDisconnectedFromPhoton takes.
 * Most screens change state through setgameState.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {
		
	private static GameManager	s_Instance = null; 
	/// <summary>
	/// Lazy accessor. It first searches the scene for an existing GameManager. If none is found, it
	/// creates a GameObject named "GameManager" and adds the component. The result is cached in
	/// s_Instance, so later calls skip the search. Unity's overloaded == treats a destroyed
	/// component as null, so a destroyed instance causes a fresh search on the next access.
	/// </summary>
	public static GameManager instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType (typeof(GameManager)) as GameManager;		
			}
			
			if (s_Instance == null) {
				GameObject go = new GameObject ("GameManager");
				s_Instance = go.AddComponent (typeof(GameManager)) as GameManager;
				Debug.Log ("Could not locate an GameManager object.  AManager was Generated Automaticly.");
			}	
			return s_Instance;
		}
	}	
	
	/// <summary>
	/// Number of polling rounds waitForInventory has run. Each round waits one second, so
	/// waitforinvMax is roughly a timeout in seconds: with waitforinvMax = 10, the 11th round finds
	/// 11 &gt; 10 and gives up through noStart.
	/// </summary>
	private int waitforinv=0;
	public int waitforinvMax;
	
	public bool testing = false;
	public GameObject playerPrefab;
	public GameObject testingObjects;
	public GameObject playerCarCollider;
	public GameObject remoteCollider;
	public GameObject reticle;

	public GameObject testz;
	public GameObject seafloor;
	public GameObject waterLQ;
	public GameObject waterHQ;
	public GameObject mist;
	public GUIText gmsg;
	public GUIText gmsg2;
	public float waterLevel = 0;
	private float lostFocusTime;
	public string dieReason = "EATEN BY ZOMBIES.";
	public bool haveVehicles = false;
	private bool showingbanner = false;
	public GameObject turd;
	
	private string carFocusMode = "third"; //first, second, third
	/// <summary>
	/// Index into VehicleMan's car arrays for the car the local player sits in, or -1 when on foot.
	/// It is set by OnResultRequestSeat and reset by OnResultRequestLeaveSeat. carCamSwitch and the
	/// leave-seat code index arrays with it, so it must be valid while incar is true.
	/// </summary>
	public int currentCarNumber=-1;
	public string currentDriveState=string.Empty;
	/// <summary>
	/// Car index of the vehicle trigger the player is standing in, or -1 when there is none.
	/// getInOutCar will not request a seat while it is -1.
	/// </summary>
	public int pendingCarNumber=-1;
	public Transform	currentVehicle;
	
	public GameObject 	currentRemotePlayer;
	public int currentRemoteCount = 0;
	
	public bool IABpurchasing=false;
	public string currentRemoteSeat=string.Empty;
	
	public bool startJump = true;
	
	/// <summary>
	/// Rounds counted by waitForHelloFromMaster. With maxContactHostTrys = 19, the 20th round finds
	/// 20 &gt; 19 and calls noStart, roughly 19 seconds after polling began.
	/// </summary>
	private int contactHostTrys;
	/// <summary>
	/// Limit for connectToPhoton. initPhoton resets connectTrys to 0, and each call increments it
	/// before connecting. So with 19, calls 1–20 each try a connection half a second apart, and the
	/// 21st call (connectTrys = 20 &gt; 19) calls ConnectToServerFail, about 10 seconds in.
	/// </summary>
	private int maxConnectTrys=19;
	private int maxContactHostTrys=19;
	
	
	public bool onDrivableSurface = true;
	public GameObject firePointGO;
	public GameObject rightHandTrigger;
	public float forwardSpeed=10000.0f;
	public float rotateSpeed = 100.0f;
	public bool multi=false;
	
	private SmoothFollowCS smoothFollowCS;
	private SmoothFollowCSNew smoothFollowCSNew;
	private LocalPlayerMove lmove;
	private playerCollisions pCollisions;
	public LayerMask firstPersonCameraCullMask;
	public GameObject firepoint;

	public ParticleSystem PSgunshotSmoke;
	public string camMode="";
	public string camModeCar="thirdperson";
	private Vector3 camPos = new Vector3(0f, 1.2f, 0f);
	public bool usingScope=false;
	public bool incar=false;
	private bool nearVehicle=false;
	private bool downonleft=false;
	private bool downonright=false;
	private bool downonbutton=false;
	private float fireSlowDown=0;
	public GameObject spawnBox1;
	private Transform camfocus;
	private int xxx=0;
	private float timeStarted = 0;

	public bool showZombies = true;
	public GameObject SoundManagerListener;
	private int disconnectTrys=0;
	
	private bool showingAd = false;
	private bool showingPurchase = false;
	private bool showingGoogle = false;

	private Vector2 scrollPosition = Vector2.zero;
	private bool paused = false;
	private string pauseReason=string.Empty;

	/// <summary>
	/// Master focus watchdog. masterLostFocus stops masterFocusAlert from starting a second
	/// counter. masterLostFocusCount is advanced once per second by masterOutOfFocus. When the
	/// count exceeds maxMasterLostFocusCount (11 &gt; 10 with the default), killMasterClient
	/// disconnects. killingMasterClient stops a second Disconnect call.
	/// </summary>
	private bool pendingMasterLostFocus = false;
	public bool masterLostFocus = false;
	private int masterLostFocusCount = 0;
	public int maxMasterLostFocusCount = 10;
	private bool killingMasterClient = false;
	public bool wasMasterClient=false;
	public bool connectedWithMaster = false;
	
	public bool escapePressed=false;
	public bool haveInventory=false;
	public bool haveZombies=false;
	public bool haveCreatedPlayer=false;
	public bool haveBackPackInventory=false;
	public float showaddelay = 20;
	/// <summary>
	/// Absolute Time.time deadline for the banner ad. bootUpComplete sets it to Time.time + 10, and
	/// LateUpdate compares against it while showingbanner is false.
	/// </summary>
	private float showaddelaycount=20;
	
	public bool freezeTimeOnMenus = false;
	private string platform=string.Empty;

	public LayerMask inventoryLayer;
	public LayerMask scopeAimAtLayers;
	
	public bool showingScope=false;
	
	public GameObject camFog;

	public bool animControls = false;
	public float leftvert=0;
	public float lefthorz=0;
	public float rightvert=0;
	public float righthorz=0;
	private float rpadupdown;
	private float rpadleftright;

	/// <summary>
	/// Only rightFingerId is read. It pins the right pad to the finger that started on the right
	/// half, so a second right-half finger does not drag it; getInputAndroid resets it to -1 on
	/// release. The left pad has no such check, so any left-half touch moves it.
	/// </summary>
	private int leftFingerId, rightFingerId;
	private int lastLeftFingerId;
	private int lastRightFingerId;
	
	private bool didTapButton=false;
	private bool restartingMission=false;
	public bool modalScreens=false;
	
	public GameObject steerLeftOutline;
	public GameObject steerLeftPad;
	public GameObject steerRightOutline;
	public GameObject steerRightPad;
	/// <summary>
	/// World positions where a mouse press anchored the left and right pads in getInputWeb. Pad
	/// offsets are measured from them, and on release the pads drift back toward them.
	/// </summary>
	private Vector3 outlinePosLeft;
	private Vector3 outlinePosRight;
	/// <summary>
	/// Half the screen width in pixels, taken once in Start. Touches with x below it drive the left
	/// pad, others the right. Screen.width / 2 is integer division before the float assignment: a
	/// 1281-pixel screen gives 640.
	/// </summary>
	private float screenw;
	
	public Camera cameraHud;
	public Camera cameraMain;
	public GameObject playerCameraFirstPerson;
	public GameObject playerCameraThirdPerson;
	public GameObject cameraThirdPerson;
	public GameObject cameraFirstPerson;
	public GameObject cameraScope;
	public GameObject cameraCar;
	public GameObject cameraDie;
	public Camera cameraFog;
	public Camera cameraRadar;
	private bool radar=false;
	private GameObject[] radarObs;
	public GameObject radarObject;
	public float timeRadar;
	private float timeRadarCount=0;
	
	public GameObject scope;
	public GameObject hudFrame;	
	public GameObject hudscreenPause;
	public GameObject hudscreenDisconnected;
	public GameObject hudscreenOptions;
	public GameObject hudscreenSettings;
	public GameObject hudscreenInventory;
	public GameObject hudscreenDead;
	public GameObject	hudscreenPlayers;
	public GameObject hudFireLeft;
	public GameObject hudFireRight;
	public GameObject hudControls;
	public GameObject hudScope;
	public GameObject scopeAimer;
	public GameObject hudNonScopeButtons;
	public TextMesh scopeText;
	private GameObject scopeTarget;
	public GameObject hudGui;	
	
	public GameObject hudsubzone;	
	
		public Color loliteButtonColor;

	public GameObject player;
	private bool tweeningscope=false;
	public GameObject blackFader;
	
	public GameObject snow;
	
	public float camclip;
	
	public float fadeControlTime = 1;

	public float radarHeight = 1500;
	
	private Rigidbody rb;
	/// <summary>
	/// Transform of the local player, set in initPlayer and null before that. tapbutton's
	/// mainMenuBtn case and hideWater test it before use. switchCamera("car"), fireGun and die use
	/// it directly, so they need initPlayer to have run.
	/// </summary>
	private Transform tr;
	private CharacterController playercc;
	private Vector3 moveDirection = Vector3.zero;
	private int scopeZoom=1;
	
	private Vector3 vtemp;
	
	/// <summary>
	/// Shared raycast result. checktap, checktap2, checkTapInventory and fireGun all overwrite it,
	/// so it only holds the latest cast.
	/// </summary>
	private RaycastHit hit;
	private float tapposx;
	
	private Ray touchRay;
	private RaycastHit touchHit;
	private Vector2 touchPosition;
	private bool tap;

	private string tapButtonName;
	/// <summary>
	/// Press/release matching for HUD buttons. tapPendingGO remembers the HUD object hit on press,
	/// and a release counts as a click only when its ray hits that same object.
	/// </summary>
	private GameObject tapGO;
	private GameObject tapPendingGO;
	/// <summary>
	/// Filled once in Awake by tag. Objects tagged later are not in these arrays, so loliteButtons
	/// will not hide them.
	/// </summary>
	private GameObject[] hudButtons;
	private GameObject[] hudCheckboxes;
	private GameObject[] hudRadioButtons;

	public float coolDownTime = 0.1f;
	/// <summary>
	/// Absolute Time.time before which fireGun refuses to fire. With coolDownTime = 0.1, a shot at
	/// 5.00 s blocks further shots until after 5.10 s, about ten shots per second at most.
	/// </summary>
	public float coolDownCount = 0;
	public float coolDownRight = 0;
	public float torpedoCoolDown = 1f;
	public float torpedoForce = 5000f;
	private float scopeRaycastFrequency = 1;

	public string holdItemName = string.Empty;
	public string holdItemGroup = string.Empty;
	/// <summary>
	/// gameState chooses the branch in startpoint. state is the live mode string that LateUpdate,
	/// setgameState, tapbutton and OnDisconnectedFromPhoton switch on. laststate holds the value to
	/// go back to after the master focus alert or a pause.
	/// </summary>
	private string gameState = "boot";
	private string guiState = "none";
	public string state = "boot";
	private string laststate = string.Empty;
	private Transform subFirePointLeft;
	private Transform subFirePointRight;

	
	private float buttonHeight = 90;
	
	private float timeStartDelayCount =0;
	public float timeStartDelay = 1;
	private string prevState=string.Empty;
	public int missionNumber = 1;
	
	public int testPlayer = -1;

	public int timesPlayed=0;

	public float timeConnect;
	private float timeConnectCount = 0;
	private int connectTrys = 0;
	
	public float deadTime;
	private float deadTimeCount=0;
	
	public float checkPhotonTime = 1;

	public float delayActivateRemote=3;
	private float delayActivateRemoteCount;
	
	private Vector3 touchstartleft = Vector3.zero;
	private Vector3 touchstartright = Vector3.zero;
	/// <summary>
	/// Largest world distance a steering pad may move from its anchor. Axis values are divided by
	/// it, so they stay within -1..1.
	/// </summary>
	public float touchpadTravel = 1.5f;
	/// <summary>
	/// Z coordinate forced on touch-placed pads, so they sit at a fixed depth in front of the HUD
	/// camera whatever ScreenToWorldPoint returns.
	/// </summary>
	public float touchzpos = -2f;
	
	void Awake() {
		
		dd("GameManager AWAKE==============================");
		
		// These arrays must be filled before the loliteButtons call at the end of Awake, and
		// before every later click handler, since loliteButtons iterates them.
		// FindGameObjectsWithTag returns an empty array, not null, when nothing matches.
		hudButtons = GameObject.FindGameObjectsWithTag("hudbtn");
		hudCheckboxes = GameObject.FindGameObjectsWithTag("hudcheckbox");
		hudRadioButtons = GameObject.FindGameObjectsWithTag("hudradiobutton");
		
		hud.instance.showLoadingScreen();
		
		cameraHud.gameObject.active = true;
		
		loliteButtons();
	}

	void Start () {
		dd ("GameManager.Start()");
		
		// Work out the screen split first, because the hide calls and all touch routing depend on
		// the same layout.
		screenw = Screen.width / 2;
		hideSteeringLeft ();
		hideSteeringRight ();
		
		// All gameplay cameras start inactive. initPlayer later calls switchCamera("thirdperson"),
		// which activates exactly one of them.
		cameraThirdPerson.active = false;
		cameraFirstPerson.active = false;
		cameraScope.active = false;
		cameraCar.active = false;
		cameraDie.active = false;
		
		// vSyncCount 2 renders on every second vertical blank, for example 30 frames per second on
		// a 60 Hz display.
		QualitySettings.vSyncCount = 2;
		
		hud.instance.setLoadingMessage ("Booting up...");
		bootUp ();	
	}


	
	private void bootUp() {
		dd ("mainmenu.bootUp...");
		
		// state "boot" is not handled in LateUpdate's switch, so nothing per-frame happens until
		// startGame sets "playing".
		state = "boot";
		StartCoroutine ("waitForBoot");
	}
	
	/// <summary>
	/// Polls aa.instance.bootsequence, yielding WaitForSeconds(0) so each check lands on a later
	/// frame. Every round is a new coroutine started by name. There is no round limit, so the game
	/// stays on the loading screen until the value becomes 1.
	/// </summary>
	private IEnumerator waitForBoot() {
		dd ("GameManager.waitforBoot...");
		if (aa.instance.bootsequence == 1) {
			bootUpComplete ();
		} else {
			yield return new WaitForSeconds (0f);
			StartCoroutine ("waitForBoot");
		}
	}

	/// <summary>
	/// Runs once booting is done. It stamps timeStarted, sets the banner deadline ten seconds ahead
	/// and sets gameState "start", which makes startpoint go on to initPhoton.
	/// </summary>
	private void bootUpComplete() {
		
		dd ("GameManager.bootUpComplete...");
		
		hud.instance.setLoadingMessage ("Loading interface...");
				
		aa.instance.gameLevel = "main";
		platform = aa.instance.platform;
		showaddelaycount = Time.time + 10;
		timeStarted = Time.time;
		gameState = "start";
		state = "start";
		
		initGeneralSettings ();
		startpoint();
	}
	
	
    void LateUpdate()
    {
        // These three states skip even the Escape and Menu keys. The value "pause" that
        // setgameState uses is a different string and reaches the switch below.
        if	(	state=="loading level"	||	state=="exit"	||	state=="paused" )	{	return;	}
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            pressEscape();
            UnityEngine.Debug.Log("pressEscape: ");
        }
        if (Input.GetKeyUp(KeyCode.Menu))
        {
            pressMenu();
            UnityEngine.Debug.Log("pressMenu: ");
        }

        // Each frame writes a debug line into gmsg: role (Master or Player), game mode, player
        // name and room name. For example: "Master|MultiPlayer|name|Game-xxxx".
        string an = String.Empty;
        if (PhotonNetwork.isMasterClient) { an = an + "Master|"; } 
		else { an = an + "Player|"; }
        an = an + photonVars.instance.gameMode + "|" + aa.instance.ppplayerName + "|" + photonVars.instance.photonRoomName;
        showgmsg(an);
		// Only "playing" falls through to the banner and movement input. Menu-like states only
		// poll HUD clicks. "dead" and every other value, such as "init", "start" or "master lost
		// focus", do nothing further this frame.
		switch (state) {
		case "playing":
			break;
		case "inventory":
			getButtonClickSingle();
			return;
		case "shop":
			getButtonClickSingle();
			return;
		case "chat":
			getButtonClickSingle();
			return;
		case "talk":
			getButtonClickSingle();
			return;
		case "pause":
			getButtonClickSingle();
			return;
		case "dead":
			return;
		default:
			return;
		}
		// Shows the banner at most once per session. showingbanner is set even when ads are turned
		// off (ppnoads == 1), so the deadline check never repeats.
		if (!showingbanner) {
			if (Time.time > showaddelaycount) {
				showingbanner = true;
				if (aa.instance.ppnoads != 1) {
					AdManager.instance.showBannerAd();
				}
			}

		}
		// Axes are cleared before reading input. On touch devices getInputAndroid only writes them
		// while a finger is moving or held, so without this a released pad would keep steering.
		leftvert = lefthorz = rightvert = righthorz = 0;
		getInputs ();
	}
	
		private void OnGUI()
		{
		// Draws a blank 1×1 button whose rect starts at the bottom-right screen corner, so it lies
		// outside the visible area.
		GUI.Button (new Rect (Screen.width, Screen.height, 1, 1), "");
	}
	
	
	private void startpoint() {
		dd ("GameManager startpoint...gameState=" + gameState);
		
		// "start", "reconnecting", "disconnected" and "restarting single" all connect through
		// initPhoton. "replaying" and any unlisted value stop the startup chain here.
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
	
	/// <summary>
	/// Reached from OnJoinedRoom, or directly from initPhoton when offline mode is already in a
	/// room. The master client starts the game at once. Other clients must first be greeted:
	/// waitForHelloFromMaster polls until OnConnectedWithMaster sets connectedWithMaster, and that
	/// method then calls initNewGame.
	/// </summary>
	public void OnPhotonInitSuccess() {
		dd("GameManager.OnPhotonInitSuccess()");
			checknetwork();
		
		wasMasterClient = PhotonNetwork.isMasterClient;
		connectedWithMaster = false;
		if (PhotonNetwork.isMasterClient) {
			connectedWithMaster= true;
			initNewGame ();
		} else {
			StartCoroutine("waitForHelloFromMaster");
		}
	}
	
	
	/// <summary>
	/// The counter increases before the test, so the first check already counts as try 1. If
	/// connectedWithMaster is already true, the coroutine ends without restarting and
	/// OnConnectedWithMaster drives the next step. StopAllCoroutines before noStart also halts any
	/// other polling loop.
	/// </summary>
	IEnumerator waitForHelloFromMaster() {
        dd("GameManager.waitForHelloFromMaster...");
		
		contactHostTrys++;
		hud.instance.setLoadingMessage("Trying to contact host player..."+contactHostTrys);
		if (contactHostTrys > maxContactHostTrys) {
			StopAllCoroutines();
			noStart();
		} else if (!connectedWithMaster) {
			yield return new WaitForSeconds(1f);
			StartCoroutine ("waitForHelloFromMaster");
			
		}
	}
	
	/// <summary>
	/// Entry point for the master's greeting on non-master clients. Stopping the poll here keeps it
	/// from timing out into noStart after the game has started.
	/// </summary>
	public void OnConnectedWithMaster() {
		dd("GameManager.OnConnectedWithMaster...");
		connectedWithMaster = true;
		StopCoroutine("waitForHelloFromMaster");
		initNewGame();
	}
	
	/// <summary>
	/// The order matters. initGame applies quality settings and parks state at "init".
	/// initNetworkObjects registers with MasterManager and, on the master, spawns cars.
	/// initInventory then leads through OnGotInventory to initPlayer and startGame.
	/// </summary>
	private void initNewGame() {
		
		dd ("GameManager.initNewGame..........................");
				
		hud.instance.setLoadingMessage ("Loading inventory...");
		
		initGame ();
		initNetworkObjects ();
		initInventory ();
		
		
	}
	
	private void initGeneralSettings() {
		dd ("GameManager.initGeneralSettings()");
	}
	
	private void initNetworkObjects() {
		dd ("GameManager.initNetworkObjects()");
		// MasterManager.startUp runs only in MultiPlayer, but setID runs in both modes.
		if (photonVars.instance.gameMode == "MultiPlayer") {
			MasterManager.instance.startUp ();
		}
		MasterManager.instance.setID ();
		// Only the master creates cars and picks the time of day. For clients that join later, the
		// master's OnPhotonPlayerConnected sends car positions and syncs the day-night state.
		if (PhotonNetwork.isMasterClient) {

			VehicleMan.instance.spawnCars();
			DayNightMan.instance.setRandomTime();
		}
	}
	
	private void initInventory() {
		dd ("GameManager.initInventory()");

		// The master builds the world inventory itself and continues at once. Other clients wait
		// for the public haveInventory flag to be set from outside this class.
		if (PhotonNetwork.isMasterClient) {

			InvManager.instance.spawnInventory();
			haveInventory = true;
			OnGotInventory();
		} else {

			StartCoroutine ("waitForInventory");

		}
	}
	
	/// <summary>
	/// One round per second. It gives up through noStart once waitforinv exceeds waitforinvMax.
	/// When haveInventory turns true it calls OnGotInventory, which stops this coroutine by name so
	/// no further round is scheduled.
	/// </summary>
	private IEnumerator waitForInventory() {
		dd ("GameManager.waitforinventory...");
		waitforinv++;
		hud.instance.setLoadingMessage ("waiting for inventory..."+waitforinv);
		if (waitforinv > waitforinvMax) {
			StopAllCoroutines();
			noStart();
		} else if (haveInventory) {

			OnGotInventory ();
		} else {

			yield return new WaitForSeconds (1);
			StartCoroutine ("waitForInventory");
		}
		
	}
	
	/// <summary>
	/// Public so the inventory sync can call it directly. Stopping waitForInventory first keeps the
	/// poll from calling it a second time. After initPlayer, the master seeds zombies, and
	/// startGame switches state to "playing".
	/// </summary>
	public void OnGotInventory() {
		dd("==================== ONGOTINVENTORY");
		StopCoroutine ("waitForInventory");
		initPlayer ();
		if (PhotonNetwork.isMasterClient) {

			ZombieManager.instance.initZombiesMaster ();

		}
		startGame();

	}
	
	/// <summary>
	/// The master marks zombies as present and seeds them. Other clients poll waitForZombies until
	/// haveZombies becomes true.
	/// </summary>
	private void createZombies() {
		dd ("GameManager.createZombies..");
		if (PhotonNetwork.isMasterClient) {
			haveZombies = true;
			ZombieManager.instance.initZombiesMaster ();
		} else {
			StartCoroutine("waitForZombies");
		}
	}
	
	/// <summary>
	/// Rechecks haveZombies once per second with no round limit, then hands off to OnGotZombies.
	/// </summary>
	private IEnumerator waitForZombies() {
		dd ("GameManager.waitForZombies...");
		hud.instance.setLoadingMessage ("getting zombies...");
		if (haveZombies) {
			OnGotZombies ();
		} else {
			yield return new WaitForSeconds (1);
			StartCoroutine ("waitForZombies");
		}
	}
	
	/// <summary>
	/// Marks zombies as received. It only logs if inventory has not arrived yet and does not change
	/// the flow.
	/// </summary>
	public void OnGotZombies() {
		dd("==================== ONGOTZOMBIES");
		haveZombies = true;
		if (!haveInventory) {
			dd("XXXXXXXXXXXX ERROR have zombie but not inventory");
		}
	}
	

	
	/// <summary>
	/// Rechecks haveVehicles every 0.1 seconds with no round limit. OnGotVehicles stops it by name.
	/// </summary>
	private IEnumerator waitForVehicles() {
		dd ("GameManager.waitForVehicles...");
		hud.instance.setLoadingMessage ("getting vehicles...");
		if (haveVehicles) {
			OnGotVehicles ();
		} else {
			yield return new WaitForSeconds (0.1f);
			StartCoroutine ("waitForVehicles");
		}
	}
	
	public void OnGotVehicles() {
		dd ("GameManager.OnGotVehicles..");
		haveVehicles = true;
		StopCoroutine ("waitForVehicles");
		if (!haveVehicles) {
			dd("XXXXXXXXXXXX ERROR not have vehicles");
		}
	}

	private void initGame() {
		dd ("GameManager.initGame()");
		
		// Quality 1 gives no terrain detail, Fastest quality and low water. Quality 2 gives detail
		// density 0.4, Fast and low water. Quality 3 gives 0.7, Simple and high water. Any other
		// value leaves terrain, quality level and water objects as they were.
		// Terrain.activeTerrain must exist in the scene for these branches.
		if (aa.instance.ppgraphicsQuality == 1) {
			Terrain.activeTerrain.detailObjectDensity = 0f;
			QualitySettings.currentLevel=QualityLevel.Fastest;
			waterLQ.active= true;
			waterHQ.active= false;
		} else if (aa.instance.ppgraphicsQuality == 2) {
			Terrain.activeTerrain.detailObjectDensity = 0.4f;
			QualitySettings.currentLevel=QualityLevel.Fast;
			waterLQ.active= true;
			waterHQ.active= false;
		} else if (aa.instance.ppgraphicsQuality == 3) {
			Terrain.activeTerrain.detailObjectDensity = 0.7f;
			QualitySettings.currentLevel=QualityLevel.Simple;
			waterLQ.active= false;
			waterHQ.active= true;
		}
		
		loliteButtons();
		showingAd = false;
		showingPurchase = false;
		killingMasterClient = false;
		masterLostFocus = false;
		paused = false;
		// "init" is not a case in LateUpdate's switch, so no input or banner runs until startGame
		// sets "playing".
		state="init";
		dd ("============= GameManager.initGame =============");
	}
	
	private void initPlayer ()
	{
		dd ("GameManager.initPlayer()");
		// In testing the scene's existing Player object is taken as the local player. Otherwise a
		// networked Player prefab is created at the origin. Its final position is set near the end
		// of this method.
		if (testing) {
			dd("=========== testing ");
			player = GameObject.FindGameObjectWithTag("Player");
			player.name = "playerID1";
		} else {
			// CharacterControllers are removed from every object already tagged Player before the
			// local player is instantiated, so the new player's own controller is kept.
			GameObject[] playerTargets = GameObject.FindGameObjectsWithTag("Player");
			foreach (GameObject playerTarget in playerTargets) {
				CharacterController pcc = playerTarget.transform.GetComponent<CharacterController>();
				if(pcc)
				{Destroy(pcc);}
			}
			
			player = PhotonNetwork.Instantiate("Player", new Vector3(0f, 0f, 0f),
			                                   Quaternion.identity, 0);
			player.name = "playerID"+PhotonNetwork.player.ID;
		}
		tr = player.transform;
		playercc = tr.GetComponent<CharacterController> ();
		
		dd ("player=" + player);
		
		GameObject weaponBone = null;
		GameObject camGO = null;

		List <GameObject> playerClothItems = new List<GameObject> ();
		Transform[] childrenTrs = tr.GetComponentsInChildren<Transform> ();
		
		GameObject camFocusPivot=null;
		Transform zombieTarget=null;
		
		// A single pass over the player and all its descendants, since GetComponentsInChildren
		// includes the root. Exact names pick out bones and helper objects. Name prefixes tag
		// clothing as "clothes", and head and face parts also move to the playerhead layer. Every
		// object tagged "clothes", including any tagged in the prefab, is collected for
		// initPlayerBodyInventory. A child that is missing leaves its local null, or keeps the
		// field's inspector value.
		foreach (Transform c in childrenTrs) {
			if (c.gameObject.name == "weapon") {
				weaponBone = c.gameObject;
				dd("weapon="+weaponBone);
			}
			if (c.gameObject.name == "CamFocus") {
				camFocusPivot = c.gameObject;
			}
			if (c.gameObject.name == "playerCarCollider") {
				playerCarCollider = c.gameObject;
			}
			if (c.gameObject.name == "remoteCollider") {
				remoteCollider = c.gameObject;
			}
			if (c.gameObject.name == "rightHandTrigger") {
				rightHandTrigger = c.gameObject;
			}
			if (c.gameObject.name == "BodyHead") {
				c.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			
			if (c.gameObject.name == "zombieTarget") {
				zombieTarget = c.gameObject.transform;
			}
			
			if (c.gameObject.name == "CAMERA") {
				camGO = c.gameObject;
			}
			
			
			if (c.gameObject.name.StartsWith ("head")) {
				c.gameObject.tag = "clothes"; 
				c.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			if (c.gameObject.name.StartsWith ("face")) {
				c.gameObject.tag = "clothes"; 
				c.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			if (c.gameObject.name == "BodyHead") {
				c.gameObject.layer = LayerMask.NameToLayer("playerhead");
			}
			if (c.gameObject.name.StartsWith ("feet")) {
				c.gameObject.tag = "clothes"; 
			}
			if (c.gameObject.name.StartsWith ("legs")) {
				c.gameObject.tag = "clothes"; 
			}
			if (c.gameObject.name.StartsWith ("tops")) {
				c.gameObject.tag = "clothes"; 
			}
			// The turd child is made active only when ppturd is 1; otherwise it keeps its prefab
			// state. The field keeps a reference so showTD can turn it on later.
			if (c.gameObject.name.StartsWith ("turd")) {
				c.gameObject.tag = "clothes"; 
				if (aa.instance.ppturd == 1) {
					c.gameObject.SetActive(true);
				}
				turd = c.gameObject;
			}
			if (c.gameObject.tag == "clothes") {
				playerClothItems.Add (c.gameObject);
			}
			
		}
		
		//spine camera stuff
		playerCameraThirdPerson.transform.parent = player.transform;
		playerCameraFirstPerson.transform.parent = player.transform;
		playerCameraThirdPerson.transform.localPosition = new Vector3 (0, 0.87f, 0);
		playerCameraFirstPerson.transform.localPosition = new Vector3 (0, 0.7f, 0);
		print("PPTURD="+aa.instance.ppturd);
		dd("weapon="+weaponBone);
		dd("camfocus pivot="+camFocusPivot);
		//camerafocus
		if (aa.instance.ppnoclip == 0) {
			cameraThirdPerson.GetComponent<ProtectCameraFromWallClip>().enabled = false;
		} else {
			cameraThirdPerson.GetComponent<ProtectCameraFromWallClip>().enabled = true;
			cameraThirdPerson.GetComponent<ProtectCameraFromWallClip>().pivot = camFocusPivot.transform;
		}
		
		cameraThirdPerson.GetComponent<Camera>().farClipPlane = aa.instance.ppdrawdist;
		cameraFirstPerson.GetComponent<Camera>().farClipPlane = aa.instance.ppdrawdist;
		
		//set up player bounds
		player.GetComponent<playerBounds>().enabled = true;
		player.GetComponent<CharacterController>().enabled =true;
		player.GetComponent<Rigidbody> ().detectCollisions = false;
		
		//link to main player controller
		lmove = (LocalPlayerMove)tr.GetComponent (typeof(LocalPlayerMove));
		//setting spine camera holders
		lmove.spineCameraHolderFirst = playerCameraFirstPerson;
		lmove.spineCameraHolderThird = playerCameraThirdPerson;
		// Records the first-person holder's resting local position (0, 0.7, 0), set just above,
		// for LocalPlayerMove to return to after a jump.
		lmove.fpsCamJumpReturn = playerCameraFirstPerson.transform.localPosition;
		// Sensitivity 1, 2 and 3 map to turn/look speeds of 50/50, 90/80 and 170/150. Other values
		// keep the speeds set on the prefab.
		if (aa.instance.ppsens == 1) {
			lmove.turnSpeed = 50;
			lmove.lookSpeed = 50;
		} else if (aa.instance.ppsens == 2) {
			lmove.turnSpeed = 90;
			lmove.lookSpeed = 80;
		} else if (aa.instance.ppsens == 3) {
			lmove.turnSpeed = 170;
			lmove.lookSpeed = 150;
		}
		lmove.enabled = true;
		InvManager.instance.weaponBone = weaponBone;
		InvManager.instance.player = player;
		InvManager.instance.initPlayerBodyInventory (playerClothItems);
		InvManager.instance.createBackPackInventory();
		// The master already owns the item data, so only other clients request it.
		if (!PhotonNetwork.isMasterClient) {
			InvManager.instance.requestPlayerItems ();
		}
		
		// Health restores the saved value only when a saved session exists (ppgopos == 1), and
		// out-of-range values fall back to 1000. For example, saved 400 gives 400, saved 0 gives
		// 1000 and saved 1500 gives 1000. die clears ppgopos and mainMenuBtn sets it.
		if (aa.instance.ppgopos != 1) {
			PlayerManager.instance.health = 1000;
		} else {
			PlayerManager.instance.health = aa.instance.ppgophealth;
			if (aa.instance.ppgophealth<=0) {PlayerManager.instance.health = 1000;}
			if (aa.instance.ppgophealth>1000) {PlayerManager.instance.health = 1000;}
		}
		PlayerManager.instance.player = player;
		PlayerManager.instance.nickname = aa.instance.ppplayerName;
		PlayerManager.instance.initLocalPlayerProperies();
		
		// The local player's capsule collider and remote collider are disabled.
		tr.GetComponent<CapsuleCollider>().enabled=false;
		remoteCollider.SetActive(false);
		
		// The audio listener moves from the sound manager to the player, so only one listener
		// stays enabled.
		SoundManager.instance.GetComponent<AudioListener>().enabled = false;
		tr.GetComponent<AudioListener>().enabled = true;
		
		
			// The saved position is used only when ppgopos is 1, the vector is not exactly zero, y
			// lies between -3 and 250, and the mode is not SinglePlayer. For example, a saved
			// position of (10, 300, 5) fails the height test and goes to a spawn point. Spawn
			// points are raised 4 units and given a random integer yaw from -180 to 179, since
			// Random.Range with ints excludes the maximum.
			if (!testing) {
				bool toSpawnPoint = false;
				Vector3 playerStartPos = new Vector3 (aa.instance.ppgopx, aa.instance.ppgopy, aa.instance.ppgopz);
				if (aa.instance.ppgopos != 1) {
					toSpawnPoint = true;
				} else {
					if (playerStartPos == Vector3.zero) {
						toSpawnPoint = true;
					}
					if (playerStartPos.y < -3 || playerStartPos.y > 250) {
						toSpawnPoint = true;

					}
				}

				if (photonVars.instance.gameMode == "SinglePlayer") {
					toSpawnPoint = true;
				}
				
				if (toSpawnPoint) {
					Vector3 p = SpawnMan.instance.spawnPlayerPosition ();
					p.y += 4;
					tr.position = p;
					tr.Rotate (0, UnityEngine.Random.Range (-180, 180), 0);


				} else {

					tr.position = playerStartPos;
				}
			}
		switchCamera ("thirdperson");
	}

	
	/// <summary>
	/// Final startup step. Setting "playing" lets LateUpdate start reading movement and showing the
	/// banner. ResetInputAxes clears any input held during loading, and lmove.clearStart resets the
	/// movement controller.
	/// </summary>
	private void startGame ()
	{
		dd ("GameManager.startGame()");
	
		dd("===================== PLAYING");
		dd("===================== Showing Banner Ad");
		
		print ("pv=" + Singleton<pubs>.Instance.room_pv);
					
		hud.instance.setLoadingMessage ("ok");		
		hud.instance.startIntro();
		state = "playing";
							aa.instance.gaScreen("playing game "+photonVars.instance.gameMode);
		Input.ResetInputAxes();
		lmove.clearStart();
	}
	
	
	
	private void initPhoton() {
        dd("GameManager.initPhoton..");
		
		hud.instance.setLoadingMessage ("Connecting to server...");
		connectTrys = 0;
		
		// In testing, mode, intent and room are forced from the multi flag. Otherwise multi
		// follows the mode chosen before this scene, which OnJoinedLobby later reads.
		if (testing) {
			dd("GameManager...TESTMODE..");
			if (multi) {
				photonVars.instance.gameMode = "MultiPlayer";
				photonVars.instance.photonIntent = "create room";
				photonVars.instance.photonRoomName = "room xxx";
			} else {
				photonVars.instance.gameMode = "SinglePlayer";
				photonVars.instance.photonIntent = "create room";
				photonVars.instance.photonRoomName = "offlineroom";
			}
		} else {
			
			multi = (photonVars.instance.gameMode == "MultiPlayer");
		}
		
		dd ("============ photon intent:");
		dd("aa.instance.gameVersion="+aa.instance.gameVersion);
		dd ("photonVars.instance.gameMode=" + photonVars.instance.gameMode);
		dd ("photonVars.instance.photonIntent=" + photonVars.instance.photonIntent);
		dd ("photonVars.instance.photonRoomName=" + photonVars.instance.photonRoomName);
		dd ("============ ");
		
		PhotonNetwork.autoCleanUpPlayerObjects = true;
		dd ("sendrate=" + PhotonNetwork.sendRate);
		// Photon sends network updates 20 times per second from here on.
		PhotonNetwork.sendRate = 20;
		
		// Multiplayer keeps the screen awake and retries the connection in connectToPhoton, then
		// continues in OnJoinedLobby. Single player uses Photon offline mode. If a room is already
		// open it goes straight to OnPhotonInitSuccess; otherwise it creates an unnamed room and
		// continues in the room callbacks.
		if (photonVars.instance.gameMode == "MultiPlayer") {
			Screen.sleepTimeout = SleepTimeout.NeverSleep;
			StartCoroutine ("connectToPhoton");
		} else {
			PhotonNetwork.offlineMode = true;
			checknetwork();
			if (PhotonNetwork.inRoom) { 
				OnPhotonInitSuccess();
			} else {
				PhotonNetwork.CreateRoom(String.Empty);
			}
		}
	}

	/// <summary>
	/// Rechecks every half second until Photon reports connected and ready. It then stops all
	/// coroutines, this one included, and creates an unnamed room.
	/// </summary>
	private IEnumerator connectSolo() {
		checknetwork();
		if (PhotonNetwork.connectedAndReady) {
			StopAllCoroutines();
			PhotonNetwork.CreateRoom(String.Empty);
		} else {
			yield return new WaitForSeconds(.5f);
			StartCoroutine("connectSolo");
		}
	}

    /// <summary>
    /// Reports connection, lobby, room and player details through dd. room.name is read only inside
    /// the inRoom check, where a room exists.
    /// </summary>
    private void checknetwork()
    {
        dd("xxxxxxxxx network check:");
        dd("connected=" + PhotonNetwork.connected);
        dd("connectedandready=" + PhotonNetwork.connectedAndReady);
        dd("offlineMode=" + PhotonNetwork.offlineMode);
        dd("connectedandready=" + PhotonNetwork.connectedAndReady);
        if (PhotonNetwork.inRoom)
        {
            dd(" we are in room :" + PhotonNetwork.inRoom + " room name=" + PhotonNetwork.room.name);
            foreach (PhotonPlayer p in PhotonNetwork.playerList) {        	
                dd("  -->  player " + p.name + ", ID=" + p.ID); }
        }
        dd("inLobby=" + PhotonNetwork.insideLobby);
        dd("inRoom=" + PhotonNetwork.inRoom);
        dd("isMasterClient=" + PhotonNetwork.isMasterClient);
        dd("isNonMasterClientInRoom=" + PhotonNetwork.isNonMasterClientInRoom);
        dd("isMessageQueueRunning=" + PhotonNetwork.isMessageQueueRunning);
        dd("countOfPlayers=" + PhotonNetwork.countOfPlayers);
        dd("countOfPlayerinRooms=" + PhotonNetwork.countOfPlayersInRooms);
    }
	
	/// <summary>
	/// One connection attempt per call, half a second apart, until PhotonNetwork.connected is true
	/// or the retry limit sends the game back to the menu. Once connected, the method only updates
	/// the loading text and does not reschedule itself.
	/// </summary>
	private IEnumerator connectToPhoton() {
        dd("GameManager.connectToPhoton..." + photonVars.instance.gameName + "-" + photonVars.instance.gameVersion);
		
		if (!PhotonNetwork.connected) {
			if (connectTrys > maxConnectTrys) {
				ConnectToServerFail ();
			} else {
				connectTrys++;
                dd("try connect to " + aa.instance.gameName + "-" + aa.instance.gameVersion);
                PhotonNetwork.ConnectUsingSettings(photonVars.instance.gameName + "-" + photonVars.instance.gameVersion);
				yield return new WaitForSeconds (.5f);
				StartCoroutine ("connectToPhoton");
			}
		}
		hud.instance.setLoadingMessage ("CONNECTING TO SERVER..." + connectTrys);

	}
	
	private void OnCreatedRoom() {
        dd("GameManager.OnCreatedRoom..." + PhotonNetwork.room.name);
		
	}
	
	private void OnPhotonCreateRoomFailed() {
        dd("GameManager.OnPhotonCreateRoomFailed...");
	}
	
	private void OnJoinedRoom() {
        dd("GameManager.OnJoinedRoom...");
		OnPhotonInitSuccess();
	}
	
	private void OnLeftRoom() {
        dd("GameManager.OnLeftRoom...");
	}
	
	/// <summary>
	/// A failed room join ends the session: every polling coroutine is stopped and noStart returns
	/// to the main menu.
	/// </summary>
	private void OnPhotonJoinRoomFailed() {
        dd("GameManager.OnPhotonJoinRoomFailed...");
		StopAllCoroutines();
		noStart();
	}
	
	/// <summary>
	/// Multiplayer continues from the lobby. The connection retries stop here, and the intent
	/// chosen earlier picks the room.
	/// </summary>
	private void OnJoinedLobby() {
        dd("GameManager.OnJoinedLobby...");
		
		if (multi) {
		
			StopCoroutine ("connectToPhoton");
			doPhotonIntent ();
			
		} else {
			dd("GameManager.OnJoinedLobby...what to do if single player?");

		}
	}
	
	private void doPhotonIntent() {
		dd ("GameManager.doPhotonIntent...intent=" + photonVars.instance.photonIntent);
		// "solo", "new game" and "join game" all join or create a named room. "join random" asks
		// Photon for any open room. Any other intent does nothing, and the client stays in the
		// lobby.
		switch (photonVars.instance.photonIntent) {
		case "solo":
			joinOrCreateRoom();
			break;
		case "new game":
			joinOrCreateRoom ();
			break;
		case "join game":
			joinOrCreateRoom();
			break;
		case "join random":
			PhotonNetwork.JoinRandomRoom ();
			break;
		}
	}
	
	private void joinOrCreateRoom() {
		dd ("GameManager.joinOrCreateRoom...");
		// An empty room name is replaced with "Game-" followed by aa.instance.randString(4).
		if (photonVars.instance.photonRoomName==string.Empty) {
			photonVars.instance.photonRoomName="Game-"+aa.instance.randString(4);
		}
		
		string[] rp = new string[]{"mp","pp","sv","pv","ps","sd","td" };
        RoomOptions rominf = new RoomOptions();
		// room_mp must be an integer string, since Int32.Parse throws FormatException otherwise.
		// It sets the player cap and is also stored as a room property.
		rominf.maxPlayers = System.Int32.Parse(Singleton<pubs>.Instance.room_mp);
		rominf.customRoomProperties = new ExitGames.Client.Photon.Hashtable();
		rominf.customRoomProperties.Add("mp", Singleton<pubs>.Instance.room_mp);
		rominf.customRoomProperties.Add("pp", Singleton<pubs>.Instance.room_pp);
		rominf.customRoomProperties.Add("sv", Singleton<pubs>.Instance.room_sv);
		rominf.customRoomProperties.Add("pv", Singleton<pubs>.Instance.room_pv);
		rominf.customRoomProperties.Add("ps", Singleton<pubs>.Instance.room_ps);
		rominf.customRoomProperties.Add("sd", Singleton<pubs>.Instance.room_sd);
		rominf.customRoomProperties.Add("td", Singleton<pubs>.Instance.room_td);
		
		// All seven property keys are listed as lobby-visible, so they show up in the lobby room
		// list without joining.
		rominf.customRoomPropertiesForLobby = rp;
		
		PhotonNetwork.JoinOrCreateRoom(photonVars.instance.photonRoomName, rominf, TypedLobby.Default);
	}
	
	private void OnLeftLobby() {
        dd("GameManager.OnLeftLobby...");
	}
	
	private void OnConnectedToMaster() {
        dd("GameManager.OnConnectedToMaster...");
	}
	
	private void OnConnectedToPhoton() {
        dd("GameManager.OnConnectedToPhoton...");
	}
	
	private void OnPhotonRandomJoinFailed() {
        dd("GameManager.OnPhotonRandomJoinFailed");
		// A new room is created only when the server reports no rooms at all. If rooms exist but
		// the random join still failed, nothing further happens here.
		if (PhotonNetwork.countOfRooms == 0) {
			dd ("Gamemanager: no random rooms to join, try to create one...");
			joinOrCreateRoom();
		}
	}
	
	private void OnPhotonMaxCccuReached() {
        dd("GameManager.OnPhotonMaxCccuReached");
	}
	
	private void OnConnectionFail(DisconnectCause cause) {
        dd("GameManager.OnConnectionFail...cause:" + cause);
	}
	
	private void OnFailedToConnectToPhoton(DisconnectCause cause) {
        dd("GameManager.FailedToConnectToPhoton...cause:" + cause);
	}
	
	
	private void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
        dd("GameManager.OnPhotonPlayerPropertiesChanged..." + playerAndUpdatedProps);
	}

	private void OnPhotonInstantiate(PhotonMessageInfo info) {
        dd("GameManager.OnPhotonInstantiate");
	}


	/// <summary>
	/// Refreshes the MasterManager ID and wasMasterClient whenever Photon hands the master role to
	/// another player.
	/// </summary>
	private void OnMasterClientSwitched(PhotonPlayer newmasterclient) {
		dd ("GameManager.OnMasterClientSwitched: " + newmasterclient);
		MasterManager.instance.setID ();
		if (PhotonNetwork.isMasterClient) {
			wasMasterClient = true;
		} else {
			wasMasterClient = false;
		}
	}
	
	private void OnPhotonPlayerConnected(PhotonPlayer newPlayer) {
		dd("OnPhotonPlayerConnected="+newPlayer.ID);
		// Only the master answers a newcomer. It sends a hello, the full inventory, car positions,
		// zombie info and ragdoll positions, each addressed to the new player's ID, and then syncs
		// day and night.
		if (PhotonNetwork.isMasterClient) {
			MasterManager.instance.sayHelloFromMaster (newPlayer.ID);
			dd("MasterClient is sending inventory...");
			InvManager.instance.sendFullInventory(newPlayer.ID);
			dd("MasterClient is sending vehicle info...");
			VehicleMan.instance.sendCarPositions(newPlayer.ID);
			dd("MasterClient is sending zombie info...");
			ZombieManager.instance.sendZombieInfo(newPlayer.ID);
			dd("MasterClient is sending ragdoll info...");
			RDMan.instance.sendRagDollPositions(newPlayer.ID);
			dd("MasterClient is sending day night info...");
			DayNightMan.instance.syncDayNight();
		}
	}
	
	private void OnPhotonPlayerDisconnected(PhotonPlayer oldPlayer) {
		dd("OnPhotonPlayerDisconnected="+oldPlayer.ID);
		// The master revises the shared inventory for the player who left.
		if (PhotonNetwork.isMasterClient) {
			InvManager.instance.reviseInventoryAfterPlayerLeft(oldPlayer.ID);
		}
	}
	
	/// <summary>
	/// The state "loading mainmenu" matters. If Photon reports the disconnect through
	/// OnDisconnectedFromPhoton, that handler also goes on to load the menu.
	/// </summary>
	private void loadMainMenu() {
		AdManager.instance.hideBannerAd();
		state = "loading mainmenu";
		StopCoroutine ("connectToPhoton");
		OnAdComplete_mainmenuLoadLevel();
	}
	
	public void OnAdComplete_mainmenuLoadLevel() {
		showingAd = false;
		// When connected, the scene change waits for the disconnect. Otherwise the menu loads at
		// once.
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();
			StartCoroutine ("disconnectFromPhoton");
		} else {
			loadLevelFinal();
		}
	}
	
	/// <summary>
	/// Waits for the disconnect, rechecking every 0.01 seconds. After 20 extra rounds it loads the
	/// menu anyway, so a stuck disconnect cannot trap the player in the scene.
	/// </summary>
	private IEnumerator disconnectFromPhoton() {
		dd ("disconnectFromPhoton..." + disconnectTrys);
		if (!PhotonNetwork.connected) {
			disconnectTrys = 0;
			photonDisconnected();
		} else {
			disconnectTrys++;
			if (disconnectTrys > 20) {
				photonDisconnected();
			} else {
				yield return new WaitForSeconds (0.01f);
				StartCoroutine ("disconnectFromPhoton");
			}
		}
	}
	
	private void photonDisconnected() {
		dd ("photonDisconnected");
		disconnectTrys = 0;
		StopCoroutine ("disconnectFromPhoton");
		loadLevelFinal();
	}
	
	/// <summary>
	/// MasterManager.exit runs on every disconnect. What follows depends on state: menu loading
	/// finishes the scene change; a deliberate master kill becomes "master bumped"; "exit"
	/// continues quitting; and a drop during "playing" saves prefs and returns to the menu through
	/// noStart. Other states only log.
	/// </summary>
	private void OnDisconnectedFromPhoton() {
		MasterManager.instance.exit();
		if (state == "loading mainmenu") {
			StopCoroutine ("disconnectFromPhoton");
			loadLevelFinal();
		} else if (state == "killing master client") {
			dd ("OnDisconnectedFromPhoton()...killed master client?");
			killingMasterClient = false;
			state = "master bumped";
		} else if (state == "exit") {
			showAdAndExit();
		} else {
			dd ("!!!!! OnDisconnectedFromPhoton().. state=" + state);
			if (state != "disconnected" && state != "start" && state != "pause") {
				dd ("disconnected, state not disconnected,start or pause?");
			}
			if (state == "playing") {
				pauseReason = "disconnect";
				aa.instance.savePlayerPrefs();
				noStart();
			} else {
				dd ("disconnected, state =" + state);
			}
		}
	}
	
	private void loadLevelFinal() {
		dd ("============ End Game, go back to main menu");
		// Loads the menu scene by name, so a scene called "testmenu" must be in the build
		// settings.
		Application.LoadLevel("testmenu");
	}
	
	/// <summary>
	/// Escape sets escapePressed and hands pausing to FocusMan, using the same call path as an
	/// application pause, with the reason recorded first.
	/// </summary>
	private void pressEscape() {
		dd ("user pressed ESCAPE");
		escapePressed = true;
		FocusMan.instance.pauseReason = "press escape";
		FocusMan.instance.OnApplicationPause(true);
	}
	
	private void exitGame() {
		aa.instance.savePlayerPrefs();
		state = "exit";
		StopCoroutine ("connectToPhoton");
		StopAllCoroutines();
		// When connected, quitting finishes in OnDisconnectedFromPhoton's "exit" branch. That is
		// why state is set to "exit" before Disconnect.
		if (PhotonNetwork.connected) {
			PhotonNetwork.Disconnect();
		} else {
			showAdAndExit();
		}
	}
	
	private void showAdAndExit() {
		OnAdComplete_gamemanagerExit();
	}
	
	public void OnAdComplete_gamemanagerExit() {
		dd ("GameManager.OnAdComplete_gameManagerExit");
		// Without ads the application quits here. Otherwise AdMediator.showInterstitialExit takes
		// over, and quit is not called from this method.
		if (aa.instance.ppnoads == 1) {
			quit();
		} else {
			AdMediator.showInterstitialExit();
		}
	}
	
	private void quit() {
		dd ("");
		// Application.Quit has no effect inside the Unity editor.
		Application.Quit();
	}
	
	/// <summary>
	/// Restores normal time. A saved state of "paused" becomes "main menu", and any other saved
	/// state is restored as is.
	/// </summary>
	private void continueFromPause() {
		dd ("continueAfterPause(), lastState=" + laststate);
		paused = false;
		Time.timeScale = 1f;
		if (laststate == "paused") {
			state = "main menu";
		} else {
			state = laststate;
		}
	}
	
	private void killMasterClient() {
		// The flag makes repeated calls issue only one Disconnect. The "killing master client"
		// state tells OnDisconnectedFromPhoton to switch to "master bumped" instead of treating
		// the drop as an error.
		if (!killingMasterClient) {
			killingMasterClient = true;
			StopCoroutine ("masterOutOfFocus");
			state = "killing master client";
			PhotonNetwork.Disconnect();
		}
	}
	
	/// <summary>
	/// Starts the one-second watchdog once and saves the current state. Calls while the alert is
	/// running only log.
	/// </summary>
	private void masterFocusAlert() {
		dd ("GameManager. masterFocusAlert");
		if (!masterLostFocus) {
			dd ("GameManager.masterFocusAlert aaaaaa");
			masterLostFocus = true;
			laststate = state;
			state = "master lost focus";
			masterLostFocusCount = 0;
			StartCoroutine ("masterOutOfFocus");
		} else {
			dd ("GameManager.masterFocusAlert already running...");
		}
	}
	
	/// <summary>
	/// Restores the state saved by masterFocusAlert and stops the watchdog. Without a running alert
	/// it does nothing.
	/// </summary>
	private void cancelMasterFocusAlert() {
		if (masterLostFocus) {
			masterLostFocus = false;
			state = laststate;
			StopCoroutine ("masterOutOfFocus");
			dd ("Cancelled masterOutOfFocusAlert, set state=" + state);
		}
	}
	
	/// <summary>
	/// Waits first, then counts. With maxMasterLostFocusCount = 10, the 11th tick (about 11
	/// seconds) calls killMasterClient.
	/// </summary>
	private IEnumerator masterOutOfFocus() {
		dd ("Coroutine masterOutOfFocus..." + masterLostFocusCount);
		yield return new WaitForSeconds (1f);
		masterLostFocusCount++;
		if (masterLostFocusCount > maxMasterLostFocusCount) {
			killMasterClient();
		} else {
			StartCoroutine ("masterOutOfFocus");
		}
	}
	
	private void pressMenu() {
		dd ("FFFFFFFFF PRESS MENU KEY?");
		FocusMan.instance.pauseReason = "press menu";
		FocusMan.instance.OnApplicationPause(true);
	}
	
	/// <summary>
	/// Click handling for menu-like states. A click needs a press and a release on the same
	/// HUD-layer object. Checkboxes and radio buttons toggle before the name routing. On touch
	/// devices, FireBtn is ignored, and the inventory close button also sends body items before
	/// returning to "playing".
	/// </summary>
	private void getButtonClickSingle() {
		if (aa.instance.platform == "android" || aa.instance.platform == "ios") {
			if (Input.touchCount > 0) {
				foreach (Touch touch in Input.touches) {
					if (touch.phase == TouchPhase.Began) {
						loliteButtons();
						tapPendingGO = null;
						tapGO = checktap2(touch.position);
						if (tapGO && LayerMask.LayerToName(tapGO.layer) == "hud") {
							dd ("android tapped button=" + tapGO);
							hilite(tapGO);
							tapPendingGO = tapGO;
						}
					} else if (touch.phase == TouchPhase.Ended) {
						loliteButtons();
						tapGO = checktap2(touch.position);
						if (tapGO && LayerMask.LayerToName(tapGO.layer) == "hud" && tapPendingGO == tapGO) {
							if (tapGO.tag == "hudcheckbox") {
								checkbox(tapGO);
							}
							if (tapGO.tag == "hudradiobutton") {
								radiobutton(tapGO);
							}
							if (tapGO.name != "FireBtn") {
								if (state == "inventory") {
									if (tapGO.name == "closeInventoryBtn") {
										hud.instance.backgroundBlur("off");
										InvManager.instance.sendBodyItems();
										setgameState("playing");
									} else {
										InvManager.instance.processBtn(tapGO);
									}
								} else {
									tapbutton(tapGO);
								}
							}
						}
						tapPendingGO = null;
					}
				}
			}
		} else {
			if (Input.GetMouseButtonDown(0)) {
				tapGO = checktap2(Input.mousePosition);
				if (tapGO) {
					if (LayerMask.LayerToName(tapGO.layer) == "hud") {
						hilite(tapGO);
						tapPendingGO = tapGO;
					} else {
						tapPendingGO = null;
					}
				}
				if (state == "playing") {
					checkTapInventory(Input.mousePosition);
				}
			}
			if (Input.GetMouseButtonUp(0)) {
				loliteButtons();
				tapGO = checktap2(Input.mousePosition);
				if (tapGO && LayerMask.LayerToName(tapGO.layer) == "hud" && tapPendingGO == tapGO) {
					dd ("mouse TAP =" + tapGO.name);
					if (tapGO.tag == "hudcheckbox") {
						checkbox(tapGO);
					}
					if (tapGO.tag == "hudradiobutton") {
						radiobutton(tapGO);
					}
					tapbutton(tapGO);
				}
				tapPendingGO = null;
			}
		}
	}
	
	private void checkbox(GameObject theCheckbox) {
		theCheckbox.GetComponent<hudCheckbox>().click();
	}
	
	private void radiobutton(GameObject theRadiobutton) {
		dd ("menu...click radio button...");
		// The click goes to the hudRadiobutton on the button's parent, so radio buttons must be
		// children of their group object.
		theRadiobutton.transform.parent.GetComponent<hudRadiobutton>().click(theRadiobutton);
	}
	
	private void loliteButtonTween(GameObject btn) {
		// Tweens the button's color to loliteButtonColor over 2 seconds with LeanTween.
		LeanTween.color(btn, loliteButtonColor, 2f);
	}
	
	/// <summary>
	/// A highlight just enables the object's renderer, so HUD button meshes are visible only while
	/// pressed. Untagged objects are never shown.
	/// </summary>
	private void hilite(GameObject btn) {
		if (btn.tag != "Untagged") {
			btn.GetComponent<Renderer>().enabled = true;
		}
	}
	
	private void lolite(GameObject btn) {
		btn.GetComponent<Renderer>().enabled = false;
	}
	
	/// <summary>
	/// Hides every cached HUD mesh. Buttons and checkboxes need a MeshRenderer and radio buttons a
	/// Renderer; without one, GetComponent returns null and the call throws.
	/// </summary>
	private void loliteButtons() {
		foreach (GameObject btn in hudButtons) {
			btn.GetComponent<MeshRenderer>().enabled = false;
		}
		foreach (GameObject box in hudCheckboxes) {
			box.GetComponent<MeshRenderer>().enabled = false;
		}
		foreach (GameObject radio in hudRadioButtons) {
			radio.GetComponent<Renderer>().enabled = false;
		}
	}
	
	/// <summary>
	/// Any collider hit counts here, with no layer check. It is highlighted and routed through
	/// tapbutton at once, on press. Returning true tells callers to skip the inventory check for
	/// that press.
	/// </summary>
	private bool tappedButton(Vector2 pos) {
		tapGO = checktap2(pos);
		if (tapGO) {
			hilite(tapGO);
			tapbutton(tapGO);
			return true;
		}
		return false;
	}
	
	private string checktap(Vector2 touchPosition) {
		touchRay = cameraHud.ScreenPointToRay(touchPosition);
		if (Physics.Raycast(touchRay, out hit)) {
			return hit.collider.name;
		}
		return string.Empty;
	}
	
	/// <summary>
	/// Ray from the HUD camera with no distance or layer limit, so the nearest collider of any
	/// layer wins. Callers that care check for the "hud" layer themselves. Returns null on a miss.
	/// </summary>
	private GameObject checktap2(Vector2 touchPosition) {
		touchRay = cameraHud.ScreenPointToRay(touchPosition);
		if (Physics.Raycast(touchRay, out hit)) {
			return hit.collider.gameObject;
		}
		return null;
	}
	
	private void checkTapInventory(Vector2 touchPosition) {
		touchRay = cameraMain.ScreenPointToRay(touchPosition);
		dd ("checktapinventory...cameramin=" + cameraMain);
		// A layer mask of 256 is 1 << 8, so only colliders on layer index 8 within 20 units are
		// hit. The name check on "inventory" below confirms the layer, and the item is then taken
		// by its GameObject name.
		int inventoryMask = 256;
		if (Physics.Raycast(touchRay, out hit, 20f, inventoryMask)) {
			GameObject hitObject = hit.collider.gameObject;
			dd ("raycast hit " + hitObject.name);
			if (LayerMask.LayerToName(hitObject.layer) == "inventory") {
				dd ("tapped inventory " + hitObject.name);
				InvManager.instance.takeInventory(hitObject.name);
			}
		}
	}
	
	/// <summary>
	/// state changes before the screen switch. "pause" shows an interstitial only when ppnoads is
	/// exactly 0. "dead" and unknown values change only state.
	/// </summary>
	public void setgameState(string thestate) {
		state = thestate;
		dd ("setting state=" + state);
		switch (state) {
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
		case "chat":
			hud.instance.showHudScreen("chat");
			break;
		case "talk":
			hud.instance.showHudScreen("talk");
			break;
		case "pause":
			hud.instance.backgroundBlur("on");
			hud.instance.showHudScreen("pause");
			if (aa.instance.ppnoads == 0) {
				AdMediator.showInterstitial();
			}
			break;
		case "scope":
			hud.instance.showHudScreen("scope");
			break;
		case "dead":
			break;
		}
	}
	
	public void tapbutton(GameObject thebuttonGO) {
		string buttonName = thebuttonGO.name;
		// Axes are zeroed so a tap never leaves the player moving. The state-specific branch runs
		// first, and the name switch below still runs for every button in every state.
		rightvert = leftvert = righthorz = lefthorz = 0;
		if (state == "inventory") {
			dd ("gamestate=INVENTORY tap button name=" + buttonName);
			if (buttonName == "closeInventoryBtn") {
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 1f, false, null);
				hud.instance.backgroundBlur("off");
				setgameState("playing");
			} else if (buttonName == "btnRotate") {
				hud.instance.rotatePlayer();
			} else if (buttonName == "btnGotoShop") {
				setgameState("shop");
			} else {
				InvManager.instance.processBtn(thebuttonGO);
			}
		} else if (state == "shop") {
			dd ("gamestate=SHOP tap button name=" + buttonName);
			if (buttonName == "closeShopBtn") {
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 1f, false, null);
				hud.instance.backgroundBlur("off");
				setgameState("playing");
			} else {
				ShopMan.instance.processBtn(thebuttonGO);
			}
		} else if (state == "chat") {
			dd ("gamestate=chat... tap button name=" + buttonName);
			if (buttonName == "closeChatBtn") {
				SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 1f, false, null);
				ChatMan.instance.closeChat();
				setgameState("playing");
			} else {
				ChatMan.instance.processBtn(buttonName);
			}
		}
		if (buttonName != "FireGun" && buttonName != "FireMelee" && buttonName != "FirePunch") {
			SoundManager.instance.playSound("buttonClick", cameraHud.transform.position, 1f, 0.5f, false, null);
		}
		switch (buttonName) {
		case "InventoryBtn":
			hideSteeringLeft();
			hideSteeringRight();
			// Forces a full garbage collection before opening the inventory screen.
			GC.Collect();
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
		case "ChatBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("chat");
			break;
		case "TalkBtn":
			hideSteeringLeft();
			hideSteeringRight();
			setgameState("talk");
			break;
		case "resumeGameBtn":
			setgameState("playing");
			break;
		case "closePauseBtn":
			setgameState("playing");
			break;
		case "exitGameBtn":
			InvManager.instance.savePlayerItems();
			exitGame();
			break;
		case "mainMenuBtn":
			// Saves position and health so the next initPlayer takes the ppgopos == 1 path and
			// restores them, with health clamped to 1..1000.
			aa.instance.ppgopos = 1;
			aa.instance.ppgophealth = PlayerManager.instance.health;
			if (tr) {
				aa.instance.ppgopx = tr.position.x;
				aa.instance.ppgopy = tr.position.y;
				aa.instance.ppgopz = tr.position.z;
			}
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
		case "FireGun":
			// Every attack button plays the movement controller's attack. clickAttackButton then
			// shoots only when the held item's group starts with "hand-gun".
			lmove.clickAttackButton();
			clickAttackButton();
			break;
		case "FireMelee":
			lmove.clickAttackButton();
			clickAttackButton();
			break;
		case "FirePunch":
			lmove.clickAttackButton();
			clickAttackButton();
			break;
		case "JumpBtn":
			lmove.clickJumpButton();
			startJump = true;
			break;
		case "CamBtn":
			// In a car the button toggles the car camera between third and first person. On foot
			// it toggles the player camera, and any mode other than "thirdperson", such as scope
			// or die, goes to third person.
			if (incar) {
				if (camModeCar == "thirdperson") {
					carCamSwitch("firstperson");
				} else {
					carCamSwitch("thirdperson");
				}
			} else if (camMode == "thirdperson") {
				switchCamera("firstperson");
			} else {
				switchCamera("thirdperson");
			}
			break;
		case "ScopeBtn":
			// Toggles on whether the scope HUD is currently active.
			showScope(!hudScope.active);
			break;
		case "VehicleBtn":
			getInOutCar();
			break;
		case "HeadLightsBtn":
			headlights();
			break;
		}
		loliteButtons();
	}
	
	/// <summary>
	/// Handles buttons from the UI layer, named by string instead of by GameObject. The email
	/// button closes the talk screen, returns to "playing" and opens a mail composer through
	/// Application.OpenURL.
	/// </summary>
	public void tapUIbutton(string thebutton) {
		switch (thebutton) {
		case "BtnCloseChat":
			ChatMan.instance.closeChat();
			setgameState("playing");
			break;
		case "BtnTalkClose":
			TalkMan.instance.closeTalk();
			setgameState("playing");
			break;
		case "BtnSendEmail":
			TalkMan.instance.closeTalk();
			setgameState("playing");
			Application.OpenURL("mailto:contact@mail.example?subject=soundboard&body=Hell yeah I want sounds!");
			break;
		case "BtnSendChat":
			break;
		}
	}
	
	/// <summary>
	/// Empty body, so every dd call in this class has no effect at run time.
	/// </summary>
	private void dd(string msg) {
	}
	
	public void OnApplicationQuit() {
		StopAllCoroutines();
	}
	
	private void getInventoryItem(GameObject item) {
	}
	
	/// <summary>
	/// Every gameplay camera is deactivated and retagged "camera", then the chosen one is activated
	/// and tagged MainCamera, so Camera.main resolves to it. cameraMain, which fireGun and
	/// checkTapInventory aim with, is updated too. An unknown name leaves all cameras off and
	/// cameraMain unchanged.
	/// </summary>
	private void switchCamera(string thecam) {
		camMode = thecam;
		cameraThirdPerson.active = false;
		cameraFirstPerson.active = false;
		cameraScope.active = false;
		cameraCar.active = false;
		cameraDie.active = false;
		cameraThirdPerson.tag = "camera";
		cameraFirstPerson.tag = "camera";
		cameraScope.tag = "camera";
		cameraCar.tag = "camera";
		cameraDie.tag = "camera";
		hud.instance.refreshReticle();
		switch (thecam) {
		case "firstperson":
			cameraFirstPerson.active = true;
			cameraMain = cameraFirstPerson.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			break;
		case "thirdperson":
			cameraThirdPerson.active = true;
			cameraMain = cameraThirdPerson.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			break;
		case "scope":
			cameraScope.active = true;
			cameraMain = cameraScope.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			hud.instance.showHudScreen("scope");
			break;
		case "car":
			// The car camera starts at the player's position before activation, so its follow
			// script begins near the car.
			cameraCar.transform.position = tr.position;
			cameraCar.active = true;
			cameraMain = cameraCar.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			hud.instance.showHudScreen("car");
			break;
		case "die":
			cameraDie.active = true;
			cameraMain = cameraDie.GetComponent<Camera>();
			cameraMain.tag = "MainCamera";
			hud.instance.showHudScreen("die");
			break;
		}
		setFog();
	}
	
	private void getInputs() {
		if (aa.instance.platform == "android" || aa.instance.platform == "ios") {
			getInputAndroid();
		} else {
			getInputWeb();
		}
	}
	
	/// <summary>
	/// Touch steering. A touch that begins on the left or right half anchors that pad at the
	/// finger's world point; the right pad also records the finger ID. Every new touch is tested as
	/// a HUD tap, and if it is not a button, as an inventory pick.
	/// </summary>
	private void getInputAndroid() {
		int touchCount = Input.touchCount;
		if (touchCount > 0) {
			for (int t = 0; t < touchCount; t++) {
				Touch touch = Input.GetTouch(t);
				if (touch.phase == TouchPhase.Began) {
					if (touch.position.x < screenw) {
						touchstartleft = cameraHud.ScreenToWorldPoint(touch.position);
						touchstartleft.z = touchzpos;
						steerLeftOutline.transform.position = touchstartleft;
						steerLeftPad.transform.position = touchstartleft;
						showSteeringLeft();
					} else if (touch.position.x >= screenw) {
						rightFingerId = touch.fingerId;
						touchstartright = cameraHud.ScreenToWorldPoint(touch.position);
						touchstartright.z = touchzpos;
						steerRightOutline.transform.position = touchstartright;
						steerRightPad.transform.position = touchstartright;
						showSteeringRight();
					}
					didTapButton = tappedButton(touch.position);
					if (!didTapButton) {
						checkTapInventory(touch.position);
					}
				} else if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary) {
					if (touch.position.x < screenw) {
						Vector3 touchWorld = cameraHud.ScreenToWorldPoint(touch.position);
						touchWorld.z = touchzpos;
						// The offset is clamped to touchpadTravel, and each axis is its component
						// divided by the travel. For example, with travel 1.5 and a finger moved
						// (0.9, 3.0): length ≈ 3.13 clamps to 1.5, giving pad offset (0.43, 1.44),
						// so lefthorz ≈ 0.29 and leftvert ≈ 0.96.
						Vector3 offset = touchWorld - touchstartleft;
						Vector3 padPos = touchstartleft + Vector3.ClampMagnitude(offset, touchpadTravel);
						leftvert = (padPos.y - steerLeftOutline.transform.position.y) / touchpadTravel;
						lefthorz = (padPos.x - steerLeftOutline.transform.position.x) / touchpadTravel;
						steerLeftPad.transform.position = padPos;
					} else if (touch.position.x >= screenw && rightFingerId == touch.fingerId) {
						Vector3 touchWorld = cameraHud.ScreenToWorldPoint(touch.position);
						touchWorld.z = touchzpos;
						Vector3 offset = touchWorld - touchstartright;
						Vector3 padPos = touchstartright + Vector3.ClampMagnitude(offset, touchpadTravel);
						rightvert = (padPos.y - steerRightOutline.transform.position.y) / touchpadTravel;
						righthorz = (padPos.x - steerRightOutline.transform.position.x) / touchpadTravel;
						// The right pad sprite moves toward its target at 20 units per second,
						// while the left pad jumps straight to it; the axes use the clamped target
						// in both cases.
						steerRightPad.transform.position = Vector3.MoveTowards(steerRightPad.transform.position, padPos, 20f * Time.deltaTime);
					}
				} else if (touch.phase == TouchPhase.Ended) {
					if (touch.position.x < screenw) {
						hideSteeringLeft();
					} else if (touch.position.x >= screenw && rightFingerId == touch.fingerId) {
						// Lifting the right finger puts the pad back on its anchor and frees the
						// finger ID, so the next right-half touch can take over.
						steerRightPad.transform.position = touchstartright;
						hideSteeringRight();
						rightFingerId = -1;
					}
				}
			}
		} else {
			hideSteeringLeft();
			hideSteeringRight();
		}
	}
	
	/// <summary>
	/// Keyboard axes are read first. While the mouse is held, the pad on the pointer's half
	/// overwrites that half's two axes with its clamped offset, using the same divide-by-travel
	/// scaling as touch.
	/// </summary>
	private void getInputWeb() {
		lefthorz = Input.GetAxis("Horizontal");
		leftvert = Input.GetAxis("Vertical");
		righthorz = Input.GetAxis("TurnLeftRight");
		rightvert = Input.GetAxis("LookUpDown");
		if (Input.GetMouseButtonDown(0)) {
			didTapButton = tappedButton(Input.mousePosition);
			if (!didTapButton) {
				checkTapInventory(Input.mousePosition);
			}
		}
		// A press anchors a pad at the pointer on whichever half it falls. The outline and pad
		// keep their own z values.
		if (Input.GetMouseButtonDown(0)) {
			if (Input.mousePosition.x < Screen.width / 2) {
				showSteeringLeft();
				outlinePosLeft = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				outlinePosLeft.z = steerLeftOutline.transform.position.z;
				steerLeftOutline.transform.position = outlinePosLeft;
				outlinePosLeft.z = steerLeftPad.transform.position.z;
				steerLeftPad.transform.position = outlinePosLeft;
			}
			if (Input.mousePosition.x >= Screen.width / 2) {
				showSteeringRight();
				outlinePosRight = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				outlinePosRight.z = steerRightOutline.transform.position.z;
				steerRightOutline.transform.position = outlinePosRight;
				outlinePosRight.z = steerRightPad.transform.position.z;
				steerRightPad.transform.position = outlinePosRight;
			}
		}
		if (Input.GetMouseButton(0)) {
			if (Input.mousePosition.x < Screen.width / 2) {
				Vector3 mouseWorld = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				mouseWorld.z = steerLeftPad.transform.position.z;
				Vector3 offset = mouseWorld - outlinePosLeft;
				Vector3 padPos = outlinePosLeft + Vector3.ClampMagnitude(offset, touchpadTravel);
				leftvert = (padPos.y - steerLeftOutline.transform.position.y) / touchpadTravel;
				lefthorz = (padPos.x - steerLeftOutline.transform.position.x) / touchpadTravel;
				steerLeftPad.transform.position = Vector3.MoveTowards(steerLeftPad.transform.position, padPos, 10f * Time.deltaTime);
			}
			if (Input.mousePosition.x >= Screen.width / 2) {
				Vector3 mouseWorld = cameraHud.ScreenToWorldPoint(Input.mousePosition);
				mouseWorld.z = steerRightPad.transform.position.z;
				Vector3 offset = mouseWorld - outlinePosRight;
				Vector3 padPos = outlinePosRight + Vector3.ClampMagnitude(offset, touchpadTravel);
				rightvert = (padPos.y - steerRightOutline.transform.position.y) / touchpadTravel;
				righthorz = (padPos.x - steerRightOutline.transform.position.x) / touchpadTravel;
				steerRightPad.transform.position = Vector3.MoveTowards(steerRightPad.transform.position, padPos, 10f * Time.deltaTime);
			}
		} else {
			// On release both pads drift back toward their anchors at 2 units per second and fade
			// or hide.
			steerLeftPad.transform.position = Vector3.MoveTowards(steerLeftPad.transform.position, outlinePosLeft, 2f * Time.deltaTime);
			steerRightPad.transform.position = Vector3.MoveTowards(steerRightPad.transform.position, outlinePosRight, 2f * Time.deltaTime);
			hideSteeringLeft();
			hideSteeringRight();
		}
		// didTapButton keeps its value from the last press. So while the mouse is held after
		// tapping a button, the pads stay hidden, though the axes still follow the drag.
		if (didTapButton) {
			hideSteeringLeft();
			hideSteeringRight();
		}
	}
	
	private void showSteeringLeft() {
		// With animControls, running fades are cancelled and both sprites fade to half alpha in
		// 0.01 seconds. Otherwise the objects are simply activated.
		if (animControls) {
			LeanTween.cancel(steerLeftOutline);
			LeanTween.cancel(steerLeftPad);
			LeanTween.alpha(steerLeftOutline, 0.5f, 0.01f);
			LeanTween.alpha(steerLeftPad, 0.5f, 0.01f);
		} else {
			steerLeftOutline.active = true;
			steerLeftPad.active = true;
		}
	}
	
	private void hideSteeringLeft() {
		if (animControls) {
			// A new fade starts only when none is running, so calling this every frame does not
			// keep restarting it.
			if (!LeanTween.isTweening(steerLeftOutline)) {
				LeanTween.alpha(steerLeftOutline, 0f, fadeControlTime);
			}
			if (!LeanTween.isTweening(steerLeftPad)) {
				LeanTween.alpha(steerLeftPad, 0f, fadeControlTime);
			}
		} else {
			steerLeftPad.active = false;
			steerLeftOutline.active = false;
		}
	}
	
	private void showSteeringRight() {
		if (animControls) {
			LeanTween.cancel(steerRightOutline);
			LeanTween.cancel(steerRightPad);
			LeanTween.alpha(steerRightOutline, 0.5f, 0.01f);
			LeanTween.alpha(steerRightPad, 0.5f, 0.01f);
		} else {
			steerRightOutline.active = true;
			steerRightPad.active = true;
		}
	}
	
	private void hideSteeringRight() {
		if (animControls) {
			if (!LeanTween.isTweening(steerRightOutline)) {
				LeanTween.alpha(steerRightOutline, 0f, fadeControlTime);
			}
			if (!LeanTween.isTweening(steerRightPad)) {
				LeanTween.alpha(steerRightPad, 0f, fadeControlTime);
			}
		} else {
			steerRightPad.active = false;
			steerRightOutline.active = false;
		}
	}
	
	/// <summary>
	/// Called when the player equips an item. holdItemGroup decides in clickAttackButton whether an
	/// attack fires a gun.
	/// </summary>
	public void setHoldItem(string itemName, string itemGroup) {
		holdItemName = itemName;
		holdItemGroup = itemGroup;
		hud.instance.showFireBtns();
	}
	
	private void clickAttackButton() {
		if (holdItemGroup.StartsWith("hand-gun")) {
			dd ("fire gun");
			fireGun();
		}
	}
	
	private void fireGun() {
		if (Time.time > coolDownCount) {
			// The cooldown is set before the ammo check, so an empty gun's "noammo" sound is also
			// limited to once per coolDownTime.
			coolDownCount = Time.time + coolDownTime;
			if (aa.instance.ppammo <= 0) {
				SoundManager.instance.playSound("noammo", tr.position, 1f, 1f, false, null);
				return;
			}
			leftvert = lefthorz = rightvert = righthorz = 0;
			fireSlowDown = Time.time + 0.25f;
			dd ("current hand item=" + InvManager.instance.currentHandItem);
			// A missing hand item gets one reset attempt. If it is still missing, or has no
			// firepoint, the shot is abandoned without using ammo, though the cooldown has already
			// started.
			if (InvManager.instance.currentHandItem == null) {
				InvManager.instance.resetHandItem();
			}
			if (InvManager.instance.currentHandItem == null) {
				dd ("XXXXXXXXXXXXXXX ERROR currentHanditem null? firepoint?");
				return;
			}
			if (InvManager.instance.currentHandItem.GetComponent<ItemProps>().firepoint == null) {
				dd ("XXXXXXXXXXXXXXX ERROR currentHanditem firepoint?");
				return;
			}
			Transform gunFirePoint = InvManager.instance.currentHandItem.GetComponent<ItemProps>().firepoint.transform;
			DamageMan.instance.gunSmokeAndSound(holdItemGroup, gunFirePoint.position);
			lmove.recoil();
			// Aims through the centre of the active camera's viewport for up to 2000 units with no
			// layer mask. Whatever collider is nearest gets 550 gun damage, tagged with this
			// player's Photon ID.
			Ray aimRay = cameraMain.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0f));
			if (Physics.Raycast(aimRay, out hit, 2000f)) {
				print("Gun Hit collider=" + hit.collider.name + " tag=" + hit.collider.gameObject.tag + " hit distance=" + hit.distance);
				DamageMan.instance.hit("gun", holdItemGroup, 550, hit.collider.gameObject.transform.position, PhotonNetwork.player.ID, "player", hit.collider.gameObject, hit.point, hit.normal, 0f);
			} else {
				dd ("bullet hit collider=null");
			}
			// A round is spent and saved on every shot that gets past the checks, whether or not
			// the ray hit.
			aa.instance.ppammo--;
			aa.instance.savePlayerPrefs();
			hud.instance.showammo();
		} else {
			dd ("Gun is cooling down " + (coolDownCount - Time.time));
		}
	}
	
	public void die(string killerType, int killerID) {
		dd ("GameManger.die()");
		// The banner is hidden whenever ppnoads is not 1, and the interstitial shows only when it
		// is exactly 0. These ad and pad steps run before the dead check, so they repeat on each
		// call; the rest runs once per death.
		if (aa.instance.ppnoads != 1) {
			AdManager.instance.hideBannerAd();
			Debug.Log("ACA");
			if (aa.instance.ppnoads == 0) {
				AdMediator.showInterstitial();
			}
		}
		hideSteeringLeft();
		hideSteeringRight();
		if (state == "dead") {
			return;
		}
		// Clearing ppgopos and ppgophealth makes the next initPlayer use a spawn point and 1000
		// health, instead of the saved position.
		aa.instance.resetItems();
		aa.instance.ppgopos = 0;
		aa.instance.ppgophealth = 0;
		aa.instance.savePlayerPrefs();
		state = "dead";
		if (killerType.Contains("zombie")) {
			dieReason = "EATEN BY ZOMBIES.";
		} else {
			dieReason = "KILLED BY " + killerType;
		}
		hud.instance.showHudScreen("die");
		switchCamera("die");
		Vector3 dieCamPos = tr.position;
		dieCamPos.y += 1.8f;
		cameraDie.transform.Rotate(0f, 0f, 45f);
		cameraDie.transform.position = dieCamPos;
		cameraDie.transform.LookAt(tr);
		if (killerType.Contains("zombie")) {
			// Random.Range(0, 100) returns 0 to 99, so values 31 to 99 (69 of 100) play deadMusic
			// and the rest play deadMusic2.
			if (UnityEngine.Random.Range(0, 100) > 30) {
				SoundManager.instance.playSound("deadMusic", Vector3.zero, 1f, 1f, false, null);
			} else {
				SoundManager.instance.playSound("deadMusic2", Vector3.zero, 1f, 1.3f, false, null);
			}
		} else {
			SoundManager.instance.playSound("deadMusic2", Vector3.zero, 1f, 1f, false, null);
		}
		// WaitForSeconds runs on scaled time, so at a time scale of 0.3 loadMenu's 3-second wait
		// lasts about 10 real seconds.
		Time.timeScale = 0.3f;
		StartCoroutine(loadMenu());
	}
	
	public void setCameraDieTarget(Transform targ) {
		cameraDie.GetComponent<RotateAndOrbit>().activate(targ);
	}
	
	/// <summary>
	/// Normal time is restored before leaving, so the menu does not start in slow motion.
	/// </summary>
	IEnumerator loadMenu() {
        dd("DEAD...should be playing animation...");
		yield return new WaitForSeconds (3);
		Time.timeScale = 1f;
		loadMainMenu();
	}
	
	/// <summary>
	/// Turning the scope off always lands in first person, whatever camera was active before.
	/// </summary>
	private void showScope(bool showit) {
		if (showit) {
			hud.instance.showHudScreen("scope");
			switchCamera("scope");
			usingScope=true;
		} else {
			switchCamera("firstperson");
			usingScope=false;
			hud.instance.showHudScreen("playing");
		}
	}
	

	
	public void getInOutCar() {
		dd ("getinoutcar...");
		// Nothing changes here. Seat changes happen only in OnResultRequestSeat and
		// OnResultRequestLeaveSeat. Entering needs an active vehicle trigger with a known car
		// number; leaving sends the current car and drive state.
		if (!incar) {
			dd("not in car...");
			if (nearVehicle) {
				dd("nearvehcile ..");

				if (pendingCarNumber==-1) {
					dd("car# is -1");
					return;
				} 
				dd ("car# is "+pendingCarNumber);
				dd("requesting seat...");
				VehicleMan.instance.requestSeat(PhotonNetwork.player.ID, pendingCarNumber);
			}
		} else {
			dd("request leave seat...");
			VehicleMan.instance.requestLeaveSeat(PhotonNetwork.player.ID, currentCarNumber, currentDriveState);
		}
		
		
	}
	
	/// <summary>
	/// Ignored while in a car, so the car number kept for leaving is not replaced by another
	/// trigger.
	/// </summary>
	public void enterTriggerVehicle(GameObject thecar) {
		if (!incar) {
			nearVehicle=true;
			dd ("car ob is "+thecar.name);
			pendingCarNumber = VehicleMan.instance.getCarNumber (thecar.name);
		}
	}
	
	public void exitTriggerVehicle(GameObject thecar) {
		if (!incar) {
			nearVehicle=false;
			pendingCarNumber = -1;
		}
	}
	

	
	/// <summary>
	/// A "full" answer leaves everything unchanged. Otherwise the CharacterController is turned off
	/// so it does not fight the seat parenting. The player is attached to the driver or passenger
	/// seat and faces forward with identity local rotation. currentCarNumber must be set before
	/// carCamSwitch, which indexes carsFocusTP with it.
	/// </summary>
	public void OnResultRequestSeat(int carNumber, string seatState) {
		if (seatState == "full") {
			dd("car is full");
			return;
		}
		currentCarNumber = carNumber;
		currentDriveState = seatState;
		incar=true;
		dd ("GET IN CAR as " + currentDriveState);
		player.GetComponent<CharacterController>().enabled = false;

		lmove.rightHandTrigger.SetActive (false);
		InvManager.instance.putAwayHandItems();

		currentVehicle = VehicleMan.instance.cars [carNumber].transform;
		if (currentDriveState=="driving") {
			player.transform.parent=VehicleMan.instance.carDriverSeats[carNumber].transform;
			player.transform.position = VehicleMan.instance.getDriverSeatPosition(carNumber);
			cameraCar.GetComponent<SmoothFollowCar>().showInUpdate=false;
		} else {

			player.transform.parent = VehicleMan.instance.carPassengerSeats[carNumber].transform;
			player.transform.position = VehicleMan.instance.getPassengerSeatPosition(carNumber);
			cameraCar.GetComponent<SmoothFollowCar>().showInUpdate=true;
		}
		player.transform.localRotation = Quaternion.identity;
		switchCamera ("car");
		carCamSwitch ("thirdperson");
		

		
		//tell player move code we are in car
		lmove.carNumber=currentCarNumber;
		lmove.playerState=currentDriveState;
		dd("currentdrivestate="+currentDriveState);
		lmove.getincar (currentDriveState);
		
		// Only the driver gets CarUserControl enabled and started; the car effects turn on for
		// either seat.
		if (currentDriveState == "driving") {
			VehicleMan.instance.cars [carNumber].GetComponent<CarUserControl> ().enabled=true;
			VehicleMan.instance.cars [carNumber].GetComponent<CarUserControl> ().startMove();
		}
		VehicleMan.instance.cars[carNumber].GetComponent<carEffects>().activate();
		
		
		
	}
	
	/// <summary>
	/// Uses currentCarNumber and currentDriveState before clearing them at the end, so that order
	/// must be kept. The player is unparented and placed at the driver's or passenger's exit point,
	/// turned to the car's yaw only. For a driver the car's effects are turned off and the car is
	/// stopped.
	/// </summary>
	public void OnResultRequestLeaveSeat() {
		dd("request leave seat confirmed");
		incar=false;


		VehicleMan.instance.cars[currentCarNumber].GetComponent<CarUserControl>().enabled=false;
		
		currentVehicle = VehicleMan.instance.cars [currentCarNumber];
		player.transform.parent = null;
		if (currentDriveState=="driving") {
			VehicleMan.instance.cars[currentCarNumber].GetComponent<carEffects>().deactivate();
			player.transform.position = VehicleMan.instance.getOutPositionDriver(currentCarNumber);
		} else {
			player.transform.position = VehicleMan.instance.getOutPositionPassenger(currentCarNumber);
		}
		player.transform.rotation = Quaternion.Euler (0, VehicleMan.instance.cars [currentCarNumber].transform.eulerAngles.y, 0);
		switchCamera ("thirdperson");
		if (currentDriveState=="driving") {
			VehicleMan.instance.stopCar(currentCarNumber);
		}
		lmove.getoutcar();
		player.GetComponent<CharacterController>().enabled = true;
		player.GetComponent<CapsuleCollider>().enabled=false;
		
		lmove.rightHandTrigger.SetActive (true);
		currentCarNumber = -1;
		currentDriveState = string.Empty;
		// With incar already false, this clears nearVehicle and pendingCarNumber, so a stale
		// trigger cannot start a new seat request.
		exitTriggerVehicle(null);
		setgameState ("playing");
	}
	
	public void remotePlayerInCar(GameObject remoteplayer, string dstate, int carNumber) {
		dd ("CHECK REMOTE PLAYER IN CAR...");
		// The local player is never handled as a remote one.
		if (remoteplayer==player) {

			dd("XXXXXXXXXXXXXXX remote player is player");
		} else {
			dd ("rrrrrrrrrrr remotePlayerInCar remote player "+remoteplayer+" put in car ");
			remoteplayer.GetComponent<NetworkPlayerMove>().remoteCollider.SetActive(false);
			// If we drive this same car, a remote passenger must not switch it to remote control.
			// Any other case puts the car under remote control and lets the car camera update.
			if ((currentDriveState == "driving")&&(currentCarNumber == carNumber)) {
				dd("passenger entered our car, do not deactivate...");
			} else {
				dd ("Our currentDriveState=" + currentDriveState + " remoteplayer "+remoteplayer+" is " + dstate + " in car " + carNumber);
				VehicleMan.instance.cars [carNumber].GetComponent<CarUserControl>().remoteDriver();
				cameraCar.GetComponent<SmoothFollowCar>().showInUpdate=true;
			}
			if (dstate == "driving") {
				remoteplayer.transform.parent = VehicleMan.instance.carDriverSeats [carNumber].transform;
				remoteplayer.transform.position = VehicleMan.instance.getDriverSeatPosition (carNumber);
			} else {
				remoteplayer.transform.parent = VehicleMan.instance.carPassengerSeats [carNumber].transform;
				remoteplayer.transform.position = VehicleMan.instance.getPassengerSeatPosition (carNumber);
			}
			remoteplayer.transform.localRotation = Quaternion.identity;

			//if controlled by avatar, destroy their character controller so they don't set local player to remote positions
	        CharacterController cc = remoteplayer.transform.GetComponent<CharacterController>();
	        if (cc) { Destroy (cc); }
		}
	}
	
	public void remotePlayerOutCar(GameObject remoteplayer, string dstate, int carNumber) {
		// Remote players are unparented even when carNumber is -1. Only the repositioning after
		// that is skipped.
		if (remoteplayer == player) {
			dd("XXXXXXXXXXXXXXX ERROR remotePlayerOutCar");
		} else {
			remoteplayer.transform.parent = null;
			if (carNumber == -1) {
				dd("ERROR received car number = -1"); 
				return;
			}
			if (dstate == "driving") {
				remoteplayer.transform.position = VehicleMan.instance.getOutPositionDriver (carNumber);
			} else {
				remoteplayer.transform.position = VehicleMan.instance.getOutPositionPassenger (carNumber);
			}
			Quaternion qq = Quaternion.identity;
			qq.y = VehicleMan.instance.cars [carNumber].transform.rotation.y;
			remoteplayer.transform.rotation = qq;
			remoteplayer.GetComponent<NetworkPlayerMove>().remoteCollider.SetActive(true);

		}
	}
	
	/// <summary>
	/// The first run bumps currentRemoteCount and restarts after a frame, and the next run snaps
	/// currentRemotePlayer to its parent's origin. The counter is not reset here, so later calls
	/// adjust immediately.
	/// </summary>
	private IEnumerator adjustseat() {
		if (currentRemoteCount == 0) {
			currentRemoteCount ++;
			yield return new WaitForSeconds (.0f);
			StartCoroutine ("adjustseat");
		} else {
			adjustSeatPos ();
		}
	}
	
	private void adjustSeatPos() {
		currentRemotePlayer.transform.localPosition = Vector3.zero;
		currentRemotePlayer.transform.localRotation = Quaternion.identity;
	}
	

	/// <summary>
	/// Returns to the menu scene directly, without the disconnect steps of loadMainMenu.
	/// </summary>
	private void ConnectToServerFail() {
		Application.LoadLevel("testmenu");
	}
	
	private void carCamSwitch(string themode) {
		camModeCar = themode;
		switch (themode) {
		// Third person unparents the camera and lets SmoothFollowCar track the car's focus point.
		// First person parents it to the car's child named camFP with zero local offset. That
		// child must exist, since Find returns null otherwise and the next access throws.
		case "thirdperson":
			cameraCar.transform.parent = null;
			cameraCar.GetComponent<SmoothFollowCar>().enabled=true;
			cameraCar.GetComponent<SmoothFollowCar>().target = VehicleMan.instance.carsFocusTP[currentCarNumber].transform;
			break;
		case "firstperson":
			cameraCar.GetComponent<SmoothFollowCar>().enabled=false;
			cameraCar.transform.rotation = Quaternion.identity;
			cameraCar.transform.parent = currentVehicle.Find("camFP").transform;
			cameraCar.transform.localPosition = Vector3.zero;
			cameraCar.transform.localRotation = Quaternion.identity;
			break;
		}
	}

	/// <summary>
	/// LateUpdate overwrites gmsg every frame, so other text sent here while playing is quickly
	/// replaced.
	/// </summary>
	public void showgmsg(string msg) {
		gmsg.text = msg;
	}
	public void showgmsg2(string msg) {
		gmsg2.text = msg;
	}
	
	private void headlights() {

		if (incar) {
			// Toggles headlights based on whether the car's lights object is active. It does
			// nothing on foot.
			if (currentVehicle.GetComponent<carEffects>().lights.active) {
				currentVehicle.GetComponent<carEffects>().setLights("off");
			} else {
				currentVehicle.GetComponent<carEffects>().setLights("on");
			}
		}
	}



	
	private void hideWater() {
		if (tr) {
			// The seafloor is hidden while the player is above y = 50 and shown at or below it.
			// active is written only when it changes.
			if (tr.position.y>50) {
				if (seafloor.active) {
					seafloor.active=false;
				}
			} else {
				
				if (!seafloor.active) {
					seafloor.active=true;
				}
			}
		
		}
	}
	
	/// <summary>
	/// Used for every failed start: host unreachable, inventory timeout, join failure or dropped
	/// connection while playing. It leaves an "unable_connect" flag in PlayerPrefs and leaves
	/// through loadMainMenu, which disconnects first if needed.
	/// </summary>
	public void noStart () {
		dd("UNABLE TO START GAME, NO CONNECTION TO HOST PLAYER");
		print("XXXXXXX unable to connect to game, going back to menu");
		PlayerPrefs.SetString("unable_connect","yes");
		loadMainMenu();
	}

	void setFog() {
	}
	
	void moveMist() {
	}
	
	/// <summary>
	/// Only waits for the given time and then ends.
	/// </summary>
	private IEnumerator pauseSec(float ttime) {
		yield return new WaitForSeconds (ttime);
	}
	
	
	public void showTD() {
		// turd is set by initPlayer's child scan, so this needs initPlayer to have run.
		turd.SetActive(true);
	}
}
