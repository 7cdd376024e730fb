/*
 * Loads the list of other games to promote from a key=value text file and keeps it in shared
 * static state. Init stores four delegates that the rest of the code calls for the language code,
 * the newsletter setting and GameConfig lookups, so it must run before the first GetGames call.
 * That first call creates a GameObject carrying this component. Its Start either parses a copy
 * cached in PlayerPrefs for the current version or starts a download, which Update polls and then
 * parses and caches. Until parsing finishes, GetGames returns null, and the promo screens poll it
 * for a non-null list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class GamesPromoConfig : MonoBehaviour 
{
	/// <summary>
	/// These are set only by Init and stay null until it runs. Start, ReadConfig and the other
	/// promo scripts call them.
	/// </summary>
	public static System.Func <string> Trl_GetCurrentLanguageCode = null; // from Trl.cs
	public static System.Action <bool> WWWRequest_SetNewsletterSetting = null; // from WWWRequest.cs
	public static System.Func <string, string> GameConfig_GetConfigValue = null; // from GameConfig.cs
	public static System.Func <string, TwoStringArrays> GameConfig_GetConfigKeysAndValuesStartingWith = null; // from GameConfig.cs

	/// <summary>
	/// One promoted game as parsed from the config. String fields start empty and the code tests
	/// Length rather than null. iconFile and screensFiles hold paths joined to the config file's
	/// folder, and boundleID and installLink hold only the values for the running store platform.
	/// </summary>
	public class GameInfo
	{
		public bool isNew;
		public string ID = "";
		public string title = "";
		public string info = "";
		public string descr = "";
		public string newLabel = "";
		public string iconFile = "";
		public List <string> screensFiles = new List <string> ();
		public string boundleID = "";
		public string installLink = "";
		public string openLink = "";
	}

	public static void Log (string text)
	{
	}

	public static void LogError (string text)
	{
		Debug.LogError ("GamesPromo: " + text);
	}

	public static void Init (System.Func <string> getCurrentLanguageCodeFunc, System.Action <bool> setNewsletterSetting, System.Func <string, string> getConfigValue, System.Func <string, TwoStringArrays> getConfigKeysAndValuesStartingWith)
	{
		Log ("Init");
		Trl_GetCurrentLanguageCode = getCurrentLanguageCodeFunc;
		WWWRequest_SetNewsletterSetting = setNewsletterSetting;
		GameConfig_GetConfigValue = getConfigValue;
		GameConfig_GetConfigKeysAndValuesStartingWith = getConfigKeysAndValuesStartingWith;
	}

	/// <summary>
	/// The GameObject that hosts the loader component. A non-null value means loading has already
	/// been triggered.
	/// </summary>
	protected static GameObject instance = null;

	/// <summary>
	/// Creates the loader on the first call and returns the current list. That list is still null
	/// on the first call, because parsing happens later in Start or Update, not here.
	/// </summary>
	public static List <GameInfo> GetGames ()
	{
		if (instance != null)
		{
			return games;
		}

		instance = new GameObject ("GamesPromoConfig");
		instance.AddComponent <GamesPromoConfig> ();

		return games;
	}

	public static string GetNewGameID ()
	{
		return newGameID;
	}

	protected static string configPath = "";
	protected static string configVer = "";
	/// <summary>
	/// Together with configRequest, this keeps Start from loading twice. It becomes true after the
	/// cached copy is parsed, or after the download ends, even when the download fails.
	/// </summary>
	protected static bool initialized = false;
	protected static UnityWebRequest configRequest = null;
	/// <summary>
	/// Stays null until ReadConfig runs. ReadConfig assigns a new list instead of clearing this
	/// one, so a list a caller already holds is left as it was.
	/// </summary>
	protected static List <GameInfo> games = null;
	/// <summary>
	/// The first NewGameID value seen in the combined config text, or empty when there is none.
	/// </summary>
	protected static string newGameID = "";

	void Start ()
	{
		if (Trl_GetCurrentLanguageCode == null)
		{
			LogError ("Init not called");
		}
		// Both values come from GameConfig. With no path, Start stops here and games stays null.
		configPath = GameConfig_GetConfigValue ("GamesPromoFile");
		configVer = GameConfig_GetConfigValue ("GamesPromoVer");
		if (configPath.Length == 0)
		{
			LogError ("no configPath");
			return;
		}

		if (!initialized && configRequest == null)
		{
			// The cache key includes the version, so changing GamesPromoVer forces a fresh
			// download, and the entry for the old version is left in PlayerPrefs.
			if (PlayerPrefs.HasKey ("GamesPromoConfig_" + configVer))
			{
				Log ("Loading cached config " + configPath);
				ReadConfig (PlayerPrefs.GetString ("GamesPromoConfig_" + configVer));
				initialized = true;
			}
			else
			{
				Log ("Start downloading config " + configPath);
				configRequest = UnityWebRequest.Get (CloudSave_Utils.GetUrlWithSecureProtocol (configPath));
				// The request runs asynchronously. Update polls configRequest each frame until it
				// is done.
				configRequest.SendWebRequest ();
			}
		}
	}

	void Update ()
	{
		if (configRequest != null) // we only can do one task at a time
		{
			if (!configRequest.isDone) // task not done yet
			{
				return;
			}
			// On a network or HTTP error nothing is parsed or cached, so games keeps its previous
			// value, which is null on a first run.
			if (configRequest.isNetworkError || configRequest.isHttpError) // handle error
			{
				LogError ("Finished downloading config - error " + configRequest.error);
			}
			else // process results
			{
				Log ("Finished downloading config - OK");
				ReadConfig (configRequest.downloadHandler.text);
				// The raw downloaded text is cached, not the merged text, so the GameConfig
				// overrides are applied again each time the cache is read.
				PlayerPrefs.SetString ("GamesPromoConfig_" + configVer, configRequest.downloadHandler.text);
			}
			configRequest = null;
			initialized = true;
		}
	}

	/// <summary>
	/// Ordinal scan that returns the first position of c, or -1. ReadConfig uses it to find the
	/// first '=', so a value may itself contain '=': "OpenLink=a?b=c" gives key OpenLink and value
	/// "a?b=c".
	/// </summary>
	protected static int IndexOf (string _str, char c)
	{
		for (int i = 0; i < _str.Length; i++)
		{
			if (_str [i] == c)
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Parses the text into a fresh games list and newGameID. The entry being built is held in
	/// newGame and is added to the list when the next ID line or the end of the text is reached.
	/// </summary>
	void ReadConfig (string data)
	{
		newGameID = "";
		games = new List <GameInfo> ();

		// A leading byte-order mark is dropped so that the first key compares correctly.
		if (data.Length > 0 && data [0] == '\uFEFF')
		{
			data = data.Substring (1);
		}

		// GameConfig keys that start with GamesPromo_ become lines without the prefix and are
		// placed before the file's lines. Because only the first NewGameID is kept, a
		// GamesPromo_NewGameID value here wins over the file's value. These lines also come before
		// any ID line.
		TwoStringArrays keysValues = GameConfig_GetConfigKeysAndValuesStartingWith ("GamesPromo_");
		if (keysValues.array1.Length > 0) // add options from GameConfig
		{
			string str = "";
			for (int i = 0; i < keysValues.array1.Length; i++)
			{
				str += "\n" + keysValues.array1 [i].Substring ("GamesPromo_".Length) + "=" + keysValues.array2 [i];
			}
			data = str + "\n" + data;
		}

		// Windows line endings are normalised first, so each entry lands in its own element after
		// the split on '\n'.
		string[] lines = data.Replace ("\r\n", "\n").Split ('\n');

		// This is the base folder for Icon and Screen names: everything up to and including the
		// last '/'. For example, "promo/games.txt" gives "promo/", and Icon=a.png becomes
		// "promo/a.png". A path with no slash is used whole as the prefix.
		int i_slash = configPath.LastIndexOf ('/');
		string url;
		if (i_slash >= 0)
		{
			url = configPath.Substring (0, i_slash + 1);
		}
		else
		{
			url = configPath;
		}

		// Entries whose ID equals this value, ignoring case, are never added, so the running game
		// is left out of its own list.
		string currentGameID = GameConfig_GetConfigValue ("GameID");
		GameInfo newGame = null;

		for (int i = 0; i < lines.Length; i++)
		{
			string line = lines [i].Trim ();
			if (line.Length == 0) // empty line
			{
				continue;
			}
			// Whole-line comments are skipped.
			if (line.Length >= 2 && line [0] == '/' && line [1] == '/')
			{
				continue;
			}
			if (line.Length == 1 && (line [0] == '\r' || line [0] == '\n'))
			{
				continue;
			}
			if (line.Length == 2 && line [0] == '\r' && line [1] == '\n')
			{
				continue;
			}
			int i_comment = line.IndexOf ("//", System.StringComparison.Ordinal);
			if (i_comment >= 0)
			{
				if (i_comment >= 5 && line.Substring (i_comment - 5, 5).Equals ("http:", System.StringComparison.InvariantCultureIgnoreCase))
				{
					// skip comment removing for "http://"
				}
				else
				if (i_comment >= 6 && line.Substring (i_comment - 6, 6).Equals ("https:", System.StringComparison.InvariantCultureIgnoreCase))
				{
					// skip comment removing for "https://"
				}
				else
				if (i_comment >= 4 && line.Substring (i_comment - 4, 4).Equals ("ftp:", System.StringComparison.InvariantCultureIgnoreCase))
				{
					// skip comment removing for "ftp://"
				}
				else
				{
					line = line.Substring (0, i_comment).Trim ();
				}
			}
			int i_equal = IndexOf (line, '=');
			if (i_equal < 0)
			{
				LogError ("Incorrect config line num " + (i + 1) + " without = : " + line);
				continue;
			}
			string leftPart = line.Substring (0, i_equal).Trim ();
			string rightPart = line.Substring (i_equal + 1).Trim ();

			// Only the first NewGameID is kept. Games whose ID line comes before it are compared
			// against the earlier value and so are not marked isNew.
			if (leftPart.Equals ("NewGameID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGameID.Length == 0)
				{
					newGameID = rightPart;
				}
			}
			else if (leftPart.Equals ("ID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// An ID line closes the previous game. That game is kept only if it has an install
				// or open link and is not the running game, and an OpenLink of the literal text
				// "null" is stored as empty. So an entry with OpenLink=null and no store link is
				// still added, but ends up with both links empty.
				if (newGame != null && (newGame.installLink.Length > 0 || newGame.openLink.Length > 0) && !newGame.ID.Equals (currentGameID, System.StringComparison.InvariantCultureIgnoreCase))
				{
					if (newGame.openLink == "null")
					{
						newGame.openLink = "";
					}
					games.Add (newGame);
				}
				newGame = new GameInfo ();
				newGame.ID = rightPart;
				if (newGame.ID.Equals (newGameID, System.StringComparison.InvariantCultureIgnoreCase))
				{
					newGame.isNew = true;
				}
			}
			else if (leftPart.Equals ("Title", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null)
				{
					newGame.title = rightPart;
				}
			}
			else if (leftPart.StartsWith ("Title_", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// The suffix matches the current language code ignoring case. DE, ID, UK and ZH
				// also match the Trl codes GE, IN, UA and CH exactly, and EN fills the title only
				// while it is empty. With code GE, "Title_EN=Hello" followed by "Title_DE=Hallo"
				// gives "Hallo". In the reverse order EN is skipped, and the title stays "Hallo".
				// A backslash followed by n becomes a line break.
				string lang = leftPart.Substring ("Title_".Length);
				if (lang.Equals (Trl_GetCurrentLanguageCode (), System.StringComparison.InvariantCultureIgnoreCase)
				||  lang == "DE" && Trl_GetCurrentLanguageCode ().Equals ("GE")
				||  lang == "ID" && Trl_GetCurrentLanguageCode ().Equals ("IN")
				||  lang == "UK" && Trl_GetCurrentLanguageCode ().Equals ("UA")
				||  lang == "ZH" && Trl_GetCurrentLanguageCode ().Equals ("CH")
				||  lang.Equals ("EN", System.StringComparison.InvariantCultureIgnoreCase) && newGame.title.Length == 0
				)
				{
					if (newGame != null)
					{
						newGame.title = rightPart.Replace ("\\n", "\n");
					}
				}
			}
			else if (leftPart.StartsWith ("Info_", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// Uses the same language matching and fallback as Title_, for the short info text.
				string lang = leftPart.Substring ("Info_".Length);
				if (lang.Equals (Trl_GetCurrentLanguageCode (), System.StringComparison.InvariantCultureIgnoreCase)
				||  lang == "DE" && Trl_GetCurrentLanguageCode ().Equals ("GE")
				||  lang == "ID" && Trl_GetCurrentLanguageCode ().Equals ("IN")
				||  lang == "UK" && Trl_GetCurrentLanguageCode ().Equals ("UA")
				||  lang == "ZH" && Trl_GetCurrentLanguageCode ().Equals ("CH")
				||  lang.Equals ("EN", System.StringComparison.InvariantCultureIgnoreCase) && newGame.info.Length == 0
				)
				{
					if (newGame != null)
					{
						newGame.info = rightPart.Replace ("\\n", "\n");
					}
				}
			}
			else if (leftPart.StartsWith ("Descr_", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// Uses the same language matching and fallback as Title_, for the long
				// description.
				string lang = leftPart.Substring ("Descr_".Length);
				if (lang.Equals (Trl_GetCurrentLanguageCode (), System.StringComparison.InvariantCultureIgnoreCase)
				||  lang == "DE" && Trl_GetCurrentLanguageCode ().Equals ("GE")
				||  lang == "ID" && Trl_GetCurrentLanguageCode ().Equals ("IN")
				||  lang == "UK" && Trl_GetCurrentLanguageCode ().Equals ("UA")
				||  lang == "ZH" && Trl_GetCurrentLanguageCode ().Equals ("CH")
				||  lang.Equals ("EN", System.StringComparison.InvariantCultureIgnoreCase) && newGame.descr.Length == 0
				)
				{
					if (newGame != null)
					{
						newGame.descr = rightPart.Replace ("\\n", "\n");
					}
				}
			}
			else if (leftPart.StartsWith ("NewLabel_", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// Uses the same language matching and fallback as Title_, for the label text.
				string lang = leftPart.Substring ("NewLabel_".Length);
				if (lang.Equals (Trl_GetCurrentLanguageCode (), System.StringComparison.InvariantCultureIgnoreCase)
				||  lang == "DE" && Trl_GetCurrentLanguageCode ().Equals ("GE")
				||  lang == "ID" && Trl_GetCurrentLanguageCode ().Equals ("IN")
				||  lang == "UK" && Trl_GetCurrentLanguageCode ().Equals ("UA")
				||  lang == "ZH" && Trl_GetCurrentLanguageCode ().Equals ("CH")
				||  lang.Equals ("EN", System.StringComparison.InvariantCultureIgnoreCase) && newGame.newLabel.Length == 0
				)
				{
					if (newGame != null)
					{
						newGame.newLabel = rightPart.Replace ("\\n", "\n");
					}
				}
			}
			else if (leftPart.Equals ("Icon", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null)
				{
					// Every value is prefixed with the config folder, so it must be a name
					// relative to that folder.
					newGame.iconFile = url + rightPart;
				}
			}
			else if (leftPart.Equals ("Logo", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// logo is not used
			}
			else if (leftPart.Equals ("Screen", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null)
				{
					newGame.screensFiles.Add (url + rightPart);
				}
			}
			else if (leftPart.Equals ("OpenLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null)
				{
					newGame.openLink = rightPart;
				}
			}
			else if (leftPart.Equals ("GoogleBundleID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// Each store key is applied only when its Platform flag is set, so boundleID and
				// installLink hold the running platform's values. If several matching lines
				// appear, the last one wins.
				if (newGame != null && Platform.google)
				{
					newGame.boundleID = rightPart;
				}
			}
			else if (leftPart.Equals ("GoogleLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.google)
				{
					newGame.installLink = rightPart;
				}
			}
			else if (leftPart.Equals ("AmazonAppstoreBundleID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.amazon)
				{
					newGame.boundleID = rightPart;
				}
			}
			else if (leftPart.Equals ("AmazonAppstoreLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.amazon)
				{
					newGame.installLink = rightPart;
				}
			}
			else if (leftPart.Equals ("UDPHuaweiBundleID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.udp_huawei)
				{
					newGame.boundleID = rightPart;
				}
			}
			else if (leftPart.Equals ("UDPHuaweiLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.udp_huawei)
				{
					newGame.installLink = rightPart;
				}
			}
			else if (leftPart.Equals ("SteamAppId", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// Steam keys also apply to Windows standalone builds, while the OSX keys below are
				// skipped on Steam builds.
				if (newGame != null && (Platform.steam || Platform.winStandalone))
				{
					newGame.boundleID = rightPart;
				}
			}
			else if (leftPart.Equals ("SteamLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && (Platform.steam || Platform.winStandalone))
				{
					newGame.installLink = rightPart;
				}
			}
			else if (leftPart.Equals ("WinStoreBundleID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.winStore)
				{
					newGame.boundleID = rightPart;
				}
			}
			else if (leftPart.Equals ("WinStoreLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.winStore)
				{
					newGame.installLink = rightPart;
				}
			}
			else if (leftPart.Equals ("IOSBundleID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.iOS)
				{
					newGame.boundleID = rightPart;
				}
			}
			else if (leftPart.Equals ("IOSLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				// Platform.inappsForGold decides whether IOSLink or IOSLinkCH is used, so a given
				// build takes only one of them.
				if (newGame != null && Platform.iOS && !Platform.inappsForGold)
				{
					newGame.installLink = rightPart;
				}
			}
			else if (leftPart.Equals ("IOSLinkCH", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.iOS && Platform.inappsForGold)
				{
					newGame.installLink = rightPart;
				}
			}
			else if (leftPart.Equals ("OSXBundleID", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.macOsStandalone && !Platform.steam)
				{
					newGame.boundleID = rightPart;
				}
			}
			else if (leftPart.Equals ("OSXLink", System.StringComparison.InvariantCultureIgnoreCase))
			{
				if (newGame != null && Platform.macOsStandalone && !Platform.steam)
				{
					newGame.installLink = rightPart;
				}
			}
			else
			{
				// Unknown keys are logged and skipped, and parsing goes on with the next line.
				LogError ("Unknown config key " + line);
			}
		}
		// Flushes the last game using the same rule as each ID line.
		if (newGame != null && (newGame.installLink.Length > 0 || newGame.openLink.Length > 0) && !newGame.ID.Equals (currentGameID, System.StringComparison.InvariantCultureIgnoreCase))
		{
			if (newGame.openLink == "null")
			{
				newGame.openLink = "";
			}
			games.Add (newGame);
		}
	}
}
