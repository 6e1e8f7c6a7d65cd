/*
 * Plays a one-time launch of a stem. Start collects the child MegaPointCache components, adds a
 * box DynamicCollider with the hidden settings and finds a SoundSource. Launch switches the
 * collider to the launched settings, turns on point-cache animation and plays the idle clip. It
 * then swaps which objects are active, sets a particle's start lifetime and plays the Grow sound.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Gameplay Components/Stem")]
public class Stem : MonoBehaviour
{
	public DynamicColliderSettings m_LaunchedColliderSettings;
	public DynamicColliderSettings m_HiddenColliderSettings;
	public GameObject[] m_DisableOnLaunch;
	public GameObject[] m_EnableOnLaunch;

	public GameObject m_ParticleToModify;
	public float m_fStartLifetimeParticleModify;

	private DynamicCollider m_DynamicCollider;
	private bool m_bLaunching = false;
	private SoundSource m_SoundSource;

	private List<MegaPointCache> m_vMegaPointCache = new List<MegaPointCache>();

	// Use this for initialization
	void Start()
	{
		MegaPointCache[] megaPointCacheArray = GetComponentsInChildren<MegaPointCache>();
		foreach(MegaPointCache defaultCache in megaPointCacheArray)
		{
			m_vMegaPointCache.Add(defaultCache);
		}

		m_DynamicCollider = gameObject.AddComponent<DynamicCollider>();

		m_DynamicCollider.Create(EDynamicColliderType.BOX);
		
		m_DynamicCollider.ChangeBoxColliderSettings(m_HiddenColliderSettings);

		m_SoundSource = GetComponent<SoundSource>();
	}
	
	// Update is called once per frame
	void Update()
	{

	}

	void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
	}

	/// <summary>
	/// Start must have run first, because the DynamicCollider and the cache list it fills are used
	/// here.
	/// </summary>
	public void Launch()
	{
		// Debounce
		if(m_bLaunching)
		{
			return;
		}

		// This flag is never cleared, so every later call returns at once.
		m_bLaunching = true;

		m_DynamicCollider.ChangeBoxColliderSettings(m_LaunchedColliderSettings);

		for(int i = 0; i < m_vMegaPointCache.Count; ++i)
		{
			m_vMegaPointCache[i].animated = true;
		}

		animation.Play("idle");

		// Both arrays and all of their entries must be non-null, or these loops fail partway
		// through the launch.
		for(int i = 0; i < m_DisableOnLaunch.Length; ++i)
		{
			m_DisableOnLaunch[i].SetActiveRecursively(false);
		}

		for(int i = 0; i < m_EnableOnLaunch.Length; ++i)
		{
			m_EnableOnLaunch[i].SetActiveRecursively(true);
		}

		if(m_ParticleToModify != null)
		{
			ParticleSystem particleToModify = m_ParticleToModify.GetComponent<ParticleSystem>();
			if(particleToModify != null)
			{
				particleToModify.startLifetime = m_fStartLifetimeParticleModify;
			}
		}

		if(m_SoundSource != null)
		{
			m_SoundSource.PlaySoundFromList("Grow");
		}
	}
}
