/*
 * Drives the local player through a string state machine in playerState. "init" waits until
 * GameManager reports "playing". "walking" reads stick axes from GameManager and moves a
 * CharacterController. "driving" forwards those axes to VehicleMan for car carNumber while burning
 * fuel, and "passenger" only zeroes the published inputs. getincar and getoutcar switch between
 * walking and the vehicle states. Public methods request attacks, jumps and recoil through flags,
 * which moveplayer plays out frame by frame. LateUpdate then applies the pitch that moveplayer
 * computed to the spine bone and the camera holders.
 */
using UnityEngine;
using System.Collections;

public class LocalPlayerMove : MonoBehaviour
{
		public float speed = 10.0F;
		/// <summary>
		/// This is the minimum number of seconds between two jumps; bunnyHopDelayCount holds the
		/// earliest Time.time at which the next jump may start.
		/// </summary>
		public float bunnyHopDelay = 1f;
		public float bunnyHopDelayCount = 0f;
		public float spineRotateLowerLimit = -70f;
		public float spineRotateUpperLimit = 70f;
		public float walkSpeed = 100f;
		public float walkBackSpeed = 100f;
		public float runSpeed = 100f;
		public float strafeSpeed = 50f;
		float delayTime=0f;
		public float turnSpeed = 100f;
		public float jumpSpeed = 100f;
		public float crouchSpeed = 50f;
		/// <summary>
		/// Crouching shrinks the controller by this height and lowers its center by half of it, so
		/// the bottom of the capsule stays where it was.
		/// </summary>
		float crouchDeltaHeight = 1f;
		public float gravity = 1f;
		public string playerState = "";
		public bool holdingRifle = false;
		bool fixingunderground = false;
		public bool firedGun = false;
		bool isRunning = false;
		float fireGunSlowdown=0f;
		public bool punchingLeft = false;
		public bool punchingRight = false;
		public bool meleeAttack = false;
		string currentAnimation="";
		private int currentAnimState=5;
		public Vector3 mypos;
		public Quaternion myrot;
		public float myleftvert=0f;
		public float mylefthorz=0f;
		public float myrighthorz=0f;
		public float myrightvert=0f;
		public bool startJump=false;
		private int jumpsUsed=0;
		public bool underground = false;
		public string nname = "unknown player";

		private float lookSensitivity = 5f;
		public float lookSmoothDamp = 0.001f;
		public float lookupdownDampen = 0.8f;
		public float lookSpeed = 100f;
		public string animlayer1="idle";
		public string animlayer2="";
		
		float adjx,adjy,adjz;
		public bool startedPunchingLeft=false;
		public bool startedPunchingRight=false;
		public bool startedMeleeAttack=false;
		
		
		private float defuelTimeCount=0;
		private float defuelTime=1f;
		private float defuelTimeSave=10f;
		private float defuelTimeSaveCount=1f;
		private float defuelRate = 0.1f;
		/// <summary>
		/// Collects fractional fuel use while driving; each time it reaches 1, one unit of ppfuel
		/// is taken away.
		/// </summary>
		float fueluse;
		public GameObject campivot;
		public GameObject spineRotateBone;
		public GameObject spineCameraHolderThird;
		public GameObject spineCameraHolderFirst;
		private bool jump=false;
		Vector3 moveDirection = Vector3.zero;
		bool grounded = false;
		CollisionFlags flags;
		private bool running=false;
		public GameObject leftHandTrigger;
		public GameObject rightHandTrigger;
		/// <summary>
		/// An index into VehicleMan.instance.cars; -1 means the player is not in a car.
		/// </summary>
		public int carNumber=-1;
		
		private bool jumping=false;
		Vector3 xgravity = Vector3.zero;
		Vector3 move = Vector3.zero;
		public bool attacking=false;
		public string holdItemName="";
		public string holdItemGroup="";
		public string holdItemType="";
		public string holdItemGO="";
		public string attackType="punch";
		public float timeRecoil=1f;
		bool playRecoil=false;
		bool playingRecoil=false;
		/// <summary>
		/// Set to 0 while walking, 1 while driving and 2 as a passenger.
		/// </summary>
		public int pstate=0;
		float timeRecoilCount=0f;
		int realAnimState=5;
		private float moveforwardreverse;
		private float turnleftright;
		private float lookupdown;
		private float strafeleftright;
		
		
		RaycastHit hitInfo;

		private bool gotFirstUpdate=false;
		bool puttingAwayWeapon=false;
		bool crouching = false;
		CharacterController cc;
		bool firstTime=true;
		bool disableCC=false;
		
		void Start ()
		{
				nname = this.gameObject.name;

				t = transform;
				cc = GetComponent<CharacterController>();
				pa = GetComponent<PlayerAnimations>();
				playerState = "init";
				animlayer2 = "";
				leftHandTrigger.active=true;
				rightHandTrigger.active=true;
				pstate=0;
		}
		
		PlayerAnimations pa;
		Transform t;
		float vertVel;
		float currentYRotation;
		public float currentXRotation;
		float yRotation;
		float xRotation;
		float yRotationV;
		float xRotationV;
		private int maxJumpCount=3;
		
		
		
		/// <summary>
		/// The CharacterController is switched to match disableCC before any state runs, so it
		/// stays off for the whole time getincar has put the player in a vehicle.
		/// </summary>
		void Update ()
		{
				if (disableCC) {
						if (cc.enabled) {
								cc.enabled = false;
						}
				} else {
						if (!cc.enabled) {
								cc.enabled = true;
						}
				}
				if (playerState == "walking") {
						// clearStart sets delayTime 0.1 s ahead, so walking input and movement are
						// skipped for that short window.
						if (Time.time < delayTime) {
								return;
						}
						getInputs ();

						moveplayer ();
						mypos = t.position;
						myrot = t.rotation;
						// The published axes are zeroed after the move, so other readers never see
						// stale stick values from a walking frame.
						myleftvert = 0f;
						myrighthorz = 0f;
						pstate = 0;
						carNumber = -1;
				} else if (playerState == "driving") {
						getInputs ();
						myleftvert = GameManager.instance.leftvert;
						mylefthorz = GameManager.instance.lefthorz;
						myrightvert = GameManager.instance.rightvert;
						myrighthorz = GameManager.instance.righthorz;

						// With no fuel left, throttle is dropped before it reaches the car, and
						// the no-fuel sound plays on every frame that throttle is still held.
						if (aa.instance.ppfuel <= 0 && myleftvert != 0f) {
								myleftvert = 0f;
								VehicleMan.instance.nofuelSound (carNumber);
						}
						VehicleMan.instance.setInputs (myleftvert, mylefthorz, myrightvert, myrighthorz, carNumber);
						mypos = VehicleMan.instance.cars [carNumber].transform.position;
						myrot = VehicleMan.instance.cars [carNumber].transform.rotation;
						if (myleftvert != 0 && aa.instance.ppfuel > 0) {
								// Use grows with throttle; at full throttle (1) and defuelRate
								// 0.1, fueluse gains 0.1 per second, so one unit of fuel lasts 10
								// s, or 20 s at half throttle.
								fueluse += Mathf.Abs (myleftvert) * Time.deltaTime * defuelRate;

								if (fueluse >= 1f) {
										fueluse = 0f;
										aa.instance.ppfuel--;
										if (aa.instance.ppfuel <= 0) {
												aa.instance.ppfuel = 0;
										}
										// Saving and the HUD update happen only when a whole unit
										// is spent, not on every frame.
										aa.instance.savePlayerPrefs ();
										hud.instance.showgas ();
								}
						}
				} else if (playerState == "passenger") {
						myleftvert = 0f;
						mylefthorz = 0f;
						myrighthorz = 0f;
						myrightvert = 0f;
						mypos = Vector3.zero;
						myrot = Quaternion.identity;
				} else if (playerState == "flying") {
						getInputs ();
						movePlane ();
				} else if (playerState == "init") {
						dd ("lmove.update playerState="+playerState+" GameManaer.state="+GameManager.instance.state);
						// Inputs are cleared when play begins, so no axis values from before it
						// carry into the first walking frame.
						if (GameManager.instance.state == "playing") {
								resetInputs();
								playerState = "walking";
						}
				}
		}

		void resetInputs(){
			moveforwardreverse=0f;
			strafeleftright=0f;
			lookupdown=0f;
			turnleftright=0f;
		}
		
		
		
		
		public void startGame(){
				dd ("LocalPlayerMove.startGame()");

				playerState = "walking";
		}

		void stopMovement ()
		{
				dd ("stop movement");
				moveforwardreverse=strafeleftright=lookupdown=turnleftright=0f;
				moveDirection = Vector3.zero;
				xRotation = 0f;
				currentXRotation = 0f;
		}
		
		/// <summary>
		/// Eases the rotation from startRot to endRot over rotateTime seconds; for example, 0.5
		/// adds 2×deltaTime to i each frame, and SmoothStep clamps the final overshoot past 1.
		/// </summary>
		IEnumerator RotateObject (Quaternion startRot, Quaternion endRot, float rotateTime)
		{
				float i = 0.0f;
				float rate = 1f / rotateTime;
				while (i < 1.0f) {
						i += Time.deltaTime * rate;
						t.rotation = Quaternion.Lerp (startRot, endRot, Mathf.SmoothStep (0.0f, 1.0f, i));
						yield return null;
				}
		}

		/// <summary>
		/// This runs after animation has posed the skeleton, so these local rotations replace the
		/// animated pitch of the spine and cameras. The spine turns about its Y axis and the camera
		/// holders about X, all by the same angle.
		/// </summary>
		void LateUpdate ()
		{
				if (playerState == "walking") {
						spineRotateBone.transform.localRotation = Quaternion.Euler (0, currentXRotation, 0);
						spineCameraHolderThird.transform.localRotation = Quaternion.Euler (currentXRotation, 0, 0);

						spineCameraHolderFirst.transform.localRotation = Quaternion.Euler (currentXRotation, 0, 0);
				}
		}
		
		float slowdown=1f;
		
		/// <summary>
		/// Upper-body names in the list go to layer 2 and all other names to layer 1; both layers
		/// are then sent together, so the layer not named here keeps its last value.
		/// </summary>
		void animate (string ta)
		{
				if (ta == "holdRifle" || ta == "upperBodyIdle" || ta == "punchLeft" || ta == "punchRight" || ta == "hit" || ta == "recoil" || ta == "holdRifleLow") {
						animlayer2 = ta;
				} else {
						animlayer1 = ta;
				}
				pa.setAnimState (animlayer1, animlayer2);
		}
		
		
		void getInputs ()
		{
				if (playerState == "walking") {
						// While the scope is in use, turn and look rates end up scaled to 0.1.
						slowdown = 1f;
						if (GameManager.instance.usingScope) {
										slowdown = 0.05f;
										slowdown = 0.1f;
						}
						strafeleftright = GameManager.instance.lefthorz;
						moveforwardreverse = GameManager.instance.leftvert;
						// When the stick leans mostly sideways, forward drift is dropped; for
						// example, lefthorz 0.8 with leftvert 0.3 gives a pure strafe.
						if (Mathf.Abs (strafeleftright) > 0.5f && Mathf.Abs (moveforwardreverse) < 0.5f) {
								moveforwardreverse = 0f;
						}
						
						turnleftright = GameManager.instance.righthorz * slowdown;
						lookupdown = -GameManager.instance.rightvert * slowdown;
						
						
						// Move, strafe and turn are clamped to [-1, 1]; lookupdown is left
						// unclamped because xRotation is clamped later in moveplayer.
						if (moveforwardreverse > 1f) {
								moveforwardreverse = 1f;
						} 
						
						if (moveforwardreverse < -1f) {
								moveforwardreverse = -1f;
						}
						
						if (strafeleftright > 1f) {
								strafeleftright = 1f;
						} 
						if (strafeleftright < -1f) {
								strafeleftright = -1f;
						}
						
						if (turnleftright > 1f) {
								turnleftright = 1f;
						}
						if (turnleftright < -1f) {
								turnleftright = -1f;
						}
						
						
				} else if (playerState == "driving") {
						slowdown = 1f;
						strafeleftright = GameManager.instance.lefthorz;
						moveforwardreverse = GameManager.instance.leftvert;
						
						turnleftright = GameManager.instance.righthorz * slowdown;
						lookupdown = -GameManager.instance.rightvert * slowdown;
				}
		}
		
		void scrouch ()
		{
				if (!crouching) {
						dd ("started crouch");
						crouching = true;
						speed = crouchSpeed;
						// Lowering the center by half the height change keeps the feet in place;
						// ecrouch undoes both changes exactly, and the crouching flag stops either
						// one from being applied twice.
						cc.height -= crouchDeltaHeight;
						cc.center -= new Vector3 (0, crouchDeltaHeight / 2, 0);
				}
				
		}
		
		void ecrouch ()
		{
				if (crouching) {
						dd ("ended crouch");
						crouching = false;
						speed = crouchSpeed;
						cc.height += crouchDeltaHeight;
						cc.center += new Vector3 (0, crouchDeltaHeight / 2, 0);
				}
				
		}
		
		void OnCollisionEnter (Collision cc)
		{
		}
		
		void stopanimate (string theanimation)
		{	
				pa.stopanimate (theanimation);
		}
		
		public void startPunchLeft ()
		{	
				if (!punchingLeft) {
						punchingLeft = true;
				}
				
		}
		
		public void startPunchRight ()
		{	
				if (!punchingRight) {
						punchingRight = true;
				} 
		}
		
		public void clickAttackButton ()
		{
				dd ("lmove...clickattackbutton, attacking is " + attacking);
				// A click is ignored while an attack is still playing; moveplayer clears attacking
				// when the animation ends.
				if (!attacking) {
						attacking = true;
						if (attackType == "punch") {
								// Range(1, 100) on ints returns 1 to 99, so 59 of the 99 values
								// (above 40) pick a left punch.
								int randomNumber = UnityEngine.Random.Range (1, 100);
								if (randomNumber > 40) {
										startPunchLeft (); 
								} else {
										startPunchRight ();	
								}
						}
			
			
						if (attackType == "melee") {
								dd("mmmmmmmmm melee attack");
								meleeAttack = true;
								SoundManager.instance.playSound ("meleeSwing", transform.position, UnityEngine.Random.Range (.7f, 1.1f), UnityEngine.Random.Range (0.3f, 0.6f), false, null);
						}
			
						if (attackType == "gun") {
						
								firedGun = true;
						}
				}
				
		}

		void dd(string msg){
		}
		
		/// <summary>
		/// Each call resets attacking, which cancels any attack in progress. Any group starting
		/// with "hand-gun" takes the gun path early; the listed tool groups become melee, and ""
		/// and "none" become punch. Any other group leaves attackType as it was. Both paths pass
		/// the item on to GameManager.
		/// </summary>
		public void setHoldItem (string itemName, string itemGroup, string itemType)
		{ 
				holdItemName = itemName;
				holdItemGroup = itemGroup;
				holdItemType = itemType;
				attacking = false;
		
				if (holdItemGroup != "" && holdItemGroup.StartsWith ("hand-gun")) {
						attackType = "gun";
						setHoldRifleOn ();
						GameManager.instance.setHoldItem (itemName, itemGroup);
						return;
				}
		
				switch(holdItemGroup) {
				case "":
						attackType = "punch";
						setHoldRifleOff ();
						break;
					case "none": 
						attackType="punch";
						setHoldRifleOff();
					break;
					case "hand-gunm24": 
						attackType="gun";
						setHoldRifleOn();
					break;
					
					case "hand-gunm24nskull":		
						attackType="gun";
						setHoldRifleOn();
					break;

					case "hand-gunm24electrovibe":
						attackType="gun";
						setHoldRifleOn();
					break;
								
					case "hand-gunm24sweetleaf":		
						attackType="gun";
						setHoldRifleOn();
					break;

					case "hand-guncarbine":		
						attackType="gun";
						setHoldRifleOn();
					break;

					case "hand-guncarbinemg":		
						attackType="gun";
						setHoldRifleOn();
					break;

					case "hand-gunautosniper":		
						attackType="gun";
						setHoldRifleOn();
					break;

					case "hand-gunnew": 
						attackType="gun";
						setHoldRifleOn();
					break;
					case "hand-gunak47": 
						attackType="gun";
						setHoldRifleOn();
					break;
					case "hand-hatchet": 
						attackType="melee";
						setHoldRifleOff();
					break;
					case "hand-pipe": 
						attackType="melee";
						setHoldRifleOff();
					break;
					case "hand-wrench": 
						attackType="melee";
						setHoldRifleOff();
					break;
					case "hand-crowbar": 
						attackType="melee";
						setHoldRifleOff();
					break;
					case "hand-machete": 
						attackType="melee";
						setHoldRifleOff();
					break;
					case "hand-rollingpin": 
						attackType="melee";
						setHoldRifleOff();
					break;
			
				}
		
		
				GameManager.instance.setHoldItem (itemName, itemGroup);
		
				dd ("setholditem=" + holdItemName + ", group=" + holdItemGroup + " , type=" + holdItemType + " attacktype="+attackType);
		}
		
		public void setHoldRifleOn ()
		{
				holdingRifle = true;
		}
		
		public void setHoldRifleOff ()
		{
				dd ("localplayermove.setHoldRifleOff() ");
				holdingRifle = false;
				// Clearing layer 2 removes the rifle pose the next time animate sends both layers.
				animlayer2 = "";
		}
		

		
		public void recoil ()
		{	
				playRecoil = true;
				playingRecoil = false;
				// Stores the time at which moveplayer will force the recoil to end, even if its
				// animation is still playing.
				timeRecoilCount = Time.time + timeRecoil;
		}
		
		void moveVehicle ()
		{
				if (playerState != "driving") {
						dd ("playerstate=" + playerState);
						return;
				}
		}
		
		void movePlane ()
		{
		}
		
		public void die ()
		{
				playerState = "dead";
		}
		
		public bool isPlayingPunchLeft ()
		{
				// Returns false when no PlayerAnimations component is present.
				if (pa) {
						if (pa.playerAnimations [pa.punchLeftAnimation.name].enabled) {
								return true;
						} else {
								return false;
						}
				} else {
						return false;
				}
		}
		
		public bool isPlayingPunchRight ()
		{
				if (pa) {
						if (pa.playerAnimations != null) {
								if (pa.playerAnimations [pa.punchRightAnimation.name].enabled) {
										return true;
								} else {
										return false;
								}
						} else {
								return false;
						}
				} else {
						return false;
				}
		}
		
		/// <summary>
		/// "driving" maps to pstate 1 and any other state to pass, such as "passenger", maps to
		/// pstate 2. Setting disableCC makes the next Update switch the CharacterController off. A
		/// driver also drops the held item and stops both rifle poses before the driving animation
		/// starts.
		/// </summary>
		public void getincar (string thestate)
		{
				dd("getincar thestate="+thestate);
				playerState = thestate;
				if (playerState == "driving") {
						pstate = 1;
				} else {
						pstate = 2;
				}
				dd ("Localplayermove, getincar pstate=" + pstate);
				disableCC = true;
				if (pstate == 1) {
						setHoldItem ("", "", "");
						setHoldRifleOff ();
						stopanimate ("holdRifle");
						stopanimate ("holdRifleLow");
						animate ("drivecar");
				} else {
						setHoldItem ("", "", "");
						animate ("passenger");
				}
		}
		
		/// <summary>
		/// Returns to walking, and the next Update re-enables the CharacterController.
		/// </summary>
		public void getoutcar ()
		{
				playerState = "walking";
				pstate = 0;
				carNumber = -1;
				disableCC = false;
				animate ("idlenofade");
		}
		
		public void clickJumpButton ()
		{
				dd ("");
				startJump = true;
		}
		
		void moveplayer ()
		{
				// Layer 1 is cleared first, so if no branch below chooses an animation, the next
				// animate call sends an empty base layer.
				animlayer1 = "";
				if (playerState != "walking") {
						return;
				}
		
				if (!pa.animationsReady) {
						return;
				}
		
				if (attacking) {
						if (attackType == "punch") {
				
								// Each attack runs as a two-step handshake. On the first frame the
								// animation is not enabled, so it is started and the started flag
								// is set. Later, once the animation is no longer enabled while
								// started is set, the attack counts as finished and every flag is
								// cleared.
								if (punchingLeft) {
										if (!pa.playerAnimations [pa.punchLeftAnimation.name].enabled) {
												if (startedPunchingLeft) {
														startedPunchingLeft = false;
														punchingLeft = false;
														stopanimate ("punchLeft");
														attacking = false;
												} else {
														startedPunchingLeft = true;
														animate ("punchLeft");	
												}
										}
									
										if (pa.isAnimPlaying ("punchLeft")) {
										}
								}
				
								if (punchingRight) {
										if (!pa.playerAnimations [pa.punchRightAnimation.name].enabled) {
												if (startedPunchingRight) {
								
														startedPunchingRight = false;
														punchingRight = false;
														stopanimate ("punchRight");
														attacking = false;
												} else {
														animate ("punchRight");
														startedPunchingRight = true;
												}
										}
								}
						}
		
						if (attackType == "melee") {
								if (meleeAttack) {
										
										if (!pa.playerAnimations [pa.hitAnimation.name].enabled) {
												if (startedMeleeAttack) {
								
														startedMeleeAttack = false;
														
														meleeAttack = false;
														attacking = false;
														stopanimate ("hit");
												} else {
										
														animate ("hit");
														startedMeleeAttack = true;
												}
										}
								}
						}
				} else {
						if (!holdingRifle) {
								animlayer2 = "";
						}
				}
		
		
				// Turning in place plays only when there is no move or strafe. After that the
				// order is forward, back, strafe right, strafe left, then idle. Speed is changed
				// only by the moving branches, so it keeps its last value otherwise.
				if (moveforwardreverse == 0f && strafeleftright == 0f && turnleftright != 0f) {
						if (turnleftright < 0f) {
								if (!jumping) {
										animate ("turnleft");
								}
						} else {
								if (!jumping) {
										animate ("turnright");
								}
						}
			
				} else if (moveforwardreverse > 0f) {
						if (!jumping) {
								animate ("walk");
								speed = walkSpeed;
						} else {
								speed = walkSpeed;
						}
				} else if (moveforwardreverse < 0f) {
						speed = walkBackSpeed;
						if (!jumping) {
								animate ("walkback");
						}
				} else if (strafeleftright > 0f) {
		
						speed = strafeSpeed;
						if (!jumping) {
								animate ("straferight");
						}
				} else if (strafeleftright < 0f) {
		
						speed = strafeSpeed;
						if (!jumping) {
								animate ("strafeleft");
						}
				} else if (!jumping) {
						animate ("idle");
				}
		
		
				if (holdingRifle) {
		
						// Recoil plays once. If its animation stops by itself, it is cleared on
						// the next frame; if it runs past timeRecoilCount, it is cut off and the
						// rifle pose is restored.
						if (playRecoil) {
				
								if (!pa.playerAnimations [pa.recoilAnimation.name].enabled) {
										if (playingRecoil) {
												playingRecoil = false;
												playRecoil = false;
												stopanimate ("recoil");
										} else {
												animate ("recoil");
												playingRecoil = true;
										}
								} else {
										if (Time.time > timeRecoilCount) {
												playingRecoil = false;
												playRecoil = false;
												stopanimate ("recoil");
												if (isRunning) {
														animate ("holdRifleLow");
												} else {
														animate ("holdRifle");
												}
										}
								}
						} else {
								stopanimate ("recoil");
								if (isRunning) {
										animate ("holdRifleLow");
								} else {
										animate ("holdRifle");
								}
						}
				}
		
		
		
		
				// Pitch builds up from the right stick; for example, rightvert 1 at lookSpeed 100
				// over a 0.02 s frame takes 2 degrees from xRotation. The result is clamped to the
				// spine limits, -70 to 70 by default.
				xRotation += lookupdown * Time.deltaTime * lookSpeed;
				xRotation = Mathf.Clamp (xRotation, spineRotateLowerLimit, spineRotateUpperLimit);

				currentXRotation = xRotation;

				t.Rotate (0, turnleftright * turnSpeed * Time.deltaTime, 0);
				// moveDirection.y is carried over from the previous frame, so gravity and jump
				// speed build up across frames while x and z are rebuilt from input.
				moveDirection = new Vector3 (strafeleftright * speed, moveDirection.y , moveforwardreverse * speed);
				moveDirection = t.TransformDirection (moveDirection);

				if (cc.isGrounded){
					moveDirection.y = 0f;
					jumping = false;
				} else {
					hitInfo=new RaycastHit();
					// While airborne, a ray is cast down up to 3500 units against the terrain
					// layer only. More than 2 units of drop plays the jump animation. More than 10
					// units, or a height above 200, snaps the player to 1 unit above the ground
					// hit.
					LayerMask terrainMask=1 << LayerMask.NameToLayer("terrain");

					if(Physics.Raycast(new Ray(t.position,Vector3.down),out hitInfo,3500f,terrainMask)){
						float dist = Vector3.Distance(t.position,hitInfo.point);
						dd("ray cast hit dist to ground="+dist+" name="+hitInfo.collider.gameObject.name);
						if (dist>2){
							animate("jump");
							if (dist>10||t.position.y>200){
							t.position=new Vector3(t.position.x,hitInfo.point.y+1,t.position.z);
							}
						}
					} else {
						// If no terrain is found below, the player is marked as underground.
						underground=true;
					}
					
					// Falling below y = -2 puts the player back at y = 2 and keeps x and z.
					if (t.position.y<-2){
						t.position=new Vector3(t.position.x,2f,t.position.z);
					}
					

				}
				
				
				if (cc.isGrounded) {
						// startJump is consumed only while grounded, so a jump pressed in mid-air
						// waits until landing. Inside the bunny-hop delay, the press is discarded.
						if (startJump || Input.GetButton ("Jump")) {
								if (Time.time > bunnyHopDelayCount) {
										bunnyHopDelayCount = Time.time + bunnyHopDelay;
										moveDirection.y = jumpSpeed;
										float py = GameManager.instance.playerCameraFirstPerson.transform.position.y;
										// The first-person camera bobs 1.5 units up over 0.3 s.
										// moveCamBack then brings it 1.6 units down, and
										// moveCamBack2 snaps it to fpsCamJumpReturn.
										LeanTween.moveY (GameManager.instance.playerCameraFirstPerson, py + 1.5f, .3f).setEase (LeanTweenType.easeOutQuad).setOnComplete (moveCamBack);
										animate ("jump");
										jumping = true;
								}
				
								startJump = false;
						
						}
				}
				
				// A fixed pull of 20 units per second squared is used here, not the gravity field.
				// On grounded frames y is reset to 0 first, so each frame begins with only this
				// small downward step.
				moveDirection.y -= 20 * Time.deltaTime;
				cc.Move (moveDirection * Time.deltaTime);
		}
		
		
		void goToGround ()
		{
		}
		
		void stopFall ()
		{
				t.position = new Vector3 (t.position.x, t.position.y + 10f, t.position.z);
		}

		void moveCamBack(){
				float py = GameManager.instance.playerCameraFirstPerson.transform.position.y;
				LeanTween.moveY(GameManager.instance.playerCameraFirstPerson,py-1.6f, .7f).setEase(LeanTweenType.easeInOutQuad).setOnComplete(moveCamBack2);
		}

		void moveCamBack2(){
			// This uses a fixed local position rather than the tweened result, so the camera ends
			// each jump at the same resting spot.
			GameManager.instance.playerCameraFirstPerson.transform.localPosition=fpsCamJumpReturn;
	}

	public Vector3 fpsCamJumpReturn;

	/// <summary>
	/// Zeroes both the local axes and GameManager's shared axes, then starts the 0.1 s input pause
	/// that Update checks.
	/// </summary>
	public void clearStart(){
		moveforwardreverse = 0f;
		strafeleftright = 0f;
		lookupdown = 0f;
		turnleftright = 0f;
		GameManager.instance.lefthorz=0f;
		GameManager.instance.leftvert=0f;
		GameManager.instance.righthorz=0f;
		GameManager.instance.rightvert=0f;
		moveDirection = Vector3.zero;
		delayTime = Time.time + .1f;
	}

	/// <summary>
	/// Returns true when height is outside the range -3 to 250.
	/// </summary>
	bool playerOutBounds(){
		if (t.position.y<-3f||t.position.y>250f){
			return true;
		}
		return false;

	}

}
