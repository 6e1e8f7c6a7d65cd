using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// The On... handlers have no C# callers. They are public with a single string parameter so they
/// can be reached by name as Unity messages.
/// </summary>
public class AppoxeeManager : MonoBehaviour 
{
    /*****************************************************************************************
	 *                             IPHONE PART - DO NOT REMOVE!                              *
	 *****************************************************************************************/

    [DllImport("__Internal")]
    public static extern void ShowAppoxee();

    /*****************************************************************************************
	 *                                 HUD RECEVING METHODS                                  *
     *    the following methods get called and receive information from the HUD message     *
	 *****************************************************************************************/

    /// <summary>
    /// You will receive the message from the HUD 
    /// </summary>
    public void OnAppoxeeUpdateBadge(string badgeNr)
    {
        // The badge count arrives as text and is only logged.
        Debug.Log("SelraniaAppoxee: UpdateBadge: " + badgeNr);
    }

    /// <summary>
    /// This method gets fired when the message detail window has been closed.
    /// </summary>
    public void OnAppoxeeMsgBoxClosed(string msg)
    {
        Debug.Log("SelraniaAppoxee: MsgBoxClosed");
    }

    /// <summary>
    /// This method gets fired when the message detail window has been requested to get focus.
    /// </summary>
    public void OnAppoxeeMsgBoxRequestFocus(string msg)
    {
        Debug.Log("SelraniaAppoxee: MsgBoxRequestedFocus");
    }

    public void OpenAppoxeeMsgBox()
    {
        Debug.Log("Opening Appoxee");
        // ShowAppoxee binds to "__Internal", which exists only in the iOS player. Calling it on
        // other platforms would fail to resolve, so it is guarded here.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
            ShowAppoxee();
    }
}
