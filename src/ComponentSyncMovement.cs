/*
 * Makes a chain of segments follow its head. Each segment links to m_NextGO, toward the head, and
 * to m_PreviousGO, toward the tail; the head is the segment with no next. On its first Update,
 * each segment records its distance to the next as its rest distance, and the head offsets the
 * listed animation clips along the chain. Each LateUpdate, the head measures how far it moved
 * since the last frame and walks toward the tail, calling UpdatePosition on each segment with the
 * distance the segment ahead moved. Each segment may step toward its next and returns its own
 * movement.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Logical Components/Sync Movement")]
//----------------------------------------------------------------------------
// ComponentSyncMovement
//----------------------------------------------------------------------------
public class ComponentSyncMovement : MonoBehaviour
{
	public GameObject m_PreviousGO;
	
	public GameObject m_NextGO;

	public string[] m_DesynchronizeAnimation;

	public float m_AnimationDelayValue = 25;

	private float m_fBodyDistance;

	private ComponentSyncMovement m_PreviousScript;

	private ComponentSyncMovement m_NextScript;

	private Vector3 m_LastPosition = Vector3.zero;

	private Quaternion m_LastRotation = Quaternion.identity;

	private Vector3 m_NextDirection = Vector3.zero;

	private Animation m_Animation;

	private Transform m_Parent;

	private bool m_bLockPosition = false;
	
	private bool m_bLockRotation = false;

	private bool m_bCheckFirstUpdate = true;

	//----------------------------------------------------------------------------
	void Start()
	{		
		GetScriptsFromGO();
	
		m_LastPosition = transform.position;
		m_LastRotation = transform.localRotation;
		m_Animation = GetComponentInChildren<Animation>();
		m_Parent = transform.parent;
	}

	//----------------------------------------------------------------------------
	void Update()
	{
		if (m_bCheckFirstUpdate)
		{
			if (m_NextScript != null)
			{	
				// The rest spacing comes from the scene layout on the first frame, not from later
				// positions.
				m_fBodyDistance = Vector3.Distance(transform.position, m_NextScript.transform.position);
			}
			
			if (IsHead())
			{
				ComponentSyncMovement scriptIteration = m_PreviousScript;

				int iteration = 0;
				while (scriptIteration != null)
				{
					// Each segment gets a phase from its place behind the head; see
					// NormalizedTimeOfAnimation.
					scriptIteration.DesynchronizeAnimation(NormalizedTimeOfAnimation(iteration));
					scriptIteration = scriptIteration.GetPreviousScript();

					iteration++;
				}
			}

			m_bCheckFirstUpdate = false;
		}
	}

	//----------------------------------------------------------------------------
	void LateUpdate()
	{
		if (IsHead())
		{	
			// Nothing here moves the head; this only reads how far it went since the last
			// LateUpdate.
			float distToLastPosition = Vector3.Distance(m_LastPosition, transform.position);
			
			// Segments read their next segment's last position during the walk, but the head's is
			// updated only after it, so the first segment behind steers toward where the head was
			// on the previous frame.
			ComponentSyncMovement scriptIteration = m_PreviousScript;
			while(scriptIteration != null)
			{
				distToLastPosition = scriptIteration.UpdatePosition(distToLastPosition);
				scriptIteration = scriptIteration.GetPreviousScript();
			}

			// Update the last position and rotation
			m_LastPosition = transform.position;
			m_LastRotation = transform.localRotation;
		}
	}
	
	//------------------------------------------------------------------------------
	public float UpdatePosition(float _fDistance)
	{
		/// Update position and rotation
		if (m_NextScript != null)
		{	
			float currentBodyDistance = Vector3.Distance(transform.position, m_NextScript.transform.position);

			float diffDistance = currentBodyDistance - _fDistance;

            // Segments closer than their rest distance stay where they are.
            if (currentBodyDistance >= m_fBodyDistance)
			{
				// set next direction
				Vector3 nextDirection = (m_NextScript.GetLastPosition() - transform.position).normalized;

				// Step = current gap − distance passed in − rest distance. For example, a gap of
				// 2.0, 0.4 passed in and a rest distance of 1.0 move the segment 0.6 toward the
				// next segment's last position.
				Vector3 newPosition = transform.position + nextDirection * (diffDistance - m_fBodyDistance);

				// Locks skip writing the position or rotation, but the last position is still
				// updated below.
				if (!IsPositionLocked())
				{
					transform.position = newPosition;
				}
				if (!IsRotationLocked())
				{
					// Turns toward the next segment with a slerp fraction of 10·deltaTime, about
					// one sixth per frame at 60 fps.
					transform.localRotation = Quaternion.Slerp(transform.localRotation, 
                                                          Quaternion.LookRotation(nextDirection),
                                                          10 * Time.deltaTime);
                }
            }
        }

		float distToLastPosition = 0;   
        // update lastpositon and distance for next iteration
		distToLastPosition = Vector3.Distance(m_LastPosition, transform.position);
		m_LastPosition = transform.position;
		m_LastRotation = transform.localRotation;
        
		// Distance this segment moved this frame, passed in as _fDistance to the segment behind
		// it.
		return distToLastPosition;
	}

	//------------------------------------------------------------------------------
	/// Accessors
	//------------------------------------------------------------------------------
	public ComponentSyncMovement GetPreviousScript() 
	{ 
		return m_PreviousScript; 
	}
	
	//-----------------------------------------------------------------------------
	public ComponentSyncMovement GetNextScript() 
	{ 
		return m_NextScript; 
	}

	//-----------------------------------------------------------------------------
	public Vector3 GetLastPosition() 
	{ 
		return m_LastPosition; 
	}
	
	//-----------------------------------------------------------------------------
	public Quaternion GetLastRotation() 
	{ 
		return m_LastRotation; 
	}

	//-----------------------------------------------------------------------------
	public float GetBodyDistance()
	{ 
		return m_fBodyDistance; 
	}

	//-----------------------------------------------------------------------------
	public void DesynchronizeAnimation(float _normalizeTime)
	{
		// If a name list is set, an Animation must exist in this object or its children.
		if (m_DesynchronizeAnimation != null)
		{
			List<string> animations = new List<string>(m_DesynchronizeAnimation);
			foreach(AnimationState anim in m_Animation)
			{
				if (animations.Contains(anim.name))
				{
					m_Animation[anim.name].normalizedTime = _normalizeTime;
				}
			}
		}
	}
	
	//-----------------------------------------------------------------------------
	public int NumberOfChildren()
	{
		// Requires the parent recorded in Start, and counts that parent's children, not the chain.
		return m_Parent.GetChildCount();
	}
	
	/// Understand the link between scripts, set the correct scripts reference
	//-----------------------------------------------------------------------------
	public void GetScriptsFromGO()
	{
		if(m_PreviousGO != null)
		{
			m_PreviousScript   = m_PreviousGO.GetComponent<ComponentSyncMovement>();
		}

		if(m_NextGO != null)
		{
			m_NextScript = m_NextGO.GetComponent<ComponentSyncMovement>();
		}
	}

	// mutators
	//----------------------------------------------------------------------------
	public void SetBodyDistance(float _fDistance) 
	{ 
		m_fBodyDistance = _fDistance; 
	}

	//----------------------------------------------------------------------------
	public void SetLock(bool _bPosition, bool _bRotation)
	{
		m_bLockPosition = _bPosition;
		m_bLockRotation = _bRotation;		
	}
	
	//----------------------------------------------------------------------------
	public bool IsPositionLocked() 
	{ 
		return m_bLockPosition;
	}
	
	//----------------------------------------------------------------------------
	public bool IsRotationLocked() 
	{ 
		return m_bLockRotation;
	}
	
	//------------------------------------------------------------------------------
	/// Privates
	//------------------------------------------------------------------------------	
	private float NormalizedTimeOfAnimation(int _number)
	{
		// With the default value of 25, segments 0–9 behind the head get phases 0, 0.04 … 0.36,
		// and the 11th segment starts again at 0.
		float normalizedTime = (_number % 10) / m_AnimationDelayValue;
		
		return normalizedTime;
	}
	
	//-----------------------------------------------------------------------------
	private bool IsHead()
	{
		// Only a missing m_NextGO makes a head; a next object without this component does not.
		return m_NextGO == null;
	}
}
