/*
 * Scrolls a tiled sprite endlessly. Each frame it moves by m_Speed and stretches one axis by how
 * far it has moved from its starting local position. Once that distance reaches the starting size,
 * position and scale snap back.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Tiled Infinite Scroll")]
public class UITiledInfiniteScroll : MonoBehaviour {
	
	public Vector3 	m_Speed;
	public bool		m_Vertical;
	
	private Vector3 	m_vSize;
	private Vector3		m_vOffset;
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Awake () 
	{
		m_vSize 	= transform.localScale;
		m_vOffset 	= transform.localPosition;
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		transform.position += m_Speed*Time.deltaTime;
		
		Vector3 scale 	 = transform.localScale;
		float fOffsetX   = m_vOffset.x - transform.localPosition.x;
		float fOffsetY   = m_vOffset.y - transform.localPosition.y;
		if (!m_Vertical)
		{
			// With a starting x size of 100 and a move 30 units left of the start, fOffsetX is 30
			// and the scale becomes 130; at 100 units it resets.
			scale.x	= m_vSize.x + fOffsetX;
		}
		else
		{
			scale.y	= m_vSize.y + fOffsetY;
		}
		
		transform.localScale =  scale;
		
		if (!m_Vertical)
		{
			if (Mathf.Abs(fOffsetX) >= Mathf.Abs(m_vSize.x))
			{
				transform.localPosition = m_vOffset;
				transform.localScale = m_vSize;
			}
		}
		else
		{
			if (Mathf.Abs(fOffsetY) >= Mathf.Abs(m_vSize.y))
			{
				transform.localPosition = m_vOffset;
				transform.localScale = m_vSize;
			}
		}
	}
}
