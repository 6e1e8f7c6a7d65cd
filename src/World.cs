/*
 * Runs one level scene as a singleton MonoBehaviour. Start finds the player, the level settings
 * and the end plant port, and builds the in-game, pause, tutorial, level-complete and curtain UI
 * from Resources prefabs. Each frame it handles pausing, distance-based enabling of grouped
 * enemies, the play-time clock and the lost-pups failure sequence. Enemies, pups, movable objects
 * and optimizable enemies register through public methods, and the pup counters they change feed
 * the pause labels, the objective checks and the stars saved on completion. OnLevelComplete closes
 * the curtain and saves, and LateUpdate opens the completion window once the close animation
 * stops.
 */
using UnityEngine;
using System.Collections.Generic;

public class World : MonoBehaviour, IInputEventListener {
	
	/// <summary>
	/// Set in Awake and cleared in Release. isLoaded lets callers test for a World without the
	/// error that Instance logs.
	/// </summary>
	private static World instance;

    public static bool isLoaded {
        get {
            return instance != null;
        }
    }
	
	/// <summary>
	/// Logs an error and returns null when no World has awakened, so code that may run outside a
	/// level should test isLoaded first.
	/// </summary>
	public static World Instance{
		get{
			if( instance == null ){
				Debug.LogError( "World Not Created" );
				return null;
			}
			
			return instance;
		}
	}
	
	/// <summary>
	/// Only the first World to awake is kept. A later one logs, destroys its own component (not its
	/// GameObject) and returns before touching instance.
	/// </summary>
	private void Awake(){
		if( instance != null ){
			Debug.LogError( "Cannot have two instances of World. Destroying new instance" );
			Object.Destroy( this );
			return;
		}
		
		instance = this;
	}
	
	/// <summary>
	/// Time scale is restored first because it is global: a level left while paused would otherwise
	/// leave time frozen. A second call only resets the time scale, since instance is already null.
	/// </summary>
	public void Release(){
        Time.timeScale = 1.0f;

		if( instance != null ){
			instance = null;
			Destroy( this );
		}
	}

	private bool m_Debug;
	private bool m_bGodMode;
	
	/// <summary>
	/// When set, Update calls CheckEnableDisableObjects about once a second.
	/// ENABLE_DISABLE_OBJECT_DIST is the radius, in world units, around the player, and
	/// OnDrawGizmos draws it as a sphere.
	/// </summary>
	private const bool ENABLE_DISTANCE_OPTIMIZATION = true;
	private List<IEnemy> m_vEnemies = new List<IEnemy>();
	private const float ENABLE_DISABLE_OBJECT_DIST = 100.0f;
	
	/// <summary>
	/// The list holds every registered grouped enemy, and the dictionary indexes the same wrappers
	/// by group name so a whole group can be switched together. The register and unregister methods
	/// below always change both collections together.
	/// </summary>
	private List<OptimizableEnemy> m_vOptimizableEnemies = new List<OptimizableEnemy>();
	private Dictionary<string, List<OptimizableEnemy>> m_EnemyGroupsDictionary = new Dictionary<string, List<OptimizableEnemy>>();
	
	private GameObject m_Player;
	private PlayerControl m_PlayerScript;
	
	private LevelSettings m_LevelSettings;
	
	/// <summary>
	/// Pups still in play versus pups rescued. m_iTotalPups counts registrations, and each
	/// unregistration adds to exactly one of the rescued or lost counters.
	/// </summary>
	private List<Pup> m_vShinyPups = new List<Pup>();
	private List<Pup> m_vShinyPupsRescued = new List<Pup>();
	
	private int m_iTotalPups;
	private int m_iLostPups;
	private int m_iRescuedPups;
	
	private List<MovableObject> m_vMovableObjects = new List<MovableObject>();

    private bool m_bPaused = false;
	private bool m_bShowUI = true;
    /// <summary>
    /// Set by the message window methods. ReopenMessageWindow does nothing while the closing flag
    /// is set, that is, from CloseMessageWindow until the next OpenMessageWindow.
    /// </summary>
    private bool m_bOpeningMessageWindow = false;
    private bool m_bClosingMessageWindow = false;
	
	private ETutorialType m_CurrentTutorial = ETutorialType.UNKNOWN;
	
	private float m_fOptimizeTimer = 0.0f;
	
	// End Plant port absorbation
	private GameObject m_EndPlantPort;
	private PlantPort m_EndPlantPortScript;
	
	private bool m_bLevelComplete = false;
	
	/// <summary>
	/// Seconds left during which LateUpdate keeps player control locked after the opening curtain.
	/// OpenCourtain(false) sets it to INITIAL_COURTAIN_TIME, and the play clock does not run while
	/// it is positive.
	/// </summary>
	private float m_CourtainDelay = 0;
	
	private bool m_bLevelStarFound = false;

	/// <summary>
	/// Latched the first time the pups left in play can no longer meet the objective. It drives the
	/// death camera and the reload sequence in LateUpdate.
	/// </summary>
	private bool m_bDieDueToLostPups = false;
	private GameCamera m_GameCameraScript;

    private bool m_bWaitingOpenCourtain = false;
    /// <summary>
    /// The flag splits the reload into two LateUpdate steps: first close the curtain, then reload
    /// after the close animation ends. The timer is the extra wait, in seconds, after the death
    /// camera finishes.
    /// </summary>
    private bool m_bWaitingCloseCourtain = false;
    private float m_fResetLevelDelayTimer = 0.0f;
	
	// For play time
	private float m_fPlayTime = 0.0f;
	
	// GUI
	private GameObject m_InGameUI;
	private UILabel m_DebugUILabel;
	private SetUIPanelOnTarget m_EndPlantPortUIPanel;
	private SetUIPanelOnTarget m_EndPlantPortHandUIPanel;
	
	private GameObject m_TutorialWindowUI;
	private UITexture m_TutorialTextureUI;
	private UILabel m_TutorialUILabel;
	private GameObject m_TutorialButtonUI;
    private SetGamepadTexture m_TutorialSetGamepadButtonScript;

	private GameObject m_PauseMenuUI;
	private UILabel m_TotalPupsUILabel;
	private UILabel m_RescuedPupsUILabel;
	private UILabel m_LostPupsUILabel;
    private UIFillLabelWithText m_CoinsUI;
    private UIFillLabelWithText m_TimeUI;
	private UIFillLabelWithText m_LevelNameUI;
	
	private GameObject m_LevelCompleteUI;
    private GameObject m_LevelCompleteBG;

    private GameObject m_CourtainTopGO;
    private GameObject m_CourtainBotGO;
	/// <summary>
	/// Seconds of control lock applied when the level-start curtain opens.
	/// </summary>
	private const float INITIAL_COURTAIN_TIME = 4.5f;

	private GameObject m_GamepadControlsUI;

	// Tutorial stuff
	private TutorialsManager m_TutorialManagerScript;
	/// <summary>
	/// One entry per ETutorialType value, indexed by the enum's integer value. Start sets every
	/// entry to WAITING_TO_BE_ENABLED, and CompleteTutorial marks an entry COMPLETED.
	/// </summary>
	private ETutorialState[] m_TutorialsState = new ETutorialState[(int)ETutorialType.COUNT];

	/// <summary>
	/// Counted once in Start from tagged objects and never updated afterwards.
	/// </summary>
	private int m_iNumberOfTotalCoins;

	/// <summary>
	/// True until the first Update, which does one-time setup that Start leaves undone: the level
	/// name, hiding the pause, complete and gamepad windows, and starting music.
	/// </summary>
	private bool m_bDoAfterStart = true;

	// Use this for initialization
	void Start () {
        // Registered here and removed in OnDisable, so input reaches this World only while it is
        // enabled.
        InputManager.Instance.RegisterListener(this);

		// Several methods below call m_PlayerScript directly, so a playable level needs an object
		// tagged Player that carries a PlayerControl.
		m_Player = GameObject.FindGameObjectWithTag( "Player" );
		DebugTools.Assert( m_Player != null
			, "Player not found!!!"
		);
		
		if( m_Player != null ){
			m_PlayerScript = m_Player.GetComponent<PlayerControl>();
			DebugTools.Assert( m_PlayerScript != null
				, "PlayerControl not found!!!" 
			);
		}

		// IsMainObjectiveCompleted, GetMinimumPupsToRescue and IsTimeObjetiveCompleted read
		// m_LevelSettings directly, so the scene needs a LevelSettings-tagged object with that
		// component.
		GameObject settingsGO = GameObject.FindGameObjectWithTag( "LevelSettings" );
		DebugTools.Assert( settingsGO != null, 
			"LevelSettings not found!!!" 
		);
		
		if( settingsGO != null ){
			m_LevelSettings = settingsGO.GetComponent<LevelSettings>();
		}
		
		// Find end Plant Port
		m_EndPlantPort = GameObject.FindGameObjectWithTag("PlantPort");
		// When the top plant bone is found, the hand indicator follows it. Otherwise the indicator
		// falls back to the port object itself.
		Transform plantTransform = null;
		if( m_EndPlantPort != null ){
			plantTransform = m_EndPlantPort.transform.FindChild( "Bip01_Plant/Bip_CenterPlant/Bip_TopPlant" );
		
			m_EndPlantPortScript = m_EndPlantPort.GetComponent<PlantPort>();
		}
		DebugTools.Assert( plantTransform != null
						, "End PlantPort bone 'Bip01_Plant/Bip_CenterPlant/Bip_TopPlan' not found!"
		);

		// Create In Game UI
		m_InGameUI = (GameObject)Instantiate(
			Resources.Load( "GUI/InGameUIRoot(2D)" ),
			new Vector3( 0, 0, 20000.0f ),
			Quaternion.identity
		);
		DebugTools.Assert( m_InGameUI != null
			,"In game UI not found!!! Object must be named: InGameUIRoot(2D)"
		);

		// Create Pause UI
		m_PauseMenuUI = (GameObject)Instantiate(
			Resources.Load( "GUI/PauseMenuUIRoot(2D)" ),
			new Vector3( 0, 0, 0 ),
			Quaternion.identity
		);	
		DebugTools.Assert( m_PauseMenuUI != null
			, "Pause Menu UI not found!!! Object must be named: PauseMenuUIRoot(2D)"
		);
		
		// Create Tutorial Messages UI
		m_TutorialWindowUI = (GameObject)Instantiate(
			Resources.Load( "GUI/TutorialWindowUIRoot(2D)" ),
			new Vector3( 0, 0, 0 ),
			Quaternion.identity
		);
		DebugTools.Assert( m_TutorialWindowUI != null
			, "Tutorial Window UI not found!!! Object must be named: PauseMenuUIRoot(2D)"
		);

		// Level complete UI
		m_LevelCompleteUI = (GameObject)Instantiate(
			Resources.Load( "GUI/LevelCompleteUIRoot(2D)" ),
			new Vector3( 0, 0, 0 ),
			Quaternion.identity
		);
		DebugTools.Assert( m_LevelCompleteUI != null
			, "LevelComplete UI not found!!! Object must be named: LevelCompleteUIRoot(2D)"
		);
        m_LevelCompleteBG = (GameObject)Instantiate(
            Resources.Load("GUI/LevelCompleteWindow"),
            new Vector3(0, 0, 0),
            Quaternion.identity
        );
        DebugTools.Assert(m_LevelCompleteBG != null
            , "Level Complete BG not found!!! Object must be named: LevelCompleteWindow"
        );
        if (m_LevelCompleteBG != null)
        {
            // The completion background starts hidden, and OpenLevelCompleteWindow shows it.
            m_LevelCompleteBG.SetActiveRecursively(false);
        }


        // The curtain root instance is not kept. Its two halves are looked up by name across the
        // whole scene. If either is missing, the curtain methods log an error or return false.
        Instantiate(
            Resources.Load("GUI/CourtainUIRoot(2D)"),
            new Vector3(0, 0, 0),
            Quaternion.identity
        );
        m_CourtainBotGO = GameObject.Find("CourtainBot");
        m_CourtainTopGO = GameObject.Find("CourtainTop");
		
		// Every child is looked up by a fixed path inside its prefab. A missing child leaves its
		// field null, and later code checks these fields before using them.
		if( m_InGameUI != null 
			&& m_PauseMenuUI != null
			&& m_LevelCompleteUI != null
		){
			// Get components
			Transform trans = m_InGameUI.transform.FindChild("Camera/Anchor-Debug/Panel/Label");
			m_DebugUILabel = trans != null ? trans.GetComponent<UILabel>() : null;
			
			Transform plantPortHandTrans = m_InGameUI.transform.FindChild("Camera/Anchor-PlantPortHand/Panel");
			m_EndPlantPortHandUIPanel = plantPortHandTrans != null ? plantPortHandTrans.GetComponent<SetUIPanelOnTarget>() : null;
			if( m_EndPlantPortHandUIPanel != null ){
				m_EndPlantPortHandUIPanel.SetTarget( plantTransform != null ? plantTransform.gameObject : m_EndPlantPort );
				
				Vector3 indicatorOffset = m_EndPlantPortScript.GetHandIndicatorOffset();
				m_EndPlantPortHandUIPanel.SetOffset(indicatorOffset);
			}	
			
			Transform tutorialImageTrans = m_TutorialWindowUI.transform.FindChild("Camera/Anchor-TutorialImage/Panel/Texture");
			m_TutorialTextureUI = tutorialImageTrans != null ? tutorialImageTrans.GetComponent<UITexture>() : null;	

            Transform tutorialGamepadImageTrans = m_TutorialWindowUI.transform.FindChild("Camera/Anchor-TutorialGamepadButton/Panel/GamepadButton");
            m_TutorialSetGamepadButtonScript = tutorialGamepadImageTrans != null ? tutorialGamepadImageTrans.GetComponent<SetGamepadTexture>() : null;	

			Transform tutorialUILabelTrans = m_TutorialWindowUI.transform.FindChild("Camera/Anchor-Tutorial/Panel/Label");
			m_TutorialUILabel = tutorialUILabelTrans != null ? tutorialUILabelTrans.GetComponent<UILabel>() : null;	
			
			Transform tutorialButtonTrans = m_TutorialWindowUI.transform.FindChild("Camera/Anchor-Tutorial/Panel/AnimatedButton/Sprite_Button");
			m_TutorialButtonUI = tutorialButtonTrans != null ? tutorialButtonTrans.gameObject : null;	
			
			Transform totalPupsUILabelTrans = m_PauseMenuUI.transform.FindChild("Camera/Anchor-TotalPups/Panel/Label-Number");
			m_TotalPupsUILabel = totalPupsUILabelTrans != null ? totalPupsUILabelTrans.GetComponent<UILabel>() : null;	
			
			Transform rescuedPupsUILabelTrans = m_PauseMenuUI.transform.FindChild("Camera/Anchor-RescuedPups/Panel/Label-Number");
			m_RescuedPupsUILabel = rescuedPupsUILabelTrans != null ? rescuedPupsUILabelTrans.GetComponent<UILabel>() : null;
			
			Transform lostPupsUILabelTrans = m_PauseMenuUI.transform.FindChild("Camera/Anchor-LostPups/Panel/Label-Number");
			m_LostPupsUILabel = lostPupsUILabelTrans != null ? lostPupsUILabelTrans.GetComponent<UILabel>() : null;
			
			// This only logs. The missing fields stay null, and the code that uses them skips
			// them.
			if( m_TutorialTextureUI == null
				|| m_TutorialSetGamepadButtonScript == null
				|| m_TutorialUILabel == null
				|| m_TotalPupsUILabel == null
				|| m_RescuedPupsUILabel == null
				|| m_LostPupsUILabel == null
			){		
				DebugTools.LogError( "ERROR: GUI is wrong!!" );
			}

            // The true argument also includes inactive children. Fields are matched by ID string,
            // and if two objects share an ID the last one found wins.
            UIFillLabelWithText[] fillArray = m_PauseMenuUI.GetComponentsInChildren<UIFillLabelWithText>(true);
            foreach (UIFillLabelWithText fillObj in fillArray)
            {
                if (fillObj.ID.CompareTo("CoinsPause") == 0)
                {
                    m_CoinsUI = fillObj;
                }
                else if (fillObj.ID.CompareTo("PlayerTimePause") == 0)
                {
                    m_TimeUI = fillObj;
                }
				else if( fillObj.ID.CompareTo("LevelName") == 0 ){
					m_LevelNameUI = fillObj;
				}
            }

			// Created only inside this block, so it stays null when the UI roots failed to load.
			// ShowGamepadControls toggles it.
			m_GamepadControlsUI = (GameObject)Instantiate(
				Resources.Load( "GUI/GamepadControlsWindowUIRoot(2D)" ),
				new Vector3( 0, 0, 21000 ),
				Quaternion.identity
			);
		}

		// Find tutorial system
		GameObject tutorialsGO = GameObject.FindGameObjectWithTag( "TutorialManager" );

		if( tutorialsGO != null ){
			m_TutorialManagerScript = tutorialsGO.GetComponent<TutorialsManager>();
		}
		
		// Initialize tutorials states
		for( int i = 0 ; i < m_TutorialsState.Length ; ++i ){
			m_TutorialsState[i] = ETutorialState.WAITING_TO_BE_ENABLED;
		}
		
		// Get gameplay camera script
		m_GameCameraScript = Camera.main.GetComponent<GameCamera>();
		
		// Enable god mode in debug builds
		if( Debug.isDebugBuild ){
			SetGodMode( true );
		}
		
		// Set messages window
		CloseMessageWindow();
		OpenCourtain(false);

        // Fill sound pool
        PoolManager.Instance.Fill(Resources.Load("Speaker"), 40);

		// Find how many coins there are
		m_iNumberOfTotalCoins = NumberOfCoins();

		// Shows an ad only when a GlobalManager exists and the full version is not unlocked.
		if( GlobalManager.isLoaded && !GlobalManager.Instance.IsFullVersionUnlocked() ){
			GlobalManager.Instance.ShowAd();
		}

	}
	
	/// <summary>
	/// Unregisters only when an InputManager is loaded, so teardown does not call Instance on a
	/// missing manager.
	/// </summary>
	private void OnDisable() {
        if (InputManager.isLoaded)
            InputManager.Instance.UnregisterListener(this);
	}
	
	// Update is called once per frame
	void Update () {		
		// Escape toggles the pause menu in both directions.
		if( Input.GetKeyUp(KeyCode.Escape) ){
			if( !IsPaused() ){
				OpenPauseMenu();
			} else {
				ClosePauseMenu();
			}
		}

		if( m_bDoAfterStart ){
			if( m_LevelNameUI != null ) {
				// Level indexes are grouped in packs of 11. For example, index 13 gives pack 13/11
				// = 1 and number 13%11+1 = 3, so the label reads "Croak Pond - 3". Index -1 gives
				// pack 0 and number 0, so it reads "GreenGarden - 0". Indexes from 33 up match no
				// pack, and the label is filled with an empty string.
				int level = GlobalManager.Instance.GetLeveLByName(Application.loadedLevelName);
				int levelPack = level / 11;
				string levelName = string.Empty;
				
				level = (level % 11) + 1;
				
				if( levelPack == 0 ){
					levelName = "GreenGarden - " + level.ToString();
				} else if( levelPack == 1 ){
					levelName = "Croak Pond - " + level.ToString();
				} else if( levelPack == 2 ){
					levelName = "Sharp Railing - " + level.ToString();
				}
				
				m_LevelNameUI.Fill( levelName );
			}
			
			NGUITools.SetActive( m_PauseMenuUI, false );
			NGUITools.SetActive( m_LevelCompleteUI, false );
			if( m_GamepadControlsUI != null ){
				NGUITools.SetActive( m_GamepadControlsUI, false );
			}

            // If the level has no track, music is stopped rather than left playing from the
            // previous scene.
            if (m_LevelSettings != null)
            {
                AudioClip clip = m_LevelSettings.GetRandomTrack();
                if (clip != null)
                {
                    GlobalManager.Instance.PlayMusic(clip);
                }
                else
                {
                    GlobalManager.Instance.StopMusic();
                }
            }
			
			m_bDoAfterStart = false;
		}
		
		// Time.deltaTime is scaled, so while paused (timeScale 0) the timer stops and no checks
		// run. The check runs on the frame after the timer reaches 1, and that frame's delta is
		// dropped, so checks come slightly more than a second apart.
		if( ENABLE_DISTANCE_OPTIMIZATION ){
			// Check once a second
			if( m_fOptimizeTimer >= 1.0f ){
				m_fOptimizeTimer = 0.0f;
				CheckEnableDisableObjects();				
			}
			else{
				m_fOptimizeTimer += Time.deltaTime;
			}
		}
	}
	
	private void LateUpdate(){
		if( m_InGameUI != null ){
			if( m_DebugUILabel != null ){
				// The debug label shows only while god mode is on.
				m_DebugUILabel.enabled = IsGodMode();
			}
			
			// Update end plant port UI
			if( m_EndPlantPortHandUIPanel != null ){
				// The hand indicator appears only after the port is opened and the objective is
				// met. It is hidden whenever the objective is not met, but stays visible if the
				// port closes while the objective still holds.
				if( m_EndPlantPortHandUIPanel.gameObject.active && !IsMainObjectiveCompleted() ){
					m_EndPlantPortHandUIPanel.gameObject.active = false;
				} else if( !m_EndPlantPortHandUIPanel.gameObject.active
					    && m_EndPlantPortScript.IsOpened()
						&& IsMainObjectiveCompleted()
				){
					m_EndPlantPortHandUIPanel.gameObject.active = true;
				}
			}

			// Labels refresh every frame only while paused. The coins label reads collected over
			// total, for example "3/10".
			if( IsPaused() ){
				if( m_TotalPupsUILabel != null ){
					m_TotalPupsUILabel.text = m_iTotalPups.ToString();
				}
				if( m_RescuedPupsUILabel != null ){
					m_RescuedPupsUILabel.text = m_iRescuedPups.ToString();
				}
				if( m_LostPupsUILabel != null ){
					m_LostPupsUILabel.text = m_iLostPups.ToString();
				}
                if (m_CoinsUI != null)
                {
                    m_CoinsUI.Fill(GetPlayerScript().Coins.ToString() + "/" + GetTotalCoins().ToString());
                }
                if (m_TimeUI != null)
                {
                    m_TimeUI.Fill(GetPlayTime());
                }
			}
		}

		// After completion, the window opens once the close animation has stopped and the window
		// is still inactive. If the completion UI failed to load, the player is sent to the main
		// menu instead.
		if( m_bLevelComplete ){
			if( m_LevelCompleteUI != null ){
				if( !IsClosingCourtain() && !m_LevelCompleteUI.active ){
					OpenLevelCompleteWindow();
				}
			} else {
				// Level complete UI not found, so go to the next level
				ReturnToMainMenu();
			}
		}

		// Handle courtain delay
		if( m_CourtainDelay > 0 ){
			m_PlayerScript.LockControl( true, true, true );
			m_CourtainDelay -= Time.deltaTime;
			if( m_CourtainDelay <= 0 ) {
				m_PlayerScript.UnlockControl( true, true, true );
			}
		} else if( !m_bLevelComplete ){
			// Update level time
			m_fPlayTime += Time.deltaTime;
		}
		
		// Check pups death
		if( m_PlayerScript != null && !m_bDieDueToLostPups 
			&& GetTotalPups() - GetLostPups() < GetMinimumPupsToRescue() ){
			NGUITools.SetActive( m_InGameUI, false );
			CloseMessageWindow();
			m_bDieDueToLostPups = true;
            m_fResetLevelDelayTimer = 1.0f;

			if( m_GameCameraScript != null ){
				m_GameCameraScript.PlayPupsDeathCamera();
			}
		}
		
		// After the death camera ends, the timer counts down past zero, and then the curtain is
		// closed once. A later frame, when the close animation has stopped, reloads the scene.
		// While the curtain is closing, nothing happens.
		if( m_bDieDueToLostPups && m_GameCameraScript != null && m_GameCameraScript.HasFinishedPupsDeathCamera() ){
            if (m_fResetLevelDelayTimer >= 0.0f)
            {
                m_fResetLevelDelayTimer -= Time.deltaTime;
            }
            else if( !IsClosingCourtain() )
            {
                if (!m_bWaitingCloseCourtain)
                {
                    m_bWaitingCloseCourtain = true;
                    CloseCourtain();
                }
                else
                {
                    ResetLevel();
                }
            }
		}
	}

	/// <summary>
	/// Enemies marked always active and enemies with no group are skipped. A group is enabled as a
	/// whole when any member is inactive and within range. A group is disabled only when the number
	/// of active members out of range equals the group size. For example, a group of 3, all active
	/// and all 120 units away, gives 3 == 3 and is disabled. With one member 50 units away, the
	/// count is 2, and the group stays on.
	/// </summary>
	private void CheckEnableDisableObjects(){
		Vector3 playerPos = GetPlayer().transform.position;
		List<string> groupsToEnable = new List<string>();
		Dictionary<string, int> groupsToDispose = new Dictionary<string, int>();
		for( int i = 0 ; i < m_vOptimizableEnemies.Count ; ++i ){
			GameObject enemyGO = m_vOptimizableEnemies[i].GetGameObject();
			
			EnemySettings settings = m_vOptimizableEnemies[i].GetSettings();
			
			string groupName = string.Empty;
			bool alwaysActive = settings.IsAlwaysActive();

			if( alwaysActive ){
				continue;
			}
			
			if( settings != null ){
				groupName = m_vOptimizableEnemies[i].GetSettings().GetGroupName();
			}
			
			bool b_GroupName = !string.IsNullOrEmpty(groupName);
			
			if( !b_GroupName ){
				continue;
			}
			
			// Optimization test
			if( b_GroupName && groupsToEnable.Contains( groupName ) ){
				continue;
			}

			if( Vector3.Distance(playerPos, enemyGO.transform.position ) >= ENABLE_DISABLE_OBJECT_DIST ){
				if( enemyGO.active ){
					if( b_GroupName ){							
						if( groupsToDispose.ContainsKey( groupName ) ){
							groupsToDispose[ groupName ]++;
						} else {
							groupsToDispose.Add( groupName, 1 );
						}
					} else {
						enemyGO.active = false;
					}
				}
			} else {

				if( !enemyGO.active ){
					if( b_GroupName ){
						if( !groupsToEnable.Contains( groupName ) ){
							groupsToEnable.Add( groupName );
						}
					} else {
						enemyGO.active = true;
					}
				}
			}
		}
		
		if( groupsToEnable.Count > 0 ){
			for( int i = 0 ; i < groupsToEnable.Count ; ++i ){
				// Enables every member of each marked group, including members far from the
				// player. Entries whose GameObject is null are skipped.
				for( int j = 0 ; j < m_EnemyGroupsDictionary[ groupsToEnable[i] ].Count ; ++j ){
					GameObject enemyGO = m_EnemyGroupsDictionary[ groupsToEnable[i] ][j].GetGameObject();
					if( enemyGO != null ){
						enemyGO.active = true;
					} 
				}
			}
		}
		
		if( groupsToDispose.Count > 0 ){
			foreach( string groupName in groupsToDispose.Keys ){
				// Group members that are inactive or within range are never counted. The group is
				// switched off only when every member was counted.
				if( m_EnemyGroupsDictionary[groupName].Count == groupsToDispose[groupName] ){
					for( int j = 0 ; j < m_EnemyGroupsDictionary[groupName].Count ; ++j ){
						GameObject enemyGO = m_EnemyGroupsDictionary[groupName][j].GetGameObject();
						if( enemyGO != null ){
							enemyGO.active = false;
						}
					}
				}
			}
		}
	}

	public bool IsGodMode(){
		return Debug.isDebugBuild ? m_bGodMode : false;
	}
	
	public void SetGodMode( bool _b ){
		m_bGodMode = _b;
	}

	public bool IsDebug(){
		return m_Debug;
	}
	
	public void SetDebug( bool _b ){
		m_Debug = _b;
	}
	
	public void ResetLevel(){
        GlobalManager.Instance.LoadLevel(Application.loadedLevelName);
	}
	
	/// <summary>
	/// Unpauses first, so the menu scene does not start with time scale 0.
	/// </summary>
	public void ReturnToMainMenu(){
        SetPause(false);
        GlobalManager.Instance.LoadLevel("MainMenu");
    }
	
	public void GoToNextLevel(){
        GlobalManager.Instance.LoadLevel(GlobalManager.Instance.GetNextLevel());
	}
	
	public bool IsPaused(){
		return m_bPaused;
	}
	
	/// <summary>
	/// Time.timeScale is global, so pausing freezes everything that uses scaled time, including
	/// this class's timers and curtain delay.
	/// </summary>
	public void SetPause( bool _bPaused ){
		if( _bPaused ){
			Time.timeScale = 0.0f;
		} else {
			Time.timeScale = 1.0f;
		}
		m_bPaused = _bPaused;
	}

    /// <summary>
    /// CloseCourtain also hides the message window and the in-game UI. LateUpdate then opens the
    /// completion window after the close animation. Each call saves progress again.
    /// </summary>
    public void OnLevelComplete()
    {
		m_bLevelComplete = true;
        CloseCourtain();
		SaveProgress();
    }

	public bool IsLevelComplete(){
		return m_bLevelComplete;
	}
	
	/// <summary>
	/// Stars are only ever turned on: a star already stored as true is never recomputed. Nothing is
	/// saved when there is no saved data or the level name is not found (-1).
	/// </summary>
	private void SaveProgress(){
		SavedData data = GlobalManager.Instance.GetSavedData();
		if( data != null ){
			int level = GlobalManager.Instance.GetLeveLByName( Application.loadedLevelName );
			if( level != -1 ){
				SavedData.LevelData levelData = data.GetLevelData( level );
				
				DebugTools.Assert( levelData != null
					, "ERROR! SavedData.LevelData is null!"
				);
				
				// Update-Completed
				levelData.Completed = true;
				if( !levelData.CoinsStar ){
					levelData.CoinsStar = HasAllCoins();
				}
				if( !levelData.PupsStar ){
					// This star needs every registered pup rescued. For example, 5 total and 5
					// rescued gives 0 and earns the star, while any lost or unreached pup prevents
					// it.
					levelData.PupsStar = ( GetTotalPups() - GetRescuedPups() ) == 0;
				}
				if( !levelData.TimeStar ){
					levelData.TimeStar = IsTimeObjetiveCompleted();
				}
				GlobalManager.Instance.ApplyLevelData( levelData, level );
                GlobalManager.Instance.SaveGame();
			}
		}
	}
	
	public GameObject GetPlayer(){
		return m_Player;
	}
	
	public PlayerControl GetPlayerScript(){
		return m_PlayerScript;
	}
	
	public LevelSettings GetLeveLSettings(){
		return m_LevelSettings;
	}
	
	public bool IsMainObjectiveCompleted(){
		// Met when rescued pups reach the level's objective. For example, 3 rescued against an
		// objective of 3 is enough.
		return m_iRescuedPups >= m_LevelSettings.m_PupsObjective;
	}
	
	public int GetMinimumPupsToRescue(){
		return m_LevelSettings.m_PupsObjective;
	}
	
	public int GetTotalPups(){
		return m_iTotalPups;
	}
	
	public int GetRescuedPups(){
		return m_iRescuedPups;
	}
	
	public int GetLostPups(){
		return m_iLostPups;
	}

	public bool IsTimeObjetiveCompleted() {
		// Only whole seconds are compared. For example, 60.9 s floors to 60 and meets a 60-second
		// objective, while 61.0 s does not.
		return Mathf.Floor(m_fPlayTime) <= m_LevelSettings.m_LevelTimeObjective;
	}
	
	/// <summary>
	/// There is no duplicate check. An enemy's settings must already exist when it registers, which
	/// the assert checks.
	/// </summary>
	public void RegisterEnemy( IEnemy _enemy ){
		m_vEnemies.Add( _enemy );
	
		// Test
		EnemySettings settings = _enemy.GetSettings();
		
		DebugTools.Assert( settings != null
						, "(World::RegisterEnemey): ERROR! EnemySettings not found! Check in the enemy class that RegisterEnemy is the last call inside Start()!"); 
	}
	
	public void UnregisterEnemy( IEnemy _enemy ){
		m_vEnemies.Remove(_enemy);
	}
	
	/// <summary>
	/// Returns a copy, so callers can iterate it while enemies register or unregister.
	/// </summary>
	public IEnemy[] GetEnemies(){
		return m_vEnemies.ToArray();
	}
	
	public IEnemy GetEnemyFromGameObject( GameObject _GO ){
		// The argument's parent is compared, or the argument itself when it has no parent. An
		// object directly under an enemy root resolves to that enemy, while the root itself, if it
		// has a parent, or a deeper child, returns null.
		GameObject parent = _GO.transform.parent != null ? _GO.transform.parent.gameObject : _GO;
		for( int i = 0 ; i < m_vEnemies.Count ; ++i ){
			if( m_vEnemies[i].GetGameObject() == parent ){
				return m_vEnemies[i];
			}
		}
		return null;
	}
	
	public void RegisterPup( Pup _pup ){
		// There is no duplicate check, so registering the same pup twice counts it twice in the
		// total.
		++m_iTotalPups;
		m_vShinyPups.Add( _pup );
	}

	public void UnregisterPup( Pup _pup, bool _bRescued ){
		// An unknown pup is rejected before any counter changes, so a second unregistration of the
		// same pup is not counted again.
		if( !m_vShinyPups.Contains( _pup ) ){
			DebugTools.LogError( "Trying to unregister a non registered pup" );
			return;	
		}
		
		if( _bRescued ){
			m_vShinyPupsRescued.Add( _pup );
			++m_iRescuedPups;
		} else {
			++m_iLostPups;
		}
		m_vShinyPups.Remove( _pup );
	}

	public Pup[] GetShinyPups(){
		return m_vShinyPups.ToArray();
	}

	public Pup[] GetShinyPupsRescued(){
		return m_vShinyPupsRescued.ToArray();
	}
	
	public void RegisterMovableObject( MovableObject _movableObject ){
		// Duplicates are ignored. The getter below returns a copy.
		if( !m_vMovableObjects.Contains( _movableObject ) ){
			m_vMovableObjects.Add( _movableObject );
		}
	}
	
	public MovableObject[] GetMovableObjects(){
		return m_vMovableObjects.ToArray();
	}
	
	public void RegisterOptimizableObject( EnemySettings _enemySettings ){
		if( _enemySettings != null && _enemySettings.gameObject != null ){
			string groupName = _enemySettings.GetGroupName();
			// Only enemies with a group name are tracked, so ungrouped enemies never take part in
			// the distance check. The fresh wrapper is tested with Contains, which relies on
			// OptimizableEnemy's equality.
			if( !string.IsNullOrEmpty( groupName ) ){
				OptimizableEnemy opEnemy = new OptimizableEnemy( _enemySettings, _enemySettings.gameObject );
				
				if( m_vOptimizableEnemies != null
					&& !m_vOptimizableEnemies.Contains( opEnemy )
				){
					m_vOptimizableEnemies.Add( opEnemy );
					
					if( !m_EnemyGroupsDictionary.ContainsKey( groupName ) ){
						List<OptimizableEnemy> groupObjects = new List<OptimizableEnemy>();
						groupObjects.Add( opEnemy );
						
						m_EnemyGroupsDictionary.Add( groupName, groupObjects );
					} else {
						m_EnemyGroupsDictionary[groupName].Add( opEnemy );
					}
				}
			}
		}
	}
	
	public void UnregisterOptimizableObject( EnemySettings _enemySettings ){
		if( _enemySettings != null ){
			string groupName = _enemySettings.GetGroupName();
			if( !string.IsNullOrEmpty( groupName ) ){
				// The group name must already be a key in the dictionary, as registration makes
				// it, or the indexer throws. Only the first entry whose settings match is removed,
				// from both collections.
				for( int i = 0 ; i < m_EnemyGroupsDictionary[groupName].Count ; ++i ){
					if( m_EnemyGroupsDictionary[groupName][i].GetSettings() == _enemySettings ){
						m_vOptimizableEnemies.Remove( m_EnemyGroupsDictionary[groupName][i] );
						m_EnemyGroupsDictionary[groupName][i] = null;
						m_EnemyGroupsDictionary[groupName].RemoveAt(i);
						break;
					}
				}	
			}
		}
	}
	
	public void OpenPauseMenu(){
		// The game pauses even when the pause UI is missing. The pause root is moved back to the
		// origin each time it opens.
		SetPause( true );
		if( m_PauseMenuUI != null ){
			NGUITools.SetActive( m_InGameUI, false );
			NGUITools.SetActive( m_PauseMenuUI, true );
			m_PauseMenuUI.transform.position = Vector3.zero;
		}
	}

	public void ClosePauseMenu(){
		SetPause( false );
		if( m_PauseMenuUI != null ){
			NGUITools.SetActive( m_InGameUI, true );
			NGUITools.SetActive( m_PauseMenuUI, false );
		}

		if( m_PlayerScript != null ){
			// The player is force-stopped on resume.
			m_PlayerScript.ForceStop( true, true );
		}	
	}
	// Tutorial stuff
	public void OpenMessageWindow(string _strKey, Material _material, bool _bDisableButton, EGamepadButton _eGamepadButton){
		NGUITools.SetActive( m_TutorialWindowUI, true );
		m_bOpeningMessageWindow = true;
		m_bClosingMessageWindow = false;
		
		if( m_TutorialUILabel != null ){
			m_TutorialUILabel.text = Localization.instance.Get( _strKey );
		}
		
		if( m_TutorialTextureUI != null ){
			
			if( _material != null ){
				NGUITools.SetActive( m_TutorialTextureUI.gameObject, true );
				m_TutorialTextureUI.material = _material;
			} else {
				NGUITools.SetActive( m_TutorialTextureUI.gameObject, false );
			}
			
			if( m_TutorialButtonUI != null ){
				NGUITools.SetActive( m_TutorialButtonUI, !_bDisableButton );
			}
		}

        if( m_TutorialSetGamepadButtonScript != null ){
            m_TutorialSetGamepadButtonScript.GamepadButton = _eGamepadButton;
        }
	}

    public void ReopenMessageWindow(){
        if( m_bClosingMessageWindow ){
            return;
        }

        // Switching the window off and on in the same call makes its components go through disable
        // and enable again.
        NGUITools.SetActive( m_TutorialWindowUI, false );
        NGUITools.SetActive( m_TutorialWindowUI, true );
        m_bOpeningMessageWindow = true;
    }
	
	public void CloseMessageWindow(){
		m_bOpeningMessageWindow = false;
        m_bClosingMessageWindow = true;
        NGUITools.SetActive(m_TutorialWindowUI, false);
	}
	
	public void StartTutorial( ETutorialType _eTutorial ){
		m_CurrentTutorial = _eTutorial;
	}
	
	public bool IsPlayingTutorial(){
		return m_CurrentTutorial != ETutorialType.UNKNOWN;
	}

	public void OpenLevelCompleteWindow(){
		if( m_LevelCompleteUI != null && m_LevelCompleteBG != null ){
			// Open tutorial panel
			m_LevelCompleteUI.SetActiveRecursively( true );
            m_LevelCompleteBG.SetActiveRecursively(true);

            // Moves the camera to x 0 and z 1000, keeping its height, then places the background 5
            // units left of the camera and 11 units beyond it. For example, a camera at (0, 7,
            // 1000) puts the background at (-5, 0, 1011).
            Vector3 pos = new Vector3(0, Camera.main.transform.position.y, 1000.0f);
            Camera.main.transform.position = pos;

            Vector3 bgPos = new Vector3(Camera.main.transform.position.x - 5.0f, 0.0f, Camera.main.transform.position.z + 11.0f);
            m_LevelCompleteBG.transform.position = bgPos;
		}

		if( !GlobalManager.Instance.IsFullVersionUnlocked() ){
			GlobalManager.Instance.ShowAd();
		}
        // The play variant of the curtain opening sets no control lock.
        OpenCourtain(true);
	}

    public void OpenCourtain(bool _bToPlay)
    {
        if (m_CourtainTopGO == null || m_CourtainBotGO == null)
        {
            DebugTools.LogError("(OpenCourtain) Courtain not found!!");
            return;
        }

        // true plays the opening used after completion. false is the level-start opening, which
        // also sets the control lock.
        if (_bToPlay)
        {
            m_CourtainBotGO.animation.Play("CourtainBot-OpenToPlay");
            m_CourtainTopGO.animation.Play("CourtainTop-OpenToPlay");
        }
        else
        {
            m_CourtainDelay = INITIAL_COURTAIN_TIME;
            m_CourtainBotGO.animation.Play("CourtainBot-OpenToFrame");
            m_CourtainTopGO.animation.Play("CourtainTop-OpenToFrame");
        }
    }
	
	public void CloseCourtain(){
        if (m_CourtainTopGO == null || m_CourtainBotGO == null)
        {
            DebugTools.LogError("(CloseCourtain) Courtain not found!!");
            return;
        }
		
        // Clears the message window and the in-game UI before animating. When the curtain is
        // missing, the method returns before hiding anything.
        CloseMessageWindow();
		m_InGameUI.SetActiveRecursively(false);
        m_CourtainBotGO.animation.Play("CourtainBot-Close");
        m_CourtainTopGO.animation.Play("CourtainTop-Close");
    }

    public bool IsOpeningCourtain()
    {
        // With no curtain this returns false, so IsPlayable then depends only on the control-lock
        // delay.
        if (m_CourtainTopGO == null || m_CourtainBotGO == null)
        {
            return false;
        }
        return m_CourtainTopGO.animation.IsPlaying("CourtainTop-OpenToPlay") || m_CourtainTopGO.animation.IsPlaying("CourtainTop-OpenToFrame")
            || m_CourtainBotGO.animation.IsPlaying("CourtainBot-OpenToPlay") || m_CourtainBotGO.animation.IsPlaying("CourtainBot-OpenToFrame");
    }

    public bool IsClosingCourtain()
    {
        if (m_CourtainTopGO == null || m_CourtainBotGO == null)
        {
            // With no curtain this returns false, so LateUpdate opens the completion window and
            // reloads without waiting.
            return false;
        }
        return m_CourtainTopGO.animation.IsPlaying("CourtainTop-Close") || m_CourtainBotGO.animation.IsPlaying("CourtainBot-Close");
    }
	
	// Tutorial stuff
	public void CompleteTutorial( ETutorialType _eTutorial ){
		// The enum value indexes the state array, so it must be below ETutorialType.COUNT.
		m_CurrentTutorial = ETutorialType.UNKNOWN;
		m_TutorialsState[(int)_eTutorial] = ETutorialState.COMPLETED;

		CloseMessageWindow();
	}
	
	// For debug activation
	private void OnDrawGizmos(){
		if( GetPlayer() != null ){
			// Draws the enable/disable radius around the player in the editor.
			Gizmos.color = Color.red;
			Gizmos.DrawWireSphere( GetPlayer().transform.position, ENABLE_DISABLE_OBJECT_DIST );
		}
	}
	
	// To know if the expression should change to "awe" while stunning an enemy
	public void OnEnemyStunned(){
		m_PlayerScript.OnEnemyStunned();
	}
	
	// To know if the expression should change to "fear" if an enemy is facing the player
	public void OnEnemyDiscoversPlayer(){
		// A tired player shows the "groggy" face instead of "fear".
		if( m_PlayerScript.IsTired() ){
			m_PlayerScript.ForceFace( "groggy" );
		} else {
			m_PlayerScript.ForceFace( "fear" );
		}
	}
	
	// EndPlantPort
	public GameObject GetEndPlantPort(){
		return m_EndPlantPort;
	}
	
	public PlantPort GetEndPlantPortScript(){
		return m_EndPlantPortScript;
	}
	
	// Time played in the level
	public int GetPlayTimeSeconds(){
		// Seconds are floored as minutes are, so 59.6 seconds shows as "59".
		return System.Convert.ToInt32( Mathf.Floor(m_fPlayTime % 60));
	}
	
	public int GetPlayTimeMinutes(){
		// Minutes are floored from total seconds. For example, 125.7 s gives 2 minutes and 5
		// seconds, and GetPlayTime formats that as "02:05".
		return System.Convert.ToInt32( Mathf.Floor(m_fPlayTime / 60));
	}
	
	public string GetPlayTime(){
		return string.Format( "{0}:{1}", GetPlayTimeMinutes().ToString("00"), GetPlayTimeSeconds().ToString("00") );
	}
	
	public bool HasLevelStar(){
		return m_bLevelStarFound;	
	}
	
	public void OnGetLevelStar(){
		m_bLevelStarFound = true;
	}
	
	public TutorialsManager GetTutorialManager(){
		return m_TutorialManagerScript;
	}
	
	public void SetShowUI( bool _b ){
		// The flag is stored even when the in-game UI is missing.
		m_bShowUI = _b;
		
		if( m_InGameUI != null ){
			NGUITools.SetActive( m_InGameUI, m_bShowUI );
		}
	}
	
	public bool IsShowingUI(){
		return m_bShowUI;
	}
	
	public bool IsPlayable(){
		// Playable only when neither curtain animation is running and the start-of-level control
		// lock has expired.
		return !IsOpeningCourtain() && !IsClosingCourtain() && m_CourtainDelay <= 0;
	}

	private int NumberOfCoins(){
		// FindGameObjectsWithTag returns only active objects, so coins that are inactive at Start
		// are not counted.
		GameObject[] coins = GameObject.FindGameObjectsWithTag( "LightBall" );
		return coins.Length;
	}

	public int GetTotalCoins(){
		return m_iNumberOfTotalCoins;
	}

	public bool HasAllCoins(){
		// Uses >=, so collecting more coins than were counted at Start still counts as all coins.
		return m_PlayerScript.Coins >= m_iNumberOfTotalCoins;
	}

	public void ShowGamepadControls(){
		if( m_GamepadControlsUI != null ){
			// Each call flips the window's own active flag.
			NGUITools.SetActive( m_GamepadControlsUI, !m_GamepadControlsUI.activeSelf );
		}
	}
	
	#region IInputEventListener implementation
	/// <summary>
	/// Only the start of a touch is handled. When the objective is met, a hit on the plant port
	/// locks control, steers the player to the launch position, starts absorption and consumes the
	/// event. The port used is always the end port, whatever collider was hit. Info panels are
	/// tested only if the port did not consume the touch.
	/// </summary>
	public bool OnInputEvent(CTouch _touch){
        // Check taps on end plant port
        if (_touch.Phase == TouchPhase.Began)
        {
			// Check taps on end plant port
            if (IsMainObjectiveCompleted())
            {
                RaycastHit raycastHit = _touch.GetRayHitFromLayerMask(LayerMask.NameToLayer( "PlantPort"));
                if (raycastHit.collider != null && raycastHit.collider.gameObject != null)
                {
					PlantPort plantPort = m_EndPlantPort.GetComponent<PlantPort>();
					if( plantPort != null ){
						m_PlayerScript.LockControl();					
                        m_PlayerScript.ForceTarget(plantPort.GetLaunchPos());
                        plantPort.Absorb();
						return true;
					}
				}
			}

			// Check taps on info panels
			RaycastHit infoPanelHit = _touch.GetRayHitFromLayerMask(LayerMask.NameToLayer( "InfoPanel"));
			if( infoPanelHit.collider != null && infoPanelHit.collider.gameObject != null ) {
				InfoPanel infoPanel = infoPanelHit.collider.gameObject.GetComponent<InfoPanel>();
				if( infoPanel != null ){
					infoPanel.ShowInfo();
					return true;	
                }
            }
        }

        // Other touch event
        return false;
	}
	
    public bool OnInputEvent(CGamePadButton _button)
    {
        // Button0 pressed down completes the active tutorial, but only when that tutorial's
        // settings leave its button enabled.
        if (_button.ButtonPhase == CGamePadButton.EButtonPhase.DOWN
            && _button.NameButtonPressed.CompareTo("Button0") == 0
            && GetTutorialManager() != null
            && GetTutorialManager().GetTutorialType() != ETutorialType.UNKNOWN
            && GetTutorialManager().GetTutorialSettings() != null
            && !GetTutorialManager().GetTutorialSettings().m_DisableButton
        )
        {
            GetTutorialManager().CompleteTutorial();
			return true;
        }

        // Other input event
        return false;
    }

	public InputManager.EInputListenerPriority InputPriority{
        // Reports high priority to the InputManager.
        get { return InputManager.EInputListenerPriority.ILP_HIGH; }
    }
	#endregion
}
