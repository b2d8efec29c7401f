// The "menu" level (and "testmenu", the same scene the game returns to): the uGUI menu with its
// panels, texts, fields, radio groups and shop marks, the menu avatar and the store and ad managers.
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Levels
{
	/// <summary>
	/// Each name becomes a top-level object with a Text and an InputField.
	/// </summary>
	static readonly string[] menuInputs = { "txtPlayerName", "txtzkills", "txtpkills", "txtNewGameName", "txtCouponCode", "txtroom_mp", "txtroom_ps" };

	static void Menu()
	{
		var cam = Obj("cameraHud", typeof(Camera)).Tag("MainCamera").At(0, 1, -10);
		foreach (var name in menuInputs) Obj(name, typeof(Text), typeof(InputField));
		foreach (var name in new[] { "hintText", "txtDialog", "txtEarnedZcoins" }) Obj(name, typeof(Text));
		Obj("btnMenuMulti", typeof(Button)).With<Button>(b => b.interactable = false);
		var multi = Obj("panelMulti");
		foreach (var name in new[] { "panelActiveGames", "panelCreateGame", "panelJoinRandom" }) Child(multi, name);
		var shop = Obj("panelShop");
		foreach (var name in new[] { "panelShopItems", "panelShopCoupon" }) Child(shop, name);
		Obj("drawDistance", typeof(Slider)).With<Slider>(s => { s.minValue = 100; s.maxValue = 2000; });
		// The lambda reads menu.instance only when a button is clicked, by which time the menu
		// object built further down exists.
		Action<string> tap = b => menu.instance.tapUIbutton(b);
		RadioGroup("panelSettingsQuality", tap, "btnQuality1", "btnQuality2", "btnQuality3");
		RadioGroup("panelSettingsSens", tap, "btnSens1", "btnSens2", "btnSens3");
		RadioGroup("panelSettingsNoclip", tap, "btnNoclipOff", "btnNoclipOn");
		// The server and public/private handlers ignore the button name; RadioGroup has already
		// selected the clicked button before clickServer or clickPublicPrivate runs.
		RadioGroup("panelServer", b => menu.instance.clickServer(), "btnServerASIA", "btnServerUSA", "btnServerEUROPE").With<RadioButtons>(r => r.defaultValue = "btnServerASIA");
		RadioGroup("panelPublicPrivate", b => menu.instance.clickPublicPrivate(), "btnPublic", "btnPrivate").With<RadioButtons>(r => r.defaultValue = "btnPublic");
		MenuPlayer();
		var gameBtn = ListButton("btnActiveGame", "txtGameName", "txtPlayerCount", "imgLock", "imgpvp");
		var topBtn = ListButton("btnTop50", "txtPlayerName", "txtPlayerScore");
		Obj("menu", typeof(PhotonView), typeof(menu)).With<menu>(m =>
		{
			m.loadLev = "main";
			m.cameraHud = cam.GetComponent<Camera>();
			// Eight null entries: Wire fills each with the object named shopCheckMarks0 to
			// shopCheckMarks7, found in the level or made blank.
			m.shopCheckMarks = new GameObject[8];
			m.btnActiveGame = gameBtn;
			m.activeGamesContainer = Obj("activeGamesList").transform;
			m.btnTop50 = topBtn;
		});
		Obj("SoundManager", typeof(SoundManager));
		Obj("OpenIABManager", typeof(OpenIABManager));
		Obj("InappManager", typeof(InappManager));
		Obj("AdManager", typeof(AdManager));
		Obj("zombieIntro", typeof(Animation), typeof(BoxCollider), typeof(Rigidbody), typeof(zombieIntroAnimations)).At(6, 0, 8)
			.With<zombieIntroAnimations>(z => z.moveit = true);
		Obj("stopper", typeof(BoxCollider)).At(6, 0, 2).With<BoxCollider>(b => b.isTrigger = true);
	}

	// A radio group panel with its child buttons; a click selects the button, then calls the menu.
	static GameObject RadioGroup(string panel, Action<string> then, params string[] buttons)
	{
		var go = Obj(panel, typeof(RadioButtons));
		foreach (var b in buttons)
			Child(go, b, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => { go.GetComponent<RadioButtons>().ForceToValue(b); then(b); });
		return go;
	}

	// A list button prefab with its texts and icons.
	static GameObject ListButton(string name, params string[] children)
	{
		// Only btnActiveGame is tagged activegame; every other list button stays Untagged.
		var go = Obj(name, typeof(Button)).Tag(name == "btnActiveGame" ? "activegame" : "Untagged");
		// Children whose names start with img get an Image, the rest a Text: imgLock an Image,
		// txtGameName a Text.
		foreach (var c in children) Child(go, c, c.StartsWith("img") ? typeof(Image) : typeof(Text));
		Engine.MakePrefab(go);
		return go;
	}

	// The dressed menu avatar: clothing pieces and hand items named by their item groups.
	static void MenuPlayer()
	{
		// Also called from MainHud, so the main level builds its own menuplayer for the hud
		// component.
		var player = Obj("menuplayer", typeof(hudPlayer));
		var model = Child(player, "playerModel", typeof(Animation));
		Child(model, "topSpineBone");
		var items = new System.Collections.Generic.List<GameObject>();
		foreach (var item in aa.invItems)
		{
			// Food and meds get no model; every other group becomes a SkinnedMeshRenderer under
			// playerModel, and hand items also go into handItems in aa.invItems order.
			if (item.StartsWith("foodmeds")) continue;
			var piece = Child(model, item, typeof(SkinnedMeshRenderer));
			if (item.StartsWith("hand")) items.Add(piece);
		}
		player.With<hudPlayer>(h => { h.playerModel = model.transform; h.handItems = items.ToArray(); });
	}
}
