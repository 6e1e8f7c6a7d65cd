/*
 * Spins the object each Update about an axis built from the X/Y/Z toggles, in world or local
 * space, by m_RotationSpeed times deltaTime. With a positive m_RotationDelay, it rotates only on
 * the frame the countdown expires, giving one small step per delay period. OnReset restores the
 * pose captured in Start.
 */
using UnityEngine;

[RequireComponent(typeof(ComponentCore))]
[AddComponentMenu("Scripts/Logical Components/Rotate")]
//-----------------------------------------------------------------------------
// ComponentRotate
//-----------------------------------------------------------------------------
public class ComponentRotate : MonoBehaviour 
{
	public float m_RotationSpeed = 1f;

	public float m_RotationDelay = -1f;

	public bool m_X = false;

	public bool m_Y = false;

	public bool m_Z = false;

	public bool m_LocalRotation = false;

	private Quaternion m_InitialRotation;

	private Quaternion m_InitialLocalRotation;

	private Vector3 m_vRotation = Vector3.zero;
	
	private float m_DelayTimer;

	//----------------------------------------------------------------------------
	void Start () 
	{
		// Several toggles combine into one diagonal axis rather than separate spins: X and Y give
		// (1, 1, 0). With no toggle set, the axis is zero.
		m_vRotation = new Vector3(m_X ? 1f : 0f,
		                          m_Y ? 1f : 0f,
		                          m_Z ? 1f : 0f);

		m_InitialRotation = transform.rotation;
		m_InitialLocalRotation = transform.localRotation;
		m_DelayTimer = m_RotationDelay;
	}

	//----------------------------------------------------------------------------
	void Update () 
	{	
		bool rotate = false;

		// A zero or negative delay, such as the default −1, rotates every frame.
		if(m_RotationDelay > 0f)
		{
			if(m_DelayTimer > 0f)
			{
				m_DelayTimer -= Time.deltaTime;

				if(m_DelayTimer <= 0f)
				{
					m_DelayTimer = m_RotationDelay;
					rotate = true;
				}
			}
		}
		else
		{
			rotate = true;
		}

		if(rotate)
		{
			if(m_LocalRotation)
			{
				transform.RotateAroundLocal(m_vRotation, m_RotationSpeed * Time.deltaTime);
			}
			else
			{
				transform.RotateAround(m_vRotation, m_RotationSpeed * Time.deltaTime);
			}
		}
	}

	//----------------------------------------------------------------------------
	void OnReset()
	{
		// Restores the pose captured in Start and reloads the timer.
		m_DelayTimer = m_RotationDelay;
		transform.rotation = m_InitialRotation;
		transform.localRotation = m_InitialLocalRotation;
	}
}
