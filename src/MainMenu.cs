/*
 * Runs the world and level selection menu. Start attaches the world models to bones of m_World,
 * labels world buttons with star totals from saved data, creates hidden buy and unlock windows,
 * and starts music, achievement checks and ads. Choosing a world by button or gamepad sets
 * m_iCurrentWorld and calls ChangeWorld, which swaps in that world's level grid and pre-scrolls it
 * past completed levels, while Update animates button scale, the level anchor and the gamepad
 * cursor. m_iLevelScrollId plus m_iGamepadLevel give the level under the cursor, and levels load
 * by an ID of 11 per world plus that index.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Menus/Main Menu")]
public class MainMenu : MonoBehaviour , IInputEventListener
{
   #region PUBLIC PROPERTIES
   /// <summary>
   /// Number of level buttons visible at once; ScrollNextLevel stops once m_iLevelScrollId plus
   /// this reaches the grid's child count, and the gamepad cursor has this many slots, 0 to 4.
   /// </summary>
   private const int MAX_LEVEL_BUTTONS_SHOWN = 5;
   
   public GameObject m_World;
   public GameObject m_World01;
   public GameObject m_World02;
   public GameObject m_World03;
   public GameObject m_World04;
   public float[] m_WorldsRotation;
   public UIAnchor m_UIAnchorLevels;
   public GameObject m_UIGridWorld01;
   public GameObject m_UIGridWorld02;
   public GameObject m_UIGridWorld03;
   public GameObject m_UIGridWorld04;   
   public GameObject m_UISettingsWindow;
   public GameObject m_UIWorld01Button;
   public GameObject m_UIWorld02Button;
   public GameObject m_UIWorld03Button;
   public GameObject m_UIWorld04Button;
   public GameObject m_UIWorld01FX;
   public GameObject m_UIWorld02FX;
   public GameObject m_UIWorld03FX;
   public GameObject m_UIWorld04FX;
   public AudioClip m_MusicAudioClip;
   public UIAnchor m_UIGamepadCursor;
   #endregion
   
   #region PRIVATE PROPERTIES
   private Transform m_BoneWorld_World01;
   private Transform m_BoneWorld_World02;
   private Transform m_BoneWorld_World03;
   private Transform m_BoneWorld_World04;
   /// <summary>
   /// Grid of the selected world; ChangeWorld hides the previous one before replacing it, and sets
   /// this to null when no world is chosen.
   /// </summary>
   private GameObject m_UICurrentGrid;
   private Vector2 m_vInitTouch = Vector2.zero;
   /// <summary>
   /// Starting position of the world-1 grid, taken on the first Update; ChangeWorld uses x for
   /// every new grid and all three values when no grid was current.
   /// </summary>
   private float m_fDefaultUIGridX;
   private float m_fDefaultUIGridY;
   private float m_fDefaultUIGridZ;
   /// <summary>
   /// -1 means no world is chosen; 0 to 3 select grids and FX in ChangeWorld, and the value is
   /// multiplied by 11 in level IDs.
   /// </summary>
   private int m_iCurrentWorld = -1;
   private Quaternion m_TargetRotation = Quaternion.identity;
   private bool m_bDragging = false;
   private bool m_bGoingBack = false;
   /// <summary>
   /// How many 0.425 steps the current grid's panel has scrolled, which is the child index shown in
   /// the first slot; ChangeWorld resets it to 0.
   /// </summary>
   private int m_iLevelScrollId = 0;
   private bool m_bRotatingWorld = false;
   private bool m_bChangingWolrd = false;
   private bool m_bFirstRun = true;
   private UIFillLabelWithText m_UIFillWithTextWorld01;
   private UIFillLabelWithText m_UIFillWithTextWorld02;
   private UIFillLabelWithText m_UIFillWithTextWorld03;
   private GameObject m_UIBuyScreen = null;
   private UIYesNoQuestionWindow m_UnlockAllLevelsWindow = null;
   /// <summary>
   /// Gamepad cursor on the world list, kept in 0 to 2 by Update.
   /// </summary>
   private int m_iGamepadWorld = 0;
   /// <summary>
   /// Gamepad slot within the visible level buttons, 0 to 4; moving past either end scrolls the
   /// grid instead.
   /// </summary>
   private int m_iGamepadLevel = 0;
   /// <summary>
   /// True while the stick moves over levels rather than worlds.
   /// </summary>
   private bool m_bGamepadChoosingLevel = false;
   /// <summary>
   /// Set after one stick step and cleared only when the stick returns inside plus or minus 0.1, so
   /// a held stick moves one step per push.
   /// </summary>
   private bool m_bGamepadLockLS = false;
   #endregion
   
   void Start ()
   {
      // Registers this listener with InputManager, which InputPriority ranks as medium.
      InputManager.Instance.RegisterListener(this);
      
      // Set up screens
      if (m_World != null)
      {
         // Each world model is reparented to its bone and snapped to its position and local
         // rotation, so it follows the bone as m_World moves; a missing bone or model leaves that
         // world untouched.
         m_BoneWorld_World01 = m_World.transform.FindChild("Bone_World01");
         if (m_BoneWorld_World01 != null && m_World01 != null)
         {
            m_World01.transform.parent = m_BoneWorld_World01;
            m_World01.transform.position = m_BoneWorld_World01.position;
            m_World01.transform.localRotation = m_BoneWorld_World01.localRotation;
         }

         m_BoneWorld_World02 = m_World.transform.FindChild("Bone_World02");
         if (m_BoneWorld_World02 != null && m_World02 != null)
         {
            m_World02.transform.parent = m_BoneWorld_World02;
            m_World02.transform.position = m_BoneWorld_World02.position;
            m_World02.transform.localRotation = m_BoneWorld_World02.localRotation;
         }   
         
         m_BoneWorld_World03 = m_World.transform.FindChild("Bone_World03");
         if (m_BoneWorld_World03 != null && m_World03 != null)
         {
            m_World03.transform.parent = m_BoneWorld_World03;
            m_World03.transform.position = m_BoneWorld_World03.position;
            m_World03.transform.localRotation = m_BoneWorld_World03.localRotation;
         }
         
         m_BoneWorld_World04 = m_World.transform.FindChild("Bone_World04");
         if (m_BoneWorld_World04 != null && m_World04 != null)
         {
            m_World04.transform.parent = m_BoneWorld_World04;
            m_World04.transform.position = m_BoneWorld_World04.position;
            m_World04.transform.localRotation = m_BoneWorld_World04.localRotation;
         }

         // All world FX start hidden; ChangeWorld turns on only the selected world's.
         if (m_UIWorld01FX != null) NGUITools.SetActive(m_UIWorld01FX, false);
         if (m_UIWorld02FX != null) NGUITools.SetActive(m_UIWorld02FX, false);
         if (m_UIWorld03FX != null) NGUITools.SetActive(m_UIWorld03FX, false);
         if(m_UIWorld04FX != null) NGUITools.SetActive(m_UIWorld04FX, false);
      }   
      
      if (m_UISettingsWindow != null) NGUITools.SetActive(m_UISettingsWindow, false);
      
      SavedData tmpSaved = GlobalManager.Instance.GetSavedData();
      // Set Available Worlds
      if (m_UIWorld01Button != null)
      {
         // World 1's button always shows its On sprite; the other buttons depend on saved
         // progress.
         string tmpButtonSprite = "World1On";
         UISprite tmpUISprite = m_UIWorld01Button.GetComponentInChildren<UISprite>();
         if (tmpUISprite != null)
            tmpUISprite.spriteName = tmpButtonSprite;
         
         m_UIFillWithTextWorld01 = m_UIWorld01Button.GetComponentInChildren<UIFillLabelWithText>();
         if (m_UIFillWithTextWorld01 != null && tmpSaved != null)
         {
            int tmpStars = 0;
            // Sums the three star flags over every level of world 1; levels of world w start at
            // index w times GetLevelsPerWorld, as the two blocks below use. For example, two
            // levels with all stars plus one with only CoinsStar gives "7/33".
            for (int tmpIndexLevel = 0; tmpIndexLevel < tmpSaved.GetLevelsPerWorld(); ++tmpIndexLevel)
            {
               tmpStars += tmpSaved.GetLevelData(tmpIndexLevel).CoinsStar ? 1 : 0;
               tmpStars += tmpSaved.GetLevelData(tmpIndexLevel).PupsStar ? 1 : 0;
               tmpStars += tmpSaved.GetLevelData(tmpIndexLevel).TimeStar ? 1 : 0;
            }
            
            m_UIFillWithTextWorld01.Fill(tmpStars.ToString() + "/33");
         }
      }
      
      // Set Available Worlds
      if (m_UIWorld02Button != null)
      {
         string tmpButtonSprite = "World2Off";
         
         // World 2's button switches to its On sprite when the saved level at index 10 is
         // completed; world 3 below checks index 21 the same way.
         if (GlobalManager.Instance.GetSavedData().GetLevelData(10).Completed)
         {
            tmpButtonSprite = "World2On";
         }
         
         UISprite tmpUISprite = m_UIWorld02Button.GetComponentInChildren<UISprite>();
         if (tmpUISprite != null)
            tmpUISprite.spriteName = tmpButtonSprite;
         
         m_UIFillWithTextWorld02 = m_UIWorld02Button.GetComponentInChildren<UIFillLabelWithText>();
         if (m_UIFillWithTextWorld02 != null && tmpSaved != null)
         {
            int tmpStars = 0;
            for (int tmpIndexLevel = 0; tmpIndexLevel < tmpSaved.GetLevelsPerWorld(); ++tmpIndexLevel)
            {
               tmpStars += tmpSaved.GetLevelData(tmpSaved.GetLevelsPerWorld() + tmpIndexLevel).CoinsStar ? 1 : 0;
               tmpStars += tmpSaved.GetLevelData(tmpSaved.GetLevelsPerWorld() + tmpIndexLevel).PupsStar ? 1 : 0;
               tmpStars += tmpSaved.GetLevelData(tmpSaved.GetLevelsPerWorld() + tmpIndexLevel).TimeStar ? 1 : 0;
            }
            
            m_UIFillWithTextWorld02.Fill(tmpStars.ToString() + "/33");
         }
      }      
      
      // Set Available Worlds
      if (m_UIWorld03Button != null)
      {
         string tmpButtonSprite = "World3Off";
         
         if (GlobalManager.Instance.GetSavedData().GetLevelData(21).Completed)
         {
            tmpButtonSprite = "World3On";
         }
         
         UISprite tmpUISprite = m_UIWorld03Button.GetComponentInChildren<UISprite>();
         if (tmpUISprite != null)
            tmpUISprite.spriteName = tmpButtonSprite;
         
         m_UIFillWithTextWorld03 = m_UIWorld03Button.GetComponentInChildren<UIFillLabelWithText>();
         if (m_UIFillWithTextWorld03 != null && tmpSaved != null)
         {
            int tmpStars = 0;
            for (int tmpIndexLevel = 0; tmpIndexLevel < tmpSaved.GetLevelsPerWorld(); ++tmpIndexLevel)
            {
               tmpStars += tmpSaved.GetLevelData(tmpSaved.GetLevelsPerWorld() * 2 + tmpIndexLevel).CoinsStar ? 1 : 0;
               tmpStars += tmpSaved.GetLevelData(tmpSaved.GetLevelsPerWorld() * 2 + tmpIndexLevel).PupsStar ? 1 : 0;
               tmpStars += tmpSaved.GetLevelData(tmpSaved.GetLevelsPerWorld() * 2 + tmpIndexLevel).TimeStar ? 1 : 0;
            }
            
            m_UIFillWithTextWorld03.Fill(tmpStars.ToString() + "/33");
         }
      }    
      
      // World 1's grid is current until a world is chosen; Update reads its position on the first
      // frame.
      m_UICurrentGrid = m_UIGridWorld01;
      
      // Starts the level anchor 0.2 lower; once a world is selected Update lerps it back to zero.
      if (m_UIAnchorLevels != null)
         m_UIAnchorLevels.relativeOffset = new Vector2(0.0f, -0.2f);
      
      // Uses the same free-and-locked test as SelectWorld2 and SelectWorld3, which show this buy
      // screen.
      if (GlobalManager.Instance.IsFreeVersion() && !GlobalManager.Instance.IsFullVersionUnlocked())
      {
         m_UIBuyScreen = (GameObject)GameObject.Instantiate(Resources.Load("GUI/BuyScreenUIRoot(2D)"), Vector3.zero, Quaternion.identity);
         if (m_UIBuyScreen != null)
            NGUITools.SetActive(m_UIBuyScreen, false); 
      }

      // The question window is created at z -10, given its text key and hidden; UnlockAllLevels
      // shows it and OnYesNoWindow hides it again.
      GameObject tmpQuestionWindow = (GameObject)GameObject.Instantiate(Resources.Load("GUI/QuestionWindowUIRoot(2D)"), new Vector3(0, 0, -10.0f), Quaternion.identity);
      if (tmpQuestionWindow != null)
      {
         m_UnlockAllLevelsWindow = tmpQuestionWindow.GetComponentInChildren<UIYesNoQuestionWindow>();
         m_UnlockAllLevelsWindow.TextKey = "UnlockAllLevels";
         NGUITools.SetActive(tmpQuestionWindow,false);
      }
      
      // Music, achievement checks and ads run only when GlobalManager reports it is loaded.
      if (GlobalManager.isLoaded)
      {
         if (m_MusicAudioClip != null)
            GlobalManager.Instance.PlayMusic(m_MusicAudioClip);
      }
      
      // Re-evaluates the per-world star achievements and the all-worlds one each time the menu
      // starts, so progress saved in levels is checked here.
      if (GlobalManager.isLoaded && GlobalManager.Instance.AchievementsManager != null)
      {
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_COINS_WORLD01);
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_COINS_WORLD02);
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_COINS_WORLD03);
         
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_PUPS_WORLD01);
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_PUPS_WORLD02);
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_PUPS_WORLD03);
         
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_TIME_WORLD01);
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_TIME_WORLD02);
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_TIME_WORLD03);
         
         GlobalManager.Instance.AchievementsManager.CheckAchievement(Achievements.eAchievements.ALL_STARS_WORLDS01_02_03);
      }
      
      if (GlobalManager.isLoaded && !GlobalManager.Instance.IsFullVersionUnlocked()) GlobalManager.Instance.ShowAd();
   }
	
	void Update ()
   {
      // Caches the world-1 grid position once; m_UICurrentGrid must be set by then, which Start
      // does from m_UIGridWorld01.
      if (m_bFirstRun)
      {
         m_fDefaultUIGridX = m_UICurrentGrid.transform.position.x;
         m_fDefaultUIGridY = m_UICurrentGrid.transform.position.y;
         m_fDefaultUIGridZ = m_UICurrentGrid.transform.position.z;
         m_bFirstRun = false;
      }
      
      // Releasing Escape returns to the splash scene, as Button1 does on the world list.
      if(Input.GetKeyUp(KeyCode.Escape))
      {
         BackToSplashScreen();
      }
      
      if (!m_bDragging)
      {
         // Turns at up to 150 degrees per second toward m_TargetRotation, skipped while
         // m_bDragging is set.
         transform.localRotation = Quaternion.RotateTowards(transform.localRotation, m_TargetRotation, 150f * Time.deltaTime);
      }
      
      // The selected world's button eases toward 1.1 scale and the others back to 1, by a factor
      // of 6 times delta time per frame.
      if (m_UIWorld01Button != null)
         m_UIWorld01Button.transform.localScale = Vector3.Slerp(m_UIWorld01Button.transform.localScale, (m_iCurrentWorld == 0)? new Vector3(1.1f, 1.1f, 1.1f) : Vector3.one, 6.0f * Time.deltaTime);
      
      if (m_UIWorld02Button != null)
         m_UIWorld02Button.transform.localScale = Vector3.Slerp(m_UIWorld02Button.transform.localScale, (m_iCurrentWorld == 1)? new Vector3(1.1f, 1.1f, 1.1f) : Vector3.one, 6.0f * Time.deltaTime);
      
      if(m_UIWorld03Button != null)
         m_UIWorld03Button.transform.localScale = Vector3.Slerp(m_UIWorld03Button.transform.localScale, (m_iCurrentWorld == 2)? new Vector3(1.1f, 1.1f, 1.1f) : Vector3.one, 6.0f * Time.deltaTime);
      
      // Slides the levels anchor from the -0.2 offset set by ChangeWorld toward zero; at 60 fps
      // each frame covers about a sixth of the remaining distance.
      if (m_UIAnchorLevels != null && m_iCurrentWorld >= 0)
      {
         m_UIAnchorLevels.relativeOffset = Vector2.Lerp(m_UIAnchorLevels.relativeOffset, new Vector2(0.0f, 0.0f), 10.0f * Time.deltaTime);
      }
      
      if (InputManager.isLoaded && InputManager.Instance.IsGamepadEnabled())
      {
         // Stick past 0.1 to the right steps the level slot, or scrolls once the cursor is at slot
         // 4; on the world list it steps up to world 2 at most.
         if (InputManager.Instance.GetLSHorizontalAxis() >= 0.1f)
         {
            if (!m_bGamepadLockLS)
            {
               if (m_bGamepadChoosingLevel)
               {
                  if (m_iGamepadLevel < 4)
                     m_iGamepadLevel++;
                  else
                     ScrollNextLevel();
               }
               else
               {
                  if(m_iGamepadWorld < 2)
                     m_iGamepadWorld++;
               }

               m_bGamepadLockLS = true;
            }
         }
         else if (InputManager.Instance.GetLSHorizontalAxis() <= -0.1f)
         {
            // Left mirrors right: step down to slot 0 or world 0, then scroll back toward the
            // first level.
            if (!m_bGamepadLockLS)
            {
               if (m_bGamepadChoosingLevel)
               {
                  if (m_iGamepadLevel > 0)
                     m_iGamepadLevel--;
                  else
                     ScrollPrevLevel();
               }
               else
               {
                  if (m_iGamepadWorld > 0)
                     m_iGamepadWorld--;
               }

               m_bGamepadLockLS = true;
            }
         }
         else
         {
            // A centred stick releases the lock so the next push can step again.
            m_bGamepadLockLS = false;
         }
         
         if (m_UIGamepadCursor != null)
         {
            if (m_bGamepadChoosingLevel)
            {
               int tmpChosenLevel = m_iLevelScrollId + m_iGamepadLevel;
               Debug.Log("World=" + m_iGamepadWorld + " Level=" + tmpChosenLevel);
               
               // Level slots sit at x offsets from +0.85 down to -0.85 from the levels anchor,
               // about 0.43 apart, with slot 0 at +0.85.
               if (m_iGamepadLevel == 0)
               {
                  m_UIGamepadCursor.transform.position = m_UIAnchorLevels.transform.position + new Vector3(0.85f, 0.3f, 1.0f);
               }
               else if (m_iGamepadLevel == 1)
               {
                  m_UIGamepadCursor.transform.position = m_UIAnchorLevels.transform.position + new Vector3(0.43f, 0.3f, 1.0f);
               }
               else if (m_iGamepadLevel == 2)
               {
                  m_UIGamepadCursor.transform.position = m_UIAnchorLevels.transform.position + new Vector3(0.0f, 0.3f, 1.0f);
               }
               else if (m_iGamepadLevel == 3)
               {
                  m_UIGamepadCursor.transform.position = m_UIAnchorLevels.transform.position + new Vector3(-0.43f, 0.3f, 1.0f);
               }
               else if (m_iGamepadLevel >= 4)
               {
                  m_UIGamepadCursor.transform.position = m_UIAnchorLevels.transform.position + new Vector3(-0.85f, 0.3f, 1.0f);
               }
            }
            else
            {
               // On the world list the cursor sits 0.4 above the chosen world button.
               if (m_iGamepadWorld == 0)
               {
                  m_UIGamepadCursor.transform.position = m_UIWorld01Button.transform.position + new Vector3(0, 0.4f);
               }
               else if (m_iGamepadWorld == 1)
               {
                  m_UIGamepadCursor.transform.position = m_UIWorld02Button.transform.position + new Vector3(0, 0.4f);
               }
               else if (m_iGamepadWorld == 2)
               {
                  m_UIGamepadCursor.transform.position = m_UIWorld03Button.transform.position + new Vector3(0, 0.4f);
               }
            }
         }
      }
      else
      {
         // Without a gamepad the cursor is parked at y 2000, the same height ChangeWorld uses to
         // hide a grid.
         if(m_UIGamepadCursor != null)
            m_UIGamepadCursor.transform.position = new Vector3(0, 2000.0f, 0);
      }
   }
   
   private void ChangeWorld()
   {
      // All FX go off first so only the new world's FX end up active.
      if (m_UIWorld01FX != null) NGUITools.SetActive(m_UIWorld01FX, false);
      if (m_UIWorld02FX != null) NGUITools.SetActive(m_UIWorld02FX, false);
      if (m_UIWorld03FX != null) NGUITools.SetActive(m_UIWorld03FX, false);
      if (m_UIWorld04FX != null) NGUITools.SetActive(m_UIWorld04FX, false);
      
      // Hide current grid out of screen.
      Vector3 tmpCurrntGridPosition = Vector3.zero;
      // The old grid is moved to y 2000 rather than deactivated, and its previous position is kept
      // so the new grid takes the same y and z; with no old grid the cached defaults are used.
      if (m_UICurrentGrid != null)
      {
         tmpCurrntGridPosition = m_UICurrentGrid.transform.position;
         m_UICurrentGrid.transform.position = new Vector3(m_UICurrentGrid.transform.position.x, 2000, m_UICurrentGrid.transform.position.z);
      }
      else
      {
         tmpCurrntGridPosition = new Vector3(m_fDefaultUIGridX, m_fDefaultUIGridY, m_fDefaultUIGridZ);
      }
      
      if (m_iCurrentWorld == 0)
      {
         m_UICurrentGrid = m_UIGridWorld01;
         
         if (m_UIWorld01FX != null) NGUITools.SetActive(m_UIWorld01FX, true);
      }
      else if ( m_iCurrentWorld == 1)
      {
         m_UICurrentGrid = m_UIGridWorld02;

         if (m_UIWorld02FX != null) NGUITools.SetActive(m_UIWorld02FX, true);
      }
      else if ( m_iCurrentWorld == 2)
      {
         m_UICurrentGrid = m_UIGridWorld03;
         
         if (m_UIWorld03FX != null) NGUITools.SetActive(m_UIWorld03FX, true);
      }
      else if (m_iCurrentWorld == 3)
      {
         m_UICurrentGrid = m_UIGridWorld04;
         
         if (m_UIWorld04FX != null) NGUITools.SetActive(m_UIWorld04FX, true);
      }
      else
      {
         // Any other value, such as the -1 set by gamepad Button1, leaves no grid shown.
         m_UICurrentGrid = null;
      }
      
      // Scroll and gamepad cursor restart at the first slot for the new grid.
      m_iLevelScrollId = 0;
      m_iGamepadLevel = 0;
      
      if (m_UICurrentGrid != null)
      {
         // x comes from the cached default, y and z from the grid this one replaces.
         Vector3 tmpPos = new Vector3(m_fDefaultUIGridX, tmpCurrntGridPosition.y, tmpCurrntGridPosition.z);
         m_UICurrentGrid.transform.position = tmpPos;
         
         // Pre-scrolls one step per leading completed level of this world and stops at the first
         // uncompleted one, so that level lands in the first slot. For example, with its first
         // three levels completed, three ScrollNextLevel calls leave m_iLevelScrollId at 3, unless
         // ScrollNextLevel's limit stops it earlier.
         for (int tmpLevelIndex = 0; tmpLevelIndex < GlobalManager.Instance.GetSavedData().GetLevelsPerWorld(); ++tmpLevelIndex)
         {
            if (!GlobalManager.Instance.GetSavedData().GetLevelData((GlobalManager.Instance.GetSavedData().GetLevelsPerWorld() * m_iCurrentWorld) + tmpLevelIndex).Completed)
               break;
            ScrollNextLevel();
         }
         
         if (m_iGamepadLevel > 0)
            m_iGamepadLevel--;
      }
      
      // Resets the anchor offset so Update's lerp slides the level row in again.
      if (m_UIAnchorLevels != null)
         m_UIAnchorLevels.relativeOffset = new Vector2(0.0f, -0.2f);
   }
   
   
   public void ScrollPrevLevel()
   {
      if (m_UICurrentGrid == null)
         return;
      
      // At the first level there is nothing further back, so m_iLevelScrollId never drops below 0.
      if (m_iLevelScrollId == 0)
         return;
      
      // The panel containing the grid is what moves, 0.425 per level, and its clipping is
      // recomputed after each step.
      UIPanel tmpUIPanel = NGUITools.FindInParents<UIPanel>(m_UICurrentGrid);
      if (tmpUIPanel != null)
      {
         Vector3 tmpPos = tmpUIPanel.transform.position;
         tmpPos.x -= 0.425f;
         tmpUIPanel.transform.position = tmpPos;
         m_iLevelScrollId--;

         CalcUIClipping(tmpUIPanel);
      }
      
   }
   
   public void ScrollNextLevel()
   {
      if (m_UICurrentGrid == null)
         return;
      
      // Stops when the last child already fills the last of the five slots; with 11 children,
      // m_iLevelScrollId can reach 6, showing children 6 to 10.
      if ((m_iLevelScrollId + MAX_LEVEL_BUTTONS_SHOWN) >= m_UICurrentGrid.transform.GetChildCount())
         return;
      
      UIPanel tmpUIPanel = NGUITools.FindInParents<UIPanel>(m_UICurrentGrid);
      if (tmpUIPanel != null)
      {
         Vector3 tmpPos = tmpUIPanel.transform.position;
         tmpPos.x += 0.425f;
         tmpUIPanel.transform.position = tmpPos;
         m_iLevelScrollId++;
         
         CalcUIClipping(tmpUIPanel);
      }
   }
   
   /// <summary>
   /// Sets the clip centre x to the negative of the panel's local x, so as the panel slides the
   /// clip window shifts back by the same local amount and the visible area stays in place;
   /// UpdateDrawcalls applies the new clip.
   /// </summary>
   private void CalcUIClipping(UIPanel _panel)
   {
      if (_panel == null)
         return;

      Vector4 tmpClipRange = _panel.clipRange;
      tmpClipRange.x = _panel.transform.localPosition.x * -1.0f;
      _panel.clipRange = tmpClipRange;
      _panel.UpdateDrawcalls();
   }
   
   public void LoadLevel(GameObject _from)
   {
      if (_from != null)
      {
         UILabel tmpLabel = _from.GetComponentInChildren<UILabel>();
         if (tmpLabel != null)
         {
            string tmpLabelStr = tmpLabel.text;
            DebugTools.LogInfo("*" + tmpLabelStr + "*");
            int tmpLevelIndex = -1;
            // A label that is not a plain integer loads nothing and logs an error.
            if (int.TryParse(tmpLabelStr, out tmpLevelIndex))
            {
               tmpLevelIndex = tmpLevelIndex - 1; // labels start in 1 and levels start in 0
               
               // IDs run 11 per world: label "3" in the second world (m_iCurrentWorld 1) gives
               // index 2 and ID 13.
               int tmpLevelID = (11 * m_iCurrentWorld) + tmpLevelIndex;
               DebugTools.LogInfo("Load Level WORLD: " + m_iCurrentWorld.ToString() + " | Level number:  " + tmpLevelIndex.ToString() + " | LevelID: " + tmpLevelID.ToString());
               GlobalManager.Instance.LoadLevel(GlobalManager.Instance.GetLeveLByID(tmpLevelID));
            }
            else
            {
               DebugTools.LogError("Parser failed!! Check Label for level " + tmpLabelStr);
            }
         }
      }
   }
   
   /// <summary>
   /// Shows the question window created in Start and passes this menu's GameObject to its Open.
   /// </summary>
   public void UnlockAllLevels()
   {
      if (m_UnlockAllLevelsWindow != null)
      {
         NGUITools.SetActive(m_UnlockAllLevelsWindow.gameObject, true);
         m_UnlockAllLevelsWindow.Open(gameObject);
      }
   }
   
   public void OnYesNoWindow(UIYesNoQuestionWindow.EUIYesNoQuestionWindowState _eState)
   {
      // Only YES starts the in-app unlock, and only when GlobalManager is loaded; every answer
      // hides the window.
      if (_eState == UIYesNoQuestionWindow.EUIYesNoQuestionWindowState.YES)
      {
         DebugTools.LogInfo("On unlock all levels");
         if (GlobalManager.isLoaded)
         {
            GlobalManager.Instance.ShowUnlockAllLevelsInApp();
         }
      }
      NGUITools.SetActive(m_UnlockAllLevelsWindow.gameObject, false);
   }
   
   public void OpenSettings()
   {
      if (m_UISettingsWindow == null)
         return;
      
      NGUITools.SetActive(m_UISettingsWindow, true);
   }
   
   public void CloseSettings()
   {
      if (m_UISettingsWindow == null)
         return;
      
      NGUITools.SetActive(m_UISettingsWindow, false);
   }
   
   public void BackToSplashScreen()
   {
      GlobalManager.Instance.LoadLevel("SplashScreen");
   }
   
   public void SelectWorld1()
   {
      DebugTools.LogInfo("World 1 Selected");
      m_iCurrentWorld = 0;
      ChangeWorld();
   }
   
   public void SelectWorld2()
   {
      // In a free build that is not unlocked, worlds 2 and 3 open the buy screen instead and
      // m_iCurrentWorld keeps its old value.
      if (GlobalManager.Instance.IsFreeVersion() && !GlobalManager.Instance.IsFullVersionUnlocked())
      {
         NGUITools.SetActive(m_UIBuyScreen, true);
         return;
      }
      else
      {
         DebugTools.LogInfo("World 2 Selected");
         m_iCurrentWorld = 1;
         ChangeWorld();
      }
   }
   
   public void SelectWorld3()
   {
      if (GlobalManager.Instance.IsFreeVersion() && !GlobalManager.Instance.IsFullVersionUnlocked())
      {
         NGUITools.SetActive(m_UIBuyScreen, true);
         return;
      }
      else
      {
         DebugTools.LogInfo("World 3 Selected");
         m_iCurrentWorld = 2;
         ChangeWorld();
      }
   }
   
   public void SelectWorld4()
   {
   }
   
   /// <summary>
   /// Returns -1 when no world is open.
   /// </summary>
   public int GetSelectedWorld()
   {
      return m_iCurrentWorld;
   }
   
   #region IInputEventListener
   /// <summary>
   /// Touches are never consumed here.
   /// </summary>
   public bool OnInputEvent(CTouch _touch)
   {
      return false;
   }
   
   public bool OnInputEvent(CGamePadButton _button)
   {
      #region BUTTON_EVENT
      // Only button-down presses count; Button0 and Button1 return true, anything else returns
      // false.
      if (_button.ButtonPhase == CGamePadButton.EButtonPhase.DOWN)
      {
         if (_button.NameButtonPressed.CompareTo("Button0") == 0)
         {
            // Button0 on a level loads it if it is level 0 or the level before it is completed,
            // otherwise it shows the unlock window. For example, world 0 scrolled by 2 with the
            // cursor on slot 1 asks for level 3, which needs level 2 completed.
            if (m_bGamepadChoosingLevel)
            {
               int tmpChosenLevel = m_iLevelScrollId + m_iGamepadLevel;
               int tmpLevel = (11 * m_iCurrentWorld) + tmpChosenLevel;
               
               if (tmpLevel == 0 || GlobalManager.Instance.GetSavedData().GetLevelData(tmpLevel - 1).Completed)
                  GlobalManager.Instance.LoadLevel(GlobalManager.Instance.GetLeveLByID(tmpLevel));
               else
                  UnlockAllLevels();
            }
            else
            {
               if (m_iGamepadWorld == 0)
                  SelectWorld1();
               else if (m_iGamepadWorld == 1)
                  SelectWorld2();
               else if (m_iGamepadWorld == 2)
                  SelectWorld3();
               
               // Set only once a world is open; a world refused with the buy screen keeps the
               // stick on the worlds.
               m_bGamepadChoosingLevel = (m_iCurrentWorld >= 0);
            }
            
            return true;
         }
         else if (_button.NameButtonPressed.CompareTo("Button1") == 0)
         {
            // Button1 backs out of the level row to the world list, where world -1 hides the grid,
            // or from the world list to the splash scene.
            if (m_bGamepadChoosingLevel)
            {
               m_iCurrentWorld = -1;
               ChangeWorld();

               m_bGamepadChoosingLevel = false;
            }
            else
            {
               BackToSplashScreen();
            }
            
            return true;
         }
      }
      #endregion
      
      return false;
   }
   
   public InputManager.EInputListenerPriority InputPriority
   {
      get {return InputManager.EInputListenerPriority.ILP_MEDIUM; }
   }
   #endregion
}
