/*
 * Drives facial morph clips on a MegaMorphAnimator found under an object that has an Animation.
 * Start registers two looping clips by time range. PlayAnim starts a clip by name and remembers
 * that name for IsPlaying.
 */
using UnityEngine;

public class MorphController : MonoBehaviour
{
    //! Animation reference.
    private Animation   m_Animation     = null;
    //! Morphs.
    private MegaMorphAnimator  m_MorphAnimator = null;
    //! Current anim playing.
    private string      m_strCurrentAnim = string.Empty;

    // Use this for initialization
	void Start ()
    {
        // Get animation.
        m_Animation = GetComponent<Animation>();
        if(m_Animation != null)
        {
            m_MorphAnimator = GetComponentInChildren<MegaMorphAnimator>();
            // The clips are added only when both the Animation and the child MegaMorphAnimator
            // exist.
            if(m_MorphAnimator != null)
            {
                m_MorphAnimator.AddClip("morph_smile", 58.7f, 59.3666f, MegaRepeatMode.Loop);
                m_MorphAnimator.AddClip("morph_sad", 59.4333f, 59.9333f, MegaRepeatMode.Loop);
            }
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
	}

    public void PlayAnim(string _strAnim)
    {
        // Check nullable objects.
        if(m_MorphAnimator == null || (m_MorphAnimator.enabled == false))
        {
            // With no animator, or a disabled one, the remembered name stays unchanged.
            return;
        }

        m_strCurrentAnim = _strAnim;
        m_MorphAnimator.PlayClip(_strAnim);
    }
    
    public bool IsPlaying(string _strAnim)
    {
        // Compares against the last name passed to PlayAnim, not the animator's real state. It
        // starts out empty.
        return (m_strCurrentAnim.CompareTo(_strAnim) == 0);
    }
}
