using UnityEngine;


//This component manages the situation where the enemy dies because of different reasons like
//a crash with the Level or a block or an impact with a projectile
[RequireComponent(typeof(ComponentCore))]
[AddComponentMenu("Scripts/Logical Components/Can Die")]
public class ComponentCanDie : MonoBehaviour {
	
	//Editor vars
	public bool m_OnLevelCollision = true;
	public bool m_OnDynamicCollision = true;
	public bool m_OnPlayerCollision = true;
	public bool m_OnHit = true;
	public bool m_OnCrush = true;
	public bool m_OnParticleHit = true;
	public float m_OnTime = -1.0f;
	
	// Private instance vars
	float m_fOnTimeTimer;
	ComponentCore m_ComponentCore;
	MovableObject[] m_MovableObjects;
	
	// Use this for initialization
	void Start () {
		m_ComponentCore = GetComponent<ComponentCore>();
		m_MovableObjects = World.Instance.GetMovableObjects();
		m_fOnTimeTimer = m_OnTime;
	}
	
	// Update is called once per frame
	void Update () {
		if (!World.isLoaded) return;
		
		//check live time
		if (m_ComponentCore.Dying) return;
		
		// A non-positive m_OnTime disables timed death; Start and OnReset load the timer from m_OnTime.
		if (m_OnTime>0)
		{
			m_fOnTimeTimer -= Time.deltaTime;
			if (m_fOnTimeTimer<=0)
			{
				// OnDie keeps being sent every frame after expiry until the core reports Dying.
				SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
			}
		}
		
		//check crush
		if(m_OnCrush && m_MovableObjects != null && m_MovableObjects.Length >0) {
			for(int i = 0; i<m_MovableObjects.Length;i++) {
				// The first movable object that crushes this position triggers death, and the
				// others are skipped.
				if(m_MovableObjects[i].CheckCrush(transform.position)) {
					SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
					break;
				}
			}
		}
		//check particles
		if (m_OnParticleHit) {
			IEnemy[] enemies = World.Instance.GetEnemies();
			for (int i = 0; i<enemies.Length; i++) {
				// Only enemies of type PARTICLE are tested for hits.
				if (enemies[i] != null && enemies[i].EnemyType == EEnemyType.PARTICLE)
				{
					if (enemies[i].CheckHitWith(this.gameObject))
					{
						SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
						break;
					}
				}
			}
		}
	}

	//check collisions with level
	void OnLevelCollision()
	{
		//ignore this event if the script is disabled
		if (!this.enabled) return;
		
		// Once the core is dying, later collision events are ignored so OnDie is not sent twice.
		if (m_ComponentCore.Dying) return;
		
		if (m_OnLevelCollision)
		{
			SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnDynamicCollision()
	{
		//ignore this event if the script is disabled
		if (!this.enabled) return;
		
		if (m_ComponentCore.Dying) return;
		
		if (m_OnDynamicCollision)
		{
			SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void OnHitPlayer()
	{
		//ignore this event if the script is disabled
		if (!this.enabled) return;
		
		if (m_ComponentCore.Dying) return;
		
		if (m_OnPlayerCollision)
		{
			SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	//one shout hit
	void OnHit()
	{
		//ignore this event if the script is disabled
		if (!this.enabled) return;
		
		if (m_ComponentCore.Dying) return;
		
		if (m_OnHit)
		{
			SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
		}
		
	}
	
	void OnReset()
	{
		//reset timer
		m_fOnTimeTimer = m_OnTime;
	}
	
}
