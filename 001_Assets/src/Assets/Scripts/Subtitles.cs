using UnityEngine;

/** Radio subtitles: the line shown and how long it stays. */
public static class Subtitles
{
	static string text = "";
	static float hideTime;

	// seconds < 0: as long as it takes to read the text
	public static void Show(string s, float seconds)
	{
		text = s ?? "";
		if (seconds < 0)
		{
			seconds = Mathf.Max(2f, text.Length * 0.07f);
		}
		hideTime = Time.unscaledTime + seconds;
	}

	public static void Clear()
	{
		text = "";
	}

	public static bool AreVisible()
	{
		return text != "" && Time.unscaledTime < hideTime;
	}
}
