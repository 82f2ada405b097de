/*
 * Each frame, reflects whether car upgrade index is unlocked; while it is locked, the image is
 * grayed and the collected stars are shown against starsRequired, such as "12/50". Click hands the
 * index to Game.ChangeCar, which swaps to that car or starts its purchase.
 */
using UnityEngine;
using UnityEngine.UI;

public class CarButton : MonoBehaviour {

	public int index;
	public Text unlockText;
	public GameObject lockIcon;
	public Image image;
	public GameObject buyButton;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Game.Instance.upgrades[index].unlocked)
		{
			image.color = Color.white;
			lockIcon.SetActive(false);
			buyButton.SetActive(false);
			unlockText.enabled = false;
		}
		else
		{
			lockIcon.SetActive(true);
			image.color = Color.gray;
			buyButton.SetActive(true);
			unlockText.enabled = true;

			unlockText.text = Collectable.GetCollected()+"/"+Game.Instance.upgrades[index].starsRequired;
		}
	}

	public void Click()
	{
		Game.Instance.ChangeCar(index);
	}


}
