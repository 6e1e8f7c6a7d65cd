using UnityEngine;

/// <summary>
/// Attaching this script to a camera will make it sit in the specified region of the screen.
/// Although you can do the same thing by changing the camera's rect parameters, this script is more flexible.
/// First, you get 4 anchor points instead of 2. Second, the camera's rectangle is automatically updated in LateUpdate.
/// Third, you can easily adjust the orthographic size by dragging the corners of the box in the inspector.
/// </summary>

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;
	public Transform bottomRight;
	public float fullSize = 1f;

	Camera mCam;

    /// <summary>
    /// Cache the expected components.
    /// </summary>

	void Start ()
	{
		mCam = camera;
		// LateUpdate uses sourceCamera without a null check, so Camera.main must exist when no
		// camera is assigned.
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

    /// <summary>
    /// Calculate the camera's viewport rectangle.
    /// </summary>

	void LateUpdate ()
	{
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right corner gives the rect's y and the height
			// is tl.y - br.y. For example, tl (100,500) and br (300,200) on 400x600 give x 0.25, y
			// 0.33, w 0.5, h 0.5.
			Rect rect = new Rect(tl.x / Screen.width, br.y / Screen.height,
				(br.x - tl.x) / Screen.width, (tl.y - br.y) / Screen.height);

			// Automatically readjust the orthographic size to be proportionate to the camera's visible region
			float orthoSize = fullSize * rect.height;

			// Assigned only on change, so an unchanged layout writes nothing each frame.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != orthoSize) mCam.orthographicSize = orthoSize;
		}
	}
}
