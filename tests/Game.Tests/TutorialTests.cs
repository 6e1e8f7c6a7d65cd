/*
 * Plays tutorials, info panels and cinematics in level World03-01, moving the player with taps.
 * The tutorial window is found among all UIRoot objects by its clone name;
 * FindObjectsOfTypeIncludingAssets also returns inactive ones, so Window still works when the
 * tests check that it is hidden. Tutorials are checked through the manager's current type, where
 * UNKNOWN means none is shown, and through Shiny's CanMove, CanLand and CanStun locks.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>Tutorials, info panels and cinematics in the stand-in level World03-01 (the player lands at x=20).</summary>
public class TutorialTests : GameTest
{
	TutorialsManager Tutorials { get { return World.Instance.GetTutorialManager(); } }
	Transform Window { get { return ((UIRoot)System.Array.Find(Object.FindObjectsOfTypeIncludingAssets(typeof(UIRoot)), r => r.name == "TutorialWindowUIRoot(2D)(Clone)")).transform; } }

	void StartLevel() { StartLevel("World03-01"); }

	/// <summary>
	/// Paths start below the window's Camera child. FindChild gives null for a missing path, and
	/// Text then throws.
	/// </summary>
	Transform Part(string _path) { return Window.FindChild("Camera/" + _path); }
	string Text { get { return Part("Anchor-Tutorial/Panel/Label").GetComponent<UILabel>().text; } }
	static string Localized(string _key) { return Localization.instance.Get(_key); }
	static TutorialSettings Settings(string _trigger) { return GameObject.Find(_trigger).GetComponent<TutorialSettings>(); }

	[Fact]
	public void ATutorialTriggerOpensItsWindowLocksWhatItsTypeAsksAndCompletesOnItsGoal()
	{
		StartLevel();
		// The movement trigger's first show and complete objects both start inactive. Reaching x =
		// 60 opens the tutorial.
		TutorialSettings settings = Settings("TutorialMovement");
		GameObject hint = settings.m_EnableOnShow[0], done = settings.m_EnableOnComplete[0];
		Assert.False(hint.activeSelf || done.activeSelf);
		TapWorld(new Vector3(60, 0, 0));
		Run("wait 1.5");

		Assert.Equal(ETutorialType.TUTORIAL_MOVEMENT, Tutorials.GetTutorialType());
		Assert.True(Window.gameObject.activeSelf);
		Assert.Equal(Localized("TutorialMovement"), Text);
		// The label is localized, so it differs from the raw key.
		Assert.NotEqual("TutorialMovement", Text);
		Assert.Equal("TutorialMovement", Part("Anchor-TutorialImage/Panel/Texture").GetComponent<UITexture>().material.name);
		Assert.Equal(EGamepadButton.BUTTON_A, Part("Anchor-TutorialGamepadButton/Panel/GamepadButton").GetComponent<SetGamepadTexture>().GamepadButton);
		Assert.False(Part("Anchor-Tutorial/Panel/AnimatedButton/Sprite_Button").gameObject.activeSelf);
		// The movement tutorial shows no close button. It keeps moving free but locks landing and
		// stunning until its goal, a move 10 units right, is met.
		Assert.True(Shiny.CanMove() && !Shiny.CanLand() && !Shiny.CanStun());
		Assert.True(hint.activeSelf);

		TapWorld(Shiny.Position + new Vector3(10, 0, 0));
		Run("wait 0.5");
		Assert.Equal(ETutorialType.UNKNOWN, Tutorials.GetTutorialType());
		Assert.False(Window.gameObject.activeSelf);
		Assert.True(Shiny.CanLand() && Shiny.CanStun());
		// Completing clears the type, hides the window, and swaps the show object off and the
		// complete object on.
		Assert.True(done.activeSelf && !hint.activeSelf);
	}

	[Fact]
	public void ATutorialClosesOnItsWindowButtonOrTheGamepadsButton0()
	{
		StartLevel();
		// Flying to z = 30 opens the star tutorial, which stops the player until Sprite_Button is
		// clicked.
		TapWorld(new Vector3(20, 0, 30));
		Run("wait 1.5");
		Assert.Equal(ETutorialType.TUTORIAL_STAR, Tutorials.GetTutorialType());
		Assert.Equal(Localized("TutorialStar"), Text);
		Assert.False(Shiny.CanMove());
		Run("send Sprite_Button OnClick");
		Assert.Equal(ETutorialType.UNKNOWN, Tutorials.GetTutorialType());
		Assert.True(Shiny.CanMove());

		// Holding the stick at 1 for 2.5 s reaches the slugs tutorial. It shows no picture, only
		// the gamepad button icon, and Button0 closes it.
		Run("gamepad pocket", "axis LSVertical 1", "wait 2.5", "axis LSVertical 0");
		Assert.Equal(ETutorialType.TUTORIAL_SLUGS, Tutorials.GetTutorialType());
		Assert.False(Part("Anchor-TutorialImage/Panel/Texture").gameObject.activeSelf);
		UITexture icon = Part("Anchor-TutorialGamepadButton/Panel/GamepadButton").GetComponent<UITexture>();
		Assert.True(icon.enabled);
		Assert.Equal("MogaButtonB", icon.mainTexture.name);
		Run("button Button0");
		Assert.Equal(ETutorialType.UNKNOWN, Tutorials.GetTutorialType());
		Assert.False(Window.gameObject.activeSelf);
	}

	[Fact]
	public void ATutorialCompletedAfterItsTimeDoesNotShowAgain()
	{
		StartLevel();
		// Left alone for 2 s more, the slugs tutorial closes by itself and frees the player.
		// Flying away and back to z = -30 does not open it again.
		TapWorld(new Vector3(20, 0, -30));
		Run("wait 2.5");
		Assert.Equal(ETutorialType.TUTORIAL_SLUGS, Tutorials.GetTutorialType());
		Run("wait 2");
		Assert.Equal(ETutorialType.UNKNOWN, Tutorials.GetTutorialType());
		Assert.True(Shiny.CanMove());

		TapWorld(new Vector3(20, 0, 0));
		Run("wait 1.5");
		TapWorld(new Vector3(20, 0, -30));
		Run("wait 1.5");
		Assert.InRange(Shiny.Position.z, -35.0f, -25.0f);
		Assert.Equal(ETutorialType.UNKNOWN, Tutorials.GetTutorialType());
		Assert.False(Window.gameObject.activeSelf);
	}

	[Fact]
	public void ARefusedTutorialResetsItsTriggerSoItStartsOnceItIsAllowed()
	{
		StartLevel();
		TapWorld(new Vector3(60, 0, 0));
		Run("wait 1.5");
		// With the movement tutorial done, the flight to x = 183 reaches the plant-port trigger
		// while its tutorial is refused. The player ends near there and no window opens.
		TapWorld(new Vector3(183, 0, 0));
		Run("wait 6");
		Assert.InRange(Shiny.Position.x, 180.0f, 190.0f);
		Assert.Equal(ETutorialType.UNKNOWN, Tutorials.GetTutorialType());
		Assert.False(Window.gameObject.activeSelf);

		// Rescuing the pup lets the reset trigger start the tutorial within a 0.1 s wait.
		GameObject.Find("Pup1").GetComponent<Pup>().Rescued();
		Run("wait 0.1");
		Assert.Equal(ETutorialType.TUTORIAL_PLANTPORT, Tutorials.GetTutorialType());
		Assert.Equal(Localized("TutorialPlantPort"), Text);
	}

	[Fact]
	public void EachTutorialTypeGetsItsOwnKeyWithATextInEveryLanguage()
	{
		StartLevel();
		TutorialSettings settings = Settings("TutorialMovement");
		// GetTutorialKey is non-public, so it is reached by reflection and called with no
		// arguments.
		MethodInfo getKey = typeof(TutorialSettings).GetMethod("GetTutorialKey", BindingFlags.Instance | BindingFlags.NonPublic);
		foreach (TextAsset language in Localization.instance.languages)
		{
			Localization.instance.currentLanguage = language.name;
			// Every type from UNKNOWN up to, but not including, COUNT is tried in every language.
			for (ETutorialType type = ETutorialType.UNKNOWN; type < ETutorialType.COUNT; type++)
			{
				settings.m_Tutorial = type;
				string key = (string)getKey.Invoke(settings, null);
				if (type != ETutorialType.UNKNOWN)
					Assert.Equal(type.ToString().Replace("TUTORIAL_", "Tutorial").Replace("_", ""), key, true);
				// Each key must give back a text other than itself.
				Assert.NotEqual(key, Localized(key));
			}
		}
	}

	[Fact]
	public void AnInfoPanelTapShowsItsMessageForItsTimeButNotDuringATutorial()
	{
		StartLevel();
		Vector3 panel = GameObject.Find("InfoPanel").transform.position;
		// A tap on the info panel shows its message without the close button and puts particles 5
		// units above the panel. The player does not move from x = 20.
		TapWorld(panel);
		Assert.True(Window.gameObject.activeSelf);
		Assert.Equal(Localized("TutorialHide"), Text);
		Assert.False(Part("Anchor-Tutorial/Panel/AnimatedButton/Sprite_Button").gameObject.activeSelf);
		Assert.Equal(panel + new Vector3(0, 5, 0), GameObject.Find("PanelInfoParticles(Clone)").transform.position);
		Assert.Equal(20.0f, Shiny.Position.x, 1);
		// The message is still shown after 4.5 s and is gone a second later.
		Run("wait 4.5");
		Assert.True(Window.gameObject.activeSelf);
		Run("wait 1");
		Assert.False(Window.gameObject.activeSelf);

		// While the star tutorial is open, a tap on the panel leaves the tutorial's text in place.
		TapWorld(new Vector3(20, 0, 30));
		Run("wait 1.5");
		TapWorld(panel);
		Assert.Equal(Localized("TutorialStar"), Text);
	}

	[Fact]
	public void TheLaunchersTriggerPlaysTheSequencesWhoseEventsDriveTheCinematic()
	{
		StartLevel();
		Animation first = GameObject.Find("CinematicSequence0").animation, pup = GameObject.Find("CinematicPup").animation;
		// At x = 60, z = -30 the launcher's trigger plays sequence0 held at speed 0, with the pup
		// waving and the sparkles shown.
		TapWorld(new Vector3(60, 0, -30));
		Run("wait 3");
		Assert.True(first.IsPlaying("sequence0"));
		Assert.True(pup.IsPlaying("wave"));
		Assert.True(GameObject.Find("Sparkles").activeSelf);
		Assert.Equal(0.0f, first["sequence0"].speed);

		Vector3 before = Shiny.Position;
		// During the cinematic a tap does not move the player, and sequence0 resumes at speed 1.
		TapWorld(before + new Vector3(20, 0, 0));
		Run("wait 1");
		Assert.Equal(before, Shiny.Position);
		Assert.Equal(1.0f, first["sequence0"].speed);
		// When sequence0 ends, sequence1 plays and the pup switches from wave to happy.
		Run("wait 3.5");
		Assert.False(first.isPlaying);
		Assert.True(GameObject.Find("CinematicSequence1").animation.IsPlaying("sequence1"));
		Assert.True(pup.IsPlaying("happy") && !pup.IsPlaying("wave"));
	}

	[Fact]
	public void ASequenceWithTwoChildrenOfOneNameStillDrivesItsCharacter()
	{
		StartLevel();
		// A copy of sequence 0 gets a second child named Sparkles, and its handler must still play
		// happy on the pup.
		GameObject sequence = (GameObject)Object.Instantiate(GameObject.Find("CinematicSequence0"));
		new GameObject("Sparkles").transform.parent = sequence.transform;
		Run("wait 0.1");
		sequence.GetComponent<CinematicEventHandler>().PlayCharacterAnimReplace("0|happy");
		Assert.True(GameObject.Find("CinematicPup").animation.IsPlaying("happy"));
	}

	[Fact]
	public void TheLastSequenceEndsTheCinematicAndInputGoesBackToThePlayer()
	{
		StartLevel();
		// After sequence 1 and then 2, neither earlier sequence is playing, and a tap moves the
		// player again.
		CinematicManager.Instance.PlaySequence(1);
		Run("wait 2.5");
		CinematicManager.Instance.PlaySequence(2);
		Assert.False(GameObject.Find("CinematicSequence0").animation.isPlaying || GameObject.Find("CinematicSequence1").animation.isPlaying);
		TapWorld(Shiny.Position + new Vector3(20, 0, 0));
		Run("wait 1");
		Assert.True(Shiny.Position.x > 30.0f);
	}
}
