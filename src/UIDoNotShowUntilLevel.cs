/*
 * Hides this object until the current scene's level number reaches m_LevelNumber; nothing changes
 * when GlobalManager isn't loaded.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Do Not Show Until Level")]
public class UIDoNotShowUntilLevel : MonoBehaviour {

	public int m_LevelNumber;

	// Use this for initialization
	void Start () {
		if (GlobalManager.isLoaded)
		{
			// The lookup is zero-based, so index 4 becomes level 5 and shows the object when
			// m_LevelNumber is 5 or lower.
			int iCurrentLevel = GlobalManager.Instance.GetLeveLByName(Application.loadedLevelName) + 1;
			bool bActive = iCurrentLevel >= m_LevelNumber;

			NGUITools.SetActive(gameObject, bActive);

		}
	}
}
