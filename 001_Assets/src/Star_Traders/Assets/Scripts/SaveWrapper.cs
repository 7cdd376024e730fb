/*
 * Forwards each call unchanged to Unity's PlayerPrefs.
 */
using UnityEngine;

// Persistent key/value store of the game saves (PlayerPrefs).
public static class SaveWrapper
{
	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key); }
	/// <summary>
	/// A missing key gives an empty string here and 0 from GetInt, so only HasKey tells a stored
	/// empty or zero value apart from none.
	/// </summary>
	public static string GetString(string key) { return PlayerPrefs.GetString(key); }
	public static void SetString(string key, string val) { PlayerPrefs.SetString(key, val); }
	public static int GetInt(string key) { return PlayerPrefs.GetInt(key); }
	public static void SetInt(string key, int val) { PlayerPrefs.SetInt(key, val); }
	public static void DeleteKey(string key) { PlayerPrefs.DeleteKey(key); }
	public static void Save() { PlayerPrefs.Save(); }
}
