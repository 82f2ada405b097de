using UnityEngine;

public class AnimationObjectHandler : MonoBehaviour {

	public GameObject[] objects;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Takes an index into objects; an out-of-range index throws.
	/// </summary>
	public void EnableObject(int objectIndex)
	{
		objects[objectIndex].SetActive(true);
	}


	public void DisableObject(int objectIndex)
	{
		objects[objectIndex].SetActive(false);
	}


}
