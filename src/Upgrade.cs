/// <summary>
/// One car's lock; Game.Update checks it every frame.
/// </summary>
[System.Serializable]
public class Upgrade
{
	public bool unlocked;
	public bool purchased;
	public int starsRequired;

	// A bought car, or enough collected stars, unlocks it for good.
	public void Check()
	{
		if (purchased || Collectable.GetCollected() >= starsRequired)
			unlocked = true;
	}
}
