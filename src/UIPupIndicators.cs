/*
 * Every frame, pairs each child UIOutsideScreenIndicator with the shiny pup at the same index. An
 * indicator is active and aimed at its pup while that pup exists and isn't rescued; otherwise it
 * is deactivated, so surplus indicators stay hidden.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPupIndicators : MonoBehaviour {
	
	private List<UIOutsideScreenIndicator>	m_vIndicators;
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		UIOutsideScreenIndicator[] indicators = GetComponentsInChildren<UIOutsideScreenIndicator>();
		m_vIndicators = new List<UIOutsideScreenIndicator>(indicators);
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (!World.isLoaded)
			return;
		
		if (m_vIndicators == null)
			return;
		
		// Get pups
		Pup[] pups = World.Instance.GetShinyPups();
		
		// Update indicator
		for (int i = 0; i < m_vIndicators.Count; i++)
		{
			// Rescuing a pup hides its indicator on the next frame.
			if (i < pups.Length && !pups[i].IsRescued())
			{
				m_vIndicators[i].gameObject.SetActiveRecursively(true);
				m_vIndicators[i].SetTarget(pups[i].gameObject);
			}
			else
			{
				m_vIndicators[i].gameObject.SetActiveRecursively(false);
			}
		}
	}
}
