/*
 * Runs the local player's character each frame through a string state machine. "init" waits for
 * GameManager to report "playing". "walking" reads stick input from GameManager, picks animations
 * and moves a CharacterController. "driving" forwards the same input to VehicleMan for the car at
 * carNumber and burns fuel, and "passenger" zeroes the published values. Attacks, held items and
 * recoil are flags that public methods set and that moveplayer works through over several frames.
 * LateUpdate then applies the accumulated look pitch to the spine and camera bones.
 */
using UnityEngine;
using System.Collections;

public class LocalPlayerMove2 : MonoBehaviour
{
	/// <summary>
	/// Minimum seconds between jumps, enforced through bunnyHopDelayCount in moveplayer.
	/// </summary>
	public float bunnyHopDelay = 1f;
	/// <summary>
	/// Degrees that bound xRotation, so the vertical look stays between these two limits.
	/// </summary>
	public float spineRotateLowerLimit = -70;
	public float spineRotateUpperLimit = 70;

	bool firstTime = true;
	Vector3 xgravity = Vector3.zero;
	public GameObject campivot;

	public GameObject spineRotateBone;
	public GameObject spineCameraHolderThird;
	public GameObject spineCameraHolderFirst;
	int maxJumpCount = 3;

	/// <summary>
	/// Time.time after which the next jump is allowed; a jump at t=5 with a delay of 1 blocks
	/// further jumps until t&gt;6.
	/// </summary>
	public float bunnyHopDelayCount;
	/// <summary>
	/// Set by clearStart; walking frames before this time do nothing.
	/// </summary>
	float delayTime;
	float defuelTime = 1;
	float defuelTimeSave = 10;
	float defuelTimeSaveCount = 1;
	/// <summary>
	/// Fuel consumed per second per unit of throttle: at full throttle with 0.1, fueluse reaches 1
	/// after 10 seconds and one unit of fuel is removed.
	/// </summary>
	float defuelRate = 0.1f;
	Vector3 move = Vector3.zero;

	/// <summary>
	/// Index into VehicleMan.instance.cars, -1 while walking; it must hold a valid index before
	/// playerState becomes "driving", because Update indexes the cars with it.
	/// </summary>
	public int carNumber = -1;
	public string holdItemName = "";
	public string holdItemGroup = "";
	public string holdItemType = "";
	public string holdItemGO = "";
	/// <summary>
	/// One of "punch", "melee" or "gun", chosen by setHoldItem; clickAttackButton branches on it.
	/// </summary>
	public string attackType = "punch";
	public float timeRecoil = 1;
	/// <summary>
	/// Height removed by scrouch; the center moves by half of it so the controller's bottom stays
	/// in place.
	/// </summary>
	float crouchDeltaHeight = 1f;
	public float gravity =1;
	bool fixingunderground=false;
	string currentAnimation = "";
	int currentAnimState = 5;
	public float speed = 10.0f;
	public float walkSpeed = 100;
	public float walkBackSpeed = 100;
	public float runSpeed = 100;
	public float strafeSpeed = 50;
	public float turnSpeed = 100;
	public float jumpSpeed = 100;
	public float crouchSpeed = 50;
	public string playerState = "";
	float lookSensitivity = 5;
	public float lookSmoothDamp = 0.001f;
	public float lookupdownDampen = 0.8f;
	public float lookSpeed = 100;

	/// <summary>
	/// animlayer1 names the base-body animation and animlayer2 the upper-body one; animate routes
	/// each name to one layer and sends both together.
	/// </summary>
	public string animlayer1 = "idle";
	public string animlayer2 = "";

	bool isRunning = false;
	public bool holdingRifle;
	public bool firedGun = false;
	float fireGunSlowdown = 0;

	public bool punchingLeft = false;
	public bool punchingRight = false;
	public bool meleeAttack = false;
	public Vector3 mypos;
	public Quaternion myrot;
	public float myleftvert;
	public float mylefthorz;
	public float myrighthorz;
	public float myrightvert;

	/// <summary>
	/// Multiplier on look input, reduced while GameManager reports the scope is in use.
	/// </summary>
	float slowdown = 1.0f;
	public bool startJump = false;
	int jumpsUsed = 0;

	public string nname = "unknown player";
	public bool underground;
	public GameObject leftHandTrigger;
	public GameObject rightHandTrigger;
	public Vector3 fpsCamJumpReturn;
	public bool startedPunchingLeft;
	public bool startedPunchingRight;
	public bool startedMeleeAttack;
	float adjx;
	float adjy;
	float adjz;
	bool jumping = false;
	public bool attacking = false;
	private bool playRecoil = false;
	private bool playingRecoil = false;

	/// <summary>
	/// 0 while walking, 1 while driving, 2 for any other in-car state, as set by Update, getincar
	/// and getoutcar.
	/// </summary>
	public int pstate=0;
	private float timeRecoilCount;
	RaycastHit hitInfo;

	bool puttingAwayWeapon;
	float moveforwardreverse;
	float turnleftright;
	float lookupdown;
	float strafeleftright;
	bool crouching;
	CharacterController cc;
	bool grounded;
	Vector3 moveDirection;
	CollisionFlags flags;
	int realAnimState;
	bool gotFirstUpdate;
	/// <summary>
	/// Update forces the controller's enabled state to the opposite of this flag every frame.
	/// </summary>
	bool disableCC;
	PlayerAnimations pa;
	Transform tr;

	/// <summary>
	/// Caches the transform, controller and PlayerAnimations; the hand trigger objects must be
	/// assigned in the inspector.
	/// </summary>
	void Start()
	{
		nname = gameObject.name;
		tr = transform;
		cc = GetComponent<CharacterController>();
		pa = GetComponent<PlayerAnimations>();
		playerState = "init";
		animlayer2 = "";
		leftHandTrigger.active=true;
		rightHandTrigger.active=true;

			pstate=0;

	}

	/// <summary>
	/// The controller flag is applied before any movement, so a getoutcar call has re-enabled the
	/// controller by the time moveplayer calls cc.Move.
	/// </summary>
	void Update()
	{
		if (disableCC == true)
		{
			if (cc.enabled == true)
			{
				cc.enabled = false;
			}
		}
		else
		{
			if (cc.enabled == false)
			{
				cc.enabled = true;
			}
		}

		if (playerState == "walking")
		{
			if (Time.time < delayTime)
			{
				return;
			}

			getInputs();
			moveplayer();

			// Publishes pose and input for other code; while walking the vehicle-style values are
			// zeroed, along with pstate and carNumber.
			mypos = tr.position;
			myrot = tr.rotation;
			myleftvert = 0;
			myrighthorz = 0;
	
			pstate = 0;
			carNumber = -1;
		}
		else if (playerState == "driving")
		{
			getInputs();
			myleftvert = GameManager.instance.leftvert;
			mylefthorz = GameManager.instance.lefthorz;
			myrightvert = GameManager.instance.rightvert;
			myrighthorz = GameManager.instance.righthorz;
			// With no fuel the throttle is forced to zero, and the no-fuel sound plays only on
			// frames where the throttle was nonzero.
			if (aa.instance.ppfuel<=0) { 
				if(myleftvert!=0){
					myleftvert=0;
					VehicleMan.instance.nofuelSound(carNumber);
				}
			}
			VehicleMan.instance.setInputs(myleftvert, mylefthorz, myrightvert, myrighthorz, carNumber);
			mypos = VehicleMan.instance.cars[carNumber].transform.position;
			myrot = VehicleMan.instance.cars[carNumber].transform.rotation;


			// fueluse grows by |throttle|·dt·defuelRate; at throttle -0.5 and rate 0.1 it gains
			// 0.05 per second, so one fuel unit is spent every 20 seconds, then saved and shown.
			if (myleftvert != 0 && aa.instance.ppfuel>0) {
				fueluse+=Mathf.Abs(myleftvert)*Time.deltaTime*defuelRate;
				if(fueluse>=1){
					fueluse=0;
					aa.instance.ppfuel-=1;
					if(aa.instance.ppfuel<=0){
						aa.instance.ppfuel=0;
					}
					aa.instance.savePlayerPrefs();
					hud.instance.showgas();
				}
			}

		}
		else if (playerState == "passenger")
		{
			myleftvert = 0;
			mylefthorz = 0;
			myrighthorz = 0;
			myrightvert = 0;
			mypos = Vector3.zero;
			myrot = Quaternion.identity;
		}
		else if (playerState == "flying")
		{
			getInputs();
			movePlane();
		}
		else if (playerState == "init") {
				// Logs every frame until the game is playing, then clears stale input and switches
				// to walking.
				dd ("lmove.update playerState=" + playerState+" GameManaer.state="+GameManager.instance.state);
			if (GameManager.instance.state == "playing") {
				resetInputs ();
				playerState = "walking";
			}
		}
	}

	void resetInputs()
	{
		moveforwardreverse = 0;
		strafeleftright = 0;
		lookupdown = 0;
		turnleftright = 0;
	}

	public void startGame()
	{
		dd("LocalPlayerMove.startGame()");
		playerState = "walking";
	}

	void dd(string msg)
	{

		Debug.Log(msg);
	}

	/// <summary>
	/// Also zeroes both pitch values, so LateUpdate returns the spine and cameras to level.
	/// </summary>
	void stopMovement()
	{
		dd("stop movement");
		moveforwardreverse = strafeleftright = lookupdown = turnleftright = 0;
		moveDirection = Vector3.zero;
		xRotation = 0;
		currentXRotation = 0;
	}

	/// <summary>
	/// i advances by dt/rotateTime each frame; with 0.5 seconds, rate is 2 and the turn takes about
	/// 30 frames at 60 fps. SmoothStep clamps i, so the last frame lands exactly on endRot.
	/// </summary>
	IEnumerator RotateObject(Quaternion startRot, Quaternion endRot, float rotateTime)
	{
		float i = 0;
		float rate = 1 / rotateTime;
		while (i < 1)
		{
			i += Time.deltaTime * rate;
			tr.rotation = Quaternion.Lerp(startRot, endRot, Mathf.SmoothStep(0, 1, i));
			yield return null;
		}
	}

	/// <summary>
	/// Runs after animation has been applied, so these bone rotations override the animated pose.
	/// The spine turns about its local Y by the pitch angle, while both camera holders pitch about
	/// X.
	/// </summary>
	void LateUpdate()
	{
		if (playerState == "walking")
		{
			spineRotateBone.transform.localRotation = Quaternion.Euler(0, currentXRotation, 0);
			spineCameraHolderThird.transform.localRotation = Quaternion.Euler(currentXRotation, 0, 0);
			spineCameraHolderFirst.transform.localRotation = Quaternion.Euler(currentXRotation, 0, 0);
		}
	}

	/// <summary>
	/// Names in the list go to the upper-body layer and all others to the base layer;
	/// animate("walk") while animlayer2 is "holdRifle" sends ("walk","holdRifle").
	/// </summary>
	void animate(string ta)
	{
		if ((ta == "holdRifle") || (ta == "upperBodyIdle") || (ta == "punchLeft") || (ta == "punchRight") || (ta == "hit") || (ta == "recoil") || (ta == "holdRifleLow") ){
			animlayer2 = ta;
		}
		else {
			animlayer1 = ta;
		}

		pa.setAnimState(animlayer1,animlayer2);

	}

	/// <summary>
	/// The left stick gives strafe and forward, and the right stick gives turn and look, scaled by
	/// slowdown.
	/// </summary>
	void getInputs()
	{
		if (playerState == "walking")
		{
			slowdown = 1.0f;
			if (GameManager.instance.usingScope == true)
			{
				slowdown = .05f;
				slowdown = .1f;
			}

			strafeleftright = GameManager.instance.lefthorz;
			moveforwardreverse = GameManager.instance.leftvert;

			// A stick held mostly sideways becomes pure strafe; (0.8, 0.3) keeps strafe 0.8 and
			// drops forward to 0.
			if ((Mathf.Abs(strafeleftright) > .5f) && (Mathf.Abs(moveforwardreverse) < .5f))
			{
				moveforwardreverse = 0;
			}

			turnleftright = GameManager.instance.righthorz * slowdown;
			// The sign is inverted before this value is added to xRotation; unlike the other three
			// axes, it is not clamped.
			lookupdown = -GameManager.instance.rightvert * slowdown;

			// Forward, strafe and turn are clamped to [-1, 1].
			if (moveforwardreverse > 1)
			{
				moveforwardreverse = 1;
			}

			if (moveforwardreverse < -1)
			{
				moveforwardreverse = -1;
			}

			if (strafeleftright > 1)
			{
				strafeleftright = 1;
			}

			if (strafeleftright < -1)
			{
				strafeleftright = -1;
			}

			if (turnleftright > 1)
			{
				turnleftright = 1;
			}

			if (turnleftright < -1)
			{
				turnleftright = -1;
			}
		}
		else if (playerState == "driving")
		{
			// Raw values with no clamping or scope scaling; Update reads GameManager directly for
			// the vehicle.
			slowdown = 1.0f;
			strafeleftright = GameManager.instance.lefthorz;
			moveforwardreverse = GameManager.instance.leftvert;
			turnleftright = GameManager.instance.righthorz * slowdown;
			lookupdown = -GameManager.instance.rightvert * slowdown;
		}
	}

	/// <summary>
	/// The crouching flag makes repeat calls harmless. Height 2 with center 1 becomes height 1 with
	/// center 0.5, so the bottom stays at 0.
	/// </summary>
	void scrouch()
	{
		if (crouching == false)
		{
			dd("started crouch");
			crouching = true;
			speed = crouchSpeed;
			cc.height -= crouchDeltaHeight;
			cc.center -= new Vector3(0, crouchDeltaHeight / 2, 0);
		}
	}

	/// <summary>
	/// Reverses scrouch only if a crouch is active, restoring the height and center.
	/// </summary>
	void ecrouch()
	{
		if (crouching == true)
		{
			dd("ended crouch");
			crouching = false;
			speed = crouchSpeed;
			cc.height += crouchDeltaHeight;
			cc.center += new Vector3(0, crouchDeltaHeight / 2, 0);
		}
	}

	float vertVel;
	void OnCollisionEnter(Collision cc)
	{
	}

	float yRotation;
	/// <summary>
	/// xRotation accumulates pitch in moveplayer; currentXRotation is the copy that LateUpdate
	/// applies.
	/// </summary>
	float xRotation;
	float currentYRotation;
	public float currentXRotation;
	float yRotationV;
	float xRotationV;

	void stopanimate(string theanimation)
	{
		pa.stopanimate(theanimation);
	}

	/// <summary>
	/// Only sets the flag; moveplayer starts and ends the animation.
	/// </summary>
	public void startPunchLeft()
	{
		if (!punchingLeft)
		{
			punchingLeft = true;
		}
		else
		{
		}
	}

	public void startPunchRight()
	{
		if (!punchingRight)
		{
			punchingRight = true;
		}
	}

	/// <summary>
	/// Ignored while an attack is in progress. Random.Range(1,100) returns 1–99, so 59 of the 99
	/// values give a left punch and 40 give a right punch.
	/// </summary>
	public void clickAttackButton()
	{
		dd("lmove...clickattackbutton, attacking is "+attacking);
		if (!attacking)
		{
			attacking = true;

			if (attackType == "punch")
			{
				int val = Random.Range(1, 100);
				if (val > 40)
				{
					startPunchLeft();
				}
				else
				{
					startPunchRight();
				}
			}
			if (attackType == "melee")
			{
				dd("mmmmmmmmm melee attack");
				meleeAttack = true;
				SoundManager.instance.playSound("meleeSwing", transform.position, Random.Range(0.7f, 1.1f), Random.Range(0.3f, 0.6f), false, null);
			}

			if (attackType == "gun")
			{
				firedGun = true;
			}
		}
		else
		{
		}
	}

	/// <summary>
	/// Clearing attacking lets the new item attack at once. Any group starting with "hand-gun"
	/// takes the early return; a group not listed below keeps the previous attackType and rifle
	/// flag but is still reported to GameManager.
	/// </summary>
	public void setHoldItem(string itemName, string itemGroup, string itemType)
	{

		holdItemName = itemName;
		holdItemGroup = itemGroup;
		holdItemType = itemType;

		attacking = false;

		if (holdItemGroup != "" && holdItemGroup.StartsWith("hand-gun", System.StringComparison.Ordinal))
		{
			attackType = "gun";
			setHoldRifleOn();
			GameManager.instance.setHoldItem(itemName, itemGroup);
			return;
		}

		switch (holdItemGroup)
		{
			case "":
				attackType = "punch";
				setHoldRifleOff();
				break;

			case "none":
				attackType = "punch";
				setHoldRifleOff();
				break;

			case "hand-gunm24":
				attackType = "gun";
				setHoldRifleOn();
				break;

			case "hand-gunm24nskull":
				attackType = "gun";
				setHoldRifleOn();
				break;

			case "hand-gunm24electrovibe":
				attackType = "gun";
				setHoldRifleOn();
				break;

			case "hand-gunm24sweetleaf":
				attackType = "gun";
				setHoldRifleOn();
				break;

			case "hand-guncarbine":
				attackType = "gun";
				setHoldRifleOn();
				break;

			case "hand-guncarbinemg":
				attackType = "gun";
				setHoldRifleOn();
				break;

			case "hand-gunautosniper":
				attackType = "gun";
				setHoldRifleOn();
				break;

			case "hand-hatchet":
				attackType = "melee";
				setHoldRifleOff();
				break;

			case "hand-pipe":
				attackType = "melee";
				setHoldRifleOff();
				break;

			case "hand-wrench":
				attackType = "melee";
				setHoldRifleOff();
				break;

			case "hand-crowbar":
				attackType = "melee";
				setHoldRifleOff();
				break;

			case "hand-machete":
				attackType = "melee";
				setHoldRifleOff();
				break;

			case "hand-rollingpin":
				attackType = "melee";
				setHoldRifleOff();
				break;
		}

		GameManager.instance.setHoldItem(itemName, itemGroup);
		dd("setholditem=" + holdItemName + ", group=" + holdItemGroup + " , type=" + holdItemType+" attacktype="+attackType);
	}

	public void setHoldRifleOn()
	{
		holdingRifle = true;
	}

	/// <summary>
	/// Clearing animlayer2 removes the upper-body animation on the next animate call.
	/// </summary>
	public void setHoldRifleOff()
	{
		dd("localplayermove.setHoldRifleOff() ");
		holdingRifle = false;
		animlayer2 = "";
	}

	/// <summary>
	/// Arms the recoil sequence in moveplayer, with a deadline timeRecoil seconds from now.
	/// </summary>
	public void recoil()
	{
		playRecoil = true;
		playingRecoil = false;
		timeRecoilCount = Time.time + timeRecoil;
	}

	void moveVehicle()
	{
		if (playerState != "driving")
		{
			dd("playerstate=" + playerState);
			return;
		}
	}

	void movePlane()
	{
	}
	/// <summary>
	/// "dead" matches no branch in Update, so per-frame input and movement stop.
	/// </summary>
	public void die()
	{
		playerState = "dead";

	}

	/// <summary>
	/// True only when the PlayerAnimations component exists and its punch-left animation state is
	/// enabled.
	/// </summary>
	public bool isPlayingPunchLeft()
	{
		if (pa)
		{
			if (pa.playerAnimations[pa.punchLeftAnimation.name].enabled)
			{
				return (true);
			}
			else
			{
				return (false);
			}
		}
		else
		{
			return (false);
		}
	}

	public bool isPlayingPunchRight()
	{
		if (pa)
		{
			if (pa.playerAnimations[pa.punchRightAnimation.name].enabled)
			{
				return (true);
			}
			else
			{
				return (false);
			}
		}
		else
		{
			return (false);
		}
	}


	/// <summary>
	/// "driving" gives pstate 1, and any other string gives 2 while becoming playerState. The
	/// controller is disabled on the next Update, and the held item is cleared before the seat
	/// animation plays.
	/// </summary>
	public void getincar(string thestate)
	{
		dd("getincar thestate="+thestate);
		playerState = thestate;

		if (playerState == "driving")
		{
			pstate=1;
		}
		else
		{
			pstate=2;
		}
		dd("Localplayermove, getincar pstate="+pstate);
		disableCC = true;
	
		if (pstate==1) {
			setHoldItem ("", "", "");
			setHoldRifleOff();
			stopanimate("holdRifle");
			stopanimate("holdRifleLow");
			animate("drivecar");
		}
		else {
			setHoldItem ("", "", "");
			animate("passenger");
		}
	}

	/// <summary>
	/// Restores walking; Update re-enables the controller before the next move.
	/// </summary>
	public void getoutcar()
	{
		playerState = "walking";
	pstate=0;
		carNumber = -1;
		disableCC = false;
		animate("idlenofade");
	}

	private float fueluse;
	/// <summary>
	/// moveplayer consumes this flag only while grounded, and clears it even when the hop delay
	/// blocks the jump.
	/// </summary>
	public void clickJumpButton()
	{
		dd("");
		startJump = true;
	}

	/// <summary>
	/// Chooses animations and speed from input, steps the attack and recoil sequences, applies turn
	/// and pitch, then moves the controller with gravity and jumping.
	/// </summary>
	void moveplayer()
	{
		animlayer1 = "";

		if (playerState != "walking")
		{
			dd("playerstate=" + playerState);
			return;
		}

		// Returns before any movement until PlayerAnimations reports its animations ready.
		if (!pa.animationsReady)
		{
			dd("lmove player anims not ready...");
			return;
		}

		// Each attack is a two-phase handshake. The first frame its animation is off starts it and
		// sets the started flag; when it is off again, the flags reset and attacking clears. A
		// left click thus flows punchingLeft → animate("punchLeft") → playback → reset.
		if (attacking)
		{
			if (attackType == "punch")
			{
				if (punchingLeft == true)
				{
					if (!pa.playerAnimations[pa.punchLeftAnimation.name].enabled)
					{
						if (startedPunchingLeft == true)
						{
							startedPunchingLeft = false;
							punchingLeft = false;
							stopanimate("punchLeft");
							attacking = false;
						}
						else
						{
							startedPunchingLeft = true;
							animate("punchLeft");
						}
					}
					pa.isAnimPlaying("punchLeft");
				}
								
				if ((punchingRight == true) && (!pa.playerAnimations[pa.punchRightAnimation.name].enabled))
				{
					if (startedPunchingRight == true)
					{
						startedPunchingRight = false;
						punchingRight = false;
						stopanimate("punchRight");
						attacking = false;
					}
					else
					{
						animate("punchRight");
						startedPunchingRight = true;
						dd("lmove..punching right");
					}
				}
			}

			if ((attackType == "melee") && (meleeAttack == true) && (!pa.playerAnimations[pa.hitAnimation.name].enabled))
			{
				if (startedMeleeAttack == true)
				{
					startedMeleeAttack = false;
					meleeAttack = false;
					attacking = false;
					stopanimate("hit");
				}
				else
				{
					dd("mmmmmmm melee attack hit");
					animate("hit");
					startedMeleeAttack = true;
				}
			}
		if (attackType == "gun")
		{
		}

		}
		else
		{
			if (!holdingRifle)
			{
				animlayer2 = "";
			}
		}

		// Priority: turn in place only with no move or strafe input, then forward, back, strafe
		// right, strafe left, idle. A diagonal uses forward speed. While jumping, speed still
		// updates but the animation is not changed.
		if ((moveforwardreverse == 0) && (strafeleftright == 0) && (turnleftright != 0))
		{
			if (turnleftright < 0)
			{
				// turn left
				if (!jumping)
				{
					animate("turnleft");
				}
			}
			else
			{
				if (!jumping)
				{
					animate("turnright");
				}
			}
		}
		else if (moveforwardreverse > 0)
		{
			if (!jumping)
			{
				animate("walk");
				speed = walkSpeed;

			}

			else
			{
				speed = walkSpeed;
			}
		}
		else if (moveforwardreverse < 0)
		{
			speed = walkBackSpeed;
			if (!jumping)
			{
				animate("walkback");
			}
		}
		else if (strafeleftright > 0)
		{
			speed = strafeSpeed;
			if (!jumping)
			{
				animate("straferight");
			}
		}
		else if (strafeleftright < 0)
		{
			speed = strafeSpeed;
			if (!jumping)
			{
				animate("strafeleft");
			}
		}
		else
		{
			if (!jumping)
			{
				animate("idle");
			}
		}

		// Recoil uses the same start-then-finish handshake, and it also ends once timeRecoilCount
		// passes while the animation is still playing, restoring the hold pose.
		if (holdingRifle)
		{
			if (playRecoil)
			{
				if (!pa.playerAnimations[pa.recoilAnimation.name].enabled)
				{
					if (playingRecoil)
					{
						playingRecoil = false;
						playRecoil = false;
						stopanimate("recoil");
					}
					else
					{
						animate("recoil");
						playingRecoil = true;
					}
				}
				else if (Time.time > timeRecoilCount)
				{
					playingRecoil = false;
					playRecoil = false;
					stopanimate("recoil");
					if (isRunning)
					{
						animate("holdRifleLow");
			}
			else
			{
						animate("holdRifle");
					}
				}
			}
			else
			{
				stopanimate("recoil");

				if (isRunning)
				{
					animate("holdRifleLow");
				}
				else
				{
					animate("holdRifle");
				}
			}
		}

		// Pitch in degrees: lookupdown 0.5, lookSpeed 100 and dt 0.02 add 1 degree per frame,
		// clamped to the spine limits.
		xRotation += lookupdown * Time.deltaTime * lookSpeed;
		xRotation = Mathf.Clamp(xRotation, spineRotateLowerLimit, spineRotateUpperLimit);

		currentXRotation = xRotation;

		tr.Rotate(0, turnleftright * turnSpeed * Time.deltaTime, 0);
		// Built in local space with the previous vertical velocity kept, then turned into world
		// space after the yaw is applied.
		moveDirection = new Vector3(strafeleftright * speed, moveDirection.y, moveforwardreverse * speed);
		moveDirection = tr.TransformDirection(moveDirection);

		// In the air, a downward ray of up to 100 units measures the height. Over 2 units plays
		// the jump animation, and no hit marks the player underground and lifts them 10 units.
		if (!cc.isGrounded)
		{
			// player is in air
			dd("");
			hitInfo = new RaycastHit();

			if (Physics.Raycast(new Ray(transform.position, Vector3.down), out hitInfo,100f))
			{
				float dist = Vector3.Distance(transform.position, hitInfo.point);

				if (dist > 2)
				{
					// jumping
					animate("jump");
					if (dist > 50)
					{
						if (tr.position.y < GameManager.instance.waterLevel)
						{
						}
					}
				}
			}
			else
			{
				underground = true;
				stopFall();
			}
		}
		else
		{
			// player is on ground
			moveDirection.y = 0;
			jumping = false;
		}

		if (cc.isGrounded)
		{
			if (startJump || Input.GetButton("Jump"))
			{
				// player jumps upwards
				dd("");
				// Raises the first-person camera 1.5 units over 0.3 s; moveCamBack then lowers it.
				if (Time.time > bunnyHopDelayCount)
				{
					bunnyHopDelayCount = Time.time + bunnyHopDelay;

					moveDirection.y = jumpSpeed;

					var temppos = GameManager.instance.playerCameraFirstPerson.transform.position.y;
					LeanTween.moveY(GameManager.instance.playerCameraFirstPerson, temppos + 1.5f, .3f).setEase(LeanTweenType.easeOutQuad).setOnComplete(moveCamBack);
					animate("jump");
					jumping = true;
				}
				else
				{
				}
				startJump = false;
			}
		}

		// Constant gravity of 20 units/s²; a jumpSpeed of 100 takes 5 seconds to fall to zero.
		moveDirection.y -= 20 * Time.deltaTime;

		// Move takes a displacement, so velocity is scaled by the frame time.
		cc.Move(moveDirection * Time.deltaTime);
	}

	void stopFall()
	{
		tr.position = new Vector3(tr.position.x, tr.position.y + 10, tr.position.z);
	}

	/// <summary>
	/// Lowers the camera 1.6 units over 0.7 s, then moveCamBack2 snaps it to fpsCamJumpReturn to
	/// remove any offset left by the tweens.
	/// </summary>
	void moveCamBack()
	{
		var temppos = GameManager.instance.playerCameraFirstPerson.transform.position.y;
		LeanTween.moveY(GameManager.instance.playerCameraFirstPerson, temppos - 1.6f, .7f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(moveCamBack2);
	}

	void moveCamBack2()
	{
		GameManager.instance.playerCameraFirstPerson.transform.localPosition = fpsCamJumpReturn;

	}

	float defuelTimeCount;

	/// <summary>
	/// Zeroes both the local and the GameManager stick values, so the next getInputs reads nothing;
	/// walking updates also pause for 0.1 s.
	/// </summary>
	public void clearStart()
	{
		moveforwardreverse = 0;
		strafeleftright = 0;
		lookupdown = 0;
		turnleftright = 0;
		GameManager.instance.lefthorz = 0;
		GameManager.instance.leftvert = 0;
		GameManager.instance.righthorz = 0;
		GameManager.instance.rightvert = 0;
		moveDirection = Vector3.zero;
		delayTime = Time.time + .1f;
	}


	bool jump;
	bool running;
}
