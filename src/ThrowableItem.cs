/*
 * Moves a thrown Item in a straight line each physics step and decides what it hit by raycasting
 * along the segment it just travelled. Throw starts the flight and sets the timers, FixedUpdate
 * advances the item and casts first against the enemy mask and then the level mask, CheckRay picks
 * the outcome (kill, stun, stem launch, OnHit message or plain impact), and DestroyItem ends the
 * flight and calls Item.ResetItem. Flight ends on a hit or when the two-second timer runs out. The
 * hit particle and trail are created once in Start and reused for every throw.
 */
using UnityEngine;


[AddComponentMenu("Scripts/Gameplay Components/Throwable Item")]
[RequireComponent(typeof(Item))]
public class ThrowableItem : MonoBehaviour 
{
	/// <summary>
	/// When this runs out the item is destroyed like a wall hit, with hit particles.
	/// </summary>
	private const float AUTODESTROY_TIME					= 2.0f; // in seconds
	/// <summary>
	/// While this runs, the enemy ray starts further back and reaches further, so targets at or
	/// just behind the throw origin are still caught.
	/// </summary>
	private const float THROWABLEITEM_HIT_SECUIRTY_TIME		= 0.25f; // security time
	private const float CUSTOM_CHECK_DISTANCE				= 4.0f; // in order to stretch the raycast a little bit

	public LayerMask m_CollisionMask;
	public LayerMask m_LevelCollisionsMask;
	public AudioClip m_DestroySound;
	public float m_ThrowSpeed = 50.0f;
	public string m_HitParticleName = "ObjectHitParticles";
			
	/// <summary>
	/// Throw does not normalize it, so its length scales the per-step travel and the ray's
	/// pull-back.
	/// </summary>
	private Vector3 m_vThrowDir;
	private bool m_bThrown;
	private Item m_ParentScript;
	private Vector3 m_LastPosition;
	private ParticleSystem m_HitParticle;
	private TrailRenderer m_TrailRenderer;

	private float m_AutodestroyTimer;
	private float m_HitSecurityTimer;
	
	
	void Start()
	{		
		m_ParentScript = GetComponent<Item>();

		// Left unparented so the particle plays where the impact happened.
		GameObject go =(GameObject)Instantiate(Resources.Load(m_HitParticleName), transform.position, Quaternion.identity);

		if (go	!= null)
		{
			m_HitParticle = go.GetComponent<ParticleSystem>();
			m_HitParticle.Stop();
		}

		GameObject goTrail =(GameObject)Instantiate(Resources.Load("ThrowableItemTrailParticle"), transform.position, Quaternion.identity);
		if (goTrail != null)
		{
			goTrail.transform.parent = transform;
			m_TrailRenderer = goTrail.GetComponent<TrailRenderer>();

			DebugTools.Assert(m_TrailRenderer	!= null, "ERROR: (ThorwableItem) Trail Particle needs a TrailRenderer!");

			if (m_TrailRenderer != null)
				m_TrailRenderer.enabled = false;
		}
	}
	
	void FixedUpdate()
	{		
		if (GlobalManager.Instance.IsLoading())
			return;
		
		if ( !IsThrown() )
			return;
									
		// In FixedUpdate Time.deltaTime is the fixed step; at speed 50 and a 0.02 s step a unit
		// direction moves 1 unit per step.
		transform.position += m_vThrowDir*(m_ThrowSpeed*Time.deltaTime);

		Ray ray;
		float fRayCheckDistance = CUSTOM_CHECK_DISTANCE;
		// Example with a unit direction: the ray starts 10 units behind the last position and
		// reaches 16, so it covers about 6 units ahead instead of 4.
		if (m_HitSecurityTimer >= 0.0f)
		{
			m_HitSecurityTimer -= Time.deltaTime;
			ray = new Ray(m_LastPosition - m_vThrowDir * 10.0f, transform.position - m_LastPosition);
			fRayCheckDistance *= 4.0f;
		}
		else
		{
			ray = new Ray(m_LastPosition, transform.position - m_LastPosition);
		}
		// Enemy-mask hits come first; a hit ends the step without testing level geometry or moving
		// m_LastPosition.
		if (CheckRay(ray, fRayCheckDistance, m_CollisionMask))
			return;
		ray = new Ray(m_LastPosition, transform.position - m_LastPosition);
		fRayCheckDistance = CUSTOM_CHECK_DISTANCE;
		if (CheckRay(ray, fRayCheckDistance, m_LevelCollisionsMask))
			return;
		
		// Only updated when nothing was hit, so the next ray covers exactly the next segment
		// travelled.
		m_LastPosition = transform.position;
		
		m_AutodestroyTimer -= Time.deltaTime;
		if (m_AutodestroyTimer <= 0.0f)
		{
			DebugTools.LogInfo("ThrowableItem AutoDestroy!");
			DestroyItem(false);
		}
	}
	
	/// <summary>
	/// Returns true after the item has been destroyed by a hit; callers must stop processing on
	/// true.
	/// </summary>
	bool CheckRay(Ray _ray, float _fRayCheckDistance, LayerMask _collisionMask)
	{
		Debug.DrawRay(_ray.origin, _ray.direction * _fRayCheckDistance, Color.green,2.0f);
		
		RaycastHit hit;
		if (Physics.Raycast(_ray, out hit, _fRayCheckDistance, _collisionMask))
		{
			GameObject _collidingGO = hit.collider.gameObject;
							
			// Items that cannot stun skip enemy, stem and core handling and fall through to the
			// generic impact below.
			if (m_ParentScript.CanStun())
			{
				if (_collidingGO != null &&
					(_collidingGO.layer == LayerMask.NameToLayer("Enemies") || _collidingGO.layer == LayerMask.NameToLayer("DynamicCollider")))
				{
					IEnemy enemy = World.Instance.GetEnemyFromGameObject(_collidingGO);
					if (enemy != null)
					{
						// A killing thorn kills a killable enemy; otherwise a stunnable enemy is
						// stunned, and if neither applies handling continues.
						if(m_ParentScript.ItemType == EItemType.PROJECTILE_THORN && m_ParentScript.CanKill() && enemy.CanBeKilled())
						{
							DebugTools.LogInfo("ThrowableItem collided with: " + enemy.GetGameObject().name);
							enemy.Kill();

							DestroyItem(true);
							return true;
						}
						else if(enemy.CanBeStunned())
						{
							DebugTools.LogInfo("ThrowableItem collided with: " + enemy.GetGameObject().name);
							enemy.Stun();
	
							DestroyItem(true);
							return true;
						}
					}

					// A seed hitting a Stem-tagged dynamic collider launches the Stem script on
					// its parent.
					if(m_ParentScript != null && 
						m_ParentScript.m_ItemType == EItemType.PROJECTILE_SEED &&
						_collidingGO.layer == LayerMask.NameToLayer("DynamicCollider") &&
						_collidingGO.CompareTag("Stem") && 
						_collidingGO.transform.parent != null)
					{	
						Stem stemScript = _collidingGO.transform.parent.GetComponent<Stem>();
						if (stemScript != null)
						{
							DebugTools.LogInfo("ThrowableItem collided with: " + stemScript.name);
							stemScript.Launch();
	
							DestroyItem(true);
							return true;												
						}
					}

					// Non-enemy targets with a ComponentCore absorb the item without hit
					// particles; OnHit is sent only for items that can kill.
					if(enemy == null)
					{
						ComponentCore componentCore = _collidingGO.GetComponent<ComponentCore>();
						if (componentCore != null)
						{
							if(m_ParentScript.CanKill())
							{
								_collidingGO.SendMessage("OnHit", gameObject, SendMessageOptions.DontRequireReceiver);
							}
							DebugTools.LogInfo("ThrowableItem collided with: " + _collidingGO.name);
		
							DestroyItem(true);
							return true;
						}
					}
				}
			}

			// Generic impact: dynamic colliders are notified, then the item is destroyed with hit
			// particles.
			if (_collidingGO.layer == LayerMask.NameToLayer("DynamicCollider")) 
			{
				DynamicColliderListener dynamicCollider = _collidingGO.GetComponent<DynamicColliderListener>();
				if (dynamicCollider != null)
				{
					dynamicCollider.OnCollision(this.gameObject);
				}
			}
			
			DebugTools.LogInfo("ThrowableItem collided with: " + _collidingGO.name);
			DestroyItem(false);
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// True skips the hit particle; the destroy sound plays either way through a pooled Speaker.
	/// </summary>
	void DestroyItem(bool _bEnemyHit)
	{
		DebugTools.LogInfo("ThrowableItem::DestroyItem(" + _bEnemyHit.ToString() + ")");
		if (!_bEnemyHit)
		{
			m_HitParticle.gameObject.SetActiveRecursively(true);
			m_HitParticle.transform.position = transform.position;
			m_HitParticle.Play();
		}
		PoolableSound poolSound =(PoolableSound)PoolManager.Instance.InstantiateObject(Resources.Load("Speaker"), transform.position, Quaternion.identity, true);
		if (m_DestroySound != null && poolSound != null)
			poolSound.SetAudio(m_DestroySound);

		// Stops FixedUpdate from moving the item and lets Throw start a new flight.
		m_bThrown = false;
		
		if (m_TrailRenderer != null)
			m_TrailRenderer.enabled = false;
		
		if (m_ParentScript != null)
			m_ParentScript.ResetItem();
	}

	public void Throw(Vector3 _vDir)
	{
		if (_vDir.magnitude < 0.01)
			return;
		
		// A throw during flight is ignored; direction and timers keep their values.
		if(!IsThrown())
		{
			if (m_TrailRenderer != null)
				m_TrailRenderer.enabled = true;

			m_AutodestroyTimer = AUTODESTROY_TIME;
			m_LastPosition = transform.position;
			transform.parent = null;
			
			m_vThrowDir = _vDir;
			m_HitSecurityTimer = THROWABLEITEM_HIT_SECUIRTY_TIME;
			m_bThrown = true;
		}
	}

	public bool IsThrown()
	{
		return m_bThrown;
	}
}
