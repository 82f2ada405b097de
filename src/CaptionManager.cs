/*
 * Shows timed text captions and image tips from static state, so any code can call ShowText,
 * ShowImageTip or HideCaptions without a reference to the component. Each call only stores the
 * text, color, position and an expiry time based on Time.time. The component's Update then enables
 * the matching Text or tip object until that time passes, and hides everything after it. A time of
 * zero or less expires on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class CaptionManager : MonoBehaviour
{
	public Text topText;
	public Text centerText;
	public Text bottomText;
	public GameObject[] imageTips;
	
	/// <summary>
	/// Compared to Time.time each frame; e.g. ShowImageTip(2, 3) at Time.time 10 keeps tip 2 shown
	/// until 13.
	/// </summary>
	static float tipDisappearTime = 0.0f;
	/// <summary>
	/// -1 means no tip is active; an id outside imageTips leaves every tip hidden.
	/// </summary>
	static int tipId = -1;

	static string captionText = string.Empty;
	static Color captionColor = Color.white;

	static float disappearTime = 0.0f;
	static CaptionPosition captionPosition = CaptionPosition.CenterTop;

	/// <summary>
	/// Ends the caption's and the tip's times, so the next Update hides them.
	/// </summary>
	public static void HideCaptions()
	{
		disappearTime = 0.0f;
		tipDisappearTime = 0.0f;
	}

	public static void ShowImageTip(int id, float time)
	{
		tipDisappearTime = Time.time + time;
		tipId = id;
	}

	public static void ShowText(string text, float time, Color color, CaptionPosition position)
	{
		captionText = text;
		captionColor = color;
		disappearTime = Time.time + time;
		captionPosition = position;
	}

	// Use this for initialization
	void Start ()
	{
		topText.enabled = false;
		centerText.enabled = false;
		bottomText.enabled = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Once a tip expires, all tips are turned off and tipId is reset, so this branch runs once
		// per tip.
		if (Time.time >= tipDisappearTime && tipId >= 0)
		{
			for (int i = 0; i < imageTips.Length; i++)
				imageTips[i].SetActive(false);
			tipId = -1;
		}
		else if (tipId >= 0)
		{
			for (int i = 0; i < imageTips.Length; i++)
				imageTips[i].SetActive(i == tipId);
		}

		if (Time.time >= disappearTime)
		{
			topText.enabled = false;
			centerText.enabled = false;
			bottomText.enabled = false;
		}
		else
		{
			// Only the caption's own position shows, so a new caption replaces one shown elsewhere.
			topText.enabled = captionPosition == CaptionPosition.CenterTop;
			centerText.enabled = captionPosition == CaptionPosition.Center;
			bottomText.enabled = captionPosition == CaptionPosition.CenterBottom;
			switch (captionPosition)
			{
				case CaptionPosition.Center:
				centerText.color = captionColor;
				centerText.text = captionText;
				break;
				
				case CaptionPosition.CenterTop:
				topText.color = captionColor;
				topText.text = captionText;
				break;

				case CaptionPosition.CenterBottom:
				bottomText.color = captionColor;
				bottomText.text = captionText;
				break;
			}
		}
	}
}
