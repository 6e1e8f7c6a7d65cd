// Stand-in for NGUI's NGUITools: the helpers the game calls.
using UnityEngine;

public static class NGUITools
{
	private static AudioSource mSound;

	// Activates or deactivates the object and its whole hierarchy.
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
		{
			go.SetActiveRecursively(state);
		}
	}

	// The first enabled camera that draws the layer, or null.
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (Camera cam in Camera.allCameras)
		{
			if (cam != null && cam.enabled && (cam.cullingMask & mask) != 0)
			{
				return cam;
			}
		}
		return null;
	}

	// The component on the object or the nearest of its parents, or null.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		T comp = go.GetComponent<T>();
		Transform t = go.transform.parent;
		while (comp == null && t != null)
		{
			comp = t.gameObject.GetComponent<T>();
			t = t.parent;
		}
		return comp;
	}

	// Plays the clip on the audio source of a kept object and returns that source.
	public static AudioSource PlaySound(AudioClip clip)
	{
		if (clip == null)
		{
			return null;
		}
		if (mSound == null)
		{
			GameObject go = new GameObject("NGUITools Sound");
			mSound = go.AddComponent<AudioSource>();
			Object.DontDestroyOnLoad(go);
		}
		mSound.clip = clip;
		mSound.Play();
		return mSound;
	}
}
