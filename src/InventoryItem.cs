/*
 * Holds serialized fields that describe one inventory item on a game object, with no behavior.
 */
using UnityEngine;

public class InventoryItem : MonoBehaviour {
	public string itemName;
	public string itemType;
	public bool haveit;
	public bool isVisible;
	public GameObject itemGO;
	public string state = "good";
	public string takenBy = "";
}
