using UnityEngine;

public class CalibrateButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void Click()
	{
		// Calibration lives in Inputs; this button holds no state.
		Inputs.Calibrate();
	}


}
