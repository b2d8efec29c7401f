/*
 * Scene singleton that receives UI button clicks; onclickBtn only prints the name it receives.
 */
using UnityEngine;

public class ManagerUI : MonoBehaviour 
{

    static ManagerUI s_Instance= null;

    /// <summary>
    /// Finds an existing instance, or creates a GameObject carrying a new one.
    /// </summary>
    public static ManagerUI instance{
        get{ 
			if (s_Instance == null){
				s_Instance = FindObjectOfType(typeof(ManagerUI)) as ManagerUI;
			}

			if (s_Instance == null) {
				GameObject container = new GameObject("ManagerUI");
				s_Instance = container.AddComponent(typeof(ManagerUI)) as ManagerUI;
				Debug.Log("Could not locate an ManagerUI object.  AManager was Generated Automaticly.");
			}

			return s_Instance;
        }
    }

    void Start()
    {
	}

	public void onclickBtn(string btnname){
		print ("clicked button "+btnname);
	}
}
