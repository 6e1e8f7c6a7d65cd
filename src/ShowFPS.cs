using UnityEngine;

[AddComponentMenu("Scripts/Base/Show FPS")]

public class ShowFPS : MonoBehaviour
{
	/// <summary>
	/// Seconds between label refreshes; the shown value averages every frame within one interval.
	/// </summary>
	public	float updateInterval = 0.5f;
	
	GUIText m_GUIText;
	float accum    = 0f; // FPS accumulated over the interval
	int frames     = 0;  // Frames drawn over the interval
	float timeleft = 0f; // Left time for current interval
		
	void OnEnable()
	{	
		if (m_GUIText == null)
		{
			GameObject fps = new GameObject("FPS", typeof(GUIText));			
			fps.hideFlags = HideFlags.HideAndDontSave;
			fps.transform.position = new Vector3(0, 0, 0);
			m_GUIText = fps.guiText;
			m_GUIText.pixelOffset = new Vector2(5, 55);
		}
	}

	void OnDisable()
	{
		if (m_GUIText != null)
		{
			DestroyImmediate(m_GUIText.gameObject);
		}
	}

	void Update()
	{
		timeleft -= Time.deltaTime;
        // Adds this frame's rate scaled by timeScale, so a paused or slowed game reads lower; e.g.
        // 0.02s at scale 1 adds 50.
        accum    += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if( timeleft <= 0.0 )
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            string format = string.Format("{0:F2} FPS", fps);
            m_GUIText.text = format;
            
            // Below 10 is red, 10 to under 30 yellow, 30 and above green.
            if (fps < 10) 
            	m_GUIText.material.color = Color.red;
            else if (fps < 30) 
            	m_GUIText.material.color = Color.yellow;
            else
            {
                m_GUIText.material.color = Color.green;
            }
			// Reset after display so the next average covers only the new interval.
			timeleft = updateInterval;
            accum    = 0.0f;
            frames   = 0;
        }
	}
}
