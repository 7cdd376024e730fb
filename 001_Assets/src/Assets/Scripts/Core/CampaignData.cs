/*
 * Holds one campaign's settings and converts them to and from a JSON object with short field keys.
 * Title, tagline and intro are not saved as plain fields. Load rebuilds them by saveID through the
 * standard or social localization classes, and GetSave hands social texts to
 * SocialCampaignLocalization to pack under "loc". The static helpers read a campaign's stored
 * project data by id, so social titles, taglines and ready flags can be shown without loading the
 * campaign.
 */
using JSON;
using System.Collections.Generic;
using LevelEditor;

[System.Serializable]
public class CampaignData
{
    public Campaign.IntroType introBkg;
    public bool ready = false;
    public string characters;
    public string name = string.Empty;
    public string tagline = string.Empty;
    public string[] intro = new string[0];
    public bool useLeaderboard;
    public JSONObject logicData;
    public eSpaceLocationIcon planetIcon = eSpaceLocationIcon.earth;
    public string saveID = "__cid_p";
    public Campaign.Type type = Campaign.Type.Standard;
    public JSONObject socialLocalization = null;

    /// <summary>
    /// type is not read from the save, so it must be set before Load. It decides whether "loc" is
    /// read and which localization class supplies the texts.
    /// </summary>
    public void Load(JSONObject save)
    {
        // saveID is read first because the text lookups below use it as the campaign id.
        save.GetField(ref saveID, "u");
        save.GetField(ref ready, "r");
        save.GetField(ref useLeaderboard, "l");
        logicData = save.GetField("s");
        save.GetField(ref characters, "ch");
        // Enum fields are read through an int local seeded with the current value, then cast back.
        int iIntroType = (int)introBkg;
        save.GetField(ref iIntroType, "ib");
        introBkg = (Campaign.IntroType)iIntroType;
        int ip = (int)planetIcon;
        save.GetField(ref ip, "ip");
        planetIcon = (eSpaceLocationIcon)ip;
        if (type == Campaign.Type.Social)
        {
            socialLocalization = save.GetField("loc");
        }

        if (type == Campaign.Type.Social)
        {
            // The social texts come from the project data stored under saveID, not from the "loc"
            // object read above.
            SocialCampaignLocalization.GetTrl(saveID, out name, out tagline, out intro);
        }
        else
        {
            name = StandardCampaignLocalization.GetTitleTrl(saveID);
            string str;
            // tagline keeps its previous value when no translation exists, while intro is always
            // replaced.
            if(StandardCampaignLocalization.GetTaglineTrl(saveID, out str))
            {
                tagline = str;
            }
            StandardCampaignLocalization.GetIntroTrl(saveID, out intro);
        }
    }
    public JSONObject GetSave()
    {
        JSONObject save = new JSONObject();

        save.AddField("u", saveID);
        save.AddField("r", ready);
        save.AddField("l", useLeaderboard);
        save.AddField("s", logicData);
        save.AddField("ib", (int)introBkg);
        save.AddField("ip", (int)planetIcon);
        // The character list is refreshed from DialogCharacterList, so this field also changes on
        // save.
        characters = DialogCharacterList.GetSaveString();
        save.AddField("ch", characters);
        if (type == Campaign.Type.Social)
        {
            // Saving the social localization may first copy name, intro and tagline into the
            // current language, unless that step was suppressed for this save.
            socialLocalization = SocialCampaignLocalization.Save(this);
            save.AddField("loc", socialLocalization);
        }
        return save;
    }
    public void ChangeImportedSaveID(string id)
    {
        this.saveID = id;
    }
    public static JSONObject GetCampaignSave(string cid)
    {
        // The project data is a JSON string whose "ld" field is read as the campaign save. null is
        // returned when the id has no data.
        string projDatStr = ProjectUtility.GetProjectData(cid);
        if (string.IsNullOrEmpty(projDatStr))
        {
            return null;
        }
        JSONObject j = new JSONObject(projDatStr);
        JSONObject sj = j.GetField("ld");
        return sj;
    }
    public static JSONObject GetSocialCampaignLocalizations(string cid)
    {
        JSONObject sj = CampaignData.GetCampaignSave(cid);
        if (sj == null)
        {
            return null;
        }
        sj = sj.GetField("loc");
        return sj;
    }
    /// <summary>
    /// Packs each stored language's title and tagline into one string, for example
    /// "title_en=A|tagline_en=B|title_fr=C", the form GetTitleTaglineFromPacked reads. All outputs
    /// start false or empty, and tested4ready becomes true only when project data exists.
    /// </summary>
    public static void GetSocialCampaignInfo(string cid, out string titleTaglinePacked, out bool useLeaderboard, out bool ready, out bool readyChanging, out bool tested4ready)
    {
        titleTaglinePacked = "";
        useLeaderboard = false;
        ready = false;
        readyChanging = false;
        tested4ready = false;
        JSONObject sj = CampaignData.GetCampaignSave(cid);
        if (sj == null)
        {
            return;
        }
        sj.GetField(ref ready, "r");
        sj.GetField(ref useLeaderboard, "l");
        sj = sj.GetField("loc");
        if (sj != null)
        {
            Dictionary<string, SocialCampaignTexts> localizations;
            string defLang;
            SocialCampaignLocalization.LoadAllLocalizations(sj, out localizations, out defLang);
            foreach (KeyValuePair<string, SocialCampaignTexts> p in localizations)
            {
                string title, tagline;
                SocialCampaignLocalization.GetTitle(p.Value, out title);
                SocialCampaignLocalization.GetTagline(p.Value, out tagline);
                // Get returns the lookup key when a text is missing, so a missing title packs that
                // key. '=' and '|' inside texts become spaces so they cannot break the packing.
                if (title.Length > 0)
                {
                    if (titleTaglinePacked.Length > 0)
                    {
                        titleTaglinePacked += "|";
                    }
                    titleTaglinePacked += "title_" + p.Key + "=" + title.Replace("=", " ").Replace("|", " ");
                }
                if (tagline.Length > 0)
                {
                    if (titleTaglinePacked.Length > 0)
                    {
                        titleTaglinePacked += "|";
                    }
                    titleTaglinePacked += "tagline_" + p.Key + "=" + tagline.Replace("=", " ").Replace("|", " ");
                }
            }
        }
        tested4ready = true;
        // readyChanging can only be true for a campaign already marked ready.
        readyChanging = ready && SocialCampaignLoader.IsSavedCampaignChanging(cid);
    }
    /// <summary>
    /// Picks the title and tagline for the current language from a packed string. It falls back to
    /// the default language, then to the first title found.
    /// </summary>
    public static void GetTitleTaglineFromPacked(string titleTaglinePacked, out string _title, out string _tagline)
    {

        _title = "";
        _tagline = "";
        string anyLangTitle = "";
        string anyLangTagline = "";
        string prefTitle = "title_";
        string prefTagline = "tagline_";
        bool curLangFoundTitle = false;
        bool curLangFoundTagline = false;
        bool anyLangFoundTitle = false;
        string[] pairs = titleTaglinePacked.Split('|');
        // A single part with no '=' is taken as a plain title.
        if (pairs.Length == 1 && pairs[0].IndexOf('=') < 0)
        {
            _title = titleTaglinePacked;
            return;
        }
        foreach (string pair in pairs)
        {
            int splIdx = pair.IndexOf('=');
            if (splIdx >= 0)
            {
                if (pair.StartsWith(prefTitle))
                {
                    string l = pair.Substring(prefTitle.Length, splIdx - prefTitle.Length);
                    // A default-language entry is taken only until a current-language entry is
                    // found, so the current language wins whatever the order.
                    if (l == Trl.GetCurrentLanguageCode() || (l == Trl.defaultLang && !curLangFoundTitle))
                    {
                        _title = pair.Substring(splIdx + 1);
                        curLangFoundTitle = l == Trl.GetCurrentLanguageCode();
                    }
                    if (anyLangTitle.Length == 0)
                    {
                        anyLangTitle = pair.Substring(splIdx + 1);
                        anyLangFoundTitle = true;
                    }
                }
                if (pair.StartsWith(prefTagline))
                {
                    string l = pair.Substring(prefTagline.Length, splIdx - prefTagline.Length);
                    if (l == Trl.GetCurrentLanguageCode() || (l == Trl.defaultLang && !curLangFoundTagline))
                    {
                        _tagline = pair.Substring(splIdx + 1);
                        curLangFoundTagline = l == Trl.GetCurrentLanguageCode();
                    }
                    // The any-language tagline is the first tagline that follows the first title.
                    if (anyLangFoundTitle)
                    {
                        anyLangFoundTitle = false;
                        anyLangTagline = pair.Substring(splIdx + 1);
                    }
                }
            }
        }
        // For example, with current language fr and "title_de=X|tagline_de=Y", neither fr nor a
        // default other than de matches. _title stays empty, so X and Y are used.
        if (_title.Length == 0)
        {
            _title = anyLangTitle;
            _tagline = anyLangTagline;
        }
    }
}
