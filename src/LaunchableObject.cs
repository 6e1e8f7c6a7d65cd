using UnityEngine;

// The purpouse of this component is to make sure the object to launch has a Launchable component with a proper settings if it doesn't
[AddComponentMenu("Scripts/Gameplay Components/Object Launcher/Launchable Object")]
public class LaunchableObject : MonoBehaviour, ILaunchable
{
	private ILaunchable m_LaunchableScript;

	/// <summary>
	/// Of the components on this object, only an Objectdrop or a DefaultLaunchableSettings can
	/// become the delegate; if both are present, the later one wins.
	/// </summary>
	void Awake()
	{
		MonoBehaviour[] _MonoBehaviours = GetComponents<MonoBehaviour>();
		
		foreach(MonoBehaviour script in _MonoBehaviours)
		{
			if(script is Objectdrop || script is DefaultLaunchableSettings)
			{
				if(script is ILaunchable)
				{
					m_LaunchableScript = (ILaunchable)script;
				}
			}
		}
	}

	void Start()
	{
	}

	public void Init()
	{
	}

	/// <summary>
	/// With no delegate found, the launch silently does nothing.
	/// </summary>
	public void Create(Vector3 _vPosition, Vector3 _vScale, ELaunchDirection _eLaunchDir)
	{
		if(m_LaunchableScript != null)
		{
			m_LaunchableScript.Init();
			m_LaunchableScript.Create(_vPosition, _vScale, _eLaunchDir);
		}
	}
}
