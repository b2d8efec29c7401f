/*
 * Marks a dead player's ragdoll; zombies eat the ones whose state is "active".
 */
using UnityEngine;

public class deadplayer : MonoBehaviour {
	public string state="active";
	public int playerID=0;
}
