// Stand-in for NGUI's UILabel: holds its text.
using UnityEngine;

public class UILabel : MonoBehaviour
{
	public string text = "";

	// Nothing is drawn here, so the processed text is the text itself.
	public string processedText
	{
		get
		{
			return text;
		}
	}

	public void MarkAsChanged()
	{
	}
}
