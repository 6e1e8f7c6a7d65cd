/*
 * Drives the main menu scene through the game player and checks what it shows. Each test boots to
 * the title, then uses Complete to edit level records in the save. It then calls OpenMenu, which
 * writes the save and loads the menu scene, so every menu check runs after that order of steps.
 * Level IDs start at 0 and run eleven to a world, so ID 10 is world 1's eleventh button and ID 11
 * is world 2's first.
 */
using UnityEngine;
using Xunit;

public class MainMenuTests : GameTest
{
	const string QUESTION = "QuestionWindowUIRoot(2D)(Clone)";

	/// <summary>
	/// Both properties search the scene on every read, so after OpenMenu reloads the menu they
	/// reach the new scene's objects, not those of an earlier load.
	/// </summary>
	MainMenu Menu { get { return GameObject.Find("MainMenu").GetComponent<MainMenu>(); } }
	UIPanel Panel { get { return GameObject.Find("Levels/Panel").GetComponent<UIPanel>(); } }

	/// <summary>
	/// Builds a level button's path from a world and a level, both counted from 1, with the level
	/// padded to two digits: Button(2, 11) gives Levels/Panel/World02/World02Level11/Button.
	/// </summary>
	static string Button(int _world, int _level) { return "Levels/Panel/World0" + _world + "/World0" + _world + "Level" + _level.ToString("00") + "/Button"; }
	static T Get<T>(string _path) where T : Component { return GameObject.Find(_path).GetComponent<T>(); }

	/// <summary>Marks the level completed with the stars given in the save (the game's own API), as playing it would.</summary>
	static void Complete(int _level, bool _coins = false, bool _pups = false, bool _time = false)
	{
		// Each call sets all three star flags, so a later call for the same level replaces an
		// earlier call's stars; the menu shows the change only after OpenMenu runs.
		SavedData.LevelData data = GlobalManager.Instance.GetSavedData().GetLevelData(_level);
		data.Completed = true;
		data.CoinsStar = _coins;
		data.PupsStar = _pups;
		data.TimeStar = _time;
	}

	void OpenMenu()
	{
		// The save is written before the menu loads; the half-second wait lets the load finish,
		// and the assert stops the test if another scene is still shown.
		GlobalManager.Instance.SaveGame();
		GlobalManager.Instance.LoadLevel("MainMenu");
		Run("wait 0.5");
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	void AssertOpen(string _button, string _sprite, params string[] _stars)
	{
		Assert.Equal("LoadLevel", Get<UIButtonMessage>(_button).functionName);
		Assert.Equal(_sprite, Get<UISprite>(_button + "/Sprite Background").spriteName);
		// Stars are read from Star 1 to Star 3, so _stars needs at least three entries, given as
		// coins, pups, then time.
		for (int i = 0; i < 3; i++) Assert.Equal(_stars[i], Get<UISprite>(_button + "/Sprite Star " + (i + 1)).spriteName);
	}

	void AssertLocked(string _button, string _sprite)
	{
		Assert.Equal("UnlockAllLevels", Get<UIButtonMessage>(_button).functionName);
		Assert.Equal(_sprite, Get<UISprite>(_button + "/Sprite Background").spriteName);
		Assert.False(Get<UISprite>(_button + "/Sprite Star 1").enabled);
		Assert.False(Get<UILabel>(_button + "/Label").enabled);
	}

	[Fact]
	public void SelectingAWorldOpensItsGridAtTheFirstUncompletedLevelAndShowsItsFx()
	{
		BootToTitle();
		// World 1 stars: level 0 gives two, level 1 two and level 2 one, so 5 of 11 × 3 = 33;
		// world 2 gets one from level 11's time star.
		Complete(0, true, true);
		Complete(1, false, true, true);
		Complete(2, true);
		Complete(10);
		Complete(11, false, false, true);
		OpenMenu();
		Assert.Equal("5/33", Get<UILabel>("World01Button/Stars").text);
		Assert.Equal("1/33", Get<UILabel>("World02Button/Stars").text);
		Assert.Equal("0/33", Get<UILabel>("World03Button/Stars").text);
		// World 2 shows its On sprite because level 10, world 1's last, is completed; world 3
		// stays Off because world 2's last is not.
		Assert.Equal("World2On", Get<UISprite>("World02Button/Sprite").spriteName);
		Assert.Equal("World3Off", Get<UISprite>("World03Button/Sprite").spriteName);
		Assert.False(Menu.m_UIWorld01FX.activeSelf);

		Run("send World01Button OnClick");
		Assert.Equal(0, Menu.GetSelectedWorld());
		Assert.True(Menu.m_UIWorld01FX.activeSelf);
		// Three levels completed: the grid scrolls three buttons on, to level 4, and the clip follows.
		Assert.Equal(3 * 0.425f, Panel.transform.localPosition.x, 3);
		Assert.Equal(-3 * 0.425f, Panel.clipRange.x, 3);

		// The gamepad: the stick moves across the worlds, Button0 chooses; the old grid leaves the screen.
		Run("gamepad pocket", "axis LSHorizontal 1", "wait 0.2", "axis LSHorizontal 0", "wait 0.2", "button Button0");
		Assert.Equal(1, Menu.GetSelectedWorld());
		Assert.True(Menu.m_UIWorld02FX.activeSelf);
		Assert.False(Menu.m_UIWorld01FX.activeSelf);
		// The grid left behind moves up to y 2000, out of view, while the chosen world's grid
		// takes the levels anchor's height.
		Assert.Equal(2000, Menu.m_UIGridWorld01.transform.position.y);
		Assert.Equal(Menu.m_UIAnchorLevels.transform.position.y, Menu.m_UIGridWorld02.transform.position.y);
	}

	[Fact]
	public void LevelButtonsShowTheSavedLocksAndStars()
	{
		BootToTitle();
		for (int i = 0; i < 9; i++) Complete(i);
		// Level 0 is completed again, now with coin and pup stars, replacing the empty stars the
		// loop gave it.
		Complete(0, true, true);
		Complete(9, false, true, true);
		OpenMenu();
		AssertOpen(Button(1, 1), "LevelButton", "StarOn", "StarPups", "StarOff");
		Assert.True(Get<UILabel>(Button(1, 1) + "/Label").enabled);
		AssertOpen(Button(1, 10), "LevelButton", "StarOff", "StarPups", "StarTime");
		// The boss level, after a completed one: its own sprite and no number.
		AssertOpen(Button(1, 11), "LevelButtonBoss", "StarOff", "StarOff", "StarOff");
		Assert.Equal("LevelButtonBossOn", Get<UIImageButton>(Button(1, 11)).pressedSprite);
		Assert.False(Get<UILabel>(Button(1, 11) + "/Label").enabled);
		// World 2's first button, level ID 11, stays locked because level 10 is open but not
		// completed.
		AssertLocked(Button(2, 1), "LevelButtonLocked");
		AssertLocked(Button(2, 11), "LevelButtonBossLocked");
	}

	[Fact]
	public void OnlyTheFirstLevelACompletedOneAndTheOneAfterItAreOpen()
	{
		BootToTitle();
		// With only levels 4 and 10 completed, button 5 is open as completed, button 6 as the one
		// after it and button 1 as the first level, while buttons 2, 4 and 7 stay locked.
		Complete(4);
		Complete(10);
		OpenMenu();
		AssertOpen(Button(1, 1), "LevelButton", "StarOff", "StarOff", "StarOff");
		AssertLocked(Button(1, 2), "LevelButtonLocked");
		AssertLocked(Button(1, 4), "LevelButtonLocked");
		AssertOpen(Button(1, 5), "LevelButton", "StarOff", "StarOff", "StarOff");
		AssertOpen(Button(1, 6), "LevelButton", "StarOff", "StarOff", "StarOff");
		AssertLocked(Button(1, 7), "LevelButtonLocked");
		// The first level of world 2 follows the last of world 1; of world 3, the last of world 2.
		AssertOpen(Button(2, 1), "LevelButton", "StarOff", "StarOff", "StarOff");
		AssertLocked(Button(3, 1), "LevelButtonLocked");
	}

	[Fact]
	public void TappingAnOpenLevelLoadsItsSceneThroughTheLevelLoader()
	{
		BootToTitle();
		for (int i = 0; i < 18; i++) Complete(i);
		OpenMenu();
		Run("send World02Button OnClick");
		// Seven levels of world 2 completed: the grid stops where its last five buttons are in view.
		Assert.Equal(6 * 0.425f, Panel.transform.localPosition.x, 3);
		// From six steps, two Prev clicks and one Next leave the grid five buttons on: 5 × 0.425.
		Run("send Levels/PrevButton OnClick", "send Levels/PrevButton OnClick", "send Levels/NextButton OnClick");
		Assert.Equal(5 * 0.425f, Panel.transform.localPosition.x, 3);

		Run("send " + Button(2, 3) + " OnClick");
		Assert.Equal("LevelLoader", Application.loadedLevelName);
		Run("wait 0.5");
		// Level ID 11 x 1 + 3 - 1 = 13.
		Assert.Equal("World02-02", Application.loadedLevelName);
	}

	[Fact]
	public void TheGamepadMovesThroughTheGridAndLaunchesAnOpenLevelOrAsksForALockedOne()
	{
		BootToTitle();
		Complete(0);
		OpenMenu();
		Run("gamepad pocket", "button Button0");
		Assert.Equal(0, Menu.GetSelectedWorld());
		// Level 1 completed: the grid starts at level 2; one step on is level 3, locked.
		Run("axis LSHorizontal 1", "wait 0.2", "axis LSHorizontal 0", "button Button0");
		Assert.NotNull(GameObject.Find(QUESTION));
		Run("send " + QUESTION + "/Camera/Anchor/Panel/NoButton OnClick");

		// Stepping back to the second button, open because level 1 is completed, loads its scene
		// through LevelLoader.
		Run("axis LSHorizontal -1", "wait 0.2", "axis LSHorizontal 0", "button Button0");
		Assert.Equal("LevelLoader", Application.loadedLevelName);
		Run("wait 0.5");
		Assert.Equal("JapaneseGarden-2", Application.loadedLevelName);
	}

	[Fact]
	public void ALockedLevelAsksToUnlockAllLevelsAndTheStoreSellsNothing()
	{
		BootToTitle();
		OpenMenu();
		Run("send World01Button OnClick", "send " + Button(1, 2) + " OnClick");
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal("Unlock all levels?", Get<UILabel>(QUESTION + "/Camera/Anchor/Panel/Label").text);
		// Yes starts a purchase that fails: the window closes, the button stays locked and level
		// 1's saved record stays uncompleted.
		Run("send " + QUESTION + "/Camera/Anchor/Panel/YesButton OnClick", "wait 0.2");
		Assert.True(Logged("purchaseProduct shi_01_alllevelsunlock: not bought"));
		Assert.Null(GameObject.Find(QUESTION));
		AssertLocked(Button(1, 2), "LevelButtonLocked");
		Assert.False(GlobalManager.Instance.GetSavedData().GetLevelData(1).Completed);

		m_Log.Clear();
		Run("send " + Button(1, 3) + " OnClick", "send " + QUESTION + "/Camera/Anchor/Panel/NoButton OnClick");
		Assert.Null(GameObject.Find(QUESTION));
		Assert.False(Logged("purchaseProduct"));
	}

	[Fact]
	public void AWorldWithACoinStarOnEveryLevelUnlocksItsAchievementOnce()
	{
		BootToTitle();
		// Every level of world 1 gets a coin star and all but level 5 a pup star: 11 + 10 = 21 of
		// 33.
		for (int i = 0; i < 11; i++) Complete(i, true, i != 5);
		OpenMenu();
		Assert.Equal(new[] { "<ACHIEVEMENT_ID_COINS_WORLD01>" }, PlayGameServices.unlockedAchievements);
		Assert.True(Logged("PlayGameServices: unlockAchievement <ACHIEVEMENT_ID_COINS_WORLD01>"));
		Assert.Equal("21/33", Get<UILabel>("World01Button/Stars").text);

		m_Log.Clear();
		// Opening the menu again with the same save must not unlock the achievement a second time.
		OpenMenu();
		Assert.False(Logged("unlockAchievement"));
	}

	[Fact]
	public void SettingsOpenAndCloseAndBackEscapeAndButton1ReturnToTheTitle()
	{
		BootToTitle();
		OpenMenu();
		Run("send SettingsButton OnClick");
		Assert.True(Menu.m_UISettingsWindow.activeSelf);
		Run("send SettingsWindow/CloseButton OnClick");
		Assert.False(Menu.m_UISettingsWindow.activeSelf);

		Run("send BackButton OnClick", "wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
		OpenMenu();
		Run("key Escape", "wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
		OpenMenu();
		// With the gamepad, Button1 first leaves the level grid, then the menu.
		Run("gamepad pocket", "button Button0", "button Button1");
		Assert.Equal(-1, Menu.GetSelectedWorld());
		Run("button Button1", "wait 0.5");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
	}
}
