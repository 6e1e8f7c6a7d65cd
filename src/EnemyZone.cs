using UnityEngine;

/// <summary>
/// Zone where enemies will be enabled to come into it when the player enters in it.
/// </summary>
[AddComponentMenu("Scripts/Gameplay Components/Enemy Zone")]
public class EnemyZone : MonoBehaviour
{
    protected Bounds m_Bounds;

    private void Start()
    {
        // Bounds are captured once from position and scale, so moving or scaling the zone after
        // Start does not update them.
        m_Bounds = new Bounds(this.transform.position, this.transform.localScale);
    }

    private void Update()
    {

    }

    private void OnDrawGizmos()
    {
        Gizmos.DrawWireCube(this.transform.position, this.transform.localScale);
    }

    public Bounds GetBounds()
    {
        return m_Bounds;
    }
}
