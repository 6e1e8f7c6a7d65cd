/*
 * Plays clips from the SoundList components on its own GameObject through a pool of AudioSources.
 * Start gathers the sources already present, adds new ones up to the channel count with the
 * distance settings, collects the lists and can play named lists at once. Each play path resolves
 * a clip by random list, by clip name or by list name, then hands it to SetSoundInChannel. That
 * method puts the clip on the first idle source and records its name in a parallel array, which
 * IsPlaying(string) reads back by channel index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Sound/Sound Source")]
public class SoundSource : MonoBehaviour 
{
    public int m_Channels = 1;       // Amount of AudioSources
    public float m_MinDistance = 1.0f;
    public float m_MaxDistance = 500.0f;
    public float m_Spread = 0.0f;
    public AudioRolloffMode m_RolloffMode = AudioRolloffMode.Logarithmic;
    /// <summary>
    /// Names of sound lists to play once each, after Start has finished building the pool.
    /// </summary>
    public List<string> m_PlayOnAwakeList;
        
    private List<AudioSource> m_vAudioSource = new List<AudioSource>();
    private List<SoundList> m_SoundLists = new List<SoundList>();    
    private string[] m_vPlayingClips; // The sound name of the clips playing in each audiosource

    public int Channels 
    { 
        get 
        {
            return m_Channels; 
        } 
        set 
        {
            m_Channels = value;
        } 
    }

    public float MinDistance
    {
        get
        {
            return m_MinDistance;
        }
    }


    public float MaxDistance
    {
        get
        {
            return m_MaxDistance;
        }
    }

    // Use this for initialization
    void Start()
    {
        AudioSource[] channels = GetComponents<AudioSource>();
        
        // Get Available AudioSources
        foreach (AudioSource channel in channels)
        {
            m_vAudioSource.Add(channel);
        }

        // Instantiate more AudioSources
        int missingChannels = m_Channels - channels.Length;
        // For example, a channel count of three with one source already present adds two. Only the
        // added sources get the spread, rolloff and distance values; sources already present keep
        // their own.
        if (missingChannels > 0)
        {
            for (int i = 0; i < missingChannels;++i)
            {
                AudioSource newChannel = gameObject.AddComponent<AudioSource>();
                
                // Assign common properties                
                newChannel.spread = m_Spread;
                newChannel.rolloffMode = m_RolloffMode;
                newChannel.minDistance = m_MinDistance;
                newChannel.maxDistance = m_MaxDistance;

                // New channels start muted when the global manager reports sound disabled;
                // SetSoundInChannel mutes every channel again on each play.
                if (GlobalManager.isLoaded && !GlobalManager.Instance.IsSoundEnabled())
                {
                    newChannel.volume = 0.0f;
                }

                m_vAudioSource.Add(newChannel);                
            }
        }
        else if (missingChannels < 0)
        {
            // Surplus sources stay in the pool and are used for playback like the rest.
            DebugTools.LogWarning("(SoundSource) There are more AudioSources than Channels needed");
        }


        SoundList[] lists = GetComponents<SoundList>();
        foreach(SoundList list in lists)
        {            
            m_SoundLists.Add(list);
        }

        // Sized by the pool, which holds every pre-existing source even beyond m_Channels.
        m_vPlayingClips = new string[m_vAudioSource.Count];

		// Play Sounds on awake from the specified list
		if (m_PlayOnAwakeList != null && m_PlayOnAwakeList.Count > 0)
		{
			PlayListOnAwake();
		}
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}


    /// <summary>
    /// Drops the clip without logging when it is null, not ready to play, or every source in the
    /// pool is busy. Volume is forced to 0 while a loaded global manager reports sound disabled.
    /// </summary>
    private void SetSoundInChannel(AudioClip _audioClip, ulong _uDelay, float _fPitch, float _fVolume, int _iPriority, bool loop)
    {
        if (_audioClip == null || _audioClip.isReadyToPlay == false)
        {
            return;
        }

        for (int i = 0; i < m_vAudioSource.Count; ++i)
        {
            if (m_vAudioSource[i] != null && m_vAudioSource[i].isPlaying == false)
            {                
                m_vAudioSource[i].clip = _audioClip;
                m_vAudioSource[i].pitch = _fPitch;
                m_vAudioSource[i].volume = (GlobalManager.isLoaded && !GlobalManager.Instance.IsSoundEnabled()) ? 0.0f : _fVolume;

                if ((m_vAudioSource[i].loop && loop == false) || (m_vAudioSource[i].loop == false && loop))
                {
                    m_vAudioSource[i].loop = loop;
                }
                
                // The name stays in this slot after playback ends and is overwritten only when
                // this source is reused.
                m_vPlayingClips[i] = _audioClip.name;

                m_vAudioSource[i].Play(_uDelay);                
                break;
            }            
        }
    }

    public void PlaySound()
    {
        PlaySound(0);
    }


    public void PlaySound(ulong _uDelay)
    {
        if (m_SoundLists.Count > 0)
        {
            // Picks one list with equal odds, then that list picks its own next clip, sequentially
            // or at random.
            int iRnd = UnityEngine.Random.Range(0, m_SoundLists.Count);
            SetSoundInChannel(m_SoundLists[iRnd].GetSound(), _uDelay, m_SoundLists[iRnd].GetPitch(), m_SoundLists[iRnd].GetVolume(), m_SoundLists[iRnd].GetPriority(), m_SoundLists[iRnd].GetLoop());
        }
    }

    public void PlaySound(string _clipName)
    {
        PlaySound(_clipName, 0);
    }

    public void PlaySound(string _clipName, ulong _uDelay)
    {           
        // Lists are searched in order, and the first one holding the name plays it. Each list
        // searched before that logs a warning here, besides SoundList's own warning for the miss,
        // so a clip found in the third list still logs two warnings from this loop.
        for (int i = 0; i < m_SoundLists.Count; ++i)
        {            
            AudioClip clip = m_SoundLists[i].GetSound(_clipName);
            if (clip != null)
            {
                SetSoundInChannel(clip, _uDelay, m_SoundLists[i].GetPitch(), m_SoundLists[i].GetVolume(), m_SoundLists[i].GetPriority(), m_SoundLists[i].GetLoop());
                break;
            }            
            DebugTools.LogWarning("Sound not found: " + _clipName);
        }
    }

    /// <summary>
    /// Same search as above, but the caller's loop flag replaces the list's; pitch and volume still
    /// come from the list.
    /// </summary>
    public void PlaySound(string _clipName, ulong _uDelay, bool _bLoop)
    {
        for (int i = 0; i < m_SoundLists.Count; ++i)
        {
            AudioClip clip = m_SoundLists[i].GetSound(_clipName);
            if (clip != null)
            {
                SetSoundInChannel(clip, _uDelay, m_SoundLists[i].GetPitch(), m_SoundLists[i].GetVolume(), m_SoundLists[i].GetPriority(), _bLoop);
                break;
            }            
            DebugTools.LogWarning("Sound not found: " + _clipName);
        }
    }

    /// <summary>
    /// Only the clip is taken from the lists; pitch, volume, priority and loop all come from the
    /// caller.
    /// </summary>
    public void PlaySoundWithSettings(string _clipName, ulong _uDelay, float _fPitch, float _fVolume, int _iPriority, bool _bLoop)
    {
        for (int i = 0; i < m_SoundLists.Count; ++i)
        {
            AudioClip clip = m_SoundLists[i].GetSound(_clipName);
            if (clip != null)
            {
                SetSoundInChannel(clip, _uDelay, _fPitch, _fVolume, _iPriority, _bLoop);
                break;
            }
            DebugTools.LogWarning("Sound not found: " + _clipName);
        }
    }
    

    public void PlaySoundFromList(string _listName)
    {
        PlaySoundFromList(_listName, 0);
    }

    public void PlaySoundFromList(string _listName, ulong _uDelay)
    {        
        for (int iList = 0; iList < m_SoundLists.Count; ++iList)
        {
            string strListName = m_SoundLists[iList].GetSoundListName();
            // CompareTo is culture-sensitive, and a result of 0 means the names are equal. If the
            // matching list yields no clip, the search goes on to any later list with the same
            // name.
            if (strListName.CompareTo(_listName) == 0)
            {
                AudioClip audioClip = m_SoundLists[iList].GetSound();
                if (audioClip != null)
                {                    
                    SetSoundInChannel(audioClip, _uDelay, m_SoundLists[iList].GetPitch(), m_SoundLists[iList].GetVolume(), m_SoundLists[iList].GetPriority(), m_SoundLists[iList].GetLoop());
                    break;
                }
            }            
        }
    }

    /// <summary>
    /// Return the next clip if our of the list. Return null if the list is not found.
    /// </summary>
    public UnityEngine.AudioClip GetSoundFromList (string _listName)
    {
        // Unlike PlaySoundFromList, this returns the first matching list's result even when it is
        // null. It advances that list's index without playing anything.
        for (int iList = 0; iList < m_SoundLists.Count; ++iList)
        {
            string strListName = m_SoundLists[iList].GetSoundListName();
            if (strListName.CompareTo(_listName) == 0)
            {
                AudioClip audioClip = m_SoundLists[iList].GetSound();
                return audioClip;
            }
        }


        return null;
    }


    public void PlayListOnAwake()
    {
        foreach (string strListName in m_PlayOnAwakeList)
        {
            // Null or empty names are skipped; each remaining name plays one clip from the first
            // list with that name.
            if (string.IsNullOrEmpty(strListName) == false)
            {
                PlaySoundFromList(strListName);
            }
        }
    }

    public bool IsPlaying()
    {
        if (m_vAudioSource != null)
        {
            for (int i = 0; i < m_vAudioSource.Count; ++i)
            {
                if (m_vAudioSource[i] != null && m_vAudioSource[i].isPlaying)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only the first channel whose last assigned name matches is checked. Before Start the array
    /// is null and the result is false.
    /// </summary>
    public bool IsPlaying(string _clipName)
    {
        if (m_vPlayingClips != null)
        {
            int iChannel = -1;
            for (int i = 0; i < m_vPlayingClips.Length; ++i)
            {
                if (m_vPlayingClips[i] != null && m_vPlayingClips[i].CompareTo(_clipName) == 0)
                {
                    iChannel = i;
                    break;
                }
            }

            if (iChannel == -1)
            {
                return false;
            }

            if (m_vAudioSource[iChannel] != null)
            {
                return m_vAudioSource[iChannel].isPlaying;
            }
        }
        return false;
    
    }

    public void StopSounds()
    {
        if (m_vAudioSource != null)
        {
            for (int i = 0; i < m_vAudioSource.Count; ++i)
            {
                m_vAudioSource[i].Stop();
            }
        }

    }


    public void StopSoundsFromList(string _listName)
    {
        if (m_vAudioSource != null)
        {
            // Finds the first list with this name; an unknown name, or a list with no clips,
            // returns without stopping anything.
            SoundList list = null;
            for (int iList = 0; iList < m_SoundLists.Count; ++iList)
            {
                string strListName = m_SoundLists[iList].GetSoundListName();
                if (strListName.CompareTo(_listName) == 0)
                {
                    list = m_SoundLists[iList];
                    break;
                }
            }
            if (list == null || list.GetCurrentSound() == null)
            {
                return;
            }

            for (int i = 0; i < m_vAudioSource.Count; ++i)
            {
                // Sources are matched by the name of their assigned clip against the list's last
                // handed-out clip, whether or not they are playing. Only the first match is
                // stopped and has looping cleared, so the same clip on two channels leaves one
                // still sounding.
                if (m_vAudioSource[i].clip != null && m_vAudioSource[i].clip.name.CompareTo(list.GetCurrentSound().name) == 0)
                {
                    m_vAudioSource[i].loop = false;
                    m_vAudioSource[i].Stop();
                    break;
                }
            }
        }
    }

    public float GetVolumeFromList(string _listName)
    {
        for (int iList = 0; iList < m_SoundLists.Count; ++iList)
        {
            string strListName = m_SoundLists[iList].GetSoundListName();
            if (strListName.CompareTo(_listName) == 0)
            {
                return m_SoundLists[iList].GetVolume();
            }
        }
        // 1.0 is returned when no list has this name.
        return 1.0f;
    }
}
