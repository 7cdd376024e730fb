/*
 * Static key/value store for login data. Each call goes either to the Anti-Cheat Toolkit's
 * ObscuredPrefs or to Unity's PlayerPrefs, depending on useObscured at the moment of that call.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class CloudSave_StoreLogin {
	/// <summary>
	/// Changing this after values are written sends later reads and deletes to the other store,
	/// where those keys may be absent. Call Save to flush pending writes to disk.
	/// </summary>
	public static bool useObscured = true;
	
	public static bool HasKey(string key) { if (useObscured) { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(key); } else { return PlayerPrefs.HasKey(key); } }
	public static string GetString(string key) { if (useObscured) { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(key); } else { return PlayerPrefs.GetString(key); } }
	public static void SetString(string key, string val) { if (useObscured) { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(key, val); } else { PlayerPrefs.SetString(key, val); } }
	public static int GetInt(string key) { if (useObscured) { return CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(key); } else { return PlayerPrefs.GetInt(key); } }
	public static void SetInt(string key, int val) { if (useObscured) { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(key, val); } else { PlayerPrefs.SetInt(key, val); } }
	public static void DeleteKey(string key) { if (useObscured) { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(key); } else { PlayerPrefs.DeleteKey(key); } }
	public static void Save() { if (useObscured) { CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save(); } else { PlayerPrefs.Save(); } }
}
