/*
 * Turns hand-trigger contact into punch damage through DamageMan.hit. Only triggers named
 * leftHandTrigger or rightHandTrigger do anything, and only while the owning player's matching
 * punch animation plays, at most once per 0.7 seconds per trigger. Local players, remote players
 * reached through a child named remoteCollider, and zombies can be hit. Touching anything else
 * does nothing.
 */
using UnityEngine;

public class punchTrigger : MonoBehaviour {

	LocalPlayerMove lmove;	// the move script, used to check whether a punch is playing

	/// <summary>
	/// The time after which this trigger may land its next punch. Each trigger component keeps its
	/// own value, so the two hands cool down independently.
	/// </summary>
	float punchdelaycount = 0;
	float punchdelay = 0.7f;

	// Use this for initialization
	void Start () {
		lmove = transform.root.gameObject.GetComponent<LocalPlayerMove>();
	}

	// STAY because ENTER doesn't send a repeat signal if they stay in the trigger. only one signal is sent upon ENTER
	// so, if the player goes to punch and stays in the trigger, then 
	void OnTriggerEnter(Collider cc) {

		// Contacts with colliders under the same root are ignored, so a hand never punches its own
		// body.
		if (cc.transform.root != transform.root)
		{
			punch (cc);
		}
	}

	void OnTriggerStay(Collider cc) {

		if (cc.transform.root != transform.root)
		{
			punch (cc);
		}
	}

	void punch(Collider cc)
	{

		if (name == "leftHandTrigger")
		{
			if (lmove.isPlayingPunchLeft())
			{
				if (Time.time > punchdelaycount){
					// The cooldown and the sound start as soon as the animation is playing, before
					// the target type is checked. A swing that first touches a non-target still
					// uses up the 0.7 s window.
					punchdelaycount = Time.time + punchdelay;
				SoundManager.instance.playSound("punchLeft", transform.position, 1f, 1f, false);

				if (cc.gameObject.tag == "Player")		// ########## player
				{
					DamageMan.instance.hit ("playerpunch", "lefthand", 150, transform.position, PhotonNetwork.player.ID, 
					                        "player", cc.gameObject, 
					                        transform.position, Vector3.zero, 0);
				} // end player tag
				else if (cc.gameObject.name == "remoteCollider")
				{
					DamageMan.instance.hit ("playerpunch", "lefthand", 150, transform.position, PhotonNetwork.player.ID, 
					                        "player", cc.gameObject.transform.parent.gameObject, 
					                        transform.position, Vector3.zero, 0);
				}
				else if (cc.gameObject.tag == "zombie")		// ########## zombie damage
				{
					DamageMan.instance.hit ("playerpunch", "lefthand", 205, transform.position, PhotonNetwork.player.ID, 
					                        "player", cc.gameObject,
					                        transform.position, Vector3.zero, 0);
				} // end zombie
					} // end countdown			
					
			} // end punching left
		}  
			
		else if (name == "rightHandTrigger")
		{
			 
			if (lmove.isPlayingPunchRight())
			{
				if (Time.time > punchdelaycount){
					punchdelaycount = Time.time + punchdelay;
				SoundManager.instance.playSound("punchRight", transform.position, 1f, 1f, false);

					if (cc.gameObject.tag == "Player")		// ########## player
					{
						// The right hand hits weaker than the left: 100 against players and 150
						// against zombies, against the left hand's 150 and 205.
						DamageMan.instance.hit ("playerpunch", "righthand", 100, transform.position, PhotonNetwork.player.ID, 
					                        "player", cc.gameObject, 
					                        transform.position, Vector3.zero, 0);
					} // end player tag
					else if (cc.gameObject.name == "remoteCollider")
					{
						DamageMan.instance.hit ("playerpunch", "righthand", 100, transform.position, PhotonNetwork.player.ID, 
					                        "player", cc.gameObject.transform.parent.gameObject, 
					                        transform.position, Vector3.zero, 0);
					}
					else if (cc.gameObject.tag == "zombie")		// ########## zombie damage
					{
						DamageMan.instance.hit ("playerpunch", "righthand", 150, transform.position, PhotonNetwork.player.ID, 
					                        "player", cc.gameObject,
					                        transform.position, Vector3.zero, 0);
					} // end zombie
				} // end countdown
			} // end punching right
		} // right hand block
		else{
			// should be body colliders..no hit
		}


	}
}
