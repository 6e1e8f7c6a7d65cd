using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The level's moving and triggered parts, each in a stand-in level of its own: the launchers in
/// World02-05, the logical components in World02-06, the triggers in World02-07 and the environment pieces in World02-08.</summary>
public class LevelPartsTests : GameTest
{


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
		WaitFor(() => (drop = Active<Objectdrop>(d => d.transform.position.z < 5.0f && d.transform.position.z > 2.0f)) != null, 5.0f);
		WaitFor(() => Shiny.Lives == 2, 1.0f);
		Run("wait 0.2");
		Assert.False(drop.gameObject.activeSelf);
		WaitFor(() => drop.gameObject.activeSelf, 10.0f);
		Assert.Equal(new Vector3(50, 0, 25), drop.transform.position);

		PoolableParticle spark = null;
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
		WaitFor(() => (pod = Active<ComponentParabolicMovement>(p => p.transform.position.z > 15.0f)) != null, 3.0f);
		Assert.Equal(new Vector3(2, 2, 2), pod.transform.localScale);
		WaitFor(() => !pod.gameObject.activeSelf, 3.0f);

		GameObject drone = GameObject.Find("Drone");
		TapWorld(new Vector3(85, 0, 10));
		WaitFor(() => Shiny.Lives == 2, 5.0f);
		Assert.True(drone.animation.IsPlaying("sting"));
		TapWorld(new Vector3(130, 0, -5));
		Run("wait 2");
		Assert.True(drone.transform.position.z < 9.0f);
		ThrowAt(GameObject.Find("CentiBody").transform.position);
		WaitFor(() => GameObject.Find("CentiHead") == null && GameObject.Find("CentiBody") == null && GameObject.Find("CentiTail") == null, 2.0f);

		TapWorld(new Vector3(170, 0, 0));
		WaitFor(() => Shiny.Lives == 1, 6.0f);
		Run("wait 0.2");
		Assert.Null(Active<PoolableObject>(p => p.name.StartsWith("Bullet") && Vector3.Distance(p.transform.position, Shiny.Position) < 3.0f));
		WaitFor(() => Shiny.IsDying(), 6.0f);
		Run("wait 6");
		Assert.Equal(3, Shiny.Lives);
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void TriggersActWhenThePlayerOrTheirObjectEntersAndLeaves()
	{
		StartLevel("World02-07");
		GameCamera camera = Camera.main.GetComponent<GameCamera>();
		ParticleSystem spores = GameObject.Find("Spores").GetComponent<ParticleSystem>();
		TapWorld(new Vector3(45, 0, 0));
		Run("wait 1.5");
		Assert.NotNull(GameObject.Find("Bridge"));
		Assert.Null(GameObject.Find("Fog"));
		TapWorld(new Vector3(80, 0, 0));
		Run("wait 2");
		Assert.Null(GameObject.Find("Bridge"));
		Assert.NotNull(GameObject.Find("Fog"));
		Assert.Equal(new Vector3(0, 0, 15), camera.Offset);
		TapWorld(new Vector3(110, 0, 0));
		Run("wait 2");
		Assert.Equal(Vector3.zero, camera.Offset);
		Assert.Equal(0.5f, spores.startLifetime);
		TapWorld(new Vector3(125, 0, 0));
		Run("wait 1");
		Assert.Equal(3.0f, spores.startLifetime);

		Transform log = GameObject.Find("Log").transform;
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
		Assert.Null(GameObject.Find("Bridge"));
		foreach (float x in new[] { 80.0f, 95.0f, 80.0f })
		{
			TapWorld(new Vector3(x, 0, 0));
			Run("wait 1.5");
		}
		Assert.Equal(new Vector3(0, 0, 15), camera.Offset);
	}

	[Fact]
	public void AParticleGateStopsTheFogAndPlaysItWithItsLifetimeOnExit()
	{
		StartLevel("World02-07");
		GameObject.Find("GateTrigger").GetComponent<EnableDisableOnTrigger>().m_ObjectsAreParticles = true;
		ParticleSystem fog = GameObject.Find("Fog").GetComponent<ParticleSystem>();
		TapWorld(new Vector3(45, 0, 0));
		Run("wait 1.5");
		Assert.False(fog.isPlaying);
		TapWorld(new Vector3(80, 0, 0));
		Run("wait 2");
		Assert.True(fog.isPlaying);
		Assert.Equal(1.0f, fog.startLifetime);
	}

	[Fact]
	public void AirFlowsThornsWebsAndStemsDoTheirWork()
	{
		StartLevel("World02-08");
		TapWorld(new Vector3(40, 0, -20));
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
		WaitFor(() => Shiny.Lives == 2, 5.0f);
		Assert.False(Shiny.IsLanded());

		LineRenderer web = GameObject.Find("Web").GetComponent<LineRenderer>();
		Assert.Equal("Web", web.material.name);

		TapWorld(new Vector3(130, 0, -5));
		WaitFor(() => Shiny.CarryItem != null, 5.0f);
		ThrowAt(new Vector3(130, 0, 15));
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
		web.Create(GameObject.Find("WebAnchor"), end);
		Run("wait 0.1");
		end.transform.position = new Vector3(30, 0, 30);
		Run("wait 0.1");
		FieldInfo points = typeof(LineRenderer).GetField("m_Positions", BindingFlags.NonPublic | BindingFlags.Instance);
		Assert.Equal(new Vector3(30, 0, 30), ((Vector3[])points.GetValue(web.GetComponent<LineRenderer>()))[1]);
	}
}
