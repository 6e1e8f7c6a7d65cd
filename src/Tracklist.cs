/*
 * Exposes an inspector-assigned array of audio clips through a read-only property.
 */
using UnityEngine;


public class Tracklist : MonoBehaviour 
{
    public AudioClip[] m_TrackList;

    public AudioClip[] TrackList
    {
        get { return m_TrackList; }
    }

}
