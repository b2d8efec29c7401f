using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using StandIn;
using UnityEngine;
using Xunit;

public class MainLevelTests
{
	const string Solo = "wait 4\ncall menu tapUIbutton btnSolo\nwait 3\n";

	static GameObject Go(string name) { return GameRun.Comp<Transform>(name).gameObject; }
	static string State { get { return GameManager.instance.state; } }
	static Transform Player { get { return GameObject.Find("playerID1").transform; } }
	static bool AtSpawn(Vector3 p) { return GameObject.FindGameObjectsWithTag("spawnPlayer").Any(s => Math.Abs(s.transform.position.x - p.x) <= 11 && Math.Abs(s.transform.position.z - p.z) <= 11); }

	// A run with these saved settings (PlayerPrefs file lines "i<TAB>key<TAB>value").
	static GameRun WithPrefs(params string[] ints)
	{
		var file = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".txt");
		File.WriteAllLines(file, ints.Select(kv => "i\t" + kv.Replace("=", "\t")));
		return new GameRun(file);
	}

	// J06: btnSolo loads "main", an offline room is made with this player as master, the player is
	// spawned in a spawnPlayer box, the loading screen fades and the game plays.
	[Fact]
	public void SoloGameSpawnsPlayerAndPlays()
	{
		var game = new GameRun().Run(Solo);
		Assert.Equal("main", Application.loadedLevelName);
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient);
		Assert.True(AtSpawn(Player.position));
		Assert.Equal("playing", State);
		Assert.False(Go("hudLoading").activeSelf);
		Assert.True(Go("InventoryBtn").activeSelf);
		game.Clean();
	}

	// J06: a solo game started while the menu is still connecting keeps playing when that
	// connection ends later (a server that accepts, never answers, then hangs up).
	[Fact]
	public void SoloWhileConnectingKeepsPlaying()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		string address = Settings.PhotonServer;
		Settings.PhotonServer = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
		try
		{
			var game = new GameRun().Run("wait 4");
			var client = listener.AcceptTcpClient();
			game.Run("call menu tapUIbutton btnSolo\nwait 3");
			client.Close();
			Thread.Sleep(500);
			game.Run("wait 2");
			Assert.Equal("main", Application.loadedLevelName);
			Assert.Equal("playing", State);
			game.Clean();
		}
		finally { Settings.PhotonServer = address; listener.Stop(); }
	}

	// J04 in game: draw distance, sensitivity, wall clip, quality level and high-quality water.
	[Fact]
	public void SavedSettingsApplyInGame()
	{
		var game = WithPrefs("ppsens=3", "ppnoclip=1", "ppdrawdist=800", "ppgraphicsQuality=3").Run(Solo);
		Assert.Equal(800, GameRun.Comp<Camera>("cameraThirdPerson").farClipPlane);
		Assert.Equal(800, GameRun.Comp<Camera>("cameraFirstPerson").farClipPlane);
		var lmove = Player.GetComponent<LocalPlayerMove>();
		Assert.Equal(170, lmove.turnSpeed);
		Assert.Equal(150, lmove.lookSpeed);
		var clip = GameRun.Comp<ProtectCameraFromWallClip>("cameraThirdPerson");
		Assert.True(clip.enabled);
		Assert.Equal("CamFocus", clip.pivot.name);
		Assert.Equal(QualityLevel.Simple, QualitySettings.currentLevel);
		Assert.Equal(0.7f, Terrain.activeTerrain.detailObjectDensity);
		Assert.True(Go("waterHQ").activeSelf && !Go("waterLQ").activeSelf);
		game.Clean();
	}

	// J33: the visible water tiles tell their reflection as a camera draws them; the quality picks
	// low water by default.
	[Fact]
	public void WaterTilesRenderByQuality()
	{
		var game = new GameRun().Run(Solo);
		Assert.True(Go("waterLQ").activeSelf && !Go("waterHQ").activeSelf);
		var low = GameRun.Comp<WaterBase>("waterLQTiles");
		Assert.True(low.tilesRendered > 0);
		Assert.Equal("cameraThirdPerson", low.lastCamera.name);
		Assert.Equal(0, GameRun.Comp<PlanarReflection>("waterHQTiles").tilesRendered);
		game.Clean();
	}

	// J20: the sticks come from the axes, HUD buttons are hit by the game's raycast through the HUD
	// camera, and the modal screens open and close.
	[Fact]
	public void AxesAndHudButtonsDriveTheGame()
	{
		var game = new GameRun().Run(Solo);
		var start = Player.position;
		game.Run("axis Vertical 1\nwait 1\naxis Vertical 0");
		Assert.InRange(Vector3.Distance(start, Player.position), 3, 4.1f);
		foreach (var (open, screen, state, close) in new[] { ("InventoryBtn", "hudInventory", "inventory", "closeInventoryBtn"),
			("ShopBtn", "hudShop", "shop", "closeShopBtn"), ("MenuBtn", "hudPause", "pause", "resumeGameBtn"), ("MenuBtn", "hudPause", "pause", "closePauseBtn") })
		{
			game.Run("tap " + open);
			Assert.Equal(state, State);
			Assert.True(Go(screen).activeSelf);
			Assert.False(Go("MenuBtn").activeSelf);
			game.Run("tap " + close);
			Assert.Equal("playing", State);
			Assert.False(Go(screen).activeSelf);
		}
		game.Clean();
	}

	// J20 on Android: a touch on the left half is the move stick, a touch on a button presses it.
	[Fact]
	public void TouchSticksAndButtonsOnAndroid()
	{
		var game = new GameRun(null, "Android").Run(Solo + "mouse 300 300 down\nwait 0.1\nmouse 300 500\nwait 0.5");
		Assert.Equal(1, GameManager.instance.leftvert);
		Assert.True(Go("steerLeftPad").activeSelf);
		game.Run("mouse 300 500 up\nwait 0.1\ntap ChatBtn");
		Assert.False(Go("steerLeftPad").activeSelf);
		Assert.Equal("chat", State);
		game.Clean();
	}

	// J21: walk, turn and look with their animations, jump and fall back to the ground, the
	// terrain snap after a long drop, and back to a spawn point each time it falls out of bounds.
	[Fact]
	public void PlayerWalksTurnsLooksAndJumps()
	{
		var game = new GameRun().Run(Solo);
		var anim = Player.Find("playerModel").GetComponent<Animation>();
		Assert.True(anim.IsPlaying("idle"));
		float yaw = Player.eulerAngles.y;
		game.Run("axis Vertical 1\naxis TurnLeftRight 1\naxis LookUpDown -1\nwait 1");
		Assert.True(anim.IsPlaying("walk"));
		Assert.NotEqual(yaw, Player.eulerAngles.y);
		Assert.Equal(70, Player.GetComponent<LocalPlayerMove>().currentXRotation);
		game.Run("axis Vertical 0\naxis LookUpDown 0\nwait 0.1");
		Assert.True(anim.IsPlaying("turnRight"));
		game.Run("axis TurnLeftRight 0\ntap JumpBtn\nwait 0.2");
		Assert.True(Player.position.y > 0.5f);
		Assert.True(anim.IsPlaying("jumpPose"));
		game.Run("wait 1");
		Assert.Equal(0, Player.position.y, 2);
		Player.position += new Vector3(0, 60, 0);
		game.Run("wait 0.04");
		Assert.InRange(Player.position.y, 0.5f, 1.1f);
		game.Run("wait 8");
		for (int i = 0; i < 2; i++)
		{
			game.Run("move playerID1 300 -10 300\nwait 1");
			Assert.True(AtSpawn(Player.position));
		}
		game.Clean();
	}

	// J22: CamBtn switches third and first person; ScopeBtn shows only for the sniper guns and
	// switches the scope camera on and off.
	[Fact]
	public void CameraAndScopeButtons()
	{
		var game = new GameRun().Run(Solo);
		Assert.Equal("cameraThirdPerson", Camera.main.name);
		game.Run("tap CamBtn");
		Assert.Equal("cameraFirstPerson", Camera.main.name);
		Assert.False(Go("ScopeBtn").activeSelf);
		Player.GetComponent<LocalPlayerMove>().setHoldItem("gunm24", "hand-gunm24", "gun");
		Assert.True(Go("ScopeBtn").activeSelf && Go("FireGun").activeSelf);
		game.Run("tap ScopeBtn");
		Assert.Equal("cameraScope", Camera.main.name);
		Assert.True(GameManager.instance.usingScope && Go("hudScope").activeSelf);
		game.Run("tap ScopeBtn");
		Assert.Equal("cameraFirstPerson", Camera.main.name);
		Player.GetComponent<LocalPlayerMove>().setHoldItem("gunak47", "hand-gunak47", "gun");
		Assert.False(Go("ScopeBtn").activeSelf);
		game.Clean();
	}

	// J32: the master starts the day at a random time; the time of day advances faster at night
	// and wraps at midnight; the sky follows it.
	[Fact]
	public void DayNightAdvances()
	{
		var game = new GameRun().Run(Solo);
		var day = GameRun.Comp<DayNightMan>("DayNightMan");
		var sky = GameRun.Comp<uSkyManager>("uSky");
		var starts = Enumerable.Range(0, 10).Select(i => { day.setRandomTime(); return sky.Timeline; }).ToList();
		Assert.True(starts.Distinct().Count() > 1);
		day.tod = 12;
		float t = day.tod;
		game.Run("wait 10");
		Assert.Equal(t + 0.2f, day.tod, 2);
		Assert.Equal(day.tod, sky.Timeline);
		day.tod = 23.9f;
		game.Run("wait 3");
		Assert.InRange(sky.Timeline, 0, 0.1f);
		game.Clean();
	}

	// J34: a chat line goes to all (here: this client), shifts the older line down, shows on the HUD
	// and plays its sound unless the toggle is off; the talk screen opens and closes.
	[Fact]
	public void ChatAndTalk()
	{
		var game = new GameRun().Run(Solo);
		aa.instance.ppplayerName = "Bob";
		game.Run("tap ChatBtn\ntype txtMyChat  hello \ntap BtnSend\ntype txtMyChat again\ntap BtnSend");
		Assert.Equal("again", Go("chatLine0").transform.Find("txtChat").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("hello", Go("chatLine1").transform.Find("txtChat").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Equal("again", GameRun.Comp<TextMesh>("lastChatMessage").text);
		Func<int> sounds = () => UnityEngine.Object.FindObjectsOfType<AudioSource>().Count(s => s.clip != null && s.clip.name == "chatarrive");
		Assert.Equal(2, sounds());
		game.Run("click chatSound\ntype txtMyChat third\ntap BtnSend\ntap closeChatBtn");
		Assert.Equal(2, sounds());
		Assert.Equal("playing", State);
		Assert.False(Go("ChatCanvas").activeSelf);
		game.Run("tap TalkBtn");
		Assert.Equal("talk", State);
		Assert.True(Go("hudTalk").activeSelf);
		game.Run("call GameManager tapUIbutton BtnTalkClose");
		Assert.Equal("playing", State);
		Assert.False(Go("hudTalk").activeSelf);
		game.Clean();
	}

	// J36 with FocusMan: Escape and an app pause go to the pause screen, except while chatting;
	// mainMenuBtn saves position and health and goes to "testmenu", and the next game starts with
	// that health; exitGameBtn quits after the exit interstitial.
	[Fact]
	public void PauseMainMenuAndExit()
	{
		var game = new GameRun().Run(Solo + "key Escape down\nkey Escape up\nwait 0.1");
		Assert.Equal("pause", State);
		game.Run("tap resumeGameBtn\ntap ChatBtn\ncall FocusMan OnApplicationPause true");
		Assert.Equal("chat", State);
		game.Run("tap closeChatBtn\ncall FocusMan OnApplicationPause true");
		Assert.Equal("pause", State);
		PlayerManager.instance.health = 640;
		float x = Player.position.x;
		game.Run("tap mainMenuBtn\nwait 1");
		Assert.Equal("testmenu", Application.loadedLevelName);
		Assert.True(aa.instance.ppgopos == 1 && aa.instance.ppgophealth == 640 && aa.instance.ppgopx == x);
		game.Run(Solo);
		Assert.Equal(640, PlayerManager.instance.health);
		game.Run("tap MenuBtn\ntap exitGameBtn\nwait 0.5");
		Assert.False(StandIn.Engine.Quitting);
		Assert.True(game.Logged("[ads] exit interstitial shown"));
		game.Run("wait 1");
		Assert.True(StandIn.Engine.Quitting);
		game.Clean();
	}
}
