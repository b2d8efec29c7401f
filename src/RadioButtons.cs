/*
 * A group of buttons of which one is selected: currentValue is the name of the selected child
 * button (defaultValue until one is chosen). Each child button's click calls ForceToValue with its
 * own name, before the menu method it is wired to, so that method reads the new value.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioButtons : MonoBehaviour {
	public string defaultValue=string.Empty;
	private string selectedValue=string.Empty;

	public string currentValue {
		get { return selectedValue==string.Empty ? defaultValue : selectedValue; }
	}

	public void ForceToValue(string buttonName){
		selectedValue=buttonName;
		foreach(Button btn in GetComponentsInChildren<Button>(true)){
			btn.interactable=(btn.name!=buttonName);
		}
	}
}
