/*
 * Polls in LateUpdate whether the player, or one of the listed objects, stands inside a box taken
 * from the transform at Start. It sends the enter and exit messages to m_Target, with this
 * GameObject as argument. Enter and exit each fire once, then the trigger stays spent until a
 * reset, either automatic on exit or through Reset. Messages are held back while the world is not
 * loaded or a curtain transition runs.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Gameplay Components/Triggers/Default Trigger")]

public class DefaultTrigger : MonoBehaviour
{
    public bool m_CheckWithPlayer = true;
    public GameObject m_Target;
    public string m_FunctionNameOnEnter;
    public string m_FunctionNameOnExit;
    public GameObject[] m_CheckWith; // If m_CheckWithPlayer is true, it is not used
    public bool m_ResetsOnExit = false;

    /// <summary>
    /// World-space box built from position and scale at Start; later transform changes do not move
    /// it.
    /// </summary>
    private Bounds m_Bounds;
    /// <summary>
    /// Set after a delivered enter message and cleared only by DoReset, so without a reset the
    /// enter fires a single time.
    /// </summary>
    private bool m_bTriggerLaunched = false;
    /// <summary>
    /// Set after a delivered exit message; together with m_bTriggerLaunched it keeps the exit from
    /// being sent twice.
    /// </summary>
    private bool m_bTriggerExit = false;
    private GameObject m_Player;
    /// <summary>
    /// Stays null in player mode, since that path passes null to InternalOnTriggerEnter.
    /// </summary>
    private GameObject m_ObjectThatLaunchedTheTrigger = null;
    private bool m_bReset = false;

    private void Start()
    {
        m_Bounds = new Bounds(transform.position, transform.localScale);

        m_Player = World.Instance.GetPlayer();

        if (m_Target == null)
        {
            m_Target = gameObject;
        }

        // Empty names fall back to the handler names used by the receiving components, such as the
        // camera-offset and particle-setting triggers.
        if (string.IsNullOrEmpty(m_FunctionNameOnEnter))
        {
            m_FunctionNameOnEnter = "OnDefaultTriggerEnter";
        }

        if (string.IsNullOrEmpty(m_FunctionNameOnExit))
        {
            m_FunctionNameOnExit = "OnDefaultTriggerExit";
        }
    }

    private void LateUpdate()
    {
        if (m_CheckWithPlayer)
        {
            // Check with player
            if (!m_bTriggerLaunched && m_Bounds.Contains(m_Player.transform.position))
            {
                InternalOnTriggerEnter(null);
            }
            else if (m_bTriggerLaunched && !m_bTriggerExit && !m_Bounds.Contains(m_Player.transform.position))
            {
                InternalOnTriggerExit();
            }
        }
        else
        {
            // Check with any m_CheckWith gameObject
            if (m_CheckWith != null && m_CheckWith.Length > 0)
            {
                if (!m_bTriggerLaunched)
                {
                    // Only the first listed object found inside launches the trigger; null entries
                    // are skipped.
                    for (int i = 0; i < m_CheckWith.Length; i++)
                    {
                        if (m_CheckWith[i] == null)
                            continue;

                        if (m_Bounds.Contains(m_CheckWith[i].transform.position))
                        {
                            InternalOnTriggerEnter(m_CheckWith[i]);
                            break;
                        }
                    }
                }
                else if (m_bTriggerLaunched && !m_bTriggerExit && m_ObjectThatLaunchedTheTrigger != null)
                {
                    // Check exit
                    if (!m_Bounds.Contains(m_ObjectThatLaunchedTheTrigger.transform.position))
                    {
                        InternalOnTriggerExit();
                    }
                }
            }
        }

        // Reset only raises a flag, and the state is cleared here at the end of LateUpdate. A
        // reset requested by the exit handler therefore takes effect in the same frame, and the
        // next frame can fire enter again.
        if (m_bReset)
        {
            DoReset();
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireCube(transform.position, transform.localScale);
    }

    private void InternalOnTriggerEnter(GameObject _object)
    {
        if (!World.isLoaded)
            return;

        if (m_Target == null || string.IsNullOrEmpty(m_FunctionNameOnEnter))
            return;

		// During a curtain transition it returns before setting m_bTriggerLaunched. The enter is
		// retried on later frames and fires once the transition ends, if the object is still
		// inside.
		if (World.Instance.IsOpeningCourtain() || World.Instance.IsClosingCourtain())
			return;

        m_ObjectThatLaunchedTheTrigger = _object;

        // DontRequireReceiver avoids an error when the target has no method of that name.
        m_Target.SendMessage(m_FunctionNameOnEnter, this.gameObject, SendMessageOptions.DontRequireReceiver);   
        m_bTriggerLaunched = true;
    }

    private void InternalOnTriggerExit()
    {
        if (!World.isLoaded)
            return;

        if (m_Target == null || string.IsNullOrEmpty(m_FunctionNameOnExit))
            return;

		if (World.Instance.IsOpeningCourtain() || World.Instance.IsClosingCourtain())
			return;

        m_Target.SendMessage(m_FunctionNameOnExit, this.gameObject, SendMessageOptions.DontRequireReceiver);
        m_bTriggerExit = true;

        if (m_ResetsOnExit)
        {
            Reset();
        }
    }

    public void Reset()
    {
        m_bReset = true;
    }

    private void DoReset()
    {
        m_bTriggerLaunched = false;
        m_bTriggerExit = false;
        m_ObjectThatLaunchedTheTrigger = null;
        m_bReset = false;
    }

    /// <summary>
    /// Returns null in player mode and after a reset.
    /// </summary>
    public GameObject GetObjectThatLaunchedTheTrigger()
    {
        return m_ObjectThatLaunchedTheTrigger;
    }
}
