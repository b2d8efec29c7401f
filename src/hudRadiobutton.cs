/*
 * Treats each direct child as an option, in sibling order. The renderer on each child's first
 * child marks the selection, and selectedButton stores that index.
 */
using UnityEngine;

public class hudRadiobutton : MonoBehaviour {

	
	public int selectedButton;
	
	// Use this for initialization
	void Start () {
		int i = 0;
		foreach (Transform child in transform) {
			if (i == selectedButton) {
				child.GetChild(0).GetComponent<Renderer>().enabled = true;
		
			} else {
				print ("turn off render on " + child.GetChild(0).name);
				child.GetChild(0).GetComponent<Renderer>().enabled = false;
			}
			i++;
			print("child of radios=" + child.name);
		}
		
	}
	
	public void click (GameObject btn) {
		print("click radio=" + btn.name);
		int i = 0;
		foreach (Transform child in transform) {
			print ("looking for " + btn + " compare to " + child);
			// Only a direct child can match. Any other object hides every mark and leaves
			// selectedButton as it was.
			if (btn.transform == child) {
				print ("found btn...");
				child.GetChild(0).GetComponent<Renderer>().enabled = true;
				selectedButton = i;
			} else {
				print ("not found btn...");
				child.GetChild(0).GetComponent<Renderer>().enabled = false;
			}
			i++;
		}
		
	}
	


}
