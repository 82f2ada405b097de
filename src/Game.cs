/*
 * Acts as the scene's central controller, reached through the static Instance and static fields
 * that other scripts read. Awake captures the screen size and camera and hooks the interstitial
 * events. Start loads settings, sets up ads and the store, and enters Action. Each Update fills or
 * drains the bust timer, starts Bust when it is full, and shows the fuel screen at zero fuel.
 * SetState adjusts Time.timeScale and broadcasts OnGameStateChanged.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Soomla;
using Soomla.Store;

public class Game : MonoBehaviour
{
	public const string ADMOB_INIT = "YOUR_ADMOB_PUBLISHER_ID";
	/// <summary>
	/// Unit id used for each interstitial request in this class.
	/// </summary>
	public const string ADMOB_INTERSTITIAL = "YOUR_ADMOB_INTERSTITIAL_UNIT_ID";
	public const string ADMOB_BANNER = "YOUR_ADMOB_BANNER_UNIT_ID";
	
	public const string ANALYTICS_ID = "YOUR_ANALYTICS_ID";
	public const string IAS_URL = "http://ias.evlerel.example/ad/39.json";
	public const string IAS_PRECLOSE_URL = "http://ias.evlerel.example/ad/39.json";
	public const string BUNDLE_ID = "com.EvleRel.policevssupercar2";

	public Transform respawn;
	/// <summary>
	/// Read and cleared by Update each frame, so the bust timer keeps filling only while some code
	/// sets this true every frame.
	/// </summary>
	public static bool busting = false;
	public static bool busted = false;
	public GameObject optionsScreen;
	public bool turnOnDebugMode;
	
	public bool isCommercial;
	
	public CanvasGroup bustedScreen;
	public Upgrade[] upgrades;
	public GameObject[] carObjects;
	public CanvasGroup unlockWarning;
	public GameObject controls;
	public GameObject fuelScreen;
	public Image fuelBar;
	
	public static bool useTilt = false;
	public static bool soundEnabled = true;
	public static bool musicEnabled = true;
	public static int tiltSensitivity = 5;
	/// <summary>
	/// Kept in the range 0 to 3: the bar shows fuel / 3, and only an exact 0 opens the fuel screen.
	/// </summary>
	public static float fuel = 3;
	public  GameObject tutorialobj;
	public Image bustBar;
	public Image bustFrame;
	
	private static GameState _state = GameState.Loading;
	public static GameState previousState = GameState.Loading;

	static bool _debugMode = false;
	public static bool debugMode
	{
		get
		{
			return _debugMode;
		}
	}

	public static bool connectivity;
	public static Camera mainCamera;

	public static GameState state
	{
		get
		{
			return _state;
		}
	}

	bool lastConnectivity = false;
	/// <summary>
	/// Set each Update: sin is Sin(3 * Time.time) in -1..1 and sinPercent maps it to 0..1, e.g. sin
	/// 0 gives 0.5; collectables bob and pulse with them.
	/// </summary>
	public static float sin;
	public static float sinPercent;
	public static Game Instance;
	/// <summary>
	/// Captured once in Awake, so SetHalfRes halves the starting resolution, not an already halved
	/// one.
	/// </summary>
	public static int resX;
	public static int resY;
	public static int halfResX;
	public static int halfResY;
	/// <summary>
	/// Between 0 and 1; fills at 0.25 per second while busting, so four seconds of constant busting
	/// from empty triggers a bust.
	/// </summary>
	private float bustTimer = 0;
	public static bool noAds;
	private AudioSource audioSource;

	void Awake()
	{
		// Assigned first so other scripts' Start methods can use Game.Instance.
		Instance = this;

		// Debug mode wipes all PlayerPrefs, including the Init key, so the tutorial shows again.
		if(turnOnDebugMode)
			PlayerPrefs.DeleteAll();

		resX = Screen.width;
		resY = Screen.height;
		halfResX = resX /2;
		halfResY = resY /2;
		mainCamera = Camera.main;
		audioSource = GetComponent<AudioSource>();

		AdMobAndroidManager.interstitialDismissingScreenEvent+= onInterstitialClosed;
		AdMobAndroidManager.interstitialPresentingScreenEvent+= onInterstitialOpened;
	}

	// Unhooked on destroy, so a destroyed Game's handlers are neither called nor piled up.
	void OnDestroy()
	{
		AdMobAndroidManager.interstitialDismissingScreenEvent-= onInterstitialClosed;
		AdMobAndroidManager.interstitialPresentingScreenEvent-= onInterstitialOpened;
		StoreEvents.OnSoomlaStoreInitialized -= OnSoomlaStoreInitialized;
		StoreEvents.OnItemPurchased -= OnItemPurchased;
	}

	void onInterstitialOpened()
	{
		// Music stops while the interstitial is on screen; onInterstitialClosed restarts it.
		audioSource.Stop();
	}

	void Start()
	{		
		// Settings are loaded before entering Action, since the state change resets inputs and
		// notifies every object.
		Initialize();
		SetState(GameState.Action);

		

		if (!PlayerPrefs.HasKey("Init"))
		{
			Instantiate(tutorialobj,Vector3.zero,Quaternion.identity);
			PlayerPrefs.SetInt("Init",1);
		}
		fuelScreen.SetActive(false);
		controls.SetActive(true);
		if (debugMode)
			fuel = 0.1f;
	}
	

	public GameObject barrier;

	public void Refuel()
	{
		AdMobAndroid.hideBanner(true);
		fuel = 3;
		// Shows a ready interstitial, otherwise requests one when online for a later refuel.
		if (AdMobAndroid.isInterstitalReady())
			AdMobAndroid.displayInterstital();
		else if (connectivity)
			AdMobAndroid.requestInterstital(ADMOB_INTERSTITIAL);
	}

	void onInterstitialClosed ()
	{
		if (connectivity)
		{
			AdMobAndroid.requestInterstital(ADMOB_INTERSTITIAL);
			AdMobAndroid.destroyBanner();
		}
		if (musicEnabled)
			audioSource.Play();
		Debug.Log("----------INTERSTITIAL CLOSED");
	}

	void Initialize()
	{

		_debugMode = turnOnDebugMode;
		LoadGame();	

		AudioListener.volume = soundEnabled ? 1 : 0;
		
		
		audioSource.enabled = musicEnabled;
		
		connectivity = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		lastConnectivity = connectivity;
		
		if (connectivity)
		{
			OnNetworkConnect();
		}
		
		// Handlers are attached before SoomlaStore.Initialize so an initialized event raised
		// during that call is received.
		StoreEvents.OnSoomlaStoreInitialized += OnSoomlaStoreInitialized;
		StoreEvents.OnItemPurchased += OnItemPurchased;

		SoomlaStore.Initialize(new Soomla.Store.PoliceCarAssets());
		// Seeded here so the 190 threshold in Update fires only on a crossing after start, not for
		// a count already reached.
		lastCollected = Collectable.GetCollected();
	}

	int lastCollected = 0;

	void OnSoomlaStoreInitialized()
	{
		// Restores ownership from store balances; owning unlockallsupercars marks all three cars
		// purchased, and any owned car turns off the fuel limit.
		upgrades[1].purchased = StoreInventory.GetItemBalance ("unlock_car1") > 0;
		
		upgrades[2].purchased = StoreInventory.GetItemBalance ("unlock_car2") > 0;
		
		upgrades[3].purchased = StoreInventory.GetItemBalance ("unlock_car3") > 0;

		if (StoreInventory.GetItemBalance ("unlockallsupercars") > 0)
			upgrades[1].purchased = upgrades[2].purchased = upgrades[3].purchased = true;

		noAds = upgrades[1].purchased || upgrades[2].purchased || upgrades[3].purchased;

		if (debugMode)
		{
			StoreInventory.TakeItem("unlock_car1", StoreInventory.GetItemBalance("unlock_car1"));
			StoreInventory.TakeItem("unlock_car2", StoreInventory.GetItemBalance("unlock_car2"));
			StoreInventory.TakeItem("unlock_car3", StoreInventory.GetItemBalance("unlock_car3"));
			StoreInventory.TakeItem("unlockallsupercars", StoreInventory.GetItemBalance("unlockallsupercars"));
			noAds = false;
		}

		if (noAds) 
			fuelBar.transform.parent.gameObject.SetActive(false);



	}

	void OnItemPurchased(PurchasableVirtualItem item, string payload)
	{
		switch (item.ID)
		{
			case "unlock_car1":
				upgrades[1].purchased = true;
				break;
			case "unlock_car2":
				upgrades[2].purchased = true;
				break;
			case "unlock_car3":
				upgrades[3].purchased = true;
				break;
			case "unlockallsupercars":
				upgrades[1].purchased = upgrades[2].purchased = upgrades[3].purchased = true;
				break;
		}
		noAds = upgrades[1].purchased || upgrades[2].purchased || upgrades[3].purchased;
		if (noAds)
		{
			// Sends PlayReportedAnim to the object named HUD once any car is owned.
			GameObject.Find("HUD").SendMessage("PlayReportedAnim");
			fuelBar.transform.parent.gameObject.SetActive(false);
		}
	}

	public void BuyAllCars()
	{
		StoreInventory.BuyItem ("unlockallsupercars");
	}

	public void BuyCar(int index)
	{
		// Builds the item id from the index, e.g. 2 gives unlock_car2, matching the ids handled in
		// OnItemPurchased.
		StoreInventory.BuyItem ("unlock_car"+index);
	}

	IEnumerator Bust()
	{
		busted = true;
		float percent = 0;

		bustedScreen.gameObject.SetActive(true);
		while (percent < 1.0f)
		{
			// Fades the busted screen in at 0.5 per second, about two seconds, then holds it three
			// seconds; both use scaled time.
			percent = Mathf.MoveTowards(percent, 1, Time.deltaTime/2);
			bustedScreen.alpha = percent;
			yield return null;
		}
		yield return new WaitForSeconds(3);

		bustedScreen.alpha = 0;
		bustedScreen.gameObject.SetActive(false);
		// Pauses police for 120 seconds of game time, then returns the player to respawn with all
		// motion cleared.
		PoliceNPC.pauseTimer = Time.time + 120;
		PlayerController.instance.transform.position = respawn.position;
		PlayerController.instance.transform.rotation = respawn.rotation;

		PlayerController.instance.GetComponent<Rigidbody>().angularVelocity  = Vector3.zero;

		PlayerController.instance.GetComponent<Rigidbody>().velocity = Vector3.zero;

		if (currentBarrier != null)
			Destroy(currentBarrier);

		currentBarrier = (GameObject)Instantiate(barrier);
		busted = false;
		bustTimer = 0;
	}
	GameObject currentBarrier;

	void Update()
	{
		audioSource.enabled = musicEnabled;
		for (int i = 0; i < upgrades.Length; i ++)
		{
			upgrades[i].Check();
		}

		int currentCollected = Collectable.GetCollected();
		// Fires once when the count crosses 190 between frames, e.g. 189 to 190; staying at 190
		// does not reopen it.
		if (lastCollected < 190 && currentCollected >= 190)
		{
			endScreen.SetActive(true);
		}
		lastCollected = currentCollected;

		
		if(noAds)
			fuel = 3.0f;
		
		sin = Mathf.Sin(Time.time * 3);
		sinPercent = (sin + 1) / 2;
		// Moves volume by 4 per real second, so a full fade takes 0.25 s even while timeScale is
		// 0.
		AudioListener.volume = Mathf.MoveTowards(AudioListener.volume, soundEnabled ? 1 : 0, Time.unscaledDeltaTime*4);

		if (state == GameState.LevelEnd)
		{
			// At LevelEnd game time slows from 1 to 0 over two real seconds.
			Time.timeScale = Mathf.MoveTowards(Time.timeScale, 0.0f, Time.unscaledDeltaTime / 2);
		}
		if (busting)
			bustTimer = Mathf.MoveTowards(bustTimer, 1, Time.deltaTime * 0.25f);
		else
			bustTimer = Mathf.MoveTowards(bustTimer, 0, Time.deltaTime * 0.15f);

		busting = false;

		if (fuel > 0 || noAds)
		{
			if (bustTimer > 0 && bustTimer < 1)
			{
				
				bustBar.transform.parent.gameObject.SetActive(true);
			}
			else
			{
				bustFrame.gameObject.SetActive(false);
			}
		}
		// MoveTowards lands exactly on 1, so this equality is reached; busted keeps Bust from
		// starting again while the coroutine runs.
		if (!busted)
		if (bustTimer == 1)
		{
			StartCoroutine(Bust());

		}

		bustBar.fillAmount = bustTimer;

		if (bustTimer > 0.5f)
		{
			bustFrame.color = bustBar.color = Color.red;
		}
		else
		{
			bustFrame.color = bustBar.color = Color.blue;
		}

		connectivity = Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork;
		// Ads are set up only on a change from offline to online, not every frame.
		if (connectivity != lastConnectivity)
		{
			lastConnectivity = connectivity;
			if (connectivity)
			{
				OnNetworkConnect();
			}
		}

		fuelBar.fillAmount = fuel / 3;
		if (fuel == 0)
		{
			// Checking activeSelf creates the banner once per empty-fuel spell rather than each
			// frame.
			if (!fuelScreen.activeSelf)
			{
				AdMobAndroid.createBanner(AdMobAndroidAd.banner, AdMobAdPlacement.bottom);
				fuelScreen.SetActive(true);
				controls.SetActive(false);
			}
		}
		else
		{
			if (fuelScreen.activeSelf)
			{
				fuelScreen.SetActive(false);
				controls.SetActive(true);
			}
		}
	}

	void OnNetworkConnect()
	{
		AdMobAndroid.init(Game.ADMOB_BANNER);
		AdMobAndroid.requestInterstital(Game.ADMOB_INTERSTITIAL);
	}
	
	public static void SetState(GameState newState)
	{
		// Repeating the current state does nothing, so no reset or broadcast happens.
		if (newState == _state)
			return;
		previousState = state;
		
		Inputs.Reset();
		
		// Menu or Dialog pauses only when entered from Action; Pause always does. _state still
		// holds the old state here, which the resume check below relies on.
		if (newState == GameState.Menu && state == GameState.Action)
		{
			Time.timeScale = 0;
		}
		else if (newState == GameState.Dialog && state == GameState.Action)
		{
			Time.timeScale = 0;
		}
		else if (newState == GameState.Pause)
		{
			Time.timeScale = 0;
		}
		if (state == GameState.Menu || state == GameState.Pause || state == GameState.Dialog)
		{
			// Resumes only when going back to Action from Menu, Pause or Dialog; e.g. Loading to
			// Action leaves timeScale as it was.
			if (newState == GameState.Action)
			{
				Time.timeScale = 1;
			}
		}
		_state = newState;
		// FindObjectsOfType returns only active objects, and DontRequireReceiver lets objects
		// without the handler be skipped.
		GameObject[] gOs = (GameObject[]) GameObject.FindObjectsOfType(typeof(GameObject));
		foreach (GameObject go in gOs)
		{
			go.SendMessage("OnGameStateChanged",_state, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public static void SaveGame()
	{
		// Booleans are stored as 1 or 0; LoadGame reads them back and keeps the defaults for any
		// key not yet saved.
		PlayerPrefs.SetInt("EnableSound", soundEnabled ? 1 : 0);
		PlayerPrefs.SetInt("EnableMusic", musicEnabled ? 1 : 0);
		PlayerPrefs.SetInt("UseTilt", useTilt ? 1 : 0);
		PlayerPrefs.SetInt("TiltSensitivity", tiltSensitivity);
	}
	
	public static void LoadGame()
	{
		if (PlayerPrefs.HasKey("EnableSound"))
			soundEnabled = PlayerPrefs.GetInt ("EnableSound") == 1;
		
		if (PlayerPrefs.HasKey("EnableMusic"))
			musicEnabled = PlayerPrefs.GetInt ("EnableMusic") == 1;
		
		if (PlayerPrefs.HasKey("UseTilt"))
			useTilt = PlayerPrefs.GetInt ("UseTilt") == 1;
		
		if (PlayerPrefs.HasKey("TiltSensitivity"))
			tiltSensitivity = PlayerPrefs.GetInt ("TiltSensitivity");
	}
	
	public void SetFullRes()
	{
		Screen.SetResolution(resX, resY, true);
	}
	public void SetHalfRes()
	{
		Screen.SetResolution(halfResX, halfResY, true);
	}
	public void Quit()
	{
		SaveGame();
		Application.Quit();
	}
	public void ChangeCar(int index)
	{
		if (upgrades[index].unlocked)
		{
			Vector3 pos = PlayerController.instance.transform.position;
			// The new car keeps the old position raised one unit and the old facing, with up
			// forced to world up.
			Quaternion rot = Quaternion.LookRotation(PlayerController.instance.transform.forward, Vector3.up);
			GameObject.Destroy(PlayerController.instance.gameObject);
			Instantiate(carObjects[index], pos + Vector3.up, rot);
		}
		else
		{
			BuyCar(index);
		}
	}
	
	public void ResetPlayer()
	{
		PlayerController.instance.Respawn();
	}
	
	IEnumerator ShowUnlockRequirement(string text)
	{
		Text unlockText = unlockWarning.GetComponentInChildren<Text>();
		unlockText.text = text;
		unlockWarning.alpha = 1;
		yield return new WaitForSeconds(2);
		float alpha = 1;
		while (alpha > 0)
		{
			alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime);
			unlockWarning.alpha = alpha;
			yield return null;
		}
		unlockWarning.alpha = 0;
	}

	public GameObject endScreen;

	
}
