// Stand-in for Unity Standard Assets' CarController (wheel-collider car physics). It is a
// stand-in because the real assets (and a physics engine) can't be had here. Plain kinematic
// model: accelerate, brake, reverse and coast along the car's forward axis, and turn by the
// steering angle the way a car with that wheelbase would. CarUserControl calls Move. With a
// Rigidbody on the car its speed lives in the body's velocity, and a kinematic body stays put.
using System;
using UnityEngine;

public class CarController : MonoBehaviour
{
	public float maxSpeed = 25f;         // m/s forward
	public float maxReverseSpeed = 8f;   // m/s backward
	public float acceleration = 8f;      // m/s² at full throttle
	public float brakeDeceleration = 16f;
	public float handbrakeDeceleration = 24f;
	public float coastDeceleration = 3f; // rolling resistance with no pedal pressed
	public float maxSteerAngle = 25f;    // degrees at full lock
	public float wheelBase = 2.6f;       // metres between the axles

	float speed;
	float steerAngle;

	// Signed speed along the car's forward axis, m/s (negative when reversing).
	public float CurrentSpeed {
		get { return speed; }
	}

	// steering -1..1 (left..right), accel 0..1, footbrake -1..0 (brake, then reverse when
	// stopped), handbrake 0..1. Moves the car for this frame's Time.deltaTime.
	public void Move(float steering, float accel, float footbrake, float handbrake)
	{
		float dt = Time.deltaTime;
		Rigidbody body = GetComponent<Rigidbody>();
		if (body != null) {
			if (body.isKinematic)
				return;
			speed = body.velocity.magnitude * Mathf.Sign(Vector3.Dot(body.velocity, transform.forward));
		}
		steering = Mathf.Clamp(steering, -1f, 1f);
		accel = Mathf.Clamp01(accel);
		float brake = Mathf.Clamp01(-footbrake);
		handbrake = Mathf.Clamp01(handbrake);

		steerAngle = steering * maxSteerAngle;

		if (accel > 0f) {
			if (speed < 0f)
				speed = Toward(speed, 0f, brakeDeceleration * accel * dt);
			else
				speed += acceleration * accel * dt;
		}
		if (brake > 0f) {
			if (speed > 0f)
				speed = Toward(speed, 0f, brakeDeceleration * brake * dt);
			else if (accel <= 0f)
				speed -= acceleration * brake * dt;
		}
		if (handbrake > 0f)
			speed = Toward(speed, 0f, handbrakeDeceleration * handbrake * dt);
		if (accel <= 0f && brake <= 0f && handbrake <= 0f)
			speed = Toward(speed, 0f, coastDeceleration * dt);
		speed = Mathf.Clamp(speed, -maxReverseSpeed, maxSpeed);
		if (body != null)
			body.velocity = transform.forward * speed;

		float travel = speed * dt;
		if (travel == 0f)
			return;
		// Yaw from the bicycle model: turn radius = wheelbase / tan(steer angle).
		float yaw = (float)(travel * Math.Tan(steerAngle * Math.PI / 180.0) / wheelBase * 180.0 / Math.PI);
		transform.Rotate(0f, yaw * 0.5f, 0f);
		transform.position = transform.position + transform.forward * travel;
		transform.Rotate(0f, yaw * 0.5f, 0f);
	}

	static float Toward(float value, float target, float step)
	{
		if (value < target)
			return Math.Min(value + step, target);
		return Math.Max(value - step, target);
	}
}
