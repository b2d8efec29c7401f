/*
 * Shifts this renderer's main texture a quarter across once at start, on its own material
 * instance.
 */
using UnityEngine;

public class offsetter : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GetComponent<Renderer>().material.SetTextureOffset("_MainTex",new Vector2(0.25f, 0f));
	}
	
	// Update is called once per frame
	void Update () {

	}
}
