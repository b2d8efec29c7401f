// Stand-in for the Unity player's side of a run (Unity can't be had here): boots the first level,
// runs frames and carries out the commands of a script (README lists them), as the player, its
// input devices and the scene designer would.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public class Runner
{
	readonly bool fast;
	readonly Stopwatch clock = Stopwatch.StartNew();
	double gameSeconds;

	public Runner(bool fast) { this.fast = fast; }

	public bool Done { get { return Engine.Quitting; } }

	public void Boot()
	{
		Levels.Register();
		Application.LoadLevel("loader");
		Frame();
	}

	// One frame; paced at real time unless fast.
	public void Frame()
	{
		Engine.Frame();
		gameSeconds += Engine.Step;
		if (fast) return;
		double ahead = gameSeconds - clock.Elapsed.TotalSeconds;
		if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
		else if (ahead < -0.5) gameSeconds = clock.Elapsed.TotalSeconds;
	}

	public void Wait(float seconds)
	{
		int frames = (int)Math.Round(seconds / Engine.Step);
		for (int i = 0; i < frames && !Done; i++) Frame();
	}

	public void RunLines(IEnumerable<string> lines)
	{
		foreach (var line in lines)
		{
			if (Done) return;
			Run(line);
		}
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	// Carries out one command line.
	public void Run(string line)
	{
		line = line.Trim();
		if (line == "" || line.StartsWith("#")) return;
		var parts = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string rest(int i) { return string.Join(" ", parts.Skip(i)); }
		try
		{
			switch (parts[0])
			{
				case "wait": Wait(F(parts[1])); break;
				case "call": Call(parts[1], parts[2], parts.Length > 3 ? rest(3) : null); break;
				case "click": Click(Need(parts[1])); break;
				case "type": Type(Need(parts[1]), parts.Length > 2 ? rest(2) : ""); break;
				case "tap": Tap(Need(parts[1])); break;
				case "mouse":
					Input.StandInMouse(F(parts[1]), F(parts[2]));
					if (parts.Length > 3) Input.StandInKey("Mouse0", parts[3] == "down");
					break;
				case "key": Input.StandInKey(parts[1], parts.Length < 3 || parts[2] == "down"); break;
				case "axis": Engine.SetAxis(parts[1], F(parts[2])); break;
				case "gui": GUI.StandInClick(rest(1)); break;
				case "print": Print(parts); break;
				case "spawn": Spawn(parts[1], parts.Skip(2)); break;
				case "move":
					var moved = Need(parts[1]).transform;
					moved.position = new Vector3(F(parts[2]), F(parts[3]), F(parts[4]));
					if (parts.Length > 5) moved.eulerAngles = new Vector3(0, F(parts[5]), 0);
					break;
				case "level": Application.LoadLevel(parts[1]); Frame(); break;
				case "quit": Engine.Quit(); break;
				default: Engine.Log("host: unknown command: " + line); break;
			}
		}
		catch (Exception e) when (!(e is ThreadAbortException))
		{
			Engine.Log("host: " + line + ": " + e.Message);
		}
	}

	// An object by name (active first, then inactive), or the first holding a component of that type.
	public static GameObject Find(string name)
	{
		var objs = Engine.Objects.Where(o => o != null).ToList();
		if (name.EndsWith("*")) // NAME* : the active one starting so nearest the main camera (items named "group:XXXX")
			return objs.Where(o => o.activeInHierarchy && o.name.StartsWith(name.TrimEnd('*')))
				.OrderBy(o => Camera.main == null ? 0 : (o.transform.position - Camera.main.transform.position).sqrMagnitude).FirstOrDefault();
		return objs.FirstOrDefault(o => o.name == name && o.activeInHierarchy)
			?? objs.FirstOrDefault(o => o.name == name)
			?? objs.FirstOrDefault(o => o.activeInHierarchy && o.GetComponents<Component>().Any(c => c.GetType().Name == name))
			?? objs.FirstOrDefault(o => o.GetComponents<Component>().Any(c => c.GetType().Name == name));
	}

	static GameObject Need(string name)
	{
		var go = Find(name);
		if (go == null) throw new Exception("no object " + name);
		return go;
	}

	// As a tap on it: a Toggle flips, a Button invokes its onClick.
	static void Click(GameObject go)
	{
		var toggle = go.GetComponent<Toggle>();
		if (toggle != null) toggle.isOn = !toggle.isOn;
		else go.GetComponent<Button>().onClick.Invoke();
	}

	// As a uGUI event wired in the editor calls a public method, with its argument; the store's
	// purchase callbacks are the store's answer alone.
	void Call(string objName, string method, string arg)
	{
		if (method.StartsWith("successPurchase_")) throw new Exception(method + " is the store's answer alone");
		var go = Need(objName);
		foreach (var mb in go.GetComponents<UnityEngine.MonoBehaviour>())
			foreach (var m in Messages.Find(mb.GetType(), method).Where(m => m.IsPublic))
			{
				var ps = m.GetParameters();
				var words = arg == null ? new string[0] : ps.Length > 1 ? arg.Split(' ') : new[] { arg };
				if (ps.Length != words.Length) continue;
				object[] args = ps.Select((p, i) => Arg(p.ParameterType, words[i])).ToArray();
				Messages.Send(mb, method, args);
				return;
			}
		throw new Exception(objName + " has no public method " + method);
	}

	static object Arg(System.Type t, string s)
	{
		if (t == typeof(int)) return int.Parse(s);
		if (t == typeof(float)) return F(s);
		if (t == typeof(bool)) return bool.Parse(s);
		if (t == typeof(GameObject)) return Need(s);
		var v = t == typeof(Vector3) || t == typeof(Quaternion) ? s.Split(',').Select(F).ToArray() : null;
		if (t == typeof(Vector3)) return new Vector3(v[0], v[1], v[2]);
		if (t == typeof(Quaternion)) return Quaternion.Euler(v[0], v[1], v[2]);
		return s;
	}

	static void Type(GameObject go, string text)
	{
		var field = go.GetComponent<InputField>();
		if (field != null) { field.text = text; return; }
		var slider = go.GetComponent<Slider>();
		if (slider != null) { slider.value = F(text); return; }
		go.GetComponent<Text>().text = text;
	}

	// Presses and releases the mouse at the object's screen point, seen by the camera drawing its layer.
	void Tap(GameObject go)
	{
		var cam = UnityEngine.Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled && (c.cullingMask & (1 << go.layer)) != 0)
			.OrderByDescending(c => c.depth).FirstOrDefault();
		if (cam == null) throw new Exception("no camera draws layer " + go.layer);
		var p = cam.WorldToScreenPoint(go.transform.position);
		Input.StandInMouse(p.x, p.y);
		Input.StandInKey("Mouse0", true);
		Frame();
		Input.StandInKey("Mouse0", false);
		Frame();
	}

	static void Print(string[] parts)
	{
		var go = Need(parts[1]);
		if (parts.Length < 4)
		{
			Engine.Log("> " + go.name + " position=" + go.transform.position + " active=" + go.activeInHierarchy);
			return;
		}
		var comp = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == parts[2]);
		if (comp == null) throw new Exception(go.name + " has no " + parts[2]);
		Engine.Log("> " + go.name + "." + parts[2] + "." + parts[3] + " = " + Show(parts[3].Split('.').Aggregate((object)comp, Member)));
	}

	public static object Member(object o, string name)
	{
		const BindingFlags all = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
		for (var t = o.GetType(); t != null; t = t.BaseType)
		{
			var f = t.GetField(name, all | BindingFlags.DeclaredOnly);
			if (f != null) return f.GetValue(o);
			var p = t.GetProperty(name, all | BindingFlags.DeclaredOnly);
			if (p != null) return p.GetValue(o);
		}
		throw new Exception(o.GetType().Name + " has no member " + name);
	}

	static string Show(object v)
	{
		if (v == null) return "null";
		var arr = v as Array;
		if (arr != null) return "[" + string.Join(", ", arr.Cast<object>().Select(Show)) + "]";
		return Convert.ToString(v, CultureInfo.InvariantCulture);
	}

	// As a scene designer adding an object: the components by type name.
	static void Spawn(string name, IEnumerable<string> types)
	{
		var all = new[] { typeof(aa).Assembly, typeof(GameObject).Assembly }.SelectMany(a => a.GetTypes()).ToList();
		var comps = types.Select(tn => all.FirstOrDefault(x => x.Name == tn || x.FullName == tn) ?? throw new Exception("no component type " + tn)).ToArray();
		Engine.Build(() => new GameObject(name, comps));
	}
}
