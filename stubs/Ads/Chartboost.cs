// Stand-in for the Chartboost Unity SDK (interstitials, More Apps, rewarded video).
// It is a stand-in because the real SDK and an ad server can't be had here. Called members only.
// Caching and showing answer a little later in the frame loop; what would be shown is logged.
using System;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;

		CBLocation(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public enum CBImpressionError
	{
		Internal
	}

	public static class Chartboost
	{
		// Timing in seconds of game time: an ad loads, and stays on screen, for this long.
		const float Load = 0.1f;
		const float Shown = 1f;
		// Reward reported for a watched video (the game ignores the amount).
		const int Reward = 1;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
		public static event Action<CBLocation> didDismissInterstitial;
		public static event Action<CBLocation> didCloseInterstitial;
		public static event Action<CBLocation> didClickInterstitial;
		public static event Action<CBLocation> didCacheInterstitial;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial;
		public static event Action<CBLocation> didDisplayInterstitial;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadMoreApps;
		public static event Action<CBLocation> didDismissMoreApps;
		public static event Action<CBLocation> didCloseMoreApps;
		public static event Action<CBLocation> didClickMoreApps;
		public static event Action<CBLocation> didCacheMoreApps;
		public static event Func<CBLocation, bool> shouldDisplayMoreApps;
		public static event Action<CBLocation> didDisplayMoreApps;
		public static event Action<CBLocation, CBImpressionError> didFailToRecordClick;

		public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
		public static event Action<CBLocation> didDismissRewardedVideo;
		public static event Action<CBLocation> didCloseRewardedVideo;
		public static event Action<CBLocation> didClickRewardedVideo;
		public static event Action<CBLocation> didCacheRewardedVideo;
		public static event Func<CBLocation, bool> shouldDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action<CBLocation> didDisplayRewardedVideo;

		public static event Action<CBLocation> didCacheInPlay;
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInPlay;

		public static event Action didPauseClickForConfirmation;
		public static event Action<CBLocation> willDisplayVideo;

		// A new run in the same process (StandIn.Engine.Reset) starts with no listeners.
		static Chartboost()
		{
			UnityEngine.Object.staticCaches.Add(() => {
				didFailToLoadInterstitial = null;
				didDismissInterstitial = null;
				didCloseInterstitial = null;
				didClickInterstitial = null;
				didCacheInterstitial = null;
				shouldDisplayInterstitial = null;
				didDisplayInterstitial = null;
				didFailToLoadMoreApps = null;
				didDismissMoreApps = null;
				didCloseMoreApps = null;
				didClickMoreApps = null;
				didCacheMoreApps = null;
				shouldDisplayMoreApps = null;
				didDisplayMoreApps = null;
				didFailToRecordClick = null;
				didFailToLoadRewardedVideo = null;
				didDismissRewardedVideo = null;
				didCloseRewardedVideo = null;
				didClickRewardedVideo = null;
				didCacheRewardedVideo = null;
				shouldDisplayRewardedVideo = null;
				didCompleteRewardedVideo = null;
				didDisplayRewardedVideo = null;
				didCacheInPlay = null;
				didFailToLoadInPlay = null;
				didPauseClickForConfirmation = null;
				willDisplayVideo = null;
			});
		}

		public static void cacheInterstitial(CBLocation location)
		{
			StandIn.Engine.Later(Load, () => Raise(didCacheInterstitial, location));
		}

		public static void cacheRewardedVideo(CBLocation location)
		{
			StandIn.Engine.Later(Load, () => Raise(didCacheRewardedVideo, location));
		}

		// Asks shouldDisplayInterstitial, displays, and after a moment dismisses and closes.
		public static void showInterstitial(CBLocation location)
		{
			StandIn.Engine.Later(Load, () => {
				if (!Allowed(shouldDisplayInterstitial, location))
					return;
				Debug.Log("[ads] Chartboost interstitial shown (" + location + ")");
				Raise(didDisplayInterstitial, location);
				StandIn.Engine.Later(Shown, () => {
					Debug.Log("[ads] Chartboost interstitial closed (" + location + ")");
					Raise(didDismissInterstitial, location);
					Raise(didCloseInterstitial, location);
				});
			});
		}

		// Asks shouldDisplayRewardedVideo, plays the video to its end (reward), then dismisses and
		// closes.
		public static void showRewardedVideo(CBLocation location)
		{
			StandIn.Engine.Later(Load, () => {
				if (!Allowed(shouldDisplayRewardedVideo, location))
					return;
				Raise(willDisplayVideo, location);
				Debug.Log("[ads] Chartboost rewarded video shown (" + location + ")");
				Raise(didDisplayRewardedVideo, location);
				StandIn.Engine.Later(Shown, () => {
					Debug.Log("[ads] Chartboost rewarded video watched (" + location + ")");
					Action<CBLocation, int> done = didCompleteRewardedVideo;
					if (done != null) done(location, Reward);
					Raise(didDismissRewardedVideo, location);
					Raise(didCloseRewardedVideo, location);
				});
			});
		}

		static void Raise(Action<CBLocation> h, CBLocation location)
		{
			if (h != null) h(location);
		}

		// Every subscribed should-display handler must agree; none subscribed means yes.
		static bool Allowed(Func<CBLocation, bool> h, CBLocation location)
		{
			if (h == null)
				return true;
			foreach (Func<CBLocation, bool> f in h.GetInvocationList()) {
				if (!f(location))
					return false;
			}
			return true;
		}
	}
}
