/*
 * Plays a slideshow built from child objects named "VideoScene" plus an index, each carrying a
 * Video2DScene whose image, text, sound and prefabs are shown in turn. ChangeScene always loads
 * the child at the current index plus one and then increments, so the first call from Start shows
 * VideoScene0. Scenes advance when a positive scene timer runs out or on gamepad Button0, and
 * Escape or Button7 jump to the end. Once the last child has been reached, input is unregistered
 * and a level is loaded according to the last scene's flags.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Video2DEditor))]
[AddComponentMenu("Scripts/Video 2D System/Video 2D Manager")]
public class Video2DManager : MonoBehaviour, IInputEventListener {
	
	GameObject m_InGameUI;
	GameObject m_ButtonUI;
	GameObject m_ImageUI;
	GameObject m_TextUI;
	
	Video2DScene m_Video2DScene;
	UITexture m_UITexture;
	UILabel m_UILabel;
	/// <summary>
	/// Starts at -1 for "nothing shown yet"; after each ChangeScene it holds the index of the scene
	/// on screen.
	/// </summary>
	int m_iCurrentScene = -1;
	/// <summary>
	/// Counts down only while positive; a scene whose time is zero or less never times out and
	/// waits for input instead.
	/// </summary>
	float m_fSceneTimer = -1;
	
	/// <summary>
	/// Grows over the whole playback: prefabs from earlier scenes are deactivated on each change
	/// but never removed or destroyed.
	/// </summary>
	List<GameObject> m_vInstantiatedPrefabs = new List<GameObject>();
	
	public int NumberOfChildren()
	{
		return transform.childCount;
	}
	
	// Use this for initialization
	void Start () 
	{
		// Make sure that we stop the music first when playing the videos.
		if(GlobalManager.isLoaded)
			GlobalManager.Instance.StopMusic();
		
		// Start depends on a UI root with exactly this name; each child path below leaves its
		// field null if it is not found.
		m_InGameUI = GameObject.Find("Video2DUIRoot(2D)");
		
		Transform transformButton = m_InGameUI.transform.FindChild("Camera/Anchor-NextButton");
		m_ButtonUI = (transformButton != null) ? (transformButton.gameObject): null;
		
		Transform transformImage = m_InGameUI.transform.FindChild("Camera/Anchor-Image/Panel/Texture");
		m_UITexture = (transformImage != null) ? transformImage.GetComponent<UITexture>() : null;
	
		Transform transformText = m_InGameUI.transform.FindChild("Camera/Anchor-Text/Panel/Label");
		m_UILabel = (transformText != null) ? transformText.GetComponent<UILabel>() : null;
		
		// Shows VideoScene0 before this manager starts receiving input events.
		ChangeScene();
		
		InputManager.Instance.RegisterListener(this);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GoToVideoEnd();
		}
		
		if(m_fSceneTimer > 0)
		{		
			m_fSceneTimer -= Time.deltaTime;
		
			if(m_fSceneTimer <= 0)
			{
				OnNextScene();
			}
		}
	}
	
	void GoToVideoEnd()
	{
		// Finds the highest consecutive scene after the current one. Example: with VideoScene0 to
		// VideoScene4 and the current index at 1, i = 1, 2 and 3 are found, and i = 4 is missing,
		// so the index rises by 3 to 4.
		Transform transformScene = transform.FindChild("VideoScene" + CurrentScene().ToString());
	
		for(int i = 1; i <= 1000; i++)
		{
			Transform tempNextScene = transform.FindChild("VideoScene" + (CurrentScene() + i).ToString());
			if(tempNextScene != null)
			{
				transformScene = tempNextScene;				
			}
			else
			{
				// i - 1 is how many further scenes were found, so the index lands on the last one.
				m_iCurrentScene += i-1;
				break;
			}
		}
		
		if(transformScene != null)
		{
			Video2DScene tempUIScene = (transformScene != null) ? transformScene.GetComponent<Video2DScene>() : null;
			if(tempUIScene != null)
			{
				// The last scene is made current without being displayed, so its GoTo flags pick
				// the destination in OnNextScene.
				m_Video2DScene = tempUIScene;

				OnNextScene();
			}
		}
	}

	void OnSkip()
	{
		GoToVideoEnd();
	}
	
	void OnNextScene()
	{
		// The index is the scene on screen, so index + 1 equal to the child count means the final
		// child has been shown.
		if(CurrentScene() + 1 == NumberOfChildren())
		{				
			// remove this manager from the input manager
			InputManager.Instance.UnregisterListener(this);
			
			
			if(m_Video2DScene.GoToMainMenu == true)
			{
				// Load the main menu
				GlobalManager.Instance.LoadLevel("MainMenu");			
			}
			else if(m_Video2DScene.GoToSplashScreen == true)
			{
				// Load the splash scene again, but do not show logos
				GlobalManager.Instance.LoadLevel("SplashScreen");			
			}
			else if(m_Video2DScene.GoToCredits == true)
			{
				GlobalManager.Instance.LoadLevel("CreditsVideo2DScene");
			}
			else
			{
				// When in doubt just load the main menu
				GlobalManager.Instance.LoadLevel("MainMenu");			
			}
		}
		else	
		{
			// go on to the next scene
			ChangeScene();			
		}
		
	}
	
	int CurrentScene()
	{
		return m_iCurrentScene;
	}
	
	
	Video2DScene NextScene()
	{		
		Video2DScene video2DScene;
		
		Transform transformScene = transform.FindChild("VideoScene" + (CurrentScene()+1).ToString());
		// Null when no child has the next name or it lacks a Video2DScene.
		video2DScene = (transformScene != null) ? transformScene.GetComponent<Video2DScene>() : null;
	
		return video2DScene;
	}	
	
	void ChangeScene()
	{		
		m_Video2DScene = NextScene();
		
		// With no next scene, the image, text and sound stay as they were, but the button and the
		// index below are still updated.
		if(m_Video2DScene != null)
		{			
			m_UITexture.material = m_Video2DScene.Image;
			// Tilts the image by a random angle between -5 and 5 degrees.
			m_UITexture.transform.rotation = m_Video2DScene.UseImageRotation ? Quaternion.Euler(0, 0, ImageRotation()) : Quaternion.identity;

			// TextKey is shown literally or used as a localization key.
			m_UILabel.text = m_Video2DScene.DoNotTranslate ? m_Video2DScene.TextKey : Localization.instance.Get( m_Video2DScene.TextKey );
			
			m_fSceneTimer = m_Video2DScene.SceneTime;
			
			if(m_Video2DScene.Sound != null)
			{
				// play clip,
				if(m_Video2DScene.SoundLoop)
				{
					// A looping sound replaces the source's clip; a one-shot plays over it without
					// changing the clip.
					audio.loop = true;
					audio.clip = m_Video2DScene.Sound;
					audio.Play();
				}		
				else
				{
					// Clearing loop makes a clip still looping from an earlier scene stop after
					// its current pass.
					audio.loop = false;
					audio.PlayOneShot(m_Video2DScene.Sound);
				}
				
			}
			
			
			// reset Prefabs
			if(m_vInstantiatedPrefabs != null)
			{
				for(int i = 0; i < m_vInstantiatedPrefabs.Count; i++)
				{
					if(m_vInstantiatedPrefabs[i] != null)
					{
						m_vInstantiatedPrefabs[i].SetActiveRecursively(false);
					}
				}
			}
			
			// create new prefabs
			if(m_Video2DScene.Prefabs != null)
			{				
				for(int i = 0; i < m_Video2DScene.Prefabs.Length; i++)
				{			
					if(m_Video2DScene.Prefabs[i] != null)
					{
						// Every prefab is spawned at the world origin with no rotation.
						m_vInstantiatedPrefabs.Add((GameObject)Object.Instantiate(m_Video2DScene.Prefabs[i], Vector3.zero, Quaternion.identity));
					}
				}
			}			
		}		
		
		if(m_ButtonUI != null)
		{
			// Timed scenes hide the next button; untimed ones show it because only input can
			// advance them.
			if(m_fSceneTimer > 0)
			{
				NGUITools.SetActive(m_ButtonUI, false);
			}
			else
			{
				NGUITools.SetActive(m_ButtonUI, true);
			}
		}
		
		// Runs even when no scene was found, so the index always moves forward by one.
		m_iCurrentScene ++;
	}
	
	float ImageRotation()
	{
		return Random.Range(-5.0f, 5.0f);
	}
	
	#region InputEvents
	
	public bool OnInputEvent(CTouch _touch)
	{
		// Touches are not handled; returning false leaves them to other listeners.
		return false;
	}
	
	public bool OnInputEvent(CGamePadButton _button)
	{
		// button down event
		if(_button.ButtonPhase == CGamePadButton.EButtonPhase.DOWN)
		{
			// Only the DOWN phase counts; returning true marks the button as consumed.
			if(_button.NameButtonPressed.CompareTo("Button7") == 0)
			{
				// Exits video.
				GoToVideoEnd();
				return true;
			}
			else if(_button.NameButtonPressed.CompareTo( "Button0" ) == 0)
			{
				// Next Scene
				OnNextScene();
				return true;
			}
		}
		return false;
	}
	
	
	public InputManager.EInputListenerPriority InputPriority { get { return InputManager.EInputListenerPriority.ILP_MEDIUM; } }
	#endregion
}
