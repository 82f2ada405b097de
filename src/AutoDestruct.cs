using UnityEngine;

public class AutoDestruct : MonoBehaviour {

	public float time = 5.0f;

	// Use this for initialization
	void Start ()
	{
		// Removes this object time seconds after it starts, five by default.
		Object.Destroy(gameObject, time);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
