/*
 * Drives one segment of a chained centipede boss: each segment finds its neighbours through
 * ComponentSyncMovement, and a segment with no next is the head while one with no previous is the
 * tail. A hit on the head flags it; in LateUpdate a flagged segment, after a short delay, flags
 * its previous neighbour, so the flip ripples toward the tail, and each flagged segment stops,
 * rolls upside down and enables ComponentCanDie for a fixed time before restoring. Body hits
 * landed in that window go into a shared static count that drives heart drops and the last-body
 * collider changes. OnDie relinks neighbours, and once only head and tail remain the head ends the
 * fight.
 */
using UnityEngine;

/*
 * When head is hit : 
 * - notify all, rotate head, stop moving
 */
[RequireComponent(typeof(ComponentSyncMovement))]
[RequireComponent(typeof(ComponentCore))]
public class CentipedeBoss : MonoBehaviour {
	/// <summary>
	/// Each segment counts this down on its own before flagging its previous neighbour, so the
	/// ripple advances about one segment per 0.05 s plus a frame.
	/// </summary>
	const float REVERSE_DELAY_TIME = 0.05f;
	/// <summary>
	/// Added to the head's stored default nav speed per OnBodyDestroyed; it takes effect when
	/// RestoreHead reapplies the speed.
	/// </summary>
	const float SPEED_INCREASE = 0.45f;
	/// <summary>
	/// Seconds a segment stays flipped, counted only after the reverse delay; then
	/// SetHitHead(false) lets the next LateUpdate restore it.
	/// </summary>
	const float TIME_HEAD_INACTIVE = 6.0f;
	const float TIME_FLICKERING = 0.5f;

	public GameObject		m_TriggerAfterCombat;
	public Item				m_HeartItem;
	public AudioClip		m_BossMusic;

	ComponentCore 			m_ComponentCore;

	ComponentSyncMovement 	m_ComponentSyncMovement;
	ComponentSyncMovement 	m_ComponentSyncMovementPrevious;
	ComponentSyncMovement 	m_ComponentSyncMovementNext;
	CentipedeBoss 			m_CentipedePrevious;
	CentipedeBoss 			m_CentipedeNext;
	ComponentFollowPathMovement m_ComponentFollowPathMovement;
	NavMeshAgent 			m_NavMeshAgent;
	ComponentCanDie 		m_ComponentCanDie;
	PlayerControl 			m_PlayerScript;
	Animation 				m_Animation;
	bool 					m_bCheckFirstUpdate = true;
	bool 					m_bHitHead = false;

	bool 					m_bAss;
	bool 					m_bHead;
	bool 					m_bHitBody;
	/// <summary>
	/// Static, so it is shared by every segment; it is the count of landed body hits used for heart
	/// drops and IsLastBody, set back to 0 by each segment's Start so every fight counts anew.
	/// </summary>
	static int 				ms_iHitCount = 0;

	float 					m_ReverseDelay = REVERSE_DELAY_TIME;
	
	float 					m_TimeHeadInactive = TIME_HEAD_INACTIVE;

	Material				m_BossMaterial;
	float 					m_fDelayRestoreBody = 3.0f;

	float					m_fDefaultNavSpeed;

	bool 					m_bFlickering = false;
	float					m_fTimeFlickering = TIME_FLICKERING;

	BoxCollider				m_BoxCollider;
	/// <summary>
	/// Doubled X and Z footprint given to a flipped middle segment once IsLastBody holds; the
	/// default sizes are put back when the flip ends.
	/// </summary>
	float					m_fColliderSizeXDouble;
	float					m_fColliderSizeZDouble;
	float					m_fColliderSizeXDefault;
	float					m_fColliderSizeZDefault;

	ParticleSystem			m_TargetParticlesHead;
	ParticleSystem			m_TargetParticlesBody;
	public CentipedeBoss Previous { get{ return m_CentipedePrevious; } }
	public CentipedeBoss Next { get{ return m_CentipedeNext; } }

	// Use this for initialization
	void Start () {
		m_ComponentCore = GetComponent<ComponentCore>();
		m_ComponentSyncMovement = GetComponent<ComponentSyncMovement>();

		m_ComponentFollowPathMovement = GetComponent<ComponentFollowPathMovement>();
		m_NavMeshAgent = GetComponent<NavMeshAgent>();
		m_ComponentCanDie = GetComponent<ComponentCanDie>();

		// Neighbour links are read once here; afterwards they change only through NotifyNewPrev
		// and NotifyNewNext.
		if (m_ComponentSyncMovement.m_PreviousGO != null)
		{
			m_CentipedePrevious = m_ComponentSyncMovement.m_PreviousGO.GetComponent<CentipedeBoss>();
		}
		if (m_ComponentSyncMovement.m_NextGO != null)
		{
			m_CentipedeNext = m_ComponentSyncMovement.m_NextGO.GetComponent<CentipedeBoss>();
		}
		if (m_ComponentSyncMovement.m_PreviousGO != null)
		{
			m_ComponentSyncMovementPrevious = m_ComponentSyncMovement.m_PreviousGO.GetComponent<ComponentSyncMovement>();
		}
		
		m_Animation = GetComponent<Animation>();
		m_bAss = IsAss();
		m_bHead = IsHead();

		if (m_NavMeshAgent != null)
		{
			m_fDefaultNavSpeed = m_NavMeshAgent.speed;
		}
		m_PlayerScript = World.Instance.GetPlayerScript();
		
		m_BossMaterial = null;
		// Renderer.material hands back a per-renderer material instance, so the flicker colour
		// touches only this segment; only the first renderer with a material is used.
		foreach (Renderer renderer in GetComponentsInChildren<Renderer>())
		{
			if (renderer != null && renderer.material != null) 
			{
				m_BossMaterial = renderer.material;
				break;
			}
		}

		// instantiate particles on head
		if (IsHead() == true) 
		{
			GameObject targetParticle = (GameObject)Instantiate(Resources.Load("BossTarget"));
			m_TargetParticlesHead = targetParticle.GetComponent<ParticleSystem>();
			
			if (m_TargetParticlesHead != null) 
			{
				m_TargetParticlesHead.transform.position = transform.position + new Vector3(0.0f, 5.0f, 0.0f);
				m_TargetParticlesHead.transform.parent = transform;
			}
		}else if (IsAss() == false)
		{
			GameObject targetParticle = (GameObject)Instantiate(Resources.Load("GradientParticles"));
			m_TargetParticlesBody = targetParticle.GetComponent<ParticleSystem>();
			
			if (m_TargetParticlesBody != null) 
			{
				m_TargetParticlesBody.transform.position = transform.position + new Vector3(0.0f, -3.0f, 0.0f);
				m_TargetParticlesBody.transform.parent = transform;
				m_TargetParticlesBody.Stop();
			}
		}

		// Prefills the pool with the effect Update spawns when the fight ends.
		PoolManager.Instance.Fill(Resources.Load("LastHitBoss"), 1);
		
		if (m_HeartItem != null)
			m_HeartItem.ResetItem();
		ms_iHitCount = 0;
		
		m_BoxCollider = transform.GetComponent<BoxCollider>();
		
		if(m_BoxCollider != null)
		{
			m_fColliderSizeXDouble = m_BoxCollider.size.x * 2.0f;
			m_fColliderSizeZDouble = m_BoxCollider.size.z * 2.0f;

			m_fColliderSizeXDefault = m_BoxCollider.size.x;
			m_fColliderSizeZDefault = m_BoxCollider.size.z;
		}
	}

	void Update()
	{
		// Update runs before LateUpdate, so while flipped RotateHead enables ComponentCanDie again
		// later in the same frame.
		if (m_bCheckFirstUpdate == true && m_ComponentCanDie != null) 
		{
			// Triggers are not activated until the boss is first activated
			SetEnableCanDie(false);
		}
		
		// If only the head and the tail remain, we'll destroy the parent
		if(IsHead() && IsEndBoss()) 
		{
			// Runs every frame while the head has only the tail behind it; deactivating the parent
			// group stops further updates, but without a parent only the trigger is activated.
			if (m_TriggerAfterCombat != null) {
				m_TriggerAfterCombat.SetActiveRecursively(true);
			}

			if (transform.parent != null){
				PoolManager.Instance.InstantiateObject(Resources.Load("LastHitBoss"), transform.position, Quaternion.identity, true);
				transform.parent.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	/// <summary>
	/// Only the head can start a flip; a body hit counts only once this segment is already flagged,
	/// and tail hits never count.
	/// </summary>
	void OnHit(){

		// If we are the head, send head hit
		if (m_CentipedeNext == null) 
		{
			SetHitHead(true);

			if(m_TargetParticlesHead != null) 
			{
				m_TargetParticlesHead.Stop();
			}
		}

		if (m_bHitHead == false)
		{
			return ;
		}

		if (IsHead() == false && IsAss() == false) // If we get hit, but we are not the head
		{
			SetHitBody(true);
			ms_iHitCount++;
			Transform bodyGroup = transform.parent;
			if (bodyGroup != null) 
			{
				// Every child of the group, this segment, head and tail included, gets
				// OnBodyDestroyed, so all start flickering and the head gains speed.
				for (int i = 0; i < bodyGroup.GetChildCount(); i++) 
				{
					// body part flickering, help influencing the speed increase
					if(bodyGroup.GetChild(i) != null)
						bodyGroup.GetChild(i).SendMessage("OnBodyDestroyed", SendMessageOptions.DontRequireReceiver);
				}
			}
			
			// A heart drops only at exactly the 5th and 10th body hit of a fight.
			if(ms_iHitCount == 5 || ms_iHitCount == 10) 
			{
				if(m_HeartItem != null) 
				{
					m_HeartItem.ChangeStartPos(transform.position);
					m_HeartItem.Respawn();
				}
			}
		}
	}

	/// <summary>
	/// Splices this segment out of the chain: with tail A, body B, head C, B dying gives A the next
	/// C and C the previous A.
	/// </summary>
	void OnDie() {
		if ( m_CentipedePrevious != null )
			m_CentipedePrevious.NotifyNewNext( m_CentipedeNext != null ? m_CentipedeNext.gameObject : null );
		if ( m_CentipedeNext != null )
			m_CentipedeNext.NotifyNewPrev( m_CentipedePrevious != null ? m_CentipedePrevious.gameObject : null );
	}
	

	/// <summary>
	/// Even with false this turns off rotation updates and sets the sync lock; the following
	/// LateUpdate's RestoreHead switches both back.
	/// </summary>
	public void SetHitHead(bool _hitHead)
	{
		if (m_NavMeshAgent != null) 
		{
			m_NavMeshAgent.updateRotation = false;
		}
		if (m_ComponentSyncMovement != null) 
		{
			m_ComponentSyncMovement.SetLock(false, true);
		}
		m_bHitHead = _hitHead;
	}

	/// <summary>
	/// Called every frame while flipped; the previous segment then runs its own delay before
	/// flipping and notifying further.
	/// </summary>
	void SendNotification() 
	{
		if (m_CentipedePrevious != null) 
		{
			m_CentipedePrevious.SetHitHead(true);
		}
	}

	void OnBodyDestroyed()
	{
		if(IsHead()) 
			m_fDefaultNavSpeed += SPEED_INCREASE;

		m_bFlickering = true;
		m_fTimeFlickering = TIME_FLICKERING;
	}


	void LateUpdate()
	{
		if (m_bHitHead == true) 
		{
			if (m_ReverseDelay >= 0.0f)
			{
				m_ReverseDelay -= Time.deltaTime;
			}
			else 
			{
				SendNotification();
				RotateHead();

				if(IsHead() == false && IsAss() == false && m_TargetParticlesBody != null && m_TargetParticlesBody.isPlaying == false)
				{
					m_TargetParticlesBody.Play();
				}

				// If hit we'll flicker (white color)
				if(m_BossMaterial != null && m_bFlickering == true) 
				{
					if(m_fTimeFlickering >= 0.0f ) 
					{
						m_fTimeFlickering -= Time.deltaTime;
						
						// Overbright while the remaining time modulo 0.2 is at most 0.125: at 0.45
						// s left, 0.05 gives bright; at 0.35 s, 0.15 gives white.
						if((m_fTimeFlickering % 0.2f <= (TIME_FLICKERING / 4)))
						{
							Color color = new Color(2.0f, 2.0f, 2.0f);
							m_BossMaterial.color = color;
						}else{
							m_BossMaterial.color = Color.white;
						}
					}else{
						m_BossMaterial.color = Color.white;
					}
				}
				
				// If we are the last body collider will disable
				if(IsHead() && IsLastBody()) 
				{
					// IsLastBody depends only on the shared hit count, so head and tail lose their
					// colliders as soon as the count matches while they are flipped.
					transform.collider.enabled = false;
				}
								
				if (IsAss() && IsLastBody())
				{
					transform.collider.enabled = false;
				}
				
				if(!IsHead() && !IsAss() && IsLastBody() && m_BoxCollider != null) 
				{
					m_BoxCollider.size = new Vector3(m_fColliderSizeXDouble, m_BoxCollider.size.y, m_fColliderSizeZDouble);
				}
				
				// The inactive timer starts only after the reverse delay has run out, so a segment
				// stays flipped about 6.05 s.
				if (m_TimeHeadInactive >= 0.0f)
				{
					m_TimeHeadInactive -= Time.deltaTime;
				}else{
					 SetHitHead(false);
				}
			}
		}else{
			if(IsHead() && m_TargetParticlesHead != null) 
			{
				m_TargetParticlesHead.Play();
			}else if(IsAss() == false && m_TargetParticlesBody != null){
				m_TargetParticlesBody.Stop();
				m_TargetParticlesBody.Clear();
			}
		 	// Runs every frame while not flagged, easing the roll back toward 0 and resetting both
		 	// timers for the next flip.
		 	RestoreHead();

			if(IsHead() == true) 
			{
				transform.collider.enabled = true;
			}

			if(IsAss() == true) 
			{
				transform.collider.enabled = true;
			}

			if(m_BoxCollider != null)
				m_BoxCollider.size = new Vector3(m_fColliderSizeXDefault, m_BoxCollider.size.y, m_fColliderSizeZDefault);
			if(m_BossMaterial != null)
				m_BossMaterial.color = Color.white;
			SetHitBody(false);
			m_bFlickering = false;
		}
	}

	
	public void RotateHead()
	{
		// Lerp factor 10 × deltaTime moves about a sixth of the way per frame at 60 fps, so the
		// roll toward 180 degrees eases in over several frames.
		transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0.0f, transform.localRotation.eulerAngles.y, 180.0f), 10.0f * Time.deltaTime);
		
		if (m_ComponentFollowPathMovement != null)
		{
			m_ComponentFollowPathMovement.enabled = false;
		}

		if (m_NavMeshAgent != null)
		{
			m_NavMeshAgent.speed = 0.0f;
		}


		if (m_ComponentCanDie != null) 
		{
			SetEnableCanDie(true);
		}
		
		// Idle plays at double speed while flipped; RestoreHead sets it back to 1.
		m_Animation["idle"].speed = 2.0f;
	}

	public void StartBoss()
	{
		// Does nothing until both World and GlobalManager report loaded; then the player is frozen
		// with a fear face and the boss music starts.
		if (!World.isLoaded || !GlobalManager.isLoaded)
			return;
		
		if (m_PlayerScript != null)
		{
			m_PlayerScript.ForceFace("fear");
			m_PlayerScript.ForceStop(true, true);
		}

		if (m_BossMusic != null) 
		{
			GlobalManager.Instance.PlayMusic(m_BossMusic);
		}
	}

	void SetEnableCanDie(bool _EnableCanDie)
	{
		m_ComponentCanDie.enabled = _EnableCanDie;
	}

	public void SetHitBody(bool _HitBody)
	{
		m_bHitBody = _HitBody;
	}

	void RestoreHead()
	{
		if (m_ComponentSyncMovement != null) 
		{
			m_ComponentSyncMovement.SetLock(false, false);
		}
		transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0.0f, transform.localRotation.eulerAngles.y, 0.0f), 10.0f * Time.deltaTime);
		
		if (m_ComponentFollowPathMovement != null)
		{
			m_ComponentFollowPathMovement.enabled = true;
		}
		
		if (m_NavMeshAgent != null)
		{
			m_NavMeshAgent.updateRotation = true;
			m_NavMeshAgent.speed = m_fDefaultNavSpeed;
		}
		m_Animation["idle"].speed = 1.0f;
		
		m_ReverseDelay = REVERSE_DELAY_TIME;
		m_TimeHeadInactive = TIME_HEAD_INACTIVE;
	}

	/// <summary>
	/// Reads the current link, so a segment becomes the tail when relinking drops its previous
	/// neighbour.
	/// </summary>
	bool IsAss()
	{
		if(m_CentipedePrevious == null) 
			return true;
		
		return false;
	}
	
	bool IsHead()
	{
		if(m_CentipedeNext == null) 
			return true;
		
		return false;
	}

	// Called by my NEXT, to notify me of its PREVIOUS so I can set it as my NEW NEXT
	// if _newPrev is null => We are last and we die!
	public void NotifyNewPrev(GameObject _newPrev)
	{
		// m_CentipedePrevious is replaced only when the new previous object is not null; a null
		// leaves the cached reference as it was.
		if (m_ComponentSyncMovement != null)
		{
			m_ComponentSyncMovement.m_PreviousGO = _newPrev;
			m_ComponentSyncMovement.GetScriptsFromGO();
			if (m_ComponentSyncMovement.m_PreviousGO != null)
			{
				m_CentipedePrevious = m_ComponentSyncMovement.m_PreviousGO.GetComponent<CentipedeBoss>();
			}
		}
	}

	// Called by my PREVIOUS to notify me of its NEXT so I can set it as my NEW PREVIOUS
	// if _newNext is null => We are first and we die!
	public void NotifyNewNext(GameObject _newNext)
	{
		if (m_ComponentSyncMovement != null)
		{
			// The body distance is read before the next object changes and written back after, so
			// the spacing stays the same across relinking.
			float prevBodyDistance = m_ComponentSyncMovement.GetBodyDistance();
			m_ComponentSyncMovement.m_NextGO = _newNext;
			m_ComponentSyncMovement.SetBodyDistance( prevBodyDistance );
			m_ComponentSyncMovement.GetScriptsFromGO();
			if (m_ComponentSyncMovement.m_NextGO != null)
			{
				m_CentipedeNext = m_ComponentSyncMovement.m_NextGO.GetComponent<CentipedeBoss>();
			}
		}
	}

	/// <summary>
	/// Only a middle segment with both neighbours flags them; the head or tail calling this does
	/// nothing.
	/// </summary>
	public void NotifyHitBody()
	{
		if (m_CentipedeNext != null && m_CentipedePrevious != null)
		{
			m_CentipedePrevious.SetHitBody(true);
			m_CentipedeNext.SetHitBody(true);
		}
	}
	
	// Check if we are head and only the tail remains behind us
	bool IsEndBoss()
	{
		// True for a head whose previous segment has no previous, e.g. head C with tail A after B
		// has died.
		if (IsHead() && m_CentipedePrevious != null && m_CentipedePrevious.Previous == null)
			return true;
		
		return false;
	}
	
	bool IsLastBody()
	{
		// Compares the shared hit count with the group's child count minus 3: with 10 children it
		// is true only at exactly 7 hits, since the test is equality.
		if(ms_iHitCount == transform.parent.GetChildCount() - 3) 
		{
			return true;
		}
		
		return false;
	}
}
