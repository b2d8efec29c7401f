/*
 * Drives one networked zombie: the master client chooses where it goes and tells the other
 * clients, which mirror those choices. On the master, each Update calls getTargets to find the
 * nearest live player, active dead player and dead zombie. It then picks a target type by distance
 * and priority, and sends changes through sendNewTarget to rpc_sendNewTarget on the other clients.
 * Every client passes the resulting state name to setState, which sets the animation, the sounds,
 * the agent speed and stopping distance, and the hand collider. The lifecycle runs init, then wait
 * or walk after StartUp, then the chase and eat states, then dead after kill, then rpc_respawn
 * back to walk.
 */
using UnityEngine;

//
//			states:	idle, walk, chaseplayer*, attackplayer*, chasedeadplayer*, eatdeadplayer*, eatdeadzombie, 
//
//			* => can only happen when MC finds player near zombie
//
//

public class zombieNav : Photon.MonoBehaviour {

	/// <summary>
	/// Stays null until StartUp, so the agent code in setState and the RPC handlers checks it first
	/// and skips the agent while it is null.
	/// </summary>
	NavMeshAgent agent;
	public SkinnedMeshRenderer skin;
	public GameObject handTrigger;

	public string animlayer1 = "";
	/// <summary>
	/// Update returns early in "init", "wait" and "respawn". The other values are the names handled
	/// by setState, plus "dead", which kill sets.
	/// </summary>
	public string state = "idle";
	/// <summary>
	/// Sent to other clients by sendState and stored by rpc_sendState.
	/// </summary>
	string ctarget = "w";

	bool closestPlayerIsDead;
	/// <summary>
	/// Flipped by Update at random intervals of 25 to 60 seconds. While true, a nearby dead zombie
	/// is passed over for waypoint walking.
	/// </summary>
	bool ignoringDeadZombies;

	public string zombieArea = "ztown";

	bool sendit;
	bool closestPlayerInCar;
	Vector3 lastPlayerPos = Vector3.zero;

	Vector3 targ = Vector3.zero;
	string currentAnimation = "";
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip walkBackAnimation;
	public AnimationClip runAnimation;
	public AnimationClip hitAnimation;
	public AnimationClip eatAnimation;

	float sendTimeCount;
	float deadtimercount;
	Quaternion targetRotation;
	float fieldOfViewAngle = 260f;
	float checkPlayersTimeCount;
	float timeIgnoreDeadZombieCount;

	public float walkAnimSpeed = 1f;
	public float runAnimSpeed = 1f;
	public float attackAnimSpeed = 1f;
	public float jumpAnimationSpeed = 1f;
	public float eatAnimSpeed = 1f;
	public float sendTime = 1f;
	public float walkSpeed = 1f;
	public float runSpeed = 1f;
	public float attackSpeed = 1f;
	public float screamDelay = 1f;
	/// <summary>
	/// One time gate shared by the short attack scream and the surprise sound, so playing one
	/// blocks the other until the gate passes.
	/// </summary>
	float screamDelayCount = 1f;
	float zpitch = 1f;
	public float sd;
	string prevstate = "";

	Animation zombieAnimations;
	public int currentAnimState = 5;

	public float checkPlayersTime = 3f;
	float timeIgnoreDeadZombie = 3f;
	/// <summary>
	/// setState resets this to origChaseDistance on every call, and the eat states then shrink it
	/// to 2 to 4. For example, while eating with chaseDistance 3, a live player 10 units away no
	/// longer takes priority.
	/// </summary>
	public float chaseDistance = 15f;
	/// <summary>
	/// In Update, a target of type 1, 2 or 3 nearer than this switches the zombie from chasing to
	/// attacking or eating. With the agent stopping at 1.2 in the chase states, the zombie ends up
	/// inside the default 1.5.
	/// </summary>
	public float attackDistance = 1.5f;
	public float sendingTime = 3f;
	bool forceFirstSync = true;
	/// <summary>
	/// Added to the agent's stopping distance in checkWaypoint. In walk that gives 0.15 + 0.2 =
	/// 0.35 units as the arrival radius.
	/// </summary>
	public float minWaypointDistance = 0.15f;

	public Vector3 moveDirection;
	public string destType = "waypoint";
	public int countPlayers;


	public Transform closestPlayer;
	bool havePlayers;
	float randomIdleTime ;
	float randomIdleTimeCount;
	float sendingTimeCount;
	int cplayerid;
	int cwaypoint;
	int prevwaypoint;
	float step = 2f;
	Quaternion q;
	float gravity = 20f;
	/// <summary>
	/// Starts at -1 because ttype is only ever 0 to 3, so the first master Update always counts as
	/// a type change and sends a target.
	/// </summary>
	int prevtype = -1;
	public Transform[] waypoints;
	Transform deadPlayerTarget;
	int maxWaypoint;
	bool respawning;
	string cdeadzombie = "";
	string cdeadplayer = "";

	bool male = true;

	public  bool targetDead;
	public float dist;
	float rr;
	Vector3 tempLocalPosition;
	Vector3 tempWaypointPosition;
	GameObject[] players;
	AudioSource[] soundSources;
	AudioSource soundWalking;
	AudioSource soundAttack1;
	AudioSource soundChase1;
	AudioSource soundAttackShort;
	AudioSource soundSurpise;
	AudioSource soundEat;
	Transform playertarget;
	Vector3 dest;
	CharacterController cc;
	bool mc ;
	/// <summary>
	/// Holds the configured value, so the shrunk chaseDistance of the eat states can be restored.
	/// </summary>
	float origChaseDistance;
	Vector3 targetDir;
	Vector3 newDir;

	/// <summary>
	/// Target type: 0 is a waypoint, 1 a live player, 2 a dead player and 3 a dead zombie. This
	/// matches how sendNewTarget and rpc_sendNewTarget read it.
	/// </summary>
	public int ttype;
	Transform ttarg;
	/// <summary>
	/// The last target seen by the master; Update compares ttarg with it to detect a new target.
	/// </summary>
	Transform lasttarg;
	int tid;
	bool tnewtarg;

	float closestPlayerDist;
	float closestDeadPlayerDist;
	float closestDeadZombieDist;
	GameObject[] deadplayers;
	GameObject[] deadzombies;
	Transform closestDeadZombie;
	Transform closestDeadPlayer;

	/// <summary>
	/// StartUp reads the waypoints and zombieAnimations set up here, so Start must run before it.
	/// Start leaves the skin hidden and the state at "init".
	/// </summary>
	void Start () {
		if(gameObject.name.Contains("Female")) {
			male = false;
		}
		origChaseDistance = chaseDistance;
		skin.enabled = false;
		dd("");

		// Chooses the waypoint set by area name. An area matching none of these keeps the
		// waypoints assigned in the inspector.
		if(zombieArea == "ztown") {
			waypoints = ZombieManager.instance.waypoints_ztown;
		}
		if(zombieArea == "cleo") {
			waypoints = ZombieManager.instance.waypoints_cleo;
		}

		if(zombieArea == "cabin1") {
			waypoints = ZombieManager.instance.waypoints_cabin1;
		}
			
		if(zombieArea == "farm") {
			waypoints = ZombieManager.instance.waypoints_farm;
		}

		if(zombieArea == "base") {
			waypoints = ZombieManager.instance.waypoints_base;
		}

		// Relies on at least six AudioSources on this object, in this fixed order of roles.
		soundSources = GetComponents<AudioSource>();
		soundWalking = soundSources[0];
		soundAttack1 = soundSources[1];
		soundChase1 = soundSources[2];
		soundAttackShort = soundSources[3];
		soundSurpise = soundSources[4];
		soundEat = soundSources[5];

		// Males get a pitch from 0.6 to 1.0 and females from 1.0 to 1.4. Walking and eating keep
		// their own pitch.
		if(male) {
			zpitch = Random.Range(0.6f,1.0f);
		} else {
			zpitch = Random.Range(1f,1.4f);
		}
		soundAttack1.pitch = zpitch;
		soundChase1.pitch = zpitch;
		soundAttackShort.pitch = zpitch;
		soundSurpise.pitch = zpitch;
			
		soundWalking.Play();

		zombieAnimations = GetComponent<Animation>();
		initZombieAnimations();

		maxWaypoint = waypoints.Length-1;
		forceFirstSync = true;
		// "init" makes Update return early and makes rpc_sendNewTarget ignore messages until
		// StartUp has run.
		state = "init";
	}

	/// <summary>
	/// Only the master randomizes the speeds and starts walking; other clients enter "wait" until
	/// an RPC from the master shows the zombie. The new speeds reach other clients only through a
	/// separate sendSpeeds call.
	/// </summary>
	public void StartUp() {

			dd("zzzzzz StartUp()");
			mc = PhotonNetwork.isMasterClient;
			GetComponent<NavMeshAgent>().enabled = true;
			agent = GetComponent<NavMeshAgent>();
			if(PhotonNetwork.isMasterClient) {
				//speed modifiers
				float walkMod = Random.Range(-0.1f,0.3f);
				walkSpeed +=walkMod;
				walkAnimSpeed +=walkMod;
				float runMod = Random.Range(-0.1f,0.6f);
				runSpeed +=runMod;
				runAnimSpeed +=runMod;
				attackAnimSpeed +=(walkMod*0.5f);
				eatAnimSpeed +=(walkMod*0.5f);
				setSpeeds();
				skin.enabled = true;
				cwaypoint = getRandomWayPoint();
				tid = cwaypoint;
				ttarg = waypoints[cwaypoint];
				dest = ttarg.position;
				agent.SetDestination(dest);
				setState("walk");
				tnewtarg = false;
			} else {
				state = "wait";
				dd("zzzzzz not mc, set state=ready");

			}
	}

	/// <summary>
	/// All clips sit on layer 1, so each CrossFade in animate replaces the clip that was playing.
	/// Idle plays at half speed, and every clip loops.
	/// </summary>
	private void initZombieAnimations()
	{
		dd("zzzzzz initZombieAnimations()");
		zombieAnimations[idleAnimation.name].speed = 0.5f;
		zombieAnimations[idleAnimation.name].wrapMode = WrapMode.Loop;
		zombieAnimations[walkAnimation.name].wrapMode = WrapMode.Loop;
		zombieAnimations[hitAnimation.name].wrapMode = WrapMode.Loop;
		zombieAnimations[runAnimation.name].wrapMode = WrapMode.Loop;
		zombieAnimations[eatAnimation.name].wrapMode = WrapMode.Loop;

		zombieAnimations[walkAnimation.name].speed = walkAnimSpeed;
		zombieAnimations[runAnimation.name].speed = runAnimSpeed;
		zombieAnimations[hitAnimation.name].speed = attackAnimSpeed;
		zombieAnimations[eatAnimation.name].speed = eatAnimSpeed;

		zombieAnimations[idleAnimation.name].layer = 1;
		zombieAnimations[walkAnimation.name].layer = 1;
		zombieAnimations[runAnimation.name].layer = 1;
		zombieAnimations[eatAnimation.name].layer = 1;
		zombieAnimations[hitAnimation.name].layer = 1;
		
		zombieAnimations.CrossFade(idleAnimation.name);
	}

	/// <summary>
	/// Turns toward ttarg on the horizontal plane by at most 2 radians per second, then moves
	/// through the CharacterController with a downward gravity term.
	/// </summary>
	void movecc() {
		targetDir = ttarg.position - transform.position;
		targetDir.y = 0;
		step = 2 * Time.deltaTime;
		newDir = Vector3.RotateTowards(transform.forward, targetDir, step, 0.0f);
		transform.rotation = Quaternion.LookRotation(newDir);
		moveDirection = transform.TransformDirection(transform.forward);
		moveDirection *= walkSpeed;
		moveDirection.y -= gravity * Time.deltaTime;
		cc.Move(moveDirection * Time.deltaTime);
	}

	void setRandomWalkSpeed() {
		// agent.speed becomes walkSpeed plus an offset from -0.1 to 0.2.
		rr = Random.Range(-0.1f,0.2f);
		if(agent) {
			agent.speed = walkSpeed+rr;
		}
	}

	void setRandomRunSpeed() {
		// The offset is scaled by 1.5, so agent.speed varies by up to ±0.45 around runSpeed. For
		// example, runSpeed 1.3 with rr 0.2 gives 1.6. The chase cases of setState then assign
		// agent.speed again right after this call.
		rr = Random.Range(-0.3f,0.3f);
		if(agent) {
			agent.speed = runSpeed+(rr*1.5f);
		}
	}

	void setRandomAttackSpeed() {
		rr = Random.Range(-0.3f,0.3f);
		if(agent) {
			agent.speed = 1;
		}
	}

	/// <summary>
	/// Finds the nearest object tagged Player and records its owner id. It also sets havePlayers,
	/// which rpc_sendState needs, and restarts the checkPlayers timer.
	/// </summary>
	public void getPlayers() {

		players = GameObject.FindGameObjectsWithTag("Player");
		float closestDist = 100000f;	
		countPlayers = 0;
		foreach (GameObject plyr in players) {
			countPlayers++;
			float dist =  Vector3.Distance(transform.position,plyr.transform.position);
			if(dist < closestDist) {
				closestDist = dist;
				closestPlayer = plyr.transform;
				cplayerid = plyr.GetComponent<PhotonView>().ownerId;
			}
		}

		dd("closest player =" + closestPlayer + " id=" + cplayerid + " at time "+Time.time);
		playertarget = closestPlayer.transform;
		havePlayers = true;
		checkPlayersTimeCount = Time.time + checkPlayersTime;
	}

	/// <summary>
	/// Sends to every client, this one included, so the master also runs sendDest on itself.
	/// </summary>
	public void setDest() {
		photonView.RPC("sendDest", PhotonTargets.All, dest , transform.position, transform.rotation, state);
	}

	/// <summary>
	/// Only non-master clients snap to the sent position and rotation; the master keeps its own.
	/// The first such call in "wait" shows the skin.
	/// </summary>
	[RPC]
	void sendDest(Vector3 ddest, Vector3 curpos, Quaternion currot,string dstate) {
		dd("rpc_sendDest got state="+dstate);
		dest = ddest;

		if(agent) {
			if(state == "wait") {
				skin.enabled = true;
			}

			agent.SetDestination(dest);
			if(!PhotonNetwork.isMasterClient) {
				transform.position = curpos;
				transform.rotation = currot;
			}
		
		}

		tnewtarg = false;
		setState(dstate);

	}

	/// <summary>
	/// Runs its whole branch on every call, restarting animations and sounds. For that reason
	/// Update calls it only when the wanted state differs from the current one.
	/// </summary>
	void setState(string thestate) {
		state = thestate;
		dd("zzzzzz setstate="+state+" ...time=" + Time.time);
		chaseDistance = origChaseDistance;
			prevstate = state;

			switch(state) {
				case "eatdeadplayer":
				handTrigger.GetComponent<Collider>().enabled = false;
				zombieAnimations[eatAnimation.name].speed = 3f;
				animate("eat");
				if(agent) {
					agent.speed = 0.5f;
					agent.stoppingDistance = 0.01f;
				}
				// The integer overload excludes its upper bound, so chaseDistance becomes 2, 3 or
				// 4.
				chaseDistance = Random.Range(2,5);
				playsound("eat");
			break;

				case "eatdeadzombie":
				handTrigger.GetComponent<Collider>().enabled = false;
				animate("eat");
				if(agent) {
					agent.speed = 0.3f;
					agent.stoppingDistance = 0.1f;
				}
				chaseDistance = Random.Range(2,5);
				playsound("eat");
			break;

			case "attackplayer":
				animate("attack");
				handTrigger.GetComponent<Collider>().enabled = true;
				// The agent speed set by this call is overwritten just below by the fixed 0.3.
				setRandomAttackSpeed();
				if(agent) {
					agent.speed =  0.3f;
					agent.stoppingDistance =  1.1f;
				}
				playsound("attack");
			break;
			
			case "chaseplayer":
				animate("run");
				handTrigger.GetComponent<Collider>().enabled = false;
				setRandomRunSpeed();
				if(agent) {
					agent.speed = runSpeed;
					agent.stoppingDistance =  1.2f;
				}

				playsound("surprise");
				playsound("chase");
			break;
			

			case "chasedeadplayer":
				animate("run");
				handTrigger.GetComponent<Collider>().enabled = false;
				setRandomRunSpeed();
				if(agent) {
					agent.speed = runSpeed;
					agent.stoppingDistance =  1.2f;
				}
				playsound("chase");
			break;
			

			// Approaches dead zombies at walking pace with the walk animation, unlike the running
			// chase states.
			case "chasedeadzombie":
				animate("walk");
				handTrigger.GetComponent<Collider>().enabled = false;
				setRandomRunSpeed();
				if(agent) {
					agent.speed = walkSpeed;
					agent.stoppingDistance =  1.2f ;
				}
				playsound("chase");
			break;
			

			case "walk":
				animate("walk");
				handTrigger.GetComponent<Collider>().enabled = false;
			if(agent) {
					agent.speed = walkSpeed;
				agent.stoppingDistance =  0.2f;
			}
				playsound("walk");
			break;

			case "idle":
				animate("idle");
				handTrigger.GetComponent<Collider>().enabled = false;
			if(agent) {
					agent.speed =  0f;
				agent.stoppingDistance =  0.2f;
			}
			break;
			


			// Halts the agent and leaves the animation unchanged. Update ignores this state until
			// endRespawn or rpc_respawn sets a new one.
			case "respawn":
				handTrigger.GetComponent<Collider>().enabled = false;
				if(agent) {
					agent.speed =  0f;
					agent.stoppingDistance =  0.2f;
				}
			break;
		}
		// Copies the resulting stopping distance into the public sd field.
		if(agent) { 
			sd = agent.stoppingDistance;
		}
	}


	/// <summary>
	/// Sent to other clients only, with the current waypoint index and the owner id of the targeted
	/// player.
	/// </summary>
	public void sendState() {
		photonView.RPC("rpc_sendState", PhotonTargets.Others, transform.position, transform.rotation, state, ctarget, cplayerid, cwaypoint);
	}

	/// <summary>
	/// Drops messages that carry a waypoint index outside the local array. It applies nothing until
	/// getPlayers has set havePlayers. Position is corrected only when the drift exceeds 5 units,
	/// so small differences are left to the local agent.
	/// </summary>
	[RPC]
	void rpc_sendState(Vector3 pos, Quaternion rot, string thestate,string thetarget, int theplayerid, int thewaypoint) {
		dd("rpc_sendState....get zombie state from MC:"+thestate+ " target="+thetarget + " playerid="+theplayerid+" wp=" + thewaypoint);

		if(!isValidWaypoint(thewaypoint)) {
			return;
		}

		if(!havePlayers) {
			dd("zombie rpc no players");

		} else {
			if(Vector3.Distance(pos, transform.position) > 5f) {
				transform.position = pos;
				transform.rotation = rot;
			} 
			ctarget = thetarget;
			cwaypoint = thewaypoint;

			// The target is matched by owner id against the players array cached by the last scan.
			// If nothing matches, the previous target stays.
			if(theplayerid != cplayerid) {
				cplayerid = theplayerid;
				foreach (GameObject plyr in players) {
					if(plyr.GetComponent<PhotonView>().ownerId == cplayerid) {
						closestPlayer = plyr.transform;
						playertarget = plyr.transform;
						break;
					}
				}
			}
			setState(thestate);
		}

	}

	void dd(string msg) {
	}

	/// <summary>
	/// Eat animation speed is not sent, so the setSpeeds call on the receiver uses its own
	/// eatAnimSpeed.
	/// </summary>
	public void sendSpeeds() {
		photonView.RPC("rpc_sendSpeeds", PhotonTargets.Others, walkSpeed, walkAnimSpeed, runSpeed, runAnimSpeed, attackAnimSpeed); 
	}

	[RPC]
	void rpc_sendSpeeds(float wspeed, float wanimspeed, float rspeed, float ranimspeed, float aanimspeed) {
		walkSpeed = wspeed;
		walkAnimSpeed = wanimspeed;
		runSpeed = rspeed;
		runAnimSpeed =ranimspeed;
		attackAnimSpeed = aanimspeed;
		setSpeeds();
	}

	void setSpeeds() {
		setAnimSpeeds(walkAnimSpeed, runAnimSpeed, attackAnimSpeed, eatAnimSpeed);
	}

	/// <summary>
	/// Each case stops the loops that compete with it and starts its own only when it is not
	/// already playing, so repeated calls don't restart a sound.
	/// </summary>
	void playsound(string thesound) {
		switch(thesound) {

			case "attack":
				if(soundWalking.isPlaying) {
					soundWalking.Stop();
				}
				if(!soundChase1.isPlaying) {
					soundChase1.Play();
				}
				if(soundEat.isPlaying) {
					soundEat.Stop();
				}
				if(!soundAttack1.isPlaying) {
					soundAttack1.Play();
					if(Time.time > screamDelayCount) {
						// Integer range, so the next scream is allowed 1 to 3 seconds later.
						screamDelayCount = Time.time + Random.Range(1,4);
						soundAttackShort.Play();
					}
				}
			break;
				
			case "chase":
				if(soundWalking.isPlaying) {
					soundWalking.Stop();
				}

				if(soundAttack1.isPlaying) {
					soundAttack1.Stop();
				}

				if(soundEat.isPlaying) {
					soundEat.Stop();
				}

				if(!soundChase1.isPlaying) {
					soundChase1.Play();
				}
			break;

			case "walk":
				if(soundAttack1.isPlaying) {
					soundAttack1.Stop();
				}
				if(soundChase1.isPlaying) {
					soundChase1.Stop();
				}
				if(soundEat.isPlaying) {
					soundEat.Stop();
				}
				if(!soundWalking.isPlaying) {
					soundWalking.Play();
				}
			break;


			case "eat":
				if(soundWalking.isPlaying) {
					soundWalking.Stop();
				}
				if(soundAttack1.isPlaying) {
					soundAttack1.Stop();
				}
				if(soundChase1.isPlaying) {
					soundChase1.Stop();
				}
				if(!soundEat.isPlaying) {
					soundEat.Play();
				}
				dd("playing sound eat..");
			break;

			case "surprise":
				if(!soundSurpise.isPlaying) {
					if(Time.time > screamDelayCount) {
						screamDelayCount = Time.time + Random.Range(1,4);
						// Each surprise scream varies its pitch by up to ±0.2 around this zombie's
						// base pitch.
						soundSurpise.pitch = zpitch + Random.Range(-0.2f,0.2f);
						soundSurpise.Play();
					} 
				} 
				dd("played surpise sound");
			break;


		}
	}


	int getRandomWayPoint() {
		// The integer overload excludes the upper bound, so the result is a valid index from 0 to
		// Length-1.
		return Random.Range(0,waypoints.Length);
	}

	/// <summary>
	/// Guards indexes that arrive over the network before they are used with this client's waypoint
	/// array.
	/// </summary>
	private bool isValidWaypoint(int i) {
		return waypoints != null && i >= 0 && i < waypoints.Length;
	}

	/// <summary>
	/// Parks the zombie at the origin with its sounds stopped. The "respawn" state then makes
	/// Update return early.
	/// </summary>
	public void startRespawn() {
		respawning = true;
		transform.position = Vector3.zero;

		stopAllSounds();
		setState("respawn");
	}

	/// <summary>
	/// The master teleports to a random waypoint, starts walking and broadcasts a waypoint target.
	/// Other clients idle until the master's messages arrive.
	/// </summary>
	public void endRespawn() {
		respawning = false;
		if(PhotonNetwork.isMasterClient) {
			cwaypoint = getRandomWayPoint();
			ttarg = waypoints[cwaypoint];
			transform.position = ttarg.position;
			dest = ttarg.position;
			agent.SetDestination(dest);
			setState("walk");
			ttype = 0;
			sendNewTarget();
		} else {
			setState("idle");
			animate("idle");
		}
	}

	void stopAllSounds() {
		soundWalking.Stop();
		soundAttack1.Stop();
		soundChase1.Stop();
		soundAttackShort.Stop();
		soundEat.Stop();
	}

	/// <summary>
	/// Besides cross-fading, records the animation name and a numeric code in the public
	/// currentAnimState.
	/// </summary>
	void animate(string theanimation) {
		currentAnimation = theanimation;
		switch(theanimation) {

			case "idle":
			zombieAnimations[idleAnimation.name].layer = 1;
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
	/// Distances are measured on the flat plane, ignoring height. It needs the agent to exist,
	/// because its stopping distance is part of the threshold.
	/// </summary>
	void checkWaypoint() {
		// pick a new random waypoint when close to the current one
		tempLocalPosition = transform.position;
		tempLocalPosition.y = 0;
		tempWaypointPosition = waypoints[cwaypoint].position;
		tempWaypointPosition.y = 0;
		if(Vector3.Distance(tempLocalPosition, tempWaypointPosition) <= minWaypointDistance + agent.stoppingDistance) {
			int oldWaypoint = cwaypoint;
			// Draws again until the waypoint differs. With fewer than two waypoints it accepts the
			// same one, so the loop always ends.
			while(true) {
				cwaypoint = getRandomWayPoint(); // don't get same waypoint we are already on
				if(cwaypoint != oldWaypoint || waypoints.Length < 2) {
					break;
				}
			}
		}
	}

	/// <summary>
	/// Rescans at most once every checkPlayersTime seconds. With no players it returns with
	/// closestPlayer set to null. Otherwise it records whether the nearest player is dead and where
	/// that player is.
	/// </summary>
	void checkPlayers() {
		if(Time.time > checkPlayersTimeCount) {
			dd("checkPlayers..........");
			checkPlayersTimeCount = Time.time + checkPlayersTime;
			players = GameObject.FindGameObjectsWithTag("Player");
			countPlayers = players.Length;
			closestPlayer = null;
			if(countPlayers==0) {
				return;
			}
			float closestDist = 100000f;	
			foreach (GameObject plyr in players) {
				countPlayers++;
				float dist =  Vector3.Distance(transform.position,plyr.transform.position);
				if(dist < closestDist) {
					closestDist = dist;
					closestPlayer = plyr.transform;
					cplayerid = plyr.GetComponent<PhotonView>().ownerId;
					closestPlayerDist = dist;
				}
			}

			closestPlayerIsDead = closestPlayer.GetComponent<NetworkPlayerMove>().state == "dead";
			lastPlayerPos = closestPlayer.position;
			if(closestPlayerIsDead) {
				dd("DEAD PLAYER.........");
			}
		}
	}

	/// <summary>
	/// Each distance starts at 1000, so a category with no candidate loses to any chaseDistance
	/// below that. closestPlayer and closestDeadPlayer keep their old objects when nothing
	/// qualifies, but their distances stay 1000, so Update won't choose them.
	/// </summary>
	void getTargets() {
		closestPlayerDist = 1000;
		closestDeadPlayerDist = 1000;
		closestDeadZombieDist = 1000;
		countPlayers = 0;
		players = GameObject.FindGameObjectsWithTag("Player");
		float closestDist = 100000f;	
		foreach (GameObject plyr in players) {
			// Dead players are excluded here; they count only through the deadplayer-tagged
			// objects whose state is "active".
			if(plyr.GetComponent<NetworkPlayerMove>().state!="dead") {
				countPlayers++;
				float dist =  Vector3.Distance(transform.position,plyr.transform.position);
				if(dist < closestDist) {
					closestDist = dist;
					closestPlayer = plyr.transform;
					cplayerid = plyr.GetComponent<PhotonView>().ownerId;
					closestPlayerDist = dist;
				}
			} 
		}

		deadplayers = GameObject.FindGameObjectsWithTag("deadplayer");
		closestDist = 100000f;
		foreach (GameObject dplyr in deadplayers) {
			
			if(dplyr.GetComponent<deadplayer>().state == "active") {
				float dist =  Vector3.Distance(transform.position,dplyr.transform.position);
				if(dist < closestDist) {
					closestDist = dist;
					closestDeadPlayer = dplyr.transform;
					cdeadplayer = dplyr.name;
					closestDeadPlayerDist = dist;
				}
			}
		}

		closestDist = 100000f;
		closestDeadZombie = null;
		deadzombies = GameObject.FindGameObjectsWithTag("deadzombie");
		foreach (GameObject dzombie in deadzombies) {
			float dist =  Vector3.Distance(transform.position,dzombie.transform.position);
			if(dist < closestDist) {
				closestDist = dist;
				closestDeadZombie = dzombie.transform;
				cdeadzombie = dzombie.name;
				closestDeadZombieDist = dist;
			}
		}
	}

	/// <summary>
	/// The target is sent by GameObject name, and receivers resolve it with GameObject.Find.
	/// settarget then points the master's own agent at ttarg.
	/// </summary>
	public  void sendNewTarget() {
		string targetName = "";
		if(ttype == 0) {
			// waypoint
		} else if(ttype == 1) {
			targetName = closestPlayer.name;
		} else if(ttype == 2) {
			targetName = closestDeadPlayer.name;
		} else if(ttype == 3) {
			targetName = closestDeadZombie.name;
		}
		photonView.RPC("rpc_sendNewTarget", PhotonTargets.Others, transform.position, transform.rotation, ttype, cwaypoint, targetName, state);
		settarget();
	}
	/// <summary>
	/// Ignored in "init". The first message received in "wait" shows the skin. A named target that
	/// can't be found locally falls back to the sent waypoint with type 0. Position and rotation
	/// are always snapped, unlike rpc_sendState.
	/// </summary>
	[RPC]
	void rpc_sendNewTarget(Vector3 cpos, Quaternion crot, int ctype, int xwaypoint, string cname, string cstate) {
		dd("remote zombie got target type " + ctype +" name=" + cname);
		if(state == "init") {
			return;
		}
		if(!isValidWaypoint(xwaypoint)) {
			return;
		}
		if(agent) {
			if(state == "wait") {
				skin.enabled = true;
				// Short-lived: the setState(cstate) call at the end replaces this state.
				state= "active";
			}
			ttype = ctype;
			if(ttype == 0) {
				ttarg = waypoints[xwaypoint];
				cwaypoint = xwaypoint;
			} else if(ttype == 1) {
				GameObject pplayer = GameObject.Find(cname);
				if(pplayer) {
					ttarg = pplayer.transform;
					dd("set player ttarg="+ttarg);
				} else {
					ttarg = waypoints[xwaypoint];
					cwaypoint = xwaypoint;
					ttype = 0;
				}
			} else if(ttype == 2) {
				GameObject dplayer = GameObject.Find(cname);
				if(dplayer) {
					ttarg= dplayer.transform;
				} else {
					ttarg = waypoints[xwaypoint];
					cwaypoint = xwaypoint;
					ttype = 0;
				}
			} else if(ttype == 3) {
				GameObject dzombie = GameObject.Find(cname);
				if(dzombie) {
					ttarg= dzombie.transform;
				} else {
					ttarg = waypoints[xwaypoint];
					cwaypoint = xwaypoint;
					ttype = 0;
				}
			}

			transform.position = cpos;
			transform.rotation = crot;

			if(agent && agent.enabled && gameObject.activeInHierarchy) {
				agent.SetDestination(ttarg.position);
			}
			setState(cstate);
		}
	}
	
	/// <summary>
	/// Only the master chooses targets. Every client then steers the agent toward ttarg and
	/// switches state by distance.
	/// </summary>
	void Update () {
	
		if(state == "init" || state == "wait" || state == "respawn") {
			if(!PhotonNetwork.isMasterClient) {
				dd("state="+state);
			}
			return;
		}

		// A dead master waits for deadtimercount and then calls respawn, letting the rest of this
		// Update run. Non-master clients stay idle until rpc_respawn.
		if(state == "dead") {
			dd("zombienav updat dead");
			if(!PhotonNetwork.isMasterClient) {
				return;
			}
			dd("zombienav update dead time="+deadtimercount);
			if(Time.time > deadtimercount) {
				dd("zombienav update dead respawn?");
				respawn();
			} else {
				return;
			}
		}
		tnewtarg = false;
		if(PhotonNetwork.isMasterClient) {
			getTargets();
			// The timer starts at 0, so the first master Update flips ignoringDeadZombies to true
			// and dead zombies are ignored during the first interval.
			if(Time.time > timeIgnoreDeadZombieCount) {
				timeIgnoreDeadZombieCount = Time.time + Random.Range(25f,60f);
				ignoringDeadZombies = !ignoringDeadZombies;
			}

			// Priority is live player, then dead player, then dead zombie, then waypoint. With
			// chaseDistance 15, a player at 20 and a dead player at 10 give ttype 2.
			if(closestPlayerDist < chaseDistance) {
				ttype = 1;
				ttarg = closestPlayer;
			} else if(closestDeadPlayerDist < chaseDistance) {
				ttype = 2;
				ttarg = closestDeadPlayer;
			} else if(closestDeadZombieDist < chaseDistance) {
				if(ignoringDeadZombies) {
					checkWaypoint();
					ttarg = waypoints[cwaypoint];
					ttype = 0;
				} else {
					ttype = 3;
					ttarg = closestDeadZombie;
				}
			} else {
				checkWaypoint();
				ttarg = waypoints[cwaypoint];
				ttype = 0;
			}

			// A new target object, a type change or a new waypoint marks the target as new. On top
			// of that, a resend goes out every 4 to 8 seconds.
			if(ttarg != lasttarg) {
				tnewtarg=true;
				lasttarg = ttarg;
			}
			if(ttype != prevtype) {
				prevtype = ttype;
				tnewtarg=true;
				if(ttype == 0 && cwaypoint != prevwaypoint) {
					prevwaypoint = cwaypoint;
					tnewtarg=true;
				}
			} else {
				if(ttype==0 && cwaypoint != prevwaypoint) {
					prevwaypoint = cwaypoint;
					tnewtarg=true;
				}
			}

			if(tnewtarg || Time.time > sendTimeCount) {
				sendTimeCount = Time.time + Random.Range(4f,8f);;
				// Cleared after sending, so the state checks below react to a state mismatch.
				tnewtarg = false;
				sendNewTarget();
			}
		} 
		// Also covers a target destroyed since it was resolved, since Unity treats destroyed
		// objects as null. The zombie falls back to its current waypoint.
		if(!ttarg) {
			checkWaypoint();
			ttarg = waypoints[cwaypoint];
			ttype = 0;
		}



		// Turns smoothly toward non-waypoint targets. It skips the turn when either position is
		// the origin, where kill and startRespawn park zombies.
		if(ttype != 0 && transform!=null && ttarg!=null && ttarg.position != Vector3.zero && transform.position !=Vector3.zero) {
			targetRotation = Quaternion.LookRotation(ttarg.position - transform.position, Vector3.up); // this is broke when transform.position is (0,0,0)
			if(transform.rotation != Quaternion.identity) {
				transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, Time.deltaTime*2f); 
			}
		}

		switch(ttype) {
			case 0:
				// Waypoint destinations are set only when entering walk. Advancing to the next
				// waypoint relies on the master's sendNewTarget and settarget.
				if(state != "walk" || tnewtarg) {
					setState("walk");
					if(agent) {
						agent.SetDestination(ttarg.position);
					}
				}
			break;
			case 1:
				dist = Vector3.Distance(transform.position, ttarg.position);
				if(dist < attackDistance) {
					if(state != "attackplayer" || tnewtarg) {
						setState("attackplayer");
					}
				} else {
					if(state != "chaseplayer" ||tnewtarg) {
						setState("chaseplayer");
					} 
				}
				// The destination is refreshed every frame in both player states. For dead targets
				// below, it is set only on a state change.
				if(agent) {
					agent.SetDestination(ttarg.position);
				}
			break;
			case 2:
				dist = Vector3.Distance(transform.position, ttarg.position);
				if(dist < attackDistance) {
					if(state != "eatdeadplayer" || tnewtarg) {
						setState("eatdeadplayer");
						if(agent) {
							agent.SetDestination(ttarg.position);
						}
					}
				} else {
					if(state != "chasedeadplayer" ||tnewtarg) {
						setState("chasedeadplayer");
						if(agent) {
							agent.SetDestination(ttarg.position);
						}
					} 
				}

			break;
			case 3:
				dist = Vector3.Distance(transform.position, ttarg.position);
				if(dist < attackDistance) {
					if(state != "eatdeadzombie" || tnewtarg) {
						setState("eatdeadzombie");
						if(agent) {
							agent.SetDestination(ttarg.position);
						}
					}
				} else {
					if(state != "chasedeadzombie" ||tnewtarg) {
						setState("chasedeadzombie");
						if(agent) {
							agent.SetDestination(ttarg.position);
						}
					} 
				}

			break;


		}
	}

	/// <summary>
	/// Hides the zombie, stops the agent and parks it at the origin. Only the master schedules a
	/// respawn, 5 to 10 seconds later.
	/// </summary>
	public void kill() {
		dd("zombienav kill");
		state = "dead";
		agent.Stop();
		skin.enabled = false;
		stopAllSounds();
		transform.position = Vector3.zero;
		if(PhotonNetwork.isMasterClient) {
			deadtimercount = Time.time + Random.Range(5f,10f);
		}
	}

	// called from update when respawn timer hits, mc randomizes zombies position, target and texture

	void respawn() {
		
		dd("mc respawn");
		// Picks independent spawn and destination waypoints. The integer range gives texture 1, 2
		// or 3. Sending to All applies the result on the master as well.
		int cwp = Random.Range(0,waypoints.Length);
		int nwp = Random.Range(0,waypoints.Length);
		int newtexture = Random.Range(1,4);
		photonView.RPC("rpc_respawn",PhotonTargets.All,cwp,nwp,newtexture); 
	}
	/// <summary>
	/// The agent is disabled while the position is set, so it doesn't keep its old place, and is
	/// re-enabled at the spawn waypoint before walking.
	/// </summary>
	[RPC]
	void rpc_respawn(int cwp, int nwp, int newtexture) {
		dd("RPC respawn");
		if(!isValidWaypoint(cwp) || !isValidWaypoint(nwp)) {
			return;
		}
		transform.GetComponent<ZombieProps>().setTexture(newtexture);
		if(agent) {
			agent.enabled = false;
			cwaypoint = nwp;
			ttarg = waypoints[cwaypoint];
			ttype = 0;
			transform.position = waypoints[cwp].position;
			agent.enabled = true;
			agent.SetDestination(ttarg.position);
			agent.Resume();
			skin.enabled = true;
			setState("walk");
		}
	}


	/// <summary>
	/// Stores the four speeds and pushes them to the clip states. Idle keeps the 0.5 speed set in
	/// initZombieAnimations.
	/// </summary>
	void setAnimSpeeds(float wanimspeed, float ranimspeed, float aanimspeed, float eanimspeed) {
		walkAnimSpeed = wanimspeed;
		runAnimSpeed = ranimspeed;
		attackAnimSpeed = aanimspeed;
		eatAnimSpeed = eanimspeed; 
		zombieAnimations[walkAnimation.name].speed = walkAnimSpeed;
		zombieAnimations[runAnimation.name].speed = runAnimSpeed;
		zombieAnimations[hitAnimation.name].speed = attackAnimSpeed;
		zombieAnimations[eatAnimation.name].speed = eatAnimSpeed;
	}

	/// <summary>
	/// Applies ttarg locally only while the agent exists and the object is active.
	/// </summary>
	void settarget() {
		if(agent && gameObject.active) {
			agent.SetDestination(ttarg.position);
		}
	}
}
