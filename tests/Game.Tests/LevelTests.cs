/*
 * Plays whole levels through taps, waits and button messages. It checks lives, pups, coins, saved
 * stars, pausing, the camera and which level loads next. TapObject and PlayToTheEnd build on
 * TapWorld from GameTest, and several tests end by asserting that no error line was logged.
 */
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{


	/// <summary>
	/// Throws when no active object has that name, because Find then returns null.
	/// </summary>
	void TapObject(string _name) { TapWorld(GameObject.Find(_name).transform.position); }

	/// <summary>Lights on, both pups woken and led to the end plant port, which is tapped.</summary>
	void PlayToTheEnd()
	{
		// The first tap is on the player itself. Then every light ball is tapped just before its
		// pup, each given 2 s.
		TapWorld(Shiny.Position);
		m_Player.Wait(0.5f);
		foreach (string pup in new[] { "LightBall1", "Pup1", "LightBall2", "Pup2" })
		{
			TapObject(pup);
			m_Player.Wait(2.0f);
		}
		TapWorld(new Vector3(170, 0, 0));
		m_Player.Wait(6.0f);
		TapObject("EndPlantPort");
		m_Player.Wait(10.0f);
	}

	[Fact]
	public void LevelStartLaunchesThePlayerAndUnlocksControls()
	{
		// A development player is made before the boot, as StartLevel does when _development is
		// true.
		m_Player = new Player(m_DataPath, true);
		BootToTitle();
		GlobalManager.Instance.LoadLevel("World02-03");
		// One second in, controls are still locked and CourtainTop exists. Six seconds later the
		// player can move and has been launched past x 10.
		Run("wait 1");
		Assert.False(Shiny.CanMove());
		Assert.NotNull(GameObject.Find("CourtainTop"));
		Run("wait 6");
		Assert.True(Shiny.CanMove());
		Assert.True(Shiny.Position.x > 10.0f);
		// FindObjectsOfTypeIncludingAssets also returns inactive labels, so LevelName is found
		// even if its panel is hidden.
		UIFillLabelWithText levelName = System.Array.Find((UIFillLabelWithText[])Object.FindObjectsOfTypeIncludingAssets(typeof(UIFillLabelWithText)), l => l.ID == "LevelName");
		Assert.Equal("Croak Pond - 4", levelName.GetComponent<UILabel>().text);
		Assert.True(GlobalManager.Instance.GetComponent<AudioSource>().isPlaying);
		Assert.Equal("LevelMusic", GlobalManager.Instance.GetComponent<AudioSource>().clip.name);
		Assert.False(Logged("GUI is wrong") || Logged("ERROR") || Logged("Error:"));
	}

	[Fact]
	public void APlaythroughRescuesThePupsTakesTheCoinsAndSavesTheRecord()
	{
		StartLevel("JapaneseGarden-1");
		PlayToTheEnd();

		Assert.Equal(2, Shiny.Coins);
		Assert.Equal(2, World.Instance.GetRescuedPups());
		Assert.True(World.Instance.IsLevelComplete());
		Assert.Equal("2/2", GameObject.Find("Coins").GetComponent<UILabel>().text);
		Assert.Equal("0", GameObject.Find("LostPups").GetComponent<UILabel>().text);
		Assert.NotNull(GameObject.Find("StarTime"));
		// Index 0 is taken as JapaneseGarden-1's record, and all four of its flags must be set
		// after the full run.
		SavedData.LevelData data = GlobalManager.Instance.GetSavedData().GetLevelData(0);
		Assert.True(data.Completed && data.CoinsStar && data.PupsStar && data.TimeStar);

		Run("send NextButton OnClick", "wait 2");
		Assert.Equal("JapaneseGarden-2", Application.loadedLevelName);
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void StarsOfAnEarlierRecordStayWhenAWorseRunCompletes()
	{
		StartLevel("JapaneseGarden-1");
		// The record is fetched before the run and read again after, so completing must update
		// this same object. TimeStar is set by hand as an earlier best that must survive.
		SavedData.LevelData data = GlobalManager.Instance.GetSavedData().GetLevelData(0);
		data.TimeStar = true;
		TapWorld(new Vector3(170, 0, 0));
		Run("wait 4");
		// The pups are rescued by calling Rescued directly and no coins are picked up, so
		// CoinsStar must stay false.
		GameObject.Find("Pup1").GetComponent<Pup>().Rescued();
		GameObject.Find("Pup2").GetComponent<Pup>().Rescued();
		Run("wait 4");
		TapObject("EndPlantPort");
		Run("wait 5");

		Assert.True(World.Instance.IsLevelComplete());
		Assert.True(data.Completed);
		Assert.False(data.CoinsStar);
		Assert.True(data.TimeStar);

		Run("send HomeButton OnClick", "wait 2");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void NextLevelFollowsTheListAcrossWorldsAndEndsWithTheFinalVideo()
	{
		StartLevel("JapaneseGarden-FinalBoss");
		// After the first world's final boss comes World02-10, and after World03-11 comes the
		// final video scene.
		Assert.Equal("World02-10", GlobalManager.Instance.GetNextLevel());
		GlobalManager.Instance.LoadLevel("World03-11");
		Run("wait 1");
		Assert.Equal("World010203FinalVideo2DScene", GlobalManager.Instance.GetNextLevel());
	}

	[Fact]
	public void AHitCostsALifeAndTheLastOneRestartsTheLevel()
	{
		StartLevel("JapaneseGarden-1");
		PlayerControl first = Shiny;
		// The second argument decides the cost: true takes a life and false takes none. Lives run
		// 3, 2, 2, 1.
		Shiny.Hit(World.Instance.gameObject, true, false);
		Run("wait 2.5");
		Assert.Equal(2, Shiny.Lives);
		Assert.Equal("EmptyHeart", GameObject.Find("Live3").GetComponent<UISprite>().spriteName);
		Shiny.Hit(World.Instance.gameObject, false, false);
		Run("wait 2.5");
		Assert.Equal(2, Shiny.Lives);
		Shiny.Hit(World.Instance.gameObject, true, false);
		Run("wait 2.5");
		// The fourth hit comes at 1 life with no wait and starts the dying at once. After 6 s a
		// new PlayerControl stands with 3 lives.
		Shiny.Hit(World.Instance.gameObject, true, false);
		Assert.True(Shiny.IsDying());
		Run("wait 6");
		Assert.NotSame(first, Shiny);
		Assert.Equal(3, Shiny.Lives);
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void GodModeIgnoresHits()
	{
		// The true flag builds a development player, in which the same hit leaves all 3 lives.
		StartLevel("JapaneseGarden-1", true);
		Shiny.Hit(World.Instance.gameObject, true, false);
		Assert.Equal(3, Shiny.Lives);
	}

	[Fact]
	public void APupLedIntoTheSlugsViewIsLostBelowTheObjectiveAndTheLevelFailsAndRestarts()
	{
		StartLevel("JapaneseGarden-8");
		TapWorld(Shiny.Position);
		m_Player.Wait(0.5f);
		TapObject("Pup1");
		m_Player.Wait(2.0f);
		TapWorld(new Vector3(100, 0, -17));
		// 4 s after the walk to (100, 0, -17) one pup is lost. 8 s later the same level has loaded
		// again and the lost count is back to 0.
		Run("wait 4");
		Assert.Equal(1, World.Instance.GetLostPups());
		Run("wait 8");
		Assert.Equal("JapaneseGarden-8", Application.loadedLevelName);
		Assert.Equal(0, World.Instance.GetLostPups());
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void APupWithoutASoundSourceIsStillLostWhenHit()
	{
		StartLevel("JapaneseGarden-8");
		// The clone gets 0.1 s to start before it is hit, and must still be lost without its
		// SoundSource.
		GameObject pup = (GameObject)Object.Instantiate(GameObject.Find("Pup1"));
		Object.DestroyImmediate(pup.GetComponent<SoundSource>());
		Run("wait 0.1");
		pup.GetComponent<Pup>().Hit();
		Assert.False(pup.activeSelf);
		Assert.Equal(1, World.Instance.GetLostPups());
	}

	[Fact]
	public void PauseStopsTimeShowsTheCountsAndItsButtonsWork()
	{
		StartLevel("JapaneseGarden-1");
		// Escape pauses the game: timeScale is 0, and a tap followed by a second of waiting leaves
		// the player where it was.
		Run("key Escape");
		Assert.True(World.Instance.IsPaused());
		Assert.Equal(0.0f, Time.timeScale);
		Assert.Equal("2", GameObject.Find("PauseMenuUIRoot(2D)(Clone)/Camera/Anchor-TotalPups/Panel/Label-Number").GetComponent<UILabel>().text);
		Vector3 before = Shiny.Position;
		TapWorld(new Vector3(60, 0, 0));
		Run("wait 1");
		Assert.Equal(before, Shiny.Position);

		Run("send ResumeButton OnClick");
		Assert.False(World.Instance.IsPaused());
		Assert.Equal(1.0f, Time.timeScale);
		// Restart reloads the same level. After 6 s, pausing and pressing Home leads to MainMenu
		// with timeScale back at 1.
		Run("send PauseButton OnClick", "send RestartButton OnClick", "wait 1");
		Assert.Equal("JapaneseGarden-1", Application.loadedLevelName);
		Run("wait 6", "send PauseButton OnClick", "send HomeButton OnClick", "wait 1");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1.0f, Time.timeScale);
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void TheCameraFollowsThePlayerInsideItsZone()
	{
		StartLevel("JapaneseGarden-1");
		TapWorld(new Vector3(120, 0, 0));
		Run("wait 8");
		// After the walk to x 120 the camera is within 10 units of the player along x. At x 245
		// the player passes x 235 while the camera stays between 180 and 200.
		Assert.InRange(Camera.main.transform.position.x - Shiny.Position.x, -10.0f, 10.0f);
		TapWorld(new Vector3(245, 0, -20));
		Run("wait 8");
		Assert.True(Shiny.Position.x > 235.0f);
		Assert.InRange(Camera.main.transform.position.x, 180.0f, 200.0f);
	}
}
