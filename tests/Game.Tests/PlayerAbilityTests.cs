/*
 * Plays the player's movement, landing, burst, light, pickup and throw abilities in game levels.
 * Each test starts a level with StartLevel, drives input through TapWorld, DragWorld,
 * DoubleTapWorld and Run's scripted commands, then asserts on the player object Shiny and on scene
 * objects found by name. The helpers turn world positions into input: DragWorld projects both ends
 * through Camera.main, and At reads a named object's position. If the level lacks the named
 * object, GameObject.Find returns null and At throws. Tests rely on each level's fixed layout,
 * such as the wall's landing depth of z = 4.5.
 */
using UnityEngine;
using Xunit;

/// <summary>The player's abilities, each played in the stand-in level that holds what it needs.</summary>
public class PlayerAbilityTests : GameTest
{


	static Vector3 At(string _name) { return GameObject.Find(_name).transform.position; }

	/// <summary>
	/// Two taps at one point with nothing run between them. The speed-up test below shows that taps
	/// 0.4 s apart do not count as a double tap.
	/// </summary>
	void DoubleTapWorld(Vector3 _position)
	{
		TapWorld(_position);
		TapWorld(_position);
	}

	void DragWorld(Vector3 _from, Vector3 _to)
	{
		// Both ends are projected to screen space with the main camera, since the player's Drag
		// takes screen x and y; the screen depth (z) is dropped.
		Vector3 screenFrom = Camera.main.WorldToScreenPoint(_from), screenTo = Camera.main.WorldToScreenPoint(_to);
		m_Player.Drag(screenFrom.x, screenFrom.y, screenTo.x, screenTo.y);
	}

	/// <summary>Runs frames while the condition holds, at most the given seconds.</summary>
	void WaitWhile(System.Func<bool> _condition, float _seconds)
	{
		// One second counts as 30 frames, so a 3 s limit runs at most 90 single frames. The
		// condition is checked before each frame, so a condition that is already false runs none.
		for (int i = 0; i < _seconds * 30 && _condition(); i++) m_Player.Frames(1);
	}

	/// <summary>
	/// Throws if the object is missing or has no Animation component.
	/// </summary>
	bool Playing(string _object, string _clip) { return GameObject.Find(_object).GetComponent<Animation>().IsPlaying(_clip); }

	[Fact]
	public void TheLeftStickMovesAndStopsThePlayerAndButton2LandsOnTheNearestWall()
	{
		StartLevel("JapaneseGarden-2");
		// Holding the stick right for half a second carries the player past x = 30. The gamepad
		// command also sets the type the input manager reports.
		Run("gamepad pocket", "axis LSHorizontal 1", "wait 0.5");
		Assert.Equal(InputManager.EInputGamepadType.MOGA_POCKET, InputManager.Instance.GetGamepadType());
		Vector3 released = Shiny.Position;
		Assert.True(released.x > 30.0f);
		Run("axis LSHorizontal 0", "wait 0.5");
		// Releasing the stick stops the player at once: the position half a second later equals
		// the one read at release.
		Assert.Equal(released, Shiny.Position);

		// A MOGA's left stick y is inverted: -1 sends the player up the screen, toward the wall.
		Run("axis LSVertical -1", "wait 0.1", "axis LSVertical 0");
		// A 0.1 s push brings the player above z = 1, close enough for Button2 to land on the
		// wall.
		Assert.True(Shiny.Position.z > 1.0f);
		Run("button Button2", "wait 1");
		Assert.True(Shiny.IsLanded());
		// The landing puts the player on the wall's top side at z = 4.5, compared to three decimal
		// places.
		Assert.Equal(ELandingType.LANDING_TOP, Shiny.GetLandingTarget().GetLandingType());
		Assert.Equal(4.5f, Shiny.Position.z, 3);

		// Pushing the stick the other way lifts the player off, so it is no longer landed and
		// drops back below z = 4.
		Run("axis LSVertical 1", "wait 0.2");
		Assert.False(Shiny.IsLanded());
		Assert.True(Shiny.Position.z < 4.0f);
		Run("gamepad pro");
		Assert.Equal(InputManager.EInputGamepadType.MOGA_PRO, InputManager.Instance.GetGamepadType());
	}

	[Fact]
	public void ATouchFromTheWallToItsLandingZoneLandsAndATapAwayLiftsOff()
	{
		StartLevel("JapaneseGarden-2");
		// A drag that starts on the wall and ends on its landing zone gives the same top landing
		// at z = 4.5 as the gamepad path.
		DragWorld(At("Wall"), At("LandingZone"));
		Run("wait 1.5");
		Assert.True(Shiny.IsLanded());
		Assert.Equal(ELandingType.LANDING_TOP, Shiny.GetLandingTarget().GetLandingType());
		Assert.Equal(4.5f, Shiny.Position.z, 3);
		Assert.True(Playing("Shiny", "hidden_top"));

		// A tap away from the wall at z = -10 lifts off: the landing target becomes null and the
		// player moves below z = 0.
		TapWorld(new Vector3(40, 0, -10));
		Run("wait 0.5");
		Assert.False(Shiny.IsLanded());
		Assert.Null(Shiny.GetLandingTarget());
		Assert.True(Shiny.Position.z < 0.0f);
	}

	[Fact]
	public void LandingTypeFollowsTheWayTheWallFaces()
	{
		StartLevel("JapaneseGarden-2");
		Transform wall = GameObject.Find("Wall").transform;
		// As a post, the wall's box (its turned bounds) stays clear of the landing ray's start behind it at every yaw.
		wall.localScale = new Vector3(4, 6, 4);
		// The wall's yaw, and the landing type for the side its face turns to.
		var cases = new[] {
			(180.0f, ELandingType.LANDING_TOP), (150.0f, ELandingType.LANDING_TOP_LEFT), (90.0f, ELandingType.LANDING_LEFT),
			(30.0f, ELandingType.LANDING_BOTTOM_LEFT), (0.0f, ELandingType.LANDING_BOTTOM), (-30.0f, ELandingType.LANDING_BOTTOM_RIGHT),
			(-90.0f, ELandingType.LANDING_RIGHT), (-150.0f, ELandingType.LANDING_TOP_RIGHT) };
		// Each case turns the wall, then taps its centre, and the listed landing type must hold
		// straight after the tap. The yaws go round the circle in 30 and 60 degree steps, and the
		// 0.4 s wait runs before the next yaw is set.
		foreach (var c in cases)
		{
			wall.rotation = Quaternion.Euler(0, c.Item1, 0);
			TapWorld(wall.position);
			Assert.Equal(c.Item2, Shiny.GetLandingTarget().GetLandingType());
			Run("wait 0.4");
		}
	}

	[Fact]
	public void ADoubleTapBurstsIntoTheWallThatBreaksAndTheGamepadBurstPushesTheBox()
	{
		StartLevel("JapaneseGarden-2");
		// A double tap far right at x = 80 starts the speed-up. The breakable wall ends it with
		// the player between x = 60 and 68, playing crash_right.
		DoubleTapWorld(new Vector3(80, 0, 0));
		Assert.True(Shiny.IsSpeedingUp());
		WaitWhile(() => Shiny.IsSpeedingUp(), 3);
		Assert.True(Playing("Shiny", "crash_right"));
		Assert.InRange(Shiny.Position.x, 60.0f, 68.0f);
		// The broken wall's collider is expected with its bounds centre at y = -10, out of the y =
		// 0 plane the taps use.
		Assert.Equal(-10.0f, GameObject.Find("BreakableWall_DynamicCollider").collider.bounds.center.y);

		// Through the broken wall; then Button0 bursts ahead, into the box, which a gamepad does not crash into.
		TapWorld(new Vector3(85, 0, 0));
		// Two seconds let the tapped move finish before the gamepad is chosen and Button0 starts
		// the burst.
		Run("wait 2", "gamepad pocket", "button Button0");
		Assert.True(Shiny.IsSpeedingUp());
		WaitWhile(() => Shiny.IsSpeedingUp(), 3);
		Assert.False(Playing("Shiny", "crash_right"));
		Rigidbody box = GameObject.Find("Box").rigidbody;
		// The box gains positive x speed and, one second later, has passed x = 112.
		Assert.True(box.velocity.x > 0.0f);
		Run("wait 1");
		Assert.True(box.transform.position.x > 112.0f);
	}

	[Fact]
	public void ABoxWithoutASoundSourceIsStillPushed()
	{
		StartLevel("JapaneseGarden-2");
		// The box is built at run time with only a collider, a rigidbody and MovableObject, 10
		// units right of the player.
		GameObject box = new GameObject("SilentBox");
		box.transform.position = Shiny.Position + new Vector3(10, 0, 0);
		box.AddComponent<BoxCollider>();
		box.AddComponent<Rigidbody>();
		box.AddComponent<MovableObject>();
		// The short wait runs a frame so the new components start before the message arrives.
		Run("wait 0.1");
		// The collision message goes straight to the box with the player's object as argument, so
		// the push does not depend on physics contact.
		box.SendMessage("OnDynamicCollision", Shiny.gameObject);
		Assert.True(box.rigidbody.velocity.x > 0.0f);
	}

	[Fact]
	public void TheSpeedUpNeedsTheSecondTapQuicklyAndWaitsForItsCooldown()
	{
		StartLevel("JapaneseGarden-2");
		// Two taps 0.4 s apart are too slow to count as a double tap.
		TapWorld(new Vector3(45, 0, -10));
		Run("wait 0.4");
		TapWorld(new Vector3(45, 0, -10));
		Assert.False(Shiny.IsSpeedingUp());

		// A quick double tap starts the speed-up and tires the player. Another double tap while
		// tired gives no speed-up.
		DoubleTapWorld(new Vector3(20, 0, -10));
		Assert.True(Shiny.IsSpeedingUp());
		Assert.True(Shiny.IsTired());
		WaitWhile(() => Shiny.IsSpeedingUp(), 2);
		DoubleTapWorld(new Vector3(45, 0, -10));
		Assert.False(Shiny.IsSpeedingUp());

		// After 3 s more the player is rested and a double tap bursts again.
		Run("wait 3");
		Assert.False(Shiny.IsTired());
		DoubleTapWorld(new Vector3(20, 0, -10));
		Assert.True(Shiny.IsSpeedingUp());
	}

	[Fact]
	public void TheLightsSwitchOnATapOnThePlayerOrButton3AndOnlyALitPlayerWakesAPup()
	{
		StartLevel("JapaneseGarden-8");
		Pup pup = GameObject.Find("Pup1").GetComponent<Pup>();
		Light light = Shiny.GetComponentInChildren<Light>();
		// The player flies to 4 units below the pup on z and ends at least 2 units away but within
		// its view radius. With the lights off, the pup stays asleep.
		TapWorld(pup.Position - new Vector3(0, 0, 4));
		Run("wait 2.5");
		Assert.InRange(Vector3.Distance(Shiny.Position, pup.Position), 2.0f, pup.ViewRadius);
		Assert.False(Shiny.AreLightsOn());
		Assert.True(pup.IsAsleep());

		// A tap on the player itself switches the lights on and wakes the pup. The child light,
		// the light-on sound, a particle clone and the lit material all change.
		TapWorld(Shiny.Position);
		Run("wait 0.2");
		Assert.True(light.enabled);
		Assert.True(Shiny.GetComponent<SoundSource>().IsPlaying("Shiny_light_on1"));
		Assert.NotNull(GameObject.Find("ShinyLightOnParticles(Clone)"));
		Assert.Equal("Shiny", Shiny.GetComponentInChildren<Renderer>().material.name);
		Assert.False(pup.IsAsleep());

		// Button3 on a gamepad switches the lights off again: the light-off sound plays, the
		// particle clone is no longer found and the unlit material is used.
		Run("gamepad pocket", "button Button3");
		Assert.False(light.enabled);
		Assert.True(Shiny.GetComponent<SoundSource>().IsPlaying("Shiny_light_off1"));
		Assert.Null(GameObject.Find("ShinyLightOnParticles(Clone)"));
		Assert.Equal("ShinyUnlit", Shiny.GetComponentInChildren<Renderer>().material.name);
	}

	[Fact]
	public void FlyingNearItemsTakesThem()
	{
		StartLevel("JapaneseGarden-3");
		// The world object hits the player before the pickups; after the heart is taken, lives are
		// back at 3.
		Shiny.Hit(World.Instance.gameObject, true, false);
		Run("wait 2.5");
		// Each item is reached by a tap on its own position and, once taken, is no longer found by
		// name.
		foreach (string item in new[] { "LightBall", "Heart", "LevelStar" })
		{
			TapWorld(At(item));
			Run("wait 1");
			Assert.Null(GameObject.Find(item));
		}
		Assert.Equal(1, Shiny.Coins);
		Assert.Equal(3, Shiny.Lives);
		Assert.True(World.Instance.HasLevelStar());

		// The stone is not removed but carried. It becomes the carry item, counts as one stone
		// projectile and is parented under the object named Bip_Pua.
		TapWorld(At("Stone"));
		Run("wait 1.5");
		Item stone = GameObject.Find("Stone").GetComponent<Item>();
		Assert.Same(stone, Shiny.CarryItem);
		Assert.Equal(1, Shiny.GetItemCountOfType(EItemType.PROJECTILE_STONE));
		Assert.Equal("Bip_Pua", stone.transform.parent.name);
	}

	[Fact]
	public void AHeartAtThreeLivesIsUsedUpWithoutAFourth()
	{
		StartLevel("JapaneseGarden-3");
		// At 3 lives the heart is still removed from the level, and lives stay at 3.
		TapWorld(At("Heart"));
		Run("wait 1.5");
		Assert.Equal(3, Shiny.Lives);
		Assert.Null(GameObject.Find("Heart"));
	}

	[Fact]
	public void ADragFromThePlayerThrowsTheCarriedItemAtWhatItHits()
	{
		StartLevel("JapaneseGarden-3");
		// Each throw below is a drag from the player 15 units down on z.
		Vector3 down = new Vector3(0, 0, -15);
		TapWorld(At("Stone"));
		Run("wait 1.5");
		// The stone leaves the player and stuns the slug it hits.
		DragWorld(Shiny.Position, Shiny.Position + down);
		Run("wait 1");
		Assert.Null(Shiny.CarryItem);
		Assert.True(GameObject.Find("Slug").GetComponent<EnemySlug>().IsStunned());

		// A thorn picked up the same way kills the wasp when thrown down.
		TapWorld(At("Thorn"));
		Run("wait 1.5");
		DragWorld(Shiny.Position, Shiny.Position + down);
		Run("wait 1");
		Assert.True(GameObject.Find("Wasp").GetComponent<EnemyWasp>().IsDead());

		// The stone is back where it lay, 3 s after its hit.
		Item stone = GameObject.Find("Stone").GetComponent<Item>();
		Assert.True(stone.IsReady());
		Assert.Equal(new Vector3(30, 0, -12), stone.transform.position);

		// With a gamepad the right stick aims (down, with its y as given) and Button5 throws.
		TapWorld(At("Seed"));
		// The seed thrown this way makes the stem play idle and sets its collider size to 4 by 6
		// by 20.
		Run("wait 1.5", "gamepad pocket", "axis RSVertical 1", "wait 0.2", "button Button5", "axis RSVertical 0", "wait 1");
		Assert.Null(Shiny.CarryItem);
		Assert.True(Playing("Stem", "idle"));
		Assert.Equal(new Vector3(4, 6, 20), ((BoxCollider)GameObject.Find("Stem_DynamicCollider").collider).size);
	}

	[Fact]
	public void AnAimShorterThanFiveUnitsIsCancelled()
	{
		StartLevel("JapaneseGarden-3");
		TapWorld(At("Stone"));
		Run("wait 1.5");
		Item stone = Shiny.CarryItem;
		Vector3 at = Shiny.Position;
		// A 4-unit drag is under the five-unit minimum: the player neither moves nor throws and
		// keeps the same stone.
		DragWorld(at, at + new Vector3(0, 0, -4));
		Run("wait 1");
		Assert.Equal(at, Shiny.Position);
		Assert.Same(stone, Shiny.CarryItem);
		Assert.False(stone.GetThrowable().IsThrown());
	}

	[Fact]
	public void InAnInvisibleZoneAtNightOnlyALitPlayerIsSeenAndFliesOffPastTheSlugLyingOverIt()
	{
		StartLevel("JapaneseGarden-4");
		// Flying into the zone at x = 60 with the lights off makes the player invisible, and lives
		// stay at 3 after 4 s.
		TapWorld(new Vector3(60, 0, 2));
		Run("wait 4");
		Assert.True(Shiny.IsInvisible());
		Assert.Equal(3, Shiny.Lives);

		// Switching the lights on inside the zone ends the invisibility at once, and within 3.5 s
		// a life is lost.
		TapWorld(Shiny.Position);
		Assert.False(Shiny.IsInvisible());
		Run("wait 3.5");
		Assert.Equal(2, Shiny.Lives);

		// The slug's box covers the player after its attack; the player's moves don't see it from inside.
		Assert.True(GameObject.Find("Slug_DynamicCollider").collider.bounds.Contains(Shiny.Position));
		// From inside the slug's box, a tap at x = 100 still carries the player past x = 95.
		TapWorld(new Vector3(100, 0, 0));
		Run("wait 3");
		Assert.True(Shiny.Position.x > 95.0f);
	}

	[Fact]
	public void ByDayTheZoneHidesEvenALitPlayerAndOutsideItNothingDoes()
	{
		StartLevel("JapaneseGarden-4");
		// Day is set on the level settings before the lights are forced on. Outside the zone the
		// lit player is not invisible.
		World.Instance.GetLeveLSettings().m_DayTime = EDayTime.DAY;
		Shiny.ForceSwitchOnOffLights(true);
		Assert.False(Shiny.IsInvisible());
		// In the zone by day the lit player is hidden and keeps all 3 lives.
		TapWorld(new Vector3(60, 0, 2));
		Run("wait 4");
		Assert.True(Shiny.IsInvisible());
		Assert.Equal(3, Shiny.Lives);
	}
}
