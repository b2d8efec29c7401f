using System.IO;
using UnityEngine;
using Xunit;

public class CarTests
{
	const string Solo = "wait 4\ncall menu tapUIbutton btnSolo\nwait 3\n";

	static Transform Car0 { get { return GameObject.Find("car0").transform; } }

	// car0 stands alone (the cars spawn at random, maybe together), the player 6 m off it, facing it.
	static Transform BesideCar0()
	{
		Car0.position = new Vector3(-30, 1, 300);
		var player = GameObject.Find("playerID1").transform;
		player.position = Car0.position + Car0.right * -6;
		player.rotation = Quaternion.LookRotation(Car0.right);
		return player;
	}

	// Another player's avatar sitting in that seat.
	static void Occupy(string seat)
	{
		((GameObject)Object.Instantiate(StandIn.Engine.Prefab("Player"))).transform.parent = Car0.Find(seat);
	}

	// J31: walk into car0's trigger, VehicleBtn: the master gives the driver seat (the gun in hand goes
	// into the backpack, the hand button empty); the throttle drives the car and burns fuel, which is
	// saved; headlights on and off; VehicleBtn again: out at the driver's exit point, and the car
	// stops (still when the driver gets back in).
	[Fact]
	public void WalkToCarDriveAndGetOut()
	{
		var game = new GameRun();
		aa.instance.ppinvHand = "hand-gunak47:t";
		game.Run(Solo);
		var player = BesideCar0();
		game.Run("axis Vertical 1\nwait 1\naxis Vertical 0");
		Assert.Equal(0, GameManager.instance.pendingCarNumber);
		game.Run("tap VehicleBtn");
		Assert.Equal(Car0.Find("driverSeat"), player.parent);
		Assert.Equal("", GameRun.Comp<TextMesh>("btnHand").text);
		Assert.True(Car0.GetComponent<carEffects>().engineSound.isPlaying);
		Vector3 start = Car0.position;
		game.Run("axis Vertical 1\nwait 10.2\ntap HeadLightsBtn");
		Assert.True(Vector3.Dot(Car0.position - start, Car0.forward) > 100);
		Assert.Equal(99, aa.instance.ppfuel);
		Assert.Contains("i\tppfuel\t99", File.ReadAllLines(game.Prefs));
		Assert.True(Car0.Find("lights").gameObject.activeSelf);
		game.Run("tap HeadLightsBtn\naxis Vertical 0\ntap VehicleBtn");
		Assert.False(Car0.Find("lights").gameObject.activeSelf);
		Assert.Null(player.parent);
		Assert.Equal(Car0.Find("outDriver").position.x, player.position.x, 2);
		Vector3 stopped = Car0.position;
		game.Run("wait 1");
		Assert.Equal(stopped, Car0.position);
		Assert.Equal("playing", GameManager.instance.state);
		game.Run("tap VehicleBtn");
		Assert.Equal(0f, Car0.GetComponent<CarController>().CurrentSpeed);
		game.Clean();
	}

	// The master's seat rules: a car with a driver seats the next player as passenger (who does
	// not drive it); a full car refuses; the passenger leaves at the passenger's exit point, and the
	// car is back to "driver only".
	[Fact]
	public void SeatsDriverPassengerFull()
	{
		var game = new GameRun().Run(Solo);
		var player = BesideCar0();
		Occupy("driverSeat");
		game.Run("axis Vertical 1\nwait 1\naxis Vertical 0\ntap VehicleBtn");
		Assert.Equal("passenger", GameManager.instance.currentDriveState);
		Assert.Equal(Car0.Find("passengerSeat"), player.parent);
		Assert.Equal(2, VehicleMan.instance.carplayers[0]);
		Vector3 parked = Car0.position;
		game.Run("axis Vertical 1\nwait 1\naxis Vertical 0");
		Assert.Equal(parked, Car0.position);
		Assert.False(Car0.GetComponent<CarUserControl>().enabled);
		game.Run("tap VehicleBtn");
		Assert.Equal(1, VehicleMan.instance.carplayers[0]);
		Assert.Equal(Car0.Find("outPassenger").position.x, player.position.x, 2);

		Occupy("passengerSeat");
		game.Run("wait 0.1\ntap VehicleBtn");
		Assert.False(GameManager.instance.incar);
		Assert.Null(player.parent);
		game.Clean();
	}

	// Fuel: with none left the throttle is cut (the car stays put) and the no-fuel sound plays at
	// the car; reversing burns fuel too, and the last unit brings it to zero, not below.
	[Fact]
	public void NoFuelNoThrottle()
	{
		var game = new GameRun().Run(Solo);
		BesideCar0();
		aa.instance.ppfuel = 0;
		game.Run("axis Vertical 1\nwait 1\naxis Vertical 0\ntap VehicleBtn");
		Vector3 parked = Car0.position;
		game.Run("axis Vertical 1\nwait 2");
		Assert.Equal(parked, Car0.position);
		Assert.Equal("nofuel", Car0.Find("TempAudio").GetComponent<AudioSource>().clip.name);
		Assert.Equal(0, aa.instance.ppfuel);

		aa.instance.ppfuel = 1;
		game.Run("axis Vertical -1\nwait 10.2");
		Assert.True(Vector3.Dot(Car0.position - parked, Car0.forward) < -20);
		Assert.Equal(0, aa.instance.ppfuel);
		game.Clean();
	}
}

public class CarPhotonTests : PhotonRun
{
	// J31 online: this player makes a game; the other joins and drives car0 in circles, its seat
	// given by this master. This player gets in too: the master counts the remote driver in the seat
	// and gives the passenger seat, and the car carries this player along as the driver drives.
	[Fact]
	public void PassengerRidesWithRemoteDriver()
	{
		var game = Menu().Run("call menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnMenuCreateGame\ncall menu tapUIbutton btnCreateGame");
		Until(() => PhotonNetwork.inRoom && GameManager.instance.state == "playing");
		Host("wait 4\ncall menu tapUIbutton btnMenuMulti\ncall menu tapUIbutton btnJoinRandom\nwait 12\n"
			+ "call GameManager enterTriggerVehicle car0\ntap VehicleBtn\naxis Vertical 1\naxis Horizontal 0.3\nwait 300");
		var car = GameObject.Find("car0").transform;
		Until(() => GameObject.Find("playerID2"));
		Until(() => GameObject.Find("playerID2").transform.parent == car.Find("driverSeat"));
		game.Run("call GameManager enterTriggerVehicle car0\ntap VehicleBtn");
		Until(() => GameManager.instance.incar);
		Assert.Equal("passenger", GameManager.instance.currentDriveState);
		Assert.Equal(car.Find("passengerSeat"), GameObject.Find("playerID1").transform.parent);
		var was = car.position;
		Until(() => Vector3.Distance(was, car.position) > 10);
		game.Clean();
	}
}
