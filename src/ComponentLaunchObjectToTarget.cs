/*
 * Fires pooled projectiles at the player while the player's ghost position lies inside this
 * enemy's zone bounds. Start caches those bounds, prefills the pool and makes this object the
 * launch point when none is set. LateUpdate runs a countdown only while the player is in the zone.
 * When the countdown goes negative, one object is spawned at the launch point and turned toward
 * the player, the shoot animation plays and the countdown is reloaded.
 */
using UnityEngine;

[RequireComponent(typeof(EnemySettings))]
[RequireComponent(typeof(ComponentCore))]
[AddComponentMenu("Scripts/Logical Components/Launch Object To Target")]
//-----------------------------------------------------------------------------
// ComponentLaunchObjectToTarget
//-----------------------------------------------------------------------------
public class ComponentLaunchObjectToTarget : MonoBehaviour
{
	public GameObject m_LaunchPosition;

    public GameObject m_ObjectToLaunch;

    public int m_ObjectsAtSameTime = 5;

 	public float m_LaunchDelay = 3f;

    public string m_ShootAnimationName;

	// components
	private ComponentCore m_ComponentCore;

	private EnemySettings m_EnemySettings;

	private Animation m_Animation;

	// computation
	private Bounds m_ZoneBounds;

    /// <summary>
    /// Starts at 0, so the first shot comes on the second frame in the zone. Example: with a delay
    /// of 3 and deltaTime of 0.5, eight frames pass from one shot to the next (3 down to -0.5, then
    /// the launch frame), so shots are 4 s apart.
    /// </summary>
    private float m_fLaunchDelayTimer;

    //-----------------------------------------------------------------------------
    void Start()
    {
        m_ComponentCore = GetComponent<ComponentCore>();

        m_Animation = GetComponentInChildren<Animation>();

        m_EnemySettings = GetComponent<EnemySettings>();

        DebugTools.Assert(m_EnemySettings != null, "Component Launch Object To Target needs EnemySettings!");

		// Without a zone or an EnemyZone component, m_ZoneBounds keeps its default value: zero
		// size at the origin.
		if(m_EnemySettings.m_Zone != null)
		{
			EnemyZone enemyZone = m_EnemySettings.m_Zone.GetComponent<EnemyZone>();
			if(enemyZone != null)
			{
				m_ZoneBounds = enemyZone.GetBounds();
			}
		}

        if(m_ObjectToLaunch != null && m_ObjectToLaunch.GetComponent<PoolableObject>() != null)
        {
            PoolManager.Instance.Fill(m_ObjectToLaunch, m_ObjectsAtSameTime);
        }
        else
        {
            DebugTools.LogError(m_ObjectToLaunch + "is null or isn't poolable");
        }

        if(m_LaunchPosition == null)
        {
            m_LaunchPosition = gameObject;
        }
    }

	//-----------------------------------------------------------------------------
	void LateUpdate()
	{
		if (!World.isLoaded) return;

		if(m_ComponentCore.Dying)
			return;

        if (m_ZoneBounds.Contains(m_EnemySettings.GetPlayerGhostPosition()))
		{
			if(m_fLaunchDelayTimer >= 0)
			{
				m_fLaunchDelayTimer -= Time.deltaTime;
			}
			else
			{
                PoolableObject launchedObject = (PoolableObject)PoolManager.Instance.InstantiateObject(m_ObjectToLaunch, m_LaunchPosition.transform.position, Quaternion.identity, true);

                if (launchedObject != null)
                {
                    // rotate toward player
                    launchedObject.GetGameObject().transform.LookAt(m_EnemySettings.GetPlayerGhostPosition());
                }

				// anim
                if (!string.IsNullOrEmpty(m_ShootAnimationName) && m_Animation != null)
				{
                    m_Animation.Play(m_ShootAnimationName);
                    // If the default clip isn't the one now playing, it is queued to follow the
                    // shoot animation.
                    if (m_Animation.clip != null && !m_Animation.IsPlaying(m_Animation.clip.name))
                    {
                        m_Animation.PlayQueued(m_Animation.clip.name);
                    }
				}

                m_fLaunchDelayTimer = m_LaunchDelay;
            }
		}
	}
}
