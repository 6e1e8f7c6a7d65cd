/*
 * Controls a boss fight with a state machine that advances when queued animations finish. Every
 * frame, Update moves three dynamic colliders (head, body, tail "objective") onto their bones,
 * counts down the timed return of the stone and heart items, places a target marker, and hurts the
 * player near the tail. SetState plays each state's animations and side effects on entry.
 * OnDynamicCollision picks a new state from whichever collider was struck. Animation events call
 * Shoot, OnAnimDropStoneEvent and CloseAttackHit. The head only takes damage while the stone is
 * marked dirty, and the third such head hit kills the boss. StartBoss begins the intro and needs
 * Start to have run first.
 */
using UnityEngine;

public class WaspQueen : MonoBehaviour
{
	/// <summary>
	/// Paths under this transform passed to FindChild. A missing bone leaves its field null, and
	/// the steps guarded on that bone are skipped.
	/// </summary>
	private const string WASPQUEEN_HEAD_BONE = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck";
	private const string WASPQUEEN_BODY_BONE = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Tail/Bip001 Tail1/Bip001 Tail2";
	private const string WASPQUEEN_STONE_BONE = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Tail/Bip001 Tail1/Bip001 Tail2/Bip001 Tail3/Bip001 Tail4/Bip001 Tail5/Bip001 Tail6/Bip001 Tail7/BoneStone";
	/// <summary>
	/// Seconds spent in IDLE before the next attack. SetState picks a shorter value after a hit or
	/// a blocked hit.
	/// </summary>
	private const float ATTACK_DELAY = 4.0f;
	private const float ATTACK_DELAY_AFTER_HIT = 1.0f;
	private const float ATTACK_DELAY_AFTER_HIT_BLOCK = 2.0f;

	Animation m_Animation;
	EWaspQueenState m_State = EWaspQueenState.START;
	/// <summary>
	/// -1 means nothing is pending. A positive value is counted down in Update, and the item
	/// appears once it reaches zero.
	/// </summary>
	float m_fStoneAppearDelayTime = -1.0f;
	float m_fHeartAppearDelayTime = -1.0f;
	Material m_EyesMaterial;
	public float m_CloseAttackDistance = 30.0f; // Distance where Body bone is closed to Player
	public float m_CloseAttackHeadDistance = 10.0f; // Distance where Head bone is closed to Player
	public float m_CloseAttackTailDistance = 5.0f; // Distance where Tail bone is closed to Player

	public DynamicColliderSettings m_HeadColliderSettings;
	public DynamicColliderSettings m_BodyColliderSettings;
	public DynamicColliderSettings m_ObjectiveColliderSettings;
	public GameObject m_GameObjectToLaunch;

	public Item m_StoneItem;
	public Item m_HeartItem;

	// Variables asociadas a los launchers de piedras
	public ObjectLauncher[] m_StoneLaunchersGroupA;
	public ObjectLauncher[] m_StoneLaunchersGroupB;
	public GameObject m_SpawnPositionA;
	public GameObject m_SpawnPositionB;
	public GameObject m_SpawnPositionC;
	public GameObject m_SpawnPositionD;
	/// <summary>
	/// Delays indexed by spawn position. The array is chosen by the active launcher group.
	/// </summary>
	public float[] m_SpawnPositionDelaysGroupA;
	public float[] m_SpawnPositionDelaysGroupB;

	// Bones
	private Transform m_HeadBone;
	Transform m_BodyBone;
	Transform m_StoneBone;

	// Dynamic Colliders
	DynamicCollider m_HeadCollider;
	DynamicCollider m_BodyCollider;
	DynamicCollider m_ObjectiveCollider;
	float m_fAttackDelayTime;
	int m_iNumAttacks;
	/// <summary>
	/// Mirrors the stone's texture offset (set in ChangeStoneMaterial). While true, head hits
	/// damage the boss and the venom effect plays.
	/// </summary>
	bool m_bDirtyStone;

	int m_iHits;
	bool m_bGetAngry;
	/// <summary>
	/// Flips between 0 and 1 on each ANGRY. Since it starts at 0, the first ANGRY turns on group B.
	/// </summary>
	int m_iStonesGroup = 0;
	int m_iRandomStoneSpawnPosition;
	int m_iRandomHeartSpawnPosition;

	private GameCamera m_GameCameraScript;
	private PlayerControl m_PlayerScript;

	public GameObject m_TriggerAfterCombat;
	public AudioClip m_BossMusic;

	private ParticleSystem m_StoneBossVenomParticle;
	private ParticleSystem m_ObjectiveParticle;

	private SoundSource m_SoundSource;

	/// <summary>
	/// Cleared when the launch prefab fails the check in Start, after which Shoot does nothing.
	/// </summary>
	private bool m_bOk = true;

	// =================================================================
	void Start()
	{
		Renderer[] rendererComponents = GetComponentsInChildren<Renderer>();

		// Get eye materials
		foreach (Renderer renderer in rendererComponents)
		{
			foreach (Material mat in renderer.materials)
			{
				DebugTools.LogInfo(mat.name);
				if (mat.name.Contains("WaspQueenEye"))
				{
					DebugTools.LogInfo("Eyes material found!");
					m_EyesMaterial = mat;
					break;
				}
			}

			// Ends the outer loop once an eye material has been found.
			if (m_EyesMaterial != null)
			{
				break;
			}
		}

		DebugTools.Assert(m_EyesMaterial != null, "WaspQueen eyes material not found!. Name expected: WaspQueenEye");

		// Get bones
		m_HeadBone = transform.FindChild(WASPQUEEN_HEAD_BONE);
		m_BodyBone = transform.FindChild(WASPQUEEN_BODY_BONE);
		m_StoneBone = transform.FindChild(WASPQUEEN_STONE_BONE);

		// Create dynamic colliders
		m_HeadCollider = gameObject.AddComponent<DynamicCollider>();
		m_HeadCollider.Create(EDynamicColliderType.BOX);
		m_HeadCollider.ChangeBoxColliderSettings(m_HeadColliderSettings);

		m_BodyCollider = gameObject.AddComponent<DynamicCollider>();
		m_BodyCollider.Create(EDynamicColliderType.BOX);
		m_BodyCollider.ChangeBoxColliderSettings(m_BodyColliderSettings);

		m_ObjectiveCollider = gameObject.AddComponent<DynamicCollider>();
		m_ObjectiveCollider.Create(EDynamicColliderType.BOX);
		m_ObjectiveCollider.ChangeBoxColliderSettings(m_ObjectiveColliderSettings);

		// The pool is filled with 10 copies only when the prefab has both required components.
		if (m_GameObjectToLaunch != null && m_GameObjectToLaunch.GetComponent<PoolableObject>() != null && m_GameObjectToLaunch.GetComponent<LaunchableObject>() != null)
		{
			PoolManager.Instance.Fill(m_GameObjectToLaunch, 10);
		}
		else
		{
			DebugTools.LogError("ObjectLauncher [" + name + "] - Selected GameObject is not valid. Check that it's a PoolableObject and LaunchableObject");
			m_bOk = false;
		}

		if (m_StoneItem != null)
		{
			m_StoneItem.ResetItem();
			// The venom effect is parented to the stone so it moves with it. It stays stopped
			// until Update sees a dirty stone.
			GameObject venomParticleGO = (GameObject)Instantiate(Resources.Load("LeakVenomParticle"));
			venomParticleGO.transform.position = m_StoneItem.transform.position;
			venomParticleGO.transform.parent = m_StoneItem.transform;
			m_StoneBossVenomParticle = venomParticleGO.GetComponent<ParticleSystem>();
			if (m_StoneBossVenomParticle != null)
			{
				m_StoneBossVenomParticle.Stop(true);
			}
		}

		if (m_StoneBone != null)
		{
			// A second venom effect follows the tail bone. No field refers to it.
			GameObject venomParticleGO = (GameObject)Instantiate(Resources.Load("LeakVenomParticle"));
			venomParticleGO.transform.position = m_StoneBone.transform.position;
			venomParticleGO.transform.parent = m_StoneBone.transform;
		}

		GameObject targetGO = (GameObject)Instantiate(Resources.Load("BossTarget"));
		m_ObjectiveParticle = targetGO.GetComponent<ParticleSystem>();

		// Both launcher groups stay off until the first ANGRY.
		ActivateDeactivateLaunchers(false, false);

		if (m_HeartItem != null)
		{
			m_HeartItem.ResetItem();
		}

		if (m_TriggerAfterCombat != null)
		{
			// Kept inactive until SetState enters DEAD.
			m_TriggerAfterCombat.SetActiveRecursively(false);
		}

		m_GameCameraScript = Camera.main.GetComponent<GameCamera>();
		m_PlayerScript = World.Instance.GetPlayerScript();

		m_Animation = GetComponent<Animation>();
		// Delay before the first attack once IDLE is reached.
		m_fAttackDelayTime = ATTACK_DELAY;

		m_SoundSource = GetComponent<SoundSource>();
	}

	// =====================================================================
	void Update()
	{
		if (World.isLoaded == false)
		{
			return;
		}

		if (m_HeadCollider != null && m_HeadBone != null)
		{
			m_HeadCollider.ChangeBoxColliderSettings(m_HeadColliderSettings, m_HeadBone.position);
		}

		if (m_BodyCollider != null && m_BodyBone != null)
		{
			m_BodyCollider.ChangeBoxColliderSettings(m_BodyColliderSettings, m_BodyBone.position);
		}

		// While HIT_BLOCK lasts, the objective collider stops following the tail bone.
		if (m_ObjectiveCollider != null && m_BodyBone != null && m_State != EWaspQueenState.HIT_BLOCK)
		{
			m_ObjectiveCollider.ChangeBoxColliderSettings(m_ObjectiveColliderSettings, m_StoneBone.position);
		}

		// Stone comes out 
		if (m_StoneItem != null && m_fStoneAppearDelayTime > 0.0f)
		{
			m_fStoneAppearDelayTime -= Time.deltaTime;
			if (m_fStoneAppearDelayTime <= 0.0f)
			{
				m_fStoneAppearDelayTime = -1.0f;

				Vector3 l_vStartPos = Vector3.zero;
				if (m_iRandomStoneSpawnPosition == 0 && m_SpawnPositionA != null)
				{
					l_vStartPos = m_SpawnPositionA.transform.position;
				}
				else if (m_iRandomStoneSpawnPosition == 1 && m_SpawnPositionB != null)
				{
					l_vStartPos = m_SpawnPositionB.transform.position;
				}
				else if (m_iRandomStoneSpawnPosition == 2 && m_SpawnPositionC != null)
				{
					l_vStartPos = m_SpawnPositionC.transform.position;
				}
				else if (m_iRandomStoneSpawnPosition == 3 && m_SpawnPositionD != null)
				{
					l_vStartPos = m_SpawnPositionD.transform.position;
				}
				m_StoneItem.ChangeStartPos(l_vStartPos);

				ChangeStoneMaterial(true);
				m_StoneItem.Respawn();
			}
		}

		// Heart comes out 
		if (m_HeartItem != null && m_fHeartAppearDelayTime > 0.0f)
		{
			m_fHeartAppearDelayTime -= Time.deltaTime;
			if (m_fHeartAppearDelayTime <= 0.0f)
			{
				m_fHeartAppearDelayTime = -1.0f;

				Vector3 l_vStartPos = Vector3.zero;
				if (m_iRandomHeartSpawnPosition == 0 && m_SpawnPositionA != null)
				{
					l_vStartPos = m_SpawnPositionA.transform.position;
				}
				else if (m_iRandomHeartSpawnPosition == 1 && m_SpawnPositionB != null)
				{
					l_vStartPos = m_SpawnPositionB.transform.position;
				}
				else if (m_iRandomHeartSpawnPosition == 2 && m_SpawnPositionC != null)
				{
					l_vStartPos = m_SpawnPositionC.transform.position;
				}
				else if (m_iRandomHeartSpawnPosition == 3 && m_SpawnPositionD != null)
				{
					l_vStartPos = m_SpawnPositionD.transform.position;
				}
				// The heart uses the same spawn points, shifted 3.5 units along z.
				m_HeartItem.ChangeStartPos(l_vStartPos + new Vector3(0.0f, 0.0f, 3.5f));

				m_HeartItem.Respawn();
			}
		}

		// The marker is hidden while the stone's renderer is off. Otherwise it sits above the head
		// when the stone is dirty and above the tail bone when it is clean.
		if (m_ObjectiveParticle != null && m_HeadBone != null && m_StoneBone != null)
		{
			if (!m_StoneItem.renderer.enabled)
			{
				if (m_ObjectiveParticle.gameObject.active)
				{
					m_ObjectiveParticle.gameObject.SetActiveRecursively(false);
				}
			}
			else
			{
				if (!m_ObjectiveParticle.gameObject.active)
				{
					m_ObjectiveParticle.gameObject.SetActiveRecursively(true);
				}

				if (m_bDirtyStone)
				{
					m_ObjectiveParticle.transform.position = m_HeadBone.position + new Vector3(-2.0f, 5.0f, 0.0f);
				}
				else
				{
					m_ObjectiveParticle.transform.position = m_StoneBone.position + new Vector3(-1.0f, 3.0f, 0.0f);
				}
			}
		}

		// Tail bone intersects player
		if (m_StoneBone != null && m_State != EWaspQueenState.HIT_BLOCK)
		{
			// The bone's height is dropped so only the horizontal gap decides the hit. The player
			// is hit on every frame spent within m_CloseAttackTailDistance.
			Vector3 cloneStonePos = m_StoneBone.position;
			cloneStonePos.y = 0.0f;

			if (Vector3.Distance(cloneStonePos, m_PlayerScript.GhostPosition) <= m_CloseAttackTailDistance)
			{
				m_PlayerScript.Hit(gameObject, true, false);
			}
		}

        switch (m_State)
		{
			case EWaspQueenState.START:
			{
				// Waits until the intro clips queued by StartBoss have finished and idle is
				// playing, then hands control back to the player.
				if(m_Animation.IsPlaying("start_idle") == false && m_Animation.IsPlaying("start") == false && m_Animation.IsPlaying("idle"))
				{
					if(m_PlayerScript != null)
					{
						m_PlayerScript.UnlockControl();
					}

					if (m_GameCameraScript != null)
					{
						m_GameCameraScript.Offset = new Vector3(0.0f, 10.0f, 0.0f);
					}

					SetState(EWaspQueenState.IDLE);
					return;
				}
				break;
			}
			case EWaspQueenState.IDLE:
			{
                // A nearby player triggers a close attack before the timer is even checked. When
                // the timer runs out, a pending angry flag sends the boss into ANGRY once in place
                // of an attack.
                m_fAttackDelayTime -= Time.deltaTime;

				if (CheckCloseAttack())
				{
					SetState(EWaspQueenState.ATTACKING_CLOSE);
					return;
				}
				else if (m_fAttackDelayTime <= 0.0f)
				{
					if (m_bGetAngry)
					{
						m_bGetAngry = false;
						SetState(EWaspQueenState.ANGRY);
					}
					else
					{
						SetState(EWaspQueenState.ATTACKING);
					}
					return;
				}
				break;
			}
			case EWaspQueenState.ATTACKING:
			case EWaspQueenState.ATTACKING_CLOSE:
			case EWaspQueenState.LAUGHING:
			case EWaspQueenState.HIT:
			case EWaspQueenState.HIT_BLOCK:
			{
				// All of these states wait until every action clip is done and the queued idle is
				// playing. If an ATTACKING cycle ends with the stone not ready, the next timer
				// expiry goes to ANGRY.
				if (m_Animation.IsPlaying("laugh") == false 
					&& m_Animation.IsPlaying("hit") == false
					&& m_Animation.IsPlaying("hit_block") == false
					&& m_Animation.IsPlaying("attack") == false 
					&& m_Animation.IsPlaying("attack_b") == false 
					&& m_Animation.IsPlaying("close_attack") == false 
					&& m_Animation.IsPlaying("idle"))
				{
					if (m_State == EWaspQueenState.ATTACKING)
					{
						if (m_StoneItem.IsReady() == false)
						{
							m_bGetAngry = true;
						}
					}

					SetState(EWaspQueenState.IDLE);
					return;
				}
				break;
			}
			case EWaspQueenState.ANGRY:
			{
				if (m_Animation.IsPlaying("angry") == false && m_Animation.IsPlaying("idle"))
				{
					SetState(EWaspQueenState.IDLE);
					return;
				}
				break;
			}
		}

		// make sure stone is attached
		if (!m_StoneItem.renderer.enabled)
		{				
			if (m_State == EWaspQueenState.ANGRY)
			{
				// while angry, keep stone disabled until we're ready
			}
			else if (m_State == EWaspQueenState.HIT_BLOCK)
			{
				m_StoneItem.renderer.enabled = true;
				m_StoneItem.transform.position = m_StoneBone.transform.position;
				m_StoneItem.transform.parent = m_StoneBone.transform;
				ChangeStoneMaterial(false);
				m_StoneItem.ChangeStartPos(m_StoneItem.transform.position);
			}
		}
		// keep updating venom
		else if (m_StoneBossVenomParticle != null && m_StoneBossVenomParticle.gameObject.active)
		{
			// Venom plays while the stone is dirty, and is cleared and stopped once the stone is
			// clean.
			if (m_bDirtyStone && !m_StoneBossVenomParticle.isPlaying)
			{
				m_StoneBossVenomParticle.Play(true);
			}
			else if (!m_bDirtyStone && m_StoneBossVenomParticle.isPlaying)
			{
				m_StoneBossVenomParticle.Clear(true);
				m_StoneBossVenomParticle.Stop(true);
			}
		}
	}

	// =====================================================================
	void SetState(EWaspQueenState _eState)
	{
		// Any state change out of ANGRY turns both launcher groups off, so the launchers run only
		// while the angry clip plays.
		if (m_State == EWaspQueenState.ANGRY)
		{
			ActivateDeactivateLaunchers(false, false);
		}

		switch (_eState)
		{
			case EWaspQueenState.ANGRY:
			{
				m_Animation.Play("angry");
				m_Animation.PlayQueued("idle");

				// Get next group
				if (m_iStonesGroup == 0)
				{
					m_iStonesGroup = 1;
				}
				else
				{
					m_iStonesGroup = 0;
				}

				// Activate launcher on next group and deactivate on the other group
				ActivateDeactivateLaunchers(m_iStonesGroup == 0, m_iStonesGroup == 1);

				if (m_SoundSource != null)
				{
					m_SoundSource.PlaySoundFromList("GroundShake");
				}

				// Get random spawn positions
				m_iRandomStoneSpawnPosition = Random.Range(0, 3);
				int iNextRandom;
				do 
				{
					iNextRandom = Random.Range(0, 3);
					
				} while (iNextRandom == m_iRandomStoneSpawnPosition);
				m_iRandomHeartSpawnPosition = iNextRandom;

				// Set delays
				m_fStoneAppearDelayTime = (m_iStonesGroup == 0) ? m_SpawnPositionDelaysGroupA[m_iRandomStoneSpawnPosition] : m_SpawnPositionDelaysGroupB[m_iRandomStoneSpawnPosition];

				// Set heart delay
				if (m_HeartItem != null && !m_HeartItem.IsReady())
				{
					// A heart is scheduled only when the heart item is not already ready.
					m_fHeartAppearDelayTime = (m_iStonesGroup == 0) ? m_SpawnPositionDelaysGroupA[m_iRandomHeartSpawnPosition] : m_SpawnPositionDelaysGroupB[m_iRandomHeartSpawnPosition];
				}
				
				break;
			}
            case EWaspQueenState.ATTACKING:
			{
				// The attack string grows with damage. With 0 hits it is one attack, with 1 hit
				// attack then attack_b, and with 2 hits attack, attack_b and attack.
				m_Animation.CrossFade("attack");
				if (m_iHits > 0)
				{
					m_Animation.PlayQueued("attack_b");
				}
				if (m_iHits > 1)
				{
					m_Animation.PlayQueued("attack");
				}
				m_Animation.PlayQueued("idle");
				m_iNumAttacks++;
				break;
			}
			case EWaspQueenState.ATTACKING_CLOSE:
			{
				m_Animation.CrossFade("close_attack");
				m_Animation.CrossFadeQueued("idle");

				if(m_SoundSource != null)
				{
					m_SoundSource.PlaySoundFromList("Attack");
				}
				break;
			}
			case EWaspQueenState.IDLE:
			{
				// m_State still holds the previous state here, because it is assigned at the end
				// of this method. For example, HIT followed by IDLE gives a 1 second delay.
				if (m_State == EWaspQueenState.HIT)
				{
					m_fAttackDelayTime = ATTACK_DELAY_AFTER_HIT;
				}
				else if (m_State == EWaspQueenState.HIT_BLOCK)
				{
					m_fAttackDelayTime = ATTACK_DELAY_AFTER_HIT_BLOCK;
				}
                else
                {
                    m_fAttackDelayTime = ATTACK_DELAY;
                }
				break;
			}
			case EWaspQueenState.HIT:
			{
				m_Animation.CrossFade("hit");
				m_Animation.CrossFadeQueued("idle");
				m_iHits++;
				ChangeEyesMaterial();
				break;
			}
			case EWaspQueenState.HIT_BLOCK:
			{
				m_Animation.CrossFade("hit_block");
				m_Animation.CrossFadeQueued("idle");

				if(m_SoundSource != null)
				{
					m_SoundSource.PlaySoundFromList("TailHitWithStone");
				}

				break;
			}
			case EWaspQueenState.LAUGHING:
			{
				m_Animation.CrossFade("laugh");
				m_Animation.CrossFadeQueued("idle");
				break;
			}
			case EWaspQueenState.DEAD:
			{
				m_Animation.CrossFade("dead");

				if(m_SoundSource != null)
				{
					m_SoundSource.PlaySoundFromList("Die");
				}

				// Update hands these settings to the colliders every frame, so zeroing their size
				// applies from then on.
				m_HeadColliderSettings.Size = Vector3.zero;
				m_BodyColliderSettings.Size = Vector3.zero;
				m_ObjectiveColliderSettings.Size = Vector3.zero;
				if (m_TriggerAfterCombat != null)
				{
					m_TriggerAfterCombat.SetActiveRecursively(true);
				}
				break;
			}
		}

		// Assigned last so that the cases above can read the state being left.
		m_State = _eState;
	}

	// ====================================================================
	void OnDynamicCollision(GameObject _CollidedGO)
	{
		// Any object named exactly Shiny is ignored.
		if (_CollidedGO.name.CompareTo("Shiny") == 0)
		{
			// Is usual the shiny colliding with this boss but ddons nothing
			return;
		}

		DebugTools.LogInfo("Collision with WaspQueen!");

		// The splash appears for any collision while the stone is dirty, whichever collider was
		// struck.
		if (m_bDirtyStone && m_StoneItem != null)
		{
			// Venom explosion on hit
			PoolManager.Instance.InstantiateObject(Resources.Load("VenomSplashParticle"), m_StoneItem.transform.position + new Vector3(0.0f, 5.0f, 0.0f), Quaternion.identity, true);
		}

		// Checked in order head, body, objective, and only the first collider reporting a
		// collision is handled.
		if (m_HeadCollider != null && m_HeadCollider.HasCollision())
		{
			DebugTools.LogInfo("Collision with Head!");
			if (m_bDirtyStone)
			{
				// m_iHits counts earlier HIT entries. A dirty head hit at 0 or 1 hits gives HIT,
				// and at 2 hits gives DEAD.
				if (m_iHits >= 2)
				{
					SetState(EWaspQueenState.DEAD);
				}
				else
				{
					SetState(EWaspQueenState.HIT);
				}
			}
			else if (m_State == EWaspQueenState.IDLE)
			{
				SetState(EWaspQueenState.LAUGHING);
			}
		}
		else if (m_BodyCollider != null && m_BodyCollider.HasCollision())
		{
			DebugTools.LogInfo("Collision with Body!");
			if (m_State == EWaspQueenState.IDLE)
			{
				SetState(EWaspQueenState.LAUGHING);
			}
		}
		else if (m_ObjectiveCollider != null && m_ObjectiveCollider.HasCollision())
		{
			DebugTools.LogInfo("Collision with Objective!");
			// An objective hit enters HIT_BLOCK from any state.
			SetState(EWaspQueenState.HIT_BLOCK);
		}
	}

	// ====================================================================
	private void ChangeStoneMaterial(bool _bDefault)
	{
		for (int i = 0; i < m_StoneItem.renderer.materials.Length; ++i)
		{
			// An offset of 0 shows the clean texture and 0.5 the dirty one. The flag below is set
			// to match.
			m_StoneItem.renderer.materials[i].SetTextureOffset("_MainTex", new Vector2(_bDefault ? 0.0f : 0.5f, 0.0f));
		}
		m_bDirtyStone = !_bDefault;
	}

	// ====================================================================
	private void ChangeEyesMaterial()
	{
		// The eyes shift 0.3 per hit: 0.3 after one hit, 0.6 after two.
		float offset = 0.3f * m_iHits;
		m_EyesMaterial.SetTextureOffset("_MainTex", new Vector2(offset, 0.0f));
	}

	// ===================================================================
	private void ActivateDeactivateLaunchers(bool _bGroupAActive, bool _bGroupBActive)
	{
		// Every launcher's enabled flag is set, but ResetLauncher runs only for the group being
		// switched on.
		for (int i = 0; i < m_StoneLaunchersGroupA.Length; i++)
		{
			m_StoneLaunchersGroupA[i].enabled = _bGroupAActive;
			if (_bGroupAActive)
			{
				m_StoneLaunchersGroupA[i].ResetLauncher();
			}
		}

		for (int i = 0; i < m_StoneLaunchersGroupB.Length; i++)
		{
			m_StoneLaunchersGroupB[i].enabled = _bGroupBActive;
			if (_bGroupBActive)
			{
				m_StoneLaunchersGroupB[i].ResetLauncher();
			}
		}
	}

	void OnDrawGizmos()
	{
		if (m_BodyBone != null && m_HeadBone != null && m_StoneBone != null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere(m_BodyBone.position, m_CloseAttackDistance);
			Gizmos.DrawWireSphere(m_HeadBone.position, m_CloseAttackHeadDistance);
			Gizmos.DrawWireSphere(m_StoneBone.position, m_CloseAttackTailDistance);
		}
	}

	bool CheckCloseAttack()
	{
		Vector3 cloneBodyPos = m_BodyBone.position;
		cloneBodyPos.y = 0.0f;

		Vector3 cloneHeadPos = m_HeadBone.position;
		cloneHeadPos.y = 0.0f;

		// The player counts as close when in range of either the body or the head, measured
		// horizontally.
		if (Vector3.Distance(cloneBodyPos, m_PlayerScript.GhostPosition) <= m_CloseAttackDistance || Vector3.Distance(cloneHeadPos, m_PlayerScript.GhostPosition) <= m_CloseAttackHeadDistance)
		{
			return true;
		}
		return false;
	}

	public void Shoot()
	{
		if (m_bOk)
		{
			DebugTools.LogInfo("Shooting!");

			// The projectile is taken from the pool at the tail bone's ground position, turned -90
			// degrees about Y from the bone's rotation.
			Vector3 cloneStonePos = m_StoneBone.position;
			cloneStonePos.y = 0.0f;

			PoolManager.Instance.InstantiateObject(m_GameObjectToLaunch, cloneStonePos, m_StoneBone.rotation * Quaternion.Euler(0.0f, -90.0f, 0.0f), true);

			if (m_SoundSource != null)
			{
				m_SoundSource.PlaySoundFromList("Shoot");
			}
		}
	}

	// Balanced with animation!
	public void OnAnimDropStoneEvent()
	{
		// Acts only while the stone is still parented to the tail bone. It is detached, dropped to
		// y 0 and respawned there.
		if (m_StoneItem != null && m_StoneItem.transform.parent != null && m_StoneItem.transform.parent == m_StoneBone.transform)
		{
			m_StoneItem.transform.parent = null;
			Vector3 clonePos = m_StoneItem.transform.position;
			clonePos.y = 0.0f;
			m_StoneItem.ChangeStartPos(clonePos);
			m_StoneItem.Respawn();
		}
	}

	// Balanced with animation!
	public void OnShakeCameraEvent(float _fIntensity)
	{
		if (m_GameCameraScript != null)
		{
			m_GameCameraScript.Shake(_fIntensity, 1.0f);
		}
	}

	public void StartBoss()
	{
        // Does nothing until World and GlobalManager are loaded. The queued idle is what the START
        // case waits for before unlocking the player.
        if (World.isLoaded == false || GlobalManager.isLoaded == false)
        {
            return;
        }

		m_Animation.CrossFade("start");
		m_Animation.CrossFadeQueued("idle");
		if (m_PlayerScript != null)
		{
			m_PlayerScript.ForceFace("fear");
			m_PlayerScript.ForceStop(true, true);
			m_PlayerScript.LockControl(true, true, true);
		}
		if (m_BossMusic != null)
		{
			GlobalManager.Instance.PlayMusic(m_BossMusic);
		}
	}

	// Balanced with animation!
	public void CloseAttackHit()
	{
		// The animation event applies the same range test as entering ATTACKING_CLOSE, so the
		// player can move out of range in time.
		if(CheckCloseAttack())
		{
			m_PlayerScript.Hit(gameObject, true, false);
		}
	}

	public void OnPlaySoundFromList(string _soundListName)
	{
		if(m_SoundSource != null)
		{
			m_SoundSource.PlaySoundFromList(_soundListName);
		}
	}
}
