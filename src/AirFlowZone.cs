/*
 * Holds the player in place while its ghost position is inside this box. On entry it locks player
 * control and forces the player toward a brake point just past the zone's forward face; on leaving
 * it unlocks control. Start fixes the collider size and the brake point once. Update compares the
 * current inside test with the stored flag, so each transition acts a single time.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Air Flow Zone")]

public class AirFlowZone : MonoBehaviour
{
	BoxCollider m_Collider;

    private PlayerControl m_PlayerScript;

    private bool m_bPlayerInside = false;

    private Vector3 m_vBrakePosition = Vector3.zero;

	// Use this for initialization
	void Start ()
	{
        m_Collider = GetComponent<BoxCollider>();
        DebugTools.Assert(m_Collider != null, "AirFlowZone needs BoxCollider");
		
		if (World.isLoaded) {
            m_PlayerScript = World.Instance.GetPlayerScript();
		}

        if (m_Collider != null)
        {
            // A unit-size box collider takes its world extent from the transform scale, so the
            // bounds follow the zone's scale.
            m_Collider.size = Vector3.one;
            // Half the depth would sit on the forward face, and dividing by 1.9 lands slightly
            // beyond it: scale.z 10 gives 10/1.9 ≈ 5.26 ahead of centre, about 0.26 past the face.
            // Y is then flattened to zero.
            m_vBrakePosition = transform.position + transform.forward * (transform.localScale.z / 1.9f);
            m_vBrakePosition.y = 0.0f;
        }
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (m_Collider == null)
            return;

        // If the player script was not found in Start, CheckPlayerInside returns false and the
        // lock never happens.
        if (!m_bPlayerInside &&
            CheckPlayerInside())
        {
            m_PlayerScript.LockControl(true, true, true);
            m_PlayerScript.ForceTarget(m_vBrakePosition, 100.0f);
            m_bPlayerInside = true;
        }
        else if (m_bPlayerInside &&
                 !CheckPlayerInside())
        {
            m_PlayerScript.UnlockControl();
            m_bPlayerInside = false;
        }
	}

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Vector3 vTarget = transform.position + transform.forward * 2.0f;
        Gizmos.DrawLine(transform.position, vTarget);
        Gizmos.DrawLine(vTarget, vTarget + -transform.forward * 0.75f + transform.right);
        Gizmos.DrawLine(vTarget, vTarget + -transform.forward * 0.75f + -transform.right);

        Gizmos.color = Color.blue;
        Gizmos.DrawCube(m_vBrakePosition, Vector3.one);
    }

    private bool CheckPlayerInside()
    {
        if (m_Collider == null || m_PlayerScript == null)
            return false;

        return m_Collider.collider.bounds.Contains(m_PlayerScript.GhostPosition);
    }
}
