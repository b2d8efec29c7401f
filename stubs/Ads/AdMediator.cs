// Stand-in for the game's native ad-mediation bridge (a plugin that shows interstitials and reward
// videos from the phone's side and reports back by a message to the "AdManager" object).
// It is a stand-in because the native side can't be had here. Called members only.
using System;
using UnityEngine;

public static class AdMediator
{
	// Seconds of game time an ad stays on screen.
	const float Shown = 1f;

	// A pause/death interstitial: the native side shows it on its own and reports nothing back.
	// Here nothing is shown.
	public static void showInterstitial()
	{
		Debug.Log("[ads] interstitial requested (nothing shown)");
	}

	// The exit interstitial: once the user closes it, the app closes.
	public static void showInterstitialExit()
	{
		Debug.Log("[ads] exit interstitial shown");
		StandIn.Engine.Later(Shown, () => {
			Debug.Log("[ads] exit interstitial closed");
			Application.Quit();
		});
	}

	// A reward video: when it has been watched the native side sends "addreward" with the reward
	// tag to the AdManager object, as it does on the phone.
	public static void showVideo()
	{
		Debug.Log("[ads] reward video shown");
		StandIn.Engine.Later(Shown, () => {
			Debug.Log("[ads] reward video watched");
			GameObject adManager = GameObject.Find("AdManager");
			if (adManager != null)
				adManager.SendMessage("addreward", "menuRewardVideo");
			else
				Debug.Log("[ads] no AdManager object to report the reward video to");
		});
	}
}
