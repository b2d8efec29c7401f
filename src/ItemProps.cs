/*
 * Holds item properties set in the inspector: group, type, ammo, health bonus, grid position and
 * zcoins, with no behavior.
 */
using UnityEngine;

public class ItemProps : MonoBehaviour {
	public string itemGroup;
	public string itemType;
	public int bullets = 0;
	public Transform firepoint;
	public int healthIncrease = 0;
	public GameObject spawnBox;
	public int posX=0;
	public int posY=0;
	public string fullname;
	public int textureRowsCols=4;
	public int zcoins=1000;
	public string state="good";
}
