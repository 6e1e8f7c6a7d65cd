/*
 * Plays named clips on the Animation found in this object or its children: one at Start and one
 * for each event message received. An empty name means that event plays nothing. While
 * ComponentCore reports dying, Update asks it for a delayed destroy on each frame the die clip is
 * playing, which ties the destroy request to OnDie having started that clip.
 */
using UnityEngine;

[RequireComponent(typeof(ComponentCore))]
[AddComponentMenu("Scripts/Logical Components/Play Animation On Events")]
//----------------------------------------------------------------------------
// ComponentPlayAnimationOnEvents
//----------------------------------------------------------------------------
public class ComponentPlayAnimationOnEvents : MonoBehaviour
{
    public string m_OnStart = string.Empty;

	public string m_OnHitWithPlayer = string.Empty;

	public string m_OnDie = string.Empty;

	public string m_OnLeveLCollision = string.Empty;

	public string m_OnDynamicCollision = string.Empty;

    public string m_OnHit = string.Empty;

    private ComponentCore m_Core;
    private Animation m_Animation;

    //----------------------------------------------------------------------------
    void Start()
    {
        m_Core = GetComponent<ComponentCore>();
        // Any non-empty clip name requires an Animation here, because the play calls use it
        // directly.
        m_Animation = GetComponentInChildren<Animation>();

        if (!string.IsNullOrEmpty(m_OnStart))
		{
            m_Animation.Play(m_OnStart);
		}
    }

    //----------------------------------------------------------------------------
    void Update()
    {
        if (m_Core != null && m_Core.Dying)
        {
            if (!string.IsNullOrEmpty(m_OnDie))
            {
                // DelayDestroy is called on every frame the die clip plays, not just once; after
                // the clip ends, no further calls come from here.
                if (m_Animation.IsPlaying(m_OnDie))
                {
                    m_Core.DelayDestroy();
                }
            }
        }
    }


    /// Listeners
    //----------------------------------------------------------------------------
    void OnHitPlayer()
    {
        if (!string.IsNullOrEmpty(m_OnHitWithPlayer))
		{
            m_Animation.Play(m_OnHitWithPlayer);
		}
    }

    //----------------------------------------------------------------------------
    void OnDie()
    {
        if (!string.IsNullOrEmpty(m_OnDie))
        {
            // Starting the die clip here is what lets Update see it playing after ComponentCore
            // switches to dying.
            m_Animation.Play(m_OnDie);
        }
    }

    //----------------------------------------------------------------------------
    void OnLevelCollision()
    {
		if(!string.IsNullOrEmpty(m_OnLeveLCollision))
        {
            m_Animation.Play(m_OnLeveLCollision);
        }
    }

    //----------------------------------------------------------------------------
    void OnDynamicCollision()
    {
		if(!string.IsNullOrEmpty(m_OnDynamicCollision))
        {
            m_Animation.Play(m_OnDynamicCollision);
        }
    }

    //----------------------------------------------------------------------------
    void OnHit()
    {
		if(!string.IsNullOrEmpty(m_OnHit))
        {
            m_Animation.Play(m_OnHit);
        }
    }
}
