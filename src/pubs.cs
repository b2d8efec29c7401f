/*
 * Holds cross-scene strings and a session counter as public fields on one pubs instance, reached
 * through the Singleton base, with each room setting kept in its own string field.
 */
using UnityEngine;

public class pubs : Singleton<pubs> {
	/// <summary>
	/// The protected constructor stops other code from creating extra instances with new.
	/// </summary>
	protected pubs() {}
public int sessions;			// for ambient to keep track of sessions		
public string myGlobalVar = "whatever";

public string lastGameMode = string.Empty;		// single, host, join
public string lastRoomName = string.Empty;

public string photonIntent = string.Empty;   	// single, host, join
public string photonRoomName = string.Empty;    // var to carry into CWO
public string photonGameMode = string.Empty;    // var to carry into CWO

public string room_mp = string.Empty;
public string room_pp = string.Empty;

public string room_sv = string.Empty;
public string room_pv = string.Empty;
public string room_ps = string.Empty;
public string room_sd = string.Empty;
public string room_td = string.Empty;
}
