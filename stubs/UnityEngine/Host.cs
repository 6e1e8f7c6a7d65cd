// The engine's own loop, as Unity's player runs it: the object registry, the script messages of each frame,
// destroys and scene loads. The host program (player/) calls Host.RunFrame once a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		/// <summary>
		/// Every frame here lasts exactly this much game time, whereas Unity's deltaTime follows
		/// the real time each frame took.
		/// </summary>
		public const float FRAME_TIME = 1.0f / 30.0f;

		static readonly List<GameObject> s_Objects = new List<GameObject>();
		static readonly List<KeyValuePair<Object, float>> s_Destroys = new List<KeyValuePair<Object, float>>();
		static string s_PendingLevel;
		static int s_PendingFrames;
		static float s_FixedTime;

		/// <summary>Builds the named scene's objects; registered by the host. Returns false when the scene has no file.</summary>
		public static Func<string, bool> SceneLoader;
		/// <summary>True once Application.Quit or the host ended the run.</summary>
		public static bool QuitRequested { get; private set; }

		/// <summary>Ends the run: the live scripts get OnApplicationQuit first, as Unity sends it before the player quits.</summary>
		public static void Quit()
		{
			if (QuitRequested) return;
			QuitRequested = true;
			Broadcast("OnApplicationQuit");
		}

		/// <summary>Starts a fresh engine: no objects, time at 0, the data folder and the development-build switch set.</summary>
		public static void Reset(string _persistentDataPath, bool _development)
		{
			foreach (GameObject go in s_Objects.ToArray())
			{
				foreach (Component c in go.m_Components) c.m_Destroyed = true;
				go.m_Destroyed = true;
			}
			s_Objects.Clear();
			s_Destroys.Clear();
			s_PendingLevel = null;
			s_FixedTime = 0.0f;
			QuitRequested = false;
			Application.s_PersistentDataPath = _persistentDataPath;
			Application.s_LoadedLevelName = "";
			Debug.s_IsDebugBuild = _development;
			Time.Reset();
			Input.Reset();
			GUI.Reset();
			PlayerPrefs.Reload();
		}

		internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(go => !go.m_Destroyed && !go.m_Loading).ToArray(); }

		internal static void Register(GameObject _go) { s_Objects.Add(_go); }

		public static Type FindType(string _name)
		{
			if (s_Types == null)
			{
				s_Types = new Dictionary<string, Type>();
				foreach (string n in new[] { "UnityEngine", "Plugins", "Assembly-CSharp" })
				{
					Assembly a;
					try { a = Assembly.Load(n); }
					catch (System.IO.IOException) { continue; }
					foreach (Type t in a.GetTypes())
						if (!t.IsNested && (t.Namespace == null || t.Namespace == "UnityEngine")) s_Types[t.Name] = t;
				}
			}
			Type found;
			return s_Types.TryGetValue(_name, out found) ? found : null;
		}
		static Dictionary<string, Type> s_Types;

		// ---- Activation -------------------------------------------------------------------------------

		internal static void Activate(GameObject _go)
		{
			if (_go.m_IsAsset || _go.m_Loading || _go.m_Destroyed) return;
			bool now = _go.activeInHierarchy;
			if (now != _go.m_WasActive)
			{
				_go.m_WasActive = now;
				foreach (Component c in _go.m_Components.ToArray())
				{
					if (now) Wake(c);
					else Sleep(c);
				}
			}
			foreach (Transform child in _go.transform.m_Children.ToArray()) Activate(child.gameObject);
		}

		internal static void AwakeComponent(Component _c)
		{
			GameObject go = _c.m_GameObject;
			if (go.m_IsAsset || go.m_Loading || !go.activeInHierarchy) return;
			go.m_WasActive = true;
			Wake(_c);
		}

		static void Wake(Component _c)
		{
			if (_c.m_Destroyed) return;
			if (!_c.m_Awoken)
			{
				_c.m_Awoken = true;
				Messages.Invoke(_c, "Awake", null);
			}
			Behaviour b = _c as Behaviour;
			if (b == null) { if (_c.m_GameObject.activeInHierarchy) _c.OnEngineEnable(); return; }
			if (!b.m_Enabled || b.m_EnabledCalled || _c.m_Destroyed || !_c.m_GameObject.activeInHierarchy) return;
			b.m_EnabledCalled = true;
			_c.OnEngineEnable();
			Messages.Invoke(_c, "OnEnable", null);
		}

		static void Sleep(Component _c)
		{
			Behaviour b = _c as Behaviour;
			if (b == null || !b.m_EnabledCalled) return;
			b.m_EnabledCalled = false;
			Messages.Invoke(_c, "OnDisable", null);
		}

		internal static void RefreshEnabled(Behaviour _b)
		{
			GameObject go = _b.m_GameObject;
			if (go == null || go.m_IsAsset || go.m_Loading || !go.activeInHierarchy) return;
			if (_b.m_Enabled) Wake(_b);
			else Sleep(_b);
		}

		/// <summary>Ends the loading state of freshly built objects and wakes those that are active.</summary>
		internal static void FinishLoading(IEnumerable<GameObject> _objects)
		{
			GameObject[] all = _objects.ToArray();
			foreach (GameObject go in all) go.m_Loading = false;
			foreach (GameObject go in all)
				if (go.transform.parent == null || !all.Contains(go.transform.parent.gameObject)) Activate(go);
		}

		// ---- Destroy -----------------------------------------------------------------------------------

		internal static void ScheduleDestroy(Object _obj, float _delay) { s_Destroys.Add(new KeyValuePair<Object, float>(_obj, Time.time + _delay)); }

		internal static void DestroyNow(Object _obj)
		{
			if (_obj.m_Destroyed) return;
			GameObject go = _obj as GameObject;
			if (go != null)
			{
				// An asset is left alone here without a word, whereas Unity also refuses to
				// destroy it but logs an error that destroying assets is not permitted.
				if (go.m_IsAsset) return;
				go.m_ActiveSelf = false;
				Activate(go);
				MarkDestroyed(go);
				if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
				return;
			}
			Component c = _obj as Component;
			if (c != null)
			{
				if (c is Transform) { DestroyNow(c.m_GameObject); return; }
				if (c.m_GameObject.m_IsAsset) return;
				Sleep(c);
				if (c is MonoBehaviour && c.m_Awoken) Messages.Invoke(c, "OnDestroy", null);
				c.m_Destroyed = true;
				c.m_GameObject.m_Components.Remove(c);
				return;
			}
			_obj.m_Destroyed = true;
		}

		static void MarkDestroyed(GameObject _go)
		{
			foreach (Transform child in _go.transform.m_Children.ToArray()) MarkDestroyed(child.gameObject);
			foreach (Component c in _go.m_Components.ToArray())
			{
				if (c is MonoBehaviour && c.m_Awoken && !c.m_Destroyed) Messages.Invoke(c, "OnDestroy", null);
				c.m_Destroyed = true;
			}
			_go.m_Destroyed = true;
			s_Objects.Remove(_go);
		}

		// ---- Scenes ------------------------------------------------------------------------------------

		internal static void RequestLoad(string _name, bool _async)
		{
			s_PendingLevel = _name;
			// An async load here waits exactly one extra frame, whereas in Unity it takes as many
			// frames as the loading needs.
			s_PendingFrames = _async ? 1 : 0;
		}

		internal static bool IsLoading { get { return s_PendingLevel != null; } }

		/// <summary>Destroys every object not kept by DontDestroyOnLoad and builds the named scene now.</summary>
		public static void LoadSceneNow(string _name)
		{
			s_PendingLevel = null;
			foreach (GameObject go in s_Objects.ToArray())
				if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
			Application.s_LoadedLevelName = _name;
			// A scene with no file still has its objects destroyed here and is left empty; Unity
			// instead logs an error and keeps the current scene.
			bool found = SceneLoader != null && SceneLoader(_name);
			if (!found) Debug.Log("Scene '" + _name + "' has no file: the scene is left empty.");
		}

		// ---- The frame ---------------------------------------------------------------------------------

		/// <summary>Runs one frame of 1/30 s as Unity's player does.</summary>
		public static void RunFrame()
		{
			Time.Advance(FRAME_TIME);
			RunStarts();
			s_FixedTime += Time.deltaTime;
			while (s_FixedTime >= Time.fixedDeltaTime - 1e-6f)
			{
				s_FixedTime -= Time.fixedDeltaTime;
				Broadcast("FixedUpdate");
				Physics.SendCollisions();
			}
			Broadcast("Update");
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components.ToArray())
						if (!c.m_Destroyed && !(c is MonoBehaviour) && (!(c is Behaviour) || ((Behaviour)c).m_Enabled)) Guard(c.EngineUpdate);
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			// OnGUI runs once a frame here, whereas Unity calls it at least twice a frame (layout
			// and repaint) and again for input events.
			Broadcast("OnGUI");
			GUI.EndFrame();
			RunDestroys();
			if (s_PendingLevel != null)
			{
				if (s_PendingFrames > 0) s_PendingFrames--;
				else LoadSceneNow(s_PendingLevel);
			}
			Input.EndFrame();
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 10; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in Live())
				{
					if (mb.m_Started || !mb.m_Awoken) continue;
					mb.m_Started = true;
					any = true;
					Messages.Invoke(mb, "Start", null);
				}
				if (!any) break;
			}
		}

		static IEnumerable<MonoBehaviour> Live()
		{
			List<MonoBehaviour> live = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (c is MonoBehaviour mb && mb.m_Enabled && !mb.m_Destroyed) live.Add(mb);
			return live;
		}

		static void Broadcast(string _message)
		{
			foreach (MonoBehaviour mb in Live())
				if (mb.m_Started && !mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy) Messages.Invoke(mb, _message, null);
		}

		static void RunDestroys()
		{
			KeyValuePair<Object, float>[] due = s_Destroys.Where(d => d.Value <= Time.time).ToArray();
			foreach (var d in due)
			{
				s_Destroys.Remove(d);
				DestroyNow(d.Key);
			}
		}

		internal static void Guard(Action _action)
		{
			try { _action(); }
			catch (Exception e) { Messages.LogException(e); }
		}
	}

	/// <summary>Calls script methods by name, as Unity's messages and SendMessage do.</summary>
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> s_Cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static MethodInfo[] Find(Type _type, string _name)
		{
			MethodInfo[] found;
			if (s_Cache.TryGetValue((_type, _name), out found)) return found;
			List<MethodInfo> list = new List<MethodInfo>();
			for (Type t = _type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(FLAGS | BindingFlags.DeclaredOnly))
					if (m.Name == _name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
						list.Add(m);
			found = list.ToArray();
			s_Cache[(_type, _name)] = found;
			return found;
		}

		internal static bool Has(Component _target, string _name) { return Find(_target.GetType(), _name).Length > 0; }

		/// <summary>Returns whether a receiver was found. A receiver with no parameter takes a message sent with an argument.</summary>
		internal static bool Invoke(Component _target, string _name, object _value)
		{
			MethodInfo[] methods = Find(_target.GetType(), _name);
			if (methods.Length == 0) return false;
			MethodInfo chosen = null;
			if (_value != null)
				chosen = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(_value));
			if (chosen == null) chosen = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (chosen == null && _value == null)
				chosen = methods.FirstOrDefault(m => !m.GetParameters()[0].ParameterType.IsValueType);
			if (chosen == null && _value != null)
				chosen = methods.FirstOrDefault(m => IsConvertible(_value, m.GetParameters()[0].ParameterType));
			if (chosen == null) return false;
			object[] args = chosen.GetParameters().Length == 0 ? null : new[] { Convert(_value, chosen.GetParameters()[0].ParameterType) };
			try
			{
				chosen.Invoke(_target, args);
			}
			catch (TargetInvocationException e)
			{
				LogException(e.InnerException ?? e);
			}
			return true;
		}

		static bool IsConvertible(object _value, Type _type)
		{
			return _value is IConvertible && (_type.IsPrimitive || _type == typeof(string));
		}

		static object Convert(object _value, Type _type)
		{
			if (_value == null || _type.IsInstanceOfType(_value)) return _value;
			return System.Convert.ChangeType(_value, _type, System.Globalization.CultureInfo.InvariantCulture);
		}

		internal static void LogException(Exception _e)
		{
			// Only the first stack frame is logged here, whereas Unity logs an uncaught exception
			// with its full stack trace.
			string where = _e.StackTrace == null ? "" : _e.StackTrace.Split('\n')[0].Trim();
			Debug.LogError(_e.GetType().Name + ": " + _e.Message + " " + where);
		}
	}
}
