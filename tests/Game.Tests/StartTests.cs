/*
 * Checks start-up and scene loading. It covers the language choice and save creation on first
 * boot, the LevelLoader step a load passes through, and the OBB download check. It also checks the
 * release build's refusal of script loads and messages.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	string SaveFile { get { return Path.Combine(m_DataPath, "ShinySavedGame.dat"); } }

	[Fact]
	public void FirstRunTakesTheMachineLanguageAndCreatesTheSaveThenASecondRunKeepsThem()
	{
		// The UI culture is French only for the boot and is restored in finally, even if the boot
		// throws.
		CultureInfo before = CultureInfo.CurrentUICulture;
		try
		{
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			m_Player.Boot();
			Run("wait 0.5");
		}
		finally { CultureInfo.CurrentUICulture = before; }

		// French is stored as language index 2, and the new save file is 356 bytes long.
		Assert.Equal(2, PlayerPrefs.GetInt("GameLanguage", -1));
		Assert.Equal("French", Localization.instance.currentLanguage);
		Assert.Equal(356, new FileInfo(SaveFile).Length);
		Assert.True(Logged("Flurry: onStartSession"));
		Assert.True(Logged("ChartBoost: init"));
		Assert.True(Logged("queryInventory of shi_01_alllevelsunlock: 0 purchases"));

		// The second run, in an English machine, keeps the stored language and loads the save.
		m_Player = new Player(m_DataPath, false);
		m_Log.Clear();
		m_Player.Boot();
		Run("wait 0.5");
		Assert.Equal("French", Localization.instance.currentLanguage);
		Assert.False(GlobalManager.Instance.GetSavedData().GetLevelData(0).Completed);
		Assert.Equal(356, new FileInfo(SaveFile).Length);
	}

	[Fact]
	public void LoadLevelPassesThroughTheLevelLoaderAndAnUnknownIdGivesTheMainMenu()
	{
		BootToTitle();
		GlobalManager.Instance.LoadLevel("SplashScreen");
		// LoadLevel sets the loading state and unloads input at once. One frame later LevelLoader
		// is the scene and loading goes on; within 0.5 s the target scene is in.
		Assert.True(GlobalManager.Instance.IsLoading());
		Assert.False(InputManager.isLoaded);
		m_Player.Frames(1);
		Assert.Equal("LevelLoader", Application.loadedLevelName);
		Assert.True(GlobalManager.Instance.IsLoading());
		Run("wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
		Assert.False(GlobalManager.Instance.IsLoading());

		// Id 44 has no level and falls back to MainMenu, while 11 maps to World02-10.
		Assert.Equal("MainMenu", GlobalManager.Instance.GetLeveLByID(44));
		Assert.Equal("World02-10", GlobalManager.Instance.GetLeveLByID(11));
	}

	[Fact]
	public void ObbCheckOffersTheDownloadAndMovesOnOnceTheFileIsThere()
	{
		// Here Boot goes to the OBB check scene, which stays until its Start Download button is
		// used.
		m_Player.Boot();
		Run("wait 0.5");
		Assert.Equal("AndroidOBBCheck", Application.loadedLevelName);
		Assert.Contains("[Start Download]", GUI.Drawn);
		Run("wait 0.5");
		Assert.Equal("AndroidOBBCheck", Application.loadedLevelName);

		Run("gui Start Download", "wait 0.5");
		Assert.True(File.Exists(Path.Combine(m_DataPath, "obb", "main.1.com.game.android.obb")));
		Assert.Equal("SplashScreen", Application.loadedLevelName);
	}

	[Fact]
	public void AReleaseRunRefusesLoadAndMessagesOtherThanATapAndQuitEndsTheFlurrySession()
	{
		BootToTitle();
		// Both the load command and the LoadLevel message are refused and logged, so the title
		// stays and nothing is loading.
		Run("load World03-04", "send GlobalManager LoadLevel World02-01", "wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
		Assert.False(GlobalManager.Instance.IsLoading());
		Assert.True(Logged("World03-04 not loaded") && Logged("LoadLevel not sent"));

		Run("quit");
		Assert.True(m_Player.Quit);
		Assert.True(Logged("Flurry: onEndSession"));
	}

	[Fact]
	public void ObbCheckWithTheFilePresentGoesStraightToTheTitle()
	{
		BootToTitle();
		Assert.True(InputManager.isLoaded);
	}
}
