// Stand-in for a native "rate this app" plugin: it opens the app's store page.
// It is a stand-in because the native side can't be had here. Called members only.
using UnityEngine;

public static class RatePlugin
{
	public static void show(string packageName)
	{
		Application.OpenURL("market://details?id=" + packageName);
	}
}
