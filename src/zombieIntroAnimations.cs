/*
 * Loops a default animation clip at animspeed and, while moveit is set, moves the object opposite
 * its own forward direction each frame until its trigger touches an object named stopper.
 */
using UnityEngine;

public class zombieIntroAnimations : MonoBehaviour {

	public AnimationClip defAnimation;
	public Animation zombieAnimations;
	public bool moveit;
	public GameObject stopper;
	public float speed = 4.0f;
	public float animspeed = 4.0f;

	// Use this for initialization
	void Start () {
		zombieAnimations = GetComponent<Animation>();
		zombieAnimations[defAnimation.name].speed = animspeed;
		zombieAnimations[defAnimation.name].wrapMode = WrapMode.Loop;
		zombieAnimations.CrossFade(defAnimation.name);
	}
	
	// Update is called once per frame
	void Update () {

		if (moveit) {
		
			transform.Translate(-transform.forward * speed * Time.deltaTime, Space.World);
		}
	}

	void OnTriggerEnter(Collider cc) {

		if (cc.gameObject.name == "stopper") {
			moveit = false;
			// Stop with no argument halts every clip, including the looped default started in
			// Start.
			zombieAnimations.Stop();
		}
	}

}
