// Stand-in for Unity's PlayerPrefs: a real store, kept in a file in Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FILE_NAME = "PlayerPrefs.txt";
		static readonly Dictionary<string, string> s_Values = new Dictionary<string, string>();

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, FILE_NAME); } }

		internal static void Reload()
		{
			s_Values.Clear();
			if (!File.Exists(FilePath)) return;
			foreach (string line in File.ReadAllLines(FilePath))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) s_Values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}

		/// <summary>
		/// This runs on every Set and Delete and writes the whole store to the file at once, while
		/// Unity keeps changes in memory until PlayerPrefs.Save is called or the application quits.
		/// </summary>
		static void Write()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, string> kv in s_Values) lines.Add(Escape(kv.Key) + "\t" + Escape(kv.Value));
			File.WriteAllLines(FilePath, lines);
		}

		static string Escape(string _s) { return _s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string _s) { return _s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static bool HasKey(string _key) { return s_Values.ContainsKey(_key); }
		public static void DeleteKey(string _key) { if (s_Values.Remove(_key)) Write(); }
		public static void DeleteAll() { s_Values.Clear(); Write(); }

		public static int GetInt(string _key, int _default)
		{
			string v; int i;
			return s_Values.TryGetValue(_key, out v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? i : _default;
		}
		public static string GetString(string _key) { return GetString(_key, ""); }
		public static string GetString(string _key, string _default) { string v; return s_Values.TryGetValue(_key, out v) ? v : _default; }

		public static void SetInt(string _key, int _value) { s_Values[_key] = _value.ToString(CultureInfo.InvariantCulture); Write(); }
		public static void SetString(string _key, string _value) { s_Values[_key] = _value ?? ""; Write(); }
	}
}
