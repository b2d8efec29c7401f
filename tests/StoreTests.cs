using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// Store and ad jobs: the menu shop (Google Play), restore (App Store), reward video, rate and exit.
public class StoreTests
{
	static readonly string[] shopButtons = { "btnShopBuy1000", "btnShopBuy5000", "btnShopNoAds", "btnShopSpecial1", "btnShopSpecial2", "btnShopSpecial3", "btnShopSpecial4", "btnShopSpecial5" };

	static GameRun Menu(string platform = "LinuxPlayer")
	{
		return new GameRun(platform: platform).Run("wait 4\ncall menu tapUIbutton btnMenuShop");
	}

	static bool Asked(string sku) { return Engine.Lines.Any(l => l.StartsWith("[store] Google Play purchase " + sku)); }

	// Presses a shop button and lets the store answer; answers the backpack question if asked.
	static void Buy(GameRun game, string button, string answer = null)
	{
		game.Run("call menu tapUIbutton " + button + "\nwait 0.3");
		Assert.Equal(answer != null, Runner.Find("panelDialog").activeSelf);
		if (answer != null) game.Run("call menu clickDialog " + answer + "\nwait 0.3");
	}

	static int[] Marks() { return GameRun.Comp<menu>("menu").shopCheckMarks.Select(m => m.activeSelf ? 1 : 0).ToArray(); }

	// J10: every shop button goes to the store, which answers unpaid: the fail path, nothing
	// delivered. With a filled backpack the bundles that refill it ask first; "no" never asks the store.
	[Fact]
	public void ShopUnpaidFailsAndDeliversNothing()
	{
		var game = Menu();
		aa.instance.ppinvs[0] = "hand-gunm24:abcd";
		foreach (var b in shopButtons)
			Buy(game, b, b == "btnShopSpecial2" ? "no" : b == "btnShopSpecial3" || b == "btnShopSpecial5" ? "yes" : null);
		Assert.Equal(7, Engine.Lines.Count(l => l.EndsWith(": not paid")));
		Assert.False(Asked("special2"));
		Assert.Equal(7, Engine.Lines.Count(l => l.Contains("ailPurchase_")));
		Assert.Equal(100, aa.instance.ppzcoins);
		Assert.Equal(0, aa.instance.ppnoads);
		Assert.Equal("hand-gunm24:abcd", aa.instance.ppinvs[0]);
		Assert.All(Marks(), m => Assert.Equal(0, m));
		Assert.True(game.Logged("[text] txtZcoinBalance: You have 100 z coins"));
		game.Clean();
	}

	// J10, paid (the test switches the store stand-in to paid): each sku delivers its goods once.
	[Fact]
	public void ShopPaidDeliversEverySku()
	{
		Stores.Paid = true;
		try {
			var game = Menu();
			foreach (var b in shopButtons.Take(5))
				Buy(game, b);
			Assert.Equal(100 + 1000 + 5000 + 5000 + 4000, aa.instance.ppzcoins);
			Assert.All(aa.instance.ppinvs, s => Assert.NotEqual("", s));
			Buy(game, "btnShopSpecial3", "yes");
			Buy(game, "btnShopSpecial4");
			Buy(game, "btnShopSpecial5", "yes");
			Assert.Equal(32100, aa.instance.ppzcoins);
			Assert.Equal(100 + 200 + 1000 + 3000, aa.instance.ppammo);
			Assert.Equal(100 + 200 + 1000 + 3000, aa.instance.ppfuel);
			Assert.Equal(1, aa.instance.ppnoads);
			Assert.Equal(1, PlayerPrefs.GetInt("noads_bought"));
			Assert.Contains(aa.instance.ppinvs, s => s.StartsWith("hand-gun"));
			Assert.All(Marks(), m => Assert.Equal(1, m));
			Assert.Equal(8, Engine.Lines.Count(l => l.StartsWith("[store] Google Play purchase") && l.EndsWith(": paid")));
			// A checked item is not sold again.
			Buy(game, "btnShopBuy1000");
			Assert.Equal(32100, aa.instance.ppzcoins);
			Assert.True(game.Logged("You have 32100 z coins"));
			game.Clean();
		} finally {
			Stores.Paid = false;
		}
	}

	// J11: restore purchases reaches the App Store; its failure and its success come back to the menu.
	[Fact]
	public void RestorePurchasesReportsBack()
	{
		var game = Menu().Run("call menu tapUIbutton btnRestorePurchases\nwait 0.3");
		Assert.True(game.Logged("menu.OnRestoreCompleteFail"));
		Stores.Paid = true;
		try {
			game.Run("call menu tapUIbutton btnRestorePurchases\nwait 0.3");
		} finally {
			Stores.Paid = false;
		}
		Assert.True(game.Logged("menu.OnRestoreCompleteSuccess"));
		Assert.Equal(1, PlayerPrefs.GetInt("noads_bought"));
		game.Clean();
	}

	// J13: a watched reward video earns 20 z coins; with no video network (a desktop) the menu is told it failed.
	[Fact]
	public void RewardVideoEarnsTwentyCoins()
	{
		var game = Menu().Run("call menu tapUIbutton btnWatchReward\nwait 2");
		Assert.Equal(120, aa.instance.ppzcoins);
		Assert.True(game.Logged("[text] txtEarnedZcoins: 20 Z coins earned"));
		Assert.True(game.Logged("You have 120 z coins"));
		game.Run("call AdManager showRewardedVideo menuRewardVideo\nwait 0.5");
		Assert.True(game.Logged("menu - failed video"));
		game.Clean();
	}

	// J16: rate opens the store page; Escape shows the exit interstitial, then the app quits.
	[Fact]
	public void RateAndEscapeQuitAfterExitAd()
	{
		var game = Menu().Run("call menu tapUIbutton btnMenuRate\nkey Escape down\nwait 0.1\nkey Escape up\nwait 0.5");
		Assert.True(game.Logged("Application.OpenURL market://details?id=com.example.experimentz"));
		Assert.True(game.Logged("[ads] exit interstitial shown"));
		Assert.False(Engine.Quitting);
		game.Run("wait 1");
		Assert.True(Engine.Quitting);
		game.Clean();
	}

	const string Solo = "call menu tapUIbutton btnSolo\nwait 3\n";

	// J35 (Android): the banner shows 10 s into the game, a second one replaces it; pausing and dying
	// ask for an interstitial, and death hides the banner. The menu's ad manager left no handlers.
	[Fact]
	public void AndroidBannerAfterTenSecondsInterstitialOnPauseAndDeath()
	{
		var game = new GameRun(platform: "Android").Run("wait 4\n" + Solo + "wait 6");
		Assert.False(game.Logged("[ads] banner shown"));
		game.Run("wait 2");
		Assert.True(game.Logged("[ads] banner shown (smart banner, bottom)"));
		Assert.False(game.Logged("[ads] interstitial"));
		var hide = (System.Delegate)typeof(AdBuddizManager).GetField("didHideAd", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
		Assert.Equal(new object[] { AdManager.instance }, hide.GetInvocationList().Select(d => d.Target));
		game.Run("call AdManager showBannerAd\nwait 0.2");
		Assert.True(game.Logged("[ads] banner removed"));
		game.Run("tap MenuBtn\nwait 0.5");
		Assert.Equal("pause", GameManager.instance.state);
		Assert.True(game.Logged("[ads] interstitial requested"));
		game.Run("tap resumeGameBtn\nwait 0.5");
		GameManager.instance.die("zombie", 0);
		Assert.Equal("dead", GameManager.instance.state);
		Assert.True(game.Logged("[ads] banner hidden"));
		Assert.Equal(2, Engine.Lines.Count(l => l.StartsWith("[ads] banner shown")));
		Assert.Equal(2, Engine.Lines.Count(l => l.StartsWith("[ads] interstitial requested")));
		game.Clean();
	}

	// No ads on a desktop; none when ad-free (bought), and then exits, from the menu or the game, quit at once.
	[Fact]
	public void NoAdsOnDesktopOrWhenAdFree()
	{
		var game = new GameRun().Run("wait 4\n" + Solo + "wait 10");
		Assert.False(game.Logged("[ads] banner"));
		Stores.Paid = true;
		try {
			game = Menu("Android");
			Buy(game, "btnShopNoAds");
		} finally {
			Stores.Paid = false;
		}
		game.Run(Solo + "wait 10\ntap MenuBtn\nwait 0.5\ntap exitGameBtn\nwait 0.5");
		Assert.True(game.Logged("HUD showScreen hudPause"));
		Assert.True(Engine.Quitting);
		Assert.False(game.Logged("[ads] banner") || game.Logged("[ads] interstitial") || game.Logged("[ads] exit"));
		game = new GameRun(game.Prefs).Run("wait 4\nkey Escape down\nwait 0.1\nkey Escape up\nwait 0.1");
		Assert.True(Engine.Quitting);
		Assert.False(game.Logged("[ads] exit"));
		game.Clean();
	}

	// J30: the in-game shop's coin packs go to the App Store: unpaid, a fail alert and no coins;
	// paid (set by the test), the coins.
	[Fact]
	public void GameShopCoinPacksThroughAppStore()
	{
		var game = new GameRun().Run("wait 4\n" + Solo + "tap ShopBtn\nwait 0.5\ntap shopZcoinOption1Btn\nwait 0.5");
		Assert.Equal("shop", GameManager.instance.state);
		Assert.True(game.Logged("[text] alertMessage: Purchase not completed."));
		Assert.Equal(100, aa.instance.ppzcoins);
		Stores.Paid = true;
		try {
			game.Run("tap shopZcoinOption2Btn\nwait 0.5");
		} finally {
			Stores.Paid = false;
		}
		Assert.True(game.Logged("[text] alertMessage: Purchase successful."));
		Assert.True(game.Logged("[text] zcoinsRemaining: You have 5100 Z Coins"));
		Assert.Equal(5100, aa.instance.ppzcoins);
		game.Clean();
	}
}
