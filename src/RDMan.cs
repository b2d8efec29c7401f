/*
 * Player ragdolls. A dead player's ragdoll (the playerRagdoll prefab, tagged "deadplayer", with a
 * deadplayer component the zombies look for to eat) lies at the death pose on every client; the
 * local player's own one is the die camera's target. The master sends the ragdolls lying about to
 * a newcomer.
 */
using UnityEngine;

public class RDMan : Photon.MonoBehaviour {
	public GameObject playerRagdoll;

	private static RDMan s_Instance = null;

	public static RDMan instance
	{
		get{
			if(s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof (RDMan)) as RDMan;
			}
			if (s_Instance == null)
			{
				GameObject go = new GameObject("RDMan");
				s_Instance = go.AddComponent(typeof (RDMan)) as RDMan;
			}
			return s_Instance;
		}
	}

	public void requestRagdoll(int playerID, Vector3 pos, Quaternion rot){
		photonView.RPC ("rpc_makeRagdoll", PhotonTargets.All, playerID, pos, rot);
	}

	public void sendRagDollPositions(int newPlayerID){
		foreach (GameObject t in GameObject.FindGameObjectsWithTag ("deadplayer")) {
			photonView.RPC ("rpc_sendRagdoll", PhotonTargets.Others, newPlayerID, t.GetComponent<deadplayer>().playerID, t.transform.position, t.transform.rotation);
		}
	}

	[RPC]
	void rpc_sendRagdoll(int newPlayerID, int playerID, Vector3 pos, Quaternion rot){
		if (PhotonNetwork.player.ID == newPlayerID) {
			makeRagdoll (playerID, pos, rot);
		}
	}

	[RPC]
	void rpc_makeRagdoll(int playerID, Vector3 pos, Quaternion rot){
		GameObject rd = makeRagdoll (playerID, pos, rot);
		if (playerID == PhotonNetwork.player.ID) {
			GameManager.instance.setCameraDieTarget (rd.transform);
		}
	}

	GameObject makeRagdoll(int playerID, Vector3 pos, Quaternion rot){
		GameObject rd = (GameObject)Instantiate (playerRagdoll, pos, rot);
		rd.name = "deadplayer" + playerID;
		rd.GetComponent<deadplayer>().playerID = playerID;
		dd ("ragdoll " + rd.name + " at " + pos);
		return rd;
	}

	void dd(string msg){
		Debug.Log ("RDMan: " + msg);
	}
}
