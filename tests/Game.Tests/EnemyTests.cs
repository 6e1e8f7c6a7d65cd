using System;
using UnityEngine;
using Xunit;

/// <summary>The enemies, each in a stand-in level of its own: the slug in World02-01, the wasp in World02-02,
/// the particle hazard in World02-05 and the culled groups in World02-08.</summary>
public class EnemyTests : GameTest
{


	/// <summary>Aims from the player at the world point and lets go, as a drag on the screen does.</summary>
	void ThrowAt(Vector3 _target)
	{
		Vector3 from = Camera.main.WorldToScreenPoint(Shiny.Position), to = Camera.main.WorldToScreenPoint(_target);
		m_Player.Drag(from.x, from.y, to.x, to.y);
	}

	void WaitFor(Func<bool> _condition, float _seconds)
	{
		for (float t = 0.0f; t < _seconds && !_condition(); t += Host.FRAME_TIME) m_Player.Frames(1);
		Assert.True(_condition());
	}

	[Fact]
	public void TheSlugCrawlsAttacksWhatComesInReachAndAStoneStunsIt()
	{
		StartLevel("World02-01");
		EnemySlug slug = GameObject.Find("Slug").GetComponent<EnemySlug>();
		// The pup asleep by the slug's stop was the first it saw there.
		Assert.Equal(1, World.Instance.GetLostPups());

		TapWorld(new Vector3(72, 0, -8));
		Run("wait 3");
		Assert.NotNull(Shiny.CarryItem);
		float x = slug.transform.position.x;
		WaitFor(() => Mathf.Abs(slug.transform.position.x - x) > 5.0f, 6.0f);
		WaitFor(() => Shiny.Lives == 2, 10.0f);

		// After an attack it lies stunned a while of its own; the stone is thrown once it crawls again.
		WaitFor(() => slug.IsStunned(), 2.0f);
		WaitFor(() => !slug.IsStunned(), 10.0f);
		Run("wait 1.5");
		ThrowAt(slug.transform.position);
		Run("wait 0.5");
		Assert.True(slug.IsStunned());
		Assert.Null(Shiny.CarryItem);
	}

	[Fact]
	public void AStunnedSlugGetsUpAfterItsStunTimeAndIgnoresStunsMeanwhile()
	{
		StartLevel("World02-01");
		EnemySlug slug = GameObject.Find("Slug").GetComponent<EnemySlug>();
		// Waits out the stun that follows its attack on the pup, then stuns it while it crawls.
		WaitFor(() => slug.IsStunned(), 3.0f);
		WaitFor(() => !slug.IsStunned(), 10.0f);
		Run("wait 1");
		((IEnemy)slug).Stun();
		Run("wait 4");
		((IEnemy)slug).Stun();
		Run("wait 2.6");
		Assert.True(slug.IsStunned());
		Run("wait 0.5");
		Assert.False(slug.IsStunned());
	}

	[Fact]
	public void ASlugAlarmedMidCrawlCrawlsOnAfterItsAttack()
	{
		StartLevel("World02-01");
		EnemySlug slug = GameObject.Find("Slug").GetComponent<EnemySlug>();
		WaitFor(() => slug.IsStunned(), 3.0f);
		WaitFor(() => !slug.IsStunned(), 10.0f);
		// The player waits by its way back while it lies at its left end; as it crawls by, it stands up and attacks.
		TapWorld(new Vector3(80, 0, -3));
		WaitFor(() => slug.transform.position.x < 61.0f, 5.0f);
		TapWorld(new Vector3(71, 0, -22.5f));
		WaitFor(() => Shiny.Lives == 2, 5.0f);
		float x = slug.transform.position.x;
		Assert.InRange(x, 62.0f, 72.0f);
		TapWorld(new Vector3(20, 0, 10));
		Run("wait 4");
		Assert.True(slug.transform.position.x > x + 2.0f);
	}

	[Fact]
	public void TheWaspPatrolsShootsWhatItSeesAStoneStunsItAndAThornKillsIt()
	{
		StartLevel("World02-02");
		EnemyWasp wasp = GameObject.Find("Wasp").GetComponent<EnemyWasp>();
		Assert.True(wasp.transform.position.x > 75.0f);
		Assert.Equal(1, World.Instance.GetLostPups());

		TapWorld(new Vector3(58, 0, -14));
		WaitFor(() => Shiny.Lives == 2, 8.0f);
		Run("wait 0.5");
		ThrowAt(Shiny.Position + new Vector3(15, 0, 5));
		Run("wait 0.5");
		Assert.True(wasp.IsStunned());
		ThrowAt(Shiny.Position + new Vector3(15, 0, 5));
		Run("wait 0.5");
		Assert.True(wasp.IsDead());
		Run("wait 3");
		Assert.Equal(2, Shiny.Lives);
	}

	[Fact]
	public void APatrollingWaspThatSeesAPupAndThePlayerAtOnceShootsThePupFirst()
	{
		StartLevel("World02-02");
		EnemyWasp wasp = GameObject.Find("Wasp").GetComponent<EnemyWasp>();
		// The player waits behind the wasp at the end of its patrol and a pup lies behind it too: it turns to both.
		WaitFor(() => wasp.transform.position.x > 85.0f, 8.0f);
		TapWorld(new Vector3(75, 0, 10));
		WaitFor(() => wasp.transform.position.x > 94.0f, 3.0f);
		GameObject.Find("Pup2").transform.position = new Vector3(89, 0, 0);
		WaitFor(() => World.Instance.GetLostPups() == 2, 4.0f);
		Assert.True(wasp.animation.IsPlaying("shootpups_left"));
		WaitFor(() => Shiny.Lives == 2, 5.0f);
	}

	[Fact]
	public void AnAttackingWaspWithAPupAndThePlayerInReachShootsThePupFirst()
	{
		StartLevel("World02-02");
		EnemyWasp wasp = GameObject.Find("Wasp").GetComponent<EnemyWasp>();
		TapWorld(new Vector3(55, 0, 12));
		WaitFor(() => wasp.animation.IsPlaying("normal_to_aggressiveleft"), 10.0f);
		// A pup where the player stands comes into its reach together with the player.
		GameObject.Find("Pup2").transform.position = Shiny.Position;
		WaitFor(() => World.Instance.GetLostPups() == 2, 4.0f);
		Assert.True(wasp.animation.IsPlaying("shootpups_left"));
		Assert.Equal(3, Shiny.Lives);
		WaitFor(() => Shiny.Lives == 2, 3.0f);
	}

	[Fact]
	public void ARockOnLevelCollisionsHidesThePlayerFromTheWasp()
	{
		StartLevel("World02-02");
		Transform wasp = GameObject.Find("Wasp").transform;
		TapWorld(new Vector3(55, 0, 0));
		Run("wait 10");
		Assert.Equal(3, Shiny.Lives);
		Assert.Equal(0.0f, wasp.position.z);

		TapWorld(new Vector3(55, 0, 12));
		WaitFor(() => Shiny.Lives == 2, 10.0f);
	}

	[Fact]
	public void ParticleBurstsHitThePlayerPupsAndWhatCanDieInsideThem()
	{
		StartLevel("World02-05");
		GameObject beetle = GameObject.Find("Beetle");
		Assert.True(beetle.activeSelf);
		Assert.Equal(0, World.Instance.GetLostPups());
		WaitFor(() => !beetle.activeSelf, 3.0f);
		Assert.Equal(1, World.Instance.GetLostPups());

		TapWorld(new Vector3(108, 0, 0));
		Run("wait 4");
		Assert.Equal(3, Shiny.Lives);
		WaitFor(() => Shiny.Lives == 2, 3.0f);
	}

	[Fact]
	public void FarEnemyGroupsAreSwitchedOffAndOnAgainNearThePlayer()
	{
		StartLevel("World02-08");
		Assert.Null(GameObject.Find("Bug1"));
		Assert.Null(GameObject.Find("Bug2"));
		Assert.NotNull(GameObject.Find("Sentinel"));

		TapWorld(new Vector3(120, 0, -20));
		WaitFor(() => GameObject.Find("Bug1") != null && GameObject.Find("Bug2") != null, 6.0f);
		TapWorld(new Vector3(60, 0, -10));
		WaitFor(() => GameObject.Find("Bug1") == null && GameObject.Find("Bug2") == null, 6.0f);
	}

	[Fact]
	public void AGroupIsSwitchedOffOnlyWhenAllItsMembersAreAHundredUnitsAway()
	{
		StartLevel("World02-08");
		EnemySettings[] all = Array.ConvertAll(UnityEngine.Object.FindObjectsOfTypeIncludingAssets(typeof(EnemySettings)), o => (EnemySettings)o);
		GameObject bug1 = Array.Find(all, e => e.name == "Bug1").gameObject, bug2 = Array.Find(all, e => e.name == "Bug2").gameObject;
		bug1.transform.position = Shiny.Position + new Vector3(99, 0, 0);
		Run("wait 1.5");
		Assert.True(bug1.activeSelf && bug2.activeSelf);
		bug1.transform.position = Shiny.Position + new Vector3(101, 0, 0);
		Run("wait 1.5");
		Assert.False(bug1.activeSelf || bug2.activeSelf);
	}
}
