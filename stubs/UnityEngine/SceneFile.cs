// Unity's asset loading, in its plainest form: reads the text files that stand in for prefabs and scenes.
// A line is an object (indented two spaces under its parent) or, starting with '+', a component of the object
// above it; values are numbers, true/false, text, x,y,z, enum names, @Path (an object of the same file),
// res:Path (a Resources asset) and lists separated by ';'. Unknown types and fields are reported with file and line.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class SceneFile
	{
		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		class Pending
		{
			public object m_Target;
			public MemberInfo m_Member;
			public string m_Value;
			public int m_Line;
		}

		/// <summary>Builds a scene file's objects into the running scene and wakes them.</summary>
		public static void LoadScene(string _path)
		{
			List<GameObject> created = Read(_path, false);
			Host.FinishLoading(created);
		}

		internal static GameObject LoadPrefab(string _path)
		{
			return Read(_path, true).FirstOrDefault(go => go.transform.parent == null);
		}

		static List<GameObject> Read(string _path, bool _asset)
		{
			string file = Path.GetFileName(_path);
			List<GameObject> created = new List<GameObject>();
			List<GameObject> roots = new List<GameObject>();
			List<Pending> refs = new List<Pending>();
			Stack<KeyValuePair<int, GameObject>> parents = new Stack<KeyValuePair<int, GameObject>>();
			string[] lines = File.ReadAllLines(_path);
			for (int n = 0; n < lines.Length; n++)
			{
				string raw = lines[n].TrimEnd();
				string text = raw.TrimStart();
				if (text.Length == 0 || text.StartsWith("#")) continue;
				int indent = raw.Length - text.Length;
				string where = file + ":" + (n + 1);
				while (parents.Count > 0 && parents.Peek().Key >= indent && !(text.StartsWith("+") && parents.Peek().Key < indent)) parents.Pop();
				List<string> tokens = Tokenize(text);
				if (text.StartsWith("+"))
				{
					if (parents.Count == 0) { Debug.LogError(where + ": a component with no object above it"); continue; }
					GameObject owner = parents.Peek().Value;
					string typeName = tokens[0].Substring(1);
					Type type = Host.FindType(typeName);
					if (type == null || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError(where + ": unknown component type '" + typeName + "'"); continue; }
					Component c = type == typeof(Transform) ? owner.transform : owner.AddComponentInternal(type);
					FillDefaults(c);
					foreach (string token in tokens.Skip(1)) Assign(c, token, where, refs);
					continue;
				}
				int firstField = tokens.FindIndex(t => t.Contains('=') && !t.StartsWith("\""));
				string name = string.Join(" ", firstField < 0 ? tokens : tokens.Take(firstField)).Trim('"');
				GameObject go = new GameObject(name, _asset);
				created.Add(go);
				if (parents.Count > 0) go.transform.AttachTo(parents.Peek().Value.transform);
				else roots.Add(go);
				parents.Push(new KeyValuePair<int, GameObject>(indent, go));
				if (firstField >= 0)
					foreach (string token in tokens.Skip(firstField)) AssignObject(go, token, where);
			}
			foreach (Pending p in refs) Resolve(p, roots, file);
			return created;
		}

		/// <summary>As Unity's serializer does, a script's serializable class fields and lists are never null.</summary>
		static void FillDefaults(Component _c)
		{
			if (Cloner.IsEngineType(_c.GetType())) return;
			for (Type t = _c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(FLAGS | BindingFlags.DeclaredOnly))
				{
					if (!f.IsPublic || f.GetValue(_c) != null) continue;
					Type ft = f.FieldType;
					if (ft.IsArray) f.SetValue(_c, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(_c, Activator.CreateInstance(ft));
					else if (ft.IsClass && ft != typeof(string) && !typeof(Object).IsAssignableFrom(ft) && ft.IsDefined(typeof(SerializableAttribute), false)) f.SetValue(_c, NewInstance(ft));
				}
		}

		static object NewInstance(Type _type)
		{
			if (_type.IsValueType || _type.GetConstructor(FLAGS, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(_type, true);
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(_type);
		}

		static List<string> Tokenize(string _line)
		{
			List<string> tokens = new List<string>();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			bool quoted = false;
			foreach (char ch in _line)
			{
				if (ch == '"') quoted = !quoted;
				if (char.IsWhiteSpace(ch) && !quoted)
				{
					if (sb.Length > 0) { tokens.Add(sb.ToString()); sb.Clear(); }
					continue;
				}
				sb.Append(ch);
			}
			if (sb.Length > 0) tokens.Add(sb.ToString());
			return tokens;
		}

		static void AssignObject(GameObject _go, string _token, string _where)
		{
			int eq = _token.IndexOf('=');
			string key = _token.Substring(0, eq), value = Unquote(_token.Substring(eq + 1));
			switch (key)
			{
				case "tag": _go.tag = value; break;
				case "layer":
					int layer = LayerMask.NameToLayer(value);
					if (layer < 0 && !int.TryParse(value, out layer)) Debug.LogError(_where + ": unknown layer '" + value + "'");
					_go.layer = Math.Max(layer, 0);
					break;
				case "active": _go.m_ActiveSelf = bool.Parse(value); break;
				case "position": _go.transform.localPosition = (Vector3)Convert(value, typeof(Vector3), _where); break;
				case "rotation": _go.transform.localRotation = (Quaternion)Convert(value, typeof(Quaternion), _where); break;
				case "scale": _go.transform.localScale = (Vector3)Convert(value, typeof(Vector3), _where); break;
				case "dontDestroyOnLoad": _go.m_DontDestroyOnLoad = bool.Parse(value); break;
				default: Debug.LogError(_where + ": unknown object field '" + key + "'"); break;
			}
		}

		static string Unquote(string _s) { return _s.Length >= 2 && _s[0] == '"' && _s[_s.Length - 1] == '"' ? _s.Substring(1, _s.Length - 2) : _s; }

		/// <summary>Sets "field=value", where field may go into nested objects and list items: a.b, a[2].b.</summary>
		static void Assign(object _target, string _token, string _where, List<Pending> _refs)
		{
			int eq = _token.IndexOf('=');
			if (eq < 0) { Debug.LogError(_where + ": '" + _token + "' is not field=value"); return; }
			string path = _token.Substring(0, eq), value = Unquote(_token.Substring(eq + 1));
			string[] steps = path.Split('.');
			object target = _target;
			for (int i = 0; i < steps.Length; i++)
			{
				string step = steps[i];
				int index = -1;
				int br = step.IndexOf('[');
				if (br > 0) { index = int.Parse(step.Substring(br + 1).TrimEnd(']')); step = step.Substring(0, br); }
				MemberInfo member = FindMember(target.GetType(), step);
				if (member == null) { Debug.LogError(_where + ": unknown field '" + step + "' on " + target.GetType().Name); return; }
				Type type = MemberType(member);
				bool last = i == steps.Length - 1;
				if (index >= 0)
				{
					object list = GetValue(member, target);
					Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
					list = Grow(list, type, element, index + 1);
					SetValue(member, target, list);
					if (last) { ((IList)list)[index] = Convert(value, element, _where); return; }
					object item = ((IList)list)[index];
					if (item == null) { item = NewInstance(element); ((IList)list)[index] = item; }
					target = item;
					continue;
				}
				if (last)
				{
					if (IsReference(value)) _refs.Add(new Pending { m_Target = target, m_Member = member, m_Value = value, m_Line = LineOf(_where) });
					else
					{
						object converted = Convert(value, type, _where);
						if (converted != null || !type.IsValueType) SetValue(member, target, converted);
					}
					return;
				}
				object inner = GetValue(member, target);
				if (inner == null) { inner = NewInstance(type); SetValue(member, target, inner); }
				target = inner;
			}
		}

		static int LineOf(string _where) { return int.Parse(_where.Substring(_where.LastIndexOf(':') + 1)); }

		static bool IsReference(string _value)
		{
			return _value.Split(';').Any(v => v.Trim().StartsWith("@"));
		}

		static object Grow(object _list, Type _type, Type _element, int _count)
		{
			if (_type.IsArray)
			{
				Array a = (Array)_list ?? Array.CreateInstance(_element, 0);
				if (a.Length >= _count) return a;
				Array b = Array.CreateInstance(_element, _count);
				Array.Copy(a, b, a.Length);
				return b;
			}
			IList l = (IList)_list ?? (IList)Activator.CreateInstance(_type);
			while (l.Count < _count) l.Add(_element.IsValueType ? Activator.CreateInstance(_element) : null);
			return l;
		}

		static MemberInfo FindMember(Type _type, string _name)
		{
			for (Type t = _type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(_name, FLAGS | BindingFlags.DeclaredOnly);
				if (f != null) return f;
				PropertyInfo p = t.GetProperty(_name, FLAGS | BindingFlags.DeclaredOnly);
				if (p != null && p.CanWrite && p.GetIndexParameters().Length == 0) return p;
			}
			return null;
		}

		static Type MemberType(MemberInfo _m) { return _m is FieldInfo f ? f.FieldType : ((PropertyInfo)_m).PropertyType; }
		static object GetValue(MemberInfo _m, object _target) { return _m is FieldInfo f ? f.GetValue(_target) : ((PropertyInfo)_m).GetValue(_target); }
		static void SetValue(MemberInfo _m, object _target, object _value)
		{
			if (_m is FieldInfo f) f.SetValue(_target, _value);
			else ((PropertyInfo)_m).SetValue(_target, _value);
		}

		static float F(string _s) { return float.Parse(_s, CultureInfo.InvariantCulture); }

		internal static object Convert(string _value, Type _type, string _where)
		{
			try
			{
				if (_type == typeof(string)) return _value;
				if (_type == typeof(bool)) return bool.Parse(_value);
				if (_type == typeof(int)) return int.Parse(_value, CultureInfo.InvariantCulture);
				if (_type == typeof(float)) return F(_value);
				if (_type == typeof(double)) return double.Parse(_value, CultureInfo.InvariantCulture);
				if (_type.IsEnum) return Enum.Parse(_type, _value.Replace('|', ','));
				float[] n = null;
				if (_type.IsValueType && _type.Namespace == "UnityEngine" && _type != typeof(LayerMask))
					n = _value.Split(',').Select(F).ToArray();
				if (_type == typeof(Vector2)) return new Vector2(n[0], n[1]);
				if (_type == typeof(Vector3)) return new Vector3(n[0], n[1], n.Length > 2 ? n[2] : 0.0f);
				if (_type == typeof(Vector4)) return new Vector4(n[0], n[1], n[2], n[3]);
				if (_type == typeof(Quaternion)) return Quaternion.Euler(n[0], n[1], n[2]);
				if (_type == typeof(Color)) return new Color(n[0], n[1], n[2], n.Length > 3 ? n[3] : 1.0f);
				if (_type == typeof(Rect)) return new Rect(n[0], n[1], n[2], n[3]);
				if (_type == typeof(LayerMask))
				{
					int mask = 0;
					if (int.TryParse(_value, out mask)) return (LayerMask)mask;
					foreach (string layer in _value.Split('|')) mask |= 1 << LayerMask.NameToLayer(layer);
					return (LayerMask)mask;
				}
				if (_type.IsArray || (_type.IsGenericType && _type.GetGenericTypeDefinition() == typeof(List<>)))
				{
					Type element = _type.IsArray ? _type.GetElementType() : _type.GetGenericArguments()[0];
					string[] items = _value.Length == 0 ? new string[0] : _value.Split(';');
					IList list = _type.IsArray ? Array.CreateInstance(element, items.Length) : (IList)Activator.CreateInstance(_type);
					for (int i = 0; i < items.Length; i++)
					{
						object v = Convert(items[i].Trim(), element, _where);
						if (_type.IsArray) list[i] = v; else list.Add(v);
					}
					return list;
				}
				if (typeof(Object).IsAssignableFrom(_type))
				{
					if (_value == "null" || _value.Length == 0) return null;
					if (_value.StartsWith("res:"))
					{
						Object asset = Resources.Load(_value.Substring(4), _type == typeof(Object) || typeof(Component).IsAssignableFrom(_type) ? typeof(GameObject) : _type);
						if (!typeof(Component).IsAssignableFrom(_type)) return asset;
						GameObject go = (GameObject)asset;
						// A missing prefab is a blank placeholder: it gets the component asked for.
						return go.GetComponent(_type) ?? (go.m_Components.Count == 1 ? go.AddComponentInternal(_type) : null);
					}
					if (_type == typeof(AnimationClip)) return AnimationClip.Parse(_value);
					if (!typeof(Component).IsAssignableFrom(_type) && _type != typeof(GameObject)) return Resources.Placeholder(_type, _value);
				}
			}
			catch (Exception e)
			{
				Debug.LogError(_where + ": bad value '" + _value + "' for " + _type.Name + " (" + e.Message + ")");
				return null;
			}
			Debug.LogError(_where + ": no value of type " + _type.Name + " can be read from '" + _value + "'");
			return null;
		}

		/// <summary>Points a field at an object of the same file: @Root/Child, the GameObject or its component of the field's type.</summary>
		static void Resolve(Pending _p, List<GameObject> _roots, string _file)
		{
			Type type = MemberType(_p.m_Member);
			string where = _file + ":" + _p.m_Line;
			bool isList = type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));
			Type element = type.IsArray ? type.GetElementType() : isList ? type.GetGenericArguments()[0] : type;
			List<object> values = new List<object>();
			foreach (string item in (isList ? _p.m_Value.Split(';') : new[] { _p.m_Value }))
			{
				string v = item.Trim();
				if (!v.StartsWith("@")) { values.Add(Convert(v, element, where)); continue; }
				string[] parts = v.Substring(1).Split(new[] { '/' }, 2);
				GameObject root = _roots.FirstOrDefault(r => r.name == parts[0]);
				Transform t = root == null ? null : parts.Length > 1 ? root.transform.Find(parts[1]) : root.transform;
				if (t == null) { Debug.LogError(where + ": no object '" + v + "' in the file"); values.Add(null); continue; }
				object found = element == typeof(GameObject) || element == typeof(Object) ? (object)t.gameObject : t.gameObject.GetComponent(element);
				if (found == null) Debug.LogError(where + ": '" + v + "' has no " + element.Name);
				values.Add(found);
			}
			if (!isList) { SetValue(_p.m_Member, _p.m_Target, values[0]); return; }
			IList list = type.IsArray ? Array.CreateInstance(element, values.Count) : (IList)Activator.CreateInstance(type);
			for (int i = 0; i < values.Count; i++) { if (type.IsArray) list[i] = values[i]; else list.Add(values[i]); }
			SetValue(_p.m_Member, _p.m_Target, list);
		}
	}
}
