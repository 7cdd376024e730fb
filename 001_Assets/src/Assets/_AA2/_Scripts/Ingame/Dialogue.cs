/*
 * Singleton dialogue window that shows translated text either as one plain message or as a run of
 * portrait lines, split into pages of at most maxLines broken lines with Next and Prev navigation.
 * Show and ShowYesNo both go through ShowPriv, which picks the portrait or message TextMesh by a
 * leading '#', builds DialogueLines through InitializePages and CreateDialogueLine, and then calls
 * Repaint to draw the current page and set the buttons. Close hides the window and passes the
 * static result to the stored callback, which is then dropped; only Yes sets result to true. Show
 * hands off to DialogueQueue while a dialogue is open, whereas ShowYesNo closes the open one
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Unity.Mathematics;

public class Dialogue : MonoBehaviour
{
    public Renderer picture;
    public GameObject buttonClose, buttonYes, buttonNo, buttonNext, buttonPrev;
    public TextMesh textPortrait, textMessage, textName;

    static Dialogue instance;
    /// <summary>
    /// Decides whether the last page offers Yes/No or Close; Show clears it and ShowYesNo sets it.
    /// </summary>
    static bool yesNo;
    /// <summary>
    /// ShowPriv resets this to false and Yes sets it to true, so closing any other way reports
    /// false to the callback.
    /// </summary>
    public static bool result;
    public int maxLines = 10;

    int currentPageIdx; // 0-based
    /// <summary>
    /// The TextMesh chosen in ShowPriv; CreateDialogueLine also writes raw text into it so the line
    /// breaker can wrap it before the text is read back.
    /// </summary>
    TextMesh tmCurrent;
    MUI_setup_LineBreak lineBreaker;

    readonly List<DialogueLine> dialogueLines = new();
    class DialogueLine
    {
        public string characterId;
        public string text;
    }

    Action<bool> closeCallback;

    public void Awake()
    {
        instance = this;
        // Starts the window hidden; closeCallback is still null here, so no callback fires.
        Close();
    }

    public static bool IsVisible() => instance == null ? false : instance.gameObject.activeSelf;

    public static void Close()
    {
        instance.gameObject.SetActive(false);

        if (instance.closeCallback != null)
        {
            instance.closeCallback(result);
            instance.closeCallback = null;
        }
    }

    public static void ShowYesNo(string s, string textYes = "", string textNo = "", Action<bool> _closeCallback = null)
    {
        if (Fade.IsFadingOut())
            return;

        // Unlike Show, an open dialogue is closed rather than queued, so its callback runs with
        // the current result.
        if (IsVisible())
            Close();

        yesNo = true;

        instance.closeCallback = _closeCallback;
        instance.ShowPriv(s);

        // The buttons are switched on briefly because GetComponentInChildren skips inactive
        // children; the states Repaint chose are restored at the end.
        bool active1 = instance.buttonYes.activeSelf;
        bool active2 = instance.buttonNo.activeSelf;

        instance.buttonYes.SetActive(true);
        instance.buttonNo.SetActive(true);

        var tm1 = instance.buttonYes.GetComponentInChildren<TextMesh>();
        var tm2 = instance.buttonNo.GetComponentInChildren<TextMesh>();

        if (textYes.Length > 0)
            tm1.text = textYes;
        else
            tm1.text = Trl.Get("tYes");
        tm1.gameObject.SendMessage("TextChanged");

        if (textNo.Length > 0)
            tm2.text = textNo;
        else
            tm2.text = Trl.Get("tNo");
        tm2.gameObject.SendMessage("TextChanged");

        instance.buttonYes.SetActive(active1);
        instance.buttonNo.SetActive(active2);
    }

    public static void Show(string s, Action<bool> _closeCallback = null)
    {
        if (Fade.IsFadingOut())
            return;

        // While a dialogue is open, the text waits in DialogueQueue, whose Update shows it once
        // the window is hidden.
        if (IsVisible())
        {
            DialogueQueue.Add(s, _closeCallback);
            return;
        }

        yesNo = false;
        instance.closeCallback = _closeCallback;
        instance.ShowPriv(s);
    }

    void ShowPriv(string s)
    {
        DialogCharacterMaterial.material = picture.material;

        gameObject.SetActive(true);
        buttonClose.SetActive(false);
        buttonNext.SetActive(false);
        buttonPrev.SetActive(false);
        result = false;

        textPortrait.text = "";
        textMessage.text = "";
        if (textName != null)
            textName.text = "";

        // Carriage returns are removed so only '\n' ends a line, both for page splitting and for
        // finding where a portrait head ends.
        s = Trl.Get(s).Replace("\r", "").Trim();

        if (s.Length > 0 && s[0] == '#')
        {
            tmCurrent = textPortrait;
            picture.enabled = true;
        }
        else
        {
            tmCurrent = textMessage;
            picture.enabled = false;
        }

        lineBreaker = tmCurrent.GetComponent<MUI_setup_LineBreak>();

        InitializePages(s);

        // If every page trimmed to empty, the window closes at once and the callback receives
        // false.
        if (dialogueLines.Count == 0)
        {
            Close();
            return;
        }

        currentPageIdx = 0;

        Repaint();
    }

    void InitializePages(String allData)
    {
        dialogueLines.Clear();

        if (allData.Length > 0 && allData[0] == '#')
        {
            InitializePortraits(allData);
        }
        else
        {
            InitializeMessage(allData);
        }
    }

    void InitializePortraits(String allData)
    {
        List<int> l = GetHeadsPosition(allData);
        // Rounding the count down to even keeps start and end indices paired; a final '#' with no
        // newline after it is dropped.
        int HCnt = l.Count / 2;
        HCnt *= 2;

        for (int i = 0; i < HCnt; i += 2)
        {
            // The id starts at the '#' itself, so it keeps the '#'. For "#Ann\nHi\n#Bob\nYo" the
            // positions are 0, 4, 8, 12, giving "#Ann" with "Hi" and "#Bob" with "Yo".
            string characterId = allData.Substring(l[i], l[i + 1] - l[i]).Trim();
            int from = l[i + 1] + 1;
            // Content runs up to the next head's '#', or to the end of the text for the last head.
            int to = i + 2 >= HCnt ? allData.Length : l[i + 2];
            string content = allData.Substring(from, to - from).Trim();
            
            CreateDialogueLine(content, characterId);
        }
    }

    void InitializeMessage(String allData)
    {
        string content = allData.Trim();  
        // An empty characterId tells Repaint to leave the name and the picture as they are.
        CreateDialogueLine(content, String.Empty);
    }

    void CreateDialogueLine(string text, string characterId)
    {
        // Escaped "\#" becomes a plain '#' here, after head parsing has already skipped it.
        tmCurrent.text = text.Replace("\\#", "#");
        lineBreaker.BreakNowText();

        var lines = tmCurrent.text.Split('\n');
        // Pages are chunks of maxLines lines: 25 lines with maxLines 10 give pages of 10, 10 and
        // 5. With exactly 10 lines the second chunk is empty, its text stays null and it is
        // skipped.
        int splittedCnt = 1 + lines.Length / maxLines;
        for (int i = 0; i < splittedCnt; i++)
        {
            DialogueLine line = new();
            line.characterId = characterId;
            int m = math.min(maxLines, lines.Length - (i * maxLines));
            for (int j = 0; j < m; j++)
            {
                line.text += lines[j + (i * maxLines)] + '\n';
            }

            // The null-conditional handles chunks that received no lines.
            line.text = line.text?.Trim();
            if (!string.IsNullOrEmpty(line.text))
            {
                dialogueLines.Add(line);
            }
        }

        //normalize colors
        string colorTag = "";
        // Goes over every line in the list, including lines from earlier characters. A color still
        // open at the end of a page is closed there and reopened at the start of the next page, so
        // each page has balanced tags.
        for (int i = 0; i < dialogueLines.Count; i++)
        {
            if (colorTag.Length > 0)
            {
                dialogueLines[i].text = colorTag + dialogueLines[i].text;
                colorTag = "";
            }

            for (int j = 0; j < dialogueLines[i].text.Length; j++)
            {
                // Any "</" counts as a close, and any "<c" as an opening color tag up to the next
                // '>', after which j skips past that tag.
                if (dialogueLines[i].text[j] == '<' && j + 1 < dialogueLines[i].text.Length)
                {
                    if (dialogueLines[i].text[j + 1] == '/')
                    {
                        colorTag = "";
                    }
                    else if (dialogueLines[i].text[j + 1] == 'c')
                    {
                        // A "<c" with no later '>' is ignored.
                        int closingTag = dialogueLines[i].text.IndexOf('>', j);

                        if (closingTag >= 0)
                        {
                            colorTag = dialogueLines[i].text.Substring(j, closingTag - j + 1);
                            j = closingTag;
                        }
                    }
                }
            }

            if (colorTag.Length > 0)
            {
                dialogueLines[i].text += "</color>";
            }
        }
    }

    /// <summary>
    /// Returns a flat list of pairs: the index of the latest '&lt;' and the index of each '&gt;'
    /// after it. The start is never reset, so two '&gt;' after one '&lt;' produce two pairs with
    /// the same start.
    /// </summary>
    List<int> GetHtmlTagsPosition(String allData)
    {
        List<int> tags = new ();
        int currentHTagIdx = -1;
        for (int i = 0; i < allData.Length; i++)
        {
            char c = allData[i];
            if (c == '<')
            {
                currentHTagIdx = i;
            }

            if (c == '>' && currentHTagIdx != -1)
            {
                tags.Add(currentHTagIdx);
                tags.Add(i);
            }
        }

        return tags;
    }

    List<int> GetHeadsPosition(String allData)
    {
        List<int> HPos = new List<int>();
        List<int> tags = GetHtmlTagsPosition(allData);
        // True unless i lies strictly between some '<' and its '>'.
        bool OutsideOfHtmlTag(int i)
        {
            for (int j = 0; j < tags.Count; j += 2)
            {
                if (i > tags[j] && i < tags[j + 1])
                    return false;
            }
            return true;
        }

        // -1 means no head is open; any other value means a '#' is waiting for its line end.
        int nameBegin = -1;

        for (int i = 0; i < allData.Length; i++)
        {
            char c = allData[i];
            if (nameBegin != -1)
            {
                if (c == '\n' || c == '\r')
                {
                    HPos.Add(i);
                    nameBegin = -1;
                }
            }
            if (c == '#')
            {
                // A '#' preceded by a backslash is escaped and does not start a head.
                if (i == 0 || allData[i - 1] != '\\')
                {
                    if (OutsideOfHtmlTag(i))
                    {
                        HPos.Add(i);
                        nameBegin = 0;
                    }
                }
            }
        }

        return HPos;
    }

    /// <summary>
    /// When the id is unknown, the name shows "not found", the previous picture stays and an error
    /// is logged.
    /// </summary>
    void ShowName(string t)
    {
        DialogCharacter ch = DialogCharacterList.Get(t);

        if (textName != null)
        {
            if (ch == null)
                textName.text = "not found";
            else
                textName.text = ch.name;
        }

        if (ch != null)
        {
            picture.sharedMaterial = ch.GetSharedMaterial();
            return;
        }

        Debug.LogError("Character not found for: " + t);
    }

    void Repaint()
    {
        var line = dialogueLines[currentPageIdx];
        if (!String.IsNullOrEmpty(line.characterId))
        {
            ShowName(line.characterId);
        }

        tmCurrent.text = line.text;

        // Next shows on every page except the last and Prev on every page after the first; the
        // last page shows Close, or Yes and No when yesNo is set.
        bool isLastLine = currentPageIdx == dialogueLines.Count - 1;
        buttonNext.SetActive(!isLastLine);
        buttonPrev.SetActive(currentPageIdx > 0);
        buttonClose.SetActive(isLastLine && !yesNo);
        buttonYes.SetActive(isLastLine && yesNo);
        buttonNo.SetActive(isLastLine && yesNo);
    }

    public void Yes()
    {
        result = true;
        Close();
    }

    public void Next()
    {
        if (currentPageIdx < dialogueLines.Count - 1)
        {
            currentPageIdx++;
            Repaint();

            // Close is only active on the last page of a non-yes/no dialogue, so controller focus
            // moves to it there.
            if (buttonClose.activeSelf)
            {
                ControllerSelectionWindow window = gameObject.GetComponent<ControllerSelectionWindow>();
                if (window != null)
                    window.SelectObject(buttonClose);
            }
        }
        else
        {
            // Next on the last page acts as Close.
            Close();
        }
    }

    public void Prev()
    {
        if (currentPageIdx == 0)
            return;

        currentPageIdx--;
        Repaint();
    }
}
