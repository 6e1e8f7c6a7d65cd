/*
 * Plays the level's cinematic sequences one at a time, each an Animation taken from the level
 * settings. Start registers for input and collects every sequence stopped and rewound.
 * PlaySequence stops the current sequence before starting the requested one, and PlayNextSequence
 * steps on from the stored index. Pause and Resume set the speed of every animation state, and a
 * touch while paused resumes. Awake keeps one instance in a static field.
 */
using UnityEngine;
using System.Collections.Generic;

public class CinematicManager : MonoBehaviour,IInputEventListener {

	
	//Manage sequences
    public void PlayNextSequence() {
		if(m_Sequences==null) {
			return;
		}
        int iNext = this.m_iCurrentSequence + 1;
        PlaySequence(iNext);
    }

    public void PlaySequence(int _iSequence) {
		if(m_Sequences==null) {
			return;
		}
		
        // An index at or past the count is ignored, so after the last sequence PlayNextSequence
        // leaves the current one playing.
        if (_iSequence < this.m_Sequences.Count) {
            this.m_iCurrentSequence = _iSequence;        
            // StopCurrentSequence works on the m_CurrentSequence field, not the index, so this
            // still stops the previous sequence even though the index has already moved.
            StopCurrentSequence();
			m_CurrentSequence = this.m_Sequences[this.m_iCurrentSequence];
			if(m_CurrentSequence != null) {
				m_CurrentSequence.Play();
			}
		}
    }

    private void StopCurrentSequence() {
		if(m_CurrentSequence!=null) {
			m_CurrentSequence.Stop();
		}
    }

    public void Stop() {
		if(m_Sequences==null || m_CurrentSequence==null) {
			return;
		}
		
        StopCurrentSequence();
    }

    public void Pause() {
        if (m_Sequences == null || m_CurrentSequence == null || m_bPaused) {
            return;
        }

        // Speed 0 holds each state at its current time, and Resume sets every state back to 1.
        foreach (AnimationState state in m_CurrentSequence) {
            state.speed = 0.0f;
        }
        this.m_bPaused = true;
    }

    public void Resume() {
        if (m_Sequences == null || m_CurrentSequence == null || !m_bPaused) {
            return;
        }

        foreach (AnimationState state in m_CurrentSequence) {
            state.speed = 1.0f;
        }
        m_bPaused = false;
    }

    #region IInputEventListener

    public bool OnInputEvent(CTouch _touch) {
        // The touch is consumed only when a paused sequence is still playing; any other touch
        // returns false and is left for other listeners.
        if (m_CurrentSequence != null && m_CurrentSequence.isPlaying && this.m_bPaused) {
            this.Resume();
            return true;
        }
        return false;
    }

    //@return True if the event has been managed in this method (and must be consumed)
    public bool OnInputEvent(CGamePadButton _button) {
        return false;
    }

    public InputManager.EInputListenerPriority InputPriority {
        get { return InputManager.EInputListenerPriority.ILP_VERY_HIGH; }
    }

    #endregion

    #region singleton

    static CinematicManager instance;
    public static CinematicManager Instance {
        get {
            if (instance == null) {
                // Callers get null here, with a logged error, when no instance exists.
                Debug.LogError("CinematicManager not created");
                return null;
            }
            return instance;
        }
    }

    public static bool isLoaded {
        get {
            return instance != null;
        }
    }

    public void Awake() {
        if (instance != null) {
            DebugTools.LogError("Cannot have two instances of CinematicManager. Destroying new instance");
            // Destroy(this) removes only this component and leaves its GameObject in place.
            Destroy(this);
            return;
        }
        instance = this;
    }

    public void Release() {
        if (instance != null) {
            // The static field is cleared first so that a later instance can register in its
            // Awake.
            instance = null;
            Destroy(this);
        }
    }
    #endregion
    
	List < Animation > m_Sequences = new List<Animation>();
	/// <summary>
	/// Starts at -1 so that the first PlayNextSequence plays index 0.
	/// </summary>
	int m_iCurrentSequence = -1;
	
	Animation m_CurrentSequence;
	
	bool m_bPaused;
	
	void Start() {
		InputManager.Instance.RegisterListener( this );
        GameObject[] sequences = World.Instance.GetLeveLSettings().GetCinematicSequences();
        foreach (GameObject sequence in sequences) {
            Animation sequenceAnimation = sequence.GetComponent<Animation>();
            // Turned off and rewound so that no sequence starts by itself before PlaySequence is
            // called.
            sequenceAnimation.playAutomatically = false;
            sequenceAnimation.Stop();
            sequenceAnimation.Rewind();
            this.m_Sequences.Add(sequenceAnimation);
        }
	}
	
	void Update() {
		if( m_Sequences==null || m_CurrentSequence==null) {
			return;
		}
	}
}
