using UnityEngine;

/// <summary>
/// Receives the input events sent by the InputManager, ordered by InputPriority. Returning true
/// from OnInputEvent blocks the event for the listeners after it.
/// </summary>
public interface IInputEventListener
{
	bool OnInputEvent(CTouch _touch);
	bool OnInputEvent(CGamePadButton _button);
	InputManager.EInputListenerPriority InputPriority { get; }
}
