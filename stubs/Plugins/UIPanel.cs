// Stand-in for NGUI's UIPanel: holds its clip range.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public Vector4 clipRange;

	// Nothing is drawn here, so there are no draw calls to update.
	public void UpdateDrawcalls()
	{
	}
}
