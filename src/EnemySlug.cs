/*
 * Drives a slug enemy through a state machine with these groups of states: lying (NORMAL),
 * standing (UP, UP_TO_ATTACK), attacking (ANGRY, ANGRY_DOWN) and stunned (STUNNED, STUNNED_DOWN).
 * When a FollowPath is set, the slug creeps between its nodes. Each frame, Update takes the move
 * vector, then UpdateLogic resizes the box collider, advances timers and changes state, then
 * UpdateAnim plays turn clips. Every state change goes through SetSlugState, which picks the exit
 * animation from the clip now playing and the old m_State before it overwrites it. Start must run
 * first because it caches the components, bones, particles and player that every later call reads.
 */
using UnityEngine;

[RequireComponent ( typeof ( MovementHelper ) )]
[AddComponentMenu ( "Scripts/Enemies/Wasp" )]
public class EnemySlug : MonoBehaviour, IEnemy
{
	/// <summary>
	/// Seconds a stunned loop clip must play before the slug recovers; time spent in the impact and
	/// startstun clips does not count.
	/// </summary>
	private const float SLUG_STUNNED_TIME = 6f;
	/// <summary>
	/// Seconds the angry clip plays before the attack starts; doubled (4 s) it is the limit after
	/// which UP_TO_ATTACK gives up and lies down.
	/// </summary>
	private const float BECOME_ANGRY_TIME = 2f;
	private const float ANGRY_TIME = 1f;
	/// <summary>
	/// Radius around the lower bone, at player height, that makes a lying slug stand up to attack;
	/// also the pup-check radius while the slug is not standing.
	/// </summary>
	private const float VIEW_RADIUS_DOWN = 3.5f;
	/// <summary>
	/// Multiplier on the settings view radius that gives the hit range, e.g. a view radius of 10
	/// gives a hit range of 15.
	/// </summary>
	private const float ATTACK_VIEW_PERCENT = 1.5f;
	private const string UP_CALCS_BONE = "Bone01/Bone02";
	private const string DOWN_CALCS_BONE = "Bone01/Bone02/Bone05";

	/// <summary>
	/// The lying box is wide and low, and the standing box is tall and thin in z; UpdateLogic picks
	/// one every frame.
	/// </summary>
	private Vector3 BOX_COLLIDER_SIZE_NORMAL = new Vector3( 15, 5, 15 );
	private Vector3 BOX_COLLIDER_SIZE_UP = new Vector3( 15, 16, 8 );

	private Vector3 BOX_COLLIDER_CENTER_NORMAL = new Vector3( 1, 1, 1 );
	private Vector3 BOX_COLLIDER_CENTER_UP = new Vector3( 1, -1, 1 );

	private Animation m_Animation;

	/// <summary>
	/// Only SetSlugState writes this, and only as its last step, so its branches can still see the
	/// old state.
	/// </summary>
	private EEnemySlugState m_State;

	private MovementHelper m_MovementHelper;
	private EnemySettings m_EnemySettings;
	private FollowPath m_Path;
	/// <summary>
	/// True when every path node shares x within 1 unit; patrol, turning and particle offsets then
	/// use z instead of x.
	/// </summary>
	private bool m_bVerticalPath;
	/// <summary>
	/// -1 means patrol has not started; the first NORMAL tick with a path sets this and the
	/// previous id to node 0.
	/// </summary>
	private int m_iPathNodeId = -1;
	private int m_iPreviousPathNodeId = -1;
	/// <summary>
	/// Position of the current node, with y set to the slug's own height; it starts at the spawn
	/// position, so the first move vector is zero.
	/// </summary>
	private Vector3 m_vMoveTarget = Vector3.zero;
	private GameObject m_Player;
	/// <summary>
	/// Seconds spent standing at the current node; UP_TO_ATTACK reuses it for its 4 s limit, and it
	/// is set to 1000 on turning angry.
	/// </summary>
	private float m_fWaitTimer = 0f;
	private float m_fStunnedTimer = 0f;
	/// <summary>
	/// Seconds the angry clip has played while an attack is ready; the exclamation effect spawns on
	/// the first such frame, while the value is still 0.
	/// </summary>
	private float m_fBecomeAngryTimer = 0f;
	private float m_fAngryTimer = 0f;
	/// <summary>
	/// Set while the player or pups are in range during standing; it freezes m_fWaitTimer so the
	/// slug does not time out while building anger.
	/// </summary>
	private bool m_bAttackReady = false;

	private Transform m_UpCalcsBone;
	private Transform m_DownCalcsBone;
	private DynamicCollider m_DynamicCollider;

	/// <summary>
	/// Set and cleared by the animation events below; creeping in NORMAL happens only while it is
	/// true, and entering NORMAL clears it.
	/// </summary>
	private bool m_bAllowMove = false;

	/// <summary>
	/// True when the slug stood up because the player came near, not at a node; it makes ANGRY end
	/// in UP instead of STUNNED_DOWN.
	/// </summary>
	private bool m_bUpOnlyToAttack = false;

	private ParticleSystem m_LyingDownDropParticles;
	private ParticleSystem m_StandUpDropParticles;
	private ParticleSystem m_AttackParticles;

	//////////////////////////////////////////////////////////////////
	// Initialization
	//////////////////////////////////////////////////////////////////

	private void Start ()
	{
		m_Animation = GetComponent< Animation >();

		m_MovementHelper = GetComponent< MovementHelper >();
		DebugTools.Assert ( m_MovementHelper != null, "Slug needs MovementHelper!" );

		m_EnemySettings = GetComponent< EnemySettings >();
		DebugTools.Assert ( m_EnemySettings != null, "Slug needs EnemySettings!" );
		if ( m_EnemySettings != null )
		{
			// With no path the slug is put in UP below and has no node wait to time out, so it
			// stays up until it attacks or is stunned.
			GameObject pPath = m_EnemySettings.m_Path;
			if ( pPath != null )
				m_Path = pPath.GetComponent< FollowPath >();
		}

		m_Player = World.Instance.GetPlayer();
		DebugTools.Assert ( m_Player != null, "Enemies needs Player!" );

		// The collider is added at runtime with the lying size; UpdateLogic replaces its centre
		// and size each frame.
		m_DynamicCollider = gameObject.AddComponent< DynamicCollider >();
		if ( m_DynamicCollider != null )
		{
			m_DynamicCollider.Create ( EDynamicColliderType.BOX );
			m_DynamicCollider.ChangeBoxColliderSettings ( Vector3.one, BOX_COLLIDER_SIZE_NORMAL );
		}

		m_UpCalcsBone = transform.FindChild ( UP_CALCS_BONE );
		DebugTools.Assert ( m_UpCalcsBone != null, "Slug Bone01/Bone02 not found!!! PLEASE CHECK!" );

		m_DownCalcsBone = transform.FindChild ( DOWN_CALCS_BONE );
		DebugTools.Assert ( m_DownCalcsBone != null, "Slug Bone01/Bone02/Bone05 not found!!! PLEASE CHECK!" );

		// The lying-down emitter is not stopped here, but the other two are stopped and cleared so
		// they show only when SetSlugState or an attack plays them.
		GameObject lyingDownDropParticlesObj = (GameObject)GameObject.Instantiate ( Resources.Load ( "SlugLyingDropParticle" ) );
		if ( lyingDownDropParticlesObj != null )
		{
			m_LyingDownDropParticles = lyingDownDropParticlesObj.GetComponent< ParticleSystem >();

			lyingDownDropParticlesObj.transform.parent = transform;
			lyingDownDropParticlesObj.transform.localPosition = Vector3.zero;
		}

		GameObject standUpDropParticlesObj = (GameObject)GameObject.Instantiate ( Resources.Load ( "SlugStandUpDropParticle" ) );
		if ( standUpDropParticlesObj != null )
		{
			m_StandUpDropParticles = standUpDropParticlesObj.GetComponent< ParticleSystem >();
			m_StandUpDropParticles.Stop();
			m_StandUpDropParticles.Clear();

			standUpDropParticlesObj.transform.parent = transform;
			standUpDropParticlesObj.transform.localPosition = new Vector3( 5, 8.09f, 1.38f );
		}

		GameObject attackParticlesObj = (GameObject)GameObject.Instantiate ( Resources.Load ( "SlugAttackParticle" ) );
		if ( attackParticlesObj != null )
		{
			m_AttackParticles = attackParticlesObj.GetComponent< ParticleSystem >();
			m_AttackParticles.Stop();
			m_AttackParticles.Clear();

			attackParticlesObj.transform.parent = transform;
			attackParticlesObj.transform.localPosition = new Vector3( 5, 8.09f, 1.38f );
		}

		// Keeps Update's move vector at zero until the patrol chooses a node.
		m_vMoveTarget = transform.position;

		if ( m_Path == null )
			SetSlugState ( EEnemySlugState.UP );
		else
		{
			// Path orientation is measured once here, so node positions changed later do not
			// affect it.
			m_bVerticalPath = CheckIfVerticalPath();
		}

		// Fills the pools for effects that UpdateLogic and Stun spawn later through
		// InstantiateObject.
		PoolManager.Instance.Grow(Resources.Load ( "ExclamationParticle" ));
		PoolManager.Instance.Grow(Resources.Load ( "StuntEffectParticles" ));
		PoolManager.Instance.Grow(Resources.Load ( "SeedImpactParticles" ));

		World.Instance.RegisterEnemy ( this );
	}

	//////////////////////////////////////////////////////////////////
	// Debug
	//////////////////////////////////////////////////////////////////

	private void OnDrawGizmos ()
	{
		// Before Start (in the editor) there are no settings or bones to draw from.
		if ( m_EnemySettings == null || m_DownCalcsBone == null )
			return;

		// White is the view radius and red the hit radius, drawn from the root while lying and
		// from the upper bone otherwise; cyan is the lying trigger radius.
		Gizmos.color = Color.white;
		Gizmos.DrawWireSphere ( m_State == EEnemySlugState.NORMAL ? transform.position : GetUpCalcsBonePosition(), m_EnemySettings.GetViewRadius() );

		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere ( m_State == EEnemySlugState.NORMAL ? transform.position : GetUpCalcsBonePosition(), m_EnemySettings.GetViewRadius() * ATTACK_VIEW_PERCENT );

		Gizmos.color = Color.cyan;
		Gizmos.DrawWireSphere ( m_DownCalcsBone.position, VIEW_RADIUS_DOWN );
	}

	//////////////////////////////////////////////////////////////////
	// Update
	//////////////////////////////////////////////////////////////////

	private void Update ()
	{
		if ( GlobalManager.Instance.IsLoading() )
			return;

		// The offset is used only beyond 1 unit of the target; both values are taken before
		// UpdateLogic, so a node switch this frame is first seen by animation next frame.
		Vector3 vMove = Vector3.Distance ( m_vMoveTarget, transform.position ) > 1.0f ? m_vMoveTarget - transform.position : Vector3.zero;
		Vector3 vNextTarget = m_vMoveTarget;

		UpdateLogic ();

		UpdateAnim ( vMove, vNextTarget  );
	}

	private void UpdateLogic ()
	{
		if ( m_DynamicCollider != null )
		{
			// The standing box follows the upper bone while up or mid-attack, but not while an up
			// or down clip is blending, so the box changes with the pose.
			if ( m_State == EEnemySlugState.UP || m_State == EEnemySlugState.UP_TO_ATTACK || ( m_State == EEnemySlugState.ANGRY && !IsGettingUp () && !IsLyingDown () ) )
			{
				m_DynamicCollider.ChangeBoxColliderSettings ( BOX_COLLIDER_CENTER_UP, BOX_COLLIDER_SIZE_UP, m_UpCalcsBone.position );
			}
			else
			{
				m_DynamicCollider.ChangeBoxColliderSettings ( BOX_COLLIDER_CENTER_NORMAL, BOX_COLLIDER_SIZE_NORMAL, transform.position );
			}
		}

		switch ( m_State )
		{
		case EEnemySlugState.NORMAL:

			if ( m_Path != null )
			{
				// Arrival is tested on one axis only, within 1 unit: z on a vertical path,
				// otherwise x, e.g. x 9.5 against target 10 counts as reached.
				bool bGoal = false;
				if ( m_bVerticalPath )
					bGoal = Mathf.Abs ( transform.position.z - m_vMoveTarget.z ) < 1f ;
				else
					bGoal = Mathf.Abs ( transform.position.x - m_vMoveTarget.x ) < 1f ;

				if ( bGoal || m_iPathNodeId == -1 )
				{
					// While the node's WaitTime has not been used up, the slug stands; the UP case
					// adds to m_fWaitTimer and returns to NORMAL once it reaches WaitTime, so this
					// test then fails.
					if ( m_iPathNodeId >= 0  && m_fWaitTimer < m_Path.GetPathNode ( m_iPathNodeId ).WaitTime )
					{
						if ( !IsStandingUp () )
						{
							SetSlugState ( EEnemySlugState.UP );
							return;
						}
					}
					else
					{
						// The wait is over, so the timer resets and the next node is taken; both
						// the current and the previous id go to GetNextPathNodeId.
						m_fWaitTimer = 0f;

						if ( m_iPathNodeId == -1 )
								m_iPathNodeId = m_iPreviousPathNodeId = 0;
						else
						{
							int iNextTargetNodeId = m_Path.GetNextPathNodeId ( m_iPathNodeId, m_iPreviousPathNodeId );

							m_iPreviousPathNodeId = m_iPathNodeId;
							m_iPathNodeId = iNextTargetNodeId;
						}

						m_vMoveTarget = m_Path.GetPathNode ( m_iPathNodeId ).Position;
						m_vMoveTarget.y = transform.position.y;
					}
				}

				if ( !m_MovementHelper.IsTurning () )
				{
					// A player near the lower bone makes the slug rise to attack, except during a
					// turn.
					float distance = Vector3.Distance ( m_EnemySettings.GetPlayerGhostPosition(), GetDownCalcsBonePosition() );
					if ( distance < VIEW_RADIUS_DOWN )
					{
						SetSlugState ( EEnemySlugState.UP_TO_ATTACK );
						return;
					}
				}

				// Creeps only while the animation event allows it, a lying idle clip plays, no
				// turn runs and no node wait is in progress (timer 0). It moves 5 units/s along +x
				// or -z, reversed when a MOVING_LEFT clip plays, e.g. 0.1 units at a 0.02 s frame.
				if ( m_bAllowMove && IsIdleDown () && !m_MovementHelper.IsTurning () && Mathf.Approximately ( m_fWaitTimer, 0.0f ) )
				{
					Vector3 vOffset = m_bVerticalPath ? new Vector3( 0.0f, 0.0f, -5.0f ) : new Vector3( 5.0f, 0.0f, 0.0f );
					if ( m_MovementHelper.IsPlayingAnimationFromMovingState ( EMovingState.MOVING_LEFT ) )
					{
						if ( m_bVerticalPath )
							vOffset.z *= -1.0f;
						else
							vOffset.x *= -1.0f;
					}

					transform.position += vOffset * Time.deltaTime;
				}
			}

			break;

		case EEnemySlugState.UP:
		case EEnemySlugState.UP_TO_ATTACK:

			if ( m_State == EEnemySlugState.UP )
			{
				if ( m_Path != null )
				{
					// Node wait for a plain UP; the timer stops while an attack is building, so
					// the slug does not lie down in the middle of it.
					float _WaitTime = m_Path.GetPathNode ( m_iPathNodeId ).WaitTime;

					if ( m_iPathNodeId >= 0  && m_fWaitTimer < _WaitTime )
					{
						if ( !m_bAttackReady )
							m_fWaitTimer += Time.deltaTime;
					}
					else
					{
						SetSlugState ( EEnemySlugState.NORMAL );
						return;
					}
				}
			}
			else
			{
				// UP_TO_ATTACK lies down after 4 s unless an attack becomes ready; that time is
				// also frozen while m_bAttackReady is set.
				if ( m_fWaitTimer < BECOME_ANGRY_TIME * 2 )
				{
					if ( !m_bAttackReady )
						m_fWaitTimer += Time.deltaTime;
				}
				else
				{
					SetSlugState ( EEnemySlugState.NORMAL );
					return;
				}
			}

			// Before the angry clip plays, a target in range cross-fades to the angry clip on the
			// side of the current idle clip and marks the attack ready; if there is no target,
			// ready is cleared.
			if ( !m_Animation.IsPlaying ( "angry_left" ) &&
				!m_Animation.IsPlaying ( "angry_right" ) )
			{
				if ( CanHitPlayer() || CheckViewPups() )
				{
					if ( m_Animation.IsPlaying ( "idle_normalleft" ) ||
						m_Animation.IsPlaying ( "idle_lookleft" ) )
					{
						m_Animation.CrossFade ( "angry_left" );
					}
					else if ( m_Animation.IsPlaying ( "idle_normalright" ) ||
						m_Animation.IsPlaying ( "idle_lookright" ) )
					{
						m_Animation.CrossFade ( "angry_right" );
					}

					if ( !m_bAttackReady )
					{
						m_bAttackReady = true;
					}
				}
				else
				{
					if ( m_bAttackReady )
						m_bAttackReady = false;
				}
			}
			else
			{
				if ( m_bAttackReady )
				{
					if ( m_fBecomeAngryTimer < BECOME_ANGRY_TIME )
					{
						if ( m_fBecomeAngryTimer <= 0.0f )
						{
							PoolManager.Instance.InstantiateObject(Resources.Load ( "ExclamationParticle" ), GetLaunchParticlePosition(), Quaternion.identity, true);
						}

						m_fBecomeAngryTimer += Time.deltaTime;
					}
					else
					{
						// A wait of 1000 makes the UP branch return to NORMAL on its first tick
						// once ANGRY hands back to UP, unless a node's WaitTime exceeds 1000.
						m_fWaitTimer = 1000f;
						m_fBecomeAngryTimer = 0f;
						m_bAttackReady = false;
						SetSlugState ( EEnemySlugState.ANGRY );
						return;
					}
				}
			}

		break;

		case EEnemySlugState.STUNNED:
		case EEnemySlugState.STUNNED_DOWN:
			// The timer runs only while a stunned loop plays; a stunned slug that was standing
			// then stands again, and one that was lying lies down.
			if ( m_Animation.IsPlaying ( "stunned_left" )	||
				m_Animation.IsPlaying ( "stunned_right" ) )
			{
				m_fStunnedTimer += Time.deltaTime;

				if ( m_fStunnedTimer >= SLUG_STUNNED_TIME )
				{
					m_fStunnedTimer = 0f;
					if ( m_State == EEnemySlugState.STUNNED )
						SetSlugState ( EEnemySlugState.UP );
					else
						SetSlugState ( EEnemySlugState.NORMAL );
					return;
				}
			}
			break;

		case EEnemySlugState.ANGRY:

			// Every frame of the attack checks pups and, while the player is in hit range, calls
			// HitPlayer again; after 1 s the particles stop and the slug goes UP or STUNNED_DOWN.
			CheckShootPups ();			
			if ( CanHitPlayer () )
				m_EnemySettings.HitPlayer ();

			m_fAngryTimer += Time.deltaTime;
			if ( m_fAngryTimer >= ANGRY_TIME )
			{
				m_fAngryTimer = 0f;
				m_AttackParticles.Stop ();
				SetSlugState ( m_bUpOnlyToAttack ? EEnemySlugState.UP : EEnemySlugState.STUNNED_DOWN );
				return;
			}
			break;

		case EEnemySlugState.ANGRY_DOWN:

			// Same attack as ANGRY but with no particles, ending in NORMAL.
			CheckShootPups ();			
			if ( CanHitPlayer () )
				m_EnemySettings.HitPlayer ();

			m_fAngryTimer += Time.deltaTime;
			if ( m_fAngryTimer >= ANGRY_TIME )
			{
				m_fAngryTimer = 0f;
				SetSlugState ( EEnemySlugState.NORMAL );
				return;
			}
			break;
		}
	}

	private void UpdateAnim ( Vector3 _vMove, Vector3 _vNextTarget )
	{
		switch ( m_State )
		{
		case EEnemySlugState.NORMAL:
			UpdateAnimTurn ( _vMove, _vNextTarget );
			break;
		}
	}

	private void UpdateAnimTurn ( Vector3 _vMove, Vector3 _vNextTarget )
	{
		// On a horizontal path, a target at larger x sets bTurnLeft, and on a vertical path a
		// smaller z does, e.g. slug x 0 and target x 10 gives bTurnLeft.
		bool bTurnRight = m_bVerticalPath ? _vNextTarget.z > transform.position.z : _vNextTarget.x < transform.position.x;
		bool bTurnLeft = m_bVerticalPath ? _vNextTarget.z < transform.position.z : _vNextTarget.x > transform.position.x;
		if ( bTurnLeft )
		{
			if ( m_MovementHelper.IsPlayingAnimationFromMovingState ( EMovingState.MOVING_LEFT ) ||
				m_MovementHelper.IsPlayingAnimationFromMovingState ( EMovingState.TURNING_LEFT ) )
			{
				// With a left moving or turning clip and a bTurnLeft target, turn_right is played,
				// then idle_right; the IsPlaying guard keeps it from restarting each frame.
				if ( m_State == EEnemySlugState.NORMAL && !m_Animation.IsPlaying ( "turn_right" ) )
				{
					m_Animation.CrossFade ( "turn_right" );
					m_Animation.CrossFadeQueued ( "idle_right" );
				}
			}
		}
		else if ( bTurnRight )
		{
			if ( m_MovementHelper.IsPlayingAnimationFromMovingState ( EMovingState.MOVING_RIGHT ) ||
				m_MovementHelper.IsPlayingAnimationFromMovingState ( EMovingState.TURNING_RIGHT ) )
			{
				if ( m_State == EEnemySlugState.NORMAL && !m_Animation.IsPlaying ( "turn_left" ) )
				{
					m_Animation.CrossFade ( "turn_left" );
					m_Animation.CrossFadeQueued ( "idle_left" );
				}
			}
		}
	}

	private void SetSlugState ( EEnemySlugState _eNewState )
	{
		switch ( _eNewState )
		{
		case EEnemySlugState.NORMAL:

			// Entering NORMAL turns the lying emitter on and the standing one off before picking
			// the lie-down clip from the old state.
			if ( m_LyingDownDropParticles != null )
				m_LyingDownDropParticles.Play ();
			if ( m_StandUpDropParticles != null )
				m_StandUpDropParticles.Stop ();

			if ( m_State == EEnemySlugState.UP || m_State == EEnemySlugState.UP_TO_ATTACK )
			{
				LieDown ();

				// Clears the 4 s or 1000 left in m_fWaitTimer, since NORMAL's creep check needs
				// the timer at zero.
				if ( m_bUpOnlyToAttack )
					m_fWaitTimer = 0;
			}
			else if ( m_State == EEnemySlugState.ANGRY_DOWN )
			{
				if ( m_Animation.IsPlaying ( "angry_walkleft" ) ||
					m_Animation.IsPlaying ( "loopangry_walkleft" ) )
				{
					m_Animation.CrossFade ( "idle_left" );
				}
				else if ( m_Animation.IsPlaying ( "angry_walkright" ) ||
					m_Animation.IsPlaying ( "loopangry_walkright" ) )
				{
					m_Animation.CrossFade ( "idle_right" );
				}
			}
			else if ( m_State == EEnemySlugState.STUNNED_DOWN )
			{
				if ( m_Animation.IsPlaying ( "stunned_left" ) )
				{
					m_Animation.CrossFade ( "idle_left" );
				}
				else if ( m_Animation.IsPlaying ( "stunned_right" ) )
				{
					m_Animation.CrossFade ( "idle_right" );
				}
			}

			m_bAllowMove = false;
			m_bUpOnlyToAttack = false;
		break;

		case EEnemySlugState.UP:
		case EEnemySlugState.UP_TO_ATTACK:

			if ( m_LyingDownDropParticles != null )
				m_LyingDownDropParticles.Stop ();
			if ( m_StandUpDropParticles != null )
				m_StandUpDropParticles.Play ();

			// Random.Range with ints excludes 1000, so 500 of the 1000 values pick the look idle:
			// a 50% chance.
			bool randomChance = Random.Range ( 0, 1000 ) < 500;
			// The exit clip depends on the old state: endstun after a stun, idle after ANGRY, up
			// after ANGRY_DOWN, or GetUp from lying.
			if ( m_State == EEnemySlugState.STUNNED )
			{
				if ( m_Animation.IsPlaying ( "stunned_left" ) )
				{
					m_Animation.Play ( "endstun_left" );

					if ( randomChance )
						m_Animation.CrossFadeQueued ( "idle_lookleft" );
					else
						m_Animation.CrossFadeQueued ( "idle_normalleft" );
				}
				else if ( m_Animation.IsPlaying ( "stunned_right" ) )
				{
					m_Animation.Play ( "endstun_right" );

					if ( randomChance )
						m_Animation.CrossFadeQueued ( "idle_lookright" );
					else
						m_Animation.CrossFadeQueued ( "idle_normalright" );
				}
			}
			else if ( m_State == EEnemySlugState.ANGRY )
			{
				if ( m_Animation.IsPlaying ( "angry_left" ) ||
					m_Animation.IsPlaying ( "attack_left" ) )
				{
					if ( randomChance )
						m_Animation.CrossFade ( "idle_lookleft" );
					else
						m_Animation.CrossFade ( "idle_normalleft" );
				}
				else if ( m_Animation.IsPlaying ( "angry_right" ) ||
					m_Animation.IsPlaying ( "attack_right" ) )
				{
					if ( randomChance )
						m_Animation.CrossFade ( "idle_lookright" );
					else
						m_Animation.CrossFade ( "idle_normalright" );
				}
			}
			else if ( m_State == EEnemySlugState.ANGRY_DOWN )
			{
				if ( m_Animation.IsPlaying ( "angry_walkleft" ) ||
					m_Animation.IsPlaying ( "loopangry_walkleft" ) )
				{
					m_Animation.CrossFade ( "up_left" );

					if ( randomChance )
						m_Animation.CrossFadeQueued ( "idle_lookleft" );
					else
						m_Animation.CrossFadeQueued ( "idle_normalleft" );
				}
				else if ( m_Animation.IsPlaying ( "angry_walkright" ) ||
					m_Animation.IsPlaying ( "loopangry_walkright" ) )
				{
					m_Animation.CrossFade ( "up_right" );
		
					if ( randomChance )
						m_Animation.CrossFadeQueued ( "idle_lookright" );
					else
						m_Animation.CrossFadeQueued ( "idle_normalright" );
				}
			}
			else
			{
				GetUp ();
			}

			// Rising to attack from any state but ANGRY shows the question effect, marks the rise
			// as attack-only and restarts the 4 s count.
			if ( _eNewState == EEnemySlugState.UP_TO_ATTACK && m_State != EEnemySlugState.ANGRY )
			{
				PoolManager.Instance.InstantiateObject(Resources.Load ( "InterrogationParticle" ), GetLaunchParticlePosition(), Quaternion.identity, true);
				m_bUpOnlyToAttack = true;
				m_fWaitTimer = 0;
			}

			// Anger progress is reset on every entry to a standing state, so each rise must build
			// its attack from zero.
			m_fBecomeAngryTimer = 0f;
			m_bAttackReady = false;
		break;

		case EEnemySlugState.STUNNED:
		case EEnemySlugState.STUNNED_DOWN:

			if ( m_LyingDownDropParticles != null )
				m_LyingDownDropParticles.Stop ();
			if ( m_StandUpDropParticles != null )
				m_StandUpDropParticles.Stop ();

			// A stun from any left- or right-facing clip plays impact, startstun and the stunned
			// loop on that side; if no listed clip plays, nothing is queued and the stun timer
			// waits.
			if ( m_Animation.IsPlaying ( "idle_normalleft" ) ||
				m_Animation.IsPlaying ( "idle_lookleft" ) ||
				m_Animation.IsPlaying ( "angry_left" ) ||
				m_Animation.IsPlaying ( "attack_left" ) ||
				m_Animation.IsPlaying ( "up_left" ) ||
				m_Animation.IsPlaying ( "idle_left" ) ||
				m_Animation.IsPlaying ( "angry_walkleft" ) ||
				m_Animation.IsPlaying ( "loopangry_walkleft" ) ||
				m_Animation.IsPlaying ( "attack_walkleft" ) )
			{
				m_Animation.Play ( "impact_left" );
				m_Animation.CrossFadeQueued ( "startstun_left" );
				m_Animation.CrossFadeQueued ( "stunned_left" );
			}
			else if ( m_Animation.IsPlaying ( "idle_normalright" ) ||
				m_Animation.IsPlaying ( "idle_lookright" ) ||
				m_Animation.IsPlaying ( "angry_right" ) ||
				m_Animation.IsPlaying ( "attack_right" ) ||
				m_Animation.IsPlaying ( "up_right" ) ||
				m_Animation.IsPlaying ( "idle_right" ) ||
				m_Animation.IsPlaying ( "angry_walkright" ) ||
				m_Animation.IsPlaying ( "loopangry_walkright" ) ||
				m_Animation.IsPlaying ( "attack_walkright" ) )
			{
				m_Animation.Play ( "impact_right" );
				m_Animation.CrossFadeQueued ( "startstun_right" );
				m_Animation.CrossFadeQueued ( "stunned_right" );
			}
			break;

		case EEnemySlugState.ANGRY:
			// The attack clip plays once, then the angry loop queues; the particles stop when
			// ANGRY ends or on Stun.
			m_AttackParticles.Play ();
			if ( m_Animation.IsPlaying ( "angry_left" ) )
			{
				m_Animation.CrossFade ( "attack_left" );
				m_Animation.CrossFadeQueued ( "angry_left" );					
			}
			else if ( m_Animation.IsPlaying ( "angry_right" ) )
			{
				m_Animation.CrossFade ( "attack_right" );
				m_Animation.CrossFadeQueued ( "angry_right" );					
			}
			break;

		case EEnemySlugState.ANGRY_DOWN:
			if ( m_Animation.IsPlaying ( "angry_walkleft" ) ||
				m_Animation.IsPlaying ( "loopangry_walkleft" ) )
			{
				m_Animation.CrossFade ( "attack_walkleft" );
				m_Animation.CrossFadeQueued ( "loopangry_walkleft" );					
			}
			else if ( m_Animation.IsPlaying ( "angry_walkright" ) ||
				m_Animation.IsPlaying ( "loopangry_walkright" ) )
			{
				m_Animation.CrossFade ( "attack_walkright" );
				m_Animation.CrossFadeQueued ( "loopangry_walkright" );					
			}
			break;
		}

		m_State = _eNewState;
	}

	//////////////////////////////////////////////////////////////////
	// Animation
	//////////////////////////////////////////////////////////////////

	private void GetUp ()
	{
		bool randomChance = Random.Range ( 0, 1000 ) < 500;

		// Left when the helper reports a MOVING_LEFT clip; every other case rises to the right.
		if ( m_MovementHelper.IsPlayingAnimationFromMovingState ( EMovingState.MOVING_LEFT ) )
		{
			m_Animation.CrossFade ( "up_left" );

			if ( randomChance )
				m_Animation.CrossFadeQueued ( "idle_lookleft" );
			else
				m_Animation.CrossFadeQueued ( "idle_normalleft" );
		}
		else
		{
			m_Animation.CrossFade ( "up_right" );

			if ( randomChance )
				m_Animation.CrossFadeQueued ( "idle_lookright" );
			else
				m_Animation.CrossFadeQueued ( "idle_normalright" );
		}
	}

	private void LieDown ()
	{
		// If none of the listed clips is playing, no lie-down clip starts.
		if ( m_Animation.IsPlaying ( "idle_normalleft" ) ||
			m_Animation.IsPlaying ( "idle_lookleft" ) ||
			m_Animation.IsPlaying ( "up_left" ) ||
			m_Animation.IsPlaying ( "angry_left" ) ||
			m_Animation.IsPlaying ( "attack_left" ) )
		{
			m_Animation.CrossFade ( "down_left" );
			m_Animation.CrossFadeQueued ( "idle_left" );
		}
		else if ( m_Animation.IsPlaying ( "idle_normalright" ) ||
			m_Animation.IsPlaying ( "idle_lookright" ) ||
			m_Animation.IsPlaying ( "up_right" ) ||
			m_Animation.IsPlaying ( "angry_right" ) ||
			m_Animation.IsPlaying ( "attack_right" ) )
		{
			m_Animation.CrossFade ( "down_right" );
			m_Animation.CrossFadeQueued ( "idle_right" );
		}
	}

	//////////////////////////////////////////////////////////////////
	// Checks
	//////////////////////////////////////////////////////////////////

	private bool IsStandingUp ()
	{
		// ANGRY counts as standing, which picks STUNNED over STUNNED_DOWN and the long pup radius.
		return m_State == EEnemySlugState.UP ||
			m_State == EEnemySlugState.UP_TO_ATTACK ||
			m_State == EEnemySlugState.ANGRY;
	}

	private bool IsIdleDown ()
	{
		return m_Animation.IsPlaying ( "idle_left" ) ||
			m_Animation.IsPlaying ( "idle_right" );
	}

	private bool IsGettingUp ()
	{
		return m_Animation.IsPlaying ( "up_left" ) ||
			m_Animation.IsPlaying ( "up_right" );
	}

	private bool IsLyingDown ()
	{
		return m_Animation.IsPlaying ( "down_left" ) ||
			m_Animation.IsPlaying ( "down_right" );
	}

	private bool CheckIfVerticalPath ()
	{
		if ( m_Path != null )
		{		
			// Needs two or more nodes, e.g. node x values 4.0, 4.5 and 3.8 are all within 1 of the
			// first, so the path is vertical; 0 or 1 nodes give false.
			int iCount = m_Path.GetPathNodesCount ();
			if ( iCount > 1 )
			{
				float vecX = 0f;
				for ( int i = 0; i < iCount; ++i )
				{
					FollowPathNode pathNode = m_Path.GetPathNode ( i );
					if ( i == 0 )
						vecX = pathNode.Position.x;
					else if ( Mathf.Abs ( vecX - pathNode.Position.x ) > 1f ) 
						return false;
				}

				return true;
			}
		}

		return false;
	}

	private bool CheckViewPlayer ()
	{
		// Invisibility is ignored while lying, so a lying slug still sees an invisible player
		// within the view radius.
		if ( m_State != EEnemySlugState.NORMAL && World.Instance.GetPlayerScript().IsInvisible () )
			return false;

		float distance = Vector3.Distance ( m_EnemySettings.GetPlayerGhostPosition(), m_State == EEnemySlugState.NORMAL ? transform.position : GetUpCalcsBonePosition() );
		return distance < m_EnemySettings.GetViewRadius();
	}

	private bool CanHitPlayer ()
	{
		if ( m_State != EEnemySlugState.NORMAL && World.Instance.GetPlayerScript().IsInvisible () )
			return false;

		// Same rules as CheckViewPlayer, with the hit range of view radius times 1.5.
		float distance = Vector3.Distance ( m_EnemySettings.GetPlayerGhostPosition(), m_State == EEnemySlugState.NORMAL ? transform.position : GetUpCalcsBonePosition() );
		return distance < m_EnemySettings.GetViewRadius() * ATTACK_VIEW_PERCENT;
	}

	private void CheckShootPups ()
	{
		if ( m_State != EEnemySlugState.NORMAL && World.Instance.GetPlayerScript().IsInvisible () )
			return;

		Vector3 pos = m_State == EEnemySlugState.NORMAL ? transform.position : GetUpCalcsBonePosition();
		// Standing uses the hit range and lying uses 3.5; this call differs from CheckViewPups
		// only in the third CheckPups argument.
		float radius = IsStandingUp () ? m_EnemySettings.GetViewRadius() * ATTACK_VIEW_PERCENT : VIEW_RADIUS_DOWN;

		m_EnemySettings.CheckPups ( pos, radius, true, false );
	}

	private bool CheckViewPups ()
	{
		if ( m_State != EEnemySlugState.NORMAL && World.Instance.GetPlayerScript().IsInvisible () )
			return false;

		Vector3 pos = m_State == EEnemySlugState.NORMAL ? transform.position : GetUpCalcsBonePosition();
		float radius = IsStandingUp () ? m_EnemySettings.GetViewRadius() * ATTACK_VIEW_PERCENT : VIEW_RADIUS_DOWN;

		return m_EnemySettings.CheckPups ( pos, radius, false, false );
	}

	private Vector3 GetUpCalcsBonePosition ()
	{
		Vector3 _pos = m_UpCalcsBone.position;
		// The bone position is moved to the player's height, so the bone's vertical offset does
		// not enter distance tests against player positions.
		_pos.y = m_Player.transform.position.y;
		return _pos;
	}

	private Vector3 GetDownCalcsBonePosition ()
	{
		Vector3 _pos = m_DownCalcsBone.position;
		_pos.y = m_Player.transform.position.y;
		return _pos;
	}

	private Vector3 GetLaunchParticlePosition ()
	{
		// 2 above the upper bone and 6 to the side, along z on horizontal paths and x on vertical
		// ones, signed by the x-scale flip, e.g. bone (10,5,0) with scale.x -1 on a horizontal
		// path gives (10,7,-6).
		Vector3 _pos = m_UpCalcsBone.position;
		if ( !m_bVerticalPath )
		{
			if ( transform.localScale.x < 0 )
				_pos = _pos + new Vector3( 0, 2, -6 );
			else
				_pos = _pos + new Vector3( 0, 2, 6 );
		}
		else
		{
			if ( transform.localScale.x < 0 )
				_pos = _pos + new Vector3( -6, 2, 0 );
			else
				_pos = _pos + new Vector3( 6, 2, 0 );
		}

		return _pos;
	}

	//////////////////////////////////////////////////////////////////
	// Animation events
	//////////////////////////////////////////////////////////////////

	public void OnStartMoveEvent ()
	{
		// Public so animation events can call it; it lets the slug creep until OnEndMoveEvent.
		m_bAllowMove = true;
	}

	public void OnEndMoveEvent ()
	{
		m_bAllowMove = false;
	}
	
	//////////////////////////////////////////////////////////////////
	// IEnemy Impl
	//////////////////////////////////////////////////////////////////

	public bool CheckHitWith ( GameObject _GO )
	{
		return false;
	}

	public void Stun ()
	{
		// Ignored while already stunned or turning; an attack in progress is dropped by stopping
		// its particles and zeroing its timer.
		if ( !IsStunned() && !m_MovementHelper.IsTurning () )
		{
			World.Instance.OnEnemyStunned();

			PoolManager.Instance.InstantiateObject(Resources.Load ( "SeedImpactParticles" ), m_UpCalcsBone.position, Quaternion.identity, true);
			PoolManager.Instance.InstantiateObject(Resources.Load ( "StuntEffectParticles" ), m_UpCalcsBone.position, Quaternion.identity, true);

			m_AttackParticles.Stop ();
			m_fAngryTimer = 0f;

			// A standing slug later stands again through STUNNED, and a lying one lies down
			// through STUNNED_DOWN.
			if ( IsStandingUp () )
				SetSlugState ( EEnemySlugState.STUNNED );
			else
				SetSlugState ( EEnemySlugState.STUNNED_DOWN );
		}
	}

	public bool CanBeStunned ()
	{
		return true;
	}

	public bool IsStunned ()
	{
		return m_State == EEnemySlugState.STUNNED || m_State == EEnemySlugState.STUNNED_DOWN;
	}

	public void Kill ()
	{
	}

	public bool CanBeKilled ()
	{
		// Kill does nothing, and this reports the slug as unkillable.
		return false;
	}

	public GameObject GetGameObject ()
	{
		return gameObject;
	}

	public EnemySettings GetSettings ()
	{
		return m_EnemySettings;
	}

	//////////////////////////////////////////////////////////////////
	// Getters / Setters 
	//////////////////////////////////////////////////////////////////

	public EEnemyType EnemyType
	{
		get
		{
			return EEnemyType.SLUG;
		}
	}
}
