using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Type of path the object will follow.
/// </summary>
public enum EPathType
{
    /// <summary>
    /// Order of nodes is the child order returned by GetComponentsInChildren.
    /// </summary>
    ONE_WAY,        // In this path type, each node defines a moving step(distance) and the object will go to each node and stop. Example, wait platform
    LOOP,           // In this path type, the object will follow to all the child node and it will be looped
    PINGPONG        // Pingpong path behavior choses to go from the current node to the previous one when it reaches the final node
};

/// <summary>
/// In Editor mode, draw lines between all children nodes of the game object using this script. Gizmos look.
/// </summary>
[ExecuteInEditMode]
[AddComponentMenu("Scripts/Gameplay Components/Follow Path")]
public class FollowPath : MonoBehaviour
{
    // Inspector
    public EPathType m_PathType = EPathType.ONE_WAY;
    public bool ClickHereToMakeNewNode = false;    // To make a new node as child
    
    List<Transform> m_PathNodes = new List<Transform>();

    private void Start()
    {
        m_PathNodes.Clear();

        // The owner's own transform is skipped, and grandchildren are also collected, so nodes
        // should be direct leaf children. The list is built only in Start.
        Transform[] _PathNodes = GetComponentsInChildren<Transform>();
        foreach (Transform _Node in _PathNodes)
        {
            if (_Node.gameObject == this.gameObject)
                continue;

            m_PathNodes.Add(_Node);
        }
    }

    private void Update()
    {
        // Add Node Button
        if (ClickHereToMakeNewNode)
        {
            GameObject _NewNodeGO = new GameObject("PathNode");
            if (_NewNodeGO != null)
            {
                _NewNodeGO.transform.parent = this.transform;

                // Attach script
                _NewNodeGO.AddComponent<FollowPathNode>();
            }

            ClickHereToMakeNewNode = false;
        }
    }

    private void OnDrawGizmos()
    {
        int _iId = 0;
        Vector3 _FirstNodePos = Vector3.zero, _LastNodePos = Vector3.zero;

        Transform[] _Nodes = GetComponentsInChildren<Transform>();
        // Index zero is this object, so with N child nodes the last node id is N - 1, which is
        // _Nodes.Length - 2.
        int _iLastNodeId = _Nodes.Length - 2;   // The GO itself is always the first one in the list, so lessen the value by one
        for (int i = 1; i < _Nodes.Length; ++i)
        {
            Transform _CurrentNode = _Nodes[i];
            FollowPathNode _PathNode = _CurrentNode.gameObject.GetComponent<FollowPathNode>();
            
            if (_iId == 0)
            {
                _FirstNodePos = _CurrentNode.position;
                Gizmos.DrawIcon(_CurrentNode.position, "flag_green.gif", true);
            }
            else
            {
                if (_iId == _iLastNodeId && m_PathType == EPathType.ONE_WAY)
                {
                    Gizmos.DrawIcon(_CurrentNode.position, "stop.png", true);
                }
                else
                {
                    Gizmos.DrawIcon(_CurrentNode.position, "flag_blue.gif", true);
                }

                Gizmos.color = Color.yellow;
                Gizmos.DrawLine(_LastNodePos, _CurrentNode.position);
            }

            if (_PathNode != null)
            {
                TextGizmo.Instance.DrawText(Camera.mainCamera, _CurrentNode.position + new Vector3(2.0f, 0.0f, 0.0f), "WaitTime=" + _PathNode.m_WaitTime);
            }

            _LastNodePos = _CurrentNode.position;
            _iId++;
        }

        if (m_PathType == EPathType.LOOP)
        {
            Gizmos.DrawLine(_LastNodePos, _FirstNodePos);
        }
        else if (m_PathType == EPathType.PINGPONG)
        {
            Gizmos.DrawIcon(_FirstNodePos + new Vector3(2.0f, 0.0f, 0.0f), "action_refresh_blue.gif", true);
            Gizmos.DrawIcon(_LastNodePos + new Vector3(2.0f, 0.0f, 0.0f), "action_refresh_blue.gif", true);
        }
    }

    /// <summary>
    /// Returns the number of path nodes.
    /// </summary>
    public int GetPathNodesCount()
    {
        return (m_PathNodes != null ? m_PathNodes.Count : 0);
    }

    /// <summary>
    /// Get specific path node script.
    /// </summary>
    public FollowPathNode GetPathNode(int _iId)
    {
        if (_iId >= 0 && _iId < m_PathNodes.Count)
        {
            return m_PathNodes[_iId].GetComponent<FollowPathNode>();
        }

        return null;
    }

    /// <summary>
    /// Get the id of the next path node considering the path type
    /// </summary>
    public int GetNextPathNodeId(int _iCurrentPathNodeId, int _iPreviousPathNodeId)
    {
        if (m_PathType == EPathType.ONE_WAY)
        {
            // ONE_WAY stays on the last node; for 3 nodes the sequence is 0, 1, 2, 2, 2.
            return (_iCurrentPathNodeId == GetPathNodesCount() - 1 ? _iCurrentPathNodeId : _iCurrentPathNodeId + 1);
        }
        else if (m_PathType == EPathType.LOOP)
        {
            return(_iCurrentPathNodeId == GetPathNodesCount() - 1 ? 0 : _iCurrentPathNodeId + 1);
        }
        else if (m_PathType == EPathType.PINGPONG)
        {
            // At either end PINGPONG turns back; in between the direction comes from the previous
            // id, so for 3 nodes it runs 0, 1, 2, 1, 0, 1.
            if (_iCurrentPathNodeId == GetPathNodesCount() - 1)
            {
                return (_iCurrentPathNodeId - 1);
            }
            else if (_iCurrentPathNodeId == 0)
            {
                return (_iCurrentPathNodeId + 1);
            }
            else
            {
                if (_iPreviousPathNodeId < _iCurrentPathNodeId)
                {
                    return (_iCurrentPathNodeId + 1);
                }
                else
                {
                    return (_iCurrentPathNodeId - 1);
                }
            }
        }

        // Unknown path types go back to node 0.
        return 0;
    }
}
