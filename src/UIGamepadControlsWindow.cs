/*
 * Every frame, picks the controls image that matches the gamepad type and loads it from Resources
 * into this object's UITexture. The texture is hidden when no gamepad is enabled or InputManager
 * isn't loaded.
 */
using UnityEngine;

public class UIGamepadControlsWindow : MonoBehaviour {

	private UITexture	m_UITexture;
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		m_UITexture = GetComponent<UITexture>();
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (m_UITexture != null)
		{
			if (InputManager.isLoaded && InputManager.Instance.IsGamepadEnabled())
			{
				string strTexture = string.Empty;
				switch (InputManager.Instance.GetGamepadType())
				{
					case InputManager.EInputGamepadType.MOGA_POCKET: 	strTexture = "Textures/MogaPocketControls"; break;						
					case InputManager.EInputGamepadType.MOGA_PRO: 		strTexture = "Textures/MogaProControls"; 	break;						
					// Any gamepad type other than the two MOGA ones falls back to the 360 image.
					default: 											strTexture = "Textures/360"; 				break;
				}
			
				if (!string.IsNullOrEmpty(strTexture))
				{
					m_UITexture.enabled = true;
					// The load runs every frame while a gamepad is enabled, so a change of gamepad
					// type shows on the next frame.
					m_UITexture.mainTexture = (Texture)Resources.Load(strTexture);
				}
			}
			else
			{
				m_UITexture.enabled = false;
			}
		}
	}
}
