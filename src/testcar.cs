/*
 * Feeds the keyboard Vertical and Horizontal axes into the sibling CarUserControl every frame,
 * passing zero for its last two inputs.
 */
using UnityEngine;

public class testcar : MonoBehaviour {

	CarUserControl ccontrol;

	// Use this for initialization
	void Start () {
		ccontrol = GetComponent<CarUserControl>();
	}
	
	// Update is called once per frame
	// rem, this was built to be controlled from LocalPlayerDriveCar
	void Update () {
		ccontrol.setInputs ( Input.GetAxis("Vertical"), Input.GetAxis("Horizontal") , 0 , 0 );
	}
}
