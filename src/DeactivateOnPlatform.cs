/*
 * Deactivates its GameObject and all its children in Start when the running platform matches a
 * ticked flag. The Windows and OSX flags also match their editors, so ticking one hides the object
 * while testing in that editor too.
 */
using UnityEngine;


public class DeactivateOnPlatform : MonoBehaviour 
{
	public bool m_Android;
	public bool m_IOS;
	public bool m_Windows;
	public bool m_OSX;

	public bool m_AndroidGooglePlay;
	public bool m_AndroidAmazon;
	public bool m_AndroidSamsung;
	public bool m_AndroidUnitedJapan;

	public bool m_Windows8;
	public bool m_Windows8ARM;
	public bool m_WindowsPhone8;
	
	// Use this for initialization
	void Start () 
	{
		// m_Windows8 covers both the x64 and x86 Metro players, while ARM Metro matches only
		// m_Windows8ARM.
		if (Application.platform == RuntimePlatform.Android && m_Android ||
			Application.platform == RuntimePlatform.IPhonePlayer && m_IOS ||
			Application.platform == RuntimePlatform.WindowsPlayer && m_Windows ||
			Application.platform == RuntimePlatform.WindowsEditor && m_Windows ||
			Application.platform == RuntimePlatform.OSXPlayer && m_OSX ||
			Application.platform == RuntimePlatform.OSXEditor && m_OSX ||
			Application.platform == RuntimePlatform.MetroPlayerX64 && m_Windows8 ||
			Application.platform == RuntimePlatform.MetroPlayerX86 && m_Windows8 ||
			Application.platform == RuntimePlatform.MetroPlayerARM && m_Windows8ARM ||
			Application.platform == RuntimePlatform.WP8Player && m_WindowsPhone8) //Are we in one of the 'specified' platforms?
		{
			// On Android a ticked m_Android is not enough: m_AndroidGooglePlay must also be
			// ticked, or the object stays active.
			if(Application.platform == RuntimePlatform.Android)
			{
				if(m_AndroidGooglePlay)
				{
					gameObject.SetActiveRecursively(false);
				}
			}
			else
			{
				gameObject.SetActiveRecursively(false);
			}
		}
	}
}
