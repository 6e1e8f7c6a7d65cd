/*
 * Tests many game systems end to end. Each test drives the player through boot, level loads,
 * scripted input and single frame steps, then reads back the scene's state. Small helpers reach
 * objects by name whether active or not, step frames until a condition holds within a time limit,
 * and compare vectors within a tolerance. Several tests clear m_Log between steps, so a later
 * Logged check sees only what followed.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Sound, pooling, device and edition switches, debug tools, widgets and decor, each where the game holds it.</summary>
public class MiscTests : GameTest
{


	/// <summary>The scene's object of that name, active or not.</summary>
	static GameObject Find(string _name)
	{
		// FindObjectsOfTypeIncludingAssets also returns inactive objects, which GameObject.Find
		// skips; First throws when no transform has the name, so a missing object fails the test
		// at once.
		return Object.FindObjectsOfTypeIncludingAssets(typeof(Transform)).Cast<Transform>().First(t => t.name == _name).gameObject;
	}

	static T Get<T>(string _name) { return Find(_name).GetComponent<T>(); }

	/// <summary>Runs frames until the condition holds, at most the given seconds.</summary>
	void WaitUntil(System.Func<bool> _condition, float _seconds)
	{
		// Frames are counted at thirty a second, so a 2-second limit allows 60 frames; the loop
		// stops as soon as the condition holds, and the final assert fails if it never did.
		for (int i = 0; i < _seconds * 30 && !_condition(); i++) m_Player.Frames(1);
		Assert.True(_condition());
	}

	// ---- Sound ----------------------------------------------------------------------------------------------

	[Fact]
	public void MusicLoopsUntilItsSwitchAndTheLevelPlaysItsSoundsThroughSourcesThePoolAndTheManager()
	{
		m_Player = new Player(m_DataPath, true);
		BootToTitle();
		AudioSource music = GlobalManager.Instance.GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.loop);
		Assert.Equal(0.25f, music.volume);
		// Both switches go off: the music stops at once and stays off through a level load and
		// seven seconds of play.
		Run("send SplashScreen OnMusicButtonClick", "send SplashScreen OnSoundsButtonClick");
		Assert.False(music.isPlaying);
		GlobalManager.Instance.LoadLevel("World03-04");
		Run("wait 7");
		Assert.False(music.isPlaying);

		// The storm's thunder plays the next clip of its list on its channel.
		AudioSource storm = Get<AudioSource>("Storm");
		Run("key O");
		Assert.True(storm.isPlaying);
		Assert.Equal("Thunder2", storm.clip.name);

		// Taking a light ball plays its clip on a speaker from the pool, silent while the sound is off, which goes
		// back when it ends.
		TapWorld(GameObject.Find("LightBall1").transform.position);
		WaitUntil(() => Shiny.Coins == 1, 2);
		// One frame runs after the coin counts; then Single requires exactly one active
		// PoolableSound, the light ball's speaker.
		m_Player.Frames(1);
		PoolableSound speaker = Object.FindObjectsOfType(typeof(PoolableSound)).Cast<PoolableSound>().Single();
		Assert.True(speaker.IsPlaying());
		Assert.Equal("LightBall", speaker.audio.clip.name);
		// While it plays the speaker has priority 0 and volume 0; once its clip ends it is
		// inactive, its clip is cleared and its priority is back at 128, Unity's default.
		Assert.Equal(0, speaker.audio.priority);
		Assert.Equal(0.0f, speaker.audio.volume);
		Run("wait 1.1");
		Assert.False(speaker.gameObject.activeSelf);
		Assert.Null(speaker.audio.clip);
		Assert.Equal(128, speaker.audio.priority);

		// SoundManager's listener follows the camera on the ground; it plays a sound by its path.
		Vector3 listener = GameObject.Find("AudioListener").transform.position;
		Assert.Equal(new Vector3(Camera.main.transform.position.x, 0, Camera.main.transform.position.z), listener);
		Assert.True(SoundManager.Instance.PlaySound("Sounds/Bell", 0, 1.0f));
		AudioSource bell = SoundManager.Instance.GetComponent<AudioSource>();
		Assert.True(bell.isPlaying);
		Assert.Equal("Bell", bell.clip.name);
	}

	[Fact]
	public void ABusySourceDropsTheSoundAndAClipMissingFromItsListsIsReported()
	{
		StartLevel("World03-04", true);
		AudioSource channel = Get<AudioSource>("Storm");
		// The second press comes 0.4 s in while the source is busy; the same clip keeps playing
		// past 0.4 s instead of restarting.
		Run("key O", "wait 0.4", "key O");
		Assert.Equal("Thunder2", channel.clip.name);
		Assert.True(channel.time > 0.4f);
		// A second after the first press the source is free again, so the next press starts a clip
		// from near zero.
		Run("wait 0.6", "key O");
		Assert.True(channel.isPlaying && channel.time < 0.1f);

		// Rain is in none of the source's lists, so a Sound not found line is logged.
		Get<SoundSource>("Storm").PlaySound("Rain");
		Assert.True(Logged("Sound not found: Rain"));
	}

	[Fact]
	public void EveryAudioSourceOfAnObjectIsAChannelAndAManagerWithASourceOfItsOwnStillHasItsChannels()
	{
		BootToTitle();
		// Two sources under a one-channel SoundSource: with the first busy, the second plays.
		GameObject bells = new GameObject("Bells");
		bells.AddComponent<AudioSource>();
		bells.AddComponent<AudioSource>();
		SoundSource source = bells.AddComponent<SoundSource>();
		bells.AddComponent<SoundList>().m_SoundClips = new[] { (AudioClip)Resources.Load("Sounds/Bell", typeof(AudioClip)) };
		GameObject manager = new GameObject("SoundManager");
		manager.AddComponent<AudioSource>();
		manager.AddComponent<SoundManager>();
		m_Player.Frames(1);
		source.PlaySound("Bell");
		source.PlaySound("Bell");
		// IsPlaying by clip name is true while either source plays the clip.
		Assert.True(bells.GetComponents<AudioSource>().All(a => a.isPlaying) && source.IsPlaying("Bell"));

		Assert.True(SoundManager.Instance.PlaySound("Sounds/Bell", 0, 1.0f));
		// A manager with an AudioSource of its own still plays on a channel, and no exception is
		// logged.
		Assert.Contains(manager.GetComponents<AudioSource>(), a => a.isPlaying);
		Assert.False(Logged("Exception"));
	}

	// ---- Pool -----------------------------------------------------------------------------------------------

	[Fact]
	public void ThePoolHandsOutTakesBackResetsAndGrowsWhenEmpty()
	{
		StartLevel("World03-04", true);
		GameObject template = Find("Bubble");
		// Fill queues two bubbles, A and B. A is handed out, dies and goes back behind B, so the
		// next call returns B and the one after returns A again. A fourth call finds the queue
		// empty and logs it with the object's name.
		PoolManager.Instance.Fill(template, 2);
		IPoolable kind = template.GetComponent<PoolableObject>();
		PoolableObject first = (PoolableObject)PoolManager.Instance.InstantiateObject(kind, new Vector3(5, 0, 5), Quaternion.identity, true);
		Assert.True(first.gameObject.activeSelf);
		Assert.Equal(new Vector3(5, 0, 5), first.transform.position);

		// A bubble that dies goes back to the pool, inactive; handed out again it is reset.
		first.SendMessage("OnDie");
		Run("wait 0.2");
		Assert.False(first.gameObject.activeSelf);
		Assert.Null(first.transform.parent);
		PoolManager.Instance.InstantiateObject(kind, Vector3.zero, Quaternion.identity, true);
		Assert.Same(first, PoolManager.Instance.InstantiateObject(kind, Vector3.zero, Quaternion.identity, true));
		Assert.False(first.GetComponent<ComponentCore>().Dying);
		Assert.False(Logged("pool was empty"));
		PoolManager.Instance.InstantiateObject(kind, Vector3.zero, Quaternion.identity, true);
		Assert.True(Logged("pool was empty") && Logged("Object name is: Bubble"));
	}

	[Fact]
	public void APooledParticleGoesBackOnceAfterFadingAndAPooledSoundKeepsItsDelay()
	{
		StartLevel("World03-04", true);
		// A non-looping particle released while it plays fades out, then goes back to the pool once.
		Object exclamation = Resources.Load("ExclamationParticle");
		// The particle is released 0.6 s in while it plays; 0.2 s later it is still active and
		// fading, and by 1.2 s it is back in the pool.
		PoolableParticle particle = (PoolableParticle)PoolManager.Instance.InstantiateObject(exclamation, Vector3.zero, Quaternion.identity, true);
		Run("wait 0.6");
		particle.Release();
		Run("wait 0.2");
		Assert.True(particle.gameObject.activeSelf);
		Run("wait 1");
		Assert.False(particle.gameObject.activeSelf);
		Assert.Same(particle, PoolManager.Instance.InstantiateObject(exclamation, Vector3.zero, Quaternion.identity, true));
		// The first call takes it back out; the second gets another object, which shows it was
		// queued only once.
		Assert.NotSame(particle, PoolManager.Instance.InstantiateObject(exclamation, Vector3.zero, Quaternion.identity, true));

		// A speaker with a delay waits it out each time it is handed out.
		GameObject template = new GameObject("DelayedSpeaker");
		// The template is built by hand: its AudioSource does not play on awake, its GUID names it
		// for the pool, and it is made inactive.
		template.AddComponent<AudioSource>().playOnAwake = false;
		PoolableSound delayed = template.AddComponent<PoolableSound>();
		delayed.m_GUID = "DelayedSpeaker";
		delayed.m_SoundDelay = 0.5f;
		template.active = false;
		// In each pass the speaker is silent at 0.3 s, plays by 0.7 s, past its 0.5 s delay, and
		// is inactive again 1.9 s in; the second pass shows the delay applies each time.
		for (int i = 0; i < 2; i++)
		{
			PoolableSound sound = (PoolableSound)PoolManager.Instance.InstantiateObject((IPoolable)delayed, Vector3.zero, Quaternion.identity, true);
			sound.SetAudio((AudioClip)Resources.Load("Sounds/Bell", typeof(AudioClip)));
			Run("wait 0.3");
			Assert.False(sound.IsPlaying());
			Run("wait 0.4");
			Assert.True(sound.IsPlaying());
			Run("wait 1.2");
			Assert.False(sound.gameObject.activeSelf);
		}
	}

	[Fact]
	public void APoolQueueStopsBelowFiftyWithItsOverflowError()
	{
		StartLevel("World03-04", true);
		Object speaker = Resources.Load("Speaker");
		// Counts every Speaker(Clone) PoolableSound, active or not, so queued and handed-out
		// speakers both count.
		System.Func<int> queued = () => Object.FindObjectsOfTypeIncludingAssets(typeof(PoolableSound)).Count(s => s.name == "Speaker(Clone)");
		Assert.Equal(40, queued());
		// The level starts with 40 queued; asking Fill for 50 logs the overflow error and adds
		// none, leaving 40.
		PoolManager.Instance.Fill(speaker, 50);
		Assert.True(Logged("CRITICAL ERROR! Pool overflow!Speaker"));
		Assert.Equal(40, queued());
		m_Log.Clear();
		// Growing one at a time reaches 49 with no error; the tenth Grow logs an overflow and adds
		// nothing, so the count stays at 49.
		for (int i = 0; i < 9; i++) PoolManager.Instance.Grow(speaker);
		Assert.False(Logged("Pool overflow"));
		PoolManager.Instance.Grow(speaker);
		Assert.True(Logged("Pool overflow"));
		Assert.Equal(49, queued());
	}

	// ---- Device and edition ---------------------------------------------------------------------------------

	[Fact]
	public void ASlowDeviceDropsFogAndHDMaterialsAndTheSwitchesHideTheirObjects()
	{
		// Fog is turned on before boot so the test can see boot turn it off.
		RenderSettings.fog = true;
		BootToTitle();
		// The stand-in device's graphics name is none of the fast ones: quality level 7 (IPAD_1STGEN_QUALITY_ID).
		Assert.True(GlobalManager.Instance.IsSlowDevice());
		Assert.Equal(7, QualitySettings.currentLevel);
		Assert.False(RenderSettings.fog);
		// The full edition hides the buy button; Google Play, restoring purchases.
		Assert.False(Find("BuyFullVersionButton").activeSelf);
		Assert.False(Find("RestorePurchasesButton").activeSelf);

		GlobalManager.Instance.LoadLevel("World03-05");
		Run("wait 1");
		// On the slow device the rock has a single material named Rock, the god rays are hidden
		// and the flat sky and soft shadows are shown.
		Assert.Equal("Rock", Get<Renderer>("Rock").sharedMaterials.Single().name);
		Assert.False(Find("GodRays").activeSelf);
		Assert.True(Find("FlatSky").activeSelf && Find("SoftShadows").activeSelf);
		// The edition switches hide the demo sign and show the full game's sign.
		Assert.False(Find("DemoSign").activeSelf);
		Assert.True(Find("FullGameSign").activeSelf);
	}

	[Fact]
	public void FastDevicesPickTheirQualityLevelAndKeepFogAndHDMaterials()
	{
		RenderSettings.fog = true;
		try
		{
			// Set before boot, this name gives quality level 8; a different name set before a
			// level load gives 6, so the level is picked again on each load.
			SystemInfo.graphicsDeviceName = "NVIDIA Tegra 3";
			BootToTitle();
			Assert.Equal(8, QualitySettings.currentLevel);
			SystemInfo.graphicsDeviceName = "Mali-T628";
			GlobalManager.Instance.LoadLevel("World03-05");
			Run("wait 1");
			Assert.Equal(6, QualitySettings.currentLevel);
		}
		finally
		{
			// finally restores the device name for the tests that follow, even when an assert
			// above fails.
			SystemInfo.graphicsDeviceName = "Stand-in GPU";
		}
		// Though the name is restored, these checks still see the fast setup from the loads above:
		// not slow, fog kept, the HD rock material, god rays on and no flat sky.
		Assert.False(GlobalManager.Instance.IsSlowDevice());
		Assert.True(RenderSettings.fog);
		Assert.Equal("Rock_HD", Get<Renderer>("Rock").sharedMaterials.Single().name);
		Assert.True(Find("GodRays").activeSelf);
		Assert.False(Find("FlatSky").activeSelf);
	}

	[Fact]
	public void TheFullEditionKeepsFreeEditionObjectsAndAndroidAloneHidesNothing()
	{
		BootToTitle();
		GameObject free = new GameObject("FreeOnly"), android = new GameObject("AndroidStore");
		// An object for the free edition only and one for Android only both stay active 0.1 s
		// later.
		free.AddComponent<DeactivateOnVersion>().m_FreeVersion = true;
		android.AddComponent<DeactivateOnPlatform>().m_Android = true;
		Run("wait 0.1");
		Assert.True(free.activeSelf && android.activeSelf);
	}

	// ---- Debug tools ----------------------------------------------------------------------------------------

	[Fact]
	public void MenuDebugPicksALevelThreeAPageShowsTheFrameRateAndTakesAScreenshot()
	{
		m_Player = new Player(m_DataPath, true);
		BootToTitle();
		Run("load MenuDebug", "wait 0.6");
		// The debug menu lists three levels a page, with previous and next buttons.
		Assert.Equal(new[] { "[JapaneseGarden-1]", "[JapaneseGarden-2]", "[JapaneseGarden-3]", "[<]", "[>]" }, GUI.Drawn);
		Assert.Equal("30.00 FPS", GameObject.Find("FPS").guiText.text);
		// The screenshot is read from the data path, and its first four bytes, read big-endian,
		// are compared to a fixed value.
		byte[] png = File.ReadAllBytes(Path.Combine(m_DataPath, "MenuDebug.png"));
		Assert.Equal(0x89504E47u, (uint)(png[0] << 24 | png[1] << 16 | png[2] << 8 | png[3]));

		// A press is drawn with the page it was pressed on; the next frame shows the new page.
		Run("gui >", "wait 0.03");
		Assert.Equal("[JapaneseGarden-2]", GUI.Drawn[0]);
		// Two steps back reach a page holding World03-11 alone; one step on from it reaches the
		// page with JapaneseGarden-3.
		Run("gui <", "gui <", "wait 0.03");
		Assert.Equal(new[] { "[World03-11]", "[<]", "[>]" }, GUI.Drawn);
		Run("gui >", "gui JapaneseGarden-3", "wait 1");
		Assert.Equal("JapaneseGarden-3", Application.loadedLevelName);
		Assert.NotNull(World.Instance);
	}

	[Fact]
	public void TheFrameRateHidesWhileItsComponentIsDisabledAndShowsAgainOnceEnabled()
	{
		m_Player = new Player(m_DataPath, true);
		BootToTitle();
		Run("load MenuDebug", "wait 0.6");
		ShowFPS fps = GameObject.Find("MenuDebug").GetComponent<ShowFPS>();
		// Disabling the component removes the FPS object at once; enabling it brings the text back
		// within 0.6 s.
		fps.enabled = false;
		Assert.Null(GameObject.Find("FPS"));
		fps.enabled = true;
		Run("wait 0.6");
		Assert.Equal("30.00 FPS", GameObject.Find("FPS").guiText.text);
	}

	[Fact]
	public void ATwoFingerTapTogglesGodModeOnceInADevelopmentBuild()
	{
		StartLevel("JapaneseGarden-1", true);
		Assert.True(World.Instance.IsGodMode());
		// A two-finger tap at x 600 and x 700 turns god mode off and hides the debug label; a hit
		// then counts, leaving 2 lives.
		Run("tap 600 300 700 300");
		Assert.False(World.Instance.IsGodMode());
		Assert.False(GameObject.Find("InGameUIRoot(2D)(Clone)/Camera/Anchor-Debug/Panel/Label").GetComponent<UILabel>().enabled);
		Shiny.Hit(World.Instance.gameObject, true, false);
		Assert.Equal(2, Shiny.Lives);
	}

	[Fact]
	public void DevelopmentKeysShakeTheCameraCallTheThunderAndEndTheSporePlantOnlyInADevelopmentBuild()
	{
		StartLevel("World03-04");
		// Without the development flag, S and O do nothing: the camera stays at height 60 and no
		// thunder plays.
		Run("key S", "key O");
		Assert.Equal(60.0f, Camera.main.transform.position.y);
		Assert.False(Get<AudioSource>("Storm").isPlaying);

		StartLevel("World03-04", true);
		Run("key S");
		Assert.NotEqual(60.0f, Camera.main.transform.position.y);
		Light sun = Get<Light>("Sun");
		Run("key O");
		Assert.True(Get<AudioSource>("Storm").isPlaying);
		// The thunder's flash raises the sun to 4 within 0.5 s, and two seconds later it is back
		// at 1.
		WaitUntil(() => sun.intensity == 4.0f, 0.5f);
		Run("wait 2");
		Assert.Equal(1.0f, sun.intensity);

		// F5 ends the spore plant boss's fight.
		StartLevel("World02-11", true);
		SporePlantBoss boss = (SporePlantBoss)Object.FindObjectOfType(typeof(SporePlantBoss));
		Assert.False(boss.m_TriggerAfterCombat.activeSelf);
		Run("key F5");
		Assert.True(boss.m_TriggerAfterCombat.activeSelf);
	}

	// ---- Widgets --------------------------------------------------------------------------------------------

	const string HUD = "InGameUIRoot(2D)(Clone)/Camera/";
	/// <summary>
	/// The HUD camera is found by the HUD path without its trailing slash.
	/// </summary>
	static Camera HudCamera { get { return GameObject.Find(HUD.TrimEnd('/')).camera; } }

	[Fact]
	public void TheHudPointsAtWhatIsOffTheScreenFollowsThePortAndCountsUpTheResults()
	{
		BootToTitle();
		GlobalManager.Instance.LoadLevel("JapaneseGarden-1");
		Run("wait 3.5");
		Assert.True(GameObject.Find(HUD + "Anchor-Pups/Panel").animation.IsPlaying("PupList-MoveToCorner"));
		Run("wait 3.5");
		// On the first level the objective panel stays hidden.
		Assert.False(Find("Anchor-Objective").activeSelf);
		// On the screen an indicator shrinks away; off it, it sits at the edge, its size in from the border.
		Assert.Equal(0.001f, Find("PupIndicator1").transform.localScale.x);
		// The plant is off screen, so its indicator sits at x 1248, y 360, within 0.01.
		Assert.Equal(new Vector3(1248, 360, 0), Find("PlantIndicator").transform.localPosition, new Vector3Near(0.01f));
		Assert.False(Find("PupIndicator3").activeSelf);

		GameObject.Find("Pup1").GetComponent<Pup>().Rescued();
		GameObject.Find("Pup2").GetComponent<Pup>().Rescued();
		Run("wait 4");
		// Rescued pups lose their indicators.
		Assert.False(Find("PupIndicator1").activeSelf || Find("PupIndicator2").activeSelf);
		// The pups list: an icon a pup, green once rescued; icons past the objective hidden, the background fit to it.
		Assert.Equal("PupGreen", GameObject.Find(HUD + "Anchor-Pups/Panel/Pup2").GetComponent<UISprite>().spriteName);
		Assert.Equal(0.001f, GameObject.Find(HUD + "Anchor-Pups/Panel/Pup3").transform.localScale.x);
		Assert.Equal(0.359f, GameObject.Find(HUD + "Anchor-Pups/Panel/Background").transform.localScale.x);
		GameObject hand = GameObject.Find(HUD + "Anchor-PlantPortHand/Panel");
		Vector3 port = Camera.main.WorldToScreenPoint(GameObject.Find("EndPlantPort/Bip01_Plant/Bip_CenterPlant/Bip_TopPlant").transform.position);
		// The hand's screen point under the HUD camera matches the port's point under the main
		// camera within half a pixel; Flat drops the depth both carry.
		Assert.Equal(new Vector3(port.x, port.y, 0), Flat(HudCamera.WorldToScreenPoint(hand.transform.position)), new Vector3Near(0.5f));

		// The level's results count up one by one.
		TapWorld(new Vector3(170, 0, 0));
		Run("wait 6");
		TapWorld(GameObject.Find("EndPlantPort").transform.position);
		System.Collections.Generic.List<string> shown = new System.Collections.Generic.List<string>();
		for (int i = 0; i < 300; i++)
		{
			m_Player.Frames(1);
			// TotalPups exists only once the results show, so each frame checks for it before
			// reading it; only changes of text are recorded, so a number that stays up is listed
			// once.
			UILabel total = GameObject.Find("TotalPups") != null ? GameObject.Find("TotalPups").GetComponent<UILabel>() : null;
			if (total != null && (shown.Count == 0 || shown[shown.Count - 1] != total.text)) shown.Add(total.text);
		}
		// 300 frames give ten seconds of results; the pup count must show 0, 1 and 2 in turn, with
		// no value skipped.
		Assert.Equal(new[] { "0", "1", "2" }, shown);

		// From the second level on the objective shows, its key replaced by the level's.
		GlobalManager.Instance.LoadLevel("World03-05");
		Run("wait 1");
		Assert.True(Find("Anchor-Objective").activeSelf);
		Assert.Equal("2", Find("Anchor-Objective").GetComponentInChildren<UILabel>().text);
	}

	[Fact]
	public void AnAnimatedFillToZeroShowsZeroOverTheNumberShownBefore()
	{
		BootToTitle();
		GameObject count = new GameObject("Count");
		UILabel label = count.AddComponent<UILabel>();
		UIFillLabelWithNumber fill = count.AddComponent<UIFillLabelWithNumber>();
		Run("wait 0.1");
		// The label first counts up to 3; an animated fill to 0 after that must finish within 0.1
		// s and show 0.
		fill.Fill(3, true);
		Run("wait 1");
		Assert.Equal("3", label.text);
		fill.Fill(0, true);
		Run("wait 0.1");
		Assert.True(fill.IsFilled());
		Assert.Equal("0", label.text);
	}

	static Vector3 Flat(Vector3 _v) { return new Vector3(_v.x, _v.y, 0); }

	class Vector3Near : System.Collections.Generic.IEqualityComparer<Vector3>
	{
		readonly float m_Tolerance;
		public Vector3Near(float _tolerance) { m_Tolerance = _tolerance; }
		/// <summary>
		/// Two vectors match when the distance between them is within the tolerance.
		/// </summary>
		public bool Equals(Vector3 _a, Vector3 _b) { return (_a - _b).magnitude <= m_Tolerance; }
		/// <summary>
		/// Every vector gets the same hash, so vectors within tolerance never differ by hash and
		/// only Equals decides.
		/// </summary>
		public int GetHashCode(Vector3 _v) { return 0; }
	}

	[Fact]
	public void AGamepadShowsTheControlsButtonButton6OpensTheControlsAndTheHudCameraKeepsItsTapsFromTheWorld()
	{
		StartLevel("JapaneseGarden-1");
		GameObject button = Find("GamepadControlsButton"), window = Find("GamepadControlsWindowUIRoot(2D)(Clone)");
		Assert.False(button.activeSelf);
		Run("gamepad pocket", "wait 0.1");
		// A pocket gamepad shows the controls button with its select texture; Button6 then opens
		// the controls window with the pocket layout.
		Assert.True(button.activeSelf && button.GetComponent<UITexture>().enabled);
		Assert.Equal("MogaButtonSelect", button.GetComponent<UITexture>().mainTexture.name);
		Assert.False(window.activeSelf);
		Run("button Button6");
		Assert.True(window.activeSelf);
		UITexture controls = window.GetComponentInChildren<UITexture>();
		Assert.True(controls.enabled);
		Assert.Equal("MogaPocketControls", controls.mainTexture.name);
		// Clicking the HUD button closes the window, and switching the gamepad off hides the
		// button.
		Run("send " + HUD + "Anchor-Gamepad/GamepadControlsButton OnClick");
		Assert.False(window.activeSelf);
		Run("gamepad off");
		Assert.False(button.activeSelf);

		Vector3 before = Shiny.Position, pause = HudCamera.WorldToScreenPoint(GameObject.Find("PauseButton").transform.position);
		// A tap on the pause button leaves Shiny in place after a second, while a tap 100 pixels
		// to its left moves Shiny, so HUD taps do not reach the world.
		m_Player.Tap(pause.x, pause.y);
		Run("wait 1");
		Assert.Equal(before, Shiny.Position);
		m_Player.Tap(pause.x - 100, pause.y);
		Run("wait 1");
		Assert.NotEqual(before, Shiny.Position);
	}

	[Fact]
	public void AppoxeeCallbacksLogWhatTheyReceiveAndItsInboxOpensNothingOutsideIOS()
	{
		m_Player = new Player(m_DataPath, true);
		BootToTitle();
		// Each message sent to the manager object logs what it received, and the inbox button logs
		// its opening; no exception may be logged.
		Run("send AppoxeeManager OnAppoxeeUpdateBadge 3", "send AppoxeeManager OnAppoxeeMsgBoxClosed x", "send AppoxeeManager OnAppoxeeMsgBoxRequestFocus x", "send AppoxeeButton OnClick");
		Assert.True(Logged("UpdateBadge: 3") && Logged("MsgBoxClosed") && Logged("MsgBoxRequestedFocus") && Logged("Opening Appoxee"));
		Assert.False(Logged("Exception"));
	}

	// ---- Decor and effects ----------------------------------------------------------------------------------

	[Fact]
	public void TheTitleModelSpinsUnderADragAndTheMenuSkyScrollsItsCloudWrapsAndItsWorldViewIsFramed()
	{
		BootToTitle();
		Transform model = GameObject.Find("Shiny").transform;
		Run("drag 400 360 800 360");
		// The drag spins the model; three seconds on it has stopped, with its angle unchanged half
		// a second later.
		Assert.NotEqual(0.0f, model.eulerAngles.y);
		Run("wait 3");
		float stopped = model.eulerAngles.y;
		Run("wait 0.5");
		Assert.Equal(stopped, model.eulerAngles.y);

		GlobalManager.Instance.LoadLevel("MainMenu");
		Run("wait 1");
		Camera view = Get<Camera>("WorldViewCamera");
		// The menu's world view starts a quarter of the screen in from the left and the bottom, is
		// half the screen wide and has orthographic size 1.
		Assert.Equal(new Vector3(0.25f, 0.25f, 0.5f), new Vector3(view.rect.x, view.rect.y, view.rect.width), new Vector3Near(0.001f));
		Assert.Equal(1.0f, view.orthographicSize, 3);
		Transform sky = GameObject.Find("Sky").transform, cloud = GameObject.Find("Cloud").transform;
		bool skyBack = false, cloudBack = false;
		for (int i = 0; i < 150; i++)
		{
			float skyX = sky.position.x, cloudX = cloud.position.x;
			m_Player.Frames(1);
			// The sky grows as far as it moved, so its far edge stays; after a tile's length it starts again.
			Assert.Equal(4.0f, sky.localScale.x + sky.position.x, 3);
			// A move in the other direction marks a wrap; both the sky and the cloud must wrap
			// within 150 frames, and the cloud stays between -6 and 6.
			skyBack |= sky.position.x > skyX;
			cloudBack |= cloud.position.x < cloudX;
			Assert.InRange(cloud.position.x, -6.0f, 6.0f);
		}
		Assert.True(skyBack && cloudBack);
	}

	[Fact]
	public void TheStormThundersEvery15To20Seconds()
	{
		BootToTitle();
		GlobalManager.Instance.LoadLevel("World03-04");
		Run("wait 14.5");
		AudioSource thunder = Get<AudioSource>("Storm");
		// No thunder by 14.5 s but one by 20.5 s, so the first thunder falls 15 to 20 s after the
		// load.
		Assert.False(thunder.isPlaying);
		WaitUntil(() => thunder.isPlaying, 6);
		Light sun = Get<Light>("Sun");
		WaitUntil(() => sun.intensity == 4.0f, 0.5f);
		Run("wait 2");
		Assert.Equal(1.0f, sun.intensity);
		// The next waits 15-20 s more, counted from the flash's end.
		Run("wait 14");
		Assert.False(thunder.isPlaying);
		WaitUntil(() => thunder.isPlaying, 7);
	}

	[Fact]
	public void LevelDecorTurnsSwaysGlowsBurstsOnItsDelaysClearsWhenOffAndReadsItsParticleBounds()
	{
		BootToTitle();
		GlobalManager.Instance.LoadLevel("World03-07");
		ParticleSystem water = null;
		Material glow = null;
		System.Collections.Generic.List<int> bursts = new System.Collections.Generic.List<int>();
		float low = 1, high = 0;
		bool wasPlaying = false;
		for (int frame = 0; frame < 300; frame++)
		{
			m_Player.Frames(1);
			// Water may appear some frames after the load, so it is picked up when it first
			// exists, and that frame is not counted.
			if (water == null && GameObject.Find("Water") != null) { water = Get<ParticleSystem>("Water"); glow = Get<Renderer>("Glow").sharedMaterial; continue; }
			if (water == null) continue;
			// A burst is counted on the frame its playback starts, not on the frames that follow.
			if (water.isPlaying && !wasPlaying) bursts.Add(frame);
			wasPlaying = water.isPlaying;
			low = Mathf.Min(low, glow.color.a);
			high = Mathf.Max(high, glow.color.a);
		}
		// The geyser's first burst waits 1 s; each later one 2 s after the last (1 s long) ended.
		Assert.Equal(3, bursts.Count);
		// At 30 frames a second the first burst falls near frame 30, one second in; each next one
		// comes about 90 frames later, 1 s of burst plus 2 s of wait.
		Assert.InRange(bursts[0], 30, 34);
		Assert.InRange(bursts[1] - bursts[0], 88, 92);
		Assert.InRange(bursts[2] - bursts[1], 88, 92);
		// The glow's alpha ranges from 0.2 to 0.8 over the run.
		Assert.Equal(0.2f, low, 2);
		Assert.Equal(0.8f, high, 2);

		Transform windmill = GameObject.Find("Windmill").transform;
		float turned = windmill.eulerAngles.y;
		m_Player.Frames(10);
		// Ten frames turn the windmill 30 degrees, 3 a frame, wrapped at 360.
		Assert.Equal((turned + 30) % 360, windmill.eulerAngles.y, 2);
		Assert.InRange(Get<Animation>("Flowers")["bloom"].normalizedTime, 0.0001f, 1.0f);

		ParticleSystem fireflies = Get<ParticleSystem>("Fireflies");
		fireflies.Stop();
		// Stopping leaves live particles; deactivating the object clears them, so IsAlive turns
		// false.
		Assert.True(fireflies.IsAlive());
		fireflies.gameObject.SetActiveRecursively(false);
		Assert.False(fireflies.IsAlive());

		GetParticleBounds spores = Get<GetParticleBounds>("Spores");
		// The spores' bounds have centre (120, 0, -25) and size (6, 2, 4); 1.2 s after the system
		// stops, the size is zero.
		Assert.Equal(new Vector3(120, 0, -25), spores.Center);
		Assert.Equal(new Vector3(6, 2, 4), spores.Size);
		spores.particleSystem.Stop();
		Run("wait 1.2");
		Assert.Equal(Vector3.zero, spores.Size);
	}

	[Fact]
	public void FacesBlinkByTheirGroupAndTheHappyAndSadFacesPlayTheirMorphs()
	{
		StartLevel("World03-07");
		Animation clips = Shiny.animation;
		MorphController morph = Shiny.GetComponent<MorphController>();
		// The normal blink plays within 3.5 s of the level's start.
		WaitUntil(() => clips.IsPlaying("facial_normalblink"), 3.5f);

		// Tapping Shiny and then a pup brings the happy clip and, 0.2 s later, the smile morph.
		TapWorld(Shiny.Position);
		Run("wait 0.5");
		TapWorld(GameObject.Find("Pup1").transform.position);
		WaitUntil(() => clips.IsPlaying("facial_happy"), 3);
		Run("wait 0.2");
		Assert.True(morph.IsPlaying("morph_smile"));

		// Tired after a speed-up, the face blinks with its group's clip.
		TapWorld(new Vector3(60, 0, 20));
		TapWorld(new Vector3(60, 0, 20));
		Assert.True(Shiny.IsSpeedingUp());
		WaitUntil(() => clips.IsPlaying("facial_tiredblink"), 3);
		Assert.True(clips.IsPlaying("facial_tiredstandard"));

		// A hit on the pup plays the sad morph.
		GameObject.Find("Pup1").GetComponent<Pup>().Hit();
		Run("wait 0.2");
		Assert.True(morph.IsPlaying("morph_sad"));
	}
}
