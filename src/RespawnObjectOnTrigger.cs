using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Scripts/Gameplay Components/Triggers/Respawn Object On Trigger")]
public class RespawnObjectOnTrigger : MonoBehaviour {

	private DefaultTrigger m_Trigger;

	/// <summary>
	/// These lists run in parallel by index. The particle list holds two entries per object: index
	/// 2i sits at the object and 2i+1 sits above its start point.
	/// </summary>
	private List<GameObject>		m_RespawnObject				= new List<GameObject>();
	private List<Vector3>			m_vObjectPosition			= new List<Vector3>();
	private List<Quaternion>		m_qObjectRotation			= new List<Quaternion>();
	private List<ParticleSystem>	m_RespawnParticleList		= new List<ParticleSystem>();

	private bool					m_bFirstRunUpdate			= true;

	// Use this for initialization
	void Start () {
		m_Trigger = GetComponent<DefaultTrigger>();

		if(m_Trigger != null)
		{
			if(m_Trigger.m_CheckWith != null)
			{
				// Add all 'CheckWith' objects to the local grab
				foreach(GameObject obj in m_Trigger.m_CheckWith)
				{
					if(obj != null)
					{
						m_RespawnObject.Add(obj);
					}
				}

				// If either particle fails to instantiate, the pair is skipped, which throws the
				// 2i index mapping out of step for every later object.
				for(int i = 0; i < m_RespawnObject.Count; ++i)
				{
					//need two particle systems coming from two sides
					GameObject goParticle1 =  (GameObject)Instantiate(Resources.Load("RespawnParticle"), transform.position, Quaternion.identity);
					// The second effect is moved 5 units above the respawn point when it plays.
					GameObject goParticle2 =  (GameObject)Instantiate(Resources.Load("RespawnParticle"), m_RespawnObject[i].transform.position + new Vector3(0, 5, 0), Quaternion.identity);

					ParticleSystem particle1 = null;
					ParticleSystem particle2 = null;

					if(goParticle1 != null && goParticle2 != null)
					{
						particle1 = goParticle1.GetComponent<ParticleSystem>();
						particle2 = goParticle2.GetComponent<ParticleSystem>();
						particle1.Stop();
						particle2.Stop();

						m_RespawnParticleList.Add(particle1);
						m_RespawnParticleList.Add(particle2);
						}

				}
			}
		}
	}

	void Update()
	{
		// Start points are captured on the first Update rather than in Start, so other objects'
		// Start code can place them first.
		if(m_bFirstRunUpdate)
		{
			//get all the positions to respawn
			if(m_RespawnObject != null)
			{
				for(int i = 0; i < m_RespawnObject.Count; ++i)
				{
					m_vObjectPosition.Add(m_RespawnObject[i].transform.position);
					m_qObjectRotation.Add(m_RespawnObject[i].transform.rotation);
				}
			}
			
			m_bFirstRunUpdate = false;
		}
	}

	// ------------------------------------------------------- Listener ------------

	void OnDefaultTriggerEnter()
	{
		if(m_Trigger == null)
		{
			return;
		}

		// Object that fired up the trigger
		GameObject obj = m_Trigger.GetObjectThatLaunchedTheTrigger();

		if(obj != null)
		{
			//which object fired the trigger
			int objectIndex = m_RespawnObject.IndexOf(obj);

			//what is the particle index we need to trigger
			int particleIndex = objectIndex * 2;

			//set the particle position to the object position
			m_RespawnParticleList[particleIndex].transform.position = obj.transform.position;
			m_RespawnParticleList[particleIndex + 1].transform.position = m_vObjectPosition[objectIndex] + new Vector3(0, 5, 0);

			//play it
			m_RespawnParticleList[particleIndex].Play();
			m_RespawnParticleList[particleIndex + 1].Play();

			//move the object in respawn point
			obj.transform.position = m_vObjectPosition[objectIndex];
			obj.transform.rotation = m_qObjectRotation[objectIndex];
		}
	}


}
