// Stand-in for Unity's Input: keys, gamepad buttons and axes, and touches, all set by the host for the current frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3 }

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Keys = new HashSet<KeyCode>(), s_LastKeys = new HashSet<KeyCode>();
		static readonly HashSet<string> s_Buttons = new HashSet<string>(), s_LastButtons = new HashSet<string>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Touch[] s_Touches = new Touch[0];
		static string[] s_Joysticks = new string[0];

		public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
		public static int touchCount { get { return s_Touches.Length; } }
		public static Touch GetTouch(int _index) { return s_Touches[_index]; }

		public static bool GetKey(KeyCode _key) { return s_Keys.Contains(_key); }
		public static bool GetKeyDown(KeyCode _key) { return s_Keys.Contains(_key) && !s_LastKeys.Contains(_key); }
		public static bool GetKeyUp(KeyCode _key) { return !s_Keys.Contains(_key) && s_LastKeys.Contains(_key); }

		/// <summary>
		/// A button name that was never set just reads false here, whereas Unity throws an
		/// ArgumentException for a button not set up in its Input Manager.
		/// </summary>
		public static bool GetButton(string _name) { return s_Buttons.Contains(_name); }
		public static bool GetButtonDown(string _name) { return s_Buttons.Contains(_name) && !s_LastButtons.Contains(_name); }
		public static bool GetButtonUp(string _name) { return !s_Buttons.Contains(_name) && s_LastButtons.Contains(_name); }
		/// <summary>
		/// An axis that was never set reads 0 here, unlike Unity, which throws an ArgumentException
		/// for an axis not set up.
		/// </summary>
		public static float GetAxis(string _name) { float v; return s_Axes.TryGetValue(_name, out v) ? v : 0.0f; }
		public static string[] GetJoystickNames() { return (string[])s_Joysticks.Clone(); }

		// ---- What the host sets for the current frame --------------------------------------------------

		public static void SetTouches(params Touch[] _touches) { s_Touches = _touches ?? new Touch[0]; }
		public static void SetKey(KeyCode _key, bool _down) { if (_down) s_Keys.Add(_key); else s_Keys.Remove(_key); }
		public static void SetButton(string _name, bool _down) { if (_down) s_Buttons.Add(_name); else s_Buttons.Remove(_name); }
		public static void SetAxis(string _name, float _value) { s_Axes[_name] = _value; }
		public static void SetJoystickNames(params string[] _names) { s_Joysticks = _names ?? new string[0]; }

		internal static void EndFrame()
		{
			s_LastKeys.Clear();
			s_LastKeys.UnionWith(s_Keys);
			s_LastButtons.Clear();
			s_LastButtons.UnionWith(s_Buttons);
		}

		internal static void Reset()
		{
			s_Keys.Clear(); s_LastKeys.Clear(); s_Buttons.Clear(); s_LastButtons.Clear(); s_Axes.Clear();
			s_Touches = new Touch[0];
			s_Joysticks = new string[0];
		}
	}
}
