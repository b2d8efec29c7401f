// The game level "main" and the "Player" prefab. The world sits around the origin (terrain, spawn
// boxes, water); the HUD is a flat rig far off at x=5000, seen by the orthographic cameraHud, its
// buttons (layer "hud", tag "hudbtn", named as GameManager.tapbutton routes them) hit by the game's
// own raycast. Zombies, items and cars are added by MainZombies/MainItems/MainCars in their own files.
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static partial class Levels
{
	static partial void MainZombies();
	static partial void MainItems();
	static partial void MainCars();
	static partial void PlayerParts(GameObject player);

	/// <summary>
	/// Counter behind Net's scene view IDs; MainLevel resets it, so the first Net object of each
	/// build of the level gets ID 1.
	/// </summary>
	static int sceneViews;
	/// <summary>
	/// Every layer but 9, the "hud" layer in the layer table, is the mask the world cameras draw,
	/// so the HUD rig shows only in cameraHud.
	/// </summary>
	static readonly int worldLayers = ~(1 << 9);

	// A scene object with its PhotonView (scene view IDs 1, 2, ...).
	static GameObject Net(string name, params Type[] components)
	{
		// Pre-increment hands out IDs in call order: in MainLevel PlayerManager gets 1 and
		// VehicleMan 10, and the zombies that MainZombies later builds with Net follow from 11;
		// moving a Net call renumbers every object made after it.
		return Obj(name, components).With<PhotonView>(v => v.viewID = ++sceneViews);
	}

	// A HUD object under the parent: on layer "hud", drawn by a mesh.
	static GameObject Hud(GameObject parent, string name, float x, float y, params Type[] components)
	{
		var go = Child(parent, name, components).At(x, y, 0).Layer("hud");
		// If no given component is a Renderer, With adds a MeshRenderer (its empty action only
		// serves to trigger the add), so every HUD object, texts and buttons included, has a
		// renderer.
		return go.GetComponent<Renderer>() == null ? go.With<MeshRenderer>(r => { }) : go;
	}

	// A HUD button: tagged hudbtn, with a box the tap ray hits.
	static GameObject Btn(GameObject parent, string name, float x, float y)
	{
		// The BoxCollider already comes through Hud's component list, so With only resizes it to
		// 1.5 by 1 by 0.2 units.
		return Hud(parent, name, x, y, typeof(BoxCollider)).Tag("hudbtn").With<BoxCollider>(b => b.size = new Vector3(1.5f, 1, 0.2f));
	}

	static GameObject Text(GameObject parent, string name, float x, float y) { return Hud(parent, name, x, y, typeof(TextMesh)); }

	static void MainLevel()
	{
		// Reset on each build of the level, so the scene view IDs start again at 1 instead of
		// going on from an earlier build.
		sceneViews = 0;
		// world
		Obj("Terrain", typeof(Terrain), typeof(TerrainCollider)).At(-1000, 0, -1000).Layer("terrain");
		// Spawn points are tagged empty objects; the scale gives each a 20 by 20 area on the
		// ground plane.
		Obj("spawnPlayer1").Tag("spawnPlayer").At(0, 0, 0).transform.localScale = new Vector3(20, 1, 20);
		Obj("spawnPlayer2").Tag("spawnPlayer").At(150, 0, 120).transform.localScale = new Vector3(20, 1, 20);
		Obj("spawnInventory1").Tag("spawnInventory").At(10, 0, 20).transform.localScale = new Vector3(20, 1, 20);
		Obj("spawnCar1").Tag("spawnCar").At(-30, 0, 10).transform.localScale = new Vector3(10, 1, 10);
		// props: blank boxes on "staticobjects", tagged as DamageMan's bullet debris wants them
		Action<GameObject> box = p => p.With<BoxCollider>(b => { b.size = new Vector3(2, 2, 2); b.center = Vector3.up; });
		box(Obj("crate", typeof(BoxCollider)).Layer("staticobjects").Tag("prop-wood").At(0, 0, -30));
		box(Obj("barrel", typeof(BoxCollider)).Layer("staticobjects").Tag("prop-metal").At(-8, 0, -30));
		box(Obj("rock", typeof(BoxCollider)).Layer("staticobjects").Tag("prop-rock").At(8, 0, -30));
		// Wire skips any type.field listed here, so these fields stay null instead of getting a
		// placeholder.
		LeaveEmpty.UnionWith(new[] { "WaterTile.reflection", "WaterTile.waterBase", "GameManager.cameraFog", "GameManager.cameraRadar" });
		var water = Obj("water");
		// Two water trees, high and low quality, each ending in one 4000 by 4000 tile on layer
		// "water"; only the high one carries PlanarReflection.
		var hq = Child(Child(water, "waterHQ"), "waterHQTiles", typeof(PlanarReflection), typeof(WaterBase));
		var lq = Child(Child(water, "waterLQ"), "waterLQTiles", typeof(WaterBase));
		foreach (var tiles in new[] { hq, lq })
			Child(tiles, "waterTile", typeof(MeshRenderer), typeof(WaterTile)).At(0, -0.5f, 0).Layer("water").transform.localScale = new Vector3(4000, 1, 4000);
		Obj("uSky", typeof(uSkyManager));

		// cameras: the player's holders get parented to the player by GameManager.initPlayer
		var third = Obj("playerCameraThirdPerson");
		var cam3 = Child(third, "cameraThirdPerson", typeof(Camera), typeof(ProtectCameraFromWallClip)).At(0, 1, -4);
		var first = Obj("playerCameraFirstPerson");
		Child(first, "cameraFirstPerson", typeof(Camera)).At(0, 0.9f, 0.2f);
		Child(first, "cameraScope", typeof(Camera)).At(0, 0.9f, 0.2f).With<Camera>(c => c.fieldOfView = 10);
		Obj("cameraCar", typeof(Camera), typeof(SmoothFollowCar));
		Obj("cameraDie", typeof(Camera), typeof(RotateAndOrbit));
		// Runs before cameraHud is made, so it sets every world camera to skip the HUD layer while
		// the HUD camera keeps its own mask.
		foreach (var c in UnityEngine.Object.FindObjectsOfType<Camera>()) c.cullingMask = worldLayers;
		// Sits at the rig's x of 5000, 10 units back along z; depth 10 draws it after the world
		// cameras, and clearing only depth keeps their picture under the HUD.
		var hudCam = Obj("cameraHud", typeof(Camera)).At(5000, 0, -10)
			.With<Camera>(c => { c.orthographic = true; c.cullingMask = 1 << 9; c.depth = 10; c.clearFlags = CameraClearFlags.Depth; });

		// Must come before the managers: ShopMan, ChatMan and the later MainItems look up hudShop,
		// chatLine0 to chatLine4 and hudInventory by name.
		MainHud();

		// managers
		Obj("GameManager", typeof(GameManager)).With<GameManager>(g =>
		{
			g.waitforinvMax = 20;
			g.cameraHud = hudCam.GetComponent<Camera>();
			g.cameraMain = cam3.GetComponent<Camera>();
			// Bit 8, the "inventory" layer that the item prefabs are put on.
			g.inventoryLayer = 1 << 8;
		});
		Obj("SoundManager", typeof(SoundManager), typeof(AudioListener));
		Obj("AdManager", typeof(AdManager));
		Obj("InappManager", typeof(InappManager));
		Obj("FocusMan", typeof(FocusMan));
		Obj("TalkMan", typeof(TalkMan));
		Obj("ShopMan", typeof(ShopMan)).With<ShopMan>(s =>
		{
			foreach (var group in new[] { "clothing", "weapons", "foodmeds", "extra" })
			{
				// Sorts the item groups of aa.invItems: "hand-gunak47" goes to weapons,
				// "hand-hatchet" to extra, "head-cap" to clothing and "foodmeds-water" to
				// foodmeds; any name starting with neither hand nor foodmeds counts as clothing.
				var items = Array.FindAll(aa.invItems, i => group == "clothing" ? !i.StartsWith("hand") && !i.StartsWith("foodmeds") : group == "weapons" ? i.StartsWith("hand-gun") : group == "foodmeds" ? i.StartsWith("foodmeds") : i.StartsWith("hand") && !i.StartsWith("hand-gun"));
				var gos = Array.ConvertAll(items, i => Hud(GameObject.Find("hudShop"), i, 0, 0));
				// The group name doubles as the field name, so clothing, weapons, foodmeds and
				// extra must each be a public field of ShopMan for GetField to find it.
				typeof(ShopMan).GetField(group).SetValue(s, gos);
			}
		});
		Net("PlayerManager", typeof(PlayerManager));
		Net("DamageMan", typeof(DamageMan));
		Net("SpawnMan", typeof(SpawnMan));
		Net("DayNightMan", typeof(DayNightMan)).With<DayNightMan>(d =>
		{
			d.m_uSkyManager = UnityEngine.Object.FindObjectOfType<uSkyManager>();
			d.dayMultiplier = 0.02f;
			d.sunsetMultiplier = 0.01f;
			d.nightMultiplier = 0.05f;
		});
		Net("MasterManager", typeof(MasterManager));
		// Finds the five chatLine objects that MainHud made; the count of five here matches the
		// lines built there.
		Net("ChatMan", typeof(ChatMan)).With<ChatMan>(c => c.chatButtons = Array.ConvertAll(new[] { 0, 1, 2, 3, 4 }, i => GameObject.Find("chatLine" + i)));
		Net("InvManager", typeof(InvManager));
		Net("RDMan", typeof(RDMan));
		Net("ZombieManager", typeof(ZombieManager));
		Net("VehicleMan", typeof(VehicleMan));
		Obj("timeSinceStart", typeof(timeSinceStart));
		// Run last because they look up objects made above: ZombieManager, RDMan, PlayerManager,
		// InvManager, hudInventory and VehicleMan.
		MainZombies();
		MainItems();
		MainCars();
	}

	// The HUD rig: loading splash, controls, screens (pause, inventory, shop, chat, talk, scope, dead),
	// texts and steering pads, and the chat canvas.
	static void MainHud()
	{
		var rig = Obj("hudRig").At(5000, 0, 0).Layer("hud");
		Hud(rig, "hudLoading", 0, 0);
		Text(rig, "hudLoadingMessage", 0, -2);
		foreach (var t in new[] { "alertMessage", "lastChatMessage", "dieMessage" }) Text(rig, t, 0, 2);
		foreach (var s in new[] { "steerLeftOutline", "steerLeftPad", "steerRightOutline", "steerRightPad" }) Hud(rig, s, 0, 0);
		foreach (var s in new[] { "hudHealthBar", "hudZcoins", "hudAmmo", "hudGas", "hudReticle", "hudDead", "hudBloodFrame", "hudScope" }) Hud(rig, s, 0, 0);
		string[] controls = { "MenuBtn", "InventoryBtn", "ShopBtn", "ChatBtn", "TalkBtn", "CamBtn", "VehicleBtn" };
		// Seven buttons along y=4, 2.5 apart from x=-8, with 3 more after the fifth: TalkBtn lands
		// at 2, CamBtn at 7.5 and VehicleBtn at 10.
		for (int i = 0; i < controls.Length; i++) Btn(rig, controls[i], -8 + 2.5f * i + (i > 4 ? 3 : 0), 4);
		Btn(rig, "JumpBtn", 7, -1);
		Btn(rig, "ScopeBtn", 5, -1);
		Btn(rig, "HeadLightsBtn", 5, -3);
		// FireBtn itself is a plain HUD object with no collider or tag; the three fire buttons
		// stacked on its spot are the ones a tap can hit.
		var fire = Hud(rig, "FireBtn", 7, -3);
		foreach (var f in new[] { "FirePunch", "FireMelee", "FireGun" }) Btn(fire, f, 0, 0);
		var pause = Hud(rig, "hudPause", 0, 0);
		Btn(pause, "resumeGameBtn", 0, 1); Btn(pause, "mainMenuBtn", 0, -1); Btn(pause, "exitGameBtn", 0, -3); Btn(pause, "closePauseBtn", 7, 4);
		var inv = Hud(rig, "hudInventory", 0, 0);
		Btn(inv, "closeInventoryBtn", 7, 4); Btn(inv, "btnRotate", -6, -3); Btn(inv, "btnGotoShop", 6, -3);
		var shop = Hud(rig, "hudShop", 0, 0);
		Btn(shop, "closeShopBtn", 7, 4);
		string[] shopBtns = { "shopClothingBtn", "shopWeaponsBtn", "shopFoodMedsBtn", "shopExtrasBtn", "prevBtn", "nextBtn", "getBtn", "getBtnBig", "shopBuyItemBigBtn", "shopZcoinOption1Btn", "shopZcoinOption2Btn" };
		// Six per row: the first six at y=2 from x=-7 to 3, the rest at y=-2, so shopBuyItemBigBtn
		// (index 8) sits at x=-3.
		for (int i = 0; i < shopBtns.Length; i++) Btn(shop, shopBtns[i], -7 + 2 * (i % 6), i < 6 ? 2 : -2);
		Text(shop, "zcoinsRemaining", 0, 3);
		var chat = Hud(rig, "hudChat", 0, 0);
		Btn(chat, "closeChatBtn", 7, 4); Btn(chat, "BtnSend", 6, -3);
		var talk = Hud(rig, "hudTalk", 0, 0);
		// Plain uGUI Buttons made with Child, so they get no hud layer, tag or collider for the
		// tap ray.
		foreach (var b in new[] { "BtnTalkClose", "BtnSendEmail" }) Child(talk, b, typeof(Button));
		var canvas = Obj("ChatCanvas");
		Child(canvas, "txtMyChat", typeof(Text), typeof(InputField));
		var lines = new GameObject[5];
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i] = Child(canvas, "chatLine" + i);
			Child(lines[i], "txtPlayer", typeof(Text));
			Child(lines[i], "txtChat", typeof(Text));
		}
		Child(canvas, "chatSound", typeof(Toggle)).With<Toggle>(t => t.isOn = true);
		// Builds "menuplayer" before the hud component below looks it up by name.
		MenuPlayer();
		Obj("hud", typeof(hud)).With<hud>(h =>
		{
			h.hudPlayer = GameObject.Find("menuplayer");
			h.BtnMenu = GameObject.Find("MenuBtn"); h.BtnShop = GameObject.Find("ShopBtn"); h.BtnInventory = GameObject.Find("InventoryBtn");
			h.BtnFire = fire; h.BtnFire_punch = GameObject.Find("FirePunch"); h.BtnFire_melee = GameObject.Find("FireMelee"); h.BtnFire_gun = GameObject.Find("FireGun");
			h.BtnJump = GameObject.Find("JumpBtn"); h.BtnVehicle = GameObject.Find("VehicleBtn"); h.BtnScope = GameObject.Find("ScopeBtn");
			h.BtnHeadLights = GameObject.Find("HeadLightsBtn"); h.BtnCam = GameObject.Find("CamBtn"); h.BtnChat = GameObject.Find("ChatBtn"); h.BtnTalk = GameObject.Find("TalkBtn");
		});
	}

	// The "Player" prefab: the moving, animated player with the children the code looks up by name.
	// LocalPlayerMove, playerBounds and the CharacterController stay off until GameManager.initPlayer
	// turns them on for the local player.
	static GameObject Player()
	{
		var p = Obj("Player", typeof(CharacterController), typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioListener), typeof(PhotonView),
			typeof(LocalPlayerMove), typeof(NetworkPlayerMove), typeof(PlayerAnimations), typeof(playerBounds), typeof(playerCollisions)).Tag("Player").Layer("player");
		// The CharacterController and AudioListener start off; the capsule copies the controller's
		// shape, 1.8 high, radius 0.4, centred 0.9 up.
		p.With<CharacterController>(c => { c.center = new Vector3(0, 0.9f, 0); c.height = 1.8f; c.radius = 0.4f; c.enabled = false; })
			.With<CapsuleCollider>(c => { c.center = new Vector3(0, 0.9f, 0); c.height = 1.8f; c.radius = 0.4f; })
			.With<AudioListener>(a => a.enabled = false).With<playerBounds>(b => b.enabled = false);
		var camFocus = Child(p, "CamFocus").At(0, 1.6f, 0);
		var zombieTarget = Child(p, "zombieTarget").At(0, 1, 0);
		Child(p, "playerCarCollider", typeof(BoxCollider)).Layer("playercarcollider").With<BoxCollider>(b => b.enabled = false);
		var remote = Child(p, "remoteCollider", typeof(CapsuleCollider)).Layer("player").With<CapsuleCollider>(c => { c.center = new Vector3(0, 0.9f, 0); c.height = 1.8f; });
		Child(p, "CAMERA");
		Child(Child(p, "turd"), "turdLight", typeof(Light), typeof(turdlite));
		var model = Child(p, "playerModel", typeof(Animation));
		var spine = Child(Child(model, "Armature"), "spine");
		var top = Child(spine, "spine2").At(0, 1.3f, 0);
		Child(top, "BodyHead", typeof(SkinnedMeshRenderer));
		// The hands sit 0.4 to either side and 0.3 forward of spine2; their names and the
		// playerModel/Armature/spine/spine2 chain are what the clip curves below address.
		GameObject[] hands = { Child(top, "leftHandTrigger").At(-0.4f, 0, 0.3f), Child(top, "rightHandTrigger").At(0.4f, 0, 0.3f) };
		// Both With calls add their component: a trigger sphere of radius 0.2 and a punchTrigger
		// with nothing to set.
		foreach (var h in hands) h.Layer("player").With<SphereCollider>(c => { c.isTrigger = true; c.radius = 0.2f; }).With<punchTrigger>(t => { });
		var weapon = Child(hands[1], "weapon");
		// Every item group starting with neither hand nor foodmeds becomes a clothing mesh under
		// playerModel, named after its group.
		foreach (var item in aa.invItems)
			if (!item.StartsWith("hand") && !item.StartsWith("foodmeds")) Child(model, item, typeof(SkinnedMeshRenderer));
		var anim = model.GetComponent<Animation>();
		p.With<PlayerAnimations>(a =>
		{
			a.playerModel = model.transform;
			a.topSpineBone = top.transform;
			// Each public AnimationClip field gets a clip named by the field minus "Animation":
			// punchLeftAnimation gives "punchLeft", 0.6 s long, whose curve moves leftHandTrigger
			// from z 0.3 to 1 at 0.3 s and back by 0.6 s; recoil clips last 0.3 s, hit 0.8 s, the
			// rest 1 s.
			foreach (var f in typeof(PlayerAnimations).GetFields())
			{
				if (f.FieldType != typeof(AnimationClip)) continue;
				string n = f.Name.Replace("Animation", "");
				var clip = new AnimationClip(n, n.StartsWith("punch") ? 0.6f : n.StartsWith("recoil") ? 0.3f : n == "hit" ? 0.8f : 1);
				// punches and the melee swing reach the hand out to a zombie at its stopping distance, and back
				if (n.StartsWith("punch") || n == "hit")
					clip.SetCurve("Armature/spine/spine2/" + (n == "punchLeft" ? "left" : "right") + "HandTrigger", typeof(Transform), "localPosition.z", new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(clip.length / 2, 1), new Keyframe(clip.length, 0.3f)));
				// Added to the model's Animation under the same name, so playing by name and the
				// field refer to one clip.
				anim.AddClip(clip, n);
				f.SetValue(a, clip);
			}
		});
		p.With<LocalPlayerMove>(m =>
		{
			m.enabled = false;
			m.leftHandTrigger = hands[0]; m.rightHandTrigger = hands[1];
			m.spineRotateBone = spine; m.campivot = camFocus;
			m.walkSpeed = 4; m.walkBackSpeed = 3; m.runSpeed = 7; m.strafeSpeed = 3; m.crouchSpeed = 2; m.jumpSpeed = 8;
		});
		p.With<NetworkPlayerMove>(n => { n.zombieTarget = zombieTarget; n.spineRotateBone = spine; n.weaponBone = weapon; n.remoteCollider = remote; });
		// Runs last, when every child above already exists.
		PlayerParts(p);
		return p;
	}
}
