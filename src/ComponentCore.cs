using UnityEngine;

/// <summary>
/// Component that controls behaviour of object (dying, respawnong, destroying etc.).
/// </summary>

[AddComponentMenu( "Scripts/Logical Components/Core" )]
public class ComponentCore : MonoBehaviour 
{
    public bool                             m_RespawnOnDie = false;                  //When object dying - if true, then object respawn in m_mRespawnPosition position, if false - if object has PoolableObject component - deleting it though this
    public GameObject                       m_RespawnPosition = null;                //Respawn position of object. Where object will be respawned, if m_RespawnOnDie is true
    public float                            m_RespawnDelay = 0.0f;                   //Delay before respawning
    public bool                             m_DoNotDestroy = false;                  //If true - object will not be released.
    public string                           m_RespawnParticle = string.Empty;        //When object respawns - create particles containing here 

    /// <summary>
    /// Set only after m_bDying, once any destroy delay has run out; while false, the dying object
    /// waits instead of being released or respawned.
    /// </summary>
    private bool                            m_bDestroy = false;                      //When true - object will be destroyed/respawned.
    private bool                            m_bDying = false;                        //If object in dying condition call code below
    /// <summary>
    /// Cleared at the end of every LateUpdate, so a lock set by LockMovement lasts only until this
    /// frame's LateUpdate runs.
    /// </summary>
    private bool                            m_bMovementLocked = false;               //If true - object's movement will be locked (any NavMesh's code will not process). Required for some objects.

    private float                           m_fDestroyDelay = 0.0f;                  //Object will be destroyed after m_fDestroyDelay sec.

    private PoolableObject                  m_PoolableScript;                        //If not null - object will be released.

    private Vector3                         m_vRespawnPosition = Vector3.zero;       //Position where object will respawned after dying.
    private float                           m_fRespawnTime = 0.0f;                   //If object should be respawned - setups timer for this.
     //Next two variable reset in dying condition.
    private NavMeshAgent                    m_NavMeshAgent;                          //Keeping NavMeshAgent to control it while object's dying.
    private BoxCollider                     m_BoxCollider;                           //Keeping box collider collider to control it while object's dying.

    //Getters for scripts where object's dying needs to be checked.
    public bool Dying
    {
        get { return m_bDying; }
    }
    //Getters for scripts where movement needs to be locked.
    public bool MovementLocked
    {
        get { return m_bMovementLocked; }
    }

	void Start () 
    {
        m_PoolableScript = GetComponent<PoolableObject>();
        
        // The respawn timer starts full and is refilled after each respawn, so every death waits
        // m_RespawnDelay seconds.
        m_fRespawnTime = m_RespawnDelay;
        //Setup respawn position.
        if ( m_RespawnPosition != null )
            m_vRespawnPosition = m_RespawnPosition.transform.position;
        else
            m_vRespawnPosition = transform.position;

        //Get navMesh
        m_NavMeshAgent = GetComponent<NavMeshAgent>();

        //Get collider
        m_BoxCollider = GetComponent<BoxCollider>();
	}

    void LateUpdate()
    {
        //If world isn't loaded - do nothing
        if ( !World.isLoaded )
            return;

        // The order is dying, then destroy delay, then destroy flag, then respawn or release, so
        // one death takes at least one frame before release.
        if ( m_bDying )
        {
            if ( m_bDestroy )
            {
                if ( m_RespawnOnDie )
                {
                    // Collider and agent are disabled on every frame of the wait, so they stay off
                    // even if something turns them back on.
                    if ( m_BoxCollider != null )
                        m_BoxCollider.enabled = false;

                    if ( m_NavMeshAgent != null )
                        m_NavMeshAgent.enabled = false;

                    m_fRespawnTime -= Time.deltaTime;

                    if ( m_fRespawnTime <= 0.0f )
                    {
                        m_fRespawnTime = m_RespawnDelay;
                        //Respawn
                        transform.position = m_vRespawnPosition;
                        //Resetting enemy (every component's OnReset, this one's included).
                        SendMessage( "OnReset", SendMessageOptions.DontRequireReceiver );
                    }
                }
                else
                {
                    //If object is poolable.
                    if ( m_PoolableScript != null )
                    {
                        // Release is called again on every frame while the object stays dying and
                        // active.
                        m_PoolableScript.Release();
                    }
                    else
                    {
                        //Otherwise deactivate object.
                        gameObject.SetActiveRecursively( false );
                    }
                }
            }
            else
            {
                // With m_DoNotDestroy, a dying object stays in the dying state and is never
                // respawned or released.
                if ( !m_DoNotDestroy )
                {
                    if ( m_fDestroyDelay > 0.0f )
                        m_fDestroyDelay -= Time.deltaTime;
                    else
                        m_bDestroy = true;
                }
            }
        }

        // Clearing here, after Update, lets movement components lock each other within a single
        // frame.
        if ( m_bMovementLocked )
        {
            m_bMovementLocked = false;
        }
    }

    void OnDie()
    {
        m_bDying = true;
        
        if ( m_BoxCollider != null )
            m_BoxCollider.enabled = false;
    }

    void OnReset()
    {
        if ( m_BoxCollider != null )
            m_BoxCollider.enabled = true;

        if ( m_NavMeshAgent != null )
            m_NavMeshAgent.enabled = true;

        m_bDying = false;
        m_bDestroy = false;
        m_bMovementLocked = false;
        m_fDestroyDelay = 0.0f;
    }

    //Call it to delay destroy (if need't to help other scripts).
    public void DelayDestroy()
    {
        m_bDestroy = false;
        m_fDestroyDelay = 0.1f;
    }
    //Lock object's logic
    public void LockMovement()
    {
        m_bMovementLocked = true;
    }
}
