// The start: a stand-in for the Unity player (Unity can't be had here). It loads the first level,
// "loader", runs frames and reads commands from a script file or, with none, from stdin (then the
// game runs in real time between commands).  Usage: host [--fast] [script]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using StandIn;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		bool fast = false;
		string script = null;
		foreach (var a in args)
		{
			if (a == "--fast") fast = true;
			else script = a;
		}
		var runner = new Runner(fast);
		runner.Boot();
		if (script != null) runner.RunLines(File.ReadAllLines(script));
		else
		{
			var lines = new BlockingCollection<string>();
			var reader = new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true };
			reader.Start();
			while (!runner.Done && !lines.IsCompleted)
			{
				string line;
				if (lines.TryTake(out line)) runner.Run(line);
				else runner.Frame();
			}
		}
		PlayerPrefs.Save();
		return 0;
	}
}
