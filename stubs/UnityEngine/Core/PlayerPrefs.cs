// Stand-in for UnityEngine (Unity engine): PlayerPrefs, kept in a JSON file under Application.persistentDataPath (loaded lazily, written by Save).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store store;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		static Store Data
		{
			get
			{
				if (store == null)
					store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
				return store;
			}
		}

		// Forgets the in-memory copy; the next access reads the file again.
		internal static void Unload() => store = null;

		public static bool HasKey(string key) => Data.ints.ContainsKey(key) || Data.strings.ContainsKey(key);
		public static void DeleteKey(string key) { Data.ints.Remove(key); Data.strings.Remove(key); }

		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Data.ints.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetInt(string key, int value) { DeleteKey(key); Data.ints[key] = value; }

		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Data.strings.TryGetValue(key, out var v) ? v : defaultValue;
		public static void SetString(string key, string value) { DeleteKey(key); Data.strings[key] = value ?? ""; }

		/// <summary>
		/// Unity also writes preferences to disk when the application quits; this stub writes only
		/// here, so changes not saved are lost when the process ends.
		/// </summary>
		public static void Save()
		{
			Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Data));
		}
	}
}
