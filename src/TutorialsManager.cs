/*
 * Drives in-game tutorials one at a time against the player script fetched from World in Start.
 * StartTutorial checks per-type preconditions and stops and locks the player as each type needs.
 * It then stores the type and its TutorialSettings, arms the close timer and tells World. Each
 * frame, UpdateLogic tests the active type's completion condition and counts the timer down.
 * CompleteTutorial unlocks the player, runs the settings' OnCompleted, tells World and clears the
 * state so a new tutorial can start.
 */
using UnityEngine;

/// <summary>
/// Values are implicit and sequential, so inserting an entry renumbers every later one. COUNT, at
/// 23, equals the number of entries before it.
/// </summary>
public enum ETutorialType
{
    UNKNOWN = 0,

    // Gameplay
	TUTORIAL_MOVEMENT,
    TUTORIAL_SHOWPLANTPORT,
	TUTORIAL_SPEEDUP,
	TUTORIAL_LIGHT,
    TUTORIAL_AFTERLIGHT,
    TUTORIAL_DEWDROP,
	TUTORIAL_RESCUEDPUPS,
    TUTORIAL_PLANTPORT,
    TUTORIAL_STUN,
	TUTORIAL_ITEMS,
    TUTORIAL_BREAKINGWALLS,
    TUTORIAL_SLUGS,
    TUTORIAL_WASP,
    TUTORIAL_HIDE,
    TUTORIAL_STAR,
	TUTORIAL_MOVEOBJECTS,	
    TUTORIAL_SEED,

    // UI
    TUTORIAL_UI_1,
    TUTORIAL_UI_2,
    TUTORIAL_UI_3,
    TUTORIAL_UI_4,
    TUTORIAL_UISEED,

    COUNT
}

public class TutorialsManager  : MonoBehaviour
{
    private ETutorialType m_CurrentTutorial = ETutorialType.UNKNOWN;
    private TutorialSettings m_CurrentTutorialSettings = null;
    private PlayerControl m_PlayerScript = null;   
    private Vector3 m_vPlayerPosOnTutorialStart = new Vector3(0,0,0);
    private float m_fCloseOnTimeTimer = 0.0f;


    void Start()
    {
        // Update skips all tutorial logic while this is null.
        m_PlayerScript = World.Instance.GetPlayerScript();

    }

    void Update()
    {
        if (m_CurrentTutorial == ETutorialType.UNKNOWN || m_CurrentTutorialSettings == null || m_PlayerScript == null)
        {
            return;
        }

        UpdateLogic();
    }

    private void UpdateLogic()
    {
        // While loading, the completion checks do not run and the close timer does not count down.
        if (GlobalManager.Instance.IsLoading())
        {
            return;
        }
             
        switch (m_CurrentTutorial)
        {
            case ETutorialType.TUTORIAL_MOVEMENT:
		    {
                // Compares the value of GetTarget, not the player's current position, with where
                // the player stood at start; a distance of 5 units or more completes the tutorial.
                if (Vector3.Distance(m_PlayerScript.GetTarget(), m_vPlayerPosOnTutorialStart) >= 5f)
			    {
				    CompleteTutorial();
			    }
            }
            break;

            case ETutorialType.TUTORIAL_SPEEDUP:
            case ETutorialType.TUTORIAL_MOVEOBJECTS:
            {
                if (m_PlayerScript.IsSpeedingUp())
                {
                    CompleteTutorial();
                }
                else
                {
                    // Until the player speeds up, the player is stopped again every frame.
                    m_PlayerScript.ForceStop(false, false);
                }
            }
            break;

            case ETutorialType.TUTORIAL_LIGHT:
		    {
                // StartTutorial clears m_DisableButton when the lights were already on, so this
                // condition cannot complete that run. Only the close timer or an outside
                // CompleteTutorial call ends it.
                if (m_CurrentTutorialSettings.m_DisableButton && m_PlayerScript.AreLightsOn())
			    {
				    CompleteTutorial();
			    }
            }
            break;

            case ETutorialType.TUTORIAL_RESCUEDPUPS:
		    {
                if (World.Instance.IsMainObjectiveCompleted())
			    {
				    CompleteTutorial();
			    }
            }
            break;

            case ETutorialType.TUTORIAL_STUN:
		    {
                // Unlock in this case, because we need to shoot with the pad
                if (InputManager.Instance.IsGamepadEnabled())
                {
                    m_PlayerScript.UnlockControl();
                }


                if(m_PlayerScript.CarryItem == null)
			    {
				    CompleteTutorial();
			    }
            }
            break;

            case ETutorialType.TUTORIAL_ITEMS:
		    {
                if (m_PlayerScript.CarryItem != null)
			    {
				    CompleteTutorial();
			    }
            }
            break;

            case ETutorialType.TUTORIAL_WASP:
		    {
                // Unlock in this case, because we need to shoot with the pad
                if (InputManager.Instance.IsGamepadEnabled())
                {
                    m_PlayerScript.UnlockControl();
                }


                if (m_PlayerScript.IsInvisible())
			    {
				    CompleteTutorial();
			    }
            }
            break;

            case ETutorialType.TUTORIAL_SEED:
		    {
                // Same gamepad unlock as the stun and wasp cases; the seed tutorial ends once
                // nothing is carried.
                if (InputManager.Instance.IsGamepadEnabled())
                {
                    m_PlayerScript.UnlockControl();
                }

                if (m_PlayerScript.CarryItem == null)
			    {
				    CompleteTutorial();
			    }            
		    }
            break;

            case ETutorialType.TUTORIAL_PLANTPORT:
		    {
                if (m_PlayerScript.IsBeingAbsorbed())
			    {
				    CompleteTutorial();
			    }            
		    }
            break;


        }

        // Types without a case above, such as the hide and UI types, finish only through this
        // timer or an outside CompleteTutorial call. The settings are checked again because a
        // CompleteTutorial above may have cleared them this frame. A positive close time counts
        // down by frame time: with 3 seconds at 60 frames per second, the tutorial closes after
        // about 180 frames. A close time of 0 or less turns the timer off.
        if (m_CurrentTutorialSettings != null)
        {
            if (m_CurrentTutorialSettings.m_CloseOnTime > 0)
            {
                if (m_fCloseOnTimeTimer <= 0)
                {
                    CompleteTutorial();
                }
                else
                {
                    m_fCloseOnTimeTimer -= Time.deltaTime;
                }
            }
        }
    }

    public bool StartTutorial(ETutorialType _eTutorial, TutorialSettings _tutorialSettings)
    {
        // Refused calls return false before touching any state; only a successful start reaches
        // the shared tail that stores the tutorial and arms the timer.
        if (World.Instance.IsPlayable() == false)
        {
            return false;
        }

        switch (_eTutorial)
        {                
            // Like the light, plant port, wasp, stun and seed cases, this one does not check for
            // an active tutorial. One already running is replaced without CompleteTutorial, except
            // that stun first completes an active items tutorial.
            case ETutorialType.TUTORIAL_MOVEMENT:
            {
                m_PlayerScript.ForceStop(true);
                m_PlayerScript.LockControl(false, true, true); // disable Generator control
                m_vPlayerPosOnTutorialStart = m_PlayerScript.transform.position;
            }
            break;

            case ETutorialType.TUTORIAL_SPEEDUP:
            case ETutorialType.TUTORIAL_MOVEOBJECTS:
            {
                if (m_CurrentTutorial != ETutorialType.UNKNOWN)
                {
                    return false;
                }
                
                m_PlayerScript.ForceStop();
                m_PlayerScript.LockControl(false, true, true); // disable Generator control                
				
                m_PlayerScript.ForceResetSpeedUpCooldown();
				m_vPlayerPosOnTutorialStart = m_PlayerScript.transform.position;
            }
            break;

            case ETutorialType.TUTORIAL_LIGHT:
            {
                // With the lights already on, the completion condition is turned off and the first
                // m_EnableOnShow entry is set to null. Otherwise that entry is moved beside the
                // player at an offset of (1, 5, 2). These writes change the TutorialSettings
                // object passed in, so they remain after this tutorial.
                if (m_PlayerScript.AreLightsOn())
                {
                    _tutorialSettings.m_DisableButton = false;

                    m_PlayerScript.ForceStop();
                    m_PlayerScript.LockControl(true, true, true); // disable Generator control
                }
                else
                {
                    m_PlayerScript.ForceStop();
                    m_PlayerScript.LockControl(true, true, true); // disable Generator control
                    m_vPlayerPosOnTutorialStart = m_PlayerScript.transform.position;
                }

                // Attach the tutorial to the player
                if (_tutorialSettings.m_EnableOnShow.Length > 0)
                {
                    if (m_PlayerScript.AreLightsOn())
                    {
                        _tutorialSettings.m_EnableOnShow[0] = null;
                    }
                    else
                    {
                        _tutorialSettings.m_EnableOnShow[0].transform.position = m_PlayerScript.transform.position + new Vector3(1,5,2);
                    }
                }
            }
            break;

            case ETutorialType.TUTORIAL_PLANTPORT:
            {
                    if (World.Instance.IsMainObjectiveCompleted() == false)
                {
                    return false;
                }
            }
            break;

            case ETutorialType.TUTORIAL_HIDE:
            {
                // Starts only with no tutorial active and the player already invisible; the player
                // is not locked.
                if (m_CurrentTutorial != ETutorialType.UNKNOWN || m_PlayerScript.IsInvisible() == false)
                {
                    return false;
                }
            }
            break;

			case ETutorialType.TUTORIAL_WASP:
			{
				m_PlayerScript.ForceStop();
                m_PlayerScript.LockControl(true, false, true); // disable Generator control
			}
			break;

            case ETutorialType.TUTORIAL_STUN:
            {
			    if (m_PlayerScript.IsCarryingItem() == false)
                {
                    return false;
                }

                // Avoid weird problems with different tutorials
                if (m_CurrentTutorial == ETutorialType.TUTORIAL_ITEMS)
                {
                    // With the items tutorial active, this call completes it and refuses to start
                    // the stun one, so a later call is needed to start it.
                    CompleteTutorial();
                    return false;
                }

                m_PlayerScript.ForceStop(true);
                m_PlayerScript.LockControl(true, true, true); // disable Generator control

                // Attach the tutorial to the player
                if (_tutorialSettings.m_EnableOnShow.Length > 0)
                {
                    _tutorialSettings.m_EnableOnShow[0].transform.position = m_PlayerScript.transform.position + new Vector3(1, 5, 2);
                }

                break;            
            }

            case ETutorialType.TUTORIAL_SEED:
            {
                // Needs a carried item; if the carried item is known and is not a seed, the
                // tutorial is refused.
                if (m_PlayerScript.IsCarryingItem() == false || (m_PlayerScript.CarryItem != null && m_PlayerScript.CarryItem.ItemType != EItemType.PROJECTILE_SEED))
                {
                    return false;
                }

                m_PlayerScript.ForceStop(true);
                m_PlayerScript.LockControl(true, true, true); // disable Generator control
				
                break;            
            }

            default:
            {
                if (m_CurrentTutorial != ETutorialType.UNKNOWN)
                {
                    return false;
                }


                // The player is stopped and locked only when m_DisableButton is false.
                if(!_tutorialSettings.m_DisableButton)
                {
                    m_PlayerScript.ForceStop(true);
                    m_PlayerScript.LockControl(true, true, true); // disable Generator control
                }

                break;
            }
        }

        m_fCloseOnTimeTimer = _tutorialSettings.m_CloseOnTime;
        m_CurrentTutorial = _eTutorial;
        m_CurrentTutorialSettings = _tutorialSettings;
        World.Instance.StartTutorial(m_CurrentTutorial);
		DebugTools.LogInfo("Starting Tutorial: " + _eTutorial);

        return true;
    }

    public void CompleteTutorial()
    {
        // Returns at once when no tutorial is active, so a second call in the same frame does
        // nothing.
        if (m_CurrentTutorial == ETutorialType.UNKNOWN || m_CurrentTutorialSettings == null)
        {
            return;
        }

		DebugTools.LogInfo("Tutorial completed: " + m_CurrentTutorial);

        m_PlayerScript.UnlockControl(true, true, true); // Enable generator

        // Both callbacks run while the type and settings are still set, so GetTutorialType and
        // GetTutorialSettings still report the finishing tutorial during them; the state is
        // cleared only afterwards.
        m_CurrentTutorialSettings.OnCompleted();


        World.Instance.CompleteTutorial(m_CurrentTutorial);

        m_CurrentTutorial = ETutorialType.UNKNOWN;
        m_CurrentTutorialSettings = null;
    }


    /// <summary>
    /// UNKNOWN here, like null from the settings getter, means no tutorial is active.
    /// </summary>
    public ETutorialType GetTutorialType()
    {
        return m_CurrentTutorial;
    }

    public TutorialSettings GetTutorialSettings()
    {
        return m_CurrentTutorialSettings;
    }
}
