// The engine's part: the game's one scene as the Unity scene holds it, every object with the real
// scripts of src/ and the values its inspector sets. Art is a blank placeholder.
using System;
using System.Reflection;
using System.Reflection.Emit;
using EVP;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
	/// <summary>
	/// A fresh launch: the engine and the scripts' static state start over, the prefs are kept in the
	/// named file (none: in memory), and the scene is laid out; the first frame wakes it.
	/// </summary>
	public static Game Load(string prefsFile = null)
	{
		// Reset comes first because it clears Engine.objects and drops the cached prefs: every
		// GameObject made below registers there, and the prefs file set next is read at its first
		// use.
		Engine.Reset();
		PlayerPrefs.file = prefsFile;
		// The scripts' statics start over as in a new process: zeroed, then their initializers run again.
		foreach (Type type in typeof(Game).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (!field.IsLiteral && !field.IsInitOnly)
					field.SetValue(null, null);
			// Types with no static initializer are skipped and keep their zeroed statics.
			if (type.TypeInitializer == null)
				continue;
			// The initializer is called from a one-call dynamic method that skips visibility
			// checks, so its body runs again although the runtime already ran it once.
			DynamicMethod initializer = new DynamicMethod("Initialize", null, null, type.Module, true);
			ILGenerator il = initializer.GetILGenerator();
			il.Emit(OpCodes.Call, type.TypeInitializer);
			il.Emit(OpCodes.Ret);
			initializer.Invoke(null, null);
		}

		GameObject gameObject = new GameObject("Game");
		Game game = gameObject.AddComponent<Game>();
		gameObject.AddComponent<AudioSource>();
		gameObject.AddComponent<Inputs>();
		game.respawn = new GameObject("Respawn").transform;
		game.bustedScreen = Add<CanvasGroup>("BustedScreen");
		game.bustedScreen.gameObject.SetActive(false);
		// Upgrade.Check unlocks a car once the collected stars reach starsRequired, so car 0 (0
		// stars) is open from the start and cars 1 to 3 open at 2, 4 and 6 of the six stars placed
		// below.
		game.upgrades = new Upgrade[] { new Upgrade(), new Upgrade { starsRequired = 2 }, new Upgrade { starsRequired = 4 }, new Upgrade { starsRequired = 6 } };
		game.carObjects = new GameObject[4];
		for (int i = 0; i < 4; i++)
			game.carObjects[i] = Car(i);
		game.unlockWarning = Add<CanvasGroup>("UnlockWarning");
		// It starts transparent; the host reports an unlock warning only while alpha is above 0.
		game.unlockWarning.alpha = 0;
		Add<Text>("UnlockText", game.unlockWarning.transform);
		game.controls = new GameObject("Controls");
		game.fuelScreen = Label("FuelScreen", null, "Out of fuel: refuel").gameObject;
		game.fuelBar = Add<Image>("FuelBar", new GameObject("FuelFrame").transform);
		game.bustFrame = Add<Image>("BustFrame");
		game.bustBar = Add<Image>("BustBar", game.bustFrame.transform);
		game.tutorialobj = Label("Tutorial", null, "Collect the stars, keep away from the police").gameObject;
		game.tutorialobj.AddComponent<AutoDestruct>();
		// Inactive, so neither it nor its AutoDestruct wakes here; a copy made by Instantiate is
		// active at once and is named Tutorial(Clone), the name the host looks for.
		game.tutorialobj.SetActive(false);
		game.barrier = new GameObject("Barrier");
		game.barrier.SetActive(false);
		EndScreen end = Add<EndScreen>("EndScreen");
		end.image = end.gameObject.AddComponent<Image>();
		end.button = end.gameObject.AddComponent<Button>();
		end.button.enabled = false;
		end.text = Label("EndText", end.transform, "You collected them all!");
		end.text.enabled = false;
		game.endScreen = end.gameObject;
		game.endScreen.SetActive(false);

		// This copy of car 0 is awake at once and named Car0(Clone), while the four prefabs stay
		// inactive and never join the frame loop.
		GameObject.Instantiate(game.carObjects[0], Vector3.zero, Quaternion.identity);
		// The MainCamera tag makes it Camera.main; its controller follows nothing until its target
		// is set.
		GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		camera.AddComponent<VehicleCameraController>();
		// Six stars at z = 20, 40, ... 120, one unit up.
		for (int i = 1; i <= 6; i++)
			Star(new Vector3(0, 1, 20 * i));
		// PoliceNPC flags busting when the player is within its distance, 20 here, so a player
		// driving straight up the z axis is reached only beyond z = 180.
		Add<PoliceNPC>("Police").transform.position = new Vector3(0, 0, 200);

		Add<HUD>("HUD").gameObject.AddComponent<Animator>();
		CaptionManager captions = Add<CaptionManager>("CaptionManager");
		captions.topText = Add<Text>("TopCaption", captions.transform);
		captions.centerText = Add<Text>("CenterCaption", captions.transform);
		captions.bottomText = Add<Text>("BottomCaption", captions.transform);
		captions.imageTips = new GameObject[] { Child("SteerTip", captions.transform), Child("NitroTip", captions.transform) };
		for (int i = 0; i < 4; i++)
		{
			CarButton button = Add<CarButton>("CarButton" + i);
			button.index = i;
			button.image = button.gameObject.AddComponent<Image>();
			button.unlockText = Add<Text>("CarButton" + i + "Stars", button.transform);
			button.lockIcon = Child("Lock", button.transform);
			button.buyButton = Child("Buy", button.transform);
		}
		foreach (string name in new string[] { "SoundButton", "MusicButton" })
		{
			SoundButton sound = Add<SoundButton>(name);
			sound.isMusic = name == "MusicButton";
			sound.soundOn = new Sprite();
			sound.soundOff = new Sprite();
			sound.gameObject.AddComponent<Image>();
		}
		Label("AdText", null, "Watch an ad to refuel").gameObject.AddComponent<AdText>();
		Add<Text>("FPS").gameObject.AddComponent<FPS>();
		Add<CalibrateButton>("CalibrateButton");
		Add<RateButton>("RateButton");
		Add<ButtonOpenLink>("MoreGamesButton").link = "http://evlerel.example/games";
		Add<AnimationObjectHandler>("AnimationObjectHandler").objects = new GameObject[] { Child("Arrow", null), Child("Hand", null) };
		Add<CommercialObject>("CommercialObject");
		return game;
	}

	// A car prefab, kept inactive out of the running scene.
	static GameObject Car(int index)
	{
		GameObject car = new GameObject("Car" + index) { tag = "PLAYER" };
		PlayerController player = car.AddComponent<PlayerController>();
		VehicleController vehicle = car.AddComponent<VehicleController>();
		// Car 0 gets a force of 8000 and a top speed of 30, and car 3 gets 11000 and 45; with mass
		// 1000 the vehicle's acceleration, force over mass, runs from 8 to 11 units a second per
		// second.
		vehicle.maxDriveForce = 8000 + 1000 * index;
		vehicle.maxSpeedForward = 30 + 5 * index;
		car.AddComponent<Rigidbody>().mass = 1000;
		// A body sphere of radius 1: with a star's trigger of radius 2, the two meet when their
		// centres are within 3 units.
		car.AddComponent<Collider>().radius = 1;
		Child("Cam", car.transform, new Vector3(0, 2, -6));
		player.rearCam = Child("RearCam", car.transform, new Vector3(0, 2, 3)).transform;
		player.nitroEffect = Child("Nitro", car.transform, new Vector3(0, 0.5f, -2.5f));
		player.nitroEffect.SetActive(false);
		player.tailLightsMaterial = new Material();
		player.tailLightsOnColor = Color.red;
		for (int i = 0; i < 4; i++)
			Child("Wheel", car.transform, new Vector3(i < 2 ? -1 : 1, 0.3f, i % 2 == 0 ? 1.5f : -1.5f)).AddComponent<WheelCollider>().radius = 0.4f;
		car.SetActive(false);
		return car;
	}

	static void Star(Vector3 position)
	{
		Collectable star = Add<Collectable>("Star");
		star.transform.position = position;
		star.gameObject.AddComponent<Renderer>();
		star.sound = star.gameObject.AddComponent<AudioSource>();
		star.collectParticles = star.gameObject.AddComponent<ParticleSystem>();
		Collider trigger = star.gameObject.AddComponent<Collider>();
		trigger.isTrigger = true;
		trigger.radius = 2;
		star.marker = Child("Marker", star.transform, Vector3.up * 3).transform;
		star.lod = Add<Renderer>("Lod", star.transform);
	}

	static GameObject Child(string name, Transform parent, Vector3 localPosition = default)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent;
		child.transform.localPosition = localPosition;
		return child;
	}

	static T Add<T>(string name, Transform parent = null) where T : Component, new()
	{
		return Child(name, parent).AddComponent<T>();
	}

	static Text Label(string name, Transform parent, string text)
	{
		Text label = Add<Text>(name, parent);
		label.text = text;
		return label;
	}
}
