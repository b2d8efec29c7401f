/*
 * Sends the game to its pause screen when the app is paused, or when Escape or the Menu key is
 * pressed (GameManager sets the pause reason and calls OnApplicationPause(true)), except while a
 * store dialog ("shop") or the chat keyboard ("chat") is up. While the app itself is paused the
 * master client stops its pings, and starts them again when the app comes back.
 */
using UnityEngine;

public class FocusMan : MonoBehaviour {
	public string pauseReason=string.Empty;

	private static FocusMan s_Instance = null;

	public static FocusMan instance
	{
		get{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (FocusMan)) as FocusMan;
			}
			if (s_Instance == null)
			{
				GameObject go = new GameObject("FocusMan");
				s_Instance = go.AddComponent(typeof (FocusMan)) as FocusMan;
			}
			return s_Instance;
		}
	}

	public void OnApplicationPause(bool paused){
		dd("FocusMan.OnApplicationPause(" + paused + ") pauseReason=" + pauseReason);
		if (pauseReason == "shop" || pauseReason == "chat") {
			return;
		}
		bool pressedKey = (pauseReason == "press escape" || pauseReason == "press menu");
		if (pressedKey) {
			pauseReason = string.Empty;
		} else if (PhotonNetwork.isMasterClient) {
			if (paused) {
				MasterManager.instance.pauseMaster();
				MasterManager.instance.masterPaused();
			} else {
				MasterManager.instance.setID();
			}
		}
		if (paused && GameManager.instance.state == "playing") {
			GameManager.instance.setgameState("pause");
		}
	}

	void dd(string msg){
		print(msg);
	}
}
