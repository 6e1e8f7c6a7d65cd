using UnityEngine;

/// <summary>
/// Enemy registered in the World, so items and other enemies can find, hit and stun it.
/// </summary>
public interface IEnemy
{
	EEnemyType EnemyType { get; }
	bool CheckHitWith(GameObject _GO);
	bool CanBeKilled();
	void Kill();
	bool CanBeStunned();
	void Stun();
	GameObject GetGameObject();
	EnemySettings GetSettings();
}
