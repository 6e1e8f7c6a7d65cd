using UnityEngine;

/// <summary>
/// Starts every clip of the Animation at a random point so copies of the same object do not move in
/// step, or at the designer's fixed normalized time when random is off.
/// </summary>
[AddComponentMenu("Scripts/Miscellany/Set Animation Time")]
public class SetAnimationTime : MonoBehaviour
{
    //! Is the frame time random or computed by designer in scene editor?
    public bool     m_Random        = true;
    //! The time if random is false.
    public float    m_NonRandomTime = -1.0f;

    // Use this for initialization
    void Start()
    {
        // Get animation.
        Animation Anim = GetComponent<Animation>();
        if(Anim != null)
        {
            // Set random time.
            foreach (AnimationState State in Anim)
            {
                // normalizedTime 0 to 1 spans one full play of each clip.
                Anim[State.name].normalizedTime = m_Random ? Random.Range(0.0f, 1.0f) : m_NonRandomTime;
            }
        }
    }
}
