using UnityEngine;

public class RateButton : MonoBehaviour {
	
	public void Click () {
        // On Android, the market scheme opens this game's page in the Google Play app.
        string url = "market://details?id=com.EvleRel.policevssupercar2";
        Application.OpenURL(url);
	}
}
