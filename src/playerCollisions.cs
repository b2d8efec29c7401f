/*
 * Forwards the player's trigger contacts with objects tagged car to GameManager, reporting both
 * entry into and exit from that vehicle's trigger.
 */
using UnityEngine;

public class playerCollisions : MonoBehaviour {

	public bool grounded = true;
	public float maxSlope = 45;

	// Use this for initialization
	void Start () {
		
	}

	
	

	void OnTriggerEnter(Collider c)
	{

		if (c.gameObject.tag == "car")
		{
			GameManager.instance.enterTriggerVehicle(c.gameObject);
		}

		
		
	}

	void OnTriggerExit(Collider c)
	{

		if (c.gameObject.tag == "car"){
			GameManager.instance.exitTriggerVehicle(c.gameObject);
		}
		
	}
	
	void OnTriggerStay(Collider c)
	{

	}

	void OnCollisionEnter(Collision collision)
	{

	}

	void OnControlerColliderHit (ControllerColliderHit c)
	{
		
	}
	
}
