/*
 * Drives a pooled object that appears, falls and breaks. Create starts the appear animation and
 * effect, and Update switches to falling once the "idle_down" clip begins. While falling, Update
 * moves the object each frame and checks it against the player, shiny pups and the collision-mask
 * layers. On a hit it plays a pooled sound and a splash effect, shrinks to zero scale and hands
 * itself back to its PoolableObject. Init, run from Start, caches components and creates the
 * effect objects, and OnReset rewinds the object for reuse.
 */
using UnityEngine;

[RequireComponent(typeof(LaunchableObject))]

public class Objectdrop : MonoBehaviour, ILaunchable
{
    /// <summary>
    /// States run in this order: WAITING_TO_BE_CREATED until Create, CREATING while the appear
    /// animation plays, FALLING once "idle_down" starts, and DESTROYING after a hit until the pool
    /// takes the object back; OnReset returns to the first state.
    /// </summary>
    public enum EObjectdropState
    {
        WAITING_TO_BE_CREATED = 0,
        CREATING,
        FALLING,
        DESTROYING
    }

    public float m_FallSpeed = 5f;
    public string m_AppearParticleName = string.Empty;
    public string m_DestroyParticleName = string.Empty;
    public LayerMask m_CollisionMask;
    public float m_HitRadius = 2f;

    private Animation m_Animation;
    private EObjectdropState m_State;
    private PoolableObject m_PoolScript;
    private PlayerControl m_PlayerScript;
    private ParticleSystem m_AppearParticles;
    /// <summary>
    /// Init instantiates these effect objects once as separate scene objects, and they are moved to
    /// this object's position each time they play.
    /// </summary>
    private ParticleSystem m_SplashParticles;

    private SoundSource m_SoundSource;

    private void Start()
    {	
		Init();	
    }

    // Update is called once per frame
    private void Update()
    {
        // Nothing advances while the GlobalManager reports loading.
        if (GlobalManager.Instance.IsLoading())
        {
            return;
        }

        if (m_Animation == null)
        {
            return;
        }

        // "idle_down" is queued behind "creating" in Create, so it starts playing only when the
        // creation animation finishes.
        if (m_State == EObjectdropState.CREATING && m_Animation.IsPlaying("idle_down"))
        {
            SetState(EObjectdropState.FALLING);
            return;
        }

        if (m_State == EObjectdropState.FALLING)
        {
            bool bHit = false;

            Vector3 vPrevPos = transform.position;
            // Moves along world -Z, not Y; at m_FallSpeed 5 and a 0.02 s frame the step is 0.1
            // units.
            transform.position += new Vector3(0.0f, 0.0f, -m_FallSpeed) * Time.deltaTime;

            // health damage collision check
            bHit = CheckDamageCollision();

            if (!bHit)
            {
                // check floor collision
                RaycastHit rayHit;
                // The ray starts at the position before this frame's step and runs 2.5 units along
                // the motion. It covers the step and looks ahead past the new position, and only
                // hits on m_CollisionMask layers count.
                Ray ray = new Ray(vPrevPos, (transform.position - vPrevPos).normalized);
                Debug.DrawRay(ray.origin, ray.direction * 2.5f, Color.cyan);
                if (Physics.Raycast(ray, out rayHit, 2.5f, m_CollisionMask))
                {
                    bHit = true;
                }
            }

            if (bHit)
            {
                if (m_SoundSource != null)
                {
                    // The hit sound plays on a pooled "Speaker" object at the impact point, set up
                    // from this object's SoundSource "Hit" entry and its distance range.
                    PoolableSound poolSound = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), transform.position, Quaternion.identity, true);
                    poolSound.SetAudio(m_SoundSource.GetSoundFromList("Hit"));
                    poolSound.SetVolume(m_SoundSource.GetVolumeFromList("Hit"));
                    poolSound.SetMaxDistance(m_SoundSource.MaxDistance);
                    poolSound.SetMinDistance(m_SoundSource.MinDistance);
                }

                if (m_SplashParticles != null)
                {
                    m_SplashParticles.transform.position = transform.position;
                    m_SplashParticles.Play();
                }
                
                SetState(EObjectdropState.DESTROYING);
            }
        }
        else if (m_State == EObjectdropState.DESTROYING)
        {
            // With a PoolableObject present, the object is released on the first frame in this
            // state; without one it stays here, scaled to zero, until OnReset.
            bool bAllPsAreStopped = true;

            if (bAllPsAreStopped && m_PoolScript != null)
            {
                m_PoolScript.Release();
            }
        }
    }

    private bool CheckDamageCollision()
    {
        if (m_State != EObjectdropState.FALLING)
            return false;

        bool bHitSomething = false;

        // A player hit returns at once, so shiny pups are not checked that frame; otherwise every
        // pup within the radius is hit.
        if (m_PlayerScript != null)
        {
            // check player collision
            if (Vector3.Distance(m_PlayerScript.GhostPosition, transform.position) <= GetHitRadius())
            {
                m_PlayerScript.Hit(this.gameObject, true, true);                
                return true;
            }
        }        

        Pup[] shinyPups;
        shinyPups = World.Instance.GetShinyPups();
        for (int i = 0; i < shinyPups.Length; i++)
        {
            if (Vector3.Distance(shinyPups[i].GhostPosition, transform.position) <= GetHitRadius())
            {
                shinyPups[i].Hit();
                bHitSomething = true;
            }
        }

        return bHitSomething;
    }

    private void SetState(EObjectdropState _eNewState)
    {
        if (_eNewState == EObjectdropState.DESTROYING)
        {
            // Zero scale hides the object the moment it hits while the separate splash effect
            // plays; it also shrinks the hit radius to zero.
            transform.localScale = Vector3.zero;
        }
        else if (_eNewState == EObjectdropState.FALLING)
        {
            if (m_AppearParticles != null)
            {
                m_AppearParticles.Stop();
            }
        }

        m_State = _eNewState;
    }

    /// <summary>
    /// Returns to the waiting state and rewinds the animation so a later Create is accepted again.
    /// </summary>
    private void OnReset()
    {
        m_State = EObjectdropState.WAITING_TO_BE_CREATED;
        if (m_Animation != null)
        {
            m_Animation.Rewind();
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, GetHitRadius());
    }

    private float GetHitRadius()
    {
        // The radius follows the x scale: m_HitRadius 2 with scale 1.5 gives 3.
        float fRadAux = m_HitRadius * transform.localScale.x;
        return fRadAux;
    }

    /// <summary>
    /// Each field is filled only while still null, so calling this again completes what is missing
    /// and does not instantiate the effects twice.
    /// </summary>
    public void Init()
    {
        if (m_Animation == null)
        {
            m_Animation = GetComponent<Animation>();
            if (m_Animation != null)
            {
                m_Animation.Stop();            
            }
        }

        if (m_PoolScript == null)
        {
            m_PoolScript = GetComponent<PoolableObject>();
        }

        if (m_PlayerScript == null)
        {
            GameObject goPlayer = World.Instance.GetPlayer();
            if (goPlayer != null)
            {
                m_PlayerScript = goPlayer.GetComponent<PlayerControl>();
            }
        }

        if (m_AppearParticles == null)
        {
            if (!string.IsNullOrEmpty(m_AppearParticleName))
            {
                GameObject goAux = (GameObject)Instantiate(Resources.Load(m_AppearParticleName));
                if (goAux != null)
                {
                    m_AppearParticles = goAux.GetComponent<ParticleSystem>();
                    if (m_AppearParticles != null)
                    {
                        m_AppearParticles.Stop();
                    }
                }
            }
        }

        if (m_SplashParticles == null)
        {
            if (!string.IsNullOrEmpty(m_DestroyParticleName))
            {
                GameObject goAux = (GameObject)Instantiate(Resources.Load(m_DestroyParticleName));
                if (goAux != null)
                {
                    m_SplashParticles = goAux.GetComponent<ParticleSystem>();
                    if (m_SplashParticles != null)
                    {
                        m_SplashParticles.Stop();
                    }
                }
            }
        }

        if (m_SoundSource == null)
        {
            m_SoundSource = GetComponent<SoundSource>();
        }

        // The collider is switched off; hits come from the distance checks and the raycast
        // instead.
        transform.collider.enabled = false;
    }

    /// <summary>
    /// Applies the scale on every call, but starts the appear effect, the animation and the
    /// CREATING state only from WAITING_TO_BE_CREATED; without an Animation it does nothing.
    /// </summary>
    public void Create(Vector3 _vPosition, Vector3 _vScale, ELaunchDirection _eLaunchDir)
    {
        if (m_Animation == null)
            return;

        transform.localScale = _vScale;

        if (m_State == EObjectdropState.WAITING_TO_BE_CREATED)
        {
            if (m_AppearParticles != null)
            {
                m_AppearParticles.transform.position = transform.position;
                m_AppearParticles.Play();
            }

            m_Animation.Play("creating");
            m_Animation.PlayQueued("idle_down");

            SetState(EObjectdropState.CREATING);
        }
    }

}
