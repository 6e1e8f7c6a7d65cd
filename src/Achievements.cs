/*
 * Tracks ten bit-flag achievements and reports them to Google Play Games through PlayGameServices.
 * Initialize requests authentication, fills the id-to-enum map and then sets m_bOk.
 * CheckAchievement tests one achievement, against the saved level data or, for the combined one,
 * against the nine others, and passes a success to UnlockAchievement. UnlockAchievement looks up
 * the id, calls PlayGameServices.unlockAchievement and records the flag in an in-memory mask.
 * CheckAchievement, ShowAchievements and UnlockAchievement return early until Initialize has
 * completed.
 */
using System.Collections.Generic;

public class Achievements
{
    /// <summary>
    /// Each value is a distinct single bit (1 &lt;&lt; 0 through 1 &lt;&lt; 9), so values can be
    /// OR-ed into one int mask and tested against it.
    /// </summary>
    public enum eAchievements
    {
        ALL_STARS_COINS_WORLD01 = 1 << 0,
        ALL_STARS_COINS_WORLD02 = 1 << 1,
        ALL_STARS_COINS_WORLD03 = 1 << 2,
        ALL_STARS_PUPS_WORLD01  = 1 << 3,
        ALL_STARS_PUPS_WORLD02  = 1 << 4,
        ALL_STARS_PUPS_WORLD03  = 1 << 5,
        ALL_STARS_TIME_WORLD01  = 1 << 6,
        ALL_STARS_TIME_WORLD02  = 1 << 7,
        ALL_STARS_TIME_WORLD03  = 1 << 8,
        ALL_STARS_WORLDS01_02_03= 1 << 9,
    }

    /* Required variables */
    private int m_iAchievementsMask = 0;

    /// <summary>
    /// Set only at the end of Initialize; ShowAchievements, UnlockAchievement and CheckAchievement
    /// return early while it is false.
    /// </summary>
    private bool m_bOk = false;

    //achievment ids are pretty long, we need a dictionary to match the Google Play Games achievement id (key)
    //with the achievement enum (value) so our code is more readable
    private Dictionary<string, eAchievements> m_vGooglePlayGamesAchievements = new Dictionary<string, eAchievements>();

    /// <summary>
    /// Run this once at startup: a second call would make Dictionary.Add throw ArgumentException
    /// for keys already present. If GlobalManager is not loaded it returns before touching
    /// anything, and the class stays disabled.
    /// </summary>
    public void Initialize()
    {
        if (!GlobalManager.isLoaded)
            return;

        PlayGameServices.enableDebugLog(true);

        //this needs to be called once on startup (and preferable before any achievement recording)
        PlayGameServices.authenticate();

        //match up achievements with their Google Play Games Achievement ID
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_COINS_WORLD01>", eAchievements.ALL_STARS_COINS_WORLD01);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_COINS_WORLD02>", eAchievements.ALL_STARS_COINS_WORLD02);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_COINS_WORLD03>", eAchievements.ALL_STARS_COINS_WORLD03);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_PUPS_WORLD01>", eAchievements.ALL_STARS_PUPS_WORLD01);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_PUPS_WORLD02>", eAchievements.ALL_STARS_PUPS_WORLD02);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_PUPS_WORLD03>", eAchievements.ALL_STARS_PUPS_WORLD03);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_TIME_WORLD01>", eAchievements.ALL_STARS_TIME_WORLD01);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_TIME_WORLD02>", eAchievements.ALL_STARS_TIME_WORLD02);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_TIME_WORLD03>", eAchievements.ALL_STARS_TIME_WORLD03);
        m_vGooglePlayGamesAchievements.Add("<ACHIEVEMENT_ID_WORLDS01_02_03>", eAchievements.ALL_STARS_WORLDS01_02_03);

        // Set last, so the class reports ready only after authentication was requested and the map
        // is full.
        m_bOk = true;
    }

    /// <summary>
    /// Unlocks the given achievement when its condition holds. It returns without calling Play
    /// Games when the achievement is already in the mask, when GlobalManager is not loaded, or when
    /// Initialize has not finished.
    /// </summary>
    public void CheckAchievement(Achievements.eAchievements _Achievement)
    {
        DebugTools.LogInfo("-----[AchievementsManager::CheckAchievement] Checking " + _Achievement.ToString());
            
        if (!GlobalManager.isLoaded)
            return;

        // We already unlocked it
        if (IsAchievementUnlocked(_Achievement))
            return;

        //Do this first because this is definitely not a problem with the users data
        if (!m_bOk)
            return;
                    
        bool bUnlock = false;        
        SavedData savedData = GlobalManager.Instance.GetSavedData();

        switch (_Achievement)
        {
            case eAchievements.ALL_STARS_COINS_WORLD01:
            case eAchievements.ALL_STARS_COINS_WORLD02:
            case eAchievements.ALL_STARS_COINS_WORLD03:
            case eAchievements.ALL_STARS_PUPS_WORLD01:
            case eAchievements.ALL_STARS_PUPS_WORLD02:
            case eAchievements.ALL_STARS_PUPS_WORLD03:
            case eAchievements.ALL_STARS_TIME_WORLD01:
            case eAchievements.ALL_STARS_TIME_WORLD02:
            case eAchievements.ALL_STARS_TIME_WORLD03:
            {
                if (savedData != null)
                {
                    // The world number comes from the enum value: WORLD02 values give 2, WORLD03
                    // values give 3, and all the others stay at 1.
                    int iWorldNumber = 1;
                    if (_Achievement == eAchievements.ALL_STARS_COINS_WORLD02 || _Achievement == eAchievements.ALL_STARS_PUPS_WORLD02 || _Achievement == eAchievements.ALL_STARS_TIME_WORLD02)
                        iWorldNumber = 2;
                    else
                        if (_Achievement == eAchievements.ALL_STARS_COINS_WORLD03 || _Achievement == eAchievements.ALL_STARS_PUPS_WORLD03 || _Achievement == eAchievements.ALL_STARS_TIME_WORLD03)
                            iWorldNumber = 3;

                    // Levels are stored world after world. With 10 levels per world, world 2 gives
                    // iStart = 10 and the loop visits indices 10 to 19.
                    int iStart = savedData.GetLevelsPerWorld() * (iWorldNumber - 1);
                    int iStarAcquired = 0;
                    for (int i = iStart; i < savedData.GetLevelsPerWorld() * iWorldNumber; i++)
                    {
                        SavedData.LevelData zData = savedData.GetLevelData(i);
                        if (zData != null)
                        {                            
                            // Counting stops at the first level that lacks the matching star or
                            // has no level data. So iStarAcquired is the number of consecutive
                            // starred levels from the world's first level.
                            if (_Achievement == eAchievements.ALL_STARS_COINS_WORLD01 || _Achievement == eAchievements.ALL_STARS_COINS_WORLD02 || _Achievement == eAchievements.ALL_STARS_COINS_WORLD03)
                            {
                                if (zData.CoinsStar)
                                    iStarAcquired++;
                                else
                                    break;
                            }
                            else
                                if (_Achievement == eAchievements.ALL_STARS_PUPS_WORLD01 || _Achievement == eAchievements.ALL_STARS_PUPS_WORLD02 || _Achievement == eAchievements.ALL_STARS_PUPS_WORLD03)
                                {
                                    if (zData.PupsStar)
                                        iStarAcquired++;
                                    else
                                        break;
                                }
                                else
                                    if (_Achievement == eAchievements.ALL_STARS_TIME_WORLD01 || _Achievement == eAchievements.ALL_STARS_TIME_WORLD02 || _Achievement == eAchievements.ALL_STARS_TIME_WORLD03)
                                    {
                                        if (zData.TimeStar)
                                            iStarAcquired++;
                                        else
                                            break;
                                    }
                        }
                        else
                            break;
                    }

                    // Only a full, unbroken run unlocks: in the example, all 10 levels of the
                    // world must carry the star for the count to reach 10.
                    if (iStarAcquired == savedData.GetLevelsPerWorld())
                        bUnlock = true;
                }
            }
            break;
            case eAchievements.ALL_STARS_WORLDS01_02_03:
            {
                // Reads only the in-memory mask, so the combined achievement unlocks only after
                // the nine others were unlocked through this instance; no saved data is checked
                // here.
                if (IsAchievementUnlocked(eAchievements.ALL_STARS_COINS_WORLD01) && IsAchievementUnlocked(eAchievements.ALL_STARS_COINS_WORLD02) && IsAchievementUnlocked(eAchievements.ALL_STARS_COINS_WORLD03) && IsAchievementUnlocked(eAchievements.ALL_STARS_PUPS_WORLD01) && IsAchievementUnlocked(eAchievements.ALL_STARS_PUPS_WORLD02) && IsAchievementUnlocked(eAchievements.ALL_STARS_PUPS_WORLD03) && IsAchievementUnlocked(eAchievements.ALL_STARS_TIME_WORLD01) && IsAchievementUnlocked(eAchievements.ALL_STARS_TIME_WORLD02) && IsAchievementUnlocked(eAchievements.ALL_STARS_TIME_WORLD03))
                    bUnlock = true;
            }
            break;
        }
                    
        if (bUnlock)
            UnlockAchievement(_Achievement);
         
    }

    public void ShowAchievements()
    {
        if (!m_bOk)
            return;

        PlayGameServices.showAchievements();
    }

    /// <summary>
    /// Finds the Play Games id by scanning the map's values, because the map is keyed by id; an
    /// enum value with no id is neither sent nor recorded.
    /// </summary>
    private void UnlockAchievement(eAchievements _achievement)
    {
        if (!m_bOk)
            return;

        bool isValid = false;
        // Need to find out what is the achievement string id for this value
        foreach (string key in m_vGooglePlayGamesAchievements.Keys)
        {
            if (m_vGooglePlayGamesAchievements[key] == _achievement)
            {
                isValid = true;
                PlayGameServices.unlockAchievement(key, true);
                break;
            }
        }

        if (isValid)
        {
            // Recording the bit makes later CheckAchievement calls for this value return early and
            // lets the combined achievement see it.
            m_iAchievementsMask = m_iAchievementsMask | (int)_achievement;

            DebugTools.LogInfo("-----[AchievementsManager::CheckAchievement] Achievement Unlocked! -> " + _achievement.ToString());
        }
    }

    /// <summary>
    /// True when the achievement's bit is set in the mask; the mask starts at zero for each
    /// instance and gains bits only in UnlockAchievement.
    /// </summary>
    private bool IsAchievementUnlocked(eAchievements _Achievement)
    {
        if ((m_iAchievementsMask & (int)_Achievement) != 0)
            return true;

        return false;
    }
}
