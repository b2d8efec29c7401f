using UnityEngine;

public class ingameMenu : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		print ("MAIN GAME LEVEL...");
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetMouseButton (0)) {
			Application.LoadLevel ("testmenu");
		}
	}
}
