// Stand-in for Unity's navigation: an agent moves straight to its destination at its speed, or by a velocity a script
// gives it; any point is on the mesh.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public bool hit { get; set; }
	}

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	public static class NavMesh
	{
		public static bool SamplePosition(Vector3 _sourcePosition, out NavMeshHit _hit, float _maxDistance, int _areaMask)
		{
			_hit = new NavMeshHit { position = _sourcePosition, hit = true };
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed { get; set; } = 3.5f;
		public float acceleration { get; set; } = 8.0f;
		public float angularSpeed { get; set; } = 120.0f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public int walkableMask { get; set; } = -1;
		public bool hasPath { get; private set; }
		public bool isStopped { get; private set; }
		public Vector3 destination { get { return m_Destination; } set { SetDestination(value); } }
		/// <summary>A velocity set by a script is what the agent moves by in its next step, as Unity's agent takes it as its current velocity.</summary>
		public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_bVelocitySet = true; } }
		public NavMeshPath path { get { return new NavMeshPath { corners = hasPath ? new[] { transform.position, m_Destination } : new Vector3[0] }; } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0.0f; } }
		Vector3 m_Destination, m_Velocity;
		bool m_bVelocitySet;

		public bool SetDestination(Vector3 _target)
		{
			m_Destination = _target;
			hasPath = true;
			isStopped = false;
			return true;
		}
		public void Stop() { isStopped = true; m_Velocity = Vector3.zero; }
		/// <summary>Clears the path; the velocity is kept until the agent's next step, as in Unity.</summary>
		public void ResetPath() { hasPath = false; }

		internal override void EngineUpdate()
		{
			bool velocitySet = m_bVelocitySet;
			m_bVelocitySet = false;
			if (velocitySet && !isStopped && updatePosition) { transform.position += m_Velocity * Time.deltaTime; return; }
			if (!hasPath || isStopped || !updatePosition) { m_Velocity = Vector3.zero; return; }
			Vector3 pos = transform.position;
			Vector3 to = m_Destination - pos;
			float dist = to.magnitude;
			if (dist <= Mathf.Max(stoppingDistance, 0.01f)) { m_Velocity = Vector3.zero; return; }
			float step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
			Vector3 dir = to / dist;
			m_Velocity = Time.deltaTime > 0.0f ? dir * speed : Vector3.zero;
			transform.position = pos + dir * step;
			if (updateRotation && (dir.x != 0.0f || dir.z != 0.0f)) transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0.0f, dir.z));
		}
	}
}
