using UnityEngine;

// Sounds of the menus, loaded from Resources "MUI/Sounds/<SND name>" and played at the sound volume setting.
public static class MUI_Sound
{
	public enum SND { Click, Back, Success }

	static AudioSource source;

	public static void Play(int snd)
	{
		Play((SND)snd);
	}

	public static void Play(SND snd)
	{
		float volume = MUI_data.GetFloat(eSlider.SoundVolume);
		if (volume < 0.1f)
			return;

		AudioClip clip = Resources.Load<AudioClip>("MUI/Sounds/" + snd);
		if (clip == null)
		{
			Debug.LogError("MUI_Sound: clip not found " + snd);
			return;
		}

		if (source == null)
		{
			GameObject go = new GameObject("MUI_Sound");
			Object.DontDestroyOnLoad(go);
			source = go.AddComponent<AudioSource>();
		}
		source.clip = clip;
		source.volume = volume;
		source.Play();
	}
}
