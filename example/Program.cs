// The start: loads the scene, with the prefs in the file named by the first argument, then plays it
// from typed commands, one a line, until the input ends or the game quits.
using System;
using System.Globalization;
using EVP;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
	const string Usage = "usage: axis Horizontal|Vertical|Jump VALUE | key NAME down|up | tilt X Y Z | click OBJECT [METHOD [NUMBER]] | net on|off | wait SECONDS | quit";

	public static void Main(string[] args)
	{
		Scene.Load(args.Length > 0 ? args[0] : null);
		string line;
		// The quit flag is tested before the next read, so a quit, whether typed or reached during
		// a wait, ends the loop without waiting for another line.
		while (!Application.quit && (line = Console.ReadLine()) != null)
		{
			try
			{
				// Empty entries are dropped so doubled spaces make no empty words; a blank line
				// gives no words, Run returns false and the usage is printed.
				if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
					Console.WriteLine(Usage);
			}
			catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
			{
				// A missing word, a number that does not parse or an unknown key name lands here;
				// the usage is printed and the loop goes on.
				Console.WriteLine(Usage);
			}
		}
	}

	static bool Run(string[] words)
	{
		switch (words.Length > 0 ? words[0] : "")
		{
			case "axis":
				Input.SetAxis(words[1], Number(words[2]));
				return true;
			case "key":
				// The key is set before its state word is checked: any word but down releases it,
				// so "key R sideways" lets R go and still prints the usage.
				Input.SetKey(Enum.Parse<KeyCode>(words[1]), words[2] == "down");
				return words[2] == "down" || words[2] == "up";
			case "tilt":
				Input.acceleration = new Vector3(Number(words[1]), Number(words[2]), Number(words[3]));
				return true;
			case "click":
				GameObject target = GameObject.Find(words[1]);
				if (target == null)
					Console.WriteLine("no active object " + words[1]);
				else
					target.SendMessage(words.Length > 2 ? words[2] : "Click", words.Length > 3 ? (object)int.Parse(words[3]) : null);
				return true;
			case "net":
				// Likewise any word but on cuts the network before the usage is printed.
				Application.internetReachability = words[1] == "on" ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
				return words[1] == "on" || words[1] == "off";
			case "wait":
				// Game time runs at 30 frames a second: "wait 1.5" runs Math.Round(45) = 45 frames
				// of 1/30 s, and a wait of 0 or less runs none but still prints.
				for (int i = 0; i < Math.Round(Number(words[1]) * 30) && !Application.quit; i++)
					Engine.Frame(1 / 30f);
				Print();
				return true;
			case "quit":
				Application.Quit();
				return true;
		}
		return false;
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same whatever the machine's locale.
	/// </summary>
	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

	static void Print()
	{
		Game game = Game.Instance;
		Transform player = PlayerController.instance.transform;
		Console.WriteLine("time {0:F1}  state {1}  fuel {2:F2}  bust {3:F2}  stars {4}/{5}", Time.time, Game.state, Game.fuel, game.bustBar.fillAmount, Collectable.GetCollected(), Collectable.GetTotal());
		Console.WriteLine("player {0}  speed {1:F1}", player.position, player.GetComponent<VehicleController>().speed);
		// A tutorial counts only as an active object named Tutorial(Clone), the name Instantiate
		// gives a root copy.
		Console.WriteLine("screens:" + (game.fuelScreen.activeSelf ? " fuel" : "") + (game.bustedScreen.gameObject.activeSelf ? " busted" : "") + (game.endScreen.activeSelf ? " end" : "")
			+ (GameObject.Find("Tutorial(Clone)") != null ? " tutorial" : "") + (game.unlockWarning.alpha > 0 ? " unlock-warning" : ""));
		foreach (Text text in GameObject.FindObjectsOfType(typeof(Text)))
			if (text.enabled)
				Console.WriteLine("  {0}: {1}", text.name, text.text);
		Console.WriteLine("banner {0}  interstitials shown {1}  url {2}", AdMobAndroid.bannerShown ? "shown" : "hidden", AdMobAndroid.interstitialsShown, Application.openedURL ?? "-");
	}
}
