/*
 * Drives a wasp enemy as a per-frame state machine. In NORMAL it patrols the nodes of a FollowPath
 * with a NavMeshAgent. It switches to ATTACKING, SHOOTING, SHOOTING_PUP, ANGRY, STUNNED or DEAD
 * based on zone bounds, view and attack radii, and a raycast to the player. Start caches
 * components, zone bounds, the player and the neck bone, grows particle pools and registers with
 * World. Each Update runs UpdateLogic (speed, vision volume, path particles, state rules) and then
 * UpdateAnim. SetWaspState is the only writer of m_State: it plays entry animations, spawns
 * effects and resets timers while m_State still holds the old state.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Enemies/Wasp")]
[RequireComponent(typeof(MovementHelper))]
public class EnemyWasp : MonoBehaviour, IEnemy
{
    /// <summary>
    /// Durations in seconds, compared against timers that add Time.deltaTime each frame. The search
    /// in STUNNED lasts WASP_SEARCHING_TIME and turns around once at half of it, so at 2 s with the
    /// value 4.
    /// </summary>
    private const float		WASP_SEARCHING_TIME = 4.0f;
	private const float 	WASP_AFTER_ATTACK_TIME = 2.0f;
	private const float		WASP_WAIT_ATTACK_TIME = 1.0f;
	private const float		WASP_ANGRY_TIME = 2.0f;
	/// <summary>
	/// The neck bone is where the exclamation particle is placed and parented when the wasp enters
	/// ATTACKING.
	/// </summary>
	private const string	WASP_NECK_BONE_NAME = "Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck";
	// ----- Private variables -----
	private Animation			m_Animation;
	/// <summary>
	/// UpdateLogic and UpdateAnim branch on this every frame; it is assigned only at the end of
	/// SetWaspState.
	/// </summary>
	private EEnemyWaspState		m_State;
    // Wasp required components and data
            NavMeshAgent		m_NavMeshAgent;
			MovementHelper		m_MovementHelper;
			EnemySettings		m_EnemySettings;
			FollowPath			m_Path;
    /// <summary>
    /// -1 means the patrol has not started; the first NORMAL tick sets both ids to node 0. The
    /// previous id is passed with the current one to GetNextPathNodeId to choose the following
    /// node.
    /// </summary>
    private	int					m_iPathNodeId			= -1;
    private	int					m_iPreviousPathNodeId	= -1;
	private GameObject			m_Player;
	/// <summary>
	/// Filled only when the zone object carries an EnemyZone; CheckPlayerInsideZone tests the
	/// player's position against it.
	/// </summary>
	private Bounds				m_ZoneBounds;
	// Timers
	private float				m_fSearchingTimer;
	/// <summary>
	/// Seconds already spent at the current path node, compared to that node's WaitTime.
	/// </summary>
	private float				m_fWaitTimer;
	private float				m_fAfterAttackTimer;
	/// <summary>
	/// Agent speed captured in Start; every frame speed is reset to this, or to this times (1 +
	/// m_PercentSpeedAttacking) while ATTACKING, e.g. 10 with 0.5 gives 15.
	/// </summary>
	private float				m_fDefaultSpeed;
	/// <summary>
	/// Counts the pause at the start of ATTACKING; entering from SHOOTING_PUP sets it to the full
	/// wait so that pause is skipped.
	/// </summary>
	private float				m_fWaitAttackTimer;
	private float				m_fAngryTimer;
    // Search control
    private	bool				m_bTurnedSearching;
    // Particles
    private	PoolableObject		m_ExclamationParticle;
    /// <summary>
    /// Cleared on entering ATTACKING and set again only when the patrol reaches a node and
    /// advances, so the path particles stay off until then.
    /// </summary>
    private bool				m_bDrawPath						= true;
	private	ParticleSystem		m_PathParticleSystem;
	// Others
	private	Transform			m_NeckBoneTransform;
	private BoxCollider			m_BoxCollider;
	private Transform			m_WaspVisionRange;
	/// <summary>
	/// The vision child's starting x scale; its x scale is eased between minus and plus this value
	/// to mirror it toward the facing side.
	/// </summary>
	private float				m_fWaspVisionRangeScale;
	private	bool				m_bAttackingPlayer;	// Indicates if Wasp have discovered the player or is shooting pups
								
	void Start()
	{
        m_Animation = GetComponent<Animation>();
        m_NavMeshAgent = GetComponent<NavMeshAgent>();
		DebugTools.Assert(m_NavMeshAgent != null, "Wasp needs NavMeshAgent!");
        if(m_NavMeshAgent != null)
		{
            // The agent must not rotate the transform; facing is shown only by left/right
            // animations.
            m_NavMeshAgent.updateRotation = false;
			// Targeting its own position leaves the agent idle until the patrol logic issues the
			// first node.
			m_NavMeshAgent.SetDestination(transform.position);
        	m_fDefaultSpeed = m_NavMeshAgent.speed;
		}
		m_MovementHelper = GetComponent<MovementHelper>();
		DebugTools.Assert(m_MovementHelper != null, "Wasp needs MovementHelper!");
        m_EnemySettings = GetComponent<EnemySettings>();
		DebugTools.Assert(m_EnemySettings != null, "Wasp needs EnemySettings!");
        if(m_EnemySettings != null)
		{
	        GameObject path = m_EnemySettings.m_Path;
	        if( path != null)
	        {
		        m_Path = path.GetComponent<FollowPath>();
	        }
	        if(m_EnemySettings.m_Zone != null)
	        {
		        EnemyZone enemyZone = m_EnemySettings.m_Zone.GetComponent<EnemyZone>();
		        if(enemyZone != null)
		        {
					m_ZoneBounds = enemyZone.GetBounds();
		        }
	        }	
		}
		m_Player = World.Instance.GetPlayer();
		DebugTools.Assert(m_Player != null, "Enemies needs Player!");
        // All loads and Grows
		m_NeckBoneTransform = transform.FindChild(WASP_NECK_BONE_NAME);
		DebugTools.Assert(m_NeckBoneTransform != null, "ERROR! 'Bip001/Bip001 Pelvis/Bip001 Spine/Bip001 Neck' not found on Wasp model!!!");

        // The four prefabs that SetWaspState later spawns through PoolManager.InstantiateObject
        // are passed to Grow here.
        PoolManager.Instance.Grow(Resources.Load("ExclamationParticle"));
        PoolManager.Instance.Grow(Resources.Load("StuntEffectParticles"));
        PoolManager.Instance.Grow(Resources.Load("AngryParticle"));
		PoolManager.Instance.Grow(Resources.Load("SeedImpactParticles"));
		
		// Parented to the wasp so the trail follows it; UpdateLogic plays it only in NORMAL while
		// m_bDrawPath is set.
		GameObject newGO = (GameObject)Instantiate(Resources.Load("PathParticles"), transform.position, Quaternion.identity);
		if( newGO != null)
		{
			newGO.transform.parent = transform;
			m_PathParticleSystem = newGO.GetComponent<ParticleSystem>();
		}
		
		m_WaspVisionRange = transform.FindChild("WaspVisionRange");
		if(m_WaspVisionRange != null)
		{
			m_fWaspVisionRangeScale = m_WaspVisionRange.localScale.x;
		}
		
		m_BoxCollider = GetComponent<BoxCollider>();
		
		World.Instance.RegisterEnemy(this);
	}
	
	void OnDisable()
	{
	}
	
	void Update()
	{		
		if(GlobalManager.Instance.IsLoading())
		{
			return;
		}
		
		// Read before UpdateLogic, so turning uses this frame's path even if UpdateLogic issues a
		// new destination. corners[0] is the agent's own position, so corners[1] is the next
		// waypoint; with one corner the destination is used instead.
		Vector3	vMove = m_NavMeshAgent.velocity;
		Vector3	vNextTarget = m_NavMeshAgent.destination;
		if(m_NavMeshAgent.path.corners.Length > 1)
		{
			vNextTarget = m_NavMeshAgent.path.corners[1];
		}
		UpdateLogic();
		UpdateAnim(vMove, vNextTarget);
	}
	
	void UpdateLogic()
	{
		if(m_MovementHelper == null)
		{
			return;
		}
		
		if(m_State == EEnemyWaspState.ATTACKING)
		{
			// Recomputed every frame; during the initial attack wait, the ATTACKING case below
			// overrides it with 0 in the same frame.
			m_NavMeshAgent.speed = m_fDefaultSpeed + m_fDefaultSpeed * m_EnemySettings.m_PercentSpeedAttacking;
		}
		else
		{
			m_NavMeshAgent.speed = m_fDefaultSpeed;
		}
		
		if(m_WaspVisionRange != null)
		{
			m_WaspVisionRange.position = GetViewCenter();
			// Facing is -1 when MovementHelper reports the left-moving animation, otherwise +1;
			// GetViewCenter mirrors the same way.
			float fAnimDir = m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT) ? -1 : 1;
			Vector3 vTargetScale = m_WaspVisionRange.localScale;
			float fTargetX = 0;
			// In NORMAL the target is the full scale on the facing side; in any other state the
			// target is 0 and the volume shrinks away.
			if(m_State == EEnemyWaspState.NORMAL)
			{
				// Discovering depth
				if(fAnimDir < 0 && vTargetScale.x >= -m_fWaspVisionRangeScale)
				{
					fTargetX = -m_fWaspVisionRangeScale;
				}
				else if(fAnimDir > 0 && vTargetScale.x <= m_fWaspVisionRangeScale)
				{
					fTargetX = m_fWaspVisionRangeScale;
				}
			}
			// Exponential ease: at 60 fps the factor is 0.2, so x moving from 5 toward -5 becomes
			// 5 + (-10 × 0.2) = 3. The clamp bounds overshoot when a long frame makes the factor
			// exceed 1.
			vTargetScale.x += ((fTargetX - vTargetScale.x) * (12.0f * Time.deltaTime));
			vTargetScale.x = Mathf.Clamp(vTargetScale.x, -m_fWaspVisionRangeScale, m_fWaspVisionRangeScale);
			// Enlarge up and sides detection in normal state
			if(m_State != EEnemyWaspState.NORMAL)
			{
				// y and z copy x, so the whole volume shrinks uniformly as x eases to 0.
				vTargetScale.y = vTargetScale.z = vTargetScale.x;
			}
			else
			{
				vTargetScale.y += ((m_fWaspVisionRangeScale - vTargetScale.y) * (12.0f * Time.deltaTime));
				vTargetScale.y = Mathf.Clamp(vTargetScale.y, 0, m_fWaspVisionRangeScale);
				vTargetScale.z = vTargetScale.y;
			}
			m_WaspVisionRange.localScale = vTargetScale;
		}
		
		if(m_PathParticleSystem != null)
		{
			if(m_State != EEnemyWaspState.NORMAL || !m_bDrawPath)
			{
				// Clearing removes the trail already emitted, not just new emission; this repeats
				// every frame while hidden.
				m_PathParticleSystem.Stop();
				m_PathParticleSystem.Clear();
			}
			else if(!m_PathParticleSystem.isPlaying)
			{
				m_PathParticleSystem.Play();
			}
		}
		
		switch(m_State)
		{
			case EEnemyWaspState.NORMAL:
			{
				// Pups take priority. CheckShootPups may change m_State through SetWaspState, so
				// the state is re-read before anything else runs.
				CheckShootPups();
				if(m_State == EEnemyWaspState.SHOOTING_PUP)
				{
					break;
				}
				
				if(CheckPlayerInsideZone() && CheckPlayerVisible())
				{
					SetWaspState(EEnemyWaspState.ATTACKING);
				}
				else if(m_Path != null && m_NavMeshAgent != null)
				{
					// Patrol work runs when the agent has no usable path (one corner or fewer), is
					// within 1 unit of the current node, or has not started; otherwise the agent
					// keeps walking.
					if((m_NavMeshAgent.path == null)											||
						(m_NavMeshAgent.path != null && m_NavMeshAgent.path.corners.Length <= 1)	||
						(m_iPathNodeId >= 0 && Vector3.Distance(transform.position, m_Path.GetPathNode(m_iPathNodeId).Position) < 1.0f) ||
						(m_iPathNodeId == -1)
					)
					{
						// If we are waiting now or path resume
						if(m_iPathNodeId >= 0 && m_fWaitTimer < m_Path.GetPathNode(m_iPathNodeId).WaitTime)
						{
							m_fWaitTimer += Time.deltaTime;
						}
						// Check next path node
						else
						{
							// If destination is reached, reset wait timer
							if(m_iPathNodeId == -1 || Vector3.Distance(transform.position, m_Path.GetPathNode(m_iPathNodeId).Position) < 1.0f)
							{
								m_fWaitTimer = 0.0f;
								if(m_iPathNodeId == -1)
								{
									// The first node is 0, and previous equals current for the
									// first GetNextPathNodeId call.
									m_iPathNodeId = m_iPreviousPathNodeId = 0;
								}
								else
								{
									m_bDrawPath = true;
									// Example: a node with WaitTime 2 is reached, m_fWaitTimer
									// climbs to 2 over later frames, then this advances to the
									// next node and sends the agent there.
									int iNextNodeId = m_Path.GetNextPathNodeId(m_iPathNodeId, m_iPreviousPathNodeId);
									m_iPreviousPathNodeId = m_iPathNodeId;
									m_iPathNodeId = iNextNodeId;
								}
								m_NavMeshAgent.SetDestination(m_Path.GetPathNode(m_iPathNodeId).Position);												
							}
							// If we can't reach destination, repeat same as previous
							else if(m_NavMeshAgent.path != null && m_NavMeshAgent.path.corners.Length <= 1)
							{
								// No corners toward a node that is still over 1 unit away; the
								// same destination is requested again.
								m_NavMeshAgent.SetDestination(m_Path.GetPathNode(m_iPathNodeId).Position);
							}
						}
					}
				}
			}
			break;
			case EEnemyWaspState.STUNNED:
			{
				Stop();
				// Nothing happens while the stunned animation plays; the search countdown starts
				// only once the queued search animation is running.
				if(m_Animation.IsPlaying("search_left") || m_Animation.IsPlaying("search_right"))
				{
					if(m_fSearchingTimer < WASP_SEARCHING_TIME)
					{
						if(CheckPlayerInsideZone() && CheckPlayerVisible())
						{
							SetWaspState(EEnemyWaspState.ATTACKING);
						}
						else
						{
							// The search turns to the other side once, at half of
							// WASP_SEARCHING_TIME; m_bTurnedSearching blocks further flips until
							// the next stun.
							if(!m_bTurnedSearching && m_fSearchingTimer >= (WASP_SEARCHING_TIME / 2))
							{
								if(m_Animation.IsPlaying("search_left"))
								{
									m_Animation.CrossFade("search_right");
								}
								else
								{
									m_Animation.CrossFade("search_left");
								}
								m_bTurnedSearching = true;
							}
							m_fSearchingTimer += Time.deltaTime;
						}
					}
					else
					{
						SetWaspState(EEnemyWaspState.NORMAL);
					}
				}
			}
			break;
			case EEnemyWaspState.ATTACKING:
			{
				if(m_fWaitAttackTimer < WASP_WAIT_ATTACK_TIME)
				{
					// The wasp holds still for WASP_WAIT_ATTACK_TIME after spotting the player
					// before it chases.
					m_NavMeshAgent.speed = 0;
					m_fWaitAttackTimer += Time.deltaTime;
				}
				else
				{					
					CheckShootPups();
					if(m_State == EEnemyWaspState.SHOOTING_PUP)
					{
						break;
					}
					
					if(CheckPlayerInsideZone())
					{									
						if(m_NavMeshAgent != null)
						{
							// The destination is refreshed to the player's current position each
							// frame while the player stays inside the zone.
							m_NavMeshAgent.SetDestination(m_Player.transform.position);
						}
						if(m_EnemySettings.IsPlayerVisible())
						{
							if(CheckShootPlayer())
							{
								SetWaspState(EEnemyWaspState.SHOOTING);
							}
						}
						else
						{
							// The player is not visible per the settings but within 15 units: the
							// wasp stops and goes ANGRY instead of chasing.
							if(Vector3.Distance(m_Player.transform.position, transform.position) <= 15)
							{
								Stop();
								SetWaspState(EEnemyWaspState.ANGRY);
							}
						}
					}
					else
					{
						SetWaspState(EEnemyWaspState.NORMAL);
					}
				}
			}
			break;
			case EEnemyWaspState.SHOOTING:
			{
				// The check runs before the increment, so the return to NORMAL happens on the
				// first frame after at least 2 s have accumulated.
				if(m_fAfterAttackTimer >= WASP_AFTER_ATTACK_TIME)
				{
					SetWaspState(EEnemyWaspState.NORMAL);
				}
				m_fAfterAttackTimer += Time.deltaTime;
			}
			break;
			case EEnemyWaspState.SHOOTING_PUP:
			{
				// Waits until the queued idleattack animation starts, meaning the shootpups
				// animation has finished. m_bAttackingPlayer then picks whether to resume the
				// chase or the patrol.
				if(m_Animation.IsPlaying("idleattack_left") || m_Animation.IsPlaying("idleattack_right"))
				{
					if(m_bAttackingPlayer)
					{
						SetWaspState(EEnemyWaspState.ATTACKING);
					}
					else
					{
						SetWaspState(EEnemyWaspState.NORMAL);
					}
				}
			}
			break;
			case EEnemyWaspState.ANGRY:
			{	
				// Stop is still called on the exit frame, so the patrol destination set by
				// SetWaspState(NORMAL) is replaced by the wasp's own position; the next NORMAL
				// tick re-issues it via the unusable-path branch.
				if(m_fAngryTimer >= WASP_ANGRY_TIME)
				{
					SetWaspState(EEnemyWaspState.NORMAL);
				}
				Stop();
				m_fAngryTimer += Time.deltaTime;
			}
			break;
			case EEnemyWaspState.DEAD:
			break;
		}
	}
	
	void UpdateAnim(Vector3 _vMove, Vector3 _vNextTarget)
	{
		// Turn animations are driven only in NORMAL and ATTACKING; the other states play their own
		// clips from SetWaspState.
		switch(m_State)
		{
			case EEnemyWaspState.NORMAL:
			UpdateAnimTurn(_vMove, _vNextTarget);
			break;
			case EEnemyWaspState.ATTACKING:
			UpdateAnimTurn(_vMove, _vNextTarget);
			break;
		}
	}
	
	/// <summary>
	/// Turns only when the next target lies on the opposite side in x from the side MovementHelper
	/// reports. Equal x changes nothing, and the IsPlaying checks keep a running turn from being
	/// restarted each frame.
	/// </summary>
	void UpdateAnimTurn(Vector2 _vMove, Vector3 _vNextTarget)
	{
		if(m_MovementHelper == null)
		{
			return;
		}
		
		if(_vNextTarget.x > transform.position.x)
		{
			if(m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT) ||
				m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.TURNING_LEFT))
			{
				if(m_State == EEnemyWaspState.NORMAL)
				{
					if(!m_Animation.IsPlaying("turn_right"))
					{
						m_Animation.CrossFade("turn_right");
						m_Animation.CrossFadeQueued("idle_right");
					}
				}
				else if(m_State == EEnemyWaspState.ATTACKING)
				{
					if(!m_Animation.IsPlaying("turnattack_right"))
					{
						m_Animation.CrossFade("turnattack_right");
						m_Animation.CrossFadeQueued("idleattack_right");
					}
				}
			}
		}
		else if(_vNextTarget.x < transform.position.x)
		{
			if(m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_RIGHT) ||
				m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.TURNING_RIGHT))
			{
				if(m_State == EEnemyWaspState.NORMAL)
				{
					if(!m_Animation.IsPlaying("turn_left"))
					{
						m_Animation.CrossFade("turn_left");
						m_Animation.CrossFadeQueued("idle_left");
					}
				}
				else if(m_State == EEnemyWaspState.ATTACKING)
				{
					if(!m_Animation.IsPlaying("turnattack_left"))
					{
						m_Animation.CrossFade("turnattack_left");
						m_Animation.CrossFadeQueued("idleattack_left");
					}
				}
			}
		}
	}
	
	void SetWaspState(EEnemyWaspState _eNewState)
	{
		// Without MovementHelper the request is dropped and m_State keeps its old value.
		if(m_MovementHelper == null)
		{
			return;
		}
		
		switch(_eNewState)
		{
			case EEnemyWaspState.NORMAL:
			{
				m_bAttackingPlayer = false;
				// Leaving STUNNED, the idle matches the side of the search animation that was
				// playing.
				if(m_State == EEnemyWaspState.STUNNED)
				{
					if(m_Animation.IsPlaying("search_left"))
					{
						m_Animation.CrossFade("idle_left");
					}
					else if(m_Animation.IsPlaying("search_right"))
					{
						m_Animation.CrossFade("idle_right");
					}
				}
				else 
				{
					if(m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT))
					{
						if(!m_Animation.IsPlaying("idle_left"))
						{
							m_Animation.CrossFade("idle_left");
						}					
					}
					else
					{
						if(!m_Animation.IsPlaying("idle_right"))
						{
							m_Animation.CrossFade("idle_right");
						}
					}
				}
				// If previous didn't have path resume path
				if(m_NavMeshAgent != null && m_Path != null && m_iPathNodeId != -1)
				{
					m_NavMeshAgent.SetDestination(m_Path.GetPathNode(m_iPathNodeId).Position);
				}
			}
			break;
			case EEnemyWaspState.STUNNED:
			{
				Stop();
				// Stunned again while already stunned or searching: the stun clip rewinds and
				// replays on the same side. Combined with the timer reset below, this restarts the
				// full search.
				if(m_Animation.IsPlaying("stunned_left") || m_Animation.IsPlaying("search_left") ||
					m_Animation.IsPlaying("stunned_right") || m_Animation.IsPlaying("search_right"))
				{
					if(m_Animation.IsPlaying("stunned_left") || m_Animation.IsPlaying("search_left"))
					{
						m_Animation.Rewind();
						m_Animation.Play("stunned_left", PlayMode.StopAll);
						m_Animation.CrossFadeQueued("search_left");
					}
					else
					{
						m_Animation.Rewind();
						m_Animation.Play("stunned_right", PlayMode.StopAll);
						m_Animation.CrossFadeQueued("search_right");
					}
				}
				else
				{					
					if(m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT) ||
						m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.TURNING_LEFT))
					{
						m_Animation.CrossFade("stunned_left");
						m_Animation.CrossFadeQueued("search_left");
					}
					else
					{
						m_Animation.CrossFade("stunned_right");
						m_Animation.CrossFadeQueued("search_right");
					}
				}
				
				PoolManager.Instance.InstantiateObject(Resources.Load("SeedImpactParticles"), transform.position, Quaternion.identity, true);
				// The stun effect is offset 5 units along z from the wasp.
				PoolManager.Instance.InstantiateObject(Resources.Load("StuntEffectParticles"), transform.position + (new Vector3(0, 0, 5.0f)), Quaternion.identity, true);
				
				m_fSearchingTimer = 0.0f;
				m_bTurnedSearching = false;
			}
			break;
			case EEnemyWaspState.ATTACKING:
			{
				m_bDrawPath = false;
				
				m_bAttackingPlayer = true;
				// If neither side matches, no transition clip is queued, but the discovery event,
				// exclamation and timer still happen.
				if(m_Animation.IsPlaying("search_left") || m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT))
				{
					if(!m_Animation.IsPlaying("normal_to_aggressiveleft"))
					{
						m_Animation.CrossFade("normal_to_aggressiveleft");
						m_Animation.CrossFadeQueued("idleattack_left");
					}
				}
				else if(m_Animation.IsPlaying("search_right")  || m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_RIGHT))
				{
					if(!m_Animation.IsPlaying("normal_to_aggressiveright"))
					{
						m_Animation.CrossFade("normal_to_aggressiveright");
						m_Animation.CrossFadeQueued("idleattack_right");
					}
				}
				World.Instance.OnEnemyDiscoversPlayer();
				Vector3 exclamationPos = m_NeckBoneTransform.position + new Vector3(0, 0, 4.5f);
				// The particle sits 4.5 units along z from the neck at the wasp's root height,
				// then is parented to the neck so it follows the model.
				exclamationPos.y = transform.position.y;
				
				PoolableParticle particle = (PoolableParticle)PoolManager.Instance.InstantiateObject(Resources.Load("ExclamationParticle"), exclamationPos, Quaternion.identity, true);
				if(particle != null)
				{
					particle.transform.parent = m_NeckBoneTransform;
				}
				
				if( m_State != EEnemyWaspState.SHOOTING_PUP )
				{
					m_fWaitAttackTimer = 0.0f;
				}
				else
				{
					m_fWaitAttackTimer = WASP_WAIT_ATTACK_TIME;
				}
			}
			break;
			case EEnemyWaspState.SHOOTING:
			{	
				// A positive z gap of 3 or more picks the top shot. For example, player z 10 and
				// wasp z 6 give 4, so shoot_topleft or shoot_topright plays.
				float dist = m_Player.transform.position.z - transform.position.z;
				if(m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT))
				{
					if(dist >= 3.0f)
					{
						m_Animation.Play("shoot_topleft", PlayMode.StopAll);
					}
					else
					{
						m_Animation.Play("shoot_left", PlayMode.StopAll);
					}
					m_Animation.CrossFadeQueued("aftershoot_left");
				}
				else
				{
					if(dist >= 3.0f)
					{
						m_Animation.Play("shoot_topright", PlayMode.StopAll);
					}
					else
					{
						m_Animation.Play("shoot_right", PlayMode.StopAll);
					}
					
					m_Animation.CrossFadeQueued("aftershoot_right");
				}
				// Damage is applied once, at the moment the state is entered, not timed to the
				// animation.
				m_EnemySettings.HitPlayer();
				m_fAfterAttackTimer = 0.0f;
			}
			break;
			case EEnemyWaspState.SHOOTING_PUP:
			{	
				if(m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT))
				{
					// The queued idleattack clip is what the SHOOTING_PUP case in UpdateLogic
					// waits for before leaving that state.
					m_Animation.Play("shootpups_left");
					m_Animation.PlayQueued("idleattack_left");
				}
				else
				{
					m_Animation.Play("shootpups_right");
					m_Animation.PlayQueued("idleattack_right");
				}
			}
			break;
			case EEnemyWaspState.ANGRY:
			{
				PoolManager.Instance.InstantiateObject(Resources.Load("AngryParticle"), transform.position + (new Vector3(0.0f, 15.0f, 6.0f)), Quaternion.identity, true);
				if(m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT))
				{
					m_Animation.CrossFade("aftershoot_left");
				}
				else
				{
					m_Animation.CrossFade("aftershoot_right");
				}
				m_fAngryTimer = 0.0f;
			}
			break;
			case EEnemyWaspState.DEAD:
			{
				// Only the right-side death clip is used whatever the facing. UpdateLogic and
				// UpdateAnim do nothing further in DEAD.
				m_Animation.CrossFade("dead_right");
			}
			break;
		}
		
		m_State = _eNewState;
	}
	
	bool CheckPlayerVisible()
	{
		if(!m_EnemySettings.IsPlayerVisible())
		{
			return false;
		}
		// The range test uses the player ghost position. It passes inside the view radius around
		// the mirrored view center, or within 1.25 × attack radius of the wasp's pivot; radius 8
		// gives 10 units.
		float vectorMagnitude = Mathf.Abs((m_EnemySettings.GetPlayerGhostPosition() - GetViewCenter()).magnitude);
		float distance = Vector3.Distance(m_EnemySettings.GetPlayerGhostPosition(), transform.position);
		if( vectorMagnitude <= m_EnemySettings.GetViewRadius() ||
			distance <= m_EnemySettings.GetAttackRadius() * 1.25f	)
		{
			Ray ray = new Ray(transform.position, (m_Player.transform.position - transform.position).normalized);
			RaycastHit rayHit;
			// The line of sight goes to the player's real transform and is checked only against
			// the LevelCollisions layer; any hit blocks the sighting.
			bool hit = Physics.Raycast(ray, out rayHit, (m_Player.transform.position - transform.position).magnitude, 1 << LayerMask.NameToLayer("LevelCollisions"));
			if(hit)
			{
				Debug.DrawRay(transform.position, m_Player.transform.position - transform.position, Color.red);
			}
			else
			{
				Debug.DrawRay(transform.position, m_Player.transform.position - transform.position, Color.green);
			}
			return !hit;
		}
		return false;
	}
	
	bool CheckPlayerInsideZone()
	{
		if(m_EnemySettings.m_Zone != null)
		{
			return m_ZoneBounds.Contains(m_Player.transform.position);
		}
		// With no zone assigned, the player always counts as inside, so nothing limits the chase.
		return true;
	}
	
	bool CheckShootPlayer()
	{
		// Measured from the mirrored attack center, not the pivot, so facing changes which side
		// the shot reaches.
		float fDistance = Vector3.Distance(m_Player.transform.position, GetAttackCenter());
		return fDistance <= m_EnemySettings.GetAttackRadius();
	}
	
	void CheckShootPups()
	{
		if(m_EnemySettings == null)
		{
			return;
		}
		
		Vector3 center = GetAttackCenter();
		float radius = m_EnemySettings.GetAttackRadius();
		
		// A true result switches straight to SHOOTING_PUP; callers must re-check m_State
		// afterwards.
		if( m_EnemySettings.CheckPups(center, radius, true, true) )
		{
			SetWaspState(EEnemyWaspState.SHOOTING_PUP);
		}
	}
	
	Vector3 GetViewCenter()
	{
		if(m_MovementHelper == null || m_EnemySettings == null)
		{
			// Missing components give the world origin, not the wasp's position.
			return Vector3.zero;
		}
		
		float animDependentX = m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT) ? -1.0f : 1.0f;
		// Only the x offset is mirrored by facing; with offset (6, 2, 0) and facing left, the
		// center is position + (-6, 2, 0).
		Vector3 viewCenter = new Vector3(m_EnemySettings.m_ViewDistanceFromPivot.x * animDependentX,
						m_EnemySettings.m_ViewDistanceFromPivot.y,
						m_EnemySettings.m_ViewDistanceFromPivot.z);
		
		return transform.position + viewCenter;
	}
	
	Vector3 GetAttackCenter()
	{
		if(m_MovementHelper == null || m_EnemySettings == null)
		{
			return Vector3.zero;
		}
		
		float animDependentX = m_MovementHelper.IsPlayingAnimationFromMovingState(EMovingState.MOVING_LEFT) ? -1.0f : 1.0f;
		Vector3 attackCenter = new Vector3(m_EnemySettings.m_AttackDistanteFromPivot.x * animDependentX,
						m_EnemySettings.m_AttackDistanteFromPivot.y,
						m_EnemySettings.m_AttackDistanteFromPivot.z);
		
		return transform.position + attackCenter;
	}
	
	void Stop()
	{
		if(m_NavMeshAgent == null)
		{
			return;
		}
		
		// Targeting its own position ends the path, and zeroing velocity halts the agent in this
		// frame instead of letting it glide.
		m_NavMeshAgent.SetDestination(transform.position);
		m_NavMeshAgent.velocity = Vector3.zero;
	}
	
	void OnDrawGizmosSelected()
	{
		TextGizmo.Instance.DrawText(Camera.mainCamera, transform.position + new Vector3(10.0f, 0.0f, 0.0f), m_State.ToString());
		// Before Start (in the editor) there are no settings to draw the radii from.
		if(m_EnemySettings == null)
		{
			return;
		}
		// View radius
		Gizmos.DrawWireSphere(GetViewCenter(), m_EnemySettings.GetViewRadius());
		// Attack radius
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(GetAttackCenter(), m_EnemySettings.GetAttackRadius());
		Gizmos.color = Color.yellow;
		// The yellow sphere uses the 1.25 factor from CheckPlayerVisible's proximity test.
		Gizmos.DrawWireSphere(GetAttackCenter(), m_EnemySettings.GetAttackRadius() * 1.25f);
	}
	
	/***********************
		IEnemy interface
	***********************/
	public bool CheckHitWith(GameObject _GO)
	{
		if(m_BoxCollider != null)
		{
			// The test is point in bounds: only the other object's pivot is checked against the
			// collider's world-space box.
			return m_BoxCollider.bounds.Contains(_GO.transform.position);
		}
		return false;
	}
	
	public EnemySettings GetSettings()
	{
		return m_EnemySettings;
	}
	
	public GameObject GetGameObject()
	{
		return gameObject;
	}
	
	public void Stun()
	{
		// Analytics
        World.Instance.OnEnemyStunned();
		// Stunning an already stunned wasp restarts the stun clip and search timer through
		// SetWaspState.
		SetWaspState(EEnemyWaspState.STUNNED);
	}
	
	public bool CanBeStunned()
	{
		return true;
	}
	
	public bool IsStunned()
	{
		// This is true only until the search ends, when UpdateLogic returns the wasp to NORMAL or
		// ATTACKING.
		return m_State == EEnemyWaspState.STUNNED;
	}
	
	public void Kill()
	{
		SetWaspState(EEnemyWaspState.DEAD);
	}
	
	public bool CanBeKilled()
	{
		return true;
	}
	
	public bool IsDead()
	{
		return m_State == EEnemyWaspState.DEAD;
	}
	
	public EEnemyType EnemyType 
	{ 
		get { return EEnemyType.WASP; }
	}
}
