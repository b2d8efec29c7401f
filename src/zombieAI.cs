using System;
using UnityEngine;
[Serializable]
public class zombieAI : MonoBehaviour 
{
	// this zombie ai is not a typical waypoint zombie ai.

    public float roamSpeed = 2.0f;
	public float roamRotateSpeed = 2.0f;
	public float chaseSpeed = 2.0f;
	public float chaseRotateSpeed = 2.0f;	
    public GameObject subFirePointLeft; 
    public GameObject patrolSubDestroyed;
    public int health = 100;
    public float timeDead = 3.0f;
    private float timeCoolDownCount = 0.0f;
    private float timeDeadCount = 0.0f;
    public float torpedoForce = 0;
    public float timeCoolDown = 0;	
	public LayerMask obstacleMask;
	private string cobfwd = string.Empty; // current zombie obstacles
	private string cobleft = string.Empty; // current zombie obstacles
	private string cobright = string.Empty; // current zombie obstacles
	public float obstacleDistance = 20.0f; // How far to go before detecting obstacles in front
    private float maintainHeadingTime = 2.0f;   // How long should an object maintain its current heading before allowed to change to a new roam direction
	public float timeOnHeading = 0.0f;
	private Vector3 direction; // Final direction to travel
	public float avoidanceDamp = 0.9f; // smooth degree we change direction to new waypoint
    private float distanceToTarget = 0.0f;
    private bool diedHitTerrain = false;
    public float timeAvoid = 0.0f;
    private float timeAvoidCount = 0.0f;
	private Vector3 currentPos;
 	public float chaseDistance = 40.0f;
 	public float attackDistance = 5.0f;
 	public float sightDistance = 500.0f;
	private Vector3 playerTarget = Vector3.zero;
	private Vector3 targetPos;
	private Vector3 moveDirection;
	private float gravity = 20.0f;
	private bool havePlayerTarget; //  we know he sub target
	private string state = "init";
	private string laststate = "init";
	private float speed = 2.0f;
	private float rotateSpeed = 2.0f;
	private Transform tr;
	private RaycastHit hit; 
	private Ray touchRay;
	public float timeCheckOb; // how often zombie checks for obstacles
	private float timeCheckObCount;
	private bool avoiding;
	private Vector3 lastKnownPos = Vector3.zero;
	private GameObject localPlayer;
	private CharacterController cc;
	private Vector3 avoidPos = Vector3.zero;
	private bool inSight;
	private bool inRange;
	private float dist;
	public GameObject eyes; 
	public GameObject waypoint;
	public GameObject marker;
	private string obstacleName;
	private float obfwd;
	private float obleft;
	private float obright;
	private string targetDir = string.Empty;
	private Vector3 np;


	public void init()
	{
		// proximity occurred 

		print ("zzzzzzzzz zombieAI.init...");

		cc = GetComponent<CharacterController> ();
        
		tr = transform; // grab the transform 
		
		timeCheckObCount = Time.time + timeCheckOb; // don't check for about Xsecons in the start
		
		timeOnHeading = Time.time; // don't change heading in the first few seconds

		speed = roamSpeed;

		localPlayer = GameObject.Find ("playerID1"); // local player transform

		if (!localPlayer) {
			localPlayer = GameObject.Find ("playerID1"); // NPC played zombie (assuming same level testing)
			if (localPlayer) {
				targetPos = localPlayer.transform.position;
			}
		}

		state = "roaming";
		
		laststate = "roaming";
	}

	void Update() {

		if (state == "init") {
			return;
		}

		switch (state) {

		case "roaming":

			speed = 3.5f;

			getTargetDirection();
			
			if (Time.time > timeCheckObCount) { // time to check for obstacles
			
				timeCheckObCount = Time.time + timeCheckOb;
			
				getObstacles();
			
				if (obfwd < 5) {		// Straight ahead is 'blocked'. look left or right instead
				
					np = tr.position;
				
					marker.transform.position = tr.forward * 5.0f;
				
					if (obleft > obright && obleft > obfwd)
					{
						np = tr.position + tr.forward * (obfwd-1) - tr.right * 3;
					
					}
					else if (obright > obleft && obright > obfwd)  // this must be last condition. cause thats how you set the default dirs. Left or Right.
					{
						np = tr.position + tr.forward * (obfwd-1) + tr.right * 3;
					}

					avoidPos = targetPos = np;
					
					Vector3 markerNP = np;
				
					markerNP.y += 3; // render above terminal
				
					marker.transform.position = markerNP;
					state = "avoiding";
					timeAvoidCount = Time.time + timeAvoid;
				}
				else if (localPlayer)
				{
					targetPos  = localPlayer.transform.position;
				}
			
			}
			
			moveTowardsTarget (); // move to target sub waypoint
			break;
		
		case "avoiding":
			if (Time.time > timeAvoidCount) {
				state = "roaming";
			} else {
				targetPos = avoidPos;
				speed = 3.5f;
				moveTowardsTarget (); // move to target sub waypoint
			}
			break;
		

		case "attacking":
			
			moveTowardsTarget (); // move to target sub waypoint
			break;
		
		}
		
	}

	void getTargetDirection() {


		Vector3 localPos = transform.InverseTransformPoint(targetPos);

		if (localPos.x < 0.0)
		{
			targetDir = "left";
		}
		else if (localPos.x > 0.0)
		{
			targetDir = "right";
		}else
		{
			targetDir = "fwd";
		}


	}

	void checkPlayer() {

		if (!localPlayer) {
			localPlayer = GameObject.Find ("playerID1"); // local player transform
		}

		if (localPlayer) {
			
			float dist = Vector3.Distance (tr.position, localPlayer.transform.position);
			
			if (dist < attackDistance) {
				
				targetPos = localPlayer.transform.position;
				lastKnownPos = targetPos;
				inRange = true;
				state = "attack";					// ready to 'attack'
				
			} else if (dist < chaseDistance) {
				
				targetPos = localPlayer.transform.position;
				lastKnownPos = targetPos;
				inRange = true;
				state = "chase";					// ready to 'chase'
			
			} else {

				inRange = false;
				state = "roaming";					// back to 'roaming'
			
			}
			
		}else
		{
			inRange = false;
		}

	}

	void getObstacles() {
		// cast rays from the front, left and right to detemine distance of obstacles.


		cobfwd = cobleft = cobright = string.Empty;
		
		RaycastHit hit;
		
		Vector3 fwd = tr.TransformDirection(Vector3.forward) * 10;
		
		
		Vector3 left = fwd - tr.right * 5;

		
		Vector3 right = fwd + tr.right * 5;



		obleft = 1000;
		obright = 1000;
		obfwd = 1000;
		
		if (Physics.Raycast (tr.position, fwd, out hit, obstacleDistance, obstacleMask)) 
		{
			cobfwd = hit.collider.gameObject.name;
			obfwd = hit.distance;
			
			if (Physics.Raycast (tr.position, left, out hit, obstacleDistance, obstacleMask)) 
			{
				obleft = hit.distance;
				cobleft = hit.collider.gameObject.name;
			}
			

			if (Physics.Raycast (tr.position, right, out hit, obstacleDistance, obstacleMask)) 
			{
				obright = hit.distance;
				cobright = hit.collider.gameObject.name;
			}
		
		}
		
	}



	void getNewRandomPos(string dir) {
		Vector3 np = Vector3.zero;

		if (dir == "forward") {
			np = tr.forward * 300;
		}
		if (dir == "left") {
			np = tr.right * 300;
		}
		if (dir == "right") {
			np = -tr.right * 300;
		}
		
		np.x += UnityEngine.Random.Range (-120f, 120f);
		np.z += UnityEngine.Random.Range (-120f, 120f);

		np.y = 0;

		np.y = tr.position.y;

		
		targetPos = np;
		
		timeOnHeading = Time.time;

	}

	void getAvoidancePos(string dir) {
		Vector3 np = tr.position;
				
		marker.transform.position = tr.forward * 5;

		print ("avoid: steering to the " + dir + " ......... obstacles:   fwd=" + cobfwd + " left=" + cobleft + " right=" + cobright);

		if (dir == "left") {
			// steer left

			np =  tr.position + tr.forward * 5 - tr.right * 5;
		}
		
		if (dir == "right") {
			// steer right
			
			np =  tr.position + tr.forward * 5 + tr.right * 5;

			print ("avoiding obstacle on right=" + np);
		}
		
		Vector3 markerNP = np;
		
		markerNP.y += 3; // render above terminal
		
		marker.transform.position = markerNP; // debug sphere
		avoidPos = np;

		timeOnHeading = Time.time;

	}

	void fireGun() {
		// stationary only for this zombie

		if (Time.time > timeCoolDownCount) {
			timeCoolDownCount = Time.time + timeCoolDown;
		}

	}

	public void reduceHealth(int amount) {

		if (state != "dead") {
			health -= amount;

		
			if (health <= 0) {
				// zero health: let physics take over the body
			
				GetComponent<Rigidbody>().isKinematic = false;
			
				state = "dead";

				timeDeadCount = Time.time + timeDead;
				
			}
		}
	}

	private void movecc() {

		if (cc.isGrounded) {
			print ("zombie is on ground...");

			moveDirection = transform.TransformDirection (targetPos-tr.position);
			
			// Multiply it by speed.
			moveDirection *= speed;

		}
		
		// Apply gravity
		// Multiplying it by Time.deltaTime applies the gravity per second instead of per frame,
		// so it's not really dependent on your frame rate.
		moveDirection.y -= gravity * Time.deltaTime;
		
		// Move the Character... which also activates its collider...
		cc.Move(moveDirection * Time.deltaTime);

	}

	private void getTargetPos() {
		// go get the target for movecc() physics and rotation
		
		if (!localPlayer) {
			localPlayer = GameObject.Find ("playerID1"); // local player transform
		}
		
		if (localPlayer) {
			
			targetPos = localPlayer.transform.position;
			
			// zombie is close to target (player)
			
			dist = Vector3.Distance(tr.position, localPlayer.transform.position);
			
			if (dist < attackDistance) {
				
					state = "attack";					// attack value
				
				targetPos = localPlayer.transform.position;
				
			} else if (dist < chaseDistance) {
				
					state = "chase";					// chase value
				
				targetPos = localPlayer.transform.position;
				
			} else {
				
				state = "roaming";
				getNewRandomPos("forward");

			}
			
		}else
		{
			state = "roaming";
			
			getNewRandomPos("forward");
		}
		

	}

	void moveTowardsTarget() {
				
				// This is where the turning is happening to target as well as it moving !!!
				
				direction =  (targetPos - transform.position);
				
				distanceToTarget = direction.magnitude;
				
				if (state == "avoiding") {
					
					if (Vector3.Distance (tr.position, targetPos) < 2) {
						state = "roaming";
						
						return;
					}

				} else if (state == "roaming") {

					if (Vector3.Distance (tr.position, targetPos) < 2) {
						return;
					}

				}

				direction.y = 0;
				
				transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(direction), rotateSpeed * Time.deltaTime);
				
				transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
				
				Vector3 forward = transform.TransformDirection(Vector3.forward);
				
				float dot = Vector3.Dot(forward, direction.normalized);
				
				// 2. Move Towards target regardless of turning.
				
				dot = Mathf.Clamp01(dot);
				
				direction = forward * speed * dot;
				
				direction.y -= gravity * Time.deltaTime;
				
				// Finally move the zombie
				cc.SimpleMove(direction);

	}

}
