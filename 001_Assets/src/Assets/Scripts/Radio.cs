/*
 * Queues voice-over lines by name and plays them one at a time through one AudioSource that
 * persists across scenes. Static Message* methods set the shared dir prefix, may throttle by
 * eRadio key, and append the name to a RadioList. Update on the surviving instance takes the
 * oldest name once the previous clip and its subtitles are done. LoadNewClip then plays a random
 * numbered variant from RADIO/<language>/, falling back to EN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using System;

public class Radio : MonoBehaviour
{
	public static string defaultVO = "EN";
	public static List<string> localizedVO = new List<string> ()
	{
		"EN",
		"RU"
	};
	
	/// <summary>
	/// Minimum seconds between accepted messages of one eRadio key; unlisted keys use the
	/// eRadio.none entry, so every throttled key here waits 3 seconds.
	/// </summary>
	static Dictionary<eRadio, float> playDelays = new Dictionary<eRadio, float>()
	{ 
		{eRadio.none, 3.0f}
	};
	
	public static AudioSource audios;
	public static Radio instance;
	public static RadioList radioList;
	/// <summary>
	/// Set by each Message* method just before PlayFile, which prepends it to the queued name.
	/// </summary>
	public static string dir = "";
	static Dictionary<eRadio, float> lastPlayTimes = new Dictionary<eRadio, float> ();
	
	public void Awake ()
	{
		if (instance != null) {
			Destroy (gameObject);
			return;
		}
		
		DontDestroyOnLoad (gameObject);
		instance = this;
		audios = GetComponent<AudioSource> ();
		gameObject.name = "____RADIO____";
		UpdateRadioDir ();
	}
	
	public static void Stop ()
	{
		if (instance != null)
			instance.StopNow ();
	}
	
	public static bool IsPlaying ()
	{
		if (audios == null)
			return false;
		return audios.isPlaying;
	}
	
	public static void UpdateRadioDir (bool resetPrefs = false)
	{
		radioDir = "";
		if (resetPrefs) {
			PlayerPrefs.DeleteKey ("VOLanguage");
			PlayerPrefs.Save ();
		}
		GetRadioDir();
	}
	
	public static void NextRadioDir ()
	{
		// Cycles the voice language: EN becomes RU and RU wraps to EN via (a + 1) % Count; the
		// cached value only changes in the UpdateRadioDir call after the loop.
		for (int a=0; a<localizedVO.Count; a++)
			if (GetRadioDir ().Equals (localizedVO [a], StringComparison.InvariantCultureIgnoreCase)) {
				PlayerPrefs.SetString ("VOLanguage", localizedVO [(a + 1) % localizedVO.Count]);
				PlayerPrefs.Save ();
			}
		UpdateRadioDir ();
	}
	
	public static string GetRadioDir ()
	{
		if (radioDir.Length > 0)
			return radioDir;
		
		if (PlayerPrefs.HasKey ("VOLanguage"))
			radioDir = PlayerPrefs.GetString ("VOLanguage");
		else {
			string sysCode = Trl.GetCurrentLanguageCode ();
			
			// The system language is used only if it is voiced (case-insensitive); otherwise
			// defaultVO is used, and the choice is saved so later runs skip detection.
			foreach (string lAudioCode in localizedVO)
			{
				if (string.Equals(lAudioCode, sysCode, StringComparison.InvariantCultureIgnoreCase))
				{
					radioDir = sysCode;
					break;
				}
			}
			if (radioDir.Length == 0)
				radioDir = defaultVO;
			
			PlayerPrefs.SetString ("VOLanguage", radioDir);
			PlayerPrefs.Save ();
		}
		
		return radioDir;
	}
	
	protected bool loadingClip = false;
	
	static protected string radioDir = "";
	static Hashtable data;
	
	//---------------------------------------------------------------------
	
	public static void Message (eRadio t)
	{
		dir = "";
		PlayFile (t.ToString (), t);
	}
	
	public static void MessageIfFree (eRadio t)
	{
		// A clip that is already playing does not block this; only waiting names do.
		if (radioList == null || radioList.Empty ())
			Message (t);
	}
	
	public static void MessageO (eRadio t)
	{
		dir = "OrdersIntro/";
		PlayFile (t.ToString ());
	}
	
	public static void MessageD (eRadio t)
	{
		dir = "";
		// Every MessageD line shares the Target_Destroyed throttle key, so different values passed
		// here suppress each other.
		PlayFile (t.ToString (), eRadio.Target_Destroyed);
	}
	
	public static void MessageT (string t)
	{
		dir = "Tutorial/";
		PlayFile (t);
	}
	
	public static void MessageB (string t)
	{
	}
	
	public static void MessageI (string t)
	{
		dir = "Intro/";
		PlayFile (t);
	}
	
	public static void MessageBase (string t)
	{
	}
	
	public static void PlayFile (string t)
	{
		PlayFile (t, eRadio.none);
	}
	
	public static void PlayFile (string t, eRadio delayType)
	{
		if (instance == null)
			Init ();
		
		// With the 3 s default, a key accepted at time 10 is dropped at 12 and accepted at 13.5,
		// which moves its timestamp to 13.5; the time is recorded even if AddDifferent skips a
		// duplicate name.
		if(delayType != eRadio.none)
		{
			float delay; 
			if (playDelays.ContainsKey(delayType))
				delay = playDelays[delayType];
			else
				delay = playDelays[eRadio.none];
			
			if(lastPlayTimes.ContainsKey(delayType))
			{
				if(Time.time < (lastPlayTimes[delayType] + (delay)))
				{
					return;
				}
				else
				{
					lastPlayTimes[delayType] = Time.time;
				}
			}
			else
			{
				lastPlayTimes.Add(delayType, Time.time);
			}
		}
		
		if(radioList == null)
			radioList = new RadioList();
		
		radioList.AddDifferent (dir + t);
	}
	
	public static void Init ()
	{
		UnityEngine.Object res = Resources.Load ("_PARAMETERS/RadioMission");
		UnityEngine.Object.Instantiate (res);
	}

	public static void ResetDelay (eRadio t)
	{	
		if(lastPlayTimes.ContainsKey(t)) {
			lastPlayTimes.Remove(t);
		}
	}
	
	void StopNow ()
	{
		if (audios.isPlaying) {
			audios.Stop ();
			Subtitles.Clear ();
		}
		if (radioList != null)
			radioList.Clear ();   
	}
	
	public void Update ()
	{
		if (audios.isPlaying || Subtitles.AreVisible ()) return;
		if (radioList == null)
			return;
		
		if(audios!=null)
		{
			if (audios.isPlaying || radioList.Empty ())
				return;
		}
		
		// Prevents a second load from starting while the asynchronous load spans several frames.
		if (loadingClip)
			return;
		
		StartCoroutine (LoadNewClip (radioList.Get ()));
	}
	
	IEnumerator LoadNewClip (string r)
	{
		loadingClip = true;
		yield return CalculateMaxVersion (r);
		int version = GetRandomVersion (r);
		string num_str = "";
		
		// Two-digit padding: 3 becomes "03" and 12 stays "12", matching files named like name_03.
		if (version < 10)
			num_str = "0" + version;
		else
			num_str = "" + version;
		
		string path = "RADIO/" + GetRadioDir () + "/" + r + "_" + num_str;
		audios.clip = null;
		ResourceRequest clipRequest = Resources.LoadAsync<AudioClip> (path);
		yield return clipRequest;
		audios.clip = clipRequest.asset as AudioClip;
		
		// A missing localized variant falls back to the same number in the EN folder.
		if (audios.clip == null) {
			path = "RADIO/EN/" + r + "_" + num_str;
			clipRequest = Resources.LoadAsync<AudioClip> (path);
			yield return clipRequest;
			audios.clip = clipRequest.asset as AudioClip;
		}
		
		audios.volume = MUI_data.GetFloat (eSlider.RADIO);
		
		if (audios.clip != null) {
			if (audios.volume > 0.1f)
				audios.Play ();
		} else {
			Debug.LogError ("ClipNotFound  " + path);	
		}
		
		
		// Subtitles also stand in when no clip was found, with -1 as the duration; the key keeps
		// any folder prefix.
		if (MUI_data.Get (eCheck.SUBTITLES) || audios.clip == null) {
			string key = "t_" + r + "_" + num_str;
			if (Trl.Has (key)) {
				Subtitles.Show (Trl.Get (key), audios.clip != null ? audios.clip.length : -1);
			} else
				Subtitles.Clear ();
		}
		
		loadingClip = false;
	}
	
	int GetRandomVersion (string r)
	{
		// The int Range excludes its upper bound, so + 1 makes the highest variant reachable; a
		// count of 0 or 1 gives variant 1.
		return UnityEngine.Random.Range (1, GetMaxVersion (r) + 1);
	}
	
	/// <summary>
	/// Probes _01, _02, ... until one is missing, which leaves a two past the last hit: with
	/// _01.._03 present, a ends at 5 and 3 is stored. An empty language folder is recounted in EN,
	/// and the result is 0 if neither has _01. A gap stops the count, and counts are cached per
	/// name regardless of later language changes.
	/// </summary>
	IEnumerator CalculateMaxVersion (string r)
	{
		if (data == null)
			data = new Hashtable ();
		
		if (data.ContainsKey (r))
			yield break;
		
		int a = 1;
		
		string num_str = a <= 9 ? "0" + a : "" + a;
		
		ResourceRequest clipRequest = Resources.LoadAsync ("RADIO/" + GetRadioDir () + "/" + r + "_" + num_str);
		a++;
		yield return clipRequest;
		while (clipRequest != null && clipRequest.asset != null) {
			num_str = a <= 9 ? "0" + a : "" + a;
			clipRequest = Resources.LoadAsync ("RADIO/" + GetRadioDir () + "/" + r + "_" + num_str);
			a++;
			yield return clipRequest;
		}
		
		a -= 2;
		
		if (a < 1) {
			a = 1;
			num_str = a <= 9 ? "0" + a : "" + a;
			clipRequest = Resources.LoadAsync ("RADIO/EN/" + r + "_" + num_str);
			a++;
			yield return clipRequest;
			while (clipRequest != null && clipRequest.asset != null) {
				num_str = a <= 9 ? "0" + a : "" + a;
				clipRequest = Resources.LoadAsync ("RADIO/EN/" + r + "_" + num_str);
				a++;
				yield return clipRequest;
			}
			a -= 2;
		}
		
        data.Add(r, a);
    }
	
	int GetMaxVersion (string r)
	{
		if (data == null || !data.ContainsKey (r))
			return 0;
		return (int)data [r];
	}
}
