/*
 * Static settings store: countB flags and countF sliders are saved to PlayerPrefs, while countNS
 * flags exist only in memory. The accessors call Init on first use, which sets defaults and then
 * loads. The saved string holds one '0' or '1' per flag, then '|', then the floats joined by 'x',
 * under a key that includes verNum, so changing verNum falls back to defaults.
 */
using System;
using System.Globalization;
using UnityEngine;

public class MUI_data : MonoBehaviour
{
	public static bool defUseNationalVoices = true;

	private const int countB = 17;

	private static bool[] statesB = new bool[countB];

	private const int countF = 8;

	private static float[] statesF = new float[countF];

	private const int verNum = 8;

	private const int countNS = 2;

	public static float scale = 1f;

	public static bool lineBreakCH = false;

	public static bool ready = false;

	private static bool[] statesNS = new bool[countNS];

	public static void Init()
	{
		// Set before loading, so accessors called during Init do not start it again.
		ready = true;
		InitDefaults();
		Load();
	}

	protected static void InitDefaults()
	{
		for (int i = 0; i < countB; i++)
		{
			statesB[i] = false;
		}
		statesB[6] = (Platform.mobile ? false : true);
		statesB[2] = true;
		statesB[1] = true;
		statesB[4] = true;
		statesB[7] = true;
		statesB[9] = true;
		statesB[15] = true;
		// On platforms not named here, flag 16 defaults to true only for refresh rates from 1 to
		// 60 Hz.
		if (Platform.google_4_PC || Platform.google_ChromeOS)
		{
			statesB[16] = true;
		}
		else if (Platform.android || Platform.iOS)
		{
			statesB[16] = false;
		}
		else if (Screen.currentResolution.refreshRate > 0 && Screen.currentResolution.refreshRate <= 60)
		{
			statesB[16] = true;
		}
		else
		{
			statesB[16] = false;
		}
		for (int j = 0; j < countF; j++)
		{
			statesF[j] = 1f;
		}
		statesF[2] = 0.8f;
		statesF[0] = 0.8f;
		statesF[4] = 0.5f;
		statesF[3] = 0.5f;
		statesF[5] = 0.9f;
	}

	public static bool Get(eCheck i)
	{
		if (!ready)
		{
			Init();
		}
		return statesB[(int)i];
	}

	public static void Set(int i, bool v)
	{
		if (!ready)
		{
			Init();
		}
		if (i >= 0 && i < countB)
		{
			statesB[i] = v;
		}
	}

	public static void Switch(eCheck i)
	{
		if (!ready)
		{
			Init();
		}
		statesB[(int)i] = !statesB[(int)i];
	}

	public static float GetFloat(eSlider i)
	{
		if (!ready) Init();
		// Clamped on read as well, so out-of-range stored values still read as 0 to 1.
		return Mathf.Clamp(statesF[(int)i], 0f, 1f);
	}

	public static void SetFloat(eSlider i, float v)
	{
		if (!ready) Init();
		v = Mathf.Clamp(v, 0f, 1f);
		statesF[(int)i] = v;
	}

	public static bool GetNS(eCheckNotSaved i)
	{
		return statesNS[(int)i];
	}

	public static void SetNS(int i, bool v)
	{
		if (i >= 0 && i < countNS)
		{
			statesNS[i] = v;
		}
	}

	public static void SwitchNS(eCheckNotSaved i)
	{
		statesNS[(int)i] = !statesNS[(int)i];
	}

	public static void Save()
	{
		string data = "";
		for (int i = 0; i < countB; i++)
		{
			if (statesB[i])
			{
				data += "1";
			}
			else
			{
				data += "0";
			}
		}
		data += "|";
		for (int j = 0; j < countF; j++)
		{
			// Written with the current culture's decimal separator; Load turns ',' into '.' before
			// parsing invariantly, so "0,8" reads back as 0.8.
			data += statesF[j];
			if (j < 7)
			{
				data += "x";
			}
		}
		PlayerPrefs.SetString("MUI_data" + verNum, data);
		PlayerPrefs.Save();
	}

	public static bool CanLoad()
	{
		return PlayerPrefs.HasKey("MUI_data" + verNum);
	}

	public static void Load()
	{
		try
		{
			if (!PlayerPrefs.HasKey("MUI_data" + verNum))
			{
				return;
			}
			string saved = PlayerPrefs.GetString("MUI_data" + verNum);
			// Defaults are applied first, so a shorter saved string overwrites only its leading
			// entries and the rest keep defaults.
			InitDefaults();
			string[] parts = saved.Split('|');
			string part = ((parts.Length != 0) ? parts[0] : "");
			int count = Mathf.Min(countB, part.Length);
			for (int i = 0; i < count; i++)
			{
				statesB[i] = part[i] == '1';
			}
			part = ((parts.Length <= 1) ? "" : parts[1]);
			parts = part.Split('x');
			count = Mathf.Min(countF, parts.Length);
			for (int j = 0; j < count; j++)
			{
				// An entry that fails to parse keeps its default value.
				float v; if (float.TryParse(parts[j].Replace(',', '.'), NumberStyles.Any, CultureInfo.InvariantCulture, out v)) statesF[j] = v;
				statesF[j] = Mathf.Clamp(statesF[j], 0f, 1f);
			}
		}
		catch (Exception)
		{
		}
		// Any exception leaves the values loaded so far, yet ready is still set.
		ready = true;
	}

	/// <summary>
	/// Saves the settings when MUI_Input sends Click to this object.
	/// </summary>
	private void Click()
	{
		Save();
	}
}
