// Stand-in for Unity's UnityEngine.WWW (Unity can't be had here): a real HTTP GET through .NET's
// HttpClient, started at once in the background; `yield return www` waits until it is done. The
// game's web API host, http://www.islandapi.example, is mapped to StandIn.Settings.WebApi (the web API
// stand-in in stubs/GameServer, by default http://127.0.0.1:8088).
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		const string GameApiHost = "http://www.islandapi.example";
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		volatile bool done;
		string body = "";
		string err;

		public WWW(string url)
		{
			string target = MapUrl(url);
			Task.Run(() => Fetch(target));
		}

		// The body received ("" until done, and when nothing was received).
		public string text { get { return done ? body : ""; } }

		// Null on success; otherwise Unity-like: "404 Not Found", or the connection failure's message.
		public string error { get { return done ? err : null; } }

		public override bool keepWaiting { get { return !done; } }

		// www.islandapi.example -> StandIn.Settings.WebApi; any other URL is fetched as given.
		public static string MapUrl(string url)
		{
			if (url != null && url.StartsWith(GameApiHost, StringComparison.OrdinalIgnoreCase)) {
				string rest = url.Substring(GameApiHost.Length);
				if (rest.Length == 0 || rest[0] == '/' || rest[0] == '?')
					return StandIn.Settings.WebApi.TrimEnd('/') + rest;
			}
			return url;
		}

		async Task Fetch(string url)
		{
			try {
				// Uri escapes what the game leaves unencoded (spaces in a coupon code or a name).
				using (HttpResponseMessage r = await client.GetAsync(new Uri(url)).ConfigureAwait(false)) {
					body = await r.Content.ReadAsStringAsync().ConfigureAwait(false) ?? "";
					if (!r.IsSuccessStatusCode)
						err = (int)r.StatusCode + " " + (string.IsNullOrEmpty(r.ReasonPhrase) ? r.StatusCode.ToString() : r.ReasonPhrase);
				}
			} catch (TaskCanceledException) {
				body = "";
				err = "Request timeout";
			} catch (Exception e) {
				body = "";
				err = string.IsNullOrEmpty(e.Message) ? e.GetType().Name : e.Message;
			}
			done = true;
		}
	}
}
