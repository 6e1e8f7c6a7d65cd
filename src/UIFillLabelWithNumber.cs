/*
 * Shows an integer on a UILabel, either at once or counted up from zero one step at a time. Fill
 * sets the target and the start value. Update then writes the final text once, or advances the
 * count until it reaches the target. IsFilling and IsFilled let callers wait on it.
 */
using UnityEngine;

[ AddComponentMenu("NGUI/Interaction/Fill Label With Number") ]
public class UIFillLabelWithNumber : MonoBehaviour {

	public	string 	m_ID	= string.Empty;
	
	private	const	float	FILL_DELAY	= 0.05f;
	private	UILabel			m_Label;
	private	bool			m_bFill;
	private int				m_iCurrentNumber;
	/// <summary>
	/// Starts at -1 so IsFilled is false before the first Fill, while the current count is still 0.
	/// </summary>
	private int				m_iNumber = -1;
	private float			m_fTimer;
	private bool			m_bAnimated;

	public string ID
	{
		get { return m_ID; }
	}

	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		m_Label = GetComponent<UILabel>();
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update ()
	{
		// Non-animated fills already hold the target in m_iCurrentNumber, so one write finishes
		// them.
		if (!m_bAnimated && m_bFill)
		{
			m_Label.text = m_iCurrentNumber.ToString();
			m_bFill = false;
			return;
		}

		if (m_bFill && m_iCurrentNumber < m_iNumber)
		{
			// Each step waits at least FILL_DELAY seconds, and the frame that steps resets the
			// timer without adding its delta, so counting to 20 takes a little over one second.
			if (m_fTimer >= FILL_DELAY)
			{
				m_iCurrentNumber++;

				m_Label.text = m_iCurrentNumber.ToString();
				m_fTimer = 0;
			}
			else
			{
				m_fTimer += Time.deltaTime;
			}
		}
		else
		{
			// Also ends animated fills whose target is 0 or negative, leaving the label at 0.
			m_bFill = false;
		}
	}

	//--------------------------------------------------------------------------------------------------------
	public bool IsFilled()
	{
		return (m_iCurrentNumber == m_iNumber);
	}

	//--------------------------------------------------------------------------------------------------------
	public bool IsFilling()
	{
		return m_bFill;
	}

	//--------------------------------------------------------------------------------------------------------
	public void Fill(int _iNumber)
	{
		Fill(_iNumber, false);
	}

	//--------------------------------------------------------------------------------------------------------
	public void Fill(int _iNumber, bool _bAnimated)
	{
		m_bFill				= true;
		m_fTimer			= 0;
		m_iNumber 			= _iNumber;
		// Animated fills restart from zero every time, even when the label already shows part of
		// the count; the label shows the start value at once.
		m_iCurrentNumber 	= (_bAnimated) ? 0 : _iNumber;
		m_bAnimated 		= _bAnimated;
		m_Label.text		= m_iCurrentNumber.ToString();

		m_Label.MarkAsChanged();
	}
}
