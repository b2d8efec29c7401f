// Test helper: one run of the game in this process, through the host's own level table, engine
// and command runner, with its own PlayerPrefs file.
using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameRun
{
	public readonly Runner Runner = new Runner(true);
	public readonly string Prefs;

	public GameRun(string prefs = null, string platform = "LinuxPlayer")
	{
		Prefs = prefs ?? Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		Settings.PrefsFile = Prefs;
		Settings.Platform = platform;
		Engine.Out = TextWriter.Null;
		Engine.Reset();
		Runner.Boot();
	}

	public GameRun Run(string script)
	{
		Runner.RunLines(script.Split('\n'));
		return this;
	}

	public static T Comp<T>(string objectName) where T : Component { return Runner.Find(objectName).GetComponent<T>(); }
	public static object Member(string objectName, string component, string member)
	{
		var go = Runner.Find(objectName);
		return Runner.Member(go.GetComponents<Component>().First(c => c.GetType().Name == component), member);
	}

	public bool Logged(string text) { lock (Engine.Lines) return Engine.Lines.Any(l => l.Contains(text)); }

	// No exception and no refused host command in the run so far.
	public void Clean()
	{
		lock (Engine.Lines) Assert.DoesNotContain(Engine.Lines, l => l.StartsWith("Exception") || l.StartsWith("host:"));
	}
}
