/*
 * Draws a two-point line between the Start and End objects using a LineRenderer added when the web
 * is created, and moves both ends to follow those objects every frame.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Spiderweb")]
public class Spiderweb : MonoBehaviour
{
	public Material m_Material;
	public GameObject m_Start;
	public GameObject m_End;
	public float m_Width = 4.0f;
	
	private LineRenderer m_LineRenderer;
	
	void Start()
	{
		Create();
	}
	
	void Update()
	{
		if(m_LineRenderer == null || m_Start == null || m_End == null)
		{
			return;
		}
		
		m_LineRenderer.SetPosition(0, m_Start.transform.position);
		m_LineRenderer.SetPosition(1, m_End.transform.position);
	}

	/// <summary>
	/// Replaces both endpoints, then builds the line again; if either endpoint is null, it only
	/// logs a message.
	/// </summary>
	public void Create(GameObject _startGO, GameObject _endGO)
	{
		m_Start = _startGO;
		m_End = _endGO;

		Create();
	}

	public void Create()
	{
		if(m_Start != null && m_End != null)
		{
			// A second call on the same object keeps the LineRenderer the first one added.
			if(m_LineRenderer == null)
				m_LineRenderer = gameObject.AddComponent<LineRenderer>();
			
			// Without a material, the renderer is added here but its material, vertex count,
			// positions and width are not set.
			if(m_LineRenderer != null && m_Material != null)
			{
				m_LineRenderer.material = m_Material;
				
				m_LineRenderer.SetVertexCount(2);
				
				m_LineRenderer.SetPosition(0, m_Start.transform.position);
				m_LineRenderer.SetPosition(1, m_End.transform.position);
				
				m_LineRenderer.SetWidth(m_Width, m_Width);
			}
		}
		else
		{
			DebugTools.LogInfo("ERROR: Spiderweb needs Start and End GameObjects!");
		}
	}
}
