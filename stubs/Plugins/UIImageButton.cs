// Stand-in for NGUI's UIImageButton: holds the names of its sprites.
using UnityEngine;

public class UIImageButton : MonoBehaviour
{
	public string normalSprite = "";
	public string hoverSprite = "";
	public string pressedSprite = "";
}
