/*
 * Takes one screenshot on demand: ticking TakeScreenshot, in play or edit mode, saves a capture to
 * FileName on the next Update.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Screenshot : MonoBehaviour {
	
	public	bool	TakeScreenshot	= false;
	public	string	FileName		= string.Empty;
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if(TakeScreenshot)
		{	
			// The flag is cleared before the name check, so an empty name just resets it without
			// capturing.
			TakeScreenshot	= false;
			if (!string.IsNullOrEmpty(FileName))
				Application.CaptureScreenshot(FileName);
		}
	}
}
