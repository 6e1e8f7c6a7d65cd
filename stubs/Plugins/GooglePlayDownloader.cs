// Stand-in for the Google Play expansion-file (OBB) downloader plug-in: a folder of the device's storage.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
	private const int VersionCode = 1;
	private const string PackageName = "com.game.android";

	public static bool RunningOnAndroid()
	{
		return true;
	}

	// The folder of the expansion files, or null when there is no storage.
	public static string GetExpansionFilePath()
	{
		if (string.IsNullOrEmpty(Application.persistentDataPath))
		{
			return null;
		}
		return Application.persistentDataPath + "/obb";
	}

	public static string GetMainOBBPath(string expansionFilePath)
	{
		return ExistingFile(expansionFilePath, "main");
	}

	public static string GetPatchOBBPath(string expansionFilePath)
	{
		return ExistingFile(expansionFilePath, "patch");
	}

	// Writes the main expansion file.
	public static void FetchOBB()
	{
		string folder = GetExpansionFilePath();
		if (folder == null)
		{
			Debug.LogError("GooglePlayDownloader: no storage");
			return;
		}
		Directory.CreateDirectory(folder);
		string path = FileName(folder, "main");
		File.WriteAllText(path, "expansion file placeholder\n");
		Debug.Log("GooglePlayDownloader: FetchOBB wrote " + path);
	}

	private static string FileName(string folder, string kind)
	{
		return folder + "/" + kind + "." + VersionCode + "." + PackageName + ".obb";
	}

	private static string ExistingFile(string folder, string kind)
	{
		if (string.IsNullOrEmpty(folder))
		{
			return null;
		}
		string path = FileName(folder, kind);
		return File.Exists(path) ? path : null;
	}
}
