/*
 * Runs the front-end menu as a state machine keyed on plain strings. Start waits in a coroutine
 * until aa.instance.bootsequence reaches 1, then sets up the room table and keeps retrying a
 * Photon connection every three seconds, while OnGUI draws whichever screen matches the current
 * state. Menu choices write game mode, Photon intent, room name, map and model into aa.instance,
 * and picking a model moves to "loading level" and raises showingAd. Once
 * OnAdComplete_mainmenuLoadLevel is called, any Photon connection is closed and polled until it
 * drops, and then the "main" scene loads. Pause and focus callbacks save the current state and
 * show a pause screen that can resume or quit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class mainMenu : MonoBehaviour
{
	/// <summary>
	/// Current screen or phase. OnGUI, Update, connectToPhoton and getRooms all compare against
	/// these exact strings, and a value with no matching OnGUI case draws nothing.
	/// </summary>
	private string state = "init";
	/// <summary>
	/// Saved by OnApplicationPause when it switches to "paused", and restored by continueFromPause.
	/// </summary>
	private string laststate = string.Empty;
	private string roomName = string.Empty;
	
	private int connectTrys = 0;
	/// <summary>
	/// Counts polls in disconnectFromPhoton and is reset to 0 on every exit path from that poll.
	/// </summary>
	private int disconnectTrys = 0;
	/// <summary>
	/// Height of every menu button and also the vertical step between stacked buttons. Each screen
	/// starts posy at 0 and adds this value as it goes.
	/// </summary>
	private float buttonHeight = 60.0f;
	private Vector2 scrollPosition;
	/// <summary>
	/// Rooms from the last getRooms call with fewer than 10 players. It feeds only that method's
	/// log message.
	/// </summary>
	private int numroomsavailable = 0;
	/// <summary>
	/// Number of rows written into arooms by the last getRooms. showguiViewGames draws exactly this
	/// many rows, so stale rows beyond it are never shown.
	/// </summary>
	private int numrooms = 0;
	
	/// <summary>
	/// Stops a repeated pause from overwriting laststate while the menu is already paused.
	/// </summary>
	private bool paused=false;
	/// <summary>
	/// Raised by loadLevel and exitGame and lowered by the matching OnAdComplete callback. While it
	/// is true, losing focus does not pause the menu.
	/// </summary>
	private bool showingAd=false; //yes, showing the ad or not
	/// <summary>
	/// Raised by the purchase_ methods and cleared by their success and fail callbacks. It also
	/// keeps focus loss from pausing.
	/// </summary>
	private bool showingPurchase=false;
	private bool showingGoogle=false;
	/// <summary>
	/// Room table with column 0 as the name, column 1 as the player count in text form and column 2
	/// as the capacity "10".
	/// </summary>
	private string[,] arooms;
	
	
	
	//======== SINGLETON ================================================	
	private static mainMenu s_Instance = null;
	/// <summary>
	/// Returns the cached instance if there is one, otherwise the first mainMenu in the scene.
	/// Failing both, it creates a GameObject named "mainMenu", adds the component to it and logs a
	/// message.
	/// </summary>
	public static mainMenu instance
	{
        get
		{								
			if ( s_Instance == null )
			{
				s_Instance = FindObjectOfType( typeof( mainMenu ) ) as mainMenu;
			}
			if ( s_Instance == null )
			{
				var obj = new GameObject( "mainMenu" );
				s_Instance = obj.AddComponent( typeof( mainMenu ) ) as mainMenu;
				Debug.Log( "Could not locate an mainMenu object.  AManager was Generated Automaticly." );
			}			
			return s_Instance;
		}
	}
	//=================================================================	
	private void Start()
	{
		dd(">>>>> mainmenu.start");
		// Start only begins the boot wait, and the menu screens appear once bootUpComplete runs.
		bootUp();
	}//..start
	//________________________________________________
	private void bootUp()
	{
		dd("mainmenu.bootUp...");
		// OnApplicationFocus ignores focus loss while state is "boot" or "init", so boot cannot be
		// interrupted by a pause.
		state="boot";
		StartCoroutine("waitForBoot");
	}//..boot up
	//________________________________________________
	private IEnumerator waitForBoot()
	{
		dd("mainmenu.waitforBoot...");
		// Each pass checks the flag once. If it is not yet 1, it yields a zero-second
		// WaitForSeconds, which still resumes on a later frame, then starts a fresh copy of
		// itself, and this copy ends.
		if (aa.instance.bootsequence == 1)
		{
			bootUpComplete();	
		}else{
			yield return new WaitForSeconds(0.0f);
			StartCoroutine("waitForBoot");
		}
		
	}//..
	//________________________________________________
	private void bootUpComplete()
	{
		dd("mainmenu.bootUpComplete...");
		// OnApplicationPause and OnApplicationFocus act only while gameLevel is "menu", so they
		// stay inert until this line runs.
		aa.instance.gameLevel="menu";
		state="init";
		// Must run before tryConnectToPhoton, whose getRooms writes into the arooms array
		// allocated here.
		initGeneralSettings();
		
		// The connection loop runs alongside the menu. The Multi Player button appears only once
		// PhotonNetwork.connected is true.
		StartCoroutine("tryConnectToPhoton");
		
		showMainMenu();
	}//..boot up complete
	//________________________________________________
	private void initGeneralSettings()
	{
		dd("mainmenu.initGeneralSettings...");
		arooms = new string[100, 3];
		
		arooms[0,0] = "room1";
		arooms[0,1] = "2 players";
		
		// Default name offered on the create-game screen. Joining a listed room later overwrites
		// it.
		roomName = "Game-"  + aa.instance.randString(4);
		
	}//..
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________ Photon
	//________________________________________________
	private IEnumerator tryConnectToPhoton()
	{
		// Retry loop. While not connected it asks connectToPhoton for an attempt, waits 3 s and
		// starts a new copy of itself. Once connected it fills the room table and ends. loadLevel
		// and exitGame stop it by name, and OnDisconnectedFromPhoton restarts it in multiplayer
		// mode.
		dd("mainmenu.tryConnectToPhoton...");
		if (!PhotonNetwork.connected)
		{
			
			connectToPhoton();
			yield return new WaitForSeconds(3.0f);
			StartCoroutine("tryConnectToPhoton");
		}else{
			
			dd("tryConnectToPhoton, connected = true");
			getRooms();
		}
	}//..
	//________________________________________________
	private void connectToPhoton()
	{
		// No attempt is made while loading, exiting or paused. The retry coroutine keeps cycling,
		// so attempts resume once the state changes back.
		if (state=="loading level" || state=="exit" || state=="paused")
		{
			return;
		}
		
		connectTrys++;
		if (!PhotonNetwork.connected)
		{
			dd("connectToPhoton. trying to connect to photon...");
			
			dd("================== PHOTON CONNECT TRY =========");
			// The string is passed as the Photon game version, so only clients using the same
			// gameName and gameVersion share rooms.
			PhotonNetwork.ConnectUsingSettings( aa.instance.gameName + "-" + aa.instance.gameVersion );
			
		}

	}//..
	//________________________________________________
	private void showMainMenu()
	{
		dd("mainmenu.showmainmenu");
		state="main menu";
	}//..
	//________________________________________________
	private void Update()
	{
		// Escape is ignored while loading, exiting or paused. Otherwise it reaches pressEscape,
		// which only logs.
		if (state=="loading level" || state=="exit" || state=="paused")
		{
			return;
		}
		
		if (Input.GetKeyUp( KeyCode.Escape))
		{
			pressEscape();
		}
		
	}
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________ GUI
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	private void OnGUI()
	{
	
		// The skin is assigned on every GUI pass, before any state check.
		GUI.skin = aa.instance.customSkin;
		
		if (state=="none")
		{
			return;
		}
		
		// States with no case here, such as "init", "boot" and "select mission", draw nothing.
		switch (state)
		{
			case "main menu":
				showguiStartMenu();
				break;
			// This screen only forwards. showguiSelectGame logs and sets "select map", so the map
			// screen draws on the next GUI pass.
			case "select game":
				showguiSelectGame();
				break;
			case "select mission":
				break;	
			case "select map":
				showguiSelectMap();
				break;			
			case "select model":
				showguiselectModel();
				break;						
			case "connecting":
				showguiConnecting();
				break;
			case "multiplayer options":
				showguiMultiplayerOptions();
				break;
			case "view games":
				showguiViewGames();
				break;
			case "create game":
				showguiCreateNewGame();
				break;
			case "loading level":
				showguiLoadingLevel();
				break;
			case "exit":
				showguiExit();
				break;
			case "paused":
				showguiPause();
				break;	
			case "shop":
				showguiShop();
				break;	
			case "purchasing":
				showguiPurchasing();
				break;	
		}//..switch
		
	}//..onGui
	
	//________________________________________________
	private void showguiStartMenu()
	{
		GUI.Box(new Rect(10, 10, 200, 120), "Main Menu");
		
		// The first button sits at y 60 and each later one moves down by buttonHeight. With Photon
		// connected, Shop and sign-in land at 180 and 240 instead of 120 and 180.
		float posy=0;
		posy +=buttonHeight;		
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Single Player"))
		{
			selectSinglePlayer();
		}
		
		// Offered only while connected. It goes straight to the options screen, and gameMode is
		// set later by joinRandomGame, createNewGame or joinActiveGame.
		if (PhotonNetwork.connected)
		{
			posy +=buttonHeight;	
			if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Multi Player"))
			{
				state="multiplayer options";
			}
		}
		
		posy +=buttonHeight;	
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Shop"))
		{
			state="shop";
		}
		
		posy +=buttonHeight;	
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Google Sign In"))
		{
			showingGoogle=true;
		}
		
		
	}//..	
	//________________________________________________
	private void showguiShop()
	{
		GUI.Box(new Rect(10, 10, 200, 120), "Shop Menu");
		
		float posy=0;
		posy +=buttonHeight;	
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Purchase Test Consumable"))
		{
			// The "purchasing" screen has no buttons. Only the success and fail purchase callbacks
			// set state back to "shop".
			state="purchasing";
		}
		
		posy +=buttonHeight;	
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Inventory?"))
		{
		}
		
		posy +=buttonHeight;	
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "<< Back"))
		{
			state="main menu";
		}
	}//..	
	//________________________________________________
	private void showguiPurchasing()
	{
		GUI.Box(new Rect(10, 10, 200, 120), "Main Menu");
		GUI.Label(new Rect(10, 30, 100, buttonHeight), "Purchasing...");
	}//..
	//________________________________________________
	private void showguiLoadingLevel()
	{
		GUI.Box(new Rect(10, 10, 200, 120), "Main Menu");
		GUI.Label(new Rect(10, 30, 100, buttonHeight), "Loading Level " + aa.instance.selectedMap);
	}//..	
	//________________________________________________
	private void showguiExit()
	{
		GUI.Box(new Rect(10, 10, 200, 120), "Main Menu");
		GUI.Label(new Rect(10, 30, 100, buttonHeight), "Exit game...");
	}//..	
	//________________________________________________
	private void showguiPause()
	{
		// Continue restores the saved screen through continueFromPause. Exit Game takes the
		// exit-with-ad path.
		float posy=0;
		posy +=buttonHeight;	
		GUI.Box(new Rect(10, 10, 200, 120), "PAUSE");
		
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Continue"))
		{
			continueFromPause();
		}	
		
		posy +=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Exit Game"))
		{
			exitGame();
		}
		
	}//..	
	//________________________________________________
	private void checknetwork()
	{
		
		// Logs a snapshot of Photon connection flags. The header goes through print and the rest
		// goes through dd.
		print("======== network ==============");
		dd("offlineMode=" + PhotonNetwork.offlineMode);
		dd("connectedandready=" + PhotonNetwork.connectedAndReady);
		dd("inRoom=" + PhotonNetwork.inRoom);
		dd("isMasterClient=" + PhotonNetwork.isMasterClient);
		dd("isMessageQueueRunning" + PhotonNetwork.isMessageQueueRunning);
		dd("countOfPlayers" + PhotonNetwork.countOfPlayers);
		
	}//..
	//________________________________________________
	private void showguiMultiplayerOptions()
	{
		float posy=0;
		posy+=buttonHeight;
		
		
		GUI.Box(new Rect(10, 10, 200, 120), "Multiplayer Options");	
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "View active games"))
		{
			// Refreshes the table right before switching, so the list matches Photon's room list
			// at the moment of the click.
			getRooms();
			state="view games";
		}
		
		posy+=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Join random game"))
		{
			joinRandomGame();
		}
		
		posy+=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Create new game"))
		{
			state="create game";
		}
		
		posy+=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "<< Back"))
		{
			state="main menu";
		}

	}//..
	//________________________________________________
	private void showguiConnecting()
	{
		GUI.Box(new Rect(10, 10, 200, 120), "Connecting...");
	}//..
	//________________________________________________
	private void showguiViewGames()
	{
		GUI.Box(new Rect(10, 10, 400, 400), "Select a game");		
		
		// Content height is 20 + numrooms * 200, one 200-high button per room. For 3 rooms that is
		// 620 inside a 300-high view. Passing GUIStyle.none for both scrollbars draws none.
		scrollPosition = GUI.BeginScrollView(new Rect(20, 20, 300, 300), scrollPosition, new Rect(25, 25, 300, 20 + numrooms * 200), GUIStyle.none, GUIStyle.none);
		
		int arow=0;
		int width=300;
		float height=200f;
		
		
		
		for (int i=0; i<numrooms; i++)
		{
			// getRooms wrote the player count as text in column 1, so it parses back to an int
			// here.
			int nump = int.Parse(arooms[i, 1]);
			GUI.color = Color.white;
			// Rooms under 10 players are joinable. Full rooms still draw a button, but clicking it
			// does nothing.
			if (nump < 10)
			{
				if (GUI.Button(new Rect(0, 20 + i * height, width, height), arooms[i, 0] + "\n" + arooms[i, 1] + "/10 players"))
				{
					joinActiveGame(arooms[i, 0]);
				}				
			}else{
				if (GUI.Button(new Rect(0, i * height, width, height), arooms[i, 0] + " 10/10 FULL!"))
				{
					
				}	
			}
		}
		
		GUI.EndScrollView();
			
		
		if (GUI.Button(new Rect(20, 300 , 180, buttonHeight), "<< Back"))
		{
			state="multiplayer options";
		}
		
	}//..showguiViewGames
	//________________________________________________
	private void getRooms()
	{
		// Rebuilds the room table from PhotonNetwork.GetRoomList and treats a null list as empty.
		// It is called once connected, on OnJoinedLobby and from the View active games button.
		dd("mainmenu.getRooms...");
		// Leaves the table untouched while loading, exiting or paused.
		if (state=="loading level" || state=="exit" || state=="paused")
		{
			return;
		}
		
		int roomCount=0;
		numroomsavailable=0;
		RoomInfo[] allAvailableRooms = PhotonNetwork.GetRoomList() ?? new RoomInfo[0];
		foreach (RoomInfo gameInfo in allAvailableRooms)
		{				
			dd("room="+gameInfo.name);
			
			arooms[roomCount, 0]=gameInfo.name;
			arooms[roomCount, 1]=gameInfo.playerCount+"";				
			// Capacity is the constant "10". The 10-player limit here and in showguiViewGames is
			// not read from RoomInfo.
			arooms[roomCount, 2]="10";				
			
			roomCount++;
			// For example, rooms with 3 and 10 players give numrooms 2 and numroomsavailable 1.
			if (gameInfo.playerCount < 10)
			{
				numroomsavailable++;
			}
		}//..foreach
		numrooms=roomCount;			
		if (numroomsavailable > 0)
		{
			dd("Found " + numroomsavailable + " rooms available...");
		}else
		{
			dd("No active rooms...");
		}
		
		
	}//..
	//________________________________________________
	private void showguiSelectMap()
	{
		float posy=0;
		
		GUI.Box(new Rect(10, 10, 200, 120), "Select Map");
		
		// Map ids 1 and 2 go to selectMap, which stores them in selectedMap and moves on to the
		// model screen.
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Siberia"))
		{
			selectMap(1);
		}

		
		posy +=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Afghanistan"))
		{
			selectMap(2);
		}		
		
		posy +=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "<< Back"))
		{
			state="main menu";
		}

		
		
	}//..	
	//________________________________________________
	private void showguiselectModel()
	{
		float posy=0;
		
		GUI.Box(new Rect(10, 10, 200, 120), "Select Model");
		
		// Picking a model is the last choice. selectModel stores it and calls loadLevel straight
		// away.
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Challenger 2"))
		{
			selectModel(1);
		}
		
		
		posy +=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "Type 99"))
		{
			selectModel(2);
		}		
		
		posy +=buttonHeight;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "<< Back"))
		{
			// Back returns to map selection rather than the main menu, so the mode and intent
			// chosen earlier stay in aa.instance.
			state="select map";
		}
		
		
		
	}//..	
	//________________________________________________
	private void showguiCreateNewGame()
	{
		float posy=0;	
		GUI.Box(new Rect(10, 10, 200, 120), "Create a new game");

		// Input is capped at 50 characters, and the edited text is written back to roomName on
		// every GUI pass.
		roomName = GUI.TextField (new Rect (20, 20, 300, buttonHeight), roomName, 50);
		if (GUI.Button(new Rect(320, 20, 40, buttonHeight), "OK"))
		{
			createNewGame();
		}

			
		// Back sits at y 80, just below the 60-high text field that starts at y 20.
		posy +=buttonHeight + 20;
		if (GUI.Button(new Rect(20, posy, 180, buttonHeight), "<< Back"))
		{
			state="multiplayer options";
		}
		
	}//..
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________ CUSTOM
	//________________________________________________
	private void selectSinglePlayer()
	{
		dd("selectSinglePlayer");
		// Single player uses intent "offline", then the same map and model screens as multiplayer.
		aa.instance.gameMode="SinglePlayer";	
		aa.instance.photonIntent="offline";
		state="select map";	
	}//..
	//________________________________________________
	private void selectMultiPlayer()
	{
		dd("selectSinglePlayer");
		aa.instance.gameMode="MultiPlayer";
		state="multiplayer options";
	}//..	
	//________________________________________________
	private void joinRandomGame()
	{
		// Forces multiplayer mode. photonRoomName is not set for this intent.
		if (aa.instance.gameMode!="MultiPlayer") { aa.instance.gameMode="MultiPlayer"; }
		
		aa.instance.photonIntent="join random";
		state="select map";	
	}
	//________________________________________________
	private void createNewGame()
	{
		aa.instance.gameMode="MultiPlayer";
		// Copies the typed name into photonRoomName with intent "create room".
		aa.instance.photonRoomName=roomName;
		aa.instance.photonIntent="create room";
		state="select map";		
	}//..
	//________________________________________________
	private void joinActiveGame(string thegame)
	{
		dd("mainMenu.joinactivegame=" + thegame);
		// roomName is overwritten too, so a later visit to the create screen starts with the
		// joined room's name.
		roomName=thegame;
		aa.instance.gameMode="MultiPlayer";
		aa.instance.photonRoomName=roomName;
		aa.instance.photonIntent="join room";
		state="select map";	
	}//..
	//________________________________________________
	private void selectMap(int theMap)
	{
		dd("mainmenu menu selectMap()");
		aa.instance.selectedMap=theMap;
		state="select model";
	}//..
	//________________________________________________
	private void showguiSelectGame()
	{
		dd("mainmenu menu showguiSelectGame()");
		// Runs at most once per visit, because it changes state away from "select game"
		// immediately.
		state="select map";
	}//..
		//________________________________________________
	private void selectModel(int theModel)
	{
		dd("mainmenu menu selectTModel = " + theModel);
		aa.instance.selectedModel=theModel;
		loadLevel();
	}//..
	//________________________________________________
	private void purchase_test1000zcoins()
	{
		dd("mainMenu.purchaseTest()");
		
		// Only raises the flag. A call while showingPurchase is already true changes nothing.
		if (!showingPurchase)
		{
			showingPurchase=true;
		}
	}//..
	//________________________________________________
	//________________________________________________
	public void successPurchase_test1000zcoins(string msg)
	{
		dd("mainMenu.successPurchase_test1000zcoins..msg=" + msg);
		// Success and failure are handled alike: the flag is cleared and the screen returns to
		// "shop", and msg is only logged.
		showingPurchase=false;
		
		state="shop";
	}//..
	//________________________________________________
	public void failPurchase_test1000zcoins(string msg)
	{		
		dd("mainMenu.failPurchase_test1000zcoins..msg=" + msg);
		showingPurchase=false;
		
		state="shop";
	}//..
	//________________________________________________
	//________________________________________________
	//________________________________________________
	private void purchase_testpinkhat()
	{
		dd("mainMenu.purchasetestpinkhat()");
		
		// Same flag handling as purchase_test1000zcoins, and its callbacks below mirror that pair.
		if (!showingPurchase)
		{
			showingPurchase=true;
		}
	}//..
	//________________________________________________
	//________________________________________________
	public void successPurchase_testpinkhat(string msg)
	{
		dd("mainMenu.successPurchase_testpinkhat..msg=" + msg);
		showingPurchase=false;
		
		state="shop";
	}//..
	//________________________________________________
	public void failPurchase_testpinkhat(string msg)
	{		
		dd("mainMenu.failPurchase_testpinkhat..msg=" + msg);
		showingPurchase=false;
		
		state="shop";
	}//..
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________ PHOTON
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	void OnJoinedLobby() //IN: PHOTON CALLBACK
	{		
		// Photon callback on entering the lobby. It logs the server and network statistics, then
		// refreshes the room table.
		dd("mainmenu OnJoinedLobby() Server=" + PhotonNetwork.ServerAddress);
		
		Debug.Log(PhotonNetwork.NetworkStatisticsToString());
		getRooms();	
		
	}//..PHOTON CALLBACK
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________ Load Level
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	private void loadLevel()
	{ 
		// "loading level" makes Update, connectToPhoton and getRooms return early and makes OnGUI
		// show the loading label. The scene itself loads only after
		// OnAdComplete_mainmenuLoadLevel.
		state="loading level";		
		StopCoroutine("tryConnectToPhoton"); //lets not keep trying to connect to photon after we load a game
		
		// Also stops focus loss from pausing while the ad is up.
		showingAd=true;	
	}//..
	//________________________________________________
	public void OnAdComplete_mainmenuLoadLevel()
	{
		dd("mainmenu. OnAdComplete_mainmenuLoadLevel");
		showingAd=false;	
		
		// When connected, it disconnects and polls before loading. When not connected, it loads at
		// once.
		if (PhotonNetwork.connected)
		{
			PhotonNetwork.Disconnect();
			// OnDisconnectedFromPhoton will also fire, but state is "loading level", so the
			// connect loop is not restarted.
			StartCoroutine("disconnectFromPhoton");
		}else{
			loadLevelFinal();
		}
		
	}//..
	//________________________________________________
	private IEnumerator disconnectFromPhoton()
	{//IN: COROUTINE
		
		dd("Coroutine.disconnectFromPhoton..." + disconnectTrys);
		// Polls every 0.01 s. Being disconnected or passing 50 polls (about half a second plus
		// frame time) both lead to photonDisconnected, so the load always proceeds.
		if (!PhotonNetwork.connected)
		{
			disconnectTrys=0;			
			photonDisconnected();
		}else{
			disconnectTrys +=1;
			
			if (disconnectTrys > 50)
			{
				photonDisconnected();
			}else{
				yield return new WaitForSeconds(0.01f);				
				StartCoroutine("disconnectFromPhoton");
			}
		}
		
	}//..	
	//________________________________________________
	private void photonDisconnected()
	{
		dd("photonDisconnected()...");
		disconnectTrys=0;
		// Stops any disconnectFromPhoton coroutine that was started by name on this component
		// before the scene loads.
		StopCoroutine("disconnectFromPhoton");
		loadLevelFinal();
	}//..
	//________________________________________________
	void OnDisconnectedFromPhoton()//IN: PHOTON CALLBACK
	{
		dd("mainMenu.OnDisconnectedFromPhoton()...");
		
		if (state=="loading level")
		{
			//dont restart photon connect coroutine, cuz we're going to load a level and do it there
		}else{
			
			// Outside a level load, only multiplayer mode returns to the main menu and restarts
			// the retry loop. Any other mode leaves state and the loop as they are.
			if (aa.instance.gameMode=="MultiPlayer")
			{
				state="main menu";			
				StartCoroutine("tryConnectToPhoton");
			}
			
			
		}
	}//..
	//________________________________________________
	private void loadLevelFinal()
	{
		
		dd("============ End Main Menu, selection:");
		dd("photonRoomName.." + aa.instance.gameName + "-" + aa.instance.gameVersion);
		dd("gameMode........" + aa.instance.gameMode);
		dd("photonIntent...." + aa.instance.photonIntent);
		dd("Room Name......." + aa.instance.photonRoomName);
		dd("map............." + aa.instance.selectedMap);
		dd("model..........." + aa.instance.selectedModel);
		dd("============ End Main Menu --->LOAD GAME");
		// Loads the scene named "main". The menu selections reach it through the aa.instance
		// fields logged above.
		Application.LoadLevel("main");
	}//..
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________ Escape / Exit Game
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	private void pressEscape()
	{
		dd("mainmenu ESCAPE");
		
	}//..	
	//________________________________________________
	private void exitGame()
	{//IN: MENU
		dd("mainmenu ESCAPE");
		
		// Mirrors loadLevel. State "exit" halts input and connection attempts, the ad flag is
		// raised, and quitting waits for OnAdComplete_mainmenuExit.
		state="exit";	
		StopCoroutine("tryConnectToPhoton"); //lets not keep trying to connect to photon after we exit

		showingAd=true;
	
	}//..
	//________________________________________________
	public void OnAdComplete_mainmenuExit()
	{
		showingAd=false;
		dd("mainmenu. OnAdComplete_mainmenuExit");	
		quit();
	}//..	
		//_________________________________________________ final quit handling
	private void quit()
	{
		dd("");	
		// Application.Quit has no effect inside the Unity editor.
		Application.Quit();
	}//..
	//_________________________________________________
	//_________________________________________________
	//_________________________________________________
	//_________________________________________________
	//_________________________________________________
	//_________________________________________________ Pause
	//_________________________________________________
	//_________________________________________________
	//_________________________________________________
	private void continueFromPause()
	{
		dd("continueAfterPause(), lastState=" + laststate);
		paused=false;
		// Example: pause saves "main menu", resume only clears paused, and a second pause then
		// saves "paused". Mapping that case to "main menu" keeps Continue from returning to the
		// pause screen.
		if (laststate=="paused")
		{
			state="main menu";
		}else{
			state=laststate;
		}
	}//..

	public void OnApplicationPause(bool pauseStatus)
	{
		// Unity calls this on pause and resume, and OnApplicationFocus also calls it directly. It
		// acts only on the menu level.
		if (aa.instance.gameLevel != "menu")
		{
			return;
		}
		dd("mainMenu.OnApplicationPause=" + pauseStatus);
		
		if (pauseStatus==true)//T, they paused it
		{
			if (paused==false)
			{
				paused=true;
				laststate=state;
				state="paused";
			}
			
		}else{//false, they resumed it
				// Resuming does not leave the pause screen. The player must press Continue.
				paused=false;
		}
	}//..
	//________________________________________________
	public void OnApplicationFocus(bool focused)
	{
		if (aa.instance.gameLevel != "menu")
		{
			dd("APPLICATION FOCUS =" + focused + " from gameLevel=" + aa.instance.gameLevel);
			return;
		}
		dd("mainMenu.OnApplicationFocus=" + focused);
		
		// Focus loss pauses the menu unless the keyboard, an ad or a purchase is showing, or boot
		// has not finished.
		if (focused==false)
		{
			if (TouchScreenKeyboard.visible)
			{
				return;//focus is lost while the on-screen keyboard is up, so dont pause then
			}
			
			if (showingAd)
			{
				return;
			}
			
			if (showingPurchase)
			{
				return;
			}
			// "init" and "boot" occur only before bootUpComplete sets "main menu".
			if (state=="init")
			{
				return;
			}
			if (state=="boot")
			{
				return;
			}
			
			if (paused == false)
			{
					// Goes through OnApplicationPause(true), so focus loss and a real pause share
					// the same save of laststate.
					OnApplicationPause(true);
			}

		}
	}//..
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________ Google Signin
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	//________________________________________________
	public void successSignInGoogle()
	{
		// Both sign-in callbacks only log.
		dd("mainMenu.successSignInGoogle");
			
	}//..	
	//________________________________________________
	public void failSignInGoogle(string msg)
	{
		dd("mainMenu.failSignInGoogle =" + msg);
	}//..		
	//________________________________________________
	//________________________________________________
	//________________________________________________	
	private void dd(string msg)
	{
		// Every log line in this class passes through here to Debug.Log.
		Debug.Log(msg);
	}//..
	//_________________________________________________
}//..class
