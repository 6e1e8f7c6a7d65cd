/*
 * Marks an axis-aligned box zone, taken once in Start from the transform, and returns it through
 * GetBounds. The editor gizmo draws the live transform in magenta with a label.
 */
using UnityEngine;

/// <summary>
/// Zone where items inside it become invisible
/// </summary>
[AddComponentMenu("Scripts/Gameplay Components/Invisible Zone")]
public class InvisibleZone : MonoBehaviour
{
    protected Bounds m_Bounds;

    private void Start()
    {
        // A snapshot that ignores rotation and later moves. For example, scale (10,2,4) gives
        // extents (5,1,2) around the position.
        m_Bounds = new Bounds(this.transform.position, this.transform.localScale);
    }

    private void Update()
    {

    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawWireCube(this.transform.position, this.transform.localScale);
        TextGizmo.Instance.DrawText(Camera.mainCamera, this.transform.position, "Invisible zone");
    }

    public Bounds GetBounds()
    {
        return m_Bounds;
    }
}
