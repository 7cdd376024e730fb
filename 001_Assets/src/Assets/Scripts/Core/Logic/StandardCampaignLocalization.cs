/*
 * Looks up texts of built-in campaigns in the global Trl table, under keys made of "tSC", the
 * campaign id, "_" and the text id. For the editor, GetData reads the English resource text, cuts
 * out the block between the campaign's start and end labels and parses its key=value lines.
 * LoadEditor then passes the numeric keys on as dialog texts.
 */
using UnityEngine;
using System.Collections.Generic;
using LevelEditor;
using System.IO;
using System.Text;

public static class StandardCampaignLocalization
{
	private const string trlPrefix = "tSC";
	private const string PATH = "LOGIC/Localization/";
	public const string separateLocPrefix = "locCamp";
	public const string startCampaignLabel = "//START_AUTO_SAVE_CAMPAIGN_{0}//";
	public const string endCampaignLabel = "//END_AUTO_SAVE_CAMPAIGN_{0}//";

	private static string lastLoadLoc = "";

    static StandardCampaignLocalization()
    {
        Initialize();
    }

    /// <summary>
    /// Uses Campaign.CurrentId, so it looks up texts of the campaign set as current.
    /// </summary>
    public static string GetTrl(string textID)
    {
        return Trl.Get(FormatKey(Campaign.CurrentId, textID));
    }

    public static bool HasTrl(string textID)
    {
        return Trl.Has(FormatKey(Campaign.CurrentId, textID));
    }

    /// <summary>
    /// Unlike the social keys, there is no underscore after the prefix: pid 7 and "Title" give
    /// "tSC7_Title".
    /// </summary>
    public static string FormatKey(string pid, string textID)
	{
        return trlPrefix + pid + "_" + textID;
    }

    public static void LoadDialogs(string pid)
    {
        if (!LogicEditorManager.IsValid())
        {
            return;
        }
        LoadEditor(pid, GetData(pid));
    }

	public static void Initialize()
	{}

	private static void LoadEditor(string pid, Dictionary<string, string> dict)
	{
        LevelEditor.LogicEditorDialogs.Clear();
        if (dict == null)
        {
            return;
        }
        int keyPrefixLength = FormatKey(pid, "").Length;
        foreach (KeyValuePair<string, string> kp in dict)
        {
            string i = kp.Key.Substring(keyPrefixLength);
			int id;
			if (int.TryParse(i, out id))
			{
            	LevelEditor.LogicEditorDialogs.Set(i, kp.Value);
			}
        }
	}

	private static Dictionary<string, string> GetData(string projectId)
	{
		Dictionary<string, string> langDB = new Dictionary<string, string>();

		string startLabel = string.Format(startCampaignLabel, projectId);
		string endLabel = string.Format(endCampaignLabel, projectId);

		string loc = LoadLoc(projectId);
		lastLoadLoc = projectId + loc;
		loc = loc.Replace("\r\n", "\n");

		string[] lines = loc.Split('\n');

		int startIdx = LineIdx(lines, startLabel);
		int endIdx = LineIdx(lines, endLabel);
		// Without both labels the result is empty.
		if (startIdx < 0 || endIdx < 0)
		{
			return langDB;
		}

		string key = null;
		string val = null;
        for (int i = startIdx + 1; i < endIdx; i++)
        {
			string line = lines[i];
			if (line.Length == 0)
			{
				continue;
			}
			if (line.Length >= 2 && line[0] == '/' && line[1] == '/')
			{
				continue;
			}
			// Lines starting with '[' are attribute lines, as AddAttr writes them, and are
			// skipped.
			if (line.Length >= 2 && line[0] == '[')
			{
				continue;
			}
			int splInd = line.IndexOf('=');
			// A line containing '=' starts a new key and stores the previous one. Add throws on a
			// repeated key.
			if (splInd != -1)
			{
                if (key != null)
				{
                    langDB.Add(key, val.Trim());
				}
                key = line.Substring(0, splInd).Trim();
				val = line.Substring(splInd + 1).Trim() + "\n";
			}
			else if (!string.IsNullOrEmpty(line) && line[0] == ' ')
			{
				// A line starting with a space continues the value: "tSC7_1=Hello" followed by "
				// world" gives "Hello\nworld" after the final trim.
				val += line.Substring(1).Trim() + "\n";
			}
        }

		if (val != null)
		{
            langDB.Add(key, val.Trim());
        }

		return langDB;
	}

	public static string GetTitleTrl(string cid)
	{
		return Trl.Get(FormatKey(cid, "Title"));
	}

	public static bool GetTaglineTrl(string cid, out string str)
	{
		return TryGetKey(cid, FormatKey(cid, "Tagline"), out str);
	}
	
	private static bool TryGetKey(string cid, string key, out string str)
	{
	    if (Trl.Has(key))
		{
		    str = Trl.Get(key);
		    return true;
		}
	    str = string.Empty;
	    return false;
	}

	public static void GetIntroTrl(string cid, out string[] intro)
	{
		List<string> t = new List<string>();
		// Intro lines must be numbered consecutively from 1, and at most 10 are read.
		for (int i = 0; i < 10; i++)
		{
			string str;
			if (!TryGetKey(cid, FormatKey(cid, string.Format("Intro_{0}", i + 1)), out str))
				break;
			t.Add(str);
		}
		if (t.Count == 0)
		{
			intro = new string[0];
			return;
		}
		intro = t.ToArray();
	}

	/// <summary>
	/// Prefers the campaign's own resource Localization/locCamp&lt;id&gt;EN, then falls back to the
	/// shared Localization/locEN. It returns an empty string when neither loads.
	/// </summary>
	public static string LoadLoc(string projectID)
	{
		TextAsset loc = null;
		if (projectID.Length > 0)
		{
			loc = (TextAsset)Resources.Load("Localization/" + separateLocPrefix + projectID + "EN", typeof(TextAsset));
		}
		if (loc == null)
		{
			loc = (TextAsset)Resources.Load("Localization/locEN", typeof(TextAsset));
		}
		if (loc == null)
		{
			return "";
		}
		return loc.text;
	}

    public static int LineIdx(string[] lines, string line)
    {
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] == line)
            {
                return i;
            }
        }
        return -1;
    }

	public static void Save(Project project)
	{
		return;
	}

	public static void SetFileData(string id, string fullLoc)
	{
		// Writes UTF-8 text to the file that LoadLoc loads as a resource for this id.
		File.WriteAllText("./Assets/Resources/Localization/" + separateLocPrefix + id + "EN.txt", fullLoc, Encoding.UTF8);
	}

	private static void AddKey(ref string loc, string pid, string key, string val)
	{
		loc += FormatKey(pid, key);
		loc += "=";
		// Writes the first line after '=' and prefixes each further line with a space, the
		// continuation form GetData reads back.
		string[] lines = val.Split('\n');
		loc += lines[0] + "\n";
		for (int i = 1; i < lines.Length; i++)
		{
			loc += " ";
			loc += lines[i] + "\n";
		}
	}

	private static void AddAttr(ref string loc, string attr)
	{
		loc += "[" + attr + "]\n";
	}
}
