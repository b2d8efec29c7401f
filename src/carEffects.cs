/*
 * A car's effects: the engine sound and exhaust while it is in use, the headlights the
 * HeadLightsBtn switches, and the no-fuel sound (one at a time, parented to the car).
 */
using UnityEngine;

public class carEffects : MonoBehaviour {
	public GameObject lights;
	public AudioSource engineSound;
	public GameObject exhaust;

	public void activate(){
		engineSound.loop = true;
		engineSound.Play();
		exhaust.active = true;
	}

	public void deactivate(){
		engineSound.Stop();
		exhaust.active = false;
	}

	public void setLights(string onoff){
		lights.active = (onoff == "on");
	}

	public void playNofuel(){
		SoundManager.instance.playSound("nofuel", transform.position, 1f, 1f, false, transform);
	}
}
