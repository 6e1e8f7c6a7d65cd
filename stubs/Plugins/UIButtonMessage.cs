// Stand-in for NGUI's UIButtonMessage: when clicked, sends its function name to its target.
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName = "";
	public bool includeChildren = false;

	// The host taps a button by sending it OnClick.
	public void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName))
		{
			return;
		}

		GameObject receiver = (target != null) ? target : gameObject;
		if (includeChildren)
		{
			Send(receiver.transform);
		}
		else
		{
			receiver.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	private void Send(Transform t)
	{
		t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		for (int i = 0; i < t.childCount; ++i)
		{
			Send(t.GetChild(i));
		}
	}
}
