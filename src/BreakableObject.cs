/*
 * Makes an object break when something hits it. Start adds a DynamicCollider with the default box
 * settings, gathers child particle systems and pre-fills the pool with two break-effect instances.
 * A collision message or a call to Hit runs BreakObject, which plays the break animation, swaps
 * the collider to the broken box, spawns the pooled effect, stops the child particles and plays
 * the "Break" sound.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Gameplay Components/Breakable Object")]

public class BreakableObject : MonoBehaviour
{
    public DynamicColliderSettings m_Default;
    public DynamicColliderSettings m_Broken;
    public bool m_PlayerCanBreak = true;
    public string m_BreakAnimationName = "Break";
    public string m_BreakParticlesName = "HitWallParticles";
    public Vector3 m_OffsetParticles = Vector3.zero;

    private DynamicCollider m_DynamicCollider;
    private bool m_bBroken = false;
    /// <summary>
    /// Left null when there are no child particle systems; BreakObject checks for that before
    /// stopping them.
    /// </summary>
    private List<ParticleSystem> m_vParticles;
    private SoundSource m_SoundSource;

    private void Start()
    {
        m_DynamicCollider = gameObject.AddComponent<DynamicCollider>();        
        m_DynamicCollider.Create(EDynamicColliderType.BOX);
        m_DynamicCollider.ChangeBoxColliderSettings(m_Default);

        ParticleSystem[] vParticles = GetComponentsInChildren<ParticleSystem>();
        if (vParticles != null && vParticles.Length > 0)
        {
            m_vParticles = new List<ParticleSystem>(vParticles);
        }

        PoolManager.Instance.Fill(Resources.Load(m_BreakParticlesName), 2);

        m_SoundSource = GetComponent<SoundSource>();
    }

    private void Update()
    {
    }

    /// <summary>
    /// Calls BreakObject directly, without the broken-flag and player-tag checks that
    /// OnDynamicCollision applies.
    /// </summary>
    public void Hit()
    {
        BreakObject();
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(m_Default.Center, m_Default.Size);

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(m_Broken.Center, m_Broken.Size);
    }

    /// <summary>
    /// Reduces a raycast hit to its game object and passes it to the overload below; a hit without
    /// a collider is ignored.
    /// </summary>
    private void OnDynamicCollision(RaycastHit _rayHit)
    {
        if (_rayHit.collider != null && _rayHit.collider.gameObject != null)
        {
            OnDynamicCollision(_rayHit.collider.gameObject);
        }
    }

    private void OnDynamicCollision(GameObject _collidedGO)
    {
        if (m_bBroken)
            return;

        // A player hit is ignored when m_PlayerCanBreak is off; any other object still breaks it.
        if (_collidedGO.CompareTag("Player") && !m_PlayerCanBreak)
            return;
        
        BreakObject();
    }

    private void BreakObject()
    {
        // Set first so every later collision message returns early in OnDynamicCollision.
        m_bBroken = true;

        animation.Play(m_BreakAnimationName);
        m_DynamicCollider.ChangeBoxColliderSettings(m_Broken);

        if (!string.IsNullOrEmpty(m_BreakParticlesName))
        {
            PoolManager.Instance.InstantiateObject(Resources.Load(m_BreakParticlesName), transform.position + m_OffsetParticles, Quaternion.identity, true);
        }

        if (m_vParticles != null)
        {
            for (int i = 0; i < m_vParticles.Count; i++)
            {
                m_vParticles[i].Stop();
            }
        }

        if (m_SoundSource != null)
        {
            m_SoundSource.PlaySoundFromList("Break");
        }
    }
}
