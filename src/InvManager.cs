using UnityEngine;
using System.Collections.Generic;

public class InvManager : Photon.MonoBehaviour {
	public GameObject weaponBone;
	public GameObject player;
	public GameObject currentHandItem;
	public GameObject hudimgSelected;

	private static InvManager s_Instance = null;

	public static InvManager instance
	{
		get{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (InvManager)) as InvManager;
			}
			if (s_Instance == null)
			{
				GameObject go = new GameObject("InvManager");
				s_Instance = go.AddComponent(typeof (InvManager)) as InvManager;
			}
			return s_Instance;
		}
	}

	public void spawnInventory(){ }
	public void initPlayerBodyInventory(List<GameObject> clothes){ }
	public void createBackPackInventory(){ }
	public void requestPlayerItems(){ }
	public void sendFullInventory(int playerID){ }
	public void reviseInventoryAfterPlayerLeft(int playerID){ }
	public void sendBodyItems(){ }
	public void processBtn(GameObject btn){ }
	public void takeInventory(string itemName){ }
	public void savePlayerItems(){ }
	public void resetHandItem(){ }
	public void putAwayHandItems(){ }
	public void dropAll(){ }
	public string getItemDescription(string itemName){ return string.Empty; }
	public int getItemCost(string itemName){ return 0; }
	public int backPackSlotsUsed(){ return 0; }
	public void addBackPackItem(string itemKey, GameObject itemGO){ }
}
