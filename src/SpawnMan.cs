/*
 * Collects spawn-point objects by tag once in Awake and returns randomised positions around them
 * for players, inventory items and cars. Each spawn method picks one tagged object at random and
 * jitters a point near it. Callers depend on Awake having run and on each tag having at least one
 * object, because with none the integer Random.Range returns 0 and the array access throws.
 */
using UnityEngine;

public class SpawnMan : Photon.MonoBehaviour {

	GameObject[] spawnAreasPlayer;
	GameObject[] spawnAreasInventory;
	GameObject[] spawnAreasCar;
	
	//---------------------------------------------------------------
	static SpawnMan s_Instance = null;
	static public SpawnMan instance {
		get {
			if (s_Instance == null) {
				s_Instance = FindObjectOfType (typeof(SpawnMan)) as SpawnMan;
			}
			if (s_Instance == null) {
				GameObject obj = new GameObject ("SpawnMan");
				s_Instance = obj.AddComponent (typeof(SpawnMan)) as SpawnMan;
				Debug.Log ("Could not locate an SpawnMan object.  AManager was Generated Automaticly.");
			}
			return s_Instance;
		}
	}
	//---------------------------------------------------------------
	
	void Awake () {
		// Tags are looked up only here, so spawn objects tagged later are not included.
		spawnAreasPlayer = GameObject.FindGameObjectsWithTag("spawnPlayer");
		foreach(GameObject aa in spawnAreasPlayer) {
			dd ("spawn area=" + aa.name);
		}

		spawnAreasInventory = GameObject.FindGameObjectsWithTag("spawnInventory");
		foreach(GameObject aa in spawnAreasInventory) {
			dd ("spawn area=" + aa.name);
		}
		
		spawnAreasCar = GameObject.FindGameObjectsWithTag("spawnCar");
		foreach(GameObject aa in spawnAreasCar) {
			dd ("spawn area=" + aa.name);
		}	

	}
	
	public Vector3 spawnPlayerPosition() {
		//get a random spawn area index
		
		int rarea = Random.Range(0,spawnAreasPlayer.Length);
		
		// Integer Random.Range excludes Length, so rarea is a valid index; each axis here is drawn
		// from -1..1.
		Vector3 rpos = new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),Random.Range(-1f,1f));
		// Halving gives a local offset within ±0.5 per axis, carried through the area's transform,
		// so its scale sets the spread. For an area at (10,0,5) scaled (4,1,4), a draw of
		// (0.5,-1,0) becomes (0.25,-0.5,0), then (11,-0.5,5), and (11,0.5,5) after the lift below.
		rpos = spawnAreasPlayer[rarea].transform.TransformPoint(rpos * .5f);
		
		dd ("rarea="+rarea + " rpos="+rpos);
		
		// Raises the point one world unit above the jittered spot.
		rpos.y = rpos.y + 1;
		
		return rpos;
		
	}	
	
	public Vector3 spawnInventoryPosition() {
		//get a random spawn area index
		
		int rarea = Random.Range(0,spawnAreasInventory.Length);
		
		Vector3 rpos = new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),Random.Range(-1f,1f));
		// Same jitter and lift as spawnPlayerPosition, drawn around the spawnInventory objects.
		rpos = spawnAreasInventory[rarea].transform.TransformPoint(rpos * .5f);
		
		dd ("rarea="+rarea + " rpos="+rpos);
		
		rpos.y = rpos.y + 1;
		
		return rpos;
		
	}		
	
	public Vector3 spawnCarPosition() {
		//get a random spawn area index
		
		int rarea = Random.Range(0,spawnAreasCar.Length);
		
		Vector3 rpos = new Vector3(Random.Range(-1f,1f),Random.Range(-1f,1f),Random.Range(-1f,1f));
		// Same jitter and lift again, drawn around the spawnCar objects.
		rpos = spawnAreasCar[rarea].transform.TransformPoint(rpos * .5f);
		
		dd ("rarea="+rarea + " rpos="+rpos);
		
		rpos.y = rpos.y + 1;
		
		return rpos;
		
	}
	
	//-----------------------------------------------------

	
	void dd(string msg) {
	}


}
