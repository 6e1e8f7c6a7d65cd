// Stand-in for the MOGA controller plug-in's MogaInput: reads the engine's Input.
using System.Collections.Generic;
using UnityEngine;

public class MogaInput : MonoBehaviour
{
	private static List<string> mButtons = new List<string>();
	private static List<string> mAxes = new List<string>();

	public static Touch[] touches
	{
		get
		{
			return Input.touches;
		}
	}

	public static Touch GetTouch(int index)
	{
		return Input.GetTouch(index);
	}

	public static void RegisterInputButton(string name, int keyCode)
	{
		if (!mButtons.Contains(name))
		{
			mButtons.Add(name);
		}
	}

	/// <summary>
	/// The axis number is ignored; only the name is kept.
	/// </summary>
	public static void RegisterInputAxis(string name, int axis)
	{
		if (!mAxes.Contains(name))
		{
			mAxes.Add(name);
		}
	}

	public static bool GetButton(string name)
	{
		return Input.GetButton(name);
	}

	public static bool GetButtonDown(string name)
	{
		return Input.GetButtonDown(name);
	}

	public static bool GetButtonUp(string name)
	{
		return Input.GetButtonUp(name);
	}

	public static float GetAxis(string name)
	{
		return Input.GetAxis(name);
	}

	public static string[] GetJoystickNames()
	{
		return Input.GetJoystickNames();
	}

	// 1 when a MOGA controller is connected, else 0.
	public static int GetControllerState()
	{
		return (FindMoga() != null) ? 1 : 0;
	}

	// 1 when the connected MOGA controller is a Pro, else 0.
	public static int GetControllerSupportedVersion()
	{
		string moga = FindMoga();
		return (moga != null && moga.Contains("Pro")) ? 1 : 0;
	}

	private static string FindMoga()
	{
		string[] names = Input.GetJoystickNames();
		if (names != null)
		{
			foreach (string n in names)
			{
				if (n != null && n.Contains("MOGA"))
				{
					return n;
				}
			}
		}
		return null;
	}
}
