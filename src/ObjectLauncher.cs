using UnityEngine;

// This components allows you to automatically launch some object after a period
[AddComponentMenu("Scripts/Gameplay Components/Object Launcher/Object Launcher")]
public class ObjectLauncher : MonoBehaviour
{
	public GameObject GameObjectToLaunch
	{
		get { return m_GameObjectToLaunch; }
		set { m_GameObjectToLaunch = value; }
	}

	public ELaunchDirection LaunchDirection
	{
		get { return m_LaunchDirection; }
		set { m_LaunchDirection = value; }
	}

	public Vector3 RelativeLaunchPosition
	{
		get { return m_RelativeLaunchPosition; }
		set { m_RelativeLaunchPosition = value; }
	}

	public float AutomaticLaunchDelay
	{
		get { return m_AutomaticLaunchDelay; }
		set { m_AutomaticLaunchDelay = value; }
	}

	public float StartDelay
	{
		get { return m_StartDelay; }
		set { m_StartDelay = value; }
	}

	public Vector3 Scale
	{
		get { return m_Scale; }
		set { m_Scale = value; }
	}

	public Vector3 m_RelativeLaunchPosition = Vector3.zero;
	public GameObject m_GameObjectToLaunch;                             // Which object do you want to lauch?
	public ELaunchDirection m_LaunchDirection;                          // Which way?
	/// <summary>
	/// A negative value means no automatic launch, so the launcher only spawns when something else
	/// calls it.
	/// </summary>
	public float m_AutomaticLaunchDelay = -1.0f;                        // Do you want to launch the object automatically? How many seconds?
	public float m_StartDelay;                                          // How long before start latching
	/// <summary>
	/// -1 means the pool is grown by 5 objects; any other value is the number of objects grown.
	/// </summary>
	public int m_ObjectLimitOnScene = -1;                               // Why you don't eveer want TOO many 'latchable' objects on the scene? What would be the limit?
	public Vector3 m_Scale = Vector3.one;

	private bool m_bOk = false;
	private float m_fLaunchTimer;                                         // Timer to check against automatic launch
	private float m_fStartDelayTimer;

	void Start()
	{
		// Check if object is valid
		if(m_GameObjectToLaunch != null)
		{
			// Both components are required; otherwise the launcher stays disabled for good,
			// because only Start sets m_bOk.
			if(m_GameObjectToLaunch.GetComponent<PoolableObject>() != null && m_GameObjectToLaunch.GetComponent<LaunchableObject>() != null)
			{
				int limit = m_ObjectLimitOnScene == -1 ? 5 :m_ObjectLimitOnScene;

				for(int i = 0; i < limit; ++i)
				{
					// Grow sets active to false
					PoolManager.Instance.Grow(m_GameObjectToLaunch);
				}

				m_bOk = true;
			}
			else
			{
				DebugTools.LogError("ObjectLauncher [" + name + "] - Selected GameObject is not valid. Check that it's a PoolableObject and LaunchableObject");

				m_bOk = false;
			}
		}

		ResetLauncher();
	}

	void FixedUpdate()
	{
		if(!m_bOk || m_GameObjectToLaunch == null)
		{
			return;
		}

		// Timing uses Time.deltaTime inside FixedUpdate, where it returns the fixed step, so
		// timers advance per physics step.
		if(m_fStartDelayTimer >= m_StartDelay)
		{
			// It has to be automatic! No DELAY means TRIGGER
			if(m_AutomaticLaunchDelay >= 0)
			{
				// Check timers
				if(m_fLaunchTimer >= m_AutomaticLaunchDelay)
				{
					// The first launch comes right after the start delay, because ResetLauncher
					// primes the launch timer to the full delay.
					Launch();
					
					m_fLaunchTimer = 0.0f;
				}
				else
				{
					m_fLaunchTimer += Time.deltaTime;
				}
			}
		}
		else
		{
			m_fStartDelayTimer += Time.deltaTime;
		}
	}

	void Launch()
	{
		Vector3 vPos = transform.position + m_RelativeLaunchPosition;

		// Get object from the pool
		PoolableObject poolObject = PoolManager.Instance.InstantiateObject(m_GameObjectToLaunch, vPos, m_GameObjectToLaunch.transform.rotation, true) as PoolableObject;

		if(poolObject != null)
		{
			GameObject newObject = poolObject.GetGameObject();

			if(newObject != null)
			{
				LaunchableObject script = newObject.GetComponent<LaunchableObject>();

				if(script != null)
				{
					script.Create(vPos, m_Scale, m_LaunchDirection);
				}
				else
				{
					DebugTools.LogError("ERROR!: Trying to launch an object that is not LaunchableObject! [" + newObject.name + "]");
				}
			}
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "add.png", true);

		if(m_GameObjectToLaunch != null)
		{
			TextGizmo.Instance.DrawText(Camera.mainCamera, transform.position + new Vector3(2, 0, -4), "object_to_launch=" + m_GameObjectToLaunch.name + "\nlaunch_direction=" + m_LaunchDirection.ToString() + "\nautomatic_launch_delay=" + m_AutomaticLaunchDelay.ToString() + "\nstart_delay=" + m_StartDelay.ToString());
		}
	}

	public void ResetLauncher()
	{
		// Priming the timer to the delay makes the first eligible step launch immediately instead
		// of waiting one more interval.
		m_fLaunchTimer = m_AutomaticLaunchDelay;
		
		m_fStartDelayTimer = 0.0f;
	}
}
