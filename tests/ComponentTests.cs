// J37: the scene components run when placed, by the host's `spawn` or in the "components" level.
using UnityEngine;
using Xunit;

public class ComponentTests
{
	static GameRun Components(string script = "")
	{
		return new GameRun().Run("wait 3.1\nlevel components\n" + script);
	}

	static GameObject Go(string name) { return Runner.Find(name); }

	// The menu's intro zombie walks and stops, its animation too, at the stopper; turned, it walks
	// the way it faces then.
	[Fact]
	public void IntroZombieWalksUntilItsStopper()
	{
		var game = new GameRun().Run("wait 3.5");
		var z = GameRun.Comp<zombieIntroAnimations>("zombieIntro");
		Assert.True(z.moveit);
		Assert.True(z.GetComponent<Animation>().IsPlaying("defAnimation"));
		game.Run("wait 1.5");
		Assert.False(z.moveit);
		Assert.False(z.GetComponent<Animation>().isPlaying);
		Assert.InRange(z.transform.position.z, 2, 4);
		var at = z.transform.position;
		z.transform.rotation = Quaternion.Euler(0, 90, 0);
		z.moveit = true;
		game.Run("wait 0.5");
		Assert.True(Vector3.Distance(at + Vector3.left * 2, z.transform.position) < 0.1f);
		game.Clean();
	}

	// turdlite blinks every 0.3 s; textureScroll scrolls with time, offsetter shifts once.
	[Fact]
	public void LightBlinksAndTexturesMove()
	{
		var game = Components("spawn scroll textureScroll MeshRenderer\nspawn off offsetter MeshRenderer\nwait 0.1");
		var light = GameRun.Comp<Light>("turd");
		bool was = light.enabled;
		game.Run("wait 0.3");
		Assert.NotEqual(was, light.enabled);
		game.Run("wait 0.3");
		Assert.Equal(was, light.enabled);
		Assert.Equal(Time.time * 0.5f, GameRun.Comp<Renderer>("scroll").material.mainTextureOffset.x, 3);
		Assert.Equal(0.25f, GameRun.Comp<Renderer>("off").material.mainTextureOffset.x);
		game.Clean();
	}

	// The start icon shows alone: the others are hidden, also in a set with a short name and an empty group.
	[Fact]
	public void IconsShowTheStartIconAlone()
	{
		var game = Components("wait 0.1");
		Assert.True(GameRun.Comp<Renderer>("handGun").enabled);
		Assert.False(GameRun.Comp<Renderer>("headCap").enabled);
		Assert.Equal("handGun", GameRun.Member("icons", "InventoryIconManager", "currentIcon"));
		StandIn.Engine.Build(() =>
		{
			var set = new GameObject("set", typeof(InventoryIconManager));
			set.GetComponent<InventoryIconManager>().startIcon = "headHat";
			new GameObject("bag", typeof(MeshRenderer)).transform.SetParent(set.transform, false);
			var group = new GameObject("group");
			group.transform.SetParent(set.transform, false);
			new GameObject("headHat", typeof(MeshRenderer)).transform.SetParent(group.transform, false);
		});
		game.Run("wait 0.1");
		Assert.Equal("headHat", GameRun.Member("set", "InventoryIconManager", "currentIcon"));
		Assert.True(GameRun.Comp<Renderer>("headHat").enabled);
		Assert.False(GameRun.Comp<Renderer>("bag").enabled);
		game.Clean();
	}

	// An empty pool makes a new instance; a recycled one is handed out again, placed and restarted.
	[Fact]
	public void PoolHandsOutAndRecycles()
	{
		var game = Components("call pool Instanciate 1,2,3 0,90,0\nspawn old\ncall pool Recycle old");
		Assert.Equal(new Vector3(1, 2, 3), Go("ball(Clone)").transform.position);
		var old = Go("old");
		Assert.False(old.activeSelf);
		Assert.Equal(1, GameRun.Member("pool", "ObjectPool", "Count"));
		game.Run("call pool Instanciate 4,5,6 0,0,0");
		Assert.True(old.activeSelf);
		Assert.Null(old.transform.parent);
		Assert.Equal(new Vector3(4, 5, 6), old.transform.position);
		Assert.Equal(0, GameRun.Member("pool", "ObjectPool", "Count"));
		game.Clean();
	}

	// The scrollbar sets the Vertical axis; netRBmove and testcar drive forward by it and turn by Horizontal.
	[Fact]
	public void ScrollbarAxisDrivesTheCars()
	{
		var game = Components("call scrollbar HandleInput 0.75\naxis Horizontal 1\nspawn net netRBmove Rigidbody\nspawn car Rigidbody CarController CarUserControl testcar\nwait 0.1");
		Assert.Equal(0.5f, Input.GetAxis("Vertical"));
		var net = Go("net");
		Assert.Equal(8, net.transform.eulerAngles.y, 1);
		Assert.Equal(4, net.GetComponent<Rigidbody>().velocity.z, 1);
		var car = Go("car");
		Assert.Equal(0.32f, car.GetComponent<CarController>().CurrentSpeed, 2);
		Assert.True(car.transform.position.z > 0 && car.transform.eulerAngles.y > 0);
		game.Clean();
	}

	// zombieAreaTrigger reports what enters it; ZombieRD takes its texture from ZombieManager.
	[Fact]
	public void AreaReportsEntriesAndRagdollTakesTexture()
	{
		var game = Components("spawn visitor Rigidbody BoxCollider\nwait 0.1\ncall ragdoll setTexture 2");
		Assert.True(game.Logged("enter zombie trigger=Untagged"));
		Assert.Equal("zombieTextures1", GameRun.Comp<SkinnedMeshRenderer>("ragdoll").material.mainTexture.name);
		game.Clean();
	}

	// The follow cameras go behind and above their target, and after it when it moves.
	[Fact]
	public void FollowCamerasFollowTheirTarget()
	{
		var game = Components("spawn target\nspawn cs SmoothFollowCS\nspawn csn SmoothFollowCSNew\nspawn scar SmoothFollowCar\nwait 3");
		Go("target").transform.position = new Vector3(100, 0, 0);
		game.Run("wait 3");
		foreach (var cam in new[] { "cs", "csn", "scar" })
		{
			var p = Go(cam).transform.position;
			Assert.InRange(p.x, 99, 101);
			Assert.InRange(p.z, -11, -2);
			Assert.InRange(p.y, 2, 6);
		}
		game.Clean();
	}

	// zombieAI goes round the wall to "playerID1", steering for the avoid time, stops by it, and
	// dies at zero health.
	[Fact]
	public void ZombieChasesPlayerAroundWallAndDies()
	{
		var game = Components("call zombie init");
		var z = Go("zombie").transform;
		z.GetComponent<zombieAI>().timeAvoid = 0.5f;
		var wall = GameRun.Comp<BoxCollider>("wall").bounds;
		int avoiding = 0, longest = 0;
		for (int i = 0; i < 500; i++)
		{
			game.Runner.Frame();
			Assert.False(wall.Contains(z.position));
			avoiding = "avoiding".Equals(GameRun.Member("zombie", "zombieAI", "state")) ? avoiding + 1 : 0;
			longest = System.Math.Max(longest, avoiding);
		}
		Assert.True(longest > 1);
		Assert.InRange(Vector3.Distance(z.position, Go("playerID1").transform.position), 1, 2.5f);
		game.Run("call zombie reduceHealth 60");
		Assert.True(z.GetComponent<Rigidbody>().isKinematic);
		game.Run("call zombie reduceHealth 60\ncall zombie reduceHealth 60");
		Assert.False(z.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(-20, GameRun.Member("zombie", "zombieAI", "health"));
		game.Clean();
	}

	// Without a "playerID1", zombieAI still starts roaming.
	[Fact]
	public void ZombieRoamsWithoutAPlayer()
	{
		var game = Components();
		Go("playerID1").name = "gone";
		game.Run("call zombie init\nwait 1");
		Assert.NotEqual(new Vector3(50, 1, 0), Go("zombie").transform.position);
		game.Clean();
	}

	// ZombieAnimations starts idle and crossfades to the state asked.
	[Fact]
	public void ZombieAnimationsPlayTheirStates()
	{
		var game = Components("spawn zan ZombieAnimations Animation\nwait 0.1");
		var anim = GameRun.Comp<Animation>("zan");
		Assert.True(anim.IsPlaying("idleAnimation"));
		game.Run("call zan setAnimState run");
		Assert.True(anim.IsPlaying("runAnimation"));
		Assert.False(anim.IsPlaying("idleAnimation"));
		Assert.Equal(17, GameRun.Member("zan", "ZombieAnimations", "currentAnimState"));
		game.Clean();
	}

	// testzNetwork: a state set goes to all by RPC; only the master ends the dead time.
	[Fact]
	public void ZombieStateSyncsFromTheMaster()
	{
		var game = Components("call tzn activate\ncall tzn setState dead\nwait 5.2");
		Assert.True(game.Logged("RPC zombie.rpc_setstate state =dead"));
		Assert.Equal("dead", GameRun.Member("tzn", "testzNetwork", "state"));
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("solo");
		game.Run("call tzn setState dead\nwait 4.9");
		Assert.Equal("dead", GameRun.Member("tzn", "testzNetwork", "state"));
		game.Run("wait 0.2");
		Assert.Equal("reactivating", GameRun.Member("tzn", "testzNetwork", "state"));
		game.Clean();
	}

	// ManagerUI routes a button; timeSinceStart keeps the time; ingameMenu goes to "testmenu" on a click.
	[Fact]
	public void UiComponentsRouteKeepTimeAndLeave()
	{
		var game = Components("spawn mui ManagerUI\nspawn tss timeSinceStart\nspawn igm ingameMenu\nwait 0.1\ncall mui onclickBtn btnPlay");
		Assert.True(game.Logged("clicked button btnPlay"));
		Assert.Equal(Time.time, timeSinceStart.SinceTime);
		game.Run("mouse 0 0 down\nwait 0.1");
		Assert.Equal("testmenu", Application.loadedLevelName);
		game.Clean();
	}
}

public class ComponentPhotonTests : PhotonRun
{
	// testzNetwork in a game of two: the master's zombie sends the other its position and its state.
	[Fact]
	public void ZombieSyncsFromTheMasterHost()
	{
		Host("wait 3.5\ncall menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnMenuCreateGame\ncall menu tapUIbutton btnCreateGame\nwait 3\n"
			+ "level components\nmove tzn 5 0 7\nwait 8\ncall tzn activate\nwait 1\ncall tzn setState dead\nwait 300");
		Wait(() => Saw("created room"));
		var game = JoinRandom().Run("level components");
		Until(() => "dead".Equals(GameRun.Member("tzn", "testzNetwork", "state")));
		Assert.Equal(new Vector3(5, 0, 7), GameObject.Find("tzn").transform.position);
		game.Clean();
	}
}
