// Stand-in for Unity's GameObject: components, tag, layer, activation (Unity 4 rules with the Unity 3 calls), Find and SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_Loading;
		internal bool m_DontDestroyOnLoad;
		internal bool m_WasActive;
		string m_Tag = "Untagged";

		public GameObject(string _name) : this(_name, new Type[0]) { }
		public GameObject(string _name, params Type[] _components)
		{
			name = _name;
			AddComponentInternal(typeof(Transform));
			Host.Register(this);
			foreach (Type t in _components) AddComponent(t);
			Host.Activate(this);
		}

		internal GameObject(string _name, bool _asset)
		{
			name = _name;
			m_IsAsset = _asset;
			m_Loading = true;
			AddComponentInternal(typeof(Transform));
			if (!_asset) Host.Register(this);
		}

		public Transform transform { get { return (Transform)m_Components[0]; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is stored as the tag here, whereas Unity throws a UnityException when the tag
		/// is not defined in its tag manager.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value; } }
		/// <summary>
		/// Any int is kept as the layer here, whereas Unity accepts only layers 0 to 31 and logs an
		/// error for any other value.
		/// </summary>
		public int layer { get; set; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				if (m_Destroyed || !m_ActiveSelf) return false;
				Transform p = transform.parent;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		/// <summary>
		/// A tag that is not defined simply compares unequal in this stub, unlike Unity, which logs
		/// an error for it.
		/// </summary>
		public bool CompareTag(string _tag) { return m_Tag == _tag; }

		public void SetActive(bool _value)
		{
			m_ActiveSelf = _value;
			Host.Activate(this);
		}

		public void SetActiveRecursively(bool _state)
		{
			SetFlagRecursively(_state);
			Host.Activate(this);
		}

		void SetFlagRecursively(bool _state)
		{
			m_ActiveSelf = _state;
			foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.SetFlagRecursively(_state);
		}

		public Animation animation { get { return GetComponent<Animation>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public GUIText guiText { get { return GetComponent<GUIText>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }

		internal Component AddComponentInternal(Type _type)
		{
			Component c = (Component)Activator.CreateInstance(_type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			return c;
		}

		public Component AddComponent(Type _type)
		{
			foreach (RequireComponent req in _type.GetCustomAttributes(typeof(RequireComponent), true))
				if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			// As Unity: one renderer to a GameObject; a second is refused and null returned.
			if (typeof(Renderer).IsAssignableFrom(_type) && GetComponent(typeof(Renderer)) != null) { Debug.LogWarning("Can't add component '" + _type.Name + "' to " + name + " because such a component is already added to the game object!"); return null; }
			Component c = AddComponentInternal(_type);
			if (!m_Loading) Host.AwakeComponent(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type _type)
		{
			foreach (Component c in m_Components) if (!c.m_Destroyed && _type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public T[] GetComponents<T>() { return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray(); }

		public T GetComponentInChildren<T>()
		{
			if (!activeInHierarchy) return default(T);
			T own = GetComponent<T>();
			if (own != null && !(own is Object o && o == null)) return own;
			foreach (Transform child in transform.m_Children)
			{
				T found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive)
		{
			List<T> found = new List<T>();
			CollectInChildren(found, _includeInactive);
			return found.ToArray();
		}

		void CollectInChildren<T>(List<T> _found, bool _includeInactive)
		{
			if (!_includeInactive && !activeInHierarchy) return;
			_found.AddRange(GetComponents<T>());
			foreach (Transform child in transform.m_Children) child.gameObject.CollectInChildren(_found, _includeInactive);
		}

		public void SendMessage(string _methodName) { SendMessage(_methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string _methodName, object _value) { SendMessage(_methodName, _value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string _methodName, SendMessageOptions _options) { SendMessage(_methodName, null, _options); }
		public void SendMessage(string _methodName, object _value, SendMessageOptions _options)
		{
			bool received = false;
			if (activeInHierarchy)
			{
				foreach (Component c in m_Components.ToArray())
					if (c is MonoBehaviour && !c.m_Destroyed && Messages.Invoke(c, _methodName, _value)) received = true;
			}
			if (!received && _options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + _methodName + " has no receiver! (" + name + ")");
		}

		public static GameObject Find(string _name)
		{
			if (_name.Contains('/'))
			{
				string[] parts = _name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in Host.SceneObjects())
					if (go.transform.parent == null && go.name == parts[0] && go.activeInHierarchy)
					{
						Transform t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
						if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
					}
				return null;
			}
			return Host.SceneObjects().FirstOrDefault(go => go.name == _name && go.activeInHierarchy);
		}

		public static GameObject FindGameObjectWithTag(string _tag) { return FindGameObjectsWithTag(_tag).FirstOrDefault(); }
		/// <summary>
		/// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws
		/// a UnityException for it.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string _tag)
		{
			return Host.SceneObjects().Where(go => go.m_Tag == _tag && go.activeInHierarchy).ToArray();
		}
	}
}
