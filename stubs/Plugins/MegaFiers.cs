// Stand-in for Mega-Fiers' MegaMorphAnimator, MegaRepeatMode and MegaPointCache: they hold their state.
using System.Collections.Generic;
using UnityEngine;

public enum MegaRepeatMode
{
	Loop
}

public class MegaMorphAnimator : MonoBehaviour
{
	private class Clip
	{
		public string name;
		public float start;
		public float end;
		public MegaRepeatMode loop;
	}

	private List<Clip> mClips = new List<Clip>();
	private Clip mCurrent;

	public void AddClip(string name, float start, float end, MegaRepeatMode loop)
	{
		Clip clip = new Clip();
		clip.name = name;
		clip.start = start;
		clip.end = end;
		clip.loop = loop;
		mClips.Add(clip);
	}

	// Makes the named clip the current one (an unknown name changes nothing).
	public void PlayClip(string name)
	{
		foreach (Clip clip in mClips)
		{
			if (clip.name == name)
			{
				mCurrent = clip;
				return;
			}
		}
	}
}

public class MegaPointCache : MonoBehaviour
{
	public bool animated;
}
