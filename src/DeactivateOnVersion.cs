/*
 * Deactivates the object in Start based on version. Free-only objects hide in a free build that
 * has not been unlocked, and full-only objects hide once the full version is unlocked. Nothing
 * happens before GlobalManager has loaded.
 */
using UnityEngine;

public class DeactivateOnVersion : MonoBehaviour
{
	public bool m_FullVersion;
	public bool m_FreeVersion;

	void Start()
	{
		if(GlobalManager.isLoaded)
		{
			if(m_FreeVersion && GlobalManager.Instance.IsFreeVersion() && !GlobalManager.Instance.IsFullVersionUnlocked()) 
			{
				gameObject.SetActiveRecursively(false);
			}
			else if(m_FullVersion && GlobalManager.Instance.IsFullVersionUnlocked()) 
			{
				gameObject.SetActiveRecursively(false);
			}
		}
	}
}
