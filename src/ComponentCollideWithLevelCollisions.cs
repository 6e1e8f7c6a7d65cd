/*
 * Each frame, casts a ray from the object's position along the way it moved since the previous
 * frame. Hits on the "LevelCollisions" layer, and on the "DynamicCollider" layer if enabled, are
 * sent as messages with the hit info. The stored last position is updated after the casts and set
 * again on OnReset, so a respawn jump is not read as movement.
 */
using UnityEngine;

[RequireComponent( typeof( ComponentCore ) )]
[AddComponentMenu( "Scripts/Logical Components/Collide With Level Collisions" )]
public class ComponentCollideWithLevelCollisions : MonoBehaviour 
{
    public bool            m_CheckDynamicCollisions = true;
    public float           m_CheckDistance = 4.0f;

    private Vector3        m_vLastPosition = Vector3.zero;

	void Start () 
    {
        m_vLastPosition = transform.position;
	}

    void Update()
    {
        // The direction is this frame's displacement; if the object has not moved, normalized
        // yields a zero vector.
        Ray collisionRaycast = new Ray( this.transform.position, ( transform.position - m_vLastPosition ).normalized );
        RaycastHit collisionRaycastHit;

        Debug.DrawRay( collisionRaycast.origin, collisionRaycast.direction * m_CheckDistance, Color.green );

        // Shifting 1 by the layer index builds a mask that tests that one layer only.
        if ( Physics.Raycast( collisionRaycast, out collisionRaycastHit, m_CheckDistance, 1 << LayerMask.NameToLayer( "LevelCollisions" ) ) )
        {
            SendMessage( "OnLevelCollision", collisionRaycastHit, SendMessageOptions.DontRequireReceiver );
        }

        if (  m_CheckDynamicCollisions && Physics.Raycast( collisionRaycast, out collisionRaycastHit, m_CheckDistance, 1 << LayerMask.NameToLayer( "DynamicCollider" ) ) )
        {
            SendMessage( "OnDynamicCollision", collisionRaycastHit, SendMessageOptions.DontRequireReceiver );
        }

        // Stored after both casts so next frame's direction reflects this frame's motion.
        m_vLastPosition = transform.position;
    }

    void OnReset()
    {
        m_vLastPosition = transform.position;
    }
}
