/*
 * Keeps a static key-to-text list of extra quest-log entries, shown beside the current quest and
 * the pirate transport lines. Add refuses empty values, duplicate keys, and text containing ';',
 * '|' or '@'. The '|' check matters because '|' separates fields in GetSaveString's "key|text|"
 * pairs. Add, Remove and Reset call Mission.UpdateQuestLog so the shown log refreshes. Display
 * builds the full text for a TextMesh from these entries, the active quest's log line and the
 * TransportLines pirate text.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestLog : MonoBehaviour {
    static Dictionary<string, string> quests = null;

    public static void Add(string key, string text) {
        if (string.IsNullOrEmpty(key)) {
            return;
        }
        if (string.IsNullOrEmpty(text)) {
            return;
        }
        if (text.Contains(";")) {
            return;
        }
        if (text.Contains("|")) {
            return;
        }
        if (text.Contains("@")) {
            return;
        }
        if (quests == null) {
            quests = new Dictionary<string, string>();
        }
        if (quests.ContainsKey(key)) {
            return;
        }
        quests.Add(key, text);
        Mission.UpdateQuestLog();
    }

    public static void Remove(string key) {
        if (string.IsNullOrEmpty(key)) {
            return;
        }
        if (quests == null) {
            return;
        }
        if (!quests.ContainsKey(key)) {
            return;
        }
        quests.Remove(key);
        Mission.UpdateQuestLog();
    }

    public static void Reset() {
        quests = null;
        Mission.UpdateQuestLog();
    }

    public static string GetSaveString() {
        if (quests == null) {
            return "";
        }
        string s = "";
        foreach (KeyValuePair<string, string> v in quests) {
            s += v.Key + "|" + v.Value + "|";
        }
        return s;
    }

    /// <summary>
    /// An empty string returns without clearing existing entries. The trailing separator leaves an
    /// extra empty element, and the bound d.Length-1 stops it being read as a key. For example,
    /// "a|x|b|y|" splits into 5 elements, and pairs start at 0 and 2. A repeated key in the string
    /// would make Dictionary.Add throw.
    /// </summary>
    public static void LoadFromString(string s) {
        if (s == "") {
            return;
        }
        quests = new Dictionary<string, string>();
        string[] d = s.Split('|');
        for (int i = 0; i < d.Length - 1; i += 2) {
            quests.Add(d[i], d[i + 1]);
        }
    }

    public static void Display(TextMesh tm, bool showHeader = true, bool useColors = true) {
        if (showHeader) {
            tm.text = Trl.Get("tQuestLog") + ":\n";
        } else {
            tm.text = "";
        }

        // With no entries, no active quest and no pirates, the log shows the empty message if
        // quests are enabled. Otherwise it blanks the text, header included.
        if ((quests == null || quests.Count < 1) && ((!Quest.IsQuestActive() && !TransportLines.HasPirates()))) {
            if (Quest.IsEnabled()) {
                tm.text += "<color=#FFFFFF88>" + Trl.Get("tQuestLogEmpty") + "</color>";
            } else {
                tm.text = "";
            }
            return;
        }
        if (quests != null) {
            foreach (KeyValuePair<string, string> v in quests) {
                tm.text += "- " + v.Value + "\n";
            }
        }
        if (Quest.IsQuestActive()) {
            tm.text += "- <color=#CCAA22>" + Quest.GetCurrentQuest().GetQuestLog() + "</color>";
        }
        if (TransportLines.HasPirates()) {
            tm.text += "<color=#FFBBBB>" + TransportLines.GetQuestLogText() + "</color>";
        }
    }
}
