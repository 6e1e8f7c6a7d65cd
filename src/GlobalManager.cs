/*
 * Keeps one persistent object that owns game-wide state for an Android build: graphics quality
 * chosen from the GPU name, the start-up language, the ordered level list, saved level progress,
 * music and mute flags, fonts, and in-app billing. Awake registers the single instance and runs
 * Initialize, which builds that state and ends by loading the save file or writing a fresh one.
 * Scene changes go through LoadLevel, which loads a loader scene first and lets Update start the
 * real scene asynchronously once the loader is in. Billing callbacks fill the purchase list that
 * CheckInAppPurchase reads, with device-bound PlayerPrefs entries as a fallback when that list is
 * empty.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Managers/Global Manager")]
public class GlobalManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake and cleared by Release; Instance and isLoaded both read it.
    /// </summary>
    private static GlobalManager instance;
	
	/// <summary>
	/// Filled by the billing callbacks: the inventory handler rebuilds it with Purchased entries
	/// only, and a successful purchase appends to it.
	/// </summary>
	private List<GooglePurchase> m_vGooglePurchases = new List<GooglePurchase>();
	
	/// <summary>
	/// Values are positions in INAPP_PURCHASING_PRODUCTS. Position 1 exists only when IsFreeVersion
	/// is true, since the full-version list holds a single id.
	/// </summary>
	enum eInAPPPurchases
	{
		INAPP_UNLOCK_ALL_LEVELS = 0,
		INAPP_UNLOCK_FULL_GAME = 1,
	};
	
    /// <summary>
    /// Compile-time switches returned by IsReleaseVersion and IsFreeVersion; FREE_VERSION selects
    /// the analytics, ad and billing keys, the product list and the full-game checks.
    /// </summary>
    const bool RELEASE_VERSION = true;
    	const bool FREE_VERSION = false; // This must be true only when compiling the FREE DEMO version for Android.
	
	/// <summary>
	/// Indices into the project's quality levels, passed to QualitySettings.SetQualityLevel by
	/// ApplyPerformanceOptions according to the GPU name.
	/// </summary>
	const int IPAD_2NDGEN_QUALITY_ID 	= 6;
	const int IPAD_1STGEN_QUALITY_ID 	= 7;
	const int ANDROID_TEGRA3_QUALITY_ID = 8;
	const int IPAD_3RDGEN_QUALITY_ID 	= 9;
	
	/// <summary>
	/// Save file under Application.persistentDataPath; SAVED_VERSION is the first Int32 that
	/// SaveGame writes and LoadGame reads.
	/// </summary>
	const string SAVED_FILE_NAME 		= "ShinySavedGame.dat";
	const int SAVED_VERSION				= 100;
	
	/// <summary>
	/// PlayerPrefs int holding the language id (0 to 5) chosen on the first run.
	/// </summary>
	const string LANGUAGE_PREF_KEY 		= "GameLanguage"; 
	
	/// <summary>
	/// When set by the inventory handler, each key holds this device's unique identifier;
	/// CheckInAppPurchase counts the product as bought only if the stored string equals the current
	/// identifier.
	/// </summary>
	const string PLAYERPREFS_INAPP_UNLOCK_ALL_LEVELS_KEY 	= "UAL";
	const string PLAYERPREFS_INAPP_UNLOCK_FULL_GAME_KEY 	= "FGL";
	
	const string PLUGIN_FLURRY_API_KEY_FULL_ANDROID 		= "YOUR_FLURRY_API_KEY_FULL_ANDROID";
	const string PLUGIN_FLURRY_API_KEY_FREE_ANDROID 		= "YOUR_FLURRY_API_KEY_FREE_ANDROID";
	
	const string PLUGIN_CHARTBOOST_APP_ID_FULL_GOOGLEPLAY 				= "YOUR_CHARTBOOST_APP_ID_FULL_GOOGLEPLAY";
	const string PLUGIN_CHARTBOOST_APP_SIGNATURE_FULL_GOOGLEPLAY 		= "YOUR_CHARTBOOST_APP_SIGNATURE_FULL_GOOGLEPLAY";
	
	const string PLUGIN_CHARTBOOST_APP_ID_FREE_GOOGLEPLAY 				= "YOUR_CHARTBOOST_APP_ID_FREE_GOOGLEPLAY";
	const string PLUGIN_CHARTBOOST_APP_SIGNATURE_FREE_GOOGLEPLAY 		= "YOUR_CHARTBOOST_APP_SIGNATURE_FREE_GOOGLEPLAY";
	
	const string PLUGIN_CHARTBOOST_APP_ID_FULL_AMAZON 					= "YOUR_CHARTBOOST_APP_ID_FULL_AMAZON";
	const string PLUGIN_CHARTBOOST_APP_SIGNATURE_FULL_AMAZON 			= "YOUR_CHARTBOOST_APP_SIGNATURE_FULL_AMAZON";
	
	const string PLUGIN_CHARTBOOST_APP_ID_FREE_AMAZON 					= "YOUR_CHARTBOOST_APP_ID_FREE_AMAZON";
	const string PLUGIN_CHARTBOOST_APP_SIGNATURE_FREE_AMAZON 			= "YOUR_CHARTBOOST_APP_SIGNATURE_FREE_AMAZON";
	
	const string PLUGIN_INAPPBILLING_KEY_FULL_GOOGLEPLAY 				= "YOUR_GOOGLEPLAY_BILLING_KEY_FULL";
	const string PLUGIN_INAPPBILLING_KEY_FREE_GOOGLEPLAY 				= "YOUR_GOOGLEPLAY_BILLING_KEY_FREE";
	
	/// <summary>
	/// Filled and lowercased in Initialize; indexed by eInAPPPurchases and sent to queryInventory
	/// and purchaseProduct.
	/// </summary>
	private string[]	INAPP_PURCHASING_PRODUCTS;
	
	/// <summary>
	/// Becomes true only when the inventory query succeeds, so both purchase methods do nothing
	/// until then; a billing-not-supported event sets it back to false.
	/// </summary>
	private bool m_bBillingSupported;
	
	/// <summary>
	/// Set by ApplyPerformanceOptions when the GPU name matches none of the listed chips.
	/// </summary>
	private bool m_bSlowDevice;
    /// <summary>
    /// The two phases of LoadLevel: m_bLoadingLoader while the loader scene comes in, then
    /// m_bLoadingLevel while the target loads asynchronously; Update moves from one to the next.
    /// </summary>
    private bool m_bLoadingLevel;
    private bool m_bLoadingLoader;

    /// <summary>
    /// Level scene names in play order; a level's id is its position here, not the number in its
    /// name.
    /// </summary>
    private List<String> m_vLevels = new List<String>();
    private String m_strLevelToLoad = "MainMenu";
    /// <summary>
    /// Product last requested by a purchase method; the success handler compares against it to pick
    /// what to do. Nothing resets it.
    /// </summary>
    private String m_strWantsInAPP = String.Empty;
	
    private GameObject m_LoaderParentGO;
    private SavedData m_SavedData;
    private Achievements m_Achievements;
    private AudioSource m_MusicAudioSource;
    
    /// <summary>
    /// Language id as mapped in Initialize: 0 English, 1 Spanish, 2 French, 3 Dutch, 4 German, 5
    /// Japanese; SetFont switches fonts for 5.
    /// </summary>
    private int  m_iLanguageID;
    
    private bool m_bSoundMute;
    private bool m_bMusicMute;
    
    private GameObject 	m_BuyFullVersionUI;
    private GameObject	m_WaitWindowUI;
    
	private UIFont m_JapaneseFont;
	private UIFont m_MainFont;
	
    public Achievements AchievementsManager 
    {
        get { return m_Achievements; }
    }
	
	public UIFont JapaneseFont
	{
		get { return m_JapaneseFont; }
		set { m_JapaneseFont = value; }
	}
	
	public UIFont MainFont
	{
		get { return m_MainFont; }
		set { m_MainFont = value; }
	}
	
	public static GlobalManager Instance 
	{
		get 
		{
			// Logs an error and returns null before the first Awake; code that only needs to know
			// whether the manager exists should use isLoaded, which does not log.
			if (instance == null) 
			{
				Debug.LogError("GlobalManager Not Created: Should be created first of all");
				return null;
			}
			return instance;
		}
	}
	
	public static bool isLoaded 
	{
		get { return instance != null; }
	}
	
	public void Awake()
	{
		// A second manager destroys only its own component and returns before Initialize, so the
		// first instance and its state stay in charge.
		if (instance != null)
		{
			DebugTools.LogError("Cannot have two instances of GlobalManager. Destroying new instance");
			Destroy(this);
			return;
		}
		
		instance = this;
		// Keeping the component's game object alive also keeps the music AudioSource added to it
		// across scene loads.
		DontDestroyOnLoad(instance);
		Initialize();
		
		System.GC.Collect();
	}
	
	//Releases the object
	public void Release()
	{
		// The static reference is cleared before destroying, so a later Awake on a new object can
		// register itself.
		if (instance != null)
		{
			instance = null;
			Destroy(this);
		}
	}
	
    //This function is called whenever this piece of code is disabled
    void OnDisable()
    {
    }
	
	void OnApplicationQuit()
	{
		// Closes the analytics session opened in InitializePlugins.
		FlurryAndroid.onEndSession();
	}
	
	//Initialize the Game Manager.
	void Initialize()
	{
		// The order below matters: the product ids must exist before LoadGame, which passes them
		// to CheckInAppPurchase, and m_SavedData must exist before LoadGame fills it.
		DebugTools.LogInfo("Shiny GlobalManager::Initialize");
		DebugTools.LogInfo("Device Name: " + SystemInfo.deviceName);
		DebugTools.LogInfo("Graphic Device Name: " + SystemInfo.graphicsDeviceName);
		DebugTools.LogInfo("Graphic Device ID: " + SystemInfo.graphicsDeviceID);
		DebugTools.LogInfo("Graphic Device Version: " + SystemInfo.graphicsDeviceVersion);
		DebugTools.LogInfo("Graphic Device Model: " + SystemInfo.deviceModel);
		DebugTools.LogInfo("Graphic Device Type: " + SystemInfo.deviceType);
		DebugTools.LogInfo("Device Unique Identifier: " + SystemInfo.deviceUniqueIdentifier);
		DebugTools.LogInfo("Graphic Device Vendor: " + SystemInfo.graphicsDeviceVendor);
		DebugTools.LogInfo("Graphics Device Vendor ID: " + SystemInfo.graphicsDeviceVendorID);
		DebugTools.LogInfo("Operating System: " + SystemInfo.operatingSystem);

		// Runs here for the first scene and again from Update after every level load.
		ApplyPerformanceOptions();
		
		// Creates the Localization if it doesn't exist already
		Localization localization = FindObjectOfType(typeof(Localization)) as Localization;
		// The language is chosen only when no Localization object exists yet; otherwise
		// m_iLanguageID keeps its default 0 and the stored preference is not read here.
		if (localization == null) 
		{
			GameObject localizationGO = (GameObject) Instantiate(Resources.Load("Localization"));
			if (localizationGO != null)
			{
				Localization localizationCmp = localizationGO.GetComponent<Localization>();
				if (localizationCmp != null)
				{	
					// Get the language form PlayerPrefs:
					if (PlayerPrefs.GetInt(LANGUAGE_PREF_KEY, -1) != -1)
					{
						// The -1 default marks a missing key, so a stored id is taken as is; an id
						// above 5 still ends in the English branch below.
						SetLanguageID(PlayerPrefs.GetInt(LANGUAGE_PREF_KEY, -1));
						DebugTools.LogInfo("---- PlayerPrefs LanguageID found: " + GetLanguageID());
						if (GetLanguageID() == -1)
						{
							PlayerPrefs.DeleteAll();
							DebugTools.LogWarning("ERROR! LanguageID value not found!");
							SetLanguageID(0);
						}
					}
					else // First time playing! Set automatically the language to be the Device language:
					{
						// First run: map the device language to an id and store it, so later runs
						// skip detection. Catalan, for example, gives 1 and so Spanish; any
						// unlisted language gives 0, English.
						SystemLanguage systemIOSLanguage = Application.systemLanguage;
						DebugTools.LogInfo("---- PlayerPrefs LanguageID not found. Getting system language: " + systemIOSLanguage);
						switch (systemIOSLanguage)
						{
							case SystemLanguage.Spanish:
							case SystemLanguage.Catalan:
							{
								SetLanguageID(1);
								break;
							}
							case SystemLanguage.French:
							{
								SetLanguageID(2);
								break;
							}
							case SystemLanguage.Dutch:
							{
								SetLanguageID(3);
								break;
							}
							case SystemLanguage.German:
							{
								SetLanguageID(4);
								break;
							}
							case SystemLanguage.Japanese:
							{
								SetLanguageID(5);
								break;
							}
							default: // By default, English:
							{
								SetLanguageID(0);
								break;
							}
						}
						PlayerPrefs.SetInt(LANGUAGE_PREF_KEY, GetLanguageID());
					}
					
				 	// Both startingLanguage and currentLanguage get the name, so the component
				 	// starts in the chosen language.
				 	if (GetLanguageID() == 1)
					{
						localizationCmp.currentLanguage = localizationCmp.startingLanguage = "Spanish";
					}
					else if (GetLanguageID() == 2)
					{
						localizationCmp.currentLanguage = localizationCmp.startingLanguage = "French";
					}
					else if (GetLanguageID() == 3)
					{
						localizationCmp.currentLanguage = localizationCmp.startingLanguage = "Dutch";
					}
					else if (GetLanguageID() == 4)
					{
						localizationCmp.currentLanguage = localizationCmp.startingLanguage = "German";
					}
					else if (GetLanguageID() == 5)
					{
						localizationCmp.currentLanguage = localizationCmp.startingLanguage = "Japanese";
					}
					else
					{
						localizationCmp.currentLanguage = localizationCmp.startingLanguage = "English";
					}
				}
			}
		}
		
		// Levels
		// Tatami Pass:
		m_vLevels.Add("JapaneseGarden-1");
		// This order is the progression order: id 4 is JapaneseGarden-8 and id 10 is
		// JapaneseGarden-FinalBoss, the id where GetNextLevel stops a locked free build.
		m_vLevels.Add("JapaneseGarden-2");
		m_vLevels.Add("JapaneseGarden-3");
		m_vLevels.Add("JapaneseGarden-4");
		m_vLevels.Add("JapaneseGarden-8");
		m_vLevels.Add("JapaneseGarden-5");
		m_vLevels.Add("JapaneseGarden-7");
		m_vLevels.Add("JapaneseGarden-9");
		m_vLevels.Add("JapaneseGarden-6");
		m_vLevels.Add("JapaneseGarden-10");
		m_vLevels.Add("JapaneseGarden-FinalBoss");
		
		// Circus World:
		m_vLevels.Add("World02-10");
		// This world starts at id 11 with World02-10, so World02-01 is id 12.
		m_vLevels.Add("World02-01");
		m_vLevels.Add("World02-02");
		m_vLevels.Add("World02-03");
		m_vLevels.Add("World02-04");
		m_vLevels.Add("World02-05");
		m_vLevels.Add("World02-06");
		m_vLevels.Add("World02-07");
		m_vLevels.Add("World02-08");
		m_vLevels.Add("World02-09");
		m_vLevels.Add("World02-11");
		
		// Space
		m_vLevels.Add("World03-01");
		// The last entry, World03-11, is id 32, so the list holds 33 levels and finishing id 32
		// leads GetNextLevel to the final video scene.
		m_vLevels.Add("World03-10");
		m_vLevels.Add("World03-09");
		m_vLevels.Add("World03-03");
		m_vLevels.Add("World03-02");
		m_vLevels.Add("World03-04");
		m_vLevels.Add("World03-05");
		m_vLevels.Add("World03-07");
		m_vLevels.Add("World03-08");
		m_vLevels.Add("World03-06");
		m_vLevels.Add("World03-11");
		
		// Saved Data Class
		m_SavedData = new SavedData();
		
		// Achievements
		m_Achievements = new Achievements();
		if (m_Achievements != null)
		{
			m_Achievements.Initialize();
		}
		
        // One AudioSource on this persistent object plays all music, so playback survives scene
        // changes.
        if (m_MusicAudioSource == null)
        {
            m_MusicAudioSource = gameObject.AddComponent<AudioSource>();
        }
		
		// The wait window is its own root object, kept across scenes and hidden until a purchase
		// starts; ShowWaitWindow and CloseWaitWindow toggle it.
		m_WaitWindowUI = (GameObject)Instantiate(Resources.Load("GUI/WaitWindowUIRoot(2D)"), Vector3.zero, Quaternion.identity);
		if (m_WaitWindowUI != null)
		{
			DontDestroyOnLoad(m_WaitWindowUI);
			
			// Deactivate UI: 
			NGUITools.SetActive(m_WaitWindowUI, false);
		}
		
		if (IsFreeVersion())
		{
			// The free build sells two products in eInAPPPurchases order; the full build sells
			// only the all-levels unlock, at position 0.
			INAPP_PURCHASING_PRODUCTS = new String[] { "Shi_Free_01_AllLevelsUnlock", "Shi_Free_02_FullVersionUnlock" };
		}
		else
		{
			INAPP_PURCHASING_PRODUCTS = new String[] { "Shi_01_AllLevelsUnlock" };
		}
		
		for (int i = 0; i < INAPP_PURCHASING_PRODUCTS.Length; ++i)
		{
			// Ids are stored lowercase, e.g. Shi_01_AllLevelsUnlock becomes
			// shi_01_alllevelsunlock, and the later comparisons with productId use this form.
			INAPP_PURCHASING_PRODUCTS[i] = INAPP_PURCHASING_PRODUCTS[i].ToLower();
		}
		
		try
		{	
			// Any plugin exception is swallowed so the saved game is still loaded below.
			InitializePlugins();
		}
		catch
		{
			Debug.Log("InitializePlugins error");
		}
		
		// Load the game:
		if (!LoadGame()) // First time playing, create the game:
		{
			// LoadGame returns false when the file is missing or cannot be opened; ClearSavedGame
			// then starts from an empty SavedData and writes it out.
			ClearSavedGame();
		}
	}
	
	/// <summary>
	/// Chooses a quality level by exact GPU name. A name matching none of the listed chips is
	/// treated as slow: it gets IPAD_1STGEN_QUALITY_ID, loses fog and has its HD materials swapped.
	/// </summary>
	void ApplyPerformanceOptions()
	{
        Debug.Log("----- [GlobalManager] Running Android version -----");
        
		// Device Samples:
		// - Nvidia Tegra 3 (Asus Transformer Pad)
		// - Mali-400 MP (Samsung Galaxy Tab 2)
        if (SystemInfo.graphicsDeviceName.CompareTo("NVIDIA Tegra 3") == 0 || 
			SystemInfo.graphicsDeviceName.CompareTo("Mali-400 MP") == 0 ||
			SystemInfo.graphicsDeviceName.CompareTo("Adreno 320") == 0)
		{
			// Only exact names match; a driver string with any other spelling or suffix falls to
			// the slow branch.
			m_bSlowDevice = false;
			QualitySettings.SetQualityLevel(ANDROID_TEGRA3_QUALITY_ID, true);
		}
        else if (SystemInfo.graphicsDeviceName.CompareTo("NVIDIA Tegra 4") == 0 ||
				SystemInfo.graphicsDeviceName.CompareTo("Mali-T628") == 0)
		{
			m_bSlowDevice = false;
			QualitySettings.SetQualityLevel(IPAD_2NDGEN_QUALITY_ID, true);
		}
		else
		{
			m_bSlowDevice = true;
			QualitySettings.SetQualityLevel(IPAD_1STGEN_QUALITY_ID, true);
			
			// Disable fog since is very expensive in this devices:
			RenderSettings.fog = false;
			
			DebugTools.LogInfo("Slow device detected. Chaning materials");
			
			// Update calls this method after every load, so on a slow device fog is turned off and
			// materials are swapped again for each new scene.
			ChangeMaterialsForSlowDevices();
		}
	}
	
	void ChangeMaterialsForSlowDevices()
	{
		Debug.Log("----- [GlobalManager : ChangeMaterialsForSlowDevices] -----");
		float actualTime = Time.time;
		
		// This call also returns renderers on loaded assets such as prefabs, so their shared
		// materials are swapped as well.
		Renderer[] renderers = (Renderer[])FindObjectsOfTypeIncludingAssets(typeof(Renderer));
		Debug.Log(renderers.Length + " renderers found");
		
		int changesCount = 0;
		
		for (int i=0; i < renderers.Length; i++) 
		{
			if (renderers[i] != null && renderers[i].sharedMaterials.Length > 0)
			{
				// Create the temporal list for original materials:
				List<Material> tempMaterialList = new List<Material>();
				
				// The list is rebuilt slot by slot; a null slot, or an HD material whose plain
				// version cannot be loaded, adds nothing and leaves the list short.
				for (int j=0; j < renderers[i].sharedMaterials.Length; j++)
				{
					if (renderers[i].sharedMaterials[j] != null)
					{
						string materialToCheckName = renderers[i].sharedMaterials[j].name;
						bool bMaterialIsHDVersion = materialToCheckName.EndsWith("_HD");
						
						Debug.Log("Checking ... " + materialToCheckName);
						if (bMaterialIsHDVersion)
						{
							// Replace removes every _HD in the name, not only the suffix; Rock_HD,
							// for example, looks up Materials/Rock.
							string originalMaterialName = materialToCheckName.Replace("_HD", string.Empty);
							Material originalMaterial = (Material) Resources.Load("Materials/" + originalMaterialName);
							
							// The name check rejects a loaded object whose name differs from the
							// one requested.
							if (originalMaterial != null && originalMaterial.name.CompareTo(originalMaterialName) == 0)
							{
								Debug.Log("Changing material " + materialToCheckName + " to " + originalMaterialName);
								changesCount++;
								
								tempMaterialList.Add(originalMaterial);
							}
						}
						else
						{
							tempMaterialList.Add(renderers[i].sharedMaterials[j]);
						}
					}
				}
				
				// A renderer is updated only when every slot found a material: slots Rock_HD and
				// Grass with Materials/Rock present become Rock and Grass, but without Rock the
				// count is 1 against 2 and the HD materials stay.
				if (tempMaterialList.Count == renderers[i].sharedMaterials.Length)
				{
					// Apply:
					renderers[i].sharedMaterials = tempMaterialList.ToArray();
				}
			}
		}
		
		float endTime = Time.time;
		Debug.Log("-------- Finished: " + changesCount.ToString() + "MATERIALS CHANGED (" + (endTime - actualTime).ToString() + " seconds) ---------");
	}
	
	public bool IsReleaseVersion()
	{
		return RELEASE_VERSION;
	}
	
	public bool IsFreeVersion()
	{
		return FREE_VERSION;
	}
	
	public bool IsFullVersionUnlocked()
	{
		// The early return for the full build also keeps position 1 of its one-entry product list
		// from being read.
		if (!IsFreeVersion())
		{
			// Only Free version has InApp Purchase for unlocking full version:
			return true;
		}
		
		// Check for In-App purchase:
		if (CheckInAppPurchase(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_FULL_GAME])) 
		{
			return true;
		}
		return false;
	}
	
	public bool IsSlowDevice()
	{
		return m_bSlowDevice;
	}
	
	public bool IsLowRAMDevice()
	{
		return false;
	}
	
	// Level Manager:
	public String[] GetLevels()
	{
		// ToArray returns a new array, so callers cannot change the level order.
		return m_vLevels.ToArray();
	}
	public String GetLeveLByID(int _iID)
	{
		// An out-of-range id yields the MainMenu scene name instead of throwing.
		if (_iID < 0 || _iID >= m_vLevels.Count)
		{
			DebugTools.LogError("ERROR!!! Level with ID " + _iID + " doesn't exist!!");
			return "MainMenu";
		}
		return m_vLevels[_iID];
	}
	
	public int GetLeveLByName(String _strLevelName)
	{
		// Names match exactly; an unknown name gives -1.
		if (m_vLevels.Contains(_strLevelName))
		{
			return m_vLevels.IndexOf(_strLevelName);
		}
		return -1;
	}
	
	public String GetNextLevel()
	{
		// Finds the current scene's id by exact name. From id 10 a locked free build gets MainMenu
		// instead of id 11; from id 32 the final video scene follows; a scene not in the list,
		// such as MainMenu, gives MainMenu.
		String strActualLevelName = Application.loadedLevelName;
		for (int i=0; i < m_vLevels.Count; i++)
		{
			if (m_vLevels[i].CompareTo(strActualLevelName) == 0)
			{
				if (i+1 < m_vLevels.Count)
				{
					if (!IsFullVersionUnlocked() && i == 10) // Is FreeVersion and is the 1st level File in FinalBoss tutorial:
					{
						return "MainMenu";
					}
					return m_vLevels[i+1];
				}
				return "World010203FinalVideo2DScene";
			}
		}
		return "MainMenu";
	}
	
	public void UnlockAllLevels()
	{
		// Unlock all levels:
		foreach(SavedData.LevelData levelToUnlock in m_SavedData.GetLevelsData())
		{
			// Only Completed is set, so star flags are kept; SaveGame writes the change to disk
			// before the menu reloads.
			if (levelToUnlock != null)
			{
				levelToUnlock.Completed = true;
			}
		}
	
		SaveGame();
		
		LoadLevel("MainMenu");
	}
	
    public bool IsLoading()
    {
        // True from LoadLevel until Update finishes the target scene.
        return (m_bLoadingLoader || m_bLoadingLevel);
    }
	
	public void LoadLevel(String _strLevelName)
	{
		DebugTools.LogInfo("------------- Start loading level: " + _strLevelName + " -------------------");
		
		// The target is stored, scene managers are released and a loader scene is loaded
		// synchronously; Update then starts the target with LoadLevelAsync. Calling this mid-load
		// replaces the target and restarts from phase one.
		m_strLevelToLoad = _strLevelName;
		ReleaseManagers();
		m_bLoadingLoader = true;
		
		DebugTools.LogInfo("Loading LevelLoader...");
        if (IsLowRAMDevice())
        {
            // On really low RAM available, we have to skip the LevelLoader:
            Application.LoadLevel("LevelLoaderEmpty");
        }
        else
        {
		    Application.LoadLevel("LevelLoader");
        }
	}
	
	public void ReleaseManagers()
	{
        DebugTools.LogInfo("Releasing Managers...");

		// Each manager is released only if its isLoaded reports it exists, so with none present
		// this only runs a collection.
		if (PoolManager.isLoaded)
		{
			PoolManager.Instance.Release();
		}
		
		if (World.isLoaded)
		{
			World.Instance.Release();
		}
		
		if (CinematicManager.isLoaded)
		{
			CinematicManager.Instance.Release();
		}
		
		if (InputManager.isLoaded)
		{
			InputManager.Instance.Release();
		}
		
		System.GC.Collect();
        DebugTools.LogInfo("Finished releasing Managers.");
	}
	
    // Plays the music clip in loop
	public void PlayMusic(AudioClip _musicClip)
	{
		// A muted call does not store the clip, so a later unmute through SetMuteMusic replays
		// whatever clip the source held before.
		if (m_MusicAudioSource == null || _musicClip == null || !IsMusicEnabled()) return; // Music is muted
		
		m_MusicAudioSource.clip = _musicClip;
		m_MusicAudioSource.loop = true;
		m_MusicAudioSource.volume = 0.25f;
		m_MusicAudioSource.Play();
		
		DebugTools.LogInfo("[GlobalManager] PlayMusic " + _musicClip.name);
	}
	
	public void StopMusic()
	{
		if (m_MusicAudioSource != null)
		{
			m_MusicAudioSource.Stop();
		}
	}
	
	public void SetLanguageID(int _id)
	{
		m_iLanguageID = _id;
	}
	
	public int GetLanguageID()
	{
		return m_iLanguageID;
	}
	
	public void SetMuteSound()
	{
		// The flag toggles rather than being set, so two calls restore the original state.
		m_bSoundMute = !m_bSoundMute;
		
		DebugTools.LogInfo("Sound Mute = " + m_bSoundMute);
	}
	
	public bool IsSoundEnabled()
	{
		return !m_bSoundMute;
	}
	
	public void SetMuteMusic()
	{
		m_bMusicMute = !m_bMusicMute;
		
		DebugTools.LogInfo("Music Mute = " + m_bMusicMute);
		
		if (m_MusicAudioSource != null)
		{
			// Muting stops the clip instead of pausing it, so unmuting plays it again from the
			// start.
			if (m_bMusicMute)
			{
				m_MusicAudioSource.Stop();
			}
			else
			{
				m_MusicAudioSource.Play();
			}
		}
	}
	
	public bool IsMusicEnabled()
	{
		return !m_bMusicMute;
	}
	
	// Save Manager
	public bool IsFirstTime()
	{
		if (m_SavedData != null)
		{
			// A save whose first level is not completed counts as a first run; with no saved data
			// it is always one.
			return !m_SavedData.GetLevelData(0).Completed;
		}
		return true;
	}
	
	public void UnlockAlLStars()
	{
		if (m_SavedData != null)
		{
			// One LevelData with all four flags set is passed for every saved index, then the menu
			// is reloaded.
			SavedData.LevelData leveData = new SavedData.LevelData();
			leveData.PupsStar 	= true;
			leveData.TimeStar 	= true;
			leveData.CoinsStar 	= true;
			leveData.Completed 	= true;
			
			// Unlock all levels
			for (int i=0; i < m_SavedData.GetTotalLevelsSaved(); i++)
			{
				m_SavedData.SetLevelData(leveData, i);
			}
			
			LoadLevel("MainMenu");
		}
	}
	
	public void ShowWaitWindow()
	{
		if (m_WaitWindowUI != null)
		{
			NGUITools.SetActive(m_WaitWindowUI, true);
		}
	}
	
	public void CloseWaitWindow()
	{
		if (m_WaitWindowUI != null)
		{
			NGUITools.SetActive(m_WaitWindowUI, false);
		}
	}
	
	// Set the japanese font for the labels:
	public void UseJapaneseFont()
	{
		// Needs both fonts; the main font's replacement makes labels using it draw with the
		// Japanese font, and MarkAsDirty refreshes them.
		if (m_MainFont != null && m_JapaneseFont != null)
		{
			m_MainFont.replacement = m_JapaneseFont;
			m_MainFont.MarkAsDirty();
		}
	}
	
	// Set the original main font
	public void UseMainFont()
	{
		if (m_MainFont != null)
		{
			m_MainFont.replacement = null;
			m_MainFont.MarkAsDirty();
		} 
	}
	
	public void SetFont()
	{
		// Called every frame from Update, so a language id change switches the font on the next
		// frame.
		if (GetLanguageID() == 5)
		{
			UseJapaneseFont(); 			// Japanese:
		}
		else
		{
			UseMainFont();
		}
	}
	
    void Start()
    {
        // The first scene after Awake goes through the normal LoadLevel path, loader scene
        // included.
        LoadLevel("AndroidOBBCheck");
    }

    /// <summary>
    /// Each frame sets the font, then either advances a pending load or, when idle, runs a full
    /// collection on every 30th frame (frameCount 30, 60, 90, ...).
    /// </summary>
    void Update()
    {
		// Fix for GUI unicode characters:
		SetFont();
		
		// Phase one: once no synchronous load is pending and a loader scene is current, unload
		// unused assets, collect garbage and start the target asynchronously.
		if (m_bLoadingLoader)
		{
			if (!Application.isLoadingLevel)
			{
				if (Application.loadedLevelName.CompareTo("LevelLoader") == 0 || Application.loadedLevelName.CompareTo("LevelLoaderEmpty") == 0)
				{
					DebugTools.LogInfo("LevelLoader loaded. Loading desired level...");
					
					m_bLoadingLoader = false;
					m_bLoadingLevel = true;
					Resources.UnloadUnusedAssets();
					System.GC.Collect(100);
					System.GC.WaitForPendingFinalizers();
					
					Application.LoadLevelAsync(m_strLevelToLoad);
				}
			}
		}
        else if (m_bLoadingLevel)
        {
            if (!Application.isLoadingLevel)
            {
               // Phase two: after the async load, performance settings are reapplied so the new
               // scene's renderers and fog are adjusted.
               ApplyPerformanceOptions(); // Apply Performance settings
			   Resources.UnloadUnusedAssets();
			   // FindGameObjectWithTag returns a single object, so only one LevelLoader-tagged
			   // root and its children are deactivated.
			   m_LoaderParentGO = GameObject.FindGameObjectWithTag("LevelLoader");
			   if (m_LoaderParentGO != null)
			   {
				   m_LoaderParentGO.SetActiveRecursively(false);
			   }
			   
			   System.GC.Collect(100);
			   System.GC.WaitForPendingFinalizers();
			   
			   DebugTools.LogInfo("------------- Level loaded! ------------");
               m_bLoadingLevel = false;
            }
        }
        else if (Time.frameCount % 30 == 0)
        {
             // Free space if not loading each 30 frames:
            System.GC.Collect();
        } 
    }
	
	public SavedData GetSavedData()
	{
		return m_SavedData;
	}

    public void ApplyLevelData(SavedData.LevelData _levelData, int _iLevel)
    {
        // Only the lower bound of the index is checked here; the rest is left to SetLevelData.
        if (m_SavedData != null && _levelData != null && _iLevel >= 0)
        {
			m_SavedData.SetLevelData(_levelData, _iLevel);
        }
    }

	public bool SaveGame()
	{
		DebugTools.LogInfo("Saving game...");
		if (m_SavedData != null)
        {
			// Layout: Int32 SAVED_VERSION, then for each non-null level an Int32 index followed by
			// Completed, CoinsStar, PupsStar and TimeStar as one-byte booleans; three levels give
			// 4 + 3 × 8 = 28 bytes.
			string filePath = Application.persistentDataPath + "/" + SAVED_FILE_NAME;
			FileStream fileStream = null;
			BinaryWriter binaryWriter = null;
			
			if (!System.IO.File.Exists(filePath))
			{
				DebugTools.LogInfo(filePath + " doesn't exist. Creating..");
				fileStream = System.IO.File.Create(filePath);
			}
			else
			{
				DebugTools.LogInfo(filePath + " detecgted. Opening..");
				fileStream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.ReadWrite);
			}
			
			if (fileStream != null)
			{
				binaryWriter = new BinaryWriter(fileStream);
				if (binaryWriter != null)
				{
					SavedData.LevelData[] vLevelsData = m_SavedData.GetLevelsData();
					
					// Write Version First:
					binaryWriter.Write(SAVED_VERSION);
					
					// Write All saved data:
					for (int i=0; i < vLevelsData.Length; ++i)
					{
						SavedData.LevelData levelData = vLevelsData[i];
						if (levelData != null)
						{
							// Each record carries its index, so LoadGame places records correctly
							// even when a null level was skipped.
							binaryWriter.Write(i);
							binaryWriter.Write(levelData.Completed);
							binaryWriter.Write(levelData.CoinsStar);
							binaryWriter.Write(levelData.PupsStar);
							binaryWriter.Write(levelData.TimeStar);
						}
						else
						{
							DebugTools.LogWarning("SaveGame warning: one level is null!! " + i);
						}
					}
					// Closing the writer flushes its buffered bytes to the file before success is
					// reported.
					binaryWriter.Close();
					fileStream.Close();
					
					DebugTools.LogInfo("Game saved successfully");
					return true;
				}
				else
				{
					DebugTools.LogError("SaveGame error: BinaryWriter couldn't be created!");
					return false;
				}
			}
			else
			{
				DebugTools.LogError("CRITICAL ERROR! Saved game file couldn't be created nor opened!!");
				return false;
			}
        }
		else
		{
			DebugTools.LogError("Saved data is null!");
			return false;
		}
	}
	
	public bool LoadGame()
	{		
		DebugTools.LogInfo("Loading saved game...");
		// Returns false only when the file is missing or cannot be opened; a short file still
		// returns true.
		string filePath = Application.persistentDataPath + "/" + SAVED_FILE_NAME;
		FileStream fileStream = null;
		BinaryReader binaryReader = null;
		
		if (System.IO.File.Exists(filePath))
		{
			fileStream 		= System.IO.File.OpenRead(filePath);
			if (fileStream != null)
			{
				binaryReader = new BinaryReader(fileStream);
				if (binaryReader != null)
				{
					try
					{
						// The version is read to move past it; the records follow in SaveGame's
						// layout.
						int iLastVersionSaved = binaryReader.ReadInt32();
						
						// Reads at most GetTotalLevelsSaved records; running out of bytes raises
						// EndOfStreamException, caught below, so levels after the last record keep
						// their defaults.
						for (int i=0; i < m_SavedData.GetTotalLevelsSaved(); i++)
						{
							SavedData.LevelData levelData = new SavedData.LevelData();
							int iLevelIndex = binaryReader.ReadInt32();
							
							bool bLevelCompleted = false;
							if (CheckInAppPurchase(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_ALL_LEVELS])) // If UnlockAllLevels have been purchased, all levels are unlocked by default:
							{
								bLevelCompleted = true;
								// The stored Completed byte is still consumed, keeping the next
								// three reads on the star flags.
								binaryReader.ReadBoolean(); 
							}
							else
							{
								bLevelCompleted = binaryReader.ReadBoolean();	
							}
							levelData.Completed 	= bLevelCompleted;
							
							levelData.CoinsStar 	= binaryReader.ReadBoolean();
							levelData.PupsStar 		= binaryReader.ReadBoolean();
							levelData.TimeStar 		= binaryReader.ReadBoolean();
						
							// Records go to their stored index, not to the loop counter.
							m_SavedData.SetLevelData(levelData, iLevelIndex);
						}
					}
					catch (EndOfStreamException)
					{
						//Do nothing we finish reading
					}
					
					binaryReader.Close();
					fileStream.Close();
					
					DebugTools.LogInfo("Loaded successfully");
					return true;
				}
				DebugTools.LogError("LoadGame error: BinaryReader couldn't be created!");
			}
			else
			{
				DebugTools.LogError("LoadGame error: FileStream couldn't be created!");
			}
		}
		return false;
	}
	
	public bool ClearSavedGame()
	{
		DebugTools.LogInfo("Clearing saved game...");
		// Progress is replaced and written at once; the method returns false whatever SaveGame
		// reports.
		m_SavedData = new SavedData();
		
		SaveGame();
		return false;
	}
	
	// Plugin Manager - ChartBoost, Flurry and Google Billing --------------------
	void InitializePlugins()
	{		
		// Initialize FlurryAndroid
		// ----------------------------
		if (IsFreeVersion())
		{
			// The free/full switch picks each plugin's key.
			FlurryAndroid.onStartSession(PLUGIN_FLURRY_API_KEY_FREE_ANDROID, false, false);
		}
		else
		{
			FlurryAndroid.onStartSession(PLUGIN_FLURRY_API_KEY_FULL_ANDROID, false, false);
		}
		
		DebugTools.LogInfo("[GlobalManager] - ChartBoostAndroid init");
		
		// Initialize ChartBoostAndroid
		// ----------------------
		if (IsFreeVersion()) 
		{
			ChartBoostAndroid.init(PLUGIN_CHARTBOOST_APP_ID_FREE_GOOGLEPLAY, PLUGIN_CHARTBOOST_APP_SIGNATURE_FREE_GOOGLEPLAY, true);
		}
		else 
		{
			ChartBoostAndroid.init(PLUGIN_CHARTBOOST_APP_ID_FULL_GOOGLEPLAY, PLUGIN_CHARTBOOST_APP_SIGNATURE_FULL_GOOGLEPLAY, true); // Override orientation with landscape
		}
		ChartBoostAndroid.onStart();
		
		DebugTools.LogInfo("[GlobalManager] - ChartBoostAndroid cache");
		// ShowAd later shows an interstitial with the same null argument.
		ChartBoostAndroid.cacheInterstitial(null);
		ChartBoostAndroid.cacheMoreApps();
		
		// Initialize Google In-App Billing
		// ----------------------------------
		GoogleIABManager.purchaseSucceededEvent 		+= OnGoogleInApp_purchaseSucceededEvent;
		// Handlers are attached before GoogleIAB.init, so events raised after init find them. The
		// flow is billing supported, then queryInventory, then the inventory handler, which
		// enables purchases.
		GoogleIABManager.purchaseFailedEvent 			+= OnGoogleInApp_purchaseFailedEvent;
		GoogleIABManager.queryInventorySucceededEvent 	+= OnGoogleInApp_queryInventorySucceededEvent;
		GoogleIABManager.billingSupportedEvent 			+= OnGoogleInApp_billingSupportedEvent;
		GoogleIABManager.billingNotSupportedEvent 		+= OnGoogleInApp_billingNotSupportedEvent;
	
		if (IsFreeVersion()) 
		{
			GoogleIAB.init(PLUGIN_INAPPBILLING_KEY_FREE_GOOGLEPLAY);
		}
		else
		{
			GoogleIAB.init(PLUGIN_INAPPBILLING_KEY_FULL_GOOGLEPLAY);
		}
	}
	
	public void ShowBuyFullVersionInApp()
	{
		if (m_bBillingSupported)
		{
			// The product is remembered for the success handler, and the wait window stays up
			// until either purchase callback closes it.
			m_strWantsInAPP = INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_FULL_GAME];
			ShowWaitWindow();
			GoogleIAB.purchaseProduct(m_strWantsInAPP);
		}
	}
	
	public void ShowUnlockAllLevelsInApp()
	{
		if (m_bBillingSupported)
		{
			m_strWantsInAPP = INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_ALL_LEVELS];
			ShowWaitWindow();
			GoogleIAB.purchaseProduct(m_strWantsInAPP);
		}
	}
	
	public void RestoreInAppPurchases()
	{	
	}
	
	public bool CheckInAppPurchase(String strIdentifier)
	{		
		bool bDoBackupCheck = false;
		// When the list has entries only it is consulted, so a non-empty list without the product
		// gives false even if a backup key exists. Only an empty list, e.g. before the first
		// inventory result at start-up, falls back to PlayerPrefs.
		if (m_vGooglePurchases != null && m_vGooglePurchases.Count > 0)
		{
			foreach (GooglePurchase purchase in m_vGooglePurchases)
			{
				if (purchase.productId.CompareTo(strIdentifier) == 0 && purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					return true;
				}
			}
		}
		else
		{
			// In some computer, GooglePlayManager Service doesn't read purchases instantly, so if we want to ask for full game unlocked we do backup check:
			bDoBackupCheck = true;
		}
		
		if (bDoBackupCheck)
		{
			// Backup for Full Version Unlocked Check:
			if (IsFreeVersion() && 
				strIdentifier.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_FULL_GAME]) == 0 && 
				PlayerPrefs.HasKey(PLAYERPREFS_INAPP_UNLOCK_FULL_GAME_KEY) &&
				PlayerPrefs.GetString(PLAYERPREFS_INAPP_UNLOCK_FULL_GAME_KEY).CompareTo(SystemInfo.deviceUniqueIdentifier) == 0)
			{
				// IsFreeVersion is tested first, so position 1 of the product list is read only in
				// the free build.
				return true;
			}
			
			// Backup for Unlock All Levels Check (Free And Full versions):
			if (strIdentifier.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_ALL_LEVELS]) == 0 && 
				PlayerPrefs.HasKey(PLAYERPREFS_INAPP_UNLOCK_ALL_LEVELS_KEY) &&
				PlayerPrefs.GetString(PLAYERPREFS_INAPP_UNLOCK_ALL_LEVELS_KEY).CompareTo(SystemInfo.deviceUniqueIdentifier) == 0)
			{
				// The all-levels fallback applies in both builds.
				return true;
			}
		}
				
		return false;
	}
	
	// Google InAPP
	void OnGoogleInApp_purchaseSucceededEvent(GooglePurchase purchase)
	{
		// The purchase joins the list, but the PlayerPrefs backup is written only by the inventory
		// handler.
		CloseWaitWindow();
		m_vGooglePurchases.Add(purchase);
		
		if (IsFreeVersion() && m_strWantsInAPP.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_FULL_GAME]) == 0) // Back to the SplashScreen to continue the game:
		{
			LoadLevel("SplashScreen");
		}
		
		// Unlock All Levels:
		if (m_strWantsInAPP.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_ALL_LEVELS]) == 0)
		{
			UnlockAllLevels();
		}
	}

	void OnGoogleInApp_purchaseFailedEvent(string error)
	{
		CloseWaitWindow();
	}

	void OnGoogleInApp_queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		// The list is rebuilt from the store's answer, so entries added by the success handler
		// stay only if the inventory repeats them.
		m_vGooglePurchases.Clear();
		
		foreach (GooglePurchase purchase in purchases)
		{
			if (purchase != null)
			{	
				if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Purchased)
				{
					DebugTools.LogInfo("Google IAP - Purchase.Purchased - " + purchase.productId);
					m_vGooglePurchases.Add(purchase);
					
					if (IsFreeVersion() && purchase.productId.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_FULL_GAME]) == 0) // Backup in local for Full Version
					{
						PlayerPrefs.SetString(PLAYERPREFS_INAPP_UNLOCK_FULL_GAME_KEY, SystemInfo.deviceUniqueIdentifier);
					}
					
					if (purchase.productId.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_ALL_LEVELS]) == 0) // Backup in local for Unlock All Levels
					{
						PlayerPrefs.SetString(PLAYERPREFS_INAPP_UNLOCK_ALL_LEVELS_KEY, SystemInfo.deviceUniqueIdentifier);
					}
				}
				else if (purchase.purchaseState == GooglePurchase.GooglePurchaseState.Refunded || purchase.purchaseState == GooglePurchase.GooglePurchaseState.Canceled)
				{
					DebugTools.LogInfo("Google IAP - Purchase.Refunded or Purchase.Canceled - " + purchase.productId);
					
					if (IsFreeVersion() && purchase.productId.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_FULL_GAME]) == 0) 
					{
						// Remove the key for backup: for Full Version
						if (PlayerPrefs.HasKey(PLAYERPREFS_INAPP_UNLOCK_FULL_GAME_KEY))
						{
							PlayerPrefs.DeleteKey(PLAYERPREFS_INAPP_UNLOCK_FULL_GAME_KEY);
						}
					}
					
					if (purchase.productId.CompareTo(INAPP_PURCHASING_PRODUCTS[(int)eInAPPPurchases.INAPP_UNLOCK_ALL_LEVELS]) == 0)
					{
						// Remove the key for backup: for Unlock All Levels (In Free and Full versions)
						if (PlayerPrefs.HasKey(PLAYERPREFS_INAPP_UNLOCK_ALL_LEVELS_KEY))
						{
							// Progress is wiped only when the backup key was present, so the same
							// refund seen on a later query does not clear the save again.
							PlayerPrefs.DeleteKey(PLAYERPREFS_INAPP_UNLOCK_ALL_LEVELS_KEY);
							
							// Restore the saved game to lock all levels again:
							ClearSavedGame();
						}
					}
				}
       	 	}
		}
		
		// Set here rather than when billing is reported as supported, so purchases start only
		// after the inventory has been read.
		m_bBillingSupported = true;
	}

	void OnGoogleInApp_billingSupportedEvent()
	{
		DebugTools.LogInfo("Google IAP - BillingSupported");
		// Queries the lowercased product ids; the answer arrives in the inventory handler.
		GoogleIAB.queryInventory(INAPP_PURCHASING_PRODUCTS);
	}

	void OnGoogleInApp_billingNotSupportedEvent(string error)
	{
		DebugTools.LogInfo("Google IAP - BillingNOTSupported - " + error);
		// Purchase methods then do nothing, and CheckInAppPurchase relies on the PlayerPrefs
		// backups while the list stays empty.
		m_bBillingSupported = false;
	}
	
	public void ShowAd()
	{
		DebugTools.LogInfo("[GlobalManager] - Showing Interstitial");
		ChartBoostAndroid.showInterstitial(null);
	}
	
	public void ShowMoreGames()
	{
		DebugTools.LogInfo("[GlobalManager] - Showing More Games");
		ChartBoostAndroid.showMoreApps();
	}
}
