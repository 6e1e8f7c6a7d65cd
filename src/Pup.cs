/*
 * Runs a rescuable NPC that starts asleep inside a bubble and wakes when the player comes close or
 * can see it. While the player's lights are on and the player is within view radius, it uses
 * FollowTarget to trail the player. When the player lands, a following pup closes in and plays the
 * landing clip matching the player's landing target. Near the end plant port it heads for the
 * launch position. After Rescued it wanders around the port's check point, and Absorb then pulls
 * it in until it deactivates. Hit kills it instead. Both Hit and Rescued unregister it from World,
 * which registers it in Start.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(FollowTarget))]
[AddComponentMenu("Scripts/NPC/Pup")]
public class Pup : MonoBehaviour
{
    public Material m_DefaultMaterial;
    /// <summary>
    /// Applied by Rescued to every renderer cached in Start.
    /// </summary>
    public Material m_RescuedMaterial;
    /// <summary>
    /// Prefab instantiated once in Start as the sleeping bubble; WakeUp hides the instance.
    /// </summary>
    public GameObject m_BubbleObject;

    public float m_ViewRadius = 10.0f;
    /// <summary>
    /// Used in place of m_ViewRadius while asleep, so a sleeping pup notices the player only from
    /// closer.
    /// </summary>
    public float m_AsleepRadius = 5.0f;

    /// <summary>
    /// Starts true; only WakeUp clears it, and nothing in this class sets it back.
    /// </summary>
    bool m_bAsleep = true;

    Animation m_Animation;
    FollowTarget m_FollowTargetScript;
    GameObject m_Player;
    PlayerControl m_PlayerScript;
    /// <summary>
    /// Follow settings read from FollowTarget at Start, so they can be restored after landing sets
    /// both distances to zero.
    /// </summary>
    float m_DefaultMaxDistance, m_DefaultMinDistance, m_DefaultSpeed;
    bool m_bAbsorbed;
    /// <summary>
    /// Set by Absorb; Update acts on it only once the pup is also rescued.
    /// </summary>
    bool m_bBeignAbsorbed;
    bool m_bRescued;
    private Vector3 m_vAbsorbTarget = Vector3.zero;
    GameObject m_ZzzParticles, m_WakeUpParticles, m_FollowShinyParticles, m_DieParticles;
    bool m_bLanded;
    LandingTarget m_LandingTarget;
    List<Renderer> m_vRenderers = new List<Renderer>();
    /// <summary>
    /// Point tested by IsInvisible against invisible zones; CalcGhostPosition refreshes it each
    /// frame until the pup is rescued.
    /// </summary>
    Vector3 m_vGhostPosition;
    Transform m_RootBoneTransform;
    GameObject m_BubbleGO;
    ParticleSystem m_BubbleParticles;
    private const string PUP_ROOT_BONE = "Bone001";
    /// <summary>
    /// Horizontal distance from the end plant port's launch position inside which an awake pup
    /// heads to the port; OnDrawGizmos also draws this radius.
    /// </summary>
    private const float PUP_END_PLANT_PORT_DISTANCE = 35.0f;
    /// <summary>
    /// Set once the pup enters that radius and never cleared here, so from then on the
    /// player-following logic is skipped.
    /// </summary>
    bool m_bGoingToBeRescued = false;
    /// <summary>
    /// Starts well above the 0.25 s interval, so the first rescued Update picks a wander target at
    /// once.
    /// </summary>
    private float m_fRescuedCalcPathTimer = 100.0f;
    SoundSource m_SoundSource;

    // PRIVATE VARIABLES
    private List<InvisibleZone> m_vInvisibleZones = new List<InvisibleZone>();

    /// <summary>
    /// For example, with the defaults an asleep pup reports 5 and an awake one 10.
    /// </summary>
    public float ViewRadius { get { return m_bAsleep ? m_AsleepRadius : m_ViewRadius; } }
    public Vector3 Position { get { return transform.position; } }
    public Vector3 GhostPosition { get { return m_vGhostPosition; } }

	void Start () 
    {
        m_Animation = GetComponent<Animation>();
        DebugTools.Assert(m_Animation != null, "Pup needs Animations");
        if (m_Animation != null)
            m_Animation["idle_shinypups"].normalizedTime = UnityEngine.Random.Range(0.0f, 1.0f);

        // Looks up a child transform named by PUP_ROOT_BONE; the bubble, shiny particles and ghost
        // position all follow this bone.
        m_RootBoneTransform = transform.FindChild(PUP_ROOT_BONE);
        DebugTools.Assert(m_RootBoneTransform != null, "Pup bone not found: Bone001");

        m_FollowTargetScript = GetComponent<FollowTarget>();
        DebugTools.Assert(m_FollowTargetScript != null, "Pup needs FollowTarget");
        if (m_FollowTargetScript != null)
        {
            m_DefaultMaxDistance = m_FollowTargetScript.m_MaxDistanceFromTarget;
            m_DefaultMinDistance = m_FollowTargetScript.m_MinDistanceFromTarget;
            m_DefaultSpeed = m_FollowTargetScript.GetSpeed();
        }
        m_Player = World.Instance.GetPlayer();
        DebugTools.Assert(m_Player != null, "Pup needs Player");
        if (m_Player != null)
        {
            m_PlayerScript = m_Player.GetComponent<PlayerControl>();
            DebugTools.Assert(m_PlayerScript != null, "Player needs PlayerControl script!");
        }

        // Parented to the pup and left active, showing the sleeping state until WakeUp turns it
        // off.
        m_ZzzParticles = (GameObject)Instantiate(Resources.Load("ZzzParticles"), this.transform.position, Quaternion.identity);
        m_ZzzParticles.transform.parent = transform;

        m_WakeUpParticles = (GameObject)Instantiate(Resources.Load("WakeUpPupsParticles"), this.transform.position, Quaternion.identity);
        m_WakeUpParticles.transform.parent = transform;
        // Parented but inactive until WakeUp enables it.
        m_WakeUpParticles.SetActiveRecursively(false);

        // Left unparented, so Hit can deactivate the pup while these particles, moved to its
        // position, stay visible.
        m_DieParticles = (GameObject)Instantiate(Resources.Load("PupsDiedParticles"), this.transform.position, Quaternion.identity);
        m_DieParticles.SetActiveRecursively(false);

        GameObject goParticle = (GameObject)Instantiate(Resources.Load("BubblePupParticle"), transform.position, Quaternion.identity);
        if (goParticle != null)
        {
            m_BubbleParticles = goParticle.GetComponent<ParticleSystem>();
            // Stopped and cleared right away; WakeUp plays it as the bubble is hidden.
            m_BubbleParticles.Stop();
            m_BubbleParticles.Clear();
        }

        m_FollowShinyParticles = (GameObject)Instantiate(Resources.Load("PupsLightOnParticles"));
        if (m_FollowShinyParticles != null)
        {
            m_FollowShinyParticles.transform.position = this.transform.position;
            // Parented to the root bone, so it moves with the animated bone rather than the
            // object's origin.
            m_FollowShinyParticles.transform.parent = m_RootBoneTransform;
            m_FollowShinyParticles.SetActiveRecursively(false);
        }

        // Caches the renderers found under the pup at this point for ChangeMaterial.
        Renderer[] RenderComp = transform.GetComponentsInChildren<Renderer>();
        foreach (Renderer comp in RenderComp)
        {
            m_vRenderers.Add(comp);
        }

        m_vGhostPosition = transform.position;

        if (m_BubbleObject != null)
            m_BubbleGO = (GameObject)Instantiate(m_BubbleObject);

        m_SoundSource = GetComponent(typeof(SoundSource)) as SoundSource;

        // invisible zones
        m_vInvisibleZones.Clear();
        // Zones are collected once here, so an object tagged InvisibleZone that appears later is
        // not checked by IsInvisible.
        GameObject[] vInvZoneGO = GameObject.FindGameObjectsWithTag("InvisibleZone");
        foreach (GameObject go in vInvZoneGO)
        {
            if (go != null)
            {
                InvisibleZone InvisZone = go.GetComponent<InvisibleZone>();
                if (InvisZone != null)
                    m_vInvisibleZones.Add(InvisZone);
            }
        }

        World.Instance.RegisterPup(this);
	}

	void Update ()
    {
        if (GlobalManager.Instance.IsLoading())
            return;

        // An absorbed pup, or one missing any of these references from Start, does nothing more.
        if (m_bAbsorbed || m_Player == null || m_PlayerScript == null || m_FollowTargetScript == null)
            return;

        if (m_BubbleGO != null && m_BubbleGO.active)
        {
            // Keeps the bubble offset 0.5 up and 0.4 along world Z from the root bone.
            m_BubbleGO.transform.position = m_RootBoneTransform.position + new Vector3(0.0f, 0.5f, 0.4f);
        }

        // If the speed read at Start was below 0.1, it is read again each frame until a usable
        // value appears.
        if (m_DefaultSpeed < 0.1f && m_FollowTargetScript != null)
            m_DefaultSpeed = m_FollowTargetScript.GetSpeed();

        if (m_bRescued == false)
        {
            // This branch runs only for an awake pup while the player is landed; every other case
            // goes to the else below.
            if (m_PlayerScript.IsLanded() && m_bAsleep == false) //If player is landed
            {
                if (m_FollowTargetScript.IsFollowing()) //and this is following the alice
                {
                    // Zero min and max distance make it close right in on the player; within 2.5
                    // units it stops and lands.
                    m_FollowTargetScript.SetMaxMinDistanceToTarget(0.0f, 0.0f); //I BECAME HUNGRY
                    if (m_FollowTargetScript.GetRemainDistanceToTarget() <= 2.5f)
                    {
                        m_FollowTargetScript.Stop();
                        m_LandingTarget = m_PlayerScript.GetLandingTarget();
                        Land();
                    }
                }
                else
                {
                    // A pup that was not already following may still join, but only if it can
                    // follow now.
                    if (m_bLanded == false)
                    {
                        if (CanFollowPlayer())
                        {
                            if (m_FollowShinyParticles != null && !m_FollowShinyParticles.active)
                                m_FollowShinyParticles.SetActiveRecursively(true);

                            m_FollowTargetScript.Follow(m_Player);
                        }
                        else
                        {
                            if (m_FollowShinyParticles != null && m_FollowShinyParticles.active)
                                m_FollowShinyParticles.SetActiveRecursively(false);
                        }
                    }
                    else
                    {
                        // Once landed it stays put and only switches the shiny particles on and
                        // off with the player's lights.
                        if (m_bLanded == true)
                        {
                            if (m_PlayerScript.AreLightsOn())
                            {
                                if (m_FollowShinyParticles != null && !m_FollowShinyParticles.active)
                                    m_FollowShinyParticles.SetActiveRecursively(true);
                            }
                            else
                            {
                                if (m_FollowShinyParticles != null && m_FollowShinyParticles.active)
                                    m_FollowShinyParticles.SetActiveRecursively(false);
                            }
                        }
                    }
                }
            }
            else
            {
                // Leaving the landed branch clears the flag, so the next landing plays the clip
                // again.
                m_bLanded = false;
                PlantPort ppScript = World.Instance.GetEndPlantPortScript();
                // Being within 2 units wakes the pup even with the player's lights off.
                if (m_bAsleep && Vector3.Distance(m_Player.transform.position, transform.position) < 2.0f)
                {
                    WakeUp();
                }

                if (m_bAsleep == false && ppScript != null)
                {
                    Vector3 vLaunchPos = ppScript.GetLaunchPos();
                    // Putting the launch position at the pup's height makes the check horizontal;
                    // for example, a port 40 units above but 10 units away counts as 10.
                    vLaunchPos.y = transform.position.y;
                    if (Vector3.Distance(vLaunchPos, transform.position) < PUP_END_PLANT_PORT_DISTANCE)
                    {
                        // Inside the radius it heads to the launch position, even if it was
                        // following the player.
                        m_bGoingToBeRescued = true;
                        m_FollowTargetScript.Follow(vLaunchPos);
                    }
                }

                if (m_bGoingToBeRescued == false)
                {
                    // Restores the follow distances captured at Start, undoing the zero distances
                    // set while landing.
                    m_FollowTargetScript.SetMaxMinDistanceToTarget(m_DefaultMinDistance, m_DefaultMaxDistance);
                    // Starting to follow also wakes the pup, turns on the shiny particles, makes
                    // sure the idle clip plays and plays the "Yuhu" sound.
                    if (m_FollowTargetScript.IsFollowing() == false && CanFollowPlayer())
                    {
                        if (m_bAsleep)
                        {
                            WakeUp();
                        }

                        if (m_FollowShinyParticles != null && !m_FollowShinyParticles.active)
                            m_FollowShinyParticles.SetActiveRecursively(true);

                        if (!m_Animation.IsPlaying("idle_shinypups"))
                            m_Animation.CrossFade("idle_shinypups");

                        if (m_SoundSource != null)
                            m_SoundSource.PlaySoundFromList("Yuhu");

                        m_FollowTargetScript.Follow(m_Player);
                    }
                    else
                    {
                        if (m_FollowTargetScript.IsFollowing() && m_PlayerScript.AreLightsOn() == false)
                        {
                            // Lights off stops the follow only when the target is the player
                            // itself.
                            if(m_FollowTargetScript.GetTarget() == m_Player)
                                m_FollowTargetScript.Stop();

                            if (m_FollowShinyParticles != null && m_FollowShinyParticles.active)
                                m_FollowShinyParticles.SetActiveRecursively(false);
                        }
                        else
                        {
                            if (m_FollowTargetScript.IsFollowing())
                            {
                                // Matches the player's boost; for example, a default speed of 3
                                // becomes 7.5 while the player speeds up.
                                m_FollowTargetScript.SetSpeed(m_PlayerScript.IsSpeedingUp() ? m_DefaultSpeed * 2.5f : m_DefaultSpeed);
                            }

                        }
                    }
                }

            }

            // Runs only before rescue, so after Rescued the ghost position stays at its last
            // value.
            CalcGhostPosition();
        }
        else if (m_bRescued == true && m_bBeignAbsorbed == false)
        {
            // Every 0.25 s it picks a new point within ±5 units on X and Z around the port's check
            // position and walks there at speed 4.
            if (m_fRescuedCalcPathTimer >= 0.25f)
            {
                m_FollowTargetScript.SetSpeed(4.0f);
                m_FollowTargetScript.Follow(World.Instance.GetEndPlantPortScript().GetCheckPosition() + new Vector3(UnityEngine.Random.Range(-5.0f, 5.0f), 0.0f, UnityEngine.Random.Range(-5.0f, 5.0f)));
                m_fRescuedCalcPathTimer = 0.0f;
            }
            else
            {
                m_fRescuedCalcPathTimer += Time.deltaTime;
            }
        }
        else if (m_bBeignAbsorbed == true)
        {
            Vector3 vDir = m_vAbsorbTarget - transform.position;
            vDir.Normalize();
            // Lerp clamps its factor at 1, so the step is 75 × deltaTime capped at 15; at 60 fps
            // that is about 1.25 units per frame.
            float fVel = Mathf.Lerp(0.0f, 15.0f, 5.0f * Time.deltaTime);
            transform.position += (vDir * fVel);

            // Absorption completes within 8 units of the target, not on reaching it; the pup is
            // then deactivated and Update stops running for it.
            if (Vector3.Distance(m_vAbsorbTarget, transform.position) <= 8.0f)
            {
                m_bAbsorbed = true;
                gameObject.SetActiveRecursively(false);
                return;
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, m_ViewRadius);
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.black;
        // Draws only once World has loaded, since the port lookup goes through World.Instance.
        if (World.isLoaded)
            Gizmos.DrawWireSphere(World.Instance.GetEndPlantPortScript().GetLaunchPos(), PUP_END_PLANT_PORT_DISTANCE);
    }

    void WakeUp()
    {
        // Does nothing for a pup that is already awake.
        if (m_bAsleep == false)
            return;

        m_bAsleep = false;
        if (m_ZzzParticles != null)
            m_ZzzParticles.SetActiveRecursively(false);
        if (m_WakeUpParticles != null)
            m_WakeUpParticles.SetActiveRecursively(true);

        // The player's face reacts to the waking pup: a tired player shows "fascinated_tired",
        // otherwise "happy".
        if (m_PlayerScript.IsTired())
            m_PlayerScript.ForceFace("fascinated_tired");
        else
            m_PlayerScript.ForceFace("happy");

        if (m_BubbleGO != null)
        {
            m_BubbleGO.SetActiveRecursively(false);
            // The bubble disappears and its burst particles play in its place.
            if (m_BubbleParticles != null)
                m_BubbleParticles.Play();

        }

        if (m_SoundSource != null)
            m_SoundSource.PlaySoundFromList("BreakBubble");
    }

    public void Hit()
    {
        AudioClip objAudio = m_SoundSource != null ? m_SoundSource.GetSoundFromList("Die") : null;
        // A pooled speaker object plays the death sound; the clip and distances are set only when
        // both the clip and the speaker are found.
        PoolableSound objSound = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"),
                                                               this.transform.position,
                                                               Quaternion.identity, true);

        if (objAudio != null && objSound != null)
        {
            objSound.SetAudio(objAudio);
            if (m_SoundSource != null)
            {
                objSound.SetMaxDistance(m_SoundSource.MaxDistance);
                objSound.SetMinDistance(m_SoundSource.MinDistance);
            }
        }

        m_PlayerScript.ForceFace("sad");
        m_PlayerScript.ShowThought();

        // The death particles are not children of the pup, so they remain active after the
        // deactivation below.
        m_DieParticles.transform.position = this.transform.position;
        m_DieParticles.SetActiveRecursively(true);
        // Unregisters with false here, while Rescued passes true.
        World.Instance.UnregisterPup(this, false);
        gameObject.SetActiveRecursively(false);
    }

    /// <summary>
    /// Rescue does not move the pup by itself; from the next Update it wanders around the port and
    /// can be absorbed.
    /// </summary>
    public void Rescued()
    {
        ChangeMaterial(m_RescuedMaterial);
        m_FollowTargetScript.Stop();
        World.Instance.UnregisterPup(this, true);
        m_bRescued = true;
    }

    public void Absorb(Vector3 _vPos)
    {
        // Takes effect in Update only after Rescued has been called.
        m_bBeignAbsorbed = true;
        m_vAbsorbTarget = _vPos;
    }

    bool CanFollowPlayer()
    {
        // Needs both the player's lights on and the player within ViewRadius, which shrinks to
        // m_AsleepRadius while asleep.
        return (m_PlayerScript.AreLightsOn() && Vector3.Distance(m_Player.transform.position, transform.position) <= ViewRadius);
    }

    public bool IsAbsorbed()
    {
        return m_bAbsorbed;
    }

    public bool IsBeingAbsorbed()
    {
        return m_bBeignAbsorbed;
    }

    public bool IsGoingToBeRescued()
    {
        return m_bGoingToBeRescued;
    }

    public bool IsRescued()
    {
        return m_bRescued;
    }

    public bool IsLanded()
    {
        return m_bLanded;
    }

    public bool IsAsleep()
    {
        return m_bAsleep;
    }

    /// <summary>
    /// The pup counts as invisible if its ghost position falls inside the bounds of any stored
    /// zone; the loop stops at the first match and skips null entries.
    /// </summary>
    public bool IsInvisible()
    {
        bool bInvisible = false;

        for (int i = 0; i < m_vInvisibleZones.Count; i++)
        {
            InvisibleZone IZ = m_vInvisibleZones[i];
            if (IZ != null)
            {
                if (IZ.GetBounds().Contains(this.GhostPosition))
                {
                    bInvisible = true;
                    break;
                }
            }
        }

        return bInvisible;
    }

    void Land()
    {
        // With no landing target or Animation it returns without setting m_bLanded.
        if (m_LandingTarget == null || m_Animation == null)
            return;

        // Each direction plays its landing clip, then queues the matching idle clip to loop after
        // it ends; an unknown type plays nothing but still marks the pup as landed.
        if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_TOP_RIGHT)
        {
            m_Animation.Play("land_topright");
            m_Animation.PlayQueued("idle_topright");
        }
        else if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_TOP)
        {
            m_Animation.Play("land_top");
            m_Animation.PlayQueued("idle_top");
        }
        else if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_TOP_LEFT)
        {
            m_Animation.Play("land_topleft");
            m_Animation.PlayQueued("idle_topleft");
        }
        else if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_LEFT)
        {
            m_Animation.Play("land_left");
            m_Animation.PlayQueued("idle_left");
        }
        else if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_BOTTOM_LEFT)
        {
            m_Animation.Play("land_botleft");
            m_Animation.PlayQueued("idle_botleft");
        }
        else if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_BOTTOM)
        {
            m_Animation.Play("land_bot");
            m_Animation.PlayQueued("idle_bot");
        }
        else if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_BOTTOM_RIGHT)
        {
            m_Animation.Play("land_botright");
            m_Animation.PlayQueued("idle_botright");
        }
        else if (m_LandingTarget.GetLandingType() == ELandingType.LANDING_RIGHT)
        {
            m_Animation.Play("land_right");
            m_Animation.PlayQueued("idle_right");
        }

        m_bLanded = true;
    }

    void ChangeMaterial(Material _newMat)
    {
        // A null material leaves the current materials in place.
        if (_newMat == null)
            return;

        for(int i=0;i<m_vRenderers.Count;i++)
            m_vRenderers[i].material = _newMat;
    }

    void CalcGhostPosition()
    {
        // While landed it tracks the root bone rather than the object's origin; otherwise it
        // tracks the origin.
        if (m_bLanded && m_RootBoneTransform != null)
            m_vGhostPosition = m_RootBoneTransform.position;
        else
            m_vGhostPosition = transform.position;
    }
}
