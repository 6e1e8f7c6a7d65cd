/*
 * Polls touches and gamepad buttons through MogaInput once per frame and hands each one to
 * registered listeners. Update does nothing while GlobalManager reports loading. Otherwise it
 * refreshes the MOGA controller state, rebuilds the touch and button tables from scratch, and
 * dispatches each entry through SendEvent. Listeners are asked in ascending priority until one
 * returns true. Touches whose ray hits a registered UI camera's layer are dropped before any scene
 * raycast. Listener removal asked for during dispatch is queued and applied at the end of Update.
 * CTouch, CGamePadButton and CObjectSelected are the per-event records.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/Input Manager")]
public class InputManager : MonoBehaviour
{
	/// <summary>
	/// When a listener's InputPriority uses these values, the sort in RegisterListener asks lower
	/// values first, so an ILP_VERY_HIGH (0) listener sees an event before an ILP_VERY_LOW (4) one.
	/// </summary>
	public enum EInputListenerPriority
	{
		ILP_VERY_HIGH = 0,
		ILP_HIGH,
		ILP_MEDIUM,
		ILP_LOW,
		ILP_VERY_LOW,
	}
	
	/// <summary>
	/// XBOX360 is the starting value; UpdateMogaController switches it to MOGA_PRO or MOGA_POCKET
	/// once a MOGA reports connected.
	/// </summary>
	public enum EInputGamepadType
	{
		NONE = 0,
		XBOX360,
		MOGA_POCKET,
		MOGA_PRO
	}
	
	private const float INPUT_DELAY = 0.01f;
	
	/// <summary>
	/// When false, Update reads no touches, buttons or MOGA state, so the touch and button tables
	/// keep the last frame's contents; pending listener removal still runs.
	/// </summary>
	bool m_bInputActive = true;
	bool m_bUseGamepad = false;
	
	public LayerMask m_PhysicsMask;
	
	public bool m_DebugActive = false;
	
	public bool m_CheckObjectSelection = true;
	public bool m_AllowDragNDrop = true;
	
	int m_iNumTouches = 0;
	int m_iNumButtonsPressed = 0;
	/// <summary>
	/// Previous frame's touch count, kept only in debug builds so the god-mode toggle fires on the
	/// change to two touches.
	/// </summary>
	int m_iLastNumTouches = 0;
	
	/// <summary>
	/// True only inside SendEvent; while it is set RegisterListener refuses and UnregisterListener
	/// defers, so those calls do not change m_vListeners under the dispatch loop.
	/// </summary>
	bool m_bNotifyingEvent = false;
	
	// Gamepad setup
	bool m_bInvertLSYAxis = false;
	bool m_bInvertRSYAxis = false;
	/// <summary>
	/// These twelve names match the virtual buttons registered in InitializeMOGA, and a name's
	/// index here becomes the CGamePadButton ButtonID and its key in the button table.
	/// </summary>
	string[] m_vGamepadButtonsNames     = new string[]
											{
												"Button0",
												"Button1",
												"Button2",
												"Button3",
												"Button4",
												"Button5",
												"Button6",
												"Button7",
												"Button8",
												"Button9",
												"Button10",
												"Button11"
											};
	
	MogaInput m_MogaInput = null;
	bool m_bMogaPro = false;
	bool m_bMogaFound = false;

	List<CObjectSelected> m_vObjectsSelected = new List<CObjectSelected>();

	/// <summary>
	/// Rebuilt every frame by UpdateTouches and keyed by finger ID; GetTouch and ExistTouch read
	/// only this frame's touches from it.
	/// </summary>
	Dictionary<int,CTouch> m_vTouchesDictionary = new Dictionary<int,CTouch>();
	/// <summary>
	/// Rebuilt every frame by UpdateButtonsPressed, keyed by the index into m_vGamepadButtonsNames.
	/// </summary>
	Dictionary<int,CGamePadButton> m_vButtonsPressedDictionary = new Dictionary<int, CGamePadButton>();
	
	List<IInputEventListener> m_vListeners = new List<IInputEventListener>();
	/// <summary>
	/// Listeners asked to unregister while an event is being sent; SendEvent skips them and
	/// CheckPendingUnregisterListeners removes them after dispatch.
	/// </summary>
	List<IInputEventListener> m_vPendingUnregisterListeners = new List<IInputEventListener>();
	
	/// <summary>
	/// A touch whose ray from any of these cameras hits a collider on that camera's own layer never
	/// reaches the listeners.
	/// </summary>
	List<Camera> m_vUICameras = new List<Camera>();
	
	EInputGamepadType m_eGamepadType = EInputGamepadType.XBOX360;
	
	////////////////
	// properties
	////////////////
	
	public bool InputActive
	{
		get { return m_bInputActive; }
		set { m_bInputActive = value; }
	}
	
	public int NumTouches
	{
		get { return m_iNumTouches; }
	}
	
	public int NumButtonsPressed
	{
		get { return m_iNumButtonsPressed; }
	}
	
	//////////////////
	
	// STATIC
	static InputManager instance = null;
	
	/// <summary>
	/// Static, so it outlives an instance: once set, a later InputManager skips MOGA registration
	/// unless Release has reset it.
	/// </summary>
	static bool m_bMogaInitialized = false;
	
	////////////////
	// properties
	////////////////

	public static bool isLoaded
	{
		get
		{
			return instance != null;
		}
	}

	// getter
	public static InputManager Instance
	{
		get
		{
			// Logs and returns null when no instance exists; callers can test isLoaded first to
			// avoid the error log.
			if (instance == null) 
			{
				Debug.LogError("InputManager Not Created");
				return null;
			}
			
			return instance;
		}
	}

	//////////////////
	
	void Awake()
	{
		Debug.Log("---[InputManager] Awake ---");	
		
		// A second copy destroys only this component, not its game object, and the first instance
		// stays registered.
		if (instance != null)
		{
			Debug.LogError("Cannot have two instances of InputManager. Destroying new instance");
			Destroy(this);
			return;
		}
		
		instance = this;
		
		// Added here so that Start finds the component and InitializeMOGA takes the registration
		// branch.
		m_MogaInput = gameObject.AddComponent<MogaInput>();
	}

	public void Release()
	{
		// Empties every list and resets the static MOGA flag so a later InputManager starts fresh
		// and registers the MOGA buttons again; does nothing when no instance exists.
		if(instance != null)
		{
			m_vListeners.Clear();
			m_vPendingUnregisterListeners.Clear();
			
			m_vTouchesDictionary.Clear();
			m_vButtonsPressedDictionary.Clear();
			
			m_vUICameras.Clear();
			
			m_MogaInput = null;
			m_bMogaInitialized = false;
			
			instance = null;

			Destroy( this );
		}
	}

	void Start()
	{
		InitializeMOGA();
	}

	void Update()
    {
		if( GlobalManager.isLoaded )
		{
			// Returning here also holds back pending listener removal and the debug toggle until
			// loading ends.
			if( GlobalManager.Instance.IsLoading() )
            {
                // While loading, don't want any input at all!
                return;
            }
		}
		
		// When input is active, UpdateMogaController overwrites this flag with the MOGA connection
		// state in the same frame, so the joystick-list result only stands while input is
		// inactive.
		if( MogaInput.GetJoystickNames().Length > 0 )
		{
			SetUseGamepad(true);
		}
		else
		{
			SetUseGamepad(false);
		}
		
		if (InputActive)
		{
			// Runs before touches and buttons so gamepad type and axis inversion are already
			// updated when listeners receive this frame's events.
			UpdateMogaController();

			UpdateTouches();
			UpdateButtonsPressed();
		}		
		
		// Runs after both dispatch passes, with m_bNotifyingEvent false, so deferred removals take
		// effect before the next frame.
		CheckPendingUnregisterListeners();
		
		if( Debug.isDebugBuild )
		{
			// Debug builds only: the frame that two touches begin flips god mode, once while
			// they are held.
			if( m_iNumTouches == 2 && m_iLastNumTouches != 2 )
			{
				if( World.isLoaded )
				{
					World.Instance.SetGodMode( !World.Instance.IsGodMode() );
				}
			}
			m_iLastNumTouches = m_iNumTouches;
		}
    }
    
    /// <summary>
    /// Registers the virtual buttons and axes once while m_bMogaInitialized is false. If
    /// m_MogaInput is missing it is only added here and the flag stays false, so this call
    /// registers nothing.
    /// </summary>
    void InitializeMOGA()
    {
		// using the MOGA pocket controller
		if( m_MogaInput == null )
		{
			m_MogaInput = gameObject.AddComponent<MogaInput>();
			m_bMogaInitialized = false;
		}
		else
		if( m_MogaInput != null && !m_bMogaInitialized )
        {
			// Create virtual axis/buttons for all gamepad buttons/triggers since MOGA will not map them to Unity's Input system
			//
            // Buttons
            try
            {
                // Each name bound here must match an entry in m_vGamepadButtonsNames, or
                // UpdateButtonsPressed never sees that button.
                MogaInput.RegisterInputButton("Button0", 96);
                MogaInput.RegisterInputButton("Button1", 97);
                MogaInput.RegisterInputButton("Button2", 99);
                MogaInput.RegisterInputButton("Button3", 100);
                MogaInput.RegisterInputButton("Button4", 102);
                MogaInput.RegisterInputButton("Button5", 103);
                MogaInput.RegisterInputButton("Button6", 109);
                MogaInput.RegisterInputButton("Button7", 108);
                MogaInput.RegisterInputButton("Button8", 106);
                MogaInput.RegisterInputButton("Button9", 107);
                MogaInput.RegisterInputButton("Button10", 104);
                MogaInput.RegisterInputButton("Button11", 105);

                // Axes
                MogaInput.RegisterInputAxis("LSHorizontal", 0);
                MogaInput.RegisterInputAxis("LSVertical", 1);

                MogaInput.RegisterInputAxis("RSHorizontal", 11);
                MogaInput.RegisterInputAxis("RSVertical", 14);

                MogaInput.RegisterInputAxis("LeftTrigger", 17);
                MogaInput.RegisterInputAxis("RightTrigger", 18);
            }
            catch { }
            
			// Set even when a registration threw, because the empty catch swallows the exception,
			// so registration is not retried.
			m_bMogaInitialized = true;
		}
    }
    
    public float GetLSHorizontalAxis()
	{
		return MogaInput.GetAxis("LSHorizontal");
    }
    
    public float GetLSVerticalAxis()
	{
		// The raw value is negated when inversion is on: a reading of 0.5 returns -0.5.
		// UpdateMogaController turns this inversion on whenever a MOGA reports connected.
		return MogaInput.GetAxis("LSVertical") * (m_bInvertLSYAxis ? -1.0f : 1.0f);
    }

	public float GetRSHorizontalAxis()
	{
		return MogaInput.GetAxis("RSHorizontal");
	}
	
	public float GetRSVerticalAxis()
	{
		// UpdateMogaController sets this inversion to false when a MOGA reports connected, so the
		// right stick's raw value is returned then.
		return MogaInput.GetAxis("RSVertical") * (m_bInvertRSYAxis ? -1.0f : 1.0f);
	}

	public float GetDPadHorizontalAxis()
	{
		return MogaInput.GetAxis("D-PadHorizontal");
	}

	public float GetDPadVerticalAxis()
	{
		return MogaInput.GetAxis("D-PadVertical");
	}
	
	public float GetLeftTriggerButton()
	{
        return MogaInput.GetAxis("LeftTrigger");
	}

	public float GetRightTriggerButton()
	{
		return MogaInput.GetAxis("RightTrigger");
	}

	void ClearTouches()
	{
		m_vTouchesDictionary.Clear();
	}
	
	void ClearButtonsPressed()
	{
		m_vButtonsPressedDictionary.Clear();
	}
	
	/// <summary>
	/// A CTouch lives for one frame, and a repeated finger ID keeps the first touch read.
	/// NumTouches counts every touch, including ones a UI camera later blocks.
	/// </summary>
	void UpdateTouches()
	{
		ClearTouches();
		
		for( int i=0; i<MogaInput.touches.Length; i++ )
		{
			CTouch mTouch = new CTouch( MogaInput.GetTouch(i) );
			if( !m_vTouchesDictionary.ContainsKey(mTouch.FingerID) )
			{
				m_vTouchesDictionary.Add(mTouch.FingerID, mTouch);
			}
		}
		
		// Update NumTouches
		m_iNumTouches = m_vTouchesDictionary.Count;
        
        foreach( KeyValuePair<int,CTouch> kvp in m_vTouchesDictionary )
        {
            bool bBlockTouch = false;
			// Check UI Cameras
            for( int c=0; c<m_vUICameras.Count; c++ )
			{
				Camera mCamera = m_vUICameras[c];
				if( mCamera != null && mCamera.enabled )
				{
					Ray mRay = mCamera.ScreenPointToRay(kvp.Value.Position);
					RaycastHit mRayHit;
					// Only the camera's own layer is tested: a camera on layer 5 gives mask 1 << 5
					// = 32, so only colliders on layer 5 block the touch.
					int iLayerMask = 1 << mCamera.gameObject.layer;
					
					if( Physics.Raycast( mRay.origin, mRay.direction, out mRayHit, Mathf.Infinity, iLayerMask ))
					{
						// One hit from any enabled UI camera is enough; the touch then gets no
						// scene raycast and no event.
						bBlockTouch = true;
						break;
					}
				}
			}
			
			// No block touch receive, send event
            if( !bBlockTouch )
            {
				// Check ray hit
				kvp.Value.CheckRayHit(m_PhysicsMask);
				
				// Send event
				SendEvent(kvp.Value);
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the button table each frame. A button gets at most one entry, with DOWN taking
	/// precedence over UP and UP over HOLD; a button in none of these states gets no entry and no
	/// event.
	/// </summary>
	void UpdateButtonsPressed()
	{
		ClearButtonsPressed();
	    
	    for( int i=0; i<m_vGamepadButtonsNames.Length; i++ )
		{
			if( MogaInput.GetButtonDown( m_vGamepadButtonsNames[i].ToString() ) )
            {
                CGamePadButton mGamePadButtonDown = new CGamePadButton( m_vGamepadButtonsNames[i].ToString(), CGamePadButton.EButtonPhase.DOWN, i );
				if( !m_vButtonsPressedDictionary.ContainsKey( mGamePadButtonDown.ButtonID ) ) 
                    m_vButtonsPressedDictionary.Add( mGamePadButtonDown.ButtonID, mGamePadButtonDown );
            }
			else 
			if( MogaInput.GetButtonUp( m_vGamepadButtonsNames[i].ToString() ) )
            {
				CGamePadButton mGamePadButtonUp = new CGamePadButton( m_vGamepadButtonsNames[i].ToString(), CGamePadButton.EButtonPhase.UP, i );
				if( !m_vButtonsPressedDictionary.ContainsKey( mGamePadButtonUp.ButtonID ) ) 
					m_vButtonsPressedDictionary.Add( mGamePadButtonUp.ButtonID, mGamePadButtonUp );
			}
			else
			if( MogaInput.GetButton( m_vGamepadButtonsNames[i].ToString() ) )
			{
				CGamePadButton mGamePadHold = new CGamePadButton( m_vGamepadButtonsNames[i].ToString(), CGamePadButton.EButtonPhase.HOLD, i );
				if( !m_vButtonsPressedDictionary.ContainsKey( mGamePadHold.ButtonID ) )
					m_vButtonsPressedDictionary.Add( mGamePadHold.ButtonID, mGamePadHold );
			}
		}
		
		// Update NumButtonsPressed
		m_iNumButtonsPressed = m_vButtonsPressedDictionary.Count;
		
		foreach( KeyValuePair<int,CGamePadButton> kvp in m_vButtonsPressedDictionary )
		{
            SendEvent(kvp.Value);
        }
	}
	
	void UpdateMogaController()
	{
		// State 1 marks the controller found and sets type and inversion. State 0 clears found.
		// Any other value keeps m_bMogaFound from the previous frame. Supported version 1 selects
		// MOGA_PRO, any other MOGA_POCKET.
		if( MogaInput.GetControllerState() == 1 )
		{
			m_bMogaFound = true;
			if( MogaInput.GetControllerSupportedVersion() == 1 )
			{
				m_bMogaPro = true;
			}
			else
			{
				m_bMogaPro = false;
			}

			SetGamepadType( m_bMogaPro ? EInputGamepadType.MOGA_PRO : EInputGamepadType.MOGA_POCKET );

			// invert this axis on MOGA
			m_bInvertLSYAxis = true;
			m_bInvertRSYAxis = false;
		}
		else
		if( MogaInput.GetControllerState() == 0 )
		{
			m_bMogaFound = false;
		}
		
		SetUseGamepad( m_bMogaFound );
	}
	
	/// <summary>
	/// Returns null for any finger not in this frame's table; touches blocked by a UI camera are
	/// still found here.
	/// </summary>
	public CTouch GetTouch( int _fingerID )
	{
		if( m_vTouchesDictionary.ContainsKey(_fingerID) )
		{
			return m_vTouchesDictionary[_fingerID];
		}
		
		return null;
	}
	
	public bool ExistTouch( int _fingerID )
	{
		return m_vTouchesDictionary.ContainsKey(_fingerID);
	}
	
	void CheckObjectSelection()
	{
		if( !m_AllowDragNDrop )
		{
			m_vObjectsSelected.Clear();
		}
		else
		{
			// Check we don't listen to ended touches
			if( m_vObjectsSelected.Count > 0 )
			{
				List<CObjectSelected> mAux = new List<CObjectSelected>();
				for( int i=0; i<m_vObjectsSelected.Count; i++ )
				{
					CObjectSelected vObjectSelected = m_vObjectsSelected[i];
					
					if( m_vTouchesDictionary.ContainsKey( vObjectSelected.FingerID ) )
					{
						if( m_vTouchesDictionary[ vObjectSelected.FingerID ].Phase == TouchPhase.Ended  )
						{
							mAux.Add( vObjectSelected );
						}
					}
				} 
				
				for( int i=0; i<mAux.Count; i++ )
				{
					CObjectSelected vObjectSelected = mAux[i];
					m_vObjectsSelected.Remove( vObjectSelected );
				}
			}
		}
	}
	
	/// <summary>
	/// A call during dispatch fails the assert and is otherwise ignored, so the listener is not
	/// added. Each add re-sorts by ascending InputPriority; List.Sort is not stable, so listeners
	/// of equal priority may change relative order.
	/// </summary>
	public void RegisterListener( IInputEventListener _listener )
	{
		DebugTools.Assert( !m_bNotifyingEvent, "Notifying events!!");
		
		if( !m_bNotifyingEvent )
		{
			if( !m_vListeners.Contains(_listener) )
			{
				m_vListeners.Add( _listener );
				m_vListeners.Sort( delegate(IInputEventListener a, IInputEventListener b) { return a.InputPriority.CompareTo(b.InputPriority); } );
			}
			else
			{
				DebugTools.LogError("Listener was previously registered!");
			}
		}
	}
	
	public void UnregisterListener( IInputEventListener _listener )
	{
		// Check is not notifying events
		if( !m_bNotifyingEvent )
		{
			// Outside dispatch removal is immediate; an unknown listener trips the assert and is
			// otherwise ignored.
			int iIndex = m_vListeners.IndexOf(_listener);
			
			DebugTools.Assert( iIndex != -1, "Listener not found!");
			
			if( iIndex != -1 )
			{
				m_vListeners.RemoveAt( iIndex );
			}
		}
		else
		{
			// Event notification in progress! Add listener to pending remove list
			if( !m_vPendingUnregisterListeners.Contains( _listener ) )
			{
				m_vPendingUnregisterListeners.Add( _listener );
			}
		}
	}
	
	void CheckPendingUnregisterListeners()
	{
		if( !m_bNotifyingEvent )
		{
			if( m_vPendingUnregisterListeners.Count > 0 )
			{
				for( int i=0; i<m_vPendingUnregisterListeners.Count; i++ )
				{
					// UnregisterListener removes directly here because m_bNotifyingEvent is false,
					// and that branch leaves the pending list alone, so the loop's indices stay
					// valid until the Clear below.
					UnregisterListener( m_vPendingUnregisterListeners[i] );
				}
				m_vPendingUnregisterListeners.Clear();
			}
		}
	}
	
	/// <summary>
	/// Walks listeners in priority order, skipping those pending removal. A listener returning true
	/// consumes the event: if the priority 0 listener returns true, a priority 2 listener is never
	/// called.
	/// </summary>
	public void SendEvent( CTouch _touch )
	{
		m_bNotifyingEvent = true; 
		{
			for( int i=0; i<m_vListeners.Count; i++ )
			{
				IInputEventListener mListener = m_vListeners[i];
				
				if( !m_vPendingUnregisterListeners.Contains( mListener ) )
				{
					bool bBlockEvent = mListener.OnInputEvent(_touch);
					if( bBlockEvent ) break;
				}
			}
		}
		m_bNotifyingEvent = false;
	}
	
	/// <summary>
	/// Same dispatch rule as the touch overload: skipped pending listeners, and a true return stops
	/// later listeners.
	/// </summary>
	public void SendEvent( CGamePadButton _button )
	{
		m_bNotifyingEvent = true; 
		{
			for( int i=0; i<m_vListeners.Count; i++ )
			{
				IInputEventListener mListener = m_vListeners[i];
				
				if( !m_vPendingUnregisterListeners.Contains( mListener ) )
				{
					bool bBlockEvent = mListener.OnInputEvent(_button);
					if( bBlockEvent ) break;
				}
			}
		}
		m_bNotifyingEvent = false;
	}
	
	public void RegisterUICamera(Camera _camera)
	{
		// A camera is listed once however often it is registered; UpdateTouches tests every listed
		// camera for each touch.
		if( !m_vUICameras.Contains(_camera) )
		{
			m_vUICameras.Add(_camera);
		}
	}
	
	public void UnregisterUICamera(Camera _camera)
	{
		if( m_vUICameras.Contains(_camera) )
		{
			m_vUICameras.Remove(_camera);
		}
	}

	public void SetUseGamepad( bool _bUseGamepad )
	{
		m_bUseGamepad = _bUseGamepad;
	}

	public bool IsGamepadEnabled()
	{
		return m_bUseGamepad;
	}

	public void SetGamepadType( EInputGamepadType _eGamepadType )
	{
		m_eGamepadType = _eGamepadType;
	}

	public EInputGamepadType GetGamepadType()
	{
		return m_eGamepadType;
	}
}


//class CTouch
public class CTouch
{
	/// <summary>
	/// Position, phase and finger ID are copied out of the Touch, and the setters change only these
	/// copies.
	/// </summary>
	Touch 				touch;
	Vector2 			vPosition;
	TouchPhase 			touchPhase;
	int 				iFingerID;
	public bool			bRayHit = false;
	List<RaycastHit> 	vRaycastHit;

	/// <summary>
	/// Builds a touch from values alone; the stored Touch is left at its default.
	/// </summary>
	public CTouch( Vector2 _vPosition, TouchPhase _touchPhase, int _iFingerID )
	{
		touch = new Touch();
		vPosition = _vPosition;
		touchPhase = _touchPhase;
		iFingerID = _iFingerID;
		vRaycastHit = new List<RaycastHit>();
		bRayHit = false;
	}
	
	public CTouch( Touch _touch )
	{
		touch = _touch;
		vPosition = touch.position;
		touchPhase = touch.phase;
		iFingerID = touch.fingerId;
		vRaycastHit = new List<RaycastHit>();
		bRayHit = false;
	}
	
	public Vector2 Position
	{
		get { return vPosition; }
		set { vPosition = value; }
	}
	
	public TouchPhase Phase
	{
		get { return touchPhase; }
		set { touchPhase = value; }
	}
	
	public int FingerID
	{
		get { return iFingerID; }
		set { iFingerID = value; }
	}
	
	public bool HasRayHit()
	{
		return bRayHit;
	}
	
	public List<RaycastHit> RayHits
	{
		get { return vRaycastHit; }
	}
	
	public void CheckRayHit(LayerMask _phyiscsMask)
	{
		// Earlier hits are dropped first. Without Camera.main nothing is cast, the list stays
		// empty and bRayHit keeps its earlier value.
		vRaycastHit.Clear();
		
		if( Camera.main != null )
		{
			Ray mRay = Camera.main.ScreenPointToRay(Position);
			// RaycastAll returns every collider in the mask up to 1000 units along the ray, in no
			// guaranteed order.
			RaycastHit[] aRaycastHit = Physics.RaycastAll( mRay, 1000.0f, _phyiscsMask );
			
			bRayHit = aRaycastHit.Length > 0;
			for( int i=0; i<aRaycastHit.Length; i++)
			{
				vRaycastHit.Add( aRaycastHit[i] );
			}
		}
	}
	
	/// <summary>
	/// Returns the first match in RayHits order, which is not necessarily the nearest. The object's
	/// layer number is compared with the mask's integer value, so a match needs the argument to
	/// hold a layer number (8 for layer 8), not a bit mask (256). With no match, a default
	/// RaycastHit with a null collider is returned.
	/// </summary>
	public RaycastHit GetRayHitFromLayerMask( LayerMask _layerMask )
	{
		for( int i=0; i<vRaycastHit.Count; i++ )
		{
			RaycastHit mRaycastHit = vRaycastHit[i];
			if( mRaycastHit.collider != null )
				if( mRaycastHit.collider.transform != null )
					if( mRaycastHit.collider.transform.gameObject != null )
					{
						if( mRaycastHit.collider.transform.gameObject.layer == (int)_layerMask ) 
						{
							return mRaycastHit;
						}
					}
		}
		
		return new RaycastHit();
	}
	
	/// <summary>
	/// Uses the same layer comparison as GetRayHitFromLayerMask but collects every match; the array
	/// is empty when none match.
	/// </summary>
	public RaycastHit[] GetRayHitsFromLayerMask( LayerMask _layerMask )
	{
		List<RaycastHit> mAux = new List<RaycastHit>();
		
		for( int i=0; i<vRaycastHit.Count; i++ )
		{
			RaycastHit mRaycastHit = vRaycastHit[i];
			if( mRaycastHit.transform.gameObject != null )
			{
				if( mRaycastHit.transform.gameObject.layer == (int)_layerMask ) 
				{
					mAux.Add(mRaycastHit);
				}
			}
		}
		
		return mAux.ToArray();
	}
	
	public void DrawDebug()
	{
		Debug.Log("Touch - FingerID="+iFingerID+" Position="+vPosition+" Phase="+touchPhase); 
	}
}

//class CObjectSelected
public class CObjectSelected
{
	/// <summary>
	/// Records an object, the point where a touch hit it and the finger that touched it.
	/// </summary>
	GameObject 	gameObject;
	Vector3		vHitPoint;
	int 		fingerID;
	
	public CObjectSelected(GameObject _gameObject, Vector3 _vHitPoint, int _fingerID)
	{
		gameObject = _gameObject;
		vHitPoint = _vHitPoint;
		fingerID = _fingerID;
	}
	
	public GameObject SelectedGameObject
	{
		get { return gameObject; }
	}
	
	public Vector3 HitPoint
	{
		get { return vHitPoint; }
	}
	
	public int FingerID
	{
		get { return fingerID; }
	}
	
	public void DrawDebug()
	{
		Debug.Log("ObjectSelected - GameObject="+gameObject.name+" HitPoint="+vHitPoint); 
	}
}

//class CGamePadButton
public class CGamePadButton
{
	/// <summary>
	/// UpdateButtonsPressed picks one phase per button per frame, checking DOWN, then UP, then
	/// HOLD.
	/// </summary>
	public enum EButtonPhase
	{
		DOWN = 0,
		UP,
		HOLD
	}
	
	/// <summary>
	/// Index into InputManager's button name array, also the key in its button table.
	/// </summary>
	int 			iButtonID;
	string 			sNameButtonPressed;
	EButtonPhase	ePhase = EButtonPhase.UP;
	
	public CGamePadButton( string _sNameButtonPressed, EButtonPhase _buttonPhase, int _iButtonID )
	{
		sNameButtonPressed = _sNameButtonPressed;
		ePhase = _buttonPhase;
		iButtonID = _iButtonID;
	}
	
	public EButtonPhase ButtonPhase
	{
		get { return ePhase; }
		set { ePhase = value; }
	}
	
	public int ButtonID
	{
		get { return iButtonID; }
		set { iButtonID = value; }
	}
	
	public string NameButtonPressed
	{
		get { return sNameButtonPressed; }
		set { sNameButtonPressed = value; }
	}
}
