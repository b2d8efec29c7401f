/*
 * Per-ragdoll data: activateTime ranks ragdolls for reuse, and setTexture applies a 1-based
 * texture number through ZombieManager.
 */
using UnityEngine;

public class ZombieRD : MonoBehaviour 
{

	public float activateTime;

	public string ztype;



	public SkinnedMeshRenderer skinMesh;


	public GameObject zombieTarget;
	public GameObject attackTarget;

	public int texno =1;

	void Start () {
	
	}
	

	void Update () {
	
	}

	public void setTexture(int tno)
	{
		texno=tno;
		ZombieManager.instance.setTexture (skinMesh, texno);

	}


}
