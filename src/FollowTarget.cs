using UnityEngine;

/// <summary>
/// Allow the object this script is attached to to follow a game object that is the target. Needs a NavMeshAgent.
/// </summary>
[AddComponentMenu("Scripts/Gameplay Components/Follow Target")]
public class FollowTarget : MonoBehaviour
{
    GameObject m_TargetGO = null;
    bool m_bFollowing = false;
    NavMeshAgent m_NavMeshAgent = null;
    public float m_MaxDistanceFromTarget = 10.0f;
    public float m_MinDistanceFromTarget = 2.0f;

    void Start()
    {
        m_NavMeshAgent = this.GetComponent<NavMeshAgent>();
        DebugTools.Assert(m_NavMeshAgent != null, "FollowTarget needs NavMeshAgent!");
        if (m_NavMeshAgent != null)
        {
            // The agent moves the object but leaves rotation to other code.
            m_NavMeshAgent.updateRotation = false;
        }
    }

    void Update()
    {
        if (!m_bFollowing || m_TargetGO == null)
            return;

        float _fDistance = Vector3.Distance(m_TargetGO.transform.position, this.transform.position);

        // Recompute the destination vector and adjust the remain distance
        if (_fDistance >= m_MaxDistanceFromTarget)
        {
            float _fRandomDistance = Random.Range(m_MinDistanceFromTarget, m_MaxDistanceFromTarget);
            Vector3 _vDestinationVector = m_TargetGO.transform.position;

            m_NavMeshAgent.stoppingDistance = _fRandomDistance;
            m_NavMeshAgent.SetDestination(_vDestinationVector);
        }
        else if (_fDistance <= m_MinDistanceFromTarget)
        {
            // Between min and max nothing changes, so the last destination is still pursued.
            m_NavMeshAgent.Stop();
        }
    }

    /// <summary>
    /// Start following something.
    /// </summary>
    public void Follow(GameObject _targetGO)
    {
        m_TargetGO = _targetGO;
        m_bFollowing = true;
    }

    /// <summary>
    /// Start following an exact position.
    /// </summary>
    public void Follow(Vector3 _targetPos)
    {
        // With a null target, Update returns early, so the destination is never recomputed and the
        // agent only moves to this one point.
        m_TargetGO = null;
        
        m_NavMeshAgent.SetDestination(_targetPos);

        m_bFollowing = true;
    }

    /// <summary>
    /// Stop following the current target game object.
    /// </summary>
    public void Stop()
    {
        if (m_NavMeshAgent != null)
        {
            m_NavMeshAgent.Stop();
        }

        m_TargetGO = null;
        m_bFollowing = false;
    }

    /// <summary>
    /// Check if follow target is activated.
    /// </summary>
    public bool IsFollowing()
    {
        return m_bFollowing;
    }

    /// <summary>
    /// Returns the target game object.
    /// </summary>
    public GameObject GetTarget()
    {
        return m_TargetGO;
    }

    public void SetMaxMinDistanceToTarget(float _fMin, float _fMax)
    {
        // No check that min is not greater than max; Random.Range then picks a value between them
        // in either order.
        m_MaxDistanceFromTarget = _fMax;
        m_MinDistanceFromTarget = _fMin;
    }

    public float GetRemainDistanceToTarget()
    {
        if (m_TargetGO != null)
        {
            return Vector3.Distance(m_TargetGO.transform.position, this.transform.position);
        }

        return 0.0f;
    }

    /// <summary>
    /// Change the current movement speed.
    /// </summary>
    public void SetSpeed(float _fSpeed)
    {
        if (m_NavMeshAgent != null)
        {
            m_NavMeshAgent.speed = _fSpeed;
        }
    }

    /// <summary>
    /// Return the current movement speed
    /// </summary>
    public float GetSpeed()
    {
        if (m_NavMeshAgent != null)
        {
            return m_NavMeshAgent.speed;
        }

        return 0.0f;
    }
}
