/*
 * Plays one pooled clip and returns itself to the pool when it has finished. The setters only
 * cache values, and each Update copies them onto the AudioSource, muting it when sound is off.
 * Playback starts on the first Update, or when the m_SoundDelay countdown runs out. The object
 * releases itself once the source has stopped and no delay remains. Release stops the source and
 * restores the defaults, including the delay saved in Awake.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Base/Poolable Sound")]
[RequireComponent(typeof(AudioSource))]


public class PoolableSound : PoolableObject {
	
	// Constants ///////////////////////
	// Default audio values
	private const int DEFAULT_AUDIO_PRIORITY = 128;
	private const float DEFAULT_AUDIO_MIN_DISTANCE = 5.0f;
	private const float DEFAULT_AUDIO_MAX_DISTANCE = 10.0f;
	
	// Variables editor ////////////////
	public float m_SoundDelay = 0.0f;
	// Variables ///////////////////////
	private float m_fSoundDelay = 0.0f;
	private AudioSource m_AudioSource = null;
	private bool m_bOk = false;
	private float m_fVolume = 1.0f;
	private int m_iPriority = DEFAULT_AUDIO_PRIORITY;
	private float m_fMinDistance = DEFAULT_AUDIO_MIN_DISTANCE;
	private float m_fMaxDistance = DEFAULT_AUDIO_MAX_DISTANCE;
	private bool m_bPlaying = false;
	private AudioClip m_CurrentClip = null;
	
	/////////////////////////////////////

	void Awake () {
		// Update counts m_SoundDelay down to zero, so its starting value is saved here and
		// restored by Release.
		m_fSoundDelay = m_SoundDelay;
	}

	// Use this for initialization
	void Start () {	
		m_AudioSource = GetComponent<AudioSource>();
		
		if( m_AudioSource != null ) {
			m_bOk = true;			
		} else { 
			Debug.LogError("PoolableSonud needs an AudioSource!");
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(!m_bOk) {
			Release();
		}
		
		if(m_AudioSource!=null && m_CurrentClip!=null) {
		    // The volume is 0 only while GlobalManager is loaded and reports sound disabled;
		    // otherwise the clamped cached volume is used.
		    m_AudioSource.volume = (GlobalManager.isLoaded && !GlobalManager.Instance.IsSoundEnabled()) ? 0.0f : m_fVolume;
		    m_AudioSource.priority = m_iPriority;
			// Distances are applied only when the clip changes, so SetMinDistance or
			// SetMaxDistance called after the clip is assigned waits for the next clip.
			if(m_AudioSource.clip != m_CurrentClip) { 
		    	m_AudioSource.minDistance = m_fMinDistance;
		    	m_AudioSource.maxDistance = m_fMaxDistance;
				m_AudioSource.clip = m_CurrentClip;
			}
		}
		
		// If it must be played after a delay
		if( m_SoundDelay > 0 ) {
			m_SoundDelay -= Time.deltaTime;
			// With a delay of 0.5, the sound starts on the first frame where the remaining delay
			// reaches zero or below.
			if( m_SoundDelay <= 0 && !m_bPlaying ) {
				PlaySound();
				m_bPlaying = true;
			}
		} else if( !m_bPlaying ){
			PlaySound();
			m_bPlaying = true;
		}
		
		// Force release
		if (!IsPlaying() && m_SoundDelay <= 0) {
			// The same path that releases after playback ends also releases on each frame in which
			// the source is not playing once the delay is over.
			Release();
		}
	}
	
	public void PlaySound() {
		m_AudioSource.Play();
	}
	
	public override void Release() {
		// The source, the cached settings and the delay are all reset so the next user of this pooled
		// object starts from defaults.
		if( m_AudioSource != null ) {
			m_AudioSource.Stop();
			m_AudioSource.clip = null;
			m_AudioSource.volume = 1;
			m_AudioSource.priority = DEFAULT_AUDIO_PRIORITY;
		}
		
		// Variables;
		m_CurrentClip = null;
		m_fVolume = 1.0f;
		m_iPriority = DEFAULT_AUDIO_PRIORITY;
		m_fMinDistance = DEFAULT_AUDIO_MIN_DISTANCE;
		m_fMaxDistance = DEFAULT_AUDIO_MAX_DISTANCE;
		m_bPlaying = false;
		m_SoundDelay = m_fSoundDelay;
		base.Release();
		
	}
	
	public bool IsPlaying() {
		if(m_AudioSource != null) {
			return m_AudioSource.isPlaying;
		}
		
		return false;
	}
	
	public void SetAudio(AudioClip _clip) {
		// A null clip is ignored, and the previous clip is kept.
		if(_clip!=null) {
			m_CurrentClip = _clip;
		}
	}
	
	public void SetVolume(float _fVolume) {
		m_fVolume = Mathf.Clamp(_fVolume, 0.0f, 1.0f);
	}
	
	public void SetPriority(int _iPriority) {
		// The value is kept in 0..256; for example 300 becomes 256.
		m_iPriority = Mathf.Clamp(_iPriority, 0, 256);
	}
	
	public void SetMinDistance(float _fDistance) {
		m_fMinDistance = _fDistance;
	}
	
	public void SetMaxDistance(float _fDistance) {
		m_fMaxDistance = _fDistance;
	}
}
