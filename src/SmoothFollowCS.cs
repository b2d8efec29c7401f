/*
 * Makes this object trail target on each physics step: its yaw and height ease toward the
 * target's, it is placed distance units behind the target along that eased yaw, and it then faces
 * the target.
 */
using UnityEngine;

public class SmoothFollowCS : MonoBehaviour {
	
	public Transform target;
	public float distance = 10.0f;
	public float height = 5.0f;
	public float heightDamping = 2.0f;
	public float rotationDamping = 3.0f;

	public float damping = 3.0f;

	void FixedUpdate () {


		if (!target)
			return;
		
		
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		
		
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		
		
		Vector3 wantedPosition = target.TransformPoint(0, height, -distance);
		
		// With rotationDamping 3 and a 0.02 s step, each step closes 6% of the yaw gap; LerpAngle
		// takes the short way around, so 350 toward 10 passes through 0.
		currentRotationAngle = Mathf.LerpAngle (currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		
		currentHeight = Mathf.Lerp (currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		
		
		
		Quaternion currentRotation = Quaternion.Euler (0, currentRotationAngle, 0);
		
		
		transform.position = target.position;
		transform.position -= currentRotation * Vector3.forward * distance;
		
	
		transform.position = new Vector3(transform.position.x,currentHeight,transform.position.z);
		

		
		transform.LookAt (target);
	}
}
