/*
 * Plays sounds through this object's SoundSource: once at start and on each of four event
 * messages. Each event has a name plus two flags. FromList routes the name through the
 * SoundSource's list lookup. CreateSpeaker, read only together with FromList, plays the looked-up
 * clip on a pooled Speaker object spawned at this position instead of on this object. Without a
 * SoundSource, or with an empty name, an event plays nothing.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Logical Components/Play Sound On Events")]
[RequireComponent(typeof(ComponentCore))]
//----------------------------------------------------------------------------
// ComponentPlaySoundOnEvents
//----------------------------------------------------------------------------
public class ComponentPlaySoundOnEvents : MonoBehaviour
{
	/// <summary>
	/// Played in Update rather than Start, on the first frame where both a SoundSource and a name
	/// are present.
	/// </summary>
	public string m_OnStart = string.Empty;

	public bool m_OnStartFromList = false;

	/// <summary>
	/// Read only when m_OnStartFromList is also true.
	/// </summary>
	public bool m_OnStartCreateSpeaker = false;

	public string m_OnHitWithPlayer = string.Empty;

	public bool m_OnHitWithPlayerFromList = false;

	public bool m_OnHitWithPlayerCreateSpeaker = false;

	public string m_OnDie = string.Empty;

	public bool m_OnDieFromList = false;

	public bool m_OnDieCreateSpeaker = false;

	public string m_OnLevelCollision = string.Empty;

	public bool m_OnLevelCollisionFromList = false;

	public bool m_OnLevelCollisionCreateSpeaker = false;

	public string m_OnDynamicCollision = string.Empty;

	public bool m_OnDynamicCollisionFromList = false;

	public bool m_OnDynamicCollisionCreateSpeaker = false;
	
	private SoundSource m_SoundSource;

	/// <summary>
	/// Set once the start sound is sent, so it plays at most once for this component.
	/// </summary>
	private bool m_bStartDelayPlayed = false;

	//----------------------------------------------------------------------------
	void Start()
	{
		m_SoundSource = GetComponent<SoundSource>();
	}

	//----------------------------------------------------------------------------
	void Update ()
	{
		// If the name is empty or the source is missing, the flag stays false and this test simply
		// repeats each frame.
		if(!m_bStartDelayPlayed && m_SoundSource != null && !string.IsNullOrEmpty(m_OnStart))
		{
			if(m_OnStartFromList)
			{
				if(m_OnStartCreateSpeaker)
				{
					AudioClip audioClip = m_SoundSource.GetSoundFromList(m_OnStart);
					// The Speaker is requested from the pool before the clip is checked; it only
					// gets the clip and distances when both are non-null.
					PoolableSound pSound = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), transform.position, Quaternion.identity, true);
					if(audioClip != null && pSound != null)
					{
						pSound.SetAudio(audioClip);
						// Copies this source's distance range, so the speaker uses the same
						// minimum and maximum distances.
						pSound.SetMaxDistance(m_SoundSource.MaxDistance);
						pSound.SetMinDistance(m_SoundSource.MinDistance);
					}
				}
				else
				{
					// Plays on this object's own SoundSource, with the name looked up in its list.
					m_SoundSource.PlaySoundFromList(m_OnStart);
				}
			}
			else
			{
				// Plain PlaySound by name, with neither the list nor a speaker involved.
				m_SoundSource.PlaySound(m_OnStart);
			}

			m_bStartDelayPlayed = true;
		}
	}

	/// Listeners
	//----------------------------------------------------------------------------
	void OnHitPlayer()
	{
		// Same three-way choice as the start sound, but it runs on every OnHitPlayer message with
		// no once-only flag.
		if(m_SoundSource != null && !string.IsNullOrEmpty(m_OnHitWithPlayer))
		{
			if(m_OnHitWithPlayerFromList)
			{
				if(m_OnHitWithPlayerCreateSpeaker)
				{
					AudioClip audioClip = m_SoundSource.GetSoundFromList(m_OnHitWithPlayer);
					// Each call requests a new Speaker from the pool at the current position.
					PoolableSound pSound = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), transform.position, Quaternion.identity, true);
					if(audioClip != null && pSound != null)
					{
						pSound.SetAudio(audioClip);
						pSound.SetMaxDistance(m_SoundSource.MaxDistance);
						pSound.SetMinDistance(m_SoundSource.MinDistance);
					}
				}
				else
				{
					m_SoundSource.PlaySoundFromList(m_OnHitWithPlayer);
				}
			}
			else
			{
				m_SoundSource.PlaySound(m_OnHitWithPlayer);
			}
		}
	}

	//----------------------------------------------------------------------------
	void OnDie()
	{
		// Same routing for OnDie, using the die name and flags.
		if(m_SoundSource != null && !string.IsNullOrEmpty(m_OnDie))
		{
			if(m_OnDieFromList)
			{
				if(m_OnDieCreateSpeaker)
				{
					AudioClip audioClip = m_SoundSource.GetSoundFromList(m_OnDie);
					PoolableSound pSound = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), transform.position, Quaternion.identity, true);
					if(audioClip != null && pSound != null)
					{
						pSound.SetAudio(audioClip);
						pSound.SetMaxDistance(m_SoundSource.MaxDistance);
						pSound.SetMinDistance(m_SoundSource.MinDistance);
					}
				}
				else
				{
					m_SoundSource.PlaySoundFromList(m_OnDie);
				}
			}
			else
			{
				m_SoundSource.PlaySound(m_OnDie);
			}
		}
	}

	//----------------------------------------------------------------------------
	void OnLevelCollision()
	{
		// Same routing for level collisions.
		if(m_SoundSource != null && !string.IsNullOrEmpty(m_OnLevelCollision))
		{
			if(m_OnLevelCollisionFromList)
			{
				if(m_OnLevelCollisionCreateSpeaker)
				{
					AudioClip audioClip = m_SoundSource.GetSoundFromList(m_OnLevelCollision);
					PoolableSound pSound = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), transform.position, Quaternion.identity, true);
					if(audioClip != null && pSound != null)
					{
						pSound.SetAudio(audioClip);
						pSound.SetMaxDistance(m_SoundSource.MaxDistance);
						pSound.SetMinDistance(m_SoundSource.MinDistance);
					}
				}
				else
				{
					m_SoundSource.PlaySoundFromList(m_OnLevelCollision);
				}
			}
			else
			{
				m_SoundSource.PlaySound(m_OnLevelCollision);
			}
		}
	}

	//----------------------------------------------------------------------------
	void OnDynamicCollision()
	{
		// Same routing for dynamic collisions.
		if(m_SoundSource != null && !string.IsNullOrEmpty(m_OnDynamicCollision))
		{
			if(m_OnDynamicCollisionFromList)
			{
				if(m_OnDynamicCollisionCreateSpeaker)
				{
					AudioClip audioClip = m_SoundSource.GetSoundFromList(m_OnDynamicCollision);
					PoolableSound pSound = (PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), transform.position, Quaternion.identity, true);
					if(audioClip != null && pSound != null)
					{
						pSound.SetAudio(audioClip);
						pSound.SetMaxDistance(m_SoundSource.MaxDistance);
						pSound.SetMinDistance(m_SoundSource.MinDistance);
					}
				}
				else
				{
					m_SoundSource.PlaySoundFromList(m_OnDynamicCollision);
				}
			}
			else
			{
				m_SoundSource.PlaySound(m_OnDynamicCollision);
			}
		}
	}
}
