/*
 * Defines a camera region as an axis-aligned box from the transform's position and scale, captured
 * once in Start and returned by GetBounds. Moving or scaling the object afterwards does not change
 * the returned bounds.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Camera Zone")]

public class CameraZone : MonoBehaviour
{
    private Bounds m_Bounds;

    // Use this for initialization
    private void Start()
    {
        m_Bounds = new Bounds(transform.position, transform.localScale);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireCube(transform.position, transform.localScale);
    }

    public Bounds GetBounds()
    {
        return m_Bounds;
    }
}
