/*
 * Points the first UIOutsideScreenIndicator among its children at the world's end plant port, once
 * at Start; with no World loaded or no indicator, nothing is set.
 */
using UnityEngine;

public class UIPlantIndicator : MonoBehaviour {
	
	private UIOutsideScreenIndicator	m_UIIndicator;
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		m_UIIndicator = GetComponentInChildren<UIOutsideScreenIndicator>();
		
		if (World.isLoaded && m_UIIndicator != null)
			m_UIIndicator.SetTarget(World.Instance.GetEndPlantPort());
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () {
	}
}
