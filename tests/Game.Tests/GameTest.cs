using System;
using System.Collections.Generic;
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
		Debug.LogHandler = m_Log.Add;
		m_Player = new Player(m_DataPath, false);
	}

	public void Dispose()
	{
		Debug.LogHandler = Console.WriteLine;
		try { Directory.Delete(m_DataPath, true); } catch (IOException) { }
	}

	protected void Run(params string[] _commands)
	{
		foreach (string c in _commands) m_Player.Execute(c);
	}

	protected bool Logged(string _text) { return m_Log.Exists(l => l.Contains(_text)); }
}
