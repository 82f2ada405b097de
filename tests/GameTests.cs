/*
 * Drives the game end to end. Each test loads the scene through Launch, sets inputs, prefs or
 * store state, and advances whole 1/30 s frames with Run before asserting on the Game, the
 * player's vehicle and static state. Store balances survive between launches, so the constructor
 * clears them and deletes the temp prefs file; a test starts as a first launch and simulates a
 * relaunch by passing the same prefs path to Launch again. Tests run one at a time because they
 * share statics such as Game.state, Input and PlayerController.instance.
 */
using System.IO;
using System.Linq;
using EVP;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job, each through the start's scene and the engine's frame loop.
/// </summary>
public class GameTests
{
	/// <summary>
	/// Each Launch replaces this with the newly loaded scene's Game.
	/// </summary>
	Game game;
	/// <summary>
	/// Path.GetTempFileName creates the file, and a fresh path is made for every test instance.
	/// </summary>
	string prefs = Path.GetTempFileName();

	/// <summary>
	/// xUnit builds a new instance for each test, so this reset runs before every test.
	/// </summary>
	public GameTests()
	{
		// The store's balances outlive a launch, as on a device.
		foreach (VirtualGood good in new PoliceCarAssets().GetGoods())
			StoreInventory.TakeItem(good.ID, StoreInventory.GetItemBalance(good.ID));
		// Without this the first Launch would find the file GetTempFileName created rather than no
		// prefs file at all.
		File.Delete(prefs);
	}

	// The inspector sets the Game's fields before the first frame wakes the scene.
	void Launch(string prefsFile = null, System.Action<Game> inspector = null)
	{
		game = Scene.Load(prefsFile);
		inspector?.Invoke(game);
		// One frame here means every test begins with the scene already awake.
		Run(1 / 30f);
	}

	static void Run(float seconds)
	{
		// Rounds to whole frames at 30 per second. Run(0.1f) gives 3 frames, Run(1 / 30f) gives 1
		// and Run(4.1f) gives 123.
		for (int i = 0; i < System.Math.Round(seconds * 30); i++)
			Engine.Frame(1 / 30f);
	}

	/// <summary>
	/// Both read PlayerController.instance on every use, so they follow the car after a ChangeCar
	/// or a relaunch.
	/// </summary>
	static Transform Player => PlayerController.instance.transform;
	static VehicleController Vehicle => PlayerController.instance.GetComponent<VehicleController>();

	[Fact]
	public void LaunchLoadsSettingsStartsStoreAndShowsTutorialOnFirstLaunchOnly()
	{
		Launch(prefs);
		Assert.Equal(GameState.Action, Game.state);
		Assert.True(game.controls.activeSelf);
		Assert.False(game.fuelScreen.activeSelf);
		Assert.NotNull(GameObject.Find("Tutorial(Clone)"));
		// No test has set marketPays yet, and this buy must log no error.
		game.BuyCar(1);
		Assert.Equal(0, Debug.errorCount);
		// Set after the first run, so the second Launch sees it only through the saved prefs file.
		PlayerPrefs.SetInt("EnableMusic", 0);

		Launch(prefs);
		Assert.False(Game.musicEnabled);
		Assert.False(game.GetComponent<AudioSource>().enabled);
		Assert.Null(GameObject.Find("Tutorial(Clone)"));
	}

	[Fact]
	public void DrivingMapsInputsToTheVehicle()
	{
		Launch();
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", -0.5f);
		Input.SetAxis("Jump", 0.3f);
		Run(1);
		Assert.Equal((1f, 0f, -0.5f, 0.3f), (Vehicle.throttleInput, Vehicle.brakeInput, Vehicle.steerInput, Vehicle.handbrakeInput));
		Assert.True(Vehicle.speed > 1 && Player.position.z > 0);
		Input.SetAxis("Jump", 0);
		Input.SetAxis("Vertical", -1);
		// Full reverse stick while still rolling forward first acts as the brake.
		Run(0.1f);
		Assert.Equal((0f, 1f), (Vehicle.throttleInput, Vehicle.brakeInput));
		// Once the car has stopped, the same input becomes reverse throttle and the speed goes
		// negative.
		Run(2);
		Assert.Equal((-1f, 0f), (Vehicle.throttleInput, Vehicle.brakeInput));
		Assert.True(Vehicle.speed < -1);
		Input.SetAxis("Vertical", 1);
		// With nitro held, forward stick while reversing still brakes first. Nitro raises the
		// drive force from 8000 to 20000 and the forward cap from 30 to 95.
		Input.SetKey(KeyCode.LeftShift, true);
		Run(0.1f);
		Assert.Equal((0f, 1f), (Vehicle.throttleInput, Vehicle.brakeInput));
		Assert.Equal((20000f, 95f, true), (Vehicle.maxDriveForce, Vehicle.maxSpeedForward, PlayerController.instance.nitroEffect.activeSelf));
		Input.SetKey(KeyCode.LeftShift, false);
		Run(0.1f);
		Assert.Equal((8000f, 30f, false), (Vehicle.maxDriveForce, Vehicle.maxSpeedForward, PlayerController.instance.nitroEffect.activeSelf));
	}

	[Fact]
	public void TiltSteersByTheLeanFromTheCalibratedRest()
	{
		Launch();
		Game.useTilt = true;
		Game.tiltSensitivity = 2;
		Input.acceleration = new Vector3(0.1f, 0, 0);
		// Calibration takes the current lean of 0.1 as rest. Leaning to 0.3 is 0.2 from rest, and
		// times sensitivity 2 that gives 0.4 steer.
		GameObject.Find("CalibrateButton").SendMessage("Click");
		Input.acceleration = new Vector3(0.3f, 0, 0);
		Run(0.1f);
		Assert.Equal(0.4f, Vehicle.steerInput, 3);
	}

	[Fact]
	public void FuelDrainsRunsOutAndRefuels()
	{
		Launch();
		Input.SetAxis("Vertical", 1);
		// Three seconds at full throttle takes the tank from 3 to 2.9.
		Run(3);
		Assert.Equal(2.9f, Game.fuel, 2);
		Input.SetKey(KeyCode.LeftShift, true);
		// Nitro doubles the drain: three more seconds take 0.2.
		Run(3);
		Assert.Equal(2.7f, Game.fuel, 2);
		// An empty tank stops the car by forcing full brake, and it swaps the controls for the
		// fuel screen with a banner.
		Game.fuel = 0.01f;
		Run(3);
		Assert.Equal((0f, 0f, 1f), (Game.fuel, Vehicle.speed, Vehicle.brakeInput));
		Assert.True(game.fuelScreen.activeSelf && AdMobAndroid.bannerShown);
		Assert.False(game.controls.activeSelf);

		// Reachability is set so the Refuel message can show an interstitial.
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Run(0.1f);
		GameObject.Find("Game").SendMessage("Refuel");
		Assert.Equal((3f, 1, false), (Game.fuel, AdMobAndroid.interstitialsShown, AdMobAndroid.bannerShown));
		Run(0.1f);
		Assert.True(game.controls.activeSelf);
		Assert.False(game.fuelScreen.activeSelf);
		// With noAds set, another second under the same throttle and nitro leaves the tank full.
		Game.noAds = true;
		Run(1);
		Assert.Equal(3f, Game.fuel);
	}

	[Fact]
	public void StayingNearPoliceBustsThePlayer()
	{
		Launch();
		// At z 190 the car stays near the police.
		Player.position = new Vector3(0, 0, 190);
		Run(1);
		// The bust bar is blue after one second and turns red after three. The busted screen
		// appears just past four seconds and is mid-fade a second later.
		Assert.Equal(Color.blue, game.bustBar.color);
		Run(2);
		Assert.Equal(Color.red, game.bustBar.color);
		Assert.False(game.bustedScreen.gameObject.activeSelf);
		Run(1.1f);
		Assert.True(game.bustedScreen.gameObject.activeSelf);
		Run(1);
		Assert.InRange(game.bustedScreen.alpha, 0.3f, 0.7f);
		// Once the busted screen closes, the car is back at the origin at rest. Police are paused
		// for 120 s and a barrier is spawned.
		Run(4.1f);
		Assert.False(game.bustedScreen.gameObject.activeSelf);
		Assert.Equal((Vector3.zero, Vector3.zero), (Player.position, PlayerController.instance.GetComponent<Rigidbody>().velocity));
		Assert.Equal(Time.time + 120, PoliceNPC.pauseTimer, 0);
		Assert.NotNull(GameObject.Find("Barrier(Clone)"));
		// While the police are paused, staying at z 190 does not fill the bust bar.
		Player.position = new Vector3(0, 0, 190);
		Run(1);
		Assert.Equal(0f, game.bustBar.fillAmount);
	}

	[Fact]
	public void StarsCountOnceHideAndAreSavedAndRestored()
	{
		Launch(prefs);
		Collectable[] stars = (Collectable[])GameObject.FindObjectsOfType(typeof(Collectable));
		// Touching a star counts it at once, but the star hides only on a later frame.
		Player.position = stars[0].transform.position;
		Run(0.5f);
		Assert.Equal(1, Collectable.GetCollected());
		Assert.True(stars[0].gameObject.activeSelf);
		// A pause saves the collected flags, one per star, as a comma-separated string.
		stars[0].gameObject.SendMessage("OnApplicationPause");
		Assert.Equal("1,0,0,0,0,0", PlayerPrefs.GetString("Collected"));
		Run(1);
		Assert.False(stars[0].gameObject.activeSelf);
		// A malformed saved string: the relaunch counts its two ones as collected and leaves four
		// of the stars in the scene.
		PlayerPrefs.SetString("Collected", "1,x,1");

		Launch(prefs);
		stars = (Collectable[])GameObject.FindObjectsOfType(typeof(Collectable));
		Assert.Equal((2, 4), (Collectable.GetCollected(), stars.Length));
		Collectable.Collect(2);
		// Quitting saves again with no pause message.
		Application.Quit();
		Assert.Equal("1,1,1,1,0,0,0", PlayerPrefs.GetString("Collected"));
	}

	[Fact]
	public void EndScreenOpensOnceWhenTheCountCrosses190()
	{
		Launch();
		Collectable star = (Collectable)GameObject.FindObjectsOfType(typeof(Collectable))[0];
		// The copies sit at y -100, out of reach. Collect(190) raises the count directly, and
		// touching the original star then crosses 190.
		for (int i = 0; i < 190; i++)
			GameObject.Instantiate(star.gameObject, new Vector3(0, -100, 0), Quaternion.identity);
		Collectable.Collect(190);
		Player.position = star.transform.position;
		Run(1);
		Assert.True(game.endScreen.activeSelf && EndScreen.isPlaying);
		Assert.InRange(game.endScreen.GetComponent<Image>().color.a, 0.3f, 0.6f);
		// Closing the screen stops EndScreen.isPlaying, and the screen does not open again.
		game.endScreen.SetActive(false);
		Run(0.1f);
		Assert.False(game.endScreen.activeSelf || EndScreen.isPlaying);
	}

	[Fact]
	public void CarsUnlockByStarsAndChangeInPlace()
	{
		Launch();
		Text stars1 = GameObject.Find("CarButton1Stars").GetComponent<Text>();
		// Car 1 needs two stars, and its button shows progress as collected/required.
		Assert.Equal("0/2", stars1.text);
		Assert.True(GameObject.Find("CarButton1").transform.FindChild("Lock").gameObject.activeSelf);
		// Collecting two stars unlocks car 1 only, hiding its star count and its lock.
		foreach (Collectable star in GameObject.FindObjectsOfType(typeof(Collectable)).Take(2))
		{
			Player.position = star.transform.position;
			Run(0.1f);
		}
		Run(0.1f);
		Assert.True(game.upgrades[1].unlocked);
		Assert.False(game.upgrades[2].unlocked || stars1.enabled);
		Assert.False(GameObject.Find("CarButton1").transform.FindChild("Lock").gameObject.activeSelf);

		PlayerController first = PlayerController.instance;
		// ChangeCar keeps the same PlayerController and swaps the car in place.
		game.ChangeCar(2);
		Assert.Same(first, PlayerController.instance);
		Vector3 at = Player.position;
		// The click switches to car 1 with drive force 9000 at the same z, and no Car0 clone is
		// left.
		GameObject.Find("CarButton1").SendMessage("Click");
		Run(0.1f);
		Assert.Equal((9000f, at.z), (Vehicle.maxDriveForce, Player.position.z));
		Assert.Null(GameObject.Find("Car0(Clone)"));
	}

	[Fact]
	public void PaidPurchasesUnlockTheirCarAndRemoveAds()
	{
		Launch();
		// Without a paying market the purchase does not go through.
		game.BuyCar(1);
		Assert.False(game.upgrades[1].purchased);
		SoomlaStore.marketPays = true;
		game.BuyCar(1);
		Assert.True(game.upgrades[1].purchased && Game.noAds);
		Assert.False(game.fuelBar.transform.parent.gameObject.activeSelf);
		Assert.Equal(("Reported", 0), (GameObject.Find("HUD").GetComponent<Animator>().state, Debug.errorCount));
		// Unlocked only shows up after the next frame.
		Run(0.1f);
		Assert.True(game.upgrades[1].unlocked);

		// No prefs file is passed, so the purchase and noAds come back from the store balances
		// alone.
		Launch();
		Assert.True(game.upgrades[1].purchased && Game.noAds);
		Assert.False(game.upgrades[2].purchased || game.fuelBar.transform.parent.gameObject.activeSelf);
		// Debug mode, set before the first frame, takes the unlock item's balance back to zero.
		Launch(null, g => g.turnOnDebugMode = true);
		Assert.Equal(0, StoreInventory.GetItemBalance("unlock_car1"));
	}

	[Fact]
	public void BuyAllCarsUnlocksCarsOneToThree()
	{
		Launch();
		SoomlaStore.marketPays = true;
		// Buys every upgrade after index 0, which also removes ads and hides the fuel bar.
		game.BuyAllCars();
		Assert.True(game.upgrades.Skip(1).All(u => u.purchased));
		Assert.False(game.fuelBar.transform.parent.gameObject.activeSelf);
		Assert.Equal(("Reported", 0), (GameObject.Find("HUD").GetComponent<Animator>().state, Debug.errorCount));

		Launch();
		Assert.True(game.upgrades.Skip(1).All(u => u.purchased));
		Launch(null, g => g.turnOnDebugMode = true);
		Assert.Equal(0, StoreInventory.GetItemBalance("unlockallsupercars"));
	}

	[Fact]
	public void RespawnGoesBackThroughTheLastFiveCaptures()
	{
		Launch();
		Input.SetAxis("Vertical", 1);
		Run(6);
		Input.SetAxis("Vertical", 0);
		Run(1 / 30f);
		PlayerController.instance.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// The car is stopped and on its side. Pressing R puts it back upright at height 1.
		Player.rotation = Quaternion.Euler(0, 0, 90);
		Input.SetKey(KeyCode.R, true);
		Run(1 / 30f);
		float newest = Player.position.z;
		Assert.Equal(1f, Player.position.y, 3);
		Assert.Equal(1f, Vector3.Dot(Player.up, Vector3.up), 3);
		float[] earlier = new float[4];
		for (int i = 0; i < 4; i++)
		{
			// Each ResetPlayer steps one capture further back, roughly 5 to 6 units apart along z.
			// The fourth call comes back around to the position of the R respawn.
			game.ResetPlayer();
			earlier[i] = Player.position.z;
		}
		Assert.InRange(newest - earlier[0], 4.9f, 6);
		Assert.InRange(earlier[0] - earlier[2], 9.8f, 12);
		Assert.Equal(newest, earlier[3]);
	}

	[Fact]
	public void NpcSpawnPointsAreRecordedFifteenUnitsBehind()
	{
		Launch();
		Input.SetAxis("Vertical", 1);
		// Nothing is recorded in the first two seconds, and the first record is the origin.
		Run(2);
		Assert.Empty(PlayerController.npcSpawnPos);
		Run(1);
		Assert.Equal(Vector3.zero, PlayerController.npcSpawnPos[0]);
		Run(5);
		Assert.Equal(3, PlayerController.npcSpawnPos.Count);
		// Consecutive records are 15 to 18 units apart along z.
		Assert.InRange(PlayerController.npcSpawnPos[2].z - PlayerController.npcSpawnPos[1].z, 15, 18);
	}

	/// <summary>
	/// Records the state that SetState sends as the OnGameStateChanged message.
	/// </summary>
	class StateReceiver : MonoBehaviour
	{
		public GameState last;
		void OnGameStateChanged(GameState state) => last = state;
	}

	[Fact]
	public void StatesStopAndRestartTime()
	{
		Launch();
		StateReceiver receiver = GameObject.Find("Police").AddComponent<StateReceiver>();
		Input.SetAxis("Vertical", 1);
		Run(0.1f);
		foreach (GameState state in new[] { GameState.Menu, GameState.Dialog, GameState.Pause })
		{
			// Menu, Dialog and Pause each stop time and zero the throttle. Setting the same state
			// twice keeps Action as previousState.
			Game.SetState(state);
			Assert.Equal((0f, 0f, state), (Time.timeScale, Inputs.throttle, receiver.last));
			Game.SetState(state);
			Assert.Equal(GameState.Action, Game.previousState);
			Game.SetState(GameState.Action);
			Assert.Equal(1f, Time.timeScale);
		}
		// LevelEnd slows time to about half after one second and to a stop after about two.
		Game.SetState(GameState.LevelEnd);
		Run(1);
		Assert.Equal(0.5f, Time.timeScale, 1);
		Run(1.1f);
		Assert.Equal(0f, Time.timeScale);
	}

	[Fact]
	public void SoundAndMusicButtonsToggleAndSave()
	{
		Launch();
		GameObject sound = GameObject.Find("SoundButton");
		SoundButton music = GameObject.Find("MusicButton").GetComponent<SoundButton>();
		// The clicks save "0" for both settings, swap the music sprite and turn the music off. The
		// volume fades to zero within about 0.4 s.
		sound.SendMessage("Click");
		music.gameObject.SendMessage("Click");
		Run(0.1f);
		Assert.Equal(("0", "0"), (PlayerPrefs.GetString("EnableSound"), PlayerPrefs.GetString("EnableMusic")));
		Assert.Same(music.soundOff, music.GetComponent<Image>().sprite);
		Assert.False(game.GetComponent<AudioSource>().enabled);
		Assert.InRange(AudioListener.volume, 0.1f, 0.9f);
		Run(0.3f);
		Assert.Equal(0f, AudioListener.volume);
		// A second click turns sound back on.
		sound.SendMessage("Click");
		Run(0.1f);
		Assert.Same(sound.GetComponent<SoundButton>().soundOn, sound.GetComponent<Image>().sprite);
	}

	[Fact]
	public void CaptionsShowForTheirTimeAndHide()
	{
		Launch();
		CaptionManager captions = GameObject.Find("CaptionManager").GetComponent<CaptionManager>();
		// The text lasts 2 s and the image tip 1 s, so the tip hides first.
		CaptionManager.ShowText("Go", 2, Color.white, CaptionPosition.Center);
		CaptionManager.ShowImageTip(1, 1);
		Run(0.1f);
		Assert.Equal((true, "Go", false), (captions.centerText.enabled, captions.centerText.text, captions.topText.enabled));
		Assert.Equal((false, true), (captions.imageTips[0].activeSelf, captions.imageTips[1].activeSelf));
		Run(1);
		Assert.False(captions.imageTips[1].activeSelf);
		Assert.True(captions.centerText.enabled);
		Run(1);
		Assert.False(captions.centerText.enabled);

		CaptionManager.ShowText("Stop", 5, Color.white, CaptionPosition.CenterBottom);
		CaptionManager.ShowImageTip(0, 5);
		Run(0.1f);
		Assert.True(captions.bottomText.enabled && captions.imageTips[0].activeSelf);
		// HideCaptions clears both within a frame, well before their 5 s are up.
		CaptionManager.HideCaptions();
		Run(1 / 30f);
		Assert.False(captions.bottomText.enabled || captions.imageTips[0].activeSelf);
	}

	[Fact]
	public void InterstitialsPauseTheMusicAndShowTheAdText()
	{
		Launch();
		Text adText = GameObject.Find("AdText").GetComponent<Text>();
		AudioSource music = game.GetComponent<AudioSource>();
		Assert.False(adText.enabled);
		// With any reachability set, the ad text appears.
		Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
		Run(0.1f);
		Assert.True(adText.enabled);
		music.Play();
		// Refuel shows an interstitial each time, and it leaves the music playing only when music
		// is enabled.
		Game.musicEnabled = false;
		game.Refuel();
		Assert.False(music.isPlaying);
		Game.musicEnabled = true;
		game.Refuel();
		Assert.True(music.isPlaying && AdMobAndroid.isInterstitalReady());
		Assert.Equal(2, AdMobAndroid.interstitialsShown);
		music.Stop();
		// Once the Game is destroyed, a later interstitial leaves the stopped music silent.
		GameObject.Destroy(game.gameObject);
		Run(0.1f);
		AdMobAndroid.displayInterstital();
		Assert.False(music.isPlaying);
	}

	[Fact]
	public void HasNoInternetOffADevice()
	{
		Assert.False(ConnectionMGR.HasInternet);
	}

	[Fact]
	public void LinkButtonsOpenTheirUrls()
	{
		Launch();
		GameObject.Find("RateButton").SendMessage("Click");
		Assert.Equal("market://details?id=com.EvleRel.policevssupercar2", Application.openedURL);
		GameObject.Find("MoreGamesButton").SendMessage("Click");
		Assert.Equal("http://evlerel.example/games", Application.openedURL);
	}

	[Fact]
	public void HudHelpersDoTheirParts()
	{
		Launch();
		Run(2);
		// The FPS text is the frame rate then the state name; it is parsed with the invariant
		// culture and reads about 30.
		string[] fps = GameObject.Find("FPS").GetComponent<Text>().text.Split(' ');
		Assert.InRange(float.Parse(fps[0], System.Globalization.CultureInfo.InvariantCulture), 29.5f, 30.5f);
		Assert.Equal("Action", fps[1]);
		AnimationObjectHandler handler = GameObject.Find("AnimationObjectHandler").GetComponent<AnimationObjectHandler>();
		handler.DisableObject(1);
		Assert.False(handler.objects[1].activeSelf);
		handler.EnableObject(1);
		Assert.True(handler.objects[1].activeSelf);
		Assert.NotNull(GameObject.Find("CommercialObject"));
		// The tutorial is gone about five seconds after launch.
		Run(3.1f);
		Assert.Null(GameObject.Find("Tutorial(Clone)"));

		// isCommercial is set before the first frame, so the commercial object is removed.
		Launch(null, g => g.isCommercial = true);
		Run(0.1f);
		Assert.Null(GameObject.Find("CommercialObject"));
	}

	[Fact]
	public void DisplayResolutionsAndQuit()
	{
		Launch(prefs);
		// Half resolution is 960 by 540 and full is 1920 by 1080.
		game.SetHalfRes();
		Assert.Equal((960, 540), (Screen.width, Screen.height));
		game.SetFullRes();
		Assert.Equal((1920, 1080), (Screen.width, Screen.height));
		Game.soundEnabled = false;
		// The Quit message saves the sound setting and the collected stars before quitting.
		GameObject.Find("Game").SendMessage("Quit");
		Assert.True(Application.quit);
		Assert.Equal(0, PlayerPrefs.GetInt("EnableSound"));
		Assert.True(PlayerPrefs.HasKey("Collected"));
	}
}
