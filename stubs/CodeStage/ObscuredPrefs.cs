// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredPrefs: values kept in UnityEngine.PlayerPrefs under their own key,
// as base64 of the typed text XOR-ed with the crypto key (led by the device id when locked to the device).
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
	public static class ObscuredPrefs
	{
		public enum DeviceLockLevel { None, Soft, Strict }

		// A plain PlayerPrefs value found under a key is read as is; unless preserved, it is rewritten obscured.
		public static bool preservePlayerPrefs;
		// Locked values can only be read back on the device that wrote them.
		public static DeviceLockLevel lockToDevice = DeviceLockLevel.None;

		static string cryptoKey = "e806f6";
		static string deviceId;

		public static void SetNewCryptoKey(string newKey) => cryptoKey = newKey;

		public static void ForceLockToDeviceInit() => deviceId ??= SystemInfo.deviceUniqueIdentifier;

		public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
		public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);
		public static void Save() => PlayerPrefs.Save();

		public static void SetString(string key, string value) => Write(key, 'S', value);
		public static void SetInt(string key, int value) => Write(key, 'I', value.ToString(CultureInfo.InvariantCulture));

		public static string GetString(string key, string defaultValue = "") => Read(key, 'S') ?? defaultValue;

		public static int GetInt(string key, int defaultValue = 0)
			=> int.TryParse(Read(key, 'I'), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : defaultValue;

		static byte[] Key()
		{
			if (lockToDevice != DeviceLockLevel.None)
				ForceLockToDeviceInit();
			return Encoding.UTF8.GetBytes((lockToDevice != DeviceLockLevel.None ? deviceId : "") + cryptoKey);
		}

		static byte[] Xor(byte[] data, byte[] key)
		{
			for (int i = 0; i < data.Length && key.Length > 0; i++)
				data[i] ^= key[i % key.Length];
			return data;
		}

		static void Write(string key, char type, string text)
			=> PlayerPrefs.SetString(key, Convert.ToBase64String(Xor(Encoding.UTF8.GetBytes(type + text), Key())));

		// The stored text, or null when the key is missing or holds a value of another type (or another key's, or another device's).
		static string Read(string key, char type)
		{
			if (!PlayerPrefs.HasKey(key))
				return null;
			string raw = PlayerPrefs.GetString(key, "");
			try
			{
				string text = Encoding.UTF8.GetString(Xor(Convert.FromBase64String(raw), Key()));
				return text.Length > 0 && text[0] == type ? text.Substring(1) : null;
			}
			catch (FormatException)
			{
				if (!preservePlayerPrefs)
					Write(key, type, raw);
				return raw;
			}
		}
	}
}
