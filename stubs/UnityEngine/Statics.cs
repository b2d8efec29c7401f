// Stand-in for Unity's static services (Unity can't be had here): Debug, Time (fixed frame step,
// scaled and unscaled), Input (fed by the host), Application (levels through the host's level
// table), PlayerPrefs (kept in a file), Screen, QualitySettings and LayerMask names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Engine.Log(message == null ? "Null" : message.ToString()); }
		public static void Log(object message, Object context) { Log(message); }
		/// <summary>
		/// Warnings and errors print like plain logs here, with no level shown; Unity keeps the
		/// three levels apart.
		/// </summary>
		public static void LogWarning(object message) { Log(message); }
		public static void LogError(object message) { Log(message); }
	}

	public static class Time
	{
		static float scale = 1;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = Engine.Step;
		public static float timeScale { get { return scale; } set { scale = Math.Max(0, value); } }

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * scale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}
		internal static void Reset() { scale = 1; time = 0; deltaTime = 0; unscaledDeltaTime = 0; realtimeSinceStartup = 0; fixedDeltaTime = Engine.Step; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public enum KeyCode
	{
		None, Escape, Menu
	}

	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> down = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly HashSet<string> up = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		static readonly List<KeyValuePair<string, bool>> pending = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>(StringComparer.OrdinalIgnoreCase);
		static Vector3 mouse = new Vector3(Screen.width / 2, Screen.height / 2, 0);
		static Vector3 lastMouse;
		static Touch[] touchList = new Touch[0];

		// Host side: a key or named button goes down or up before the next frame.
		public static void StandInKey(string name, bool isDown) { pending.Add(new KeyValuePair<string, bool>(name, isDown)); }
		public static void StandInMouse(float x, float y) { mouse = new Vector3(x, y, 0); }
		internal static void SetAxis(string name, float value) { axes[name] = value; }

		internal static void BeginFrame()
		{
			down.Clear(); up.Clear();
			var still = new List<KeyValuePair<string, bool>>();
			foreach (var p in pending)
			{
				// a key goes down or up once a frame, so a press and release both show
				if (p.Value ? down.Contains(p.Key) || up.Contains(p.Key) : down.Contains(p.Key)) { still.Add(p); continue; }
				if (p.Value) { if (held.Add(p.Key)) down.Add(p.Key); }
				else if (held.Remove(p.Key)) up.Add(p.Key);
			}
			pending.Clear(); pending.AddRange(still);
			// Touches are built from the Mouse0 key and the mouse position, and only on the
			// Android and iPhone platforms; Unity reports real touches and does not build them
			// from the mouse.
			bool touch = Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer;
			if (touch && (held.Contains("Mouse0") || up.Contains("Mouse0")))
			{
				var t = new Touch { fingerId = 0, position = mouse, deltaPosition = mouse - lastMouse, tapCount = 1 };
				t.phase = down.Contains("Mouse0") ? TouchPhase.Began : up.Contains("Mouse0") ? TouchPhase.Ended : mouse != lastMouse ? TouchPhase.Moved : TouchPhase.Stationary;
				touchList = new[] { t };
			}
			else touchList = new Touch[0];
			lastMouse = mouse;
		}
		internal static void Reset() { held.Clear(); down.Clear(); up.Clear(); pending.Clear(); axes.Clear(); touchList = new Touch[0]; mouse = new Vector3(Screen.width / 2, Screen.height / 2, 0); }

		static string Key(KeyCode k) { return k.ToString(); }
		public static bool GetKey(KeyCode k) { return held.Contains(Key(k)); }
		public static bool GetKey(string k) { return held.Contains(k); }
		public static bool GetKeyUp(KeyCode k) { return up.Contains(Key(k)); }
		public static bool GetKeyUp(string k) { return up.Contains(k); }
		/// <summary>
		/// The name is looked up directly as a held key; Unity maps buttons through the Input
		/// Manager's virtual axes.
		/// </summary>
		public static bool GetButton(string b) { return held.Contains(b); }
		/// <summary>
		/// An axis the host never set reads 0; Unity throws for an axis that is not set up in the
		/// Input Manager.
		/// </summary>
		public static float GetAxis(string a) { float v; return axes.TryGetValue(a, out v) ? v : 0; }
		public static bool GetMouseButton(int b) { return held.Contains("Mouse" + b); }
		public static bool GetMouseButtonDown(int b) { return down.Contains("Mouse" + b); }
		public static bool GetMouseButtonUp(int b) { return up.Contains("Mouse" + b); }
		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int i) { return touchList[i]; }
		public static void ResetInputAxes() { axes.Clear(); down.Clear(); up.Clear(); }
	}

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { RuntimePlatform p; return Enum.TryParse(Settings.Platform, true, out p) ? p : RuntimePlatform.LinuxPlayer; }
		}
		public static string loadedLevelName { get { return Engine.LoadedLevel; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static void Quit() { Engine.Quit(); }
		/// <summary>
		/// Only logs the address; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) { Engine.Log("Application.OpenURL " + url); }
	}

	// Kept in a plain file (Settings.PrefsFile): one "type<TAB>key<TAB>value" a line.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static Dictionary<string, object> Values { get { if (values == null) Reload(); return values; } }

		internal static void Reload()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(Settings.PrefsFile)) return;
			foreach (var line in File.ReadAllLines(Settings.PrefsFile))
			{
				var p = line.Split('\t');
				if (p.Length < 3) continue;
				string v = Unescape(p[2]);
				if (p[0] == "i") values[Unescape(p[1])] = int.Parse(v, CultureInfo.InvariantCulture);
				else if (p[0] == "f") values[Unescape(p[1])] = float.Parse(v, CultureInfo.InvariantCulture);
				else values[Unescape(p[1])] = v;
			}
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s) { return s.Replace("\\r", "\r").Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static void Save()
		{
			var lines = Values.Select(kv => (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Escape(kv.Key) + "\t" +
				Escape(Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
			File.WriteAllLines(Settings.PrefsFile, lines);
		}
		public static void SetInt(string key, int value) { Values[key] = value; }
		public static void SetFloat(string key, float value) { Values[key] = value; }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { object v; return Values.TryGetValue(key, out v) && v is int ? (int)v : def; }
		public static float GetFloat(string key) { return GetFloat(key, 0); }
		public static float GetFloat(string key, float def) { object v; return Values.TryGetValue(key, out v) && v is float ? (float)v : def; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { object v; return Values.TryGetValue(key, out v) && v is string ? (string)v : def; }
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed 1280 by 720 screen; Unity reports the real window or display size.
		/// </summary>
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public enum QualityLevel { Fastest, Fast, Simple, Good }

	public static class QualitySettings
	{
		public static QualityLevel currentLevel { get; set; } = QualityLevel.Good;
		public static int vSyncCount { get; set; }
	}

	public class TouchScreenKeyboard
	{
		public static bool visible { get; set; }
	}

	public struct LayerMask
	{
		// Unity's built-in layers; the host's level table names the game's layers.
		public static readonly string[] Names = new string[32];
		static LayerMask() { Names[0] = "Default"; Names[1] = "TransparentFX"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI"; }

		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? Names[layer] ?? "" : ""; }
		public static int NameToLayer(string name) { return Array.IndexOf(Names, name); }
		public static int GetMask(params string[] names) { int m = 0; foreach (var n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
	}
}
