/*
 * Checks Upgrade.Check after Collectable.Reset: it unlocks when no stars are required or when
 * purchased, and stays locked needing one star.
 */
using Xunit;

public class UpgradeTests
{
	[Fact]
	public void CheckUnlocksWhenPurchasedOrWithEnoughStars()
	{
		Collectable.Reset();
		Upgrade locked = new Upgrade { starsRequired = 1 };
		locked.Check();
		Assert.False(locked.unlocked);
		Upgrade free = new Upgrade { starsRequired = 0 };
		free.Check();
		Assert.True(free.unlocked);
		Upgrade bought = new Upgrade { starsRequired = 1, purchased = true };
		bought.Check();
		Assert.True(bought.unlocked);
	}
}
