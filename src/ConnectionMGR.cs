/*
 * Reports whether the Android device has a connected active network, asking the activity's
 * connectivity service through Java interop. The static constructor runs check once before
 * HasInternet is first read; call check again to refresh it. A failed lookup or missing network
 * info leaves HasInternet false.
 */
using UnityEngine;

public class ConnectionMGR
{
	static ConnectionMGR()
	{
		ConnectionMGR.check();
	}
	
	public static bool HasInternet { get; private set; }
	
	private static void Log(string str)
	{
		Debug.Log("[ConnectionMGR] - " + str);
	}

	public static void check()
	{
		AndroidJavaObject connectivityManager = null;
		try
		{
			connectivityManager =
				new AndroidJavaClass("com.unity3d.player.UnityPlayer")
				.GetStatic<AndroidJavaObject>("currentActivity")
				.Call<AndroidJavaObject>("getSystemService", "connectivity");
		}
		catch
		{
			ConnectionMGR.Log("no connectivityManager");
		}
		if (connectivityManager != null)
		{
			// Disposes the Java object reference when done.
			using (connectivityManager)
			{
				AndroidJavaObject activeNetworkInfo = null;
				try
				{
					activeNetworkInfo = connectivityManager.Call<AndroidJavaObject>("getActiveNetworkInfo");
				}
				catch
				{
					ConnectionMGR.Log("no activeNetworkInfo");
				}
				if (activeNetworkInfo != null)
					ConnectionMGR.HasInternet = activeNetworkInfo.Call<bool>("isConnected");
				else
					ConnectionMGR.HasInternet = false;
			}
		}
		else
		{
			ConnectionMGR.HasInternet = false;
		}
	}
}
