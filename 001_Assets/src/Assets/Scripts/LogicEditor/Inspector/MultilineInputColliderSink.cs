using System;
using System.Collections.Generic;
using UnityEngine;

/*
One text shown on several pages: each page is a MultilineInputColliderSinkSender (an input field of linesToOverflow lines).
The text flows from page to page in their order; when it needs more pages than there are, onOverflow makes one.
*/
public class MultilineInputColliderSink : MonoBehaviour
{
    public List<MultilineInputColliderSinkSender> senders = new List<MultilineInputColliderSinkSender>();
    public int linesToOverflow = 4;
    public Func<MultilineInputColliderSinkSender> onOverflow;

    /// <summary>
    /// Set while Distribute writes the pages; PageChanged calls made meanwhile are ignored.
    /// </summary>
    bool distributing;

    public void Init(string text)
    {
        Distribute(text);
    }

    public string GetText()
    {
        List<MultilineInputColliderSinkSender> pages = Ordered();
        string[] texts = new string[pages.Count];
        int used = 0;
        for (int i = 0; i < pages.Count; i++)
        {
            texts[i] = pages[i].GetText();
            if (!string.IsNullOrEmpty(texts[i]))
                used = i + 1;
        }
        // Trailing empty pages are dropped, while empty pages in between stay as blank lines:
        // pages a, empty, b, empty give a, blank, b.
        return string.Join("\n", texts, 0, used);
    }

    public void CopyText()
    {
        GUIUtility.systemCopyBuffer = GetText();
    }

    public void PasteText()
    {
        Distribute(GUIUtility.systemCopyBuffer);
    }

    // the page's sender is already gone from senders: the rest of the text flows over the remaining pages
    public void RemovePage(int idx)
    {
        Distribute(GetText());
    }

    // a page was edited: lines beyond its size move on to the next pages
    public void PageChanged(MultilineInputColliderSinkSender sender)
    {
        // Only a page holding more than linesToOverflow lines triggers a reflow of the whole text.
        if (distributing || sender.GetText().Split('\n').Length <= linesToOverflow)
            return;
        Distribute(GetText());
    }

    void Distribute(string text)
    {
        distributing = true;
        // Windows line endings are normalised first; an empty text still gives one empty line.
        string[] lines = text.Replace("\r\n", "\n").Split('\n');
        // At least one line per page, so the division below never divides by zero.
        int perPage = Mathf.Max(1, linesToOverflow);
        // Ceiling division: 9 lines at 4 per page need 3 pages.
        int pagesNeeded = (lines.Length + perPage - 1) / perPage;
        // Pages are added until enough exist; a missing onOverflow or a null page stops it.
        while (senders.Count < pagesNeeded && onOverflow != null)
        {
            MultilineInputColliderSinkSender added = onOverflow();
            if (added == null)
                break;
            if (!senders.Contains(added))
                senders.Add(added);
        }

        List<MultilineInputColliderSinkSender> pages = Ordered();
        for (int i = 0; i < pages.Count; i++)
        {
            bool last = i == pages.Count - 1;
            int from = i * perPage;
            // The last page takes every remaining line, so text is never cut when pages run short:
            // 9 lines, 4 per page, 2 pages gives 4 and 5.
            int count = from >= lines.Length ? 0 : last ? lines.Length - from : Mathf.Min(perPage, lines.Length - from);
            pages[i].SetText(count > 0 ? string.Join("\n", lines, from, count) : "");
        }
        distributing = false;
    }

    List<MultilineInputColliderSinkSender> Ordered()
    {
        List<MultilineInputColliderSinkSender> pages = new List<MultilineInputColliderSinkSender>();
        foreach (MultilineInputColliderSinkSender s in senders)
        {
            if (s != null)
                pages.Add(s);
        }
        // Null senders are skipped; pages follow their order value, not their position in senders.
        pages.Sort((a, b) => a.order.CompareTo(b.order));
        return pages;
    }
}
