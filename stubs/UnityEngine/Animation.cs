// Stand-in for Unity's legacy Animation: clips and their states (playing, time advancing by deltaTime, queues);
// a clip's animation events are data of the clip and are sent to the object when the clip's time passes them.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Additive = 1 }

	public class AnimationEvent
	{
		public string functionName;
		public float time;
		public string stringParameter;
		public float? floatParameter;
	}

	public class AnimationClip : Object
	{
		public float length { get; set; } = 1.0f;
		public WrapMode wrapMode { get; set; }
		internal List<AnimationEvent> m_Events = new List<AnimationEvent>();

		/// <summary>Reads a clip as the scene and prefab files give it: "name [length] [Function@time | Function(arg)@time ...]".</summary>
		internal static AnimationClip Parse(string _spec)
		{
			string[] parts = _spec.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
			AnimationClip clip = new AnimationClip { name = parts[0] };
			foreach (string p in parts.Skip(1))
			{
				float len;
				int at = p.LastIndexOf('@');
				if (at < 0 && float.TryParse(p, NumberStyles.Float, CultureInfo.InvariantCulture, out len)) { clip.length = len; continue; }
				if (at < 0) { clip.wrapMode = (WrapMode)System.Enum.Parse(typeof(WrapMode), p); continue; }
				AnimationEvent e = new AnimationEvent { functionName = p.Substring(0, at), time = float.Parse(p.Substring(at + 1), CultureInfo.InvariantCulture) };
				int open = e.functionName.IndexOf('(');
				if (open > 0)
				{
					string arg = e.functionName.Substring(open + 1).TrimEnd(')');
					e.functionName = e.functionName.Substring(0, open);
					float f;
					if (float.TryParse(arg, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) e.floatParameter = f;
					else e.stringParameter = arg;
				}
				clip.m_Events.Add(e);
			}
			return clip;
		}
	}

	public class AnimationState
	{
		internal Animation m_Animation;
		internal bool m_Enabled;
		public AnimationClip clip { get; internal set; }
		public string name { get; set; }
		public float time { get; set; }
		public float speed { get; set; } = 1.0f;
		public int layer { get; set; }
		public WrapMode wrapMode { get; set; }
		public AnimationBlendMode blendMode { get; set; }
		public float length { get { return clip.length; } }
		public float normalizedTime { get { return time / length; } set { time = value * length; } }
		/// <summary>
		/// Ignored here, where Unity limits the state to that branch.
		/// </summary>
		public void AddMixingTransform(Transform _mix) { }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		Dictionary<string, AnimationState> m_States;
		readonly List<string> m_Queue = new List<string>();

		Dictionary<string, AnimationState> States
		{
			get
			{
				if (m_States == null)
				{
					m_States = new Dictionary<string, AnimationState>();
					foreach (AnimationClip c in clips.Concat(new[] { clip }))
						if (c != null && !m_States.ContainsKey(c.name))
							m_States[c.name] = new AnimationState { m_Animation = this, clip = c, name = c.name, wrapMode = c.wrapMode != WrapMode.Default ? c.wrapMode : wrapMode };
				}
				return m_States;
			}
		}

		public AnimationState this[string _name] { get { AnimationState s; return States.TryGetValue(_name, out s) ? s : null; } }
		public int GetClipCount() { return States.Count; }
		public IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }
		public bool isPlaying { get { return States.Values.Any(s => s.m_Enabled); } }
		public bool IsPlaying(string _name) { AnimationState s = this[_name]; return s != null && s.m_Enabled; }

		public bool Play() { return clip != null && Play(clip.name, PlayMode.StopSameLayer); }
		public bool Play(string _name) { return Play(_name, PlayMode.StopSameLayer); }
		public bool Play(string _name, PlayMode _mode)
		{
			AnimationState s = this[_name];
			if (s == null)
			{
				Debug.LogWarning("The animation state " + _name + " could not be played because it couldn't be found! (" + name + ")");
				return false;
			}
			foreach (AnimationState o in States.Values)
				if (o != s && (_mode == PlayMode.StopAll || o.layer == s.layer)) { o.m_Enabled = false; o.time = 0.0f; }
			if (!s.m_Enabled) s.time = 0.0f;
			s.m_Enabled = true;
			m_Queue.RemoveAll(q => _mode == PlayMode.StopAll || this[q].layer == s.layer);
			return true;
		}

		/// <summary>
		/// No blending: a cross-fade switches to the clip at once.
		/// </summary>
		public void CrossFade(string _name) { Play(_name); }
		public void CrossFade(string _name, float _fadeLength) { Play(_name); }

		public AnimationState PlayQueued(string _name) { return PlayQueued(_name, QueueMode.CompleteOthers); }
		public AnimationState PlayQueued(string _name, QueueMode _queue)
		{
			AnimationState s = this[_name];
			if (s == null) return null;
			if (_queue == QueueMode.PlayNow || !LayerPlaying(s.layer)) Play(_name);
			else m_Queue.Add(_name);
			return s;
		}
		public AnimationState CrossFadeQueued(string _name) { return PlayQueued(_name); }

		bool LayerPlaying(int _layer) { return States.Values.Any(o => o.m_Enabled && o.layer == _layer); }

		public void Stop() { foreach (AnimationState s in States.Values) { s.m_Enabled = false; s.time = 0.0f; } m_Queue.Clear(); }
		public void Rewind() { foreach (AnimationState s in States.Values) s.time = 0.0f; }

		internal override void OnEngineEnable()
		{
			if (playAutomatically && clip != null && !isPlaying) Play();
		}

		internal override void EngineUpdate()
		{
			HashSet<int> ended = new HashSet<int>();
			foreach (AnimationState s in States.Values.ToArray())
			{
				if (!s.m_Enabled) continue;
				float from = s.time;
				s.time += Time.deltaTime * s.speed;
				float len = s.length;
				WrapMode mode = s.wrapMode;
				if (s.time >= len && mode == WrapMode.Loop && len > 0.0f)
				{
					FireEvents(s, from, len + 1e-4f);
					s.time %= len;
					from = -1e-4f;
				}
				else if (s.time >= len && mode != WrapMode.ClampForever && mode != WrapMode.PingPong)
				{
					FireEvents(s, from, len + 1e-4f);
					s.m_Enabled = false;
					s.time = 0.0f;
					ended.Add(s.layer);
					continue;
				}
				// PingPong clamps at the end here instead of playing back as in Unity.
				if (s.time > len) s.time = len;
				FireEvents(s, from, s.time);
				if (m_Destroyed || !gameObject.activeInHierarchy) return;
			}
			foreach (int layer in ended)
			{
				string next = m_Queue.FirstOrDefault(q => this[q].layer == layer);
				if (next == null || LayerPlaying(layer)) continue;
				m_Queue.Remove(next);
				List<string> rest = new List<string>(m_Queue);
				Play(next);
				m_Queue.Clear();
				m_Queue.AddRange(rest);
			}
		}

		void FireEvents(AnimationState _state, float _from, float _to)
		{
			foreach (AnimationEvent e in _state.clip.m_Events)
			{
				if (!(e.time > _from && e.time <= _to) && !(_from <= 0.0f && e.time == 0.0f && _to > 0.0f)) continue;
				object arg = e.stringParameter != null ? e.stringParameter : e.floatParameter.HasValue ? (object)e.floatParameter.Value : null;
				gameObject.SendMessage(e.functionName, arg, SendMessageOptions.RequireReceiver);
			}
		}
	}
}
