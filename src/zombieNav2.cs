/*
 * Drives one networked zombie that moves with a NavMeshAgent. On the Photon master client, each
 * frame picks a target: the nearest living player, then an active dead-player object, then a dead
 * zombie, and otherwise a waypoint. When that target changes, the master sends it to the other
 * clients by RPC. Every client then compares its distance to the target against attackDistance to
 * choose the state string locally. setState turns that string into animation, hand-trigger
 * collider, agent speed, stopping distance and sounds. StartUp relies on Start having already set
 * waypoints and the animation component.
 */
using UnityEngine;
using UnityEngine.UI;

public class zombieNav2 : Photon.MonoBehaviour
{
	NavMeshAgent agent;
	public string animlayer1 = "";
	public float walkAnimSpeed=1;
	public float runAnimSpeed=1;
	public float attackAnimSpeed=1;
	public float jumpAnimationSpeed=1;
	public float eatAnimSpeed=1;

	public float walkSpeed=1;
	public float runSpeed=1;
	public float attackSpeed=1;

	public SkinnedMeshRenderer skin;
	public GameObject handTrigger;

	/// <summary>
	/// State machine key. Update returns at once for "init", "wait" and "respawn". "dead" only
	/// waits for the master's respawn timer. Every other value is set through setState.
	/// </summary>
	public string state = "idle";

	Vector3 lastPlayerPos = Vector3.zero;
	bool closestPlayerIsDead=false;
	bool ignoringDeadZombies=false;
	public float screamDelay=1;
	/// <summary>
	/// Time.time before which the short attack scream and the surprise sound may not start again.
	/// Both share it, so one of them also delays the other.
	/// </summary>
	float screamDelayCount=1;
	float zpitch=1;
	string prevstate="";

	public int currentAnimState=5;
	float deadtimercount;
	Quaternion targetRotation;
	string currentAnimation="";
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip walkBackAnimation;
	public AnimationClip runAnimation;
	public AnimationClip hitAnimation;
	public AnimationClip eatAnimation;

	Animation zombieAnimations;
	public float checkPlayersTime = 3; // 3 second
	float checkPlayersTimeCount=0;

	/// <summary>
	/// Once Time.time passes timeIgnoreDeadZombieCount, Update sets it 25 to 60 seconds ahead and
	/// flips ignoringDeadZombies. Dead zombies are therefore considered and ignored in alternating
	/// stretches.
	/// </summary>
	float timeIgnoreDeadZombie=3;
	float timeIgnoreDeadZombieCount=0;

	public float chaseDistance=15;
	public float attackDistance=1.5f;

	public float sd;
	public Vector3 moveDirection = Vector3.zero;
	public int countPlayers;
	public Transform closestPlayer = null;
	bool havePlayers=false;

	float randomIdleTime=0;
	float randomIdleTimeCount=0;

	public float sendingTime = 3; // 3 seconds
	float sendingTimeCount=0;
	int cplayerid=0;
	bool forceFirstSync = true;

	string ctarget = "w";
	int cwaypoint=0;
	int prevwaypoint=0;
	Quaternion q;

	public Transform[] waypoints;
	Transform deadPlayerTarget;
	/// <summary>
	/// Index of the last waypoint, set in Start to waypoints.Length - 1.
	/// </summary>
	int maxWaypoint=0;
	bool respawning=false;

	public string zombieArea="ztown";
	public bool targetDead=false;
	public float minWaypointDistance=0.15f;

	public float dist;
	public string destType="waypoint";
	float rr=0;
	Vector3 tempLocalPosition;
	Vector3 tempWaypointPosition;

	GameObject[] players;
	AudioSource[] soundSources;
	AudioSource soundWalking;
	AudioSource soundAttack1;
	AudioSource soundChase1;
	AudioSource soundAttackShort;
	AudioSource soundSurpise;
	Transform playertarget;

	Vector3 dest;
	CharacterController cc;
	bool mc=false;

	float step=2.0F;
	float gravity=20.0F;

	/// <summary>
	/// setState copies this back into chaseDistance on every call, because the eat states shrink
	/// chaseDistance to a random 1 to 4.
	/// </summary>
	float origChaseDistance=0;

	Vector3 targetDir;
	Vector3 newDir;

	/// <summary>
	/// Target kind used by Update's switch and sent in RPCs: 0 waypoint, 1 living player, 2 dead
	/// player, 3 dead zombie.
	/// </summary>
	public int ttype=0;
	/// <summary>
	/// Starts at -1, which no target kind uses, so the master's first Update always treats its
	/// target as new and sends it.
	/// </summary>
	int prevtype=-1;
	Transform ttarg=null;
	Transform lasttarg=null;
	bool tnewtarg=false;


	/// <summary>
	/// Each getTargets call resets these to 1000. A category with no candidate then stays above
	/// chaseDistance and is never chosen.
	/// </summary>
	float closestPlayerDist;
	float closestDeadPlayerDist;
	float closestDeadZombieDist;

	GameObject[] deadplayers;
	GameObject[] deadzombies;
	Transform closestDeadZombie=null;
	Transform closestDeadPlayer=null;
	string cdeadzombie="";
	string cdeadplayer="";

	bool male=true;

	public Transform ztarget=null;
	public Transform zlasttarget=null;
	public int ztargettype=0;

	public int zwaypointnumber=0;
	public string ztargetname="";
	public string zstate="idle";

	/// <summary>
	/// Zombies whose object name contains "Female" get a higher voice. The AudioSource components
	/// are taken in component order and there must be at least five. The skin stays hidden and
	/// state is "init", so nothing moves until StartUp or an RPC activates the zombie.
	/// </summary>
	void Start ()
	{
		if(this.gameObject.name.Contains("Female")) { male=false; }

		origChaseDistance = chaseDistance;
		skin.enabled=false;
		dd("");
		if (zombieArea == "ztown") {
			waypoints = ZombieManager.instance.waypoints_ztown;
		}
		if (zombieArea == "cleo") {
			waypoints = ZombieManager.instance.waypoints_cleo;
		}

		soundSources = GetComponents<AudioSource>();
		soundWalking = soundSources[0];
		soundAttack1 = soundSources[1];
		soundChase1 = soundSources[2];
		soundAttackShort = soundSources[3];
		soundSurpise = soundSources[4];
		// Male pitch falls in 0.6 to 1.0 and female in 1.0 to 1.4. The walking source keeps its
		// own pitch.
		if(male) { zpitch = Random.Range(0.6f,1.0f); } else { zpitch = Random.Range(1.0f, 1.4f); }
		soundAttack1.pitch = zpitch;
		soundChase1.pitch = zpitch;
		soundAttackShort.pitch = zpitch;
		soundSurpise.pitch = zpitch;

		soundWalking.Play();

		zombieAnimations = GetComponent<Animation>();
		initZombieAnimations();

		maxWaypoint = waypoints.Length-1;
		forceFirstSync = true;

		state = "init";
	}

	/// <summary>
	/// Enables the agent on every client. Only the master randomises speeds, shows the skin and
	/// starts walking to a random waypoint. Other clients park in "wait" until a target or
	/// destination RPC arrives.
	/// </summary>
	public void StartUp()
	{
		dd("zzzzzz StartUp()");
		GetComponent<NavMeshAgent>().enabled=true;

		agent = GetComponent<NavMeshAgent>();
		if (PhotonNetwork.isMasterClient) {
			skin.enabled=true;
			// The same random offset goes to movement and animation speed so the feet stay in
			// step. For example rr = 0.2 turns walkSpeed 1 into 1.2 and walkAnimSpeed 1 into 1.2.
			// This local rr hides the field of the same name.
			float rr = Random.Range(-0.1f,0.3f);

			walkSpeed = walkSpeed + rr;
			walkAnimSpeed = walkAnimSpeed + rr;

			float rr2 = Random.Range(-0.1f,0.6f);

			runSpeed = runSpeed + rr2;
			runAnimSpeed = runAnimSpeed + rr2;

			// Attack and eat animations get half the walk offset, so rr = 0.2 adds 0.1.
			attackAnimSpeed = attackAnimSpeed + rr*0.5f;
			eatAnimSpeed = eatAnimSpeed + rr*0.5f;

			setSpeeds();

			cwaypoint = getRandomWayPoint();

			ttarg = waypoints[cwaypoint];
			zwaypointnumber = cwaypoint;
			ztarget = waypoints[zwaypointnumber];
			zlasttarget = ztarget;
			ztargetname = "waypoint";
			ztargettype=0;
			zstate="walk";

			dest = ztarget.position;
			agent.SetDestination(dest);
			setState("walk");

			tnewtarg=false;
		} else {
			state="wait";
			dd("zzzzzz not mc, set state=ready");}
	}

	/// <summary>
	/// All five clips sit on layer 1, so each CrossFade in animate fades out whichever of them was
	/// playing. Idle always runs at half speed, while the others take their configured speeds.
	/// </summary>
	void initZombieAnimations ()
	{
		dd("zzzzzz initZombieAnimations()");
		zombieAnimations[idleAnimation.name].speed=0.5f;
		zombieAnimations[idleAnimation.name].wrapMode=WrapMode.Loop;
		zombieAnimations[walkAnimation.name].wrapMode=WrapMode.Loop;
		zombieAnimations[hitAnimation.name].wrapMode=WrapMode.Loop;
		zombieAnimations[runAnimation.name].wrapMode=WrapMode.Loop;
		zombieAnimations[eatAnimation.name].wrapMode=WrapMode.Loop;

		zombieAnimations[walkAnimation.name].speed=walkAnimSpeed;
		zombieAnimations[runAnimation.name].speed=runAnimSpeed;
		zombieAnimations[hitAnimation.name].speed=attackAnimSpeed;
		zombieAnimations[eatAnimation.name].speed=eatAnimSpeed;

		zombieAnimations[idleAnimation.name].layer=1;
		zombieAnimations[walkAnimation.name].layer=1;
		zombieAnimations[runAnimation.name].layer=1;
		zombieAnimations[eatAnimation.name].layer=1;
		zombieAnimations[hitAnimation.name].layer=1;

		zombieAnimations.CrossFade(idleAnimation.name);
	}

	/// <summary>
	/// Turns toward ttarg by at most 2 radians per second on the horizontal plane, because y is
	/// zeroed. It then moves through the CharacterController with a downward gravity term added
	/// each frame.
	/// </summary>
	void movecc(){

		targetDir = ttarg.position - transform.position;
		targetDir.y = 0;

		step = 2*Time.deltaTime;
		newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0F);
		transform.rotation = Quaternion.LookRotation(newDir);

		moveDirection = transform.TransformDirection(transform.forward);
		moveDirection *= walkSpeed;
		moveDirection.y -= gravity * Time.deltaTime;
		cc.Move(moveDirection * Time.deltaTime);

	}

	void setRandomWalkSpeed(){

		rr = Random.Range(-0.1f,0.2f);

		if (agent) {
			agent.speed = walkSpeed+rr;
		}
	}

	/// <summary>
	/// Offsets runSpeed by up to ±0.45 (rr × 1.5).
	/// </summary>
	void setRandomRunSpeed(){

		rr = Random.Range(-0.3f,0.3f);

		if (agent) {
			agent.speed = runSpeed+rr*1.5f;
		}
	}

	void setRandomAttackSpeed(){

		rr = Random.Range(-0.3f,0.3f);

		if (agent) {
			agent.speed = 1;
		}
	}

	/// <summary>
	/// Scans all Player-tagged objects for the nearest one and records its PhotonView owner id. It
	/// sets havePlayers, which rpc_sendState requires, and schedules the next player check.
	/// </summary>
	public void getPlayers(){

		players = GameObject.FindGameObjectsWithTag("Player");
		float dist=100000;
		countPlayers = 0;

			foreach (GameObject player in players) {
				countPlayers++;
				
				float playerDist = Vector3.Distance (transform.position, player.transform.position);
				if (playerDist < dist) {

					dist = playerDist;
					closestPlayer = player.transform;
					cplayerid = player.GetComponent<PhotonView>().ownerId;
				}
			}
			dd ("closest player ="+closestPlayer+" id="+cplayerid+" at time "+Time.time);

		playertarget = closestPlayer.transform;
		havePlayers=true;
		checkPlayersTimeCount = Time.time + checkPlayersTime;
	}

	/// <summary>
	/// Sends to all clients, including this one. Receivers other than the master also snap to the
	/// sender's position and rotation.
	/// </summary>
	public void setDest(){
		photonView.RPC ("sendDest", PhotonTargets.All, dest,transform.position,transform.rotation,state);
	}

	/// <summary>
	/// Applies a destination and state from the master. A client still in "wait" becomes visible
	/// here. The pose is overwritten only on non-master clients, and only once the agent exists.
	/// </summary>
	[RPC]
	void sendDest (Vector3 ddest, Vector3 curpos, Quaternion currot, string dstate) {

		dd("rpc_sendDest got state="+dstate);
		dest = ddest;
		if (agent) {
			if(state=="wait") skin.enabled=true;
			agent.SetDestination(dest);

			if (!PhotonNetwork.isMasterClient) {
				transform.position = curpos;
				transform.rotation = currot;
			}
		}

		tnewtarg = false;
		setState(dstate);
	}

	/// <summary>
	/// The single place that turns a state string into behaviour. Every call first restores
	/// chaseDistance, then the matching case sets animation, collider, agent speed and stopping
	/// distance, then sound. Unknown strings change only state and chaseDistance.
	/// </summary>
	void setState(string thestate){

		state = thestate;
		dd ("zzzzzz setstate="+state+" ...time="+Time.time);

		chaseDistance=origChaseDistance;

		if (state != prevstate) {
			prevstate = state;
		}

		switch (state) {
		case "eatdeadplayer":
				// The hand trigger is enabled only in "attackplayer" and is switched off in every
				// other listed state.
				handTrigger.GetComponent<Collider>().enabled=false;
				// Forces the eat clip to speed 3, overriding eatAnimSpeed until setAnimSpeeds runs
				// again.
				zombieAnimations[eatAnimation.name].speed = 3;
				animate("eat");
				if (agent) {
					agent.speed = 0.7f;
					agent.stoppingDistance=0.01f;
				}
				// Integer Random.Range excludes its upper bound, so this gives 1, 2, 3 or 4 while
				// eating.
				chaseDistance=Random.Range(1,5);
			break;



		case "eatdeadzombie":
				handTrigger.GetComponent<Collider>().enabled=false;
				animate("eat");
				if (agent) {
					agent.speed = 0.3f;
					agent.stoppingDistance=0.4f;
				}
				chaseDistance=Random.Range(1,5);
			break;
			

		case "attackplayer":
			animate("attack");
			handTrigger.GetComponent<Collider>().enabled=true;
			setRandomAttackSpeed();
			if (agent) {
				agent.speed = 0.3f;
				agent.stoppingDistance=1.1f;
			}
			playsound("attack");
			break;



		case "chaseplayer":
			animate("run");
			handTrigger.GetComponent<Collider>().enabled=false;
			setRandomRunSpeed();
			if (agent) {
				agent.speed = runSpeed;
				agent.stoppingDistance=1.2f;
			}
			playsound ("surprise");
			playsound ("chase");
			break;



		case "chasedeadplayer":
			animate("run");
			handTrigger.GetComponent<Collider>().enabled=false;
			setRandomRunSpeed();
			if (agent) {
				agent.speed=runSpeed;
				agent.stoppingDistance=1.2f;
			}
			playsound ("chase");
			break;

		case "chasedeadzombie":
			animate("walk");
			handTrigger.GetComponent<Collider>().enabled=false;
			setRandomRunSpeed();
			if (agent) {
				agent.speed = walkSpeed;
				agent.stoppingDistance=1.2f;
			}
			playsound ("chase");
			break;
		



		case "walk":
			animate("walk");
			handTrigger.GetComponent<Collider>().enabled=false;
			if (agent) {
				agent.speed=walkSpeed;
				agent.stoppingDistance=0.2f;
			}
			playsound ("walk");
			break;


		case "idle":
			animate("idle");
			handTrigger.GetComponent<Collider>().enabled=false;
			if (agent) {
				agent.speed=0;
				agent.stoppingDistance=0.2f;
			}
			break;



		case "respawn":
			handTrigger.GetComponent<Collider>().enabled=false;
			if (agent) {
				agent.speed=0;
				agent.stoppingDistance=0.2f;
			}
			break;
		}

		// Mirrors the agent's stopping distance into the public sd field.
		if (agent) {
			sd = agent.stoppingDistance;
		}
	}

	/// <summary>
	/// Sends the master's pose, state and target ids to the other clients only.
	/// </summary>
	public void sendState(){
		photonView.RPC ("rpc_sendState", PhotonTargets.Others, transform.position, transform.rotation, state, ctarget, cplayerid,cwaypoint);
	}

	/// <summary>
	/// Ignored until getPlayers has filled the players array. The pose is corrected only when the
	/// local copy has drifted more than 5 units, so small differences do not cause snapping. The
	/// player id is resolved against the cached array, and if no owner matches, the previous
	/// closestPlayer stays.
	/// </summary>
	[RPC]
	void rpc_sendState(Vector3 pos, Quaternion rot, string thestate, string thetarget,int theplayerid, int thewaypoint)
	{
		dd ("rpc_sendState....get zombie state from MC:"+thestate+" target="+thetarget+" playerid="+theplayerid+" wp="+thewaypoint);

		if (!havePlayers) {dd("zombie rpc no players");return;}

		if (Vector3.Distance(pos,transform.position) > 5) {
			transform.position = pos;
			transform.rotation = rot;
		}
		ctarget = thetarget;


		// The waypoint index comes from the network, so it is range-checked before use.
		if (isWaypointIndex(thewaypoint)) {
			cwaypoint = thewaypoint;
		}
		if (theplayerid != cplayerid) {
			cplayerid = theplayerid;
			foreach (GameObject player in players) {
				if (player.GetComponent<PhotonView>().ownerId == cplayerid) {
					closestPlayer = player.transform;
					playertarget = player.transform;
					break;
				}
			}
		}
		setState(thestate);
	}

	void dd(string msg)
	{
	}

	public void sendSpeeds(){
		photonView.RPC ("rpc_sendSpeeds", PhotonTargets.Others,walkSpeed,walkAnimSpeed,runSpeed,runAnimSpeed,attackAnimSpeed);
	}

	/// <summary>
	/// Copies the master's base speeds and reapplies animation speeds. eatAnimSpeed is not sent, so
	/// the receiver keeps its own value.
	/// </summary>
	[RPC]
	void rpc_sendSpeeds(float wspeed, float wanimspeed, float rspeed, float ranimspeed, float aanimspeed){
		walkSpeed=wspeed;
		walkAnimSpeed=wanimspeed;
		runSpeed=rspeed;
		runAnimSpeed=ranimspeed;
		attackAnimSpeed=aanimspeed;
		setSpeeds();
	}


	void setSpeeds(){

		setAnimSpeeds(walkAnimSpeed,runAnimSpeed,attackAnimSpeed,eatAnimSpeed);
	}

	/// <summary>
	/// Keeps the looping sources consistent with the state. Walk stops the attack and chase loops,
	/// and chase, attack and eat stop the walking loop.
	/// </summary>
	void playsound(string thesound){
		switch (thesound) {
		case "attack":
				if(soundWalking.isPlaying)soundWalking.Stop();
				if(!soundChase1.isPlaying) soundChase1.Play();
				// The short scream plays only when the attack loop is restarting and
				// screamDelayCount has passed. It then blocks further screams for 1 to 3 whole
				// seconds, since integer Range(1,4) gives 1 to 3.
				if(!soundAttack1.isPlaying) {
					soundAttack1.Play();
					if(Time.time>screamDelayCount) {
					screamDelayCount = Time.time + Random.Range (1, 4);
					soundAttackShort.Play();
				}
			}
				break;

		case "chase":
				if(soundWalking.isPlaying)soundWalking.Stop();
				if(soundAttack1.isPlaying) soundAttack1.Stop();
				if(!soundChase1.isPlaying) soundChase1.Play();
				break;

		case "walk":
				if(soundAttack1.isPlaying)soundAttack1.Stop();
				if(soundChase1.isPlaying) soundChase1.Stop();
				if(!soundWalking.isPlaying) soundWalking.Play();
				break;

		case "eat":
				if(soundWalking.isPlaying)soundWalking.Stop();
				if(!soundChase1.isPlaying) soundChase1.Play();
				if(!soundAttack1.isPlaying) {
					soundAttack1.Play();
				if(Time.time>screamDelayCount) {
					screamDelayCount = Time.time + Random.Range (1, 4);
					soundAttackShort.Play();
				}
				}
				dd("playing sound attack..");
				break;

		case "surprise":
			if(!soundSurpise.isPlaying && Time.time > screamDelayCount)
			{
					screamDelayCount = Time.time + Random.Range (1, 4);
				// Varies the surprise pitch by ±0.2 around this zombie's voice pitch, so the
				// scream differs each time.
				soundSurpise.pitch = zpitch+Random.Range(-0.2f,0.2f);
				soundSurpise.Play();}
			dd ("played surpise sound");break;
		}
	}

	/// <summary>
	/// Returns 0 to Length - 1, because the integer upper bound is excluded. Callers index the
	/// array with it directly, so at least one waypoint is needed.
	/// </summary>
	int getRandomWayPoint (){
		return Random.Range (0, waypoints.Length );
	}

	bool isWaypointIndex(int index){
		return waypoints != null && index >= 0 && index < waypoints.Length;
	}

	/// <summary>
	/// Parks the zombie at the world origin, and the "respawn" state makes Update skip it until
	/// endRespawn.
	/// </summary>
	public void startRespawn(){
		respawning = true;
		transform.position = Vector3.zero;
		stopAllSounds();
		setState("respawn");
	}

	/// <summary>
	/// The master picks a random waypoint, teleports there, walks on and broadcasts the new
	/// waypoint target. Other clients idle until that target RPC arrives.
	/// </summary>
	public void endRespawn(){
		respawning = false;
		if(PhotonNetwork.isMasterClient) {

		cwaypoint = getRandomWayPoint();
		ttarg = waypoints[cwaypoint];
		transform.position = ttarg.position;
		dest = ttarg.position;
		agent.SetDestination(dest);
		setState("walk");
		ttype=0;
		sendNewTarget();
	} else {
			setState("idle");
			animate("idle");
		}
	}

	/// <summary>
	/// Stops four of the five sources; the surprise source is not stopped here.
	/// </summary>
	void stopAllSounds(){
		soundWalking.Stop();
		soundAttack1.Stop();
		soundChase1.Stop();
		soundAttackShort.Stop();
	}

	/// <summary>
	/// Records the requested name even when it matches no case, in which case the clip does not
	/// change. currentAnimState receives a per-animation code.
	/// </summary>
	void animate (string theanimation)
	{
		currentAnimation = theanimation;

		switch (theanimation) {
		case "idle":
				zombieAnimations[idleAnimation.name].layer=1;
				zombieAnimations.CrossFade(idleAnimation.name);
		currentAnimState = 5;
			break;

		case "attack":
				zombieAnimations.CrossFade(hitAnimation.name);
				currentAnimState = 6;
				break;

		case "walk":
				zombieAnimations.CrossFade(walkAnimation.name);
				
				currentAnimState = 15;
			break;

		case "run":
				zombieAnimations.CrossFade(runAnimation.name);
				
				currentAnimState = 17;
			break;

		case "eat":
				zombieAnimations.CrossFade(eatAnimation.name);
				
				currentAnimState = 18;
				break;
		}

	}

	/// <summary>
	/// Measures on the horizontal plane so height differences do not block arrival. Arrival means
	/// being within minWaypointDistance plus the stopping distance, for example 0.15 + 0.2 = 0.35
	/// while walking.
	/// </summary>
	void checkWaypoint(){
			tempLocalPosition = transform.position;
			tempLocalPosition.y = 0;
			tempWaypointPosition = waypoints [cwaypoint].position;
			tempWaypointPosition.y = 0;

			if (Vector3.Distance (tempLocalPosition, tempWaypointPosition) <= minWaypointDistance + agent.stoppingDistance) {
				if (cwaypoint == maxWaypoint) {
					cwaypoint = 0;
				}else{cwaypoint++;}

			// The next waypoint is random and may equal the current one. In that case Update sees
			// no index change and sends no new target.
			cwaypoint = getRandomWayPoint ();

			}
	}

	/// <summary>
	/// Runs at most once every checkPlayersTime seconds. With no players it returns with
	/// closestPlayer null. Otherwise it reads the nearest player's NetworkPlayerMove state to see
	/// whether that player is dead.
	/// </summary>
	void checkPlayers(){

		if (Time.time > checkPlayersTimeCount) {
			dd ("checkPlayers..........");
			checkPlayersTimeCount = Time.time + checkPlayersTime;

			players = GameObject.FindGameObjectsWithTag("Player");
			float dist=100000;
			countPlayers = players.Length;
			closestPlayer = null;
			if (countPlayers==0) {return;}

			foreach (GameObject player in players) {
				countPlayers++;

				
				float playerDist = Vector3.Distance (transform.position, player.transform.position);
				if (playerDist < dist) {

					dist = playerDist;
					closestPlayer = player.transform;
					cplayerid = player.GetComponent<PhotonView>().ownerId;
					closestPlayerDist = playerDist;
				}
			}
			

			closestPlayerIsDead = closestPlayer.GetComponent<NetworkPlayerMove>().state == "dead";
			lastPlayerPos = closestPlayer.position;

			if (closestPlayerIsDead) {dd("DEAD PLAYER.........");}

		}

	}

	/// <summary>
	/// Refreshes the three candidate targets for the master: living players, dead-player objects
	/// whose deadplayer state is "active", and every dead zombie. When a category has no candidate,
	/// its distance stays at 1000. closestPlayer and closestDeadPlayer may then still hold an older
	/// transform, but the distance keeps it from being chosen.
	/// </summary>
	void getTargets(){

		closestPlayerDist = 1000;
		closestDeadPlayerDist = 1000;
		closestDeadZombieDist = 1000;

		// check for player
		countPlayers = 0;
		players = GameObject.FindGameObjectsWithTag("Player");
		float dist=100000;

		foreach (GameObject player in players) {
			if(player.GetComponent<NetworkPlayerMove>().state!="dead") {
				countPlayers++;
				float playerDist = Vector3.Distance (transform.position, player.transform.position);
				if (playerDist < dist) {
					dist = playerDist;
					closestPlayer = player.transform;
					cplayerid = player.GetComponent<PhotonView>().ownerId;
					closestPlayerDist = playerDist;
				}
			}
		}

		//get deadplayer
		deadplayers = GameObject.FindGameObjectsWithTag("deadplayer");
		dist=100000;
		foreach (GameObject deadplayer in deadplayers) {
			if (deadplayer.GetComponent<deadplayer>().state == "active") {
				float playerDist = Vector3.Distance (transform.position, deadplayer.transform.position);
				if (playerDist < dist) {

					dist = playerDist;
					closestDeadPlayer = deadplayer.transform;
					cdeadplayer = deadplayer.name;
					closestDeadPlayerDist = playerDist;
				}
			}
		}

		//get dead zombies
			dist=100000;
			closestDeadZombie=null;
			deadzombies = GameObject.FindGameObjectsWithTag("deadzombie");
			foreach (GameObject deadzombie in deadzombies) {

					float zombieDist = Vector3.Distance (transform.position, deadzombie.transform.position);
					if (zombieDist < dist) {

						dist = zombieDist;
						closestDeadZombie = deadzombie.transform;
						cdeadzombie = deadzombie.name;
						closestDeadZombieDist = zombieDist;
					}
			}
	}

	/// <summary>
	/// Waypoint targets send an empty name because receivers use the index. Other kinds send the
	/// GameObject name, which the receiver resolves with GameObject.Find. That returns the first
	/// match, so objects with the same name can resolve to a different target.
	/// </summary>
	public void sendNewTarget(){
		dd ("mc SEND NEWTARGET...");

		string targetName = "";
		if (ttype == 0) {
		} else if (ttype == 1) {
			targetName = closestPlayer.name;
		} else if (ttype == 2) {
			targetName = closestDeadPlayer.name;
		} else if (ttype == 3) {
			targetName = closestDeadZombie.name;
		}

		photonView.RPC ("rpc_sendNewTarget", PhotonTargets.Others, transform.position,transform.rotation,ttype,cwaypoint,targetName,state);
	}

	/// <summary>
	/// Ignored in "init". The first one received in "wait" shows the skin and switches to "active",
	/// which lets Update run. An unknown waypoint or missing object returns before the pose is
	/// applied.
	/// </summary>
	[RPC]
	void rpc_sendNewTarget(Vector3 cpos, Quaternion crot, int ctype, int xwaypoint, string cname, string cstate){

		if (state == "init") return;

		if (agent) {
			if(state=="wait") {skin.enabled=true; state="active"; }

			ttype = ctype;

			if (ttype == 0) {
				if (!isWaypointIndex(xwaypoint)) return;
				ttarg = waypoints[xwaypoint];
				cwaypoint = xwaypoint;
			} else if (ttype == 1) {
				GameObject o = GameObject.Find(cname); 
				if (o == null) return;
				ttarg = o.transform;
				dd ("set player ttarg="+ttarg);
			} else if (ttype == 2) {
				GameObject o = GameObject.Find(cname); 
				if (o == null) return;
				ttarg = o.transform;
			} else if (ttype == 3) {
				GameObject o = GameObject.Find(cname); 
				if (o == null) return;
				ttarg = o.transform;
			}

			dd ("zzzzz rpc_sendNewTarget ttype="+ttype+" ttarg="+ttarg);

			transform.position = cpos;
			transform.rotation = crot;
		}
	}

	///////////////////////////////////////////////////////////////////////////////////
	///////////////////////////////////////////////////////////////////////////////////

	void Update2(){

		// Alternative per-frame logic with a fixed priority: attack player, chase player, eat then
		// chase a dead player, dead zombies limited to once per 10 seconds, and otherwise
		// waypoints. It sends a target only when a state change set tnewtarg.
		if (state == "init" || state=="wait" || state=="respawn"){ return;}


		if (PhotonNetwork.isMasterClient)
		{
			getTargets();

			if (closestPlayerDist < attackDistance) {
					if (state != "attackplayer") {
						setState("attackplayer");
						ttarg = closestPlayer;
						dest = ttarg.position;
						tnewtarg=true;
						ttype=1;
					}
				}else if (closestPlayerDist < chaseDistance) {
					if (state != "chaseplayer") {
						setState("chaseplayer");
						ttarg = closestPlayer;
						dest = ttarg.position;
						tnewtarg=true;
					ttype=1;
					} else {
						ttarg = closestPlayer;
					dest = ttarg.position;
					agent.SetDestination(dest);
					ttype=1;
					}
				} else if (closestDeadPlayerDist < attackDistance) {
					if (state != "eatdeadplayer") {
						setState("eatdeadplayer");
						ttarg = closestDeadPlayer;
					dest = ttarg.position;
					tnewtarg=true;
					ttype=2;
					}
				} else if (closestDeadPlayerDist < chaseDistance) {
					if (state != "chasedeadplayer") {
						setState("chasedeadplayer");
						ttarg = closestDeadPlayer;
						dest = ttarg.position;
						tnewtarg=true;
					ttype=2;
					} else {
					ttarg = closestDeadPlayer;
					dest = ttarg.position;
					agent.SetDestination(dest);
					ttype=2;
					}
				} else if (closestDeadZombieDist < attackDistance) {
					// Taking a dead-zombie target pushes the next allowed one 10 seconds out. In
					// between, the zombie falls back to its waypoint.
					if (Time.time > timeIgnoreDeadZombieCount) {
						timeIgnoreDeadZombieCount = Time.time + 10;
						if (state != "eatdeadzombie") {
							setState("eatdeadzombie");
							ttarg = closestDeadZombie;
						dest = ttarg.position;
						tnewtarg=true;
						ttype=3;
						}
					} else {
						if (state != "walk") {
							setState("walk");
							ttarg = waypoints[cwaypoint];
						dest = ttarg.position;
						tnewtarg=true;
						ttype=0;
						}
						checkWaypoint();
					}
				} else if (closestDeadZombieDist < chaseDistance) {
						if (Time.time > timeIgnoreDeadZombieCount) {
						timeIgnoreDeadZombieCount = Time.time + 10;
							if (state != "chasedeadzombie") {
								setState("chasedeadzombie");
								ttarg = closestDeadZombie;
							dest = ttarg.position;
							tnewtarg=true;
					ttype=3;
							} else {
								ttarg = closestDeadZombie;
							dest = ttarg.position;
								agent.SetDestination(dest);
						ttype=3;
							}
						} else {
						if (state != "walk") {
							setState("walk");
							ttarg = waypoints[cwaypoint];
							dest = ttarg.position;
							tnewtarg=true;
							ttype=0;
						}
							checkWaypoint();
						}
				} else {
					if (state != "walk") {
						setState("walk");
						ttarg = waypoints[cwaypoint];
					dest = ttarg.position;
					tnewtarg=true;
					ttype=0;
				}
					checkWaypoint();
				}
			
		// Destination changes on state switches are applied once here. States that keep their
		// target call SetDestination inside their own branch.
		if (tnewtarg) agent.SetDestination(dest);
		}
		Vector3 forward = transform.TransformDirection(Vector3.forward) * 60;

		if (PhotonNetwork.isMasterClient) {			
			if(tnewtarg) {
				sendNewTarget();
				tnewtarg=false;
			}
		}

		if (!ttarg) return;

		switch(state) {
			case "walk":
				break;

			case "chasedeadplayer":
				break;

			case "chaseplayer":
				dest = ttarg.position;
			agent.SetDestination(dest);
			break;

		case "attackplayer":
			targetRotation = Quaternion.LookRotation(ttarg.position - transform.position, Vector3.up);
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 2);
			dest = ttarg.position;
			agent.SetDestination(dest);
			break;

		case "eatdeadplayer":
			dest = ttarg.position;
			agent.SetDestination(dest);
			break;

		case "eatdeadzombie":
			targetRotation = Quaternion.LookRotation(ttarg.position - transform.position, Vector3.up);
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 2);
			dest = ttarg.position;
			agent.SetDestination(dest);
			break;
		}
	}

	/// <summary>
	/// Stops the agent, hides the body and parks it at the origin. Only the master starts the
	/// 3-second respawn timer that Update checks in the "dead" state.
	/// </summary>
	public void kill(){
		dd ("zombienav kill");
		state = "dead";
		agent.Stop();
		skin.enabled=false;
		stopAllSounds();
		transform.position = Vector3.zero;

		if (PhotonNetwork.isMasterClient) {
			deadtimercount = Time.time + 3;
		}
	}

	///////////////////////////////////////////////////////
	///////////////////////////////////////////////////////
	///////////////////////////////////////////////////////
	///////////////////////////////////////////////////////

	void respawn(){

		// The spawn and destination waypoints are drawn independently and may coincide. The
		// texture number is 1 to 3 because the integer upper bound is excluded.
		dd ("mc respawn");
		int nwp = Random.Range(0,waypoints.Length);
		int cwp = Random.Range(0,waypoints.Length);

		int newtexture = Random.Range (1,4);

		photonView.RPC ("rpc_respawn", PhotonTargets.All, cwp,nwp,newtexture);
	}

	/// <summary>
	/// Runs on every client. Both indices are validated before anything changes. The agent is
	/// disabled while the transform teleports to the spawn waypoint, then re-enabled, given the
	/// destination and resumed after the Stop in kill.
	/// </summary>
	[RPC]
	void rpc_respawn(int cwp, int nwp, int newtexture){
		dd ("RPC respawn");
		if (!isWaypointIndex(cwp) || !isWaypointIndex(nwp)) return;


		transform.GetComponent<ZombieProps>().setTexture(newtexture);
		agent.enabled=false;
		cwaypoint=nwp;

		ttarg = waypoints[cwaypoint];
		ttype = 0;

		transform.position = waypoints[cwp].position;
		agent.enabled=true;
		agent.SetDestination(ttarg.position);
		agent.Resume();
		skin.enabled=true;
		setState("walk");
	}

	/// <summary>
	/// Stores the four animation speeds and pushes them onto their clips. The idle clip keeps the
	/// fixed 0.5 set at initialisation.
	/// </summary>
	void setAnimSpeeds(float wanimspeed, float ranimspeed, float aanimspeed, float eanimspeed){
		walkAnimSpeed=wanimspeed;
		runAnimSpeed=ranimspeed;
		attackAnimSpeed=aanimspeed;
		eatAnimSpeed=eanimspeed;
		zombieAnimations[walkAnimation.name].speed=walkAnimSpeed;
		zombieAnimations[runAnimation.name].speed=runAnimSpeed;
		zombieAnimations[hitAnimation.name].speed=attackAnimSpeed;
		zombieAnimations[eatAnimation.name].speed=eatAnimSpeed;
	}

	///////////////////////////////////////////////////////
	///////////////////////////////////////////////////////
	///////////////////////////////////////////////////////

void Update ()
	{
		// The main per-frame loop. The master chooses and broadcasts the target. Every client then
		// turns toward ttarg and picks the state from its own distance to it.
		if (state == "init" || state=="wait" || state=="respawn") {
			if(!PhotonNetwork.isMasterClient) dd ("state="+state);
			return;
		}
		if (state == "dead") {
			dd ("zombienav update dead");
			if (!PhotonNetwork.isMasterClient) return;
			dd ("zombienav update dead time="+deadtimercount);
			// Once the delay has passed, the master calls respawn and carries on into the
			// targeting logic below in the same frame. Non-master clients simply wait.
			if (Time.time > deadtimercount) {
				dd ("zombienav update dead respawn?");
				respawn(); } else return;

		}

		if (PhotonNetwork.isMasterClient) {

			getTargets ();
			if (Time.time > timeIgnoreDeadZombieCount) {
					timeIgnoreDeadZombieCount = Time.time + Random.Range (25f, 60f);
				ignoringDeadZombies = !ignoringDeadZombies;
			}

			// Priority order: a living player within chaseDistance, then a dead player, then a
			// dead zombie unless the current stretch ignores them, then waypoints.
			if (closestPlayerDist < chaseDistance) {
				ttype = 1;
				ttarg = closestPlayer;
			} else if (closestDeadPlayerDist < chaseDistance) {
				ttype = 2;
				ttarg = closestDeadPlayer;
			} else if (closestDeadZombieDist < chaseDistance) {
				if(ignoringDeadZombies) {
					checkWaypoint();
					ttarg = waypoints[cwaypoint];
					ttype=0;
				} else {
					ttype = 3;
					ttarg = closestDeadZombie;
				}

			} else {
				checkWaypoint();
				ttarg = waypoints[cwaypoint];
				ttype = 0;
			}

			// A target counts as new when the transform, the kind or, for waypoints, the index
			// changes. Any of these makes the master send exactly one sendNewTarget.
			if (ttarg != lasttarg) {
				tnewtarg=true;
				lasttarg = ttarg;
			}

			if (ttype != prevtype) {
				prevtype = ttype;
				tnewtarg=true;
			} else if (ttype == 0) {
				if (cwaypoint != prevwaypoint){ 
					prevwaypoint = cwaypoint;
					tnewtarg=true;
				}
			}

			if (tnewtarg) {
				tnewtarg = false;
				sendNewTarget();
			}
		}


		if (!ttarg) return;

		// Turns toward the target with a Slerp factor of 2 × deltaTime each frame. This happens on
		// every client, including those that only received the target.
		targetRotation = Quaternion.LookRotation(ttarg.position - transform.position, Vector3.up);
		transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime * 2);

		if (!PhotonNetwork.isMasterClient) {
			dd ("zombienav update....."+"..ttype="+ttype+", ttarg="+ttarg+" state="+state);
		}

		switch (ttype) {

			case 0: //waypoint
				if (state != "walk") {
					agent.SetDestination(ttarg.position);
					setState("walk");
				}
				agent.SetDestination(ttarg.position);
				break;
				
			case 1: //player
				// With attackDistance 1.5, a player 1.2 away triggers "attackplayer" and one 3
				// away triggers "chaseplayer". setState runs only on a change, so sounds and
				// cross-fades are not restarted every frame.
				dist = Vector3.Distance (transform.position, ttarg.position);
				if (dist < attackDistance) { 
					if (state != "attackplayer")
						setState ("attackplayer"); 
				} else {
					if (state != "chaseplayer")
						setState ("chaseplayer"); 
				}
				// Re-issued every frame so a moving player is tracked.
				agent.SetDestination(ttarg.position);
				break;
				
			case 2: //deadplayer
				dist = Vector3.Distance (transform.position, ttarg.position);
				if (dist < attackDistance) { 
					if (state != "eatdeadplayer")
						setState ("eatdeadplayer"); 
				} else {
					if (state != "chasedeadplayer")
						setState ("chasedeadplayer");  
				}
				agent.SetDestination(ttarg.position);
				break;
				
			case 3: //deadzombie
				dist = Vector3.Distance (transform.position, ttarg.position);
				if (dist < attackDistance) { 
					if (state != "eatdeadzombie")
						setState ("eatdeadzombie");  
				} else {
					if (state != "chasedeadzombie")
						setState ("chasedeadzombie");  
				}
				agent.SetDestination(ttarg.position);
				break;
			}


		Vector3 forward = transform.TransformDirection(Vector3.forward) * 60;
	}

}
