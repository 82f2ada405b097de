using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour {
	
	float deltaTime = 0.0f;	
	Text txt;

	// Use this for initialization
	void Start () 
	{
		txt = GetComponent<Text>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Exponential average, 10% per frame, steadies the reading; the game state is shown beside
		// it.
		deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
		float fps = 1.0f / deltaTime;
		txt.text = fps.ToString() + " "+ Game.state;
	}
}
