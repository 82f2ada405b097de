using UnityEngine;

public class CommercialObject : MonoBehaviour {

	// Use this for initialization
	void Start ()
	{
		// Reads Game.Instance, which Game sets in Awake, before this Start runs.
		if (Game.Instance.isCommercial)
			gameObject.SetActive(false);
	}
}
