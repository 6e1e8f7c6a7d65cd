/*
 * On the default trigger enter message it writes m_NewValue into the target ParticleSystem's start
 * lifetime or start speed, and on exit it writes back the value read in Start. Start lifetime wins
 * when both flags are set, and with neither set nothing changes.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Triggers/Change Particle Settings On Trigger")]
[ExecuteInEditMode]

public class ChangeParticleSettingsOnTrigger : MonoBehaviour
{
    public bool m_ChangeStartLifetime = true;
    public bool m_ChangeStartSpeed = false;
    public GameObject m_Target;
    public float m_NewValue = 0.0f;

    private ParticleSystem m_ParticleSystem;
    /// <summary>
    /// Read once in Start from the selected setting; it stays 0 when no target, particle system or
    /// flag is found.
    /// </summary>
    private float m_fDefaultValue = 0.0f;

    private void Start()
    {
        if (m_Target != null)
        {
            m_ParticleSystem = m_Target.GetComponent<ParticleSystem>();
            if (m_ParticleSystem != null)
            {
                // Lifetime is checked first, so speed is only used when m_ChangeStartLifetime is
                // off.
                if (m_ChangeStartLifetime)
                {
                    m_fDefaultValue = m_ParticleSystem.startLifetime;
                }
                else if (m_ChangeStartSpeed)
                {
                    m_fDefaultValue = m_ParticleSystem.startSpeed;
                }
            }
        }
    }

    private void Update()
    {

    }

    private void OnDefaultTriggerEnter()
    {
        if (m_Target != null && m_ParticleSystem != null)
        {
            if (m_ChangeStartLifetime)
            {
                m_ParticleSystem.startLifetime = m_NewValue;
            }
            else if (m_ChangeStartSpeed)
            {
                m_ParticleSystem.startSpeed = m_NewValue;
            }
        }
    }

    /// <summary>
    /// Restores the captured value even if no enter was received; with a lifetime of 5 set to 1 on
    /// enter, it returns to 5 here.
    /// </summary>
    private void OnDefaultTriggerExit()
    {
        if (m_Target != null && m_ParticleSystem != null)
        {
            if (m_ChangeStartLifetime)
            {
                m_ParticleSystem.startLifetime = m_fDefaultValue;
            }
            else if (m_ChangeStartSpeed)
            {
                m_ParticleSystem.startSpeed = m_fDefaultValue;
            }
        }
    }
}
