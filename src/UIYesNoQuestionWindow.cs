/*
 * Holds the answer of a yes/no dialog and reports it to the object that opened it. Open records
 * the caller and OnEnable resets the state to waiting. The first Yes or No click after that sets
 * the state and sends OnYesNoWindow with it to the caller. Later clicks are ignored until the
 * window is enabled again. TextKey changes reach the child UILocalize on the next Update.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Yes No Question Window")]
public class UIYesNoQuestionWindow : MonoBehaviour {
	
	public enum EUIYesNoQuestionWindowState
	{
		WAITING_ANSWER,
		YES,
		NO
	}
	
	public	string						m_ID			= string.Empty;
	public 	string						m_TextKey		= string.Empty;
	
	private UILocalize					m_LocalizeScript;
	private	EUIYesNoQuestionWindowState m_State;
	private	GameObject					m_OpenedFromGO;
	private bool						m_bTextKeyChanged;
	
	public string ID
	{
		get 
		{
			return m_ID; 
		}
		
		set
		{
			m_ID = value;			
		}
	}
	
	public string TextKey
	{
		get 
		{
			return m_TextKey; 
		}
		
		set
		{
			m_TextKey = value;			
			// The flag clears only once a UILocalize has taken the key, so a change made before
			// Start is applied on the first Update after it.
			m_bTextKeyChanged = true;
		}
	}
	
	public EUIYesNoQuestionWindowState State
	{
		get { return m_State; }
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
	
		m_LocalizeScript = GetComponentInChildren<UILocalize>();
		if (m_LocalizeScript != null)
		{
			m_LocalizeScript.key = m_TextKey;
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (m_bTextKeyChanged)
		{
			if (m_LocalizeScript != null)
			{
				m_LocalizeScript.key = m_TextKey;
				m_bTextKeyChanged = false;
			}
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	private void OnYesButtonClick()
	{
		if (m_State == EUIYesNoQuestionWindowState.WAITING_ANSWER)
		{
			m_State = EUIYesNoQuestionWindowState.YES;
			// RequireReceiver makes Unity log an error if the caller has no OnYesNoWindow method,
			// and Open must have run first so m_OpenedFromGO is set.
			m_OpenedFromGO.SendMessage("OnYesNoWindow", m_State, SendMessageOptions.RequireReceiver);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	private void OnNoButtonClick()
	{
		if (m_State == EUIYesNoQuestionWindowState.WAITING_ANSWER)
		{
			m_State = EUIYesNoQuestionWindowState.NO;
			m_OpenedFromGO.SendMessage("OnYesNoWindow", m_State, SendMessageOptions.RequireReceiver);
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	private void OnEnable()
	{
		m_State = EUIYesNoQuestionWindowState.WAITING_ANSWER;
	}
	
	//--------------------------------------------------------------------------------------------------------
	public void Open(GameObject _fromGO)
	{
		if (_fromGO != null)
		{
			// A null argument keeps the previous caller.
			m_OpenedFromGO = _fromGO;
		}
	}
}
