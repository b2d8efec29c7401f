using UnityEngine;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {

	private List<string> registeredSounds;
	
	private List<int> registeredSoundsState;
	private List<Transform> registeredSoundsPosition;
	
	//--------------------------------------------------------------------------
	
	public AudioClip testsound;
	

	public AudioClip deadMusic;
	public AudioClip deadMusic2;
	
	public AudioClip buttonClick;
	public AudioClip aimOnTarget;
	
	public AudioClip pickupInventory;
	public AudioClip dropInventory;
	public AudioClip useInventory;
	
	public AudioClip punchLeft;
	public AudioClip punchRight;
	
	public AudioClip zombiePunch;
	public AudioClip zombieMoan;
	public AudioClip zombieChase;
	public AudioClip zombieScream;
	public AudioClip zombieDie;
	public AudioClip gunshotCarbine;
	public AudioClip gunshotm24;
	public AudioClip gunshotautosniper;
	public AudioClip gunshotak47;
	public AudioClip gunshotgunnew;
	
	public AudioClip purchaseSuccess;
	public AudioClip purchaseFail;
	
	public AudioClip meleeHit1;
	public AudioClip meleeHit2;
	public AudioClip meleeHit3;
	
	public AudioClip eating;
	public AudioClip drinking;
	
	public AudioClip introSound;
	public AudioClip nightSound;
	
	public AudioClip pickupitem;
	public AudioClip backpackfull;

	public AudioClip zombiegothit1;
	public AudioClip zombiegothit2;

	public AudioClip noammo;
	public AudioClip reloadammo;

	public AudioClip zombieHit;
	public AudioClip meleeSwing;
	public AudioClip nofuel;

	public AudioClip chatarrive;
	
	
	
	public AudioClip fart1;
	public AudioClip fart2;
	public AudioClip fart3;
	public AudioClip fart4;
	
	//--------------------------------------------------------------------------

	public float nearDistance = 50f;
	public float maxUnderwaterVolume = 0.03f; // volume
	public float maxSurfaceVolume = 0.03f;
	
	//--------------------------------------------------------------------------
	static SoundManager s_Instance = null;
	public void Awake () {
	}
	
	public void Start () {
	}
	
	static public SoundManager instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType (typeof(SoundManager)) as SoundManager;
			}
			if (s_Instance == null) {
				GameObject obj = new GameObject ("SoundManager");
				s_Instance = obj.AddComponent (typeof(SoundManager)) as SoundManager;
				Debug.Log ("Could not locate an SoundManaer object.  SoundManager was Generated Automaticly.");
			}
			return s_Instance;
		}
	}


	void dd(string msg) {
	}
	
	public void playSound(string soundname,Vector3 pos,float newpitch=1f,float newvolume=1f,bool loop=false,Transform theParent=null) {
		
		//string soundname,
		//	Vector3 pos, // world space pos where sound is played - pass "Vector3.zero", if 2d sound.
		//	float newpitch,
		//float newvolume, bool loop,
		//	Transform theParent // if loop is true (when loop is true, need to pass a transform that parents this created sound
		
		
		dd ("soundmanager.playsound=" + soundname);
		

			GameObject go = null;
			
			if(theParent != null) {
				if(theParent.transform.Find("TempAudio")) {
					dd ("already have tempaudiio");
					return; // do not create new one
				} else {
					dd ("Tempaudio not found in parent");
					go = new GameObject("TempAudio");
					
					go.transform.position = pos;
					go.transform.parent = theParent;
				}
				
				
			} else {

				go = new GameObject("TempAudio");
			
				if(pos == Vector3.zero) {
					//if 2d...
					go.transform.position = transform.position;
					
					go.transform.position = Camera.main.transform.position;
				} else {
					go.transform.position = pos;
				}
			}
		
		
		//----------------
		AudioSource source;
		source = go.AddComponent<AudioSource>();
		

		
		if(pos == Vector3.zero) {
			//2d
			source.spatialBlend = 0;

		} else {
			source.spatialBlend = 1;
		}
		
		source.minDistance = 10;
		source.GetComponent<AudioSource>().rolloffMode = AudioRolloffMode.Logarithmic;
		
		
		if(loop == true) {
			source.loop = true;
		}
		//----------------

		
		
		switch(soundname) {

			
			//1 shot 2d

		
			//figure below are supposed to play once
		case "buttonClick":			
			source.clip = buttonClick; //from list m 33
			break;
		case "useInventory":
			source.clip = useInventory; //from list m 33
			break;
		case "dropInventory":
			source.clip = dropInventory; //from list m 33
			break;
		case "pickupInventory":
			source.clip = pickupInventory; //from list m 33
			break;
		
		case "jump":
			break;
					
		case "projectileexplode":
			break;

		case "mineexplode":
			break;		
			
		case "purchaseSuccess":
			source.clip = purchaseSuccess; //from list m 33
			break;
			
		case "purchaseFail":
			source.clip = purchaseFail; //from list m 33
			break;		
			
		//-------------------------------------------------------
		//3d on man
		
		case "aimOnTarget":
			source.clip = aimOnTarget; //from list m 33
			break;		
			
		//-------------------------------------------------------
		case "gunshot-hand-guncarbine":
			source.clip = gunshotCarbine ; //from list m 33
			source.maxDistance = 3000; //m
			break;	
			
		case "gunshot-hand-guncarbinemg":
			source.clip = gunshotCarbine ; //from list m 33
			source.maxDistance = 3000; //m
			break;	
			
		case "gunshot-hand-gunautosniper":
			source.clip = gunshotautosniper ; //
			source.maxDistance = 3000; //m
			break;	
			
		case "gunshot-hand-gunm24":			
			source.clip = gunshotm24 ; //from list m 33
			source.maxDistance = 1000; //m
			break;	
			
		case "gunshot-hand-gunm24nskull":			
			source.clip = gunshotm24 ; //from list m 33
			source.maxDistance = 2000; //m
			break;	
		
		case "gunshot-hand-gunm24electrovibe":
			source.clip = gunshotm24 ; //from list m 33
			source.maxDistance = 3000; //m
			break;	
			
		case "gunshot-hand-gunm24sweetleaf":
			source.clip = gunshotm24 ; // 
			source.maxDistance = 4000; //m
			break;				
			
		case "gunshot-hand-gunak47":
			source.clip = gunshotak47 ; // 
			source.maxDistance = 4000; //m
			break;	

		case "gunshot-hand-gunnew":
			source.clip = gunshotgunnew ; // 
			source.maxDistance = 4000; //m
			break;				
		//------------------------------------------
		
		case "deadMusic":
			source.spatialBlend = 0;
			source.clip = deadMusic; //from list m 33

			break;
			
		case "deadMusic2":
			source.spatialBlend = 0;
			source.clip = deadMusic2; //from list m 33
			
			break;
			
		//-------------------------------------------
		//3d on man
		case "punchLeft":
			source.clip = punchLeft; //from list m 33
			break;	
			
		case "punchRight":
			source.clip = punchRight; //from list m 33
			break;			

		case "meleeHit":
			if(Random.Range(0,100) > 50) {
				source.clip = meleeHit1; //from list m 33
			} else {
				source.clip = meleeHit2; //from list m 33
			}
			break;	
			
		case "eating":
			source.clip = eating; //from list m 33
			break;				
			
		case "drinking":
			source.clip = drinking; //from list m 33
			break;							
			
		case "introSound":
			source.clip = introSound; //from list m 33
			break;		
			
		case "nightSound":
			source.clip = nightSound; //from list m 33
			break;					
			
		case "pickupitem":
			source.clip = pickupitem; //from list m 33
			break;

		case "backpackfull":
			source.clip = backpackfull; //from list m 33
			break;	

		case "zombiegothit1":
			source.clip = zombiegothit1; //from list m 33
			break;	
			
		case "zombiegothit2":
			source.clip = zombiegothit2; //from list m 33
			break;				

		case "noammo":
			source.clip = noammo; //from list m 33
			break;	

		case "reloadammo":
			source.clip = reloadammo; //from list m 33
			break;	

		case "zombieHit":
			source.clip = zombieHit; //from list m 33
			break;	

		case "meleeSwing":
			source.clip = meleeSwing; //from list m 33
			break;	
			
		case "nofuel":
			source.clip = nofuel; //from list m 33
			break;			
			
		case "chatarrive":
			source.clip = chatarrive; //from list m 33
			break;
			
		
		case "fart1":
			source.clip = fart1; //from list m 33
			break;	
			
		case "fart2":
			source.clip = fart2; //from list m 33
			break;	
			
		case "fart3":
			source.clip = fart3; //from list m 33
			break;	
			
		case "fart4":
			source.clip = fart4; //from list m 33
			break;								
			
		}
			
			source.Stop();
		
			source.pitch = newpitch;
			source.volume = newvolume;
		
			source.Play();
		
			if(loop == false) {
				Destroy(go, source.clip != null ? source.clip.length / newpitch : 0f);
			}

	}
	

	
}
