/*
 * Makes the die camera circle its target, looking at it, once activate hands it one.
 */
using UnityEngine;

public class RotateAndOrbit : MonoBehaviour {
	public Transform target;
	public float distance=6f;
	public float height=3f;
	public float degreesPerSecond=20f;
	private float angle=0f;

	public void activate(Transform newTarget){
		target=newTarget;
		angle=0f;
		enabled=true;
	}

	void LateUpdate () {
		if(target==null){
			return;
		}
		angle+=degreesPerSecond*Time.deltaTime;
		transform.position=target.position + Quaternion.Euler(0,angle,0)*new Vector3(0,height,-distance);
		transform.LookAt(target);
	}
}
