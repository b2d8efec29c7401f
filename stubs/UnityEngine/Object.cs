// Stand-in for Unity's object model (Unity can't be had here): Object, GameObject, Component,
// Behaviour and Transform keep their state (hierarchy, active flags, names, tags, layers,
// components) and Instantiate clones an object with its children and components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
	public class Object
	{
		internal static readonly List<Action> staticCaches = new List<Action>();
		static int nextId = 1;
		internal readonly int id = nextId++;
		internal bool destroyed;
		string _name = "";

		public virtual string name { get { return _name; } set { _name = value ?? ""; } }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return id; }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && destroyed); }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static void Destroy(Object o) { Destroy(o, 0); }
		public static void Destroy(Object o, float t)
		{
			if (IsNull(o)) return;
			if (t <= 0) { if (!Engine.pendingDestroy.Contains(o)) Engine.pendingDestroy.Add(o); }
			else Engine.Later(t, () => { if (!IsNull(o)) DestroyNow(o); });
		}

		/// <summary>
		/// Destroying a Transform passes without effect or message here; Unity logs an error that a
		/// Transform component can't be destroyed.
		/// </summary>
		internal static void DestroyNow(Object o)
		{
			var go = o as GameObject;
			var c = o as Component;
			if (go != null)
			{
				foreach (Transform t in go.transform.AllChildren(true).Reverse())
				{
					var g = t.gameObject;
					if (g.destroyed) continue;
					foreach (var comp in g.components.ToList()) comp.OnDestroyed();
					g.destroyed = true;
					Engine.Objects.Remove(g);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			}
			else if (c != null && !(c is Transform))
			{
				c.OnDestroyed();
				c.gameObject.components.Remove(c);
			}
		}

		public static void DontDestroyOnLoad(Object o)
		{
			var go = o as GameObject ?? (o as Component)?.gameObject;
			// An object below the root marks its whole root here; Unity logs a warning that
			// DontDestroyOnLoad only works for root objects and doesn't apply it.
			if (go != null) go.transform.root.gameObject.dontDestroy = true;
		}

		public static Object Instantiate(Object original) { return Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null, null); }

		static Object Clone(Object original, Vector3? pos, Quaternion? rot)
		{
			var srcGo = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<object, object>();
			var copy = CopyTree(srcGo, null, map);
			foreach (var pair in map.ToList()) if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			if (pos.HasValue) copy.transform.position = pos.Value;
			if (rot.HasValue) copy.transform.rotation = rot.Value;
			if (!Engine.building) foreach (Transform t in copy.transform.AllChildren(true)) if (t.gameObject.activeInHierarchy) foreach (var c in t.gameObject.components.ToList()) c.Wake();
			object result;
			map.TryGetValue(original, out result);
			return (Object)result;
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			// A source already ending in "(Clone)" keeps its name here, while Unity appends the
			// suffix again, so a copy of "X(Clone)" becomes "X(Clone)(Clone)"; child objects keep
			// their names in both.
			var go = new GameObject(src.name.EndsWith("(Clone)") || parent != null ? src.name : src.name + "(Clone)");
			go.tag = src.tag; go.layer = src.layer; go.activeSelf = src.activeSelf;
			map[src] = go; map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (var c in src.components) if (!(c is Transform)) map[c] = go.AddComponentNoWake(c.GetType());
			foreach (Transform child in src.transform.children.ToList()) CopyTree(child.gameObject, go.transform, map);
			return go;
		}

		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
				foreach (var f in t.GetFields(Fields | BindingFlags.DeclaredOnly))
				{
					// Every instance field up to Object is copied, private and non-serialized ones
					// included, skipping only readonly fields and fields marked NonCloned; Unity
					// copies only serialized fields and leaves the others at their initial values.
					if (f.IsInitOnly || f.IsDefined(typeof(NonCloned), false)) continue;
					f.SetValue(dst, Remap(f.GetValue(src), map));
				}
			var c = dst as Component;
			if (c != null) c.AfterClone(src as Component);
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			var arr = v as Array;
			if (arr != null && arr.GetType().GetElementType().IsSubclassOf(typeof(Object)))
			{
				var a = (Array)arr.Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Remap(a.GetValue(i), map), i);
				return a;
			}
			// Each Material reached this way gets its own copy here, where Unity's clone keeps
			// referencing the same material asset; and only direct references to cloned objects
			// and arrays of Object subclasses are remapped, so lists and plain class instances
			// stay shared with the source, unlike Unity, which copies serializable lists and
			// classes and remaps references inside them.
			if (v is Material) return new Material((Material)v);
			return v;
		}

		public static Object FindObjectOfType(Type type)
		{
			foreach (var go in Engine.Objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object[] FindObjectsOfType(Type type)
		{
			var list = new List<Object>();
			foreach (var go in Engine.Objects.ToArray())
				if (!go.destroyed && go.activeInHierarchy)
					foreach (var c in go.components) if (type.IsInstanceOfType(c) && !c.destroyed) list.Add(c);
			return list.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
	}

	// Marks a component field that Instantiate leaves at its default in the copy.
	[AttributeUsage(AttributeTargets.Field)]
	public class NonCloned : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool dontDestroy;
		internal bool isPrefab;
		/// <summary>
		/// Any string is taken as a tag here; Unity throws when a tag that isn't defined in its tag
		/// list is set.
		/// </summary>
		public string tag = "Untagged";
		/// <summary>
		/// Any int is taken here; Unity logs an error and keeps the old layer for values outside 0
		/// to 31.
		/// </summary>
		public int layer;
		public readonly Transform transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			transform = new Transform();
			transform.gameObject = this;
			components.Add(transform);
			Engine.Objects.Add(this);
		}
		public GameObject(string name, params Type[] types) : this(name)
		{
			foreach (var t in types) AddComponent(t);
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return activeSelfFlag; } internal set { activeSelfFlag = value; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isPrefab) return false;
				for (var t = transform; t != null; t = t.parent) if (!t.gameObject.activeSelfFlag) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			bool was = activeInHierarchy;
			activeSelfFlag = value;
			bool now = activeInHierarchy;
			if (was == now || Engine.building) return;
			foreach (Transform t in transform.AllChildren(false))
				foreach (var c in t.gameObject.components.ToList())
				{
					if (now) c.Wake(); else c.Sleep();
				}
		}
		public void SetActiveRecursively(bool value)
		{
			foreach (Transform t in transform.AllChildren(true).Reverse()) t.gameObject.SetActive(value);
		}

		public Component AddComponent(Type type)
		{
			var c = AddComponentNoWake(type);
			if (!Engine.building && activeInHierarchy) c.Wake();
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		internal Component AddComponentNoWake(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			c.OnAdded();
			return c;
		}

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string method) { SendMessage(method, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, object value) { SendMessage(method, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string method, SendMessageOptions options) { SendMessage(method, null, options); }
		public void SendMessage(string method, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (var c in components.ToList())
				if (c is MonoBehaviour && !c.destroyed)
					any |= value == null ? Messages.Send(c, method) : Messages.Send(c, method, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + method + " has no receiver!");
		}

		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				var parts = name.Trim('/').Split('/');
				foreach (var root in Engine.Objects.Where(o => o.transform.parent == null && o.name == parts[0] && o.activeInHierarchy).ToList())
				{
					var t = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1) return root;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return Engine.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
		}
		/// <summary>
		/// A tag that isn't defined just finds nothing in these two searches, unlike Unity, which
		/// throws for an undefined tag.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return Engine.Objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.Objects.Where(o => o.tag == tag && o.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		internal bool awoken;

		internal virtual void OnAdded() { }
		internal virtual void AfterClone(Component source) { }
		internal virtual void Wake() { awoken = true; }
		internal virtual void Sleep() { }
		internal virtual void OnDestroyed() { destroyed = true; }

		public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
			return default(T);
		}
		public void SendMessage(string method) { gameObject.SendMessage(method); }
		public void SendMessage(string method, object value) { gameObject.SendMessage(method, value); }
		public void SendMessage(string method, SendMessageOptions options) { gameObject.SendMessage(method, options); }
		public void SendMessage(string method, object value, SendMessageOptions options) { gameObject.SendMessage(method, value, options); }
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value) return;
				_enabled = value;
				if (awoken && gameObject.activeInHierarchy) { if (value) Enabled(); else Disabled(); }
			}
		}
		public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
		internal bool IsLive { get { return _enabled && !destroyed && gameObject.activeInHierarchy; } }
		internal virtual void Enabled() { }
		internal virtual void Disabled() { }
		internal override void Wake()
		{
			base.Wake();
			if (_enabled) Enabled();
		}
		internal override void Sleep() { if (_enabled) Disabled(); }
	}

	public enum Space { World, Self }

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lpos = Vector3.zero;
		Quaternion lrot = Quaternion.identity;
		Vector3 lscale = Vector3.one;

		public Transform parent
		{
			get { return parentT; }
			set { SetParent(value, true); }
		}
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 wp = position; Quaternion wr = rotation;
			bool was = gameObject.activeInHierarchy;
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
			if (worldPositionStays) { position = wp; rotation = wr; }
			bool now = gameObject.activeInHierarchy;
			if (was != now && !Engine.building)
				foreach (Transform t in AllChildren(false)) foreach (var c in t.gameObject.components.ToList()) { if (now) c.Wake(); else c.Sleep(); }
		}
		public Transform root { get { var t = this; while (t.parentT != null) t = t.parentT; return t; } }
		public Transform GetChild(int i) { return children[i]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		// This transform and all below it, depth first; inactive branches only when asked.
		public IEnumerable<Transform> AllChildren(bool includeInactive)
		{
			yield return this;
			foreach (var c in children.ToList())
				if (includeInactive || c.gameObject.activeSelf)
					foreach (var d in c.AllChildren(includeInactive)) yield return d;
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (var part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}

		public new T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return AllChildren(includeInactive).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
		}

		public Vector3 localPosition { get { return lpos; } set { lpos = value; } }
		public Quaternion localRotation { get { return lrot; } set { lrot = value; } }
		public Vector3 localScale { get { return lscale; } set { lscale = value; } }
		public Vector3 localEulerAngles { get { return lrot.eulerAngles; } set { lrot = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return parentT == null ? lpos : parentT.TransformPoint(lpos); }
			set { lpos = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? lrot : parentT.rotation * lrot; }
			set { lrot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { var s = lscale; for (var t = parentT; t != null; t = t.parentT) s = Vector3.Scale(s, t.lscale); return s; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

		public Vector3 TransformPoint(Vector3 p) { var w = rotation * Vector3.Scale(p, lossyScale) + position; return w; }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var s = lossyScale;
			var v = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z);
		}
		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection(float x, float y, float z) { return rotation * new Vector3(x, y, z); }

		public void Translate(Vector3 v) { Translate(v, Space.Self); }
		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate(Vector3 v, Space space) { position += space == Space.Self ? rotation * v : v; }
		public void Rotate(Vector3 euler) { Rotate(euler, Space.Self); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
		public void Rotate(float x, float y, float z, Space space) { Rotate(new Vector3(x, y, z), space); }
		public void Rotate(Vector3 euler, Space space)
		{
			var q = Quaternion.Euler(euler);
			if (space == Space.Self) lrot = lrot * q;
			else rotation = q * rotation;
		}
		public void Rotate(Vector3 axis, float angle) { lrot = lrot * Quaternion.AngleAxis(angle, axis); }
		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Transform target, Vector3 up) { LookAt(target.position, up); }
		public void LookAt(Vector3 target) { LookAt(target, Vector3.up); }
		public void LookAt(Vector3 target, Vector3 up)
		{
			var d = target - position;
			if (d.sqrMagnitude > 1e-10f) rotation = Quaternion.LookRotation(d, up);
		}
	}
}
