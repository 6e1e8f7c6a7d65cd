/*
 * Replaces a %key% placeholder in a UILabel with a live game value. On the first frame the label
 * has processed text, that text is saved, and the span from its first to its last '%' becomes the
 * key. Keys it recognizes are filled from World data. With m_EachUpdate set, the replacement
 * reruns every frame from the saved text.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Replace Text")]
public class UIReplaceKeyText : MonoBehaviour {
	
	public	bool	m_EachUpdate	= false;
	
	private UILabel m_Label;
	private bool	m_bProcessed	= false;
	private string	m_strKey		= string.Empty;
	private string  m_OriginalText	= string.Empty;
		
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () {
		m_Label 		= GetComponent<UILabel>();
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		// If it's already replaced, just return
		if (m_bProcessed)
		{
			if (!m_EachUpdate || string.IsNullOrEmpty(m_strKey))
				return;
		}
		
		
		if (!m_bProcessed)
		{
			// Check if it has a key. If so, save it to replacing it later
			if (m_Label != null && !string.IsNullOrEmpty((m_Label.processedText)))
			{
				string strText = m_Label.processedText;
				m_OriginalText = strText;
				int iStart = strText.IndexOf('%');
				int iEnd   = strText.LastIndexOf('%');
				if (iStart != -1 && iEnd != -1)
				{
					// "Rescue %mainobjective% pups" gives the key "%mainobjective%"; a lone '%'
					// yields just "%", which matches no known key.
					m_strKey = strText.Substring(iStart, (iEnd - iStart) + 1);
				}
			
				// Replace key
				ReplaceKey();
			}
		}
		else
		{
			ReplaceKey();
		}
	}
	
	//--------------------------------------------------------------------------------------------------------
	private void ReplaceKey()
	{
		if (!World.isLoaded || string.IsNullOrEmpty(m_strKey))
			return;		
		
		if (m_strKey.CompareTo("%mainobjective%") == 0)
		{
			m_Label.text = m_OriginalText.Replace(m_strKey, World.Instance.GetMinimumPupsToRescue().ToString());
			// m_bProcessed is set only for a key it recognizes, so an unknown key makes Update
			// re-read and re-scan the label every frame.
			m_bProcessed = true;
		}	
		else if (m_strKey.CompareTo("%seedsnumber%") == 0)
		{
			m_Label.text = m_OriginalText.Replace(m_strKey, World.Instance.GetPlayerScript().GetItemCountOfType(EItemType.PROJECTILE_SEED).ToString());
			m_bProcessed = true;
		}
	}
}
