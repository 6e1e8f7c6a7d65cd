using UnityEngine;

[ExecuteInEditMode()]
public class Video2DEditor : MonoBehaviour 
{	
	public bool ClickHereToMakeNewScene = false;
	Video2DManager m_Video2DManager;
	
	// Use this for initialization
	
	void Start () 
	{
		if(!Application.isEditor)
		{
			// Disable Video Editor Script outside the editor
			enabled = false;
		}
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Works as an inspector button: ticking it adds one scene child, then the flag clears
		// itself.
		if(ClickHereToMakeNewScene)
		{
			m_Video2DManager = GetComponent<Video2DManager>();
			
			// Naming by child count yields VideoScene0, VideoScene1..., the names the manager
			// looks up in order.
			GameObject VideoScene = new GameObject("VideoScene" + m_Video2DManager.NumberOfChildren());
			if(VideoScene != null)
			{
				VideoScene.transform.parent = transform;
				VideoScene.AddComponent<Video2DScene>();
			}
			ClickHereToMakeNewScene = false;
		}
	}
}
