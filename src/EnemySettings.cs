using UnityEngine;

/// <summary>
/// Settings shared by every enemy: its path and zone, how far it sees and attacks, and the checks
/// against the player and the pups that the enemy scripts and logical components run through it.
/// </summary>
[AddComponentMenu("Scripts/Enemies/Enemy Settings")]
public class EnemySettings : MonoBehaviour
{
	public GameObject m_Path;							// Path container (its children are the nodes)
	public GameObject m_Zone;							// Object with the EnemyZone where the enemy can chase
	public float m_PercentSpeedAttacking = 0.0f;		// Extra speed while attacking, 0.5 means 50% faster
	/// <summary>
	/// Offset of the view center from the pivot; its length is also the view radius, so the view
	/// sphere always reaches back to the pivot.
	/// </summary>
	public Vector3 m_ViewDistanceFromPivot;
	/// <summary>
	/// Offset of the attack center from the pivot; its length is also the attack radius.
	/// </summary>
	public Vector3 m_AttackDistanteFromPivot;
	/// <summary>
	/// Enemies with the same group name are shown and hidden together by the world; an empty name
	/// keeps the enemy out of distance hiding.
	/// </summary>
	public string m_GroupName = string.Empty;
	public bool m_AlwaysActive = false;					// Never hidden by distance
	public bool m_CanKill = true;						// Hits cost the player a life and kill pups

	void Start()
	{
		World.Instance.RegisterOptimizableObject(this);
	}

	/// <summary>
	/// Unregistered only when destroyed: the world itself disables far groups and needs them
	/// registered to enable them again.
	/// </summary>
	void OnDestroy()
	{
		if(World.isLoaded)
		{
			World.Instance.UnregisterOptimizableObject(this);
		}
	}

	public float GetViewRadius()
	{
		return m_ViewDistanceFromPivot.magnitude;
	}

	public float GetAttackRadius()
	{
		return m_AttackDistanteFromPivot.magnitude;
	}

	public bool IsPlayerVisible()
	{
		return !World.Instance.GetPlayerScript().IsInvisible();
	}

	public Vector3 GetPlayerGhostPosition()
	{
		return World.Instance.GetPlayerScript().GhostPosition;
	}

	/// <summary>
	/// Always stuns; a killing hit on a flying player knocks it back instead. The player gives the
	/// stained stun to enemies whose name starts with "Slug".
	/// </summary>
	public void HitPlayer()
	{
		World.Instance.GetPlayerScript().Hit(gameObject, m_CanKill, true);
	}

	public bool CanKill()
	{
		return m_CanKill;
	}

	/// <summary>
	/// True if a pup not hidden in an invisible zone is within _fRadius of _vCenter. With _bHit the
	/// pups found are hit (killed), only the first one if _bOneByOne; without it they are only
	/// reported.
	/// </summary>
	public bool CheckPups(Vector3 _vCenter, float _fRadius, bool _bHit, bool _bOneByOne)
	{
		bool bFound = false;
		Pup[] pups = World.Instance.GetShinyPups();
		for(int i = 0; i < pups.Length; ++i)
		{
			if(pups[i].IsInvisible() || Vector3.Distance(pups[i].GhostPosition, _vCenter) > _fRadius)
			{
				continue;
			}

			bFound = true;
			if(!_bHit)
			{
				break;
			}

			pups[i].Hit();
			if(_bOneByOne)
			{
				break;
			}
		}
		return bFound;
	}

	public string GetGroupName()
	{
		return m_GroupName;
	}

	public bool IsAlwaysActive()
	{
		return m_AlwaysActive;
	}
}
