/*
 * A serializable pair of box center and size, editable in the Inspector, defaulting to a zero
 * center and unit size; BreakableObject holds one for its intact collider and one for its broken
 * collider.
 */
using UnityEngine;

[System.Serializable]
public class DynamicColliderSettings
{
    public Vector3 m_Center = Vector3.zero;
    public Vector3 m_Size = Vector3.one;

    public Vector3 Center
    {
        get { return m_Center; }
        set { m_Center = value; }
    }

    public Vector3 Size
    {
        get { return m_Size; }
        set { m_Size = value; }
    }
}
