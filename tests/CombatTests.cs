using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// J23-J28 in a solo game, the player at (-5,0,20), 40 m from the ztown zombies' centre, beside the
// items' spawn box (x 0..20, z 10..30): an item in the way takes a shot or a punch's turn.
public class CombatTests
{
	// A solo game; the hand slot saved from the last game (e.g. "hand-machete:t") is held again.
	static GameRun Solo(string hand = "")
	{
		var game = new GameRun();
		aa.instance.ppinvHand = hand;
		game.Run("wait 4\ncall menu tapUIbutton btnSolo\nwait 3\nmove playerID1 -5 0 20\nwait 5");
		Player.rotation = Quaternion.identity;
		return game;
	}
	static Transform Player { get { return GameManager.instance.player.transform; } }
	static ZombieProps Zombie(string name) { return GameRun.Comp<ZombieProps>("zombieztown" + name); }

	// The zombie stands that far in front of the player, facing it.
	static ZombieProps Face(string name, float dist)
	{
		var z = Zombie(name);
		z.transform.position = Player.position + Player.forward * dist;
		z.transform.rotation = Quaternion.LookRotation(-Player.forward);
		return z;
	}

	// The player looks a little down; the thing stands where the screen centre's ray is 1 m high.
	static void Aim(GameRun game, Transform t)
	{
		game.Run("axis LookUpDown -1\nwait 0.04\naxis LookUpDown 0\nwait 0.02");
		var ray = GameManager.instance.cameraMain.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
		var p = ray.GetPoint((ray.origin.y - 1) / -ray.direction.y);
		t.position = new Vector3(p.x, 0, p.z);
	}

	// J23: a shot costs one round (saved), hits a zombie, puts debris on the level's crate; at 0, "noammo".
	[Fact]
	public void GunShotsHitByLayerAndUseAmmo()
	{
		var game = Solo("hand-gunak47:t");
		var z = Zombie("Male0");
		Aim(game, z.transform);
		game.Run("tap FireGun");
		Assert.Equal(99, aa.instance.ppammo);
		Assert.Equal(99, PlayerPrefs.GetInt("ppammo"));
		Assert.InRange(z.health, 1000 - 570, 1000 - 506);
		z.transform.position = new Vector3(0, 0, 60);
		Aim(game, GameObject.Find("crate").transform);
		game.Run("wait 0.1\ntap FireGun");
		Assert.Equal(1, DamageMan.instance.PSbulletDebris.playCount);
		aa.instance.ppammo = 0;
		game.Run("wait 0.2\ntap FireGun");
		Assert.Equal(0, aa.instance.ppammo);
		Assert.Contains(Object.FindObjectsOfType<AudioSource>(), a => a.clip != null && a.clip.name == "noammo");
		game.Clean();
	}

	// J24: the melee swing carries the weapon into the zombie: damage by weapon.
	[Theory]
	[InlineData("hand-machete", 340)]
	public void MeleeSwingHitsZombieByWeapon(string weapon, int damage)
	{
		var game = Solo(weapon + ":t");
		var z = Face("Male0", 1.15f);
		game.Run("tap FireMelee\nwait 1");
		Assert.Equal(1000 - damage, z.health);
		game.Clean();
	}

	// J25: an empty hand punches a zombie in reach only while a punch clip plays, once a 0.7 s.
	[Fact]
	public void PunchHitsWhileClipPlays()
	{
		var game = Solo();
		var z = Face("Male0", 1.15f);
		game.Run("tap FirePunch\nwait 0.5");
		Assert.Contains(1000 - z.health, new[] { 150, 205 });
		game.Clean();
	}

	// J26: a zombie's blow shows on the health bar.
	[Fact]
	public void ZombieBlowShowsOnHealthBar()
	{
		var game = Solo();
		Face("Male0", 1.15f);
		game.Run("wait 1");
		var pm = PlayerManager.instance;
		Assert.Equal(845, pm.health);
		Assert.Equal(8.46f, pm.hudHealthBar.transform.localScale.x, 3);
		game.Clean();
	}

	// J26 rules: player hits are ignored in PvP-off rooms and from a turd; a 4th gunshot leaves 1.
	[Fact]
	public void PlayerHitRules()
	{
		var game = Solo();
		var pm = PlayerManager.instance;
		Singleton<pubs>.Instance.room_pv = "1";
		pm.registerHit("gun", "hand-gunak47", 100, 1, "player", 1, "player");
		Assert.Equal(1000, pm.health);
		Singleton<pubs>.Instance.room_pv = "0";
		pm.shieldFrom(1);
		Assert.Equal(1, aa.instance.ppturd);
		pm.registerHit("gun", "hand-gunak47", 100, 1, "player", 1, "player");
		Assert.Equal(1000, pm.health);
		PhotonNetwork.SetPlayerCustomProperties(new ExitGames.Client.Photon.Hashtable { { "td", "0" } });
		for (int i = 0; i < 3; i++) pm.registerHit("gun", "hand-gunak47", 100, 1, "player", 1, "player");
		Assert.Equal(700, pm.health);
		pm.registerHit("gun", "hand-gunak47", 0, 1, "player", 1, "player");
		Assert.Equal(1, pm.health);
		game.Clean();
	}

	// Turd mode: weak blows on zombies; over four gunshots in a row on a player shields him from us.
	[Fact]
	public void TurdModeDamageRules()
	{
		var game = Solo();
		aa.instance.ppturd = 1;
		var z = Face("Male0", 1.15f);
		game.Run("tap FirePunch\nwait 0.7");
		Assert.Equal(950, z.health);
		aa.instance.ppturd = 0;
		var other = (GameObject)Object.Instantiate(Engine.Prefab("Player"), new Vector3(0, 0, 90), Quaternion.identity);
		other.GetComponent<PhotonView>().ownerId = 2;
		for (int i = 0; i < 5; i++) DamageMan.instance.hit("gun", "hand-gunak47", 550, Vector3.zero, 1, "player", other, Vector3.zero, Vector3.zero, 0);
		Assert.Contains("~2/", (string)Runner.Member(PlayerManager.instance, "sfrom"));
		game.Clean();
	}

	// J27: eaten by zombies: die screen and reason, the ragdoll the die camera circles and the
	// zombies eat, then "testmenu" after the die time.
	[Fact]
	public void EatenByZombiesDiesAndReturnsToMenu()
	{
		var game = Solo();
		Face("Male0", 1.15f);
		game.Run("wait 10");
		Assert.Equal("dead", GameManager.instance.state);
		Assert.Equal("EATEN BY ZOMBIES.", GameManager.instance.dieReason);
		var rd = GameObject.Find("deadplayer1");
		Assert.Equal("deadplayer", rd.tag);
		Assert.Same(rd.transform, GameRun.Comp<RotateAndOrbit>("cameraDie").target);
		game.Run("wait 5");
		Assert.True(game.Logged("[text] dieMessage: EATEN BY ZOMBIES."));
		Assert.Equal("eatdeadplayer", Zombie("Male0").GetComponent<zombieNav>().state);
		game.Run("wait 4");
		Assert.Equal("testmenu", Application.loadedLevelName);
		game.Clean();
	}

	// J28: zombies wander from waypoint to waypoint, chase a near player, die of two shots (kill and
	// coin credited, ragdoll pushed) and come back at a waypoint 5-10 s later; a hit of all its
	// health leaves a zombie dead.
	[Fact]
	public void ZombiesChaseDieAndRespawn()
	{
		var game = Solo("hand-gunak47:t");
		var z = Zombie("Male0");
		var nav = z.GetComponent<zombieNav>();
		var was = z.transform.position;
		game.Run("wait 1");
		Assert.Equal("walk", nav.state);
		Assert.NotEqual(was, z.transform.position);
		var wp = (Transform)Runner.Member(nav, "ttarg");
		z.transform.position = wp.position + Vector3.right;
		game.Run("wait 3");
		Assert.True(Vector3.Distance(z.transform.position, wp.position) > 1);
		z.transform.position = Player.position + Player.forward * 8;
		game.Run("wait 0.1");
		Assert.Equal("chaseplayer", nav.state);
		int kills = aa.instance.ppzkills, coins = aa.instance.ppzcoins;
		Aim(game, z.transform);
		game.Run("tap FireGun\nwait 0.2\ntap FireGun");
		Assert.Equal(kills + 1, aa.instance.ppzkills);
		Assert.Equal(coins + 1, aa.instance.ppzcoins);
		Assert.Equal("dead", nav.state);
		var rd = GameObject.FindGameObjectsWithTag("zombieRDmale").Single();
		Assert.True(rd.transform.Find("Armature").GetComponent<Rigidbody>().velocity.y > 0);
		Assert.Equal(Vector3.zero, z.transform.position);
		game.Run("wait 10.2");
		Assert.Equal("walk", nav.state);
		Assert.InRange(Vector3.Distance(z.transform.position, new Vector3(0, 0, 60)), 0, 12);
		z.takeHit(z.health);
		Assert.Equal("dead", z.state);
		game.Clean();
	}

	// Zombies show one of three textures; a group is active only while a player is near it.
	[Fact]
	public void ZombieTexturesAndProximity()
	{
		var game = Solo();
		var zm = GameRun.Comp<ZombieManager>("ZombieManager");
		foreach (var z in zm.zombies.Select(z => z.GetComponent<ZombieProps>()))
			Assert.Same(zm.zombieTextures[z.texno - 1], z.skinMesh.material.mainTexture);
		Assert.True(zm.zombies_ztown.activeSelf);
		Assert.False(zm.zombies_cleo.activeSelf);
		game.Run("move playerID1 400 0 20\nwait 5");
		Assert.False(zm.zombies_ztown.activeSelf);
		Assert.True(zm.zombies_cleo.activeSelf);
		game.Clean();
	}
}

public class CombatPhotonTests : PhotonRun
{
	// Bob makes a game (PvP on) and stands at (-60,0,-60); this player, a gun in hand, joins it.
	GameRun Join()
	{
		Host("wait 3.5\ntype txtPlayerName Bob\ncall menu tapUIbutton btnSaveName\ncall menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnMenuCreateGame\n"
			+ "call menu tapUIbutton btnCreateGame\nwait 4\nmove playerID1 -60 0 -60\nwait 300");
		Wait(() => Saw("created room"));
		var game = Menu();
		aa.instance.ppinvHand = "hand-gunak47:t";
		game.Run("type txtPlayerName Alice\ncall menu tapUIbutton btnSaveName\ncall menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnJoinRandom");
		Until(() => PhotonNetwork.inRoom && GameManager.instance.state == "playing" && GameObject.Find("playerID1")
			&& hud.instance.BtnFire_gun.activeInHierarchy);
		return game;
	}

	// This player looks a little down and, before each of two shots, steps until the screen centre's
	// ray meets t 1 m high (the camera follows him with a lag; t may walk).
	static void ShootTwice(GameRun game, Transform t)
	{
		var me = GameManager.instance.player.transform;
		me.position = t.position - Vector3.forward * 6;
		me.rotation = Quaternion.identity;
		game.Run("axis LookUpDown -1\nwait 0.04\naxis LookUpDown 0\nwait 0.02");
		for (int shot = 0; shot < 2; shot++)
		{
			for (int i = 0; i < 20; i++)
			{
				var ray = GameManager.instance.cameraMain.ViewportPointToRay(new Vector3(0.5f, 0.5f, 0));
				var p = ray.GetPoint((ray.origin.y - 1) / -ray.direction.y);
				var step = new Vector3(t.position.x - p.x, 0, t.position.z - p.z);
				if (step.magnitude < 0.3f) break;
				me.position += step;
				game.Run("wait 0.2");
			}
			game.Run("tap FireGun\nwait 0.2");
		}
	}

	// J23, J27 online: two gunshots kill Bob, "KILLED BY Alice" on his die screen; this player is
	// credited with the kill, "You killed Bob", and sees his ragdoll.
	[Fact]
	public void ShotPlayerDiesAndKillerIsCredited()
	{
		var game = Join();
		var bob = GameObject.Find("playerID1").transform;
		Until(() => Vector3.Distance(bob.position, new Vector3(-60, 0, -60)) < 0.5f);
		int kills = aa.instance.pppkills;
		ShootTwice(game, bob);
		Until(() => game.Logged("[text] alertMessage: You killed Bob"));
		Assert.Equal(kills + 1, aa.instance.pppkills);
		Until(() => GameObject.Find("deadplayer1"));
		Assert.Equal("deadplayer", GameObject.Find("deadplayer1").tag);
		Wait(() => Saw("[text] dieMessage: KILLED BY Alice"));
		game.Clean();
	}

	// J28 online: the master's zombies walk here too; this player's two gunshot hits (as fireGun hands
	// a ray's hit to DamageMan) go to the master, whose kill puts the zombie down here with its ragdoll
	// and credits this player with the kill and the coin.
	[Fact]
	public void ZombieKilledThroughTheMaster()
	{
		var game = Join();
		var nav = GameRun.Comp<zombieNav>("zombieztownMale0");
		Until(() => nav.state == "walk");
		int kills = aa.instance.ppzkills, coins = aa.instance.ppzcoins;
		for (int i = 0; i < 2; i++)
			DamageMan.instance.hit("gun", "hand-gunak47", 550, nav.transform.position, PhotonNetwork.player.ID, "player", nav.gameObject, nav.transform.position, Vector3.back, 0);
		Assert.Equal("walk", nav.state);
		Until(() => nav.state == "dead");
		Assert.Single(GameObject.FindGameObjectsWithTag("zombieRDmale"), rd => rd.activeSelf);
		Assert.Equal(kills + 1, aa.instance.ppzkills);
		Assert.Equal(coins + 1, aa.instance.ppzcoins);
		game.Clean();
	}
}
