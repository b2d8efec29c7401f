// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: banners and interstitials.
// It is a stand-in because the real SDK and an ad server can't be had here. Called members only.
// Ads "load" a little later in the frame loop and what would be shown is logged ("[ads] ...").
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public enum AdPosition
	{
		Top,
		Bottom
	}

	public enum Gender
	{
		Unknown,
		Male
	}

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize("banner");
		public static readonly AdSize SmartBanner = new AdSize("smart banner");

		readonly string name;

		AdSize(string name)
		{
			this.name = name;
		}

		public override string ToString()
		{
			return name;
		}
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class AdRequest
	{
		public const string TestDeviceSimulator = "SIMULATOR";

		// The stand-in serves the same blank ad to every request, whatever it asks for.
		public class Builder
		{
			public Builder AddTestDevice(string deviceId) { return this; }
			public Builder AddKeyword(string keyword) { return this; }
			public Builder SetGender(Gender g) { return this; }
			public Builder SetBirthday(DateTime date) { return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { return this; }
			public Builder AddExtra(string key, string value) { return this; }
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	// Timing shared by the ad stand-ins, in seconds of game time.
	static class AdTiming
	{
		public const float Load = 0.1f;
		public const float Shown = 1f;
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		readonly AdSize size;
		readonly AdPosition position;
		bool loaded;
		bool hidden;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.size = adSize;
			this.position = position;
		}

		// A banner shows itself once its ad has loaded, unless it was hidden meanwhile.
		public void LoadAd(AdRequest request)
		{
			StandIn.Engine.Later(AdTiming.Load, () => {
				loaded = true;
				EventHandler<EventArgs> h = AdLoaded;
				if (h != null) h(this, EventArgs.Empty);
				if (!hidden)
					Debug.Log("[ads] banner shown (" + size + ", " + position.ToString().ToLowerInvariant() + ")");
			});
		}

		public void Hide()
		{
			if (loaded && !hidden)
				Debug.Log("[ads] banner hidden");
			hidden = true;
		}

		// Takes the banner off the screen for good.
		public void Destroy()
		{
			if (loaded && !hidden)
				Debug.Log("[ads] banner removed");
			hidden = true;
		}
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		bool loaded;
		bool destroyed;

		public InterstitialAd(string adUnitId)
		{
		}

		public void LoadAd(AdRequest request)
		{
			StandIn.Engine.Later(AdTiming.Load, () => {
				if (destroyed)
					return;
				loaded = true;
				EventHandler<EventArgs> h = AdLoaded;
				if (h != null) h(this, EventArgs.Empty);
			});
		}

		public bool IsLoaded()
		{
			return loaded && !destroyed;
		}

		// Opens the full-screen ad; it is closed after a moment. One load shows once.
		public void Show()
		{
			if (!IsLoaded()) {
				Debug.Log("[ads] interstitial not shown: not loaded");
				return;
			}
			loaded = false;
			Debug.Log("[ads] interstitial shown");
			StandIn.Engine.Later(0f, () => Raise(AdOpened));
			StandIn.Engine.Later(AdTiming.Shown, () => {
				Debug.Log("[ads] interstitial closed");
				Raise(AdClosing);
				Raise(AdClosed);
			});
		}

		public void Destroy()
		{
			destroyed = true;
			loaded = false;
		}

		void Raise(EventHandler<EventArgs> h)
		{
			if (h != null) h(this, EventArgs.Empty);
		}
	}
}
