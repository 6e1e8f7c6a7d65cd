/*
 * Moves the object along its forward vector at m_Speed units per second in each LateUpdate, and
 * skips this while ComponentCore reports movement locked or dying. It switches between the idle
 * and moving clips based on the length of each frame's step. With m_YLocked set, the height is
 * pinned to the Y recorded in Start, and Start gives both clips a random phase.
 */
using UnityEngine;

[RequireComponent(typeof(ComponentCore))]
[AddComponentMenu("Scripts/Logical Components/Linear Movement")]
//-----------------------------------------------------------------------------
// ComponentLinearMovement
//-----------------------------------------------------------------------------
public class ComponentLinearMovement : MonoBehaviour
{
    public float m_Speed = 1f;

	public bool m_YLocked = true;

    // animation
    public string m_IdleAnimation = string.Empty;

    public string m_MovingAnimation = string.Empty;

    public bool m_AnimationBlending = true;

    private float m_InitialY;

	private Animation m_Animation;

	private ComponentCore m_ComponentCore;

    //-----------------------------------------------------------------------------
    void Start ()
    {
		m_InitialY = transform.position.y;

        m_Animation = GetComponentInChildren<Animation>();

        m_ComponentCore = GetComponent<ComponentCore>();

        // randomize idle / moving animation by start
        if(m_Animation != null && m_Animation[m_IdleAnimation] != null)
        {
            // The random phase keeps copies of the same prefab from animating in step.
            m_Animation[m_IdleAnimation].normalizedTime = Random.Range(0f, 1f);
        }

        if (m_Animation != null && m_Animation[m_MovingAnimation] != null)
        {
            m_Animation[m_MovingAnimation].normalizedTime = Random.Range(0f, 1f);
        }
    }

	//-----------------------------------------------------------------------------
	void LateUpdate()
	{
		if(m_ComponentCore.MovementLocked || m_ComponentCore.Dying)
			return;

		Vector3 frameMovement = transform.forward * m_Speed * Time.deltaTime;

		if(m_YLocked)
		{
			// Dropping y without renormalizing keeps only the horizontal part of the step, so a
			// pitched object covers less ground: at a 30° pitch, a speed of 1 gives about 0.87
			// units/s.
			frameMovement.y = 0f;
		}

		Vector3 targetPos = transform.position + frameMovement;

		if(m_YLocked)
		{
			// Sets the height back to the Start value every frame, overriding vertical moves made
			// elsewhere.
			targetPos.y = m_InitialY;
		}

		transform.position = targetPos;

        // animation
        if (m_Animation != null)
        {
            // The threshold applies per frame: at 60 fps, a speed below about 0.6 units/s counts
            // as idle.
            if(frameMovement.magnitude > 0.01f)
            {
				if(!string.IsNullOrEmpty(m_MovingAnimation) && !m_Animation.IsPlaying(m_MovingAnimation))
                {
                    // CrossFade blends from the current clip, while Play switches at once.
                    if (m_AnimationBlending == true)
                    {
                        m_Animation.CrossFade(m_MovingAnimation);
                    }
                    else
                    {
                        m_Animation.Play(m_MovingAnimation);
                    }
                }
            }
            else
            {
				if(!string.IsNullOrEmpty(m_IdleAnimation) && !m_Animation.IsPlaying(m_IdleAnimation))
                {
                    if (m_AnimationBlending == true)
                    {
                        m_Animation.CrossFade(m_IdleAnimation);
                    }
                    else
                    {
                        m_Animation.Play(m_IdleAnimation);
                    }
                }
            }
        }
	}
}
