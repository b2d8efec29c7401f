// Stand-in for the game's web API at www.islandapi.example (checkcoupon.php, getzkills.php,
// getpkills.php, setuserdata.php, getNews.php): a small HTTP server on 127.0.0.1 answering from a
// plain data folder (coupons.txt, redeemed.txt, scores.txt, news.txt), in the formats menu.cs reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServer
{
	public class WebApi
	{
		// How many records getzkills.php / getpkills.php return.
		public const int TopCount = 50;

		public string DataDir { get; private set; }
		// The port asked for; after Start() the port listened on (0 asks for a free one).
		public int Port { get; private set; }
		// Base address for WWW (StandIn.Settings.WebApi), valid after Start().
		public string BaseUrl { get { return "http://127.0.0.1:" + Port; } }
		// One line per request; null = quiet (the console program sets Console.WriteLine).
		public Action<string> Log;

		private HttpListener listener;
		private Task loop;
		private readonly object fileLock = new object();

		public WebApi(string dataDir, int port)
		{
			if (string.IsNullOrEmpty(dataDir)) throw new ArgumentException("data folder needed", "dataDir");
			DataDir = Path.GetFullPath(dataDir);
			Port = port;
		}

		public void Start()
		{
			if (listener != null) return;
			if (!Directory.Exists(DataDir)) throw new DirectoryNotFoundException("web API data folder not found: " + DataDir);
			int tries = Port == 0 ? 10 : 1;
			for (int i = 0; ; i++) {
				int port = Port == 0 ? FreePort() : Port;
				HttpListener l = new HttpListener();
				l.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try {
					l.Start();
				} catch (HttpListenerException) {
					l.Close();
					if (i + 1 >= tries) throw;
					continue;
				}
				listener = l;
				Port = port;
				break;
			}
			HttpListener me = listener;
			loop = Task.Run(() => Serve(me));
		}

		public void Stop()
		{
			HttpListener l = listener;
			if (l == null) return;
			listener = null;
			try { l.Stop(); } catch (Exception) { }
			try { l.Close(); } catch (Exception) { }
			try { loop.Wait(2000); } catch (Exception) { }
			loop = null;
		}

		private static int FreePort()
		{
			TcpListener t = new TcpListener(IPAddress.Loopback, 0);
			t.Start();
			int port = ((IPEndPoint)t.LocalEndpoint).Port;
			t.Stop();
			return port;
		}

		private void Serve(HttpListener l)
		{
			while (l.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = l.GetContext();
				} catch (Exception) {
					return; // stopped
				}
				Task.Run(() => Handle(ctx));
			}
		}

		private void Handle(HttpListenerContext ctx)
		{
			int status;
			string body;
			try {
				if (ctx.Request.HttpMethod != "GET" && ctx.Request.HttpMethod != "HEAD") {
					status = 405; body = "method not allowed";
				} else {
					Answer(ctx.Request.Url.AbsolutePath, ParseQuery(ctx.Request.Url.Query), out status, out body);
				}
			} catch (Exception e) {
				status = 500; body = e.Message;
			}
			Action<string> log = Log;
			if (log != null) log("web: " + ctx.Request.HttpMethod + " " + ctx.Request.RawUrl + " -> " + status + " " + body);
			try {
				byte[] b = Encoding.UTF8.GetBytes(body);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "text/plain; charset=utf-8";
				ctx.Response.ContentLength64 = b.Length;
				if (ctx.Request.HttpMethod != "HEAD") ctx.Response.OutputStream.Write(b, 0, b.Length);
				ctx.Response.Close();
			} catch (Exception) {
				// client went away
			}
		}

		// Query values arrive unencoded from the game (the .NET client escapes spaces etc.); decode
		// %xx and '+' anyway. The first value of a repeated name wins.
		public static Dictionary<string, string> ParseQuery(string query)
		{
			Dictionary<string, string> q = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			if (string.IsNullOrEmpty(query)) return q;
			if (query.StartsWith("?")) query = query.Substring(1);
			foreach (string part in query.Split('&')) {
				if (part.Length == 0) continue;
				int eq = part.IndexOf('=');
				string name = WebUtility.UrlDecode(eq < 0 ? part : part.Substring(0, eq));
				string value = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
				if (!q.ContainsKey(name)) q[name] = value;
			}
			return q;
		}

		// The whole API: path and query in, status and body out (tests may call it without HTTP).
		public void Answer(string path, Dictionary<string, string> query, out int status, out string body)
		{
			status = 200;
			switch (path.ToLowerInvariant()) {
			case "/checkcoupon.php":
				body = CheckCoupon(Get(query, "ccode"));
				break;
			case "/getzkills.php":
				body = Top(true);
				break;
			case "/getpkills.php":
				body = Top(false);
				break;
			case "/setuserdata.php":
				body = SetUserData(Get(query, "name"), Get(query, "zkills"), Get(query, "pkills"), out status);
				break;
			case "/getnews.php":
				body = News(out status);
				break;
			default:
				status = 404;
				body = "not found";
				break;
			}
		}

		private static string Get(Dictionary<string, string> q, string name)
		{
			string v;
			return q.TryGetValue(name, out v) ? v : null;
		}

		private string DataFile(string name)
		{
			return Path.Combine(DataDir, name);
		}

		// Lines of a data file without blanks and '#' comments; none if the file is missing.
		private List<string> DataLines(string name)
		{
			string f = DataFile(name);
			List<string> lines = new List<string>();
			if (!File.Exists(f)) return lines;
			foreach (string raw in File.ReadAllLines(f)) {
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				lines.Add(line);
			}
			return lines;
		}

		#region coupons
		// coupons.txt: "CODE TYPE" a line (TYPE 1..5 as menu.processCoupon grants; a line with
		// another type is not a valid coupon); codes match without regard to case. redeemed.txt: the codes used up, one a line (appended).
		// Reply "<status><type>xxx": "1T" valid (now redeemed), "0T" redeemed already, "20" not valid.
		// menu.checkCoupon reads two characters before "xxx", so every reply has two.
		public string CheckCoupon(string code)
		{
			code = (code ?? "").Trim();
			if (code.Length == 0) return "20xxx";
			lock (fileLock) {
				string type = null;
				foreach (string line in DataLines("coupons.txt")) {
					string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
					if (f.Length >= 2 && string.Equals(f[0], code, StringComparison.OrdinalIgnoreCase)) {
						type = f[1];
						break;
					}
				}
				if (type == null || type.Length != 1 || type[0] < '1' || type[0] > '5') return "20xxx";
				foreach (string used in DataLines("redeemed.txt")) {
					if (string.Equals(used, code, StringComparison.OrdinalIgnoreCase)) return "0" + type + "xxx";
				}
				File.AppendAllText(DataFile("redeemed.txt"), code + "\n");
				return "1" + type + "xxx";
			}
		}
		#endregion

		#region scores
		// scores.txt: "name;zkills;pkills" a line, one line per name (the name is kept without the
		// characters ';' and '~', which the reply format uses).
		private class Score
		{
			public string name;
			public int zkills;
			public int pkills;
		}

		private List<Score> ReadScores()
		{
			List<Score> scores = new List<Score>();
			foreach (string line in DataLines("scores.txt")) {
				string[] f = line.Split(';');
				int z, p;
				if (f.Length < 3 || !int.TryParse(f[1].Trim(), out z) || !int.TryParse(f[2].Trim(), out p)) continue;
				string name = f[0].Trim();
				if (name.Length == 0) continue;
				scores.Add(new Score { name = name, zkills = z, pkills = p });
			}
			return scores;
		}

		private void WriteScores(List<Score> scores)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("# name;zkills;pkills  (written by setuserdata.php)\n");
			foreach (Score s in scores) sb.Append(s.name).Append(';').Append(s.zkills).Append(';').Append(s.pkills).Append('\n');
			string f = DataFile("scores.txt");
			string tmp = f + ".tmp";
			File.WriteAllText(tmp, sb.ToString());
			File.Move(tmp, f, true);
		}

		// Clean a player name for storage: no separators of the file or the reply, no line breaks.
		public static string CleanName(string name)
		{
			if (name == null) return "";
			StringBuilder sb = new StringBuilder();
			foreach (char c in name) {
				if (c == ';' || c == '~' || char.IsControl(c)) continue;
				sb.Append(c);
			}
			return sb.ToString().Trim();
		}

		// "name;score~name;score..." highest first (ties by name), at most TopCount records.
		public string Top(bool zombieKills)
		{
			List<Score> scores;
			lock (fileLock) scores = ReadScores();
			IEnumerable<Score> top = scores
				.OrderByDescending(s => zombieKills ? s.zkills : s.pkills)
				.ThenBy(s => s.name, StringComparer.Ordinal)
				.Take(TopCount);
			return string.Join("~", top.Select(s => s.name + ";" + (zombieKills ? s.zkills : s.pkills)));
		}

		// setuserdata.php?name=N&zkills=Z&pkills=P: adds or updates that name's record. Reply "1";
		// 400 with a reason if the name is empty or a count is not a whole number >= 0.
		public string SetUserData(string name, string zkills, string pkills, out int status)
		{
			status = 400;
			name = CleanName(name);
			if (name.Length == 0) return "name missing";
			int z, p;
			if (!int.TryParse((zkills ?? "").Trim(), out z) || z < 0) return "zkills not a count";
			if (!int.TryParse((pkills ?? "").Trim(), out p) || p < 0) return "pkills not a count";
			lock (fileLock) {
				List<Score> scores = ReadScores();
				Score s = scores.FirstOrDefault(x => x.name == name);
				if (s == null) {
					s = new Score { name = name };
					scores.Add(s);
				}
				s.zkills = z;
				s.pkills = p;
				WriteScores(scores);
			}
			status = 200;
			return "1";
		}
		#endregion

		#region news
		// news.txt: first line the news, second line the thanks (raw lines, no comments; a missing
		// second line gives empty thanks). Reply "<news>|<thanks>xxx"; 404 if the file is missing.
		public string News(out int status)
		{
			string f = DataFile("news.txt");
			string[] lines;
			lock (fileLock) {
				if (!File.Exists(f)) {
					status = 404;
					return "no news";
				}
				lines = File.ReadAllLines(f);
			}
			status = 200;
			string news = lines.Length > 0 ? lines[0].Trim() : "";
			string thanks = lines.Length > 1 ? lines[1].Trim() : "";
			// menu.getNews splits at the first '|'; keep the news part free of it.
			return news.Replace('|', '/') + "|" + thanks + "xxx";
		}
		#endregion
	}
}
