/*
 * Drives levels through the player's taps and throws, then checks launchers, components, triggers
 * and environment pieces by what the engine shows afterwards. WaitFor steps one frame at a time
 * until a condition holds. Active searches only loaded, active components, so a pooled or
 * switched-off object drops out of its results. Many checks rely on GameObject.Find returning null
 * for an inactive object, which is how a removed bridge or a killed link is told apart from a live
 * one.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The level's moving and triggered parts, each in a stand-in level of its own: the launchers in
/// World02-05, the logical components in World02-06, the triggers in World02-07 and the environment pieces in World02-08.</summary>
public class LevelPartsTests : GameTest
{


	/// <summary>
	/// Steps at most _seconds / Host.FRAME_TIME frames and stops early once the condition holds.
	/// The final assert fails the test if time ran out first.
	/// </summary>
	void WaitFor(Func<bool> _condition, float _seconds)
	{
		for (float t = 0.0f; t < _seconds && !_condition(); t += Host.FRAME_TIME) m_Player.Frames(1);
		Assert.True(_condition());
	}

	void ThrowAt(Vector3 _target)
	{
		Vector3 from = Camera.main.WorldToScreenPoint(Shiny.Position), to = Camera.main.WorldToScreenPoint(_target);
		m_Player.Drag(from.x, from.y, to.x, to.y);
	}

	/// <summary>
	/// FindObjectsOfType skips inactive objects, so an instance resting in its pool never matches.
	/// Array.Find gives null when nothing matches.
	/// </summary>
	static T Active<T>(Predicate<T> _match) where T : Component
	{
		return Array.Find(Array.ConvertAll(UnityEngine.Object.FindObjectsOfType(typeof(T)), o => (T)o), _match);
	}

	[Fact]
	public void LaunchersSendPooledDropsAndParticlesAndADropHitsThePlayer()
	{
		StartLevel("World02-05");
		TapWorld(new Vector3(50, 0, 0));
		Run("wait 1.5");
		Objectdrop drop = null;
		// The drop is caught by assigning it inside the condition. The z band from 2 to 5 picks
		// one between its launch point at z 25 and the player.
		WaitFor(() => (drop = Active<Objectdrop>(d => d.transform.position.z < 5.0f && d.transform.position.z > 2.0f)) != null, 5.0f);
		WaitFor(() => Shiny.Lives == 2, 1.0f);
		Run("wait 0.2");
		// 0.2 s after the hit the drop is inactive, put back in the pool. The same instance must
		// come back active exactly at the launch point (50, 0, 25).
		Assert.False(drop.gameObject.activeSelf);
		WaitFor(() => drop.gameObject.activeSelf, 10.0f);
		Assert.Equal(new Vector3(50, 0, 25), drop.transform.position);

		PoolableParticle spark = null;
		// StartsWith rather than an exact name lets a clone of the template match whatever suffix
		// its name carries.
		WaitFor(() => (spark = Active<PoolableParticle>(p => p.name.StartsWith("SparkTemplate"))) != null, 2.5f);
		Assert.Equal(new Vector3(80, 0, 20), spark.transform.position);
		WaitFor(() => !spark.gameObject.activeSelf, 2.0f);
	}

	[Fact]
	public void TheComponentsReactToDeathHitsAndCollisions()
	{
		StartLevel("World02-06");
		GameObject beetle = GameObject.Find("Beetle");
		ComponentCore core = beetle.GetComponent<ComponentCore>();
		WaitFor(() => core.Dying, 5.0f);
		// The beetle dies only after passing x 54, and once Dying clears it is back left of x 35,
		// so the end of its death also moved it back.
		Assert.True(beetle.transform.position.x > 54.0f);
		Assert.NotNull(GameObject.Find("Splat"));
		Assert.True(beetle.animation.IsPlaying("die"));
		Assert.True(beetle.GetComponent<SoundSource>().IsPlaying("Crunch"));
		Assert.NotNull(Active<PoolableParticle>(p => p.name.StartsWith("SeedImpactParticles")));
		Assert.Equal("PodTemplate", beetle.GetComponent<ObjectLauncher>().GameObjectToLaunch.name);
		WaitFor(() => !core.Dying, 3.0f);
		Assert.True(beetle.transform.position.x < 35.0f);
		GameObject ant = GameObject.Find("Ant");
		WaitFor(() => ant.GetComponent<ComponentCore>().Dying, 5.0f);
		Assert.True(ant.animation.IsPlaying("bump"));
		Assert.NotNull(GameObject.Find("Dent"));
		ComponentParabolicMovement pod = null;
		// A parabolic mover past z 15 counts as a launched pod. It must carry a localScale of (2,
		// 2, 2) and be switched off again within 3 s.
		WaitFor(() => (pod = Active<ComponentParabolicMovement>(p => p.transform.position.z > 15.0f)) != null, 3.0f);
		Assert.Equal(new Vector3(2, 2, 2), pod.transform.localScale);
		WaitFor(() => !pod.gameObject.activeSelf, 3.0f);

		GameObject drone = GameObject.Find("Drone");
		TapWorld(new Vector3(85, 0, 10));
		// Standing by the drone costs a life while it plays sting. Walking off to (130, 0, -5)
		// must leave it below z 9 two seconds later.
		WaitFor(() => Shiny.Lives == 2, 5.0f);
		Assert.True(drone.animation.IsPlaying("sting"));
		TapWorld(new Vector3(130, 0, -5));
		Run("wait 2");
		Assert.True(drone.transform.position.z < 9.0f);
		ThrowAt(GameObject.Find("CentiBody").transform.position);
		// One throw at the body must remove head, body and tail within 2 s.
		WaitFor(() => GameObject.Find("CentiHead") == null && GameObject.Find("CentiBody") == null && GameObject.Find("CentiTail") == null, 2.0f);

		TapWorld(new Vector3(170, 0, 0));
		WaitFor(() => Shiny.Lives == 1, 6.0f);
		Run("wait 0.2");
		// 0.2 s after the shot that cost the second life, no active bullet is left within 3 units
		// of the player, so the one that hit has been put away.
		Assert.Null(Active<PoolableObject>(p => p.name.StartsWith("Bullet") && Vector3.Distance(p.transform.position, Shiny.Position) < 3.0f));
		WaitFor(() => Shiny.IsDying(), 6.0f);
		Run("wait 6");
		// The last life lost makes the player die. After 6 s the player has all 3 lives again.
		Assert.Equal(3, Shiny.Lives);
		Assert.False(Logged("Error:"));
	}

	/// <summary>Counts the OnDie messages its object gets.</summary>
	class DeathCount : MonoBehaviour
	{
		public int m_Count;
		/// <summary>
		/// Reached by name through SendMessage, so it needs no override and no public access.
		/// </summary>
		void OnDie() { m_Count++; }
	}

	[Fact]
	public void ATimedDeathWaitsItsTimeFirstAndAgainAfterARespawn()
	{
		StartLevel("World02-06");
		GameObject mayfly = new GameObject("Mayfly");
		mayfly.transform.position = new Vector3(20, 0, -35);
		ComponentCore core = mayfly.AddComponent<ComponentCore>();
		core.m_RespawnOnDie = true;
		core.m_RespawnDelay = 0.5f;
		mayfly.AddComponent<ComponentCanDie>().m_OnTime = 1.0f;
		// Worked timings for m_OnTime 1.0 and m_RespawnDelay 0.5. At 0.5 s it is still alive and
		// it dies by 1.5 s. It is back within another second, and 0.5 s later it is still alive.
		// So the timer starts over after the respawn instead of firing at once.
		m_Player.Wait(0.5f);
		Assert.False(core.Dying);
		WaitFor(() => core.Dying, 1.0f);
		WaitFor(() => !core.Dying, 1.0f);
		m_Player.Wait(0.5f);
		Assert.False(core.Dying);
		WaitFor(() => core.Dying, 1.0f);
	}

	[Fact]
	public void AnEnemyGivenAnObjectToFollowChasesItNotThePlayer()
	{
		StartLevel("World02-06");
		GameObject drone = GameObject.Find("Drone");
		GameObject bait = new GameObject("Bait");
		bait.transform.position = drone.transform.position + new Vector3(0, 0, 30);
		drone.GetComponent<ComponentFollowTargetOnEvents>().m_FollowObject = bait;
		// OnHitPlayer sets off the chase. The bait sits 30 units further along z, and after 3 s
		// the drone must be within 20 units of it in z, so it went for the bait.
		drone.SendMessage("OnHitPlayer");
		Run("wait 3");
		Assert.True(drone.transform.position.z > bait.transform.position.z - 20.0f);
	}

	[Fact]
	public void AStillHeightLockedMoverIdlesAndADelayedRotationTurnsInSteps()
	{
		StartLevel("World02-06");
		GameObject post = new GameObject("Post");
		post.transform.position = new Vector3(20, 5, -35);
		post.AddComponent<ComponentCore>();
		Animation animation = post.AddComponent<Animation>();
		animation.clips = new[] { new AnimationClip { name = "idle" }, new AnimationClip { name = "walk" } };
		ComponentLinearMovement mover = post.AddComponent<ComponentLinearMovement>();
		mover.m_Speed = 0.0f;
		mover.m_IdleAnimation = "idle";
		mover.m_MovingAnimation = "walk";
		ComponentRotate rotate = post.AddComponent<ComponentRotate>();
		rotate.m_Y = true;
		rotate.m_RotationSpeed = 30.0f;
		rotate.m_RotationDelay = 0.5f;
		// With m_Speed 0 the mover plays its idle clip. At 0.4 s, before the 0.5 s
		// m_RotationDelay, the post has not turned. By 0.6 s it has turned more than half a
		// degree, while its position, height 5 included, is unchanged.
		m_Player.Wait(0.4f);
		Assert.True(animation.IsPlaying("idle"));
		Assert.Equal(Quaternion.identity, post.transform.rotation);
		m_Player.Wait(0.2f);
		Assert.True(Quaternion.Angle(Quaternion.identity, post.transform.rotation) > 0.5f);
		Assert.Equal(new Vector3(20, 5, -35), post.transform.position);
	}

	[Fact]
	public void ALinkOfAKilledCentipedeDiesOnce()
	{
		StartLevel("World02-06");
		GameObject tail = GameObject.Find("CentiTail");
		DeathCount deaths = tail.AddComponent<DeathCount>();
		// A single OnHit on the body kills the whole centipede. The tail's counter must read
		// exactly 1 after it is switched off.
		GameObject.Find("CentiBody").SendMessage("OnHit");
		WaitFor(() => !tail.activeSelf, 1.0f);
		Assert.Equal(1, deaths.m_Count);
	}

	[Fact]
	public void ADynamicColliderUnderATurnedParentTakesItsOwnersTurn()
	{
		GameObject parent = new GameObject("Turned");
		parent.transform.rotation = Quaternion.Euler(0, 90, 0);
		GameObject owner = new GameObject("Owner");
		owner.transform.parent = parent.transform;
		owner.transform.localRotation = Quaternion.Euler(0, 30, 0);
		// Needs no level. The parent turns 90 degrees and the owner 30 more, so the owner faces
		// 120 degrees in the world. The generated Owner_DynamicCollider child must match that
		// within 0.1 degree, not 30 or 90.
		owner.AddComponent<DynamicCollider>().Create(EDynamicColliderType.BOX);
		Transform box = owner.transform.FindChild("Owner_DynamicCollider");
		Assert.True(Quaternion.Angle(owner.transform.rotation, box.rotation) < 0.1f);
	}

	[Fact]
	public void APooledProjectileFliesItsArcFromWhereItIsLaunchedAgain()
	{
		StartLevel("World02-06");
		UnityEngine.Object spore = Resources.Load("Bosses/Spore");
		GameObject first = ((PoolableObject)PoolManager.Instance.InstantiateObject(spore, new Vector3(40, 0, -30), Quaternion.identity, true)).gameObject;
		m_Player.Frames(3);
		// OnDie returns the spore to the pool, and the next InstantiateObject must hand back the
		// very same object.
		first.SendMessage("OnDie");
		WaitFor(() => !first.activeSelf, 1.0f);
		Vector3 from = new Vector3(100, 0, -30);
		GameObject again = ((PoolableObject)PoolManager.Instance.InstantiateObject(spore, from, Quaternion.Euler(0, 90, 0), true)).gameObject;
		Assert.Same(first, again);
		m_Player.Frames(3);
		// Euler(0, 90, 0) faces +x, so after 3 frames from (100, 0, -30) it must be 0.5 to 3 units
		// along x and within 0.5 of z -30. Nothing of its first launch at (40, 0, -30) may carry
		// over.
		Assert.InRange(again.transform.position.x, from.x + 0.5f, from.x + 3.0f);
		Assert.InRange(again.transform.position.z, from.z - 0.5f, from.z + 0.5f);
	}

	[Fact]
	public void TriggersActWhenThePlayerOrTheirObjectEntersAndLeaves()
	{
		StartLevel("World02-07");
		GameCamera camera = Camera.main.GetComponent<GameCamera>();
		ParticleSystem spores = GameObject.Find("Spores").GetComponent<ParticleSystem>();
		TapWorld(new Vector3(45, 0, 0));
		Run("wait 1.5");
		// At x 45 the bridge is still there and the fog is off. At x 80 the bridge is gone, the
		// fog is on and the camera offset is (0, 0, 15).
		Assert.NotNull(GameObject.Find("Bridge"));
		Assert.Null(GameObject.Find("Fog"));
		TapWorld(new Vector3(80, 0, 0));
		Run("wait 2");
		Assert.Null(GameObject.Find("Bridge"));
		Assert.NotNull(GameObject.Find("Fog"));
		Assert.Equal(new Vector3(0, 0, 15), camera.Offset);
		TapWorld(new Vector3(110, 0, 0));
		Run("wait 2");
		// At x 110 the offset is back to zero. The spores' start lifetime goes from 0.5 to 3.0
		// once the player reaches x 125.
		Assert.Equal(Vector3.zero, camera.Offset);
		Assert.Equal(0.5f, spores.startLifetime);
		TapWorld(new Vector3(125, 0, 0));
		Run("wait 1");
		Assert.Equal(3.0f, spores.startLifetime);

		Transform log = GameObject.Find("Log").transform;
		// The log swings past z -10 and 0.2 s later stands exactly at (140, 0, 20) again.
		WaitFor(() => log.position.z < -10.0f, 4.0f);
		Run("wait 0.2");
		Assert.Equal(new Vector3(140, 0, 20), log.position);
	}

	[Fact]
	public void ATriggerFiresOnceUnlessItResetsOnExit()
	{
		StartLevel("World02-07");
		GameCamera camera = Camera.main.GetComponent<GameCamera>();
		foreach (float x in new[] { 45.0f, 62.0f, 45.0f })
		{
			TapWorld(new Vector3(x, 0, 0));
			Run("wait 1.5");
		}
		// Walking 45, 62, 45 enters the bridge trigger twice, yet the bridge stays off, so the
		// second entry did nothing.
		Assert.Null(GameObject.Find("Bridge"));
		foreach (float x in new[] { 80.0f, 95.0f, 80.0f })
		{
			TapWorld(new Vector3(x, 0, 0));
			Run("wait 1.5");
		}
		// The camera trigger, walked 80, 95, 80, applies the offset (0, 0, 15) again on the
		// return, as a trigger that resets on exit does.
		Assert.Equal(new Vector3(0, 0, 15), camera.Offset);
	}

	[Fact]
	public void AParticleGateStopsTheFogAndPlaysItWithItsLifetimeOnExit()
	{
		StartLevel("World02-07");
		// Set before the player enters, so the fog is stopped rather than switched off, and the
		// ParticleSystem fetched next stays reachable.
		GameObject.Find("GateTrigger").GetComponent<EnableDisableOnTrigger>().m_ObjectsAreParticles = true;
		ParticleSystem fog = GameObject.Find("Fog").GetComponent<ParticleSystem>();
		TapWorld(new Vector3(45, 0, 0));
		Run("wait 1.5");
		Assert.False(fog.isPlaying);
		TapWorld(new Vector3(80, 0, 0));
		Run("wait 2");
		Assert.True(fog.isPlaying);
		// Leaving the gate plays the fog again with a start lifetime of 1.
		Assert.Equal(1.0f, fog.startLifetime);
	}

	[Fact]
	public void AirFlowsThornsWebsAndStemsDoTheirWork()
	{
		StartLevel("World02-08");
		TapWorld(new Vector3(40, 0, -20));
		// The air flow near (40, 0, -20) takes control away and gives it back within about a
		// second. It leaves the player between z -25.5 and -25. A later tap towards z 0 does not
		// move it out of that band.
		WaitFor(() => !Shiny.CanMove(), 3.0f);
		Run("wait 1");
		Assert.True(Shiny.CanMove());
		Assert.InRange(Shiny.Position.z, -25.5f, -25.0f);
		TapWorld(new Vector3(40, 0, 0));
		Run("wait 1.5");
		Assert.InRange(Shiny.Position.z, -25.5f, -25.0f);
		TapWorld(new Vector3(20, 0, -28));
		Run("wait 1");

		TapWorld(new Vector3(70, 0, 26));
		// At (70, 0, 26) a life is lost and the player is not landed.
		WaitFor(() => Shiny.Lives == 2, 5.0f);
		Assert.False(Shiny.IsLanded());

		LineRenderer web = GameObject.Find("Web").GetComponent<LineRenderer>();
		Assert.Equal("Web", web.material.name);

		TapWorld(new Vector3(130, 0, -5));
		WaitFor(() => Shiny.CarryItem != null, 5.0f);
		ThrowAt(new Vector3(130, 0, 15));
		// A stone thrown at the stem makes Leaves appear and Seedling go. GameObject.Find with a
		// path searches the Stem object's children.
		WaitFor(() => GameObject.Find("Stem/Leaves") != null, 3.0f);
		Assert.Null(GameObject.Find("Stem/Seedling"));
		Assert.True(GameObject.Find("Stem").animation.IsPlaying("idle"));
		Assert.Equal(new Vector3(10, 6, 20), GameObject.Find("Stem_DynamicCollider").GetComponent<BoxCollider>().size);
		Assert.Equal(2.0f, GameObject.Find("Stem/Pollen").GetComponent<ParticleSystem>().startLifetime);
	}

	[Fact]
	public void AWebGivenItsEndsBeforeItsStartKeepsFollowingThem()
	{
		StartLevel("World02-08");
		GameObject end = new GameObject("WebEnd");
		Spiderweb web = new GameObject("CodeWeb").AddComponent<Spiderweb>();
		// The ends are passed to Create first, and the end is moved only after 0.1 s. So the line
		// must track the end's later position, not the one it had at creation.
		web.Create(GameObject.Find("WebAnchor"), end);
		Run("wait 0.1");
		end.transform.position = new Vector3(30, 0, 30);
		Run("wait 0.1");
		// Point index 1 is read through reflection from the LineRenderer's private m_Positions
		// field.
		FieldInfo points = typeof(LineRenderer).GetField("m_Positions", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.Equal(new Vector3(30, 0, 30), ((Vector3[])points.GetValue(web.GetComponent<LineRenderer>()))[1]);
	}
}
