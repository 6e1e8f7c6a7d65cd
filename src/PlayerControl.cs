/*
 * Controls the player character in Unity by turning touch and gamepad input into NavMeshAgent
 * movement, a timed dash, landing against level walls, carrying and throwing items, and a hit,
 * stun and death state machine. Start caches rig bones, renderers and lights, and spawns the
 * particle, aiming and sound objects that the rest of the class assumes exist. Each physics step
 * FixedUpdate probes for collisions, steers along path corners, applies dash velocity, then runs
 * UpdateLogic for state transitions, UpdateAnim for clip cross-fades, and the timers. The two
 * OnInputEvent overloads feed SetTarget, Land, Shoot and the light toggle, and SetState runs exit
 * actions for the old state and entry actions for the new one before storing it. LateUpdate snaps
 * the transform back one frame after ForceStop, and m_State, vTargetPos, m_LandingTarget and the
 * speed-up fields are shared by all of these paths.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MovementHelper))]
public class PlayerControl : MonoBehaviour, IInputEventListener
{
	/// <summary>
	/// Distance to the landing point at which UpdateLogic switches MOVING to LANDING; the check
	/// runs once per physics step, so a fast approach must still pass within 0.8 units on some
	/// step.
	/// </summary>
	private const float LAND_DISTANCE = 			0.8f;
	/// <summary>
	/// Land moves the landing point this far along the hit wall's forward vector, so the character
	/// settles 4.5 units in front of the surface rather than on it.
	/// </summary>
	private const float LAND_TARGET_DISTANCE = 		4.5f;
	/// <summary>
	/// Length of the forward probe ray that FixedUpdate casts against the DynamicCollider layer
	/// while moving or dashing.
	/// </summary>
	private const float COLLISIONS_CHECK_DISTANCE = 5.5f;
	/// <summary>
	/// Bone paths looked up with FindChild in Start; tail, root, head and carry bones anchor the
	/// light particles, the box collider centre, the facial controller and carried items, so
	/// renaming rig bones breaks all of these.
	/// </summary>
	private const string BONE_TAIL = 				"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Tail";
	private const string BONE_ROOT = 				"Bip001";
	private const string BONE_HEAD = 				"Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 Head";
	private const string BONE_CARRY = 				"Bip001/Bip_Pua";

	private const float SPEEDUP_ANIM_START_TIME = 0.6f; // From the white ball First Contact
	/// <summary>
	/// Seconds of cooldown after a dash; while it is above zero IsTired is true, so idle and turn
	/// clips get the "tired" suffix and the dash cannot be triggered again.
	/// </summary>
	private const float SPEEDUP_COOLDOWN = 3f;

	/// <summary>
	/// A dash whose agent velocity stays below 1 for more than this many consecutive seconds is
	/// ended by ForceStop in FixedUpdate.
	/// </summary>
	private const float SPEEDUP_SECURITY_TIME = 0.35f;
	/// <summary>
	/// During a touch dash, a new target farther than this from the current dash target is queued
	/// as an after-action target instead of being ignored.
	/// </summary>
	private const float SPEEDUP_CANCEL_DISTANCE = 8f;
	/// <summary>
	/// After a hit, further Hit calls are ignored for this many seconds and the renderers blink on
	/// a 0.5 s cycle.
	/// </summary>
	private const float HIT_SECURITY_TIME = 2f;
	/// <summary>
	/// Set when entering STUNNED; Stun refuses new stuns until FixedUpdate has counted it down, and
	/// since the stun itself lasts 1 or 1.25 s the character stays immune for roughly 1.75 to 2 s
	/// after recovering.
	/// </summary>
	private const float STUN_SECURITY_TIME = 3f;

	private const float ONE_FRAME_IN_SECONDS = 1f / 30f;

	/// <summary>
	/// Five NavMeshAgent parameters applied together by ApplyNavMeshAgentSetting; serializable so
	/// the three public profiles can be set in the inspector, while the default profile is captured
	/// from the agent itself in Start.
	/// </summary>
	[System.Serializable]
	public class PlayerNavMeshAgentSettings
	{
		public float fRadius;
		public float fSpeed;
		public float fAcceleration;
		public float fAngularSpeed;
		public float fStoppingDistance;
		
		public PlayerNavMeshAgentSettings(float _fRadius, 
		                                  float _fSpeed, 
		                                  float _fAcceleration, 
		                                  float _fAngularSpeed, 
		                                  float _fStoppingDistance)
		{
			fRadius = _fRadius;
			fSpeed = _fSpeed;
			fAcceleration = _fAcceleration;
			fAngularSpeed = _fAngularSpeed;
			fStoppingDistance = _fStoppingDistance;
		}
		
		public float GetRadius()
		{
			return fRadius;
		}
		
		public float GetSpeed()
		{
			return fSpeed;
		}
		
		public float GetAcceleration()
		{
			return fAcceleration;
		}
		
		public float GetAngularSpeed()
		{
			return fAngularSpeed;
		}
		
		public float GetStoppingDistance()
		{
			return fStoppingDistance;
		}
	}
	
	/// <summary>
	/// Cross-fade durations in seconds, passed to Animation.CrossFade by UpdateAnimMoving for idle
	/// and turn transitions; each direction has its own value so blends can be tuned per clip.
	/// </summary>
	[System.Serializable]
	public class PlayerAnimFadeSettings
	{
		public float fFadeToIdleLeft 	= 0.2f;
		public float fFadeToIdleRight 	= 0.2f;
		
		public float fFadeToIdleTopLeft 	= 0.2f;
		public float fFadeToIdleTopRight 	= 0.2f;
		
		public float fFadeToIdleBotLeft 	= 0.2f;
		public float fFadeToIdleBotRight 	= 0.2f;
		
		
		public float fFadeToTurnLeft 	= 0.2f;
		public float fFadeToTurnRight 	= 0.2f;
		
		public float fFadeToTurnLeftStopped 	= 0.2f;
		public float fFadeToTurnRightStopped 	= 0.2f;
		
		public float fFadeToTurnTopLeft 		= 0.2f;
		public float fFadeToTurnTopRight 		= 0.2f;
		
		public float fFadeToTurnBotLeft 		= 0.2f;
		public float fFadeToTurnBotRight 		= 0.2f;

	}
	
	/// <summary>
	/// Only SetState writes m_State; UpdateLogic and UpdateAnim switch on it every physics step to
	/// decide transitions and which animation path runs.
	/// </summary>
	private enum EPlayerState
	{
		MOVING,
		LANDING,
		LANDED,
		HIT,
		DYING,
		WAITING_TO_BE_LAUNCHED,
		GOING_OUT_PLANT,
		BEING_ABSORBED,
		AIMING,
		SHOOTING,
		CRASHED,
		STUNNED
	};
	
	/// <summary>
	/// Chosen in Stun from the attacker's name; STAINED selects the stained stun clips and a 1.25 s
	/// timer instead of 1 s, and the value returns to NOT_STUNNED when the STUNNED state expires in
	/// UpdateLogic.
	/// </summary>
	private enum EPlayerStunnedType
	{
		NOT_STUNNED,
		DEFAULT_STUN,
		STAINED
	};
	
	/// <summary>
	/// Assigned in the inspector; Start and FixedUpdate dereference it without a null check, so the
	/// component fails immediately if it is missing.
	/// </summary>
	public NavMeshAgent m_NavMeshAgent;
	
	public PlayerAnimFadeSettings m_PlayerAnimFadeSettings;
	
	/// <summary>
	/// Used by SetTarget for short touch moves while already moving;
	/// m_StoppedCloseMovementsNavMeshAgentSetting is for short moves started from rest,
	/// m_LaunchNavMeshAgentSetting for the plant launch.
	/// </summary>
	public PlayerNavMeshAgentSettings m_CloseMovementsNavMeshAgentSetting;
	public PlayerNavMeshAgentSettings m_StoppedCloseMovementsNavMeshAgentSetting;
	public PlayerNavMeshAgentSettings m_LaunchNavMeshAgentSetting;

	/// <summary>
	/// In gamepad mode a plain left or right turn clip only starts when the agent speed is at or
	/// below this value; faster direction changes keep the current clip.
	/// </summary>
	public float m_MinSpeedRequiredToTurn 	= 10f;
	/// <summary>
	/// SetTarget picks one of the close-movement profiles for targets within this distance of the
	/// character, and the default profile beyond it.
	/// </summary>
	public float m_CloseMovementsDistance 	= 10f;
	
	/// <summary>
	/// Compared, in IsGoingUp, IsGoingDown, IsNextTargetUp and IsNextTargetDown, with angles from
	/// Mathf.Atan2 in degrees, which lie between -180 and 180; each test needs the angle strictly
	/// above the min and strictly below the max.
	/// </summary>
	public float m_MinAngleGoingUp 			=  350f;
	public float m_MaxAngleGoingUp 			=  20f;
	public float m_MinAngleGoingDown 		=  160f;
	public float m_MaxAngleGoingDown 		=  200f;
	
	/// <summary>
	/// Dash velocity is the unit direction to vTargetPos times this value, written straight into
	/// the agent each step, so the default dash moves 10 units per second regardless of the agent's
	/// speed setting.
	/// </summary>
	public float m_SpeedupSpeed 			= 10f;
	public float m_TiredTime 				= 5f;
	
	/// <summary>
	/// Default is used while the lights are on, unlit while they are off, unlit-not-hidden during
	/// the launch wait and absorption, and the aim material on the shot line.
	/// </summary>
	public Material m_DefaultMaterial;
	public Material m_UnlitMaterial;
	public Material m_UnlitNotHiddenMaterial;
	public Material m_AimMaterial;

	/// <summary>
	/// Last horizontal facing; it picks the idle side when stopped, the launch clip side, and the
	/// default dash direction when the stick is neutral.
	/// </summary>
	private EMovingState m_eMoveState = EMovingState.MOVING_RIGHT;
	
	private List<Light> m_vShinyLights = new List<Light>();
	private List<InvisibleZone> m_vInvisibleZones = new List<InvisibleZone>();
	private List<Renderer> m_vRenderers = new List<Renderer>();
	
	/// <summary>
	/// Agent speed stored at the end of FixedUpdate, so UpdateAnimMoving and the Speed property see
	/// the value from the previous step.
	/// </summary>
	private float fSpeed;
	/// <summary>
	/// Angle of the agent velocity in the XZ plane in degrees: velocity (0,0,5) gives 90 and
	/// (-5,0,0) gives 180.
	/// </summary>
	private float fMoveAngle;
	/// <summary>
	/// Angle from the character to the agent destination, computed the same way; it drives the up
	/// and down variants of the turn clips.
	/// </summary>
	private float fNextTargetAngle;
	
	/// <summary>
	/// The point most recently asked for; the dash steers toward it, CheckTargetReached measures
	/// against it, and ForceStop can reset it to the current position.
	/// </summary>
	private Vector3 vTargetPos;
	/// <summary>
	/// Target tapped during a touch dash; FixedUpdate applies it through SetTarget once the dash
	/// reaches its target, and any new non-dash SetTarget clears the flag.
	/// </summary>
	private Vector3 vAfterActionTargetPos;
	private bool bGoToAfterActionTarget;
	/// <summary>
	/// Last non-zero velocity, starting at +x so GetMovementVector never returns zero before the
	/// first move.
	/// </summary>
	private Vector3 vLastMove;
	
	private Animation m_Animation;
	
	/// <summary>
	/// Snapshot of the agent's inspector values, with speed raised by 25% on gamepad; other
	/// profiles overwrite the agent, and this one restores it.
	/// </summary>
	private PlayerNavMeshAgentSettings m_DefaultPlayerNaveMeshAgentSetting;
	
	private EPlayerState m_State;
	
	/// <summary>
	/// Non-null while moving to land or landed; IsMovingToLand tests only this, and leaving LANDED
	/// or starting a normal move clears it.
	/// </summary>
	private LandingTarget m_LandingTarget;
	
	private MovementHelper m_MovementHelper;
	
	private bool m_bIsHitted;
	
	private int m_iLives = 3;
	private int m_iLightSnails = 0;
	private int m_iSulfurStones = 0;
	/// <summary>
	/// Root-bone position outside MOVING and transform position inside it, refreshed each step by
	/// CalcGhostPosition; it is the origin for aiming, throwing and the invisibility test.
	/// </summary>
	private Vector3 m_vGhostPosition = Vector3.zero;
	
	private BoxCollider m_BoxCollider;
	/// <summary>
	/// Read once in Start; FixedUpdate sets the collider to twice this size every step, and the
	/// touch code uses its x as the radius for a tap on the character.
	/// </summary>
	private Vector3 m_BoxColliderDefaultSize = Vector3.one;
	
	private float m_fDyingTimer;
	
	private MorphController m_MorphController;
	
	/// <summary>
	/// Set by ForceDeath; when false the DYING entry skips the death clip.
	/// </summary>
	private bool m_bPlayDeathAnimation = true;
	/// <summary>
	/// Read when LANDED changes to MOVING; if true the lights are switched back on at that point.
	/// </summary>
	private bool m_bLightStateBeforeLanding;
	
	/// <summary>
	/// Seconds since the last accepted touch, counted in FixedUpdate only while below 1; SetTarget
	/// dashes when a second touch comes within 0.32 s.
	/// </summary>
	private float m_fTimeFromLastTouch;
	
	private bool m_bSpeedingUp;
	private float m_fSpeedUpDelayTimer;
	private float m_fSpeedUpCooldown;
	private Vector3 m_vSpeedUpVector;
	private Vector3 m_vAbsorbTarget;
	
	/// <summary>
	/// Latched true by CheckTargetReached within 1.5 units of vTargetPos and reset by SetTarget or
	/// a gamepad dash; a set flag ends the current dash.
	/// </summary>
	private bool m_bTargetReached;
	private float m_fTiredTimer;


	/// <summary>
	/// A touch that begins on the character sets m_bClickingOnMe; dragging 15 pixels or more from
	/// m_vClickingOnMePos while carrying starts aiming, and the release decides between shooting,
	/// toggling lights and moving.
	/// </summary>
	private float m_fClickOnMeTimer;
	private bool m_bClickingOnMe;
	private Vector2 m_vClickingOnMePos = Vector2.zero;
	
	private FacialController m_FacialController;
	
	/// <summary>
	/// Grows while MOVING; after 10 s the face yawns and it restarts, and it is reset by any
	/// SetState to another state and by SetTarget.
	/// </summary>
	private float m_fBoringTimer;
	
	private EPlayerStunnedType m_eStunnedType = EPlayerStunnedType.NOT_STUNNED;
	/// <summary>
	/// Stun countdown in seconds; m_fStunnedSecurityTimer and m_fHitSecurityTimer are immunity
	/// windows decremented in FixedUpdate, and m_fSpeedUpStuckSecurityTimer counts consecutive slow
	/// dash steps.
	/// </summary>
	private float m_fStunnedTimer;
	private float m_fStunnedSecurityTimer;
	private float m_fSpeedUpStuckSecurityTimer;
	private float m_fHitSecurityTimer;
	private float m_fHitFlickTimer;
	
	/// <summary>
	/// LateUpdate records the position each frame; when ForceStop sets m_bForceLastPosition the
	/// next LateUpdate moves the character back to the recorded position instead.
	/// </summary>
	private Vector3 m_vLastPosition;
	private bool m_bForceLastPosition;
	
	private GameObject m_LightOnParticlesGO;
	private GameObject m_HitParticlesGO;
	
	/// <summary>
	/// Pooled markers at the touch target and at a queued after-action target; each is released
	/// before it is replaced and again once the character arrives.
	/// </summary>
	private PoolableParticle m_CursorParticles;
	private PoolableParticle m_AfterActionCursorParticles;
	
	private ParticleSystem m_SpeedUpStartParticles;
	private ParticleSystem m_SpeedUpChargingParticles;
	private ParticleSystem m_SpeedUpChargedParticles;
	private TrailRenderer m_SpeedUpTrail;
	/// <summary>
	/// Trail length saved in Start, because FixedUpdate zeroes the trail time outside a dash and
	/// restores this value when a dash starts.
	/// </summary>
	private float m_fSpeedUpTrailTime;
	
	private GameObject m_SpeedUpParticlesGO;
	
	private ParticleSystem m_CloudParticles;
	
	/// <summary>
	/// Count per item type, indexed by the EItemType value and sized to NUM_ITEMS; Coins and
	/// GetItemCountOfType read it.
	/// </summary>
	private int[] m_vInventoryItemsCount;
	
	/// <summary>
	/// Items held but not carried; they are deactivated while queued, and after a shot the front
	/// one becomes the new carry item.
	/// </summary>
	private Queue<InventoryItem> m_vInventoryQueue = new Queue<InventoryItem>();
	private Item m_CarryItem;
	private Vector3 m_vCarryItemOffset = Vector3.zero;
	
	/// <summary>
	/// Lock flags read by CanMove, CanLand and CanStun; CanStun gates starting to aim with the
	/// gamepad's right stick.
	/// </summary>
	private bool m_bCanMove = true;
	private bool m_bCanLand = true;
	private bool m_bCanStun = true;
	
	private GameObject m_ShootLineRendererGO;
	private LineRenderer m_ShootLineRenderer;
	/// <summary>
	/// Aim point and direction from the ghost position to it; ThrowItem throws along the normalized
	/// direction, and m_fAimingTime measures how long the aim lasted.
	/// </summary>
	private Vector3 m_vShootPos = Vector3.zero;
	private Vector3 m_vShootDir = Vector3.zero;
	private float m_fAimingTime = 0f;
	
	private GameObject m_ShootLineArrow;
	private GameObject m_ShootLineShield;
	
	private Transform m_TailBoneTransform;
	private Transform m_RootBoneTransform;
	private Transform m_HeadBoneTransform;
	private Transform m_CarryBoneTransform;
	/// <summary>
	/// Raises the collider centre 0.35 units above the root bone each step.
	/// </summary>
	private Vector3 collisionOffset = new Vector3( 0f, 0.35f, 0f );
	
	private SoundSource m_SoundSource;
	/// <summary>
	/// Keeps the flying sound from restarting on each entry to MOVING; it is cleared when the sound
	/// stops on landing or death.
	/// </summary>
	private bool m_bPlayingFlyingSound;

	// Use this for initialization
	void Start()
	{
		// Registers with InputManager so both OnInputEvent overloads receive touches and gamepad
		// buttons at ILP_MEDIUM priority.
		InputManager.Instance.RegisterListener( this );
		
		vTargetPos = transform.position;

		// The agent does not rotate the transform; facing comes only from the directional clips
		// chosen in UpdateAnimMoving and SetState.
		m_NavMeshAgent.updateRotation = false;
		vLastMove = new Vector3( 1, 0, 0 );
		
		m_MovementHelper = GetComponent<MovementHelper>();
		DebugTools.Assert( m_MovementHelper!=null, "Player needs MovementHelper!");
		
		m_TailBoneTransform = transform.FindChild( BONE_TAIL );
		DebugTools.Assert( m_TailBoneTransform!=null, "Shiny bone not found: Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Tail" );
		
		m_RootBoneTransform = transform.FindChild( BONE_ROOT );
		DebugTools.Assert( m_RootBoneTransform!=null, "Shiny bone not found: Bip001" );
		
		m_HeadBoneTransform = transform.FindChild( BONE_HEAD );
		DebugTools.Assert( m_HeadBoneTransform!=null, "Shiny bone not found: Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck/Bip001 Head" );
		
		m_CarryBoneTransform = transform.FindChild( BONE_CARRY );
		DebugTools.Assert( m_CarryBoneTransform!=null, "Shiny bone not found: Bip001/Bip_Pua" );
		
		m_Animation = GetComponent<Animation>();
		
		// Captures the agent's inspector values as the default profile so ApplyNavMeshAgentSetting
		// can return to them after a close-movement or launch profile.
		m_DefaultPlayerNaveMeshAgentSetting = new PlayerNavMeshAgentSettings( 	m_NavMeshAgent.radius, 
			                                                                  		m_NavMeshAgent.speed, 
			                                                                  		m_NavMeshAgent.acceleration, 
			                                                                  		m_NavMeshAgent.angularSpeed, 
			                                                                  		m_NavMeshAgent.stoppingDistance );
		
		if( InputManager.Instance.IsGamepadEnabled() )
		{
			// Gamepad players move 25% faster by default: an inspector speed of 8 becomes 10.
			m_DefaultPlayerNaveMeshAgentSetting.fSpeed *= 1.25f;
		}
		
		m_vShinyLights.Clear();
		Light[] lights = transform.GetComponentsInChildren<Light>();
		foreach( Light l in lights )
		{
			m_vShinyLights.Add( l );
		}
		
		m_vInvisibleZones.Clear();
		// Zones are collected once by tag, so IsInvisible only knows zones present when Start
		// runs.
		GameObject[] invisibleGos = GameObject.FindGameObjectsWithTag("InvisibleZone");
		foreach(GameObject invGO in invisibleGos)
		{
			if( invGO != null)
			{
				InvisibleZone iz = invGO.GetComponent<InvisibleZone>();
				if( iz != null)
				{
					m_vInvisibleZones.Add( iz );
				}
			}
		}
		
		DebugTools.Assert( m_UnlitMaterial != null, "Shiny needs an unlit material" );
		
		Renderer[] tmpRenderers = GetComponentsInChildren<Renderer>();
		foreach( Renderer r in tmpRenderers )
		{
			m_vRenderers.Add( r );
		}
		
		m_BoxCollider = GetComponent<BoxCollider>();
		if( m_BoxCollider!=null)
		{
			m_BoxColliderDefaultSize = m_BoxCollider.size;
		}

		// Instantiate Particles
		PoolManager.Instance.Fill( Resources.Load( "CursorParticles" ), 15 );
		// Pre-fills the pool with 15 cursor and 10 landing-cursor particles, which SetTarget takes
		// and releases on each move.
		PoolManager.Instance.Fill( Resources.Load( "CursorLandingParticles" ), 10 );

		m_LightOnParticlesGO = (GameObject) Instantiate( Resources.Load( "ShinyLightOnParticles" ) );
		if( m_LightOnParticlesGO!=null)
		{
			// Light particles follow the tail bone, or the root transform when that bone is
			// missing, and start inactive.
			m_LightOnParticlesGO.transform.parent = (m_TailBoneTransform!=null) ? m_TailBoneTransform : transform;
			m_LightOnParticlesGO.transform.position = (m_TailBoneTransform!=null) ? m_TailBoneTransform.position : transform.position;
			m_LightOnParticlesGO.SetActiveRecursively(false);
		}
		
		m_HitParticlesGO = (GameObject) Instantiate( Resources.Load( "ShinyDamageParticles" ) );
		if( m_HitParticlesGO!=null)
		{
			m_HitParticlesGO.SetActiveRecursively(false);
		}

		m_MorphController = GetComponent<MorphController>();
		
		m_vGhostPosition = transform.position;
		
		// Aim line object; zero vertices keeps it invisible until aiming sets two points.
		m_ShootLineRendererGO = new GameObject("LineRendererAim");
		if(m_ShootLineRendererGO!=null)
		{
			m_ShootLineRenderer = m_ShootLineRendererGO.AddComponent<LineRenderer>();
			m_ShootLineRenderer.material = m_AimMaterial;
			m_ShootLineRenderer.SetWidth(1.5f, 1.5f);
			m_ShootLineRenderer.SetVertexCount(0);
		}
		
		// Arrow marks the aim point and the shield sits on the character; both stay inactive until
		// aiming starts.
		m_ShootLineArrow = (GameObject) Instantiate( Resources.Load("ThrowUI/ThrowArrow"), Vector3.zero, Quaternion.identity);
		m_ShootLineShield = (GameObject) Instantiate( Resources.Load("ThrowUI/ThrowShield"), Vector3.zero, Quaternion.identity);
		if(m_ShootLineArrow!=null)
		{
			m_ShootLineArrow.SetActiveRecursively(false);
		}
		
		if(m_ShootLineShield!=null)
		{
			m_ShootLineShield.SetActiveRecursively(false);
		}
		
		// The facial controller is added at runtime and given the head bone; PrepareFacial later
		// registers the named faces that SetFace expects.
		m_FacialController = gameObject.AddComponent<FacialController>();
		if(m_FacialController!=null && m_HeadBoneTransform!=null)
		{
			m_FacialController.SetHeadBone( m_HeadBoneTransform );
		}
		
		// Each dash and thought particle system is stopped and cleared right after spawning so
		// nothing shows until FixedUpdate or ShowThought plays it.
		GameObject startParticlesGO = (GameObject) Instantiate( Resources.Load( "SpeedUpStartParticle" ) );
		if(startParticlesGO!=null)
		{
			m_SpeedUpStartParticles = startParticlesGO.GetComponent<ParticleSystem>();
			m_SpeedUpStartParticles.Stop();
			m_SpeedUpStartParticles.Clear();
		}
		
		m_SpeedUpParticlesGO = (GameObject) Instantiate( Resources.Load( "SpeedUpParticle" ) );
		if(m_SpeedUpParticlesGO!=null)
		{
			// The trail's authored length is saved before the object is deactivated so a dash can
			// restore it later.
			m_SpeedUpTrail = m_SpeedUpParticlesGO.GetComponent<TrailRenderer>();
			if(m_SpeedUpTrail!=null)
			{
				m_fSpeedUpTrailTime = m_SpeedUpTrail.time;
			}
			m_SpeedUpParticlesGO.SetActiveRecursively(false);
		}
		
		GameObject chargingParticlesGO = (GameObject) Instantiate( Resources.Load( "SpeedUpChargingParticle" ) );
		if(chargingParticlesGO!=null)
		{
			m_SpeedUpChargingParticles = chargingParticlesGO.GetComponent<ParticleSystem>();
			m_SpeedUpChargingParticles.Stop();
			m_SpeedUpChargingParticles.Clear();
		}
		
		GameObject chargedParticlesGO = (GameObject) Instantiate( Resources.Load( "SpeedUpChargedParticle" ) );
		if(chargedParticlesGO!=null)
		{
			m_SpeedUpChargedParticles = chargedParticlesGO.GetComponent<ParticleSystem>();
			m_SpeedUpChargedParticles.Stop();
			m_SpeedUpChargedParticles.Clear();
		}
		
		GameObject cloudParticlesGO = (GameObject) Instantiate( Resources.Load( "CloudThinkingParticle" ) );
		if(cloudParticlesGO!=null)
		{
			m_CloudParticles = cloudParticlesGO.GetComponent<ParticleSystem>();
			m_CloudParticles.Stop();
			m_CloudParticles.Clear();
		}
		
		// Sound source with four channels, so flying, hit, dash and recovery sounds can overlap.
		m_SoundSource = gameObject.AddComponent<SoundSource>();
		m_SoundSource.Channels = 4;
		
		// One counter per item type, all starting at zero.
		m_vInventoryItemsCount = new int[ (int)EItemType.NUM_ITEMS ];
		
		PrepareFacial();
		
		// Switching on and then off silently runs both branches, leaving the unlit material,
		// inactive light particles and every light disabled.
		SwitchOnOffLights( true, false );
		SwitchOnOffLights( false, false );
		
		// Seeds the position LateUpdate would restore if ForceStop were called before the first
		// LateUpdate.
		m_vLastPosition = transform.position;
	}
	
	/// <summary>
	/// Runs the whole per-step pipeline; the collision probe, dash velocity, CheckTargetReached,
	/// UpdateLogic and UpdateAnim run in that order, so each reads values the earlier steps wrote
	/// this step.
	/// </summary>
	void FixedUpdate ()
	{		
		// Nothing moves, animates or counts down while the level is loading.
		if(GlobalManager.Instance.IsLoading())
		{
			return;
		}
		
		// While dying only UpdateLogic runs, which counts toward the level reset; movement,
		// animation and every other timer are frozen.
		if( IsDying() )
		{
			UpdateLogic();
			return;
		}
		
		// The cursor is released once the character is within 1 unit of it, or 4 when landing,
		// since the landing cursor sits 3 units along the wall normal; it is also released after 1
		// s of idling at zero velocity when no landing target, stun, dash or queued target is
		// pending.
		if(m_CursorParticles!=null)
		{
			bool bCanReleaseParticle = false;
			
			float fMaxDistance = (m_LandingTarget==null) ? 1f : 4f;
			bCanReleaseParticle = ( Vector3.Distance( m_CursorParticles.transform.position, transform.position ) < fMaxDistance );
			
			if( bCanReleaseParticle == false)
			{
				if( m_fBoringTimer >= 1f && Mathf.Approximately( m_NavMeshAgent.velocity.magnitude, 0f ) && !IsStunned() && !IsSpeedingUp() && !bGoToAfterActionTarget)
				{
					bCanReleaseParticle = (m_LandingTarget==null);
				}
			}
			
			if( bCanReleaseParticle )
			{
				m_CursorParticles.Release();
				m_CursorParticles = null;
			}
		}
		
		if(m_CloudParticles!=null)
		{
			// The thought cloud follows the head at an offset of (1,0,4).
			m_CloudParticles.transform.position = m_HeadBoneTransform.position + new Vector3(1, 0, 4);
		}
		
		if(m_BoxCollider!=null && m_RootBoneTransform!=null)
		{
			// Centres the collider on the animated root bone each step; the size is always
			// computed from the saved default, so repeating it does not grow the box.
			m_BoxCollider.center = m_RootBoneTransform.localPosition + collisionOffset;
			m_BoxCollider.size = m_BoxColliderDefaultSize * 2f;
		}
		
		// Collision probing runs whenever the character moves or dashes, except while dying or
		// being absorbed.
		if(m_State != EPlayerState.DYING && m_State != EPlayerState.BEING_ABSORBED)
		{
			if(IsSpeedingUp() || Speed>0f)
			{
				Vector3 currentVelocity = m_NavMeshAgent.velocity;
				bool bIsStuck = false;
				
				// A dash slower than 1 unit per second counts as stuck, and the probe then uses
				// the dash direction because the velocity is too small to point anywhere.
				if( IsSpeedingUp() && m_NavMeshAgent.velocity.magnitude < 1f )
				{
					currentVelocity = m_vSpeedUpVector;
					bIsStuck = true;
				}
				else
				{
					m_fSpeedUpStuckSecurityTimer = 0f;
				}
				
				// The ray starts a tenth of the velocity behind the character: velocity (10,0,0)
				// puts the origin 1 unit behind, and the ray reaches 5.5 units along the velocity.
				Ray checkRay = new Ray(transform.position - currentVelocity * 0.1f, currentVelocity);
				
				Debug.DrawRay( checkRay.origin, checkRay.direction * COLLISIONS_CHECK_DISTANCE, Color.green, 2f);
				
				RaycastHit hit;
				// The mask has only the DynamicCollider layer bit set, so level walls never stop
				// movement here.
				if (Physics.Raycast(checkRay, out hit, COLLISIONS_CHECK_DISTANCE, 1 << LayerMask.NameToLayer("DynamicCollider")))
				{
					DebugTools.LogInfo("Collision detected! Speeding-Up? " + IsSpeedingUp());
					
					// A dash into a dynamic collider notifies its listener, sets the cooldown to 1
					// s, fully stops the character and, on touch only, plays the crash; returning
					// skips UpdateLogic, animation and the timers for this step.
					if(IsSpeedingUp() && hit.collider.transform!=null && hit.collider.transform.parent!=null)
					{
						DebugTools.LogInfo("Collided with " + hit.collider.transform.parent.name);
						DynamicColliderListener colListener = hit.collider.GetComponent<DynamicColliderListener>();
						if(colListener!=null)
						{
							colListener.OnCollision( gameObject );
						}
						
						ForceResetSpeedUpCooldown();
						ForceStop();
						
						if(!InputManager.Instance.IsGamepadEnabled() )
						{
							SetState(EPlayerState.CRASHED);
						}
						return;
					}
					else if(!bIsStuck)
					{
						// Normal movement into a dynamic collider zeroes the velocity and snaps
						// back next LateUpdate but keeps the target and any dash.
						ForceStop(false, false);
					}
				}
				
				// Only consecutive stuck steps add up, because any non-stuck step resets the
				// timer; after 0.35 s the dash ends and the target is cleared.
				if(bIsStuck)
				{
					m_fSpeedUpStuckSecurityTimer += Time.deltaTime;
					
					if( m_fSpeedUpStuckSecurityTimer > SPEEDUP_SECURITY_TIME )
					{
						m_fSpeedUpStuckSecurityTimer = 0f;
						ForceStop(true);
					}
				}
			}
		}

		// Agent velocity at the start of the step, before the dash override below; it is what
		// UpdateAnim sees and what vLastMove records.
		Vector3 movement = m_NavMeshAgent.velocity;

		Vector3 targetPos = m_NavMeshAgent.destination;

		fMoveAngle = Mathf.Atan2(movement.z, movement.x) * Mathf.Rad2Deg;

		// Direction to the final destination; fNextTargetAngle is derived from it before targetPos
		// is replaced below by the next path corner.
		Vector3 nextTarget = targetPos - transform.position;
		nextTarget.Normalize();
		fNextTargetAngle = Mathf.Atan2(nextTarget.z, nextTarget.x) * Mathf.Rad2Deg;
		
		// corners[0] is the current position and corners[1] the next waypoint; that waypoint
		// becomes the target UpdateAnim compares x against.
		if( m_State != EPlayerState.BEING_ABSORBED && m_NavMeshAgent.path.corners.Length > 1 )
		{
			targetPos = m_NavMeshAgent.path.corners[1];
			
			// On a direct two-corner path, the two points' directions from the world origin are
			// compared; unless they nearly coincide (dot above 0.999) targetPos becomes the
			// character's own position, so the animation code sees no side to turn toward.
			if( m_NavMeshAgent.path.corners.Length == 2 )
			{
				float fDotTargetToCorner = Vector3.Dot( vTargetPos.normalized, targetPos.normalized);
				if( fDotTargetToCorner <= 0.999f )
				{
					targetPos = transform.position;
				}

				// Apply Smooth Speed Decrease while moving to target point
				if( !InputManager.Instance.IsGamepadEnabled() && m_LandingTarget==null )
				{
					// Within 6 units of the end, a speed above 2 eases toward 2 by Lerp with t
					// equal to deltaTime: speed 10 at dt 0.02 becomes 9.84; the next applied
					// profile restores it.
					float fSpeedValue = m_NavMeshAgent.speed;
					if(m_NavMeshAgent.remainingDistance < 6f && m_NavMeshAgent.speed > 2f)
					{
						fSpeedValue = Mathf.Lerp( m_NavMeshAgent.speed, 2, Time.deltaTime );
					}
					m_NavMeshAgent.speed = fSpeedValue;
				}
			}
		}
		
		if(IsSpeedingUp())
		{
			// After any start delay, each dash step places the start particles 2 units up, rotated
			// by the target angle, enables the dash trail and restores its length on the first
			// step.
			if(m_fSpeedUpDelayTimer <= 0f)
			{
				if(!m_SpeedUpStartParticles.isPlaying)
				{
					DebugTools.LogInfo("Start SpeedUp particles angle: " + fNextTargetAngle);
					Quaternion up = Quaternion.Euler(0, -fNextTargetAngle, 0);
					
					m_SpeedUpStartParticles.gameObject.transform.position = transform.position + new Vector3(0f, 2f, 0);
					m_SpeedUpStartParticles.gameObject.transform.localRotation = up;
					m_SpeedUpStartParticles.gameObject.SetActiveRecursively(true);
					m_SpeedUpStartParticles.Play();
					
					if(!m_SpeedUpParticlesGO.active || m_SpeedUpParticlesGO.transform.parent==null)
					{
						m_SpeedUpParticlesGO.transform.parent = transform;
						m_SpeedUpParticlesGO.transform.localPosition = Vector3.zero;
						m_SpeedUpParticlesGO.SetActiveRecursively(true);
					}
					
					if(m_SpeedUpTrail!=null)
					{
						m_SpeedUpTrail.time = m_fSpeedUpTrailTime;
					}
				}
				else
				{
					m_SpeedUpStartParticles.gameObject.transform.position = transform.position + new Vector3(0f, 2f, 0);
				}
				
				m_FacialController.SetFace("turbo");
				
				// The direction is recomputed from the current position each step, so the dash
				// homes on vTargetPos, and the velocity is overwritten directly instead of letting
				// the agent steer.
				CalcSpeedUpVector(vTargetPos);
				m_NavMeshAgent.velocity = m_vSpeedUpVector * m_SpeedupSpeed;
				
				// m_bTargetReached was set by the previous step's CheckTargetReached; once the
				// dash ends, a queued after-action target is applied through SetTarget, which
				// accepts it now that the dash flag is off.
				if(m_bTargetReached)
				{
					m_FacialController.ReleaseFace();
					m_bSpeedingUp = false;
					m_NavMeshAgent.velocity = Vector3.zero;
					
					if(bGoToAfterActionTarget)
					{
						DebugTools.LogInfo("Go To After Action Target!");
						if(m_AfterActionCursorParticles!=null)
						{
							m_AfterActionCursorParticles.Release();
						}
						bGoToAfterActionTarget = false;
						
						SetTarget(vAfterActionTargetPos);
					}
				}
			}
			else
			{		
				m_fSpeedUpDelayTimer -= Time.deltaTime;
			}
		}
		else
		{
			// Outside a dash the start particles stop and the trail length drops to zero, so
			// ForceStopSpeedUp needs to clear only the flag.
			if(m_SpeedUpStartParticles.isPlaying)
			{
				m_SpeedUpStartParticles.Stop();
			}
			
			if( m_SpeedUpTrail!=null )
			{
				m_SpeedUpTrail.time = 0f;
			}
		}
		
		// The reached check runs after the dash velocity is set, so the dash notices arrival on
		// the following step.
		CheckTargetReached();
		
		UpdateLogic();
		UpdateAnim(movement, targetPos);
		
		CalcGhostPosition();

		// Recorded after UpdateAnim, so the animation code always sees the previous step's speed.
		fSpeed = m_NavMeshAgent.velocity.magnitude;
		
		if(movement.magnitude > 0f)
		{
			vLastMove = movement;
		}
		
		// The counter stops growing once it passes 1 s; SetTarget only cares whether it is below
		// 0.32.
		if(m_fTimeFromLastTouch < 1f)
		{
			m_fTimeFromLastTouch += Time.deltaTime;
		}
		
		// Charging particles play while the cooldown runs; on the step it drops to zero or below,
		// the Recovered sound and charged particles play once, and later steps clamp it to zero.
		if(m_fSpeedUpCooldown>0f)
		{
			if(!m_SpeedUpChargingParticles.isPlaying)
			{
				m_SpeedUpChargingParticles.transform.parent = transform;
				m_SpeedUpChargingParticles.transform.localPosition = Vector3.zero;
				m_SpeedUpChargingParticles.Play();
			}
			
			m_fSpeedUpCooldown -= Time.deltaTime;
			
			if(m_fSpeedUpCooldown<= 0f)
			{
				m_SoundSource.PlaySoundFromList("Recovered");
				m_SpeedUpChargingParticles.Stop();
				m_SpeedUpChargedParticles.transform.parent = transform;
				m_SpeedUpChargedParticles.transform.localPosition = Vector3.zero;
				m_SpeedUpChargedParticles.Play();
			}
		}
		else
		{
			m_fSpeedUpCooldown = 0f;
		}
		
		if(m_bClickingOnMe)
		{
			m_fClickOnMeTimer += Time.deltaTime;
		}
		
		if(m_fStunnedSecurityTimer>0f)
		{
			m_fStunnedSecurityTimer -= Time.deltaTime;
		}
		
		// During the 2 s hit window the flick timer cycles every 0.5 s: renderers are visible for
		// the first 0.25 s and hidden for the next; on the step the window ends, all renderers are
		// re-enabled and the flick timer resets.
		if(m_fHitSecurityTimer>0f)
		{
			m_fHitSecurityTimer -= Time.deltaTime;
			m_fHitFlickTimer += Time.deltaTime;
			for(int i=0;i<m_vRenderers.Count;++i)
			{
				if(m_vRenderers[i]!=null)
				{
					if( m_fHitSecurityTimer > 0f)
					{
						if(m_fHitFlickTimer >= 0.5f)
						{
							m_fHitFlickTimer = 0f;
						}
						else if( m_fHitFlickTimer >= 0.25f)
						{
							m_vRenderers[i].enabled = false;
						}
						else
						{
							m_vRenderers[i].enabled = true;
						}
					}
					else
					{
						m_vRenderers[i].enabled = true;
						m_fHitFlickTimer = 0f;
					}
				}
			}
		}
	}
	
	void LateUpdate()
	{
		// One frame after ForceStop, the position recorded in the previous LateUpdate is restored
		// and made the agent destination, which cancels this frame's movement; otherwise the
		// current position is recorded.
		if(m_bForceLastPosition)
		{
			transform.position = m_vLastPosition;
			m_NavMeshAgent.SetDestination( m_vLastPosition );
			m_bForceLastPosition = false;
		}
		else
		{
			m_vLastPosition = transform.position;
		}
	}
	
	
	/// <summary>
	/// Per-state transition logic called once per physics step from FixedUpdate, also while dying;
	/// most states here leave through SetState(MOVING) once their clip or timer has finished.
	/// </summary>
	void UpdateLogic()
	{
		switch (m_State)
		{
		// On gamepad, HIT ends once the queued idle after the hit clip is playing; in touch mode
		// HIT is left only through other SetState callers such as a new move.
		case EPlayerState.HIT:
			if( InputManager.Instance.IsGamepadEnabled() )
			{
				if( m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_LEFT ) 
				   || m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_RIGHT ) )
				{
					SetState( EPlayerState.MOVING );
				}
			}
			break;
			
		case EPlayerState.LANDED:
			// Check if the player decides to lift off the land!
			if( InputManager.Instance.IsGamepadEnabled() )
			{
				// Pushing the stick away from the wall lifts off: for LANDING_TOP a downward push
				// (y below 0) returns to MOVING, and for a diagonal wall either axis pointing away
				// is enough.
				float fLeftAnalogX = InputManager.Instance.GetLSHorizontalAxis() * 5f;
				float fLeftAnalogY = InputManager.Instance.GetLSVerticalAxis() * 5f;
				
				if( !Mathf.Approximately( fLeftAnalogX, 0f ) || !Mathf.Approximately( fLeftAnalogY, 0f ) )
				{
					if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_TOP && fLeftAnalogY < 0f)
					{
						SetState( EPlayerState.MOVING );
					}
					else if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_BOTTOM && fLeftAnalogY > 0f)
					{
						SetState( EPlayerState.MOVING );
					}
					else if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_LEFT && fLeftAnalogX > 0f)
					{
						SetState( EPlayerState.MOVING );
					}
					else if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_RIGHT && fLeftAnalogX < 0f)
					{
						SetState( EPlayerState.MOVING );
					}
					else if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_TOP_RIGHT)
					{
						if(fLeftAnalogX < 0f || fLeftAnalogY < 0f)
						{
							SetState( EPlayerState.MOVING );
						}
					}
					else if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_TOP_LEFT)
					{
						if(fLeftAnalogX > 0f || fLeftAnalogY < 0f)
						{
							SetState( EPlayerState.MOVING );
						}
					}
					else if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_BOTTOM_RIGHT)
					{
						if(fLeftAnalogX < 0f || fLeftAnalogY > 0f)
						{
							SetState( EPlayerState.MOVING );
						}
					}
					else if( m_LandingTarget.GetLandingType() == ELandingType.LANDING_BOTTOM_LEFT)
					{
						if(fLeftAnalogX > 0f || fLeftAnalogY > 0f)
						{
							SetState( EPlayerState.MOVING );
						}
					}
				}
			}
			break;
			
		case EPlayerState.MOVING:
			
			// The stick, scaled by 5, becomes a destination up to 5 units away each step; a
			// neutral stick stops the agent unless a dash is running.
			if( InputManager.Instance.IsGamepadEnabled() )
			{
				if( CanMove() && !IsMovingToLand() )
				{
					float fLeftAnalogX = InputManager.Instance.GetLSHorizontalAxis();
					float fLeftAnalogY = InputManager.Instance.GetLSVerticalAxis();
					
					fLeftAnalogX *= 5f;
					fLeftAnalogY *= 5f;
					
					Vector3 thumbStickTarget = transform.position + new Vector3( fLeftAnalogX, 0, fLeftAnalogY );
					if(Mathf.Approximately( fLeftAnalogX, 0f ) && Mathf.Approximately( fLeftAnalogY, 0f ))
					{
						if(!IsSpeedingUp())
						{
							m_NavMeshAgent.ResetPath();
							m_NavMeshAgent.velocity = Vector3.zero;
						}
					}
					else if(IsSpeedingUp())
					{
						// During a dash, pushing the stick across the ghost position against the
						// dash direction cancels it: vTargetPos becomes the current position, so
						// the next reached check ends the dash.
						if( (vTargetPos.x > GhostPosition.x && thumbStickTarget.x < GhostPosition.x) || (vTargetPos.x < GhostPosition.x && thumbStickTarget.x > GhostPosition.x) )
						{
							m_NavMeshAgent.ResetPath();
							m_NavMeshAgent.velocity = Vector3.zero;
							vTargetPos = transform.position;
						}
					}
					else
					{
						// Each step re-applies the default profile and a fresh destination,
						// undoing any close-movement profile a touch had set.
						ApplyNavMeshAgentSetting(m_DefaultPlayerNaveMeshAgentSetting);
						
						m_NavMeshAgent.ResetPath();
						
						vTargetPos = thumbStickTarget;
						m_NavMeshAgent.SetDestination( vTargetPos );
					}
				}
				
				// Moving the right stick while carrying starts aiming 10 units times the stick
				// from the character, with the stick's Y negated on z: stick (0.5, 0.2) aims at
				// offset (5, 0, -2).
				if( CanStun() )
				{
					if( InputManager.Instance.GetRSHorizontalAxis() != 0f || InputManager.Instance.GetRSVerticalAxis() != 0f )
					{
						if( IsCarryingItem() && m_ShootLineRenderer!=null )
						{
							float fRightAnalogX = InputManager.Instance.GetRSHorizontalAxis() * 10f;
							float fRightAnalogY = InputManager.Instance.GetRSVerticalAxis() * 10f;
							
							Vector3 shootingTarget = new Vector3( fRightAnalogX + transform.position.x, transform.position.y, -fRightAnalogY + transform.position.z );
							m_vShootPos = shootingTarget;
							m_vShootDir = shootingTarget - GhostPosition;
							
							m_ShootLineRenderer.SetVertexCount(2);
							m_ShootLineRenderer.SetPosition(0, GhostPosition);
							m_ShootLineRenderer.SetPosition(1, shootingTarget);
							
							if(m_ShootLineArrow!=null)
							{
								m_ShootLineArrow.SetActiveRecursively(true);
								m_ShootLineArrow.transform.position = shootingTarget;
								m_ShootLineArrow.transform.LookAt( shootingTarget + m_vShootDir );
							}
							
							if(m_ShootLineShield!=null)
							{
								m_ShootLineShield.SetActiveRecursively(true);
								m_ShootLineShield.transform.position = GhostPosition;
							}
							
							m_fAimingTime += Time.deltaTime;
							
							SetState(EPlayerState.AIMING);
							// Leaving the case here skips the landing-arrival check and the face
							// update for this step.
							break;
						}
					}
				}
			}
			
			// Arrival within LAND_DISTANCE of the landing point switches to LANDING, and
			// UpdateAnimLanding then plays the clip.
			if( IsMovingToLand() && m_LandingTarget!=null )
			{				
				float distanceToLandingPosition = Vector3.Distance( transform.position, m_LandingTarget.GetPosition() );
				if( distanceToLandingPosition <= LAND_DISTANCE )
				{
					SetState(EPlayerState.LANDING);
				}
			}
			
			if(!IsSpeedingUp())
			{
				// The standard or tired face is set every step until 10 s have passed; then the
				// face yawns and the count restarts.
				if( m_fBoringTimer <= 10f )
				{
					if( IsTired() )
					{
						m_FacialController.SetFace("tired");
					}
					else
					{
						m_FacialController.SetFace("standard");
					}
					m_fBoringTimer += Time.deltaTime;
				}
				else
				{
					m_FacialController.SetFace("yawn");
					m_fBoringTimer = 0f;
				}
			}
			
			break;
			
		// While aiming on gamepad the left stick still moves the character, and the aim follows
		// the right stick; unlike the first aiming frame in MOVING, the arrow and shield are
		// turned -90 degrees about Y after LookAt.
		case EPlayerState.AIMING:
			
			if( InputManager.Instance.IsGamepadEnabled() )
			{
				if( !IsSpeedingUp() && CanMove() && !IsMovingToLand() )
				{
					float fLeftAnalogX = InputManager.Instance.GetLSHorizontalAxis();
					float fLeftAnalogY = InputManager.Instance.GetLSVerticalAxis();
					
					fLeftAnalogX *= 5f;
					fLeftAnalogY *= 5f;
					
					Vector3 thumbStickTarget = transform.position + new Vector3( fLeftAnalogX, 0, fLeftAnalogY );
					
					ApplyNavMeshAgentSetting(m_DefaultPlayerNaveMeshAgentSetting);
					
					m_NavMeshAgent.ResetPath();
					m_NavMeshAgent.SetDestination( thumbStickTarget );
				}
				
				if( IsCarryingItem() )
				{
					float fRightAnalogX = InputManager.Instance.GetRSHorizontalAxis() * 10f;
					float fRightAnalogY = InputManager.Instance.GetRSVerticalAxis() * 10f;
					
					Vector3 shootingTarget = new Vector3( fRightAnalogX + transform.position.x, transform.position.y, -fRightAnalogY + transform.position.z );
					m_vShootPos = shootingTarget;
					m_vShootDir = shootingTarget - GhostPosition;
					
					if(m_ShootLineRenderer!=null)
					{
						m_ShootLineRenderer.SetPosition(0, GhostPosition);
						m_ShootLineRenderer.SetPosition(1, shootingTarget);
						
						if(m_ShootLineArrow!=null)
						{
							m_ShootLineArrow.transform.position = shootingTarget;
							m_ShootLineArrow.transform.LookAt( shootingTarget + m_vShootDir );
							m_ShootLineArrow.transform.rotation *= Quaternion.Euler(0, -90, 0);
						}
						
						if(m_ShootLineShield!=null)
						{
							m_ShootLineShield.transform.position = GhostPosition;
							m_ShootLineShield.transform.LookAt( shootingTarget );
							m_ShootLineShield.transform.rotation *= Quaternion.Euler(0, -90, 0);
						}
					}
					
					m_fAimingTime += Time.deltaTime;
				}
				
				// Releasing the right stick hides the aim and returns to MOVING without shooting;
				// shots come only from Button5 or Button11.
				if( Mathf.Approximately( InputManager.Instance.GetRSHorizontalAxis(), 0f ) && Mathf.Approximately( InputManager.Instance.GetRSVerticalAxis(), 0f ) )
				{
					if(m_ShootLineRenderer!=null)
					{
						m_ShootLineRenderer.SetVertexCount(0);
					}
					
					if(m_ShootLineArrow!=null)
					{
						m_ShootLineArrow.SetActiveRecursively(false);
					}
					
					if(m_ShootLineShield!=null)
					{
						m_ShootLineShield.SetActiveRecursively(false);
					}
					
					m_fAimingTime = 0;
					
					SetState(EPlayerState.MOVING);
				}
			}
			
			break;
			
		case EPlayerState.DYING:
			
			// The check runs before the increment, so the level resets on the step after the timer
			// reaches 2 s, and the timer restarts at zero.
			if(m_fDyingTimer>=2f)
			{
				m_fDyingTimer = 0f;
				World.Instance.ResetLevel();
			}
			
			m_fDyingTimer += Time.deltaTime;
			
			break;
			
		case EPlayerState.GOING_OUT_PLANT:
			
			// The launch ends when the idle queued after the levelstart clip begins.
			if( m_Animation.IsPlaying("idle_left") || m_Animation.IsPlaying("idle_right") )
			{
				SetState( EPlayerState.MOVING );
			}
			
			break;
			
		case EPlayerState.BEING_ABSORBED:
			
			// The character is held in place every step; when no end-level clip is playing it is
			// deactivated and the level is completed, which also happens on the first step if
			// SetState started no such clip.
			ForceStop( true );
			        	
			if( !m_Animation.IsPlaying( "endlevel_topright" ) &&
			    !m_Animation.IsPlaying( "endlevel_topleft" ) &&
			    !m_Animation.IsPlaying( "endlevel_botleft" ) &&
			    !m_Animation.IsPlaying( "endlevel_botright" ) )
			{
				gameObject.SetActiveRecursively(false);
				World.Instance.OnLevelComplete();
			}
			
			break;
			
		case EPlayerState.SHOOTING:
			
			if(CarryItem!=null && CarryItem.IsThrowable())
			{
				// The throw is timed to the attack clip: the item leaves when the carry bone's
				// backward direction is within 25 degrees of the aim direction, and ThrowItem
				// clears the carry so it fires only once.
				float fAngleToFowardVec = Vector3.Angle( m_CarryBoneTransform.forward * -1f, m_vShootDir );
				if(fAngleToFowardVec <= 25f)
				{
					ThrowItem();
				}
			}
			
			// When the attack has returned to idle, any still-carried item gets a last throw, the
			// next queued item is reactivated and carried, and control returns to MOVING.
			if( m_Animation.IsPlaying("idle_left") || m_Animation.IsPlaying("idle_lefttired")
			|| m_Animation.IsPlaying("idle_right") || m_Animation.IsPlaying("idle_righttired"))
			{
				if(CarryItem!=null)
				{
					ThrowItem();
				}
				
				if(!IsInventoryEmpty())
				{
					InventoryItem newQueueItem = m_vInventoryQueue.Dequeue();
					if(newQueueItem!=null)
					{
						Item item = newQueueItem.GetItem();
						if(item!=null)
						{
							item.gameObject.SetActiveRecursively(true);
							SetCarryItem( item, newQueueItem.GetOffset() );
						}
					}
				}
				
				SetState(EPlayerState.MOVING);
			}
			
			break;
			
		case EPlayerState.CRASHED:
			
			// CRASHED ends once none of the six crash clips is playing, which means the queued
			// idle has taken over.
			if( !m_Animation.IsPlaying( "crash_left" ) &&
				!m_Animation.IsPlaying( "crash_topleft" ) &&
				!m_Animation.IsPlaying( "crash_botleft" ) &&
		    	!m_Animation.IsPlaying( "crash_right" ) &&
		    	!m_Animation.IsPlaying( "crash_topright" ) &&
		    	!m_Animation.IsPlaying( "crash_botright" ) )
			{
				SetState(EPlayerState.MOVING);
			}
		    
			break;
			
		case EPlayerState.STUNNED:
			
			// The velocity is held at zero for the stun duration; when the timer runs out the stun
			// type is cleared and control returns to MOVING.
			if(m_fStunnedTimer>0f)
			{
				m_fStunnedTimer -= Time.deltaTime;
				m_NavMeshAgent.velocity = Vector3.zero;
			}
			else
			{
				m_eStunnedType = EPlayerStunnedType.NOT_STUNNED;
				m_fStunnedTimer = 0f;
				SetState(EPlayerState.MOVING);
			}
			
			break;
		
		default:
			break;
		}
	}
	
	void UpdateAnim( Vector3 _vMove, Vector3 _vNextTarget )
	{
		// MOVING always updates the moving clips, AIMING only on gamepad so touch aiming keeps its
		// current clip, and LANDING plays the landing clip once.
		switch (m_State)
		{		
		case EPlayerState.MOVING:
		case EPlayerState.AIMING:
			if (m_State==EPlayerState.MOVING || (InputManager.Instance.IsGamepadEnabled() && m_State==EPlayerState.AIMING))
			{
				UpdateAnimMoving(_vMove, _vNextTarget);
			}
			break;
		case EPlayerState.LANDING:
			UpdateAnimLanding();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Maps a move-animation id to its clip name; idle and turn clips get the "tired" suffix while
	/// the dash cooldown runs, so IDLE_LEFT becomes "idle_lefttired", fast clips never do, and an
	/// unknown id returns an empty string after logging an error.
	/// </summary>
	string GetAnimName(EMoveAnim _eMoveAnim)
	{
		string str = string.Empty;
		switch(_eMoveAnim)
		{
		case EMoveAnim.IDLE_LEFT:
			str = "idle_left";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.IDLE_RIGHT:
			str = "idle_right";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
			
		case EMoveAnim.IDLE_TOPLEFT:
			str = "idle_topleft";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.IDLE_TOPRIGHT:
			str = "idle_topright";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.IDLE_BOTLEFT:
			str = "idle_botleft";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.IDLE_BOTRIGHT:
			str = "idle_botright";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
			
		case EMoveAnim.TURN_LEFT:
			str = "turn_left";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_RIGHT:
			str = "turn_right";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_TOPLEFT:
			str = "turn_topleft";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_TOPRIGHT:
			str = "turn_topright";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_BOTLEFT:
			str = "turn_botleft";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_BOTRIGHT:
			str = "turn_botright";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
			
		case EMoveAnim.TURN_LEFT_STOPPED:
			str = "turn_leftstopped";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_RIGHT_STOPPED:
			str = "turn_rightstopped";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_TOPLEFT_STOPPED:
			str = "turn_topleftstopped";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_TOPRIGHT_STOPPED:
			str = "turn_toprightstopped";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_BOTLEFT_STOPPED:
			str = "turn_botleftstopped";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
		
		case EMoveAnim.TURN_BOTRIGHT_STOPPED:
			str = "turn_botrightstopped";
			if( IsTired() )
			{
				str += "tired";
			}
			break;
			
		case EMoveAnim.FAST_LEFT:
			str = "fast_left";
			break;
			
		case EMoveAnim.FAST_RIGHT:
			str = "fast_right";
			break;
			
		case EMoveAnim.FAST_TOPLEFT:
			str = "fast_topleft";
			break;
			
		case EMoveAnim.FAST_TOPRIGHT:
			str = "fast_topright";
			break;
			
		case EMoveAnim.FAST_BOTLEFT:
			str = "fast_botleft";
			break;
			
		case EMoveAnim.FAST_BOTRIGHT:
			str = "fast_botright";
			break;
			
		case EMoveAnim.FAST_LEFT_STOPPED:
			str = "fast_leftstopped";
			break;
			
		case EMoveAnim.FAST_RIGHT_STOPPED:
			str = "fast_rightstopped";
			break;
			
		case EMoveAnim.FAST_TOPLEFT_STOPPED:
			str = "fast_topleftstopped";
			break;
			
		case EMoveAnim.FAST_TOPRIGHT_STOPPED:
			str = "fast_toprightstopped";
			break;
			
		case EMoveAnim.FAST_BOTLEFT_STOPPED:
			str = "fast_botleftstopped";
			break;
			
		case EMoveAnim.FAST_BOTRIGHT_STOPPED:
			str = "fast_botrightstopped";
			break;
			
		default:
			DebugTools.LogError("ERROR: Some animation name or id is wrong. Please CHECK!");
			break;
		}

		return str;
	}

	/// <summary>
	/// Picks cross-fades for the moving states; dash and stun return at once because their clips
	/// were started elsewhere and must not be replaced.
	/// </summary>
	void UpdateAnimMoving( Vector3 _vMove, Vector3 _vNextTarget )
	{
		if(IsSpeedingUp() || IsStunned())
		{
			return;
		}
		
		if ( _vMove.magnitude > 0f )
		{
			if( !InputManager.Instance.IsGamepadEnabled() )
			{
				// In touch mode turns are chosen only at the start of a move: speed was 0 last
				// step but velocity is non-zero now; if the next waypoint lies on the other side
				// from the current clip, a stopped-turn clip plays, then the matching idle.
				if(fSpeed == 0)
				{
					if(_vNextTarget.x > transform.position.x)
					{
						if(m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_LEFT ) 
						|| m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_LEFT ) )
						{
							if(IsNextTargetUp())
							{					
								if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_TOPRIGHT_STOPPED) ))
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_TOPRIGHT_STOPPED), m_PlayerAnimFadeSettings.fFadeToTurnRightStopped );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_TOPRIGHT) );
									m_eMoveState = EMovingState.MOVING_RIGHT;
								}
							}
							else if(IsNextTargetDown())
							{
								if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_BOTRIGHT_STOPPED) ))
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_BOTRIGHT_STOPPED), m_PlayerAnimFadeSettings.fFadeToTurnRightStopped );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_BOTRIGHT) );
									m_eMoveState = EMovingState.MOVING_RIGHT;
								}
							}
							else if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_RIGHT_STOPPED) ))
							{
							   	m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_RIGHT_STOPPED), m_PlayerAnimFadeSettings.fFadeToTurnRightStopped );
								m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_RIGHT) );
								DebugTools.LogInfo("CrossFade -> turn_rightstopped");
								m_eMoveState = EMovingState.MOVING_RIGHT;
							}
						}
					}
					else if(_vNextTarget.x < transform.position.x)
					{
						if(m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_RIGHT )
						|| m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_RIGHT ) )
						{
							if(IsNextTargetUp())
							{							
								if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_TOPLEFT_STOPPED) ))
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_TOPLEFT_STOPPED), m_PlayerAnimFadeSettings.fFadeToTurnLeftStopped );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_TOPLEFT) );
									m_eMoveState = EMovingState.MOVING_LEFT;
								}
							}
							else if(IsNextTargetDown())
							{
								if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_BOTLEFT_STOPPED) ))
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_BOTLEFT_STOPPED), m_PlayerAnimFadeSettings.fFadeToTurnLeftStopped );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_BOTLEFT) );
									m_eMoveState = EMovingState.MOVING_LEFT;
								}
							}
							else if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_LEFT_STOPPED) ))
							{
								m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_LEFT_STOPPED), m_PlayerAnimFadeSettings.fFadeToTurnLeftStopped );
								m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_LEFT) );
								DebugTools.LogInfo("CrossFade -> turn_leftstopped");
								m_eMoveState = EMovingState.MOVING_LEFT;
							}
						}
					}
				}
			}
			else
			{
				// On gamepad, turns are chosen while moving; up and down turn variants play unless
				// one is already running, and the plain side turn needs a speed at or below
				// m_MinSpeedRequiredToTurn and no turn already in progress.
				if(fSpeed > 0)
				{
					// IDLE -> TURN_RIGHT
					if(_vNextTarget.x > transform.position.x)
					{
						if(m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_LEFT ) 
						|| m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_LEFT ) )
						{
							if(IsNextTargetUp())
							{					
								if( !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_TOPRIGHT) ) && !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_TOPRIGHT_STOPPED) ) )
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_TOPRIGHT), m_PlayerAnimFadeSettings.fFadeToTurnTopRight );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_TOPRIGHT) );
									DebugTools.LogInfo("CrossFade -> turn_topright");
									m_eMoveState = EMovingState.MOVING_RIGHT;
								}
							}
							else if(IsNextTargetDown())
							{
								if( !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_BOTRIGHT) ) && !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_BOTRIGHT_STOPPED) ) )
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_BOTRIGHT), m_PlayerAnimFadeSettings.fFadeToTurnBotRight );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_BOTRIGHT) );
									DebugTools.LogInfo("CrossFade -> turn_botright");
									m_eMoveState = EMovingState.MOVING_RIGHT;
								}
							}
							else if(m_NavMeshAgent.velocity.magnitude <= m_MinSpeedRequiredToTurn && !m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_RIGHT ))
							{
								m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_RIGHT), m_PlayerAnimFadeSettings.fFadeToTurnRight );
								m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_RIGHT) );
								m_eMoveState = EMovingState.MOVING_RIGHT;
							}
						}
					}
					// IDLE -> TURN_LEFT
					else if(_vNextTarget.x < transform.position.x)
					{
						if(m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_RIGHT )
						|| m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_RIGHT ) )
						{
							if(IsNextTargetUp())
							{							
								if( !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_TOPLEFT) ) && !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_TOPLEFT_STOPPED) ) )
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_TOPLEFT), m_PlayerAnimFadeSettings.fFadeToTurnTopLeft );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_TOPLEFT) );
									m_eMoveState = EMovingState.MOVING_LEFT;
								}
							}
							else if(IsNextTargetDown())
							{
								if( !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_BOTLEFT) ) && !m_Animation.IsPlaying( GetAnimName(EMoveAnim.TURN_BOTLEFT_STOPPED) ) )
								{
									m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_BOTLEFT), m_PlayerAnimFadeSettings.fFadeToTurnBotLeft );
									m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_BOTLEFT) );
									m_eMoveState = EMovingState.MOVING_LEFT;
								}
							}
							else if(m_NavMeshAgent.velocity.magnitude <= m_MinSpeedRequiredToTurn && !m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_LEFT ))
							{
								m_Animation.CrossFade( GetAnimName(EMoveAnim.TURN_LEFT), m_PlayerAnimFadeSettings.fFadeToTurnLeft );
								m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_LEFT) );
								m_eMoveState = EMovingState.MOVING_LEFT;
							}
						}
					}
				}
			}
		}
		// STOP
		
		if( fSpeed > 0 )
		{
			// While moving and not turning, the idle clip follows the sign of the velocity x; near
			// the end of a touch path (at most two corners and 8 units left) or below 0.5 speed on
			// gamepad the plain side idle wins over the up and down variants, and an x of exactly
			// 0 changes nothing.
			if( !m_MovementHelper.IsTurning() )
			{
				if((InputManager.Instance.IsGamepadEnabled() && m_NavMeshAgent.velocity.magnitude <= 0.5f)
				|| (!InputManager.Instance.IsGamepadEnabled() && m_NavMeshAgent.path.corners.Length <= 2 && m_NavMeshAgent.remainingDistance <= 8f) )
				{
					if(_vMove.x < 0)
					{
						if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_LEFT) ))
						{
							m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_LEFT), m_PlayerAnimFadeSettings.fFadeToIdleLeft );
						}
					}
					else if(_vMove.x > 0)
					{
						if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_RIGHT) ))
						{
							m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_RIGHT), m_PlayerAnimFadeSettings.fFadeToIdleRight );
						}
					}
				}
				else if(IsGoingUp())
				{
					if(_vMove.x < 0)
					{
						if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_TOPLEFT) ))
						{
							m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_TOPLEFT), m_PlayerAnimFadeSettings.fFadeToIdleTopLeft );
						}
					}
					else if(_vMove.x > 0)
					{
						if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_TOPRIGHT) ))
						{
							m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_TOPRIGHT), m_PlayerAnimFadeSettings.fFadeToIdleTopRight );
							DebugTools.LogInfo("CrossFade -> idle_topright");
						}
					}
				}
				else if(IsGoingDown())
				{
					if(_vMove.x < 0)
					{
						if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_BOTLEFT) ))
						{
							m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_BOTLEFT), m_PlayerAnimFadeSettings.fFadeToIdleBotLeft );
						}
					}
					else if(_vMove.x > 0)
					{
						if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_BOTRIGHT) ))
						{
							m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_BOTRIGHT), m_PlayerAnimFadeSettings.fFadeToIdleBotRight );
							DebugTools.LogInfo("CrossFade -> idle_botright");
						}
					}
				}
				else if(_vMove.x < 0)
				{
					if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_LEFT) ))
					{
						m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_LEFT), m_PlayerAnimFadeSettings.fFadeToIdleLeft );
					}
				}
				else if(_vMove.x > 0)
				{
					if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_RIGHT) ))
					{
						m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_RIGHT), m_PlayerAnimFadeSettings.fFadeToIdleRight );
					}
				}
			}
		}
		else
		{
			// When stopped, the idle plays on the side stored in m_eMoveState with the default
			// fade length.
			if(!m_MovementHelper.IsTurning())
			{
				if(m_eMoveState == EMovingState.MOVING_LEFT)
				{
					if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_LEFT) ))
					{
						m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_LEFT) );
						DebugTools.LogInfo("CrossFade -> idle_left !!STOPPED");
					}
				}
				else
				{		
					if(!m_Animation.IsPlaying( GetAnimName(EMoveAnim.IDLE_RIGHT) ))
					{
						m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_RIGHT) );
						DebugTools.LogInfo("CrossFade -> idle_right !!STOPPED");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Plays the landing clip for the target's wall orientation, queues the matching hidden clip
	/// and moves straight to LANDED, so this runs for only one step per landing.
	/// </summary>
	void UpdateAnimLanding()
	{
		if(m_LandingTarget != null)
		{
			switch(m_LandingTarget.GetLandingType())
			{
			case ELandingType.LANDING_TOP:
				if(!m_Animation.IsPlaying("landing_top"))
				{
					m_Animation.CrossFade( "landing_top" );
					m_Animation.CrossFadeQueued("hidden_top");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			case ELandingType.LANDING_BOTTOM:
				if(!m_Animation.IsPlaying("landing_bot"))
				{
					m_Animation.CrossFade( "landing_bot" );
					m_Animation.CrossFadeQueued("hidden_bot");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			case ELandingType.LANDING_LEFT:
				if(!m_Animation.IsPlaying("landing_left"))
				{
					m_Animation.CrossFade( "landing_left" );
					m_Animation.CrossFadeQueued("hidden_left");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			case ELandingType.LANDING_RIGHT:
				if(!m_Animation.IsPlaying("landing_right"))
				{
					m_Animation.CrossFade( "landing_right" );
					m_Animation.CrossFadeQueued("hidden_right");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			case ELandingType.LANDING_TOP_LEFT:
				if(!m_Animation.IsPlaying("landing_topleft"))
				{
					m_Animation.CrossFade( "landing_topleft" );
					m_Animation.CrossFadeQueued("hidden_topleft");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			case ELandingType.LANDING_TOP_RIGHT:
				if(!m_Animation.IsPlaying("landing_topright"))
				{
					m_Animation.CrossFade( "landing_topright" );
					m_Animation.CrossFadeQueued("hidden_topright");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			case ELandingType.LANDING_BOTTOM_LEFT:
				if(!m_Animation.IsPlaying("landing_botleft"))
				{
					m_Animation.CrossFade( "landing_botleft" );
					m_Animation.CrossFadeQueued("hidden_botleft");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			case ELandingType.LANDING_BOTTOM_RIGHT:
				if(!m_Animation.IsPlaying("landing_botright"))
				{
					m_Animation.CrossFade( "landing_botright" );
					m_Animation.CrossFadeQueued("hidden_botright");
					SetState(EPlayerState.LANDED);
				}
				break;
				
			default:
				break;
			}
		}
	}
	
	/// <summary>
	/// Exit actions switch on the old state and entry actions on the new one; m_State is assigned
	/// last, so entry code that reads m_State, such as MOVING checking for LANDED, still sees the
	/// old state, and calling with the current state runs both.
	/// </summary>
	void SetState(EPlayerState _newState)
	{
		DebugTools.LogInfo("Set Player State: " + _newState);
		
		if(_newState != EPlayerState.MOVING)
		{
			// The boring timer resets before the early return below, so even a refused transition
			// clears it.
			m_fBoringTimer = 0f;
		}
		
		switch (m_State)
		{
		case EPlayerState.MOVING:
			// Leaving MOVING or LANDED hands position control back to the agent, which entering
			// LANDING had detached.
			m_NavMeshAgent.updatePosition = true;
			break;
		case EPlayerState.LANDING:
			break;
		case EPlayerState.LANDED:
			m_NavMeshAgent.updatePosition = true;
			// Leaving LANDED forgets the landing target, so lifting off always needs a fresh Land
			// call to land again.
			ResetLandingTarget();
			break;
		case EPlayerState.GOING_OUT_PLANT:
			// Leaving the launch restores the material that matches the current light state.
			if(AreLightsOn())
			{
				ChangeMaterial( m_DefaultMaterial );
			}
			else
			{
				ChangeMaterial( m_UnlitMaterial );
			}
			break;
		case EPlayerState.SHOOTING:
			// A hit during the attack is refused before m_State changes, so SHOOTING continues and
			// its throw still happens.
			if(_newState == EPlayerState.HIT)
			{
				return;
			}
			break;
		default:
			break;
		}
		
		switch(_newState)
		{
		case EPlayerState.LANDING:
			// The agent is detached and the transform snapped exactly onto the landing point so
			// the landing clip starts from that spot.
			m_NavMeshAgent.updatePosition = false;
					
			if(m_LandingTarget!=null)
			{
				transform.position = m_LandingTarget.GetPosition();
			}

			break;
		case EPlayerState.MOVING:
			
			if(!m_bPlayingFlyingSound)
			{
				m_SoundSource.PlaySoundFromList("Flying");
				m_bPlayingFlyingSound = true;
			}
			
			// Lifting off from a wall fades to idle_left, and the lights come back on if they were
			// on before landing.
			if(m_State == EPlayerState.LANDED)
			{
				m_Animation.CrossFade( GetAnimName(EMoveAnim.IDLE_LEFT) );
				
				
				if(m_bLightStateBeforeLanding)
				{
					SwitchOnOffLights( true );
				}
			}
			break;
		// The hit clip's side follows the clip that was playing, and the velocity is zeroed so the
		// hit visibly stops the character.
		case EPlayerState.HIT:
			if(m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_LEFT ))
			{
				m_Animation.CrossFade("hit_left");
				m_Animation.CrossFadeQueued(GetAnimName(EMoveAnim.IDLE_LEFT));
			}
			else
			{
				m_Animation.CrossFade("hit_right");
				m_Animation.CrossFadeQueued(GetAnimName(EMoveAnim.IDLE_RIGHT));
			}
			
			if(m_NavMeshAgent!=null)
			{
				m_NavMeshAgent.velocity = Vector3.zero;
			}
			break;
		case EPlayerState.LANDED:
			m_SoundSource.StopSoundsFromList("Flying");
			m_bPlayingFlyingSound = false;
			
			// Landing cuts the remaining dash cooldown to at most 0.1 s: 2.4 s left becomes 0.1 s.
			if(m_fSpeedUpCooldown>0.1f)
			{
				m_fSpeedUpCooldown = 0.1f;
			}
			
			m_FacialController.SetFace("hidden");
			
			break;
		case EPlayerState.DYING:
			
			m_FacialController.SetFace("sad");
			
			m_SoundSource.StopSoundsFromList("Flying");
			m_bPlayingFlyingSound = false;
			
			if(m_NavMeshAgent!=null)
			{
				m_NavMeshAgent.Stop();
			}
			
			if(m_bPlayDeathAnimation)
			{
				m_Animation.CrossFade( "die_left" );
			}
			
			break;
		case EPlayerState.WAITING_TO_BE_LAUNCHED:
			
			ChangeMaterial( m_UnlitNotHiddenMaterial );
			
			break;
			
		case EPlayerState.GOING_OUT_PLANT:
			
			// The launch profile replaces the agent settings, and the levelstart clip's side
			// follows m_eMoveState, set beforehand by ForceGoOutPlantState.
			ApplyNavMeshAgentSetting( m_LaunchNavMeshAgentSetting );
			
			if(m_eMoveState == EMovingState.MOVING_RIGHT)
			{
				DebugTools.LogInfo("Launching Shiny to the right!");
				m_Animation.Play( "levelstart_right" );
				m_Animation.PlayQueued( "idle_right" );
			}
			else
			{
				DebugTools.LogInfo("Launching Shiny to the left!");
				m_Animation.Play( "levelstart_left" );
				m_Animation.PlayQueued( "idle_left" );
			}
			
			m_FacialController.SetFace("start_level");
			
			break;
			
		case EPlayerState.BEING_ABSORBED:
			
			ChangeMaterial( m_UnlitNotHiddenMaterial );
			m_FacialController.SetFace("happy");
			
			// The end-level clip follows the angle to the absorb target: a target at offset
			// (-3,0,3) gives 135, so "endlevel_topleft" plays; exactly -90 or -180 match no
			// branch.
			Vector3 vAbsorbVec = m_vAbsorbTarget - transform.position;
			float fAbsorbAngle = Mathf.Atan2(vAbsorbVec.z, vAbsorbVec.x) * Mathf.Rad2Deg;

			if(fAbsorbAngle >= 0 && fAbsorbAngle <= 90)
			{
				m_Animation.CrossFade( "endlevel_topright" );
			}
			else if(fAbsorbAngle > 90 && fAbsorbAngle <= 180)
			{
				m_Animation.CrossFade( "endlevel_topleft" );
			}
			else if(fAbsorbAngle > -180 && fAbsorbAngle < -90)
			{
				m_Animation.CrossFade( "endlevel_botleft" );
				
			}
			else if(fAbsorbAngle > -90 && fAbsorbAngle < 0)
			{
				m_Animation.CrossFade( "endlevel_botright" );
			}

			// Clears the target and arms the LateUpdate snap-back; UpdateLogic repeats this every
			// step while absorbed.
			ForceStop( true );
			
			break;
			
		case EPlayerState.SHOOTING:
			
			// Play rather than CrossFade starts the attack immediately; UpdateLogic watches for
			// the queued idle to end SHOOTING.
			if(m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_LEFT ))
			{
				m_Animation.Play("attack_left");
				m_Animation.PlayQueued(GetAnimName(EMoveAnim.IDLE_LEFT));
			}
			else
			{
				m_Animation.Play("attack_right");
				m_Animation.PlayQueued(GetAnimName(EMoveAnim.IDLE_RIGHT));
			}
			
			break;
			
		case EPlayerState.CRASHED:
			
			// The crash clip follows the velocity's x sign and the up or down tests on the
			// movement angle, and idle on the same side is queued.
			if(IsGoingLeft())
			{
				if(IsGoingUp())
				{
					m_Animation.Play("crash_topleft");
				}
				else if(IsGoingDown())
				{
					m_Animation.Play("crash_botleft");
				}
				else
				{
					m_Animation.Play("crash_left");
				}
				m_Animation.CrossFadeQueued(GetAnimName(EMoveAnim.IDLE_LEFT));
			}
			else
			{
				if(IsGoingUp())
				{
					m_Animation.Play("crash_topright");
				}
				else if(IsGoingDown())
				{
					m_Animation.Play("crash_botright");
				}
				else
				{
					m_Animation.Play("crash_right");
				}
				m_Animation.CrossFadeQueued(GetAnimName(EMoveAnim.IDLE_RIGHT));
			}
			
			m_FacialController.SetFace("groggy");
			
			break;
			
		case EPlayerState.STUNNED:
			
			// Any left-facing moving or turning clip selects the left stun clips; the stained stun
			// always returns to plain side idle, while the default stun returns to the up, down or
			// side idle that matches the movement angle.
			if( m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.MOVING_LEFT ) 
			|| m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_LEFT )
			|| m_MovementHelper.IsPlayingAnimationFromMovingState( EMovingState.TURNING_LEFT_STOPPED ) )
			{
				if(m_eStunnedType == EPlayerStunnedType.STAINED)
				{
					m_Animation.CrossFade("idle_leftstunnedstained");
					m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_LEFT) );
				}
				else
				{
					m_Animation.CrossFade("idle_leftstunned");
					if( IsGoingUp() )
					{
						m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_TOPLEFT) );
					}
					else if( IsGoingDown() )
					{
						m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_BOTLEFT) );
					}
					else
					{
						m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_LEFT) );
					}
				}
			}
			else
			{
				if(m_eStunnedType == EPlayerStunnedType.STAINED)
				{
					m_Animation.CrossFade("idle_rightstunnedstained");
					m_Animation.CrossFadeQueued(GetAnimName(EMoveAnim.IDLE_RIGHT));
				}
				else
				{
					m_Animation.CrossFade("idle_rightstunned");
					if( IsGoingUp() )
					{
						m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_TOPRIGHT) );
					}
					else if( IsGoingDown() )
					{
						m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_BOTRIGHT) );
					}
					else
					{
						m_Animation.CrossFadeQueued( GetAnimName(EMoveAnim.IDLE_RIGHT) );
					}
				}
			}
			
			m_fStunnedSecurityTimer = STUN_SECURITY_TIME;
			
			break;
		}
		
		m_State = _newState;
	}
	
	private void SwitchOnOffLights( bool _bOn )
	{
		SwitchOnOffLights( _bOn, true );
	}
	
	/// <summary>
	/// Lit swaps in the default material and shows the light particles, unlit does the opposite;
	/// _bPlaySound picks whether the on or off sound plays, and every non-null light is enabled or
	/// disabled to match.
	/// </summary>
	private void SwitchOnOffLights( bool _bOn, bool _bPlaySound )
	{
		if(_bOn)
		{
			ChangeMaterial( m_DefaultMaterial );
			if(m_LightOnParticlesGO!=null)
			{
				m_LightOnParticlesGO.SetActiveRecursively(true);
			}
			
			if(_bPlaySound && m_SoundSource!=null)
			{
				m_SoundSource.PlaySound("Shiny_light_on1");
			}
		}
		else
		{
			ChangeMaterial( m_UnlitMaterial );
			if(m_LightOnParticlesGO!=null)
			{
				m_LightOnParticlesGO.SetActiveRecursively(false);
			}
			
			if(_bPlaySound && m_SoundSource!=null)
			{
				m_SoundSource.PlaySound("Shiny_light_off1");
			}
		}
		
		if(m_vShinyLights==null)
		{
			return;
		}
		
		for(int i=0; i<m_vShinyLights.Count; ++i)
		{
			Light l = m_vShinyLights[i];
			if(l!=null)
			{
				l.enabled = _bOn;
			}
		}
	}
	
	/// <summary>
	/// Outside MOVING the animation can carry the body away from the transform, for example while
	/// landed, so the root bone's world position is used instead.
	/// </summary>
	private void CalcGhostPosition()
	{
		if( m_State != EPlayerState.MOVING && m_RootBoneTransform!=null )
		{
			m_vGhostPosition = m_RootBoneTransform.position;
		}
		else
		{
			m_vGhostPosition = transform.position;
		}
	}
	
	/// <summary>
	/// Registers the blinks (3 s delay) and every face name that SetFace is called with in this
	/// class; the other constructor arguments are passed through as written and their meaning is
	/// defined by FacialState.
	/// </summary>
	private void PrepareFacial()
	{
		if(m_FacialController==null || m_Animation==null)
		{
			return;
		}
		
		m_FacialController.BlinkDelay = 3f;
		m_FacialController.AddBlink( "facial_normalblink", EFacialGroup.NORMAL );
		m_FacialController.AddBlink( "facial_tiredblink", EFacialGroup.TIRED );
		m_FacialController.AddBlink( "facial_angryblink", EFacialGroup.ANGRY );
		
		FacialState standardState = new FacialState( "standard", 0, EFacialGroup.NORMAL, new string[]{ "facial_standard" }, -1f, false, false, m_Animation );
		m_FacialController.AddFacialState( standardState );
		
		FacialState happyState = new FacialState( "happy", 7, EFacialGroup.NORMAL, new string[]{ "facial_happy" }, 4f, false, true, m_Animation );
		m_FacialController.AddFacialState( happyState );
		
		FacialState hiddenState = new FacialState( "hidden", 5, EFacialGroup.NORMAL, new string[]{ "facial_hidden01", "facial_hidden02", "facial_hidden03", "facial_hidden04", "facial_hidden05" }, 2f, false, true, m_Animation );
		m_FacialController.AddFacialState( hiddenState );
		
		FacialState fearState = new FacialState( "fear", 7, EFacialGroup.NORMAL, new string[]{ "facial_fear" }, 10f, true, true, m_Animation );
		m_FacialController.AddFacialState( fearState );
		
		FacialState sadState = new FacialState( "sad", 8, EFacialGroup.NORMAL, new string[]{ "facial_sad" }, 3f, true, true, m_Animation );
		m_FacialController.AddFacialState( sadState );
		
		FacialState fascinatedState = new FacialState( "fascinated", 4, EFacialGroup.NORMAL, new string[]{ "facial_fascinated" }, 2f, true, true, m_Animation );
		m_FacialController.AddFacialState( fascinatedState );
		
		FacialState fascinatedTiredState = new FacialState( "fascinated_tired", 4, EFacialGroup.TIRED, new string[]{ "facial_fascinated" }, 2f, true, true, m_Animation );
		m_FacialController.AddFacialState( fascinatedTiredState );
		
		FacialState tiredState = new FacialState( "tired", 0, EFacialGroup.TIRED, new string[]{ "facial_tiredstandard" }, 2f, false, true, m_Animation );
		m_FacialController.AddFacialState( tiredState );
		
		FacialState groggyState = new FacialState( "groggy", 6, EFacialGroup.TIRED, new string[]{ "facial_groggy" }, 2f, false, true, m_Animation );
		m_FacialController.AddFacialState( groggyState );
		
		FacialState angryState = new FacialState( "angry", 0, EFacialGroup.ANGRY, new string[]{ "facial_angry" }, 2f, false, true, m_Animation );
		m_FacialController.AddFacialState( angryState );
		
		FacialState evilState = new FacialState( "evil", 2, EFacialGroup.NORMAL, new string[]{ "facial_evil" }, 2f, true, true, m_Animation );
		m_FacialController.AddFacialState( evilState );
		
		FacialState yawnState = new FacialState( "yawn", 1, EFacialGroup.NORMAL, new string[]{ "facial_yawn" }, 2f, false, true, m_Animation );
		m_FacialController.AddFacialState( yawnState );
		
		FacialState carryItemState = new FacialState( "carry_item", 3, EFacialGroup.NORMAL, new string[]{ "facial_carryitem" }, 10f, false, true, m_Animation );
		m_FacialController.AddFacialState( carryItemState );
		
		FacialState startTurboState = new FacialState( "start_turbo", 4, EFacialGroup.NORMAL, new string[]{ "facial_startturbo" }, 2f, true, false, m_Animation );
		m_FacialController.AddFacialState( startTurboState );
		
		FacialState turboState = new FacialState( "turbo", 5, EFacialGroup.NORMAL, new string[]{ "facial_turbo" }, 2f, true, false, false, m_Animation );
		m_FacialController.AddFacialState( turboState );
		
		FacialState hitState = new FacialState( "hit", 6, EFacialGroup.NORMAL, new string[]{ "facial_hit" }, 5f, true, true, m_Animation );
		m_FacialController.AddFacialState( hitState );
		
		FacialState startLevelState = new FacialState( "start_level", 2, EFacialGroup.NORMAL, new string[]{ "facial_startlevel" }, 2f, true, true, m_Animation );
		m_FacialController.AddFacialState( startLevelState );
	}
	
	/// <summary>
	/// Reports on only while every non-null light is enabled; an empty list counts as on.
	/// </summary>
	public bool AreLightsOn()
	{
		if(m_vShinyLights==null)
		{
			return false;
		}
		
		for(int i=0; i<m_vShinyLights.Count; ++i)
		{
			Light l = m_vShinyLights[i];
			if(l!=null && !l.enabled)
			{
				return false;
			}
		}
		
		return true;
	}
	
	/// <summary>
	/// A null material is ignored; otherwise every cached renderer gets it through the renderer's
	/// material property.
	/// </summary>
	public void ChangeMaterial( Material _newMat )
	{
		if(_newMat==null)
		{
			return;
		}
		
		for(int i=0;i<m_vRenderers.Count;++i)
		{
			m_vRenderers[i].material = _newMat;
		}
		
		DebugTools.LogInfo("Changed " + m_vRenderers.Count + " materials in Shiny");
	}
	
	/// <summary>
	/// Ignored in god mode on debug builds, while dying, and within 2 s of the last hit; otherwise
	/// the dash stops, hit particles appear 2 units above, and a lethal hit costs one life.
	/// </summary>
	public void Hit(GameObject _fromGO, bool _bCanKill, bool _bStun)
	{
		if(Debug.isDebugBuild && World.Instance.IsGodMode())
		{
			return;
		}
		
		if( m_State == EPlayerState.DYING)
		{
			return;
		}
		
		if(m_fHitSecurityTimer>0f)
		{
			return;
		}
		
		DebugTools.LogInfo("Hit!");
		m_SoundSource.PlaySoundFromList("Hit");
		
		m_fHitSecurityTimer = HIT_SECURITY_TIME;
		
		ForceStopSpeedUp();
		
		if(m_HitParticlesGO!=null)
		{
			m_HitParticlesGO.SetActiveRecursively(true);
			
			m_HitParticlesGO.transform.position = transform.position + new Vector3(0f, 2f, 0);
		}
		
		if(_bCanKill)
		{
			m_iLives -= 1;
			if(m_iLives > 0)
			{
				m_FacialController.SetFace("hit");
				
				// Ground Hit:
				if(m_State!=EPlayerState.LANDED)
				{
					// With lives left, an unlanded character enters HIT and returns, so a killing
					// hit never also stuns it; a landed character is lifted off and then falls
					// through to the optional stun.
					SetState(EPlayerState.HIT);
					return;
				}
				
				// Land Hit:
				ForceLiftOff();
			}
			else
			{
				// The last life plays the death clip; with 3 lives the third lethal hit takes this
				// path.
				ForceDeath(true);
				return;
			}
		}
		
		if(_bStun)
		{
			Stun( _fromGO );
		}
	}
	
	/// <summary>
	/// Ignored while already stunned or during the 3 s immunity; the attacker object must not be
	/// null, since its name is read.
	/// </summary>
	public void Stun(GameObject _fromGO)
	{
		if( IsStunned() )
		{
			return;
		}

		if( m_fStunnedSecurityTimer > 0f )
		{
			return;
		}
		
		m_FacialController.SetFace("hit");
		
		// Attackers whose name starts with "Slug" give the stained stun for 1.25 s; everything
		// else stuns for 1 s.
		if(_fromGO.name.StartsWith("Slug"))
		{
			DebugTools.LogInfo("Stunned type: STAINED");
			m_fStunnedTimer = 1.25f;
			m_eStunnedType = EPlayerStunnedType.STAINED;
		}
		else
		{
			DebugTools.LogInfo("Stunned type: DEFAULT_STUN");
			m_fStunnedTimer = 1f;
			m_eStunnedType = EPlayerStunnedType.DEFAULT_STUN;
		}
		
		SetState(EPlayerState.STUNNED);
	}
	
	/// <summary>
	/// Only inside an invisible zone's bounds, tested at the ghost position, and only when the
	/// lights are off or the level is not at night; a lit character at night is never invisible.
	/// </summary>
	public bool IsInvisible()
	{
		if(!AreLightsOn() || World.Instance.GetLeveLSettings().GetDayTime()!=EDayTime.NIGHT)
		{
			for(int i=0; i<m_vInvisibleZones.Count; ++i)
			{
				InvisibleZone iz = m_vInvisibleZones[i];
				if(iz!=null)
				{
					if( iz.GetBounds().Contains( GhostPosition ) )
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}

	public void LockControl()
	{
		LockControl( true, true, true );
	}
	
	/// <summary>
	/// Only flags whose argument is true are locked; false leaves that flag as it was, and
	/// UnlockControl works the same way in reverse.
	/// </summary>
	public void LockControl(bool _bMovement, bool _bLanding, bool _bStunning)
	{
		if(_bMovement)
		{
			m_bCanMove = false;
		}
		
		if(_bLanding)
		{
			m_bCanLand = false;
		}
		
		if(_bStunning)
		{
			m_bCanStun = false;
		}
	}
	
	public void UnlockControl()
	{
		UnlockControl( true, true, true );
	}
	
	public void UnlockControl(bool _bMovement, bool _bLanding, bool _bStunning)
	{
		if(_bMovement)
		{
			m_bCanMove = true;
		}
		
		if(_bLanding)
		{
			m_bCanLand = true;
		}
		
		if(_bStunning)
		{
			m_bCanStun = true;
		}
	}
	
	public void ForceTarget(Vector3 _vTargetPosition)
	{
		if(m_NavMeshAgent==null)
		{
			return;
		}
		ForceTarget( _vTargetPosition, m_NavMeshAgent.speed );
	}
	
	/// <summary>
	/// Lifts off first if landed, then sets the agent speed and destination directly, leaving
	/// vTargetPos, the profile and the cursor unchanged.
	/// </summary>
	public void ForceTarget(Vector3 _vTargetPosition, float _fForcedSpeed)
	{
		if(m_NavMeshAgent==null)
		{
			return;
		}
		
		if(IsLanded())
		{
			ForceLiftOff();
		}
		
		m_NavMeshAgent.speed = _fForcedSpeed;
		m_NavMeshAgent.SetDestination(_vTargetPosition);
	}
	
	/// <summary>
	/// Keeps the current height so the character stays on the movement plane.
	/// </summary>
	public void ForcePosition(Vector3 _vPosition)
	{
		_vPosition.y = transform.position.y;
		transform.position = _vPosition;
	}
	
	/// <summary>
	/// Sets the launch side and launches only when PrepareToBeLaunched has put the character in the
	/// waiting state; otherwise only the facing changes.
	/// </summary>
	public void ForceGoOutPlantState( bool _bRight )
	{
		if(_bRight)
		{
			m_eMoveState = EMovingState.MOVING_RIGHT;
		}
		else
		{
			m_eMoveState = EMovingState.MOVING_LEFT;
		}

		
		if( IsPreparedToBeLaunched() )
		{
			SetState(EPlayerState.GOING_OUT_PLANT);
		}
	}
	
	public void ForceStop()
	{
		ForceStop( true, true );
	}
	
	public void ForceStop(bool _bClearTargetPos)
	{
		ForceStop( _bClearTargetPos, true );
	}
	
	/// <summary>
	/// Arms the next LateUpdate to move back to the last recorded position; clearing the target
	/// makes CheckTargetReached latch on the next step, and the dash flag is cleared only when
	/// asked.
	/// </summary>
	public void ForceStop(bool _bClearTargetPos, bool _bStopSpeedingUp)
	{
		DebugTools.LogInfo("ForceStop (" + _bClearTargetPos + ", " + _bStopSpeedingUp + ")");
		
		m_bForceLastPosition = true;
		
		if(_bClearTargetPos)
		{
			vTargetPos = transform.position;
		}
		
		if( _bStopSpeedingUp && m_bSpeedingUp)
		{
			ForceStopSpeedUp();
		}
		
		m_NavMeshAgent.velocity = Vector3.zero;
	}
	
	/// <summary>
	/// Clears only the flag; FixedUpdate's non-dash branch then stops the start particles and hides
	/// the trail.
	/// </summary>
	public void ForceStopSpeedUp()
	{
		DebugTools.LogInfo("ForceStopSpeedUp");
		
		m_bSpeedingUp = false;
	}
	
	public void ForceSwitchOnOffLights( bool _bOn )
	{
		SwitchOnOffLights( _bOn, false );
	}
	
	public void ForceNavMeshDetach()
	{
		if(m_NavMeshAgent!=null)
		{
			m_NavMeshAgent.updatePosition = false;
		}
	}
	
	/// <summary>
	/// Leaves 1 s of cooldown, shorter than the 3 s a dash sets, so the crash still shows the
	/// charging and recovery effects.
	/// </summary>
	public void ForceResetSpeedUpCooldown()
	{
		m_fSpeedUpCooldown = 1f;
	}
	
	/// <summary>
	/// The target is stored first because the BEING_ABSORBED entry in SetState reads it to choose
	/// the end-level clip.
	/// </summary>
	public void Absorb(Vector3 _vAbsorbTarget)
	{
		m_vAbsorbTarget = _vAbsorbTarget;
		SetState(EPlayerState.BEING_ABSORBED);
	}
	
	public void PrepareToBeLaunched()
	{
		SetState(EPlayerState.WAITING_TO_BE_LAUNCHED);
	}
	
	public void ForceFace( string _strState )
	{
		m_FacialController.SetFace( _strState );
	}
	
	public bool IsLanded()
	{
		return (m_State == EPlayerState.LANDED);
	}
	
	public bool IsTurning()
	{
		return m_MovementHelper.IsTurning();
	}
	
	/// <summary>
	/// Previous step's agent speed, see fSpeed.
	/// </summary>
	public float Speed
	{
		get{ return fSpeed; }
	}
	
	/// <summary>
	/// The agent's configured maximum speed, which profiles and the touch slowdown change, not its
	/// current velocity.
	/// </summary>
	public float MaxSpeed
	{
		get{ return (m_NavMeshAgent!=null) ? m_NavMeshAgent.speed : 0f;}
	}
	
	public bool IsSpeedingUp()
	{
		return m_bSpeedingUp;
	}
	
	public bool IsPreparedToBeLaunched()
	{
		return (m_State == EPlayerState.WAITING_TO_BE_LAUNCHED);
	}
	
	public bool IsBeingAbsorbed()
	{
		return (m_State == EPlayerState.BEING_ABSORBED);
	}
	
	public Vector3 GetMovementVector()
	{
		return vLastMove;
	}
	
	public float GetMovementAngle()
	{
		return fMoveAngle;
	}
	
	public Vector3 GetTarget()
	{
		return vTargetPos;
	}
	
	public LandingTarget GetLandingTarget()
	{
		return m_LandingTarget;
	}
	
	public bool CanMove()
	{
		return m_bCanMove;
	}
	
	public bool CanLand()
	{
		return m_bCanLand;
	}
	
	public bool CanStun()
	{
		return m_bCanStun;
	}
	
	public Vector3 Position
	{
		get{ return transform.position; }
	}
	
	public Vector3 GhostPosition
	{
		get{ return m_vGhostPosition; }
	}
	
	public int Lives
	{
		get
		{
			return m_iLives;
		}
		set
		{
			m_iLives = value;
		}
	}
	
	/// <summary>
	/// Coins is the count at the LIGHT_BALL index of the item counters.
	/// </summary>
	public int Coins
	{
		get{ return m_vInventoryItemsCount[ (int)EItemType.LIGHT_BALL ];}
		set{ m_vInventoryItemsCount[ (int)EItemType.LIGHT_BALL ] = value; }
	}
	
	public void ShowThought()
	{
		m_CloudParticles.Play();
	}
	
	public bool IsCarryingItem()
	{
		return m_CarryItem != null;
	}
	
	public Item CarryItem
	{
		get{ return m_CarryItem; }
	}
	
	public Vector3 CarryItemOffset
	{
		get{ return m_vCarryItemOffset; }
	}
	
	/// <summary>
	/// Every added item raises its type's count; the first becomes the carry item, and later ones
	/// are deactivated and queued in arrival order.
	/// </summary>
	public void AddItemToInventory( Item _item, Vector3 _vOffset)
	{
		if(_item!=null)
		{
			m_vInventoryItemsCount[ (int)_item.ItemType ]++;
			
			if(m_CarryItem==null)
			{
				SetCarryItem(_item, _vOffset);
			}
			else
			{
				InventoryItem newQueueItem = new InventoryItem(_item, _vOffset);
				_item.gameObject.SetActiveRecursively(false);
				m_vInventoryQueue.Enqueue(newQueueItem);
			}			
		}
	}
	
	/// <summary>
	/// Replacing one item with another detaches the old one and passes it to AddItemToInventory,
	/// which queues it because m_CarryItem still refers to it at that point; the new item's count
	/// is raised to at least 1, and it is placed at the carry bone plus offset, then parented so it
	/// follows the animation.
	/// </summary>
	public void SetCarryItem( Item _item, Vector3 _vOffset )
	{
		if(_item!=null && m_CarryItem!=null)
		{
			m_CarryItem.transform.parent = null;
			AddItemToInventory( m_CarryItem, m_vCarryItemOffset );
		}
		
		m_CarryItem = _item;
		m_vCarryItemOffset = _vOffset;
		
		if(m_CarryItem!=null)
		{
			if( m_vInventoryItemsCount[ (int)_item.ItemType ]==0 )
			{
				m_vInventoryItemsCount[ (int)_item.ItemType ]++;
			}
			
			m_FacialController.SetFace("carry_item");
			
			m_CarryItem.transform.position = m_CarryBoneTransform.position + m_vCarryItemOffset;
			m_CarryItem.transform.parent = m_CarryBoneTransform;
		}
		else
		{
			m_vCarryItemOffset = Vector3.zero;
		}
	}
	
	/// <summary>
	/// Tired exactly while the dash cooldown is running.
	/// </summary>
	public bool IsTired()
	{
		return ( m_fSpeedUpCooldown > 0f );
	}
	
	public bool IsStunned()
	{
		return ( m_State == EPlayerState.STUNNED );
	}

	/// <summary>
	/// Counts only the queue; the item being carried is not included.
	/// </summary>
	public bool IsInventoryEmpty()
	{
		return m_vInventoryQueue.Count == 0;
	}
	
	public int GetItemCountOfType( EItemType _type )
	{
		return m_vInventoryItemsCount[ (int)_type ];
	}
	
	public bool IsDying()
	{
		return (m_State == EPlayerState.DYING);
	}
	
	/// <summary>
	/// A second call while dying does nothing; otherwise carried and queued items are destroyed,
	/// motion and dash stop, dash particles clear, lives drop to 0 and DYING starts.
	/// </summary>
	public void ForceDeath(bool _bPlayDeathAnimation)
	{
		if( m_State == EPlayerState.DYING )
		{
			return;
		}
		
		DestroyCarriedItems();
		
		ForceStop();
		ForceStopSpeedUp();
		
		if(!_bPlayDeathAnimation)
		{
			// Without a death clip the lights go out, with the off sound, since the one-argument
			// overload plays it.
			SwitchOnOffLights(false);
		}
		
		if( m_SpeedUpChargingParticles!=null )
		{
			m_SpeedUpChargingParticles.Stop();
			m_SpeedUpChargingParticles.Clear();
		}
		
		if( m_SpeedUpChargedParticles!=null )
		{
			m_SpeedUpChargedParticles.Stop();
			m_SpeedUpChargedParticles.Clear();
		}
		
		m_iLives = 0;
		m_fSpeedUpCooldown = 0;
		m_bPlayDeathAnimation = _bPlayDeathAnimation;
		SetState(EPlayerState.DYING);
	}
	
	/// <summary>
	/// Destroys the carried item first and clears the carry slot, then drains the queue; the type
	/// counters are not changed.
	/// </summary>
	public void DestroyCarriedItems()
	{
		if(m_CarryItem!=null)
		{
			m_CarryItem.DestroyItem();
			SetCarryItem(null, Vector3.zero);
		}
		
		// Destroy all items in Inventory Queue
		while(m_vInventoryQueue.Count > 0)
		{
			InventoryItem ii = m_vInventoryQueue.Dequeue();
			
			if(ii!=null)
			{
				Item item = ii.GetItem();
				
				if(item!=null)
				{
					item.DestroyItem();
				}
			}
		}
	}
	
	public void OnEnemyStunned()
	{
		if(m_FacialController!=null)
		{
			m_FacialController.SetFace("evil");
		}
		
		if(m_SoundSource!=null)
		{
			m_SoundSource.PlaySoundFromList("AfterHitAnEnemy");
		}
	}
	
	private bool IsMovingToLand()
	{
		return m_LandingTarget != null;
	}
	
	/// <summary>
	/// Same strict range tests as IsGoingUp and IsGoingDown, applied to the angle toward the agent
	/// destination instead of the velocity.
	/// </summary>
	private bool IsNextTargetUp()
	{
		return (fNextTargetAngle > m_MinAngleGoingUp && fNextTargetAngle < m_MaxAngleGoingUp);
	}
	
	private bool IsNextTargetDown()
	{
		return (fNextTargetAngle > m_MinAngleGoingDown && fNextTargetAngle < m_MaxAngleGoingDown);
	}
	
	private bool IsGoingUp()
	{
		return (fMoveAngle > m_MinAngleGoingUp && fMoveAngle < m_MaxAngleGoingUp);
	}
	
	private bool IsGoingDown()
	{
		return (fMoveAngle > m_MinAngleGoingDown && fMoveAngle < m_MaxAngleGoingDown);
	}
	
	/// <summary>
	/// Left and right depend only on the sign of the agent velocity x, so a velocity with x of 0 is
	/// neither.
	/// </summary>
	private bool IsGoingLeft()
	{
		return (m_NavMeshAgent.velocity.x < 0);
	}
	
	private bool IsGoingRight()
	{
		return (m_NavMeshAgent.velocity.x > 0);
	}
	
	private void ResetLandingTarget()
	{
		m_LandingTarget = null;
	}
	
	/// <summary>
	/// Editor gizmos: the next path corner in yellow, vTargetPos in gray, the landing point in red,
	/// a line along each object named "Collision" for half its z scale, and a green sphere while
	/// the agent drives the position.
	/// </summary>
	void OnDrawGizmos() 
	{
		Gizmos.color = Color.yellow;
		if (m_NavMeshAgent.path.corners.Length > 1)
		{
			Gizmos.DrawSphere(m_NavMeshAgent.path.corners[1], 1f);
		}
		
		Gizmos.color = Color.gray;
		Gizmos.DrawSphere(vTargetPos, 1f);
		
		if(m_LandingTarget!=null)
		{
			Gizmos.color = Color.red;
			Gizmos.DrawSphere( m_LandingTarget.GetPosition(), 1f);
		}
		
		Gizmos.color = Color.yellow;
		foreach( GameObject go in FindObjectsOfType( typeof(GameObject) ) )
		{
			if( go.name.CompareTo( "Collision" ) == 0)
			{
				Gizmos.DrawLine( go.transform.position, go.transform.position + go.transform.forward * ( go.transform.localScale.z / 2 ) );
			}
		}
		
		if( m_NavMeshAgent!=null && m_NavMeshAgent.updatePosition )
		{
			Gizmos.color = Color.green;
			Gizmos.DrawSphere(transform.position, 1f);
		}
	}
	
	private void SetTarget( Vector3 _vPos )
	{
		SetTarget( _vPos, false );
	}
	
	/// <summary>
	/// Central move request; gamepad calls are ignored during a dash and otherwise use the default
	/// profile, while touch calls may queue, start a dash or choose a profile before the shared
	/// code below sets the destination and cursor.
	/// </summary>
	private void SetTarget( Vector3 _vPos, bool _bDoNotCheckDistanceTarget )
	{
		if(InputManager.Instance.IsGamepadEnabled())
		{
			if(IsSpeedingUp())
			{
				return;
			}
			
			Debug.Log("SetTarget using GamePad");
			ApplyNavMeshAgentSetting( m_DefaultPlayerNaveMeshAgentSetting );
		}
		else
		{
			// During a touch dash, taps within 8 units of the current dash target are ignored;
			// farther taps become the after-action target with their own cursor, and the current
			// cursor is re-created at the dash target.
			if(IsSpeedingUp())
			{
				DebugTools.LogInfo("SetTarget::SpeedingUp!");
				if(Vector3.Distance(vTargetPos, _vPos) > SPEEDUP_CANCEL_DISTANCE)
				{
					vAfterActionTargetPos = _vPos;
					bGoToAfterActionTarget = true;
					
					if(m_AfterActionCursorParticles!=null)
					{
						m_AfterActionCursorParticles.Release();
					}
					
					m_AfterActionCursorParticles = (PoolableParticle) PoolManager.Instance.InstantiateObject(Resources.Load("CursorParticles"), vAfterActionTargetPos, Quaternion.identity, true);
					
					if(m_CursorParticles!=null)
					{
						m_CursorParticles.Release();
					}
					
					if(m_LandingTarget!=null)
					{
						m_CursorParticles = (PoolableParticle) PoolManager.Instance.InstantiateObject(Resources.Load("CursorLandingParticles"), 
															vTargetPos + 3f * m_LandingTarget.GetAngleVector(),
															Quaternion.Euler( new Vector3(0f, -90f, 0f) ) * Quaternion.Euler( new Vector3(0f, -m_LandingTarget.GetAngle(), 0f) ),
															true);
					}
					else
					{
						m_CursorParticles = (PoolableParticle) PoolManager.Instance.InstantiateObject(Resources.Load("CursorParticles"), vTargetPos, Quaternion.identity, true);
					}
					
					// Pointing to the same direction as current target
					if( (_vPos.x < vTargetPos.x && GhostPosition.x < vTargetPos.x) || (_vPos.x > vTargetPos.x && GhostPosition.x > vTargetPos.x) ||
						(Mathf.Abs(vTargetPos.x - GhostPosition.x) < 1f) && ( ( _vPos.z < vTargetPos.z && GhostPosition.z < vTargetPos.z) || ( _vPos.z > vTargetPos.z && GhostPosition.z > vTargetPos.z) ) )
					{
						// If the tap lies back on the character's side of the dash target, the
						// dash is cut short: with the ghost at x 0, target at x 20 and a tap at x
						// -5, vTargetPos becomes the current position and the queued target
						// follows.
						vTargetPos = transform.position;
					}
				}
				return;
			}
			else
			{
				// A normal move cancels any queued after-action target and its cursor.
				bGoToAfterActionTarget = false;
				if(m_AfterActionCursorParticles!=null)
				{
					m_AfterActionCursorParticles.Release();
				}
			}
			
			m_fBoringTimer = 0f;
			
			float distanceToNewTarget = Vector3.Distance(transform.position, _vPos);
			float distanceTargetToTarget = Vector3.Distance(vTargetPos, _vPos);
			float speedUpSecurityDistance = 7f;
			float minDistanceBetweenPoints = 3.5f;
			
			DebugTools.LogInfo("SetTarget( " + _vPos + " ) : Speed=" + m_NavMeshAgent.velocity.magnitude 
				                                            + "| DistanceToNewTarget=" + distanceToNewTarget
			                                                + "| DistanceTargetToTarget=" + distanceTargetToTarget
			                                            	+ "| TimeFromLastTouch=" + m_fTimeFromLastTouch
			                                            	+ "| SpeedUpCooldown=" + m_fSpeedUpCooldown
			                                               	+ "| _bDoNotCheckDistanceTarget=" + _bDoNotCheckDistanceTarget);
	
			bool bStartedSpeedUp = false;
			
			// A dash needs a second touch within 0.32 s landing within 3.5 units of the previous
			// target, then either the bypass flag or a target more than 7 units away, and a
			// finished cooldown; taps at (20,0,0) and 0.2 s later at (21,0,1) from the origin
			// qualify, being about 1.4 apart and 21 away.
			if(m_fTimeFromLastTouch < 0.32f && distanceTargetToTarget < minDistanceBetweenPoints)
			{
				if(_bDoNotCheckDistanceTarget || (!_bDoNotCheckDistanceTarget && distanceToNewTarget > speedUpSecurityDistance) )
				{
					if(m_fSpeedUpCooldown <= 0.01f)
					{
						DebugTools.LogInfo("Speed up!");
						
						bool bGoingUp = false;
						
						m_NavMeshAgent.ResetPath();
						// The cooldown is set before PlaySpeedUpAnim, so the idle queued after the
						// fast clip is already the tired variant.
						m_fSpeedUpCooldown = SPEEDUP_COOLDOWN;
						m_bSpeedingUp = true;
						
						CalcSpeedUpVector(_vPos);
						
						if(bGoingUp)
						{
							m_fSpeedUpDelayTimer = SPEEDUP_ANIM_START_TIME;
						}
						else
						{
							m_fSpeedUpDelayTimer = 0f;
						}
						
						PlaySpeedUpAnim(bGoingUp);
						bStartedSpeedUp = true;
					}
				}
			}
			
			if(!bStartedSpeedUp)
			{
				// Without a dash, the profile follows distance and speed: within 2 units while
				// moving at 5 or more uses the close profile, within m_CloseMovementsDistance uses
				// stopped-close at 0.5 or less and close at 5 or less, faster keeps the current
				// profile, and farther targets use the default.
				if(distanceToNewTarget <= 2f && m_NavMeshAgent.velocity.magnitude >= 5f)
				{
					ApplyNavMeshAgentSetting( m_CloseMovementsNavMeshAgentSetting );
				}
				else if( distanceToNewTarget <= m_CloseMovementsDistance )
				{
					if(m_NavMeshAgent.velocity.magnitude <= 0.5f)
					{
						ApplyNavMeshAgentSetting( m_StoppedCloseMovementsNavMeshAgentSetting );
					}
					else if(m_NavMeshAgent.velocity.magnitude <= 5f)
					{
						ApplyNavMeshAgentSetting( m_CloseMovementsNavMeshAgentSetting );
					}
				}
				else
				{
					ApplyNavMeshAgentSetting( m_DefaultPlayerNaveMeshAgentSetting );
				}
			}
		}

		// Both input modes store the target and clear the reached latch, even when the navmesh
		// check below fails.
		vTargetPos = _vPos;
		m_bTargetReached = false;
		
		NavMeshHit pointOnMesh;
		// The destination is only changed if a walkable navmesh point exists within 5 units;
		// otherwise the agent keeps its old path while vTargetPos already holds the new point.
		if( NavMesh.SamplePosition( vTargetPos, out pointOnMesh, 5f, m_NavMeshAgent.walkableMask) )
		{
			m_NavMeshAgent.SetDestination(vTargetPos);
		}

		if(m_CursorParticles!=null)
		{
			m_CursorParticles.Release();
		}
		
		// The landing cursor sits 3 units along the landing angle vector and is rotated to match
		// the wall; plain moves get the round cursor at the target.
		if(m_LandingTarget!=null)
		{
			m_CursorParticles = (PoolableParticle) PoolManager.Instance.InstantiateObject(Resources.Load("CursorLandingParticles"), 
			                                                    vTargetPos + 3f * m_LandingTarget.GetAngleVector(),
			                                                    Quaternion.Euler( new Vector3(0f, -90f, 0f) ) * Quaternion.Euler( new Vector3(0f, -m_LandingTarget.GetAngle(), 0f) ),
			                                                    true);
		}
		else
		{
			m_CursorParticles = (PoolableParticle) PoolManager.Instance.InstantiateObject(Resources.Load("CursorParticles"), vTargetPos, Quaternion.identity, true);
		}
	}
	
	/// <summary>
	/// Copies all five values at once; a null profile or agent leaves the agent unchanged.
	/// </summary>
	private void ApplyNavMeshAgentSetting(PlayerNavMeshAgentSettings _setting)
	{
		if(m_NavMeshAgent!=null && _setting!=null)
		{
			m_NavMeshAgent.radius = _setting.GetRadius();
			m_NavMeshAgent.speed = _setting.GetSpeed();
			m_NavMeshAgent.acceleration = _setting.GetAcceleration();
			m_NavMeshAgent.angularSpeed = _setting.GetAngularSpeed();
			m_NavMeshAgent.stoppingDistance = _setting.GetStoppingDistance();
		}
	}
	
	/// <summary>
	/// Finds the wall with a 10-unit raycast on LevelCollisions and turns the hit into a landing
	/// target; a miss does nothing.
	/// </summary>
	private void Land(Vector3 _vStartPosition, Ray _checkRay, bool _bLandingZone)
	{
		RaycastHit hit;
		bool bCollision = Physics.Raycast(_checkRay, out hit, 10f, 1 << LayerMask.NameToLayer("LevelCollisions"));

		Debug.DrawRay( _checkRay.origin , _checkRay.direction * 10f, Color.cyan, 12f );

		if(bCollision)
		{
			Vector3 landingPoint = hit.point;
			if(!_bLandingZone)
			{
				// Either way the landing point ends 4.5 units along the wall's forward vector at
				// the character's height, so the character stops in front of the wall.
				landingPoint += hit.transform.forward * LAND_TARGET_DISTANCE;
			}
			landingPoint.y = transform.position.y;
			
			Debug.DrawLine( _vStartPosition, landingPoint, Color.red, 12f );
			
			ELandingType landingType = ELandingType.LANDING_TOP;
			// The landing type comes from the angle of the wall's backward vector: forward
			// (0,0,-1) gives backward (0,0,1), angle 90, hence LANDING_TOP; the sectors meet at
			// plus and minus 25, 80, 100 and 155 degrees.
			Vector3 vNextTargetAngleVec = (hit.transform.forward * -1);
			float fNextTargetAngle = Mathf.Atan2(vNextTargetAngleVec.z, vNextTargetAngleVec.x) * Mathf.Rad2Deg;
			
			Debug.DrawLine( _vStartPosition, _vStartPosition + vNextTargetAngleVec, Color.green, 12f );
			
			if(fNextTargetAngle >= 25f && fNextTargetAngle < 80f)
			{
				landingType = ELandingType.LANDING_TOP_RIGHT;
			}
			
			if(fNextTargetAngle >= 80f && fNextTargetAngle < 100f)
			{
				landingType = ELandingType.LANDING_TOP;
			}
			
			if(fNextTargetAngle >= 100f && fNextTargetAngle < 155f)
			{
				landingType = ELandingType.LANDING_TOP_LEFT;
			}
			
			if( (fNextTargetAngle >= 155f && fNextTargetAngle <= 180f) || (fNextTargetAngle >= -180f && fNextTargetAngle < -155f) )
			{
				landingType = ELandingType.LANDING_LEFT;
			}
			
			if(fNextTargetAngle >= -155f && fNextTargetAngle < -100f)
			{
				landingType = ELandingType.LANDING_BOTTOM_LEFT;
			}
			
			if(fNextTargetAngle >= -100f && fNextTargetAngle < -80f)
			{
				landingType = ELandingType.LANDING_BOTTOM;
			}
			
			if(fNextTargetAngle >= -80f && fNextTargetAngle < -25f)
			{
				landingType = ELandingType.LANDING_BOTTOM_RIGHT;
			}
			
			if(fNextTargetAngle >= -25f && fNextTargetAngle < 25f)
			{
				landingType = ELandingType.LANDING_RIGHT;
			}
			
			DebugTools.LogInfo("Landing Angle: " + fNextTargetAngle + " | " + landingType);
			
			if(_bLandingZone)
			{
				landingPoint += hit.transform.forward * LAND_TARGET_DISTANCE;
			}
			
			// Check Landing Target that is already set
			if(IsLanded() && m_LandingTarget!=null)
			{
				// check if same point to avoid more morphing
				if(m_LandingTarget.GetLandingType() == landingType && Vector3.Distance(m_LandingTarget.GetPosition(), landingPoint) < 2.5f )
				{
					// Tapping the same wall side again within 2.5 units while landed keeps the
					// current landing, so the landing clip does not replay.
					return;
				}
			}
			
			SetState( EPlayerState.MOVING );
			DebugTools.LogInfo("Going to land");
			
			m_LandingTarget = new LandingTarget( landingPoint, landingType);
			
			// The bypass flag lets a quick double tap on a nearby wall still trigger a dash to it.
			SetTarget( landingPoint , true);
		}
	}
	
	/// <summary>
	/// Entering MOVING from LANDED clears the landing target and reattaches the agent; targeting
	/// the current position then leaves the character hovering where it was.
	/// </summary>
	private void ForceLiftOff()
	{
		SetState(EPlayerState.MOVING);
		
		Vector3 landOffPosition = transform.position;
		ResetLandingTarget();
		
		DebugTools.LogInfo("Force Lift Off!");
		
		SetTarget( landOffPosition );
	}
	
	/// <summary>
	/// The direction comes from the dash vector: x of 0 or less faces left, z of 0.5 or more picks
	/// the top clip and -0.5 or less the bottom; vector (0.6,0,0.8) plays fast_topright then
	/// idle_topright, and bStopped selects the _STOPPED variants.
	/// </summary>
	private void PlaySpeedUpAnim( bool bStopped )
	{
		bool bGoingUp = (m_vSpeedUpVector.z >= 0.5f);
		bool bGoingDown = (m_vSpeedUpVector.z <= -0.5f);
		
		if(m_vSpeedUpVector.x <= 0f)
		{
			EMoveAnim eMoveAnim = bStopped ? EMoveAnim.FAST_LEFT_STOPPED : EMoveAnim.FAST_LEFT;
			EMoveAnim eFinalEMoveAnim = EMoveAnim.IDLE_LEFT;
			
			if(bGoingUp)
			{
				eMoveAnim = bStopped ? EMoveAnim.FAST_TOPLEFT_STOPPED : EMoveAnim.FAST_TOPLEFT;
				eFinalEMoveAnim = EMoveAnim.IDLE_TOPLEFT;
			}
			else if(bGoingDown)
			{
				eMoveAnim = bStopped ? EMoveAnim.FAST_BOTLEFT_STOPPED : EMoveAnim.FAST_BOTLEFT;
				eFinalEMoveAnim = EMoveAnim.IDLE_BOTLEFT;
			}
			
			m_Animation.Play( GetAnimName(eMoveAnim) );
			m_Animation.PlayQueued( GetAnimName( eFinalEMoveAnim ) );
			
			m_eMoveState = EMovingState.MOVING_LEFT;
		}
		else
		{
			EMoveAnim eMoveAnim = bStopped ? EMoveAnim.FAST_RIGHT_STOPPED : EMoveAnim.FAST_RIGHT;
			EMoveAnim eFinalEMoveAnim = EMoveAnim.IDLE_RIGHT;
			
			if(bGoingUp)
			{
				eMoveAnim = bStopped ? EMoveAnim.FAST_TOPRIGHT_STOPPED : EMoveAnim.FAST_TOPRIGHT;
				eFinalEMoveAnim = EMoveAnim.IDLE_TOPRIGHT;
			}
			else if(bGoingDown)
			{
				eMoveAnim = bStopped ? EMoveAnim.FAST_BOTRIGHT_STOPPED : EMoveAnim.FAST_BOTRIGHT;
				eFinalEMoveAnim = EMoveAnim.IDLE_BOTRIGHT;
			}
			
			m_Animation.Play( GetAnimName(eMoveAnim) );
			m_Animation.PlayQueued( GetAnimName(eFinalEMoveAnim) );
			
			m_eMoveState = EMovingState.MOVING_RIGHT;
		}
		
		m_SoundSource.PlaySoundFromList("SpeedUp");
		m_FacialController.SetFace("start_turbo");
	}
	
	/// <summary>
	/// Latches once within 1.5 units; it stays true until SetTarget or a gamepad dash clears it,
	/// even if the character drifts away.
	/// </summary>
	private bool CheckTargetReached()
	{
		if(m_bTargetReached)
		{
			return true;
		}

		if(Vector3.Distance(transform.position, vTargetPos) <= 1.5f )
		{
			m_bTargetReached = true;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Normalize leaves a zero vector when the target coincides with the position, so the dash
	/// velocity becomes zero and the stuck check ends the dash.
	/// </summary>
	private void CalcSpeedUpVector( Vector3 _vPos )
	{
		m_vSpeedUpVector = _vPos - transform.position;
		m_vSpeedUpVector.Normalize();
	}
	
	private void Shoot()
	{
		DebugTools.LogInfo("Shiniy: SHOOT!");
		SetState(EPlayerState.SHOOTING);
	}
	
	/// <summary>
	/// Only items that expose a throwable are thrown; others stay carried. The type count drops by
	/// one, the item starts from the ghost position along the unit aim direction, and the carry
	/// slot is cleared.
	/// </summary>
	private void ThrowItem()
	{
		if(m_CarryItem==null)
		{
			return;
		}
		
		ThrowableItem throwItem = m_CarryItem.GetThrowable();
		if(throwItem!=null)
		{
			m_vInventoryItemsCount[ (int)m_CarryItem.ItemType ]--;
			
			throwItem.transform.position = GhostPosition;
			Debug.DrawRay(throwItem.transform.position, m_vShootDir, Color.magenta, 2f);
			
			m_SoundSource.PlaySound("Shiny - Throw Object");
			
			throwItem.Throw(m_vShootDir.normalized);
			
			m_CarryItem.transform.parent = null;
			SetCarryItem(null, Vector3.zero);
		}
	}
	
	/// <summary>
	/// Touches are ignored (returning false) while paused, dying, shooting or with more than one
	/// finger; otherwise one ray is tested against each relevant layer and the phase decides
	/// between landing, pressing on the character, moving, aiming and shooting.
	/// </summary>
	public bool OnInputEvent( CTouch _touch )
	{
		if(World.Instance.IsPaused())
		{
			return false;
		}
		
		if(m_State == EPlayerState.DYING || m_State == EPlayerState.SHOOTING)
		{
			return false;
		}
		
		if( InputManager.Instance.NumTouches > 1 )
		{
			return false;
		}
		
		DebugTools.LogInfo( "InputEvent::PlayerControl @ " + _touch.Phase );
		
		if(_touch.HasRayHit())
		{
			RaycastHit raycastHitShiny = _touch.GetRayHitFromLayerMask(LayerMask.NameToLayer("Shiny"));
			RaycastHit raycastHitLevel = _touch.GetRayHitFromLayerMask(LayerMask.NameToLayer("LevelCollisions"));
			
			RaycastHit raycastHitLandingZone = _touch.GetRayHitFromLayerMask(LayerMask.NameToLayer("LandingZone"));
			RaycastHit raycastHitTouchableArea = _touch.GetRayHitFromLayerMask(LayerMask.NameToLayer("TouchableArea"));
			
			RaycastHit raycastHitDynamicCollision = _touch.GetRayHitFromLayerMask(LayerMask.NameToLayer("DynamicCollider"));
		
			if(_touch.Phase == TouchPhase.Began)
			{
				if(raycastHitLevel.transform!=null)
				{
					if(!CanLand())
					{
						// The touch is consumed even when landing is locked, so no other listener
						// moves the character.
						return true;
					}
					
					GameObject landingObject = raycastHitLevel.collider.gameObject;
					if(landingObject!=null)
					{
						Vector3 intersectionPoint = raycastHitLevel.point;
						intersectionPoint.y = transform.position.y;
						
						// The landing ray starts behind the tap point and points back at it, so
						// Land hits the wall from its front: wall forward (0,0,1), z scale 4 and a
						// tap at (10,y,5) give an origin at (10,y,9) aimed along -z.
						Vector3 backwardPoint = intersectionPoint + ( landingObject.transform.forward * landingObject.transform.localScale.z );
						backwardPoint.y = transform.position.y;
						Ray landingRay = new Ray(backwardPoint, (intersectionPoint - backwardPoint).normalized);
						
						Land( intersectionPoint, landingRay, false );
						
						m_fTimeFromLastTouch = 0;

						return true;
					}
				}
				else
				{
					// Check if clicked on Shiny Character
					if(raycastHitShiny.transform!=null)
					{
						// A press on the character is remembered and resets the aim time; the
						// release decides what it means.
						m_bClickingOnMe = true;
						m_vClickingOnMePos = _touch.Position;
						m_fClickOnMeTimer = 0f;
						
						m_fTimeFromLastTouch = 0;
						m_fAimingTime = 0f;
						
						return true;
					}
					
					if(CanMove() && raycastHitTouchableArea.transform!=null && raycastHitLandingZone.transform==null)
					{
						SetState(EPlayerState.MOVING);
						
						Vector3 targetPoint = raycastHitTouchableArea.point;
						targetPoint.y = transform.position.y;
						
						ResetLandingTarget();

						DebugTools.LogInfo("OnInputEvent::Began normal movement! (RayHitDynamicCollision =" + ( raycastHitDynamicCollision.transform!=null ) + ")");
						
						// A dynamic collider under the finger sets the bypass flag, so a quick
						// double tap on it can dash without the 7-unit minimum.
						SetTarget(targetPoint, ( raycastHitDynamicCollision.transform!=null ) ? true : false);
						
						m_fTimeFromLastTouch = 0;
						
						return true;
					}
				}
			}
			else if(_touch.Phase == TouchPhase.Moved || _touch.Phase == TouchPhase.Stationary)
			{
				// Aiming starts only when the press began on the character, an item is carried and
				// the finger has moved at least 15 pixels; later moves just update the aim point
				// on the touchable area.
				if(m_bClickingOnMe && IsCarryingItem() && Vector2.Distance(_touch.Position, m_vClickingOnMePos) >= 15f)
				{
					if(m_State!= EPlayerState.AIMING)
					{
						if(m_ShootLineRenderer!=null && raycastHitTouchableArea.transform!=null)
						{
							Vector3 shootingTarget = raycastHitTouchableArea.point;
							shootingTarget.y = transform.position.y;
							m_vShootPos = shootingTarget;
							m_vShootDir = shootingTarget - GhostPosition;
							
							m_ShootLineRenderer.SetVertexCount(2);
							m_ShootLineRenderer.SetPosition(0, GhostPosition);
							m_ShootLineRenderer.SetPosition(1, shootingTarget);
							
							if(m_ShootLineArrow!=null)
							{
								m_ShootLineArrow.SetActiveRecursively(true);
								m_ShootLineArrow.transform.position = shootingTarget;
								m_ShootLineArrow.transform.LookAt( shootingTarget + m_vShootDir );
							}
							
							if(m_ShootLineShield!=null)
							{
								m_ShootLineShield.SetActiveRecursively(true);
								m_ShootLineShield.transform.position = GhostPosition;
							}
							
							m_fAimingTime  += Time.deltaTime;
							
							SetState(EPlayerState.AIMING);
							return true;
						}
					}
					else if(raycastHitTouchableArea.transform!=null)
					{
						Vector3 shootingTarget = raycastHitTouchableArea.point;
						shootingTarget.y = transform.position.y;
						m_vShootPos = shootingTarget;
						m_vShootDir = shootingTarget - GhostPosition;
						
						if(m_ShootLineRenderer!=null)
						{
							m_ShootLineRenderer.SetPosition(0, GhostPosition);
							m_ShootLineRenderer.SetPosition(1, shootingTarget);
							
							if(m_ShootLineArrow!=null)
							{
								m_ShootLineArrow.transform.position = shootingTarget;
								m_ShootLineArrow.transform.LookAt( shootingTarget + m_vShootDir );
								m_ShootLineArrow.transform.rotation *= Quaternion.Euler(0, -90, 0);
							}
							
							if(m_ShootLineShield!=null)
							{
								m_ShootLineShield.transform.position = GhostPosition;
								m_ShootLineShield.transform.LookAt( shootingTarget );
								m_ShootLineShield.transform.rotation *= Quaternion.Euler(0, -90, 0);
							}
						}
						
						m_fAimingTime += Time.deltaTime;
					}
				}
			}
			else if(_touch.Phase == TouchPhase.Ended)
			{
				bool bTouchingShiny = false;
				bool bTouchedLanding = false;
				if( raycastHitShiny.transform!=null )
				{
					Vector3 shiniyCenter = raycastHitShiny.point;
					shiniyCenter.y = transform.position.y;
					// A release counts as on the character when the hit point is closer to the
					// ghost position than the collider's default x size.
					bTouchingShiny = (Vector3.Distance(shiniyCenter, GhostPosition) < m_BoxColliderDefaultSize.x);
				}
				
				// Check Landing :: Double-Click on Landing Zone!
				if( !bTouchingShiny && raycastHitLevel.transform==null && raycastHitLandingZone.transform!=null)
				{
					// A release on a landing zone lands, unless the release ends an aim that began
					// on the character.
					if( !m_bClickingOnMe || (m_bClickingOnMe && m_State != EPlayerState.AIMING))
					{
						if(CanLand())
						{
							GameObject landingObject = raycastHitLandingZone.collider.gameObject;
							
							if(landingObject!=null)
							{
								Vector3 intersectionPoint = raycastHitLandingZone.point;
								intersectionPoint.y = transform.position.y;
								
								Ray landingRay = new Ray(intersectionPoint, landingObject.transform.forward);
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( raycastHitLevel.transform!=null ) + ")");
								Land( intersectionPoint, landingRay, true );
								
								m_fTimeFromLastTouch = 0;
								bTouchedLanding = true;
							}
						}
					}
				}
				
				// Double touch to switch-on/off lights
				if(m_bClickingOnMe)
				{
					if(m_State == EPlayerState.AIMING)
					{
						if(m_ShootLineRenderer!=null)
						{
							m_ShootLineRenderer.SetVertexCount(0);
						}
						
						if(m_ShootLineArrow!=null)
						{
							m_ShootLineArrow.SetActiveRecursively(false);
						}
						
						if(m_ShootLineShield!=null)
						{
							m_ShootLineShield.SetActiveRecursively(false);
						}
						
						// Aims lasting under 0.05 s or shorter than 5 units are cancelled and
						// return to MOVING without a shot.
						if(m_fAimingTime < 0.05f || m_vShootDir.magnitude < 5f )
						{
							m_fAimingTime = 0f;
							m_bClickingOnMe = false;
							SetState(EPlayerState.MOVING);
							
							return true;
						}
						
						m_fAimingTime = 0f;
						
						Shoot();
					}
					else if(bTouchingShiny)
					{
						// A press and release on the character toggles the lights, playing the on
						// or off sound.
						SwitchOnOffLights(!AreLightsOn());
					}
					else if(!bTouchedLanding && CanMove() && raycastHitTouchableArea.transform!=null && raycastHitLandingZone.transform==null)
					{
						// A press that began on the character but ended on open ground moves there
						// instead.
						SetState(EPlayerState.MOVING);
						
						Vector3 targetPoint = raycastHitTouchableArea.point;
						targetPoint.y = transform.position.y;
						
						ResetLandingTarget();

						DebugTools.LogInfo("OnInputEvent::Ended normal movement! (RayHitDynamicCollision =" + ( raycastHitDynamicCollision.transform!=null ) + ")");
						
						SetTarget(targetPoint, ( raycastHitDynamicCollision.transform!=null ) ? true : false);
						
						m_fTimeFromLastTouch = 0;
					}
					
					m_bClickingOnMe = false;
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Only button presses (DOWN phase) are handled; during play they pause, toggle lights, dash,
	/// land and shoot, and while paused or after the level ends they drive the menus.
	/// </summary>
	public bool OnInputEvent ( CGamePadButton _button )
	{
		if(_button.ButtonPhase == CGamePadButton.EButtonPhase.DOWN)
		{
			if(!World.Instance.IsPaused() && !World.Instance.IsLevelComplete())
			{
				if( _button.NameButtonPressed.CompareTo("Button7") == 0 )
				{
					World.Instance.OpenPauseMenu();
					return true;
				}
				
				
				if( _button.NameButtonPressed.CompareTo("Button3") == 0 ||
				    _button.NameButtonPressed.CompareTo("Button4") == 0 ||
				    _button.NameButtonPressed.CompareTo("Button10") == 0)
				{
					SwitchOnOffLights(!AreLightsOn());
					return true;
				}
				
				if( _button.NameButtonPressed.CompareTo("Button0") == 0 )
				{
					if(IsSpeedingUp())
					{
						return true;
					}
					
					if(m_fSpeedUpCooldown <= 0.01f)
					{
						// The dash target is 25 units along the stick: stick (0.4,0.6) from the
						// origin aims at (10,0,15); a neutral stick dashes 25 units toward the
						// current facing.
						Vector3 speedUpTarget = Vector3.zero;
						if( !Mathf.Approximately( InputManager.Instance.GetLSHorizontalAxis(), 0f ) 
						   || !Mathf.Approximately( InputManager.Instance.GetLSVerticalAxis(), 0f ) )
						{
							speedUpTarget = new Vector3( transform.position.x + 
							                            (InputManager.Instance.GetLSHorizontalAxis() * 25f ), 
							                            transform.position.y, 
							                            transform.position.z + 
							                            (InputManager.Instance.GetLSVerticalAxis() * 25f ) );
						}
						else if(m_eMoveState == EMovingState.MOVING_RIGHT)
						{
							speedUpTarget = new Vector3( transform.position.x + 
							                 (InputManager.Instance.GetLSHorizontalAxis()+1f) * 25f, 
							                 transform.position.y, 
							                 transform.position.z + 
							                 (InputManager.Instance.GetLSVerticalAxis() * 25f ) );
						}
						else if(m_eMoveState == EMovingState.MOVING_LEFT)
						{
							speedUpTarget = new Vector3( transform.position.x + 
							                 (InputManager.Instance.GetLSHorizontalAxis()-1f) * 25f, 
							                 transform.position.y, 
							                 transform.position.z +
							                 (InputManager.Instance.GetLSVerticalAxis() * 25f ) );
						}
						
						bool bGoingUp = false;
						m_NavMeshAgent.ResetPath();
						m_fSpeedUpCooldown = SPEEDUP_COOLDOWN;
						m_bSpeedingUp = true;
						
						m_bTargetReached = false;
						
						CalcSpeedUpVector(speedUpTarget);
						
						if(bGoingUp)
						{
							m_fSpeedUpDelayTimer = SPEEDUP_ANIM_START_TIME;
						}
						else
						{
							m_fSpeedUpDelayTimer = 0f;
						}
						
						// The target is written directly instead of through SetTarget, so no
						// cursor appears and no navmesh check is made.
						vTargetPos = speedUpTarget;
						
						PlaySpeedUpAnim(bGoingUp);
					}
					
					return true;
				}
				
				if( _button.NameButtonPressed.CompareTo("Button2") == 0 )
				{
					// Tries a 10-unit landing ray along the stick (starting 2 units behind the
					// character), then forward, back, left, right and the four diagonals; the
					// first wall hit is landed on.
					if(!IsSpeedingUp() && CanLand())
					{
						Vector3 diagonalVector1 = new Vector3(1f, 0, 1f);
						Vector3 diagonalVector2 = new Vector3(-1f, 0, 1f);
						Vector3 diagonalVector3 = new Vector3(1f, 0, -1f);
						Vector3 diagonalVector4 = new Vector3(-1f, 0, -1f);
						
						RaycastHit playerRayHit1;
						RaycastHit playerRayHit2;
						RaycastHit playerRayHit3;
						RaycastHit playerRayHit4;
						RaycastHit playerRayHit5;
						RaycastHit playerRayHit6;
						RaycastHit playerRayHit7;
						RaycastHit playerRayHit8;
						RaycastHit playerRayHit9;
						
						Vector3 playerDir1 = new Vector3( InputManager.Instance.GetLSHorizontalAxis() , 0f, InputManager.Instance.GetLSVerticalAxis() );
						
						if(Physics.Raycast(transform.position - playerDir1*2f, 
						                   playerDir1, out playerRayHit1, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit1.collider.gameObject;
							
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position - playerDir1*2f, 
									                     playerDir1);
								
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit1.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, Vector3.forward, 
						   out playerRayHit2, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit2.collider.gameObject;

							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, Vector3.forward);
								
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit2.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, -Vector3.forward, out playerRayHit3, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit3.collider.gameObject;
							
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, -Vector3.forward);
								
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit3.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, Vector3.left, out playerRayHit4, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit4.collider.gameObject;
							
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, Vector3.left);
								
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit4.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, Vector3.right, out playerRayHit5, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit5.collider.gameObject;
								
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, Vector3.right);
									
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit5.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, diagonalVector1, out playerRayHit6, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit6.collider.gameObject;
								
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, diagonalVector1);
									
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit6.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, diagonalVector2, out playerRayHit7, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit7.collider.gameObject;
								
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, diagonalVector2);
										
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit7.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, diagonalVector3, out playerRayHit8, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit8.collider.gameObject;
								
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, diagonalVector3);
									
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit8.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
						else if(Physics.Raycast(transform.position, diagonalVector4, out playerRayHit9, 10f, 1 << LayerMask.NameToLayer("LevelCollisions") ))
						{
							GameObject landingObject = playerRayHit9.collider.gameObject;
								
							if(landingObject!=null)
							{
								Ray landingRay = new Ray(transform.position, diagonalVector4);
									
								DebugTools.LogInfo("OnInputEvent::Landing (RayHitWithLevelCollision: " + ( playerRayHit9.transform!=null ) + ")");
								Land( transform.position, landingRay, true );
							}
						}
					}
					return true;
				}
			}
			else
			{
				// Paused or finished: Button7 closes the pause menu during play, Button0 continues
				// after completion, Button3 resets and Button1 returns to the main menu; buttons
				// not consumed by either branch fall through to the checks below.
				if( !World.Instance.IsLevelComplete() )
				{
					if( _button.NameButtonPressed.CompareTo("Button7") == 0 )
					{
						World.Instance.ClosePauseMenu();
						return true;
					}
				}
				else
				{
					if( _button.NameButtonPressed.CompareTo("Button0") == 0 )
					{
						World.Instance.GoToNextLevel();
						return true;
					}
				}
				
				
				if( _button.NameButtonPressed.CompareTo("Button3") == 0 )
				{
					World.Instance.ResetLevel();
					return true;
				}
				
				if( _button.NameButtonPressed.CompareTo("Button1") == 0 )
				{
					World.Instance.ReturnToMainMenu();
					return true;
				}
			}
			
			// Once the main objective is done, Button1 locks all control, sends the character to
			// the plant's launch point and starts the absorb.
			if( _button.NameButtonPressed.CompareTo("Button1") == 0 && World.Instance.IsMainObjectiveCompleted() )
			{
				PlantPort cp = World.Instance.GetEndPlantPortScript();
				if(cp!=null)
				{
					LockControl();
					ForceTarget( cp.GetLaunchPos() );
					cp.Absorb();
					return true;
				}
			}
			
			if( _button.NameButtonPressed.CompareTo("Button5") == 0 ||
			    _button.NameButtonPressed.CompareTo("Button11") == 0 )
			{
				// The shot needs an active aim with a direction longer than 0.1; the aim visuals
				// are hidden right after Shoot.
				if(m_State == EPlayerState.AIMING && m_vShootDir.magnitude > 0.1f)
				{
					Shoot();
					if(m_ShootLineRenderer!=null)
					{
						m_ShootLineRenderer.SetVertexCount(0);
					}
					
					if(m_ShootLineArrow!=null)
					{
						m_ShootLineArrow.SetActiveRecursively(false);
					}
					
					if(m_ShootLineShield!=null)
					{
						m_ShootLineShield.SetActiveRecursively(false);
					}
					
					m_fAimingTime = 0;
				}
				return true;
			}
			
			if( _button.NameButtonPressed.CompareTo("Button6") == 0 )
			{
				World.Instance.ShowGamepadControls();
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Medium listener priority, read by InputManager when it orders its listeners.
	/// </summary>
	public 	InputManager.EInputListenerPriority InputPriority 
	{ 
		get { return InputManager.EInputListenerPriority.ILP_MEDIUM;}
	}
}
