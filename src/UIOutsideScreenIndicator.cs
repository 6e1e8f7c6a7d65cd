/*
 * Places this indicator at its target's on-screen position each frame. It is hidden while the
 * target is on screen and pinned to the nearest edge while it is off. The target goes through the
 * main camera and this layer's UI camera, and the result is tested against the screen size in UI
 * units.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Outside Screen Indicator")]
public class UIOutsideScreenIndicator : MonoBehaviour {
	
	private GameObject 	m_Target;
	private Camera		m_uiCamera;
	private UIRoot 		mRoot;
	private float		m_fInitialScale;

	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		m_uiCamera  			= NGUITools.FindCameraForLayer(gameObject.layer);
		mRoot 					= NGUITools.FindInParents<UIRoot>(gameObject);
		m_fInitialScale	= transform.localScale.x;
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (m_Target == null || m_uiCamera == null || mRoot == null)
			return;
		
		Rect screenSize = m_uiCamera.pixelRect;
		float width  	= screenSize.width;
		float height	= screenSize.height;
		
		// Constrain the relative rect to always be on-screen
		if (mRoot != null && !mRoot.automatic && height > 1f)
		{
			// A manual-height root works in virtual units: a 1536-pixel-high screen with
			// manualHeight 768 gives scale 0.5, so a 2048-pixel width becomes 1024.
			float scale = mRoot.manualHeight / height;
			width  *= scale;
			height *= scale;
		}
		
		Vector3 screenAbsolutePos = Camera.mainCamera.WorldToViewportPoint(m_Target.transform.position);
		Vector3 screenRelativePos = m_uiCamera.ViewportToWorldPoint(screenAbsolutePos);
		screenRelativePos.z = 0;
		transform.position = new Vector3(screenRelativePos.x, screenRelativePos.y, 0);
		
		Vector3 pos = transform.localPosition;
		if (pos.x < 0f || pos.x > width || pos.y < 0f || pos.y > height)
		{
			// The clamp inset equals the starting x scale, keeping the whole icon on screen; a
			// point at x = -50 with inset 32 lands at 32.
			float borderX	= Mathf.Clamp(pos.x, m_fInitialScale, width-m_fInitialScale);
			float borderY	= Mathf.Clamp(pos.y, m_fInitialScale, height-m_fInitialScale);
			transform.localScale = new Vector3(m_fInitialScale, m_fInitialScale, 1);
			transform.localPosition = new Vector3(borderX, borderY, 0);
			
		}
		else
		{
			// Shrinking instead of deactivating keeps Update running, so the indicator can
			// reappear.
			transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	public void SetTarget(GameObject _target)
	{
		m_Target = _target;
	}
}
