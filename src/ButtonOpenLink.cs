/*
 * Opens the URL in link when a UI button calls Click.
 */
using UnityEngine;

public class ButtonOpenLink : MonoBehaviour {

	public string link;
	
	public void Click()
	{
		Application.OpenURL(link);
	}
}
