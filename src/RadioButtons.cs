/*
 * A group of buttons of which one is selected: currentValue is the name of the selected child
 * button (defaultValue until one is chosen); a click on a child selects it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadioButtons : MonoBehaviour {
	public string defaultValue=string.Empty;
	private string selectedValue=string.Empty;

	public string currentValue {
		get { return selectedValue==string.Empty ? defaultValue : selectedValue; }
	}

	void Start () {
		foreach(Button btn in GetComponentsInChildren<Button>(true)){
			string btnName=btn.name;
			btn.onClick.AddListener(() => ForceToValue(btnName));
		}
	}

	public void ForceToValue(string buttonName){
		selectedValue=buttonName;
		foreach(Button btn in GetComponentsInChildren<Button>(true)){
			btn.interactable=(btn.name!=buttonName);
		}
	}
}
