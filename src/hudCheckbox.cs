/*
 * Switches between a checked and an unchecked image. The first call, from Start, only shows the
 * inspector value; later clicks flip it.
 */
using UnityEngine;

public class hudCheckbox : MonoBehaviour {
	public GameObject checkedImage;
	public GameObject unCheckedImage;
	public bool isChecked;


	private bool firstTime = true;

	
	// Use this for initialization
	void Start () {
		click();
	}
	
	public void click(){
		if (!firstTime) {
			isChecked = !isChecked;
		} else {
			firstTime = false;
		}
		if (isChecked == true) {
			checkedImage.active = true;
			unCheckedImage.active = false;
		} else {
			checkedImage.active = false;
			unCheckedImage.active = true;
		}
	}
}
