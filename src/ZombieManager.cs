/*
 * Coordinates the zombies and a pool of ragdoll bodies across a Photon room. Hits go to the master
 * client, which applies damage and, on a kill, broadcasts which ragdoll replaces the zombie and
 * with what force, so all clients show the same result. Texture choices travel as one
 * comma-separated string, ztex, so late joiners rebuild the same look. Once agents start, Update
 * switches each area's zombie group on or off by player distance.
 */
using UnityEngine;
using System.Collections;

public class ZombieManager : Photon.MonoBehaviour 
{

	/// <summary>
	/// Order matters: initZombieTextures pairs the i-th zombie with the i-th number in ztex, and
	/// the RPCs find zombies here by name.
	/// </summary>
	public GameObject[] zombies;
	
	/// <summary>
	/// Ragdoll pools filled by tag in Start; a zombie whose name contains "Female" draws from the
	/// female pool, any other from the male pool.
	/// </summary>
	GameObject[] zombiesRDmale;
	GameObject[] zombiesRDfemale;

	public Texture[] zombieTextures;
	public float checkProxTime=5.0f;

	
	public Transform[] waypoints_ztown;
	public Transform[] waypoints_cleo;
	public Transform[] waypoints_cabin1;
	public Transform[] waypoints_farm;
	public Transform[] waypoints_base;

	float checkProxTimeCount=0.0f;

	public GameObject zombies_ztown;
	public GameObject zombies_cleo;
	public GameObject zombies_cabin1;
	public GameObject zombies_farm;
	public GameObject zombies_base;

	public Transform center_ztown;
	public Transform center_cleo;
	public Transform center_cabin1;
	public Transform center_farm;
	public Transform center_base;

	public GameObject[] deadzombieMarkers;

	public GameObject spawnbox1;

	int ccc;

	/// <summary>
	/// Becomes "active" only in initZombieAgents; until then Update does no proximity checks.
	/// </summary>
	string state="init";

	/// <summary>
	/// Comma-terminated texture numbers, one per zombie, e.g. "2,1,3," for three zombies.
	/// </summary>
	public string ztex = string.Empty;

	/// <summary>
	/// Returns the cached manager, otherwise the first one found in the scene, otherwise one added
	/// to a newly created GameObject.
	/// </summary>
	public static ZombieManager instance
	{
		get
		{
			if( s_Instance == null )
			{
				s_Instance = FindObjectOfType(typeof(ZombieManager)) as ZombieManager;
			}
			if( s_Instance == null )
			{
				GameObject go = new GameObject("ZombieManager");
				s_Instance = go.AddComponent(typeof(ZombieManager)) as ZombieManager;
				Debug.Log( "Could not locate an ZombieManager object.  AManager was Generated Automaticly." );
			}
			return s_Instance;
		}
	}
	private static ZombieManager s_Instance = null;

	void Start()
	{
		dd ("zzzzzzzzz zombiemanager.start...");


		zombiesRDmale= GameObject.FindGameObjectsWithTag ("zombieRDmale");
		zombiesRDfemale=GameObject.FindGameObjectsWithTag ("zombieRDfemale");


		int zcount=1;
		int zcountall=1;
		int scount=1;

		foreach (GameObject t in zombiesRDmale)
		{


			
			// Suffixes such as Name1, Name2 make names unique within a pool; these names are the
			// keys used by the ragdoll RPCs and getNextRagdoll, so every client must produce the
			// same ones.
			t.name =t.name+scount.ToString ();
			
			dd ("zombie ragdoll name=" +t.name);		
			
			t.GetComponent<ZombieRD>().attackTarget.active=false;
			// Ragdolls start hidden and appear only when a zombie dies or a sync RPC activates
			// them.
			t.active=false;
			scount++;
			zcountall++;
		
		}
		scount=1;
		foreach (GameObject t in zombiesRDfemale)
		{
			
			
			
			t.name =t.name+scount.ToString ();
			
			dd ("zombie ragdoll name=" +t.name);		
			
			t.GetComponent<ZombieRD>().attackTarget.active=false;
			t.active=false;
			scount++;
			zcountall++;
			
		}


	}

	/// <summary>
	/// Builds ztex by drawing one texture number per zombie, then applies it, starts the agents and
	/// notifies GameManager; joining players receive the same ztex through sendZombieInfo.
	/// </summary>
	public void initZombiesMaster()
	{
		dd ("zzzzzz zombiemanager.initZombiesMaster...");


		foreach (GameObject t in zombies)
		{

			// Integer Random.Range excludes its maximum, so texnum is 1, 2 or 3, matching texture
			// indices 0 to 2 after setTexture subtracts one.
			int texnum = Random.Range (1, 4);
			
			ztex=ztex+texnum.ToString ()+",";

		}
		dd ("zzzzzzzzz tex numbers="+ztex);
		initZombieTextures ();
		initZombieAgents ();
		
		GameManager.instance.OnGotZombies ();
	}

	public void setSpeeds()
	{
		dd ("zzzzzzzzzzzzz  sending zombie speeds from master");
		foreach (GameObject z in zombies)
		{
			z.GetComponent<zombieNav>().sendSpeeds();
		}
	}


	public void shotZombie (GameObject thezombie)
	{

		int ii = 0;
		bool zfound = false;
		foreach (GameObject zp in zombies) {
		
				
				if (zp == thezombie)
				{
					zfound = true;
					break;
				}
				
		}

	}
	
	/// <summary>
	/// Runs on the client that saw the hit and only forwards the details to the master client,
	/// which alone applies damage.
	/// </summary>
	public void registerHit(string hitType,string hitModel, int hitPower, int ownerID, string ownerType,string zombiename, float mag)
	{
		dd ("zombieman.registerHit ================");
		dd ("zombie got hit:"+zombiename);
		dd ("hit type="+hitType);
		dd ("hit by player :playerID"+ownerID);
		photonView.RPC ("hitZombie", PhotonTargets.MasterClient, new object[]{ hitType,hitModel,hitPower, ownerID,ownerType,zombiename,mag});
	}
	


	//master client decides how much damage, and to which zombie
	[RPC]
	void hitZombie(string hitType,string hitModel , int hitPower,int ownerID,string ownerType,string zombiename,float mag)
	{
		
		dd (">>>>>>>>>>>>>>> RPC hitZombie zombie "+zombiename+" hittype="+hitType+" ownerID "+ownerID+" ownerType="+ownerType);



		
		bool zfound = false;
		
		GameObject thez = null;

		foreach (GameObject t in zombies)
		{

			
			if (t.name == zombiename)
			{

				zfound=true;
				thez=t;
				break;
			}
		}
		
		if (zfound)
		{
			// Damage is applied only here on the master; other clients learn of a kill through
			// killZombie.
			thez.GetComponent<ZombieProps>().takeHit (hitPower);
			
			dd ("masterclient...zombie health now ="+thez.GetComponent<ZombieProps>().health);
			if (thez.GetComponent<ZombieProps>().health <= 0)
			{
				//only give counts for attackers playerID
				if (ownerType=="player")
				{
					// Sent to all clients; each compares ownerID with its own player ID, so only
					// the killer's counters rise.
					photonView.RPC ("rpc_allocateZkills", PhotonTargets.All, ownerID);
				}
				
				
				
				//--- kill the zombie! give gun hits alot more force!
				Vector3 force=Vector3.zero;
				

				// Force depends on hit type, e.g. a car hit with mag 2 and factor 10 gives
				// forward*20 plus 60 to 120 upward; an unknown type leaves it zero, and for gun
				// kills makeRagDoll uses its own blast instead.
				if (hitType=="gun")
				{
						force=GameManager.instance.player.transform.forward*5f;
						force.y += Random.Range(10,90);
					
				}
				else if (hitType=="carHit")
				{
					force =GameManager.instance.player.transform.forward*(mag*Random.Range(5f,20f));;
					force.y +=Random.Range(60f,120f);
				}
				else if (hitType=="meleeHit")
				{

					force=GameManager.instance.player.transform.forward*80f;
					force.y +=Random.Range(10,90);
				}
				


				// The master picks the ragdoll and sends its name, so every client reuses the same
				// body.
				string rdname=getNextRagdoll(zombiename);
				// Pose is taken from the master's copy of the zombie, and every client places the
				// ragdoll there rather than at its local zombie.
				photonView.RPC ("killZombie",PhotonTargets.All,new object[]{thez.transform.position,thez.transform.rotation,zombiename,hitType,mag,force,rdname});
				
			}
		}
	}

	[RPC]
	void rpc_allocateZkills(int ownerID)
	{
		if (PhotonNetwork.player.ID == ownerID)
		{
			aa.instance.ppzkills++;
			aa.instance.ppzcoins++;
			hud.instance.showzcoins();
		}
	}

	[RPC]
	void killZombie(Vector3 pos, Quaternion rot, string zombiename,string hitType,float mag,Vector3 force,string rdname)
	{
		
		dd ("RPC killZombie="+zombiename);
		
		
		
		bool zfound = false;
		GameObject thez = null;
		foreach (GameObject t in zombies)
		{

			if (t.name == zombiename)
			{

				zfound=true;
				thez=t;
				break;
			}
		}
		
		if (zfound)
		{
			// The ragdoll copies this zombie's texture number; the zombie is then reset to full
			// health and passed to its nav component's kill.
			makeRagDoll(pos,rot,thez,hitType,mag,force,rdname);
			thez.GetComponent<ZombieProps>().reset ();
			thez.GetComponent<zombieNav>().kill ();

		}

	}
	

	private void makeRagDoll(Vector3 pos, Quaternion rot, GameObject thez,string hitType,float mag, Vector3 force,string rdname)
	{
		//delete the normal one,make a raggy
		
		
		bool zfound = false;
		Vector3 currentpos=thez.transform.position;
		Quaternion currentrot=thez.transform.rotation;
		GameObject zz = null;
		float oldtime = 111111111111111f;

		dd ("makeragdoll for zombie name="+thez.name);

		// rdname came from getNextRagdoll using the same name test, so it is searched in the same
		// pool it was picked from.
		if (thez.name.Contains ("Female"))
		{


			foreach (GameObject t in zombiesRDfemale)
			{

				if (t.name == rdname)
				{

					zz=t;
					break;
				}
			}
			


		}
		else
		{
			foreach (GameObject t in zombiesRDmale)
			{

				if (t.name == rdname)
				{
					
					zz=t;

					break;
				}
			
			}
	
		}
		
		zz.active=true;
		zz.transform.position = pos;
		zz.transform.rotation = rot;
		
		
		zz.GetComponent<ZombieRD>().setTexture (thez.GetComponent<ZombieProps>().texno);
		// Stamping the current time marks this ragdoll as most recently used, so getNextRagdoll
		// picks it last.
		zz.GetComponent<ZombieRD>().activateTime=Time.time;
		zz.active=true;
		zz.GetComponent<ZombieRD>().attackTarget.active=true;
		
		if (hitType == "gun") 
		{
			// Gun kills get a radial blast of 5000 at radius 3 with upward modifier 1 on the
			// Armature body.
			zz.transform.Find ("Armature").GetComponent<Rigidbody>().AddExplosionForce(5000,zz.transform.position,3,1);
		}
		if (hitType == "carHit" || hitType == "meleeHit") 
		{
			
			// Car and melee kills apply the master's force once as an impulse.
			zz.transform.Find ("Armature").GetComponent<Rigidbody>().AddForce(force,ForceMode.Impulse);
		}

		dd("made zombie ragdoll, hittype="+hitType);
		
	
	}
	private IEnumerator waitOneFrame()
	{
		yield return 0;
	}
	private IEnumerator waitForSecs(float secs)
	{
		yield return new WaitForSeconds (secs);
	}

	
	void Update()
	{
		if (state=="active")
		{
			// Runs at most once every checkProxTime seconds, every 5 s by default.
			if (Time.time>checkProxTimeCount)
			{
				checkProxTimeCount=Time.time+checkProxTime;
				checkProximity ();
			
			}

		}
	}
	
	
	/// <summary>
	/// An area's group is active when any tagged Player is within 150 units of its centre (250 for
	/// the base), inactive otherwise; while the local GameManager state is "dead", groups stay as
	/// they were.
	/// </summary>
	void checkProximity()
	{

		if (GameManager.instance.state=="dead")
			return;

		GameObject[] thep =  GameObject.FindGameObjectsWithTag ("Player");

		bool ztown=false;
		bool cleo=false;
		bool cabin1=false;
		bool farm=false;
		bool basebool = false;



		foreach (GameObject t in thep)
		{
			if (Vector3.Distance (t.transform.position, center_ztown.position) < 150)
				ztown = true;

			if (Vector3.Distance (t.transform.position, center_cleo.position) < 150)
				cleo = true;

			if (Vector3.Distance (t.transform.position, center_cabin1.position) < 150)
				cabin1 = true;

			if (Vector3.Distance (t.transform.position, center_farm.position) < 150)
				farm = true;

			if (Vector3.Distance (t.transform.position, center_base.position) < 250)
				basebool= true;
		}


		zombies_ztown.active = ztown;
		zombies_cleo.active = cleo;
		zombies_cabin1.active = cabin1;
		zombies_farm.active = farm;
		zombies_base.active = basebool;
			


	}




	//------------------------------------------------





	
	void dd(string msg)
	{
	}
	
	/// <summary>
	/// Picks a random waypoint of the named area; an unrecognised area returns Vector3.zero.
	/// </summary>
	public Vector3 getSpawnPoint(string zarea)
	{
		Vector3 spawnpoint = Vector3.zero;

		int theblock=0;
		if (zarea=="ztown")
		{
			theblock=UnityEngine.Random.Range(0,waypoints_ztown.Length);
			spawnpoint=waypoints_ztown[theblock].position;
		}
		
		if (zarea=="cleo")
		{
			theblock=UnityEngine.Random.Range(0,waypoints_cleo.Length);
			spawnpoint=waypoints_cleo[theblock].position;
		}
		
		if (zarea=="cabin1")
		{
			theblock=UnityEngine.Random.Range(0,waypoints_cabin1.Length);
			spawnpoint=waypoints_cabin1[theblock].position;
		}
		
		if (zarea=="farm")
		{
			theblock=UnityEngine.Random.Range(0,waypoints_farm.Length);
			spawnpoint=waypoints_farm[theblock].position;;
		}
		
		if (zarea=="base")
		{
			theblock=UnityEngine.Random.Range(0,waypoints_base.Length);
			spawnpoint=waypoints_base[theblock].position;;
		}


		return spawnpoint;
	}
	


	void initZombieTextures()
	{
		dd ("init zombie textures..."+ztex);

		char[] delimiterChars = { ',' };
		// The trailing comma yields one extra empty entry, e.g. "2,1," gives 2, 1 and ""; the loop
		// reads only as many entries as there are zombies.
		string[] numbers = ztex.Split (delimiterChars);
		int ii = 0;
		foreach (GameObject t in zombies)
		{
			dd ("init zombie texture name="+t.name+" ="+ numbers[ii]);
			int tno = int.Parse (numbers[ii]);
			t.GetComponent<ZombieProps>().setTexture (tno);
			ii++;
		}
		dd("zzzz finished zombie textures..."+ztex);

	}

	void initZombieAgents()
	{
		dd ("zzzz initzombieagents");
		//setup navmeshagents  
		foreach (GameObject t in zombies)
		{
			dd ("init zombie.agent name="+t.name);
			t.GetComponent<zombieNav>().StartUp ();
		}
		
		
		
		state = "active";

	}


	public void setTexture(SkinnedMeshRenderer skin, int texno)
	{

		// texno is 1-based: 1 selects zombieTextures[0].
		skin.material.mainTexture=zombieTextures[texno-1];

	}

	/// <summary>
	/// Applies the hit locally, then sends it to the other clients, so each client applies it once.
	/// </summary>
	public void hitRagDoll(string hitType, string hitModel , int hitPower,Vector3 contactPoint,string zombiename)
	{

		dd ("zombiemanager.hitRagDoll ================");

		hitRagDollRB(hitType,hitModel,hitPower,contactPoint,zombiename);

		photonView.RPC ("rpc_hitRagDoll",PhotonTargets.Others,new object[]{hitType,hitModel,hitPower,contactPoint,zombiename});
	}



	[RPC]
	void rpc_hitRagDoll(string hitType, string hitModel , int hitPower,Vector3 contactPoint,string zombiename)
	{
		hitRagDollRB(hitType,hitModel,hitPower,contactPoint,zombiename);
	}

	void hitRagDollRB(string hitType, string hitModel , int hitPower,Vector3 contactPoint,string zombiename)
	{

		GameObject rd = null;
		bool zfound = false;
		dd ("zombiename="+zombiename);

		// Here the pool is chosen from the ragdoll's own name, not a zombie's.
		if (zombiename.Contains ("Female"))
		{
			foreach (GameObject t in zombiesRDfemale)
			{

				if (t.name == zombiename)
				{

					rd=t;
					zfound=true;
					break;
				}
			}

		}
		else
		{
			foreach (GameObject t in zombiesRDmale)
			{

				if (t.name == zombiename)
				{

					rd=t;
					zfound=true;
					break;
				}
			}

		}

		if (zfound)
		{
			dd ("ZZZZZZZZ move rigidbody");
			Vector3 force=GameManager.instance.player.transform.forward*1000f;
			force.y +=Random.Range(-2,15);;
			
			// Blast strength is a random integer from 2500 to 4199, radius 5, upward modifier 2,
			// centred on the ragdoll.
			rd.transform.Find ("Armature").GetComponent<Rigidbody>().AddExplosionForce(Random.Range(2500,4200),rd.transform.position,5,2);
			
		}

	}

	
	//*****************  new players
	public void sendZombieInfo(int pid)
	{

		// For a newly joined player: ragdoll states and speeds go out first, then ztex is
		// broadcast with the player's ID so only that client initialises its zombies.
		dd("zzzzz new player, sending zombie info to playerID"+pid);
		//setup zombies

		sendZombieRagdollInfo ();
		setSpeeds ();

	
		photonView.RPC ("rpc_sendZombieInfo",PhotonTargets.All,new object[]{pid,ztex});

	}

	[RPC]
	void rpc_sendZombieInfo(int pid,string ztexture)
	{

		if (PhotonNetwork.player.ID==pid)
		{


			// Adopting the master's ztex before initZombieTextures gives this client the same
			// textures as everyone else.
			ztex=ztexture;
			dd ("zzzzzzzzzzz remote player me got ztex="+ztex);
			initZombieTextures ();
			initZombieAgents ();
			GameManager.instance.OnGotZombies();
		}

		if (PhotonNetwork.isMasterClient)
		{
			foreach (GameObject z in zombies)
			{
				z.GetComponent<zombieNav>().sendNewTarget();
			}
		}



	
	}




	void makeMarker(GameObject theragdoll)
	{
		
		theragdoll.GetComponent<ZombieRD>().attackTarget.active=true;
		
	}
	




	/// <summary>
	/// Sends each ragdoll's pose, active flag and attack-target flag to the other clients, which
	/// match it by pool and name.
	/// </summary>
	public void sendZombieRagdollInfo()
	{

		foreach (GameObject t in zombiesRDmale)
		{


			dd ("send zombie ragdoll name="+t.name);




			bool ma=t.GetComponent<ZombieRD>().attackTarget.active;
		
			photonView.RPC ("rpc_sendZombieRagDoll",PhotonTargets.Others,new object[]{"male",t.name,t.transform.position,t.transform.rotation,t.active,ma});

		}

		foreach (GameObject t in zombiesRDfemale)
		{


			dd ("send zombie ragdoll name="+t.name);


	
			bool ma=t.GetComponent<ZombieRD>().attackTarget.active;
		
			photonView.RPC ("rpc_sendZombieRagDoll",PhotonTargets.Others,new object[]{"female",t.name,t.transform.position,t.transform.rotation,t.active,ma});

		}

	}

	[RPC]
	void rpc_sendZombieRagDoll(string zdtype,string zdname,Vector3 pos, Quaternion rot,bool isActive,bool targactive)
	{

		if (zdtype=="male")
		{

			foreach (GameObject t in zombiesRDmale)
			{
				dd ("RPC sync MALE zombie ragdoll "+zdname+"=="+t.name+"?");

				// Only a ragdoll with the matching name is updated; a name with no match changes
				// nothing.
				if (t.name == zdname)
				{

					t.transform.position=pos;
					t.transform.rotation=rot;
					t.active=isActive;
					t.GetComponent<ZombieRD>().attackTarget.active=targactive;
					dd ("...yes");
					break;
				}

				dd ("...no");
				
			}


		}
		else
		{
			foreach (GameObject t in zombiesRDfemale)
			{
				dd ("RPC get FEMALE zombie ragdoll info "+zdname+"=="+t.name+"?");
				
				if (t.name == zdname)
				{


					t.transform.position=pos;
					t.transform.rotation=rot;
					t.active=isActive;
					t.GetComponent<ZombieRD>().attackTarget.active=targactive;
					dd ("...yes");

					break;
				}

				dd ("...no");
				
			}
		
		}


	}
	/// <summary>
	/// Returns the ragdoll with the smallest activateTime in the chosen pool, the least recently
	/// used; e.g. times 0, 12.5 and 3 select the one at 0, and ties keep the first in pool order.
	/// </summary>
	string getNextRagdoll(string zname)
	{
		GameObject zz = null;
		float oldtime = 111111111111111f;
		
		

		
		if (zname.Contains ("Female"))
		{
			
			
			foreach (GameObject t in zombiesRDfemale)
			{
				dd ("zombieRD="+t);
				float othertime = t.GetComponent<ZombieRD>().activateTime;
				
				
				if (othertime < oldtime)
				{
					oldtime = othertime;
					zz=t;
					
				
				}
				
				
			}
			
			
			
		}
		else
		{
			
			
			foreach (GameObject t in zombiesRDmale)
			{

				float othertime = t.GetComponent<ZombieRD>().activateTime;
				if (othertime < oldtime)
				{
				oldtime = othertime;
				zz=t;
				}
				
			}
			

		}

		return zz.name;
	

	}

}
