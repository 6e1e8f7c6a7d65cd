/*
 * Holds one named group of audio clips with its playback settings, which SoundManager and
 * SoundSource read to choose the next clip, pitch, volume, priority and loop flag. Init builds a
 * name-to-clip dictionary and clamps volume and priority. It runs from Start and may run again
 * from SoundManager, clearing the dictionary each time. GetSound moves a shared index,
 * sequentially or at random, and GetCurrentSound returns the clip at that index without moving it.
 */
using UnityEngine;
using System.Collections.Generic;
    
[AddComponentMenu("Scripts/Sound/Sound List")]
public class SoundList : MonoBehaviour 
{
    // Sounds to Add    
    public SoundManager.ESoundEvent m_SoundEvent = SoundManager.ESoundEvent.SE_NONE;

    // Settings
    public bool m_FindSoundsAutomatically = false;
    public string m_SoundListName = string.Empty;
    public string m_FileNamePrefix = string.Empty;
    public AudioClip[] m_SoundClips;
    public float m_Volume = 1.0f;
    public int m_Priority = 128;

    public bool m_PlayRandom = false;
    public bool m_PitchRandom = false;
    public float m_Pitch = 1.0f;
    public float m_PitchMax = 1.0f;
    public float m_PitchMin = 1.0f;
    public bool m_Loop = false;

    // Data    
    private int m_iSoundIndex = 0; // This value keeps the index of the next sound to play         
    private int m_NumSounds = 0; // This value keeps the num of sounds to play 
    private Dictionary<string, AudioClip> m_SoundDictionary = new Dictionary<string, AudioClip>();

	
	// Use this for initialization
	void Start () 
    {
        Init();	
	}

    public void Init()
    {
        m_SoundDictionary.Clear();

        // When automatic finding yields a name array, the inspector array is replaced by the clips
        // Resources.Load could find. Names that load nothing are dropped, and a null result leaves
        // the array as set.
        if (m_FindSoundsAutomatically)
        {
            FindSounds();

            string[] clips = FindSounds();
            if (clips != null)
            {
                List<AudioClip> tempList = new List<AudioClip>();
                for (int i = 0; i < clips.Length; i++)
                {
                    AudioClip audioClip = (AudioClip)Resources.Load(clips[i]);
                    if (audioClip != null)
                    {
                        tempList.Add(audioClip);
                    }
                }

                m_SoundClips = tempList.ToArray();
            }            
        }

        
        // Clip names must be unique within one list, because Dictionary.Add throws on a duplicate
        // key.
        foreach(AudioClip clip in m_SoundClips)
        {
            m_SoundDictionary.Add(clip.name, clip);
        }

        m_Volume = Mathf.Clamp(m_Volume, 0, 1);
        m_Priority = Mathf.Clamp(m_Priority, 0, 256);
    }

    /// <summary>
    /// Returns null unless a file name prefix is set and the sound count is above zero.
    /// </summary>
    public string[] FindSounds()
    {
        if (m_FileNamePrefix != string.Empty && m_NumSounds > 0)
        {
            List<string> names = new List<string>();            
            string str = string.Empty;
            for (int i = 0; i < m_NumSounds; ++i)
            {
            }            

            return names.ToArray();
        }


        return null;
    }
	
	// Update is called once per frame
	void Update () 
    {
	
	}

    public AudioClip GetSound()
    {
        if (m_SoundClips.Length == 0)
        {
            return null;
        }

        if (m_PlayRandom)
        {
            m_iSoundIndex = Random.Range(0, m_SoundClips.Length);
        }
        else
        {
            // The index moves before the read. With three clips and the index at its starting 0,
            // successive calls return clips 1, 2, 0, 1.
            m_iSoundIndex++;

            if (m_iSoundIndex >= m_SoundClips.Length)
            {
                m_iSoundIndex = 0;
            }
        }
       
        
        return m_SoundClips[m_iSoundIndex];
    }

    public AudioClip GetSound(string _strName)
    {
        if (m_SoundClips.Length == 0)
        {
            return null;
        }

        // Lookups rely on the dictionary Init filled, so a name not found there logs a warning and
        // gives null.
        if (m_SoundDictionary.ContainsKey(_strName))
        {
            return m_SoundDictionary[_strName];
        }

        DebugTools.LogWarning("SOUND WARNING: You are trying to Play a sound that have not been added to a SoundList: " + _strName);
        return null;
    }

    public AudioClip GetCurrentSound()
    {
        if (m_SoundClips.Length == 0)
        {
            return null;
        }

        // Returns the clip last handed out by GetSound, or the first clip before any GetSound
        // call.
        return m_SoundClips[m_iSoundIndex];
    }

    public float GetPitch()
    {
        if (m_PitchRandom)
        {
            // Random.Range with float bounds can return either bound, so a pitch of exactly
            // m_PitchMin or m_PitchMax is possible.
            return Random.Range(m_PitchMin, m_PitchMax);
        }
        return m_Pitch; 
    }

    public float GetVolume () { return m_Volume;}
    public int GetPriority () { return m_Priority;}
    public bool GetLoop () { return m_Loop;}
    public string GetSoundListName () { return m_SoundListName;}

}
