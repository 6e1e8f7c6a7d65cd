// Stand-in for the Play Games services plug-in: signs in locally and records unlocked achievements.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public static class PlayGameServices
{
	private static bool mSignedIn = false;
	private static List<string> mUnlocked = new List<string>();

	// The ids unlocked so far, each once (read by tests).
	public static ReadOnlyCollection<string> unlockedAchievements
	{
		get
		{
			return mUnlocked.AsReadOnly();
		}
	}

	public static void enableDebugLog(bool shouldEnable)
	{
	}

	public static void authenticate()
	{
		mSignedIn = true;
	}

	public static bool isSignedIn()
	{
		return mSignedIn;
	}

	public static void signOut()
	{
		mSignedIn = false;
	}

	public static void showAchievements()
	{
		Debug.Log("PlayGameServices: showAchievements");
	}

	public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
	{
		if (!mUnlocked.Contains(achievementId))
		{
			mUnlocked.Add(achievementId);
		}
		Debug.Log("PlayGameServices: unlockAchievement " + achievementId);
	}
}
