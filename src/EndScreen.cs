/*
 * Fades image in over about two seconds and waits two more, then enables button and text and fades
 * the text in over half a second. It runs on scaled time, and isPlaying stays true until disable
 * or destroy clears it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class EndScreen : MonoBehaviour {

	public Image image;
	public Button button;
	public Text text;
	public static bool isPlaying = false;

	// Use this for initialization
	void Start () {
		StartCoroutine(Play());
	}
	
	void OnDestroy () 
	{
		isPlaying =false;
		text.enabled =false;
	}

	void OnDisable () 
	{
		isPlaying = false;
		text.enabled =false;
	}

	 IEnumerator Play()
	{
		isPlaying = true;
		Color col = new Color(1,1,1,0);
		float alpha = 0;
		while(alpha < 1.0f)
		{
			alpha = Mathf.MoveTowards(alpha, 1, Time.deltaTime *0.5f);
			col.a = alpha;
			image.color = col;
			yield return null;
		}
		yield return new WaitForSeconds(2);

		alpha = 0;

		button.enabled =true;
		text.enabled =true;
		while(alpha < 1.0f)
		{
			alpha = Mathf.MoveTowards(alpha, 1, Time.deltaTime *2);
			col.a = alpha;
			text.color = col;
			yield return null;
		}

	}
}
