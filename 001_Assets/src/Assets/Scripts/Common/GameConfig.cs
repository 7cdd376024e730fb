/*
 * Holds the game's key=value settings, the app version and the localization and campaign text
 * files, and keeps them current from a per-platform server. The first call to any static accessor
 * runs Initialize. It picks either the settings bundled in Resources or a cached downloaded copy,
 * whichever has the higher ConfigVersion, and purges stale downloads when the bundled copy wins.
 * The singleton component then fetches the config at start and every three hours, and notifies
 * registered callbacks when a newer version arrives. Language and campaign downloads go into a
 * queue that Update runs one at a time, storing each result in PlayerPrefs.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameConfig : MonoBehaviour
{
  static public string languageLocalizationDir = "Localization";
  static public string languageFilePrefix = "loc"; // loc01.txt, loc02.txt etc
  static public string languagePlayerProfileKey = "Language";

  /// <summary>
  /// Taken from the ApplicationVersion entry of the bundled config only, so a downloaded config
  /// never changes it.
  /// </summary>
  protected static string applicationVersion = "";
  /// <summary>
  /// Set only when the server config advertises an ApplicationVersion higher than the bundled one;
  /// stays empty otherwise.
  /// </summary>
  protected static string newerApplicationVersionAvailable = "";
  /// <summary>
  /// Invoked in registration order after a download replaces configValues with a newer version;
  /// null entries are skipped.
  /// </summary>
  protected static List<Action> configUpdatedEvents = new List<Action>();
  protected static bool newConfigValuesDownloaded = false;
  /// <summary>
  /// Set by the first Awake; any later GameConfig object destroys itself, so instance-only work
  /// such as the download queue lives on one object.
  /// </summary>
  public static GameConfig instance = null;
  /// <summary>
  /// TrimEnd keeps a trailing slash in the base URL from doubling before the path; this field is
  /// the fallback when no other platform flag matches in GetServerUrl.
  /// </summary>
  public string serverUrl = CloudSave_Config.URLtoServer.TrimEnd('/') + "/SpaceCommander/Android";
  public string serverUrl_iOS = CloudSave_Config.URLtoServer.TrimEnd('/') + "/SpaceCommander/iOS";
  public string serverUrl_OSX = CloudSave_Config.URLtoServer.TrimEnd('/') + "/SpaceCommander/OSX";
  public string serverUrl_WindowsStore = CloudSave_Config.URLtoServer.TrimEnd('/') + "/SpaceCommander/WindowsStore";
  public string serverUrl_Steam = CloudSave_Config.URLtoServer.TrimEnd('/') + "/SpaceCommander/Steam";
  public static string configFile = "GameConfig";
  public static string keyGameID = "GameID";
  public static string keyConfigVersion = "ConfigVersion";
  public static string keyApplicationVersion = "ApplicationVersion";
  /// <summary>
  /// Kept apart from configValues so that versions of bundled localizations and campaigns can still
  /// be compared after a downloaded config replaces the active list.
  /// </summary>
  protected static List<KeyValuePair<string,string>> resourcesConfigValues;
  /// <summary>
  /// The active list, either the bundled or the cached/downloaded one; lookups return the first
  /// matching key, so entry order matters.
  /// </summary>
  protected static List<KeyValuePair<string,string>> configValues;
  /// <summary>
  /// Start time of the last config download attempt, which Update measures the three-hour refresh
  /// against.
  /// </summary>
  protected DateTime lastDownloadingConfigTime;
  /// <summary>
  /// Frame counter that throttles the refresh check to once every 1001 frames.
  /// </summary>
  protected int stepsCounter;
  /// <summary>
  /// True while a language or campaign download is waiting for its response; Update starts no
  /// queued download while it is set.
  /// </summary>
  protected bool downloadingActive;
  protected static bool isInitialized = false;
  protected static bool isDownloadAttemptFinished = false;
  protected static bool isDownloadConnectionSucceeded = false;

  /// <summary>
  /// Packs up to four dot-separated numbers with weights 1000000, 10000, 100 and 1, e.g. "1.2.3"
  /// gives 1000000 + 20000 + 300 = 1020300; empty gives 0, five or more parts log and give 0, and a
  /// non-numeric part makes int.Parse throw.
  /// </summary>
  public static int GetVersionNumber(string ver)
  { // str in format '#.#.#.#' to int
      if (ver.Length==0)
        return 0;
      string[] parts = ver.Trim().Split('.');
      if (parts.Length>4) {
          Debug.LogError("GetVersionNumber - too many parts in version (max 4): " + ver);
          return 0;
      }
      int res = 0;
      int mul = 1000000; // major * 10000 + minor * 100 + build * 1 + rev / 10000
      for (int i=0; i<parts.Length; ++i) {
          res += int.Parse(parts[i].Trim()) * mul;
          mul = mul / 100;
      }
      return res;
  }
    
  /// <summary>
  /// Weights are 1000, 100, 10 and 1, e.g. "1.2.3" gives 1000 + 200 + 30 = 1230; results above
  /// 32767 are clamped so the cast to short cannot wrap.
  /// </summary>
  public static short GetVersionNumberShort(string ver)
  {
      if (ver.Length==0)
        return 0;
      string[] parts = ver.Trim().Split('.');
      if (parts.Length>4) {
          Debug.LogError("GetVersionNumberShort - too many parts in version (max 4): " + ver);
          return 0;
      }
      int res = 0;
      int mul = 1000; // major * 1000 + minor * 100 + build
      for (int i=0; i<parts.Length; ++i) {
          res += int.Parse(parts[i].Trim()) * mul;
          mul = mul / 10;
      }
      if (res > 32767) {
        Debug.LogError("GetVersionNumberShort - version number too big");
        res = 32767;
      }
      return (short)res;
  }

  public static bool IsConfigDownloadAttemptFinished()
  {
      return isDownloadAttemptFinished;
  }

  public static bool IsCurrentConfigDownloadConnectionSucceeded()
  {
    return isDownloadConnectionSucceeded;
  }

  public static string GetApplicationVersion()
  {
    Initialize();
    return applicationVersion;
  }

  public static string GetNewerApplicationVersionAvailable()
  {
      return newerApplicationVersionAvailable;
  }

  public static void RegisterConfigValuesDownloadedCallback(Action callback)
  {
      configUpdatedEvents.Add(callback);
  }

  /// <summary>
  /// Removes every occurrence of the callback; the index advances only when nothing was removed, so
  /// adjacent duplicates are not skipped.
  /// </summary>
  public static void UnregisterConfigValuesDownloadedCallback(Action callback)
  {
      for (int i=0; i<configUpdatedEvents.Count; ) {
          if (configUpdatedEvents[i] == callback)
            configUpdatedEvents.RemoveAt(i);
          else
            ++i;
      }
  }

  /// <summary>
  /// Key matching is case-insensitive, the same as in GetConfigValue.
  /// </summary>
  public static bool HaveConfigValue(string key)
  {
      Initialize();
      for (int i=0; i<configValues.Count; ++i) {
          if (String.Equals(key, configValues[i].Key, StringComparison.OrdinalIgnoreCase))
            return true;
      }
      return false;
  }

  public static string GetConfigValue(string key)
  {
      Initialize();
      return GetConfigValue(configValues, key);
  }

  /// <summary>
  /// Missing keys give "" and so 0 without an error; only a present, non-integer value is logged.
  /// </summary>
  public static int GetConfigValueAsInt(string key)
  {
      string value = GetConfigValue(key);
      if(value.Length == 0)
        return 0;
      int result = 0;
      if(Int32.TryParse(value, out result))
        return result;
      Debug.LogError("GetConfigValueAsInt("+key+") - value is not int: " + value);
      return 0;
  }

  /// <summary>
  /// Any non-zero integer counts as true; a missing key or a non-numeric value gives false.
  /// </summary>
  public static bool GetConfigValueAsBool(string key)
  {
      return GetConfigValueAsInt(key) != 0;
  }

  public static float GetConfigValueAsFloat(string key)
  {
      string value = GetConfigValue(key);
      if(value.Length == 0)
        return 0;
      float result = 0;
      // Invariant culture makes "1.5" parse the same under every device locale.
      if(Single.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out result))
        return result;
      Debug.LogError("GetConfigValueAsFloat("+key+") - value is not float: " + value);
      return 0;
  }

  public static string[] GetConfigValues(string key)
  {
      Initialize();
      return GetConfigValues(configValues, key);
  }

  public static TwoStringArrays GetConfigKeysAndValuesStartingWith(string key)
  {
      Initialize();
      return GetConfigKeysAndValuesStartingWith(configValues, key);
  }

  /// <summary>
  /// AntiCheat is initialized first, since Initialize may read ObscuredPrefs.
  /// </summary>
  public void Awake()
  {
      AntiCheat.Initialize();

      if( instance == null ) {
          instance = this;
          GameObject.DontDestroyOnLoad( gameObject );
      }
      else {
          Debug.LogError("GameConfig - duplicated object");
          Destroy(this.gameObject);
          return;
      }

      Initialize();

      // No server config is fetched on Nintendo Switch, so it runs on the bundled or cached values
      // only.
      if(!Platform.nintendoSwitch)
        StartCoroutine(DownloadConfigFromServer(true));
  }

  public static void Log(string msg)
  {
  }

  /// <summary>
  /// The periodic refresh passes firstTime false, so it never prompts about the system language
  /// again.
  /// </summary>
  public void Update()
  {
    stepsCounter++;
    if(stepsCounter > 1000)
    {
        stepsCounter = 0;

      if(!Platform.nintendoSwitch)
      {
        double hoursDiff = (DateTime.Now - lastDownloadingConfigTime).TotalHours;
        if(hoursDiff >= 3.0) // 3 hours
        {
            StartCoroutine(DownloadConfigFromServer(false));
        }
      }
    }

    // StartCoroutine runs the download up to its first yield at once, setting downloadingActive
    // before the next frame, so only one queued download is in flight; the config download itself
    // does not use this flag.
    if(downloadsQueue.Count > 0 && !downloadingActive)
    {
      IEnumerator coroutine = downloadsQueue[0];
      downloadsQueue.RemoveAt(0);
      StartCoroutine(coroutine);
    }
  }

  /// <summary>
  /// The flag is set before any work because steps below, such as HaveConfigValue, call Initialize
  /// again and must return immediately instead of recursing.
  /// </summary>
  protected static void Initialize()
  {
      if(isInitialized)
        return;
      isInitialized = true;

      Platform.CheckDevMode();

      Trl.UpdateChangedSystemLanguageID();

      List<KeyValuePair<string,string>> gameConfigValuesInResources;
      TextAsset textAsset = (TextAsset)Resources.Load(languageLocalizationDir + "/" + configFile, typeof(TextAsset));
      if(textAsset != null) {
          gameConfigValuesInResources = ReadConfigValues(textAsset.text);
          applicationVersion = GetConfigValue(gameConfigValuesInResources, keyApplicationVersion);
      }
      else {
          gameConfigValuesInResources = new List<KeyValuePair<string,string>>();
      }
      resourcesConfigValues = gameConfigValuesInResources;

      List<KeyValuePair<string,string>> gameConfigValuesInPrefs;
	  if(ObscuredPrefs.HasKey(configFile)) {
          gameConfigValuesInPrefs = ReadConfigValues(ObscuredPrefs.GetString(configFile));
      }
      else {
          gameConfigValuesInPrefs = new List<KeyValuePair<string,string>>();
      }

      // Missing versions count as 0, so with no cached copy (0) the bundled list wins even when
      // its own version is empty.
      if(GameConfig.GetVersionNumber( GetConfigValue(gameConfigValuesInResources, GameConfig.keyConfigVersion) ) >= GameConfig.GetVersionNumber(GetConfigValue(gameConfigValuesInPrefs, GameConfig.keyConfigVersion))) {
          // The bundled copy wins, so cached downloads may be older than what ships with the app
          // and are removed below.
          configValues = gameConfigValuesInResources; // app update - remove obsolete cached config values and localizations, or update current language
          if(ObscuredPrefs.HasKey(configFile)) {
			  ObscuredPrefs.DeleteKey(configFile);
              ObscuredPrefs.Save();
              GameConfig.Log("GameConfig: GameConfig: Deleted old downloaded GameConfig");
          }

          LocalizationInfo[] locsAll = GetLocalizationsInfo(false,gameConfigValuesInResources);
          foreach(LocalizationInfo loc in locsAll) {
              // "loc01.txt" becomes "loc01", the same PlayerPrefs key under which
              // DownloadLangFromServer stores that language.
              string lanCode = StripExtFromLanguageFileName(loc.fileName);
              if(PlayerPrefs.HasKey(lanCode) || PlayerPrefs.HasKey(lanCode + "_ver")) {
                  PlayerPrefs.DeleteKey(lanCode);
                  PlayerPrefs.DeleteKey(lanCode + "_ver");
                  GameConfig.Log("GameConfig: Deleted old downloaded localization " + lanCode);
              }
          }

          // Campaign keys are "locCamp" + index + language code, for indices 0 to 31 of the
          // current language only, matching the range GetLanguageData reads.
          for(int ic=0; ic<32; ic++) {
              string campKey = "locCamp" + ic + Trl.GetCurrentLanguageCode();
              if(PlayerPrefs.HasKey(campKey) || PlayerPrefs.HasKey(campKey + "_ver")) {
                  PlayerPrefs.DeleteKey(campKey);
                  PlayerPrefs.DeleteKey(campKey + "_ver");
                  GameConfig.Log("GameConfig: Deleted old downloaded campaign " + campKey);
              }
          }
      }
      else {
          configValues = gameConfigValuesInPrefs;
      }

      if(GameConfig.HaveConfigValue("DefUseNationalVoices"))
        MUI_data.defUseNationalVoices = GetConfigValueAsBool("DefUseNationalVoices");
  }

  /// <summary>
  /// Returns the position of the first occurrence of c, or -1.
  /// </summary>
  protected static int IndexOf(string _str, char c)
  {
      for(int i=0; i<_str.Length; i++) {
          if(_str[i] == c)
            return i;
      }
      return -1; // not found
  }

  protected static List<KeyValuePair<string,string>> ReadConfigValues(string _data)
  {
      List<KeyValuePair<string,string>> result = new List<KeyValuePair<string,string>>();
      string text = _data;

      // A leading U+FEFF byte order mark would otherwise become part of the first key.
      if(text.Length > 0 && text[0] == 0xFEFF)
          { // Found Byte Order Mask
              text = text.Substring(1);
          }

      // Entries from Platform.dev_mode_contents are inserted at the front, so first-match lookups
      // prefer them over the file; among themselves they end up in reverse order.
      for(int side=0; side<2; ++side) // 0==normal file, 1==platform dev_mode_contents
      {
          String[] lines;
          if(side == 0) {
              lines = text.Replace("\r\n", "\n").Split('\n'); // to be compatible with Windows, Mac, Linux text files
          }
          else { // dev_mode_contents
              if(Platform.dev_mode_contents.Length <= 0)
                  break;
              lines = Platform.dev_mode_contents.Replace("\r\n", "\n").Split('\n');
          }
          for(int i=0; i<lines.Length; ++i) {
              string s = lines[i].Trim();
              if(s.Length==0
                  || (s.Length>=2 && s[0]=='/' && s[1]=='/') // comment line "// comment"
                  || (s.Length==1 && (s[0]=='\r' || s[0]=='\n'))
                  || (s.Length==2 && s[0]=='\r' && s[1]=='\n')
                  )
                continue;
              int idx = IndexOf(s, "//"[0]);
              if(idx >= 0) {
                  if( ! (idx >= 5 && String.Equals(s.Substring(idx-5, 5), "http:", StringComparison.OrdinalIgnoreCase)) )
                  if( ! (idx >= 6 && String.Equals(s.Substring(idx-6, 6), "https:", StringComparison.OrdinalIgnoreCase)) )
                  if( ! (idx >= 4 && String.Equals(s.Substring(idx-4, 4), "ftp:", StringComparison.OrdinalIgnoreCase)) )
                    s = s.Substring(0,idx).Trim(); // remove comments "xxx; // comment"
              }
              // Splitting at the first '=' lets values contain further '=' characters.
              idx = IndexOf(s, '=');
              if(idx < 0) {
                Debug.LogError("GameConfig - incorrect line without = : " + s);
                continue;
              }
              string key = s.Substring(0,idx).Trim();
              string val = s.Substring(idx+1).Trim();
              if(side == 0)
                  result.Add(new KeyValuePair<string,string>(key, val));
              else
                  result.Insert(0, new KeyValuePair<string,string>(key, val));
          }
      }

      return result;
  }

  /// <summary>
  /// The checks run in order, so a build matching several flags gets the first: iOS, then Steam,
  /// macOS standalone, Windows Store, and otherwise the default URL.
  /// </summary>
  protected string GetServerUrl()
  {
    if(Platform.iOS)
      return serverUrl_iOS;
    if(Platform.steam)
      return serverUrl_Steam;
    if(Platform.macOsStandalone)
      return serverUrl_OSX;
    if(Platform.winStore)
      return serverUrl_WindowsStore;
    return serverUrl;
  }

  /// <summary>
  /// The start time is recorded before the request, so a failed or slow download still delays the
  /// next periodic attempt by three hours.
  /// </summary>
  protected IEnumerator DownloadConfigFromServer(bool firstTime)
  {
    lastDownloadingConfigTime = DateTime.Now;
    string url = GetServerUrl() + "/" + configFile + ".txt";
    GameConfig.Log("GameConfig: Downloading GameConfig from: " + CloudSave_Utils.GetUrlWithSecureProtocol(url));
    WWWwrapper www = new WWWwrapper(CloudSave_Utils.GetWebGLUrlProxy(CloudSave_Utils.GetUrlWithSecureProtocol(url)), null); // returns immediately

    yield return www;

      newConfigValuesDownloaded = false;
      if(!String.IsNullOrEmpty(www.error)) {
          // A 404 or a missing-file error means the server was reachable, so it is reported as a
          // successful connection with nothing to apply.
          if(www.error.Contains("404") || www.error.Contains("java.io.FileNotFoundException")) {
              GameConfig.Log("GameConfig: Download GameConfig connection succeeded but there is no file on server.");
              isDownloadConnectionSucceeded = true; // connection was successful
          }
          else {
            GameConfig.Log("GameConfig: Download GameConfig failed with error: " + www.error);
            isDownloadConnectionSucceeded = false;
          }
      }
      else {
          GameConfig.Log("GameConfig: Download GameConfig succeeded.");
		  string remoteText = www.text;
          List<KeyValuePair<string,string>> gameConfigValues = ReadConfigValues(remoteText);
          string newID = GetConfigValue(gameConfigValues, keyGameID);
          // The config is applied only when its GameID equals the game's own; an empty GameID on
          // the server is ignored without logging.
          if(newID != CloudSave_Game.gameID) {
              if(newID.Length > 0)
                Debug.LogError("GameConfig: !!! invalid gameID=" + newID + " on server !!!!");
          }
          else {
              string newVer = GetConfigValue(gameConfigValues, keyConfigVersion);
              // The comparison is with the active configValues, so an equal or older server
              // version is not stored and does not trigger callbacks.
              if(GetVersionNumber(newVer) > GetVersionNumber(GetConfigValue(keyConfigVersion))) {
                  GameConfig.Log("GameConfig: Downloaded newer GameConfig with version=" + newVer);
				  ObscuredPrefs.SetString(configFile, remoteText);
                  ObscuredPrefs.Save();
                  configValues = gameConfigValues;
                  newConfigValuesDownloaded = true;
              }
              string newAppVer = GetConfigValue(gameConfigValues, keyApplicationVersion);
              if(GetVersionNumber(newAppVer) > GetVersionNumber(applicationVersion))
                newerApplicationVersionAvailable = newAppVer;
          }
          isDownloadConnectionSucceeded = true;
      }
      isDownloadAttemptFinished = true;

      if(newConfigValuesDownloaded) {
	      for(int i=0; i<configUpdatedEvents.Count; ++i) {
              if(configUpdatedEvents[i] != null)
                configUpdatedEvents[i]();
          }
      }

      // Keys are built from the system language code, e.g. code "01" gives "loc01_available" and
      // "loc01_syschecked".
      if(firstTime) {
          string sysLanCode = Trl.GetSystemLanguageID();
          string lanAvailableKey = languageFilePrefix + sysLanCode + "_available";
          string lanSysCheckedKey = languageFilePrefix + sysLanCode + "_syschecked";

          LocalizationInfo[] locs = GetLocalizationsInfo(false, configValues);
          int newLanIndex = FindLanguageInConfig(locs, sysLanCode);
          // The syschecked state is read before it is set, so it tells whether an earlier
          // first-time run already saw this system language.
          bool newLanIndexSysChecked = PlayerPrefs.HasKey(lanSysCheckedKey);
          PlayerPrefs.SetInt(lanSysCheckedKey, 1);
          if(newLanIndex >= 0 && !PlayerPrefs.HasKey(lanAvailableKey)) {
              if(Trl.GetCurrentLanguageCode() != sysLanCode) {
                  // On the first sighting the language is downloaded and switched to without
                  // asking; yield break then skips the newer-language and campaign checks for this
                  // run.
                  if(!newLanIndexSysChecked) {
                      PlayerPrefs.SetInt(lanAvailableKey, 1); // mark the language this first time
                      downloadsQueue.Add(DownloadLanguageFromServer(sysLanCode, locs[newLanIndex].version, true, false));
                      yield break;
                  }
                  else {
                      // On later runs the switch is only offered: these fields feed
                      // HaveNewLanguageInfo and GetNewLanguageInfoMessage.
                      newLanguageInfoCode = sysLanCode;
                      newLanguageInfoVersion = locs[newLanIndex].version;
                      newLanguageInfoMessage = locs[newLanIndex].changeLanguageQuestion;
                  }
              }
              else {
                 PlayerPrefs.SetInt(lanAvailableKey, 1); // mark the language this first time, no need to do nothing if the same language
              }
          }
      }
      CheckDownloadNewerLanguage(Trl.GetCurrentLanguageCode(), firstTime, false);
      CheckDownloadNewerCampaigns(Trl.GetCurrentLanguageCode(), firstTime);
  }

  /// <summary>
  /// Queues a download when configValues lists a higher version than the installed one, e.g.
  /// installed "1.0" (1000000) against "1.1" (1010000); a language absent from the config yields
  /// "0" and is never queued.
  /// </summary>
  protected void CheckDownloadNewerLanguage(string lan, bool setLanguageAfterDownload, bool setLanguageInPrefs)
  {
      string verCurr = GetLanguageDataVersion(lan);
      int verCurrNum = GameConfig.GetVersionNumber(verCurr);
      string verNew = GetLanguageVersionFromConfig(configValues, lan);
      int verNewNum = GameConfig.GetVersionNumber(verNew);

      GameConfig.Log("GameConfig: CheckDownloadNewerLanguage curr=" + lan + " verCurr=" + verCurr + " verCurrNum=" + verCurrNum + " verNew=" + verNew + " verNewNum=" + verNewNum);

      if(verNewNum > verCurrNum)
        downloadsQueue.Add(DownloadLanguageFromServer(lan, verNew, setLanguageAfterDownload, setLanguageInPrefs));
  }

  /// <summary>
  /// The installed version is the downloaded "_ver" when the campaign's key is in PlayerPrefs (or
  /// "0" if that version is missing), otherwise the bundled version with the same file name,
  /// otherwise "0".
  /// </summary>
  protected void CheckDownloadNewerCampaigns(string lan, bool setLanguageAfterDownload)
  {
      LocalizationInfo[] campsNew = GetLocalizationsInfo(true, configValues);
      LocalizationInfo[] campsResources = GetLocalizationsInfo(true, resourcesConfigValues);
      for(int i=0; i<campsNew.Length; ++i) {
          if(campsNew[i].languageCode.Equals(lan,StringComparison.OrdinalIgnoreCase)) {
              string verCurr = "0";
              if(PlayerPrefs.HasKey(campsNew[i].name)) {
                  if(PlayerPrefs.HasKey(campsNew[i].name + "_ver"))
                      verCurr = PlayerPrefs.GetString(campsNew[i].name + "_ver");
              }
              else {
                  for(int j=0; j<campsResources.Length; ++j) {
                      if(campsResources[j].fileName.Equals(campsNew[i].fileName)) {
                          verCurr = campsResources[j].version;
                          break;
                      }
                  }
              }
              int verCurrNum = GameConfig.GetVersionNumber(verCurr);
              string verNew = campsNew[i].version;
              int verNewNum = GameConfig.GetVersionNumber(verNew);

              GameConfig.Log("GameConfig: CheckDownloadNewerCampaigns  " + campsNew[i].name + " verCurr=" + verCurr + " verCurrNum=" + verCurrNum + " verNew=" + verNew + " verNewNum=" + verNewNum);

              if(verNewNum > verCurrNum)
                  downloadsQueue.Add(DownloadCampaignFromServer(campsNew[i].name, verNew, setLanguageAfterDownload));
          }
      }
  }

  /// <summary>
  /// FIFO of pending language and campaign downloads, started one at a time by Update.
  /// </summary>
  protected List<IEnumerator> downloadsQueue = new List<IEnumerator>();

  protected static string newLanguageInfoCode = "";
  protected static string newLanguageInfoVersion = "";
  protected static string newLanguageInfoMessage = "";
  /// <summary>
  /// Filled when the pending-language message is taken, and consumed by OnApplyNewLanguageChange.
  /// </summary>
  protected static string applyNewLanguageInfoCode = "";

  /// <summary>
  /// A version of "0" means either a download with no stored version or a language unlisted in the
  /// bundled config, and both count as having no data.
  /// </summary>
  public static bool HaveLanguageData(string lanCode)
  {
      string version = GetLanguageDataVersion(lanCode);
      if(version == "0")
        return false;
      string key = languageFilePrefix + lanCode;
      if(PlayerPrefs.HasKey(key))
        return true;
      if(Resources.Load(GameConfig.languageLocalizationDir + "/" + key, typeof(TextAsset)) == null)
        return false;
      return true;
  }

  /// <summary>
  /// The base text comes from the downloaded copy when present, else from Resources, and is "" if
  /// neither exists; the optional additions "loc&lt;code&gt;2" and "loc&lt;code&gt;3" and campaign
  /// texts 0 to 31 are appended, each after a newline.
  /// </summary>
  public static string GetLanguageData(string lanCode)
  {
      GameConfig.Initialize();
      string key = languageFilePrefix + lanCode;
      string data = null;
      if(PlayerPrefs.HasKey(key)) {
          data = PlayerPrefs.GetString(key);
      }
      else {
          TextAsset resAsset = (TextAsset)Resources.Load(GameConfig.languageLocalizationDir + "/" + key, typeof(TextAsset));
          if(resAsset == null)
            return "";
          data = resAsset.text;
      }

      // additions
      string key2 = languageFilePrefix + lanCode + "2";
      TextAsset resAsset2 = (TextAsset)Resources.Load(GameConfig.languageLocalizationDir + "/" + key2, typeof(TextAsset));
      if(resAsset2 != null) {
          data += "\n" + resAsset2.text;
      }

      string key3 = languageFilePrefix + lanCode + "3";
      TextAsset resAsset3 = (TextAsset)Resources.Load(GameConfig.languageLocalizationDir + "/" + key3, typeof(TextAsset));
      if(resAsset3 != null) {
          data += "\n" + resAsset3.text;
      }

      for(int i=0; i<32; ++i) {
        string campKey = "locCamp" + i + lanCode;
        string campLanguageData = "";
        if(PlayerPrefs.HasKey(campKey)) {
            campLanguageData = PlayerPrefs.GetString(campKey);
            // Downloaded campaign text may keep a byte order mark, which would otherwise land in
            // the middle of the joined data.
            if(campLanguageData.Length > 0 && campLanguageData[0] == 0xFEFF) {
                campLanguageData = campLanguageData.Substring(1);
            }
        }
        else {
            TextAsset campResAsset = (TextAsset)Resources.Load(GameConfig.languageLocalizationDir + "/" + campKey, typeof(TextAsset));
            if(campResAsset != null)
                campLanguageData = campResAsset.text;
        }
        if(campLanguageData.Length > 0) {
            data += "\n" + campLanguageData;
        }
      }

      return data;
  }

  /// <summary>
  /// A downloaded copy takes precedence; otherwise the version comes from the bundled config, not
  /// the active one, so a language listed only in a downloaded config reports "0".
  /// </summary>
  public static string GetLanguageDataVersion(string lanCode)
  {
      GameConfig.Initialize();
      string key = languageFilePrefix + lanCode;
      if(PlayerPrefs.HasKey(key)) {
          if(PlayerPrefs.HasKey(key + "_ver"))
              return PlayerPrefs.GetString(key + "_ver");
          return "0";
      }
      else {
          return GetLanguageVersionFromConfig(resourcesConfigValues, lanCode);
      }
  }

  protected static string GetLanguageVersionFromConfig(List<KeyValuePair<string,string>> values, string languageCode)
  {
      LocalizationInfo[] locs = GetLocalizationsInfo(false, values);
      int idx = FindLanguageInConfig(locs, languageCode);
      if(idx >= 0)
          return locs[idx].version;
      return "0";
  }

  public static bool HaveNewLanguageInfo()
  {
      if(newLanguageInfoCode.Length > 0)
        return true;
      return false;
  }

  /// <summary>
  /// Taking the message marks the language available, moves its code to the apply slot and clears
  /// the pending code, so HaveNewLanguageInfo then returns false; the message text itself stays
  /// returned on later calls.
  /// </summary>
  public static string GetNewLanguageInfoMessage()
  {
      if(newLanguageInfoCode.Length > 0) { // lang needs to be downloaded so we can switch to it
          PlayerPrefs.SetInt(GameConfig.languageFilePrefix + newLanguageInfoCode + "_available", 1);
          applyNewLanguageInfoCode = newLanguageInfoCode;
          newLanguageInfoCode = ""; // use only once
      }
      return newLanguageInfoMessage;
  }

  /// <summary>
  /// Switches at once when the language data is present; otherwise queues a download that switches
  /// after arrival and persists the choice. The code is cleared, so repeat calls do nothing.
  /// </summary>
  public void OnApplyNewLanguageChange()
  {
      if(applyNewLanguageInfoCode.Length == 0)
        return;
      if(GameConfig.HaveLanguageData(applyNewLanguageInfoCode)) {
          Trl.SetDownloadedLanguage(applyNewLanguageInfoCode, true);
      }
      else {
          downloadsQueue.Add(DownloadLanguageFromServer(applyNewLanguageInfoCode, newLanguageInfoVersion, true, true));
      }
      applyNewLanguageInfoCode = "";
  }

  /// <summary>
  /// Unlike the first-time check, a downloaded language here is both applied and saved as the
  /// chosen language.
  /// </summary>
  public void CheckUpdateChangedLanguage(string lan)
  {
      CheckDownloadNewerLanguage(lan, true, true);
      CheckDownloadNewerCampaigns(lan, true);
  }

  protected IEnumerator DownloadLanguageFromServer(string locCode, string locVer, bool setLanguageAfterDownload, bool setLanguageInPrefs)
  {
      return DownloadLangFromServer(locCode, languageFilePrefix + locCode, locVer, setLanguageAfterDownload, setLanguageInPrefs);
  }

  /// <summary>
  /// The campaign is filed under the language that is current when the download is queued.
  /// </summary>
  protected IEnumerator DownloadCampaignFromServer(string locName, string locVer, bool setLanguageAfterDownload)
  {
      return DownloadLangFromServer(Trl.GetCurrentLanguageCode(), locName, locVer, setLanguageAfterDownload, false);
  }

  /// <summary>
  /// On success the text and version go to PlayerPrefs under locName and locName + "_ver", the keys
  /// GetLanguageDataVersion and the campaign check read; on error nothing is stored.
  /// </summary>
  protected IEnumerator DownloadLangFromServer(string locCode, string locName, string locVer, bool setLanguageAfterDownload, bool setLanguageInPrefs)
  {
    downloadingActive = true;
    string url = GetServerUrl() + "/" + locName + ".txt";
    GameConfig.Log("GameConfig: Downloading localization file from: " + CloudSave_Utils.GetUrlWithSecureProtocol(url));
    WWWwrapper www = new WWWwrapper(CloudSave_Utils.GetWebGLUrlProxy(CloudSave_Utils.GetUrlWithSecureProtocol(url)), null); // returns immediately

    yield return www;
    // Cleared as soon as the response arrives, so Update can start the next queued download.
    downloadingActive = false;

      if(!String.IsNullOrEmpty(www.error))
      {
          GameConfig.Log("GameConfig: Download localization file failed with error: " + www.error);
      }
      else
      {
          GameConfig.Log("GameConfig: Download localization file " + locName + " with version " + locVer + " succeeded.");

          string dataStr = www.text;
          PlayerPrefs.SetString(locName, dataStr);
          PlayerPrefs.SetString(locName + "_ver", locVer);

          if(setLanguageAfterDownload)
            Trl.SetDownloadedLanguage(locCode, setLanguageInPrefs);
      }
  }

  /// <summary>
  /// Returns the first case-insensitive match, "" for a missing key, and null only when the list
  /// itself is null.
  /// </summary>
  protected static string GetConfigValue(List<KeyValuePair<string,string>> values, string key)
  {
      if(values == null)
        return null;
      for(int i=0; i<values.Count; ++i) {
          if(String.Equals(key, values[i].Key, StringComparison.OrdinalIgnoreCase))
            return values[i].Value;
      }
      return ""; // not found
  }

  protected static string[] GetConfigValues(List<KeyValuePair<string,string>> values, string key)
  {
      Initialize();
      List<string> results = new List<string>();
      for(int i=0; i<values.Count; ++i) {
          if(String.Equals(key, values[i].Key, StringComparison.OrdinalIgnoreCase))
            results.Add(values[i].Value);
      }
      return results.ToArray();
  }

  /// <summary>
  /// Matches the key exactly or, when keySecond is non-empty, that second key, returning matched
  /// keys and values in parallel arrays in list order.
  /// </summary>
  protected static TwoStringArrays GetConfigKeysAndValues(List<KeyValuePair<string,string>> values, string key, string keySecond = "")
  {
      Initialize();
      List<string> foundKeys = new List<string>();
      List<string> results = new List<string>();
      for(int i=0; i<values.Count; ++i) {
          if(!String.Equals(key, values[i].Key, StringComparison.OrdinalIgnoreCase)) 
              if(!(keySecond != "" && String.Equals(keySecond, values[i].Key, StringComparison.OrdinalIgnoreCase)))
                  continue;
          foundKeys.Add(values[i].Key);
          results.Add(values[i].Value);
      }
      return new TwoStringArrays(foundKeys.ToArray(), results.ToArray());
  }

  /// <summary>
  /// Case-insensitive prefix match, returning matched keys and values in parallel arrays.
  /// </summary>
  protected static TwoStringArrays GetConfigKeysAndValuesStartingWith(List<KeyValuePair<string,string>> values, string key)
  {
      Initialize();
      List<string> foundKeys = new List<string>();
      List<string> results = new List<string>();
      for(int i=0; i<values.Count; ++i) {
          if(!values[i].Key.StartsWith(key, StringComparison.OrdinalIgnoreCase))
			  continue;
          foundKeys.Add(values[i].Key);
          results.Add(values[i].Value);
      }
      return new TwoStringArrays(foundKeys.ToArray(), results.ToArray());
  }

  public static LocalizationInfo[] GetLocalizationsInfo(bool inclAvailableSoon = false)
  {
      Initialize();
      return GetLocalizationsInfo(false, configValues, inclAvailableSoon);
  }

  /// <summary>
  /// Language entries use key "loc" (or "loc-" for available-soon when requested) and campaigns
  /// "locCamp"; several entries may share the same key, e.g. "loc = loc01.txt 1.2 English Switch to
  /// English?" gives file loc01.txt, code "01", version 1.2, name English and the question "Switch
  /// to English?".
  /// </summary>
  static protected LocalizationInfo[] GetLocalizationsInfo(bool camp, List<KeyValuePair<string,string>> values, bool inclAvailableSoon = false)
  {
      TwoStringArrays lans = GetConfigKeysAndValues(values, camp ?"locCamp" :languageFilePrefix, inclAvailableSoon ?languageFilePrefix + "-" :"");
      List<LocalizationInfo> results = new List<LocalizationInfo>();
      for(int i=0; i<lans.array2.Length; ++i) {
          string[] parts = lans.array2[i].Split(' ');
          List<string> partsNonEmpty = new List<string>();
          for(int j=0; j<parts.Length; ++j) {
              if(parts[j].Length == 0) // 2 or more spaces in sequence
                continue;
              // Tokens beyond the fourth are joined onto it, so the question text may contain
              // spaces; empty tokens from repeated spaces are dropped first.
              if(partsNonEmpty.Count == 4)
                  partsNonEmpty[3] += " " + parts[j];
              else
                  partsNonEmpty.Add(parts[j]);
          }
          // Languages need file, version, name and question; campaigns need only file and version.
          if(partsNonEmpty.Count < (camp?2:4)) {
              Debug.LogError("GetLocalizationsInfo - not enough params in GameConfig loc=" + lans.array2[i]);
              continue;
          }
          LocalizationInfo li = new LocalizationInfo();
          // Only keys containing '-' can be included through the second key, so this marks the
          // "loc-" entries.
          li.availableSoon = lans.array1[i].IndexOf('-') >= 0;
          li.fileName = partsNonEmpty[0];
          if(camp) {
              int dotTxt = li.fileName.LastIndexOf('.');
              if(dotTxt >= 2)
                  li.languageCode = li.fileName.Substring(dotTxt-2, 2); // get 'Homeland.en.txt' => 'en' part
              else
                  Debug.LogError("GetLocalizationsInfo - .txt missing " + lans.array2[i]);
          }
          else {
              if(li.fileName.Length == 9) // currently we support only 9-char files name: loc01.txt
                  li.languageCode = li.fileName.Substring(3, 2); // 01
              else {
                  Debug.LogError("GetLocalizationsInfo - invalid file name length in GameConfig loc=" + lans.array2[i]);
                  continue;
              }
          }
          li.version = partsNonEmpty[1];
          if(partsNonEmpty.Count > 2) {
              li.name = partsNonEmpty[2].Replace("_", " "); // name can't have space - we use '_' to replace spaces in them
          }
          else {
              // Without a name token the name is the file name up to its first dot, e.g.
              // "Homeland.en.txt" gives "Homeland".
              int dotTxt = li.fileName.IndexOf('.');
              if(dotTxt >= 0)
                  li.name = li.fileName.Substring(0,dotTxt);
          }
          if(partsNonEmpty.Count > 3) {
              li.changeLanguageQuestion = partsNonEmpty[3];
          }
          results.Add(li);
      }
      return results.ToArray();
  }

  /// <summary>
  /// Returns the index of the first case-insensitive code match, or -1.
  /// </summary>
  static protected int FindLanguageInConfig(LocalizationInfo[] localizations, string languageCode)
  {
      for(int i=0; i<localizations.Length; ++i)
      {
          if(String.Equals(languageCode, localizations[i].languageCode, StringComparison.OrdinalIgnoreCase))
            return i;
      }
      return -1; // not found
  }

  /// <summary>
  /// "loc01.txt" gives "loc01"; any other length logs an error and returns Trl.defaultLang instead.
  /// </summary>
  public static string StripExtFromLanguageFileName(string fileName)
  {
      if(fileName.Length != 9) { // we support only 9-char files name: loc01.txt
          Debug.LogError("StripExtFromLanguageFileName - invalid file name length: " + fileName);
          return Trl.defaultLang;
      }
      return fileName.Substring(0, 5); // remove .txt
  }
}


[Serializable]
public class NamesList
{
  public string[] names;

  public void Init(string text)
  {
    // Each '\n' piece is one name; the first piece and the last two are excluded, e.g.
    // "Header\r\nAnna\r\nBob\r\n\r\n" splits into 5 pieces and gives the 2 names "Anna" and "Bob"
    // once trailing spaces and '\r' are trimmed.
    string[] words = text.Split('\n'); // expecting \r\n for text and hence \n\r for words in each line

    names = new string[words.Length-3]; // (exc first line and empty last line)
    char[] charsToTrim = {' ', '\r'};
    for (int i = 0; i < names.Length; ++i)
      names[i] = words[i+1].TrimEnd(charsToTrim);
  }

  /// <summary>
  /// The integer Random.Range excludes its upper bound, so every index from 0 to names.Length - 1
  /// can be picked.
  /// </summary>
  public string Get()
  {
    return names[UnityEngine.Random.Range(0, names.Length)];
  }
}

[Serializable]
public class NameStructure
{
  public int[] index;

  /// <summary>
  /// Parses the '+'-separated indices, e.g. "0+1+5" gives [0, 1, 5]; a non-numeric part makes
  /// int.Parse throw.
  /// </summary>
  public void Init(string text) // "0+1+5"
  {
    string[] words = text.Split('+');

    index = new int[words.Length];
    for (int i = 0; i < index.Length; ++i)
      index[i] = int.Parse(words[i]);
  }
}
