// Stand-in for the AdBuddiz Unity plugin (interstitial ads).
// It is a stand-in because the real SDK and an ad server can't be had here. Called members only.
// Caching and showing answer a little later in the frame loop; what would be shown is logged.
using System;
using UnityEngine;

public static class AdBuddizManager
{
	public static event Action<string> didFailToShowAd;
	public static event Action didCacheAd;
	public static event Action didShowAd;
	public static event Action didClick;
	public static event Action didHideAd;

	// A new run in the same process (StandIn.Engine.Reset) starts with no listeners.
	static AdBuddizManager()
	{
		UnityEngine.Object.staticCaches.Add(() => {
			didFailToShowAd = null;
			didCacheAd = null;
			didShowAd = null;
			didClick = null;
			didHideAd = null;
		});
	}

	internal static void Raise(Action h)
	{
		if (h != null) h();
	}

	internal static void RaiseCacheAd() { Raise(didCacheAd); }
	internal static void RaiseShowAd() { Raise(didShowAd); }
	internal static void RaiseHideAd() { Raise(didHideAd); }
	internal static void RaiseFailToShowAd(string error)
	{
		Action<string> h = didFailToShowAd;
		if (h != null) h(error);
	}
}

public static class AdBuddizBinding
{
	// Timing in seconds of game time: an ad loads, and stays on screen, for this long.
	const float Load = 0.1f;
	const float Shown = 1f;

	static string androidPublisherKey;
	static string iosPublisherKey;

	static AdBuddizBinding()
	{
		UnityEngine.Object.staticCaches.Add(() => {
			androidPublisherKey = null;
			iosPublisherKey = null;
		});
	}

	public static void SetAndroidPublisherKey(string publisherKey)
	{
		androidPublisherKey = publisherKey;
	}

	public static void SetIOSPublisherKey(string publisherKey)
	{
		iosPublisherKey = publisherKey;
	}

	public static void CacheAds()
	{
		StandIn.Engine.Later(Load, AdBuddizManager.RaiseCacheAd);
	}

	// Shows an ad, and after a moment the user closes it. Without a publisher key there is no ad.
	public static void ShowAd()
	{
		StandIn.Engine.Later(Load, () => {
			if (string.IsNullOrEmpty(androidPublisherKey) && string.IsNullOrEmpty(iosPublisherKey)) {
				Debug.Log("[ads] AdBuddiz interstitial not shown: no publisher key");
				AdBuddizManager.RaiseFailToShowAd("MISSING_PUBLISHER_KEY");
				return;
			}
			Debug.Log("[ads] AdBuddiz interstitial shown");
			AdBuddizManager.RaiseShowAd();
			StandIn.Engine.Later(Shown, () => {
				Debug.Log("[ads] AdBuddiz interstitial closed");
				AdBuddizManager.RaiseHideAd();
			});
		});
	}
}
