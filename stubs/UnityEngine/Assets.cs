// Stand-ins for Unity's asset types (missing art: blank placeholders) and Resources.Load.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; } = "";
	}

	public class Texture : Object
	{
		public int width { get; set; } = 64;
		public int height { get; set; } = 64;
	}

	public class Texture2D : Texture
	{
		/// <summary>A blank PNG of the given size, for screenshots (there is no renderer).</summary>
		internal static byte[] BlankPng(int _width, int _height)
		{
			using (MemoryStream ms = new MemoryStream())
			using (BinaryWriter w = new BinaryWriter(ms))
			{
				w.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
				byte[] ihdr = new byte[13];
				WriteBE(ihdr, 0, _width); WriteBE(ihdr, 4, _height);
				ihdr[8] = 8; ihdr[9] = 0;
				Chunk(w, "IHDR", ihdr);
				byte[] raw = new byte[(_width + 1) * _height];
				using (MemoryStream z = new MemoryStream())
				{
					using (System.IO.Compression.ZLibStream zs = new System.IO.Compression.ZLibStream(z, System.IO.Compression.CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
					Chunk(w, "IDAT", z.ToArray());
				}
				Chunk(w, "IEND", new byte[0]);
				return ms.ToArray();
			}
		}

		static void WriteBE(byte[] _b, int _at, int _v) { _b[_at] = (byte)(_v >> 24); _b[_at + 1] = (byte)(_v >> 16); _b[_at + 2] = (byte)(_v >> 8); _b[_at + 3] = (byte)_v; }

		static uint Crc32(byte[] _data)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in _data)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return ~crc;
		}

		static void Chunk(BinaryWriter _w, string _type, byte[] _data)
		{
			byte[] len = new byte[4]; WriteBE(len, 0, _data.Length);
			_w.Write(len);
			byte[] typed = new byte[4 + _data.Length];
			System.Text.Encoding.ASCII.GetBytes(_type).CopyTo(typed, 0);
			_data.CopyTo(typed, 4);
			_w.Write(typed);
			byte[] crc = new byte[4]; WriteBE(crc, 0, (int)Crc32(typed));
			_w.Write(crc);
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Color GetColor(string _property) { Color c; return m_Colors.TryGetValue(_property, out c) ? c : Color.white; }
		public void SetColor(string _property, Color _color) { m_Colors[_property] = _color; }
		/// <summary>
		/// Ignored in this stub, whereas Unity sets the texture's offset.
		/// </summary>
		public void SetTextureOffset(string _property, Vector2 _offset) { }
	}

	public class AudioClip : Object
	{
		public float length { get; set; } = 1.0f;
		/// <summary>
		/// Always true here, whereas Unity reports whether the clip's data is ready.
		/// </summary>
		public bool isReadyToPlay { get { return true; } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

		/// <summary>The folder that holds the game's Resources (src/Resources, copied beside the program).</summary>
		public static string RootPath = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Untyped: the asset at the path; missing art under Textures/ (Materials/) is a blank texture (material), as the asset there would be.</summary>
		public static Object Load(string _path) { return Load(_path, _path.StartsWith("Textures/") ? typeof(Texture2D) : _path.StartsWith("Materials/") ? typeof(Material) : typeof(GameObject)); }

		public static Object Load(string _path, Type _type)
		{
			string key = _type.Name + ":" + _path;
			Object found;
			if (s_Loaded.TryGetValue(key, out found)) return found;
			string file = Path.Combine(RootPath, _path);
			string last = _path.Substring(_path.LastIndexOf('/') + 1);
			if (_type == typeof(TextAsset) || (_type == typeof(Object) && File.Exists(file + ".txt")))
			{
				if (File.Exists(file + ".txt")) found = new TextAsset { name = last, text = File.ReadAllText(file + ".txt") };
			}
			else if ((_type == typeof(GameObject) || _type == typeof(Object)) && File.Exists(file + ".prefab"))
			{
				found = SceneFile.LoadPrefab(file + ".prefab");
			}
			// Where nothing is found, this stub returns a blank placeholder and caches it, whereas
			// Unity's Resources.Load returns null for a missing asset.
			if (found == null) found = Placeholder(_type, last);
			s_Loaded[key] = found;
			return found;
		}

		/// <summary>A blank asset of the asked type, named after the path's last part (missing art).</summary>
		internal static Object Placeholder(Type _type, string _name)
		{
			if (_type == typeof(Object) || _type == typeof(GameObject)) return new GameObject(_name, true);
			if (typeof(Component).IsAssignableFrom(_type)) return new GameObject(_name, true).AddComponentInternal(_type);
			Object o = (Object)Activator.CreateInstance(_type, true);
			o.name = _name;
			return o;
		}

		internal static IEnumerable<GameObject> LoadedAssets()
		{
			foreach (Object o in s_Loaded.Values) if (o is GameObject go) yield return go;
		}

		/// <summary>
		/// Frees nothing in this stub, and every asset Load returned stays cached, whereas Unity
		/// unloads the assets that nothing references.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}
}
