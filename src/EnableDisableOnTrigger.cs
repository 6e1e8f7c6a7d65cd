using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// On contact with a collider, it will enable or disable objects and object hierarchies.
/// </summary>
[AddComponentMenu("Scripts/Gameplay Components/Triggers/Enable Disable On Trigger")]
public class EnableDisableOnTrigger : MonoBehaviour
{
    // Inspector    
    public GameObject[] m_EnableObjects;                // Enable these objects when the trigger is entered
    public GameObject[] m_DisableObjects;               // Disable these objects when the trigger is entered
    public bool m_InverseOnExit;                        // If the trigger is exited, then reverse the action (enable the disable objects and vice versa)
    /// <summary>
    /// Despite the name, this skips every exit action; it does not disable anything.
    /// </summary>
    public bool m_DisableOnExit = false;                // If true, nothing is done when the trigger is exited

    // Use this if the objects to enable/disable are particles
    public bool m_ObjectsAreParticles = false;          // Use particles clear/start instead
    /// <summary>
    /// True sets only the listed object's own active flag; false also sets every child.
    /// </summary>
    public bool m_ParentOnly = false;                   // Only effect the parent, not all children
    public bool m_ClearParticles = false;               // If true, will clear particles when disabling

    private Dictionary<ParticleSystem, float> m_StartLifetimes = new Dictionary<ParticleSystem, float>(); // Start lifetimes zeroed on stop, given back on play

    /// <summary>
    /// Do the action on trigger enter.
    /// </summary>
    private void OnDefaultTriggerEnter()
    {
        // Do for enable list
        if (m_EnableObjects != null)
        {
            for (int i = 0; i < m_EnableObjects.Length; ++i)
            {
                if (m_ObjectsAreParticles)
                {
                    // Particle objects are played and then also activated, so a list entry that is
                    // inactive becomes visible while its systems play.
                    ParticleSystem[] _Particles = m_EnableObjects[i].GetComponentsInChildren<ParticleSystem>();
                    for (int k = 0; k < _Particles.Length; ++k)
                    {
                        if (m_StartLifetimes.ContainsKey(_Particles[k]))
                            _Particles[k].startLifetime = m_StartLifetimes[_Particles[k]];
                        _Particles[k].Play(true);
                    }
                }

                if (m_ParentOnly)
                {
                    m_EnableObjects[i].active = true;
                }
                else
                {
                    m_EnableObjects[i].SetActiveRecursively(true);
                }
            }
        }

        // Do for disable list
        if (m_DisableObjects != null)
        {
            for (int i = 0; i < m_DisableObjects.Length; ++i)
            {
                // For particles the disable list is only stopped, never deactivated, so the
                // objects stay active.
                if (m_ObjectsAreParticles)
                {
                    ParticleSystem[] _Particles = m_DisableObjects[i].GetComponentsInChildren<ParticleSystem>();
                    for (int k = 0; k < _Particles.Length; ++k)
                    {
                        if (m_ClearParticles)
                        {
                            _Particles[k].Clear(true);
                        }
                        _Particles[k].Stop(true);
                        // A zero start lifetime makes any particle still emitted die at once, so
                        // the effect fades without waiting for old particles.
                        if (_Particles[k].startLifetime > 0.0f)
                            m_StartLifetimes[_Particles[k]] = _Particles[k].startLifetime;
                        _Particles[k].startLifetime = 0.0f;
                    }
                }
                else
                {
                    if (m_ParentOnly)
                    {
                        m_DisableObjects[i].active = false;
                    }
                    else
                    {
                        m_DisableObjects[i].SetActiveRecursively(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Do the action on trigger exit.
    /// </summary>
    private void OnDefaultTriggerExit()
    {
        if (m_DisableOnExit)
            return;

        // Do for enable list
        if (m_EnableObjects != null)
        {
            for (int i = 0; i < m_EnableObjects.Length; ++i)
            {
                if (m_ObjectsAreParticles)
                {
                    ParticleSystem[] _Particles = m_EnableObjects[i].GetComponentsInChildren<ParticleSystem>();
                    for (int k = 0; k < _Particles.Length; ++k)
                    {
                        // Without inverse, exit repeats the enter action; with inverse, the enable
                        // list is switched off.
                        if (!m_InverseOnExit)
                        {
                            _Particles[k].Play(true);
                        }
                        else
                        {
                            if (m_ClearParticles)
                            {
                                _Particles[k].Clear(true);
                            }
                            _Particles[k].Stop(true);
                            if (_Particles[k].startLifetime > 0.0f)
                                m_StartLifetimes[_Particles[k]] = _Particles[k].startLifetime;
                            _Particles[k].startLifetime = 0.0f;
                        }
                    }
                }
                else
                {
                    if (m_ParentOnly)
                    {
                        m_EnableObjects[i].active = m_InverseOnExit ? false : true;
                    }
                    else
                    {
                        m_EnableObjects[i].SetActiveRecursively(m_InverseOnExit ? false : true);
                    }
                }
            }
        }

        // Do for disable list
        if (m_DisableObjects != null)
        {
            for (int i = 0; i < m_DisableObjects.Length; ++i)
            {
                if (m_ObjectsAreParticles)
                {
                    ParticleSystem[] _Particles = m_DisableObjects[i].GetComponentsInChildren<ParticleSystem>();
                    for (int k = 0; k < _Particles.Length; ++k)
                    {
                        // With inverse the disable list is played again, which undoes the stop
                        // done on enter.
                        if (!m_InverseOnExit)
                        {
                            if (m_ClearParticles)
                            {
                                _Particles[k].Clear(true);
                            }
                            _Particles[k].Stop(true);
                            _Particles[k].startLifetime = 0.0f;
                        }
                        else
                        {
                            if (m_StartLifetimes.ContainsKey(_Particles[k]))
                                _Particles[k].startLifetime = m_StartLifetimes[_Particles[k]];
                            _Particles[k].Play(true);
                        }
                    }
                }
                else
                {
                    if (m_ParentOnly)
                    {
                        m_DisableObjects[i].active = m_InverseOnExit ? true : false;
                    }
                    else
                    {
                        m_DisableObjects[i].SetActiveRecursively(m_InverseOnExit ? true : false);
                    }
                }
            }
        }
    }
}
