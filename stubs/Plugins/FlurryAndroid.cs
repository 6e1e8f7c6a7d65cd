// Stand-in for the Flurry analytics plug-in: logs its calls.
using UnityEngine;

public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool initializeInMainThread, bool enableTestAds)
	{
		Debug.Log("Flurry: onStartSession");
	}

	public static void onEndSession()
	{
		Debug.Log("Flurry: onEndSession");
	}
}
