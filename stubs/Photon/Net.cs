// Stand-in for the Photon client's connection to the Photon server (Photon can't be had here): online
// mode talks to the server stand-in (stubs/GameServer/PhotonServer.cs) at StandIn.Settings.PhotonServer
// over TCP, one JSON message a line. Messages are read on a background thread and handled in the frame
// loop (Engine.BeforeUpdate), as PUN's message queue does; the views' OnPhotonSerializeView data goes
// out from Engine.AfterFrame at sendRateOnSerialize. Values: int, float, string, bool, Vector3,
// Quaternion, as a type letter and the value.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using StandIn;
using UnityEngine;

internal static class Net
{
	internal static bool Connected;
	internal static readonly List<RoomInfo> Rooms = new List<RoomInfo>();
	internal static int PlayersOnline, PlayersInRooms;
	static TcpClient tcp;
	static StreamWriter writer;
	static readonly ConcurrentQueue<KeyValuePair<TcpClient, string>> inbox = new ConcurrentQueue<KeyValuePair<TcpClient, string>>();
	static float nextSerialize;
	static readonly CultureInfo inv = CultureInfo.InvariantCulture;

	// Starts connecting unless a connection is there or under way; the answer comes in the frame loop.
	internal static bool Connect(string version)
	{
		if (tcp != null) return false;
		Engine.BeforeUpdate -= Dispatch; Engine.BeforeUpdate += Dispatch;
		Engine.AfterFrame -= Serialize; Engine.AfterFrame += Serialize;
		var c = tcp = new TcpClient { NoDelay = true };
		string address = Settings.PhotonServer;
		new Thread(() => Read(c, address, version)) { IsBackground = true, Name = "photon client" }.Start();
		return true;
	}

	static void Read(TcpClient c, string address, string version)
	{
		try
		{
			int colon = address.LastIndexOf(':');
			c.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
			var w = new StreamWriter(c.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
			w.WriteLine(new JsonObject { ["op"] = "hello", ["app"] = version }.ToJsonString());
			var r = new StreamReader(c.GetStream(), Encoding.UTF8);
			string line;
			while ((line = r.ReadLine()) != null) inbox.Enqueue(new KeyValuePair<TcpClient, string>(c, line));
		}
		catch (Exception) { }
		inbox.Enqueue(new KeyValuePair<TcpClient, string>(c, null));
	}

	// Our own side hangs up; OnDisconnectedFromPhoton follows in the next frame.
	internal static void Disconnect()
	{
		if (tcp == null) return;
		Close();
		Engine.Later(0, () => PhotonNetwork.Callback("OnDisconnectedFromPhoton"));
	}

	static void Close()
	{
		try { tcp.Client.Shutdown(SocketShutdown.Both); } catch (Exception) { }
		tcp.Close();
		tcp = null; writer = null; Connected = false;
		Rooms.Clear(); PlayersOnline = PlayersInRooms = 0;
		PhotonNetwork.LeaveLocal();
		PhotonNetwork.inLobby = false;
	}

	internal static void Reset()
	{
		if (tcp != null) Close();
		KeyValuePair<TcpClient, string> m;
		while (inbox.TryDequeue(out m)) { }
	}

	static void Dispatch()
	{
		KeyValuePair<TcpClient, string> m;
		while (PhotonNetwork.isMessageQueueRunning && inbox.TryDequeue(out m))
		{
			if (m.Key != tcp) continue;
			if (m.Value != null) { Handle(JsonNode.Parse(m.Value).AsObject()); continue; }
			bool was = Connected;
			Close();
			if (was) PhotonNetwork.Callback("OnConnectionFail", DisconnectCause.DisconnectByServer);
			else PhotonNetwork.Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
			PhotonNetwork.Callback("OnDisconnectedFromPhoton");
		}
	}

	static void Handle(JsonObject m)
	{
		int from = m["from"] == null ? 0 : (int)m["from"];
		switch ((string)m["op"])
		{
			case "lobby":
				Rooms.Clear();
				foreach (var r in m["rooms"].AsArray())
					Rooms.Add(new RoomInfo { name = (string)r["name"], playerCount = (int)r["n"], maxPlayers = (int)r["max"], open = (bool)r["open"], customProperties = Props(r["props"]) });
				PlayersOnline = (int)m["players"];
				PlayersInRooms = (int)m["inrooms"];
				if (Connected) break;
				Connected = true;
				writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { NewLine = "\n", AutoFlush = true };
				PhotonNetwork.inLobby = true;
				PhotonNetwork.Callback("OnConnectedToPhoton");
				PhotonNetwork.Callback("OnJoinedLobby");
				break;
			case "joined":
				var room = m["room"];
				PhotonNetwork.currentRoom = new Room { name = (string)room["name"], maxPlayers = (int)room["max"], open = (bool)room["open"], customProperties = Props(room["props"]) };
				PhotonNetwork.inLobby = false;
				PhotonNetwork.localPlayer.ID = (int)m["id"];
				PhotonNetwork.players.Clear();
				foreach (var p in m["players"].AsArray())
					PhotonNetwork.players.Add((int)p["id"] == (int)m["id"] ? PhotonNetwork.localPlayer : new PhotonPlayer(false, (int)p["id"], "") { customProperties = Props(p["props"]) });
				PhotonNetwork.currentRoom.playerCount = PhotonNetwork.players.Count;
				PhotonNetwork.masterClient = PhotonPlayer.Find((int)m["master"]);
				if ((bool)m["created"]) PhotonNetwork.Callback("OnCreatedRoom");
				PhotonNetwork.Callback("OnJoinedRoom");
				foreach (var i in m["insts"].AsArray()) Instantiated(i.AsObject());
				break;
			case "fail":
				string what = (string)m["what"];
				PhotonNetwork.Callback(what == "create" ? "OnPhotonCreateRoomFailed" : what == "random" ? "OnPhotonRandomJoinFailed" : "OnPhotonJoinRoomFailed");
				break;
			case "left":
				PhotonNetwork.LeaveLocal();
				PhotonNetwork.inLobby = true;
				PhotonNetwork.Callback("OnLeftRoom");
				break;
			case "enter":
				var newPlayer = new PhotonPlayer(false, from, "") { customProperties = Props(m["props"]) };
				PhotonNetwork.players.Add(newPlayer);
				PhotonNetwork.currentRoom.playerCount = PhotonNetwork.players.Count;
				PhotonNetwork.Callback("OnPhotonPlayerConnected", newPlayer);
				break;
			case "gone":
				var old = PhotonPlayer.Find((int)m["id"]);
				PhotonNetwork.players.Remove(old);
				PhotonNetwork.currentRoom.playerCount = PhotonNetwork.players.Count;
				var master = PhotonPlayer.Find((int)m["master"]);
				if (master != PhotonNetwork.masterClient)
				{
					PhotonNetwork.masterClient = master;
					PhotonNetwork.Callback("OnMasterClientSwitched", master);
				}
				if (PhotonNetwork.autoCleanUpPlayerObjects)
					foreach (var v in PhotonNetwork.Views().Where(v => v.ownerId == old.ID && v.viewID == v.instantiationId).ToList()) UnityEngine.Object.Destroy(v.gameObject);
				PhotonNetwork.Callback("OnPhotonPlayerDisconnected", old);
				break;
			case "props":
				var who = PhotonPlayer.Find(from);
				if (who == null) break;
				var props = Props(m["props"]);
				foreach (var k in props.Keys) who.customProperties[k] = props[k];
				PhotonNetwork.Callback("OnPhotonPlayerPropertiesChanged", (object)new object[] { who, props });
				break;
			case "inst":
				Instantiated(m);
				break;
			case "rpc":
				var view = PhotonView.Find((int)m["view"]);
				string method = (string)m["m"];
				if (view == null) Debug.LogWarning("Received RPC \"" + method + "\" for viewID " + m["view"] + " but this PhotonView does not exist!");
				else PhotonNetwork.ExecuteRPC(view, method, Values(m["a"]), PhotonPlayer.Find(from));
				break;
			case "ser":
				foreach (var s in m["v"].AsArray())
				{
					var sv = PhotonView.Find((int)s["id"]);
					if (sv != null && !sv.isMine) PhotonNetwork.Serialize(sv, new PhotonStream(false, Values(s["d"])), PhotonPlayer.Find(from));
				}
				break;
		}
	}

	static void Instantiated(JsonObject m)
	{
		var pos = (Vector3)Value((string)m["pos"]);
		var rot = (Quaternion)Value((string)m["rot"]);
		PhotonNetwork.Spawn((string)m["prefab"], pos, rot, (int)m["owner"], (int)m["id"]);
	}

	static bool Write(JsonObject m)
	{
		if (writer == null) return false;
		try { writer.WriteLine(m.ToJsonString()); return true; }
		catch (Exception) { return false; }
	}

	// create, joinorcreate, join, joinrandom, leave; the player's properties go along.
	internal static bool Send(string op, string room = null, RoomOptions o = null)
	{
		if (!Connected || (op != "leave" && PhotonNetwork.inRoom)) return false;
		var m = new JsonObject { ["op"] = op, ["name"] = room, ["me"] = Props(PhotonNetwork.player.customProperties) };
		if (o != null)
		{
			m["max"] = o.maxPlayers; m["open"] = o.isOpen; m["visible"] = o.isVisible;
			m["props"] = Props(o.customRoomProperties ?? new ExitGames.Client.Photon.Hashtable());
			m["lobby"] = new JsonArray((o.customRoomPropertiesForLobby ?? new string[0]).Select(k => (JsonNode)k).ToArray());
		}
		return Write(m);
	}

	internal static void SendProperties(ExitGames.Client.Photon.Hashtable props) { Write(new JsonObject { ["op"] = "props", ["props"] = Props(props) }); }

	internal static void SendInstantiate(string prefab, Vector3 pos, Quaternion rot, int instId)
	{
		Write(new JsonObject { ["op"] = "inst", ["prefab"] = prefab, ["pos"] = Code(pos), ["rot"] = Code(rot), ["id"] = instId });
	}

	internal static void SendRPC(PhotonView view, string method, PhotonTargets target, object[] args)
	{
		// Buffered and via-server targets are folded into All or Others here, so nothing is stored
		// for players who join later. In PUN, by contrast, a buffered RPC is kept on the server
		// and replayed to late joiners.
		string t = target == PhotonTargets.MasterClient ? "MasterClient" : target.ToString().StartsWith("All") ? "All" : "Others";
		Write(new JsonObject { ["op"] = "rpc", ["view"] = view.viewID, ["m"] = method, ["t"] = t, ["a"] = Codes(args) });
	}

	// The owned views' OnPhotonSerializeView data, sendRateOnSerialize times a second.
	static void Serialize()
	{
		if (!Connected || !PhotonNetwork.inRoom || Time.realtimeSinceStartup < nextSerialize) return;
		nextSerialize = Time.realtimeSinceStartup + 1f / PhotonNetwork.sendRateOnSerialize;
		var list = new JsonArray();
		foreach (var v in PhotonNetwork.Views().ToList())
		{
			if (!v.isMine) continue;
			var s = new PhotonStream(true, null);
			PhotonNetwork.Serialize(v, s, PhotonNetwork.player);
			if (s.Count > 0) list.Add(new JsonObject { ["id"] = v.viewID, ["d"] = Codes(s.ToArray()) });
		}
		if (list.Count > 0) Write(new JsonObject { ["op"] = "ser", ["v"] = list });
	}

	static JsonObject Props(ExitGames.Client.Photon.Hashtable h)
	{
		var o = new JsonObject();
		// Keys go out as their ToString text and come back as strings. Photon keeps a key's type,
		// but in this stub an int key set on one client reads back as a string key on the others.
		foreach (var kv in h) o[kv.Key.ToString()] = Code(kv.Value);
		return o;
	}

	static ExitGames.Client.Photon.Hashtable Props(JsonNode n)
	{
		var h = new ExitGames.Client.Photon.Hashtable();
		foreach (var kv in n.AsObject()) h[kv.Key] = Value((string)kv.Value);
		return h;
	}

	static JsonArray Codes(object[] values) { return new JsonArray(values.Select(v => (JsonNode)Code(v)).ToArray()); }
	static object[] Values(JsonNode n) { return n.AsArray().Select(v => Value((string)v)).ToArray(); }

	static string F(float f) { return f.ToString("R", inv); }

	/// <summary>
	/// This stub can send only null, int, float, string, bool, Vector3 and Quaternion, and any
	/// other type throws ArgumentException. Photon also serializes types such as byte, short, long,
	/// double, arrays and Hashtable.
	/// </summary>
	static string Code(object o)
	{
		if (o == null) return "n";
		if (o is int) return "i" + ((int)o).ToString(inv);
		if (o is float) return "f" + F((float)o);
		if (o is string) return "s" + o;
		if (o is bool) return (bool)o ? "b1" : "b0";
		if (o is Vector3) { var v = (Vector3)o; return "v" + F(v.x) + "," + F(v.y) + "," + F(v.z); }
		if (o is Quaternion) { var q = (Quaternion)o; return "q" + F(q.x) + "," + F(q.y) + "," + F(q.z) + "," + F(q.w); }
		throw new ArgumentException("Photon can't send a value of type " + o.GetType());
	}

	static object Value(string s)
	{
		string v = s.Substring(1);
		float[] f = s[0] == 'v' || s[0] == 'q' ? v.Split(',').Select(x => float.Parse(x, inv)).ToArray() : null;
		switch (s[0])
		{
			case 'i': return int.Parse(v, inv);
			case 'f': return float.Parse(v, inv);
			case 's': return v;
			case 'b': return v == "1";
			case 'v': return new Vector3(f[0], f[1], f[2]);
			case 'q': return new Quaternion(f[0], f[1], f[2], f[3]);
		}
		return null;
	}
}
