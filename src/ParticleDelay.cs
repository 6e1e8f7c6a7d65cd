/*
 * Keeps a child ParticleSystem stopped for the start delay, then restarts it each time it
 * finishes, after waiting the loop delay.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Particle Delay")]
public class ParticleDelay : MonoBehaviour {
	
	private ParticleSystem m_ParticleSystem;
	
	public float m_StartDelay;
	public float m_LoopDelay;

	private float m_fDelayTimer;
	
	// Use this for initialization
	void Start () {
		
		m_ParticleSystem = GetComponentInChildren<ParticleSystem>();

		if(m_ParticleSystem != null)
		{
			m_ParticleSystem.Stop(true);
		}

		m_fDelayTimer = m_StartDelay;
	}
	
	// Update is called once per frame
	void Update () {
		
		// The timer only counts while the system is stopped, so the loop delay is measured from
		// the end of each play, not from its start.
		if(m_ParticleSystem != null && m_ParticleSystem.isPlaying == false)
		{
			// Start delay
			if(m_fDelayTimer > 0)
			{
				m_fDelayTimer -= Time.deltaTime;
			}
			else
			{
				// Restart
				m_fDelayTimer = m_LoopDelay;

				m_ParticleSystem.Play(true);
			}
		}
	}
}
