/*
 * Drives a rigidbody car from the keyboard axes. Update samples Vertical and Horizontal every
 * frame, and FixedUpdate turns them into yaw and forward force only while the colliding flag is
 * true. That flag is set by contact with layer 10 and cleared when the contact ends. The constant
 * downward push and the wheel spin run every physics step whether or not the car has contact.
 */
using UnityEngine;

public class netRBmove : MonoBehaviour {

	public Transform lfw;
	public Transform lrw;
	public Transform rfw;
	public Transform rrw;

	public float forwardSpeed = 100f;
	public float rotateSpeed = 100f;

	float movefr = 0f;
	float movelr = 0f;

	Transform tr = null;
	Rigidbody rb = null;

	/// <summary>
	/// Starts true so the car can be driven before the first collision report arrives.
	/// </summary>
	bool colliding = true;

	// Use this for initialization
	void Start () {
		tr = transform;
		rb = GetComponent<Rigidbody>();

		rb.centerOfMass = new Vector3(1,-1,1);
	}
	
	// Update is called once per frame
	void Update () {
		getInputs ();
	}

	void getInputs()
	{
		movefr = 0;
		movelr = 0;

		movefr = Input.GetAxis("Vertical");
		movelr = Input.GetAxis ("Horizontal");
		
	}

	void FixedUpdate()
	{
		print ("movefr=" + movefr + ", movelr=" + movelr);
		if (colliding)
		{
			if (movelr != 0)
			{			
				Vector3 angles = tr.eulerAngles;
				// Yaw is written straight to eulerAngles instead of through torque. For example,
				// movelr 1, rotateSpeed 100 and fixedDeltaTime 0.02 turn the car 2 degrees per
				// step.
				tr.eulerAngles = new Vector3(angles.x, angles.y + (movelr * Time.fixedDeltaTime * rotateSpeed), angles.z);
			}
			if (movefr != 0)
			{		
				rb.AddRelativeForce ( movefr * Vector3.forward * forwardSpeed * Time.fixedDeltaTime, ForceMode.VelocityChange );
			}
		}

		rb.AddForce (- Vector3.up * 3000 * Time.fixedDeltaTime , ForceMode.VelocityChange);

		lfw.Rotate ( rb.velocity.magnitude * 50, 0, 0);
		rfw.Rotate ( rb.velocity.magnitude * 50, 0, 0);
		lrw.Rotate ( rb.velocity.magnitude * 50, 0, 0);
		rrw.Rotate ( rb.velocity.magnitude * 50, 0, 0);
	}

	void OnCollisionEnter(Collision collision)
	{
		print ("collidon Enter=" + collision.gameObject.name );
		if (collision.gameObject.layer == 10)
		{
			colliding = true;
		}
	}
	void OnCollisionStay(Collision collision)
	{
		if (collision.gameObject.layer == 10)
		{
			colliding = true;
		}
	}
	void OnCollisionExit(Collision collision)
	{
		print ("collisionterrain Exit=" + collision.gameObject.name );
		if (collision.gameObject.layer == 10)
		{
			colliding = false;
		}
	}
}
