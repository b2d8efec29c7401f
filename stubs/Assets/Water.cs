// Stand-in for Unity Standard Assets' water components WaterBase and PlanarReflection, which a
// WaterTile tells when it is being drawn. It is a stand-in because the real assets can't be had
// here. Called members only; state only (nothing is drawn): each remembers the last tile and
// camera it was told about and counts the calls.
using UnityEngine;

public class WaterBase : MonoBehaviour
{
	public int tilesRendered;
	public Transform lastTile;
	public Camera lastCamera;

	public void WaterTileBeingRendered(Transform tr, Camera currentCam)
	{
		tilesRendered++;
		lastTile = tr;
		lastCamera = currentCam;
	}
}

public class PlanarReflection : MonoBehaviour
{
	public int tilesRendered;
	public Transform lastTile;
	public Camera lastCamera;

	public void WaterTileBeingRendered(Transform tr, Camera currentCam)
	{
		tilesRendered++;
		lastTile = tr;
		lastCamera = currentCam;
	}
}
