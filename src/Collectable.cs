/*
 * Runs the star pickups. Each instance takes the next sequential id in Awake and owns that slot of
 * the shared collected array, where 1 means picked up. The first instance to wake loads the array
 * from PlayerPrefs as a comma separated list, and only that instance saves it on quit or pause.
 * Instances already collected deactivate at once. The rest bob and spin while visible; on contact
 * with a PLAYER-tagged collider, one marks its slot, plays its effects and recounts collectCount.
 */
using UnityEngine;

public class Collectable : MonoBehaviour {
	
	public ParticleSystem collectParticles;
	public AudioSource sound;
	public Transform marker;
	private bool work;
	public Renderer lod;
	public Vector3 moveDir = Vector3.up;
	public float rotateSpeed = 90.0f;
	Vector3 initialPos = Vector3.zero;
	private int thisId;
	private bool destroy;
	private Quaternion markerRotation;
	private Vector3 markerScale;

	static int id = 0;

	static GameObject[] all = new GameObject[0];
	static int[] collected = new int[0];
	static int collectCount = 0;   

	void Awake()
	{
		// Ids follow Awake order, so saved slots match objects only while that order stays the
		// same; Reset sets the counter back to 0 for a fresh load.
		thisId = id;
		if (id == 0)
		{
			if(Game.debugMode)
				PlayerPrefs.DeleteKey("Collected");

			if(PlayerPrefs.HasKey("Collected"))
			{
				string collectedString = PlayerPrefs.GetString("Collected");
				string[] split = collectedString.Split(',');
				collected = new int[split.Length];
				for (int i = 0; i < split.Length; i++)
				{
					int b;
					// Entries that fail to parse stay 0, meaning not collected.
					if (int.TryParse(split[i], out b))
					{
						collected[i] = b;
					}
				}
			}

			collectCount = 0;
			for (int i = 0; i <collected.Length; i++)
			{
				if (collected[i] != 0)
				{
					collectCount++;
				}
			}

		}
		
		// Grows the array so slot thisId exists before IsCollected reads it; e.g. from an empty
		// array, id 0 grows it to length 1.
		if (thisId >= (collected.Length - 1))
		{
			int[] c = new int[collected.Length + 1];
			collected.CopyTo(c, 0);
			c[c.Length - 1] = 0;
			collected = c;
			
		}

		GameObject[] newObjs = new GameObject[all.Length + 1];
		all.CopyTo(newObjs, 0);
		newObjs[newObjs.Length - 1] = gameObject;
		all = newObjs;
		initialPos = transform.position;
		if (IsCollected())
		{
			gameObject.SetActive(false);
		}
		id ++;
		markerRotation = marker.rotation;
		markerScale = marker.localScale;
	}

	public static int GetTotal()
	{
		return id;
	}

	public static int GetCollected()
	{
		return collectCount;
	}

	void OnApplicationQuit()
	{
		if (thisId != 0)
			return;
		Save();
	}

	void OnApplicationPause()
	{
		if (thisId != 0)
			return;
		Save();
	}

	void Save()
	{
		if (collected.Length <= thisId)
			return;
		string[] sCollected = new string[collected.Length];
		for (int i = 0; i < sCollected.Length; i++)
		{
			sCollected[i] = collected[i] + "";
		}
		PlayerPrefs.SetString("Collected", string.Join(",", sCollected));
	}

	public static void Reset()
	{
		id = 0;
		collected = new int[0];
		collectCount = 0;
	}

	bool IsCollected()
	{
		return collected[thisId] == 1;
	}

	void LateUpdate()
	{
		if (Game.mainCamera.gameObject.activeSelf)
			return;
		if (marker != null)
		{
			// Pulses the marker between its original and double scale with Game.sinPercent, and
			// restores the world rotation captured in Awake each frame.
			marker.localScale = Vector3.Lerp(markerScale, markerScale * 2, Game.sinPercent);
			marker.rotation = markerRotation;
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (!work)
		{
			work = lod.isVisible;
			return;
		}
		transform.position = initialPos + Game.sin * moveDir;
		transform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);

		if (destroy)
		{
			if (!collectParticles.isPlaying)
			{
				gameObject.SetActive(false);
			}
		}
	}

	public static void Collect(int amount)
	{
		// Marks the first amount unset slots as collected; collectCount is not recomputed here.
		for (int a = 0; a < amount ; a++)
		{
			for (int i = 0; i <collected.Length; i++)
			{
				if (collected[i] == 0)
				{
					collected[i] = 1;
					break;
				}
			}
		}

		Debug.Log("collected "+amount);
	}

	void OnTriggerEnter(Collider col)
	{
		if (destroy)
			return;
		
		if (col.tag != "PLAYER")
			return;
		
		collected[thisId] = 1;
		collectParticles.Play();
		sound.Play();
		destroy = true;
		
		GetComponent<Renderer>().enabled = false;
		lod.enabled = false;
		marker.gameObject.SetActive(false);

		collectCount = 0;
		for (int i = 0; i < collected.Length; i++)
			if (collected[i] != 0)
				collectCount ++;
	}

	void OnBecameVisible()
	{
		work = true;
	}

	void OnBecameInvisible()
	{
		work = false;
	}
}
