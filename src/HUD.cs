using UnityEngine;

public class HUD : MonoBehaviour
{
	// Game.OnItemPurchased sends this once a purchase removes ads.
	void PlayReportedAnim()
	{
		GetComponent<Animator>().Play("Reported");
	}
}
