/*
 * A plain data record, not a component, for an item; ownerID starts at -1 and state starts at
 * "good".
 */
using UnityEngine;

public class ItemClass  {
	public string itemName="";
	public string itemGroup="";
	public string itemLayer="inventory";
	public bool haveit=false;
	public GameObject itemGO;
	public string itemType="";
	public bool remove=false;
	public int ownerID = -1;
	public string state="good";
	public int itemPrice;
}
