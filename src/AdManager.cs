/*
 * A singleton MonoBehaviour that sets up and shows banner, interstitial and rewarded-video ads
 * from AdMob, Chartboost and AdBuddiz, and only when aa.instance.platform is "android". setupAds
 * must run first, because it subscribes to the network callbacks and preloads the ads. Each show
 * call stores its caller tag in the shared caller field. When an interstitial closes, fails or is
 * not ready, returnToCaller uses that tag to run the matching completion method on menu, mainMenu
 * or GameManager. Rewarded-video callbacks read the same tag to grant, close or fail the reward.
 * On any other platform showAds is cleared and show calls hand control straight back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using GoogleMobileAds.Api;

// docs here https://github.com/googleads/googleads-mobile-unity/wiki/Banner-Ads

public class AdManager : MonoBehaviour { //singleton object
	
	/// <summary>
	/// setupAds passes this key to AdBuddiz as the Android publisher key.
	/// </summary>
	public string AdBuddizAppKey = "YOUR_ADBUDDIZ_PUBLISHER_KEY";
	public string AdMobKey ="YOUR_ADMOB_BANNER_UNIT_ID";
	public string AdMobInterKey ="YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	public string AppLovinKey = "YOUR_APPLOVIN_SDK_KEY";
	public string ChartBoostAppID ="YOUR_CHARTBOOST_APP_ID";
	public string ChartBoostAppSignature = "YOUR_CHARTBOOST_APP_SIGNATURE";

	private float  addelayStart;
	private float  addelayDuration = 3f, addelayRemain;//timeVlaue
	private bool   showingads = false;
	/// <summary>
	/// setupAds clears this flag and showBannerAdsMenus when the screen is under 300 pixels tall.
	/// </summary>
	public bool  showBannerAdsMainScreen = true;
	public bool  showBannerAdsMenus = true;
	private bool shouldshowads = true;


	public int loadCount = 0;
	private BannerView bannerView;
	private InterstitialAd interstitial;
	
	public int showInterAdDelay = 100;
	/// <summary>
	/// Gates every show, hide and request call except showRewardedVideo. setupAds sets it to false
	/// for good on non-Android platforms.
	/// </summary>
	public bool showAds=true;
	/// <summary>
	/// Only setupAds reads this. When it is false, no interstitial network is set up, and neither
	/// is Chartboost rewarded video, because that is cached in the same branch.
	/// </summary>
	public bool showInterAds=true;
	/// <summary>
	/// Only the AdBuddiz callbacks set or clear this flag.
	/// </summary>
	public bool   isShowingInterAd = false;
	/// <summary>
	/// setupAds tests this with a case-sensitive Contains, so a value naming several networks sets
	/// up each of them. showInterAd takes the company as an argument instead of reading this field.
	/// </summary>
	public string adCompanyInter = "AdBuddiz";// AdMob, AppLovin or AdBuddiz or Chartboost
	/// <summary>
	/// Compared with exact equality.
	/// </summary>
	public string adCompanyBanner = "AdMob";// AdMob, AppLovin or AdBuddiz;
	/// <summary>
	/// Only the exact value "ChartBoost" shows anything in showRewardedVideo.
	/// </summary>
	public string adCompanyReward = "ChartBoost";// AdMob, AppLovin or AdBuddiz;
	/// <summary>
	/// Tag of the screen waiting on the current ad. A second show call overwrites it before the
	/// first ad reports back. returnToCaller clears it, so a later stray interstitial callback
	/// routes nowhere.
	/// </summary>
	public string caller = string.Empty;
	/// <summary>
	/// Starts at zero and is never reset, so after one full timer run a later startTimer stops on
	/// its first tick.
	/// </summary>
	private     int     timerCount; // used for back to app real ad displaying
	
	public bool useSmartBanner = true; 
	/// <summary>
	/// Any value other than "top" places the banner at the bottom.
	/// </summary>
	public string bannerAdPosition = "bottom"; //top,bottom
	private static Dictionary<String, int> priceshash;
	private static Dictionary<String, int> saleshash;
	private static Dictionary<String, int> adshash;
	private static Dictionary<String, int> levelShash;
	
	// Admanager Methods
	// (1) AdManager.instance.setupAds() 
	// when the level is loaded
	// (2) AdManager.instance.showBannerAd()
	// called when we want to show a banner ad
	
	//AdManager.instance.showInterAd() // called when we want to show an interstitial ad
	//AdManager.instance.requestInterAd() //called to request an interstitial ad
	private static AdManager s_Instance = null;

	/// <summary>
	/// Lazy singleton. It reuses an AdManager already in the scene, or else creates a new
	/// GameObject with a fresh component. A created component has only default field values, not
	/// inspector settings.
	/// </summary>
	public static AdManager instance
	{
		get
		{
			if (s_Instance == null)
			{
				// FindObjectOfType only returns active objects, so an inactive AdManager counts as
				// missing and a second one gets created.
				s_Instance = FindObjectOfType(typeof (AdManager)) as AdManager;
			}
			
			if (s_Instance == null)
			{
				GameObject obj = new GameObject("AdManager");
				s_Instance = obj.AddComponent(typeof (AdManager)) as AdManager;
				Debug.Log("Could not locate an AdManager object.  AManager was Generated Automaticly.");
			}


			return s_Instance;
		}
	}
	public void Start()
	{
		dd(">>> AdManager.Start()" );
		setupAds();
	}
	/// <summary>
	/// Handlers are added with +=, so calling this twice subscribes every handler twice, and each
	/// event then runs its handler twice, returnToCaller included.
	/// </summary>
	public void setupAds()
	{
		dd("aaaaaaaaaaaaa AdManager.setupAds");
		// Needs the exact string "android". Any other value turns off showAds permanently.
		if (aa.instance.platform == "android")			
		{
			dd("bbbb AdManager.setupAds");
			if(showAds)
			{	
				dd("ccc AdManager.setupAds");
				// A 240-pixel-tall screen turns off both banner flags. A height of exactly 300
				// keeps them.
				if(UnityEngine.Screen.height < 300) { // there isnt enough vert pixels to show the banner ads
					showBannerAdsMainScreen = false; 
					showBannerAdsMenus = false;
				}
				
				if(showInterAds) {
					dd("ddd AdManager.setupAds ");
					
					// The rewarded-video and More Apps handlers are subscribed here as well.
					// Chartboost rewarded video therefore only works when adCompanyInter contains
					// "ChartBoost".
					if (adCompanyInter.Contains("ChartBoost")) {
						ChartboostSDK.Chartboost.didFailToLoadInterstitial+= didFailToLoadInterstitial;
						ChartboostSDK.Chartboost.didDismissInterstitial+= didDismissInterstitial;
						
						ChartboostSDK.Chartboost.didCloseInterstitial+= didCloseInterstitial;
						ChartboostSDK.Chartboost.didClickInterstitial+= didClickInterstitial;
						ChartboostSDK.Chartboost.didCacheInterstitial+= didCacheInterstitial;
						
						ChartboostSDK.Chartboost.shouldDisplayInterstitial+= shouldDisplayInterstitial;
						ChartboostSDK.Chartboost.didDisplayInterstitial+= didDisplayInterstitial;
						
						ChartboostSDK.Chartboost.didFailToLoadMoreApps+=didFailToLoadMoreApps;
						
						ChartboostSDK.Chartboost.didDismissMoreApps+= didDismissMoreApps;
						ChartboostSDK.Chartboost.didCloseMoreApps+= didCloseMoreApps;
						ChartboostSDK.Chartboost.didClickMoreApps+= didClickMoreApps;
						ChartboostSDK.Chartboost.didCacheMoreApps+= didCacheMoreApps;
						ChartboostSDK.Chartboost.shouldDisplayMoreApps+= shouldDisplayMoreApps;
						ChartboostSDK.Chartboost.didDisplayMoreApps+= didDisplayMoreApps;
						ChartboostSDK.Chartboost.didFailToRecordClick+= didFailToRecordClick;
						
						ChartboostSDK.Chartboost.didFailToLoadRewardedVideo+= didFailToLoadRewardedVideo;
						ChartboostSDK.Chartboost.didDismissRewardedVideo+= didDismissRewardedVideo;
						ChartboostSDK.Chartboost.didCloseRewardedVideo+= didCloseRewardedVideo;
						ChartboostSDK.Chartboost.didClickRewardedVideo+= didClickRewardedVideo;
						ChartboostSDK.Chartboost.didCacheRewardedVideo+= didCacheRewardedVideo;
						ChartboostSDK.Chartboost.shouldDisplayRewardedVideo+= shouldDisplayRewardedVideo;
						ChartboostSDK.Chartboost.didCompleteRewardedVideo+= didCompleteRewardedVideo;
						ChartboostSDK.Chartboost.didDisplayRewardedVideo+= didDisplayRewardedVideo;
						
						ChartboostSDK.Chartboost.didCacheInPlay+= didCacheInPlay;
						ChartboostSDK.Chartboost.didFailToLoadInPlay+= didFailToLoadInPlay;
						
						ChartboostSDK.Chartboost.didPauseClickForConfirmation+= didPauseClickForConfirmation;
						ChartboostSDK.Chartboost.willDisplayVideo+= willDisplayVideo;
						
						// Both caches use the Default location, which is also the location the
						// show calls use.
						ChartboostSDK.Chartboost.cacheInterstitial (ChartboostSDK.CBLocation.Default);
						ChartboostSDK.Chartboost.cacheRewardedVideo (ChartboostSDK.CBLocation.Default);
					}		

					if( adCompanyInter == "AppLovin") {

						dd("ee AdManager.setupAds ");
					}
					
					if( adCompanyInter.Contains("AdMob") ) {
						// Creates the interstitial object that AdMobShowInterstitial needs before
						// it can be called.
						AdMobRequestInterstitial(); //request to the adMob server
					} 
					
					if(adCompanyInter.Contains("AdBuddiz") ) {
						// subscribe to every available Ad Buddiz event in order to log the results
						AdBuddizManager.didFailToShowAd += DidFailToShowAd;
						// The hide and fail events are the ones that return control to the caller.
						AdBuddizManager.didCacheAd += DidCacheAd;
						AdBuddizManager.didShowAd += DidShowAd;
						AdBuddizManager.didClick += DidClick;
						AdBuddizManager.didHideAd += DidHideAd;
						// init and cache ads for Android
						AdBuddizBinding.SetAndroidPublisherKey(AdBuddizAppKey); 
						// init and cache ads for iOS
						AdBuddizBinding.SetIOSPublisherKey("TEST_PUBLISHER_KEY_IOS"); 	
						
						// cache ads from AdBuddiz's servers now
						AdBuddizBinding.CacheAds(); 
					}
				}
				
			}
		}
		else
		{
			dd("No ads because platform="+aa.instance.platform);
			showAds = false;
		}
		
	}
	/// <summary>
	/// The network events are static, so a destroyed manager takes its handlers off them.
	/// </summary>
	private void OnDestroy()
	{
		ChartboostSDK.Chartboost.didFailToLoadInterstitial-= didFailToLoadInterstitial;
		ChartboostSDK.Chartboost.didDismissInterstitial-= didDismissInterstitial;
		ChartboostSDK.Chartboost.didCloseInterstitial-= didCloseInterstitial;
		ChartboostSDK.Chartboost.didClickInterstitial-= didClickInterstitial;
		ChartboostSDK.Chartboost.didCacheInterstitial-= didCacheInterstitial;
		ChartboostSDK.Chartboost.shouldDisplayInterstitial-= shouldDisplayInterstitial;
		ChartboostSDK.Chartboost.didDisplayInterstitial-= didDisplayInterstitial;
		ChartboostSDK.Chartboost.didFailToLoadMoreApps-=didFailToLoadMoreApps;
		ChartboostSDK.Chartboost.didDismissMoreApps-= didDismissMoreApps;
		ChartboostSDK.Chartboost.didCloseMoreApps-= didCloseMoreApps;
		ChartboostSDK.Chartboost.didClickMoreApps-= didClickMoreApps;
		ChartboostSDK.Chartboost.didCacheMoreApps-= didCacheMoreApps;
		ChartboostSDK.Chartboost.shouldDisplayMoreApps-= shouldDisplayMoreApps;
		ChartboostSDK.Chartboost.didDisplayMoreApps-= didDisplayMoreApps;
		ChartboostSDK.Chartboost.didFailToRecordClick-= didFailToRecordClick;
		ChartboostSDK.Chartboost.didFailToLoadRewardedVideo-= didFailToLoadRewardedVideo;
		ChartboostSDK.Chartboost.didDismissRewardedVideo-= didDismissRewardedVideo;
		ChartboostSDK.Chartboost.didCloseRewardedVideo-= didCloseRewardedVideo;
		ChartboostSDK.Chartboost.didClickRewardedVideo-= didClickRewardedVideo;
		ChartboostSDK.Chartboost.didCacheRewardedVideo-= didCacheRewardedVideo;
		ChartboostSDK.Chartboost.shouldDisplayRewardedVideo-= shouldDisplayRewardedVideo;
		ChartboostSDK.Chartboost.didCompleteRewardedVideo-= didCompleteRewardedVideo;
		ChartboostSDK.Chartboost.didDisplayRewardedVideo-= didDisplayRewardedVideo;
		ChartboostSDK.Chartboost.didCacheInPlay-= didCacheInPlay;
		ChartboostSDK.Chartboost.didFailToLoadInPlay-= didFailToLoadInPlay;
		ChartboostSDK.Chartboost.didPauseClickForConfirmation-= didPauseClickForConfirmation;
		ChartboostSDK.Chartboost.willDisplayVideo-= willDisplayVideo;
		AdBuddizManager.didFailToShowAd -= DidFailToShowAd;
		AdBuddizManager.didCacheAd -= DidCacheAd;
		AdBuddizManager.didShowAd -= DidShowAd;
		AdBuddizManager.didClick -= DidClick;
		AdBuddizManager.didHideAd -= DidHideAd;
	}
	/// <summary>
	/// Goes through AdMobShowBanner, which destroys the last BannerView and builds a new one each
	/// time, so hideBannerAd reaches the one on screen.
	/// </summary>
	public void showBannerAd()
	{
		dd("AdManager.showBannerAd from comapny "+adCompanyBanner);
		
		if (showAds)
		{
			dd("AdManager.showBannerAd aaa");
			if (aa.instance.platform == "android")			
			{
				if (adCompanyBanner == "AdMob")
				{
					dd("AdManager.showBannerAd");
					AdMobShowBanner();
				}
				if (adCompanyBanner == "AppLovin")
				{
					dd("AdManager.showBannerAd");
				}
				
			}
			
		}
	}
	
	public void hideBannerAd()
	{
		dd("ADManager.hideBannerAd from comapny "+adCompanyBanner);
		if (showAds)
		{
			if (aa.instance.platform == "android")			
			{
				if (adCompanyBanner == "AdMob")
				{
					AdMobHideBanner();
				}
				if (adCompanyBanner == "AppLovin")
				{
				}
			}
		}
	}

	/// <summary>
	/// Requests a fresh AdMob interstitial only when adCompanyInter names "AdMob".
	/// </summary>
	public void requestInterAd()
	{
		// cache the inter ad when the game has been started
		dd("requesting Interstitial");
		if (showAds)
		{
			if (aa.instance.platform == "android")			
			{
				if (adCompanyInter.Contains("AdMob"))
				{
					AdMobRequestInterstitial();
				}
				if (adCompanyBanner == "AppLovin")
				{
				}
				
			}
			
		}
	}
	
	
	/// <summary>
	/// The network comes from theCompany on each call. caller is stored before showing so the
	/// network callbacks can route back. A company that matches no branch shows nothing and never
	/// calls returnToCaller.
	/// </summary>
	public void showInterAd(string theCaller,string theCompany)
	{
		dd("showing interstitial from "+theCompany+" from caller "+theCaller);
		caller=theCaller;
		if (showAds)
		{
			if (aa.instance.platform == "android")			
			{
				if( theCompany == "AdBuddiz")
				{
					// Control comes back through DidHideAd or DidFailToShowAd.
					AdBuddizBinding.ShowAd();
				}
				
				if ( theCompany == "AdMob") 
				{
					AdMobShowInterstitial();
					
				}
				
				if ( theCompany == "AppLovin") 
				{
				}
				
				if ( theCompany == "ChartBoost")
				{
					// Control comes back through didCloseInterstitial or
					// didFailToLoadInterstitial.
					ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
				}
				
				
			} else {// not android- Dont use inter ads - return immediately 
				returnToCaller();
			} 
		} else {// Dont use inter ads - return immediately 
			returnToCaller();

		}
			
	}
	/// <summary>
	/// Does not check showAds. On other platforms, or with no rewarded-video network, the video fails
	/// at once through failedReward.
	/// </summary>
	public void showRewardedVideo(string theCaller)
	{
		dd("showing reward video from "+adCompanyInter+" from caller "+theCaller);
		caller=theCaller;
		if (aa.instance.platform == "android")			
		{
			if( adCompanyReward=="ChartBoost")
			{
				ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
			}else{
				failedReward();
			}
		}else{
			failedReward();
		}

	}

	/// <summary>
	/// An unknown or empty tag matches no case and does nothing. The tag is cleared once read.
	/// </summary>
	private void returnToCaller()
	{
		dd("admanager.returningtocaller caller="+caller);
		string theCaller=caller;
		caller=string.Empty;
		switch (theCaller)
		{
			
		case "menu":
			menu.instance.OnAdComplete_menu();
			break;
		case "menuExit":
			menu.instance.OnAdComplete_menuExit();
			break;
		case "mainmenuLoadLevel":
			mainMenu.instance.OnAdComplete_mainmenuLoadLevel();
			break;
		case "gamemanagerExit":
			GameManager.instance.OnAdComplete_gamemanagerExit();
			break;
		}
	}
	
	/// <summary>
	/// Only the AdMob branch acts. It destroys the loaded ad, requests the next one and returns to
	/// the caller.
	/// </summary>
	public void hideInterAd()
	{
		if (showAds)
		{
			if( adCompanyInter == "AdBuddiz") 
			{
				
			}
			
			if ( adCompanyInter == "AdMob") 
			{
				AdMobHideInterstitial();
				
			}
		}
	}

	
	//---AdBuddiz Methods
	private void DidFailToShowAd(string adBuddizError)
	{
		dd("Unity: DidFailToShowAd: " + adBuddizError);
		// Clears the flag and hands control back, so the game does not wait on an ad that never
		// appeared.
		isShowingInterAd = false;
		returnToCaller();
	}
	private void DidCacheAd()
	{
		dd("Unity: DidCacheAd");
	}
	private void DidShowAd()
	{
		dd("Unity: DidShowAd");
		isShowingInterAd = true;
	}
	private void DidClick()
	{
		dd("Unity: DidClick");
	}
	private void DidHideAd()
	{
		dd("Unity: DidHideAd");
		// A hidden ad ends the interstitial, so control returns to the caller here.
		isShowingInterAd = false;
		returnToCaller();
	}
	
	//-----AdMob Methods
	public void AdMobShowBanner()
	{
		// The banner size comes from useSmartBanner and the position from bannerAdPosition.
		// SmartBanner stretches across the screen width.
		dd("AdManager.AdMobShowBanner.............");
		string adUnitId = AdMobKey;
		//create banner view
		if(bannerView != null) bannerView.Destroy();
		if(useSmartBanner)
		{
			if(bannerAdPosition =="top") 
				bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Top);
			else 
				bannerView = new BannerView(adUnitId, AdSize.SmartBanner, AdPosition.Bottom);
		}
		else{
			if(bannerAdPosition =="top") 
				bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Top);
			else {
				bannerView = new BannerView(adUnitId, AdSize.Banner, AdPosition.Bottom);
			}}
		// register for banner events
		bannerView.AdLoaded += HandleAdLoaded;
		// Handlers are subscribed before LoadAd so no load result is missed.
		bannerView.AdFailedToLoad += HandleAdFailedToLoad;
		bannerView.AdOpened += HandleAdOpened;
		bannerView.AdClosing += HandleAdClosing;
		bannerView.AdClosed += HandleAdClosed;
		bannerView.AdLeftApplication += HandleAdLeftApplication;
		
		//load ad
		bannerView.LoadAd(createAdRequest());
	}
	public void AdMobHideBanner() 
	{
		// Hiding before any banner exists does nothing.
		if(bannerView != null) {
			bannerView.Hide();
		}
	}
	
	private void AdMobRequestInterstitial()
	{
		// Every request destroys the last InterstitialAd, builds a new one and subscribes to its
		// events before loading.
		string adUnitId = AdMobInterKey;
		
		// Create an interstitial.
		if(interstitial != null) interstitial.Destroy();
		interstitial = new InterstitialAd(adUnitId);
		
		// Load an interstitial ad.
		
		interstitial.AdLoaded += HandleInterstitialLoaded;
		interstitial.AdFailedToLoad += HandleInterstitialFailedToLoad;
		interstitial.AdOpened += HandleInterstitialOpened;
		interstitial.AdClosing += HandleInterstitialClosing;
		interstitial.AdClosed += HandleInterstitialClosed;
		interstitial.AdLeftApplication += HandleInterstitialLeftApplication;
		
		// Loading is asynchronous, so IsLoaded stays false until HandleInterstitialLoaded fires.
		interstitial.LoadAd(createAdRequest());
	}
	
	private AdRequest createAdRequest()
	{
		// Every banner and interstitial request uses this builder. Requests from the listed test
		// devices get test ads.
		return new AdRequest.Builder()
			.AddTestDevice(AdRequest.TestDeviceSimulator)
				.AddTestDevice("0123456789ABCDEF0123456789ABCDEF")
				.AddKeyword("game")
				.SetGender(Gender.Male)
				.SetBirthday(new DateTime(1985, 1, 1))
				.TagForChildDirectedTreatment(false)
				.AddExtra("color_bg", "9B30FF")
				.Build();
	}
	public void AdMobShowInterstitial()
	{
		// Needs interstitial to be non-null, meaning setupAds with AdMob or requestInterAd ran
		// first.
		if(interstitial.IsLoaded())
		{
			interstitial.Show();
		}
		else{
			// The ad is not ready, so the next one starts loading and the game moves on right away
			// instead of waiting.
			AdMobRequestInterstitial();
			returnToCaller();
		}

	}
	
	public void AdMobHideInterstitial()
	{
		// Both branches start a new request. Only a loaded ad is destroyed first. The method
		// always ends by returning to the caller.
		if(interstitial.IsLoaded())
		{
			interstitial.Destroy();
			AdMobRequestInterstitial();
		}
		else{
			AdMobRequestInterstitial();
		}
		returnToCaller();
	}
	
	public void HandleAdLoaded(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleAdLoaded event received.");
	}
	
	public void HandleAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		dd("AdMob Banner: HandleFailedToReceiveAd event received with message: " + args.Message);
	}
	
	public void HandleAdOpened(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleAdOpened event received");
	}
	
	void HandleAdClosing(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleAdClosing event received");
	}
	
	public void HandleAdClosed(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleAdClosed event received");
	}
	
	public void HandleAdLeftApplication(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleAdLeftApplication event received");
	}
	
	public void HandleInterstitialLoaded(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleInterstitialLoaded event received.");
	}
	
	public void HandleInterstitialFailedToLoad(object sender, AdFailedToLoadEventArgs args)
	{
		dd("AdMob Banner: HandleInterstitialFailedToLoad event received with message: " + args.Message);
		// A failed load is not retried here; the next show or request loads again. No show waits on a
		// load, so returnToCaller finds the tag already cleared and does nothing.
		returnToCaller();
	}
	
	public void HandleInterstitialOpened(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleInterstitialOpened event received");
	}
	
	void HandleInterstitialClosing(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleInterstitialClosing event received");
	}
	
	public void HandleInterstitialClosed(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleInterstitialClosed event received");
		// Destroys the shown ad, preloads the next one and returns control.
		AdMobHideInterstitial();
	}
	
	public void HandleInterstitialLeftApplication(object sender, EventArgs args)
	{
		dd("AdMob Banner: HandleInterstitialLeftApplication event received");
	}
	
	private void startTimer()
	{	
		// Started by name so stopTimer can stop it with StopCoroutine.
		StartCoroutine( "timerInterad" );
	}
	
	/// <summary>
	/// Each run raises timerCount, waits one second and restarts itself. Starting from zero, runs
	/// with counts 0 to 5 each wait, so after about six seconds a run sees 6 and calls stopTimer.
	/// </summary>
	private IEnumerator timerInterad()
	{
		dd("timerinterAd..."+timerCount);
		if(timerCount >5) stopTimer();
		else{
			timerCount++;
			yield return new WaitForSeconds(1);
			StartCoroutine( "timerInterad" );
		}
	}
	
	private void stopTimer()
	{
		dd("admanager.stopTimer");
		StopCoroutine( "timerInterad" );
		// Ends the timer by hiding the interstitial, which for AdMob returns to the caller.
		hideInterAd();
	}
	
	//chartBoostMethods=======================================
	void didFailToLoadInterstitial(ChartboostSDK.CBLocation location,ChartboostSDK. CBImpressionError error)
	{
		dd(string.Format ("didFailToLoadInterstitial: {0} at location {1}", error, location));
		// A failed load must still hand control back, or the calling screen would wait forever.
		returnToCaller();
	}

	void didDismissInterstitial (ChartboostSDK.CBLocation location)
	{
		// Only close returns to the caller, so each dismissal triggers a single return.
		dd("didDismissInterstitial: " + location);
	}

	void didCloseInterstitial (ChartboostSDK.CBLocation location)
	{
		dd("didCloseInterstitial: " + location);
		returnToCaller();
	}
	
	void didClickInterstitial (ChartboostSDK.CBLocation location)
	{
		dd("didClickInterstitial: " + location);
	}

	void didCacheInterstitial (ChartboostSDK.CBLocation location)
	{
		dd("didCacheInterstitial: " + location);
	}

	bool shouldDisplayInterstitial (ChartboostSDK.CBLocation location)
	{
		dd("shouldDisplayInterstitial: " + location);
		// Returning true lets Chartboost display every interstitial it is asked to show.
		return true;
	}

	void didDisplayInterstitial (ChartboostSDK.CBLocation location)
	{
		dd("didDisplayInterstitial: " + location);
	}
	
	void didFailToLoadMoreApps (ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		dd(string.Format ("didFailToLoadMoreApps: {0} at location: {1}", error, location));
	}

	void didDismissMoreApps (ChartboostSDK.CBLocation location)
	{
		dd(string.Format ("didDismissMoreApps at location: {0}", location));
	}

	void didCloseMoreApps (ChartboostSDK.CBLocation location)
	{
		dd(string.Format ("didCloseMoreApps at location: {0}", location));
		// Closing More Apps also returns control to whatever caller is stored.
		returnToCaller();
	}

	void didClickMoreApps (ChartboostSDK.CBLocation location)
	{
		dd(string.Format ("didClickMoreApps at location: {0}", location));
	}

	void didCacheMoreApps (ChartboostSDK.CBLocation location)
	{
		dd(string.Format ("didCacheMoreApps at location: {0}", location));
	}

	bool shouldDisplayMoreApps (ChartboostSDK.CBLocation location)
	{
		dd(string.Format ("shouldDisplayMoreApps at location: {0}", location));
		return true;
	}

	void didDisplayMoreApps (ChartboostSDK.CBLocation location)
	{
		dd("didDisplayMoreApps: " + location);
	}

	void didFailToRecordClick (ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		dd(string.Format ("didFailToRecordClick: {0} at location: {1}", error, location));
	}

	void didFailToLoadRewardedVideo (ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		dd(string.Format ("didFailToLoadRewardedVideo: {0} at location {1}", error, location));
		// Reports failure to the screen named by caller through failedReward.
		failedReward();
	}
	
	void didDismissRewardedVideo (ChartboostSDK.CBLocation location)
	{
		dd("didDismissRewardedVideo: " + location);
		// Only close calls closedReward, so OnClosedRewardVideo runs once for one video.
	}
	
	void didCloseRewardedVideo (ChartboostSDK.CBLocation location)
	{
		dd("didCloseRewardedVideo: " + location);
		closedReward();
	}
	
	void didClickRewardedVideo (ChartboostSDK.CBLocation location)
	{
		dd("didClickRewardedVideo: " + location);
	}

	void didCacheRewardedVideo (ChartboostSDK.CBLocation location)
	{
		dd("didCacheRewardedVideo: " + location);
	}

	bool shouldDisplayRewardedVideo (ChartboostSDK.CBLocation location)
	{
		dd("shouldDisplayRewardedVideo: " + location);
		return true;
	}

	void didCompleteRewardedVideo (ChartboostSDK.CBLocation location, int reward)
	{
		dd(string.Format ("didCompleteRewardedVideo: reward {0} at location {1}", reward, location));
		// The reward amount is only logged. What is granted depends on caller alone.
		giveReward();
	}

	void didDisplayRewardedVideo (ChartboostSDK.CBLocation location)
	{
		dd("didDisplayRewardedVideo: " + location);
	}

	void didCacheInPlay (ChartboostSDK.CBLocation location)
	{
		dd("didCacheInPlay called: " + location);
	}
	
	void didFailToLoadInPlay (ChartboostSDK.CBLocation location, ChartboostSDK.CBImpressionError error)
	{
		dd(string.Format ("didFailToLoadInPlay: {0} at location: {1}", error, location));
	}

	void didPauseClickForConfirmation ()
	{
		dd("didPauseClickForConfirmation called");
	}

	void willDisplayVideo (ChartboostSDK.CBLocation location)
	{
		dd("willDisplayVideo: " + location);
	}
	
	
	public void addreward(string message) // this is the received message from ios...
	{
		Debug.Log("Admediator message: "+message);
		// The message becomes the caller tag. A message such as "menuRewardVideo" grants the
		// menu's reward, and any other text grants nothing.
		caller=message;
		giveReward();
	}
	private void giveReward()
	{
		// Only "menuRewardVideo" is handled. Other tags get no reward.
		switch (caller)
		{
		case "menuRewardVideo":
			menu.instance.OnCompletedRewardVideo();
			break;
		}
	}
	private void closedReward()
	{
		// Same tag as giveReward, routed to the menu's close handler.
		switch (caller)
		{
		case "menuRewardVideo":
			menu.instance.OnClosedRewardVideo();
			break;
		}
	}
	private void failedReward()
	{
		// Same tag again, routed to the menu's failure handler.
		switch (caller)
		{
		case "menuRewardVideo":
			menu.instance.OnFailedRewardVideo();
			break;
		}
	}


	/// <summary>
	/// Receives every trace message in this class. Its body is empty, so none of them are written
	/// anywhere.
	/// </summary>
	private void dd(string msg)
	{
	}
}
