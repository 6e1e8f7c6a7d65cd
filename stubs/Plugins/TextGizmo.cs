// Stand-in for the TextGizmo editor utility: draws nothing.
using UnityEngine;

public class TextGizmo
{
	private static TextGizmo mInstance;

	public static TextGizmo Instance
	{
		get
		{
			if (mInstance == null)
			{
				mInstance = new TextGizmo();
			}
			return mInstance;
		}
	}

	public void DrawText(Camera camera, Vector3 position, string text)
	{
	}
}
