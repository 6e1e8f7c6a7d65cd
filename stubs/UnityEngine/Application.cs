// Stand-in for Unity's Application: the data folder set by the host, scene loading, platform, language, Quit and OpenURL.
using System.Globalization;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21
	}

	public enum SystemLanguage
	{
		Catalan = 5, Dutch = 9, English = 10, French = 14, German = 15, Japanese = 22, Spanish = 34, Unknown = 42
	}

	public class AsyncOperation { }

	public static class Application
	{
		internal static string s_PersistentDataPath = ".";
		internal static string s_LoadedLevelName = "";

		public static string persistentDataPath { get { return s_PersistentDataPath; } }
		public static string loadedLevelName { get { return s_LoadedLevelName; } }
		public static bool isLoadingLevel { get { return Host.IsLoading; } }
		/// <summary>
		/// Always false in this stub, whereas Unity returns true when running inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		/// <summary>
		/// Fixed at Android here, whereas Unity reports the platform the player really runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static SystemLanguage systemLanguage
		{
			get
			{
				// Read from the .NET UI culture rather than the device's language setting, as
				// Unity does; the invariant culture's code "iv" counts as English.
				switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
				{
					case "es": return SystemLanguage.Spanish;
					case "ca": return SystemLanguage.Catalan;
					case "fr": return SystemLanguage.French;
					case "nl": return SystemLanguage.Dutch;
					case "de": return SystemLanguage.German;
					case "ja": return SystemLanguage.Japanese;
					case "en": return SystemLanguage.English;
					case "iv": return SystemLanguage.English;
					default: return SystemLanguage.Unknown;
				}
			}
		}

		public static void LoadLevel(string _name) { Host.RequestLoad(_name, false); }
		public static AsyncOperation LoadLevelAsync(string _name)
		{
			Host.RequestLoad(_name, true);
			return new AsyncOperation();
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.Quit();
		}

		/// <summary>
		/// Only logs the address in this stub, whereas Unity opens it on the device.
		/// </summary>
		public static void OpenURL(string _url) { Debug.Log("Application.OpenURL: " + _url); }

		public static void CaptureScreenshot(string _filename)
		{
			// There is no renderer: the screenshot is a blank image of the screen's size.
			string path = System.IO.Path.IsPathRooted(_filename) ? _filename : System.IO.Path.Combine(persistentDataPath, _filename);
			System.IO.File.WriteAllBytes(path, Texture2D.BlankPng(Screen.width, Screen.height));
			Debug.Log("Application.CaptureScreenshot: " + path);
		}
	}

	public static class Time
	{
		static float s_TimeScale = 1.0f;
		public static float deltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float fixedDeltaTime { get; set; } = Host.FRAME_TIME;
		public static float timeScale { get { return s_TimeScale; } set { s_TimeScale = value; } }
		public static int frameCount { get; private set; }

		internal static void Reset()
		{
			s_TimeScale = 1.0f;
			deltaTime = 0.0f;
			time = 0.0f;
			realtimeSinceStartup = 0.0f;
			frameCount = 0;
		}

		internal static void Advance(float _frameTime)
		{
			deltaTime = _frameTime * s_TimeScale;
			time += deltaTime;
			realtimeSinceStartup += _frameTime;
			frameCount++;
		}
	}

	public static class Debug
	{
		internal static bool s_IsDebugBuild;
		public static bool isDebugBuild { get { return s_IsDebugBuild; } }

		/// <summary>Where the log lines go; the host may point it elsewhere.</summary>
		public static System.Action<string> LogHandler = System.Console.WriteLine;

		public static void Log(object _message) { LogHandler(Format(_message)); }
		public static void LogWarning(object _message) { LogHandler("Warning: " + Format(_message)); }
		public static void LogError(object _message) { LogHandler("Error: " + Format(_message)); }
		/// <summary>
		/// Break and the Draw calls do nothing here, whereas in Unity Break pauses the editor and
		/// the Draw calls draw lines in the Scene view.
		/// </summary>
		public static void Break() { }
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color, float _duration) { }
		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color) { }
		public static void DrawRay(Vector3 _start, Vector3 _dir, Color _color, float _duration) { }

		/// <summary>
		/// Newlines become " | ", so each message stays on one log line, unlike Unity, which keeps
		/// multi-line messages.
		/// </summary>
		static string Format(object _message) { return (_message == null ? "Null" : _message.ToString()).Replace("\n", " | "); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}

	public enum DeviceType { Handheld = 1 }

	public static class SystemInfo
	{
		public static DeviceType deviceType { get { return DeviceType.Handheld; } }
		public static string deviceModel { get { return "Stand-in Phone"; } }
		public static string deviceName { get { return "stand-in"; } }
		public static string operatingSystem { get { return "Android OS (stand-in)"; } }
		/// <summary>The stand-in device's graphics name; a test may set it to try the device branches.</summary>
		public static string graphicsDeviceName { get; set; } = "Stand-in GPU";
		public static string graphicsDeviceVendor { get { return "Stand-in"; } }
		public static string graphicsDeviceVersion { get { return "OpenGL ES 2.0"; } }
		public static int graphicsDeviceID { get { return 0; } }
		public static int graphicsDeviceVendorID { get { return 0; } }
		public static string deviceUniqueIdentifier
		{
			get
			{
				// A SHA-1 hash of the machine name, so it repeats on every run on one machine,
				// whereas Unity takes the device's own identifier.
				byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(System.Environment.MachineName));
				return System.Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class QualitySettings
	{
		public static int currentLevel { get; private set; }
		public static void SetQualityLevel(int _index, bool _applyExpensiveChanges)
		{
			currentLevel = _index;
			Debug.Log("QualitySettings.SetQualityLevel: " + _index);
		}
	}

	public static class RenderSettings
	{
		public static bool fog { get; set; } = true;
	}
}
