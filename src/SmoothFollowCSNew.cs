using UnityEngine;

// This script smoothly follows (spring-damped movement) a designated target,
// with a variable height and distance.  It is useful for 3rd person games or cams.
// It is closely modeled on the "SmoothFollow" declaration supplied with Unity.
// See comments at end for differences between the two.
// Attach it to the game's main camera.

public class SmoothFollowCSNew : MonoBehaviour {
    public Transform target;
    	// drag the player object here in the Inspector - this script will follow it
    public float distance = 3.0f;
    	// max distance from target NOT including height 
    public float height = 3.0f;
    	// max height of camera off target's Y position
    public float damping = 5.0f;
    	// smoothing for position
    public bool smoothRotation = true;
    	// can smooth rotation AND/OR position (set this in Inspector)
    public float rotationDamping = 10.0f;
    	// smoothing for rotation
    
    private Transform tr;
    	// transform reference for this script. Faster than referencing transform
    	// every time - caches it on Start
    
    private Vector3 wantedPosition;
    	// target position after smoothing
    private Quaternion wantedRotation;
    	// target rotation after smoothing

    void Start () {
        tr = transform;
    }
    
    void FixedUpdate () {
    	// do this every physics frame
    	if (!target)
    		return;
    		// but only if we have a target to follow
    	
    	wantedPosition = target.TransformPoint(0, height, -distance);
    	// translate from local space to world space using height and distance
    	tr.position = Vector3.Lerp(tr.position, wantedPosition, 
    							Time.deltaTime * damping);
    	// interpolate between the current and target position using
    	// delta * damping as a weight - basically, smoothing for the 'spring' dampening
    	
    	if (smoothRotation) {
    	// if we have smoothRotation selected in Inspector
    		wantedRotation = Quaternion.LookRotation(target.position 
    									- tr.position, target.up);
    		// what the camera will see - pos of target minus pos of
    		// the camera, with the up vector relative to target
    		tr.rotation = Quaternion.Slerp(tr.rotation, wantedRotation,
    							Time.deltaTime * rotationDamping);
    		// a spherical interpolation between current and target 
    		// rotation, using delta * damping as a weight
    	}
    	else {
    	// if no smooth rotation, then just look at the target
    		tr.LookAt(target, target.up);
    		// transformLookAt (Vector3 worldPosition, Vector3 worldUp)
    		// specify direction to point at and the up direction
    	}
    
    }
    
    // Differences between Unity's SmoothFollow and SmoothFollowCSNew:
    // 	SmoothFollowCSNew uses quaternion rotation, 
    //  	SmoothFollow does not (except that it call LookAt 
    // 	at the very end)
    // 	SmoothFollowCSNew caches the transform in tr, 
    //  	SmoothFollow uses transform
}
