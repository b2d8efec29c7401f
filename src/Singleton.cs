/*
 * Base for a component that exists once: Instance finds the one T in the scene or makes it, and
 * keeps its object across level loads (pubs carries the room settings from the menu to the game).
 */
using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
	private static T s_Instance;

	public static T Instance
	{
		get{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (T)) as T;
				if(s_Instance == null)
				{
					GameObject go = new GameObject("(singleton) " + typeof(T).Name);
					s_Instance = go.AddComponent<T>();
				}
				DontDestroyOnLoad(s_Instance.gameObject);
			}
			return s_Instance;
		}
	}
}
