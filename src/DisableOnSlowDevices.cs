/*
 * Deactivates its game object and children at start on slow devices, but only once the global
 * manager has loaded.
 */
using UnityEngine;

public class DisableOnSlowDevices : MonoBehaviour {

	
	void Start () 
    {
        if (GlobalManager.isLoaded && GlobalManager.Instance != null)
        {
            if (GlobalManager.Instance.IsSlowDevice() == true)
            {
                this.gameObject.SetActiveRecursively(false);
            }
        }
	}
    
}
