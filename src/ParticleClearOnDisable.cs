/*
 * Clears the particles of this object's ParticleSystem and its children whenever the component is
 * disabled, so none remain visible when it is enabled again.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Particle Clear On Disable")]
public class ParticleClearOnDisable : MonoBehaviour {

	private ParticleSystem m_ParticleSystem;

	// Use this for initialization
	void Start () {
	
		m_ParticleSystem = GetComponent<ParticleSystem>();
	}

	void OnDisable()
	{
		if(m_ParticleSystem != null)
		{
			m_ParticleSystem.Clear(true);
		}
	}
}
