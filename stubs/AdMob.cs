// Stand-in for the AdMob ads plug-in, an ad service that cannot be had here: a request makes an
// interstitial ready, and one shown closes at once. The banner is a flag that the host can print.
using System;

public enum AdMobAndroidAd { banner }

public enum AdMobAdPlacement { bottom }

public static class AdMobAndroidManager
{
	public static Action interstitialPresentingScreenEvent;
	public static Action interstitialDismissingScreenEvent;
}

public static class AdMobAndroid
{
	internal static bool ready;
	// For the host: what the game was shown.
	public static bool bannerShown;
	public static int interstitialsShown;

	public static void init(string publisherId) { }
	public static void requestInterstital(string unitId) => ready = true;
	public static bool isInterstitalReady() => ready;

	public static void displayInterstital()
	{
		if (!ready)
			return;
		ready = false;
		interstitialsShown++;
		AdMobAndroidManager.interstitialPresentingScreenEvent?.Invoke();
		AdMobAndroidManager.interstitialDismissingScreenEvent?.Invoke();
	}

	public static void createBanner(AdMobAndroidAd ad, AdMobAdPlacement placement) => bannerShown = true;
	public static void hideBanner(bool hide) => bannerShown &= !hide;
	public static void destroyBanner() => bannerShown = false;
}
