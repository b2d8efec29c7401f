// Stand-in for the Google Mobile Ads (AdMob) Unity plugin: banners and interstitials.
// It is a stand-in because the real SDK and an ad server can't be had here. Called members only.
// Ads "load" a little later in the frame loop and what would be shown is logged ("[ads] ...").
using System;
using System.Collections.Generic;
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
		Male,
		Female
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

		// What the request asked for; the stand-in serves the same blank ad to every request.
		readonly Builder settings;

		AdRequest(Builder b)
		{
			settings = b;
		}

		public class Builder
		{
			internal readonly List<string> testDevices = new List<string>();
			internal readonly List<string> keywords = new List<string>();
			internal Gender? gender;
			internal DateTime? birthday;
			internal bool? childDirected;
			internal readonly Dictionary<string, string> extras = new Dictionary<string, string>();

			public Builder AddTestDevice(string deviceId) { testDevices.Add(deviceId); return this; }
			public Builder AddKeyword(string keyword) { keywords.Add(keyword); return this; }
			public Builder SetGender(Gender g) { gender = g; return this; }
			public Builder SetBirthday(DateTime date) { birthday = date; return this; }
			public Builder TagForChildDirectedTreatment(bool tag) { childDirected = tag; return this; }
			public Builder AddExtra(string key, string value) { extras[key] = value; return this; }
			public AdRequest Build() { return new AdRequest(this); }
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

		readonly string adUnitId;
		readonly AdSize size;
		readonly AdPosition position;
		bool loaded;
		bool hidden;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			this.adUnitId = adUnitId;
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
	}

	public class InterstitialAd
	{
		public event EventHandler<EventArgs> AdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> AdFailedToLoad;
		public event EventHandler<EventArgs> AdOpened;
		public event EventHandler<EventArgs> AdClosing;
		public event EventHandler<EventArgs> AdClosed;
		public event EventHandler<EventArgs> AdLeftApplication;

		readonly string adUnitId;
		bool loaded;
		bool destroyed;

		public InterstitialAd(string adUnitId)
		{
			this.adUnitId = adUnitId;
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
