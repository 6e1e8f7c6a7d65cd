// Stand-in for Unity's physics: colliders as boxes by their world bounds, layers by name, raycasts (which, as Unity's,
// don't see a collider that holds the ray's origin), and OnCollisionEnter when two colliders start to overlap. A
// Rigidbody moves by the forces added to it; there is no gravity.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		/// <summary>The project's layers, by the names the scene files and the code use.</summary>
		static readonly string[] s_Names =
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"LevelCollisions", "TouchableArea", "LandingZone", "DynamicCollider", "Shiny", "Enemies", "InfoPanel", "PlantPort", "GUI"
		};

		int m_Mask;
		public static implicit operator int(LayerMask _mask) { return _mask.m_Mask; }
		public static implicit operator LayerMask(int _value) { return new LayerMask { m_Mask = _value }; }

		public static int NameToLayer(string _layerName)
		{
			int i = System.Array.IndexOf(s_Names, _layerName);
			return string.IsNullOrEmpty(_layerName) ? -1 : i;
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }

		/// <summary>The world-space box around the collider's local box.</summary>
		public Bounds bounds
		{
			get
			{
				Transform t = transform;
				Vector3 c = LocalCenter, e = LocalSize * 0.5f;
				Bounds b = new Bounds(t.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(t.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		internal bool IsLive { get { return m_Enabled && !m_Destroyed && gameObject.activeInHierarchy; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	/// <summary>A force changes the velocity over one physics step (mass 1); the body moves by its velocity, slowed by its drag.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool isKinematic { get; set; }
		public float drag { get; set; }
		public void AddForce(float _x, float _y, float _z) { if (!isKinematic) velocity += new Vector3(_x, _y, _z) * Time.fixedDeltaTime; }

		internal override void EngineUpdate()
		{
			if (isKinematic) return;
			// The body moves once per engine update by Time.deltaTime, while Unity moves bodies
			// only in fixed physics steps of Time.fixedDeltaTime.
			transform.position += velocity * Time.deltaTime;
			velocity *= Mathf.Clamp01(1.0f - drag * Time.deltaTime);
		}
	}

	public struct RaycastHit
	{
		public Collider collider { get; set; }
		/// <summary>
		/// This is always the collider's own transform here, while Unity gives the transform of the
		/// attached Rigidbody when the collider has one.
		/// </summary>
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		static IEnumerable<Collider> Live(int _layerMask)
		{
			foreach (GameObject go in Host.SceneObjects())
			{
				if (!go.activeInHierarchy || (_layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_Components)
					if (c is Collider col && col.IsLive) yield return col;
			}
		}

		public static RaycastHit[] RaycastAll(Ray _ray, float _distance, int _layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in Live(_layerMask))
			{
				Bounds b = c.bounds;
				float d;
				if (b.Contains(_ray.origin) || !b.IntersectRay(_ray, out d) || d > _distance) continue;
				Vector3 p = _ray.GetPoint(d);
				hits.Add(new RaycastHit { collider = c, point = p, distance = d, normal = Normal(b, p, _ray.direction) });
			}
			// Hits come sorted nearest first here, while Unity's RaycastAll returns them in no set
			// order.
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static bool Raycast(Ray _ray, out RaycastHit _hit, float _distance, int _layerMask)
		{
			RaycastHit[] hits = RaycastAll(_ray, _distance, _layerMask);
			_hit = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}
		public static bool Raycast(Ray _ray, float _distance, int _layerMask) { RaycastHit h; return Raycast(_ray, out h, _distance, _layerMask); }
		public static bool Raycast(Vector3 _origin, Vector3 _direction, out RaycastHit _hit, float _distance, int _layerMask)
		{
			return Raycast(new Ray(_origin, _direction), out _hit, _distance, _layerMask);
		}

		static Vector3 Normal(Bounds _b, Vector3 _p, Vector3 _dir)
		{
			Vector3 local = _p - _b.center, e = _b.extents;
			float dx = Mathf.Abs(Mathf.Abs(local.x) - e.x), dy = Mathf.Abs(Mathf.Abs(local.y) - e.y), dz = Mathf.Abs(Mathf.Abs(local.z) - e.z);
			if (dx <= dy && dx <= dz) return new Vector3(Mathf.Sign(local.x), 0, 0);
			if (dy <= dz) return new Vector3(0, Mathf.Sign(local.y), 0);
			return new Vector3(0, 0, Mathf.Sign(local.z));
		}

		/// <summary>Sends OnCollisionEnter to the scripts of a collider's object when it starts to overlap another.</summary>
		internal static void SendCollisions()
		{
			List<Collider> all = Live(~0).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (Collider a in all)
			{
				if (!a.gameObject.m_Components.Any(c => c is MonoBehaviour && Messages.Has(c, "OnCollisionEnter"))) continue;
				Bounds ba = a.bounds;
				foreach (Collider b in all)
				{
					// Any two live colliders on different objects count here, with no Rigidbody
					// needed, while Unity sends OnCollisionEnter only when one of the pair has a
					// non-kinematic Rigidbody and neither is a trigger.
					if (b == a || b.gameObject == a.gameObject || !ba.Intersects(b.bounds)) continue;
					now.Add((a, b));
					if (!s_Touching.Contains((a, b))) a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b }, SendMessageOptions.DontRequireReceiver);
				}
			}
			s_Touching.Clear();
			s_Touching.UnionWith(now);
		}
	}
}
