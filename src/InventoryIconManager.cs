/*
 * Keeps a name-keyed table of child objects that have a renderer and whose names start with an
 * equipment slot prefix, and shows one of them at a time by name. Start builds the table, hides
 * every child renderer not named like this object, and then shows startIcon if it is set. showIcon
 * hides the same way before enabling the entry it asks for.
 */
using UnityEngine;
using System.Collections;

public class InventoryIconManager : MonoBehaviour {

	Hashtable hicons = new Hashtable ();
	public string startIcon = "";
	public string currentIcon = "";
	int cc = 1;
	GameObject[] invicons;
	Transform[] allChildren;

	// Use this for initialization
	void Start () {
		hicons = new Hashtable (64);
		allChildren = this.transform.GetComponentsInChildren<Transform> ();
		foreach (Transform child in allChildren) {
			if (child.gameObject.GetComponent<Renderer>() == null) continue;
			// Padding to four characters keeps Substring(0, 4) from throwing on short names; for
			// example, "hat" becomes "hat " before the prefix check.
			string firstpart = child.gameObject.name.PadRight (4).Substring (0, 4);
			if ("head,face,tops,legs,feet,hand".Contains (firstpart)) {
				hicons [child.gameObject.name] = child.gameObject;
				child.gameObject.GetComponent<Renderer>().enabled=false;
			}
			if (child.gameObject.name != (this.gameObject.name)){
				child.gameObject.GetComponent<Renderer>().enabled=false;
			}
		}

		if (startIcon!= ""){
			showIcon(startIcon);
		}
	}

	void hideAllIcons(){
		foreach (Transform child in allChildren) {
			if (child.gameObject.GetComponent<Renderer>() == null) continue;
			if (child.gameObject.name!=(this.gameObject.name)){
				child.gameObject.GetComponent<Renderer>().enabled=false;
			}
		}
		currentIcon = "";
	}

	/// <summary>
	/// Records iconName in currentIcon only after hideAllIcons has cleared it.
	/// </summary>
	void showIcon(string iconName){
		hideAllIcons ();
		GameObject go = (GameObject)hicons [iconName];
		go.GetComponent<Renderer> ().enabled = true;
		currentIcon = iconName;
	}
}
