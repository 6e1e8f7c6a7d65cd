// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the shortcuts to sibling components and messages.
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;
		internal bool m_Awoken;
		internal bool m_Started;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }

		public Animation animation { get { return m_GameObject.animation; } }
		public AudioSource audio { get { return m_GameObject.audio; } }
		public Camera camera { get { return m_GameObject.camera; } }
		public Collider collider { get { return m_GameObject.collider; } }
		public Renderer renderer { get { return m_GameObject.renderer; } }
		public ParticleSystem particleSystem { get { return m_GameObject.particleSystem; } }

		public Component GetComponent(Type _type) { return m_GameObject.GetComponent(_type); }
		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive) { return m_GameObject.GetComponentsInChildren<T>(_includeInactive); }

		public void SendMessage(string _methodName) { m_GameObject.SendMessage(_methodName); }
		public void SendMessage(string _methodName, SendMessageOptions _options) { m_GameObject.SendMessage(_methodName, _options); }
		public void SendMessage(string _methodName, object _value, SendMessageOptions _options) { m_GameObject.SendMessage(_methodName, _value, _options); }

		/// <summary>Called by the engine when the component's object becomes active and the component enabled.</summary>
		internal virtual void OnEngineEnable() { }
		/// <summary>Called by the engine once a frame, after Update, for the engine's own components.</summary>
		internal virtual void EngineUpdate() { }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;
		internal bool m_EnabledCalled;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Host.RefreshEnabled(this);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
	}
}
