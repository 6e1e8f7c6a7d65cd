// Stand-ins for Unity's renderers, lights and particle systems: state only (there is no renderer).
using System.Linq;

namespace UnityEngine
{
	public enum LightType { Directional = 1, Point = 2 }

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material[] sharedMaterials { get; set; } = new Material[0];
		/// <summary>
		/// Both materials and material return the shared array and material themselves, while Unity
		/// gives this renderer its own copies on first use.
		/// </summary>
		public Material[] materials { get { return sharedMaterials; } set { sharedMaterials = value; } }
		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length > 0) sharedMaterials[0] = value; else sharedMaterials = new[] { value }; }
		}
		public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }
		/// <summary>The local box that the renderer's mesh would fill (a particle system's: its particles, while any is alive); its world bounds follow the transform.</summary>
		public Vector3 size { get; set; } = Vector3.one;
		public Bounds bounds
		{
			get
			{
				ParticleSystem ps = GetComponent<ParticleSystem>();
				return new Bounds(transform.position, ps != null && !ps.IsAlive(false) ? Vector3.zero : Vector3.Scale(size, transform.lossyScale));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5.0f;
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[2];
		public void SetVertexCount(int _count) { System.Array.Resize(ref m_Positions, _count); }
		public void SetPosition(int _index, Vector3 _position) { m_Positions[_index] = _position; }
		/// <summary>
		/// The widths are dropped here, while Unity's SetWidth sets the line's start and end width.
		/// </summary>
		public void SetWidth(float _start, float _end) { }
	}

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1.0f;

		public static Light[] GetLights(LightType _type, int _layer)
		{
			// The layer argument is ignored here, so every light of the type is returned, while
			// Unity returns only lights of that type that affect the given layer.
			return Object.FindObjectsOfType(typeof(Light)).Cast<Light>().Where(l => l.type == _type).ToArray();
		}
	}

	public class ParticleSystem : Component
	{
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float duration { get; set; } = 1.0f;
		public float startLifetime { get; set; } = 1.0f;
		public float startSpeed { get; set; } = 1.0f;
		public bool isPlaying { get; private set; }
		public float time { get; private set; }
		float m_AliveLeft;

		public void Play() { Play(true); }
		public void Play(bool _withChildren)
		{
			isPlaying = true;
			time = 0.0f;
			if (_withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
		}
		public void Stop() { Stop(true); }
		public void Stop(bool _withChildren)
		{
			if (isPlaying) m_AliveLeft = Mathf.Min(startLifetime, time);
			isPlaying = false;
			if (_withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
		}
		public void Clear() { Clear(true); }
		public void Clear(bool _withChildren)
		{
			m_AliveLeft = 0.0f;
			if (_withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
		}
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool _withChildren)
		{
			return isPlaying || m_AliveLeft > 0.0f || (_withChildren && Children().Any(c => c.IsAlive(false)));
		}

		ParticleSystem[] Children() { return GetComponentsInChildren<ParticleSystem>(true).Where(c => c != this).ToArray(); }

		internal override void OnEngineEnable() { if (playOnAwake) Play(false); }

		internal override void EngineUpdate()
		{
			if (m_AliveLeft > 0.0f) m_AliveLeft -= Time.deltaTime;
			if (!isPlaying) return;
			time += Time.deltaTime;
			if (!loop && time >= duration) Stop(false);
		}
	}
}
