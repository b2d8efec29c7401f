/*
 * Monitors the Photon master client's liveness. In multiplayer the master sends a ping RPC to all
 * players every pingTime seconds, and each receiver records the arrival time. Non-master clients
 * show a not-responding image and warning once no ping arrives within maxAllowedDelayFromMaster
 * seconds. startUp shows the role image and, on the master, starts the ping loop; pauseMaster,
 * masterPaused and exit stop it. A second RPC lets the master greet one player by ID.
 */
using System.Collections;
using UnityEngine;

public class MasterManager : Photon.MonoBehaviour
{
    static MasterManager s_Instance = null;
    /// <summary>
    /// Returns the existing instance, or creates one on a new GameObject.
    /// </summary>
    public static MasterManager instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance =  FindObjectOfType(typeof(MasterManager)) as MasterManager;
            }
            if (s_Instance == null)
            {
                GameObject container = new GameObject("MasterManager");
                s_Instance = container.AddComponent(typeof(MasterManager)) as MasterManager;
            }
            return s_Instance;
        }
    }
	public GUIText guimsg;
	public int masterID=0;
	float lastPingFromMaster=0;
	public float maxAllowedDelayFromMaster=7;
	bool gotFirstPingFromMaster=false;
	public bool isActive = true;
	public GameObject hudimageNotResponding;
	public GameObject hudimageMasterClient;
	public GameObject hudimageMultiPlayer;
	bool havepings = true;
	public float pingTime=3;
	public float timeStalled=0;
	string state = "init";

	void Start(){
				hudimageNotResponding.active = false;
				hudimageMasterClient.active = false;
				hudimageMultiPlayer.active = false;
				// Starts the timeout from scene start rather than from time zero.
				lastPingFromMaster = Time.time;
	}

	public void startUp(){
		dd ("MasterManager.startUp()...");
		showImage ();
		lastPingFromMaster = Time.time;
		setID ();
	}

	void showImage(){
		hudimageMasterClient.active = false;
		hudimageMultiPlayer.active = false;
		if (photonVars.instance.gameMode == "MultiPlayer") {
			if (PhotonNetwork.connected) {
				if (PhotonNetwork.isMasterClient) {
					dd ("Master...");
					hudimageMasterClient.active = true;
				} else {
					dd ("Player...");
					hudimageMultiPlayer.active = true;
				}
			}
		} else {
			dd ("Single...");
		}
	}

	public void setID(){
		dd ("MasterManager.setID");
		if (photonVars.instance.gameMode == "MultiPlayer") {
			if (PhotonNetwork.isMasterClient) {
					dd ("MasterManager setID..MC");
					masterID = PhotonNetwork.player.ID;
					state = "active";
					StartCoroutine ("sendping");
			}
		}
		showImage ();
	}

	/// <summary>
	/// Each run sends one ping, waits, then restarts itself by name, so StopCoroutine("sendping")
	/// can end it. The chain also stops when any check fails, such as state becoming "paused".
	/// </summary>
	IEnumerator sendping(){
		if (PhotonNetwork.connected) {
			if (PhotonNetwork.inRoom) {
				if (PhotonNetwork.isMasterClient && state == "active" ) {
					// PhotonTargets.All includes the sender, so the master also records its own
					// ping.
					photonView.RPC ("rpc_sendping", PhotonTargets.All, 1);
					
					yield return new WaitForSeconds (pingTime);
					StartCoroutine ("sendping");
				} 
			} 
		} 


	}

	[RPC]
	void rpc_sendping(int val){
		lastPingFromMaster = Time.time;
		guimsg.text = "got ping from master at " + Time.time;
		havepings = true;
		hudimageNotResponding.active = false;
	}

	/// <summary>
	/// Warns once per outage: havepings clears on the first timeout and is set again by the next
	/// ping. With the last ping at 10 s and a delay of 7, the warning appears after 17 s.
	/// </summary>
	void Update(){
		if (photonVars.instance.gameMode == "MultiPlayer"){
		if (isActive){
				if (!PhotonNetwork.isMasterClient) {
					if (Time.time > lastPingFromMaster + maxAllowedDelayFromMaster) {
						if (havepings) {
							havepings = false;
							print ("WARNING: PlayerID" + PhotonNetwork.player.ID + " got no ping from master!!!");
							guimsg.text = "WARNING: PlayerID" + PhotonNetwork.player.ID + " got no ping from master!!!";
							hudimageNotResponding.active = true;
						}
					}
				}
		}
		}

	}

	public void masterPaused(){
		StopCoroutine ("sendping");
	}

	public void exit(){
		StopAllCoroutines ();
	}

	public void setMessage(string themsg){
	}

	void dd(string msg){
		print (msg);
	}


	public void sayHelloFromMaster(int pid){
		// Others excludes the sender; only the client whose player ID equals pid reacts.
		photonView.RPC ("rpc_sayHelloFromMaster", PhotonTargets.Others, pid);
	}

	[RPC]
	void rpc_sayHelloFromMaster(int pid){
		if (PhotonNetwork.player.ID == pid) {
			GameManager.instance.OnConnectedWithMaster();
		}
	}

public void pauseMaster(){
		state = "paused";
	}

}
