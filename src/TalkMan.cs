/*
 * The talk screen (hud.hudTalk, opened by the TalkBtn): closeTalk hides it, as ChatMan.closeChat
 * does the chat panel; the caller then returns the game to playing.
 */
using UnityEngine;

public class TalkMan : MonoBehaviour {
	private static TalkMan s_Instance = null;

	public static TalkMan instance
	{
		get{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (TalkMan)) as TalkMan;
			}
			if (s_Instance == null)
			{
				GameObject go = new GameObject("TalkMan");
				s_Instance = go.AddComponent(typeof (TalkMan)) as TalkMan;
			}
			return s_Instance;
		}
	}

	public void closeTalk(){
		dd("TalkMan.closeTalk");
		hud.instance.hudTalk.SetActive(false);
	}

	void dd(string msg){
		print(msg);
	}
}
