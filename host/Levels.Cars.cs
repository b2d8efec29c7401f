// The cars of the level "main", as VehicleMan expects them: each car (tag "car", layer "vehicles")
// has a trigger box around it that tells the player it is near, a solid body, driver and passenger
// seats (their hit boxes on the layers vehicledriver and vehiclepassenger), exit points beside the
// doors, the third-person camera focus and camFP, headlights, engine sound and exhaust. The car
// physics (CarController) is driven by CarUserControl, off until a driver gets in.
using UnityEngine;

public static partial class Levels
{
	static partial void MainCars()
	{
		Obj("spawnCar2").Tag("spawnCar").At(-30, 0, 40).transform.localScale = new Vector3(10, 1, 10);
		var cars = new[] { Car("car0"), Car("car1") };
		Transform[] part(string name) { return System.Array.ConvertAll(cars, c => c.transform.Find(name)); }
		GameObject.Find("VehicleMan").With<VehicleMan>(v =>
		{
			v.cars = System.Array.ConvertAll(cars, c => c.transform);
			v.carDriverSeats = part("driverSeat");
			v.carPassengerSeats = part("passengerSeat");
			v.outPositionDriver = part("outDriver");
			v.outPositionPassenger = part("outPassenger");
			v.carsFocusTP = part("focusTP");
			v.carsFocusFP = part("camFP");
		});
	}

	static GameObject Car(string name)
	{
		var car = Obj(name, typeof(BoxCollider), typeof(Rigidbody), typeof(CarController), typeof(CarUserControl), typeof(carEffects))
			.Tag("car").Layer("vehicles").With<BoxCollider>(b => { b.isTrigger = true; b.center = new Vector3(0, 1, 0); b.size = new Vector3(6, 3, 7); })
			.With<CarUserControl>(c => c.enabled = false);
		Child(car, "body", typeof(BoxCollider)).Tag("car").Layer("vehicles").With<BoxCollider>(b => { b.center = new Vector3(0, 0.75f, 0); b.size = new Vector3(2, 1.5f, 4.5f); });
		Child(car, "driverSeat", typeof(BoxCollider)).At(-0.5f, 0.5f, 0.3f).Layer("vehicledriver");
		Child(car, "passengerSeat", typeof(BoxCollider)).At(0.5f, 0.5f, 0.3f).Layer("vehiclepassenger");
		Child(car, "outDriver").At(-2, 0, 0.3f);
		Child(car, "outPassenger").At(2, 0, 0.3f);
		Child(car, "focusTP").At(0, 1, 0);
		Child(car, "camFP").At(-0.5f, 1.3f, 0.5f);
		var lights = Child(car, "lights", typeof(Light)).At(0, 0.8f, 2.3f).Off();
		var engine = Child(car, "engineSound", typeof(AudioSource)).With<AudioSource>(a => { a.playOnAwake = false; a.clip = new AudioClip("engine", 2); });
		var exhaust = Child(car, "exhaust", typeof(ParticleSystem)).At(0, 0.3f, -2.3f).Off();
		return car.With<carEffects>(e => { e.lights = lights; e.engineSound = engine.GetComponent<AudioSource>(); e.exhaust = exhaust; });
	}
}
