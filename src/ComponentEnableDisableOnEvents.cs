/*
 * Turns lists of GameObjects on or off, with their children, in response to the event messages the
 * object receives. The start list is applied once in Start. One flag sets the direction for every
 * list: unchecked activates, checked deactivates.
 */
using UnityEngine;

[AddComponentMenu( "Scripts/Logical Components/Enable or Disable On Events" )]
[RequireComponent( typeof( ComponentCore ) )]
public class ComponentEnableDisableOnEvents : MonoBehaviour 
{
    /// <summary>
    /// Shared by all lists; every call passes its negation to SetActiveRecursively.
    /// </summary>
    public bool         m_DisableIfChecked;
    public GameObject[] m_OnStart;
    public GameObject[] m_OnHitWithPlayer;
    public GameObject[] m_OnHit;
    public GameObject[] m_OnDie;
    public GameObject[] m_OnLevelCollision;
    public GameObject[] m_OnDynamicCollision;

	/// <summary>
	/// Runs once per component lifetime; there is no OnReset handler, so a respawn does not
	/// re-apply the start list.
	/// </summary>
	void Start () 
    {
        //Reseting objects.
        foreach ( GameObject enableObject in m_OnStart )
            enableObject.SetActiveRecursively( !m_DisableIfChecked );
	}

    //Called when hit with player
    void OnHitPlayer()
    {
        // Repeated events write the same state again, so several calls in a row end with the same
        // result as one call.
        for ( int i = 0; i < m_OnHitWithPlayer.Length; i++ )
            m_OnHitWithPlayer[ i ].SetActiveRecursively( !m_DisableIfChecked );
    }

    //When enemy dies
    void OnDie()
    {
        for ( int i = 0; i < m_OnDie.Length; i++ )
            m_OnDie[ i ].SetActiveRecursively( !m_DisableIfChecked );
    }

    //When collided with level collision
    void OnLevelCollision()
    {
        for ( int i = 0; i < m_OnLevelCollision.Length; i++ )
            m_OnLevelCollision[ i ].SetActiveRecursively( !m_DisableIfChecked );
    }

    //When collided with dynamic collisions
    void OnDynamicCollision()
    {
        for ( int i = 0; i < m_OnDynamicCollision.Length; i++ )
            m_OnDynamicCollision[ i ].SetActiveRecursively( !m_DisableIfChecked );
    }
    
    //When enemy hits
    void OnHit()
    {
        for ( int i = 0; i < m_OnHit.Length; i++ )
            m_OnHit[ i ].SetActiveRecursively( !m_DisableIfChecked );
    }
}
