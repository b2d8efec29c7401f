using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	// A PlayerPrefs file holding these "type<TAB>key<TAB>value" lines.
	public static string Prefs(params string[] lines)
	{
		var file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		File.WriteAllLines(file, lines);
		return file;
	}

	public static bool Shown(string name) { return Runner.Find(name).activeInHierarchy; }
	static bool Drawn(string name) { return Runner.Find(name).GetComponent<Renderer>().enabled; }

	// J02: the front page from saved values: coins, name, dressed avatar, ad-free mark (bought
	// before: noads_bought), settings controls; the session is counted and saved.
	[Fact]
	public void FrontPageShowsTheSavedPlayer()
	{
		var game = new GameRun(Prefs("i\tppzcoins\t777", "s\tppplayerName\tAnn", "s\tppinvHead\thead-cap:ab12",
			"s\tppinvHand\thand-gunak47:q1w2", "i\tnoads_bought\t1", "i\tppsessions\t4", "i\tppsens\t3", "i\tppdrawdist\t800"));
		game.Run("wait 3.5");
		Assert.True(game.Logged("[text] txtZcoinBalance: You have 777 z coins"));
		Assert.Equal("Ann", GameRun.Comp<InputField>("txtPlayerName").text);
		Assert.True(Drawn("head-cap") && !Drawn("head-helmet") && !Drawn("tops-jacket"));
		Assert.True(Drawn("hand-gunak47") && !Drawn("hand-pipe"));
		Assert.Equal(1, aa.instance.ppnoads);
		Assert.True(Shown("shopCheckMarks2") && !Shown("shopCheckMarks0") && Shown("panelFrontPage"));
		Assert.Equal("btnSens3", GameRun.Comp<RadioButtons>("panelSettingsSens").currentValue);
		Assert.Equal(800, GameRun.Comp<Slider>("drawDistance").value);
		Assert.Contains("i\tppsessions\t5", File.ReadAllLines(game.Prefs));
		game.Clean();
	}

	static readonly string[] panels = { "panelFrontPage", "panelMulti", "panelSolo", "panelShop", "panelReward", "panelFree",
		"panelSettings", "panelLeaders", "panelActiveGames", "panelCreateGame", "panelJoinRandom", "panelShopItems", "panelShopCoupon" };

	// J03: each menu button shows its group and panel; while loading a game, taps are refused.
	[Fact]
	public void MenuButtonsShowTheirPanels()
	{
		var game = new GameRun();
		game.Run("wait 3.5");
		foreach (var step in new[] { "btnMenuMulti panelMulti panelCreateGame", "btnMenuActiveGames panelMulti panelActiveGames",
			"btnMenuJoinRandom panelMulti panelJoinRandom", "btnMenuCreateGame panelMulti panelCreateGame", "btnMenuSolo panelSolo",
			"btnMenuShop panelShop panelShopItems", "btnMenuShopCoupon panelShop panelShopCoupon", "btnMenuShopItems panelShop panelShopItems",
			"btnMenuReward panelReward", "btnMenuFree panelFree", "btnMenuLeaders panelLeaders", "btnMenuSettings panelSettings",
			"btnMenuFrontPage panelFrontPage" })
		{
			var words = step.Split(' ');
			game.Run("call menu tapUIbutton " + words[0]);
			Assert.Equal(string.Join(" ", words.Skip(1)), string.Join(" ", panels.Where(Shown)));
		}
		game.Run("call menu tapUIbutton btnSolo\ncall menu tapUIbutton btnMenuSettings");
		Assert.True(game.Logged("cannot tap because state=loadlevel"));
		Assert.False(Shown("panelSettings"));
		game.Clean();
	}

	// J04: the settings buttons, name and draw distance are saved and set again after a restart.
	[Fact]
	public void SettingsAreKeptAfterRestart()
	{
		var game = new GameRun();
		game.Run("wait 3.5\ncall menu tapUIbutton btnMenuSettings\nclick btnQuality1\nclick btnSens3\nclick btnNoclipOn\n" +
			"type txtPlayerName Bob\ntype drawDistance 900\ncall menu tapUIbutton btnSaveName\nquit");
		game = new GameRun(game.Prefs);
		game.Run("wait 3.5");
		var a = aa.instance;
		Assert.Equal(new[] { 1, 3, 1, 900 }, new[] { a.ppgraphicsQuality, a.ppsens, a.ppnoclip, a.ppdrawdist });
		Assert.Equal("btnQuality1 btnSens3 btnNoclipOn", string.Join(" ",
			new[] { "panelSettingsQuality", "panelSettingsSens", "panelSettingsNoclip" }.Select(p => GameRun.Comp<RadioButtons>(p).currentValue)));
		Assert.Equal(900, GameRun.Comp<Slider>("drawDistance").value);
		Assert.Equal("Bob", GameRun.Comp<InputField>("txtPlayerName").text);
		game.Clean();
	}

	// Last run's turd mode sticks (ppoldturd): a player saved in it starts the next game in it.
	[Fact]
	public void TurdModeSticksToTheNextGame()
	{
		var game = new GameRun(Prefs("i\tppturd\t1")).Run("wait 3.5\ncall menu tapUIbutton btnSolo\nwait 3");
		Assert.Equal("main", Application.loadedLevelName);
		Assert.Equal(1, aa.instance.ppturd);
		game.Clean();
	}
}
