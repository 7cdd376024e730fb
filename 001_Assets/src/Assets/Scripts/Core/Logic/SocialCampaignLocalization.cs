/*
 * Keeps a social campaign's texts for several languages in static state and moves them between the
 * level editor and the campaign save. Load or Init must run first. They fill the language map and
 * set currentLocalization, used for editing and lookups, and defLocalization, the fallback. Save
 * collects the editor's texts into currentLocalization, then writes every language under "Lang_"
 * keys along with separate title and tagline copies. GetTrl and its wrappers instead read a
 * campaign's stored project data by id, without touching the static state.
 */
using JSON;
using System.Collections.Generic;
using LevelEditor;

public static class SocialCampaignLocalization
{
	private const string keyDefLang = "LangDef";
	private const string keyTitlePrefix = "Title_";
	private const string keyTaglinePrefix = "Tagline_";
	private const string keyLangPrefix = "Lang_";

	private static string defLang = "";
	private static Dictionary<string, SocialCampaignTexts> localizations = new Dictionary<string, SocialCampaignTexts>();
	private static SocialCampaignTexts currentLocalization = null;
	private static SocialCampaignTexts defLocalization = null;
	/// <summary>
	/// One-shot flag: when set, the next Save keeps currentLocalization as it is instead of
	/// rebuilding it from the editor, then clears the flag.
	/// </summary>
	private static bool dontCollectDataInNextSave = false;

	/// <summary>
	/// Starts one empty text set in the game's default language, which serves as both current and
	/// fallback.
	/// </summary>
	public static void Init()
	{
		defLang = Trl.defaultLang;
		currentLocalization = new SocialCampaignTexts();
		currentLocalization.SetLang(defLang);
		defLocalization = currentLocalization;
		localizations.Clear();
		localizations.Add(defLang, currentLocalization);
	}
	public static void Reset()
	{
		defLang = "";
		currentLocalization = null;
		defLocalization = null;
		localizations.Clear();
	}

	public static JSONObject Save(CampaignData campaignData)
	{
		JSONObject j = new JSONObject();

		if (dontCollectDataInNextSave)
		{
			dontCollectDataInNextSave = false;
		}
		else
		{
			CollectData(campaignData);
		}

		j.AddField(keyDefLang, defLang);
		foreach (KeyValuePair<string, SocialCampaignTexts> p in localizations)
		{
			string v;
			// Title and tagline are also written as plain Title_<code> and Tagline_<code> fields,
			// so GetTrl can read them without decoding a whole language.
			if (p.Value.TryGet(SocialCampaignLocalization.FormatKey("Title"), out v))
			{
				j.AddField(keyTitlePrefix + p.Key, v);
			}
			if (p.Value.TryGet(SocialCampaignLocalization.FormatKey("Tagline"), out v))
			{
				j.AddField(keyTaglinePrefix + p.Key, v);
			}
			j.AddField(keyLangPrefix + p.Key, p.Value.Save());
		}
		return j;
	}

	private static void AddData(string key, string val)
	{
		currentLocalization.Add(FormatKey(key), val);
	}

	private static void CollectData(CampaignData campaignData)
	{
		// The current language is rebuilt from scratch. Add throws on a repeated id, and inside
		// the try block that leads to the fallback.
		currentLocalization.Clear();

		AddData("Title", campaignData.name);
		if (campaignData.intro.Length != 0)
		{
			// Intro lines are numbered from 1 and empty lines are skipped, so the numbers stay
			// consecutive: ["A", "", "B"] gives Intro_1=A and Intro_2=B. GetTrl stops at the first
			// missing number.
			int cnt = 1;
			for (int i = 0; i < campaignData.intro.Length; i++)
			{
				if (string.IsNullOrEmpty(campaignData.intro[i]))
				{
					continue;
				}
				AddData(string.Format("Intro_{0}", cnt++), campaignData.intro[i]);
			}
		}
		if (!string.IsNullOrEmpty(campaignData.tagline))
		{
			AddData("Tagline", campaignData.tagline);
		}

        try
        {
            List<LocalizationGroupParser.Descriptor> descs = LocalizationGroupParser.Get();
            foreach (LocalizationGroupParser.Descriptor desc in descs)
            {
                foreach (ILogicIdentifiable item in desc.ids)
                {
                    string name;
                    // Dialog items take their trimmed text from the dialog editor; other items use
                    // their Name.
                    if (item is A_Dialoque)
                    {
                        name = LogicEditorDialogs.Get(item.GetID()).Trim();
                    }
                    else
                    {
                        name = item.Name;
                    }
                    AddData(item.GetID(), name);
                }
            }
        }
        catch (System.Exception ex)
        {
            UnityEngine.Debug.LogError(ex.Message);
            UnityEngine.Debug.LogWarning("Localization system fallback to avoid data loss");

            // The fallback copies every dialog text by its numeric id, plus the quest log items,
            // so these texts are still saved.
            foreach (KeyValuePair<int, string> p in LogicEditorDialogs.dialogs)
			{
				AddData(p.Key.ToString(), p.Value.Trim());
			}
            foreach (ILogicIdentifiable i in LogicEditorManager.GetItems(typeof(A_QuestLog_Add)))
            {
                AddData(i.GetID(), i.Name);
            }
        }

        // Units and nation names are collected in both paths.
        foreach (ILogicIdentifiable i in LogicEditorManager.GetItems(typeof(SpaceLogicUnit)))
        {
			AddData(i.GetID(), i.Name);
		}
        foreach (ILogicIdentifiable i in LogicEditorManager.GetItems(typeof(LogicNationName)))
        {
			AddData(i.GetID(), i.Name);
		}
	}

	public static void LoadDialogs()
	{
		if (!LogicEditorManager.IsValid())
		{
			return;
		}
		LevelEditor.LogicEditorDialogs.Clear();

		// Keys are "tSC_" plus an id, and only ids that parse as integers are dialogs. "tSC_12"
		// loads dialog 12, while "tSC_Title" is skipped.
		int keyPrefixLength = FormatKey("").Length;
		foreach (KeyValuePair<string, string> kp in currentLocalization.GetData())
		{
			string i = kp.Key.Substring(keyPrefixLength);
			int id;
			if (int.TryParse(i, out id))
			{
				LevelEditor.LogicEditorDialogs.Set(i, kp.Value);
			}
		}
	}

	public static void LoadAllLocalizations(JSONObject save, out Dictionary<string, SocialCampaignTexts> _localizations, out string _defLang)
	{
		_localizations = new Dictionary<string, SocialCampaignTexts>();
		_defLang = "";

		if (save == null)
		{
			return;
		}
		save.GetField(ref _defLang, keyDefLang);
		// Each key starting with "Lang_" is one language, so "Lang_de" becomes entry de. A null
		// save gives an empty map and an empty default language.
		for (int i = 0; i < save.keys.Count; i++)
		{
			if (save.keys[i].StartsWith(keyLangPrefix))
			{
				string l = save.keys[i].Substring(keyLangPrefix.Length);
				string str = "";
				save.GetField(ref str, save.keys[i]);
				_localizations.Add(l, new SocialCampaignTexts(str));
			}
		}
	}

	public static void Load(JSONObject save)
	{
		defLang = "";
		localizations.Clear();
		currentLocalization = null;
		defLocalization = null;

		LoadAllLocalizations(save, out localizations, out defLang);

		// The editor edits the stored default language. The game shows the player's language if
		// present, then the default language, then the first entry.
		if (LogicEditorManager.IsValid())
		{
			if (!localizations.TryGetValue(defLang, out currentLocalization))
			{
				foreach (KeyValuePair<string, SocialCampaignTexts> p in localizations)
				{
					currentLocalization = p.Value;
					break;
				}
			}
			defLocalization = currentLocalization;
		}
		else
		{
			if (!localizations.TryGetValue(Trl.GetCurrentLanguageCode(), out currentLocalization) && !localizations.TryGetValue(defLang, out currentLocalization))
			{
				foreach (KeyValuePair<string, SocialCampaignTexts> p in localizations)
				{
					currentLocalization = p.Value;
					break;
				}
			}
			localizations.TryGetValue(defLang, out defLocalization);
			// In the game, a missing default entry makes the current entry serve as the fallback
			// too.
			if (defLocalization == null)
			{
				defLocalization = currentLocalization;
			}
		}


		// With no stored languages a fresh default set is created, so both references are non-null
		// after Load.
		if (currentLocalization == null)
		{
			Init();
		}
	}

	/// <summary>
	/// "Title" becomes "tSC_Title".
	/// </summary>
	private static string FormatKey(string textID)
	{
		const string trlPrefix = "tSC";
		return trlPrefix + "_" + textID;
	}

	private static bool TryGetKey(string key, out string str)
	{
		if (currentLocalization.TryGet(key, out str)) return true;
		return defLocalization.TryGet(key, out str);
	}

	public static bool HasTrl(string textID)
	{
		if (currentLocalization.Has(FormatKey(textID))) return true;
		return defLocalization.Has(FormatKey(textID));
	}

	/// <summary>
	/// Looks in the current language, then in the fallback. When both miss, the formatted key
	/// itself is returned.
	/// </summary>
	public static string GetTrl(string textID)
	{
		string key = FormatKey(textID);
		string str;
		if (currentLocalization.TryGet(key, out str)) return str;
		if (defLocalization.TryGet(key, out str)) return str;
		return key;
	}

	/// <summary>
	/// Picks one language's texts from a stored "loc" object. lang is set only when the stored
	/// default language is taken; it stays empty when the player's language or the game's default
	/// language is found.
	/// </summary>
	private static SocialCampaignTexts LoadLocalization(JSONObject save, out string lang)
	{
		lang = "";

		if (save == null)
		{
			return null;
		}

		string curDefLang = "";
		save.GetField(ref curDefLang, keyDefLang);
		string loc = "";
		if (LogicEditorManager.IsValid())
		{
			save.GetField(ref loc, keyLangPrefix + curDefLang);
			lang = curDefLang;
		}
		else
		{
			if (!save.GetField(ref loc, keyLangPrefix + Trl.GetCurrentLanguageCode()) && !save.GetField(ref loc, keyLangPrefix + Trl.defaultLang))
			{
				save.GetField(ref loc, keyLangPrefix + curDefLang);
				lang = curDefLang;
			}
		}

		return new SocialCampaignTexts(loc);
	}

	/// <summary>
	/// The name output of GetTrl, held in the local lang, is returned.
	/// </summary>
	public static string GetTitleTrl(string cid)
	{
		string lang, tagline;
		string[] intro;
		GetTrl(cid, out lang, out tagline, out intro);
		return lang;
	}

	public static bool GetTaglineTrl(string cid, out string str)
	{
		string title;
		string[] intro;
		GetTrl(cid, out title, out str, out intro);
		return str.Length > 0;
	}

	public static bool GetIntroTrl(string cid, out string[] intro)
	{
		string name, tagline;
		GetTrl(cid, out name, out tagline, out intro);
		return intro.Length != 0;
	}

	/// <summary>
	/// Resolves a stored campaign's title, tagline and intro by id. With no stored data the title
	/// is the id and the rest stay empty.
	/// </summary>
	public static void GetTrl(string cid, out string name, out string tagline, out string[] intro)
	{
		name = cid;
		tagline = "";
		intro = new string[0];

		string curDefLang;
		JSONObject save = CampaignData.GetSocialCampaignLocalizations(cid);
		if (save == null)
		{
			return;
		}
		SocialCampaignTexts locs = LoadLocalization(save, out curDefLang);
		if (locs == null)
		{
			return;
		}
		string locKey = FormatKey("Title");
		// In the editor, or when the loaded texts are in the player's language, the title comes
		// from those texts. Otherwise the plain Title_ field for the player's language is tried
		// first, then the one for the game's default language, then the loaded texts.
		if (LogicEditorManager.IsValid() || curDefLang == Trl.GetCurrentLanguageCode())
		{
			name = locs.Get(locKey);
		}
		else
		{
			if (save.HasField(keyTitlePrefix + Trl.GetCurrentLanguageCode()))
			{
				name = save.GetField(keyTitlePrefix + Trl.GetCurrentLanguageCode()).str;
			}
			else
			{
				if (curDefLang != Trl.defaultLang && save.HasField(keyTitlePrefix + Trl.defaultLang))
				{
					name = save.GetField(keyTitlePrefix + Trl.defaultLang).str;
				}
				else
				{
					name = locs.Get(locKey);
				}
			}
		}

		locKey = FormatKey("Tagline");
		if (LogicEditorManager.IsValid() || curDefLang == Trl.GetCurrentLanguageCode())
		{
			locs.TryGet(locKey, out tagline);
		}
		else
		{
			if (save.HasField(keyTaglinePrefix + Trl.GetCurrentLanguageCode()))
			{
				tagline = save.GetField(keyTaglinePrefix + Trl.GetCurrentLanguageCode()).str;
			}
			else
			{
				if (curDefLang != Trl.defaultLang && save.HasField(keyTaglinePrefix + Trl.defaultLang))
				{
					tagline = save.GetField(keyTaglinePrefix + Trl.defaultLang).str;
				}
				else
				{
					locs.TryGet(locKey, out tagline);
				}
			}
		}

		List<string> listIntro = new List<string>();
		// At most 10 intro lines are read, stopping at the first missing number.
		for (int i = 0; i < 10; i++)
		{
			locKey = FormatKey(string.Format("Intro_{0}", i + 1));
			if (!locs.Has(locKey))
				break;
			listIntro.Add(locs.Get(locKey));
		}
		if (listIntro.Count == 0)
		{
			intro = new string[0];
			return;
		}
		intro = listIntro.ToArray();
	}

	public static void GetTitle(SocialCampaignTexts loc, out string title)
	{
		title = "";
		if (loc == null)
		{
			return;
		}
		title = loc.Get(SocialCampaignLocalization.FormatKey("Title"));
	}

	public static void GetTagline(SocialCampaignTexts loc, out string tagline)
	{
		tagline = "";
		if (loc == null)
		{
			return;
		}
		tagline = loc.Get(SocialCampaignLocalization.FormatKey("Tagline"));
	}


	public static string GetDefLanguage()
	{
		return defLang;
	}

	/// <summary>
	/// Does nothing unless the current default language has an entry. Choosing an existing language
	/// makes it current and default, while a new code renames the default entry and keeps its
	/// texts. Either way, the next Save keeps the texts instead of collecting them.
	/// </summary>
	public static void SetDefLanguage(string lan)
	{
		if (!localizations.ContainsKey(defLang))
		{
			return;
		}
		if (localizations.ContainsKey(lan))
		{
			defLang = lan;
			currentLocalization = localizations[lan];
			defLocalization = currentLocalization;
		}
		else
		{
			SocialCampaignTexts l = localizations[defLang];
			localizations.Remove(defLang);
			defLang = lan;
			l.SetLang(defLang);
			localizations.Add(defLang, l);
		}
		dontCollectDataInNextSave = true;
	}

	public static bool HaveLocalization(string lan)
	{
		return localizations.ContainsKey(lan);
	}

	public static string ExportLocalization(string lan)
	{
		if (!localizations.ContainsKey(lan))
		{
			return "";
		}
		return localizations[lan].Export();
	}

	public static int ImportLocalization(string lan, string loc)
	{
		if (!localizations.ContainsKey(lan))
		{
			SocialCampaignTexts l = new SocialCampaignTexts();
			l.SetLang(lan);
			localizations.Add(lan, l);
		}
		// The next Save would otherwise rebuild the current texts from the editor over the import,
		// so that collection is skipped once.
		if (lan == defLang)
		{
			dontCollectDataInNextSave = true;
		}
		// Returns the number of entries read.
		return localizations[lan].Import(loc);
	}

	/// <summary>
	/// Copies texts into a new language. Nothing happens when the source is missing or the target
	/// already exists.
	/// </summary>
	public static void CloneLocalization(string fromLan, string toLan)
	{
		if (!localizations.ContainsKey(fromLan))
		{
			return;
		}
		if (localizations.ContainsKey(toLan))
		{
			return;
		}
		SocialCampaignTexts fromL = localizations[fromLan];
		SocialCampaignTexts l = new SocialCampaignTexts();
		l.SetLang(toLan);
		l.CopyData(fromL);
		localizations.Add(toLan, l);
	}

	public static List<string> GetLanguages(bool inclDefault)
	{
		List<string> r = new List<string>();
		foreach (KeyValuePair<string, SocialCampaignTexts> p in localizations)
		{
			if (!inclDefault && p.Key == defLang)
			{
				continue;
			}
			r.Add(p.Key);
		}
		return r;
	}

	public static void RemoveLocalization(string lan)
	{
		if (localizations.ContainsKey(lan))
		{
			localizations.Remove(lan);
		}
	}
}
