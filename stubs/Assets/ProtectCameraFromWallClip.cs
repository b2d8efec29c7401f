// Stand-in for Unity Standard Assets' ProtectCameraFromWallClip (as the game modified it, with a
// public pivot). It is a stand-in because the real assets can't be had here. Plain version: each
// LateUpdate a ray is cast from the pivot to where the camera would be; if it hits something that
// is not the player (nor a trigger), the camera is pulled in along the ray to just before the hit.
using System;
using UnityEngine;

public class ProtectCameraFromWallClip : MonoBehaviour
{
	public Transform pivot;
	// Closest the camera comes to the pivot, and how far it keeps off a wall.
	public float closestDistance = 0.5f;
	public string dontClipTag = "Player";
	// True while the camera is pulled in.
	public bool protecting;

	// Where the camera would be (in its parent's space) and what this script last set.
	Vector3 restLocal;
	Vector3 lastSetLocal;
	Transform restParent;
	bool haveRest;

	void LateUpdate()
	{
		if (pivot == null)
			return;
		Transform cam = transform;

		// Another script may have placed the camera since this one pulled it in: take that as the
		// new rest place.
		if (!haveRest || cam.parent != restParent || cam.localPosition != lastSetLocal) {
			restLocal = cam.localPosition;
			restParent = cam.parent;
			haveRest = true;
		}

		Vector3 rest = restParent != null ? restParent.TransformPoint(restLocal) : restLocal;
		Vector3 from = pivot.position;
		Vector3 toCam = rest - from;
		float dist = toCam.magnitude;
		protecting = false;
		Vector3 target = rest;

		if (dist > 0.0001f) {
			Vector3 dir = toCam / dist;
			// The nearest thing along the ray that is not the player (nor a trigger).
			float nearest = float.MaxValue;
			foreach (RaycastHit hit in Physics.RaycastAll(new Ray(from, dir), dist, Physics.DefaultRaycastLayers)) {
				if (hit.distance < nearest && Blocks(hit))
					nearest = hit.distance;
			}
			if (nearest <= dist) {
				protecting = true;
				float d = Mathf.Clamp(nearest - closestDistance, Math.Min(closestDistance, dist), dist);
				target = from + dir * d;
			}
		}

		cam.position = target;
		lastSetLocal = cam.localPosition;
	}

	bool Blocks(RaycastHit hit)
	{
		Collider c = hit.collider;
		if (c == null || c.isTrigger)
			return false;
		if (c.transform.root == pivot.root)
			return false;
		return c.gameObject.tag != dontClipTag;
	}
}
