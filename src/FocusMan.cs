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

	public void OnApplicationPause(bool paused){ }
}
