// The start: plays the host's part that Unity's player has. It points persistentDataPath at the data folder,
// registers the scene loader, loads the boot scene and runs frames of 1/30 s while it reads commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class Player
{
	public const string BOOT_SCENE = "Boot";

	/// <summary>Where the scene files are: player/Scenes, copied beside the program.</summary>
	public static string ScenesPath = Path.Combine(AppContext.BaseDirectory, "Scenes");

	public bool Quit { get { return Host.QuitRequested; } }
	/// <summary>A development build, as the editor runs: `load` and messages other than a tap are allowed.</summary>
	readonly bool m_bDevelopment;

	public Player(string _dataPath, bool _development)
	{
		m_bDevelopment = _development;
		Directory.CreateDirectory(_dataPath);
		Host.Reset(Path.GetFullPath(_dataPath), _development);
		Host.SceneLoader = LoadScene;
	}

	/// <summary>Builds a scene from its file; a level of GlobalManager's list without a file of its own is the stand-in level.</summary>
	static bool LoadScene(string _name)
	{
		string file = Path.Combine(ScenesPath, _name + ".scene");
		if (!File.Exists(file) && GlobalManager.isLoaded && GlobalManager.Instance.GetLevels().Contains(_name))
			file = Path.Combine(ScenesPath, "Level.scene");
		if (!File.Exists(file)) return false;
		SceneFile.LoadScene(file);
		return true;
	}

	/// <summary>Loads the boot scene, as Unity loads the first scene of the build.</summary>
	public void Boot()
	{
		Host.LoadSceneNow(BOOT_SCENE);
		Frames(1);
	}

	public void Frames(int _count)
	{
		for (int i = 0; i < _count && !Quit; i++) Host.RunFrame();
	}

	public void Wait(float _seconds) { Frames(Mathf.Max(1, Mathf.RoundToInt(_seconds / Host.FRAME_TIME))); }

	static Touch MakeTouch(float _x, float _y, TouchPhase _phase, int _finger = 0)
	{
		return new Touch { fingerId = _finger, position = new Vector2(_x, _y), phase = _phase, tapCount = 1 };
	}

	public void Tap(float _x, float _y)
	{
		Input.SetTouches(MakeTouch(_x, _y, TouchPhase.Began));
		Frames(1);
		Input.SetTouches(MakeTouch(_x, _y, TouchPhase.Ended));
		Frames(1);
		Input.SetTouches();
	}

	/// <summary>Two fingers: the second begins in the frame the first ends, so that one frame holds two touches.</summary>
	public void Tap(float _x1, float _y1, float _x2, float _y2)
	{
		Input.SetTouches(MakeTouch(_x1, _y1, TouchPhase.Began));
		Frames(1);
		Input.SetTouches(MakeTouch(_x1, _y1, TouchPhase.Ended), MakeTouch(_x2, _y2, TouchPhase.Began, 1));
		Frames(1);
		Input.SetTouches(MakeTouch(_x2, _y2, TouchPhase.Ended, 1));
		Frames(1);
		Input.SetTouches();
	}

	public void Drag(float _x1, float _y1, float _x2, float _y2)
	{
		const int STEPS = 6;
		Input.SetTouches(MakeTouch(_x1, _y1, TouchPhase.Began));
		Frames(1);
		for (int i = 1; i <= STEPS; i++)
		{
			float t = i / (float)STEPS;
			Input.SetTouches(MakeTouch(Mathf.Lerp(_x1, _x2, t), Mathf.Lerp(_y1, _y2, t), TouchPhase.Moved));
			Frames(1);
		}
		Input.SetTouches(MakeTouch(_x2, _y2, TouchPhase.Ended));
		Frames(1);
		Input.SetTouches();
	}

	/// <summary>Runs one command of the input script; returns what `show` prints, else null.</summary>
	public string Execute(string _line)
	{
		string[] words = _line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return null;
		string rest = _line.Trim().Substring(words[0].Length).Trim();
		switch (words[0])
		{
			case "wait": Wait(F(words[1])); break;
			case "tap":
				if (words.Length > 4) Tap(F(words[1]), F(words[2]), F(words[3]), F(words[4]));
				else Tap(F(words[1]), F(words[2]));
				break;
			case "drag": Drag(F(words[1]), F(words[2]), F(words[3]), F(words[4])); break;
			case "key":
				KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
				Input.SetKey(key, true);
				Frames(1);
				Input.SetKey(key, false);
				Frames(1);
				break;
			case "gamepad":
				if (words[1] == "pocket") Input.SetJoystickNames("MOGA Pocket");
				else if (words[1] == "pro") Input.SetJoystickNames("MOGA Pro");
				else Input.SetJoystickNames();
				Frames(1);
				break;
			case "button":
				Input.SetButton(words[1], true);
				Frames(1);
				Input.SetButton(words[1], false);
				Frames(1);
				break;
			case "axis": Input.SetAxis(words[1], F(words[2])); break;
			case "send":
				if (!m_bDevelopment && words[2] != "OnClick")
				{
					Debug.LogWarning("send: only OnClick, a tap, without --development; " + words[2] + " not sent");
					break;
				}
				GameObject target = GameObject.Find(words[1]);
				if (target == null) Debug.LogError("send: no object '" + words[1] + "'");
				else target.SendMessage(words[2], words.Length > 3 ? string.Join(" ", words.Skip(3)) : null, SendMessageOptions.RequireReceiver);
				Frames(1);
				break;
			case "gui":
				GUI.Click(rest);
				Frames(1);
				break;
			case "load":
				if (!m_bDevelopment)
				{
					Debug.LogWarning("load: the editor's Play of a scene needs --development; " + rest + " not loaded");
					break;
				}
				Application.LoadLevel(rest);
				Frames(1);
				break;
			case "show": return Show(words.Length > 1 ? rest : null);
			case "quit": Host.Quit(); break;
			default: Debug.LogError("unknown command: " + _line); break;
		}
		return null;
	}

	static float F(string _s) { return float.Parse(_s, CultureInfo.InvariantCulture); }

	static string Show(string _object)
	{
		if (_object == null)
		{
			string roots = string.Join(", ", UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>()
				.Where(t => t.parent == null).Select(t => t.name));
			return "scene " + Application.loadedLevelName + ": " + roots + "\ngui: " + string.Join(" ", GUI.Drawn);
		}
		GameObject go = GameObject.Find(_object);
		if (go == null) return _object + ": not found (or inactive)";
		Vector3 p = go.transform.position;
		string screen = Camera.main != null ? " screen " + Camera.main.WorldToScreenPoint(p) : "";
		string comps = string.Join(", ", go.GetComponents<Component>().Select(c => c.GetType().Name + Shown(c)));
		return _object + ": active " + go.activeInHierarchy + " position " + p + screen + " components " + comps;
	}

	/// <summary>What the screen shows of a component: text, sprite, texture, clips playing, sound.</summary>
	static string Shown(Component _c)
	{
		if (_c is UILabel label) return " (\"" + label.text + "\")";
		if (_c is UISprite sprite) return " (" + sprite.spriteName + ")";
		if (_c is UITexture texture) return " (" + (texture.mainTexture != null ? texture.mainTexture.name : "none") + ")";
		if (_c is Animation anim)
			return " (playing " + string.Join(" ", anim.Cast<AnimationState>().Where(s => anim.IsPlaying(s.name)).Select(s => s.name)) + ")";
		if (_c is AudioSource audio)
			return " (" + (audio.clip != null ? audio.clip.name : "none") + (audio.isPlaying ? " playing" : " stopped") + " volume " + audio.volume
				+ (audio.lastOneShot != null ? ", last one-shot " + audio.lastOneShot.name : "") + ")";
		return "";
	}

	public static int Main(string[] _args)
	{
		string data = "player-data", script = null;
		bool development = false;
		for (int i = 0; i < _args.Length; i++)
		{
			if (_args[i] == "--data") data = _args[++i];
			else if (_args[i] == "--development") development = true;
			else script = _args[i];
		}
		Player player = new Player(data, development);
		player.Boot();
		TextReader input = script != null ? new StreamReader(script) : Console.In;
		string line;
		while (!player.Quit && (line = input.ReadLine()) != null)
		{
			string shown = player.Execute(line);
			if (shown != null) Console.WriteLine(shown);
		}
		return 0;
	}
}
