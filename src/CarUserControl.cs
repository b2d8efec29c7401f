/*
 * The project's copy of the standard car user control: it drives the sibling CarController from
 * the inputs pushed in by setInputs (VehicleMan for the local driver, testcar for the keyboard)
 * instead of reading the input axes itself. Left stick: vertical is throttle, and brake then
 * reverse below zero; horizontal steers.
 */
using UnityEngine;

public class CarUserControl : MonoBehaviour {

	private CarController m_Car;
	private float v=0f;
	private float h=0f;

	void Awake () {
		m_Car = GetComponent<CarController>();
	}

	public void setInputs(float lvert, float lhorz, float rvert, float rhorz){
		v = lvert;
		h = lhorz;
	}

	// the local player takes the wheel: the car moves under its own physics again
	public void startMove(){
		v = h = 0f;
		GetComponent<Rigidbody>().isKinematic = false;
	}

	// the driver left: the car stands still where it is
	public void stopMove(){
		v = h = 0f;
		GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	// another client drives this car: no local driving, its pose comes from the driver's updates
	public void remoteDriver(){
		stopMove();
		GetComponent<Rigidbody>().isKinematic = true;
	}

	void FixedUpdate () {
		m_Car.Move(h, v, v, 0f);
	}
}
