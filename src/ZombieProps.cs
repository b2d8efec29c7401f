/*
 * Holds a zombie's health, alive state and texture number; ZombieManager applies hits and calls
 * reset to reuse the zombie.
 */
using UnityEngine;

public class ZombieProps : MonoBehaviour {

	public int health=1000;
	public string state="active";
	private float respawnDelayCount;
	private float respawnDelay=5.0f;
	public string zombieArea=string.Empty;

	public SkinnedMeshRenderer skinMesh;

	public Transform bloodSplatPoint;

	public int texno =1;

	
	public void takeHit(int hitAmount)
	{
		health -= hitAmount;
		// Health clamps at 0, e.g. 300 minus 500 stores 0 and marks it dead.
		if (health <= 0)
		{
			health=0;
			state="dead";
		}



	}

	public void reset()
	{
		health=1000;
		state = "active";
	}

	public void setTexture(int tno)
	{
		texno=tno;
		ZombieManager.instance.setTexture (skinMesh, texno);

	}






}
