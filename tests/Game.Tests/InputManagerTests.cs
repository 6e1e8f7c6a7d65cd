/*
 * Feeds one touch and one gamepad button through a fresh InputManager. Each Listener appends
 * "name:event:phase" to a list all three share, so the list's order is the order of dispatch. A
 * listener that returns true stops the event before any listener below it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class InputManagerTests : GameTest
{
	class Listener : IInputEventListener
	{
		readonly InputManager.EInputListenerPriority m_Priority;
		readonly bool m_bBlock;
		readonly List<string> m_Calls;
		readonly string m_Name;

		public Listener(string _name, InputManager.EInputListenerPriority _priority, bool _block, List<string> _calls)
		{
			m_Name = _name; m_Priority = _priority; m_bBlock = _block; m_Calls = _calls;
		}

		public InputManager.EInputListenerPriority InputPriority { get { return m_Priority; } }
		public bool OnInputEvent(CTouch _touch) { m_Calls.Add(m_Name + ":touch:" + _touch.Phase); return m_bBlock; }
		public bool OnInputEvent(CGamePadButton _button) { m_Calls.Add(m_Name + ":" + _button.NameButtonPressed + ":" + _button.ButtonPhase); return m_bBlock; }
	}

	[Fact]
	public void TouchAndButtonReachListenersByPriorityUntilOneBlocks()
	{
		GameObject go = new GameObject("InputManager", typeof(InputManager));
		Host.RunFrame();
		List<string> calls = new List<string>();
		// Registered from lowest to highest priority, so the order expected below can only come
		// from sorting by priority, not from the order of registration.
		InputManager.Instance.RegisterListener(new Listener("low", InputManager.EInputListenerPriority.ILP_LOW, false, calls));
		InputManager.Instance.RegisterListener(new Listener("blocker", InputManager.EInputListenerPriority.ILP_MEDIUM, true, calls));
		InputManager.Instance.RegisterListener(new Listener("high", InputManager.EInputListenerPriority.ILP_VERY_HIGH, false, calls));

		Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(10, 10), phase = TouchPhase.Began });
		Host.RunFrame();
		Input.SetTouches();
		Input.SetJoystickNames("MOGA Pro");
		Input.SetButton("Button0", true);
		Host.RunFrame();

		// For both events "high" runs first and "blocker" second. "low" never appears because
		// blocker returns true. A first press reads as DOWN.
		Assert.Equal(new[] { "high:touch:Began", "blocker:touch:Began", "high:Button0:DOWN", "blocker:Button0:DOWN" }, calls);
		Assert.Equal(InputManager.EInputGamepadType.MOGA_PRO, InputManager.Instance.GetGamepadType());
	}
}
