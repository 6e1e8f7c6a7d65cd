// Stand-in for NGUI's UIFont: holds its replacement font.
using UnityEngine;

public class UIFont : MonoBehaviour
{
	public UIFont replacement;

	// Nothing is drawn here, so there is nothing to rebuild.
	public void MarkAsDirty()
	{
	}
}
