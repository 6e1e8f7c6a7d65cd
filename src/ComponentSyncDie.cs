/*
 * Spreads a death along a chain linked by ComponentSyncMovement. When a segment with
 * ComponentCanDie receives OnHit, it flags both neighbors. Each flagged segment waits m_DieDelay,
 * flags its own neighbors and sends OnDie to itself, so death moves one link per delay: three
 * links away, it arrives after about 0.15 s with the default 0.05. Since flags go both ways, a
 * segment is flagged again by the neighbors it passed them to.
 */
using UnityEngine;

[RequireComponent(typeof(ComponentSyncMovement))]
[RequireComponent(typeof(ComponentCore))]
[AddComponentMenu("Scripts/Logical Components/Sync Die")]
//-----------------------------------------------------------------------------
// ComponentSyncDie
//-----------------------------------------------------------------------------
public class ComponentSyncDie : MonoBehaviour 
{
	public float m_DieDelay = 0.05f;

	private ComponentCore m_ComponentCore;

	private ComponentSyncMovement m_ComponentSyncMovement;

	/// <summary>
	/// Null at a chain end or where the neighbor has no ComponentSyncDie.
	/// </summary>
	private ComponentSyncDie m_PreviousSyncDie;

	private ComponentSyncDie m_NextSyncDie;

	private bool m_bHitBody = false;

	private float m_fDieDelayTimer;

    //----------------------------------------------------------------------------
    void Start()
    {
		m_ComponentCore = GetComponent<ComponentCore>();
		m_ComponentSyncMovement = GetComponent<ComponentSyncMovement>();
		m_fDieDelayTimer = m_DieDelay;

		if(m_ComponentSyncMovement.m_PreviousGO != null)
		{
			m_PreviousSyncDie = m_ComponentSyncMovement.m_PreviousGO.GetComponent<ComponentSyncDie>();
		}
		
		if(m_ComponentSyncMovement.m_NextGO != null)
		{
			m_NextSyncDie = m_ComponentSyncMovement.m_NextGO.GetComponent<ComponentSyncDie>();
		}
    }

	//----------------------------------------------------------------------------
	void Update () 
	{
		if(m_bHitBody)
		{
			// The timer runs only while the segment is flagged and is reloaded after firing.
			m_fDieDelayTimer -= Time.deltaTime;
			if(m_fDieDelayTimer <= 0)
			{
				// Passed on once: the flag is cleared and the delay reloaded.
				m_bHitBody = false;
				m_fDieDelayTimer = m_DieDelay;
				SendNotification();
				
				gameObject.SendMessage("OnDie", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	///Listener
	//----------------------------------------------------------------------------
	void OnHit()
	{
		// The hit segment itself gets no OnDie from here; it only notifies its neighbors.
		ComponentCanDie canDieScript = GetComponent<ComponentCanDie>();
		if(canDieScript != null)
		{
			SendNotification();
		}
	}
	
	//----------------------------------------------------------------------------
	public void SetHitBody(bool _hitBody)
	{
		m_bHitBody = _hitBody;
	}

	//-----------------------------------------------------------------------------
	private void SendNotification()
	{
		if(m_PreviousSyncDie != null)
		{
			m_PreviousSyncDie.SetHitBody(true);
		}

		if(m_NextSyncDie != null)
		{
			m_NextSyncDie.SetHitBody(true);
		}
	}
}
