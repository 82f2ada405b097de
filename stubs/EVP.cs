// Stand-in for the EVP vehicle-physics package, which cannot be had here: a small working car on the
// flat ground, its forward speed moved by throttle, brakes and gravity, and a camera that follows.
using System.Linq;
using UnityEngine;

namespace EVP
{
	public class VehicleController : MonoBehaviour
	{
		public float maxDriveForce = 10000;
		public float maxSpeedForward = 30;
		public float steerInput, throttleInput, brakeInput, handbrakeInput;
		// Degrees a second at full steer, once the car rolls at 5 units a second.
		public float turnRate = 60;
		// The forward part of the Rigidbody's velocity, so a velocity set from outside counts.
		public float speed => Vector3.Dot(rb.velocity, transform.forward);
		public WheelData[] wheelData;
		Rigidbody rb;

		void Awake()
		{
			rb = GetComponent<Rigidbody>();
			wheelData = transform.children.Select(c => c.GetComponent<WheelCollider>()).Where(w => w != null).Select(w => new WheelData { wheel = new Wheel { wheelCollider = w } }).ToArray();
		}

		void FixedUpdate()
		{
			float dt = Time.deltaTime;
			float acceleration = maxDriveForce / rb.mass;
			float speed = this.speed;
			if (throttleInput != 0)
				speed = Mathf.MoveTowards(speed, throttleInput > 0 ? maxSpeedForward : -maxSpeedForward, acceleration * Mathf.Abs(throttleInput) * dt);
			// Brakes stop the car at twice the drive's rate; rolling loses 1 unit a second.
			speed = Mathf.MoveTowards(speed, 0, (System.Math.Max(brakeInput, handbrakeInput) * acceleration * 2 + 1) * dt);
			transform.Rotate(Vector3.up * steerInput * turnRate * Mathf.Clamp(speed / 5, -1, 1) * dt);
			Vector3 velocity = transform.forward * speed;
			velocity.y = rb.velocity.y - 9.81f * dt;
			Vector3 position = transform.position + velocity * dt;
			if (position.y <= 0)
				position.y = velocity.y = 0;
			transform.position = position;
			rb.velocity = velocity;
		}
	}

	public class WheelData
	{
		public Wheel wheel;
	}

	public class Wheel
	{
		public WheelCollider wheelCollider;
	}

	public class VehicleCameraController : MonoBehaviour
	{
		public Transform target;

		void LateUpdate()
		{
			if (target == null)
				return;
			transform.position = target.position;
			transform.rotation = target.rotation;
		}
	}
}
