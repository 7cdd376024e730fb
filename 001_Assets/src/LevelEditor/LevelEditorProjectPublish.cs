/*
 * Runs the publishing window for social campaigns. It checks whether the campaign may be
 * published, lists the errors that block publishing, and switches the publish and unpublish
 * buttons by the campaign's cloud state. It also moves campaign and localization data in and out
 * through the clipboard. Repaint computes the whole display and also fills msgErrors and
 * translations, which OnShowErrors and OnDeleteTranslation read later, so those handlers work on
 * data from the last repaint. The base-language arrows only record a pending choice and its time;
 * Update commits it after 1.5 seconds without another click, and OnDisable drops it. Switching to
 * a base language that already has a localization, or importing into the base language, saves,
 * reloads the project and reopens the menu; other changes save and repaint.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace LevelEditor
{
internal class LevelEditorProjectPublish : Window
{
    [SerializeField]
    /* private */ GameObject buttonMenuPublish;
    [SerializeField]
    /* private */ GameObject showErrorsButton;
    [SerializeField]
    /* private */ GameObject buttonClose;
    [SerializeField]
    /* private */ GameObject setPlayerNameButton;
    [SerializeField]
    /* private */ GameObject buttonPublish;
    [SerializeField]
    /* private */ GameObject buttonPublish_disabled;
    [SerializeField]
    /* private */ GameObject buttonUnpublish;
    [SerializeField]
    /* private */ GameObject buttonUnpublish_disabled;
    [SerializeField]
    /* private */ TextMesh publishLabel;
    [SerializeField]
    /* private */ TextMesh publishInfo;
    [SerializeField]
    /* private */ TextMesh playerName;
    [SerializeField]
    /* private */ TextMesh baseLanguage;
    [SerializeField]
    /* private */ TextMesh[] translationsNames;
    [SerializeField]
    /* private */ GameObject[] translationsDeleteButton;
    [SerializeField]
    /* private */ GameObject wndChangePlayerName;

    /// <summary>
    /// Error text built by Repaint from the missing-tagline check and LogicManager.ValidateLogic.
    /// An empty string means nothing blocks publishing.
    /// </summary>
    string msgErrors = "";
    /// <summary>
    /// Each flag is cleared after its dialog is shown once, so for the life of this component the
    /// not-logged-in and banned notices appear on the first Show only.
    /// </summary>
    bool showNotLoggedInfo = true;
    bool showBannedInfo = true;
    /// <summary>
    /// Every language the game config offers, sorted by display name in Awake. The base-language
    /// arrows cycle through this list, and imports must use a code found in it.
    /// </summary>
    List<LocalizationInfo> localizations = new List<LocalizationInfo>();
    /// <summary>
    /// Base language picked with the arrows but not yet applied; empty means no pick is pending.
    /// </summary>
    string modifyingBaseLanguage = "";
    float modifyingBaseLanguageTime;
    /// <summary>
    /// Languages from GetLanguages(false) in display-name order, rebuilt by each Repaint. Its
    /// indices match the translation rows and their delete buttons.
    /// </summary>
    List<string> translations = new List<string>();

    /// <summary>
    /// Markers around exported campaign text. Import removes all whitespace before matching them.
    /// </summary>
    const string tagBegin = "<BEGIN_CAMPAIGN";
    const string tagEnd = "END_CAMPAIGN>";
    const string tagLangBegin = "//BEGIN_LOCALIZATION";
    const string tagLangEnd = "//END_LOCALIZATION";
    /// <summary>
    /// tagCloneLangCode is the same marker without the comment prefix; it marks a one-line clone
    /// request.
    /// </summary>
    const string tagLangCode = "//LANGUAGE=";
    const string tagCloneLangCode = "LANGUAGE=";

    public void Awake()
    {
        localizations = new List<LocalizationInfo>(GameConfig.GetLocalizationsInfo(false));
        // Sorted by the text LanguageName returns, so the arrow order follows the names the player
        // sees rather than the codes.
        localizations.Sort(delegate (LocalizationInfo a, LocalizationInfo b)
        {
            return LanguageName(a.languageCode).CompareTo(LanguageName(b.languageCode));
        });
    }

    public override void Show()
    {
        base.Show();

        // Non-social campaigns get a dialog, and DelayedClickClose closes the window two frames
        // later. That coroutine runs on LevelEditorManager.instance rather than on this window.
        if (Project.Current.campaignData.type != Campaign.Type.Social)
        {
            Dialogue.Show(Trl.Get("tEditorInfoPublishOnlyForSocialCampaigns"));
            LevelEditorManager.instance.StartCoroutine(DelayedClickClose());
            return;
        }

        // The ban is checked before login, and each branch returns after its dialog, so one Show
        // opens at most one of these dialogs.
        if (CloudSave_UserSession.logged_ban_info.Length > 0 && showBannedInfo)
        {
            showBannedInfo = false;
            Dialogue.Show(Trl.GetFormat("tEditorBannedFromCloudSaveMessage", CloudSave_UserSession.logged_ban_info));
            return;
        }
        if (!CloudSave_UserSession.IsLoggedIn() && showNotLoggedInfo)
        {
            showNotLoggedInfo = false;
            Dialogue.Show(Trl.Get("tEditorNotLoggedToCloudSaveMessage"));
            return;
        }
    }

    private void OnEnable()
    {
        Repaint();
    }

    /// <summary>
    /// Drops a pending base-language pick so that Update cannot commit it after the window is shown
    /// again.
    /// </summary>
    private void OnDisable()
    {
        modifyingBaseLanguage = "";
        modifyingBaseLanguageTime = 0f;
    }

    private void Update()
    {
        // Each arrow click resets modifyingBaseLanguageTime. Clicking Next three times quickly
        // therefore commits only the third language, 1.5 seconds after the last click.
        if (modifyingBaseLanguage.Length > 0 && Time.time - modifyingBaseLanguageTime > 1.5f)
        {
            // Picking the current base language again commits nothing; the repaint only replaces
            // the grey pending text.
            if (SocialCampaignLocalization.GetDefLanguage() == modifyingBaseLanguage)
            {
                modifyingBaseLanguage = "";
                modifyingBaseLanguageTime = 0f;
                Repaint();
                return;
            }

            // Whether the new base language already has a localization decides below between a
            // full reload and a plain repaint. It is read before SetDefLanguage changes the base.
            bool modifyingExistingLanguage = SocialCampaignLocalization.HaveLocalization(modifyingBaseLanguage);

            SocialCampaignLocalization.SetDefLanguage(modifyingBaseLanguage);

            modifyingBaseLanguage = "";
            modifyingBaseLanguageTime = 0f;
            Project.Current.Save(false);

            if (modifyingExistingLanguage)
            {
                // The project is saved first and then reloaded from its ID, and clicking the menu
                // button reopens the menu on the reloaded project.
                Project.Load(Project.Current.ID);
                buttonMenuPublish.SendMessage("Click"); //reopen menu
            }
            else
            {
                Repaint();
            }
        }
    }

    public void Repaint()
    {
        if (CloudSave_UserSession.IsLoggedIn())
        {
            if (CloudSave_UserSession.logged_player_name.Length > 0)
            {
                playerName.text = CloudSave_UserSession.logged_player_name;
            }
            else
            {
                playerName.text = Trl.Get("tCommunityLeaderboardPlayerAnonymous");
            }
        }
        else
        {
            playerName.text = "";
        }
        playerName.gameObject.SendMessage("TextChanged");

        msgErrors = "";

        // A missing tagline and logic errors are joined with a blank line: the tagline message,
        // two newlines, then the logic errors.
        if (Project.Current.Tagline.Length == 0)
            msgErrors = Trl.Get("tEditorTaglineMissingMessage");

        string logicErrors;
        LogicManager.ValidateLogic(out logicErrors);
        if (logicErrors.Length > 0)
        {
            if (msgErrors.Length > 0)
                msgErrors += "\n\n";
            msgErrors += logicErrors;
        }

        showErrorsButton.SetActive(msgErrors.Length > 0);

        string cloudSaveId;
        bool cloudSavePublished, cloudSaveReady, cloudSaveChanging, cloudSaveTestedDone;
        // Of the values this returns, the code below uses only published, changing and
        // tested-done.
        CampaignData.GetSocialCampaignInfo(Project.Current.ID, out cloudSaveId,
            out cloudSaveReady, out cloudSavePublished, out cloudSaveChanging, out cloudSaveTestedDone);

        string label, info;
        // Published campaign: Publish is enabled only when there are no errors, there are pending
        // changes and testing is done. Unpublish is always enabled. For example, a published
        // campaign with untested changes keeps Publish disabled and shows the test-first info.
        if (cloudSavePublished)
        {
            if (msgErrors.Length > 0)
            {
                buttonPublish.SetActive(false);
                buttonPublish_disabled.SetActive(true);
                label = Trl.Get("tEditorCampaignErrorsLabel");
                info = Trl.Get("tEditorPublishInfo_FixErrors");
            }
            else if (cloudSaveChanging)
            {
                label = Trl.Get("tEditorCampaignIsPublishedLabel");
                if (cloudSaveTestedDone)
                {
                    buttonPublish.SetActive(true);
                    buttonPublish_disabled.SetActive(false);
                    info = Trl.Get("tEditorPublishInfo_Published_PublishChanges");
                }
                else
                {
                    buttonPublish.SetActive(false);
                    buttonPublish_disabled.SetActive(true);
                    info = Trl.Get("tEditorPublishInfo_Published_TestItFirst");
                }
            }
            else
            {
                buttonPublish.SetActive(false);
                buttonPublish_disabled.SetActive(true);
                label = Trl.Get("tEditorCampaignIsPublishedLabel");
                info = Trl.Get("tEditorPublishInfo_Published_NoChanges");
            }
            buttonUnpublish.SetActive(true);
            buttonUnpublish_disabled.SetActive(false);
        }
        else
        {
            // Unpublished campaign: Publish needs no errors and finished testing, and Unpublish
            // stays disabled.
            if (msgErrors.Length > 0)
            {
                buttonPublish.SetActive(false);
                buttonPublish_disabled.SetActive(true);
                label = Trl.Get("tEditorCampaignErrorsLabel");
                info = Trl.Get("tEditorPublishInfo_FixErrors");
            }
            else if (cloudSaveTestedDone)
            {
                buttonPublish.SetActive(true);
                buttonPublish_disabled.SetActive(false);
                label = Trl.Get("tEditorCampaignIsUnpublishedLabel");
                info = Trl.Get("tEditorPublishInfo_Unpublished_Publish");
            }
            else
            {
                buttonPublish.SetActive(false);
                buttonPublish_disabled.SetActive(true);
                label = Trl.Get("tEditorCampaignIsUnpublishedLabel");
                info = Trl.Get("tEditorPublishInfo_Unpublished_TestItFirst");
            }
            buttonUnpublish.SetActive(false);
            buttonUnpublish_disabled.SetActive(true);
        }

        // A ban replaces only the label; the info text and buttons keep the state chosen above.
        if (CloudSave_UserSession.logged_ban_info.Length > 0)
        {
            label = Trl.Get("tEditorCampaignBanLabel");
        }

        publishLabel.text = label;
        publishLabel.gameObject.SendMessage("TextChanged");

        publishInfo.text = info;
        publishInfo.gameObject.SendMessage("TextChanged");

        baseLanguage.text = LanguageName(SocialCampaignLocalization.GetDefLanguage());
        baseLanguage.gameObject.SendMessage("TextChanged");

        translations = SocialCampaignLocalization.GetLanguages(false);
        translations.Sort(delegate (string a, string b)
        {
            return LanguageName(a).CompareTo(LanguageName(b));
        });

        // Rows beyond the language count are hidden, and languages beyond the row count get no
        // row. translationsDeleteButton is indexed alongside translationsNames, so it needs at
        // least as many entries.
        for (int i = 0; i < translationsNames.Length; i++)
        {
            if (i >= translations.Count)
            {
                translationsNames[i].gameObject.SetActive(false);
                translationsDeleteButton[i].gameObject.SetActive(false);
            }
            else
            {
                translationsNames[i].gameObject.SetActive(true);
                translationsNames[i].text = LanguageName(translations[i]);
                translationsNames[i].gameObject.SendMessage("TextChanged");
                translationsDeleteButton[i].gameObject.SetActive(true);
            }
        }

        // If a scroll is present, it is told its contents changed after rows were shown or hidden.
        MUI_ClippedScroll scroll = gameObject.GetComponentInChildren<MUI_ClippedScroll>();
        if (scroll != null)
            scroll.ContentsChanged();
    }

    IEnumerator DelayedClickClose()
    {
        // The two null yields wait two frames before the close button is clicked.
        yield return null;
        yield return null;
        buttonClose.SendMessage("Click");
    }

    void OnShowErrors()
    {
        Dialogue.Show(msgErrors);
    }

    /// <summary>
    /// Login is checked before the ban, and only the first failing message is shown. Returns true
    /// when both checks pass.
    /// </summary>
    bool CheckLogged()
    {
        string error = "";
        if (error.Length == 0 && !CloudSave_UserSession.IsLoggedIn())
            error = Trl.Get("tEditorNotLoggedToCloudSaveMessage");
        if (error.Length == 0 && CloudSave_UserSession.logged_ban_info.Length > 0)
            error = Trl.GetFormat("tEditorBannedFromCloudSaveMessage", CloudSave_UserSession.logged_ban_info);
        if (error.Length > 0)
        {
            Dialogue.Show(error);
            return false;
        }
        return true;
    }

    void OnPublish()
    {
        if (!CheckLogged())
            return;

        // Publishing sets Ready and saves with Save(true), where the other edits here use
        // Save(false). Repaint then shows the new state.
        Project.Current.Ready = true;
        Project.Current.Save(true);

        Repaint();
    }

    void OnUnpublish()
    {
        if (!CheckLogged())
            return;
        StartCoroutine(UnpublishYielded());
    }

    IEnumerator UnpublishYielded()
    {
        // The question dialog is polled every frame until it closes. Answering no leaves Ready as
        // it was.
        Dialogue.ShowYesNo("tEditorPublishInfo_Unpublish_Question", "", "");
        while (Dialogue.IsVisible())
            yield return null;
        if (!Dialogue.result)
            yield break;
        Project.Current.Ready = false;
        Project.Current.Save(false);

        Repaint();
    }

    void OnChangePlayerName()
    {
        if (!CloudSave_UserSession.IsLoggedIn())
        {
            Dialogue.Show(Trl.Get("tCommunityPlayerNameChangedFailedNotLoggedIn"));
            return;
        }

        // This window is hidden before the name-change window is shown.
        gameObject.SetActive(false);
        wndChangePlayerName.SetActive(true);
    }

    /// <summary>
    /// Receives a key and shows the text that Trl.Get returns for it.
    /// </summary>
    void OnShowHelp(string trl)
    {
        Dialogue.Show(Trl.Get(trl));
    }

    void OnShowHelpExportImportLanguage()
    {
        Dialogue.Show(Trl.GetFormat("tEditorExportImportLanguageInfo", Trl.Get("tEditorLanguageCodes")));
    }

    void OnExport()
    {
        // The clipboard text has four parts: tagBegin, a line with the save's MD5_encryptWithSalt
        // value plus '#', the EncodeBase64 output in lines of at most 64 characters, and tagEnd.
        // For example, 150 encoded characters give lines of 64, 64 and 22.
        string data = Project.Current.GetSave().ToString();

        string md5 = CloudSave_Utils.MD5_encryptWithSalt(data);
        string b64 = CloudSave_Utils.EncodeBase64(data);

        StringBuilder sb = new StringBuilder();
        sb.Append(tagBegin).Append("\n");
        sb.Append(md5 + "#\n");
        for (int i = 0; i < b64.Length; i += 64)
        {
            sb.Append(b64, i, Mathf.Min(64, b64.Length - i));
            sb.Append("\n");
        }
        sb.Append(tagEnd).Append("\n");

        ClipboardHelper.clipBoard = sb.ToString();
        Dialogue.Show(Trl.Get("tEditorExportedMessage"));
    }

    void OnImport()
    {
        string data = ClipboardHelper.clipBoard;
        // All spaces, tabs and line breaks are removed, so line wrapping added on export or when
        // pasting elsewhere does not matter. The tags and '#' are then matched on one joined
        // string.
        data = data.Replace(" ", "").Replace("\t", "").Replace("\n", "").Replace("\r", "");
        int szm = data.IndexOf('#');

        if (!data.StartsWith(tagBegin) || !data.EndsWith(tagEnd) || szm < 0)
        {
            Dialogue.Show(Trl.Get("tEditorImportedInvalidDataMessage"));
            return;
        }

        // The first '#' splits the header from the body. For example, with '#' at index 47, the
        // check value is characters 15 to 46 (after the 15-character tagBegin), and the body runs
        // from index 48 up to the start of tagEnd.
        string md5 = data.Substring(tagBegin.Length, szm - tagBegin.Length);
        data = data.Substring(szm + 1, data.Length - tagEnd.Length - (szm + 1));

        try { data = CloudSave_Utils.DecodeBase64(data); }
        catch { }

        // The decoded data's MD5_encryptWithSalt value must equal the header. Any edit to the body
        // or the header is reported as modified data, and nothing is imported.
        if (md5 != CloudSave_Utils.MD5_encryptWithSalt(data))
        {
            Dialogue.Show(Trl.Get("tEditorImportedModifiedDataMessage"));
            return;
        }

        Project.Import(data);
        Dialogue.Show(Trl.Get("tEditorImportedInfoMessage"));
    }

    /// <summary>
    /// Returns the position of code in localizations, or -1 when it is not found.
    /// </summary>
    int FindLanguageCodeIndex(string code)
    {
        for (int i = 0; i < localizations.Count; i++)
        {
            if (localizations[i].languageCode.Equals(code))
                return i;
        }
        return -1;
    }

    string LanguageName(string code)
    {
        return Trl.Get("tEditorLanguageName_" + code);
    }

    void OnPrevBaseLanguage()
    {
        // Starts from the pending pick if there is one, otherwise from the current base language.
        // If that code is not in localizations, -1 becomes -2 and wraps to the last entry.
        int idx = FindLanguageCodeIndex(modifyingBaseLanguage.Length > 0 ? modifyingBaseLanguage : SocialCampaignLocalization.GetDefLanguage());
        idx--;
        if (idx < 0) idx = localizations.Count - 1;
        modifyingBaseLanguage = localizations[idx].languageCode;
        modifyingBaseLanguageTime = Time.time;

        // Grey text marks the pick as pending until Update commits it.
        baseLanguage.text = "<color=#808080>" + LanguageName(modifyingBaseLanguage) + "</color>";
        baseLanguage.gameObject.SendMessage("TextChanged");
    }

    void OnNextBaseLanguage()
    {
        int idx = FindLanguageCodeIndex(modifyingBaseLanguage.Length > 0 ? modifyingBaseLanguage : SocialCampaignLocalization.GetDefLanguage());
        idx++;
        // An unknown current code gives -1, which steps to 0, the first entry; stepping past the
        // last entry also wraps to 0.
        if (idx >= localizations.Count) idx = 0;
        modifyingBaseLanguage = localizations[idx].languageCode;
        modifyingBaseLanguageTime = Time.time;

        baseLanguage.text = "<color=#808080>" + LanguageName(modifyingBaseLanguage) + "</color>";
        baseLanguage.gameObject.SendMessage("TextChanged");
    }

    void OnExportLanguage()
    {
        // Any pending base-language pick is dropped, and the export always uses the committed base
        // language.
        modifyingBaseLanguage = "";
        string data = SocialCampaignLocalization.ExportLocalization(SocialCampaignLocalization.GetDefLanguage());
        // The layout is: begin tag, the LANGUAGE line, the tips text with each of its lines
        // prefixed by '//', a blank line, the exported data, and the end tag. OnImportLanguage
        // reads back the same tags and code line.
        data = tagLangBegin + "\n" + tagLangCode + SocialCampaignLocalization.GetDefLanguage() + "\n" + "//" + Trl.GetFormat("tEditorImportedTextTips",
            Trl.Get("tEditorLanguageCodes")).Replace("\n", "\n//") + "\n\n" + data + "\n" + tagLangEnd + "\n";
        ClipboardHelper.clipBoard = data;
        Dialogue.Show(Trl.GetFormat("tEditorExportedLanguageMessage", LanguageName(SocialCampaignLocalization.GetDefLanguage())));
    }

    void OnImportLanguage()
    {
        modifyingBaseLanguage = "";
        string data = ClipboardHelper.clipBoard;
        string code;

        // Line endings are normalised to \n and outer spaces and newlines are trimmed, so the tag
        // checks below see the text as it was exported.
        data = data.Replace("\r\n", "\n").Replace("\r", "\n");
        data = data.Trim(new char[] { ' ', '\n' });

        // For example, "LANGUAGE=de" clones the base language into "de". Only the two characters
        // after the marker are read.
        if (data.IndexOf('\n') < 0 && data.StartsWith(tagCloneLangCode))
        {
            //only the LANGUAGE code, aka Copy/clone Language from default language to another language

            code = data.Substring(tagCloneLangCode.Length, 2);

            // The clone is refused when the target already has a localization or is not a known
            // code.
            if (SocialCampaignLocalization.HaveLocalization(code))
            {
                Dialogue.Show(Trl.GetFormat("tEditorCloneLanguageAlreadyExistMessage", LanguageName(code)));
                return;
            }

            if (FindLanguageCodeIndex(code) < 0)
            {
                Dialogue.Show(Trl.GetFormat("tEditorImportedLanguageInvalidLanguageCodeMessage", code));
                return;
            }

            SocialCampaignLocalization.CloneLocalization(SocialCampaignLocalization.GetDefLanguage(), code);
            Dialogue.Show(Trl.GetFormat("tEditorClonedLanguageMessage", LanguageName(SocialCampaignLocalization.GetDefLanguage()), LanguageName(code)));
            Repaint();
            return;
        }

        int idx = data.IndexOf(tagLangCode);

        if (!data.StartsWith(tagLangBegin) || !data.EndsWith(tagLangEnd) || idx < 0)
        {
            Dialogue.Show(Trl.Get("tEditorImportedLanguageInvalidDataMessage"));
            return;
        }

        // The code is the two characters after the first //LANGUAGE= marker.
        code = data.Substring(idx + tagLangCode.Length, 2);

        if (FindLanguageCodeIndex(code) < 0)
        {
            Dialogue.Show(Trl.GetFormat("tEditorImportedLanguageInvalidLanguageCodeMessage", code));
            return;
        }

        // ImportLocalization returns a number that the message shows, and the project is saved
        // afterwards in either case.
        int c = SocialCampaignLocalization.ImportLocalization(code, data);
        Dialogue.Show(Trl.GetFormat("tEditorImportedLanguageMessage", LanguageName(code), c.ToString()));
        Project.Current.Save(false);

        // Importing into the base language reloads the project and reopens the menu, the same way
        // a base-language switch does in Update.
        if (code == SocialCampaignLocalization.GetDefLanguage())
        {
            Project.Load(Project.Current.ID);
            buttonMenuPublish.SendMessage("Click"); //reopen menu
        }
        else
        {
            Repaint();
        }
    }

    void OnDeleteTranslation(int idx)
    {
        // idx comes from a delete button's row and indexes translations as sorted by the last
        // Repaint; out-of-range values are ignored.
        if (idx < 0 || idx >= translations.Count)
            return;
        SocialCampaignLocalization.RemoveLocalization(translations[idx]);
        Project.Current.Save(false);
        Repaint();
    }
}
}
