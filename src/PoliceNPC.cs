using UnityEngine;

public class PoliceNPC : MonoBehaviour
{
	// No police chase until this time; Game.Bust sets it 120 seconds ahead.
	public static float pauseTimer = 0;
	public float distance = 20.0f;

	void Update()
	{
		if (Time.time < pauseTimer)
			return;
		// Game.Update clears busting every frame, so the meter rises only while the player stays near.
		if (Vector3.Distance(transform.position, PlayerController.instance.transform.position) < distance)
			Game.busting = true;
	}
}
