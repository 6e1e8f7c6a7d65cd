using UnityEngine;

// This components allows you to automatically launch some object after a period
[AddComponentMenu("Scripts/Gameplay Components/Particle Launcher")]
public class ParticleLauncher : MonoBehaviour
{
	public Vector3 m_RelativeLaunchPosition = Vector3.zero;
	public GameObject m_ParticleToLaunch;                             // Which object do you want to lauch?
	public float m_AutomaticLaunchDelay = -1.0f;                        // Do you want to launch the object automatically? How many seconds?
	public float m_StartDelay;                                          // How long before start latching
	/// <summary>
	/// This defaults to 0, so unless it is set the pool is not pre-grown.
	/// </summary>
	public int m_ParticleLimitOnScene;                               // Why you don't eveer want TOO many 'latchable' objects on the scene? What would be the limit?

	private float m_fLaunchTimer;                                         // Timer to check against automatic launch
	private float m_fStartDelayTimer;

	void Start()
	{
		// Check if object is valid
		if(m_ParticleToLaunch != null)
		{
			// Without a PoolableParticle the launcher still runs; only the pre-growing of the pool
			// is skipped.
			if(m_ParticleToLaunch.GetComponent<PoolableParticle>() != null)
			{
				for(int i = 0; i < m_ParticleLimitOnScene; ++i)
				{
					// Grow sets active to false
					PoolManager.Instance.Grow(m_ParticleToLaunch);
				}
			}
		}

		ResetLauncher();
	}
	
	void FixedUpdate()
	{
		if(m_ParticleToLaunch == null)
		{
			return;
		}

		if(m_fStartDelayTimer >= m_StartDelay)
		{
			// It has to be automatic! No DELAY means TRIGGER
			if(m_AutomaticLaunchDelay >= 0)
			{
				// Check timers
				if(m_fLaunchTimer >= m_AutomaticLaunchDelay)
				{
					Launch();
					
					m_fLaunchTimer = 0.0f;
				}
				else
				{
					m_fLaunchTimer += Time.deltaTime;
				}
			}
		}
		else
		{
			m_fStartDelayTimer += Time.deltaTime;
		}
	}
	
	void Launch()
	{
		// The pooled particle is placed and left alone; the returned reference is not used.
		Vector3 vPos = transform.position + m_RelativeLaunchPosition;
		
		// Get object from the pool
		PoolableParticle poolObject = PoolManager.Instance.InstantiateObject(m_ParticleToLaunch, vPos, m_ParticleToLaunch.transform.rotation, true) as PoolableParticle;
	}
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "down.png", true);
	}
	
	public void ResetLauncher()
	{
		// Setting the timer to the delay makes the first launch happen as soon as the start delay
		// has passed.
		m_fLaunchTimer = m_AutomaticLaunchDelay;
		
		m_fStartDelayTimer = 0.0f;
	}
}
