using UnityEngine;

/// <summary>
/// Reads the device each frame; its static state is read directly by PlayerController.
/// </summary>
public class Inputs : MonoBehaviour
{
	public static Vector3 steer;
	public static float throttle;
	public static bool nitro;
	static Vector3 calibration = Vector3.zero;

	void Update()
	{
		// Tilt steers by the device's lean away from its calibrated rest.
		if (Game.useTilt)
			steer = (Input.acceleration - calibration) * Game.tiltSensitivity;
		else
			steer = new Vector3(Input.GetAxis("Horizontal"), 0, 0);
		throttle = Input.GetAxis("Vertical");
		nitro = Input.GetKey(KeyCode.LeftShift);
	}

	public static void Calibrate()
	{
		calibration = Input.acceleration;
	}

	public static void Reset()
	{
		steer = Vector3.zero;
		throttle = 0;
		nitro = false;
	}
}
