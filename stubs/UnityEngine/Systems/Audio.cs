// Stand-in for UnityEngine (Unity engine): AudioSource and AudioClip. Nothing is heard; a source plays for its clip's length
// (in real time, as audio is not slowed by Time.timeScale) or until stopped, looping sources until stopped.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public int samples;
		public int frequency;
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public float maxDistance = 500f;

		AudioClip _clip;
		bool playing;
		float startedAt, startOffset;

		public AudioClip clip
		{
			get => _clip;
			set { _clip = value; playing = false; startOffset = 0f; }
		}

		float Played => (Time.unscaledTime - startedAt) * Mathf.Abs(pitch);

		public bool isPlaying => playing && _clip != null && (loop || startOffset + Played < _clip.length);

		// Playback position in seconds within the clip.
		public float time
		{
			get
			{
				if (!isPlaying) return playing ? 0f : startOffset;
				float t = startOffset + Played;
				return _clip.length > 0f ? t % _clip.length : 0f;
			}
			set
			{
				startOffset = _clip != null ? Mathf.Clamp(value, 0f, _clip.length) : 0f;
				startedAt = Time.unscaledTime;
			}
		}

		public void Play()
		{
			if (_clip == null) return;
			if (playing) startOffset = 0f;
			playing = true;
			startedAt = Time.unscaledTime;
		}

		public void Stop()
		{
			playing = false;
			startOffset = 0f;
		}
	}
}
