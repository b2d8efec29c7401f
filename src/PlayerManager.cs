/*
 * Keeps the local player's health and hit statistics in a Photon multiplayer game and turns
 * networked hits into damage and death. registerHit broadcasts rpc_takeHit to every client. Only
 * the client whose player ID matches victimID applies it, after filtering hits from players whose
 * td property is "1" or who are listed in the shield string sfrom. Damage goes through
 * reduceHealth, which redraws the HUD bar. Reaching zero sends rpc_allocateKills so the killer's
 * client credits the kill, then reports the death to GameManager and runs killPlayer.
 * initLocalPlayerProperies publishes the nickname and td properties those filters read.
 */
using UnityEngine;
using ExitGames.Client.Photon;


public class PlayerManager : Photon.MonoBehaviour 
{
	public GameObject vehicle;
	public GameObject deadMarker;
	public GameObject hudHealthBar;
	public GameObject hudtextPlayerNames;
	public GameObject bloodFrame;

	/// <summary>
	/// Counts gun hits taken. From the fourth gun hit on, health is set to 1 before damage, so any
	/// positive weapon power is fatal.
	/// </summary>
	public int htshot = 0;
	private int turdcheck;

	public string nickname = "";
	public string killedby = "";
	public int health = 1000;
	/// <summary>
	/// Shield list of player IDs stored as concatenated "~id/" entries, for example "~12/~7/". The
	/// delimiters keep a lookup for "~1/" from matching player 12.
	/// </summary>
	private string sfrom = "";
	
	public GUIText guihealth1;
	public GUIText guihealth2;
	public GUIText guihealth3;
	public GUIText guimsg;

	public bool inVehicle = false;

	public int kills = 0;
	public int deaths = 0;
	public int didhit = 0;
	public int gothit = 0;

	static PlayerManager s_Instance = null;
	
	public GameObject hudNewPlayerToast;
	public TextMesh hudguitextNewPlayerName;
	public GameObject hudOldPlayerToast;
	public TextMesh hudguitextOldPlayerName;

	public bool gmode = false;
	public bool hmode = false;
	public GameObject player;
	public string clothes = "Tops-GreenJacket,Pants-Jeans,Feet-ArmyBoots,";

	
	/// <summary>
	/// Returns the scene's PlayerManager and caches it. If the scene has none, one is created on a
	/// new GameObject, and its inspector references such as hudHealthBar and player start unset.
	/// </summary>
	public static PlayerManager instance
	{
		get
		{
			if (s_Instance == null) 
			{
				s_Instance = FindObjectOfType( typeof(PlayerManager) ) as PlayerManager;
			}
			if (s_Instance == null)
			{
				GameObject go = new GameObject("PlayerManager");
				s_Instance = go.AddComponent( typeof(PlayerManager) ) as PlayerManager;
				Debug.Log( "Could not locate a PlayerManager object.  PlayerManager was Generated Automaticly." );
			}
			
			return s_Instance;
		}
	}

	void  Start ()
	{

	}

	public void showNewPlayer (PhotonPlayer newPlayer)
	{
	}

	void hideNewPlayerToast()
	{
	}
	void hideOldPlayerToast()
	{
	}
	void deactivatePlayerToast()
	{
	}
	public void showOldPlayer (PhotonPlayer oldPlayer)
	{
	}

	
	/// <summary>
	/// Reports a hit from any client. The RPC goes to all clients, this one included, and each
	/// client decides locally whether it is the victim.
	/// </summary>
	public void registerHit(string weaponType, string weaponModel, int weaponPower, int ownerID, string ownerType, int victimID, string victimType)	{

		dd(">>> playermanager.registerhit from "+ownerType+" ID "+ownerID+" hit player ID "+victimID+" with power="+weaponPower);

		photonView.RPC ("rpc_takeHit", PhotonTargets.All, weaponType, weaponModel, weaponPower, ownerID, ownerType, victimID, victimType);

	}

	[RPC]
	private void rpc_takeHit (string weaponType, string weaponModel, int weaponPower, int ownerID, string ownerType, int victimID, string victimType)
	{
		
		dd (">>> RPC_takeHit playermanager.takehit from " + ownerType + " ID " + ownerID + " hit player " + victimID + " my net ID=" + PhotonNetwork.player.ID + " with waepon " + weaponType + " of power " + weaponPower);
		// Every client receives the hit, but only the victim's client changes its health.
		if (PhotonNetwork.player.ID == victimID) {
						
			dd (">>> I got hit from a " + ownerType + "ID " + ownerID + " vtype=" + victimType);
			// These filters apply only when ownerType is exactly "player". Any other owner type
			// goes straight to damage.
			if (ownerType == "player") {
				// A room_pv value of "1" discards player-on-player hits entirely.
				if (Singleton<pubs>.Instance.room_pv == "1") {
					return;
				}

				PhotonPlayer p = PhotonPlayer.Find (ownerID);
				if (p != null) {
					string td = (string)p.customProperties ["td"];				

					// An attacker whose td custom property is "1" deals no damage. A missing
					// property casts to null and does not match.
					if (td == "1") {
						return;
					}
					killedby = (string)p.customProperties ["nickname"];
				}				
				string ssk = "~" + ownerID + "/";
				if (sfrom.Contains (ssk)) {
					MonoBehaviour.print ("protected from " + ssk);

					return;
				}
			}

			// The blood overlay shows even when health is already zero. The damage below runs only
			// while health is above zero.
			showBloodFrame ();
							
			if (health > 0) {
				// Example: at health 1200, a hit of power 50 first sets health to 1. reduceHealth
				// then takes it to 0, and the player dies.
				if (health > 1100) {
					health = 1;
				}
				if (weaponType == "gun") {
					htshot++;
					if (htshot > 3) {
						health = 1;
					}
				}

				reduceHealth (weaponPower);
				
				// killedby is reset to ownerType, then replaced by the attacker's nickname when
				// the attacker is a player found in the room.
				if (health <= 0) {
					killedby = ownerType;
					
					if (ownerType == "player") {
						PhotonPlayer p = PhotonPlayer.Find (ownerID);
						
						
						if (p != null) {
							killedby = (string)p.customProperties ["nickname"];
						}
						// Only the client whose ID equals ownerID acts on this RPC.
						photonView.RPC ("rpc_allocateKills", PhotonTargets.Others, ownerID, (string)PhotonNetwork.player.customProperties ["nickname"]);
					}
						GameManager.instance.die (killedby, ownerID);					
										
					killPlayer ();
				}

			}
			
		}
	}


	[RPC]
	private void rpc_allocateKills(int ownerID, string killedPlayerName)
	{
		if (PhotonNetwork.player.ID == ownerID) {
		
			aa.instance.pppkills++;
			
			hud.instance.showKilledPlayer(killedPlayerName);
		}
	}

	public void refreshStats()
	{
	}

	
	[RPC]
	private void rpc_showStats ()
	{
		
		showStats ();
		
	}
	
	private void showStats()
	{

	}
	
	/// <summary>
	/// Resets the stats and publishes nickname and td, which other clients read for this player in
	/// rpc_takeHit. td is "1" only when aa.instance.ppturd equals 1.
	/// </summary>
	public void initLocalPlayerProperies()
	{
		dd ("PlayerManager.initLocalPlayerProperies()");

		kills = 0;
		deaths = 0;
		didhit = 0;
		gothit = 0;
		killedby = "";
		
		var inGameDisplayNameHash = new Hashtable();
		
		inGameDisplayNameHash.Add("nickname", nickname);
		if (aa.instance.ppturd == 1) {
			inGameDisplayNameHash.Add ("td", "1");
		} else {
			inGameDisplayNameHash.Add ("td", "0");
		}
		
	    PhotonNetwork.SetPlayerCustomProperties(inGameDisplayNameHash); 
		print ("td=" + PhotonNetwork.player.customProperties["td"]);
		refreshStats();

		// Only caps health. A value at or below zero is left as it is.
		if (health > 1000) {
			health = 1000;
		}
		showHudHealth();

		if (aa.instance.gameMode == "MultiPlayer") {
			photonView.RPC ("rpc_newPlayer", PhotonTargets.Others, PhotonNetwork.player.ID);
		}
	}

	[RPC]
	void rpc_newPlayer(int pID)
	{
		PhotonPlayer newPlayer = PhotonPlayer.Find(pID);
		if (newPlayer != null) {
			showNewPlayer (newPlayer);
		}
	}

	private void killPlayer()
	{
		// deadMarker records the death position and rotation but stays hidden. Its rotation is the
		// one passed with the ragdoll request.
		deadMarker.transform.position = player.transform.position;
		deadMarker.transform.rotation = player.transform.rotation;
		deadMarker.GetComponent<Renderer>().enabled = false;
		Vector3 v3death = deadMarker.transform.position;

		// drop loot and create a dead player

		if (VehicleMan.instance.localDriverState != string.Empty) {
			dd ("DIEING.....getting out of car...."+VehicleMan.instance.localDriverState);
			// A non-empty localDriverState means the player is in a vehicle. Leaving it and
			// unparenting come first, and the ragdoll point is raised by 2 units, for example from
			// y 10 to y 12.
			GameManager.instance.getInOutCar();
			player.transform.parent = null;
			v3death.y += 2f;
		}

		dd ("player=" + player);
		dd("my state="+player.GetComponent<LocalPlayerMove>().playerState);
		// Both movement components are told to die before the inventory drop and the ragdoll
		// request at v3death.
		player.GetComponent<LocalPlayerMove> ().die ();
		player.GetComponent<NetworkPlayerMove> ().die ();
		int pid = PhotonNetwork.player.ID;
		
		InvManager.instance.dropAll ();
		RDMan.instance.requestRagdoll (pid, v3death, deadMarker.transform.rotation);
	}

	[RPC]
	private void rpc_createDestroyedPlayer(int pvID, int playerID, Vector3 pos, Quaternion rot, string bodyitems, string backpackitems)
	{
		dd ("RPC:createDestroyedPlayer...DEAD PLAYER >>>>>>>>> "+playerID);
		dd("Create dead player with bodyitems="+bodyitems);
		dd("Backpack items="+backpackitems);
	}

	public void setHealth (int thehealth)
	{
		health = thehealth;
		if (health < 0) {
			health = 0;
		} else if (health > 1000) {
			health = 1000;
		}
		showHudHealth ();
	}
	
	public void showHudHealth ()
	{
		// The X scale is (health + 1) / 100, so health 1000 gives 10.01 and health 0 gives 0.01,
		// which keeps the bar from collapsing to zero width.
		hudHealthBar.transform.localScale = new Vector3((health+1) / 100f, 0.4f, 1);
	}

	public void showKilledBy()
	{
		dd ("killedby =" + killedby);
	}
	public void showHudPlayers ()
	{
		dd ("PlayerManager.showHudPlayers()");
	}

	void showBloodFrame ()
	{
		// Cancelling first stops an earlier fade-out from overlapping. The frame reaches full
		// alpha in 0.01 seconds, then endShowBlood fades it out over one second.
		LeanTween.cancel (bloodFrame);
		LeanTween.alpha (bloodFrame, 1f, 0.01f).setOnComplete(endShowBlood);
	}
	void endShowBlood()
	{
		LeanTween.alpha (bloodFrame, 0f, 1f);
	}


	private void dd(string msg)
	{
	}

	public void increaseHealth(int amt)
	{
		health += amt;
		if (health > 1000) {
			health = 1000;
		}
		showHudHealth ();
	}
	public void reduceHealth (int amt)
	{
		health -= amt;
		if (health < 0) {
			health = 0;
		}
		showHudHealth ();
	}

	/// <summary>
	/// For another player's ID, adds it to sfrom once so that player's later hits are ignored. For
	/// this client's own ID, sets td to "1" on itself, so other clients discard hits this player
	/// makes. It also sets aa.instance.ppturd, so a later initLocalPlayerProperies keeps publishing
	/// "1".
	/// </summary>
	public void shieldFrom (int pid)
	{
		dd ("playermanger shieldFrom playerID" + pid);
		if (PhotonNetwork.player.ID != pid) {
			string ssk = "~" + pid + "/";
			if (sfrom.Contains (ssk)) {
				
			} else {
				sfrom += ssk;
			}			
			print ("shieldfrom=" + sfrom);
		} else {
			print ("shieldfrom for targ player");
			ExitGames.Client.Photon.Hashtable turdmode = new ExitGames.Client.Photon.Hashtable ();
			turdmode.Add ("td", "1");
            PhotonNetwork.SetPlayerCustomProperties(turdmode);
			aa.instance.ppturd = 1;
			GameManager.instance.showTD();
		}

	}
}
