/*
 * Shows the level's pup tally as a row of icons. Start hides the icons beyond the required count,
 * sizes the background to that count and moves the parent off to the left. Update slides the
 * parent back and reveals the icons with an appear animation. It also colours rescued and lost
 * pups and flashes the background once the remaining pups no longer exceed the requirement. Update
 * does nothing while "PupList-MoveToCorner" plays.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIPupIcons : MonoBehaviour 
{
	
	private bool 			m_bHasBGRelocated;
	private Transform		m_Background;
	private UISprite		m_BackgroundSprite;
	private List<UISprite> 	m_vPupIcons = new List<UISprite>();
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		// Remove pups above the group
		int iCount = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			Transform child = transform.GetChild(i);
			if (child != null && child.name.StartsWith("Pup"))
			{
				// Check if it's necessary to hide this pup
				if (iCount >= World.Instance.GetMinimumPupsToRescue())
					child.localScale = new Vector3(0.001f, 0.001f, 0.001f);
				
				// Get sprite
				UISprite pupIcon = child.GetComponent<UISprite>();
				if (pupIcon != null)
					m_vPupIcons.Add(pupIcon);
				
				iCount++;
			}
		}
		
		// Find and save reference to background
		m_Background = transform.FindChild("Background");
		if (m_Background != null)
		{
			m_BackgroundSprite = m_Background.GetComponent<UISprite>();
			// We need to relocate the parent
			float scaleX 	= 0.001f;
			float posX		= 0;
			float posY		= 0;
			int iPupCount = World.Instance.GetMinimumPupsToRescue();
			// Each required count from 1 to 10 picks its own background width and x position; any
			// other count leaves the background at 0.001 width.
			if (iPupCount == 1) {
				scaleX = 0.209f;
				posX = -0.791f;
				posY = 240f;
			} else if(iPupCount == 2) {
				scaleX = 0.359f;
				posX = -0.791f;
				posY = 200f;
			} else if(iPupCount == 3) {
				scaleX = 0.518f;
				posX = -0.791f;
				posY = 160f;
			} else if(iPupCount == 4) {
				scaleX = 0.667f;
				posX = -0.791f;
				posY = 120f;
			} else if(iPupCount == 5) {
				scaleX = 0.818f;
				posX = -0.791f;
				posY = 80f;
			} else if(iPupCount == 6) {
				scaleX = 0.972f;
				posX = -0.791f;
				posY = 40f;
			} else if(iPupCount == 7) {
				scaleX = 1.13f;
				posX = -0.791f;
				posY = 0f;
			} else if(iPupCount == 8) {
				scaleX = 1.29f;
				posX = -0.791f;
				posY = -40f;
			} else if(iPupCount == 9) {
				scaleX = 1.437f;
				posX = -0.791f;
				posY = -80f;
			} else if(iPupCount == 10) {
				scaleX = 1.618f;
				posX = -0.791f;
				posY = -120f;
			}
			
			m_Background.localScale = new Vector3(scaleX, m_Background.localScale.y, m_Background.localScale.z);
			m_Background.localPosition  = new Vector3(posX, m_Background.localPosition.y, m_Background.localPosition.z);
			// The parent starts 1000 units to the left, and Update eases it back to x = 0.
			transform.parent.localPosition = new Vector3(-1000, 0, 0);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (!World.isLoaded)
			return;
		
		// Get number of pups on the scene
		int iNumberOfPups = World.Instance.GetTotalPups();
		
		if (!animation.IsPlaying("PupList-MoveToCorner"))
		{
			for (int i = 0; i < iNumberOfPups; i++)
			{
				// Only the first icon that is still shrunk plays its appear animation; the break
				// makes later icons wait until it grows past 0.1.
				if (m_vPupIcons[i].transform.localScale.x <= 0.1f)
				{
					m_vPupIcons[i].animation.Play("PupList-PupAppear");
					break;
				}
				
				if (i < World.Instance.GetRescuedPups())
				{
					m_vPupIcons[i].spriteName = "PupGreen";
				}
				else if (iNumberOfPups - i <= World.Instance.GetLostPups())
				{
					m_vPupIcons[i].spriteName = "PupRed";
				}
			}
			
			// If there are not enough pups remaining to complete the objective, change background's texture to warn this
			if (m_BackgroundSprite != null)
			{
				// With 3 required, 5 pups and 2 lost, the condition holds and the sprite
				// alternates every 15 frames between normal and red.
				if (World.Instance.GetMinimumPupsToRescue() >= (iNumberOfPups - World.Instance.GetLostPups()))
				{
					if (Time.frameCount % 30 >= 15)
					{
						m_BackgroundSprite.spriteName = "BackgroundPupsIngame";
					}
					else
					{
						m_BackgroundSprite.spriteName = "BackgroundPupsIngameRed";
					}
				}
			}
			
			Vector3 tmp = transform.parent.localPosition;
			// Each frame closes 4 * deltaTime of the remaining distance: from -1000 with deltaTime
			// 0.02, the parent moves to -920.
			tmp.x += (0.0f - tmp.x)*4.0f*Time.deltaTime;
			transform.parent.localPosition = tmp;
		}
	}
}
