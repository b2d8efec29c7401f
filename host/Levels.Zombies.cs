// The zombies of the "main" level: a group an area (ztown by the first spawn box, the others far off)
// with its centre and waypoints, the zombies in it (zombieNav, ZombieProps, NavMeshAgent, Animation
// with their clips, six audio sources, the right-hand trigger the attack clip swings), three
// textures, the zombie ragdolls (ZombieRD, an Armature rigidbody, the "deadzombie" marker) and the
// player ragdoll prefab RDMan lays down.
using System;
using System.Linq;
using StandIn;
using UnityEngine;

public static partial class Levels
{
	static readonly string[] zombieAreas = { "ztown", "cleo", "cabin1", "farm", "base" };
	static readonly Vector3[] zombieCentres = { new Vector3(0, 0, 60), new Vector3(400, 0, 0), new Vector3(-400, 0, 0), new Vector3(0, 0, -400), new Vector3(400, 0, 400) };

	static partial void MainZombies()
	{
		var zm = GameObject.Find("ZombieManager").GetComponent<ZombieManager>();
		var zombies = new System.Collections.Generic.List<GameObject>();
		for (int a = 0; a < zombieAreas.Length; a++)
		{
			string area = zombieAreas[a];
			var c = zombieCentres[a];
			var points = new Transform[4];
			var wp = Obj("waypoints_" + area);
			for (int i = 0; i < 4; i++) points[i] = Child(wp, "waypoint_" + area + i).At(c.x + (i % 2 * 16 - 8), 0, c.z + (i / 2 * 16 - 8)).transform;
			typeof(ZombieManager).GetField("waypoints_" + area).SetValue(zm, points);
			typeof(ZombieManager).GetField("center_" + area).SetValue(zm, Obj("center_" + area).At(c.x, 0, c.z).transform);
			var group = Obj("zombies_" + area);
			typeof(ZombieManager).GetField("zombies_" + area).SetValue(zm, group);
			for (int i = 0; i < (a == 0 ? 4 : 2); i++)
			{
				var z = Zombie(area + (i % 2 == 0 ? "Male" : "Female") + i, area);
				z.transform.SetParent(group.transform, false);
				z.transform.position = points[i].position;
				zombies.Add(z);
			}
		}
		zm.zombies = zombies.ToArray();
		// Offline, GameManager.Start starts the zombies at once, so their Start comes first (the scene's order).
		var first = zombies.SelectMany(z => z.transform.AllChildren(true)).Select(t => t.gameObject).ToList();
		Engine.Objects.RemoveAll(first.Contains);
		Engine.Objects.InsertRange(0, first);
		zm.zombieTextures = new Texture[3];
		for (int i = 1; i <= 3; i++)
		{
			ZombieRagdoll("zombieRDMale", "zombieRDmale", i);
			ZombieRagdoll("zombieRDFemale", "zombieRDfemale", i);
		}
		var dead = Obj("playerRagdoll", typeof(deadplayer), typeof(SkinnedMeshRenderer)).Tag("deadplayer");
		Engine.MakePrefab(dead);
		GameObject.Find("RDMan").GetComponent<RDMan>().playerRagdoll = dead;
		GameObject.Find("PlayerManager").GetComponent<PlayerManager>().deadMarker = Obj("deadMarker", typeof(MeshRenderer));
	}

	static GameObject Zombie(string name, string area)
	{
		var z = Net("zombie" + name, typeof(Animation), typeof(NavMeshAgent), typeof(CapsuleCollider), typeof(ZombieProps), typeof(zombieNav)).Layer("zombie").Tag("zombie")
			.With<CapsuleCollider>(c => { c.center = new Vector3(0, 0.9f, 0); c.height = 1.8f; c.radius = 0.4f; });
		foreach (var s in new[] { "walk", "attack", "chase", "attackShort", "surprise", "eat" })
		{
			var a = z.AddComponent<AudioSource>();
			a.clip = new AudioClip("zombie-" + s, s.StartsWith("attack") || s == "surprise" ? 1.5f : 4); a.loop = !s.StartsWith("attack") && s != "surprise"; a.playOnAwake = false;
		}
		var skin = Child(z, "zombieSkin", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>();
		var hand = Child(z, "zombieRightHandTrigger", typeof(BoxCollider)).At(0, 1.2f, 0.3f)
			.With<BoxCollider>(b => { b.isTrigger = true; b.size = Vector3.one * 0.25f; b.enabled = false; });
		hand.layer = 2; // Ignore Raycast: shots pass the trigger
		var anim = z.GetComponent<Animation>();
		z.With<ZombieProps>(p => { p.skinMesh = skin; p.zombieArea = area; p.bloodSplatPoint = Child(z, "bloodSplatPoint").At(0, 1.5f, 0).transform; });
		z.With<zombieNav>(n =>
		{
			n.zombieArea = area;
			n.skin = skin;
			n.handTrigger = hand;
			foreach (var f in new[] { "idle", "walk", "walkBack", "run", "hit", "eat" })
			{
				var clip = new AnimationClip("zombie-" + f, f == "hit" ? 1.2f : f == "run" ? 0.8f : f.StartsWith("walk") ? 1.2f : 2);
				anim.AddClip(clip, clip.name);
				typeof(zombieNav).GetField(f + "Animation").SetValue(n, clip);
			}
			// the attack swings the hand out to the player standing at the stopping distance, and back
			n.hitAnimation.SetCurve(hand.name, typeof(Transform), "localPosition.z", new AnimationCurve(new Keyframe(0, 0.3f), new Keyframe(0.6f, 0.9f), new Keyframe(1.2f, 0.3f)));
		});
		return z;
	}

	// A zombie ragdoll, named to match the zombies' "Female" test; ZombieManager numbers and hides it.
	static void ZombieRagdoll(string name, string tag, int i)
	{
		var rd = Obj(name, typeof(ZombieRD)).Tag(tag).Layer("zombieRD").At(0, -50, 0);
		Child(rd, "Armature", typeof(Rigidbody), typeof(BoxCollider)).Layer("zombieRD").With<BoxCollider>(b => { b.center = new Vector3(0, 0.3f, 0); b.size = new Vector3(0.8f, 0.6f, 1.8f); });
		var target = Child(rd, "deadzombie" + tag.Substring(8) + i).Tag("deadzombie");
		rd.With<ZombieRD>(r => { r.ztype = tag.Substring(8); r.skinMesh = Child(rd, "zombieSkin", typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer>(); r.attackTarget = target; r.zombieTarget = target; });
	}
}
