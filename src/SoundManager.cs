/*
 * Plays global sounds through one registered instance: the first instance claims the static
 * reference in Awake, and any later one removes its own component. Init, run from Start, creates a
 * listener object that LateUpdate keeps under the main camera, adds three AudioSources to this
 * GameObject and maps each SoundList on it by its sound event. Clips are played by object, by
 * resource path or by event, on the first idle source of the three. The source loops index the
 * list directly, so Init must run before any play or stop call.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Sound/Sound Manager")]
public class SoundManager : MonoBehaviour 
{
    private const int DEFAULT_AUDIOSOURCES = 3;
    public enum ESoundEvent {  SE_NONE = 0 } // This should be extended with custom sounds
            
    public string m_SoundsPath = string.Empty;    // Sound path from Assets folder
    
    private Dictionary<ESoundEvent, SoundList> m_vSoundListDictionary = new Dictionary<ESoundEvent, SoundList>();
    private List<AudioSource> m_vAudioSource = new List<AudioSource>();
    private AudioClip m_CurrentAudioClip;
    private GameObject m_AudioListenerGO;

    public string SoundsPath
    {
        get { return m_SoundsPath; }
    }


    public static bool isLoaded
    {
        get
        {
            return instance != null;
        }
    }


    /// <summary>
    /// Property to get access to the singleton instance.
    /// </summary>
    public static SoundManager Instance
    {
        get
        {
            if (instance == null)
            {
                Debug.LogError("SoundManager Not Created");   
                return null;
            }

            return instance;
        }
    }

    private static SoundManager instance;

	void Awake()
    {
        if (instance != null)
        {
            Debug.LogError("Cannot have two instances of SoundManager. Destroying new instance");
            // Destroy(this) removes only this component; the GameObject and its other components
            // remain.
            Destroy(this);
        }
        else
        {
            instance = this;
        }
    }

    /// <summary>
    /// Clears the static reference first, so isLoaded turns false, then destroys the listener
    /// object and this component. A call when no instance exists does nothing.
    /// </summary>
    public void Release()
    {
        if (instance != null)
        {
            instance = null;
            Destroy(m_AudioListenerGO);
            Destroy(this);
        }
    }

	// Use this for initialization
	void Start()
    {
        Init();		
	}
    
    public void Init()
    {
        // Instantiate Listener
        m_AudioListenerGO = new GameObject("AudioListener");
        if (m_AudioListenerGO != null)
        {
            m_AudioListenerGO.transform.position = Camera.main.transform.position;
            m_AudioListenerGO.AddComponent<AudioListener>();
        }        

        // default SoundEmitter components
        if (m_vAudioSource.Count == 0)
        {
            // The pool is filled only when empty, so calling Init again adds no further sources.
            for (int i = 0; i < DEFAULT_AUDIOSOURCES; ++i)
            {
                AudioSource source = gameObject.AddComponent<AudioSource>();
                source.loop = false;
                m_vAudioSource.Add(source);
            }
        }
        
        
        SoundList[] soundlist = GetComponents<SoundList>();
        m_vSoundListDictionary.Clear();
        // Each list is initialised here as well as in its own Start, so the lists are ready
        // whichever Start runs first. Two lists with the same event make Dictionary.Add throw.
        for (int iSoundList = 0; iSoundList < soundlist.Length; ++iSoundList)
        {
            soundlist[iSoundList].Init();
            m_vSoundListDictionary.Add(soundlist[iSoundList].m_SoundEvent, soundlist[iSoundList]);
        }
    }


    void LateUpdate()
    {
        if (m_AudioListenerGO != null)
        {
            // The listener follows the camera on x and z with y fixed at 0, so a camera at (3, 10,
            // -5) puts it at (3, 0, -5).
            Vector3 position = new Vector3(Camera.main.transform.position.x, 0.0f, Camera.main.transform.position.z);
            m_AudioListenerGO.transform.position = position;
        }
    }

    public bool PlaySound(string _strAudioClipName, ulong _uDelay, float _fPitch)
    {
        // Resources.Load takes a path relative to a Resources folder. A path that loads nothing
        // reaches the null branch below, which logs an error and returns false.
        return PlaySound((AudioClip)Resources.Load(_strAudioClipName, typeof(AudioClip)), _uDelay, _fPitch, 1.0f, false);
    }

    public bool PlaySound(AudioClip _audioClip, ulong _uDelay, float _fPitch)
    {
        return PlaySound(_audioClip, _uDelay, _fPitch, 1.0f, false);
    }


    public bool PlaySound(AudioClip _audioClip, ulong _uDelay, float _fPitch, float _fVolume, bool loop)
    {
        if (_audioClip != null)
        {                        
            if (_audioClip.isReadyToPlay == false)
            {
                return false;
            }
            
            // This is recorded before a free source is found, so GetCurrentSound reports this clip
            // even when all three sources are busy and nothing starts. The method still returns
            // true in that case.
            m_CurrentAudioClip = _audioClip;

            for (int i = 0; i < DEFAULT_AUDIOSOURCES; ++i)
            {
                if (m_vAudioSource[i] != null && m_vAudioSource[i].isPlaying == false)
                {
                    m_vAudioSource[i].clip = m_CurrentAudioClip;
                    m_vAudioSource[i].pitch = _fPitch;
                    m_vAudioSource[i].volume = _fVolume;

                    if ((m_vAudioSource[i].loop && loop == false) || (m_vAudioSource[i].loop == false && loop))
                    {                        
                        m_vAudioSource[i].loop = loop;
                    }

                    m_vAudioSource[i].Play(_uDelay);                    
                    break;
                }
            }

            return true;
        }

        DebugTools.LogError("SoundFile not found on " + name);
        
        return false;
    }

    private bool IsPlaying(AudioClip clip)
    {
        bool bIsPlaying = false;
        if (clip != null)
        {            
            for (int i = 0; i < DEFAULT_AUDIOSOURCES; ++i)
            {
                if(m_vAudioSource[i] != null && m_vAudioSource[i].isPlaying && m_vAudioSource[i].clip == clip)
                {
                    bIsPlaying = true;
                    break;
                }
            }

        }

        return bIsPlaying;
    }

    /// <summary>
    /// Calling this advances the event's list just as playing would, since it uses GetSound. An
    /// unknown event gives null, with pitch and volume 0 and loop false.
    /// </summary>
    public AudioClip FindAudioClipFromEvent(ESoundEvent _soundEvent, out float pitch, out float volume, out bool loop)
    {
        if (m_vSoundListDictionary.ContainsKey(_soundEvent))
        {
            SoundList soundlist = m_vSoundListDictionary[_soundEvent];
            if (soundlist != null)
            {
                pitch = soundlist.GetPitch();
                volume = soundlist.GetVolume();
                loop = soundlist.GetLoop();

                return soundlist.GetSound();
            }
        }
        pitch = 0;
        volume = 0;
        loop = false;

        return null;
    }


    public bool PlaySound(ESoundEvent _soundEvent)
    {
        if (m_vSoundListDictionary.ContainsKey(_soundEvent))
        {
            SoundList soundlist = m_vSoundListDictionary[_soundEvent];
            if (soundlist != null)
            {
                // The list's current clip is checked before GetSound advances it, so an event does
                // not start again while its last clip still plays. In sequential mode, with clips
                // A, B, C and A playing, the call returns false; once A ends, B is played.
                if (IsPlaying(soundlist.GetCurrentSound()))
                {
                    return false;
                }

                return PlaySound(soundlist.GetSound(), 0, soundlist.GetPitch(), soundlist.GetVolume(), soundlist.GetLoop());
            }

            return false;
        }

        DebugTools.LogWarning("The object " + gameObject.name + " doesn't contain the SoundList for the following sound event: " + _soundEvent);
        return false;
    }
    

    public bool StopSound(AudioClip _audioClip)
    {        
        if (_audioClip != null)
        {
            // Only the first source playing this clip is stopped. True is returned for any
            // non-null clip, whether or not a source was found.
            for (int i = 0; i < DEFAULT_AUDIOSOURCES; ++i)
            {
                if (m_vAudioSource[i] != null && m_vAudioSource[i].isPlaying && m_vAudioSource[i].clip == _audioClip)
                {                    
                    m_vAudioSource[i].Stop();
                    break;
                }
            }

            return true;
        }

        DebugTools.LogError("SoundFile not found on " + name);
        return false; 
    }

    public bool StopSound(ESoundEvent _soundEvent)
    {
        if (m_vSoundListDictionary.ContainsKey(_soundEvent))
        {
            SoundList soundlist = m_vSoundListDictionary[_soundEvent];
            if (soundlist != null)
            {
                // Stops the clip the event's list handed out last, which is the one
                // PlaySound(ESoundEvent) would have started.
                return StopSound(soundlist.GetCurrentSound());
            }

            return false;
        }

        DebugTools.LogWarning("This object doesn't contain the SoundList for the following sound event: " + _soundEvent);
        return false;
    }

    public AudioClip GetCurrentSound()
    {
        return m_CurrentAudioClip;
    }

            
}
