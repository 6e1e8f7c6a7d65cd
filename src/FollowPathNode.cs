using UnityEngine;

/// <summary>
/// Each node is one vector on the path and information about the behavior of game object 
/// in this node, such as WaitTime. It needs to be child of a gameobject that has the script FollowPath.
/// </summary>
[AddComponentMenu("Scripts/Gameplay Components/Follow Path Node")]
public class FollowPathNode : MonoBehaviour
{
    /// <summary>
    /// Shown next to each node in the editor; read at runtime through WaitTime.
    /// </summary>
    public float m_WaitTime = 0.0f;

    public float WaitTime
    {
        get { return m_WaitTime; }
    }

    public Vector3 Position
    {
        get { return this.transform.position; }
    }

    private void Start()
    {

    }

    private void Update()
    {
    }
}
