using System;
using System.IO;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The menu's web API paths against the server stand-in, started here on a free port with a copy
// of the shipped data folder.
public class WebTests : IDisposable
{
	readonly string data = Path.Combine(Path.GetTempPath(), "web-" + Guid.NewGuid());
	readonly GameServer.WebApi web;

	public WebTests()
	{
		Directory.CreateDirectory(data);
		foreach (var f in Directory.GetFiles(GameServer.Program.DefaultDataDir())) File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
		web = new GameServer.WebApi(data, 0);
		web.Start();
		Settings.WebApi = web.BaseUrl;
	}

	public void Dispose() { web.Stop(); }

	// Runs game time until done: the replies come over real HTTP in the background.
	static void Until(GameRun game, Func<bool> done)
	{
		for (var end = DateTime.Now.AddSeconds(10); !done() && DateTime.Now < end; ) game.Run("wait 0.1");
		Assert.True(done());
	}

	static void Redeem(GameRun game, string message)
	{
		game.Run("call menu tapUIbutton btnRedeemCoupon");
		Until(game, () => game.Logged("[text] txtCouponMessage: " + message));
	}

	// J12: a valid coupon grants once, then is redeemed already; a wrong code and a server that is
	// down grant nothing.
	[Fact]
	public void CouponValidRedeemedInvalidAndServerDown()
	{
		var game = new GameRun();
		game.Run("wait 3.5\ncall menu tapUIbutton btnMenuShop\ncall menu tapUIbutton btnMenuShopCoupon\ntype txtCouponCode STARTER1");
		Redeem(game, "You got 500 Z coins, 100 ammo and 100 fuel");
		Assert.True(MenuTests.Shown("chkCouponVerified"));
		Redeem(game, "Redeemed already!");
		game.Run("type txtCouponCode NOPE");
		Redeem(game, "Coupon code not valid :(");
		web.Stop();
		Redeem(game, "Sorry, not able to redeem coupon now.");
		Assert.Equal(new[] { 600, 200, 200 }, new[] { aa.instance.ppzcoins, aa.instance.ppammo, aa.instance.ppfuel });
		Assert.True(game.Logged("[text] txtZcoinBalance: You have 600 z coins"));
		game.Clean();
	}

	// The ad-free coupon type makes the game ad-free, and that is saved.
	[Fact]
	public void AdFreeCouponRemovesAds()
	{
		var game = new GameRun();
		game.Run("wait 3.5\ncall menu tapUIbutton btnMenuShop\ncall menu tapUIbutton btnMenuShopCoupon\ntype txtCouponCode NOADS1");
		Redeem(game, "Ads removed.");
		Assert.Contains("i\tppnoads\t1", File.ReadAllLines(game.Prefs));
		Assert.Equal(100, aa.instance.ppzcoins);
		game.Clean();
	}

	// J14: the menu boot uploads the player's kills; the leaders page shows them and both top lists
	// from the server, in order, the player among them.
	[Fact]
	public void LeadersShowOwnKillsAndUploadedScore()
	{
		var game = new GameRun(MenuTests.Prefs("s\tppplayerName\tAnn Lee", "i\tppzkills\t80", "i\tpppkills\t3"));
		game.Run("wait 3.5");
		Until(game, () => File.ReadAllText(Path.Combine(data, "scores.txt")).Contains("Ann Lee;80;3"));
		game.Run("call menu tapUIbutton btnMenuLeaders");
		Until(game, () => game.Logged("type=zkills") && game.Logged("type=pkills"));
		Assert.Equal("80 3", GameRun.Comp<InputField>("txtzkills").text + " " + GameRun.Comp<InputField>("txtpkills").text);
		Assert.Equal("Survivor 120 Ann Lee 80 Medic 75 Sniper 42", List("top50zkillsContainer"));
		Assert.Equal("Sniper 17 Survivor 4 Ann Lee 3 Medic 0", List("top50pkillsContainer"));
		game.Clean();
	}

	static string List(string container)
	{
		return string.Join(" ", Runner.Find(container).transform.AllChildren(true).Select(t => t.GetComponent<Text>()).Where(t => t != null).Select(t => t.text));
	}

	// With the server down the lists stay empty; opened again once it is back, they load.
	[Fact]
	public void LeadersLoadAgainAfterServerDown()
	{
		int port = web.Port;
		web.Stop();
		var game = new GameRun();
		game.Run("wait 3.5\ncall menu tapUIbutton btnMenuLeaders");
		Until(game, () => Engine.Lines.Count(l => l.StartsWith("error=")) == 2);
		Assert.Equal("", List("top50zkillsContainer"));
		var back = new GameServer.WebApi(data, port);
		back.Start();
		game.Run("call menu tapUIbutton btnMenuFrontPage\ncall menu tapUIbutton btnMenuLeaders");
		Until(game, () => List("top50pkillsContainer") == "Sniper 17 Survivor 4 Medic 0");
		back.Stop();
		game.Clean();
	}

	// J15: news and thanks from the server's news file on the front page.
	[Fact]
	public void FrontPageShowsNewsAndThanks()
	{
		File.WriteAllLines(Path.Combine(data, "news.txt"), new[] { "Cars are back", "Thanks, Ann" });
		var game = new GameRun();
		game.Run("wait 3.5");
		Until(game, () => GameRun.Comp<Text>("txtThanks").text == "Thanks, Ann");
		Assert.Equal("Cars are back", GameRun.Comp<Text>("txtNews").text);
		game.Clean();
	}
}
