/*
 * Watches the locally owned player during play and repositions it when its height leaves the
 * range -3 to 250, after a ten-second grace period from start. repos waits a frame, then moves the
 * player to a spawn point raised five units and zeroes the shared stick inputs in GameManager.
 */
using UnityEngine;
using System.Collections;

public class playerBounds : MonoBehaviour {

	Transform tr;

	bool ismine = false;

	float reposTimeCount = 0;
	float reposTime = 3;

	public Vector3 reposSpot = Vector3.zero;

	int reposcount = 0;

	bool repositioning = false;
	// Use this for initialization
	void Start () {
		tr = transform;

		// Only the owning client checks bounds, so remote copies of a player never trigger
		// repositioning.
		ismine = GetComponent<PhotonView>().isMine;
		print ("ismine=" + ismine);

		timeCheck = Time.time + 10; // skip the first X sec.
		
	} // end start
	
	float timeCheck = 0;

	bool isOut = false;

	// Update is called once per frame
	void Update () {
		if (ismine)
		{
			if (GameManager.instance.state == "playing")
			{
				if (Time.time > timeCheck)
				{
					if (tr.position.y < -3 || tr.position.y > 250)
					{
						print ("a...");
						if (!repositioning)
						{
							print ("a...REPOS");
							repositioning = true;
							StartCoroutine (repos());
						}
					}	
				}	
			}	
		}
	}

	IEnumerator repos()
	{
		print (">>>>>>>>>> REPOSITION <<<<<<<<<<<<");
		yield return StartCoroutine (waitOneFrame());

		Vector3 rs = SpawnMan.instance.spawnPlayerPosition ();
		rs.y += 5;
		tr.position = rs;		// reposition

		GameManager.instance.lefthorz = 0;
		GameManager.instance.leftvert = 0;
		GameManager.instance.righthorz = 0;
		GameManager.instance.rightvert = 0;

		yield return StartCoroutine (waitOneFrame());

		print ("tr.y="+tr.position.y);
		repositioning = false;

	} // end repos

	IEnumerator waitOneFrame()
	{
		yield return 0;
	}
}
