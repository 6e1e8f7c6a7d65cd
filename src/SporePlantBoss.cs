using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A state machine that starts in WAITING until StartBoss opens it. Three mouth hits during an
/// attack kill it.
/// </summary>
public class SporePlantBoss : MonoBehaviour
{
	public int 			m_ObjectsAtSameTime = 5;
	public float 		m_LaunchDelay = 3.0f;
	private List<ComponentCore> m_vComponentCore = new List<ComponentCore>();
	private bool		m_bFirstLaunch = true;
	private bool 		m_bInitializeBoss = true;
	private float 		m_fDelayOpenPlants = 1.5f;
	private bool 		m_bOpenPlants = true;
	private bool		m_bInitialResetPlants = true;
	
	#region Parameters Controls
	#region Public Variables
	public List<GameObject> m_SporePlants; // List of Spore Plants
	public float m_SleepTimeMin; // Minimum time that the boss is sleeping
	public float m_SleepTimeMax; // Maximum time that the boss is sleeping
	public float m_AttackTimeMin; // Minimum time that the boss is attacking
	public float m_AttackTimeMax; // Maximum time that the boss is attacking
	public GameObject m_LaunchPosition; // Position where is going to instantiate the object to launch
	public GameObject m_ObjectToLaunch; // Object to launch
	public float m_CloseAttackRadius; // Radius to bite
	public DynamicColliderSettings m_BodyColliderSettings; // Body collider settings
	public DynamicColliderSettings m_MouthColliderSettings; // Mouth collider settings
	public GameObject m_TriggerAfterCombat;
	public AudioClip m_BossMusic; // Boss music
	
	#endregion
	#region Private Variables
	private float m_fAttackTime; // Private counter in seconds of boss Attacking
	private float m_fSleepTime; // Private counter in seconds of boss Sleeping
	private float m_fLaunchDelayTimer;
	private List<GameObject> m_vLaunchedObjects = new List<GameObject>(); // Objetects in scene at this moment
	private int m_iHits = 0; // Number of hits in mouth
	private float m_fDelayIncrease = 0;
	
	private DynamicCollider m_BodyCollider; // Reference of Boss Body Collider
	private DynamicCollider m_MouthCollider; // Reference of Boss Mouth collider
	private Animation m_Animation; // Reference of the animation component
	private PlayerControl m_PlayerScript;
	private EnemySettings m_EnemySettings; // Reference of the enemy settings script
	private DynamicColliderSettings m_MouthColliderSettingsDefault = new DynamicColliderSettings();
	
	private ParticleSystem m_SmokeBossParticle1; // Particle Emitter of the smoke coming from boss mouth
	private ParticleSystem m_SmokeBossParticle2; // Particle Emitter of the smoke coming from boss mouth
	private ParticleSystem m_SmokeBossParticle3; // Particle Emitter of the smoke coming from boss mouth
	private ParticleSystem m_SmokeBossParticle4; // Particle Emitter of the smoke coming from boss mouth
	private ParticleSystem m_HitBossPlantParticle; // Particle Emitter of the particle coming from boss mouth
	private ParticleSystem m_GradientParticles; // Particle Emitter of little particles on light
	private ParticleSystem m_TargetParticlesMouth;

	private Transform m_SmokeBone1; // Reference of the transform component of the bone of the smoke position
	private Transform m_SmokeBone2; // Reference of the transform component of the bone of the smoke position
	private Transform m_SmokeBone3; // Reference of the transform component of the bone of the smoke position
	private Transform m_SmokeBone4; // Reference of the transform component of the bone of the smoke position
	
	private Transform m_HitBone; // Reference of the transform component of the bone of the hit position
	private ESporePlantBossState m_State = ESporePlantBossState.WAITING; // Enum of the boss state machine
	private SoundSource m_SoundSource;
	#endregion
	#endregion
	
	#region STRINGS
	private const string SMOKE_BONE1 = "BoneLookAt/Box002/Box003/Box004/BoneParticula01"; // Bone where the smoke is going to go out
	private const string SMOKE_BONE2 = "BoneLookAt/Box002/Box003/Box004/BoneParticula02"; // Bone where the smoke is going to go out
	private const string SMOKE_BONE3 = "BoneLookAt/Box002/Box003/Box004/BoneParticula03"; // Bone where the smoke is going to go out
	private const string SMOKE_BONE4 = "BoneLookAt/Box002/Box003/Box004/BoneParticula04"; // Bone where the smoke is going to go out
	private const string HIT_BONE = "BoneLookAt/Box002/Box003"; // Bone where the hit is going to be
	#endregion
	
	#region Monobehaviours Methods
	/// <summary>
	/// Use this for initialization
	/// </summary>
	private void Start () 
	{
		// Getting Components
		m_Animation = GetComponentInChildren<Animation>(); // Get the animation component
		// The plant and core lists must keep matching indexes. Any change to m_SporePlants after
		// Start leaves them out of step.
		if(m_SporePlants != null)
		{
			for(int i = 0;i < m_SporePlants.Count;++i)
			{
				m_vComponentCore.Add(m_SporePlants[i].GetComponent<ComponentCore>());
			}
		}
		SetState(ESporePlantBossState.WAITING); // The boss starts on waiting state
		
		m_BodyCollider = gameObject.AddComponent<DynamicCollider>(); // Add body collider
		m_BodyCollider.Create(EDynamicColliderType.BOX); // Set Box Collider
		m_BodyCollider.ChangeBoxColliderSettings(m_BodyColliderSettings); // Change body collider settings with inspector settings
		
		m_MouthCollider = gameObject.AddComponent<DynamicCollider>(); // Add mouth collider
		m_MouthCollider.Create(EDynamicColliderType.BOX); // Set box collider
		m_MouthCollider.ChangeBoxColliderSettings(m_MouthColliderSettings); // Change mouth collider settings with inspector settings
		// Keep the inspector mouth size, because IDLE and DEAD shrink the mouth collider to zero
		// and INITIALIZE_ATTACK restores it from this copy.
		m_MouthColliderSettingsDefault.Size = m_MouthColliderSettings.Size;
		
		if(m_LaunchPosition == null)
			m_LaunchPosition = gameObject; // If position is null, set to boss position
		
		
		if(m_ObjectToLaunch != null && m_ObjectToLaunch.GetComponent<PoolableObject>() != null)
		{
			// The pool is prefilled with exactly m_ObjectsAtSameTime projectiles, the most that
			// can be active at once.
			PoolManager.Instance.Fill(m_ObjectToLaunch, m_ObjectsAtSameTime);	
		}
		else
		{
			DebugTools.LogError(m_ObjectToLaunch + "is null or isn't poolable");
		}
		
		m_fLaunchDelayTimer = m_LaunchDelay; // Set Timer to launch delay
		if(m_TriggerAfterCombat != null)
			m_TriggerAfterCombat.SetActiveRecursively(false);
		
		#region Transform Settings
		m_PlayerScript = World.Instance.GetPlayerScript();
		
		m_SmokeBone1 = transform.FindChild(SMOKE_BONE1); // Get Bone transform 1
		DebugTools.Assert(m_SmokeBone1 != null, "Spore Plant Boss BoneLookAt/Box002/Box003/Box004/BoneParticula01 not found!!! PLEASE CHECK!");
		
		m_SmokeBone2 = transform.FindChild(SMOKE_BONE2); // Get Bone transform 2
		DebugTools.Assert(m_SmokeBone2 != null, "Spore Plant Boss BoneLookAt/Box002/Box003/Box004/BoneParticula02 not found!!! PLEASE CHECK!");
		
		m_SmokeBone3 = transform.FindChild(SMOKE_BONE3); // Get Bone transform 3
		DebugTools.Assert(m_SmokeBone3 != null, "Spore Plant Boss BoneLookAt/Box002/Box003/Box004/BoneParticula03 not found!!! PLEASE CHECK!");
		
		m_SmokeBone4 = transform.FindChild(SMOKE_BONE4); // Get Bone transform 4
		DebugTools.Assert(m_SmokeBone4 != null, "Spore Plant Boss BoneLookAt/Box002/Box003/Box004/BoneParticula04 not found!!! PLEASE CHECK!");
		
		m_HitBone = transform.FindChild(HIT_BONE); // Get Bone transform
		DebugTools.Assert(m_HitBone != null, "Spore Plant Boss BoneLookAt/Box002/Box003 not found!!! PLEASE CHECK!");

		Transform particle = transform.FindChild("GradientParticles");
		if(particle != null)
		{
			m_GradientParticles = particle.GetComponent<ParticleSystem>(); // Get gradient particles
		}
		
		GameObject smokeGO1 = (GameObject)Instantiate(Resources.Load("SmokeBossParticle")); // Instantiate smoke particle object
		m_SmokeBossParticle1 = smokeGO1.GetComponent<ParticleSystem>(); // Get Reference from it in the script
		if(m_SmokeBossParticle1 != null)
		{
			m_SmokeBossParticle1.transform.localPosition = m_SmokeBone1.position; // Set the smoke in the bone position
			m_SmokeBossParticle1.transform.parent = transform;
		}

		GameObject smokeGO2 = (GameObject)Instantiate(Resources.Load("SmokeBossParticle")); // Instantiate smoke particle object
		m_SmokeBossParticle2 = smokeGO2.GetComponent<ParticleSystem>(); // Get Reference from it in the script
		if(m_SmokeBossParticle2 != null)
		{
			m_SmokeBossParticle2.transform.localPosition = m_SmokeBone2.position; // Set the smoke in the bone position
			m_SmokeBossParticle2.transform.parent = transform;
		}

		GameObject smokeGO3 = (GameObject)Instantiate(Resources.Load("SmokeBossParticle")); // Instantiate smoke particle object
		m_SmokeBossParticle3 = smokeGO3.GetComponent<ParticleSystem>(); // Get Reference from it in the script
		if(m_SmokeBossParticle3 != null)
		{
			m_SmokeBossParticle3.transform.localPosition = m_SmokeBone3.position; // Set the smoke in the bone position
			m_SmokeBossParticle3.transform.parent = transform;
		}

		GameObject smokeGO4 = (GameObject)Instantiate(Resources.Load("SmokeBossParticle")); // Instantiate smoke particle object
		m_SmokeBossParticle4 = smokeGO4.GetComponent<ParticleSystem>(); // Get Reference from it in the script
		if(m_SmokeBossParticle4 != null)
		{
			m_SmokeBossParticle4.transform.localPosition = m_SmokeBone4.position; // Set the smoke in the bone position
			m_SmokeBossParticle4.transform.parent = transform;
		}

		GameObject targetGO = (GameObject)Instantiate(Resources.Load("BossTarget")); // Instantiate target particle object
		m_TargetParticlesMouth = targetGO.GetComponent<ParticleSystem>(); // Get Reference from it in the script
		if(m_TargetParticlesMouth != null)
		{
			// The target marker sits 5 units left and 5 up from the boss origin, near the mouth.
			// It only plays during LOOP_ATTACK.
			m_TargetParticlesMouth.transform.position = transform.position + new Vector3(-5.0f, 5.0f, 0.0f); // Set the target near the mouth
			m_TargetParticlesMouth.transform.parent = transform;
			m_TargetParticlesMouth.Stop();
		}
		#endregion
		
		m_SoundSource = GetComponent<SoundSource>();
		
		// One hit particle is pooled up front for the mouth-hit effect.
		PoolManager.Instance.Fill(Resources.Load("HitBossPlantParticle"), 1);
	}
	
	/// <summary>
	/// Use this for update
	/// </summary>
	private void Update ()
	{
		if(!World.isLoaded)
			return;
		
		// In development builds only, F5 jumps straight to DEAD.
		if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.F5))
		{
			SetState(ESporePlantBossState.DEAD);
			return;
		}
		switch(m_State)
		{
		case ESporePlantBossState.WAITING:
			// On the first WAITING frame, every plant that isn't already dying is closed and sent
			// OnHit.
			if(m_bInitializeBoss)
			{
				if(m_SporePlants != null)
				{
					for(int i = 0;i < m_SporePlants.Count;++i)
					{
						// m_vComponentCore is filled in Start in the same order as m_SporePlants.
						// Index i refers to the same plant in both lists.
						if(m_SporePlants[i] != null && !m_vComponentCore[i].Dying)
						{
							m_SporePlants[i].animation.Play("sporeplant_closed");
							m_vComponentCore[i].SendMessage("OnHit",SendMessageOptions.DontRequireReceiver);
						}
					}
				}
				m_bInitializeBoss = false;
			}	
			
			// StartBoss queues "idle" after "open". The boss leaves WAITING only once that queued
			// clip starts.
			if(m_Animation != null && m_Animation.IsPlaying("idle")) // If the idle animation is playing
			{
				SetState(ESporePlantBossState.IDLE); // Set state to idle
			}
			break;
		case ESporePlantBossState.IDLE:
			// Plants stay closed for m_fDelayOpenPlants (1.5 s) of IDLE time before any are
			// opened. The timer is never refilled, so this happens only once.
			if(m_fDelayOpenPlants >= 0)
				m_fDelayOpenPlants-=Time.deltaTime;
			else
			{
				if(m_bOpenPlants)
				{
					if(m_SporePlants != null)
					{
						for(int i = 0;i < m_SporePlants.Count;++i)
						{
							if(m_SporePlants[i] != null && m_vComponentCore[i].Dying && !m_SporePlants[i].animation.IsPlaying("sporeplant_open"))
							{
								m_SporePlants[i].animation.Play("sporeplant_open");
							}
						}
					}
					m_bOpenPlants = false;
				}
				else if(m_bInitialResetPlants)
				{
					if(m_SporePlants != null)
					{
						for(int i = 0;i < m_SporePlants.Count;++i)
						{
							if(m_SporePlants[i] != null && m_vComponentCore[i].Dying && !m_SporePlants[i].animation.IsPlaying("sporeplant_open"))
							{
								m_SporePlants[i].SendMessage("OnReset",SendMessageOptions.DontRequireReceiver);
								// The flag clears only once at least one plant is reset. Until
								// then this branch retries every IDLE frame after the delay.
								m_bInitialResetPlants = false;
							}
						}
						
					}
				}
			}
			if(m_MouthColliderSettings != null && m_MouthCollider != null )	
			{
				// A zero-size mouth collider means mouth hits can only land while the boss is
				// attacking. This runs every IDLE frame.
				m_MouthColliderSettings.Size = Vector3.zero;
				m_MouthCollider.ChangeBoxColliderSettings(m_MouthColliderSettings);
			}
			if(Vector3.Distance(transform.position, World.Instance.GetPlayerScript().GhostPosition) <= m_CloseAttackRadius) // If the player is near the boss
			{
				SetState(ESporePlantBossState.BITE); // Set state to bite
			}
			else
			{
				
				if(m_fSleepTime > 0) // If the sleep time isn't 0 or lower, substract time
				{
					m_fSleepTime -= Time.deltaTime; 
				}
				else // If the sleep time is lower or 0, set state to initialize attack
				{
					SetState(ESporePlantBossState.INITIALIZE_ATTACK);
				}
			}
			break;
		case ESporePlantBossState.INITIALIZE_ATTACK:
			m_MouthColliderSettings.Size = m_MouthColliderSettingsDefault.Size;
			m_MouthCollider.ChangeBoxColliderSettings(m_MouthColliderSettings);
			if(!m_Animation.IsPlaying("iniattack")) // If the animation state is stopped
			{
				m_bFirstLaunch = true;
				SetState(ESporePlantBossState.LOOP_ATTACK); // Then, set state to loop attack
			}
			break;
		case ESporePlantBossState.LOOP_ATTACK:
			if(m_TargetParticlesMouth != null)
				m_TargetParticlesMouth.Play();
			
			// The first pass after INITIALIZE_ATTACK sets m_bFirstLaunch. That skips the
			// countdown, so the first projectile comes out at once.
			if(m_fLaunchDelayTimer >= 0 && !m_bFirstLaunch)
			{
				m_fLaunchDelayTimer-= Time.deltaTime;
				m_bFirstLaunch = false;
			}
			else
			{
				// Pooled objects count as live only while active. Returned ones stay in the list
				// but don't count against m_ObjectsAtSameTime.
				int iTempCount = 0;
				for(int i = 0; i < m_vLaunchedObjects.Count;++i)
				{
					if(m_vLaunchedObjects[i].active)
						++iTempCount;
				}
				// At the cap, no launch happens and the timer is not reset. The boss launches
				// again as soon as one slot frees.
				if(iTempCount < m_ObjectsAtSameTime)
				{
					// Each mouth hit shortens the launch interval by one second. With
					// m_LaunchDelay 3 and two hits, the next launch comes after 1 second.
					m_fLaunchDelayTimer = m_LaunchDelay - (m_fDelayIncrease);
					
					m_bFirstLaunch = false;
					
					if(m_SoundSource != null)
						m_SoundSource.PlaySoundFromList("Shoot");
					PoolableObject PO = PoolManager.Instance.InstantiateObject(m_ObjectToLaunch, m_LaunchPosition.transform.position, Quaternion.identity, true ) as PoolableObject; // Instantiate the object
					if(PO!=null)
					{
						// The pool hands back the same GameObjects, so Contains keeps each one
						// listed only once. The list never grows past the number of distinct
						// pooled instances.
						if(!m_vLaunchedObjects.Contains(PO.GetGameObject()))
							m_vLaunchedObjects.Add(PO.GetGameObject());
						Debug.Log(m_vLaunchedObjects.Count.ToString());
					}
				}
			}
			if(Vector3.Distance(transform.position, World.Instance.GetPlayerScript().GhostPosition) <= m_CloseAttackRadius) // If the player is in close range
			{
				if(m_TargetParticlesMouth != null)
					m_TargetParticlesMouth.Stop();
				SetState(ESporePlantBossState.BITE); // Set state to bite
			}
			else
			{
				// Attack Time
				if(m_fAttackTime >= 0) // If the attack time isn't 0 or lower, substract time
				{
					m_fAttackTime -= Time.deltaTime;
				}
				else // If the attack time is lower or 0, set state to end attack
				{
					if(m_TargetParticlesMouth != null)
						m_TargetParticlesMouth.Stop();
					SetState(ESporePlantBossState.END_ATTACK);
				}
			}
			break;
		case ESporePlantBossState.END_ATTACK:
			if(!m_Animation.IsPlaying("endattack")) // If the animation stops
			{
				SetState(ESporePlantBossState.IDLE); // Set state to idle
			}
			break;
		case ESporePlantBossState.DAMAGE:
			// Below three hits, the boss returns to IDLE after the damage animation ends. The
			// third hit goes to DEAD without waiting for the animation.
			if(!m_Animation.IsPlaying("damage") && m_iHits < 3) // If the animation stops and the boss hits are lower than 3
			{
				SetState(ESporePlantBossState.IDLE); // Set state idle
			}
			else if(m_iHits == 3) // If the boss hits is equal to 3
			{
				SetState(ESporePlantBossState.DEAD); // Set state to dead
			}
			break;
		case ESporePlantBossState.HIT:
			if(!m_Animation.IsPlaying("hit")) // If the animation stops
			{
				SetState(ESporePlantBossState.IDLE); // Set state to idle
			}
			break;
		case ESporePlantBossState.BITE:
			// This runs on every frame of the BITE state, not once per bite. PlayerControl.Hit is
			// called until the bite animation stops.
			World.Instance.GetPlayerScript().Hit(gameObject, true, false); // Hit player
			if(!m_Animation.IsPlaying("bite")) // If the animation stops
			{
				SetState(ESporePlantBossState.IDLE); // Set state to idle
			}
			break;
		case ESporePlantBossState.DEAD:
			// DEAD has no exit, so the trigger is reactivated on every later frame.
			if(m_TriggerAfterCombat != null)
				m_TriggerAfterCombat.SetActiveRecursively(true);
			break;
		}
	}
	#endregion
		
	#region Collider and State Methods
	/// <summary>
	/// Will be called if we has collision
	/// </summary>
	private void OnDynamicCollision(GameObject _CollidedGO)
	{
		// Collisions with the player are ignored here. Player damage comes from the BITE state
		// instead.
		if(_CollidedGO.CompareTag("Player"))
			return;
		DebugTools.LogInfo("Collision with SporeBoss!");
		/**** Body Collider ****/
		if(m_BodyCollider != null && m_BodyCollider.HasCollision() && m_State == ESporePlantBossState.IDLE)
		{
			DebugTools.LogInfo("Collision with Body!");
			SetState(ESporePlantBossState.HIT); // Set state to hit
		}
		/**** Mouth Collider ****/
		else if(m_MouthCollider!=null && m_MouthCollider.HasCollision())
		{
			// Mouth hits count only in the three attack states. Elsewhere the mouth collider is
			// zero-sized or the hit is ignored.
			if(m_State == ESporePlantBossState.LOOP_ATTACK || m_State == ESporePlantBossState.INITIALIZE_ATTACK || m_State == ESporePlantBossState.END_ATTACK)
			{
				DebugTools.LogInfo("Collision with Mouth!");
				m_iHits++; // Increment the hits counter
				m_fDelayIncrease++;
				
				if(m_TargetParticlesMouth!=null)
					m_TargetParticlesMouth.Stop();
				// Smoke plays on the first two hits only. The third hit leads straight to DEAD.
				if(m_iHits <= 2 ) // If the hits are 2 or fewer
				{
					if(m_SmokeBossParticle1 != null) // Ref to the emmiter component isn't null?
						m_SmokeBossParticle1.Play(); // Then play emmiting the smoke
					if(m_SmokeBossParticle2 != null) // Ref to the emmiter component isn't null?
						m_SmokeBossParticle2.Play(); // Then play emmiting the smoke
					if(m_SmokeBossParticle3 != null) // Ref to the emmiter component isn't null?
						m_SmokeBossParticle3.Play(); // Then play emmiting the smoke
					if(m_SmokeBossParticle4 != null) // Ref to the emmiter component isn't null?
						m_SmokeBossParticle4.Play(); // Then play emmiting the smoke
				}
				// The hit effect spawns offset from the hit bone by (-4, 10, 0).
				PoolManager.Instance.InstantiateObject(Resources.Load("HitBossPlantParticle"), m_HitBone.position+new Vector3(-4.0f, 10.0f, 0.0f), Quaternion.identity,true); // Instantiate the object
				
				SetState(ESporePlantBossState.DAMAGE); // Set state to damaged
				
				// Each mouth hit reopens and resets every plant whose ComponentCore is dying. This
				// gives the player fresh plants between hits.
				if(m_SporePlants!= null)
				{
					for(int i = 0; i < m_SporePlants.Count; ++i)
					{
						if( m_SporePlants[i] != null && m_vComponentCore[i].Dying && !m_SporePlants[i].animation.IsPlaying("sporeplant_open"))
						{
							
							m_SporePlants[i].animation.Play("sporeplant_open");
							m_SporePlants[i].SendMessage("OnReset",SendMessageOptions.DontRequireReceiver);
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Set State with ESporePlantBossState enum
	/// </summary>
	private void SetState(ESporePlantBossState _eState)
	{
		// The end state code
		switch(m_State)
		{
		// Leaving WAITING gives back the player control locked in StartBoss.
		case ESporePlantBossState.WAITING:
			if(m_PlayerScript!=null)
				m_PlayerScript.UnlockControl();
			break;
		}
		
		Debug.Log("New Plant Boss state: " + _eState.ToString()); // Debug the state to output to know in which state we are
		switch(_eState) // Switch on input states
		{
		case ESporePlantBossState.WAITING: // WAITING
			if(!m_Animation.IsPlaying("idleclosed")) // If the animation isn't playing
			{	
				m_Animation.CrossFade("idleclosed"); // Setting the animation correctly, use the method cross fade
			}
			break;
		case ESporePlantBossState.IDLE: // IDLE
			// Sleep and attack times are re-rolled on every entry into IDLE, including returns
			// from HIT, BITE, DAMAGE and END_ATTACK.
			m_fSleepTime = TimeSleep();
			m_fAttackTime = TimeAttack();
			
			if(!m_Animation.IsPlaying("idle")) // If the animation isn't playing
			{	
				m_Animation.CrossFade("idle"); // Setting the animation correctly, use the method cross fade
			}
			break;
		case ESporePlantBossState.INITIALIZE_ATTACK: // INITIALIZE ATTACK
			m_Animation.CrossFade("iniattack"); // Setting the animation correctly
			break;
		case ESporePlantBossState.LOOP_ATTACK: // LOOP ATTACK
			m_Animation.CrossFade("loopattack"); // Setting the animation correctly		
			break;
		case ESporePlantBossState.END_ATTACK: // END ATTACK
			m_Animation.CrossFade("endattack"); // Setting the animation correctly		
			break;					
		case ESporePlantBossState.DAMAGE: // DAMAGE
			m_Animation.CrossFade("damage"); // Setting the animation correctly		
			if(m_SoundSource!=null)
				m_SoundSource.PlaySoundFromList("Hit");
			break;
		case ESporePlantBossState.HIT: // HIT
			m_Animation.CrossFade("hit");
			break;
		case ESporePlantBossState.BITE: // BITE
			m_Animation.CrossFade("bite");
			break;
		case ESporePlantBossState.DEAD: // DEAD
			m_Animation.CrossFade("dead"); // Setting the animation correctly
			
			// Zeroing both colliders on death stops any further hits from being registered.
			m_MouthColliderSettings.Size = Vector3.zero;
			m_BodyColliderSettings.Size = Vector3.zero;
			m_MouthCollider.ChangeBoxColliderSettings(m_MouthColliderSettings);
			m_BodyCollider.ChangeBoxColliderSettings(m_BodyColliderSettings);
			if(m_GradientParticles != null)
				m_GradientParticles.Stop();
			
			// Projectiles still active on death are sent OnHit. Inactive pooled ones are skipped.
			for(int i = 0; i < m_vLaunchedObjects.Count; ++i )
			{
				if(m_vLaunchedObjects[i] != null && m_vLaunchedObjects[i].gameObject.active )
					m_vLaunchedObjects[i].SendMessage("OnHit",SendMessageOptions.DontRequireReceiver);
			}
			if(m_SporePlants!= null)
			{
				for(int i = 0; i < m_SporePlants.Count; ++i)
				{
					// On death, live plants are closed and sent OnHit, the same as at the start of
					// WAITING.
					if( m_SporePlants[i] != null && !m_vComponentCore[i].Dying)
					{
						m_SporePlants[i].animation.Play("sporeplant_closed");
						m_vComponentCore[i].SendMessage("OnHit",SendMessageOptions.DontRequireReceiver);
					}
				}
			}
			break;
		}
		
		// The state is assigned only after both switches. The exit switch above therefore sees the
		// previous state, and the entry code runs before m_State changes.
		m_State = _eState; // Change state variable
	}
	
	/// <summary>
	/// Sleep Time Randomizer
	/// </summary>
	/// <returns>
	/// The sleep time
	/// </returns>
	private float TimeSleep()
	{
		// With float arguments, Random.Range can return either bound.
		float fTimeSleep = Random.Range(m_SleepTimeMin, m_SleepTimeMax); // Random time between 2 numbers
		return fTimeSleep;
	}
	
	/// <summary>
	/// Attack Time Randomizer
	/// </summary>
	/// <returns>
	/// The attack time
	/// </returns>
	private float TimeAttack()
	{
		float fTimeAttack = Random.Range(m_AttackTimeMin, m_AttackTimeMax); // Random time between 2 numbers
		return fTimeAttack;
	}
	#endregion
		
	#region Debug
	/// <summary>
	/// This is used to debug in the scene
	/// </summary>
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, m_CloseAttackRadius);
	}
	#endregion
	
	public void StartBoss()
	{
		// StartBoss does nothing until both World and GlobalManager are loaded.
		if(!World.isLoaded || !GlobalManager.isLoaded)
			return;
		
		if(m_Animation != null)
		{
			m_Animation.Play("open");
			m_Animation.PlayQueued("idle");
		}
		
		if(m_PlayerScript!=null)
		{
			m_PlayerScript.ForceFace("fear");
			m_PlayerScript.ForceStop(true, true);
			// Control stays locked until SetState leaves WAITING.
			m_PlayerScript.LockControl(true, true, true);
		}
		
		if(m_SoundSource!=null)
			m_SoundSource.PlaySoundFromList("Start");
		if(m_BossMusic != null)
			GlobalManager.Instance.PlayMusic(m_BossMusic);
	}
}
