/*
 * Sets up a level-select button once from saved progress. Start finds the button, label,
 * background and star sprites under fixed child paths and keeps the button's original message
 * name. The first Update after GlobalManager loads reads the world from the parent's name and the
 * level from the label text. It looks up that level and the one before it in the saved data. Then
 * it either makes the button playable with its stars, or locks it and sends clicks to the
 * unlock-all message.
 */
using UnityEngine;

public class UIMenuLevelButton : MonoBehaviour {
	
	private const string BUTTON_PATH 		 = "Button";
	private const string FIRST_STAR_PATH 	 = BUTTON_PATH + "/Sprite Star 1";
	private const string SECOND_STAR_PATH 	 = BUTTON_PATH + "/Sprite Star 2";
	private const string THIRD_STAR_PATH 	 = BUTTON_PATH + "/Sprite Star 3";
	private const string BACKGROUND_PATH 	 = BUTTON_PATH + "/Sprite Background";
	private const string TEXT_PATH 			 = BUTTON_PATH + "/Label";
	
	private const string UNLOCK_ALL_LEVELS_BUTTON_MESSAGE 	= "UnlockAllLevels";
	
	private UIImageButton 	m_uiButtonImage;
	private UIButtonMessage m_uiButtonMessage;
	private UILabel			m_uiLabel;
	private UISprite		m_uiSpriteBackground;
	private UISprite[]		m_uiSpriteStars 		= new UISprite[3];
	private MainMenu		m_MainMenuScript		= null;
	
	/// <summary>
	/// Restored on unlocked buttons, because locked ones overwrite the button message's function
	/// name.
	/// </summary>
	private string			m_strDefaultButtonMessage 	= string.Empty;
	/// <summary>
	/// Set after the first pass whether or not setup succeeded, so a missing label or a failed
	/// parse is never retried.
	/// </summary>
	private	bool			m_bInitialized				= false;
	
	//--------------------------------------------------------------------------------------------------------
	// Use this for initialization
	void Start () 
	{
		Transform buttonTransform = transform.FindChild(BUTTON_PATH);
		if (buttonTransform != null)
		{
			m_uiButtonImage   = buttonTransform.GetComponent<UIImageButton>();
			m_uiButtonMessage = buttonTransform.GetComponent<UIButtonMessage>();
			if (m_uiButtonMessage != null)
				m_strDefaultButtonMessage = m_uiButtonMessage.functionName;
		}
	
		Transform textTransform = transform.FindChild(TEXT_PATH);
		if (textTransform != null)
			m_uiLabel = textTransform.GetComponent<UILabel>();
		
		Transform backgroundTransform = transform.FindChild(BACKGROUND_PATH);
		if (backgroundTransform != null)
			m_uiSpriteBackground = backgroundTransform.GetComponent<UISprite>();

		Transform firstStarTransform = transform.FindChild(FIRST_STAR_PATH);
		if (firstStarTransform != null)
			m_uiSpriteStars[0] = firstStarTransform.GetComponent<UISprite>();
		
		Transform secondStarTransform = transform.FindChild(SECOND_STAR_PATH);
		if (secondStarTransform != null)
			m_uiSpriteStars[1] = secondStarTransform.GetComponent<UISprite>();

		Transform thirdStarTransform = transform.FindChild(THIRD_STAR_PATH);
		if (thirdStarTransform != null)
			m_uiSpriteStars[2] = thirdStarTransform.GetComponent<UISprite>();
	}
	
	//--------------------------------------------------------------------------------------------------------
	// Update is called once per frame
	void Update () 
	{
		if (!GlobalManager.isLoaded)
			return;

		if (!m_bInitialized)
		{
			if (m_uiLabel != null)
			{
				int iLevelNumber = -1;
			
				// Get World Number extracting it from the parent name ("World01", "World02", etc). -1 because they start on 1
				int iWorldNumber = 0;
				if (transform.parent != null)
				{
					string strParentName = transform.parent.name;
					// Takes the last two characters of the parent's name: "World02" gives "02",
					// parsed as 2 and made zero-based as 1; a failed parse leaves the world at 0.
					strParentName = strParentName.Substring(strParentName.Length - 2);		// Get World number from world name
					if (int.TryParse(strParentName, out iWorldNumber))
						iWorldNumber--;
				}
				
				if (int.TryParse(m_uiLabel.text, out iLevelNumber))
				{
					iLevelNumber--;		// Other -1 because we want this to start on 0
					
					SavedData savedData = GlobalManager.Instance.GetSavedData();
					if (savedData != null)
					{
						// Each world spans 11 indices: world 1 (zero-based) with label "5" gives
						// 11 * 1 + 4 = 15.
						int iLevelIndex = 11 * iWorldNumber + iLevelNumber;
					
						// Get level data
						SavedData.LevelData levelData =  savedData.GetLevelData(iLevelIndex);
					
						// Check if previous level has been completed
						bool bPreviousLevelCompleted = false;
						// Index 0 has no predecessor; it unlocks only through the first-level
						// check or its own completion.
						if (iLevelIndex > 0)
						{
							SavedData.LevelData previousLevelData = savedData.GetLevelData(iLevelIndex - 1);
							if (previousLevelData != null && previousLevelData.Completed)
								bPreviousLevelCompleted = true;
						}
						
						// Every tenth level is a boss level: don't show the text with the level number on it
						bool bIsBossLevel = iLevelNumber > 0 && iLevelNumber % 10 == 0;
						
						// If level data is found, make it unlocked by default
						if (levelData != null) 
						{
							// If level data found and level has been completed OR it's the first level, allow to play it
							if ((iWorldNumber == 0 && iLevelNumber == 0) || (levelData.Completed || bPreviousLevelCompleted))
							{
								m_uiButtonImage.enabled	= true;
								m_uiButtonMessage.functionName = m_strDefaultButtonMessage;
								m_uiButtonImage.normalSprite 	= (bIsBossLevel) ? "LevelButtonBoss" : "LevelButton";
								m_uiButtonImage.hoverSprite  	= (bIsBossLevel) ? "LevelButtonBoss" : "LevelButton";
								m_uiButtonImage.pressedSprite  	= (bIsBossLevel) ? "LevelButtonBossOn" : "LevelButtonOn";
								m_uiSpriteBackground.spriteName = m_uiButtonImage.normalSprite;
								
								// Each star shows its own earned sprite or "StarOff",
								// independently of the others.
								m_uiSpriteStars[0].spriteName 	= (levelData.CoinsStar) ? "StarOn" : "StarOff";
								m_uiSpriteStars[1].spriteName 	= (levelData.PupsStar) ? "StarPups" : "StarOff";
								m_uiSpriteStars[2].spriteName 	= (levelData.TimeStar) ? "StarTime" : "StarOff";
								m_uiSpriteStars[0].enabled		= true;
								m_uiSpriteStars[1].enabled		= true;
								m_uiSpriteStars[2].enabled		= true;
								
								m_uiLabel.enabled 				= (bIsBossLevel) ? false : true;
							}
							else
							{
								m_uiButtonImage.enabled = false;
								// Clicking a locked button sends UNLOCK_ALL_LEVELS_BUTTON_MESSAGE
								// instead of the level's own message.
								m_uiButtonMessage.functionName = UNLOCK_ALL_LEVELS_BUTTON_MESSAGE;
								m_uiSpriteBackground.spriteName = (bIsBossLevel) ? "LevelButtonBossLocked" : "LevelButtonLocked";
								m_uiSpriteStars[0].enabled		= false;
								m_uiSpriteStars[1].enabled		= false;
								m_uiSpriteStars[2].enabled		= false;
								
								m_uiLabel.enabled 				= false;
							}
						}
					}
				}
			}
			
			m_bInitialized = true;
		}
	}
}
