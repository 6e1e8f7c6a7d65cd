/*
 * Implements the launch interface with empty lifecycle hooks; creating it only applies the given
 * scale and ignores position and direction.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Object Launcher/Default Launchable Settings")]
public class DefaultLaunchableSettings : MonoBehaviour, ILaunchable
{
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}

	public void Init()
	{
		
	}

	public void Create(Vector3 _vPosition, Vector3 _vScale, ELaunchDirection _eLaunchDir)
	{
		transform.localScale = _vScale;
	}
}
