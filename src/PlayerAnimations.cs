/*
 * Drives a character's legacy Animation component from short string keys. Start waits 0.1 seconds
 * in a coroutine. Then initPlayerAnimations sets each clip's wrap mode, speed and layer.
 * Whole-body clips go on layer 1, and upper-body clips go on layer 2, masked to topSpineBone. It
 * finally sets animationsReady. Callers then use setAnimState with a lower-body key and an
 * optional upper-body key. animate maps each key to a CrossFade, Blend or Play and records a
 * numeric code in currentAnimState, which getAnimState turns back into the key. stopanimate stops
 * named upper-body and one-shot states.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlayerAnimations : MonoBehaviour
{
	public Transform playerModel;
	public Transform topSpineBone;
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip walkBackAnimation;
	public AnimationClip runAnimation;
	public AnimationClip jumpPoseAnimation;
	public AnimationClip driveCarAnimation;
	public AnimationClip strafeLeftAnimation;
	public AnimationClip strafeRightAnimation;
	public AnimationClip turnLeftAnimation;
	public AnimationClip turnRightAnimation;
	public AnimationClip holdRifleAnimation;
	public AnimationClip holdRifleLowAnimation;
	public AnimationClip holdRifleFastAnimation;
	public AnimationClip upperBodyIdleAnimation;
	public AnimationClip hitAnimation;
	public AnimationClip proneAnimation;
	public AnimationClip proneHoldRifleAnimation;
	public AnimationClip proneMoveAnimation;
	public AnimationClip crouchMoveAnimation;
	public AnimationClip crouchAnimation;
	public AnimationClip gunAimAnimation;
	public AnimationClip punchLeftAnimation;
	public AnimationClip punchRightAnimation;
	public AnimationClip holdRifleDownAnimation;
	public AnimationClip recoilAnimation;
	public AnimationClip recoil2Animation;
	public AnimationClip dieAnimation;
	public AnimationClip passengerAnimation;

	/// <summary>
	/// Stays false until initPlayerAnimations finishes. setAnimState returns early while it is
	/// false, so requests made during the startup delay are dropped rather than queued.
	/// </summary>
	public bool animationsReady = false;
	/// <summary>
	/// walkAnimationSpeed and runAnimationSpeed are copied onto their states once during
	/// initialisation, so changing them afterwards does not alter playback.
	/// </summary>
	public float walkAnimationSpeed = 1.0f;
	public float runAnimationSpeed = 1.0f;
	public float jumpAnimationSpeed = 1.0f;
	public float strafeAnimationSpeed = 1.0f;
	public float punchAnimationSpeed = 1.0f;
	public float swingAnimationSpeed = 1.0f;

	private string currentAnimation = string.Empty;
        /// <summary>
        /// Holds the numeric code of the last key animate matched, from 1 to 30, which getAnimState
        /// maps back to the key. It starts at 5, the code for idle.
        /// </summary>
        public int currentAnimState = 5;

	/// <summary>
	/// playerAnimations and anim both get the same Animation component from playerModel during
	/// initialisation. Both stay null before that, so stopanimate and isAnimPlaying cannot be used
	/// earlier.
	/// </summary>
	public Animation playerAnimations;
	private Animation anim;

	void  Awake ()
	{	
		dd ("PlayerAnimations.Awake()");
	}

	void Start () 
	{
		dd ("PlayerAnimations.Start()");
		// Started by name so that startUp can stop it with the same string.
		StartCoroutine ("initAnims");
	}

	IEnumerator initAnims()
	{
		dbug ("PlayerANimation init anims...");
		// WaitForSeconds resumes at least one frame later, so the model's Animation component is
		// read after Start has returned.
		yield return new WaitForSeconds(0.1f);
		startUp ();
		yield break;
	}
	void startUp()
	{
		StopCoroutine ("initAnims");

		// Configuration must come before the idle request, because setAnimState is ignored until
		// initPlayerAnimations sets animationsReady.
		initPlayerAnimations();
		
		setAnimState ("idle", string.Empty);
	}

	void initPlayerAnimations ()
	{
		dbug ("PlayerAnimation initPlayerAnimtions()");
		// Every AnimationClip field used below must be assigned and must exist as a state on this
		// component. A missing one makes the indexer return null and the assignment throw, which
		// leaves animationsReady false.
		anim = playerModel.GetComponent<Animation> ();
		playerAnimations = playerModel.GetComponent<Animation>();

		// set animation wrap mode to clamp forever (holds the last frame)
		playerAnimations[jumpPoseAnimation.name].wrapMode = WrapMode.ClampForever;
		// set animation wrap mode to loop
		playerAnimations[idleAnimation.name].speed = 0.5f;
		playerAnimations[idleAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[walkAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[walkBackAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[driveCarAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[passengerAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[proneAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[proneMoveAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[crouchAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[crouchMoveAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[strafeLeftAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[strafeRightAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[turnLeftAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[turnRightAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations [holdRifleAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[holdRifleLowAnimation.name].wrapMode = WrapMode.Loop;
		playerAnimations[holdRifleFastAnimation.name].wrapMode = WrapMode.Loop;
		// PingPong plays these aiming clips forward and then backward, over and over, so the pose
		// sways without jumping back to the first frame.
		playerAnimations[proneHoldRifleAnimation.name].wrapMode = WrapMode.PingPong;
		playerAnimations[gunAimAnimation.name].wrapMode = WrapMode.PingPong;
		// Once-mode clips stop at their end, so a hit, punch or recoil plays one time for each
		// call into animate.
		playerAnimations[hitAnimation.name].wrapMode = WrapMode.Once;
		playerAnimations[punchLeftAnimation.name].wrapMode = WrapMode.Once;
		playerAnimations[punchRightAnimation.name].wrapMode = WrapMode.Once;
		// The right punch plays at 1.5 times normal speed, while the left punch keeps speed 1.
		playerAnimations[punchRightAnimation.name].speed = 1.5f;
		playerAnimations[recoilAnimation.name].wrapMode = WrapMode.Once;
		playerAnimations[recoil2Animation.name].wrapMode = WrapMode.Once;
		// ClampForever holds the final frame, so the body stays in its death pose until
		// stopanimate("die") or another layer-1 clip replaces it.
		playerAnimations[dieAnimation.name].wrapMode = WrapMode.ClampForever;
		
		playerAnimations[walkAnimation.name].speed = walkAnimationSpeed;
		playerAnimations[runAnimation.name].speed = runAnimationSpeed;
		
		// Layer 1 holds whole-body poses. CrossFade fades out only states in the same layer, so
		// switching between these keys replaces the previous whole-body clip and leaves layer 2
		// untouched.
		playerAnimations[idleAnimation.name].layer = 1;
		playerAnimations[walkAnimation.name].layer = 1;
		playerAnimations[walkBackAnimation.name].layer = 1;
		playerAnimations[turnLeftAnimation.name].layer = 1;
		playerAnimations[turnRightAnimation.name].layer = 1;
		playerAnimations[strafeLeftAnimation.name].layer = 1;
		playerAnimations[strafeRightAnimation.name].layer = 1;
		playerAnimations[driveCarAnimation.name].layer = 1;
		playerAnimations[passengerAnimation.name].layer = 1;
		playerAnimations[jumpPoseAnimation.name].layer = 1;
		playerAnimations[runAnimation.name].layer = 1;
		playerAnimations[proneAnimation.name].layer = 1;
		playerAnimations[proneMoveAnimation.name].layer = 1;
		playerAnimations[crouchAnimation.name].layer = 1;
		playerAnimations[crouchMoveAnimation.name].layer = 1;
		playerAnimations[driveCarAnimation.name].layer = 1;
		playerAnimations[dieAnimation.name].layer = 1;
		
		// Layer 2 takes precedence over layer 1. Each clip here gets a mixing transform at
		// topSpineBone, so it drives only that bone and its children. This lets holdRifle play on
		// the upper body while walk continues on the legs.
		playerAnimations[punchLeftAnimation.name].layer = 2;
		playerAnimations[punchRightAnimation.name].layer = 2;
		playerAnimations[hitAnimation.name].layer = 2;
		playerAnimations[hitAnimation.name].AddMixingTransform(topSpineBone);
		
		playerAnimations[holdRifleAnimation.name].layer = 2;
		playerAnimations[holdRifleAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[holdRifleFastAnimation.name].layer = 2;
		playerAnimations[holdRifleFastAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[holdRifleLowAnimation.name].layer = 2;
		playerAnimations[holdRifleLowAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[holdRifleDownAnimation.name].layer = 2;
		playerAnimations[holdRifleDownAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[gunAimAnimation.name].layer = 2;
		playerAnimations[gunAimAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[recoilAnimation.name].layer = 2;
		playerAnimations[recoilAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[recoil2Animation.name].layer = 2;
		playerAnimations[recoil2Animation.name].AddMixingTransform(topSpineBone);
		playerAnimations[proneHoldRifleAnimation.name].layer = 2;
		playerAnimations[proneHoldRifleAnimation.name].AddMixingTransform(topSpineBone);
		
		playerAnimations[punchLeftAnimation.name].AddMixingTransform(topSpineBone);
		playerAnimations[punchRightAnimation.name].AddMixingTransform(topSpineBone);

		// start with idle
		playerAnimations.CrossFade(idleAnimation.name);

		animationsReady = true;
		
	}

	//  layer1 and 2 is layered animations, i.e. layer1 = idle, layer2 = punch
	public void setAnimState (string layer1, string layer2)
	{
		// Requests that arrive before initialisation finishes are dropped without effect.
		if (!animationsReady) {
			return;	
		}
		
		// The upper-body key is applied first. The layer-1 CrossFade that follows fades out only
		// layer-1 states, so the upper-body clip keeps running. Example: setAnimState("walk",
		// "holdRifle") crossfades holdRifle on layer 2, masked to the spine, then crossfades walk
		// on layer 1.
		if (layer2 != string.Empty)	{
			animate(layer2);
		} else {
			// With no upper-body key, only holdRifle, holdRifleFast, holdRifleLow and recoil are
			// stopped, and only when enabled. gunAim, holdRifleDown, the punches and hit keep
			// playing until they end or are stopped elsewhere.
			if (playerAnimations [holdRifleAnimation.name].enabled)	{
				stopanimate ("holdRifle");
			}
			if (playerAnimations [holdRifleFastAnimation.name].enabled)	{
				stopanimate ("holdRifleFast");
			}
			if (playerAnimations [holdRifleLowAnimation.name].enabled)	{
				stopanimate ("holdRifleLow");
			}
			if (playerAnimations [recoilAnimation.name].enabled)	{
				stopanimate ("recoil");
			}
		}
		
		animate (layer1);
	}

	/// <summary>
	/// Maps a case-sensitive key to its clip and stores the key and its numeric code. A key with no
	/// case still sets currentAnimation, but nothing plays and currentAnimState keeps its old
	/// value.
	/// </summary>
	void animate (string theanimation)
	{
		currentAnimation = theanimation;
		
		switch (theanimation) {
		case "strafeleft":
			playerAnimations.CrossFade (strafeLeftAnimation.name);
			currentAnimState = 1;
			break;
			
		case "straferight":
			playerAnimations.CrossFade (strafeRightAnimation.name);
			currentAnimState = 2;
			break;
			
		case "turnleft":
			playerAnimations.CrossFade (turnLeftAnimation.name);
			currentAnimState = 3;
			break;
			
		case "turnright":
			playerAnimations.CrossFade (turnRightAnimation.name);
			currentAnimState = 4;
			break;
			
		case "idle":
			// Forces idle back onto layer 1 each time it is requested.
			playerAnimations [idleAnimation.name].layer = 1;
			
			playerAnimations.CrossFade (idleAnimation.name);
			currentAnimState = 5;
			break;
			
		case "hit":
			// Restores hit to layer 2, since the driveCar case moves it down to layer 0.
			playerAnimations [hitAnimation.name].layer = 2;
			playerAnimations.CrossFade (hitAnimation.name);
			currentAnimState = 6;
			break;
			
		case "prone":
			playerAnimations.CrossFade (proneAnimation.name);
			currentAnimState = 7;
			break;

		case "proneHoldRifle":
			playerAnimations.CrossFade (proneHoldRifleAnimation.name);
			currentAnimState = 8;
			break;

		case "gunAim":
			playerAnimations.CrossFade (gunAimAnimation.name);
			currentAnimState = 9;
			break;
			
		case "proneMove":
			playerAnimations.CrossFade (proneMoveAnimation.name);
			currentAnimState = 10;
			break;
			
		case "crouch":
			dd("crouch animation...");
			playerAnimations.CrossFade (crouchAnimation.name);
			currentAnimState = 11;
			break;
			
		case "crouchMove":
			playerAnimations.CrossFade (crouchMoveAnimation.name);
			currentAnimState = 12;
			break;
			
		case "holdRifle":
			// Restores holdRifle to layer 2, undoing the driveCar case, which moves it to layer 0.
			playerAnimations [holdRifleAnimation.name].layer = 2;
			playerAnimations.CrossFade (holdRifleAnimation.name);
			currentAnimState = 13;
			break;

		case "driveCar":
			// Moving hit and holdRifle to layer 0, below the driving clip on layer 1, lets the
			// driving pose override them. The hit and holdRifle keys put them back. The lowercase
			// key drivecar plays the same clip without these layer changes and records code 26
			// instead of 14.
			playerAnimations [hitAnimation.name].layer = 0;
			playerAnimations [holdRifleAnimation.name].layer = 0;
			playerAnimations.CrossFade (driveCarAnimation.name);
			currentAnimState = 14;
			break;
			
		case "walk":
			playerAnimations.CrossFade (walkAnimation.name);
			currentAnimState = 15;
			break;
			
		case "walkback":
			playerAnimations.CrossFade (walkBackAnimation.name);
			currentAnimState = 16;
			break;
			
		case "run":
			playerAnimations.CrossFade (runAnimation.name);
			currentAnimState = 17;
			break;
			
		case "jump":
			playerAnimations.CrossFade (jumpPoseAnimation.name);
			currentAnimState = 18;
			break;
			
		case "upperBodyIdle":
			playerAnimations.CrossFade (upperBodyIdleAnimation.name);
			currentAnimState = 19;
			break;
			
		case "punchLeft":
			playerAnimations.CrossFade (punchLeftAnimation.name);
			currentAnimState = 20;
			break;
			
		case "punchRight":
			playerAnimations.CrossFade (punchRightAnimation.name);
			currentAnimState = 21;
			break;
			
		case "holdRifleDown":
			playerAnimations.CrossFade (holdRifleDownAnimation.name);
			currentAnimState = 22;
			break;
		case "recoil":
			// Blend raises recoil's weight without fading out other states on layer 2, so a
			// held-rifle pose stays mixed in underneath.
			playerAnimations.Blend(recoilAnimation.name);
			currentAnimState = 23;
			break;
		case "recoil2":
			playerAnimations.CrossFade(recoil2Animation.name);
			currentAnimState = 24;
			break;
		case "die":
			playerAnimations.CrossFade(dieAnimation.name);
			currentAnimState = 25;
			break;
		case "drivecar":
			playerAnimations.CrossFade(driveCarAnimation.name);
			currentAnimState = 26;
			break;
		case "passenger":
			playerAnimations.CrossFade(passengerAnimation.name);
			currentAnimState = 27;
			break;
		case "idlenofade":
			// Play switches to idle at once instead of fading, and stops the other layer-1 states
			// immediately.
			playerAnimations.Play(idleAnimation.name);
			currentAnimState = 28;
			break;
		case "holdRifleLow":
			playerAnimations.CrossFade(holdRifleLowAnimation.name);
			currentAnimState = 29;
			break;
		case "holdRifleFast":
			// holdRifleFast also uses Play, so it replaces other layer-2 states without a fade.
			playerAnimations.Play(holdRifleFastAnimation.name);
			currentAnimState = 30;
			break;
		}
	}

	/// <summary>
	/// Reverses the codes assigned in animate. Any code outside 1 to 30 falls back to idle, so
	/// getAnimState(0) returns "idle".
	/// </summary>
	string getAnimState(int theanim)
	{
		switch (theanim) {
		case 1:
			return "strafeleft";
		case 2:
			return "straferight";
		case 3:
			return "turnleft";
		case 4:
			return "turnright";
		case 5:
			return "idle";
		case 6:
			return "hit";
		case 7:
			return "prone";
		case 8:
			return "proneHoldRifle";
		case 9:
			return "gunAim";
		case 10:
			return "proneMove";
		case 11:
			return "crouch";
		case 12:
			return "crouchMove";
		case 13:
			return "holdRifle";
		case 14:
			return "driveCar";
		case 15:
			return "walk";
		case 16:
			return "walkback";
		case 17:
			return "run";
		case 18:
			return "jump";
		case 19:
			return "upperBodyIdle";
		case 20:
			return "punchLeft";
		case 21:
			return "punchRight";
		case 22:
			return "holdRifleDown";
		case 23:
			return "recoil";
		case 24:
			return "recoil2";
		case 25:
			return "die";
		case 26:
			return "drivecar";
		case 27:
			return "passenger";
		case 28:
			return "idlenofade";
		case 29:
			return "holdRifleLow";
		case 30:
			return "holdRifleFast";
		default:
			return "idle";
		}
	}

	/// <summary>
	/// Writes to the Unity console, unlike dd, whose body is empty.
	/// </summary>
	void dbug(string msg)
	{
		Debug.Log(msg);
	}

	/// <summary>
	/// Stops a state by its key. A key not listed, such as walk, matches no case, so nothing is
	/// stopped.
	/// </summary>
	public void stopanimate (string theanimation)
	{
		switch (theanimation) {
		case "hit":
			playerAnimations.Stop(hitAnimation.name);
			break;
		case "holdRifle":
			playerAnimations.Stop(holdRifleAnimation.name);
			break;
		case "holdRifleFast":
			playerAnimations.Stop(holdRifleFastAnimation.name);
			break;
		case "holdRifleLow":
			playerAnimations.Stop(holdRifleLowAnimation.name);
			break;
		case "holdRifleDown":
			playerAnimations.Stop(holdRifleDownAnimation.name);
			break;
		case "punchLeft":
			playerAnimations.Stop(punchLeftAnimation.name);
			break;
		case "punchRight":
			playerAnimations.Stop(punchRightAnimation.name);
			break;
		case "recoil":
			playerAnimations.Stop(recoilAnimation.name);
			break;
		case "recoil2":
			playerAnimations.Stop(recoil2Animation.name);
			break;
		case "die":
			playerAnimations.Stop(dieAnimation.name);
			break;
		}
	}

	/// <summary>
	/// With this body empty, every dd call in the class produces no output.
	/// </summary>
	void dd (string msg)
	{
	}

	/// <summary>
	/// Takes a state name, which for these clips is the clip's name, not one of the short keys
	/// animate takes. anim is set only during initialisation, so this needs startUp to have run.
	/// </summary>
	public bool isAnimPlaying (string thename)
	{
		return anim.IsPlaying(thename);
	}
}
