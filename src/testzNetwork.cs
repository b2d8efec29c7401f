/*
 * Runs a networked zombie as a string state machine. activate or reactivate puts it into normal.
 * In that state, during multiplayer, the master client regularly broadcasts position and rotation
 * and other clients snap to it. setState changes the state on every client by RPC. On dead it
 * starts a timer, after which the master moves the zombie to reactivating, and until then every
 * client runs the sinking step.
 */
using UnityEngine;

public class testzNetwork : Photon.MonoBehaviour {

	public int health = 1000;
	public float deadTime = 5;
	public float deadTimeCount = 0;

	string usegun = string.Empty; // type of weapon the zombie uses.
	
	public bool predictMovement = true;
	public float poslerptime = 3;
	public float rotlerptime = 3;

	public float speed = 0.1f;

	private Vector3 syncPosition = Vector3.zero;
	private Vector3 syncVelocity = Vector3.zero;
	private Vector3 syncStartPosition = Vector3.zero;
	private Vector3 syncEndPosition = Vector3.zero;

	public string state = "init";	
	string laststate = "init";

	public GameObject damagedModel;
	public GameObject healthyModel;

	public float sendingTime = 3;

	Quaternion lookRot = Quaternion.identity;
	Vector3 realPosition = Vector3.zero;
	Quaternion realRotation = Quaternion.identity;
	bool firstTime = true;

	bool gotFirstUpdate = false;

	bool forceFirstSync = true;

	public Transform center;



	Quaternion syncRotation = Quaternion.identity;
	float syncDelay = 0;
	float syncTime = 0;
	float lastSyncTime = 0;
	
	string ctarget = string.Empty;

	PhotonView PV;
	
	public float timechange;
	float timechangeCount = 0f;
	Transform tr;

	float sendingTimeCount = 0;

	Vector3 pos;
	bool haveUpdate;

	AudioSource[] sounds;


	// Use this for initialization
	void Awake(){
		sounds = GetComponents<AudioSource>();
	}

	// Use this for initialization
	void Start () {
		tr = transform;
		syncRotation = Quaternion.identity;
	}

	public void activate() // triggered on spawn.
	{
		if (PhotonNetwork.isMasterClient)
		{	
			timechangeCount = Time.time + timechange;
			// Each zombie gets its own send interval between 5.5 and 10.5 seconds, which spreads
			// out the broadcasts from many zombies.
			sendingTime = Random.Range (5.5f, 10.5f); 
			sendingTimeCount = Time.time + sendingTime;
		}

		// Forces a broadcast on the next normal Update, so other clients get a position without
		// waiting out the interval.
		forceFirstSync = true;
		
		state = "normal";
		
		gameObject.active = true;
		

		print ("just activated zombie...");
		
	}

	public void reactivate(){

		sendingTime = Random.Range (5.5f, 10.5f); 
		sendingTimeCount = Time.time + sendingTime;
		
		forceFirstSync = true;

		health = 1000;
		gameObject.active = true;
		setState ("normal");
		print ("RECACTIVEATE ZOMBIE, ROT=" + transform.rotation + ", local rot=" + transform.localRotation);
	}

	// Update is called once per frame
	void Update () {


		if (state == "init"){return;}
		
		switch (state)
		{
		case "init":
			return;
		case "normal":

			moveObjectNormal();	
			if (aa.instance.gameMode == "MultiPlayer" && PhotonNetwork.isMasterClient)
			{
				// For example, with sendingTime 7, a send at 20 s schedules the next one at 27 s.
				// forceFirstSync skips the wait once after activation.
				if (Time.time > sendingTimeCount || forceFirstSync)
				{
					forceFirstSync = false;
					sendingTimeCount = Time.time + sendingTime;
					print("zombie.update master send ship pos...");
					
					ctarget = "p";
					cwaypoint = 1;
					cplayerid = 1;
					
					// Receivers apply only position and rotation. The target, waypoint and player
					// id are fixed values here and are only printed on arrival.
					photonView.RPC ("rpc_syncState", PhotonTargets.Others, tr.position, tr.rotation, 
					                ctarget, cwaypoint, cplayerid);
				}
			}
			break;
		case "dead":
			
			// Only the master ends the dead period. Other clients keep sinking until a state
			// change reaches them.
			if (PhotonNetwork.isMasterClient)
			{
				if (Time.time > deadTimeCount)
				{
					state = "reactivating";
				}
				else
				{
					moveObjectSinking();
				}
			}
			else
			{
				moveObjectSinking();
			} // 
			break;
		} // end switch state
		
	} // end update

	int cwaypoint = 0;
	int cplayerid = 0;

	[RPC]
	void rpc_syncState (Vector3 pos, Quaternion rot, string ctarget, int cwaypoint, int cplayerid)
	{
		print("RPC:zombie.rpc_syncState: target=" + ctarget + " wp=" + cwaypoint + " chase player id=" + cplayerid);
		transform.position = pos;
		transform.rotation = rot;
	}

	void moveObjectNormal()
	{

	} // end moveobject


	void moveObjectSinking()
	{

	} // end moveobject


	public void setState(string thestate)
	{

		state = thestate;
		// PhotonTargets.All includes this client, so rpc_setState also runs here and sets the same
		// state and dead timer again.
		photonView.RPC("rpc_setState", PhotonTargets.All, state);
		
		if (state == "dead")
		{
			deadTimeCount = Time.time + deadTime;
		}
	}
	
	// Called when remote player tells all players to setState
	[RPC]
	void rpc_setState(string thestate)
	{
		state = thestate;
		print ("RPC zombie.rpc_setstate state =" + state);

		
		if (state == "dead")
		{
			
			deadTimeCount = Time.time + deadTime;

		}
	}
}
