// Stand-in for the ChartBoost ads plug-in: logs its calls.
using UnityEngine;

/// <summary>
/// Only logs; no ad is ever shown.
/// </summary>
public static class ChartBoostAndroid
{
	public static void init(string appId, string appSignature, bool overrideOrientation)
	{
		Debug.Log("ChartBoost: init");
	}

	public static void onStart()
	{
		Debug.Log("ChartBoost: onStart");
	}

	public static void cacheInterstitial(string location)
	{
		Debug.Log("ChartBoost: cacheInterstitial");
	}

	public static void showInterstitial(string location)
	{
		Debug.Log("ChartBoost: showInterstitial");
	}

	public static void cacheMoreApps()
	{
		Debug.Log("ChartBoost: cacheMoreApps");
	}

	public static void showMoreApps()
	{
		Debug.Log("ChartBoost: showMoreApps");
	}
}
