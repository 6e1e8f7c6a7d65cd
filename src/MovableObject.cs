/*
 * Makes a rigidbody box that the player can push. On a dynamic collision while the box is nearly
 * at rest, it plays a hit sound. If the contact is a player, it pushes the box along x away from
 * the player's side. If the contact is on the DynamicCollider layer, it forwards the hit to that
 * object's listener. Each frame, Update sets the speed of a looping animation from the body's
 * velocity and reverses it when the box moves toward negative x. Start must run before any
 * collision arrives, because it fetches the rigidbody and box collider those handlers use, copies
 * the box into an added DynamicCollider and registers with World. CheckCrush lets other code ask
 * whether a point is inside crush range while the box moves.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Movable Object")]
public class MovableObject : MonoBehaviour
{
	/// <summary>
	/// This divides the box width for the side test. A 10-unit-wide box gives a 1-unit dead zone on
	/// each side of its centre, where a player's contact pushes nothing.
	/// </summary>
	const float CHECK_X = 10.0f;

	private Rigidbody m_RigidBody;
	private BoxCollider m_BoxCollider;

	public float m_Force = 200.0f;
	public float m_AnimationSpeedPercentage = 1.0f;

	private DynamicCollider m_DynamicCollider;
	private AnimationState m_AnimationState = null;

	public float m_CrushDistance = 1.0f;
	public float m_MinimumSecuirtyForce = 2.0f;

	private SoundSource m_SoundSource;

	// Use this for initialization
	void Start()
	{
		m_DynamicCollider = gameObject.AddComponent<DynamicCollider>();

		m_RigidBody = GetComponent<Rigidbody>();
		m_BoxCollider = GetComponent<BoxCollider>();

		m_DynamicCollider.Create(EDynamicColliderType.BOX);

		m_DynamicCollider.ChangeBoxColliderSettings(m_BoxCollider.center, m_BoxCollider.size);

		// Set animation to loop forever
		if(animation != null)
		{
			foreach(AnimationState state in animation)
			{
				state.wrapMode = WrapMode.Loop;

				// Only the last enumerated state is kept, so speed control in Update acts on that
				// one clip.
				m_AnimationState = state;
			}
		}

		World.Instance.RegisterMovableObject(this);

		m_SoundSource = GetComponent<SoundSource>();
	}
	
	// Update is called once per frame
	void Update()
	{
		// Set animation speed and direction!
		if(animation != null && animation.GetClipCount() > 0 && m_AnimationState != null)
		{
			if(m_RigidBody.velocity.magnitude > 0.01f)
			{
				// Check if animation is playing
				if(!animation.isPlaying)
				{
					animation.Play();
				}

				// Example: a velocity of (-3,0,0) has magnitude 3, which is capped to 2, then
				// becomes -2 because x is negative, and is then scaled by the percentage.
				float animation_speed = Mathf.Clamp(m_RigidBody.velocity.magnitude, 0.0f, 2.0f);

				// Reverse if moving backwards
				if(m_RigidBody.velocity.x < 0.0f)
				{
					animation_speed *= -1.0f;
				}

				m_AnimationState.speed = animation_speed * m_AnimationSpeedPercentage;
			}
			else
			{
				// Stop animation
				m_AnimationState.speed = 0.0f;
			}
		}
	}

	void OnDynamicCollision(RaycastHit _rayHit)
	{
		// Check if the Gameobject exists
		if(_rayHit.collider != null && _rayHit.collider.gameObject != null)
		{
			OnDynamicCollision(_rayHit.collider.gameObject);
		}
	}
	
	void OnDynamicCollision(GameObject _colliderGO)
	{
		// Don't push when object is already moving
		if(m_RigidBody.velocity.magnitude > m_MinimumSecuirtyForce)
		{
			return;
		}

		DebugTools.LogInfo("Collided with: " + _colliderGO.name);

		if(m_SoundSource != null)
		{
			m_SoundSource.PlaySoundFromList("Hit");
		}

		if(_colliderGO.tag.CompareTo("Player") == 0)
		{
			bool left_side = (_colliderGO.transform.position.x <= transform.position.x - m_BoxCollider.bounds.size.x / CHECK_X);
			bool right_side = (_colliderGO.transform.position.x >= transform.position.x + m_BoxCollider.bounds.size.x / CHECK_X);

			if(left_side)
			{
				// A player at or left of the left edge pushes toward +x, away from themselves; the
				// right side mirrors this.
				m_RigidBody.AddForce(m_Force, 0, 0);
			}
			else if(right_side)
			{
				m_RigidBody.AddForce(-m_Force, 0, 0);
			}
		}
		else if(_colliderGO.layer == LayerMask.NameToLayer("DynamicCollider"))
		{
			DynamicColliderListener listener = _colliderGO.GetComponent<DynamicColliderListener>();

			if(listener != null)
			{
				listener.OnCollision(gameObject);
			}
		}
	}

	void OnDrawGizmos()
	{
		if(m_BoxCollider != null)
		{
			Gizmos.color = Color.yellow;

			// Check shapes
			Gizmos.DrawCube(new Vector3(transform.position.x - m_BoxCollider.bounds.size.x / CHECK_X, transform.position.y, transform.position.z), Vector3.one);
			Gizmos.DrawCube(new Vector3(transform.position.x + m_BoxCollider.bounds.size.x / CHECK_X, transform.position.y, transform.position.z), Vector3.one);
		}

		if(m_CrushDistance > 0)
		{
			Gizmos.color = Color.red;
			
			Gizmos.DrawWireSphere(transform.position, m_CrushDistance);
		}
	}

	/// <summary>
	/// Check if the moving object is close enough to the given position to crush
	/// </summary>
	/// <returns><c>true</c> if it crush by distance; otherwise, <c>false</c>.</returns>
	/// <param name="_vCheckPosition">_v check position.</param>
	public bool CheckCrush(Vector3 _vCheckPosition)
	{
		if(m_CrushDistance > 0)
		{
			if(m_RigidBody.velocity.magnitude > 0.1f)
			{
				// A crush needs a speed above 0.1 and a distance strictly below the radius; a
				// non-positive radius turns crushing off.
				return (Vector3.Distance(_vCheckPosition, transform.position) < m_CrushDistance);
			}
		}
		return false;
	}

	void OnCollisionEnter(Collision _Collision)
	{
		if(_Collision.transform.gameObject.layer == LayerMask.NameToLayer("LevelCollisions"))
		{
			if(m_SoundSource != null)
			{
				m_SoundSource.PlaySoundFromList("HitGround");
			}
		}
	}
}
