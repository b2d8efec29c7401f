/*
 * Turns trigger contacts on a melee weapon into damage. OnTriggerEnter skips the wielder's own
 * hierarchy and any hand or vehicle colliders. meleeHit then deals damage through DamageMan only
 * while the local player's LocalPlayerMove reports meleeAttack, and at most once every 0.5 s. The
 * damage amount depends on the weapon object's name and on whether the target is a player or a
 * zombie.
 */
using UnityEngine;

public class meleeTrigger : MonoBehaviour
{
	/// <summary>
	/// Fetched on the first hit from GameManager.instance.player and reused after that.
	/// </summary>
	private LocalPlayerMove	lmove;
	/// <summary>
	/// Time.time before which further hits are ignored.
	/// </summary>
	private float hitdelaycount=0;
	private float hitdelay=0.5f;
	
	void Start()
	{
	}//..
	
	void OnTriggerEnter(Collider cc)
	{
		// A shared root means the collider belongs to the wielder's own object tree.
		if (cc.transform.root == this.transform.root)
		{
			return;
		}
		
		if (cc.gameObject.name == "rightHandTrigger")
		{
			return;
		}
		if (cc.gameObject.name == "leftHandTrigger")
		{
			return;
		}
		if (cc.gameObject.name.StartsWith("hand"))
		{
			return;
		}
		if (cc.gameObject.name.StartsWith("vehicle"))
		{
			return;
		}
		
		meleeHit(cc);
		
	}//..
	//________________________________________________
	void meleeHit(Collider cc)
	{
		if ( !GameManager.instance.player || GameManager.instance.player == null )
		{
			return;
		}
		if (!lmove)
		{
			lmove=GameManager.instance.player.GetComponent<LocalPlayerMove>();
		}
		
		// A hit at Time.time 10.2 sets the next allowed hit to 10.7. Contacts in between play no
		// sound and deal no damage.
		if (lmove.meleeAttack && Time.time > hitdelaycount)
		{
					hitdelaycount=Time.time+hitdelay;
					
					SoundManager.instance.playSound( "meleeHit", this.transform.position, 1f, 1f, false, null );
					
					if (cc.gameObject.tag=="Player" || cc.gameObject.name == "remoteCollider")
					{
							GameObject aplayer=null;
							if (cc.gameObject.tag=="Player")
							{
								aplayer = cc.gameObject;
							}
							
							if (cc.gameObject.name == "remoteCollider")
							{
								// remoteCollider is a child object, so its parent is passed to
								// DamageMan as the target.
								aplayer=cc.gameObject.transform.parent.gameObject;						
							}

						
							// Player damage by weapon name is rollingpin 305, machete 240 and
							// anything else 180. Zombies take 405, 340 and 250.
							if (gameObject.name.Contains("rollingpin"))
							{
								DamageMan.instance.hit("meleeHit", gameObject.name, 305, transform.position, PhotonNetwork.player.ID, "player", aplayer, transform.position, Vector3.zero, 0);
							}else if (gameObject.name.Contains("machete"))
							{
								DamageMan.instance.hit("meleeHit", gameObject.name, 240, transform.position, PhotonNetwork.player.ID, "player", aplayer, transform.position, Vector3.zero, 0);
							}else{
								DamageMan.instance.hit("meleeHit", gameObject.name, 180, transform.position, PhotonNetwork.player.ID, "player", aplayer, transform.position, Vector3.zero, 0);
							}
					}else if (cc.gameObject.tag=="zombie")
					{
							if (gameObject.name.Contains("rollingpin"))
							{
								DamageMan.instance.hit("meleeHit", gameObject.name, 405, transform.position, PhotonNetwork.player.ID, "player", cc.gameObject, transform.position, Vector3.zero, 0);
							}else if (gameObject.name.Contains("machete"))
							{
								DamageMan.instance.hit("meleeHit", gameObject.name, 340, transform.position, PhotonNetwork.player.ID, "player", cc.gameObject, transform.position, Vector3.zero, 0);
							}else{
								DamageMan.instance.hit("meleeHit", gameObject.name, 250, transform.position, PhotonNetwork.player.ID, "player", cc.gameObject, transform.position, Vector3.zero, 0);
							}
					}

		}
		
	}
	
}//..
