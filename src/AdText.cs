using UnityEngine;
using UnityEngine.UI;

public class AdText : MonoBehaviour {

	Text text;

	// Use this for initialization
	void Start () 
	{
		text = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Shown only while an interstitial ad is loaded and ready to display.
		if(AdMobAndroid.isInterstitalReady())
			text.enabled = true;
		else
			text.enabled = false;
	}
}
