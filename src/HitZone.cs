using UnityEngine;

/// <summary>
/// Zone in front of the object where the player gets hit when landing inside it.
/// </summary>
[AddComponentMenu("Scripts/Gameplay Components/Hit Zone")]
public class HitZone : MonoBehaviour
{
    private GameObject m_HitZoneGO;
    private Bounds m_Bounds;
    private PlayerControl m_PlayerScript;

    private void Start()
    {
        // When this script is used for hit zone and it was instantiated (make sure that the object has no script HitZone attached to it in editor!)
        if (this.tag.CompareTo("HitZone") == 0)
        {
            this.enabled = false;
        }
        else
        {
            // The copy sits 2 units in front of the owner and its bounds are taken once, so later
            // movement of the owner does not move m_Bounds.
            m_HitZoneGO = (GameObject)GameObject.Instantiate(this.gameObject, this.transform.position + this.transform.forward * 2.0f, this.transform.rotation);
            if (m_HitZoneGO != null)
            {
                // Set layer and parent
                m_HitZoneGO.tag = "HitZone";
                m_HitZoneGO.layer = LayerMask.NameToLayer("Default");
                m_HitZoneGO.transform.parent = this.transform;

                // Keep the bounds of the hit zone and disable its collider
                if (m_HitZoneGO.collider != null)
                {
                    m_Bounds = m_HitZoneGO.collider.bounds;
                    m_HitZoneGO.collider.enabled = false;
                }
            }

            m_PlayerScript = World.Instance.GetPlayerScript();
        }
    }

    private void Update()
    {
        // The player can only be damage if the ghost position is inside the area
        if (m_PlayerScript != null && m_PlayerScript.IsLanded() && m_Bounds.Contains(m_PlayerScript.GhostPosition))
        {
            // Update hits the player on every frame the landed ghost position stays inside the
            // area.
            m_PlayerScript.Hit(m_HitZoneGO, true, false);
        }
    }

    private void OnDrawGizmos()
    {
        if (m_HitZoneGO != null)
        {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(m_Bounds.center, m_Bounds.size);
        }
    }
}
