/*
 * Starts a cinematic: -1 plays the next sequence, any other value plays that index.
 */
using UnityEngine;

public class CinematicLauncher : MonoBehaviour {
	
	public int m_SequenceNumber = -1;
	
	public void Play() {
		if(m_SequenceNumber==-1) {
			CinematicManager.Instance.PlayNextSequence();
		} else { 
			CinematicManager.Instance.PlaySequence(m_SequenceNumber);
		}
	}
}
