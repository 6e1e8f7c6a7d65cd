/*
 * Lists every level name from GlobalManager as immediate-mode GUI buttons, three full-width ones
 * at a time starting at m_iLevelIndex; clicking one loads that scene by name.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class MenuDebug : MonoBehaviour 
{
   private int m_iLevelIndex = 0;
   List<String> m_vLevels = new List<string>();
   
   // Use this for initialization
	void Start () 
   {
      foreach (string tmpLevel in GlobalManager.Instance.GetLevels())
      {
         m_vLevels.Add(tmpLevel);
      }
	}
	
	// Update is called once per frame
	void Update () 
   {

	}
   
   void OnGUI()
   {
      int tmpButtonIndex = 0;
      for (int tmpLevelIndex = m_iLevelIndex; tmpLevelIndex < (m_iLevelIndex + 3); ++tmpLevelIndex)
      {

         // Near the end fewer buttons draw; with 7 levels and index 6 only one appears.
         if (tmpLevelIndex >= m_vLevels.Count)
            break;
         
         if(GUI.Button( new Rect( 10, 10 + (70 * tmpButtonIndex), Screen.width - 20, 60), m_vLevels[tmpLevelIndex]))
         {
            Application.LoadLevel(m_vLevels[tmpLevelIndex]); 
         }
         
         tmpButtonIndex +=1;
      }
      
      // The arrow buttons step the start index by one, wrapping between 0 and the last index.
      if(GUI.Button( new Rect( 10, 240, 40, 60), "<"))
      {
         if (m_iLevelIndex == 0)
            m_iLevelIndex = m_vLevels.Count - 1;
         else
            m_iLevelIndex--;
      }
      
      if(GUI.Button( new Rect( Screen.width - 50, 240, 40, 60), ">"))
      {
         if (m_iLevelIndex == (m_vLevels.Count - 1))
            m_iLevelIndex = 0;
         else
            m_iLevelIndex++;
      }
   }

}
