using UnityEngine;

public class zombieAreaTrigger : MonoBehaviour
{
	
	// Use this for initialization
	void Start ()
	{	
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnTriggerEnter(Collider cc) {
		
		print ("enter zombie trigger=" + cc.gameObject.tag);
		
		if (cc.gameObject.tag == "Player") {
			
		}
	}
	
	void OnTriggerExit(Collider cc) {
		
		print ("exit zombie trigger=" + cc.gameObject.tag);
		
		if (cc.gameObject.tag == "Player") {
			
		}
	}
	

	
}
