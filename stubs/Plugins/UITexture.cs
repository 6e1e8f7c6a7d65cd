// Stand-in for NGUI's UITexture: holds its texture and material.
using UnityEngine;

public class UITexture : MonoBehaviour
{
	public Texture mainTexture;
	public Material material;
}
