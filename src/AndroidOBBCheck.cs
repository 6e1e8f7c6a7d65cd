/*
 * Draws the background and, on Android, holds startup until the Google Play expansion (OBB) file
 * is present. It shows an error when no expansion path is available and a download prompt while
 * the main OBB path is empty. Once that path exists it loads the SplashScreen scene. Off Android
 * only the background is drawn.
 */
using UnityEngine;

public class AndroidOBBCheck : MonoBehaviour	
{
    public GUISkin m_GUISkin = null;
    
    public Texture2D m_BackgroundImage = null;
    
    private string m_strExpPath = string.Empty;

    private bool m_bDonwloadStarted = false;

    void Start()
    {                
        
    }

    private void OnGUI()
    {        
        GUI.skin = m_GUISkin;

        if (m_BackgroundImage != null)
            GUI.DrawTexture(new Rect(0, 0, m_BackgroundImage.width, m_BackgroundImage.height), m_BackgroundImage);

        // Google Play only
        if (GooglePlayDownloader.RunningOnAndroid())
        {
            m_strExpPath = GooglePlayDownloader.GetExpansionFilePath();
            // OnGUI runs on every GUI event, so this check and the ones below repeat until a path
            // appears.
            if (string.IsNullOrEmpty(m_strExpPath))
            {
                GUI.Label(new Rect(0, 0, Screen.width-10, 20), "ERROR: External storage is not available!");
                return;
            }

            string strMainPath    = GooglePlayDownloader.GetMainOBBPath(m_strExpPath);
            string strPatchPath   = GooglePlayDownloader.GetPatchOBBPath(m_strExpPath);
      
            if (string.IsNullOrEmpty(strMainPath))
            {
                GUI.Label(new Rect(0, 0, 430, 60), "The game needs to download 200MB of game content. It's recommended to use WIFI connection.");
                if (GUI.Button(new Rect(Screen.width / 2 - 125, Screen.height / 2 - 30, 250, 60), "Start Download"))
                {
                    GooglePlayDownloader.FetchOBB();
                }
            }
            else
            {
                Application.LoadLevel("SplashScreen");
            }
        }
    }        
}
