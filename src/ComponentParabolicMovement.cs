/*
 * Moves the object along a parabola in the world XZ plane, starting from the position and forward
 * direction it had in Start. The forward angle splits m_Force into X and Z speeds. Each Update
 * places the object at x0 + vx·t and z0 + vz·t − 9.8·t²/2, keeps its current Y, turns it toward
 * that new point with optional per-axis locks, and advances t by m_Speed times deltaTime.
 * OnDisable rewinds t and the rotation.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Logical Components/Parabolic Movement")]
[RequireComponent(typeof(ComponentCore))]
//-----------------------------------------------------------------------------
// ComponentParabolicMovement
//-----------------------------------------------------------------------------
public class ComponentParabolicMovement : MonoBehaviour 
{
    public float m_Force = 1f;

    public float m_Speed = 1f;

    public float m_RotationSpeed = 1f;

	public bool m_LockRotationX = false;

	public bool m_LockRotationY = false;

	public bool m_LockRotationZ = false;

    private float m_fVerticalSpeed;

    private float m_fHorizontalSpeed;

    private float m_fAngle;

    private float m_fT;

    private Quaternion m_qInitialRot = Quaternion.identity;

    private Quaternion m_qInitialLocalRot = Quaternion.identity;

	private Vector3 m_vInitalPos = Vector3.zero;

	private ComponentCore m_ComponentCore;

    //----------------------------------------------------------------------------
    void Start()
    {
        // Angle of forward within the XZ plane; forward (1, 0, 1) gives 45°, so a force of 10
        // yields X and Z speeds of about 7.07.
        m_fAngle = Mathf.Atan2(transform.forward.z, transform.forward.x);
        m_fHorizontalSpeed = Mathf.Cos(m_fAngle) * m_Force;
        m_fVerticalSpeed = Mathf.Sin(m_fAngle) * m_Force;
        m_vInitalPos = transform.position;
		m_qInitialRot = transform.rotation;
		m_qInitialLocalRot = transform.localRotation;

		m_ComponentCore = GetComponent<ComponentCore>();
    }

    //----------------------------------------------------------------------------
    void Update()
    {
        if(m_ComponentCore.MovementLocked || m_ComponentCore.Dying)
            return;

        float newX = m_vInitalPos.x + (m_fHorizontalSpeed * m_fT);
        // Gravity acts along −Z here: with a Z speed of 7.07, the offset peaks at t ≈ 0.72 at
        // about 2.55 units.
        float newZ = m_vInitalPos.z + (m_fVerticalSpeed * m_fT + (-9.8f) * (m_fT * m_fT) / 2.0f);

        Vector3 posDifference = new Vector3(newX, transform.position.y, newZ);

        Vector3 targetDir = (posDifference - transform.position).normalized;

		// A zero step, as on the first frame while the object is still at the start point, falls
		// back to identity.
		Quaternion rotationQ = (targetDir.magnitude > 0f) ? Quaternion.LookRotation(targetDir) : Quaternion.identity;

		// Lock selected euler axis
		Vector3 rotationE = new Vector3(m_LockRotationX ? transform.rotation.eulerAngles.x : rotationQ.eulerAngles.x,
										m_LockRotationY ? transform.rotation.eulerAngles.y : rotationQ.eulerAngles.y,
										m_LockRotationZ ? transform.rotation.eulerAngles.z : rotationQ.eulerAngles.z);

        // Locked axes reuse the current euler value. The slerp fraction m_RotationSpeed·deltaTime
        // is clamped, so a value of 1 or more snaps straight to the target.
        transform.rotation = Quaternion.Slerp(transform.rotation,
		                                      Quaternion.Euler(rotationE), 
		                                      m_RotationSpeed * Time.deltaTime);

        transform.position = posDifference;

        // Doubling m_Speed runs the same path in half the time.
        m_fT += m_Speed * Time.deltaTime;
    }

    //----------------------------------------------------------------------------
    void OnReset()
    {
        // A pooled object is reset once placed, so the arc is taken again from its new launch
        // position and direction.
        Start();
    }

    //----------------------------------------------------------------------------
    void OnDisable()
    {
        // Clearing t and the rotation makes a re-enabled object replay the arc from the position
        // recorded at its launch.
        m_fT = 0f;

        transform.rotation = m_qInitialRot;
        transform.localRotation = m_qInitialLocalRot;
    }
}
