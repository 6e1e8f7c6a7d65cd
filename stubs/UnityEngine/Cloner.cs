// Stand-in for Unity's object copying (Instantiate): clones a whole hierarchy and points references inside it at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly MethodInfo s_MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

		internal static Object Instantiate(Object _original, Vector3? _position, Quaternion? _rotation)
		{
			GameObject source = _original as GameObject ?? ((Component)_original).gameObject;
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> created = new List<GameObject>();
			GameObject copy = CloneTree(source, map, created);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			copy.name = source.name + "(Clone)";
			Transform t = copy.transform;
			t.localPosition = _position ?? source.transform.position;
			t.localRotation = _rotation ?? source.transform.rotation;
			t.localScale = source.transform.lossyScale;
			Host.FinishLoading(created);
			return _original is GameObject ? copy : (Object)map[_original];
		}

		static GameObject CloneTree(GameObject _source, Dictionary<object, object> _map, List<GameObject> _created)
		{
			GameObject copy = new GameObject(_source.name, false);
			_created.Add(copy);
			_map[_source] = copy;
			copy.tag = _source.tag;
			copy.layer = _source.layer;
			copy.m_ActiveSelf = _source.m_ActiveSelf;
			Transform st = _source.transform, dt = copy.transform;
			_map[st] = dt;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			foreach (Component c in _source.m_Components)
				if (!(c is Transform) && !c.m_Destroyed) _map[c] = copy.AddComponentInternal(c.GetType());
			foreach (Transform child in st.m_Children)
			{
				GameObject childCopy = CloneTree(child.gameObject, _map, _created);
				childCopy.transform.AttachTo(dt);
			}
			return copy;
		}

		/// <summary>Copies what Unity would serialize: for the game's scripts their serializable fields, for the
		/// engine's and plug-ins' components their whole state.</summary>
		internal static void CopyFields(object _source, object _copy, Dictionary<object, object> _map)
		{
			for (Type t = _source.GetType(); t != null && t != typeof(Object) && t != typeof(Component); t = t.BaseType)
			{
				bool whole = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(FLAGS))
				{
					if (t == typeof(Behaviour) && f.Name != "m_Enabled") continue;
					if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (!whole && !IsSerialized(f)) continue;
					f.SetValue(_copy, CloneValue(f.GetValue(_source), _map, whole));
				}
			}
		}

		internal static bool IsEngineType(Type _t)
		{
			string a = _t.Assembly.GetName().Name;
			return a == "UnityEngine" || a == "Plugins";
		}

		static bool IsSerialized(FieldInfo _f)
		{
			if (_f.IsDefined(typeof(NonSerializedAttribute), false) || _f.IsInitOnly) return false;
			if (!_f.IsPublic && _f.GetCustomAttribute<SerializeField>() == null) return false;
			return IsSerializableType(_f.FieldType);
		}

		static bool IsSerializableType(Type _t)
		{
			if (_t.IsArray) return IsSerializableType(_t.GetElementType());
			if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(_t.GetGenericArguments()[0]);
			if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string) || typeof(Object).IsAssignableFrom(_t)) return true;
			if (_t.IsValueType) return _t.Namespace == "UnityEngine" || _t.IsDefined(typeof(SerializableAttribute), false);
			return _t.IsDefined(typeof(SerializableAttribute), false) && !_t.IsGenericType && !typeof(IEnumerable).IsAssignableFrom(_t);
		}

		static object CloneValue(object _value, Dictionary<object, object> _map, bool _whole)
		{
			// Null stays null, and through the map two fields that share one object share its
			// copy, whereas Unity's serializer gives a game script's null field of a serializable
			// class a new instance and gives each shared reference its own copy.
			if (_value == null || _value is string || _value.GetType().IsPrimitive || _value.GetType().IsEnum) return _value;
			object mapped;
			if (_map.TryGetValue(_value, out mapped)) return mapped;
			if (_value is Object) return _value;
			Type t = _value.GetType();
			if (t.IsValueType) return _value;
			if (_value is Array array)
			{
				Array copy = (Array)array.Clone();
				_map[_value] = copy;
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), _map, _whole), i);
				return copy;
			}
			if (_value is IList list && t.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				_map[_value] = copy;
				foreach (object item in list) copy.Add(CloneValue(item, _map, _whole));
				return copy;
			}
			if (_value is IDictionary dict && t.IsGenericType)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				_map[_value] = copy;
				foreach (DictionaryEntry e in dict) copy[e.Key] = CloneValue(e.Value, _map, _whole);
				return copy;
			}
			if (!_whole && !t.IsDefined(typeof(SerializableAttribute), false)) return _value;
			object clone = s_MemberwiseClone.Invoke(_value, null);
			_map[_value] = clone;
			for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
				foreach (FieldInfo f in bt.GetFields(FLAGS))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(clone, CloneValue(f.GetValue(_value), _map, _whole));
			return clone;
		}
	}
}
