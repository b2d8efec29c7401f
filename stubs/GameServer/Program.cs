// Stand-in for the game's servers (the Photon server and the web API at www.islandapi.example),
// which can't be had here: one console program listening on 127.0.0.1 only.
//   dotnet run --project stubs/GameServer -- [--web-port N] [--photon-port N] [--data DIR]
// Defaults: web port 8088 (env GAME_WEB_PORT), Photon port 5055 (env GAME_PHOTON_PORT), data folder
// stubs/GameServer/data (env GAME_DATA). Runs until Ctrl+C / SIGTERM.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			int webPort = EnvInt("GAME_WEB_PORT", 8088);
			int photonPort = EnvInt("GAME_PHOTON_PORT", 5055);
			string dataDir = Environment.GetEnvironmentVariable("GAME_DATA");
			for (int i = 0; i < args.Length; i++) {
				string a = args[i];
				string v = i + 1 < args.Length ? args[i + 1] : null;
				if ((a == "--web-port" || a == "--photon-port" || a == "--data") && v == null) return Usage("missing value for " + a);
				if (a == "--web-port") { if (!int.TryParse(v, out webPort)) return Usage("bad port " + v); i++; }
				else if (a == "--photon-port") { if (!int.TryParse(v, out photonPort)) return Usage("bad port " + v); i++; }
				else if (a == "--data") { dataDir = v; i++; }
				else if (a == "-h" || a == "--help") return Usage(null);
				else return Usage("unknown argument " + a);
			}
			dataDir = string.IsNullOrEmpty(dataDir) ? DefaultDataDir() : Path.GetFullPath(dataDir);
			if (dataDir == null || !Directory.Exists(dataDir)) {
				Console.Error.WriteLine("GameServer: data folder not found: " + (dataDir ?? "stubs/GameServer/data") + " (use --data DIR)");
				return 2;
			}

			WebApi web = new WebApi(dataDir, webPort);
			web.Log = Console.WriteLine;
			web.Start();
			Console.WriteLine("GameServer: web API on " + web.BaseUrl + " (data " + dataDir + ")");

			PhotonServer photon = new PhotonServer(photonPort);
			photon.Log = Console.WriteLine;
			photon.Start();
			Console.WriteLine("GameServer: Photon server on 127.0.0.1:" + photon.Port);

			ManualResetEventSlim stop = new ManualResetEventSlim();
			using PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
			using PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
			stop.Wait();

			web.Stop();
			photon.Stop();
			Console.WriteLine("GameServer: stopped");
			return 0;
		}

		private static int Usage(string error)
		{
			if (error != null) Console.Error.WriteLine("GameServer: " + error);
			Console.Error.WriteLine("usage: GameServer [--web-port N] [--photon-port N] [--data DIR]");
			return error == null ? 0 : 1;
		}

		private static int EnvInt(string name, int def)
		{
			int v;
			string s = Environment.GetEnvironmentVariable(name);
			return s != null && int.TryParse(s, out v) ? v : def;
		}

		// The shipped data folder, stubs/GameServer/data: found by walking up from the program's own
		// folder (bin/<cfg>/net10.0) to the project folder, else from the current folder (the repo
		// root or the project folder). Null if none is found. Tests use it to copy the shipped data.
		public static string DefaultDataDir()
		{
			for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) {
				string p = Path.Combine(d.FullName, "stubs", "GameServer", "data");
				if (File.Exists(Path.Combine(d.FullName, "GameServer.csproj")) && Directory.Exists(Path.Combine(d.FullName, "data")))
					return Path.Combine(d.FullName, "data");
				if (Directory.Exists(p)) return p;
			}
			string cwd = Directory.GetCurrentDirectory();
			foreach (string p in new[] { Path.Combine(cwd, "stubs", "GameServer", "data"), Path.Combine(cwd, "data") })
				if (Directory.Exists(p)) return p;
			return null;
		}
	}
}
