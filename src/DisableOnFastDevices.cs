/*
 * Deactivates its game object and all children at start unless the global manager reports a slow
 * device.
 */
using UnityEngine;

public class DisableOnFastDevices : MonoBehaviour 
{
	void Start () 
    {
        if (GlobalManager.Instance != null)
        {
            if (GlobalManager.Instance.IsSlowDevice() == false)
            {
                this.gameObject.SetActiveRecursively(false);
            }
        }
	}
}
