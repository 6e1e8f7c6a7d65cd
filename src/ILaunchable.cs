using UnityEngine;

/// <summary>
/// Object that an ObjectLauncher can launch: Init prepares it, Create sets it going.
/// </summary>
public interface ILaunchable
{
	void Init();
	void Create(Vector3 _vPosition, Vector3 _vScale, ELaunchDirection _eLaunchDir);
}
