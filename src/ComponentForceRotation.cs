using UnityEngine;

/// <summary>
/// Component that force objects rotation (locks rotation in this angle).
/// </summary>

[RequireComponent( typeof( ComponentCore ) )]
[AddComponentMenu( "Scripts/Logical Components/Force Rotation" )]
public class ComponentForceRotation : MonoBehaviour 
{
    public bool         m_LocalRotation;                            //If true - will force loal rotation.
    public Vector3      m_Rotation = Vector3.zero;                  //Forced rotation

    private Quaternion  m_QuaternionRotation = Quaternion.identity; //Calculated quaternion rotaion.

	void Start () 
    {
        // The angle is converted once, so changing m_Rotation at runtime has no effect.
        m_QuaternionRotation = Quaternion.Euler( m_Rotation );
	}

	void LateUpdate () 
    {
        // The rotation is applied in LateUpdate every frame, after Update and agent rotation, so
        // it overrides any turn made earlier in the frame.
        if ( m_LocalRotation )
            transform.localRotation = m_QuaternionRotation;
        else
            transform.rotation = m_QuaternionRotation;
	}
}
