// Stand-in for NGUI's UIRoot: holds its scaling settings.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public bool automatic = true;
	public int manualHeight = 720;
}
