using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The Photon server stand-in, started here on a free port; other players are host processes in
// real time. This process's game runs to the menu at full speed, then in real time. A test class
// that is a PhotonRun gets a server of its own for each test.
public class PhotonRun : IDisposable
{
	public readonly GameServer.PhotonServer Server = new GameServer.PhotonServer(0);
	readonly List<Process> hosts = new List<Process>();
	readonly List<string> lines = new List<string>();
	readonly string address = Settings.PhotonServer;

	public PhotonRun() { Server.Log = Add; Server.Start(); Settings.PhotonServer = "127.0.0.1:" + Server.Port; }

	void Add(string line) { if (line != null) lock (lines) lines.Add(line); }
	// A line of the server's or the other hosts' output.
	public bool Saw(string text) { lock (lines) return lines.Any(l => l.Contains(text)); }

	// A host (Bob) that creates the private game (password "secret") and walks in circles in it.
	public Process Create(string game, int max)
	{
		return Host("wait 3.5\ntype txtPlayerName Bob\ncall menu tapUIbutton btnSaveName\ncall menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnMenuCreateGame\ntype txtNewGameName " + game
			+ "\ntype txtroom_mp " + max + "\nclick btnPrivate\ntype txtroom_ps secret\ncall menu tapUIbutton btnCreateGame\nwait 4\naxis Vertical 1\naxis TurnLeftRight 0.3\nwait 300");
	}

	public Process Host(string script)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, script);
		var start = new ProcessStartInfo("dotnet", "host.dll " + file) { WorkingDirectory = AppContext.BaseDirectory, RedirectStandardOutput = true };
		start.Environment["GAME_PHOTON_SERVER"] = Settings.PhotonServer;
		start.Environment["GAME_PREFS_FILE"] = file + ".prefs";
		var p = Process.Start(start);
		p.OutputDataReceived += (s, e) => Add(e.Data);
		p.BeginOutputReadLine();
		hosts.Add(p);
		return p;
	}

	public static void Wait(Func<bool> done)
	{
		for (int i = 0; i < 400 && !done(); i++) Thread.Sleep(100);
		Assert.True(done());
	}

	// Runs this game in real time until done (at most 30 s).
	public static void Until(Func<bool> done)
	{
		var runner = new Runner(false);
		for (int i = 0; i < 300 && !done(); i++) runner.Wait(0.1f);
		Assert.True(done());
	}

	// This game in the menu, in the lobby.
	public static GameRun Menu()
	{
		var game = new GameRun().Run("wait 3.5");
		Until(() => game.Logged("aa.OnJoinedLobby"));
		return game;
	}

	// This game in the menu joins a random game.
	public static GameRun JoinRandom()
	{
		var game = Menu().Run("call menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnMenuJoinRandom\ncall menu tapUIbutton btnJoinRandom");
		Until(() => PhotonNetwork.inRoom);
		return game;
	}

	public void Dispose()
	{
		foreach (var p in hosts) if (!p.HasExited) p.Kill();
		Server.Stop();
		Settings.PhotonServer = address;
	}
}

// One other player has made the private game "Alpha" for up to 3 and walks in it.
public class PhotonRoom : PhotonRun
{
	public readonly Process Master;
	public PhotonRoom() { Master = Create("Alpha", 3); Wait(() => Saw("created room 'Alpha'")); }
}

public class PhotonTests : IClassFixture<PhotonRoom>
{
	readonly PhotonRoom room;
	public PhotonTests(PhotonRoom room) { this.room = room; }

	// J05: the menu joins the lobby: spinner hidden, Multi enabled, totals of games and players.
	[Fact]
	public void MenuJoinsLobbyWithTotals()
	{
		var game = PhotonRun.Menu();
		Assert.False(MenuTests.Shown("networkSpinner"));
		Assert.True(GameRun.Comp<Button>("btnMenuMulti").interactable);
		Assert.Equal("1 1", GameRun.Comp<Text>("txtTotGames").text + " " + GameRun.Comp<Text>("txtTotPlayers").text);
		game.Clean();
	}

	// J09: the game is listed as a button with its lock; a wrong password is refused, the right
	// one joins that game, whose creator is the master.
	[Fact]
	public void ActiveGameWithPassword()
	{
		var game = PhotonRun.Menu().Run("call menu tapUIbutton btnMenuMulti");
		var button = Runner.Find("btnActiveGame(Clone)");
		Assert.Equal("Alpha 1/3", string.Join(" ", button.GetComponentsInChildren<Text>().Select(t => t.text)));
		Assert.True(button.transform.Find("imgLock").gameObject.activeSelf);
		game.Run("click btnActiveGame(Clone)\ntype txtPassword nope\ncall menu clickPassword ok");
		Assert.True(MenuTests.Shown("imgpassFail"));
		Assert.Equal("menu", Application.loadedLevelName);
		game.Run("type txtPassword secret\ncall menu clickPassword ok");
		PhotonRun.Until(() => PhotonNetwork.inRoom);
		Assert.Equal("Alpha", PhotonNetwork.room.name);
		Assert.True(PhotonPlayer.Find(1).isMasterClient);
		game.Clean();
	}

	// J08: join random puts this player into the open game.
	[Fact]
	public void JoinRandomGame()
	{
		var game = PhotonRun.JoinRandom();
		Assert.Equal("Alpha", PhotonNetwork.room.name);
		Assert.Equal(2, PhotonNetwork.playerList.Length);
		game.Clean();
	}

	// J17: the master greets the newcomer and sends it the world; the newcomer starts and sees the
	// master's player properties.
	[Fact]
	public void MasterGreetsNewcomer()
	{
		var game = PhotonRun.JoinRandom();
		PhotonRun.Until(() => game.Logged("hudLoadingMessage: Loading inventory..."));
		PhotonRun.Until(() => GameManager.instance.state == "playing");
		Assert.Equal("Bob", PhotonPlayer.Find(1).customProperties["nickname"]);
		game.Clean();
	}

	// J18: the other player's avatar follows its walk: position, turn and walk animation.
	[Fact]
	public void RemoteAvatarFollows()
	{
		var game = PhotonRun.JoinRandom();
		PhotonRun.Until(() => GameObject.Find("playerID1") && "walk".Equals(GameRun.Member("playerID1", "NetworkPlayerMove", "realAnimLayer1")));
		var avatar = GameObject.Find("playerID1").transform;
		var was = avatar.position;
		var turned = avatar.rotation;
		PhotonRun.Until(() => Vector3.Distance(was, avatar.position) > 2 && Quaternion.Angle(turned, avatar.rotation) > 5);
		Assert.True(((Animation)GameRun.Member("playerID1", "PlayerAnimations", "playerAnimations")).IsPlaying("walk"));
		game.Clean();
	}
}

public class PhotonRoomTests : PhotonRun
{
	// J06 (network part): from the lobby, btnSolo disconnects, and the game makes an offline room
	// of one with this player as master.
	[Fact]
	public void SoloLeavesLobbyForOfflineRoom()
	{
		var game = Menu().Run("call menu tapUIbutton btnSolo\nwait 3");
		Assert.True(game.Logged("menu.OnDisconnectedFromPhoton") && GameObject.Find("playerID1") != null);
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom && PhotonNetwork.isMasterClient);
		Assert.Equal(1, PhotonNetwork.player.ID);
		Assert.False(Saw("room"));
		game.Clean();
	}

	// J07: the new game is a room on the server with the menu's settings as lobby properties (public
	// unless chosen otherwise), and its creator is in it as master.
	[Fact]
	public void CreateGameMakesRoomWithLobbyProperties()
	{
		var game = Menu().Run("call menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnMenuCreateGame\ntype txtNewGameName Bravo!\n"
			+ "type txtroom_mp 40\nclick btnServerEUROPE\ncall menu tapUIbutton btnCreateGame");
		Until(() => PhotonNetwork.inRoom && PhotonNetwork.GetRoomList().Length == 1);
		Assert.True(PhotonNetwork.room.name == "Bravo!" && PhotonNetwork.isMasterClient);
		var room = PhotonNetwork.GetRoomList()[0];
		Assert.Equal("Bravo! 1 16", room.name + " " + room.playerCount + " " + room.maxPlayers);
		Assert.Equal("16,0,2,0,,0", string.Join(",", "mp pp sv pv ps td".Split(' ').Select(k => room.customProperties[k])));
		Assert.Equal(Singleton<pubs>.Instance.room_sd, room.customProperties["sd"]);
		game.Clean();
	}

	// J19: the master pings every 3 s; when its pings stop, the others show "not responding" after
	// 7 s; when it leaves, the lowest ID left becomes master and pings.
	[Fact]
	public void MasterWatchdogAndSwitch()
	{
		var master = Create("Echo", 4);
		var game = Menu();
		Until(() => PhotonNetwork.countOfRooms == 1);
		game.Run("call menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnJoinRandom");
		Until(() => game.Logged("got ping from master"));
		Process.Start("kill", "-STOP " + master.Id).WaitForExit();
		Until(() => game.Logged("WARNING: PlayerID2 got no ping from master!!!"));
		Assert.True(MenuTests.Shown("hudimageNotResponding"));
		master.Kill();
		Until(() => PhotonNetwork.isMasterClient && !MenuTests.Shown("hudimageNotResponding"));
		Assert.Equal(2, MasterManager.instance.masterID);
		game.Clean();
	}

	// A full game is shown so and can't be joined at random.
	[Fact]
	public void FullGameRefusesJoinRandom()
	{
		Create("Delta", 2);
		Host("wait 8\ncall menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnJoinRandom\nwait 300");
		Wait(() => Saw("player 2 joined room 'Delta' (2/2)"));
		var game = Menu().Run("call menu tapUIbutton btnMenuMulti");
		Assert.Equal("Delta 2/2", string.Join(" ", Runner.Find("btnActiveGame(Clone)").GetComponentsInChildren<Text>().Select(t => t.text)));
		Assert.False(GameRun.Comp<Button>("btnActiveGame(Clone)").interactable);
		game.Run("call menu tapUIbutton btnJoinRandom");
		Until(() => Saw("joinrandom '' failed"));
		Assert.False(PhotonNetwork.inRoom);
		game.Clean();
	}
}
