// Stand-in for Unity's navigation: an agent moves straight to its destination at its speed; any point is on the mesh.
namespace UnityEngine
{
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public bool hit { get; set; }
		public float distance { get; set; }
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
		public Vector3 velocity { get; set; }
		public NavMeshPath path { get { return new NavMeshPath { corners = hasPath ? new[] { transform.position, m_Destination } : new Vector3[0] }; } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, m_Destination) : 0.0f; } }
		Vector3 m_Destination;

		public bool SetDestination(Vector3 _target)
		{
			m_Destination = _target;
			hasPath = true;
			isStopped = false;
			return true;
		}
		public void Stop() { isStopped = true; velocity = Vector3.zero; }
		public void Stop(bool _stopUpdates) { Stop(); }
		public void Resume() { isStopped = false; }
		public void ResetPath() { hasPath = false; velocity = Vector3.zero; }

		internal override void EngineUpdate()
		{
			if (!hasPath || isStopped || !updatePosition) { velocity = Vector3.zero; return; }
			Vector3 pos = transform.position;
			Vector3 to = m_Destination - pos;
			float dist = to.magnitude;
			if (dist <= Mathf.Max(stoppingDistance, 0.01f)) { velocity = Vector3.zero; return; }
			float step = Mathf.Min(speed * Time.deltaTime, dist - stoppingDistance);
			Vector3 dir = to / dist;
			velocity = Time.deltaTime > 0.0f ? dir * speed : Vector3.zero;
			transform.position = pos + dir * step;
			if (updateRotation && (dir.x != 0.0f || dir.z != 0.0f)) transform.rotation = Quaternion.LookRotation(new Vector3(dir.x, 0.0f, dir.z));
		}
	}
}
