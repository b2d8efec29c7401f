/*
 * Holds match settings as a singleton that survives scene loads. The instance property finds an
 * existing photonVars or builds a new GameObject carrying one, and Awake marks its object to
 * persist across level loads.
 */
using UnityEngine;

public class photonVars : MonoBehaviour {
	public static int sessions;

	public string gameName = "ExperimentZ";
	public string gameVersion = "3";
	public string gameMode = "SinglePlayer";
	public string photonRoomName = "Solo Explore";
	public string photonIntent = "offline";

	private static photonVars s_Instance = null;

	public static photonVars instance
	{
		get{		
			// The search runs only while the cached reference compares null, so a destroyed
			// instance is looked for again before a new one is made.
			if(s_Instance == null)
			{ 
				s_Instance = FindObjectOfType(typeof (photonVars)) as photonVars;
			}
			
			if (s_Instance == null)
			{ 
				GameObject go = new GameObject("photonVars");
				s_Instance = go.AddComponent(typeof (photonVars)) as photonVars;
				Debug.Log("Could not locate an photonVars object.  AManager was Generated Automaticly.");
			}
			
			return s_Instance;
		}
	}
	
	public void Awake()
	{
		print ("============== >>>>>> photonVars.Awake");
		DontDestroyOnLoad(transform.gameObject);
	}
	
	// Use this for initialization
	void Start () {
		print("============== >>>>>> photonVars.Start...last roomname=" + photonRoomName + " lev=" + Application.loadedLevelName);

	}

}
