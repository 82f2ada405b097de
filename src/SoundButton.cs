/*
 * Shows and toggles either the sound flag or the music flag on Game, chosen by isMusic, and saves
 * after each change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundButton : MonoBehaviour {
	
	public bool isMusic = false;
	public Sprite soundOn, soundOff;
	private Image img;
	
	private void Start () {
		img = GetComponent<Image>();
	}
	
	/// <summary>
	/// Runs every frame, so the sprite also follows changes made elsewhere.
	/// </summary>
	private void Update () {
		bool enabled = Game.soundEnabled;
		if (isMusic) enabled = Game.musicEnabled;
		if (enabled) img.sprite = soundOn;
		else img.sprite = soundOff;
	}
	
	public void Click () {
		if (isMusic) Game.musicEnabled = !Game.musicEnabled;
		else Game.soundEnabled = !Game.soundEnabled;
		Game.SaveGame ();
	}
}
