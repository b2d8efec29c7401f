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

	public void closeTalk(){ }
}
