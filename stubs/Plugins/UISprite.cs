// Stand-in for NGUI's UISprite: holds the name of its sprite.
using UnityEngine;

public class UISprite : MonoBehaviour
{
	public string spriteName = "";
}
