/*
 * Builds a child GameObject carrying a BoxCollider and a DynamicColliderListener, then forwards
 * that listener's collision calls back to the owning component. Create must run first. It copies
 * the owner's pose, scale and tag onto the child, puts the child on the "DynamicCollider" layer,
 * and links the listener back to this component. The ChangeBoxColliderSettings overloads all
 * funnel into the three-vector version, which resizes the box and moves the child. When the
 * listener reports a collision, OnCollision broadcasts "OnDynamicCollision" to the owner's
 * components, and HasCollision reports true only while that broadcast runs.
 */
using UnityEngine;

/// <summary>
/// Creates a GameObject to be use as a dynamic collider. The zone is triggered when the player collides with it.
/// </summary>

public enum EDynamicColliderType
{
    /// <summary>
    /// BOX is the only member, so it is the only case Create and ChangeBoxColliderSettings act on.
    /// </summary>
    BOX,
}

[AddComponentMenu("Scripts/Gameplay Components/Dynamic Collider")]
public class DynamicCollider : MonoBehaviour
{
    // Inspector
    public EDynamicColliderType m_ColliderType = EDynamicColliderType.BOX;
    
    /// <summary>
    /// Set true only at the end of a successful Create. It blocks a second Create and lets the
    /// settings change go ahead.
    /// </summary>
    protected bool m_bCreated = false;
    protected GameObject m_DynamicColliderGO;
    protected Collider m_Collider;
    /// <summary>
    /// True only during the SendMessage in OnCollision, so HasCollision returns true only when an
    /// OnDynamicCollision receiver calls it during that dispatch.
    /// </summary>
    protected bool m_bCollisionFlag = false;
    protected DynamicColliderListener m_Listener;

    private void Start()
    {

    }

    private void Update()
    {
        if (!m_bCreated)
            return;
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // GENERAL
    ///////////////////////////////////////////////////////////////////////////////////////////////////

    public void Create(EDynamicColliderType _eType)
    {
        // A repeat call logs and leaves the existing child and listener untouched.
        if (m_bCreated)
        {
            DebugTools.LogError("This DynamicCollider is already created");
            return;
        }

        m_ColliderType = _eType;
        
        if (_eType == EDynamicColliderType.BOX)
        {
            m_DynamicColliderGO = new GameObject(this.name + "_DynamicCollider");
            if (m_DynamicColliderGO != null)
            {
                m_DynamicColliderGO.layer = LayerMask.NameToLayer("DynamicCollider");
                m_DynamicColliderGO.tag = this.transform.tag;

                // Transform
                m_DynamicColliderGO.transform.position = this.transform.position;
                m_DynamicColliderGO.transform.rotation = this.transform.rotation;
                m_DynamicColliderGO.transform.localScale = this.transform.localScale;
                // World pose and scale are copied first. Assigning the parent keeps world values,
                // so the child ends up exactly over the owner.
                m_DynamicColliderGO.transform.parent = this.transform;

                // Kept as Collider and cast back to BoxCollider in ChangeBoxColliderSettings.
                m_Collider = m_DynamicColliderGO.AddComponent<BoxCollider>();

                // The listener is inside here to center it up with the collider
                m_Listener = m_DynamicColliderGO.AddComponent<DynamicColliderListener>();
                if (m_Listener != null)
                {
                    m_Listener.Link(this);
                }

                m_bCreated = true;
                DebugTools.LogInfo("DynamicCollider created!");
            }
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // COLLIDERS' SETTINGS
    ///////////////////////////////////////////////////////////////////////////////////////////////////

    public void ChangeBoxColliderSettings(DynamicColliderSettings _settings)
    {
        DebugTools.Assert(_settings != null, "(DynamicCollider) ERROR!: Settings is null");
        DebugTools.Assert(m_DynamicColliderGO != null, "(DynamicCollider) ERROR!: Call Create() before this!");

        // Passes the child's current position, so only center and size change.
        ChangeBoxColliderSettings(_settings.Center, _settings.Size, m_DynamicColliderGO.transform.position);
    }

    public void ChangeBoxColliderSettings(DynamicColliderSettings _settings, Vector3 _vPosition)
    {
        DebugTools.Assert(_settings != null, "(DynamicCollider) ERROR!: Settings is null");
        DebugTools.Assert(m_DynamicColliderGO != null, "(DynamicCollider) ERROR!: Call Create() before this!");

        ChangeBoxColliderSettings(_settings.Center, _settings.Size, _vPosition);
    }

    public void ChangeBoxColliderSettings(Vector3 _vCenter, Vector3 _vSize)
    {
        DebugTools.Assert(m_DynamicColliderGO != null, "(DynamicCollider) ERROR!: Call Create() before this!");

        ChangeBoxColliderSettings(_vCenter, _vSize, m_DynamicColliderGO.transform.position);
    }

    public void ChangeBoxColliderSettings(Vector3 _vCenter, Vector3 _vSize, Vector3 _vPosition)
    {
        if (!m_bCreated)
        {
            DebugTools.LogError("DynamicCollider must be created before using it");
            return;
        }

        // Unreachable after Create unless the collider was destroyed; the change is then silently
        // skipped.
        if (m_Collider == null)
            return;

        if (m_ColliderType == EDynamicColliderType.BOX)
        {
            // The cast holds because Create adds a BoxCollider for BOX.
            BoxCollider _BoxCollider = (BoxCollider)m_Collider;
            _BoxCollider.center = _vCenter;
            _BoxCollider.size = _vSize;

            // Center and size are in the child's local space, and the child's world scale equals
            // the owner's localScale. For example, owner scale (2,1,1) with size (1,1,1) gives a
            // box 2 wide on x.
            m_DynamicColliderGO.transform.position = _vPosition;
        }
    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // IDENTIFICATION
    ///////////////////////////////////////////////////////////////////////////////////////////////////

    public void OnCollision(GameObject _collidedGO)
    {
        DebugTools.LogInfo("On Collision");

        m_bCollisionFlag = true;

        // Send this object to all scripts attached to this game object
        SendMessage("OnDynamicCollision", _collidedGO, SendMessageOptions.DontRequireReceiver);

        // Cleared right after the synchronous SendMessage, so the flag never stays set between
        // frames.
        m_bCollisionFlag = false;
    }

    public void SetLayer(string _layerName)
    {
        // Needs Create first, since the child object does not exist before it.
        m_DynamicColliderGO.layer = LayerMask.NameToLayer(_layerName);
    }

    public bool HasCollision()
    {
        return m_bCollisionFlag;
    }
}

/// <summary>
/// Lives on the child object so it sits centred on the collider. It only relays collisions to the
/// linked DynamicCollider.
/// </summary>
public class DynamicColliderListener : MonoBehaviour
{
    protected DynamicCollider m_ParentScript = null;

    private void Start()
    {

    }

    ///////////////////////////////////////////////////////////////////////////////////////////////////
    // GENERAL
    ///////////////////////////////////////////////////////////////////////////////////////////////////

    public void Link(DynamicCollider _parentScript)
    {
        m_ParentScript = _parentScript;
    }

    public void OnCollision(GameObject _colliderGO)
    {
        // An unlinked listener asserts and drops the collision.
        DebugTools.Assert(m_ParentScript != null, "CAUTION! Parent Script is not linked!!!");

        if (m_ParentScript != null)
        {
            m_ParentScript.OnCollision(_colliderGO);
        }
    }
}
