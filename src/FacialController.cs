/*
 * Drives a character's facial expressions and blinks on top of its body animation. Facial states
 * are registered by ID and blink clips by facial group; PrepareFacialAnims then puts every clip
 * named with the facial_ prefix on its own layer, masked to the head bone's children. It must run
 * after SetHeadBone, and Update keeps retrying it each frame until it succeeds. After that, Update
 * fires a blink on a timer, counts down how long the current face must hold, and plays a queued
 * face once that time runs out. SetFace decides, by priority and remaining hold time, whether a
 * requested face plays now or waits as the next state.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacialController : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Registered states keyed by ID; AddFacialState keeps the first state added under an ID and
    /// ignores later ones.
    /// </summary>
    private Dictionary<string, FacialState> m_FacialStatesDictionary = new Dictionary<string, FacialState>();
    /// <summary>
    /// One blink clip name per facial group; Blink plays the entry matching the current state's
    /// group, if there is one.
    /// </summary>
    private Dictionary<EFacialGroup, string> m_BlinkDictionary = new Dictionary<EFacialGroup, string>();

    private FacialState m_CurrentState;
    private Animation m_Animation;
    private Transform m_HeadBoneTransform;

    /// <summary>
    /// Becomes true only when PrepareFacialAnims finds a head bone; until then SetFace and Blink
    /// return without doing anything.
    /// </summary>
    private bool m_bReady;

    /// <summary>
    /// Seconds since the last blink, reset by Blink whenever a current state exists.
    /// </summary>
    private float m_fBlinkTimer;
    private float m_fBlinkDelay = 1.0f;
    /// <summary>
    /// Seconds the current face still holds; at zero or below, any new face may replace it and a
    /// queued face is promoted.
    /// </summary>
    private float m_fPlayTime;

    /// <summary>
    /// Face waiting for the hold time to expire, with the hold time it will get once it plays.
    /// </summary>
    private FacialState m_NextState;
    private float m_fNextStatePlayTime;
    #endregion

    #region Accessors / Constructor
    /// <summary>
    /// Seconds between automatic blinks, default 1.
    /// </summary>
    public float BlinkDelay
    {
        get { return m_fBlinkDelay; }
        set { m_fBlinkDelay = value; }
    }
    #endregion

    void Start()
    {
        m_Animation = GetComponent<Animation>();
    }

    void Update()
    {
        if (!m_bReady)
        {
            // Without a head bone this logs an error and returns on every frame until SetHeadBone
            // is called.
            PrepareFacialAnims();
            return;
        }

        // With no current state Blink does not reset the timer, so once it passes the delay a
        // blink is retried every frame.
        m_fBlinkTimer += Time.deltaTime;
        if (m_fBlinkTimer >= BlinkDelay)
            Blink();

        if (m_fPlayTime > 0.0f)
            m_fPlayTime -= Time.deltaTime;

        // A hold time that starts at or below zero, such as a state's default of -1, lets the
        // queued face play on the next frame.
        if (m_NextState != null && m_fPlayTime <= 0.0f)
            SetNextState();
    }

    void SetNextState()
    {
        // Same steps as an immediate SetFace, except that the stored hold time is used and the
        // queue slot is emptied afterwards.
        bool bBlend = m_NextState.AnimationBlending;
        bool bEnqueue = false;
        DebugTools.LogInfo("(FacialController): Set delayed Face " + m_NextState.ID + " | Blending:" + bBlend);

        m_NextState.Play(bBlend, bEnqueue);

        m_fPlayTime = m_fNextStatePlayTime;

        m_CurrentState = m_NextState;
        m_NextState = null;

        if (m_CurrentState.EmphasizeBlink)
            Blink(true);
    }

    public void SetHeadBone(Transform _headBone)
    {
        m_HeadBoneTransform = _headBone;
    }

    public void PrepareFacialAnims()
    {
        if (m_HeadBoneTransform == null)
        {
            DebugTools.LogError("(PrepareFacialAnims) ERROR: Head Bone transform is null!");
            return;
        }
        
        List<Transform> BoneTransforms = new List<Transform>();
        // Only direct children are gathered; the default AddMixingTransform call below also
        // includes their descendants.
        for (int i = 0; i < m_HeadBoneTransform.GetChildCount(); i++)
        {
            Transform child = m_HeadBoneTransform.GetChild(i);
            if (child != null)
            {
                BoneTransforms.Add(child);
            }
        }

        foreach (AnimationState facialAnim in m_Animation)
        {
            if (facialAnim.name.StartsWith("facial_"))
            {
                // Blink clips go on a higher layer and are additive, so they play over the
                // expression on layer 2 instead of replacing it.
                if (facialAnim.name.EndsWith("blink"))
                {
                    facialAnim.layer = 3;
                    facialAnim.blendMode = AnimationBlendMode.Additive;
                }
                else
                {
                    facialAnim.layer = 2; 
                }

                foreach (Transform boneTrans in BoneTransforms)
                {
                    // These four named bones are left out of the mixing set, so facial clips do
                    // not animate them.
                    if (boneTrans.name.CompareTo("Bip001 Xtra03") == 0
                    ||  boneTrans.name.CompareTo("Bip001 Xtra03Opp") == 0
                    ||  boneTrans.name.CompareTo("ShinyPupilaIzq") == 0
                    ||  boneTrans.name.CompareTo("Shiny_PupilaDer") == 0)
                    {
                        continue;
                    }

                    facialAnim.AddMixingTransform(boneTrans);
                }
            }
        }

        m_bReady = true;
    }

    public void SetFace(string _strStateID)
    {
        SetFace(_strStateID, false);
    }

    /// <summary>
    /// Passing true for the second argument plays the face even while a higher-priority one is
    /// still holding.
    /// </summary>
    public void SetFace(string _strStateID, bool _bForce)
    {
        if (!m_bReady)
            return;

        if (!string.IsNullOrEmpty(_strStateID) && m_FacialStatesDictionary.ContainsKey(_strStateID))
        {
            // A request for the face already showing or already queued is dropped, so repeated
            // calls do not restart it.
            if ((m_CurrentState != null && m_CurrentState.ID.CompareTo(_strStateID) == 0) ||
                (m_NextState != null && m_NextState.ID.CompareTo(_strStateID) == 0))
                return;

            FacialState newState = m_FacialStatesDictionary[_strStateID];
            //If no current State || is forced to change state ||
            //or the current face can be overriden
            if (m_CurrentState == null || _bForce || (m_CurrentState != null && (m_fPlayTime <= 0.0f || !m_CurrentState.IsPlaying() || newState.Priority > m_CurrentState.Priority)))
            {
                // Plays now if there is no current face, if forced, if the hold time has elapsed,
                // if the current clip stopped, or if the new priority is higher. Otherwise it is
                // queued. Example: with a priority-2 face holding for 1.5 s, a priority-1 request
                // is queued, while a priority-3 request plays at once. An already queued face is
                // left in place and plays after the new hold time.
                bool bBlend = newState.AnimationBlending;
                bool bEnqueue = false;
                DebugTools.LogInfo("(FacialController): SetFace " + newState.ID + " | Blending:" + bBlend);

                newState.Play(bBlend, bEnqueue);

                m_fPlayTime = newState.PlayTime;

                m_CurrentState = newState;

                if (m_CurrentState.EmphasizeBlink)
                    Blink(true);

            }
            else if (m_NextState == null || newState.Priority > m_NextState.Priority)
            {
                // The slot keeps only the highest-priority waiting face; a request of equal or
                // lower priority is discarded.
                m_fNextStatePlayTime = newState.PlayTime;
                m_NextState = newState;
            }
        }
        else
        {
            DebugTools.LogError("(FacialController) ERROR: " + _strStateID + " facial state doesn't exist");
        }

    }

    public void ReleaseFace()
    {
        // Ends the hold early, so a queued face plays on the next Update and any SetFace call can
        // override the current face.
        m_fPlayTime = 0.0f;
    }

    public void Blink()
    {
        Blink(false);
    }

    public void Blink(bool _bForce)
    {
        if (!m_bReady)
            return;

        // A blink-locked state blocks automatic blinks, but a forced blink, such as the emphasis
        // blink after a face change, still plays.
        if (m_CurrentState != null && (_bForce || m_CurrentState.BlinkLocked == false))
        {
            if (m_BlinkDictionary.ContainsKey(m_CurrentState.Group))
                m_Animation.Play(m_BlinkDictionary[m_CurrentState.Group]);

            // The timer resets even when the group has no blink clip, which keeps the retry
            // interval at BlinkDelay.
            m_fBlinkTimer = 0.0f;
        }
    }

    public void AddFacialState(FacialState _state)
    {
        if (_state != null && !string.IsNullOrEmpty(_state.ID))
        {
            if (!m_FacialStatesDictionary.ContainsKey(_state.ID))
                m_FacialStatesDictionary.Add(_state.ID, _state);
        }
    }

    public void AddBlink(string _strAnimation, EFacialGroup _eGroup)
    {
        if (string.IsNullOrEmpty(_strAnimation))
            return;

        // The first clip registered for a group wins; later ones are ignored.
        if (m_BlinkDictionary.ContainsKey(_eGroup))
            return;

        m_BlinkDictionary.Add(_eGroup, _strAnimation);
    }
}
