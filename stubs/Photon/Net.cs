// Stand-in for the Photon client's connection to the Photon server (Photon can't be had here):
// online mode talks to the server stand-in in stubs/GameServer at StandIn.Settings.PhotonServer.
// (Until the server stand-in is there, connecting fails as with no server.)
using System.Collections.Generic;
using StandIn;
using UnityEngine;

internal static class Net
{
	internal static bool Connected;
	internal static readonly List<RoomInfo> Rooms = new List<RoomInfo>();
	internal static int PlayersOnline, PlayersInRooms;

	internal static bool Connect(string version)
	{
		Engine.Later(0.1f, () => PhotonNetwork.Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect));
		return false;
	}
	internal static void Disconnect() { }
	internal static bool Send(string op, params object[] args) { return false; }
	internal static void SendProperties(ExitGames.Client.Photon.Hashtable props) { }
	internal static void SendInstantiate(string prefab, Vector3 pos, Quaternion rot, int instId) { }
	internal static void SendRPC(PhotonView view, string method, PhotonTargets target, object[] args) { }
	internal static void Reset() { Connected = false; Rooms.Clear(); }
}
