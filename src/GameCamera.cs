using UnityEngine;
using System.Collections.Generic;

// This class controls the Game camera behaviour



public class GameCamera : MonoBehaviour {
	
	private enum ECameraMoveDir {
		UP 			= 1,
		DOWN 		= 2,
		LEFT 		= 4,
		RIGHT 		= 8
	}
	
	// To avoid having magic numbers everywhere :)
	private const float PUPS_DEATH_CAMERA_ZOOM			= 0.3f;
	
	// Editor variables
	public 	float				m_CameraSpeed			= 18.0f;					// Default camera speed
	public 	float				m_CameraMargin			= 4.0f;						// How much the camera shows to the character front when moving forward
	public 	bool				m_DisableVertical		= true;						// For "Forward" levels, the vertical movement of the camera will be disabled
	public	bool				m_DisableHorizontal;										// For "Vertical" levels, the horizontal movement of the camera will be disabled
	
	public 	float				m_ScrollSpeed			= 0.25f;
	public 	float				m_ScrollMaxDist			= 20.0f;
	
	private Camera				m_Camera;													// The camera associated to this script
	private GameObject			m_Shiny;													// The player itself
	private PlayerControl		m_ShinyPlayerControlScript;									// For easier accessing the controller
	
	private Vector3				m_vTargetPos;
	
	private List<CameraZone>	m_vCameraZones			= new List<CameraZone>();
	
	// Scrolling
	private Vector3				m_vScrollStartPos		= Vector3.zero;
	private bool				m_bScrolling;
	private Vector3				m_vCameraPosBeforeScrolling	= Vector3.zero;
	
	// Relocate
	private bool				m_bRelocate;
	private float				m_fRelocateSpeedupPercent	= 1.0f;
	
	// Model camera offset
	private Vector3				m_vOffset 				= Vector3.zero;
	private Vector3				m_vCurrentOffset 		= Vector3.zero;
	
	// Pups death camera
	private float 				m_fDefaultFOV;
	private float				m_fDefaultY;
	private bool 				m_bPupsDeathCamera;
	private float 				m_fZoomPercent 			= 1.0f;
	
	// Camera shake
	private float 				m_fShakeIntensity;
	private float 				m_fShakeTime;
	
	public Vector3 Offset {
		get {
			return m_vOffset;	
		} set {
			m_vOffset = value;
		}
	}
	
	// Use this for initialization
	void Start () {
	    m_Camera = GetComponent<Camera>();
		DebugTools.Assert(m_Camera!=null, "This script should be attached to the main camera");
		
		m_Shiny = GameObject.FindGameObjectWithTag("Player");
		DebugTools.Assert(m_Shiny!=null, "Shiny not found by Camera! Check that Shiny has the PLAYER tag assigned");
		
		if(m_Shiny!=null) {
			m_ShinyPlayerControlScript = m_Shiny.GetComponent<PlayerControl>();
			m_vTargetPos = transform.position;
		}
		
		m_vCameraZones.Clear();
		GameObject[] vCameraZones = GameObject.FindGameObjectsWithTag("CameraZone");
		foreach(GameObject go in vCameraZones) {
			CameraZone cameraZoneScript = go.GetComponent<CameraZone>();
			DebugTools.Assert((cameraZoneScript!=null), "CAUTION! A CameraZone doesn't include the CameraZone script");
			if(cameraZoneScript!=null) {
				m_vCameraZones.Add(cameraZoneScript);
			}
		}
		
		m_fDefaultFOV = m_Camera.fieldOfView;
		m_fDefaultY = transform.position.y;
	}
	
	// Update is called once per frame
	void LateUpdate () {
		
		if(GlobalManager.Instance.IsLoading()) {
			return;
		}
		
		// Null check
		if(m_Camera==null || m_Shiny==null || m_ShinyPlayerControlScript==null || m_ShinyPlayerControlScript.IsDying()) {
			return;
		}
		
		// Debug shake
		if(Debug.isDebugBuild && Input.GetKeyDown(KeyCode.S)) {
			Shake(0.75f, 1.0f);
		}
		
		
		// The death zoom replaces normal following entirely until the level reacts to it.
		if(m_bPupsDeathCamera) {
			// Pups death camera
			UpdatePupsDeathCamera();
		} else {
			// Default camera
			if(CanMove()) {
				//update model camera offset
				Vector3 newPos = transform.position;
				float fFinalSpd = 0;
				
				if( m_bScrolling ) {
					
				} else {
					// The offset approaches its target by deltaTime of the remaining gap each
					// frame, an exponential ease.
					m_vCurrentOffset += (m_vOffset-m_vCurrentOffset) * Time.deltaTime;
							
					// Relocating camera
					if(!m_bRelocate) {
						// Relocation starts when the player speeds up or any offset is applied,
						// and stays on until the camera is within 0.5 units of its target.
						m_bRelocate = (m_ShinyPlayerControlScript.IsSpeedingUp()) || (m_vCurrentOffset.magnitude > 0.0f);
			
						// Adapting the relocating speed up percent when moving logical camera
						if( m_vCurrentOffset.magnitude > 0.1f ) {
							// A visible offset moves at normal speed; otherwise the camera catches
							// up at double speed.
							m_fRelocateSpeedupPercent = 1.0f;
						} else {
							m_fRelocateSpeedupPercent = 2.0f;
						}
					}
					
					Vector3 vShinyDir = m_ShinyPlayerControlScript.GetMovementVector().normalized;
					
					// Where shiny is (without margin and offset)
					Vector3 defaultShinyPos = new Vector3(m_Shiny.transform.position.x, m_fDefaultY, m_Shiny.transform.position.z);
					
					// Shiny offset camera position
					Vector3 shinyCameraPosition = defaultShinyPos;
					if( !m_DisableHorizontal ) {
						// The camera leads the player by the margin along the movement direction,
						// on each axis that is not disabled.
						shinyCameraPosition.x += vShinyDir.x * m_CameraMargin;
					}
					if( !m_DisableVertical ) {
						shinyCameraPosition.z += vShinyDir.z * m_CameraMargin;
					}
					// Camera offsetted + shiny
					m_vTargetPos = shinyCameraPosition + m_vCurrentOffset;
					
					if( !m_bRelocate ) {
						// When speeding up... better faster
						float fWantedCameraSpeed = m_ShinyPlayerControlScript.Speed / m_ShinyPlayerControlScript.MaxSpeed;
						fWantedCameraSpeed = Mathf.Clamp(fWantedCameraSpeed, 0.0f, 1.0f);
						fFinalSpd = m_CameraSpeed * fWantedCameraSpeed;						
					} else {
						// NOTE: distance is the distance between the logical camera and the one affected by the offset
						float distance = Vector3.Distance(transform.position, shinyCameraPosition);
						
						fFinalSpd = m_CameraSpeed * m_fRelocateSpeedupPercent;
						
						if(distance<=5.0f) {
							// Slowing down camera as it gets to its target
							if(m_fRelocateSpeedupPercent>1.0f) {
								// Within 5 units the speed-up decays by 2 per second back toward
								// 1.
								m_fRelocateSpeedupPercent -= (2.0f * Time.deltaTime);
							} else {
								m_fRelocateSpeedupPercent = 1.0f;
							}
							
							if(distance<=0.5f) {
								m_fRelocateSpeedupPercent = 1.0f;
								m_bRelocate = false;
												
								DebugTools.LogInfo("(Camera) Camera relocated!");	
							}
						}
					}
	
					newPos = Vector3.MoveTowards(transform.position, m_vTargetPos, fFinalSpd * Time.deltaTime);
				}

				bool bCanMoveUp;
				bool bCanMoveDown;
				bool bCanMoveLeft;
				bool bCanMoveRight;
				// newPos is only a trial position here, used to test whether the screen corners
				// would stay inside camera zones.
				CheckIfNextPositionIsInsideZone(newPos, out bCanMoveUp, out bCanMoveDown, out bCanMoveLeft, out bCanMoveRight);
				
				// If can't move in the movement direction, camera by default will stop in place
				if( (m_vTargetPos.z < transform.position.z && !bCanMoveDown)
				   || (m_vTargetPos.z > transform.position.z && !bCanMoveUp ) ) {
					m_vTargetPos.z = transform.position.z;				
				}
				if( (m_vTargetPos.x < transform.position.x && !bCanMoveLeft)
				   || (m_vTargetPos.x > transform.position.x && !bCanMoveRight ) ) {
					m_vTargetPos.x = transform.position.x;
				}
				
				// Apply camera position behind the margin
				if(!m_bScrolling) {
					newPos = Vector3.MoveTowards(transform.position, m_vTargetPos, fFinalSpd * Time.deltaTime);
				} else {
					newPos = m_vTargetPos;		
				}
				
	            // A NaN position, for example from a zero max speed, is never applied to the
	            // transform.
	            if ((!float.IsNaN(newPos.x)) && (!float.IsNaN(newPos.y)) && (!float.IsNaN(newPos.z))) {
					// Camera shake
					if(m_fShakeTime>0) {
						// The final quarter second has no jitter, so the camera settles before the
						// shake ends.
						if(m_fShakeTime<=0.25f) { // Last quarter of a second without shaking
							m_fShakeIntensity = 0;						
						}
						Vector3 v3ShakeOffset = new Vector3(Random.Range(-m_fShakeIntensity,m_fShakeIntensity), Random.Range(-m_fShakeIntensity,m_fShakeIntensity), Random.Range(-m_fShakeIntensity,m_fShakeIntensity));
				     	transform.position = newPos + v3ShakeOffset;
						m_fShakeTime-=Time.deltaTime;
					} else  {
		            	transform.position = newPos;
					}
	            }
			}
		}
	}
	
	private void UpdatePupsDeathCamera() {
		// Moving towards pups
		const float fSpeed = 50.0f;
		
		Vector3 targetPos = m_ShinyPlayerControlScript.GhostPosition;
		targetPos.y = transform.position.y;
		
		Vector3 newPos = Vector3.MoveTowards(transform.position, targetPos, fSpeed * Time.deltaTime);
		
		// Moving
		transform.position = newPos;
			
		const float fZoomSpd = 1.0f;

		// Zooming
		m_fZoomPercent -= fZoomSpd*Time.deltaTime;
		// The field of view shrinks to 30% of its default at one unit per second, reaching it in
		// about 0.7 s.
		m_fZoomPercent = Mathf.Clamp(m_fZoomPercent, PUPS_DEATH_CAMERA_ZOOM,1.0f);
		
		m_Camera.fieldOfView = m_fDefaultFOV * m_fZoomPercent;
		
	}
	
	//This function returns TRUE if the camera can be moved
	bool CanMove()
	{
		return true;
	}
	
	
	
	/// <summary>
	/// Returns true only when all four view corners, shifted by the planned move, lie inside some
	/// enabled zone.
	/// </summary>
	bool CheckIfNextPositionIsInsideZone( Vector3 _vNextPosition, out bool _bCanMoveUp, out bool _bCanMoveDown, out bool _bCanMoveLeft, out bool _bCanMoveRight ) {
		
		Vector3 vMovementVector = _vNextPosition - transform.position;
		vMovementVector.y = 0.0f;

		_vNextPosition.y = 0.0f;
		
		bool bInTopLeft 	= false;
		bool bInTopRight 	= false;
		bool bInBottomLeft 	= false;
		bool bInBottomRight	= false;
		for( int i=0; i<m_vCameraZones.Count; ++i )  {

			if( !m_vCameraZones[i].enabled || !m_vCameraZones[i].gameObject.active ) {
				continue;	
			}
			
			CameraZone camZone = m_vCameraZones[i];
			if( camZone != null ) {
				Bounds zoneBounds = camZone.GetBounds();
				
				// Top left
				if( !bInTopLeft && zoneBounds.Contains( GetTopLeftProjection()  + vMovementVector ) ) {
					bInTopLeft = true;	
				}
				
				// Top right 
				if( !bInTopRight && zoneBounds.Contains( GetTopRightProjection( ) + vMovementVector ) ) {
					bInTopRight = true;	
				}

				// Bottom left
				if( !bInBottomLeft && zoneBounds.Contains( GetBottomLeftProjection() + vMovementVector ) ) {
					bInBottomLeft = true;	
				}

				// Bottom right
				if( !bInBottomRight && zoneBounds.Contains( GetBottomRightProjection() + vMovementVector ) ) {
					bInBottomRight = true;	
				}

				// Do we need to keep checking for zones?
				if( bInTopLeft && bInTopRight && bInBottomLeft && bInBottomRight ) {
					// Already found all zones
					break;
				}
			}
		}
		
		// Move in a direction if there are zones in in that direction
		_bCanMoveUp		= bInTopLeft	|| bInTopRight;
		_bCanMoveDown	= bInBottomLeft	|| bInBottomRight;
		_bCanMoveLeft	= bInTopLeft	|| bInBottomLeft;
		_bCanMoveRight	= bInTopRight	|| bInBottomRight;
		
		// If all screen corners are in a valid zone, the every movement is valid
		return bInTopLeft && bInTopRight && bInBottomLeft && bInBottomRight;
	}
	
	private Vector3 CheckScroll() {
		// The final scroll vector to calculate
		Vector3 vScrollVector = Vector3.zero;
		
		// Checking if there are two touches at the same time started on the background
		InputManager inputManager = InputManager.Instance;
		CTouch touch0 = inputManager.GetTouch( 0 );
		CTouch touch1 = inputManager.GetTouch( 1 );
		if( inputManager.NumTouches == 2 && touch0 != null && touch1 != null ) {
			Vector3 touchCenter = new Vector3( touch0.Position.x, 
											   0, 
											   touch0.Position.y );
			
			if( touch0.Phase == TouchPhase.Began && touch1.Phase == TouchPhase.Began ) {
				// Touch phases began
				m_vCameraPosBeforeScrolling = transform.position;
				m_vScrollStartPos = touchCenter;
				m_bScrolling = true;
			} else if( ( touch0.Phase == TouchPhase.Moved && touch1.Phase == TouchPhase.Moved )
						|| ( touch0.Phase == TouchPhase.Stationary && touch1.Phase == TouchPhase.Stationary ) ) {
				
				if( !m_bScrolling ) {
					m_vCameraPosBeforeScrolling = transform.position;
					m_vScrollStartPos = touchCenter;
					m_bScrolling = true;
				}
				
				// Touch phases moved
				vScrollVector = m_vScrollStartPos - touchCenter;
				vScrollVector *= m_ScrollSpeed;
			}
		} else if( m_bScrolling ) {
			// Moved back to automatic scrolling
			transform.position = new Vector3( m_vCameraPosBeforeScrolling.x,
											  m_fDefaultY, 
											  m_vCameraPosBeforeScrolling.z );
			m_vScrollStartPos = Vector3.zero;
			m_bScrolling = false;
		}
		
		if( m_bScrolling ) {
			vScrollVector.x = Mathf.Clamp( vScrollVector.x, -m_ScrollMaxDist, m_ScrollMaxDist );
			vScrollVector.z = Mathf.Clamp( vScrollVector.z, -m_ScrollMaxDist, m_ScrollMaxDist );
		}
		
		return vScrollVector;
	}
	
	private Vector3 GetTopRightProjection( ) {
		// Passing the camera height as the depth projects each screen corner onto the ground plane
		// at y = 0.
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Camera.mainCamera.pixelWidth, Camera.mainCamera.pixelHeight, transform.position.y));
	}
	
	private Vector3 GetTopLeftProjection( ) {
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, Camera.mainCamera.pixelHeight, transform.position.y));
	}
	
	private Vector3 GetBottomLeftProjection( ) {
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(0, 0, transform.position.y));
	}
	
	private Vector3 GetBottomRightProjection( ) {
		return Camera.mainCamera.ScreenToWorldPoint(new Vector3(Camera.mainCamera.pixelWidth, 0, transform.position.y));
	}
	
	void OnDrawGizmos ()
	{
		if(m_Shiny!=null) {
			Gizmos.DrawCube(new Vector3(m_vTargetPos.x, m_Shiny.transform.position.y, m_vTargetPos.z), Vector3.one);
			
			Gizmos.color = Color.yellow;
			Gizmos.DrawCube(new Vector3(transform.position.x, m_Shiny.transform.position.y, transform.position.z), Vector3.one);
			
			Gizmos.DrawSphere(GetTopLeftProjection(), 1.0f);
			Gizmos.DrawSphere(GetTopRightProjection(), 1.0f);
			Gizmos.DrawSphere(GetBottomLeftProjection(), 1.0f);
			Gizmos.DrawSphere(GetBottomRightProjection(), 1.0f);
		}
	}
	
	public bool HasFinishedPupsDeathCamera() {
		// True once the zoom has reached its clamp limit of 0.3.
		return (m_fZoomPercent<=PUPS_DEATH_CAMERA_ZOOM);
	}
	
	public void PlayPupsDeathCamera() { 
		m_bPupsDeathCamera = true;
	}
	
	//Make the camera shake
	public void Shake( float _fIntensity, float _fTime)
	{
		m_fShakeIntensity = _fIntensity;
		m_fShakeTime = _fTime;
	}
}
