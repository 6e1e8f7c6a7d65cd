using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets a fresh engine, its own persistentDataPath and the log lines it printed.</summary>
public abstract class GameTest : IDisposable
{
	protected readonly string m_DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly List<string> m_Log = new List<string>();
	protected Player m_Player;

	protected GameTest()
	{
		ResetPlugins();
		Debug.LogHandler = m_Log.Add;
		m_Player = new Player(m_DataPath, false);
	}

	public void Dispose()
	{
		Debug.LogHandler = Console.WriteLine;
		try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
	}

	/// <summary>The plug-ins keep static state, as on a device; each test starts them anew.</summary>
	static void ResetPlugins()
	{
		const BindingFlags STATIC = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
		foreach (FieldInfo f in typeof(GoogleIABManager).GetFields(STATIC))
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
		typeof(PlayGameServices).GetField("mSignedIn", STATIC).SetValue(null, false);
		((IList)typeof(PlayGameServices).GetField("mUnlocked", STATIC).GetValue(null)).Clear();
	}

	/// <summary>Boots as the start does and runs until the title screen is up (the expansion file placed first).</summary>
	protected void BootToTitle()
	{
		Directory.CreateDirectory(Path.Combine(m_DataPath, "obb"));
		File.WriteAllText(Path.Combine(m_DataPath, "obb", "main.1.com.game.android.obb"), "obb");
		m_Player.Boot();
		Run("wait 1");
		Assert.Equal("SplashScreen", Application.loadedLevelName);
	}

	protected PlayerControl Shiny { get { return World.Instance.GetPlayerScript(); } }

	/// <summary>Boots to the title, loads the level as the menu does and waits until the player is launched.</summary>
	protected void StartLevel(string _level, bool _development = false)
	{
		if (_development) m_Player = new Player(m_DataPath, true);
		BootToTitle();
		GlobalManager.Instance.LoadLevel(_level);
		Run("wait 7");
		Assert.Equal(_level, Application.loadedLevelName);
	}

	/// <summary>Taps the screen where the main camera shows the world point.</summary>
	protected void TapWorld(Vector3 _position)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(_position);
		m_Player.Tap(screen.x, screen.y);
	}

	protected void Run(params string[] _commands)
	{
		foreach (string c in _commands) m_Player.Execute(c);
	}

	protected bool Logged(string _text) { return m_Log.Exists(l => l.Contains(_text)); }
}
