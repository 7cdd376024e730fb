/*
 * Drives the main menu screen. On wake it registers a static instance, hooks up the promo config
 * callbacks, mirrors the cloud login state and may turn on the dev log. On start it hides the
 * update notice, fills the version text and may jump straight to settings. Each frame it polls the
 * config download, the cloud login state and any pending language news. The start, exit and cloud
 * handlers share one loading flag so they cannot overlap, and each ends by fading into a scene
 * load or by quitting.
 */
using UnityEngine;
using System.Collections;

public class MainMenu : MonoBehaviour {
    /// <summary>
    /// Set by the first menu to wake, and cleared only by that same menu when it is destroyed.
    /// </summary>
    public static MainMenu instance;

    public GameObject mainScreen,
        openSettingsOnStart,
        campaignDetailsScreen,
        testBuildText;
    public TextMesh versionInfo;
    public GameObject newLanguageChangeScreen;
    public TextMesh newLanguageChangeText;
    public TextMesh updateAvailableInfo;
    public TextMesh creditsText;
    public GameObject cloudLoggedOn,
        cloudLoggedOff;
    /// <summary>
    /// Set when a scene change or exit begins; it is cleared only when the player backs out of the
    /// finished-campaign dialog.
    /// </summary>
    bool loading;
    /// <summary>
    /// Armed in Start only when updateAvailableInfo is assigned, then cleared after the single
    /// check in Update.
    /// </summary>
    bool checkUpdateAvailableInfo;
    /// <summary>
    /// Last seen cloud login state, so that Update toggles the indicators only when it changes.
    /// </summary>
    bool lastCloudLogged;

    // Load object displacement for each visible language for each number of visible languages
    public Vector2[][] langPositions=new Vector2[][]{new Vector2[]{new Vector2(0,2)}, // 0
                                    new Vector2[]{new Vector2(0,2),new Vector2(0,0.65f)}, // 1
                                    new Vector2[]{new Vector2(0,2),new Vector2(0,0.75f),new Vector2(0,-0.6f)}, // 2
                                    new Vector2[]{new Vector2(0,2),new Vector2(0,0.75f),new Vector2(0,-0.5f),new Vector2(0,-1.85f)}, // 3
                                    new Vector2[]{new Vector2(-1.1f,2),new Vector2(1.1f,2),new Vector2(-1.1f,0.75f),new Vector2(1.1f,0.75f),new Vector2(0,-0.6f)}, // 4
                                    new Vector2[]{new Vector2(-1.1f,2),new Vector2(1.1f,2),new Vector2(-1.1f,0.75f),new Vector2(1.1f,0.75f),new Vector2(0,-0.5f),new Vector2(0,-1.85f)}, // 5
                                    new Vector2[]{new Vector2(-1.1f,2),new Vector2(1.1f,2),new Vector2(-1.1f,0.75f),new Vector2(1.1f,0.75f),new Vector2(-1.1f,-0.5f),new Vector2(1.1f,-0.5f),new Vector2(0,-1.85f)}, // 6
                                    new Vector2[]{new Vector2(-2.1f,2),new Vector2(0,2),new Vector2(2.1f,2),new Vector2(-2.1f,0.75f),new Vector2(0,0.75f),new Vector2(2.1f,0.75f),new Vector2(0,-0.5f),new Vector2(0,-1.85f)}, // 7
                                    new Vector2[]{new Vector2(-2.1f,2),new Vector2(0,2),new Vector2(2.1f,2),new Vector2(-2.1f,0.75f),new Vector2(0,0.75f),new Vector2(2.1f,0.75f),new Vector2(-1.1f,-0.5f),new Vector2(1.1f,-0.5f),new Vector2(0,-1.85f)}, // 8
                                    new Vector2[]{new Vector2(-2.1f,2),new Vector2(0,2),new Vector2(2.1f,2),new Vector2(-2.1f,0.75f),new Vector2(0,0.75f),new Vector2(2.1f,0.75f),new Vector2(-2.1f,-0.5f),new Vector2(0,-0.5f),new Vector2(2.1f,-0.5f),new Vector2(0,-1.85f)}, // 9

                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(0,-1.25f),new Vector2(0,-2.60f)}, // 10
                                    
                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(-1.1f,-1.25f),new Vector2(1.1f,-1.25f),
                                    new Vector2(0,-2.60f)}, // 11

                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(-2.1f,-1.25f),new Vector2(0,-1.25f),
                                    new Vector2(2.1f,-1.25f),new Vector2(0,-2.60f)}, // 12

                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(-2.1f,-1.25f),new Vector2(0,-1.25f),
                                    new Vector2(2.1f,-1.25f),new Vector2(0,-2.50f),new Vector2(0,-3.85f)}, // 13

                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(-2.1f,-1.25f),new Vector2(0,-1.25f),
                                    new Vector2(2.1f,-1.25f),new Vector2(-1.1f,-2.5f),new Vector2(1.1f,-2.5f),new Vector2(0,-3.85f)}, // 14
                                                        
                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(-2.1f,-1.25f),new Vector2(0,-1.25f),
                                    new Vector2(2.1f,-1.25f),new Vector2(-2.1f,-2.5f),new Vector2(0,-2.5f),new Vector2(2.1f,-2.5f),new Vector2(0,-3.85f)}, // 15
                                                        
                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(-2.1f,-1.25f),new Vector2(0,-1.25f),
                                    new Vector2(2.1f,-1.25f),new Vector2(-2.1f,-2.5f),new Vector2(0,-2.5f),new Vector2(2.1f,-2.5f),new Vector2(-2.1f,-3.75f),
                                    new Vector2(2.1f,-3.75f)}, // 16
                                                        
                                    new Vector2[]{new Vector2(-2.1f,2.5f),new Vector2(0,2.5f),new Vector2(2.1f,2.5f),new Vector2(-2.1f,1.25f),new Vector2(0,1.25f),
                                    new Vector2(2.1f,1.25f),new Vector2(-2.1f,0),new Vector2(0,0),new Vector2(2.1f,0),new Vector2(-2.1f,-1.25f),new Vector2(0,-1.25f),
                                    new Vector2(2.1f,-1.25f),new Vector2(-2.1f,-2.5f),new Vector2(0,-2.5f),new Vector2(2.1f,-2.5f),new Vector2(-2.1f,-3.75f),
                                    new Vector2(0,-3.75f),new Vector2(2.1f,-3.75f)}, // 17
                                                 };

    void Awake()
    {
        // A second menu leaves the existing instance in place.
        if (instance == null) instance = this;

        if (!Platform.udp) AppIdChecker.Init("YOUR_APP_ID_BASE64");

        // Passes method groups as delegates for the language code, the newsletter setting and
        // config lookups.
        GamesPromoConfig.Init(Trl.GetCurrentLanguageCode, ServerWWW.SetNewsletterSettingVoid, GameConfig.GetConfigValue, GameConfig.GetConfigKeysAndValuesStartingWith);

        // The indicators are set right away so they are correct before the first Update.
        lastCloudLogged = CloudSave_UserSession.IsLoggedIn();
        if (cloudLoggedOn != null) cloudLoggedOn.SetActive(lastCloudLogged);
        if (cloudLoggedOff != null) cloudLoggedOff.SetActive(!lastCloudLogged);

        GameConfig.GetVersionNumber(GameConfig.GetApplicationVersion()); // Convert application version to version number

        // TestingHelper.instance is checked first, so the dev log stays off when no helper exists;
        // it also needs a tester account and TestersDevLog set to true.
        if (TestingHelper.instance != null && TestingHelper.IsTesterAccountLoggedIn() && GameConfig.GetConfigValueAsBool("TestersDevLog"))
        {
            DevLog.Activate(GameConfig.GetApplicationVersion());
        }
    }

    void OnDestroy()
    {
        if (instance == this) instance = null;
    }

    // Use this for initialization
    void Start() {
        // Uses Unity's object truth test on the reference; the notice starts hidden, and the flag
        // asks Update to check for a newer version later.
        if (updateAvailableInfo)
        {
            updateAvailableInfo.gameObject.SetActive(false);
            checkUpdateAvailableInfo = true;
        }

        if (testBuildText != null)
        {
            testBuildText.SetActive(false);
        }

        if (versionInfo)
        {
            string str;
            // A translated text for this exact version is preferred; otherwise it falls back to
            // "Ver. " plus the application version.
            if (Trl.Has("tVersionInfo" + GameConfig.GetApplicationVersion())) str = Trl.Get("tVersionInfo" + GameConfig.GetApplicationVersion());
            else str = "Ver. " + GameConfig.GetApplicationVersion();
            // Line endings are normalised so that splitting on '\n' works for both Windows and
            // Unix text.
            string[] lstr = str.Replace("\r\n", "\n").Split('\n');
            str = "";
            for (int i = 0; i < lstr.Length; i++)
            {
                // <net> lines are always kept with their five-character tag removed; <kbd> lines
                // are kept only when a keyboard is available and <android> lines only on Android
                // (nine-character tag); skipped lines leave no gap.
                if (lstr[i].StartsWith("<net>")) lstr[i] = lstr[i].Substring(5);
                else if (lstr[i].StartsWith("<kbd>"))
                {
                    if (Platform.keyboardAvailable) lstr[i] = lstr[i].Substring(5);
                    else continue;
                }
                else if (lstr[i].StartsWith("<android>"))
                {
                    if (Platform.android) lstr[i] = lstr[i].Substring(9);
                    else continue;
                }

                // A newline goes only between kept lines, e.g. "Ver. 2\n<kbd>Keys" without a
                // keyboard gives just "Ver. 2".
                if (str.Length > 0) str += '\n';
                str += lstr[i];
            }
            versionInfo.text = str;
        }

        // One-shot request: the key is deleted and saved before the screens swap, so the next
        // launch opens the main screen normally.
        if (PlayerPrefs.GetInt("OpenSettingsOnStart") > 0)
        {
            PlayerPrefs.DeleteKey("OpenSettingsOnStart");
            PlayerPrefs.Save();
            mainScreen.SetActive(false);
            openSettingsOnStart.SetActive(true);
        }
    }

    void Update()
    {
        // Runs once, and only after the config download has connected.
        if (checkUpdateAvailableInfo && GameConfig.IsCurrentConfigDownloadConnectionSucceeded())
        {
            checkUpdateAvailableInfo = false;
            GameConfig.GetNewerApplicationVersionAvailable();
        }

        // Polled every frame because the login state can change outside this menu.
        if (lastCloudLogged != CloudSave_UserSession.IsLoggedIn())
        {
            lastCloudLogged = CloudSave_UserSession.IsLoggedIn();
            if (cloudLoggedOn != null) cloudLoggedOn.SetActive(lastCloudLogged);
            if (cloudLoggedOff != null) cloudLoggedOff.SetActive(!lastCloudLogged);
        }

        // Hiding mainScreen makes this condition false, so the language notice opens only once.
        if (mainScreen.activeSelf && GameConfig.HaveNewLanguageInfo())
        {
            newLanguageChangeText.text = GameConfig.GetNewLanguageInfoMessage();
            mainScreen.SetActive(false);
            newLanguageChangeScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Button entry that starts the game without the campaign details screen.
    /// </summary>
    public void OnStartGame()
    {
        OnStartGame2(false);
    }

    public void OnStartGame2(bool fromCampaignDetails)
    {
        // Ignored while a cloud login is in progress or another action is already loading.
        if (CloudSave_Controller.Instance.IsLoggingIn()) return;
        if (loading) return;
        StartCoroutine(OnStartGameYielded(fromCampaignDetails));
    }

    IEnumerator OnStartGameYielded(bool fromCampaignDetails)
    {
        // loading is set before the first yield, so repeated clicks in the same frame find it true
        // and return.
        if (loading) yield break;
        loading = true;

        // A time below 1 is treated as a new game.
        if (Player.GetTime() < 1)
        {
            // && binds tighter than ||. Steering choice comes up on mobile (not the PC Google
            // build, and on ChromeOS only with the keyboard folded), or whenever a standard
            // gamepad is attached and has given UI input.
            if (Platform.mobile && !Platform.google_4_PC
                && (!Platform.google_ChromeOS || Platform.ChromeOS_keyboard_folded)
                || ControllerInput.HaveAttachedStandardGamepad()
                && ControllerInput.HaveUIInputFromJoystick())
            {
                UnityEngine.SceneManagement.SceneManager.LoadScene("choose_steering");
            }
            else
            {
                // The intro scene plays only when the current campaign has intro lines; otherwise
                // the game goes straight to the mission.
                string[] st = CampaignLocalization.GetIntro(Campaign.CurrentId);
                string sceneToLoad;
                if (st != null && st.Length > 0) sceneToLoad = "intro";
                else sceneToLoad = "mission";
                MUI_click_LoadScene_Fade.LoadScane(sceneToLoad, 0.3f, false);
            }
        }
        else
        {
            // Replaying a finished campaign asks first; switching to the details screen makes it
            // the backdrop of the dialog.
            if (Player.finished)
            {
                if (fromCampaignDetails)
                {
                    mainScreen.SetActive(false);
                    campaignDetailsScreen.SetActive(true);
                }
                Dialogue.ShowYesNo(Trl.Get("tPlayFinishedCampaignInfo"), Trl.Get("tContinue"), Trl.Get("tBack"), null);
                while (Dialogue.IsVisible()) yield return null;
                // Declining resets loading so the menu accepts input again; on every other path
                // loading stays true because a scene load follows.
                if (!Dialogue.result)
                {
                    loading = false;
                    yield break;
                }
            }

            string sceneToLoad;
            // A player docked at base resumes in the base scene, otherwise in the mission.
            if (Player.IsDockedToBase()) sceneToLoad = "base";
            else sceneToLoad = "mission";
            MUI_click_LoadScene_Fade.LoadScane(sceneToLoad, 1.0f, false);
        }
    }

    void OnExit()
    {
        if (loading) return;
        StartCoroutine(OnExitYielded());
    }

    IEnumerator OnExitYielded()
    {
        if (loading) yield break;
        loading = true;
        // Data is saved while the one-second fade runs, and the 0.99 s wait ends just before the
        // fade finishes. loading is never reset because the app is closing.
        MUI_data.Save();
        Fade.Out(1.0f);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
        PlayerPrefs.Save();
        yield return new WaitForSeconds(0.99f);
        DevLog.Log("MainMenu: Exit");
        Application.Quit();
    }

    void OnCloud()
    {
        StartCoroutine(OnCloudYielded());
    }

    IEnumerator OnCloudYielded()
    {
        // Does nothing in builds without saves, during a cloud login, or while loading.
        if (Platform.testVersionWithoutSaves) yield break;
        if (CloudSave_Controller.Instance.IsLoggingIn()) yield break;
        if (loading) yield break;
        loading = true;
        // Waits 0.3 s of the 0.35 s fade before switching to the cloud save scene.
        Fade.Out(0.35f);
        yield return new WaitForSeconds(0.3f);
        UnityEngine.SceneManagement.SceneManager.LoadScene(CloudSave_Config.cloudSaveSceneName);
    }

    void SaveSettings()
    {
        MUI_data.Save();
    }

    void OnApplyNewLanguageChange()
    {
        // Forwarded only when a GameConfig instance exists.
        if (GameConfig.instance) GameConfig.instance.OnApplyNewLanguageChange();
    }

    void UpdateCreditsText()
    {
        // Uses Unity's bool conversion of the reference, so it returns when the credits text is
        // unassigned or destroyed.
        if (creditsText == false) return;

        creditsText.text = Trl.Get("tCredits");
        // The optional second block is joined after two blank lines.
        if (Trl.Has("tCredits2")) creditsText.text += "\n\n\n" + Trl.Get("tCredits2");
        // DontRequireReceiver means there is no error when nothing on the object handles
        // TextChanged.
        creditsText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
    }
}
