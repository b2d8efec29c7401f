/*
 * Copies Time.time into a static field every frame, after all Update calls have run.
 */
using UnityEngine;

public class timeSinceStart : MonoBehaviour {

	public static float SinceTime;
	

	void LateUpdate(){
		SinceTime=Time.time;
	}
}
