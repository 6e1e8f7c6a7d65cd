// Stand-in for Unity's audio: AudioSource and AudioListener keep their state (playing while the clip's length runs).
namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0 }

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1.0f;
		public float pitch { get; set; } = 1.0f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public int priority { get; set; } = 128;
		public float spread { get; set; }
		public float minDistance { get; set; } = 1.0f;
		public float maxDistance { get; set; } = 500.0f;
		public AudioRolloffMode rolloffMode { get; set; }
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		/// <summary>The clip of the last PlayOneShot, for the host's show command and tests.</summary>
		public AudioClip lastOneShot { get; private set; }
		float m_OneShotLeft;

		public void Play()
		{
			if (clip == null) return;
			time = 0.0f;
			isPlaying = true;
		}
		/// <summary>
		/// The delay is ignored, so playback starts at once, whereas Unity waits that many samples
		/// first.
		/// </summary>
		public void Play(ulong _delay) { Play(); }
		public void Stop() { isPlaying = false; time = 0.0f; m_OneShotLeft = 0.0f; }
		public void PlayOneShot(AudioClip _clip) { PlayOneShot(_clip, 1.0f); }
		/// <summary>
		/// The volume scale is ignored here, unlike Unity.
		/// </summary>
		public void PlayOneShot(AudioClip _clip, float _volumeScale)
		{
			if (_clip == null) return;
			lastOneShot = _clip;
			m_OneShotLeft = Mathf.Max(m_OneShotLeft, _clip.length);
			isPlaying = true;
		}

		internal override void OnEngineEnable() { if (playOnAwake && !isPlaying) Play(); }

		internal override void EngineUpdate()
		{
			if (!isPlaying) return;
			float dt = Time.deltaTime * Mathf.Abs(pitch);
			m_OneShotLeft -= dt;
			if (clip != null && time >= 0.0f)
			{
				time += dt;
				if (time >= clip.length)
				{
					if (loop) time %= clip.length;
					else time = -1.0f;
				}
			}
			bool main = clip != null && time >= 0.0f;
			if (!main && m_OneShotLeft <= 0.0f) { isPlaying = false; time = 0.0f; }
		}
	}

	public class AudioListener : Behaviour { }
}
