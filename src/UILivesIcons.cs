/*
 * Mirrors the player's life count on heart sprites. Start collects the UISprite children whose
 * names start with "Live", in child order. Each Update shows the first Lives of them full and the
 * rest empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class UILivesIcons : MonoBehaviour {
	
	private List<UISprite> 	m_vLivesIcons 	= new List<UISprite>();
	private PlayerControl	m_PlayerScript	= null;

	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		// Get child for Live Icons
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child != null && child.name.StartsWith("Live"))
			{
				UISprite liveIcon = child.GetComponent<UISprite>();
				if (liveIcon != null)
					m_vLivesIcons.Add(liveIcon);
			}
		}
		
		// Get player script
		m_PlayerScript = World.Instance.GetPlayerScript();
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (m_PlayerScript == null)
			return;
		
		for (int i = 0; i < m_vLivesIcons.Count; i++)
		{
			// With Lives at 2 and three icons, icons 0 and 1 show "Heart" and icon 2 shows
			// "EmptyHeart"; a count of zero or less empties them all.
			if (i >= m_PlayerScript.Lives)
			{
				m_vLivesIcons[i].spriteName = "EmptyHeart";
			}
			else
			{
				m_vLivesIcons[i].spriteName = "Heart";
			}
		}
	}
}
