using UnityEngine;

/// <summary>
/// Component that moves enemy along path, that set in "Path" prefab's property.
/// </summary>

[RequireComponent( typeof( NavMeshAgent ) )]
[RequireComponent( typeof( ComponentCore ) )]
[RequireComponent( typeof( EnemySettings ) )]
[AddComponentMenu( "Scripts/Logical Components/Follow Path Movement" )]
public class ComponentFollowPathMovement : MonoBehaviour 
{
    public bool             m_AutomaticRotations = true;        //If true - NavMesh will process rotations of object.
    public string           m_IdleAnimation = string.Empty;     //Animation to idle.
    public string           m_MovingAnimation = string.Empty;   //Animation to moving.
    public bool             m_AnimationBlending = true;         //Play animations with fade?
    public float            m_SpeedMultiplier = 1.0f;           //Speed multiplier.
    /// <summary>
    /// Any value of 0 or less skips the wait; the delay is spent only once, not again after a
    /// respawn.
    /// </summary>
    public float            m_StartDelay = -1.0f;               //Starting delay.
    //Private variables.
    private int             m_iPathNodeId = -1;                 //ID of current path node.
    private int             m_iPreviousPathNodeId = -1;         //ID of pervious path node.
    private EnemySettings   m_EnemySettings;                    //EnemySettings script
    private NavMeshAgent    m_NavMeshAgent;                     //NavMeshAgent script
    private Animation       m_Animation;                        //Animation script
    private ComponentCore   m_ComponentCore;                    //ComponentCore script (logical component).
    private float           m_fDeafultSpeed;                    //Saving deafult NavMeshAgent speed.
    private FollowPath      m_Path;                             //NavMesh path, that gets from enemy's settigs.
    private Bounds          m_ZoneBounds;                       //Zone, where enemy can move (if zone assigned).
    private float           m_fWaitTimer = 0.0f;                 //Wait timer

    void Start()
    {
        //Get NavMesh
        m_NavMeshAgent = GetComponent<NavMeshAgent>();
        DebugTools.Assert( m_NavMeshAgent != null, "ComponentFollowPathMovement needs NavMeshAgent!" );

        //Setting that updating of rotations will be done by NavMesh.
        if  ( m_NavMeshAgent != null )
        {
            m_NavMeshAgent.updateRotation = m_AutomaticRotations;
            // The inspector speed is kept as the base value so the multiplier scales it freshly
            // each frame instead of compounding.
            m_fDeafultSpeed = m_NavMeshAgent.speed;
        }

        //Getting enemy's settings.
        m_EnemySettings = GetComponent<EnemySettings>();
        DebugTools.Assert( m_EnemySettings != null, "ComponentFollowPathMovement needs EnemySettings!" );

        //Find path and zone
        if ( m_EnemySettings != null )
        {
            GameObject pathContainer = m_EnemySettings.m_Path;
            //Get path
            if ( pathContainer != null )
                m_Path = pathContainer.GetComponent<FollowPath>();

            //Get zone
            if ( m_EnemySettings.m_Zone != null )
            {
                EnemyZone tempEnemyZone = m_EnemySettings.m_Zone.GetComponent<EnemyZone>();
                if ( tempEnemyZone != null )
                    m_ZoneBounds = tempEnemyZone.GetBounds();
            }
        }

        //Get Animation component
        m_Animation = GetComponentInChildren<Animation>();

        //Get ComponentCore.
        m_ComponentCore = GetComponent<ComponentCore>();

        //Randomize animation.
        if ( m_Animation != null && m_Animation[ m_IdleAnimation ] != null )
        {
            // A random start phase keeps many enemies from animating in lockstep.
            m_Animation[ m_IdleAnimation ].normalizedTime = Random.Range( 0.0f, 1.0f );
        }

        if ( m_Animation != null && m_Animation[ m_MovingAnimation ] != null )
        {
            m_Animation[ m_MovingAnimation ].normalizedTime = Random.Range( 0.0f, 1.0f );
        }
    }

    void Update()
    {
        //If movement locked, or object is in a dying phase - do nothing.
        if ( m_ComponentCore.MovementLocked || m_ComponentCore.Dying )
            return;

        //Start delay
        if ( m_StartDelay > 0.0f )
        {
            m_StartDelay -= Time.deltaTime;
            return;
        }

        if ( m_Path != null )
        {
            if ( m_NavMeshAgent != null )
            {
                    //Updating speed of NavMeshAgent (speed, that has been setupped by ComponentState or script that controls it).
                m_NavMeshAgent.speed = m_fDeafultSpeed * m_SpeedMultiplier;

                    //Performing NavMesh Path logic.
                if ( m_NavMeshAgent.path == null || ( m_NavMeshAgent.path != null && m_NavMeshAgent.path.corners.Length <= 1 || ( m_iPathNodeId >= 0 && Vector3.Distance( transform.position, m_Path.GetPathNode( m_iPathNodeId ).Position ) < 1.0f ) || m_iPathNodeId == -1 ) )
                {
                    //Performing path update only if node ID is correct.
                    //If need to wait at this node, and timer of waiting doesn't exceeded - update timer.
                    if ( m_iPathNodeId >= 0 && m_fWaitTimer < m_Path.GetPathNode( m_iPathNodeId ).WaitTime )
                    {
                        m_fWaitTimer += Time.deltaTime;
                    }
                    else
                    {
                        //If enemy right now at path node - take next path node.
                        if ( m_iPathNodeId == -1 || Vector3.Distance( transform.position, m_Path.GetPathNode( m_iPathNodeId ).Position ) < 1.0f )
                        {
                            //Resetting wait timer.
                            m_fWaitTimer = 0.0f;

                            //Taking next node
                            if ( m_iPathNodeId == -1 )
                            {
                                m_iPathNodeId       = 0;
                                // Both ids start at 0, so the first GetNextPathNodeId call sees
                                // the current and previous node as the same.
                                m_iPreviousPathNodeId = 0;
                            }
                            else
                            {
                                // The previous node is passed so the path can choose the direction
                                // of travel, for example so it does not turn back.
                                int nextNodeId      = m_Path.GetNextPathNodeId( m_iPathNodeId, m_iPreviousPathNodeId );
                                m_iPreviousPathNodeId = m_iPathNodeId;
                                m_iPathNodeId       = nextNodeId;
                            }

                            //Perform path.
                            m_NavMeshAgent.SetDestination( m_Path.GetPathNode( m_iPathNodeId ).Position );

                        }
                        else if ( m_NavMeshAgent.path != null && m_NavMeshAgent.path.corners.Length <= 1 )   //If can't move to path - try again :)
                        {
                            m_NavMeshAgent.SetDestination( m_Path.GetPathNode( m_iPathNodeId ).Position );
                        }
                    }
                }
            }

            //Animation
            if ( m_Animation != null )
            {
                // The 0.01 threshold keeps tiny drift from switching to the moving animation.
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

    /// <summary>
    /// The route restarts from node 0 after respawn, whatever node the enemy had reached.
    /// </summary>
    void OnReset()
    {
        m_iPathNodeId = -1;
        m_iPreviousPathNodeId = -1;
        m_fWaitTimer = 0.0f;
    }
}
