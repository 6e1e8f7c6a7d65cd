/*
 * For each of five inspector slots that holds an object, Start adds a separate ObjectLauncher
 * component to this GameObject, gives it that object as GameObjectToLaunch and keeps a reference
 * to it in the matching private field. Empty slots produce no launcher. The listener methods
 * receive the same event messages by name.
 */
using UnityEngine;

[RequireComponent(typeof(ComponentCore))]
[AddComponentMenu("Scripts/Logical Components/Launch Object On Events")]
//----------------------------------------------------------------------------
// ComponentLaunchObjectOnEvents
//----------------------------------------------------------------------------
public class ComponentLaunchObjectOnEvents : MonoBehaviour 
{
	/// <summary>
	/// Object to launch when the component starts; if it is left null, Start creates no launcher
	/// for it.
	/// </summary>
	public GameObject m_OnStart;

	public GameObject m_OnHitWithPlayer;

	public GameObject m_OnDie;

	public GameObject m_OnLeveLCollision;

	public GameObject m_OnDynamicCollision;

	/// <summary>
	/// Each launcher field stays null unless Start found its slot filled, so any use must check it
	/// first, as OnHitPlayer does.
	/// </summary>
	private ObjectLauncher m_OnStartObjectLauncherScript;

	private ObjectLauncher m_OnHitWithPlayerObjectLauncherScript;

	private ObjectLauncher m_OnDieObjectLauncherScript;

	private ObjectLauncher m_OnLevelCollisionObjectLauncherScript;

	private ObjectLauncher m_OnDynamicCollisionLauncherScript;

	//----------------------------------------------------------------------------
	void Start()
	{
        if(m_OnStart != null)
        {
            // AddComponent runs once per filled slot, so up to five ObjectLauncher components can
            // sit on the same GameObject; these fields are the only way to tell them apart.
            m_OnStartObjectLauncherScript = gameObject.AddComponent<ObjectLauncher>();
            m_OnStartObjectLauncherScript.GameObjectToLaunch = m_OnStart;
        }

        if(m_OnHitWithPlayer != null)
        {
            m_OnHitWithPlayerObjectLauncherScript = gameObject.AddComponent<ObjectLauncher>();
            m_OnHitWithPlayerObjectLauncherScript.GameObjectToLaunch = m_OnHitWithPlayer;
        }

        if(m_OnDie != null)
        {
            m_OnDieObjectLauncherScript = gameObject.AddComponent<ObjectLauncher>();
            m_OnDieObjectLauncherScript.GameObjectToLaunch = m_OnDie;
        }

        if(m_OnLeveLCollision != null)
        {
            m_OnLevelCollisionObjectLauncherScript = gameObject.AddComponent<ObjectLauncher>();
            m_OnLevelCollisionObjectLauncherScript.GameObjectToLaunch = m_OnLeveLCollision;
        }

        if(m_OnDynamicCollision != null)
        {
            m_OnDynamicCollisionLauncherScript = gameObject.AddComponent<ObjectLauncher>();
            m_OnDynamicCollisionLauncherScript.GameObjectToLaunch = m_OnDynamicCollision;
        }
	}

	//----------------------------------------------------------------------------
	void Update ()
	{
	
	}

	/// Listeners
    //----------------------------------------------------------------------------
	void OnHitPlayer()
	{
        if (m_OnHitWithPlayerObjectLauncherScript != null) { }
	}

	//----------------------------------------------------------------------------
	void OnDie()
	{
        
	}

	//----------------------------------------------------------------------------
	void OnLevelCollision()
	{
		
	}

	//----------------------------------------------------------------------------
	void OnDynamicCollision()
	{
		
	}
}
