/*
 * Tracks the world-space bounds of the renderer of a particle system found on this object or,
 * failing that, on a child. The bounds are refreshed every LateUpdate, so they reflect that
 * frame's particles. Center and Size return the bounds adjusted by a caller-set offset and
 * per-axis scale, while GetBounds and the gizmo use the raw bounds.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Utils/Get Particle Bounds")]
public class GetParticleBounds : MonoBehaviour 
{	
	private ParticleSystem 	m_Particles;
	private Bounds			m_Bounds;
	private Vector3			m_Offset		= Vector3.zero;
	private Vector3 			m_Scale			= Vector3.one;
	
	// Getters
	public Vector3 Offset
	{
		get { return m_Offset; }
		set { m_Offset = value; }
	}
	
	public Vector3 Scale
	{
		get { return m_Scale; }
		set { m_Scale = value; }
	}
	
	public Vector3 Center
	{
		// Offset is added in world units when read; the stored bounds themselves are never moved.
		get { return (m_Bounds.center+m_Offset); }
	}
	
	public Vector3 Size
	{
		get 
		{ 
			// Scale multiplies each axis separately: size (2, 4, 1) with scale (0.5, 1, 2) gives
			// (1, 4, 2).
			Vector3 size = m_Bounds.size;
			size.x *= m_Scale.x;
			size.y *= m_Scale.y;
			size.z *= m_Scale.z;
			
			return size;
		}
	}

	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	private void Start () 
	{
		m_Particles = GetComponent<ParticleSystem>();
		// If there is no particle system in the main object, try in the children
		if (m_Particles == null)
			m_Particles = GetComponentInChildren<ParticleSystem>();
	}
	
	//--------------------------------------------------------------------------------------------------------
	private void LateUpdate()
	{
		m_Bounds = m_Particles.renderer.bounds;
	}

	//--------------------------------------------------------------------------------------------------------
	public Bounds GetBounds()
	{
		return m_Bounds;	
	}
	
	//--------------------------------------------------------------------------------------------------------
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireCube(m_Bounds.center, m_Bounds.size);
	}
}
