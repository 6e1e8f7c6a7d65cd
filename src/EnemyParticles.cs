/*
 * A repeating particle hazard: a child particle system plays in cycles, with a start delay and a
 * pause between cycles, and while it plays it hits the player or any pup standing inside the box
 * that GetParticleBounds measures. Start stops the system and hands the offset and scale to
 * GetParticleBounds. Update copies the measured box every frame, so CheckBounds is only as fresh
 * as the last Update. As an IEnemy it can never be stunned or killed.
 */
using UnityEngine;

// This script should be used in combination with an attached GetParticleBounds
[RequireComponent(typeof(GetParticleBounds))]
[AddComponentMenu("Scripts/Enemies/Particles")]
public class EnemyParticles : MonoBehaviour, IEnemy
{
	public Vector3 m_Offset = Vector3.zero;
	public Vector3 m_Scale = Vector3.one;
	public float m_StartDelay;
	public float m_LoopDelay = 5.0f;
	private EnemySettings m_Settings;
	private GetParticleBounds m_GetBounds;
	private PlayerControl m_PlayerScript;
	private ParticleSystem m_ParticleSystem;
	private float m_fDelayTimer;
	/// <summary>
	/// Zero-sized until an Update gets past its early returns and copies the measured center and
	/// size.
	/// </summary>
	private Bounds m_CheckBounds = new Bounds(Vector3.zero, Vector3.zero);
	public Bounds CheckBounds { get { return m_CheckBounds; } }

	// ========================================================
	void Start()
	{
		m_Settings = GetComponent<EnemySettings>();
		m_GetBounds = GetComponent<GetParticleBounds>();
		m_ParticleSystem = GetComponentInChildren<ParticleSystem>();
		if (m_ParticleSystem != null)
		{
			// Stopping here sends the first Update into the not-playing branch, so the start delay
			// runs before the first burst.
			m_ParticleSystem.Stop(true);
		}
		m_PlayerScript = World.Instance.GetPlayerScript();

		if (m_GetBounds != null)
		{
			m_GetBounds.Offset = m_Offset;
			m_GetBounds.Scale = m_Scale;
		}

		// With m_StartDelay 2, the first burst plays about two seconds after the level is loaded.
		m_fDelayTimer = m_StartDelay;

		World.Instance.RegisterEnemy(this);
	}

	// ========================================================
	void Update()
	{
		if (GlobalManager.Instance.IsLoading())
		{
			return;
		}

		if (m_GetBounds == null || m_PlayerScript == null || m_ParticleSystem == null)
		{
			return;
		}

		m_CheckBounds.center = m_GetBounds.Center;
		m_CheckBounds.size = m_GetBounds.Size;

		// The timer only counts while the system is stopped and is reset when Play is called. With
		// m_LoopDelay 5, each burst begins five seconds after the previous one ends.
		if (m_ParticleSystem.isPlaying == false)
		{
			if (m_fDelayTimer > 0.0f)
			{
				m_fDelayTimer -= Time.deltaTime;
			}
			else
			{
				m_fDelayTimer = m_LoopDelay;
				m_ParticleSystem.gameObject.SetActiveRecursively(true);
				m_ParticleSystem.Play(true);
			}
		}
		else
		{
			// Hits are tested every frame while particles play, so a target inside the box is hit
			// on each of those frames.
			if (CheckBounds.Contains(m_PlayerScript.GhostPosition))
			{
				m_Settings.HitPlayer();
			}
			Pup[] pups = World.Instance.GetShinyPups();
			for (int i = 0; i < pups.Length; i++)
			{
				if (CheckBounds.Contains(pups[i].GhostPosition))
				{
					pups[i].Hit();
				}
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;

		if (m_GetBounds != null)
		{
			Gizmos.DrawWireCube(m_GetBounds.Center, m_GetBounds.Size);
		}
	}

	public bool CheckHitWith(GameObject _GO)
	{
		if (_GO != null)
		{
			// This uses the object's transform position against the box from the last Update.
			return CheckBounds.Contains(_GO.transform.position);
		}
		return false;
	}

	public void Stun() { /* Do nothing */ }

	public bool CanBeStunned()
	{
		return false;
	}

	public bool IsStunned()
	{
		return false;
	}

	public void Kill() { /* Do nothing */ }

	public bool CanBeKilled()
	{
		return false;
	}

	public bool IsDead()
	{
		return false;
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public EnemySettings GetSettings()
	{
		return m_Settings;
	}

	public EEnemyType EnemyType
	{
		get { return EEnemyType.PARTICLE; }
	}
}
