/*
 * Runs the level-complete screen as a frame-driven sequence. After a short delay it grows and
 * counts up the total, rescued and lost pup labels one after another, then awards up to three
 * stars: for all coins, for all pups rescued and for the time objective. Start finds the labels by
 * their ID strings and shrinks the pup labels to near zero. OnEnable hides every star and particle
 * effect. Update advances the stages, using the delay timer and three flags as its only state, and
 * refreshes the coin and time labels from World on every frame.
 */
using UnityEngine;

/// <summary>
/// Update's stage order is: delay timer, then the pup labels while all three flags are false, then
/// the coins star, pups star and time star. Each star stage clears its own flag and sets the next
/// one; the time stage is last and never clears its flag.
/// </summary>
[AddComponentMenu("Scripts/Menus/Menu Level Complete")]
public class MenuLevelComplete : MonoBehaviour
{
 //! Scale animation speed
    private const float SCALE_SPEED     = 300.0f;

    //! First star object.
    public  Transform   m_StarHiddenTransform           = null;
    //! Second star object.
    public  Transform   m_StarPupsTransform             = null;
    //! Third star object.
    public  Transform   m_StarTimeTransform             = null;
    
    //! Sound when a new star appears.
    public AudioClip    m_SoundFirstStar                = null;
    //! Sound when a new star appears.
    public AudioClip    m_SoundSecondStar               = null;
    //! Sound when a new star appears.
    public AudioClip    m_SoundThirdStar                = null;

    //! Sound when FillLabelWithNumber is filling numbers.
    public AudioClip    m_SoundFillingNumber            = null;

    //! Star particle system for first star object.
    public GameObject   m_StarHiddenFX;
    //! Star particle system for second star object.
    public GameObject   m_StarPupsFX;
    //! Star particle system for third star object.
    public GameObject   m_StarTimeFX;
    //! Scripts to fill Total Pups contents.
    private  UIFillLabelWithNumber  m_TotalFillScript   = null;
    //! Scripts to fill Rescued Pups contents.
    private  UIFillLabelWithNumber  m_RescuedFillScript = null;
    //! Scripts to fill Lost Pups contents.
    private  UIFillLabelWithNumber  m_LostFillScript    = null;
    //! Scripts to fill Coins contents.
    private  UIFillLabelWithText    m_CoinsFillScript   = null;
    //! Scripts to fill Player time contents.
    private  UIFillLabelWithText    m_PlayerTimeFillScript   = null;
    //! Scripts to fill Level Time contents.
    private  UIFillLabelWithText    m_LevelTimeFillScript   = null;

    //! Wait until all numbers are filled.
    private  float              m_fDelayTimer           = 2.0f;

    //! Text scale
    private float               m_fTextScale            = 1.0f;

    //! Shoul show coins?
    private bool                m_bShowCoins            = false;
    
    //! Shoul show pups?
    private bool                m_bShowPups             = false;

    //! Shoul show time?
    private bool                m_bShowTimes            = false;

    //! Audio Source of number being filled.
    private AudioSource         m_PlayingFillNumberSource = null;

    /// <summary>
    /// Unity calls this after the first OnEnable. Labels are matched by exact ID, so components
    /// with other IDs are ignored, and a later component with the same ID replaces an earlier one.
    /// Without the include-inactive argument, GetComponentsInChildren returns only components on
    /// active objects, so the labels must be active when Start runs.
    /// </summary>
    void Start()
    {
        // Retrieve all UIFillLabelWithNumber components.
        UIFillLabelWithNumber[] aScripts = GetComponentsInChildren<UIFillLabelWithNumber>();
        
        // Check opbjects.
        foreach(UIFillLabelWithNumber Script in aScripts)
        {
            if(Script.ID.CompareTo("RescuedPups") == 0)
            {
                m_RescuedFillScript = Script;
            }
            else if(Script.ID.CompareTo("LostPups") == 0)
            {
                m_LostFillScript = Script;
            }
            else if(Script.ID.CompareTo("TotalPups") == 0)
            {
                m_TotalFillScript = Script;
            }
        }
        
        // Get UIFillLabelWithText components.
        UIFillLabelWithText[] aTextScripts = GetComponentsInChildren<UIFillLabelWithText>();
        
        // Check opbjects.
        foreach(UIFillLabelWithText Script in aTextScripts)
        {
            // The coin and time labels are only refreshed in Update and never scaled, so they are
            // not shrunk below.
            if(Script.ID.CompareTo("Coins") == 0)
            {
                m_CoinsFillScript = Script;
            }
            else if(Script.ID.CompareTo("LevelTime") == 0)
            {
                m_LevelTimeFillScript = Script;
            }
            else if(Script.ID.CompareTo("PlayerTime") == 0)
            {
                m_PlayerTimeFillScript = Script;
            }
        }
    
        // Check that all labels are valid.
        if(m_TotalFillScript != null && m_LostFillScript != null && m_RescuedFillScript != null)
        {
            // Store Text initial scale.
            m_fTextScale = m_TotalFillScript.transform.localScale.x;

            // Hide texts.
            m_TotalFillScript.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            // The grow target for all three pup labels is the scale stored from the total label,
            // so the rescued and lost labels end at the total label's original x scale.
            m_RescuedFillScript.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
            // This near-zero scale is what Update grows each label from. It is applied only when
            // all three pup labels were found.
            m_LostFillScript.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);
        }
    }
    
    //! Called by Unity when Script is loaded and controlled objects are active.
    void OnEnable()
    {
        // Each star and its particle effect start hidden every time the object is enabled, so the
        // award stages can reveal them one by one.
        if(m_StarHiddenTransform)
        {
            NGUITools.SetActive(m_StarHiddenTransform.gameObject, false);
        }

        if(m_StarPupsTransform)
        {
            NGUITools.SetActive(m_StarPupsTransform.gameObject, false);
        }

        if(m_StarTimeTransform)
        {
            NGUITools.SetActive(m_StarTimeTransform.gameObject, false);
        }
        
        if(m_StarHiddenFX != null)
        {
            NGUITools.SetActive(m_StarHiddenFX, false);
        }
        
        if(m_StarPupsFX != null)
        {
            NGUITools.SetActive(m_StarPupsFX, false);
        }

        if(m_StarTimeFX != null)
        {
            NGUITools.SetActive(m_StarTimeFX, false);
        }
    }
    
    void Update()
    {
        // Nothing runs until World reports loaded, including the delay countdown.
        if(World.isLoaded == false)
        {
            return;
        }

        if(m_CoinsFillScript != null)
        {
            // Shows collected and total coins, so 7 of 10 gives "7/10". The text is rebuilt every
            // frame.
            m_CoinsFillScript.Fill(World.Instance.GetPlayerScript().Coins.ToString() + "/" + World.Instance.GetTotalCoins().ToString());
        }

        if(m_LevelTimeFillScript != null)
        {
            // Both times are passed to Fill exactly as World returns them. Fill is called every
            // frame, before and during the star stages.
            m_LevelTimeFillScript.Fill(World.Instance.GetLeveLSettings().GetLevelTime());
        }

        if(m_PlayerTimeFillScript != null)
        {
            m_PlayerTimeFillScript.Fill(World.Instance.GetPlayTime());
        }
    
        // Delay to fill pups rescues.
        if(m_fDelayTimer > 0.0f)
        {
            // The first 2 seconds, and 0.5 seconds after each star that is shown, pass without any
            // stage running. The stages resume on the frame after the timer reaches zero or below.
            m_fDelayTimer -= Time.deltaTime;
        }
        else if(m_bShowCoins == false && m_bShowPups == false && m_bShowTimes == false)
        {
            // Total Pups state.
            if(m_TotalFillScript.IsFilled() == false && m_TotalFillScript.IsFilling() == false)
            {
                // A label is grown only while it is neither filled nor filling. Once Fill starts,
                // IsFilling keeps this branch from running again, and the next branch waits for
                // IsFilled.
                if(m_TotalFillScript.transform.localScale.x < m_fTextScale)
                {
                    // Scale grows by 300 per second of frame time. At 60 fps that is 5 per frame,
                    // so a stored scale of 30 is reached in six frames. The last step can
                    // overshoot; the else branch snaps the scale to the stored value on the next
                    // frame and only then starts the count.
                    float fNewScale = m_TotalFillScript.transform.localScale.x + SCALE_SPEED * Time.deltaTime;

                    m_TotalFillScript.transform.localScale = new Vector3(fNewScale, fNewScale, 0.0f);
                }
                else
                {
                    m_TotalFillScript.transform.localScale = new Vector3(m_fTextScale, m_fTextScale, 0.0f);

                    // The second argument starts the animated count toward the total pups. The
                    // returned audio source is kept so the next stage can stop the filling sound.
                    m_TotalFillScript.Fill(World.Instance.GetTotalPups(), true);

                    m_PlayingFillNumberSource = NGUITools.PlaySound(m_SoundFillingNumber);
                }
            }
            // Total Pups filled.
            else if(m_TotalFillScript.IsFilled() == true && m_RescuedFillScript.IsFilled() == false && m_RescuedFillScript.IsFilling() == false)
            {
                // The filling sound of the previous label is stopped on the first frame of the
                // next stage, which is when that label reports filled.
                if(m_PlayingFillNumberSource != null)
                {
                    m_PlayingFillNumberSource.Stop();
                }

                // Rescued Pups state.
                if(m_RescuedFillScript != null)
                {
                    // Grows the rescued label the same way as the total label, then starts its
                    // count.
                    if(m_RescuedFillScript.transform.localScale.x < m_fTextScale)
                    {
                        float fNewScale = m_RescuedFillScript.transform.localScale.x + SCALE_SPEED * Time.deltaTime;

                        m_RescuedFillScript.transform.localScale = new Vector3(fNewScale, fNewScale, 0.0f);
                    }
                    else
                    {
                        m_RescuedFillScript.transform.localScale = new Vector3(m_fTextScale, m_fTextScale, 0.0f);

                        // Counts up to the rescued pups and restarts the filling sound for this
                        // label.
                        m_RescuedFillScript.Fill(World.Instance.GetRescuedPups(), true);

                        m_PlayingFillNumberSource = NGUITools.PlaySound(m_SoundFillingNumber);
                    }
                }
            }
            // Rescued Pups filled.
            else if(m_RescuedFillScript.IsFilled() == true && m_LostFillScript.IsFilled() == false && m_LostFillScript.IsFilling() == false)
            {
                if(m_PlayingFillNumberSource != null)
                {
                    m_PlayingFillNumberSource.Stop();
                }

                if(m_LostFillScript != null)
                {
                    if(m_LostFillScript.transform.localScale.x < m_fTextScale)
                    {
                        float fNewScale = m_LostFillScript.transform.localScale.x + SCALE_SPEED * Time.deltaTime;

                        m_LostFillScript.transform.localScale = new Vector3(fNewScale, fNewScale, 0.0f);
                    }
                    else
                    {
                        m_LostFillScript.transform.localScale = new Vector3(m_fTextScale, m_fTextScale, 0.0f);

                        // The lost count always fills, even when it is zero.
                        m_LostFillScript.Fill(World.Instance.GetLostPups(), true);

                        // The sound plays only when at least one pup was lost, so a zero count
                        // fills silently. The source kept from the rescued stage is then the one
                        // stopped later.
                        if(World.Instance.GetLostPups() > 0)
                        {
                            m_PlayingFillNumberSource = NGUITools.PlaySound(m_SoundFillingNumber);
                        }
                    }
                }
            } // All numbers are filled, move to rate level.
            else if(m_LostFillScript.IsFilled() == true)
            {
                // All three counts are filled. Once a flag is set, the pup branch no longer runs.
                if(m_PlayingFillNumberSource != null)
                {
                    m_PlayingFillNumberSource.Stop();
                }

                m_bShowCoins = true;
            }
        }
        else if(m_bShowCoins == true)
        {
            // If player got all coins.
            if(m_StarHiddenTransform != null && World.Instance.HasAllCoins() == true)
            {
                // The star is inactive only on the first frame of this stage, because OnEnable hid
                // it. So activation, the "Star-Appear" animation and the sound each happen once,
                // and later frames wait for the animation to end.
                if(m_StarHiddenTransform.gameObject.active == false)
                {
                    NGUITools.SetActive(m_StarHiddenTransform.gameObject, true);

                    m_StarHiddenTransform.animation.Play("Star-Appear");

                    if(m_SoundFirstStar != null)
                    {
                        NGUITools.PlaySound(m_SoundFirstStar);
                    }
                }
                // When star appear animation ends, enable star particle system.
                else if(m_StarHiddenTransform.animation.IsPlaying("Star-Appear") == false)
                {
                    // Once the appear animation has stopped, the effect is shown and the pups
                    // stage is chosen. The 0.5-second timer holds that stage back.
                    if(m_StarHiddenFX != null)
                    {
                        NGUITools.SetActive(m_StarHiddenFX, true);
                    }

                    m_bShowCoins = false;
                    m_bShowPups = true;

                    m_fDelayTimer = 0.5f;
                }
            }
            // If player gets some coins, show next star.
            else
            {
                // With no star object, or without all coins, this stage moves on immediately and
                // does not restart the delay.
                m_bShowCoins = false;
                m_bShowPups = true;
            }
        }
        else if(m_bShowPups == true)
        {
            // If player rescued all pups, show another star.
            if(m_StarPupsTransform != null && (World.Instance.GetTotalPups() - World.Instance.GetRescuedPups()) == 0)
            {
                // Needs total minus rescued to be zero, so 12 total and 12 rescued shows the star,
                // while 12 and 11 skips it.
                if(m_StarPupsTransform.gameObject.active == false)
                {
                    NGUITools.SetActive(m_StarPupsTransform.gameObject, true);

                    m_StarPupsTransform.animation.Play("Star-Appear");

                    if(m_SoundSecondStar != null)
                    {
                        NGUITools.PlaySound(m_SoundSecondStar);
                    }
                }
                // When star appear animation ends, enable star particle system.
                else if(m_StarPupsTransform.animation.IsPlaying("Star-Appear") == false)
                {
                    if(m_StarPupsFX != null)
                    {
                        NGUITools.SetActive(m_StarPupsFX, true);
                    }

                    // The time stage is chosen, after a 0.5-second delay.
                    m_bShowPups = false;
                    m_bShowTimes = true;

                    m_fDelayTimer = 0.5f;
                }
            }
            else
            {
                // The pups star is skipped with no delay.
                m_bShowPups = false;
                m_bShowTimes = true;
            }
        }
        else if(m_bShowTimes == true)
        {
            // If player completed the time objective, show another star.
            if (m_StarTimeTransform != null && World.Instance.IsTimeObjetiveCompleted() == true)
            {
                // Same appear sequence as the other stars, for the time objective.
                if(m_StarTimeTransform.gameObject.active == false)
                {
                    NGUITools.SetActive(m_StarTimeTransform.gameObject, true);
                    
                    m_StarTimeTransform.animation.Play("Star-Appear");

                    if(m_SoundThirdStar != null)
                    {
                        NGUITools.PlaySound(m_SoundThirdStar);
                    }
                }
                // When star appear animation ends, enable star particle system.
                else if(m_StarTimeTransform.animation.IsPlaying("Star-Appear") == false)
                {
                    // This stage has no exit. After the animation ends, this branch runs every
                    // frame and re-activates the effect. A missed objective leaves the screen idle
                    // here.
                    if(m_StarTimeFX != null)
                    {
                        NGUITools.SetActive(m_StarTimeFX, true);
                    }
                }
            }
        }
    }
}
