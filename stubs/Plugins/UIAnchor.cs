// Stand-in for NGUI's UIAnchor: holds its relative offset.
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public Vector2 relativeOffset;
}
