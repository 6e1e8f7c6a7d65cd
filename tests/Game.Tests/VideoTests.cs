/*
 * Checks the 2D video scenes by their caption, picture, sound and buttons, found by path under
 * Video2DUIRoot(2D), and how each video leads to the next scene. NextButtonShown relies on
 * GameObject.Find returning only active objects.
 */
using UnityEngine;
using Xunit;

/// <summary>The 2D videos: pictures with text and sound, shown in turn by Video2DManager, then the next scene.</summary>
public class VideoTests : GameTest
{
	static string Text { get { return GameObject.Find("Video2DUIRoot(2D)/Camera/Anchor-Text/Panel/Label").GetComponent<UILabel>().text; } }
	static bool NextButtonShown { get { return GameObject.Find("Video2DUIRoot(2D)/Camera/Anchor-NextButton") != null; } }

	[Fact]
	public void IntroShowsItsPicturesInTurnThenTheNextButtonLeadsToTheMainMenu()
	{
		// Language 2 gives the first caption as written below. Later captions are compared with
		// their localized keys.
		PlayerPrefs.SetInt("GameLanguage", 2);
		BootToTitle();
		Run("send PlayButton OnClick", "wait 0.5");
		Assert.Equal("IntroVideo2DScene", Application.loadedLevelName);
		Assert.Equal("La nuit tombe sur le jardin et les petites lumières s'éteignent.", Text);
		Assert.Equal("IntroPicture0", GameObject.Find("Video2DUIRoot(2D)/Camera/Anchor-Image/Panel/Texture").GetComponent<UITexture>().material.name);
		Assert.Equal("IntroSound0", GameObject.Find("Video2DManager").audio.lastOneShot.name);
		Assert.False(GlobalManager.Instance.GetComponent<AudioSource>().isPlaying);
		Assert.False(NextButtonShown);

		// Captions change every 4 s and the next button appears with the third. The video then
		// stays on its scene until the button is pressed.
		Run("wait 4");
		Assert.Equal(Localization.instance.Get("Intro1"), Text);
		Run("wait 4");
		Assert.Equal(Localization.instance.Get("Intro2"), Text);
		Assert.True(NextButtonShown);
		Run("wait 5");
		Assert.Equal("IntroVideo2DScene", Application.loadedLevelName);

		Run("send Video2DUIRoot(2D)/Camera/Anchor-NextButton/Button OnClick", "wait 0.5");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	[Fact]
	public void SkipButtonEscapeAndGamepadEndAVideoAtOnce()
	{
		m_Player = new Player(m_DataPath, true);
		BootToTitle();
		// In this run a scene can be loaded by name, and Button7 on a gamepad skips straight to
		// the credits.
		Run("load World010203FinalVideo2DScene", "gamepad pro", "button Button7", "wait 0.5");
		Assert.Equal("CreditsVideo2DScene", Application.loadedLevelName);
		Assert.Equal(Localization.instance.Get("CreditsThanks"), Text);
		Run("key Escape", "wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);

		// The credits' second picture is plain text (DoNotTranslate); its time ends the video too.
		Run("send OptionsButton OnClick", "send SettingsWindow/Panel/CreditsButton OnClick", "wait 0.5", "button Button0");
		// Button0 moves the credits to their second picture, and that picture's 4.5 s ends the
		// video.
		Assert.Equal("Design - Art - Code - Music", Text);
		Run("wait 4.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);

		// The skip button ends the intro and goes to the main menu.
		Run("send PlayButton OnClick", "wait 0.5", "send Video2DUIRoot(2D)/Camera/Anchor-SkipButton/Button OnClick", "wait 0.5");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}
}
