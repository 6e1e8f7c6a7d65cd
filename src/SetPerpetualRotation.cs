using UnityEngine;

/// <summary>
/// Spins the object by a fixed amount each frame.
/// </summary>
[AddComponentMenu("Scripts/Miscellany/Set Perpetual Rotation")]
public class SetPerpetualRotation : MonoBehaviour
{
    //! Speed of the rotation in X.
    public float m_SpeedRotationX = 0.0f;
    //! Speed of the rotation in Y.
    public float m_SpeedRotationY = 0.0f;
    //! Speed of the rotation in Z.
    public float m_SpeedRotationZ = 0.0f;

    // Use this for initialization
    void Start ()
    {
    }
    
    // Update is called once per frame
    void Update ()
    {
        // The speeds are degrees per frame, not per second, so the spin rate follows the frame
        // rate.
        transform.Rotate(m_SpeedRotationX, m_SpeedRotationY, m_SpeedRotationZ);
    }
}
