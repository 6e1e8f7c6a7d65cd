/*
 * Configures one tutorial: when ShowTutorial is called and the TutorialsManager agrees to start
 * this tutorial type, a message window opens with the matching key and the show-objects are
 * enabled. OnCompleted swaps those for the complete-objects. Both object lists are hidden in
 * Start, so they must be assigned before Start runs.
 */
using UnityEngine;


public class TutorialSettings : MonoBehaviour 
{
	public ETutorialType m_Tutorial;
	public GameObject[] m_EnableOnComplete;
	public GameObject[] m_EnableOnShow;
    public Material m_TutorialMaterial;
	public float m_CloseOnTime				= -1.0f;
	public bool m_DisableButton;
	public EGamepadButton m_GamepadButton	= EGamepadButton.BUTTON_NONE;
			
	private TutorialsManager m_TutorialManager;
	private DefaultTrigger m_Trigger;
	
	/// <summary>
	/// Indexed by the integer value of ETutorialType, so entries must stay in enum order and the
	/// length must equal ETutorialType.COUNT.
	/// </summary>
	private string[] m_vTutorialKey = {
        "<Placeholder>",
	    "TutorialMovement",
	    "TutorialShowPlantPort",
	    "TutorialSpeedup",
	    "TutorialLight",
		"TutorialAfterLight",
	    "TutorialDewdrop",
	    "TutorialRescuedPups",
	    "TutorialPlantPort",
	    "TutorialStun",
	    "TutorialItems",
	    "TutorialBreakingWalls",
	    "TutorialSlugs",
	    "TutorialWasp",
	    "TutorialHide",
	    "TutorialStar",
	    "TutorialMoveObjects",
	    "TutorialSeed",
		"TutorialUI1",
		"TutorialUI2",
		"TutorialUI3",
		"TutorialUI4",
		"TutorialUISeed",
	};
	
	// Use this for initialization
	void Start () 
	{
        GameObject goTutorialManager = GameObject.FindGameObjectWithTag("TutorialManager");
		m_TutorialManager = (goTutorialManager != null) ? goTutorialManager.GetComponent<TutorialsManager>() : null;
		foreach (GameObject thisGO in m_EnableOnComplete)
		{
			if(thisGO != null)
				thisGO.SetActiveRecursively(false);
		}
		foreach( GameObject thisGO in m_EnableOnShow)
		{
			if(thisGO != null)
				thisGO.SetActiveRecursively(false);
		}
		m_Trigger = GetComponent<DefaultTrigger>();
	}
	
	// Update is called once per frame
	void Update () 
	{	
	}
	
	public void ShowTutorial(GameObject _from)
	{
		// Does nothing until the World reports it is loaded.
		if (!World.isLoaded)
			return;
		
		// With no manager, or when the manager refuses, the DefaultTrigger is reset and nothing is
		// shown or enabled.
		if (m_TutorialManager != null && m_TutorialManager.StartTutorial(m_Tutorial, this))
		{
		    World.Instance.OpenMessageWindow(GetTutorialKey(), m_TutorialMaterial, m_DisableButton, m_GamepadButton);
		}
		else
		{
			if (m_Trigger != null)
				m_Trigger.Reset();
			return;
		}

		foreach( GameObject thisGO in m_EnableOnShow)
		{
			if(thisGO != null)
			{
				thisGO.SetActiveRecursively(true);
			}
		}
	}

	public void OnCompleted()
	{
		// Completion enables the follow-up objects and hides the ones shown with the tutorial.
		foreach( GameObject thisGO in m_EnableOnComplete)
		{
			if(thisGO != null)
			{
				thisGO.SetActiveRecursively(true);
			}
		}

		foreach( GameObject thisGO in m_EnableOnShow)
		{
			if(thisGO != null)
			{
				thisGO.SetActiveRecursively(false);
			}
		}
	}
	
	string GetTutorialKey()
	{
		// On a length mismatch the error text itself is passed to OpenMessageWindow as the key.
		if (m_vTutorialKey.Length != (int)ETutorialType.COUNT)
		{
			DebugTools.LogError("There are more Tutorial types than Tutorial keys!");
			return "ERROR: ETutorialType.COUNT != m_vTutorialKey.Length";
		}
			
		return m_vTutorialKey[(int)m_Tutorial];
	}
}
