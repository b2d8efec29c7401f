/*
 * Scrolls the material's main texture sideways, with offset equal to elapsed time times
 * scrollSpeed. At a speed of 0.5, the offset is 2 after 4 seconds.
 */
using UnityEngine;

public class textureScroll : MonoBehaviour {


	public float scrollSpeed = 0.5f;

	public Renderer rend;
	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
	}
	
	// Update is called once per frame
	void Update () {

		float offset = Time.time * scrollSpeed;
		rend.material.mainTextureOffset = new Vector2 (offset, 0);
	}
}
