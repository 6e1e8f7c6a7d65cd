/*
 * Spawns particle prefabs through PoolManager at the object's position plus m_Offset when the
 * object receives OnHitPlayer, OnDie, OnLevelCollision, OnDynamicCollision or OnHit, and once on
 * the first physics step after it is enabled or reset. Prefabs are loaded from Resources by the
 * path names in the string fields. Start fills a pool for the start, hit-with-player, die and both
 * collision prefabs. An empty name turns off the effect for that event.
 */
using UnityEngine;

[AddComponentMenu( "Scripts/Logical Components/Create Particles On Events" )]
[RequireComponent( typeof( ComponentCore ) )]
public class ComponentCreateParticlesOnEvents : MonoBehaviour 
{
    /// <summary>
    /// Each string is a Resources path; an empty value means no particle for that event.
    /// </summary>
    public string           m_OnStart = string.Empty;
    public string           m_OnHitWithPlayer = string.Empty;
    public string           m_OnDie = string.Empty;
    public string           m_OnLeveLCollision = string.Empty;
    public string           m_OnDynamicCollision = string.Empty;
    public string           m_OnHit = string.Empty;

    /// <summary>
    /// Count passed to PoolManager.Fill for each prefab pooled in Start.
    /// </summary>
    public int              m_NumberOfParticlesAtSameTime = 5;
    public Vector3          m_Offset = Vector3.zero;

    /// <summary>
    /// Set by OnEnable and OnReset and cleared in FixedUpdate, so the start effect spawns once per
    /// activation rather than on every physics step.
    /// </summary>
    private bool            m_bFirstRun = true;

    //When this component's created.
	void Start () 
    {
        //Create pools.
        if ( !string.IsNullOrEmpty( m_OnStart ) )
            PoolManager.Instance.Fill( Resources.Load( m_OnStart ), m_NumberOfParticlesAtSameTime );
        
        if ( !string.IsNullOrEmpty( m_OnHitWithPlayer ) )
            PoolManager.Instance.Fill( Resources.Load( m_OnHitWithPlayer ), m_NumberOfParticlesAtSameTime );

        if ( !string.IsNullOrEmpty( m_OnDie ) )
            PoolManager.Instance.Fill( Resources.Load( m_OnDie ), m_NumberOfParticlesAtSameTime );

        if ( !string.IsNullOrEmpty( m_OnLeveLCollision ) )
            PoolManager.Instance.Fill( Resources.Load( m_OnLeveLCollision ), m_NumberOfParticlesAtSameTime );

        if ( !string.IsNullOrEmpty( m_OnDynamicCollision ) )
            PoolManager.Instance.Fill( Resources.Load( m_OnDynamicCollision ), m_NumberOfParticlesAtSameTime );
	}

    //When component is enabled.
    void OnEnable()
    {
        //Set this variable to be sure that particle on "Start" event will instatiate one, and not a lot of objects.
        m_bFirstRun = true;
    }

    //Update of particles.
    void FixedUpdate()
    {
        //Instatiate particle on first frame of this component.
        if ( m_bFirstRun )
        {
            if ( !string.IsNullOrEmpty( m_OnStart ) )
                PoolManager.Instance.InstantiateObject( Resources.Load( m_OnStart ), transform.position + m_Offset, Quaternion.identity, true );
            
            // Cleared even when no start effect is named, so the check runs only on the first
            // step.
            m_bFirstRun = false;
        }
    }

    //Called when hit with player
    void OnHitPlayer()
    {
        // Loads the same resource path that Start passed to Fill.
        if ( !string.IsNullOrEmpty( m_OnHitWithPlayer ) )
            PoolManager.Instance.InstantiateObject( Resources.Load( m_OnHitWithPlayer ), transform.position + m_Offset, Quaternion.identity, true );
    }

    //When enemy dies
    void OnDie()
    {
        if ( !string.IsNullOrEmpty( m_OnDie ) )
            PoolManager.Instance.InstantiateObject( Resources.Load( m_OnDie ), transform.position + m_Offset, Quaternion.identity, true );
    }

    //When collided with level collisions
    void OnLevelCollision()
    {
        if ( !string.IsNullOrEmpty( m_OnLeveLCollision ) )
            PoolManager.Instance.InstantiateObject( Resources.Load( m_OnLeveLCollision ), transform.position + m_Offset, Quaternion.identity, true );
    }

    //When collided with dynamic collisions
    void OnDynamicCollision()
    {
        if ( !string.IsNullOrEmpty( m_OnDynamicCollision ) )
            PoolManager.Instance.InstantiateObject( Resources.Load( m_OnDynamicCollision ), transform.position + m_Offset, Quaternion.identity, true );
    }

    //When enemy hits
    void OnHit()
    {
        // m_OnHit gets no pool in Start; this call is the only place its prefab reaches
        // PoolManager.
        if ( !string.IsNullOrEmpty( m_OnHit ) )
            PoolManager.Instance.InstantiateObject( Resources.Load( m_OnHit ), transform.position + m_Offset, Quaternion.identity, true );
    }

    void OnReset()
    {
        // A respawn sends OnReset without disabling the object, so this lets the start effect play
        // again.
        m_bFirstRun = true;
    }
}
