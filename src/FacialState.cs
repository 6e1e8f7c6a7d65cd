/*
 * Describes one facial expression: its ID, its priority, its facial group, the candidate clip
 * names, a hold time, blink flags and the Animation it plays on. Play chooses one candidate clip,
 * picking at random when there are several, starts it with the playback call matching the blend
 * and queue flags, and records it. IsPlaying then checks that recorded clip. The shorter
 * constructors chain to the full one, defaulting blink lock to false and both emphasis blink and
 * blending to true.
 */
using UnityEngine;
using System.Collections.Generic;


public class FacialState
{
    private string m_strId = string.Empty;
    /// <summary>
    /// Every constructor overwrites these field defaults, so they never show through.
    /// </summary>
    private int m_iPriority =- 1;
    private EFacialGroup m_eGroup;
    private List<string> m_vAnims;
    private float m_fPlayTime = -1.0f;
    private bool m_bBlinkLocked;
    private bool m_bEmphasizeBlink = true;
    private bool m_bUseAnimBlending = true;
    private Animation m_Animation;
    private string m_strCurrentAnim = string.Empty;

    public FacialState(string _strID, int _iPriority, EFacialGroup _eGroup, string[] _strAnimations, float _fPlayTime, bool _bBlinkLocked, bool _bEmphasizeBlink, bool _bUseAnimBlending, Animation _Animation)
    {
        m_strId = _strID;
        m_iPriority = _iPriority;
        m_eGroup = _eGroup;
        m_fPlayTime = _fPlayTime;
        m_bBlinkLocked = _bBlinkLocked;
        m_bEmphasizeBlink = _bEmphasizeBlink;
        m_bUseAnimBlending = _bUseAnimBlending;
        m_Animation = _Animation;
        // The passed array is copied into a list, so later changes to the caller's array do not
        // affect the state.
        m_vAnims = new List<string>(_strAnimations);
    }

    public FacialState(string _strID, int _iPriority, EFacialGroup _eGroup, string[] _strAnimations, float _fPlayTime, bool _bBlinkLocked, bool _bEmphasizeBlink, Animation _Animation)
        : this(_strID, _iPriority, _eGroup, _strAnimations, _fPlayTime, _bBlinkLocked, _bEmphasizeBlink, true, _Animation)
    {
    }

    public FacialState(string _strID, int _iPriority, EFacialGroup _eGroup, string[] _strAnimations, float _fPlayTime, Animation _Animation)
        : this(_strID, _iPriority, _eGroup, _strAnimations, _fPlayTime, false, true, _Animation)
    {
    }

    #region Accessors
    public string ID { get { return m_strId; } }
    public int Priority { get { return m_iPriority; } }
    public EFacialGroup Group { get { return m_eGroup; } }
    /// <summary>
    /// Returns a new array on each call, so editing the result leaves the stored clip list
    /// unchanged.
    /// </summary>
    public string[] Animations { get { return m_vAnims.ToArray(); } }
    public float PlayTime { get { return m_fPlayTime; } }
    public bool BlinkLocked { get { return m_bBlinkLocked; } }
    public bool EmphasizeBlink { get { return m_bEmphasizeBlink; } }
    public bool AnimationBlending { get { return m_bUseAnimBlending; } }
    #endregion

    public bool IsPlaying()
    {
        // Returns false until Play has started a clip at least once.
        if (!string.IsNullOrEmpty(m_strCurrentAnim))
            return m_Animation.IsPlaying(m_strCurrentAnim);

        return false;
    }

    public void Play(bool _bCrossFade, bool _bEnqueue)
    {
        // With no candidate clips, nothing plays and the recorded clip stays as it was.
        if (m_vAnims.Count == 0)
            return;

        string strAnim = string.Empty;

        // The integer Random.Range excludes its upper bound, so with three clips the index is 0, 1
        // or 2.
        if (m_vAnims.Count == 1)
            strAnim = m_vAnims[0];
        else
            strAnim = m_vAnims[Random.Range(0, m_vAnims.Count)];
        
        if (!string.IsNullOrEmpty(strAnim))
        {
            // Crossfade queued, crossfade, play queued or an immediate play, chosen by the two
            // flags; FacialController always passes false for enqueue.
            if (_bCrossFade && _bEnqueue)
                m_Animation.CrossFadeQueued(strAnim);
            else if (_bCrossFade)
                m_Animation.CrossFade(strAnim);
            else if (_bEnqueue)
                m_Animation.PlayQueued(strAnim);
            else
                m_Animation.Play(strAnim);

            m_strCurrentAnim = strAnim;
        }
    }

    public void AddAnim(string _strAnimation)
    {
        // Ignores a name that is already in the list, so each clip is a candidate at most once.
        if (m_vAnims.Contains(_strAnimation) == false)
        {
            m_vAnims.Add(_strAnimation);
        }
    }
}
