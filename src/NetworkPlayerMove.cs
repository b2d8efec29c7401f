using UnityEngine;

public class NetworkPlayerMove : Photon.MonoBehaviour {
	
	public bool correct = false;
	private float correctTimeCount;
	public float correctTime = 5.0f;
	private int realAnimState = 0; //animations states are different on remotes and local player move scripts 
	
	private Vector3 realPosition = Vector3.zero;
	private Quaternion realRotation = Quaternion.identity;
	private int realPstate = -1; //on foot, driving or on passenger
	private string nname = "unknown rem";
	private Vector3 realCarPosition;
	private Quaternion realCarRotation;
	private int realCarNumber = -1;
	private int realHoldingRifle;
	
	public float poslerptime = 3f;
	public float rotlerptime = 3f;
	
	private float realleftvert;
	private float realrighthorz;
	private string realAnimLayer1 = string.Empty;
	private string realAnimLayer2 = string.Empty;
	
	private int oldPstate;
	private int oldCarNumber = -1;
	
	public string state = "init"; //alive, dying, dead
	
	public GameObject zombieTarget;
	private bool havePlayerState;
	
	private bool gotFirstUpdate;
	
	private PlayerAnimations playerAnimations;
	
	private int currentAnimState;

	public GameObject spineRotateBone;
	public GameObject weaponBone;
	
	private GameObject currentCar;
	
	private float currentXRotation;
	private float realSpineXRotation;
	
	void Awake () {
		
	}
	
	
	// Use this for initialization
	void Start () {
		playerAnimations = GetComponent<PlayerAnimations>();
		//set name:
		if(photonView.isMine){
			localMoveScript = GetComponent<LocalPlayerMove>();
		}else{
			gameObject.name = "playerID" + photonView.ownerId;
		}
		
		gameObject.name = "playerID" + photonView.ownerId;
		
	}
	
	
	// Update is called once per frame
	void Update () {
		if(photonView.isMine){
			//update this remote players last known spine Y rotation
			if(localMoveScript){
				currentXRotation  = localMoveScript.currentXRotation ;
			}
			
			
		}else{
			
			//dying or dead, not controlled from remote clients:
			if(state == "dead"){
				return;
			}
			
			
			if(gotFirstUpdate){
				if(realPstate == 0){ //on foot
					currentXRotation = realSpineXRotation; //only for on foot
					transform.position = Vector3.Lerp(transform.position, realPosition, Time.deltaTime*poslerptime);
					isNaN1  = float.IsNaN(realRotation.x + realRotation.y + realRotation.z + realRotation.w);
					if(!isNaN1 && realRotation!=Quaternion.identity){
						isNaN1  = float.IsNaN(transform.rotation.x + transform.rotation.y + transform.rotation.z + transform.rotation.w);
						if(!isNaN1){
							transform.rotation = Quaternion.Lerp(transform.rotation, realRotation, Time.deltaTime*rotlerptime);
						}
					}
				}
				
				
				if(realPstate == 1 && realCarNumber != -1){
					//the position of the car of this player needs to be updated to this position:
					
					if(correct && Time.time > correctTimeCount){
						correctTimeCount = Time.time + correctTime;
						if(Vector3.Distance(VehicleMan.instance.cars[realCarNumber].transform.position, realPosition) > 5f){
							VehicleMan.instance.cars[realCarNumber].transform.position = realPosition;
						}
						if(Quaternion.Angle(VehicleMan.instance.cars[realCarNumber].transform.rotation, realRotation) > 10f){
							VehicleMan.instance.cars[realCarNumber].transform.rotation = realRotation;
						}
					}
					
					//lerp:
					VehicleMan.instance.cars[realCarNumber].transform.position = Vector3.Lerp(VehicleMan.instance.cars[realCarNumber].transform.position, realPosition, Time.deltaTime*poslerptime);
					VehicleMan.instance.cars[realCarNumber].transform.rotation = Quaternion.Lerp(VehicleMan.instance.cars[realCarNumber].transform.rotation, realRotation, Time.deltaTime*rotlerptime);
					
				}
				
				//due to strange behaviour on windows phone the anim state is set every frame:
				playerAnimations.setAnimState(realAnimLayer1,realAnimLayer2);
			}
			
		}
		
	}
	
	private LocalPlayerMove localMoveScript;
	private bool isNaN1;
	private bool isNaN20;
	float lastXRotation;
	float crot;
	public GameObject remoteCollider;
	void LateUpdate(){
		if(!photonView.isMine){
		
			if(realPstate != 0){
				return;
			}
			if(state == "dead"){
				return; 
			}
			crot = Mathf.Lerp(lastXRotation, currentXRotation, Time.fixedDeltaTime*20);
			spineRotateBone.transform.localRotation = Quaternion.Euler(0, crot, 0);
			
			lastXRotation = currentXRotation;
		}
	}
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		
		//writeing out:
		if (stream.isWriting)
		{

			stream.SendNext(localMoveScript.mypos);
			stream.SendNext(localMoveScript.myrot);
			stream.SendNext(localMoveScript.myleftvert);
			stream.SendNext(localMoveScript.myrighthorz);
			stream.SendNext(currentXRotation);
			
			
			if(localMoveScript.animlayer1 == null){
				stream.SendNext(string.Empty); 
			}else{
				stream.SendNext(localMoveScript.animlayer1);
			}
			if(localMoveScript.animlayer2 == null){
				stream.SendNext(string.Empty);
			}else{
				stream.SendNext(localMoveScript.animlayer2);
			}
			
			
			stream.SendNext(localMoveScript.pstate); //on foot, driving or passenger
			
			stream.SendNext (localMoveScript.carNumber);
		
			stream.SendNext (localMoveScript.nname); //send name


		}else{

			realPosition = (Vector3) stream.ReceiveNext();
			realRotation = (Quaternion) stream.ReceiveNext();
			realleftvert = (float) stream.ReceiveNext();
			realrighthorz = (float) stream.ReceiveNext();
			realSpineXRotation = (float) stream.ReceiveNext(); 
			realAnimLayer1 = (string) stream.ReceiveNext();
			realAnimLayer2 = (string) stream.ReceiveNext();

			realPstate = (int) stream.ReceiveNext(); //on a mobile or in panic, it will transition instantly but with the animations 
			
			realCarNumber = (int) stream.ReceiveNext();
			
			nname = (string) stream.ReceiveNext();

			
			
			//if this is the first update, set this objects stuff to the data it just got:
			if(!gotFirstUpdate){
				gotFirstUpdate = true;
				if(realPstate == 0){
					transform.position = realPosition;
					transform.rotation = realRotation;
					currentXRotation = realSpineXRotation; //only for on foot
				}
			}
			
			//check if pstate changed, and re-attach or enable control scripts when this remote player is updated.
			if(realPstate != oldPstate){
				//if the real state is NOT onfoot, put this remote player back in the car
				if(realPstate != 0){
					//if driving or passenger:
					putincar();
				}else if(realPstate == 0){ //if is now onfoot:
					takeoutofcar();
				}
				oldPstate = realPstate;
			}
			
			if(realCarNumber != oldCarNumber){
				oldCarNumber = realCarNumber;
			}
			
		}
		
	}
	
	
	
	void moveCar(){
	
		VehicleMan.instance.moveCar(realCarNumber,realPosition, realRotation);
	}
	
	void putincar(){
		if(realPstate == 1){
			GameManager.instance.remotePlayerInCar(transform.gameObject, "driving", realCarNumber);
		}else{//putin as passenger
			GameManager.instance.remotePlayerInCar(transform.gameObject, "passenger", realCarNumber);
		}
	}
	
	void takeoutofcar(){
		if(oldPstate == 1){
			GameManager.instance.remotePlayerOutCar(transform.gameObject, "driving", oldCarNumber);
		}else{
			GameManager.instance.remotePlayerOutCar(transform.gameObject, "passenger", oldCarNumber);
		}
	}
	
	
	//die:
	public void die(){
		state = "dead";
		photonView.RPC("rpc_setStateDead",PhotonTargets.Others);
	}
	[RPC]
	public void rpc_setStateDead(){
		state = "dead"; //used to make sure at the end it is fully dead
	}
	
	//for when this player hits a zombie:
	void OnTriggerEnter(Collider c){
		if(photonView.isMine){ //ONLY ON THE LOCAL, NOT SURE ABOUT THIS HAVING TO GO OVER RPCS
			if(c.gameObject.name=="zombieRightHandTrigger" && PlayerManager.instance.health > 0){
				GameManager.instance.showgmsg("lmove got hit=" + gameObject);
				DamageMan.instance.hit("zombie", "hand", 155, transform.position, 0 , "zombie", gameObject, c.gameObject.transform.position, Vector3.zero,0f);
				
			}
			if(c.gameObject.tag=="car"){
				GameManager.instance.enterTriggerVehicle(c.gameObject);
			}
		}
		
		
	}
	
	void OnTriggerExit(Collider c){
		if(photonView.isMine){
			if(c.gameObject.tag=="car"){
				GameManager.instance.exitTriggerVehicle(c.gameObject);
			}
		}
	}
}
