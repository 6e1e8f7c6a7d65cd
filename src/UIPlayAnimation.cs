/*
 * Plays this object's default animation once, m_DelayTime seconds after Start; a delay of zero or
 * less plays it on the first Update.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Play Animation")]
public class UIPlayAnimation : MonoBehaviour {
	
	public float m_DelayTime	= 0f;
	private float m_fTimer		= 0f;
	private bool  m_bPlayed		= false;
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () {
		m_fTimer 		= m_DelayTime;
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (m_fTimer > 0)
		{
			m_fTimer -= Time.deltaTime;
		}
		else if (!m_bPlayed)
		{
			animation.Play();
			// The flag keeps the animation from restarting every frame after the delay.
			m_bPlayed	= true;
		}
	}
}
