/*
 * Controls the title screen. Start records the model's animation names, reads the settings
 * window's sound and music sprites, creates a hidden confirmation window for clearing saved data,
 * starts the menu music and registers for gamepad input. Each frame, Update handles Escape, shows
 * the sign-in or sign-out buttons to match the game-services sign-in state, and moves a gamepad
 * cursor over four settings options. The button handlers act through GlobalManager,
 * PlayGameServices and Localization. Gamepad buttons reach several of these handlers through
 * OnInputEvent, using the option index that Update keeps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The IInputEventListener members are the two OnInputEvent overloads and InputPriority. Start
/// registers this object with InputManager when one is loaded.
/// </summary>
public class SplashScreen : MonoBehaviour, IInputEventListener
{
    //! 3D model Shiny.
    public  GameObject  m_Shiny                     = null;
    //! Sound setting window.
    public  GameObject  m_UISettingsWindow          = null;
    //! Game music.
    public AudioClip    m_MusicAudioClip            = null;

    // Language button. Used by after buying game window for gamepad.
    public GameObject   m_LanguageButton            = null;
    // Credits button. Used by after buying game window for gamepad.
    public GameObject   m_CreditsButton             = null;
    // Restore button. Used by after buying game window for gamepad.
    public GameObject   m_RestoreButton             = null;
    // Mute music button. Used by after buying game window for gamepad.
    public GameObject   m_MuteMusicButton           = null;

    // Controller cursor by after buying game window for gamepad.
    public GameObject   m_GamepadCursor             = null;

    // Google+ button.
    public GameObject   m_GooglePlusButton          = null;
    // Google+ sign out button.
    public GameObject   m_GooglePlusSignOutButton   = null;
    // Google+ controller button.
    public GameObject   m_GooglePlusControllerButton= null;
    
    //! Shiny animations.
    private List<string>  m_ShinyAnimations           = new List<string>();

    //! Sprite of the sound button.
    private UISprite    m_SoundButtonSprite     = null;
    //! Sprite of the music button.
    private UISprite    m_MusicButtonSprite     = null;

    //! Restore save data window.
    private UIYesNoQuestionWindow   m_RestoreSavedDataWindow = null;

    //! Index of the gamepad option being used.
    private int     m_iGamepadSettingsOption    = 0;
    //! To lock LS movement.
    private bool    m_bGamepadLockLS            = false;

    void Start()
    {
        // Store Shiny animations.
        if(m_Shiny != null)
        {
            // Names are stored in the order the Animation enumerates them. OnShinyClick treats
            // entry 0 as the idle clip and picks the others from index 1 up.
            foreach(AnimationState state in m_Shiny.animation)
            {
                m_ShinyAnimations.Add(state.name);
            }
        }

        // To gmet sprites, not visible when window is inactive. So active at start, get sprites, then hide the window.
        if(m_UISettingsWindow != null)
        {
            // The paths are relative to the settings window. A missing child leaves its sprite
            // null, and UpdateSettingsButtons then changes neither sprite.
            Transform trSoundBG = m_UISettingsWindow.transform.FindChild("Panel/SoundsBG");
            m_SoundButtonSprite = (trSoundBG != null) ? trSoundBG.GetComponent<UISprite>() : null;
            Transform trMusicBG = m_UISettingsWindow.transform.FindChild("Panel/MusicBG");
            m_MusicButtonSprite = (trMusicBG != null) ? trMusicBG.GetComponent<UISprite>() : null;

            // Update settings button behaviour.
            UpdateSettingsButtons();

            NGUITools.SetActive(m_UISettingsWindow, false);
        }

        // Loads the question-window prefab from Resources and places it at z -10. It is kept
        // separate from this object's hierarchy.
        GameObject goRestoreWindow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("GUI/QuestionWindowUIRoot(2D)"), new Vector3(0.0f, 0.0f, -10.0f), Quaternion.identity);
        if(goRestoreWindow != null)
        {
            m_RestoreSavedDataWindow = goRestoreWindow.GetComponentInChildren<UIYesNoQuestionWindow>();
            // The text key is set once here, before the window is hidden.
            m_RestoreSavedDataWindow.TextKey = "AreYouSure";

            // The window stays hidden until OnRestoreButtonClick shows it. OnYesNoWindow hides it
            // again after either answer.
            NGUITools.SetActive(goRestoreWindow, false);
        }

        // Play menu music.
        if(GlobalManager.isLoaded == true && m_MusicAudioClip != null)
        {
            // Music starts only if GlobalManager exists and a clip is assigned.
            GlobalManager.Instance.PlayMusic(m_MusicAudioClip);
        }

        if(InputManager.isLoaded == true)
        {
            // Without this registration, OnInputEvent receives no gamepad buttons, so gamepad
            // control of the menu depends on InputManager being loaded at Start.
            InputManager.Instance.RegisterListener(this);
        }
    }
    
    void Update()
    {
        // Escape first closes an open settings window. Only when the window is closed does it quit
        // the application.
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            if(m_UISettingsWindow.active == true)
            {
                OnCloseSettingsWindowButtonClick();
            }
            else
            {
                Application.Quit();
            }
        }

        // Google+ button behaviour.
        if(PlayGameServices.isSignedIn() == true)
        {
            // Runs every frame, so the buttons follow sign-in or sign-out as soon as the services
            // report it.
            NGUITools.SetActive(m_GooglePlusButton, false);
            NGUITools.SetActive(m_GooglePlusSignOutButton, true);
            NGUITools.SetActive(m_GooglePlusControllerButton, true);
        }
        else
        {
            NGUITools.SetActive(m_GooglePlusButton, true);
            NGUITools.SetActive(m_GooglePlusSignOutButton, false);
            NGUITools.SetActive(m_GooglePlusControllerButton, false);
        }

        // The stick moves the selected option: at -0.1 or below it increments, at 0.1 or above it
        // decrements, and the index is clamped to 0..3. The lock allows one step per push until
        // the stick returns between -0.1 and 0.1. Holding the stick at -0.8 for 30 frames from
        // option 0 moves to option 1 only. This runs even when the settings window is closed.
        if(InputManager.isLoaded == true && InputManager.Instance.IsGamepadEnabled() == true)
        {
            if(InputManager.Instance.GetLSVerticalAxis() <= -0.1f)
            {
                if(m_bGamepadLockLS == false)
                {
                    if(m_iGamepadSettingsOption < 3)
                    {
                        ++m_iGamepadSettingsOption;
                    }

                    // Stays locked until the stick is centred again.
                    m_bGamepadLockLS = true;
                }
            }
            else if(InputManager.Instance.GetLSVerticalAxis() >= 0.1f)
            {
                if(m_bGamepadLockLS == false)
                {
                    if(m_iGamepadSettingsOption > 0)
                    {
                        --m_iGamepadSettingsOption;
                    }

                    m_bGamepadLockLS = true;
                }
            }
            else
            {
                m_bGamepadLockLS = false;
            }

            if(m_GamepadCursor != null)
            {
                // If the selected option's button is missing, x and y stay zero and the cursor
                // moves to the origin while keeping its z.
                float x = 0.0f;
                float y = 0.0f;
                if(m_iGamepadSettingsOption == 0 && m_LanguageButton != null)
                {
                    // The cursor sits 0.8 units left of the selected button, at the same height.
                    x = m_LanguageButton.transform.position.x - 0.8f;
                    y = m_LanguageButton.transform.position.y;
                }
                else if(m_iGamepadSettingsOption == 1 && m_CreditsButton != null)
                {
                    x = m_CreditsButton.transform.position.x - 0.8f;
                    y = m_CreditsButton.transform.position.y;
                }
                else if(m_iGamepadSettingsOption == 2 && m_RestoreButton != null)
                {
                    x = m_RestoreButton.transform.position.x - 0.8f;
                    y = m_RestoreButton.transform.position.y;
                }
                else if(m_iGamepadSettingsOption == 3 && m_MuteMusicButton != null)
                {
                    x = m_RestoreButton.transform.position.x - 0.1f;
                    y = m_MuteMusicButton.transform.position.y;
                }
                m_GamepadCursor.transform.position = new Vector3(x, y, m_GamepadCursor.transform.position.z);
            }
        }
    }
    
    //! Update Settings Buttons
    void UpdateSettingsButtons()
    {
        // Update sound and music button image.
        if(m_SoundButtonSprite != null && m_MusicButtonSprite != null)
        {
            // Each sprite name is picked from the current enabled state, so calling this after any
            // toggle keeps the images in step.
            m_SoundButtonSprite.spriteName = (GlobalManager.Instance.IsSoundEnabled() == true) ? "MenuOptionSounds" : "MenuOptionSoundsOff";
            m_MusicButtonSprite.spriteName = (GlobalManager.Instance.IsMusicEnabled() == true) ? "MenuOptionsMusic" : "MenuOptionsMusicOff";
        }
    }
    
    // Button Behaviours --------------------------------------------------------------------------
    
    //! Shiny touch input event.
    private void OnShinyClick()
    {
        // Needs at least two clips. Random.Range with integers excludes its maximum, so with 4
        // names the index is 1, 2 or 3 and never the idle clip at 0.
        if(m_Shiny != null && m_ShinyAnimations.Count > 1)
        {
            // Play a random animation.
            int iIndex = Random.Range(1, m_ShinyAnimations.Count);
            // The chosen clip cross-fades in, and the queued idle clip follows once it ends.
            m_Shiny.animation.CrossFade(m_ShinyAnimations[iIndex]);

            // Queue Idle animation.
            m_Shiny.animation.CrossFadeQueued(m_ShinyAnimations[0]);
        }
    }
    
    // UI Button Behaviour.
    private void OnPlayButtonClick()
    {
        // Leaves only when GlobalManager exists and neither window is open. A first-time player
        // goes to the intro video scene, anyone else to MainMenu.
        if(GlobalManager.isLoaded == true && m_UISettingsWindow.active == false && m_RestoreSavedDataWindow.gameObject.active == false)
        {
            GlobalManager.Instance.LoadLevel((GlobalManager.Instance.IsFirstTime() == true) ? "IntroVideo2DScene" : "MainMenu");
        }
    }
    
    // UI Button Behaviour.
    private void OnOptionsButtonClick()
    {
        // Check null objects.
        if(m_UISettingsWindow == null)
        {
            return;
        }
        
        // Open settings window.
        NGUITools.SetActive(m_UISettingsWindow, true);
    }
    
    // UI Button Behaviour.
    private void OnExitGameButtonClick()
    {
        Application.Quit();
    }
    
    // UI Button Behaviour.
    private void OnLanguageButtonClick()
    {
        // Check nootnull objects.
        if(GlobalManager.isLoaded == true && Localization.instance != null && Localization.instance.languages != null)
        {
            // Calculate new language id.
            int iNewLanguageID = GlobalManager.Instance.GetLanguageID() + 1;
            // The index wraps around: with 3 languages, ID 2 becomes 3 and then 0, so repeated
            // clicks cycle through every language.
            if(iNewLanguageID >= Localization.instance.languages.Length)
            {
                iNewLanguageID = 0;
            }

            // Get new language.
            TextAsset asset = Localization.instance.languages[iNewLanguageID];
            if(asset != null)
            {
                // If the slot holds no asset, the current language is unchanged, but the new ID is
                // still stored and saved below.
                Localization.instance.currentLanguage = asset.name;
            }

            DebugTools.LogInfo("Language changed to " + Localization.instance.currentLanguage);

            // Set language id.
            GlobalManager.Instance.SetLanguageID(iNewLanguageID);

            // Set new font.
            GlobalManager.Instance.SetFont();

            // Save in player prefs.
            PlayerPrefs.SetInt("GameLanguage", GlobalManager.Instance.GetLanguageID());

            // Reads the saved value back, with -1 showing that it was not stored.
            DebugTools.LogInfo("----- Language pref set: " + PlayerPrefs.GetInt("GameLanguage", -1));
        }
    }
    
    //! Restore button behaviour.
    private void OnRestoreButtonClick()
    {
        if(m_RestoreSavedDataWindow != null)
        {
            // The window object is activated before Open is called on it, and Open receives this
            // screen's object.
            NGUITools.SetActive(m_RestoreSavedDataWindow.gameObject, true);

            m_RestoreSavedDataWindow.Open(gameObject);
        }
    }
    
    // UI Button Behaviour.
    private void OnCreditsButtonClick()
    {
        // check objects.
        if(GlobalManager.isLoaded == true)
        {
            // Loads the credits video scene directly, with no check for open windows.
            GlobalManager.Instance.LoadLevel("CreditsVideo2DScene");
        }
    }
    
    //! Toggle sound button behaviour.
    private void OnSoundsButtonClick()
    {
        if(GlobalManager.isLoaded == true)
        {
            // Mutes or unmutes through GlobalManager, then refreshes the sprites so they show the
            // new state.
            GlobalManager.Instance.SetMuteSound();
            UpdateSettingsButtons();
        }
    }
    
    //! Toggle music button behaviour.
    private void OnMusicButtonClick()
    {
        if(GlobalManager.isLoaded == true)
        {
            // Same as the sound toggle, for music. Gamepad option 3 also calls this.
            GlobalManager.Instance.SetMuteMusic();
            UpdateSettingsButtons();
        }
    }
    
    //! Restore purchases.
    private void OnRestorePurchasesButtonClick()
    {
        if(GlobalManager.isLoaded == true)
        {
            GlobalManager.Instance.RestoreInAppPurchases();
        }
    }
    
    //! Buy full version
    private void OnBuyFullVersionButtonClick()
    {
        if(GlobalManager.isLoaded == true)
        {
            GlobalManager.Instance.ShowBuyFullVersionInApp();
        }
    }
    
    //! Close window button behaviour.
    private void OnCloseSettingsWindowButtonClick()
    {
        // Hides the window only. The gamepad option index is not reset.
        NGUITools.SetActive(m_UISettingsWindow, false);
    }
    
    //! Facebook button pressed.
    private void OnFacebookButtonClick()
    {
        Application.OpenURL("https://social.example/gamepage");
    }
    
    //! Twitter stage earth button pressed.
    private void OnTwitterStageButtonClick()
    {
        Application.OpenURL("https://microblog.example/studio");
    }
    
    //! Twitter Selrania button pressed.
    private void OnTwitterSelraniaButtonClick()
    {
        Application.OpenURL("https://microblog.example/publisher");
    }
    
    //! More games button pressed.
    private void OnMoreGamesButtonClick()
    {
        // Uses the same open-window guard as the play button.
        if(m_UISettingsWindow.active == false && m_RestoreSavedDataWindow.gameObject.active == false)
        {
            GlobalManager.Instance.ShowMoreGames();
        }
    }
    
    //! Signin Google+.
    private void OnGooglePlusButtonClick()
    {
        // Google+ games services.
        PlayGameServices.authenticate();
    }
    
    //! Sign out Google+.
    private void OnGooglePlusSignOutButtonClick()
    {
        // Signs out only when a session exists. Update then swaps the buttons back on the next
        // frame.
        if(PlayGameServices.isSignedIn() == true)
        {
            PlayGameServices.signOut();
        }
    }
    
    //! Show controller.
    private void OnGoogleControllerButtonClick()
    {
        // Opens the game services achievements view.
        PlayGameServices.showAchievements();
    }
    
    // -------------------------------------------
    // Interface IUIYesNoQuestionWindow callbacks.
    // -------------------------------------------
    
    // On Yes No Window.
    public void OnYesNoWindow(UIYesNoQuestionWindow.EUIYesNoQuestionWindowState _eState)
    {
        // Yes.
        if(_eState == UIYesNoQuestionWindow.EUIYesNoQuestionWindowState.YES)
        {
            // Yes clears the saved game and reloads this scene, so the screen starts fresh. Any
            // other answer only closes the window.
            DebugTools.LogInfo("Restore Saved Data");

            if(GlobalManager.isLoaded == true)
            {
                // Delete data.
                GlobalManager.Instance.ClearSavedGame();
                
                // Reload menu.
                GlobalManager.Instance.LoadLevel("SplashScreen");
            }
        }
        
        // Runs for every answer, hiding the window again.
        NGUITools.SetActive(m_RestoreSavedDataWindow.gameObject, false);
    }

    // ------------------------------
    // Interface IInputEventListener.
    // ------------------------------
    
    //! Input touch event.
    public bool OnInputEvent(CTouch _touch)
    {
        // Touch events are never handled here.
        return false;
    }

    //! Input buttons gamepads event.
    public bool OnInputEvent(CGamePadButton _button)
    {
        // Reacts only when a button is pressed down. For each button this screen uses it returns
        // true even when the window state blocked the action.
        if(_button.ButtonPhase == CGamePadButton.EButtonPhase.DOWN)
        {
            if(_button.NameButtonPressed.CompareTo("Button7") == 0)
            {
                if(m_UISettingsWindow.active == false)
                {
                    // Button7 plays only while settings are closed. OnPlayButtonClick also checks
                    // the restore window.
                    OnPlayButtonClick();
                }

                return true;
            }
            else if(_button.NameButtonPressed.CompareTo("Button3") == 0)
            {
                if(m_UISettingsWindow.active == false)
                {
                    // Button3 opens settings only when they are closed.
                    OnOptionsButtonClick();
                }

                return true;
            }
            else if(_button.NameButtonPressed.CompareTo("Button0") == 0)
            {
                // Button0 triggers the option selected with the stick, and only while settings are
                // open: 0 language, 1 credits, 2 restore, 3 music.
                if(m_UISettingsWindow.active == true)
                {
                    if(m_iGamepadSettingsOption == 0)
                    {
                        OnLanguageButtonClick();
                    }
                    else if(m_iGamepadSettingsOption == 1)
                    {
                        OnCreditsButtonClick();
                    }
                    else if(m_iGamepadSettingsOption == 2)
                    {
                        OnRestoreButtonClick();
                    }
                    else if(m_iGamepadSettingsOption == 3)
                    {
                        OnMusicButtonClick();
                    }
                }

                return true;
            }
            else if(_button.NameButtonPressed.CompareTo("Button1") == 0 && m_UISettingsWindow.active == true)
            {
                // Button1 closes settings, and is passed on with false when they are not open.
                OnCloseSettingsWindowButtonClick();

                return true;
            }
        }

        return false;
    }

    //! Get input listener priority.
    public InputManager.EInputListenerPriority InputPriority
    {
        get
        {
            // The listener always reports medium priority.
            return InputManager.EInputListenerPriority.ILP_MEDIUM;
        }
    }
}
