// Stand-in for the uSky sky asset's manager component (sun, moon and sky colours by time of day).
// It is a stand-in because the real asset can't be had here. Called members only; state only
// (there is no sky to draw): it keeps the time of day.
using UnityEngine;

public class uSkyManager : MonoBehaviour
{
	float timeline = 12f;

	// Time of day in hours, 0..24; values outside wrap around the day.
	public float Timeline {
		get { return timeline; }
		set {
			float v = value % 24f;
			if (v < 0f)
				v += 24f;
			// 24 itself is the end of the day, as the range allows.
			timeline = (value > 0f && v == 0f) ? 24f : v;
		}
	}
}
