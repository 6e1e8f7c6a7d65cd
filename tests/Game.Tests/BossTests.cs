using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

public class BossTests : GameTest
{
	string Music { get { return GlobalManager.Instance.GetComponent<AudioSource>().clip.name; } }


	static GameObject Get(string _name) { return GameObject.Find(_name); }

	void WaitFor(System.Func<bool> _until, float _seconds, [CallerLineNumber] int _line = 0)
	{
		for (int i = 0; i < _seconds * 30 && !_until(); i++) m_Player.Frames(1);
		Assert.True(_until(), "still waiting after " + _seconds + " s (line " + _line + ")");
	}

	static bool Lying(string _stone)
	{
		GameObject go = Get(_stone);
		return go != null && go.GetComponent<Item>().IsReady() && !go.GetComponent<ThrowableItem>().IsThrown() && go.transform.parent == null;
	}

	/// <summary>Flies to the first of the stones that lies there and waits until it is carried.</summary>
	void TakeStone(params string[] _stones)
	{
		WaitFor(() => _stones.Any(Lying), 5);
		GameObject stone = Get(_stones.First(Lying));
		TapWorld(stone.transform.position);
		WaitFor(() => Shiny.CarryItem != null && Shiny.CarryItem.gameObject == stone, 3);
	}

	/// <summary>Aims with a drag from the player to the target and lets the throw go.</summary>
	void ThrowAt(Vector3 _target)
	{
		Vector3 from = Camera.main.WorldToScreenPoint(Shiny.Position);
		Vector3 to = Camera.main.WorldToScreenPoint(_target);
		m_Player.Drag(from.x, from.y, to.x, to.y);
		m_Player.Wait(0.5f);
	}

	/// <summary>Stands aside the piece, toward the middle of the centipede's loop, and throws at it.</summary>
	void ThrowAtPiece(Transform _piece, Transform _before, Transform _after)
	{
		Vector3 along = _after.position - _before.position;
		Vector3 side = new Vector3(-along.z, 0, along.x).normalized;
		if (Vector3.Dot(side, new Vector3(80, 0, 0) - _piece.position) < 0) side = -side;
		TapWorld(_piece.position + side * 15);
		m_Player.Wait(1.0f);
		ThrowAt(_piece.position);
		m_Player.Wait(0.5f);
	}

	[Fact]
	public void TheCentipedeComesApartPieceByPieceAndItsEndEnablesWhatFollows()
	{
		StartLevel("JapaneseGarden-FinalBoss");
		Transform[] pieces = new[] { "Head", "Body1", "Body2", "Body3", "Body4", "Body5", "Tail" }.Select(n => Get("Centipede/" + n).transform).ToArray();
		GameObject head = pieces[0].gameObject;
		NavMeshAgent crawl = head.GetComponent<NavMeshAgent>();
		Item heart = Get("Heart").GetComponent<Item>();
		TapWorld(Get("BossTrigger").transform.position);
		WaitFor(() => Music == "BossMusic", 3);
		m_Player.Wait(0.5f);

		// A stone at the resting head turns it over for a while; one at a body piece then takes that piece off.
		for (int n = 0; n < 40 && head.activeInHierarchy; n++)
		{
			if (!Shiny.IsCarryingItem())
			{
				foreach (string stone in new[] { "Stone1", "Stone2", "Stone3" })
					if (Lying(stone)) TakeStone(stone);
			}
			if (head.GetComponent<ComponentFollowPathMovement>().enabled)
			{
				WaitFor(() => crawl.velocity.magnitude > 0, 10);
				WaitFor(() => crawl.velocity.magnitude == 0, 10);
				ThrowAtPiece(pieces[0], pieces[1], pieces[0]);
				continue;
			}
			int i = System.Array.FindIndex(pieces, p => p.gameObject.activeSelf && p.name.StartsWith("Body"));
			int before = System.Array.FindLastIndex(pieces, i - 1, p => p.gameObject.activeSelf), after = System.Array.FindIndex(pieces, i + 1, p => p.gameObject.activeSelf);
			ThrowAtPiece(pieces[i], pieces[after], pieces[before]);
		}
		Assert.False(head.activeInHierarchy);
		Assert.True(Get("AfterCombat").activeSelf);
		// The fifth body hit drops the heart where that piece was.
		Assert.True(heart.IsReady());
		Assert.Equal(pieces[5].position, heart.transform.position);
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void ABodyHitCountsOnlyWhileTheCentipedesHeadIsDown()
	{
		StartLevel("JapaneseGarden-FinalBoss");
		GameObject body = Get("Centipede/Body3");
		body.SendMessage("OnHit", Get("Stone1"));
		m_Player.Frames(2);
		Assert.True(body.activeSelf);

		Get("Centipede/Head").SendMessage("OnHit", Get("Stone1"));
		m_Player.Wait(0.5f);
		body.SendMessage("OnHit", Get("Stone1"));
		m_Player.Frames(2);
		Assert.False(body.activeSelf);

		// Six seconds on the head is up again.
		m_Player.Wait(7.0f);
		Get("Centipede/Body4").SendMessage("OnHit", Get("Stone1"));
		m_Player.Frames(2);
		Assert.True(Get("Centipede/Body4").activeSelf);
	}

	[Fact]
	public void AReplayedCentipedeFightCountsItsBodyHitsAnew()
	{
		StartLevel("JapaneseGarden-FinalBoss");
		Get("Centipede/Head").SendMessage("OnHit", Get("Stone1"));
		m_Player.Wait(0.5f);
		Get("Centipede/Body3").SendMessage("OnHit", Get("Stone1"));
		m_Player.Frames(2);

		GlobalManager.Instance.LoadLevel("JapaneseGarden-FinalBoss");
		Run("wait 7");
		Item heart = Get("Heart").GetComponent<Item>();
		Get("Centipede/Head").SendMessage("OnHit", Get("Stone1"));
		m_Player.Wait(0.5f);
		// Four body hits of this fight: the heart waits for the fifth.
		foreach (string body in new[] { "Body1", "Body2", "Body3", "Body4" })
		{
			Get("Centipede/" + body).SendMessage("OnHit", Get("Stone1"));
			m_Player.Frames(2);
		}
		Assert.False(heart.IsReady());
	}

	[Fact]
	public void TheSporePlantAttacksAndBitesAndTheThirdStoneInItsMouthKillsIt()
	{
		StartLevel("World02-11");
		Animation boss = Get("SporePlantBoss").animation;
		ComponentCore plant = Get("SporePlant").GetComponent<ComponentCore>();
		Vector3 mouth = Get("SporePlantBoss/LaunchPosition").transform.position;
		TakeStone("Stone1", "Stone2");
		TapWorld(Get("BossTrigger").transform.position);
		WaitFor(() => boss.IsPlaying("open"), 3);
		Assert.False(Shiny.CanMove());
		Assert.Equal("BossMusic", Music);
		Assert.True(plant.Dying);
		WaitFor(() => Shiny.CanMove(), 2);

		// A stone in its mouth while it sleeps hits only its body.
		ThrowAt(mouth);
		WaitFor(() => boss.IsPlaying("hit"), 2);
		WaitFor(() => !plant.Dying, 10);

		// Too near, it bites.
		TapWorld(mouth);
		WaitFor(() => boss.IsPlaying("bite"), 2);
		WaitFor(() => Shiny.Lives == 2, 1);

		// During an attack a stone in its mouth damages it.
		for (int hit = 1; hit <= 3; hit++)
		{
			TakeStone("Stone1", "Stone2");
			TapWorld(new Vector3(45, 0, 0));
			WaitFor(() => boss.IsPlaying("loopattack"), 10);
			WaitFor(() => Get("Spore(Clone)") != null, 2);
			ThrowAt(mouth);
			WaitFor(() => boss.IsPlaying(hit < 3 ? "damage" : "dead"), 2);
		}
		WaitFor(() => Get("AfterCombat") != null, 1);
		Assert.True(plant.Dying);
		Assert.False(Logged("Error:"));
	}

	[Fact]
	public void TheWaspQueenLaughsAtACleanStoneAndFallsToTheThirdDirtyOne()
	{
		StartLevel("World03-11");
		Animation queen = Get("WaspQueen").animation;
		Item stone = Get("BossStone").GetComponent<Item>();
		Vector3 wait = new Vector3(70, 0, -10), spot = Get("StoneSpot").transform.position, near = new Vector3(98, 0, -23);
		Vector3 head = Get("WaspQueen/Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck").transform.position, tail = Get("BoneStone").transform.position;
		TapWorld(Get("BossTrigger").transform.position);
		WaitFor(() => queen.IsPlaying("start"), 3);
		Assert.False(Shiny.CanMove());
		Assert.Equal("BossMusic", Music);
		WaitFor(() => Shiny.CanMove(), 3);

		// Too near, her close attack hits.
		TapWorld(new Vector3(94, 0, -6));
		WaitFor(() => queen.IsPlaying("close_attack"), 2);
		WaitFor(() => Shiny.Lives == 2, 2);
		TapWorld(wait);

		// She shoots, then gets angry: the launchers drop rocks and her stone comes out, clean.
		WaitFor(() => Get("VenomShot(Clone)") != null, 10);
		WaitFor(() => queen.IsPlaying("angry"), 15);
		WaitFor(() => Get("FallingRock(Clone)") != null, 3);
		WaitFor(() => stone.IsReady(), 3);
		Assert.Equal(spot, stone.transform.position);
		TapWorld(spot);
		WaitFor(() => Shiny.IsCarryingItem(), 3);
		WaitFor(() => Shiny.Lives == 3, 2);	// her heart came out beside it
		WaitFor(() => queen.IsPlaying("idle"), 5);
		ThrowAt(head);
		WaitFor(() => queen.IsPlaying("laugh"), 2);

		// A clean stone at the stone of her tail sticks there, dirty; her attack drops it; thrown at her head it hits.
		for (int hit = 1; hit <= 3; hit++)
		{
			TapWorld(wait);
			WaitFor(() => stone.IsReady(), 30);
			TapWorld(spot);
			WaitFor(() => Shiny.IsCarryingItem(), 3);
			WaitFor(() => !queen.IsPlaying("angry"), 5);
			ThrowAt(tail);
			WaitFor(() => queen.IsPlaying("hit_block"), 2);
			Assert.Equal(tail, stone.transform.position);
			TapWorld(wait);
			WaitFor(() => stone.IsReady(), 30);
			TapWorld(near);
			WaitFor(() => Shiny.IsCarryingItem(), 3);
			ThrowAt(head);
			WaitFor(() => queen.IsPlaying(hit < 3 ? "hit" : "dead"), 2);
		}
		Assert.True(Get("AfterCombat").activeSelf);
		Assert.False(Logged("Error:"));
	}
}
