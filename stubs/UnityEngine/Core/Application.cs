// Stand-in for UnityEngine (Unity engine): Application (a Linux player; Quit and OpenURL are recorded by EngineHost).
using System;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German,
		Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
		SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Hindi, Unknown,
		Bosnian, Persian,
	}

	public static class Application
	{
		public static string companyName => "Example";
		public static string productName => "SpaceCommander";
		public static string identifier => "com.example.spacecommander";
		/// <summary>
		/// isPlaying is fixed at true here, whereas Unity gives false in the Editor outside Play
		/// mode.
		/// </summary>
		public static bool isPlaying => true;
		public static int targetFrameRate { get; set; } = -1;
		public static string dataPath => Path.Combine(AppContext.BaseDirectory, productName + "_Data");
		public static string persistentDataPath => EngineHost.PersistentDataPath;

		/// <summary>
		/// Quit only raises the flag and the program keeps running, unlike a Unity player, which
		/// exits.
		/// </summary>
		public static void Quit() => EngineHost.QuitRequested = true;
		public static void OpenURL(string url) => EngineHost.OpenedURLs.Add(url);

		// The OS user-interface culture as a Unity language.
		public static SystemLanguage systemLanguage
		{
			get
			{
				var culture = CultureInfo.CurrentUICulture;
				if (culture.TwoLetterISOLanguageName == "zh")
					return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				var english = culture.IsNeutralCulture || culture.Parent == null ? culture.EnglishName : culture.Parent.EnglishName;
				return Enum.TryParse(english, out SystemLanguage lang) ? lang : SystemLanguage.Unknown;
			}
		}
	}
}
