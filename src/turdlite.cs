/*
 * Blinks this light by toggling it every 0.3 seconds, starting almost at once, but only while its
 * parent object is active.
 */
using UnityEngine;

public class turdlite : MonoBehaviour {

	Light thislight;
	// Use this for initialization
	void Start () {
	
		thislight = GetComponent<Light>();

		InvokeRepeating ("Blink", 0.01f, 0.3f);
	}
	
	// toggles the light while the parent is active
	void Blink () {

		if (transform.parent.gameObject.active)
		{
			thislight.enabled = !thislight.enabled;
		}
	} // en blink
}
