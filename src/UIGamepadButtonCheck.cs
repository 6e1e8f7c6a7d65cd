/*
 * Shows its first child, or itself when no child is found, only while InputManager is loaded and
 * reports a gamepad enabled; the check runs every frame.
 */
using UnityEngine;

public class UIGamepadButtonCheck : MonoBehaviour {
	
	private GameObject	m_Children;
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () {
	
		if (transform.GetChild(0) != null)
			m_Children = transform.GetChild(0).gameObject;
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		bool bEnabled = false;
		if (InputManager.isLoaded && InputManager.Instance.IsGamepadEnabled())
			bEnabled = true;
				
		// When a first child exists only that child is toggled, so this object stays active.
		NGUITools.SetActive((m_Children == null) ? gameObject : m_Children, bEnabled);
	}
}
