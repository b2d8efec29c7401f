/* ObjectPool.cs
 * 
 * This script makes it possible to recycle objects instead of having to constantly create new instances for it.
 * Use ObjectPool.Instanciate() and recycle the object back into the pool instead of using Instantiate() and Destroy().
 * 
 */

using UnityEngine;
using System.Collections.Generic;

public class ObjectPool : MonoBehaviour
{
	GameObject prefab;
	
	public GameObject Prefab {
		get { return prefab; }
		set { prefab = value; }
	}
		
	private Queue<GameObject> pool;
	
	public int Count { get { return pool.Count; }}
	
	public void Awake()
	{
		pool = new Queue<GameObject>();	
	}
	
	/// <summary>
	/// Creates an instance of prefab at the position and with the rotation defined in Instantiate()
	/// </summary>
	/// <param name='position'>
	/// Position to place instance object
	/// </param>
	/// <param name='rotation'>
	/// Rotation of instance
	/// </param>
	public GameObject Instanciate(Vector3 position, Quaternion rotation)
	{
		// Check if the pool has any objects
		GameObject obj;
		if(pool.Count < 1)
		{ 	// No unused object found. Create a new instance.
			
            obj = Instantiate(prefab, position, rotation) as GameObject;
		}else{
			// A free object is found. Let's unpool it.
			
			obj = pool.Dequeue();
			
			obj.transform.parent = null;
			
			// Place the object at the correct place.
			obj.transform.position = position;
			obj.transform.rotation = rotation;
			
			// Activate the object.
			obj.SetActiveRecursively(true);
			
			// If the object has a function "Start" we call it.
			obj.SendMessage("Start", SendMessageOptions.DontRequireReceiver);
		}
		// Whether created or unpool, return the created object.
		return obj;
	}
	
	/// <summary>
	/// Recycle 'inactive' object back to the pool.
	/// </summary>
	/// <param name='obj'>
	/// Object reference to recycle.
	/// </param>
	public void Recycle(GameObject obj)
	{
		obj.active = false;
		obj.transform.parent = this.gameObject.transform;
		pool.Enqueue(obj);
	}
}
