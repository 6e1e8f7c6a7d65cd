/*
 * Holds one slide's settings in inspector fields that are exposed through read-only properties.
 * Video2DManager finds it on a child named "VideoScene" plus an index and reads it when showing
 * that slide.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Video 2D System/Video 2D Scene")]
public class Video2DScene : MonoBehaviour 
{
	
	public Material m_Image;
	
	public bool m_UseImageRotation;
	
	public string m_TextKey = string.Empty;
	public bool m_DoNotTranslate ;
	
	public AudioClip m_Sound;
	public bool m_SoundLoop;
	
	public GameObject[] m_Prefabs;
		
	/// <summary>
	/// Seconds before the slide advances by itself; at zero or below it waits for input.
	/// </summary>
	public float m_SceneTime = -1;
	
	/// <summary>
	/// Read from the last slide only, checked in this order, with the main menu loaded when none is
	/// set.
	/// </summary>
	public bool m_GoToMainMenu;
	public bool m_GoToSplashScreen;
	public bool m_GoToCredits;
	
	public Material Image { get { return m_Image; } }
	
	public bool UseImageRotation { get { return m_UseImageRotation; }}
	
	public string TextKey { get { return m_TextKey; } }
	
	public bool DoNotTranslate { get { return m_DoNotTranslate; } }
	
	public AudioClip Sound { get { return m_Sound; } }
	
	public bool SoundLoop { get { return m_SoundLoop; } }
	
	public GameObject[] Prefabs { get { return m_Prefabs; } }
	
	public float SceneTime { get { return m_SceneTime; } }
	
	
	public bool GoToMainMenu { get { return m_GoToMainMenu; } }
	public bool GoToSplashScreen { get { return m_GoToSplashScreen; } }
	public bool GoToCredits { get { return m_GoToCredits; } }
	
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
