using UnityEngine;

[AddComponentMenu("Scripts/Base/Poolable Particle")]
public class PoolableParticle : PoolableObject {

	// Use this for initialization
	void Start () {
		m_ParticleSystem = GetComponent<ParticleSystem>();
	}
	
	// Update is called once per frame
	void Update () {
		if( m_bDeactivating )
		{
			// A system that is gone or no longer alive counts as finished, so deactivation waits
			// until the last particle has faded out.
			if( m_ParticleSystem == null || 
			  ( m_ParticleSystem != null && !m_ParticleSystem.IsAlive() ) )
			{
				m_bDeactivating = false;
				// Deactivation finishes before release, so a pending release always sees the
				// object already deactivated.
				base.Deactivate();
				
				if( m_bReleasing )
				{
					m_bReleasing = false;
					m_ParticleSystem.Clear( true );
					base.Release();
				}
			}
		}
		
		else if( m_ParticleSystem != null )
		{
			// Non-looping systems hand themselves back to the pool once their last particle dies,
			// even if nobody called Release; one already deactivating is handed back above.
			if( !m_ParticleSystem.loop && !m_ParticleSystem.IsAlive() )
			{
				m_bDeactivating = false;
				m_bReleasing = false;
				
				m_ParticleSystem.Clear( true );
				
				base.Release();	
			}
		}
	}
	
	public override void Release()
	{
		if( m_ParticleSystem == null )
		{
			base.Release();	
		}
		else 
		{
			// Release is deferred until the particles stop, so the effect fades out instead of
			// vanishing; Update finishes the job.
			m_bReleasing = true;
			Deactivate();
		}
	}
	
	public override void Activate()
	{
		base.Activate();
		m_bDeactivating = false;
		
		if( m_ParticleSystem != null )
		{
			m_ParticleSystem.Play();	
			
		}
	}
	
	public override void Deactivate()
	{
		if( m_ParticleSystem == null )
		{
			base.Deactivate();
			
		}
		else
		{
			m_bDeactivating = true;
			// Stop lets live particles finish; Update calls the base Deactivate once the system
			// reports it is done.
			m_ParticleSystem.Stop();
		}
	}
	
	private ParticleSystem m_ParticleSystem;
	private bool m_bDeactivating = false;
	private bool m_bReleasing = false;
}
