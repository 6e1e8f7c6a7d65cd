/*
 * When GlobalManager is not yet loaded, Start creates a GameObject carrying a GlobalManager
 * component and keeps it across scene loads with DontDestroyOnLoad. It then passes the
 * inspector-assigned main and Japanese fonts to it. Later instances create nothing while
 * GlobalManager reports loaded.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Managers/First Run Check")]
public class FirstRun : MonoBehaviour 
{
    public UIFont m_MainFont;
    public UIFont m_JapaneseFont;
	
	void Start() 
    {
        if (!GlobalManager.isLoaded)
        {
            //we'l be needing this, load it
            GameObject zEmptyGO = new GameObject("GlobalManager");

            if (zEmptyGO != null)
            {
                Object.DontDestroyOnLoad(zEmptyGO);
                zEmptyGO.AddComponent<GlobalManager>();
                
                GlobalManager zGlobalManager = GlobalManager.Instance;
                zGlobalManager.MainFont = m_MainFont;
                zGlobalManager.JapaneseFont = m_JapaneseFont;
            }
            else
                DebugTools.LogError("CRITICAL ERROR! GlobalManager couldn't be created!!");
        }
	}

    void Update()
    {	
    }
}
