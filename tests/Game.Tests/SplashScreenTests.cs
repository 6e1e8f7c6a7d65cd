/*
 * Drives the title screen through its button handlers, each press sent by object name as an
 * OnClick message through Run. It checks the loaded scene, the settings window, stored prefs, the
 * save file and the calls that show in the log. Title is looked up again on each use, because each
 * reload of the SplashScreen scene brings a new SplashScreen, and Settings reads its settings
 * window from it. QUESTION and PANEL are path prefixes for the question window's buttons and the
 * settings panel's buttons. Every test boots to the title, and waits follow presses that load
 * scenes.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>The title screen's buttons as NGUI delivers their taps (send BUTTON OnClick), and the gamepad.</summary>
public class SplashScreenTests : GameTest
{
	static SplashScreen Title { get { return (SplashScreen)Object.FindObjectOfType(typeof(SplashScreen)); } }
	static GameObject Settings { get { return Title.m_UISettingsWindow; } }
	/// <summary>
	/// QUESTION already holds the send command, so a run line is QUESTION plus the button name and
	/// OnClick.
	/// </summary>
	const string QUESTION = "send QuestionWindowUIRoot(2D)(Clone)/Camera/Anchor/Panel/";
	const string PANEL = "SettingsWindow/Panel/";

	/// <summary>
	/// Throws if the path is not under the settings window or has no UISprite.
	/// </summary>
	static string Sprite(string _path) { return Settings.transform.FindChild(_path).GetComponent<UISprite>().spriteName; }
	/// <summary>
	/// GameObject.Find only finds active objects, so this tells whether the named object is shown.
	/// </summary>
	static bool Active(string _name) { return GameObject.Find(_name) != null; }

	void Press(params string[] _buttons)
	{
		// Each press is its own Run call, in order, so later presses see the state left by earlier
		// ones.
		foreach (string b in _buttons) Run("send " + b + " OnClick");
	}

	[Fact]
	public void PlayLoadsTheIntroUntilLevelZeroIsDoneThenTheMainMenuAndCreditsTheCreditsVideo()
	{
		BootToTitle();
		// With level 0 not completed, Play leads to the intro video.
		Press("PlayButton");
		Run("wait 0.5");
		Assert.Equal("IntroVideo2DScene", Application.loadedLevelName);

		// Back on the title, the credits button inside the settings panel plays the credits video.
		GlobalManager.Instance.LoadLevel("SplashScreen");
		Run("wait 0.5");
		Press("OptionsButton", PANEL + "CreditsButton");
		Run("wait 0.5");
		Assert.Equal("CreditsVideo2DScene", Application.loadedLevelName);

		// Once level 0 is marked completed in memory, Play loads the main menu instead of the
		// intro.
		GlobalManager.Instance.GetSavedData().GetLevelData(0).Completed = true;
		GlobalManager.Instance.LoadLevel("SplashScreen");
		Run("wait 0.5");
		Press("PlayButton");
		Run("wait 0.5");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void PlayAndMoreGamesDoNothingWhileAWindowIsOpenAndEscapeClosesTheSettingsElseQuits()
	{
		BootToTitle();
		// With the settings open, Play and More Games are ignored. Escape then only closes the
		// settings, and the app does not quit.
		Press("OptionsButton", "PlayButton", "MoreGamesButton");
		Run("wait 0.5", "key Escape");
		Assert.False(Settings.activeSelf);
		Assert.False(m_Player.Quit);

		// Restore opens the yes/no question and Close shuts the settings, but the open question
		// still blocks Play and More Games.
		Press("OptionsButton", PANEL + "RestoreButton", PANEL + "CloseButton", "PlayButton", "MoreGamesButton");
		Run("wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
		Assert.False(Logged("ChartBoost: showMoreApps"));

		// Only once both windows are gone does Escape quit.
		Run(QUESTION + "NoButton OnClick", "key Escape");
		Assert.True(m_Player.Quit);
	}

	[Fact]
	public void SettingsWindowSwitchesMuteSoundAndMusicAndShowTheirOffSprites()
	{
		BootToTitle();
		AudioSource music = GlobalManager.Instance.GetComponent<AudioSource>();
		Assert.True(music.isPlaying);
		// A sound source made while the sound is on: its channel is muted when it plays after the switch.
		GameObject go = new GameObject("Speaker");
		SoundList list = go.AddComponent<SoundList>();
		list.m_SoundClips = new[] { new AudioClip { name = "Chirp" } };
		list.m_Volume = 0.5f;
		SoundSource speaker = go.AddComponent<SoundSource>();

		// One press each switches sound and music off: their sprites take the Off names and the
		// global music source stops.
		Press("OptionsButton", PANEL + "SoundsButton", PANEL + "MusicButton");
		Assert.True(Settings.activeSelf);
		Assert.False(GlobalManager.Instance.IsSoundEnabled());
		Assert.False(GlobalManager.Instance.IsMusicEnabled());
		Assert.Equal("MenuOptionSoundsOff", Sprite("Panel/SoundsBG"));
		Assert.Equal("MenuOptionsMusicOff", Sprite("Panel/MusicBG"));
		Assert.False(music.isPlaying);
		// The play still counts as playing; only its AudioSource volume is 0.
		speaker.PlaySound();
		Assert.True(speaker.IsPlaying());
		Assert.Equal(0.0f, go.GetComponent<AudioSource>().volume);

		// Pressing both again turns them on. After 1.1 s a new play takes the list's 0.5 volume
		// and the music plays again.
		Press(PANEL + "SoundsButton", PANEL + "MusicButton");
		Run("wait 1.1");
		speaker.PlaySound();
		Assert.Equal(0.5f, go.GetComponent<AudioSource>().volume);
		Assert.True(music.isPlaying);
		Assert.Equal("MenuOptionSounds", Sprite("Panel/SoundsBG"));
		Press(PANEL + "CloseButton");
		Assert.False(Settings.activeSelf);
	}

	[Fact]
	public void LanguageButtonMovesToTheNextLanguageWithItsFontAndWrapsAfterTheLast()
	{
		// Language index 4 is stored before boot, so one press moves to index 5, Japanese, and the
		// next wraps to index 0, English.
		PlayerPrefs.SetInt("GameLanguage", 4);
		BootToTitle();
		UILabel label = Settings.transform.FindChild("Panel/LanguageButton/Label").GetComponent<UILabel>();
		Press("OptionsButton", PANEL + "LanguageButton");
		Assert.Equal("Japanese", Localization.instance.currentLanguage);
		Assert.Equal(5, PlayerPrefs.GetInt("GameLanguage", -1));
		Assert.Equal("日本語", label.text);
		// Japanese sets its own font as the main font's replacement, and English clears it to
		// null.
		Assert.Same(GlobalManager.Instance.JapaneseFont, GlobalManager.Instance.MainFont.replacement);

		Press(PANEL + "LanguageButton");
		Assert.Equal("English", Localization.instance.currentLanguage);
		Assert.Equal(0, PlayerPrefs.GetInt("GameLanguage", -1));
		Assert.Equal("English", label.text);
		Assert.Null(GlobalManager.Instance.MainFont.replacement);
	}

	[Fact]
	public void ResetAsksFirstNoKeepsTheSaveAndYesClearsItAndReloadsTheTitle()
	{
		// Byte 8 of the save file goes from 1 to 0 only when the reset is confirmed with Yes.
		string saveFile = Path.Combine(m_DataPath, "ShinySavedGame.dat");
		BootToTitle();
		GlobalManager.Instance.GetSavedData().GetLevelData(0).Completed = true;
		GlobalManager.Instance.SaveGame();

		// Restore does not reset at once: it opens the question window with the AreYouSure key and
		// that key's localized text.
		Press("OptionsButton", PANEL + "RestoreButton");
		Run("wait 0.1");
		UIYesNoQuestionWindow question = (UIYesNoQuestionWindow)Object.FindObjectOfType(typeof(UIYesNoQuestionWindow));
		Assert.Equal("AreYouSure", question.TextKey);
		Assert.Equal(Localization.instance.Get("AreYouSure"), question.GetComponentInChildren<UILabel>().text);
		// No hides the question and leaves both the first-time state and the saved byte unchanged.
		Run(QUESTION + "NoButton OnClick", "wait 0.5");
		Assert.False(question.gameObject.activeInHierarchy);
		Assert.False(GlobalManager.Instance.IsFirstTime());
		Assert.Equal(1, File.ReadAllBytes(saveFile)[8]);

		Press(PANEL + "RestoreButton");
		// Yes clears the save and reloads the title by way of LevelLoader, which is the loaded
		// scene straight after the press.
		Run(QUESTION + "YesButton OnClick");
		Assert.Equal("LevelLoader", Application.loadedLevelName);
		Run("wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
		Assert.True(GlobalManager.Instance.IsFirstTime());
		Assert.Equal(0, File.ReadAllBytes(saveFile)[8]);
	}

	[Fact]
	public void LinkButtonsOpenTheirAddressesMoreGamesAsksChartBoostAndExitQuits()
	{
		BootToTitle();
		// Each link button logs its OpenURL call, and More Games logs the more-apps request. Exit
		// then quits and ends the analytics session.
		Press("FacebookButton", "TwitterStageButton", "TwitterSelraniaButton", "MoreGamesButton");
		Assert.True(Logged("Application.OpenURL: https://social.example/gamepage"));
		Assert.True(Logged("Application.OpenURL: https://microblog.example/studio"));
		Assert.True(Logged("Application.OpenURL: https://microblog.example/publisher"));
		Assert.True(Logged("ChartBoost: showMoreApps"));
		Press("ExitButton");
		Assert.True(m_Player.Quit);
		Assert.True(Logged("Flurry: onEndSession"));
	}

	[Fact]
	public void TappingTheModelPlaysAnotherClipThenQueuesTheIdle()
	{
		BootToTitle();
		Animation anim = GameObject.Find("Shiny").animation;
		Assert.True(anim.IsPlaying("Idle"));
		// Tapping the model stops Idle for another clip, and within 1.6 s the queued Idle is
		// playing again.
		Run("send Shiny OnClick");
		Assert.False(anim.IsPlaying("Idle"));
		Assert.True(anim.isPlaying);
		Run("wait 1.6");
		Assert.True(anim.IsPlaying("Idle"));
	}

	[Fact]
	public void SignInButtonsFollowThePlayGamesState()
	{
		BootToTitle();
		// The title starts signed in, so only the sign-out and controller buttons are active.
		Assert.True(PlayGameServices.isSignedIn());
		Assert.False(Active("GooglePlusButton"));
		Assert.True(Active("GooglePlusSignOutButton") && Active("GooglePlusControllerButton"));

		// Signing out swaps which buttons are active. Signing back in restores them, and the
		// controller button then shows the achievements.
		Run("send GooglePlusSignOutButton OnClick");
		Assert.True(Active("GooglePlusButton"));
		Assert.False(Active("GooglePlusSignOutButton") || Active("GooglePlusControllerButton"));

		Run("send GooglePlusButton OnClick", "send GooglePlusControllerButton OnClick");
		Assert.False(Active("GooglePlusButton"));
		Assert.True(Active("GooglePlusSignOutButton") && Active("GooglePlusControllerButton"));
		Assert.True(Logged("PlayGameServices: showAchievements"));
	}

	[Fact]
	public void RestoreAndBuyFullVersionReachGlobalManagerAndBuyNothing()
	{
		// Their buttons are hidden in this edition and on Google Play: a development run sends their handlers.
		m_Player = new Player(m_DataPath, true);
		BootToTitle();
		// Both handlers are sent straight to the SplashScreen object.
		Run("send SplashScreen OnRestorePurchasesButtonClick", "send SplashScreen OnBuyFullVersionButtonClick");
		// The full build has only the unlock-all product: the buy press throws before the store, as Unity logs it.
		Assert.True(Logged("IndexOutOfRangeException"));
		Assert.False(Logged("GoogleIAB: purchaseProduct"));
		// Nothing is bought, yet the full version reads as unlocked, the save stays first-time and
		// the scene does not change.
		Assert.True(GlobalManager.Instance.IsFullVersionUnlocked());
		Assert.True(GlobalManager.Instance.IsFirstTime());
		Assert.Equal("SplashScreen", Application.loadedLevelName);
	}

	[Fact]
	public void GamepadOpensTheSettingsMovesOneOptionPerPushPressesItClosesAndPlays()
	{
		BootToTitle();
		// Button3 on a gamepad opens the settings, and the cursor is then checked by its world
		// position.
		Run("gamepad pro", "button Button3");
		Assert.True(Settings.activeSelf);
		Transform cursor = Settings.transform.FindChild("Panel/GamepadCursor");

		// The MOGA's vertical axis is inverted by InputManager: a raw 1 is down. Held, the stick moves one step only.
		Run("axis LSVertical 1", "wait 0.5");
		// Vector3's == allows a small rounding difference. One held push moves the cursor one
		// option, and three release-and-push cycles move it three more.
		Assert.True(cursor.position == new Vector3(-1.8f, 0.2f, 0.0f));
		for (int i = 0; i < 3; i++) Run("axis LSVertical 0", "wait 0.1", "axis LSVertical 1", "wait 0.1");
		Run("axis LSVertical 0");
		Assert.True(cursor.position == new Vector3(-1.1f, -0.6f, 0.0f));

		// Button0 presses the option under the cursor, here music, which turns off. Button1 closes
		// the settings and Button7 starts play.
		Run("button Button0");
		Assert.False(GlobalManager.Instance.IsMusicEnabled());
		Run("button Button1");
		Assert.False(Settings.activeSelf);
		Run("button Button7", "wait 0.5");
		Assert.Equal("IntroVideo2DScene", Application.loadedLevelName);
	}
}
