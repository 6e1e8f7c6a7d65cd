/*
 * Pairs an enemy's settings with its scene object; both are set once in the constructor and only
 * read afterwards.
 */
using UnityEngine;

public class OptimizableEnemy 
{

	public OptimizableEnemy(EnemySettings _settings, GameObject _gameObject)
	{
		m_Settings = _settings;
		m_GameObject = _gameObject;
	}
	
	public EnemySettings GetSettings()
	{
		return m_Settings;
	}
	
	public GameObject GetGameObject()
	{
		return m_GameObject;
	}
	
	private EnemySettings m_Settings;
	private GameObject m_GameObject;
}
