// Stand-in for the Photon server (Photon's servers can't be had here): a TCP server on 127.0.0.1
// that the PUN client stand-in (stubs/Photon/Net.cs) talks to, one JSON message a line. A lobby per
// app version string; rooms with name, max players, open flag and properties (the lobby sees the
// ones named for it); player IDs per room; the master client is the lowest ID. It relays RPCs
// (All/Others/MasterClient), instantiations (kept for late joiners), serialized views and player
// properties; a room ends when its last player leaves. Values stay in the client's encoding.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class PhotonServer
	{
		// The port asked for; after Start() the port listened on (0 asks for a free one).
		public int Port { get; private set; }
		public Action<string> Log;

		private TcpListener listener;
		private readonly object gate = new object();
		private readonly List<Client> clients = new List<Client>();
		private readonly List<Room> rooms = new List<Room>();

		private class Client
		{
			public TcpClient Tcp;
			public StreamWriter Out;
			public string App;
			public Room Room;
			public int Id;
			public JsonObject Props = new JsonObject();
		}

		private class Room
		{
			public string App, Name;
			public int Max, NextId = 1;
			public bool Open = true, Visible = true;
			public JsonObject Props;
			public string[] LobbyKeys;
			public readonly List<Client> Players = new List<Client>();
			public readonly List<JsonObject> Insts = new List<JsonObject>();
			public int Master { get { return Players.Min(p => p.Id); } }
		}

		public PhotonServer(int port) { Port = port; }

		public void Start()
		{
			listener = new TcpListener(IPAddress.Loopback, Port);
			listener.Start();
			Port = ((IPEndPoint)listener.LocalEndpoint).Port;
			TcpListener l = listener;
			new Thread(() => Accept(l)) { IsBackground = true, Name = "photon accept" }.Start();
		}

		public void Stop()
		{
			if (listener == null) return;
			listener.Stop();
			listener = null;
			// a client whose send failed is closed already and leaves in its own thread
			lock (gate) foreach (Client c in clients.ToList()) try { c.Tcp.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
		}

		private void Accept(TcpListener l)
		{
			while (true) {
				TcpClient tcp;
				try { tcp = l.AcceptTcpClient(); } catch (Exception) { return; }
				Client c = new Client { Tcp = tcp, Out = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true } };
				tcp.NoDelay = true;
				tcp.SendTimeout = 5000;
				new Thread(() => Serve(c)) { IsBackground = true, Name = "photon client" }.Start();
			}
		}

		private void Serve(Client c)
		{
			try {
				StreamReader r = new StreamReader(c.Tcp.GetStream(), Encoding.UTF8);
				string line;
				while ((line = r.ReadLine()) != null) {
					JsonObject m = JsonNode.Parse(line).AsObject();
					lock (gate) Handle(c, m);
				}
			} catch (Exception e) {
				Say("photon: dropped a client: " + e.Message);
			}
			lock (gate) {
				if (c.Room != null) Leave(c);
				if (clients.Remove(c)) LobbyChanged(c.App);
			}
			c.Tcp.Close();
		}

		private void Say(string line)
		{
			Action<string> log = Log;
			if (log != null) log(line);
		}

		private void Handle(Client c, JsonObject m)
		{
			string op = (string)m["op"];
			if (op == "hello") {
				c.App = (string)m["app"];
				clients.Add(c);
				Say("photon: a client joined the lobby of " + c.App);
				LobbyChanged(c.App);
				return;
			}
			if (c.App == null) return;
			Room room = c.Room;
			switch (op) {
			case "create":
			case "joinorcreate":
			case "joinrandom":
				Join(c, op, m);
				break;
			case "leave":
				if (room == null) break;
				Leave(c);
				Send(c, new JsonObject { ["op"] = "left" });
				LobbyChanged(c.App);
				break;
			case "props":
				if (room == null) break;
				foreach (KeyValuePair<string, JsonNode> p in m["props"].AsObject()) c.Props[p.Key] = p.Value == null ? null : p.Value.DeepClone();
				Relay(c, m);
				break;
			case "rpc":
				if (room == null) break;
				string t = (string)m["t"];
				if (t == "MasterClient") {
					Client master = room.Players.First(p => p.Id == room.Master);
					m["from"] = c.Id;
					Send(master, m);
				} else {
					Relay(c, m);
				}
				break;
			case "inst":
				if (room == null) break;
				m["owner"] = c.Id;
				room.Insts.Add(m);
				Relay(c, m);
				break;
			case "ser":
				if (room != null) Relay(c, m);
				break;
			}
		}

		private void Join(Client c, string op, JsonObject m)
		{
			string name = (string)m["name"] ?? "";
			Room room = null;
			string fail = null;
			if (c.Room != null) fail = op == "joinrandom" ? "random" : op == "create" ? "create" : "join";
			else if (op == "joinrandom") {
				room = rooms.FirstOrDefault(r => r.App == c.App && r.Open && r.Visible && !Full(r));
				if (room == null) fail = "random";
			} else {
				room = rooms.FirstOrDefault(r => r.App == c.App && r.Name == name);
				if (room != null && op == "create") fail = "create";
				else if (room != null && (!room.Open || Full(room))) fail = "join";
			}
			if (fail != null) {
				Say("photon: " + op + " '" + name + "' failed");
				Send(c, new JsonObject { ["op"] = "fail", ["what"] = fail });
				return;
			}
			bool created = room == null;
			if (created) {
				room = new Room {
					App = c.App, Name = name == "" ? Guid.NewGuid().ToString() : name, Max = (int)m["max"],
					Open = (bool)m["open"], Visible = (bool)m["visible"], Props = m["props"].AsObject().DeepClone().AsObject(),
					LobbyKeys = m["lobby"].AsArray().Select(k => (string)k).ToArray()
				};
				rooms.Add(room);
			}
			c.Room = room;
			c.Id = room.NextId++;
			c.Props = m["me"].AsObject().DeepClone().AsObject();
			room.Players.Add(c);
			Say("photon: player " + c.Id + " " + (created ? "created" : "joined") + " room '" + room.Name + "' (" + room.Players.Count + "/" + room.Max + ")");
			JsonArray players = new JsonArray();
			foreach (Client p in room.Players) players.Add(new JsonObject { ["id"] = p.Id, ["props"] = p.Props.DeepClone() });
			JsonArray insts = new JsonArray();
			foreach (JsonObject i in room.Insts) insts.Add(i.DeepClone());
			Send(c, new JsonObject {
				["op"] = "joined", ["created"] = created, ["id"] = c.Id, ["master"] = room.Master, ["players"] = players, ["insts"] = insts,
				["room"] = new JsonObject { ["name"] = room.Name, ["max"] = room.Max, ["open"] = room.Open, ["props"] = room.Props.DeepClone() }
			});
			Relay(c, new JsonObject { ["op"] = "enter", ["props"] = c.Props.DeepClone() });
			LobbyChanged(c.App);
		}

		private static bool Full(Room r) { return r.Max > 0 && r.Players.Count >= r.Max; }

		// Takes the player out of its room, and its instantiations with it; the last one ends the room.
		private void Leave(Client c)
		{
			Room room = c.Room;
			room.Players.Remove(c);
			room.Insts.RemoveAll(i => (int)i["owner"] == c.Id);
			c.Room = null;
			Say("photon: player " + c.Id + " left room '" + room.Name + "'");
			if (room.Players.Count == 0) {
				rooms.Remove(room);
				Say("photon: room '" + room.Name + "' ended");
				return;
			}
			foreach (Client p in room.Players) Send(p, new JsonObject { ["op"] = "gone", ["id"] = c.Id, ["master"] = room.Master });
		}

		// Sends the message, stamped with the sender's ID, to the others in the sender's room.
		private void Relay(Client from, JsonObject m)
		{
			m["from"] = from.Id;
			foreach (Client p in from.Room.Players) if (p != from) Send(p, m);
		}

		// The room list and counts, to every client of that app version.
		private void LobbyChanged(string app)
		{
			JsonArray list = new JsonArray();
			foreach (Room r in rooms.Where(r => r.App == app && r.Visible)) {
				JsonObject props = new JsonObject();
				foreach (string k in r.LobbyKeys) if (r.Props.ContainsKey(k)) props[k] = r.Props[k] == null ? null : r.Props[k].DeepClone();
				list.Add(new JsonObject { ["name"] = r.Name, ["n"] = r.Players.Count, ["max"] = r.Max, ["open"] = r.Open, ["props"] = props });
			}
			List<Client> all = clients.Where(c => c.App == app).ToList();
			JsonObject m = new JsonObject { ["op"] = "lobby", ["rooms"] = list, ["players"] = all.Count, ["inrooms"] = all.Count(c => c.Room != null) };
			foreach (Client c in all) Send(c, m);
		}

		private void Send(Client c, JsonObject m)
		{
			try {
				c.Out.WriteLine(m.ToJsonString());
			} catch (Exception e) when (e is IOException || e is ObjectDisposedException) {
				c.Tcp.Close();
			}
		}
	}
}
