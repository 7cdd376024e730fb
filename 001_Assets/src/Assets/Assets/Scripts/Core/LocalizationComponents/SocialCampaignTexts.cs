/*
 * Holds one language's campaign texts as a key-to-text map plus a language code, and converts it
 * to two text formats. Save and Load use one semicolon-separated line: the language code, then
 * pairs of key and Base64 value. Export and Import use editable key=value lines, where a line
 * starting with a space continues the previous value.
 */
using System.Collections.Generic;
using System.Text;

public class SocialCampaignTexts
{
    private string lang = "";
    private Dictionary<string, string> data = new Dictionary<string, string>();

    public SocialCampaignTexts()
    {}

    public SocialCampaignTexts(string save)
    {
        Load(save);
    }

    public string Save()
    {
        StringBuilder str = new StringBuilder();
        str.Append(lang);
        foreach (KeyValuePair<string, string> p in data)
        {
            str.Append(";");
            str.Append(p.Key);
            str.Append(";");
            // Base64 keeps semicolons and line breaks inside texts from splitting the stored line;
            // keys are written unencoded.
            str.Append(CloudSave_Utils.EncodeBase64(p.Value));
        }
        return str.ToString();
    }

    public void Load(string save)
    {
        lang = "";
        data.Clear();
        // An empty save gives an empty set in the game's default language.
        if (save.Length == 0)
        {
            lang = Trl.defaultLang;
            return;
        }
        string[] parts = save.Split(';');
        if (parts.Length == 0)
        {
            return;
        }
        int i = 0;
        // The first field is the language and the remaining fields alternate key and encoded
        // value, so "en;K;V" gives language en with K mapped to V decoded.
        lang = parts[i++];
        while (i < parts.Length)
        {
            string key = parts[i++];
            string val = CloudSave_Utils.DecodeBase64(parts[i++]);
            data.Add(key, val);
        }
    }

    public void CopyData(SocialCampaignTexts from)
    {
        data.Clear();
        foreach (KeyValuePair<string, string> p in from.GetData())
        {
            data.Add(p.Key, p.Value);
        }
    }

    // class fields

    public string GetLang()
    {
        return lang;
    }

    public Dictionary<string, string> GetData()
    {
        return data;
    }

    public void SetLang(string l)
    {
        lang = l;
    }

    // editor inner interface

    public bool Has(string key)
    {
        return data.ContainsKey(key);
    }

    public string Get(string key)
    {
        string trl;
        if (data.TryGetValue(key, out trl))
        {
            return trl;
        }
        // A missing key returns the key itself; use Has or TryGet to tell that apart from a real
        // text.
        return key;
    }

    public bool TryGet(string key, out string val)
    {
        if (data.TryGetValue(key, out val))
        {
            return true;
        }
        val = string.Empty;
        return false;
    }

    public void Clear()
    {
        data.Clear();
    }

    public void Add(string key, string val)
    {
        data.Add(key, val);
    }

    // export/import

    public string Export()
    {
        string fullLoc = "";
        foreach (KeyValuePair<string, string> p in data)
        {
            // Each line break in a value is followed by a space, so Import reads the next line as
            // a continuation.
            fullLoc += p.Key + "=" + p.Value.Replace("\n", "\n ") + "\n";
        }
        return fullLoc;
    }

    public int Import(string loc)
    {
        loc = loc.Replace("\r\n", "\n").Replace("\r", "\n");

        string[] lines = loc.Split('\n');

        string key = "";
        string val = "";

        int impCnt = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Length == 0)
            {
                continue;
            }
            if (lines[i].Length > 1 && lines[i][0] == '/' && lines[i][1] == '/')
            {
                continue;
            }
            int equIdx = lines[i].IndexOf('=');
            // A new entry starts only on a line that begins with 't' and contains '=', which fits
            // the tSC_ keys. Any other line continues the current value.
            if (lines[i][0] == 't' && equIdx >= 0)
            {
                // The previous entry is stored, replacing any existing text, and counted before
                // the new key starts.
                if (key.Length > 0)
                {
                    if (!data.ContainsKey(key))
                    {
                        data.Add(key, val);
                    }
                    else
                    {
                        data[key] = val;
                    }
                    impCnt++;
                }
                key = lines[i].Substring(0, equIdx);
                val = lines[i].Substring(equIdx + 1);
            }
            else if (key.Length > 0)
            {
                // One leading space, Export's continuation marker, is removed. Lines that come
                // before the first key are ignored.
                if (lines[i][0] == ' ')
                {
                    lines[i] = lines[i].Substring(1);
                }
                val += "\n" + lines[i];
            }
        }
        // The last entry has no following key line to flush it, so it is stored here.
        if (key.Length > 0)
        {
            if (!data.ContainsKey(key))
            {
                data.Add(key, val);
            }
            else
            {
                data[key] = val;
            }
            impCnt++;
        }
        return impCnt;
    }

}
