using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class InvTests
{
	const string Solo = "wait 4\ncall menu tapUIbutton btnSolo\nwait 3\n";

	static string[] Slots() { return (string[])GameRun.Member("InvManager", "InvManager", "slots"); }

	// A world item (a host object name) brought within reach just before the camera (as if walked to),
	// where no other item lying in the world can come between.
	static GameObject Near(string name)
	{
		var cam = GameManager.instance.cameraMain.transform;
		var item = Runner.Find(name);
		item.transform.position = cam.position + cam.forward * 2;
		return item;
	}

	// J29: the master's items lie in the world; two are picked up by tap, a top is worn and a gun held,
	// FireGun fires from the gun's firepoint; leaving for the menu and coming back keeps them.
	[Fact]
	public void PickUpWearHoldFireAndKeepItems()
	{
		var game = new GameRun().Run(Solo);
		Assert.Equal(29, Object.FindObjectsOfType<ItemProps>().Count(i => i.gameObject.activeSelf));
		var top = Near("tops-jacket:*");
		game.Run("tap tops-jacket:*");
		var gun = Near("hand-gun:*");
		game.Run("tap hand-gun:*");
		Assert.False(top.activeSelf || gun.activeSelf);
		game.Run("tap InventoryBtn\ntap btnSlot1\ntap btnUse\ntap btnSlot2\ntap btnUse\ntap closeInventoryBtn\ntap FireGun");
		Assert.True(GameObject.Find("playerID1").transform.Find("playerModel/tops-jacket").GetComponent<Renderer>().enabled);
		var held = InvManager.instance.currentHandItem;
		Assert.Equal(gun.name, held.name);
		Assert.Equal(held.GetComponent<ItemProps>().firepoint.position, DamageMan.instance.PSgunshotSmoke.transform.position);
		Assert.Equal(99, aa.instance.ppammo);
		game.Run("tap MenuBtn\ntap mainMenuBtn\nwait 2\n" + Solo);
		Assert.Equal("main", Application.loadedLevelName);
		Assert.Equal(gun.name, InvManager.instance.currentHandItem.name);
		Assert.Equal(top.name, Slots()[18]);
		Assert.Equal("hand-gun", GameManager.instance.holdItemGroup);
		game.Clean();
	}

	// J30: the shop's categories and pages show each item's cost; an item costing more than the coins
	// is refused, one within them goes into the backpack and is paid; a full backpack takes nothing.
	[Fact]
	public void ShopSellsIntoTheBackpack()
	{
		var game = new GameRun().Run(Solo + "tap ShopBtn\ntap getBtn");
		Assert.True(game.Logged("[text] itemCost: Costs 300 Z Coins"));
		Assert.True(game.Logged("[text] alertMessage: Buy more Z Coins"));
		game.Run("tap shopFoodMedsBtn\ntap nextBtn\ntap getBtn");
		Assert.True(game.Logged("[text] itemDescription: Bottle of water"));
		Assert.StartsWith("foodmeds-water:", Slots()[0]);
		Assert.Equal(80, aa.instance.ppzcoins);
		for (int i = 1; i < 16; i++) Slots()[i] = "foodmeds-water:x" + i;
		game.Run("tap getBtn");
		Assert.True(game.Logged("[text] alertMessage: Your backpack is full!"));
		Assert.Equal(80, aa.instance.ppzcoins);
		game.Clean();
	}

	// Slot rules: a full backpack takes no item and takes nothing off; wearing swaps with what was worn;
	// meds heal and are used up; a dropped item lies in front of the player to be taken again; on death
	// every item falls into the world.
	[Fact]
	public void SlotRules()
	{
		var game = new GameRun();
		for (int i = 0; i < 16; i++) aa.instance.ppinvs[i] = "foodmeds-beans:b" + i;
		aa.instance.ppinvs[0] = "tops-shirt:s";
		aa.instance.ppinvs[1] = "foodmeds-medkit:m";
		aa.instance.ppinvTops = "tops-jacket:j";
		game.Run(Solo);
		var cap = Near("head-cap:*");
		game.Run("tap head-cap:*\ntap InventoryBtn\ntap btnTops\ntap btnUse");
		Assert.True(cap.activeSelf);
		Assert.Equal("tops-jacket:j", Slots()[18]);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip.name == "backpackfull");
		game.Run("tap btnSlot1\ntap btnUse");
		Assert.Equal(new[] { "tops-jacket:j", "tops-shirt:s" }, new[] { Slots()[0], Slots()[18] });
		PlayerManager.instance.health = 300;
		game.Run("tap btnSlot2\ntap btnUse\ntap btnSlot3\ntap btnDrop\ntap closeInventoryBtn");
		Assert.Equal(800, PlayerManager.instance.health);
		Assert.Equal("", Slots()[1] + Slots()[2]);
		var dropped = GameObject.Find("foodmeds-beans:b2");
		Assert.True(Vector3.Distance(dropped.transform.position, GameObject.Find("playerID1").transform.position) < 2);
		cap.transform.position += Vector3.down * 50; // the refused cap out of the way
		Near("foodmeds-beans:b2");
		game.Run("tap foodmeds-beans:b2");
		Assert.Equal("foodmeds-beans:b2", Slots()[1]);
		InvManager.instance.dropAll();
		Assert.All(Slots(), s => Assert.Equal("", s));
		Assert.Equal(29 + 16, Object.FindObjectsOfType<ItemProps>().Count(i => i.gameObject.activeSelf));
		game.Clean();
	}

	// J17 and J29 between two hosts: the newcomer starts once the master has sent the items; what it
	// wears and takes is seen by the master; when it leaves, the items it took lie in the world again.
	[Fact]
	public void NewcomerGetsItemsAndLeaversItemsAreFreed()
	{
		using var run = new PhotonRun();
		var game = PhotonRun.Menu().Run("call menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnMenuCreateGame\ncall menu tapUIbutton btnCreateGame");
		PhotonRun.Until(() => Application.loadedLevelName == "main" && GameManager.instance.state == "playing");
		var second = run.Host("wait 4\ncall menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnJoinRandom\nwait 8\ntap ShopBtn\ntap shopClothingBtn\n"
			+ "tap getBtn\ntap shopFoodMedsBtn\ntap getBtn\ntap closeShopBtn\ntap InventoryBtn\ntap btnSlot1\ntap btnUse\ntap btnSlot2\ntap btnDrop\n"
			+ "tap closeInventoryBtn\nwait 1\ntap foodmeds-beans:*\nwait 3\nquit");
		var items = (Dictionary<string, ItemClass>)GameRun.Member("InvManager", "InvManager", "items");
		PhotonRun.Until(() => Object.FindObjectsOfType<NetworkPlayerMove>().Any(p => p.photonView.ownerId == 2
			&& p.transform.Find("playerModel/head-cap").GetComponent<Renderer>().enabled));
		PhotonRun.Until(() => items.Values.Any(i => i.ownerID == 2 && !i.itemGO.activeSelf));
		var taken = items.Values.First(i => i.ownerID == 2);
		Assert.StartsWith("foodmeds-beans:", taken.itemName);
		PhotonRun.Until(() => second.HasExited && taken.ownerID == -1);
		Assert.True(taken.itemGO.activeSelf && Vector3.Distance(taken.itemGO.transform.position, new Vector3(10, 1, 20)) < 16);
		Assert.True(run.Saw("got the inventory from the master, items=29"));
		game.Clean();
	}
}
