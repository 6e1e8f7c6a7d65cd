using UnityEngine;

/// <summary>
/// Check if enemy hit with player, and then invokes the C.P.'s methods.
/// </summary>

[RequireComponent( typeof( ComponentCore ) )]
[RequireComponent( typeof( EnemySettings ) )]
[AddComponentMenu( "Scripts/Logical Components/Check Hit With Player" )]
public class ComponentCheckHitWithPlayer : MonoBehaviour
{
    public bool                 m_CheckHitWithPlayer    = true;
    public bool                 m_CheckHitWithPups      = true;
    public Vector3              m_CheckOffset           = Vector3.zero;
    /// <summary>
    /// With 0, the enemy can hit and send OnHitPlayer on every frame it stays in range.
    /// </summary>
    public float                m_CheckDelayTime        = 1.0f;                     //Time before next check of hit.
    public bool                 m_HitPupsOneByOne       = true;                     //If true - when hit with pups, pus objects will be deleted one by one, per event call.

    private EnemySettings       m_EnemySettings;
    private float               m_fCheckDelayTimer      = 0.0f;
    private Vector3             m_vCheckCenter          = Vector3.zero;             //Position where will be checks.
    private ComponentCore       m_ComponentCore;
    
	void Start () 
    {
        m_EnemySettings  = GetComponent<EnemySettings>();
        //Perform check
        DebugTools.Assert( m_EnemySettings != null, "ERROR: ComponentCheckHitWithPlayer needs EnemySettings!" );
        m_ComponentCore = GetComponent<ComponentCore>();
	}

	void Update () 
    {
        if (!World.isLoaded) return;

        // Dying enemies stop hitting entirely, so no OnHitPlayer events are sent while
        // ComponentCore counts down to respawn or release.
        if ( m_ComponentCore.Dying )
            return;

        if ( m_EnemySettings == null )
            return;

        //Waiting for delay timer.
        if ( m_fCheckDelayTimer > 0.0f )
        {
            // The timer is only decremented here, so after a hit both pup and player checks stay
            // skipped until m_CheckDelayTime seconds have passed.
            m_fCheckDelayTimer -= Time.deltaTime;
            return;
        }
     
        // The check centre is stored in a field so that OnDrawGizmos draws the sphere where the
        // last check was done.
        m_vCheckCenter = transform.position + m_CheckOffset;
            //Check hit with pups (if need't)
        if ( m_CheckHitWithPups && m_EnemySettings.CanKill() && m_EnemySettings.CheckPups( m_vCheckCenter, m_EnemySettings.GetAttackRadius(), true, m_HitPupsOneByOne ) )
        {
            //Call events only if enemy really hit pups.
            m_fCheckDelayTimer = m_CheckDelayTime;
            //Calling OnHitEvent (to animate an enemy etc.)
            SendMessage( "OnHitPlayer", SendMessageOptions.DontRequireReceiver );
        }
            //Otherwise check with player
        else if ( m_CheckHitWithPlayer && Vector3.Distance( m_EnemySettings.GetPlayerGhostPosition(), m_vCheckCenter ) <= m_EnemySettings.GetAttackRadius() )
        {
            //Hit player if can kill
            if ( m_EnemySettings.CanKill() )
                m_EnemySettings.HitPlayer();

            //Waiting for delay timer
            m_fCheckDelayTimer = m_CheckDelayTime;
            //Calling OnHitEvent (to animate an enemy etc.)
            SendMessage( "OnHitPlayer", SendMessageOptions.DontRequireReceiver );
        }
	}
    void OnDrawGizmos()
    {
        if ( m_EnemySettings != null && m_ComponentCore != null && m_ComponentCore.Dying == false )
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere( m_vCheckCenter, m_EnemySettings.GetAttackRadius() );
        }
    }

    /// <summary>
    /// Clears the cooldown so a respawned enemy can hit on its first frame.
    /// </summary>
    void OnReset()
    {
        m_fCheckDelayTimer = 0.0f;
    }
}
