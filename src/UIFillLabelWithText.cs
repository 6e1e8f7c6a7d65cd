/*
 * Lets other code set a UILabel's text by calling Fill. Until then the label shows m_DefaultText
 * from Start, and the read-only ID exposes m_ID to callers.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Fill Label With Text")]
public class UIFillLabelWithText : MonoBehaviour {
	
	public	string	m_ID		  = string.Empty;
	public	string	m_DefaultText = string.Empty;
	private UILabel	m_Label;
	
	public string ID
	{
		get { return m_ID; }
	}

	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		m_Label = GetComponent<UILabel>();
		if (m_Label != null)
		{
			m_Label.text = m_DefaultText;
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () {
	}

	//--------------------------------------------------------------------------------------------------------
	public void Fill(string _strText)
	{
		// Calls made before Start has found the label, or on an object with no UILabel, are
		// dropped.
		if (m_Label == null)
			return;
		
		m_Label.text = _strText;
	}
}
