using UnityEngine;

public class carEffects : MonoBehaviour {
	public GameObject lights;

	public void activate(){ }
	public void deactivate(){ }
	public void setLights(string onoff){ }
	public void playNofuel(){ }
}
