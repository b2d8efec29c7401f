using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MainLevelTests
{
	const string Solo = "wait 4\ncall menu tapUIbutton btnSolo\nwait 3\n";

	// J06: btnSolo loads "main", an offline room is made with this player as master, the player is
	// spawned in a spawnPlayer box, the loading screen fades and the game plays.
	[Fact]
	public void SoloGameSpawnsPlayerAndPlays()
	{
		var game = new GameRun().Run(Solo);
		Assert.Equal("main", Application.loadedLevelName);
		Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient);
		var player = GameObject.Find("playerID1").transform.position;
		Assert.Contains(GameObject.FindGameObjectsWithTag("spawnPlayer"), s => Math.Abs(s.transform.position.x - player.x) <= 11 && Math.Abs(s.transform.position.z - player.z) <= 11);
		Assert.Equal("playing", GameManager.instance.state);
		Assert.False(GameObject.Find("hudRig").transform.Find("hudLoading").gameObject.activeSelf);
		Assert.True(GameRun.Comp<hud>("hud").BtnInventory.activeSelf);
		game.Clean();
	}
}
