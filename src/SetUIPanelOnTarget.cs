/*
 * Keeps this UI object over a world object every LateUpdate. The target is projected through the
 * main camera into viewport space, then back out through the UI camera that renders this layer.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Set Panel On Target")]
public class SetUIPanelOnTarget : MonoBehaviour 
{
	public GameObject	m_GameObjectToFollow;
	public Vector3		m_Offset = Vector3.zero;
	
	private Camera 		m_GameCamera;
	private Camera 		m_UICamera;

	//--------------------------------------------------------------------------------------------------------
	private void Start()
	{
		// Start replaces any target set earlier with the object tagged PlantPort, so SetTarget
		// only sticks when called after Start.
		m_GameObjectToFollow = GameObject.FindGameObjectWithTag("PlantPort");
		m_GameCamera 		 = Camera.mainCamera;
		m_UICamera    		 = NGUITools.FindCameraForLayer(this.gameObject.layer);
	}
	
	//--------------------------------------------------------------------------------------------------------
	private void LateUpdate()
	{
		// If there is no target, just return
		if (m_GameObjectToFollow == null)
			return;
		// Where is the game object on-screen?
		Vector3 screenAbsolutePos = m_GameCamera.WorldToViewportPoint(m_GameObjectToFollow.transform.position);
		// Convert position from screen to UI
		Vector3 screenRelativePos = m_UICamera.ViewportToWorldPoint(screenAbsolutePos);
	
		// The offset is applied in the UI camera's world units, after the conversion.
		screenRelativePos += m_Offset;

		// Depth is flattened to 0 so the panel sits on the UI plane whatever the target's
		// distance.
		screenRelativePos.z = 0;
		transform.position = screenRelativePos;
	}

	//--------------------------------------------------------------------------------------------------------
	public void SetTarget(GameObject _gameObject)
	{
		m_GameObjectToFollow = _gameObject;		
	}

	//--------------------------------------------------------------------------------------------------------
	public void SetOffset(Vector3 _vOffset)
	{
		m_Offset = _vOffset;		
	}
}
