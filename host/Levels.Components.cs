// The "components" level: the scene components whose fields, children or neighbours the host's
// `spawn` can't give (a parent, a trigger flag, a prefab, an axis name, a mask, textures).
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static partial class Levels
{
	static void Components()
	{
		Child(Obj("player"), "turd", typeof(Light), typeof(turdlite));
		var icons = Obj("icons", typeof(InventoryIconManager)).With<InventoryIconManager>(m => m.startIcon = "handGun");
		foreach (var name in new[] { "headCap", "handGun", "feetBoots" }) Child(icons, name, typeof(MeshRenderer));
		var ball = Obj("ball", typeof(MeshRenderer));
		Engine.MakePrefab(ball);
		Obj("pool", typeof(ObjectPool)).With<ObjectPool>(p => p.Prefab = ball);
		Obj("scrollbar", typeof(Scrollbar), typeof(InputAxisScrollbar)).With<InputAxisScrollbar>(s => s.axis = "Vertical")
			.With<Scrollbar>(s => s.onValueChanged.AddListener(s.GetComponent<InputAxisScrollbar>().HandleInput));
		Obj("area", typeof(BoxCollider), typeof(zombieAreaTrigger)).With<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(4, 4, 4); });
		Obj("ZombieManager", typeof(PhotonView), typeof(ZombieManager)).With<ZombieManager>(z => z.zombieTextures = new Texture[3]);
		// A networked zombie: its PhotonView has a scene view ID, the same on every client.
		Obj("tzn", typeof(PhotonView), typeof(testzNetwork)).With<PhotonView>(v => v.viewID = 1);
		Obj("ragdoll", typeof(SkinnedMeshRenderer), typeof(ZombieRD)).At(0, 0, -20).With<ZombieRD>(z => z.skinMesh = z.GetComponent<SkinnedMeshRenderer>());
		// A zombie, a wall on its way and the player it chases.
		Obj("ground", typeof(BoxCollider)).Layer("terrain").At(50, -0.5f, 0).With<BoxCollider>(b => b.size = new Vector3(100, 1, 100));
		Obj("wall", typeof(BoxCollider)).Layer("staticobjects").At(47, 1, 10).With<BoxCollider>(b => b.size = new Vector3(8, 2, 1));
		Obj("playerID1", typeof(CapsuleCollider)).Tag("Player").At(50, 1, 30);
		Obj("zombie", typeof(CharacterController), typeof(Rigidbody), typeof(zombieAI)).Layer("zombie").At(50, 1, 0)
			.With<Rigidbody>(r => r.isKinematic = true).With<zombieAI>(z => z.obstacleMask = LayerMask.GetMask("staticobjects"));
	}
}
