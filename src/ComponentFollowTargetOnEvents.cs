using UnityEngine;

/// <summary>
/// Component, that controls following on target.
/// </summary>

[RequireComponent( typeof( EnemySettings ) )]
[RequireComponent( typeof( ComponentCore ) )]
[RequireComponent( typeof( NavMeshAgent ) )]
[AddComponentMenu( "Scripts/Logical Components/Follow Target On Events" )]
public class ComponentFollowTargetOnEvents : MonoBehaviour 
{
    public bool             m_OnStart;
    public bool             m_OnHitWithPlayer;
    public bool             m_OnDie;
    public bool             m_OnLevelCollision;
    public bool             m_OnDynamicCollision;
    public GameObject       m_FollowObject = null;              //If not null - enemy will follow on this object.
    public bool             m_FollowPlayer = true;              //If follow object isn't assigned - enemy will follow on player forcibly.
    public bool             m_UseZone = false;                  //If true - enemy can follow on target only in zone.
    /// <summary>
    /// With this set, the agent is disabled and the object is moved and rotated by hand, but the
    /// agent is still read for angularSpeed and velocity.
    /// </summary>
    public bool             m_DoNotUseNavMesh = false;          //If true - NavMesh's code will not processed.
    public bool             m_AutomaticRotations = true;        //If true - NavMesh will process rotations of object.

    public bool             m_LockXRot = false;
    public bool             m_LockYRot = false;
    public bool             m_LockZRot = false;

    public float            m_SpeedMultiplier = 1.0f;           //Speed multiplier.
    public string           m_IdleAnimation = string.Empty;     //Animation to idle.
    public string           m_MovingAnimation = string.Empty;   //Animation to moving.
    public bool             m_AnimationBlending = true;         //Play animations with fade?
    public bool             m_CheckDynamicColliders = true;     //If true - dynamic colliders will be checked.
    public float            m_RayDistance = 10.0f;              //Distance, where ray casting checked
    public Vector3          m_InitialRotation = Vector3.zero;

    private NavMeshAgent    m_NavMeshAgent;                     //NavMeshAgent script
    private float           m_fDeafultSpeed;                    //Saving deafult NavMeshAgent speed.
    private bool            m_bFollow;                          //If true - following enabling.
    private ComponentCore   m_ComponentCore;                    //ComponentCore script (logical component).
    private EnemySettings   m_EnemySettings;                    //Enemy's settings.
    private EnemyZone       m_Zone;                             //Enemy zone.
    private Vector3         m_vDestination = Vector3.zero;      //Destination position.

    /// <summary>
    /// Remembers that a chase was active so that leaving the zone sends only one stop order.
    /// </summary>
    private bool            m_bFollowing = false;               //Is enemu is already following ?
    private Animation       m_Animation;                        //Animation script

	void Start () 
    {
        //Get NavMesh
        m_NavMeshAgent = GetComponent<NavMeshAgent>();
        DebugTools.Assert( m_NavMeshAgent != null, "ComponentFollowPlayer needs NavMeshAgent!" );

        //Setting that updating of rotations will be done by NavMesh.
        if  ( m_NavMeshAgent != null )
        {
            m_fDeafultSpeed = m_NavMeshAgent.speed;
            if ( m_DoNotUseNavMesh )
                m_NavMeshAgent.enabled = false;
            else
                m_NavMeshAgent.updateRotation = m_AutomaticRotations;
        }

        m_ComponentCore = GetComponent<ComponentCore>();
        // Following stays off until one of the selected events sets it; nothing shown turns it off
        // except OnReset.
        m_bFollow = m_OnStart;

        //Find enemy zone
        m_EnemySettings = GetComponent<EnemySettings>();

        if ( m_EnemySettings != null && m_EnemySettings.m_Zone != null )
        {
            m_Zone = m_EnemySettings.m_Zone.GetComponent<EnemyZone>();
        }
        //Get Animation component
        m_Animation = GetComponentInChildren<Animation>();

        //Randomize animation.
        if ( m_Animation != null && m_Animation[ m_IdleAnimation ] != null )
        {
            m_Animation[ m_IdleAnimation ].normalizedTime = Random.Range( 0.0f, 1.0f );
        }

        if ( m_Animation != null && m_Animation[ m_MovingAnimation ] != null )
        {
            m_Animation[ m_MovingAnimation ].normalizedTime = Random.Range( 0.0f, 1.0f );
        }

        if ( m_DoNotUseNavMesh )
        {
            transform.rotation = Quaternion.Euler( m_InitialRotation );
        }
	}

	void Update () 
    {
        //In start menu - do nothing.
        if ( !World.isLoaded )
            return;

        //If movement locked, or object is in a dying phase - do nothing.
        if ( m_ComponentCore.MovementLocked || m_ComponentCore.Dying )
            return;

        //Following logic
        if ( m_bFollow )
        {
            // Without a zone, or with m_UseZone off, the target is always counted as in range.
            bool inZone = true;

                //Check is zone condition.
            if ( m_UseZone && m_Zone != null )
            {
                if ( m_FollowPlayer && m_FollowObject == null )
                    inZone = m_Zone.GetBounds().Contains( World.Instance.GetPlayerScript().GhostPosition );
                else if ( m_FollowObject != null )
                    inZone = m_Zone.GetBounds().Contains( m_FollowObject.transform.position );
            }

            if ( inZone )
            {
                m_bFollowing = true;
                //Setuping destination
                m_NavMeshAgent.speed = m_fDeafultSpeed * m_SpeedMultiplier;

                if ( m_FollowPlayer && m_FollowObject == null )
                    SetDestination( World.Instance.GetPlayerScript().GhostPosition );
                else if ( m_FollowObject != null )
                    SetDestination( m_FollowObject.transform.position );

                Vector3 newForwardVector = ( m_vDestination - transform.position ).normalized;
                //Performing rotations (to follow target).
                if ( m_DoNotUseNavMesh )
                {
                    //Calculating rotation
                    Quaternion                  newRotation    = Quaternion.FromToRotation( Vector3.forward, newForwardVector );
                    
                    newRotation = Quaternion.Euler( m_LockXRot ? 0.0f : newRotation.eulerAngles.x,
                                                    m_LockYRot ? 0.0f : newRotation.eulerAngles.y,
                                                    m_LockZRot ? 0.0f : newRotation.eulerAngles.z );
                    Debug.DrawRay( transform.position, transform.forward * 10.0f, Color.yellow );
                    Debug.DrawRay( transform.position, newForwardVector * 10.0f, Color.magenta );
                    // angularSpeed * deltaTime is used as the Slerp fraction; for example 120 *
                    // 0.016 is about 1.9, which clamps to 1 and snaps the rotation at once.
                    transform.rotation = Quaternion.Slerp( transform.rotation, newRotation, m_NavMeshAgent.angularSpeed * Time.deltaTime );
                //Performing moving.
                    transform.position += transform.forward * ( m_fDeafultSpeed * Time.deltaTime );
                }

                // Without NavMesh, the cast runs only when m_CheckDynamicColliders is set; with
                // NavMesh, only when the path has a next corner to aim at.
                bool canMove = m_DoNotUseNavMesh == true ? m_CheckDynamicColliders : ( m_NavMeshAgent.path.corners.Length > 1 );

                //Check ray-collide
                if ( canMove && m_CheckDynamicColliders )
                {
                    Ray raycast;
                    if ( m_DoNotUseNavMesh )
                    {
                        raycast = new Ray( transform.position, newForwardVector );
                    }
                    else
                    {
                        // The ray points at the next path corner, not the final target, so it
                        // checks only the current straight leg.
                        raycast = new Ray( transform.position, ( m_NavMeshAgent.path.corners[1] - transform.position ).normalized );
                    }
                    if ( Physics.Raycast( raycast, m_RayDistance, ( 1 << LayerMask.NameToLayer( "DynamicCollider" ) ) ) )
                    {
                        // Without NavMesh, Stop only resets the destination; the forward step
                        // above has already been applied this frame.
                        Stop();
                    }
                }

                //Lock movement
                m_ComponentCore.LockMovement();
            }
            else
            {
                if ( m_bFollowing )
                {
                    m_bFollowing = false;
                    //Move in pos where enemy need't to move (to stop him, when he need't to move).
                    SetDestination( transform.position );
                }
            }

            //Animation
            if ( m_Animation != null )
            {
                // When the agent is disabled its velocity stays zero, so the no-NavMesh mode
                // always plays the idle animation.
                if ( m_NavMeshAgent.velocity.magnitude > 0.01f )     //If moving - play moving animation (if need't)
                {
                    if ( !string.IsNullOrEmpty( m_MovingAnimation ) && !m_Animation.IsPlaying( m_MovingAnimation ) )
                    {
                        if ( m_AnimationBlending )
                            m_Animation.CrossFade( m_MovingAnimation );
                        else
                            m_Animation.Play( m_MovingAnimation );
                    }
                }
                else                                                //Otherwise play idle animation (if need't)
                {
                    if ( !string.IsNullOrEmpty( m_IdleAnimation ) && !m_Animation.IsPlaying( m_IdleAnimation ) )
                    {
                        if ( m_AnimationBlending )
                            m_Animation.CrossFade( m_IdleAnimation );
                        else
                            m_Animation.Play( m_IdleAnimation );
                    }
                }
            }
        }
	}

    //Called when hit with player
    void OnHitPlayer()
    {
        if ( m_OnHitWithPlayer )
            m_bFollow = true;
    }

    //When enemy dies
    void OnDie()
    {
        if ( m_OnDie )
            m_bFollow = true;
    }

    //When collided with level collision
    void OnLevelCollision()
    {
        if ( m_OnLevelCollision )
            m_bFollow = true;
    }

    //When collided with dynamic collisions
    void OnDynamicCollision()
    {
        if ( m_OnDynamicCollision )
            m_bFollow = true;
    }

    void OnReset()
    {
        m_bFollow = m_OnStart;
        // The rotation is restored only in the no-NavMesh mode; in NavMesh mode the agent turns
        // the object itself.
        if ( m_DoNotUseNavMesh )
        {
            transform.rotation = Quaternion.Euler( m_InitialRotation );
        }
    }

    private void SetDestination( Vector3 _vPos )
    {
        if ( m_DoNotUseNavMesh )
        {
            m_vDestination = _vPos;
        }
        else
        {
            m_NavMeshAgent.SetDestination( _vPos );
        }
    }

    private void Stop()
    {
        if ( m_DoNotUseNavMesh )
        {
            SetDestination( transform.position );
        }
        else
        {
            m_NavMeshAgent.Stop();
        }
    }
}
