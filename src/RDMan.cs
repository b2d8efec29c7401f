using UnityEngine;

public class RDMan : Photon.MonoBehaviour {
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

	public void requestRagdoll(int playerID, Vector3 pos, Quaternion rot){ }
	public void sendRagDollPositions(int newPlayerID){ }
}
