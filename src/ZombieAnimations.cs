/*
 * Drives a zombie's legacy Animation component through named states. Start sets every clip to loop
 * on one shared layer with its configured speed, then marks the component ready; until then
 * setAnimState ignores requests. Each state cross-fades to its clip and stores a numeric code in
 * currentAnimState, which getAnimState maps back to a name.
 */
using UnityEngine;

public class ZombieAnimations : MonoBehaviour 
{

	public Transform topSpineBone;
	public AnimationClip idleAnimation;
	public AnimationClip walkAnimation;
	public AnimationClip walkBackAnimation;
	public AnimationClip runAnimation;
	public AnimationClip hitAnimation;
	public AnimationClip eatAnimation;

	public float walkAnimSpeed=1.0f;
	public float runAnimSpeed=1.0f;
	public float attackAnimSpeed=1.0f;
	public float jumpAnimationSpeed=1.0f;
	public float eatAnimSpeed=1.0f;

	public bool animationsReady=false;
	

	string currentAnimation=string.Empty;

	public Animation zombieAnimations;

	/// <summary>
	/// State codes: 5 idle, 6 attack, 15 walk, 17 run, 18 eat; the initial 5 matches idle.
	/// </summary>
	public int currentAnimState=5;
	
	void Awake() 
	{
		print ("zombieAnimations.Awake()");
	}

	void Start () 
	{
		initZombieAnimations();
		setAnimState ("idle");
	
	}


	void initZombieAnimations()
	{

		zombieAnimations = GetComponent<Animation>();
		// Idle keeps a fixed half speed that setSpeeds never changes.
		zombieAnimations [idleAnimation.name].speed = 0.5f;
		zombieAnimations[idleAnimation.name].wrapMode=WrapMode.Loop;
		zombieAnimations[walkAnimation.name].wrapMode=WrapMode.Loop;
		zombieAnimations [hitAnimation.name].wrapMode = WrapMode.Loop;
		zombieAnimations[runAnimation.name].wrapMode=WrapMode.Loop;
		zombieAnimations[eatAnimation.name].wrapMode=WrapMode.Loop;

		zombieAnimations[walkAnimation.name].speed=walkAnimSpeed;
		zombieAnimations[runAnimation.name].speed=runAnimSpeed;
		zombieAnimations[hitAnimation.name].speed=attackAnimSpeed;
		zombieAnimations[eatAnimation.name].speed=eatAnimSpeed;

		// All clips share layer 1, so each CrossFade fades out whichever of them was playing.
		zombieAnimations [idleAnimation.name].layer = 1;
		zombieAnimations[walkAnimation.name].layer=1;
		zombieAnimations[runAnimation.name].layer=1;
		zombieAnimations[eatAnimation.name].layer=1;
		zombieAnimations [hitAnimation.name].layer = 1;

		zombieAnimations.CrossFade (idleAnimation.name);
		animationsReady = true;
		

	
	}
	

	public void setAnimState(string layer1)
	{
		if (!animationsReady)
			return;

		animate (layer1);
	}
	
	
	void animate(string theanimation)
	{
		currentAnimation = theanimation;
		// An unrecognised name still overwrites currentAnimation but starts no clip and leaves
		// currentAnimState unchanged.
		switch (theanimation) {
			
		case "idle":
			zombieAnimations [idleAnimation.name].layer = 1;
			zombieAnimations.CrossFade (idleAnimation.name);
			currentAnimState=5;
			break;
			
		case "attack":
			zombieAnimations.CrossFade (hitAnimation.name);
			currentAnimState = 6;
			break;
		case "walk":
			print ("walk???");
				zombieAnimations.CrossFade (walkAnimation.name);
				currentAnimState = 15;
			break;

		case "run":
			zombieAnimations.CrossFade (runAnimation.name);
			currentAnimState = 17;
			break;

		case "eat":
			zombieAnimations.CrossFade (eatAnimation.name);
			currentAnimState = 18;
			break;

		}
	}
	
	string getAnimState(int theanim)
	{
		switch (theanim) {
			
		
		case 5:
			return "idle";
		case 6:
			return "attack";
		case 15:
			return "walk";
		case 17:
			return "run";
		case 18:
			return "eat";
		default:
			// Any unknown code maps to idle, e.g. getAnimState(7) returns "idle".
			return "idle";

		}

	}

	public void stopanimate(string theanimation)
	{
		switch (theanimation) {
			
		// Only "hit" is handled, and it stops hitAnimation, the same clip the "attack" state
		// plays.
		case "hit":
			zombieAnimations.Stop (hitAnimation.name);
			break;
			
		
		}
	}



	
	void dd(string msg)
	{
		Debug.Log (msg);
	}
	
	/// <summary>
	/// Updates both the stored speeds and the live clip states, so it must run after Start has
	/// filled zombieAnimations; a clip already playing changes speed at once.
	/// </summary>
	public void setSpeeds(float wanimspeed,float ranimspeed, float aanimspeed, float eanimspeed)
	{
		walkAnimSpeed=wanimspeed;
		runAnimSpeed=ranimspeed;
		attackAnimSpeed=aanimspeed;
		eatAnimSpeed=eanimspeed;
		zombieAnimations[walkAnimation.name].speed=walkAnimSpeed;
		zombieAnimations[runAnimation.name].speed=runAnimSpeed;
		zombieAnimations[hitAnimation.name].speed=attackAnimSpeed;
		zombieAnimations[eatAnimation.name].speed=eatAnimSpeed;
	}





}
