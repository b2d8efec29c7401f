// Stand-in for the Unity player's engine loop (Unity can't be had here): the objects of the loaded
// level, the frame loop that sends the lifecycle messages, Invoke, coroutines, level loading through
// the host's level table, and the settings that point the stand-ins at this machine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace StandIn
{
	// Settings, all pointing at this machine; read from the environment.
	public static class Settings
	{
		public static string PhotonServer = Env("GAME_PHOTON_SERVER", "127.0.0.1:5055");
		public static string WebApi = Env("GAME_WEB_API", "http://127.0.0.1:8088");
		public static string PrefsFile = Env("GAME_PREFS_FILE", "playerprefs.txt");
		public static string Platform = Env("GAME_PLATFORM", "LinuxPlayer");

		static string Env(string name, string def)
		{
			string v = Environment.GetEnvironmentVariable(name);
			return string.IsNullOrEmpty(v) ? def : v;
		}
	}

	// The store stand-ins answer unpaid; only test code sets this.
	public static class Stores
	{
		internal static bool Paid;
	}

	public static class Engine
	{
		public const float Step = 0.02f;
		public static readonly List<GameObject> Objects = new List<GameObject>();
		public static readonly List<string> Lines = new List<string>();
		public static readonly Dictionary<string, Action> Levels = new Dictionary<string, Action>();
		public static readonly Dictionary<string, Func<GameObject>> PrefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		public static event Action BeforeUpdate;
		public static event Action AfterFrame;
		// The host's hook that fills the empty fields of newly built objects before they wake.
		public static Action<List<GameObject>> Wire;
		public static bool Quitting;
		public static bool BuildingPrefab;
		public static int FrameCount;
		public static string LoadedLevel = "";
		static string pendingLevel;
		internal static bool building;
		internal static readonly List<UnityEngine.Object> pendingDestroy = new List<UnityEngine.Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		static readonly List<KeyValuePair<float, Action>> later = new List<KeyValuePair<float, Action>>();
		public static TextWriter Out = Console.Out;

		public static void Log(string line)
		{
			lock (Lines) Lines.Add(line);
			Out.WriteLine(line);
		}

		public static void Quit()
		{
			if (Quitting) return;
			Log("Application.Quit");
			foreach (var b in Behaviours()) Messages.Send(b, "OnApplicationQuit");
			PlayerPrefs.Save();
			Quitting = true;
		}

		public static void Later(float seconds, Action action)
		{
			later.Add(new KeyValuePair<float, Action>(UnityEngine.Time.realtimeSinceStartup + seconds, action));
		}

		// Clears everything, for a new run in the same process (tests).
		public static void Reset()
		{
			foreach (var go in Objects.Concat(prefabs.Values).ToList())
				foreach (Transform t in go.transform.AllChildren(true)) { t.gameObject.destroyed = true; foreach (var c in t.gameObject.components) c.destroyed = true; }
			Objects.Clear(); Lines.Clear(); prefabs.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); later.Clear();
			BeforeUpdate = null; AfterFrame = null;
			Quitting = false; FrameCount = 0; LoadedLevel = ""; pendingLevel = null;
			UnityEngine.Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Physics.Reset(); Ticker.all.Clear();
			UnityEngine.Object.staticCaches.ForEach(c => c());
		}

		public static void LoadLevel(string name)
		{
			pendingLevel = name;
		}

		// A prefab is a template GameObject outside the scene; Instantiate clones it.
		public static GameObject Prefab(string name)
		{
			GameObject go;
			if (prefabs.TryGetValue(name, out go) && go != null) return go;
			Func<GameObject> build;
			if (!PrefabBuilders.TryGetValue(name, out build)) return null;
			bool was = building;
			building = true;
			try { go = build(); }
			finally { building = was; }
			MakePrefab(go);
			prefabs[name] = go;
			return go;
		}

		public static void MakePrefab(GameObject go)
		{
			if (Wire != null && !BuildingPrefab) { BuildingPrefab = true; try { Wire(go.transform.AllChildren(true).Select(t => t.gameObject).ToList()); } finally { BuildingPrefab = false; } }
			foreach (Transform t in go.transform.AllChildren(true)) { Objects.Remove(t.gameObject); t.gameObject.isPrefab = true; }
		}

		// Builds objects without waking them; Awake and OnEnable run when the build ends.
		public static void Build(Action build)
		{
			bool was = building;
			building = true;
			var before = new HashSet<GameObject>(Objects);
			try { build(); }
			finally { building = was; }
			if (!was) WakeAll(Objects.Where(o => !before.Contains(o)).ToList());
		}

		static void WakeAll(List<GameObject> objs)
		{
			if (Wire != null) Wire(objs);
			foreach (var go in objs.ToList()) if (!go.destroyed && go.activeInHierarchy) foreach (var c in go.components.ToList()) c.Wake();
		}

		static void DoLoadLevel()
		{
			string name = pendingLevel;
			pendingLevel = null;
			Action build;
			if (!Levels.TryGetValue(name, out build)) { Log("Level '" + name + "' couldn't be loaded because it is not in the level table"); return; }
			foreach (var go in Objects.ToList()) if (go.transform.parent == null && !go.dontDestroy) UnityEngine.Object.DestroyNow(go);
			LoadedLevel = name;
			Build(build);
			// Always passes 0, whereas Unity passes the index of the level just loaded.
			foreach (var b in Behaviours()) Messages.Send(b, "OnLevelWasLoaded", 0);
		}

		public static IEnumerable<MonoBehaviour> Behaviours()
		{
			foreach (var go in Objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.components.ToArray())
				{
					var b = c as MonoBehaviour;
					if (b != null && !b.destroyed && b.enabled && b.awoken) yield return b;
				}
			}
		}

		// Sends a message to every active MonoBehaviour, private methods included.
		public static void Broadcast(string method, params object[] args)
		{
			foreach (var b in Behaviours().ToList()) if (!b.destroyed) Messages.Send(b, method, args);
		}

		public static void Frame()
		{
			if (pendingLevel != null) DoLoadLevel();
			FrameCount++;
			UnityEngine.Time.Advance(Step);
			Input.BeginFrame();
			foreach (var l in later.Where(l => l.Key <= UnityEngine.Time.realtimeSinceStartup).ToList()) {
				later.Remove(l);
				try { l.Value(); }
				catch (Exception e) { Log("Exception: " + e); }
			}
			foreach (var b in Behaviours().ToList()) if (!b.started && !b.destroyed) b.DoStart();
			if (BeforeUpdate != null) BeforeUpdate();
			foreach (var b in Behaviours().ToList()) if (!b.started && !b.destroyed) b.DoStart(); // made by network messages: started before physics, as in Unity
			// Sent once per frame, whereas Unity sends FixedUpdate zero or more times a frame to
			// keep pace with its fixed timestep.
			foreach (var b in Behaviours().ToList()) if (b.started && !b.destroyed && b.IsLive) Messages.Send(b, "FixedUpdate");
			Physics.Step();
			foreach (var b in Behaviours().ToList()) if (b.started && !b.destroyed && b.IsLive) Messages.Send(b, "Update");
			RunInvokes();
			RunCoroutines();
			Ticker.Tick();
			foreach (var b in Behaviours().ToList()) if (b.started && !b.destroyed && b.IsLive) Messages.Send(b, "LateUpdate");
			Camera.RenderAll();
			GUI.BeginFrame();
			// Sent once per frame with no event, whereas Unity calls OnGUI at least twice a frame,
			// once per GUI event such as layout and repaint.
			foreach (var b in Behaviours().ToList()) if (b.started && !b.destroyed && b.IsLive) Messages.Send(b, "OnGUI");
			GUI.EndFrame();
			if (AfterFrame != null) AfterFrame();
			foreach (var o in pendingDestroy.ToList()) { pendingDestroy.Remove(o); UnityEngine.Object.DestroyNow(o); }
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToList())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.target.destroyed) { invokes.Remove(inv); continue; }
				if (UnityEngine.Time.time < inv.time) continue;
				if (!inv.target.gameObject.activeInHierarchy && inv.repeat <= 0) { continue; }
				if (inv.repeat > 0) inv.time += inv.repeat; else invokes.Remove(inv);
				Messages.Send(inv.target, inv.method);
			}
		}

		static void RunCoroutines()
		{
			foreach (var co in coroutines.ToList())
			{
				if (co.done) { coroutines.Remove(co); continue; }
				if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; coroutines.Remove(co); continue; }
				if (co.Waiting()) continue;
				co.Step();
				if (co.done) coroutines.Remove(co);
			}
		}

		// Runs frames for that much game time.
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / Step);
			for (int i = 0; i < frames && !Quitting; i++) Frame();
		}

		public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
	}

	internal class InvokeCall
	{
		public MonoBehaviour target;
		public string method;
		public float time;
		public float repeat;
	}

	// Finds and calls methods by name, as Unity sends its messages (private methods included).
	public static class Messages
	{
		static readonly Dictionary<string, MethodInfo[]> cache = new Dictionary<string, MethodInfo[]>();
		const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static MethodInfo[] Find(Type t, string name)
		{
			string key = t.FullName + "." + name;
			MethodInfo[] ms;
			if (cache.TryGetValue(key, out ms)) return ms;
			var list = new List<MethodInfo>();
			for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
				foreach (var m in b.GetMethods(All | BindingFlags.DeclaredOnly))
					if (m.Name == name && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			ms = list.ToArray();
			cache[key] = ms;
			return ms;
		}

		// Calls the method named on the object; returns false when it has none that takes these args.
		public static bool Send(object target, string name, params object[] args)
		{
			args = args ?? new object[0];
			foreach (var m in Find(target.GetType(), name))
			{
				var ps = m.GetParameters();
				object[] use;
				if (ps.Length == args.Length) use = args;
				else if (ps.Length == 0) use = new object[0];
				else continue;
				bool fits = true;
				for (int i = 0; i < ps.Length; i++)
					if (use[i] != null && !ps[i].ParameterType.IsInstanceOfType(use[i])) fits = false;
				if (!fits) continue;
				object r;
				try { r = m.Invoke(target, use); }
				catch (TargetInvocationException e) { Engine.Log("Exception: " + e.InnerException); return true; }
				var en = r as IEnumerator;
				var mb = target as MonoBehaviour;
				if (en != null && mb != null) mb.StartCoroutine(en);
				return true;
			}
			return false;
		}
	}
}
