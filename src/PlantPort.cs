/*
 * Drives a plant whose state is read from the clip its Animation is playing. As a launcher, it
 * holds the player for two seconds at level start, plays its start animation, then gives control
 * back. Otherwise, once the main objective is complete, it opens after a delay, marks nearby shiny
 * pups as rescued, and pulls rescued pups in one at a time. It then steers the player to the
 * launch point and absorbs them. Another object must call Absorb to start the pulling phase.
 */
using UnityEngine;


public class PlantPort : MonoBehaviour 
{
	private const string	BONE_TOP = "Bip01_Plant/Bip_CenterPlant/Bip_TopPlant";
	private const float		ABSORB_TIME = 1.0f;
	private const float		ABSORB_DELAY_TIME = 0.15f;
	private const float		PLAYER_LAUNCH_DELAY_TIME = 2.0f;
	private const float		OPEN_DELAY_TIME = 2.0f;
	
	
	public float 	m_AbsorbDistance = 8.0f;
	public bool		m_PlayerLauncher = false;
	public Vector3 	m_HandIndicatorOffset = Vector3.zero;
	public Vector3 	m_CounterIndicatorOffset = Vector3.zero;
	
	private Animation 			m_Animation;
	private Transform 			m_BoneTop;
	private float				m_fAbsorbTimer = 0.0f;
	private float				m_fAbsorbDelay = 0.0f;
	private bool 				m_bAbsorb = false;
	private Vector3 			m_vLaunchPos;
	private DynamicCollider		m_DynamicCollider;
	private ParticleSystem		m_AbsorbParticles;
	private SoundSource 		m_SoundSource;
	private float				m_fPlayerLaunchDelayTimer = 0.0f;
	private PlayerControl		m_PlayerScript;
	private bool				m_bPlayerLaunched = false;
	/// <summary>
	/// Counts down from two seconds only while the plant is ready to open, so the open starts two
	/// seconds after the objective completes.
	/// </summary>
	private float				m_fOpenDelay = OPEN_DELAY_TIME;
	
	
	void Start () 
	{
		m_Animation = GetComponent<Animation>();
		m_BoneTop = transform.FindChild(BONE_TOP);
		DebugTools.Assert(m_BoneTop != null, "ERROR: PlantPornt bone not found: " + BONE_TOP);
		
		// PLAYER
		m_PlayerScript = World.Instance.GetPlayerScript();
		// The launcher plant pins the player at the plant's position with control locked until
		// Update releases them.
		if(m_PlayerLauncher && m_PlayerScript != null)
		{
			m_PlayerScript.LockControl();
			m_PlayerScript.ForcePosition(transform.position);
		}
		// The launch point is 12 units along the top bone's forward, at the player's current
		// height, so the later 0.5 distance check is not thrown off by height.
		m_vLaunchPos = m_BoneTop.position + m_BoneTop.forward * 12.0f;
		m_vLaunchPos.y = World.Instance.GetPlayer().transform.position.y;
		
		// PARTICLES
		Transform absorbHolder = transform.FindChild("PlantAbsorbParticles");
		if(absorbHolder != null)
			m_AbsorbParticles = absorbHolder.GetComponent<ParticleSystem>();
		
		if(m_AbsorbParticles != null)
			m_AbsorbParticles.Stop(true);
		
		// COLLIDER
		if(m_PlayerLauncher == false)
		{
			// Passes a zero vector and the BoxCollider's world-space bounds size to the
			// DynamicCollider, which is added only to non-launcher plants.
			BoxCollider barrier = GetComponent<BoxCollider>();
			m_DynamicCollider = gameObject.AddComponent<DynamicCollider>();
			m_DynamicCollider.Create(EDynamicColliderType.BOX);
			Vector3 size = new Vector3(0, 0, 0);
			m_DynamicCollider.ChangeBoxColliderSettings(size, barrier.bounds.size);
		}
		
		// SOUND
		m_SoundSource = GetComponent<SoundSource>();
	}
	
	void Update()
	{	
		if(GlobalManager.Instance.IsLoading())
			return;
	
		if(m_PlayerLauncher == false)
		{
			if(CanAbsorb() && IsOpened() == false && IsOpening() == false && IsAbsorbing() == false)
			{
				if(m_fOpenDelay <= 0)
					Open();
				else
					m_fOpenDelay -= Time.deltaTime;
					
				// While the open delay is still running, this early return skips absorbing, pup
				// rescue and the absorb timer for the frame.
				return;
			}
			
			if(m_BoneTop != null)
			{
				if(m_bAbsorb)
				{
					Pup[] pups = World.Instance.GetShinyPupsRescued();
					Pup[] shinyPups = World.Instance.GetShinyPups();
					
					// With the 0.15 second delay reset after each pup, pups are pulled in at least
					// that far apart.
					if(m_fAbsorbDelay <= 0.0f)
					{
						// The target count starts at the rescued list's length, then adds every
						// live shiny pup about to be rescued; Rescued takes a pup off the live
						// list, so none is counted twice.
						int shinyRescued = pups.Length;
						int shinyAbsorbed = 0;
						
						for(int j=0; j<shinyPups.Length; j++)
						{
							if(shinyPups[j].IsRescued() == false && 
								shinyPups[j].IsGoingToBeRescued() == false)
								continue;
							
							shinyRescued++;
						}
						
						for(int i=0; i<pups.Length; i++)
						{
							if(pups[i].IsRescued() == false)
								continue;
							
							if(pups[i].IsAbsorbed())
								shinyAbsorbed++;
							else if(pups[i].IsBeingAbsorbed())
								m_fAbsorbTimer = 0.0f;
							else
							{
								// Without an open or absorbing plant, the loop stops. In
								// idle_absorb, the first waiting pup is pulled in. While open,
								// StartAbsorb begins the absorb animation.
								if(IsOpened() == false && IsAbsorbing() == false && IsAbsorbingIdle() == false)
									break;
								else if(IsAbsorbingIdle())
								{
									if(m_SoundSource != null)
										m_SoundSource.PlaySoundFromList("Pup");
									
									pups[i].Absorb(transform.position);
									m_fAbsorbTimer = 0.0f;
									m_fAbsorbDelay = ABSORB_DELAY_TIME;
									break;
								}
								else if(IsAbsorbing() == false)
									StartAbsorb();
							}
						}
						
						// The player is absorbed only after every counted pup is absorbed. If the
						// player is more than 0.5 units away, they are steered to the launch point
						// first. Until then, ForceStop(true) is called on the player each pass.
						if(shinyAbsorbed == shinyRescued)
						{
							if(m_PlayerScript.IsBeingAbsorbed() == false)
							{
								DebugTools.LogInfo(Vector3.Distance(m_PlayerScript.Position, m_vLaunchPos).ToString());
								
								if(Vector3.Distance(m_PlayerScript.Position, m_vLaunchPos)  <= 0.5f)
								{
									if(m_SoundSource != null)
										m_SoundSource.PlaySoundFromList("Shiny", 44100);
									
									m_PlayerScript.Absorb(transform.position);
								}
								else
								{
									m_fAbsorbTimer = 0.0f;
									m_PlayerScript.ForceTarget(m_vLaunchPos, 30.0f);
								}
							}
						}
						else
							m_PlayerScript.ForceStop(true);
					}
					else if(m_fAbsorbDelay > 0)
						m_fAbsorbDelay -= Time.deltaTime;
				}
				
				// broken pups
				Pup[] pupsShiny = World.Instance.GetShinyPups();
				// Any unrescued shiny pup within m_AbsorbDistance of the check point is marked
				// rescued, whether or not Absorb has been called.
				if(pupsShiny.Length > 0)
				{
					for(int i=0; i<pupsShiny.Length; i++)
					{
						if(pupsShiny[i].IsRescued())
							continue;
						
						if(Vector3.Distance(pupsShiny[i].transform.position, GetCheckPosition()) <= m_AbsorbDistance)
						{
							pupsShiny[i].Rescued();
						}
					}
				}
			}
			
			// The absorb clips return to idle_open once the timer reaches one second without being
			// reset.
			if(IsAbsorbing())
			{
				if(m_fAbsorbTimer >= ABSORB_TIME)
				{
					AbsorbToIdle();
				}
				else
					m_fAbsorbTimer += Time.deltaTime;
			}
		}
		else
		{
			if(m_bPlayerLaunched == false)
			{
				// Control returns only after the delay has passed and the plant reports closed,
				// which includes the disappear clip. The flag makes this happen once.
				if(m_fPlayerLaunchDelayTimer >= PLAYER_LAUNCH_DELAY_TIME)
				{
					if(IsClosed() && m_PlayerScript != null)
					{
						m_PlayerScript.UnlockControl();
						
						m_bPlayerLaunched = true;
					}
				}
				else
				{
					if(m_PlayerScript.IsPreparedToBeLaunched() == false)
						m_PlayerScript.PrepareToBeLaunched();
					
					m_fPlayerLaunchDelayTimer += Time.deltaTime;
					
					// The level-start animation is started on the frame the timer crosses the
					// delay.
					if(m_fPlayerLaunchDelayTimer >= PLAYER_LAUNCH_DELAY_TIME)
					{
						if(m_SoundSource != null)
							m_SoundSource.PlaySoundFromList("Underground", 22050);
						
						m_Animation.Play("levelstart");
						m_Animation.CrossFadeQueued("disappear");
					}
				}
			}
		}
	}
	
	void OnDrawGizmos()
	{
		if(m_BoneTop != null)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawWireSphere(GetCheckPosition(), m_AbsorbDistance);
			Gizmos.DrawCube(m_vLaunchPos, new Vector3(5.0f, 5.0f, 5.0f));
		}
		
		Gizmos.color = Color.red;
		// The indicator offsets are drawn as world positions at their raw values.
		Gizmos.DrawCube(m_HandIndicatorOffset, Vector3.one);
		Gizmos.color = Color.green;
		Gizmos.DrawCube(m_CounterIndicatorOffset, Vector3.one);
	}
	
	public Vector3 	GetCheckPosition()
	{	
		// The check point lies 0.8 times the absorb distance ahead of the top bone, at y = 0. With
		// the default distance of 8, that is 6.4 units ahead.
		Vector3 checkPos = m_BoneTop.position + (m_AbsorbDistance / 1.25f) * m_BoneTop.forward;
		checkPos.y = 0.0f;
		
		return checkPos;
	}
	
	public bool 	IsOpened()
	{
		return m_Animation.IsPlaying("idle_open");
	}
	
	private bool	IsOpening()
	{
		return m_Animation.IsPlaying("open");
	}
	
	private bool 	IsAbsorbing()
	{
		return m_Animation.IsPlaying("start_absorb") ||
		m_Animation.IsPlaying("idle_absorb") ||
		m_Animation.IsPlaying("end_absorb");
	}
	
	private bool 	IsAbsorbingIdle()
	{
		return m_Animation.IsPlaying("idle_absorb");
	}
	
	private bool	IsClosed()
	{
		// The disappear clip counts as closed, so the launcher can release the player while it
		// plays.
		return m_Animation.IsPlaying("idle_closed") ||
		m_Animation.IsPlaying("disappear");
	}
	
	private bool	CanAbsorb()
	{
		return World.Instance.IsMainObjectiveCompleted();
	}
	
	public void 	Absorb()
	{
		m_bAbsorb = true;
		
		// Disabling the collider when absorbing starts stops further contacts with this plant.
		collider.enabled = false;
		
		if(m_AbsorbParticles != null)
			m_AbsorbParticles.Play(true);
	}
	
	public Vector3	GetLaunchPos()
	{
		return m_vLaunchPos;
	}
	
	private void 	Open()
	{
		if(IsOpened() == false && IsOpening() == false)
		{
			m_Animation.Play("open");
			m_Animation.PlayQueued("idle_open");
		}
	}
	
	private void 	StartAbsorb()
	{
		m_fAbsorbTimer = 0.0f;
	
		if(IsOpened() && IsAbsorbing() == false)
		{
			m_Animation.Play("start_absorb");
			m_Animation.PlayQueued("idle_absorb");
		}
	}
	
	private void 	AbsorbToIdle()
	{
		m_Animation.Play("end_absorb");
		m_Animation.PlayQueued("idle_open");
	}
	
	private void 	Close()
	{
		m_Animation.Play("idle_closed");
	}
	
	private void	LaunchShiny()
	{
		if(m_BoneTop != null)
		{	
			m_PlayerScript.ForceTarget(m_BoneTop.position + m_BoneTop.forward * 20.0f);
			
			// Passes true when the launch point is not to the left of the plant on x.
			m_PlayerScript.ForceGoOutPlantState(m_vLaunchPos.x < transform.position.x ? false : true);
		}
	}
	
	public Vector3 GetHandIndicatorOffset()
	{
		return m_HandIndicatorOffset;
	}
	
	public Vector3 GetCounterIndicatorOffset()
	{
		return m_CounterIndicatorOffset;
	}
}
