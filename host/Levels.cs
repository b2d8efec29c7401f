// Stand-in for the game's Unity scenes and prefabs (scenes can't be had here): the level table in
// its plainest working form. Each level builds its GameObjects with their components, names, tags,
// layers and the inspector values the code needs. A public field of an engine type that the table
// leaves empty is wired to the level's object of the field's name, or gets a blank placeholder
// named after the field; an empty array field gets an empty array. Art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;

public static partial class Levels
{
	static readonly string[] layers = { null, null, null, null, null, null, null, null,
		"inventory", "hud", "player", "playerhead", "terrain", "staticobjects", "vehicles", "vehicledriver",
		"vehiclepassenger", "playercarcollider", "zombie", "zombieRD", "water" };

	// Fields the game fills at run time, which the table leaves empty (type.field).
	public static readonly HashSet<string> LeaveEmpty = new HashSet<string>();

	public static void Register()
	{
		for (int i = 8; i < layers.Length; i++) LayerMask.Names[i] = layers[i];
		Engine.Wire = Wire;
		Engine.Levels["loader"] = Loader;
		Engine.Levels["menu"] = Menu;
		Engine.Levels["testmenu"] = Menu;
		Engine.Levels["main"] = MainLevel;
		Engine.PrefabBuilders["Player"] = Player;
		Engine.Levels["components"] = Components;
	}

	static void Loader()
	{
		Obj("loader", typeof(loader));
		Obj("aa", typeof(aa));
		Obj("photonVars", typeof(photonVars));
	}

	// ---- building helpers ----

	public static GameObject Obj(string name, params Type[] components) { return new GameObject(name, components); }

	public static GameObject Child(GameObject parent, string name, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	public static GameObject At(this GameObject go, float x, float y, float z) { go.transform.localPosition = new Vector3(x, y, z); return go; }
	public static GameObject Layer(this GameObject go, string layer) { go.layer = LayerMask.NameToLayer(layer); return go; }
	public static GameObject Tag(this GameObject go, string tag) { go.tag = tag; return go; }
	public static GameObject Off(this GameObject go) { go.SetActive(false); return go; }

	// Sets up a component of the object (added if it has none).
	public static GameObject With<T>(this GameObject go, Action<T> set) where T : Component
	{
		var c = go.GetComponent<T>() ?? go.AddComponent<T>();
		set(c);
		return go;
	}

	public static T Comp<T>(string objectName) where T : Component { return Runner.Find(objectName).GetComponent<T>(); }

	// ---- placeholders ----

	const BindingFlags Public = BindingFlags.Instance | BindingFlags.Public;

	static bool Engineish(Type t) { return typeof(UnityEngine.Object).IsAssignableFrom(t); }

	static void Wire(List<GameObject> built)
	{
		foreach (var go in built.ToList())
			foreach (var c in go.GetComponents<MonoBehaviour>())
			{
				if (c.GetType().Assembly != typeof(aa).Assembly) continue;
				foreach (var f in c.GetType().GetFields(Public))
				{
					if (LeaveEmpty.Contains(c.GetType().Name + "." + f.Name)) continue;
					var t = f.FieldType;
					if (t.IsArray && Engineish(t.GetElementType()))
					{
						var arr = (Array)f.GetValue(c);
						if (arr == null) { f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0)); continue; }
						for (int i = 0; i < arr.Length; i++)
							if ((UnityEngine.Object)arr.GetValue(i) == null) arr.SetValue(Placeholder(go, f.Name + i, t.GetElementType()), i);
					}
					else if (Engineish(t) && (UnityEngine.Object)f.GetValue(c) == null)
						f.SetValue(c, Placeholder(go, f.Name, t));
				}
			}
	}

	// The object of that name in the owner's prefab or in the level, else a new blank one.
	static UnityEngine.Object Placeholder(GameObject owner, string name, Type t)
	{
		if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject))
		{
			var asset = (UnityEngine.Object)Activator.CreateInstance(t);
			asset.name = name;
			return asset;
		}
		var root = owner.transform.root;
		var found = root.AllChildren(true).Select(x => x.gameObject).FirstOrDefault(x => x.name == name);
		bool prefab = Engine.BuildingPrefab || !Engine.Objects.Contains(root.gameObject);
		if (found == null && !prefab) found = Engine.Objects.FirstOrDefault(x => x.name == name && x != null);
		if (found == null)
		{
			found = new GameObject(name);
			if (prefab) found.transform.SetParent(root, false);
		}
		if (t == typeof(GameObject)) return found;
		return found.GetComponent(t) ?? found.AddComponent(t);
	}
}
