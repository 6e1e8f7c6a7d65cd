/*
 * UI button handlers: buy asks GlobalManager for the full-version purchase once loaded; close
 * hides this screen.
 */
using UnityEngine;

public class BuyScreen : MonoBehaviour 
{	
	#region Button Listeners
    public void OnBuyButtonClick()
    {
        if (GlobalManager.isLoaded)
        {
			GlobalManager.Instance.ShowBuyFullVersionInApp();
        }
    }

    public void OnCloseButtonClick()
    {
        NGUITools.SetActive(this.gameObject, false);
    }
	#endregion
}
