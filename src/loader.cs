/*
 * Logs startup, then waits three seconds and loads the "menu" scene.
 */
using UnityEngine;

public class loader : MonoBehaviour{
	
	// Use this for initialization
	void Awake () {
		Debug.Log ("loader.Awake...");
	}
	void Start () {
		Debug.Log ("loader.Start Loading game...");
		Invoke ("loadmenu", 3);
	}
	
	void loadmenu() {
		Application.LoadLevel("menu");
	}

}
