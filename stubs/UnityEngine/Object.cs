// Stand-in for Unity's Object: names, the destroyed-object null test, Instantiate, Destroy and the Find* lookups.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum HideFlags { HideAndDontSave = 13 }

	public class Object
	{
		static int s_NextId = 1;
		internal readonly int m_InstanceId = s_NextId++;
		internal bool m_Destroyed;
		string m_Name = "";

		public virtual string name { get { return m_Name; } set { m_Name = value ?? ""; } }
		public HideFlags hideFlags { get; set; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }
		public override int GetHashCode() { return m_InstanceId; }
		public override bool Equals(object _other) { return _other is Object o ? this == o : _other == null && IsNull(this); }

		internal static bool IsNull(Object _o) { return ReferenceEquals(_o, null) || _o.m_Destroyed; }
		public static bool operator ==(Object _a, Object _b)
		{
			bool aNull = IsNull(_a), bNull = IsNull(_b);
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(_a, _b);
		}
		public static bool operator !=(Object _a, Object _b) { return !(_a == _b); }
		public static implicit operator bool(Object _o) { return !IsNull(_o); }

		public static Object Instantiate(Object _original)
		{
			if (IsNull(_original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Instantiate(_original, null, null);
		}

		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			if (IsNull(_original)) throw new ArgumentException("The Object you want to instantiate is null.");
			return Cloner.Instantiate(_original, _position, _rotation);
		}

		public static void Destroy(Object _obj) { Destroy(_obj, 0.0f); }
		public static void Destroy(Object _obj, float _delay)
		{
			if (IsNull(_obj)) return;
			Host.ScheduleDestroy(_obj, _delay);
		}
		public static void DestroyImmediate(Object _obj) { if (!IsNull(_obj)) Host.DestroyNow(_obj); }

		public static void DontDestroyOnLoad(Object _target)
		{
			GameObject go = _target as GameObject ?? (_target as Component)?.gameObject;
			// A child object marks its root as kept here, whereas Unity keeps only root objects
			// and logs a warning for a child.
			if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type _type) { return FindObjectsOfType(_type).FirstOrDefault(); }

		public static Object[] FindObjectsOfType(Type _type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (_type.IsInstanceOfType(go)) { found.Add(go); continue; }
				foreach (Component c in go.m_Components)
					if (_type.IsInstanceOfType(c) && !(c is Behaviour b && !b.enabled)) found.Add(c);
			}
			Array result = Array.CreateInstance(_type.IsSubclassOf(typeof(Object)) || _type == typeof(Object) ? _type : typeof(Object), found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}

		public static Object[] FindObjectsOfTypeIncludingAssets(Type _type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Host.SceneObjects().Concat(Resources.LoadedAssets()))
			{
				if (_type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.m_Components)
					if (_type.IsInstanceOfType(c)) found.Add(c);
			}
			Array result = Array.CreateInstance(_type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	[AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string _menuName) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public RequireComponent(Type _requiredComponent) { m_Type0 = _requiredComponent; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
