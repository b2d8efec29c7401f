// The items of the "main" level: one prefab an item group (ItemProps, a box on layer "inventory", guns
// with their firepoint, melee weapons a blade with meleeTrigger), which InvManager places at the
// spawnInventory points, and the inventory screen: 16 backpack slots, the body slots and the use and
// drop buttons.
using System;
using StandIn;
using UnityEngine;

public static partial class Levels
{
	// group|full name|cost in Z coins[|type|health]; hand-gun* are guns, other hand-* melee, the rest clothes
	static readonly string[] itemTable = {
		"hand-gun|Pistol|300", "hand-gunnew|Pistol mk2|450", "hand-gunak47|AK-47|900", "hand-gunm24|M24 sniper rifle|1200",
		"hand-gunm24nskull|M24 Skull|1500", "hand-gunm24electrovibe|M24 Electrovibe|1500", "hand-gunm24sweetleaf|M24 Sweetleaf|1500",
		"hand-guncarbine|Carbine|700", "hand-guncarbinemg|Carbine MG|1000", "hand-gunautosniper|Auto sniper|2000",
		"hand-hatchet|Hatchet|150", "hand-pipe|Lead pipe|80", "hand-wrench|Wrench|100", "hand-crowbar|Crowbar|120", "hand-machete|Machete|200",
		"hand-rollingpin|Rolling pin|50", "head-cap|Cap|60", "head-helmet|Helmet|250", "face-mask|Gas mask|200", "face-glasses|Sunglasses|80",
		"tops-jacket|Jacket|150", "tops-shirt|Shirt|60", "legs-jeans|Jeans|100", "legs-shorts|Shorts|50", "feet-boots|Boots|120",
		"feet-sneakers|Sneakers|90", "foodmeds-beans|Can of beans|40|food|200", "foodmeds-water|Bottle of water|20|drink|100",
		"foodmeds-medkit|Medkit|150|meds|500" };

	static partial void MainItems()
	{
		var prefabs = Array.ConvertAll(itemTable, line =>
		{
			var f = line.Split('|');
			var go = Obj(f[0], typeof(BoxCollider), typeof(MeshRenderer), typeof(ItemProps)).Layer("inventory");
			var props = go.GetComponent<ItemProps>();
			props.itemGroup = f[0];
			props.fullname = f[1];
			props.zcoins = int.Parse(f[2]);
			props.itemType = f.Length > 3 ? f[3] : f[0].StartsWith("hand-gun") ? "gun" : f[0].StartsWith("hand") ? "melee" : "clothes";
			props.healthIncrease = f.Length > 4 ? int.Parse(f[4]) : 0;
			if (props.itemType == "gun") props.firepoint = Child(go, "firepoint").At(0, 0, 0.6f).transform;
			if (props.itemType == "melee") go.With<meleeTrigger>(m => m.GetComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.6f));
			Engine.MakePrefab(go);
			return go;
		});
		var inv = GameObject.Find("hudInventory");
		var slots = new GameObject[22];
		for (int i = 0; i < 16; i++) slots[i] = Btn(inv, "btnSlot" + (i + 1), -1.5f + 1.7f * (i % 4), 2.2f - 1.2f * (i / 4));
		string[] body = { "btnHead", "btnFace", "btnTops", "btnLegs", "btnFeet", "btnHand" };
		for (int i = 0; i < 6; i++) slots[16 + i] = Btn(inv, body[i], -4, 3 - 1.2f * i);
		foreach (var s in slots) s.AddComponent<TextMesh>();
		Btn(inv, "btnUse", 0.5f, -3);
		Btn(inv, "btnDrop", 3, -3);
		var selected = Hud(inv, "hudimgSelected", 0, 0);
		GameObject.Find("InvManager").With<InvManager>(m => { m.itemPrefabs = prefabs; m.slotButtons = slots; m.hudimgSelected = selected; });
	}
}
