/*
 * Holds per-level inspector settings: day time, cinematic sequence objects, a music track list,
 * and gameplay goals such as starting sulfur stones, pups to rescue and a time objective in
 * seconds. The time getters split that objective into whole minutes and seconds, and GetLevelTime
 * joins them into a zero-padded "mm:ss" string.
 */
using UnityEngine;
using System;


[AddComponentMenu("Scripts/Settings/Level Settings")]
public class LevelSettings : MonoBehaviour
{
    public EDayTime m_DayTime;
    public GameObject[] m_CinematicSequences;

    public AudioClip[] m_TrackList;
     
	
    // GAMEPLAY
    public int m_InitialSulfurStones = 3;
    public int m_PupsObjective = 1;
    public float m_LevelTimeObjective = -1.0f;



    // Use this for initialization
    void Start()
    {
        
	}
	
	// Update is called once per frame
	void Update()
    {
	
	}

    public EDayTime GetDayTime()
    {
        return m_DayTime;
    }

    public int GetInitalSulfurStones()
    { 
        return m_InitialSulfurStones;        
    }

    public int GetPupsObjective()
    {
        return m_PupsObjective; 
    }

    public GameObject[] GetCinematicSequences()
    {
        return m_CinematicSequences;
    }


    public float GetLevelTimeObjective()
    {
        return m_LevelTimeObjective;
    }

    public int GetLevelTimeObjectiveSeconds()
    {
        // Floors, as the minutes do, so 59.6 seconds gives 59; 125 gives 5.
        return Convert.ToInt32(Mathf.Floor(m_LevelTimeObjective % 60));
    }

    public int GetLevelTimeObjectiveMinutes()
    {
        return Convert.ToInt32(Mathf.Floor(m_LevelTimeObjective/60));
    }

    public string GetLevelTime()
    {
        // Each part is padded to two digits, so an objective of 125 seconds gives 2 minutes and 5
        // seconds, shown as "02:05".
        return string.Format("{0}:{1}",GetLevelTimeObjectiveMinutes().ToString("00"),GetLevelTimeObjectiveSeconds().ToString("00"));
    }


    public AudioClip[] GetTrackList()
    {
        return m_TrackList;
    }

    /// <summary>
    /// Random.Range with integer bounds excludes the upper one, so any index from 0 to Length-1 can
    /// be picked; a null or empty track list gives null.
    /// </summary>
    public AudioClip GetRandomTrack()
    {           
        AudioClip clip = null;
        if (m_TrackList != null && m_TrackList.Length > 0)
        {
            clip = m_TrackList[UnityEngine.Random.Range(0, m_TrackList.Length)];
        }

        return clip;
    }
}
