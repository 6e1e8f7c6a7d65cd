// Stand-in for Unity's immediate GUI (OnGUI), GUIText and Gizmos: Label and Button record what was drawn in the
// frame; a Button returns true in the frame after the host clicks its text. Gizmos draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUISkin : Object { }

	public class GUIText : Behaviour
	{
		public string text { get; set; } = "";
		/// <summary>As in Unity, the font's material when none was set.</summary>
		public Material material { get; set; } = new Material();
		public Vector2 pixelOffset { get; set; }
	}

	public static class GUI
	{
		static List<string> s_Drawing = new List<string>();
		static string s_Click;
		/// <summary>The texts drawn by OnGUI in the last frame (buttons in brackets).</summary>
		public static IReadOnlyList<string> Drawn { get; private set; } = new List<string>();

		public static GUISkin skin { get; set; }

		/// <summary>The host clicks the OnGUI button with this text: it answers true in the next frame's OnGUI.</summary>
		public static void Click(string _text) { s_Click = _text; }

		internal static void Reset() { s_Drawing = new List<string>(); Drawn = new List<string>(); s_Click = null; }
		internal static void BeginFrame() { s_Drawing = new List<string>(); }
		internal static void EndFrame()
		{
			Drawn = s_Drawing;
			s_Click = null;
		}

		public static void Label(Rect _position, string _text) { s_Drawing.Add(_text); }
		public static bool Button(Rect _position, string _text)
		{
			s_Drawing.Add("[" + _text + "]");
			return s_Click == _text;
		}
		public static void DrawTexture(Rect _position, Texture _image) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawCube(Vector3 _center, Vector3 _size) { }
		public static void DrawWireCube(Vector3 _center, Vector3 _size) { }
		public static void DrawSphere(Vector3 _center, float _radius) { }
		public static void DrawWireSphere(Vector3 _center, float _radius) { }
		public static void DrawLine(Vector3 _from, Vector3 _to) { }
		public static void DrawIcon(Vector3 _center, string _name, bool _allowScaling) { }
	}
}
