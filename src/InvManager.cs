/*
 * The inventory: the items lying in the world (placed by the master at the spawnInventory points, then
 * taken, dropped and freed on every client through RPCs, the master telling a newcomer), and the local
 * player's 22 slots: 16 in the backpack, then head, face, tops, legs, feet and hand. Items are named
 * "group:XXXX"; the group is the name of the item's prefab (with ItemProps) and of the clothing pieces.
 * The slots are kept in aa's ppinv* values between games.
 */
using UnityEngine;
using System.Collections.Generic;

public class InvManager : Photon.MonoBehaviour {
	public GameObject weaponBone;
	public GameObject player;
	public GameObject currentHandItem;
	public GameObject hudimgSelected;
	public GameObject[] itemPrefabs; // one a group, named by it, on layer "inventory"
	public GameObject[] slotButtons = new GameObject[22]; // the inventory screen's slots, each with a TextMesh

	const int HAND = 21;
	static readonly string[] bodyParts = {"head","face","tops","legs","feet","hand"};
	private Dictionary<string, ItemClass> items = new Dictionary<string, ItemClass>();
	private string[] slots = new string(',', 21).Split(','); // 22 empty slots
	private List<GameObject> playerClothes = new List<GameObject>();
	private int selected;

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

	void dd(string msg) {
		print(msg);
	}

	static string getGroup(string itemName) {
		int n = itemName.IndexOf(":");
		return n < 0 ? itemName : itemName.Substring(0, n);
	}

	// the slot an item is worn or held in, or -1 (food and meds)
	static int bodySlot(string itemName) {
		int p = System.Array.IndexOf(bodyParts, getGroup(itemName).Split('-')[0]);
		return p < 0 ? -1 : 16 + p;
	}

	GameObject getPrefab(string itemName) {
		string group = getGroup(itemName);
		foreach (GameObject p in itemPrefabs) {
			if (p.name == group) {
				return p;
			}
		}
		return null;
	}

	void playSound(string sname) {
		SoundManager.instance.playSound(sname, player.transform.position, 1f, 1f, false, null);
	}

	//---------------------------------------------------------------
	// the world's items

	public void spawnInventory() {
		foreach (GameObject p in itemPrefabs) {
			photonView.RPC("rpc_setItem", PhotonTargets.All, 0, p.name + ":" + aa.instance.randString(4), SpawnMan.instance.spawnInventoryPosition(), -1);
		}
		dd("InvManager.spawnInventory items=" + items.Count);
	}

	// an item lies at pos (owner -1) or is held by that player; pid 0 is for everyone, else for that player only
	[RPC]
	void rpc_setItem(int pid, string itemName, Vector3 pos, int owner) {
		if (pid != 0 && pid != PhotonNetwork.player.ID) {
			return;
		}
		ItemClass item;
		if (!items.TryGetValue(itemName, out item)) {
			GameObject prefab = getPrefab(itemName);
			item = new ItemClass();
			item.itemName = itemName;
			item.itemGroup = prefab.name;
			item.itemType = prefab.GetComponent<ItemProps>().itemType;
			item.itemGO = (GameObject)Instantiate(prefab, pos, Quaternion.identity);
			item.itemGO.name = itemName;
			items[itemName] = item;
		}
		item.ownerID = owner;
		item.haveit = owner != -1;
		item.itemGO.transform.position = pos;
		item.itemGO.SetActive(!item.haveit);
	}

	[RPC]
	void rpc_removeItem(string itemName) {
		ItemClass item;
		if (items.TryGetValue(itemName, out item)) {
			Destroy(item.itemGO);
			items.Remove(itemName);
		}
	}

	public void sendFullInventory(int playerID) {
		foreach (ItemClass item in items.Values) {
			photonView.RPC("rpc_setItem", PhotonTargets.Others, playerID, item.itemName, item.itemGO.transform.position, item.ownerID);
		}
		photonView.RPC("rpc_gotInventory", PhotonTargets.Others, playerID);
	}

	[RPC]
	void rpc_gotInventory(int pid) {
		if (pid == PhotonNetwork.player.ID) {
			dd("InvManager: got the inventory from the master, items=" + items.Count);
			GameManager.instance.haveInventory = true;
		}
	}

	// the leaver's items go back to the spawn points
	public void reviseInventoryAfterPlayerLeft(int playerID) {
		foreach (ItemClass item in items.Values) {
			if (item.ownerID == playerID) {
				photonView.RPC("rpc_setItem", PhotonTargets.All, 0, item.itemName, SpawnMan.instance.spawnInventoryPosition(), -1);
			}
		}
	}

	public void takeInventory(string itemName) {
		ItemClass item;
		if (!items.TryGetValue(itemName, out item) || item.haveit) {
			return;
		}
		if (backPackSlotsUsed() >= 16) {
			playSound("backpackfull");
			hud.instance.showAlert("Your backpack is full!", "red", 3f);
			return;
		}
		dd("InvManager: took " + itemName);
		addBackPackItem(itemName, item.itemGO);
		playSound("pickupInventory");
		photonView.RPC("rpc_setItem", PhotonTargets.All, 0, itemName, item.itemGO.transform.position, PhotonNetwork.player.ID);
	}

	//---------------------------------------------------------------
	// the local player's slots

	public void initPlayerBodyInventory(List<GameObject> clothes) {
		playerClothes = clothes;
		string[] worn = {aa.instance.ppinvHead, aa.instance.ppinvFace, aa.instance.ppinvTops, aa.instance.ppinvLegs, aa.instance.ppinvFeet, aa.instance.ppinvHand};
		for (int n = 16; n < 22; n++) {
			slots[n] = worn[n - 16] ?? string.Empty;
		}
		wearBodyItems();
	}

	public void createBackPackInventory() {
		for (int n = 0; n < 16; n++) {
			slots[n] = aa.instance.ppinvs[n] ?? string.Empty;
		}
		showSlots();
	}

	public int backPackSlotsUsed() {
		int used = 0;
		for (int n = 0; n < 16; n++) {
			if (slots[n] != string.Empty) {
				used++;
			}
		}
		return used;
	}

	public void addBackPackItem(string itemKey, GameObject itemGO) {
		int n = System.Array.IndexOf(slots, string.Empty);
		if (n >= 0 && n < 16) {
			slots[n] = itemKey;
		}
		showSlots();
	}

	public void savePlayerItems() {
		for (int n = 0; n < 16; n++) {
			aa.instance.ppinvs[n] = slots[n];
		}
		aa.instance.ppinvHead = slots[16];
		aa.instance.ppinvFace = slots[17];
		aa.instance.ppinvTops = slots[18];
		aa.instance.ppinvLegs = slots[19];
		aa.instance.ppinvFeet = slots[20];
		aa.instance.ppinvHand = slots[HAND];
		aa.instance.savePlayerPrefs();
	}

	public string getItemDescription(string itemName) {
		return getPrefab(itemName).GetComponent<ItemProps>().fullname;
	}

	public int getItemCost(string itemName) {
		return getPrefab(itemName).GetComponent<ItemProps>().zcoins;
	}

	// inventory screen buttons: a slot selects it, btnUse wears, holds, eats or takes off, btnDrop drops
	public void processBtn(GameObject btn) {
		int n = System.Array.IndexOf(slotButtons, btn);
		if (n >= 0) {
			selected = n;
			hudimgSelected.active = true;
			hudimgSelected.transform.position = btn.transform.position;
			return;
		}
		if (!hudimgSelected.activeSelf || slots[selected] == string.Empty || (btn.name != "btnUse" && btn.name != "btnDrop")) {
			return;
		}
		string itemName = slots[selected];
		int part = bodySlot(itemName);
		hudimgSelected.active = false;
		if (btn.name == "btnDrop") {
			slots[selected] = string.Empty;
			playSound("dropInventory");
			photonView.RPC("rpc_setItem", PhotonTargets.All, 0, itemName, player.transform.position + player.transform.forward * 1.5f, -1);
		} else if (selected >= 16) {
			if (backPackSlotsUsed() >= 16) {
				playSound("backpackfull");
				return;
			}
			slots[selected] = string.Empty;
			addBackPackItem(itemName, null);
		} else if (part < 0) {
			ItemProps props = getPrefab(itemName).GetComponent<ItemProps>();
			slots[selected] = string.Empty;
			PlayerManager.instance.increaseHealth(props.healthIncrease);
			playSound(props.itemType == "drink" ? "drinking" : props.itemType == "food" ? "eating" : "useInventory");
			photonView.RPC("rpc_removeItem", PhotonTargets.All, itemName);
		} else {
			slots[selected] = slots[part];
			slots[part] = itemName;
			playSound("useInventory");
		}
		dd("InvManager: " + btn.name + " " + itemName);
		wearBodyItems();
	}

	// shows what is worn and held, here, on the inventory screen's player and to the others
	void wearBodyItems() {
		dress(playerClothes, slots);
		List<GameObject> hudClothes = new List<GameObject>();
		foreach (Transform c in hud.instance.hudPlayer.GetComponentsInChildren<Transform>()) {
			hudClothes.Add(c.gameObject);
		}
		dress(hudClothes, slots);
		hud.instance.hudPlayer.GetComponent<hudPlayer>().setHoldItem(getGroup(slots[HAND]));
		resetHandItem();
		showSlots();
		sendBodyItems();
	}

	// the clothing pieces (named by their groups) of the items worn are shown, the others hidden
	static void dress(List<GameObject> clothes, string[] worn) {
		string wornGroups = string.Empty;
		for (int n = 16; n < HAND; n++) {
			wornGroups += getGroup(worn[n]) + ",";
		}
		foreach (GameObject c in clothes) {
			int part = bodySlot(c.name);
			if (part >= 16 && part < HAND && c.GetComponent<Renderer>()) {
				c.GetComponent<Renderer>().enabled = wornGroups.Contains(c.name + ",");
			}
		}
	}

	static GameObject holdItem(GameObject prefab, string itemName, Transform bone) {
		GameObject go = (GameObject)Instantiate(prefab);
		go.name = itemName;
		go.transform.parent = bone;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.GetComponent<Collider>().isTrigger = true; // a held melee weapon hits through its meleeTrigger
		go.GetComponent<Collider>().enabled = go.GetComponent<meleeTrigger>() != null;
		return go;
	}

	// the hand slot's item into the player's hand
	public void resetHandItem() {
		if (currentHandItem) {
			Destroy(currentHandItem);
		}
		currentHandItem = null;
		string itemName = slots[HAND];
		if (itemName == string.Empty) {
			player.GetComponent<LocalPlayerMove>().setHoldItem(string.Empty, string.Empty, string.Empty);
			return;
		}
		GameObject prefab = getPrefab(itemName);
		currentHandItem = holdItem(prefab, itemName, weaponBone.transform);
		player.GetComponent<LocalPlayerMove>().setHoldItem(itemName, prefab.name, prefab.GetComponent<ItemProps>().itemType);
	}

	// entering a car: the hand item goes into the backpack if there is room
	public void putAwayHandItems() {
		if (currentHandItem) {
			Destroy(currentHandItem);
		}
		currentHandItem = null;
		if (slots[HAND] != string.Empty && backPackSlotsUsed() < 16) {
			string item = slots[HAND];
			slots[HAND] = string.Empty;
			addBackPackItem(item, null);
			hud.instance.hudPlayer.GetComponent<hudPlayer>().setHoldItem(string.Empty);
			sendBodyItems();
		}
	}

	// on death every item falls around the player
	public void dropAll() {
		for (int n = 0; n < 22; n++) {
			if (slots[n] != string.Empty) {
				Vector3 pos = player.transform.position + new Vector3(Random.Range(-1.5f, 1.5f), 0.5f, Random.Range(-1.5f, 1.5f));
				photonView.RPC("rpc_setItem", PhotonTargets.All, 0, slots[n], pos, -1);
				slots[n] = string.Empty;
			}
		}
		if (currentHandItem) {
			Destroy(currentHandItem);
		}
		currentHandItem = null;
		dress(playerClothes, slots);
		sendBodyItems();
	}

	void showSlots() {
		for (int n = 0; n < 22; n++) {
			slotButtons[n].GetComponent<TextMesh>().text = slots[n] == string.Empty ? string.Empty : getItemDescription(slots[n]);
		}
	}

	//---------------------------------------------------------------
	// what the players wear and hold, seen by the others

	public void sendBodyItems() {
		photonView.RPC("rpc_bodyItems", PhotonTargets.Others, PhotonNetwork.player.ID, string.Join(",", slots, 16, 6));
	}

	public void requestPlayerItems() {
		photonView.RPC("rpc_requestPlayerItems", PhotonTargets.Others);
	}

	[RPC]
	void rpc_requestPlayerItems() {
		if (player) {
			sendBodyItems();
		}
	}

	[RPC]
	void rpc_bodyItems(int playerID, string bodyItems) {
		string[] worn = new string[22];
		bodyItems.Split(',').CopyTo(worn, 16);
		foreach (NetworkPlayerMove remote in FindObjectsOfType(typeof(NetworkPlayerMove))) {
			if (remote.photonView.ownerId != playerID) {
				continue;
			}
			List<GameObject> clothes = new List<GameObject>();
			foreach (Transform c in remote.GetComponentsInChildren<Transform>()) {
				clothes.Add(c.gameObject);
			}
			dress(clothes, worn);
			foreach (Transform c in remote.weaponBone.transform) {
				if (c.GetComponent<ItemProps>()) {
					Destroy(c.gameObject);
				}
			}
			if (worn[HAND] != string.Empty) {
				holdItem(getPrefab(worn[HAND]), worn[HAND], remote.weaponBone.transform);
			}
		}
	}
}
