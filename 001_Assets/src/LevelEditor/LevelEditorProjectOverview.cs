/*
 * Shows the current project's name, tagline, intro, intro background, planet and leaderboard
 * setting in one window and writes edits back to Project.Current. Repaint rebuilds every label
 * from Project.Current, so the window holds no project data of its own. The editing methods change
 * Project.Current and call Save(false), and most of them also call Repaint. UpdateName and
 * UpdateTagline read their input fields and show a message under the field when the text is
 * refused. When the text is accepted, they close their sub-window and return to the main editor
 * menu. The background and planet pickers cycle through fixed lists and wrap around at both ends.
 */
using UnityEngine;
using UI;

namespace LevelEditor
{
internal class LevelEditorProjectOverview : Window
{
    // Set from editor
    [SerializeField]
    /* private */ GameObject nameWindow;
    [SerializeField]
    /* private */ GameObject introWindow;
    [SerializeField]
    /* private */ GameObject taglineWindow;

    // Set from editor
    [Header("Project name")]
    [SerializeField]
    /* private */ TextMesh nameLabel;
    [SerializeField]
    /* private */ TextMesh nameField;
    [SerializeField]
    /* private */ MUI_InputText inputName;
    [SerializeField]
    /* private */ TextMesh validationLabel;

    // Set from editor
    [Header("Tagline")]
    [SerializeField]
    /* private */ TextMesh taglineLabel;
    [SerializeField]
    /* private */ TextMesh taglineButtonText;
    [SerializeField]
    /* private */ TextMesh taglineField;
    [SerializeField]
    /* private */ MUI_MultilineInputText inputTagline;
    [SerializeField]
    /* private */ TextMesh tagValidationLabel;

    // Set from editor
    [Header("Intro")]
    [SerializeField]
    /* private */ TextMesh introLabel;
    [SerializeField]
    /* private */ TextMesh introButtonText;
    [SerializeField]
    /* private */ GameObject introPlaceholder;
    [SerializeField]
    /* private */ TextMesh introField;
    [SerializeField]
    /* private */ TextMesh introField2;
    [SerializeField]
    /* private */ TextMesh introBkg;

    [Header("Intro planet type")]
    [SerializeField]
    /* private */ UILabel lblPlanet;
    [SerializeField]
    /* private */ UILabel lblPlanetSelect;
    [SerializeField]
    /* private */ Button btnPrevPlanet;
    [SerializeField]
    /* private */ Button btnNextPlanet;

    [Header("Other")]
    // Set from editor
    [SerializeField]
    /* private */ MUI_Checkbox cbLeaderboard;

    /// <summary>
    /// Display keys for the intro backgrounds. Repaint indexes this array by the integer value of
    /// Campaign.IntroType, so its order must follow that enum from Black to StarsWithPlanet.
    /// </summary>
    readonly string[] introBkgs = new string[] { "tIntroBkgBlack", "tIntroBkgStars", "tIntroBkgStarsPlanet" };
    /// <summary>
    /// Cycle order for the planet picker. PrevPlanet and NextPlanet wrap between the first entry,
    /// mercury, and the last, titan.
    /// </summary>
    readonly eSpaceLocationIcon[] planets = new eSpaceLocationIcon[] { eSpaceLocationIcon.mercury, eSpaceLocationIcon.venus, eSpaceLocationIcon.earth, eSpaceLocationIcon.mars, eSpaceLocationIcon.jupiter, eSpaceLocationIcon.saturn, eSpaceLocationIcon.uran, eSpaceLocationIcon.neptune, eSpaceLocationIcon.giant_blue, eSpaceLocationIcon.giant_cyan, eSpaceLocationIcon.giant_green, eSpaceLocationIcon.giant_orange, eSpaceLocationIcon.giant_red, eSpaceLocationIcon.giant_violet, eSpaceLocationIcon.moon, eSpaceLocationIcon.europa, eSpaceLocationIcon.ganymede, eSpaceLocationIcon.callisto, eSpaceLocationIcon.io, eSpaceLocationIcon.titan };

    public override void Show()
    {
        base.Show();
        // Repainting on Show makes the window reflect the project as it is now, including changes
        // made while it was closed.
        Repaint();
    }

    /// <summary>
    /// Every text assignment is paired with a Calculate call on the label's MUI_setup_TextArea or
    /// MUI_cut_TextArea component, so keep that pairing when adding or changing labels.
    /// </summary>
    public void Repaint()
    {
        nameLabel.text = Trl.Get("tCampaignName") + " " + Trl.Get("tEditorConfigStatusDone");
        nameLabel.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
        nameField.text = Project.Current.Name;
        nameField.gameObject.GetComponent<MUI_cut_TextArea>().Calculate();
        inputName.text = Project.Current.Name;
        // The status suffix depends only on whether the tagline is empty: an empty tagline gets
        // the to-do key and any other tagline gets the done key.
        taglineLabel.text = Trl.Get("tTagline") + " " + Trl.Get(Project.Current.Tagline.Length > 0 ? "tEditorConfigStatusDone" : "tEditorConfigStatusToDo");
        taglineLabel.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
        taglineButtonText.text = Trl.Get(Project.Current.Tagline.Length > 0 ? "tEditorEditProjectText" : "tEditorAddProjectText");
        taglineButtonText.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();

        // The preview field shows the tagline on one line by turning newlines into spaces, while
        // inputTagline below gets the text unchanged for editing.
        if (Project.Current.Tagline.Length > 0)
            taglineField.text = Project.Current.Tagline.Replace('\n', ' ');
        else
            taglineField.text = Trl.Get("tEditorEmptyTaglineInfo");
        taglineField.gameObject.GetComponent<MUI_cut_TextArea>().Calculate();
        inputTagline.text = Project.Current.Tagline;

        var intro = Project.Current.campaignData.intro;
        // The intro counts as empty when it has no pages or a single empty page, so [""] is
        // treated like []. Any other intro counts as set, and only its first page is previewed.
        if (intro.Length == 0 || (intro.Length == 1 && intro[0].Length == 0))
        {
            introLabel.text = Trl.Get("tIntro") + " " + Trl.Get("tEditorConfigStatusOptional");
            introLabel.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
            introButtonText.text = Trl.Get("tEditorAddProjectText");
            introButtonText.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
            introPlaceholder.SetActive(true);
            introField.text = Trl.Get("tEditorEmptyIntroInfo");
            introField.gameObject.GetComponent<MUI_cut_TextArea>().Calculate();
            introField2.text = string.Empty;
        }
        else
        {
            introLabel.text = Trl.Get("tIntro") + " " + Trl.Get("tEditorConfigStatusDone");
            introLabel.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
            introButtonText.text = Trl.Get("tEditorEditProjectText");
            introButtonText.gameObject.GetComponent<MUI_setup_TextArea>().Calculate();
            // Both intro fields get the first page with newlines flattened to spaces; later pages
            // are not previewed.
            introField.text = introField2.text = intro[0].Replace('\n', ' ');

            introField.gameObject.GetComponent<MUI_cut_TextArea>().Calculate();
            introField2.gameObject.GetComponent<MUI_cut_TextArea>().Calculate();

            introPlaceholder.SetActive(false);
        }
        cbLeaderboard.Set(Project.Current.campaignData.useLeaderboard);
        introBkg.text = Trl.Get(introBkgs[(int)Project.Current.campaignData.introBkg]);

        lblPlanetSelect.textMesh.text = Trl.Get("t" + Project.Current.campaignData.planetIcon.ToStringFast().UppercaseFirst());

        // The planet label, selector and arrows appear only for StarsWithPlanet. The chosen
        // planetIcon is kept in campaignData while they are hidden.
        bool isPlanetVisible = Project.Current.campaignData.introBkg == Campaign.IntroType.StarsWithPlanet;
        lblPlanet.Toggle(isPlanetVisible);
        lblPlanetSelect.Toggle(isPlanetVisible);
        btnNextPlanet.Toggle(isPlanetVisible);
        btnPrevPlanet.Toggle(isPlanetVisible);
    }

    /// <summary>
    /// When the name equals the current project name, this returns true without any check, so
    /// keeping the old name always passes. Otherwise the name must pass ProjectUtility.IsValidName
    /// and fit the input's size limit, and the message for the first failure goes into
    /// validationLabel.
    /// </summary>
    bool Validate(string name)
    {
        if (name != Project.Current.Name)
        {
            string error;
            if (!ProjectUtility.IsValidName(name, out error))
            {
                validationLabel.text = error;
                validationLabel.gameObject.SetActive(true);
                return false;
            }
            else
                if (inputName.IsSizeLimitExceeded())
                {
                    validationLabel.text = Trl.Get("tNameTooLong");
                    validationLabel.gameObject.SetActive(true);
                    return false;
                }
        }

        // Hides any earlier error once the name passes.
        validationLabel.gameObject.SetActive(false);
        return true;
    }

    public void UpdateName()
    {
        // The name is trimmed before validation, so "  Foo " is checked and stored as "Foo".
        string name = inputName.text.Trim();
        if (!Validate(name))
            return;

        // A valid name closes the name window and returns to the main menu even when it is
        // unchanged; only a real change is saved and repainted.
        nameWindow.SetActive(false);
        LevelEditorMenu.ShowMain();
        if (Project.Current.Name == name)
            return;

        Project.Current.Name = name;
        Project.Current.Save(false);
        Repaint();
    }

    public void UpdateTagline()
    {
        // An unchanged trimmed tagline returns at once, before the word filter runs and without
        // saving.
        string tagline = inputTagline.text.Trim();
        if (Project.Current.Tagline == tagline)
            return;

        // A tagline refused by WindowSettings.FilterBadWordPlayerName keeps the tagline window
        // open and shows the message in tagValidationLabel.
        if (!WindowSettings.FilterBadWordPlayerName(tagline))
        {
            tagValidationLabel.text = Trl.Get("tNameInappropriate");
            tagValidationLabel.gameObject.SetActive(true);
            return;
        }

        taglineWindow.SetActive(false);
        LevelEditorMenu.ShowMain();
        tagValidationLabel.gameObject.SetActive(false);
        Project.Current.campaignData.tagline = tagline;
        Project.Current.Save(false);
        Repaint();
    }

    /// <summary>
    /// Receives the checkbox's new value and saves it at once. No repaint is needed, because in
    /// Repaint only the checkbox shows this setting.
    /// </summary>
    internal void ToggleLeaderboard(bool toggle)
    {
        Project.Current.campaignData.useLeaderboard = toggle;
        Project.Current.Save(false);
    }

    /// <summary>
    /// Steps the intro background back one enum value and wraps from Black to StarsWithPlanet. The
    /// decrement assumes the IntroType values between those two are consecutive.
    /// </summary>
    public void PrevBkg()
    {
        if (Project.Current.campaignData.introBkg == Campaign.IntroType.Black)
            Project.Current.campaignData.introBkg = Campaign.IntroType.StarsWithPlanet;
        else
            --Project.Current.campaignData.introBkg;

        Repaint();
        Project.Current.Save(false);
    }

    /// <summary>
    /// Mirror of PrevBkg: steps forward one value and wraps from StarsWithPlanet to Black.
    /// </summary>
    public void NextBkg()
    {
        if (Project.Current.campaignData.introBkg == Campaign.IntroType.StarsWithPlanet)
            Project.Current.campaignData.introBkg = Campaign.IntroType.Black;
        else
            ++Project.Current.campaignData.introBkg;

        Repaint();
        Project.Current.Save(false);
    }

    /// <summary>
    /// Steps back through planets and wraps from mercury to the last entry. The previous planet is
    /// found from the current icon's index in planets.
    /// </summary>
    public void PrevPlanet()
    {
        if (Project.Current.campaignData.planetIcon == eSpaceLocationIcon.mercury)
            Project.Current.campaignData.planetIcon = planets[planets.Length - 1];
        else
            Project.Current.campaignData.planetIcon = planets[CurrentIndexOfPlanet() - 1];

        Repaint();
        Project.Current.Save(false);
    }

    /// <summary>
    /// Steps forward and wraps from the last entry to mercury; for example, from index 2 (earth) it
    /// moves to index 3 (mars).
    /// </summary>
    public void NextPlanet()
    {
        if (Project.Current.campaignData.planetIcon == planets[planets.Length - 1])
            Project.Current.campaignData.planetIcon = eSpaceLocationIcon.mercury;
        else
            Project.Current.campaignData.planetIcon = planets[CurrentIndexOfPlanet() + 1];

        Repaint();
        Project.Current.Save(false);
    }

    /// <summary>
    /// Linear search for the current icon in planets. An icon that is not in the list gives 0, so
    /// NextPlanet then moves to index 1, venus.
    /// </summary>
    private int CurrentIndexOfPlanet()
    {
        var current = Project.Current.campaignData.planetIcon;
        for (int i = 0; i < planets.Length; i++)
        {
            if (planets[i] == current)
                return i;
        }
        return 0;
    }
}
}
