using UnityEngine;

public class RateButton : MonoBehaviour {
	
	public void Click () {
        // On Android, the market scheme opens this game's page in the Google Play app.
        Application.OpenURL("market://details?id=" + Game.BUNDLE_ID);
	}
}
