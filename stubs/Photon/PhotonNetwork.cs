// Stand-in for the Photon PUN client (PhotonNetwork, Photon.MonoBehaviour, PhotonView, PhotonPlayer,
// PhotonStream, RoomInfo, RoomOptions, [RPC] ...; Photon can't be had here). Offline mode runs in the
// process; online goes through Net.cs to the server stand-in. Callbacks go to every active
// MonoBehaviour by name, private methods included, as PUN does.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
	}
}

[AttributeUsage(AttributeTargets.Method)]
public class RPC : Attribute { }

public enum PhotonTargets { All, Others, MasterClient, AllBuffered, AllViaServer }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServer }

public class TypedLobby
{
	public string Name = "";
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	public int maxPlayers;
	public bool isVisible = true;
	public bool isOpen = true;
	public ExitGames.Client.Photon.Hashtable customRoomProperties = new ExitGames.Client.Photon.Hashtable();
	public string[] customRoomPropertiesForLobby = new string[0];
}

public class RoomInfo
{
	public string name { get; internal set; }
	public int playerCount { get; internal set; }
	public int maxPlayers { get; internal set; }
	public bool open { get; internal set; } = true;
	public bool visible { get; internal set; } = true;
	public ExitGames.Client.Photon.Hashtable customProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
	public override string ToString() { return "Room: '" + name + "' " + playerCount + "/" + maxPlayers; }
}

public class Room : RoomInfo
{
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public bool isLocal { get; internal set; }
	public string name { get; set; } = "";
	public ExitGames.Client.Photon.Hashtable customProperties { get; internal set; } = new ExitGames.Client.Photon.Hashtable();
	public bool isMasterClient { get { return PhotonNetwork.masterClient == this; } }
	public PhotonPlayer(bool isLocal, int id, string name) { this.isLocal = isLocal; ID = id; this.name = name; }
	public static PhotonPlayer Find(int id) { return PhotonNetwork.players.FirstOrDefault(p => p.ID == id); }
	public override string ToString() { return "#" + ID.ToString("00") + " '" + name + "'" + (isMasterClient ? "(master)" : ""); }
}

public class PhotonMessageInfo
{
	public PhotonPlayer sender { get; internal set; }
	public double timestamp { get; internal set; }
	public PhotonView photonView { get; internal set; }
	public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view) { this.sender = sender; this.timestamp = timestamp; photonView = view; }
	public override string ToString() { return "[PhotonMessageInfo: sender='" + sender + "']"; }
}

public class PhotonStream
{
	internal readonly List<object> data = new List<object>();
	int read;
	public bool isWriting { get; internal set; }
	public int Count { get { return data.Count; } }
	public PhotonStream(bool write, object[] incoming) { isWriting = write; if (incoming != null) data.AddRange(incoming); }
	public void SendNext(object o) { data.Add(o); }
	/// <summary>
	/// Reading past the last item gives null here, where PUN throws, and this stub does not check
	/// isWriting, while PUN logs an error and returns null when reading from a writing stream.
	/// </summary>
	public object ReceiveNext() { return read < data.Count ? data[read++] : null; }
	public object[] ToArray() { return data.ToArray(); }
}

public class PhotonView : UnityEngine.MonoBehaviour
{
	public int viewID;
	public int ownerId;
	public int instantiationId;
	public Component observed;
	public bool isMine { get { return PhotonNetwork.offlineMode || (ownerId == 0 ? PhotonNetwork.isMasterClient : PhotonNetwork.player != null && ownerId == PhotonNetwork.player.ID); } }
	public PhotonPlayer owner { get { return PhotonPlayer.Find(ownerId); } }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.RPC(this, methodName, target, parameters ?? new object[0]);
	}

	public static PhotonView Find(int viewID) { return PhotonNetwork.Views().FirstOrDefault(v => v.viewID == viewID); }
	public override string ToString() { return "View (" + viewID + ") " + gameObject.name; }
}

public static class PhotonNetwork
{
	static bool offline;
	// Switching offline mode on drops a connection that is open or under way, as PUN's setter does.
	public static bool offlineMode { get { return offline; } set { if (value) Net.Reset(); offline = value; } }
	public static bool autoCleanUpPlayerObjects = true;
	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;
	public static bool isMessageQueueRunning = true;
	public static string ServerAddress { get { return offlineMode ? "offline" : Settings.PhotonServer; } }

	internal static PhotonPlayer localPlayer = new PhotonPlayer(true, -1, "");
	internal static readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal static Room currentRoom;
	internal static PhotonPlayer masterClient;
	internal static bool inLobby;
	static int lastViewId;

	public static PhotonPlayer player { get { return localPlayer; } }
	public static PhotonPlayer[] playerList { get { return players.ToArray(); } }
	public static Room room { get { return currentRoom; } }
	public static bool connected { get { return offlineMode || Net.Connected; } }
	/// <summary>
	/// This is the same as connected here, while PUN's connectedAndReady is false while a
	/// connection is still being set up.
	/// </summary>
	public static bool connectedAndReady { get { return connected; } }
	public static bool inRoom { get { return currentRoom != null; } }
	public static bool insideLobby { get { return !offlineMode && inLobby; } }
	/// <summary>
	/// This needs a room even in offline mode, unlike PUN, whose isMasterClient is always true
	/// while offline.
	/// </summary>
	public static bool isMasterClient { get { return inRoom && masterClient == localPlayer; } }
	public static bool isNonMasterClientInRoom { get { return inRoom && !isMasterClient; } }
	public static int countOfRooms { get { return offlineMode ? 0 : Net.Rooms.Count; } }
	public static int countOfPlayers { get { return offlineMode ? 1 : Net.PlayersOnline; } }
	public static int countOfPlayersInRooms { get { return offlineMode ? (inRoom ? 1 : 0) : Net.PlayersInRooms; } }
	/// <summary>
	/// This is local real time since startup, whereas PUN's time is the synchronized server time,
	/// so timestamps from different clients are not on one clock here.
	/// </summary>
	public static double time { get { return Time.realtimeSinceStartup; } }

	static PhotonNetwork() { UnityEngine.Object.staticCaches.Add(Reset); }

	internal static void Callback(string name, params object[] args) { Engine.Broadcast(name, args); }

	internal static IEnumerable<PhotonView> Views()
	{
		foreach (var go in Engine.Objects.ToArray())
			if (!go.destroyed)
				foreach (var v in go.GetComponents<PhotonView>()) yield return v;
	}

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (offlineMode) return false;
		return Net.Connect(gameVersion);
	}

	public static void Disconnect()
	{
		if (offlineMode)
		{
			offlineMode = false;
			LeaveLocal();
			Callback("OnDisconnectedFromPhoton");
			return;
		}
		Net.Disconnect();
	}

	public static RoomInfo[] GetRoomList() { return offlineMode ? new RoomInfo[0] : Net.Rooms.ToArray(); }

	public static bool CreateRoom(string roomName) { return CreateRoom(roomName, new RoomOptions(), TypedLobby.Default); }
	public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		if (offlineMode)
		{
			if (inRoom) return false;
			currentRoom = new Room { name = roomName, playerCount = 1, maxPlayers = options == null ? 0 : options.maxPlayers };
			localPlayer.ID = 1;
			players.Clear(); players.Add(localPlayer);
			masterClient = localPlayer;
			Callback("OnCreatedRoom");
			Callback("OnJoinedRoom");
			return true;
		}
		return Net.Send("create", roomName, options ?? new RoomOptions());
	}

	public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		if (offlineMode) return CreateRoom(roomName, options, lobby);
		return Net.Send("joinorcreate", roomName, options ?? new RoomOptions());
	}

	public static bool JoinRandomRoom()
	{
		// Offline, this stub reports OnPhotonRandomJoinFailed and returns false, unlike PUN, which
		// creates and enters an offline room.
		if (offlineMode) { Callback("OnPhotonRandomJoinFailed"); return false; }
		return Net.Send("joinrandom");
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) return false;
		if (offlineMode) { LeaveLocal(); Callback("OnLeftRoom"); return true; }
		return Net.Send("leave");
	}

	internal static void LeaveLocal()
	{
		currentRoom = null;
		players.Clear();
		masterClient = null;
		localPlayer.ID = -1;
	}

	public static void SetPlayerCustomProperties(ExitGames.Client.Photon.Hashtable props)
	{
		foreach (var k in props.Keys.ToList()) localPlayer.customProperties[k] = props[k];
		if (!offlineMode && inRoom) Net.SendProperties(props);
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (!inRoom) { Debug.LogError("PhotonNetwork.Instantiate " + prefabName + " while not in a room"); return null; }
		int instId = AllocateViewId();
		var go = Spawn(prefabName, position, rotation, localPlayer.ID, instId);
		if (go != null && !offlineMode) Net.SendInstantiate(prefabName, position, rotation, instId);
		return go;
	}

	internal static int AllocateViewId()
	{
		lastViewId++;
		return localPlayer.ID * 1000 + lastViewId;
	}

	// Makes the prefab with its views owned by that player; the first view gets the given ID.
	internal static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, int owner, int instId)
	{
		var prefab = Engine.Prefab(prefabName);
		if (prefab == null) { Debug.LogError("PhotonNetwork.Instantiate can't find the prefab " + prefabName); return null; }
		var go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		int n = 0;
		foreach (var v in go.GetComponentsInChildren<PhotonView>(true))
		{
			v.ownerId = owner;
			v.instantiationId = instId;
			v.viewID = instId + n * 100000;
			n++;
		}
		var info = new PhotonMessageInfo(PhotonPlayer.Find(owner), time, go.GetComponent<PhotonView>());
		foreach (var mb in go.GetComponents<UnityEngine.MonoBehaviour>()) Messages.Send(mb, "OnPhotonInstantiate", info);
		return go;
	}

	// OnPhotonSerializeView of the view's observed component, or of each one on its object (once started).
	internal static void Serialize(PhotonView view, PhotonStream stream, PhotonPlayer sender)
	{
		var info = new PhotonMessageInfo(sender, time, view);
		var observers = view.observed != null ? new Component[] { view.observed } : view.GetComponents<UnityEngine.MonoBehaviour>();
		foreach (var c in observers) if (((UnityEngine.MonoBehaviour)c).started) Messages.Send(c, "OnPhotonSerializeView", stream, info);
	}

	internal static void RPC(PhotonView view, string method, PhotonTargets target, object[] args)
	{
		bool here = target == PhotonTargets.All || target == PhotonTargets.AllBuffered || target == PhotonTargets.AllViaServer
			|| (target == PhotonTargets.MasterClient && (isMasterClient || offlineMode));
		if (!offlineMode && inRoom && !(target == PhotonTargets.MasterClient && isMasterClient)) Net.SendRPC(view, method, target, args);
		if (here) ExecuteRPC(view, method, args, localPlayer);
	}

	// Runs the [RPC] method of that name on the view's object.
	internal static void ExecuteRPC(PhotonView view, string method, object[] args, PhotonPlayer sender)
	{
		if (view == null || view.destroyed) return;
		foreach (var mb in view.gameObject.GetComponents<UnityEngine.MonoBehaviour>())
			foreach (var m in Messages.Find(mb.GetType(), method))
			{
				if (!m.IsDefined(typeof(RPC), true)) continue;
				var ps = m.GetParameters();
				object[] use = args;
				if (ps.Length == args.Length + 1 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
					use = args.Concat(new object[] { new PhotonMessageInfo(sender, time, view) }).ToArray();
				if (ps.Length != use.Length) continue;
				try { m.Invoke(mb, use); }
				catch (System.Reflection.TargetInvocationException e) { Engine.Log("Exception: " + e.InnerException); }
				return;
			}
		Debug.LogError("PhotonView with ID " + view.viewID + " has no method \"" + method + "\" marked with the [RPC] attribute");
	}

	public static string NetworkStatisticsToString() { return "offline=" + offlineMode + " connected=" + connected + " room=" + (currentRoom == null ? "-" : currentRoom.name); }

	internal static void Reset()
	{
		offlineMode = false;
		LeaveLocal();
		inLobby = false;
		lastViewId = 0;
		localPlayer.customProperties = new ExitGames.Client.Photon.Hashtable();
		Net.Reset();
	}
}
