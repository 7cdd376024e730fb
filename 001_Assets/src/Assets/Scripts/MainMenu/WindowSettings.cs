/*
 * Drives a settings window: each time it is enabled it loads the current state from the user
 * session, stored UI flags, the screen, the displays and the quality settings into its widgets,
 * and UI callbacks write the user's choices back. Display choices are held in the current* fields,
 * where -1 means "read again from the system". They take effect only when an apply step saves
 * prefs and calls Screen.SetResolution; a monitor change instead saves prefs, relaunches the
 * executable and quits. A player-name change must pass local character, length and bad-word
 * checks, and only one server request may be in flight at a time. Condition_ methods answer
 * visibility queries by writing result.ret, and the tester-only controls forward to TestingHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using Rewired;
using Crosstales.BadWord.Model.Enum;

public class WindowSettings : MonoBehaviour
{
	/// <summary>
	/// Punctuation and space accepted in player names in addition to ASCII letters and digits;
	/// CheckValidNameLetters looks characters up in this string.
	/// </summary>
	public const string allowedCharactersInNames = " !@#$%^&*|_-=<>,.\"'?`~/\\";

	/// <summary>
	/// Inclusive length bounds for a trimmed player name, counted in UTF-16 chars: "Bob" (3) is
	/// rejected, while any name of 4 to 15 allowed characters passes this check.
	/// </summary>
	public const int minNameLength = 4;
	public const int maxNameLength = 15;

	public GameObject restorePurchasesButton;
	public GameObject restorePurchasesButton2;

	public TextMesh missionTestCode;

    public GameObject[] testButtons;

    public GameObject[] editorOnlyObjects;
 
    public CloudSave_Checkbox testCheckboxImmortal;
    public CloudSave_Checkbox testCheckboxSuperStrong;
    public CloudSave_Checkbox testCheckboxFPS;
    public CloudSave_Checkbox testCheckboxDisableColorSetup;

    public CloudSave_Checkbox newsletterCheckbox;
    public GameObject newsletterInfo;
    public GameObject newsletterDisabled;

    public CloudSave_Checkbox virtualJoystickCheckbox;
    public CloudSave_Checkbox accelerometerCheckbox;

    public TextMesh currentLanguageText;
	public GameObject currentLanguageFlag;
    public TextMesh currentVoiceOversText;
	public GameObject currentVoiceOversFlag;
	
	public CloudSave_Checkbox checkboxFullScreen;
	public GameObject textCheckboxFullScreen;
	public GameObject resolutionLabel;
	public TextMesh resolutionValue;
	public GameObject resolutionPrev;
	public GameObject resolutionNext;
	public GameObject resolutionPrev_off;
	public GameObject resolutionNext_off;

	public GameObject monitorLabel;
	public TextMesh monitorValue;
	public GameObject monitorPrev;
	public GameObject monitorNext;
	public GameObject monitorPrev_off;
	public GameObject monitorNext_off;

	public GameObject qualityLabel;
	public TextMesh qualityValue;
	public GameObject qualityPrev;
	public GameObject qualityNext;
	public GameObject qualityPrev_off;
	public GameObject qualityNext_off;

	public GameObject buttonApplyResolution;

	public MUI_InputText inputPlayerName;
	public GameObject playerNameInfoDisabledSocial;
	public GameObject playerNameInfoEnabledSocial;
	public TextMesh playerNameChangeStatus;

	public Color playerNameChangeErrorColor;
	/// <summary>
	/// Original colour of the name status text, captured in Awake so ShowPlayerNameMessage can
	/// switch back from the error colour.
	/// </summary>
	Color playerNameChangeNormalColor;

	/// <summary>
	/// Set in Awake for builds below the version threshold with the config flag on, or for tester
	/// accounts; OnClickMissionCode can also turn it on at runtime.
	/// </summary>
	protected bool showMissionCode = false;

	/// <summary>
	/// Time of the last mission-code click and the count of rapid clicks that followed it, used by
	/// OnClickMissionCode.
	/// </summary>
	float prevClickCodeTime = 0f;
	int clickCodeCnt = 0;

	void Awake()
	{
		// Both conditions must hold here; a logged-in tester account enables the code on its own
		// in the next check.
		if ( GameConfig.GetVersionNumber(GameConfig.GetApplicationVersion()) < 1000000 && GameConfig.GetConfigValueAsBool("ShowMissionTestCode") )
		{
			showMissionCode = true;
		}
		if ( TestingHelper.IsTesterAccountLoggedIn() )
		{
			showMissionCode = true;
		}

		// Read before any ShowPlayerNameMessage call can recolour the text, so the stored colour
		// is the one set up on the object.
		if ( playerNameChangeStatus != null )
		{
			playerNameChangeNormalColor = playerNameChangeStatus.color;
		}
	}

	void Start()
	{
		if ( missionTestCode != null )
		{
			missionTestCode.gameObject.SetActive(showMissionCode);
		}

		if ( testButtons != null )
		{
			for ( int i=0 ; i<testButtons.Length ; i++ )
			{
				if ( testButtons[i] != null )
				{
					// Test buttons are shown only while a tester account is logged in; null
					// entries in the array are skipped.
					testButtons[i].SetActive(TestingHelper.IsTesterAccountLoggedIn());
				}
			}
		}
		if ( editorOnlyObjects != null )
		{
			for ( int i=0 ; i<editorOnlyObjects.Length ; i++ )
			{
				if ( editorOnlyObjects[i] != null )
				{
					editorOnlyObjects[i].SetActive(Platform.editor);
				}
			}
		}

        // Each test checkbox mirrors the current TestingHelper flag; with no TestingHelper
        // instance the checkboxes keep their own state.
        if (testCheckboxImmortal != null && TestingHelper.instance != null)
		{
			testCheckboxImmortal.isChecked = TestingHelper.instance.immortal;
		}
        if (testCheckboxSuperStrong != null && TestingHelper.instance != null)
		{
			testCheckboxSuperStrong.isChecked = TestingHelper.instance.superStrong;
		}
        if (testCheckboxFPS != null && TestingHelper.instance != null)
		{
			testCheckboxFPS.isChecked = TestingHelper.instance.showFPS;
		}
        if (testCheckboxDisableColorSetup != null && TestingHelper.instance != null)
        {
            testCheckboxDisableColorSetup.isChecked = TestingHelper.instance.dontUseColorSetup;
        }

        FillCurrentLanguage();

		// Lets the scroll area resize to fit the content after the language labels above are
		// filled.
		MUI_ClippedScroll scroll = GetComponentInChildren<MUI_ClippedScroll>();
		if ( scroll != null )
		{
			scroll.AutoAdjustToContents(true);
		}
	}

	void OnEnable()
	{
		FillCurrentLanguage();

		if ( restorePurchasesButton != null )
		{
			// If manual restore is not available, the button is destroyed and the field cleared,
			// so later enables skip it and it never comes back for this window instance.
			if ( IAPManager.Instance() && IAPManager.Instance().CanShowManualRestoreButton() )
				restorePurchasesButton.SetActive(true);
			else
			{
				Destroy(restorePurchasesButton);
				restorePurchasesButton = null;
			}
		}
		if ( restorePurchasesButton2 != null )
		{
			if ( IAPManager.Instance() && IAPManager.Instance().CanShowManualRestoreButton() )
				restorePurchasesButton2.SetActive(true);
			else
			{
				Destroy(restorePurchasesButton2);
				restorePurchasesButton2 = null;
			}
		}

		if ( newsletterCheckbox != null )
		{
			newsletterCheckbox.gameObject.SetActive(true);

			// The newsletter checkbox is re-shown on every enable, which undoes the hiding done by
			// OnChangedSignToNewsletterCheckbox for a logged-out user.
			newsletterCheckbox.isChecked = CloudSave_UserSession.newsletter_agree;
		}
		if ( newsletterDisabled != null )
		{
			newsletterDisabled.gameObject.SetActive(false);
		}

		if ( newsletterInfo != null )
		{
			newsletterInfo.SetActive(CloudSave_UserSession.IsLoggedIn());
		}

		if ( virtualJoystickCheckbox != null )
		{
			virtualJoystickCheckbox.isChecked = MUI_data.Get(eCheck.UseVirtualJoystick);
		}
		if ( accelerometerCheckbox != null )
		{
			// Both checkboxes reflect one stored flag: the accelerometer box is always the inverse
			// of the virtual-joystick setting.
			accelerometerCheckbox.isChecked = !MUI_data.Get(eCheck.UseVirtualJoystick);
		}

		if ( playerNameInfoDisabledSocial != null )
		{
			playerNameInfoDisabledSocial.SetActive(!CampaignList.showSocial);
		}
		if ( playerNameInfoEnabledSocial != null )
		{
			playerNameInfoEnabledSocial.SetActive(CampaignList.showSocial);
		}

		if ( playerNameChangeStatus != null )
		{
			playerNameChangeStatus.text = "";
		}

		if ( inputPlayerName != null )
		{
			// A logged-out user sees an empty name field, so OnChangePlayerName will report "not
			// logged" rather than compare against a stale name.
			if ( CloudSave_UserSession.IsLoggedIn() )
			{
				inputPlayerName.text = CloudSave_UserSession.logged_player_name;
			}
			else
			{
				inputPlayerName.text = "";
			}
		}

		if ( missionTestCode != null )
		{
			missionTestCode.text = "AN: " + LogicManager.GetActiveNodes();
		}

		// Resetting to -1 throws away any display choices that were not applied while the window
		// was closed, so FillResolutions re-reads the real screen, saved monitor and quality
		// level.
		currentFullScreen = -1;
		currentResolutionIndex = -1;
		currentResolutionWidth = -1;
		currentResolutionHeight = -1;
		currentMonitorIndex = -1;
		currentQualityIndex = -1;
		
		resolutionChanged = false;
		
		FillResolutions();
	}

	void OnDisable()
	{
		// Cancels a pending name request so its callbacks do not update this window after it is
		// hidden.
		CancelRequestPlayerName();
	}


	void OnManageUnityPrivacy()
	{
		// Asks for the privacy page address asynchronously; on success OnUnityPrivacyURLReceived
		// opens it, and on failure the reason is only logged.
		DataPrivacy.FetchPrivacyUrl(OnUnityPrivacyURLReceived, OnUnityPrivacyFailure);
	}

	void OnUnityPrivacyFailure(string reason)
	{
		Debug.Log("OnUnityPrivacyFailure " + reason);
	}

	void OnUnityPrivacyURLReceived(string url)
	{
		Debug.Log("OnUnityPrivacyURLReceived " + url);
		OpenUrl.Open(url);
	}

	void OnShowAdsConsentEdit()
	{
		AdsManager.EditAdsConsentWindow();
	}

	void OnChangedSignToNewsletterCheckbox(bool signed)
	{
		// A logged-out user cannot subscribe: the tick is undone and the checkbox is swapped for
		// the disabled notice, with nothing sent to the server.
		if ( ! CloudSave_UserSession.IsLoggedIn() )
		{
			newsletterCheckbox.isChecked = false;
			newsletterCheckbox.gameObject.SetActive(false);
			newsletterDisabled.SetActive(true);
			return;
		}

		// Updates the session value locally and sends the new choice to the server.
		CloudSave_UserSession.newsletter_agree = signed;
		ServerWWW.SetNewsletterSetting(signed);
	}

	void OnClickVirtualJoystick()
	{
		if ( virtualJoystickCheckbox != null )
		{
			// Stores the joystick box state, then sets the accelerometer box to its inverse so
			// exactly one control scheme appears selected.
			MUI_data.Set((int)eCheck.UseVirtualJoystick,virtualJoystickCheckbox.isChecked);
			if ( accelerometerCheckbox != null )
			{
				accelerometerCheckbox.isChecked = !MUI_data.Get(eCheck.UseVirtualJoystick);
			}
		}
	}

	void OnClickAccelerometer()
	{
		if ( accelerometerCheckbox != null )
		{
			// Stores the inverse of the accelerometer box as the joystick flag, then re-reads the
			// flag into the joystick box to keep both boxes consistent.
			MUI_data.Set((int)eCheck.UseVirtualJoystick,!accelerometerCheckbox.isChecked);
			if ( virtualJoystickCheckbox != null )
			{
				virtualJoystickCheckbox.isChecked = MUI_data.Get(eCheck.UseVirtualJoystick);
			}
		}
	}

	public void OnShowControlsSetup()
	{
		// The window hides only if the controls setup actually opened;
		// CallbackAfterControlsSetupClosed shows it again when setup closes.
		if ( ControllerInput.OpenControlsSetup(CallbackAfterControlsSetupClosed) )
		{
			gameObject.SetActive(false);
		}
	}

	public void CallibrateAccelerometer()
	{
		PlaneSteering.CallibrateAccelerometer();
	}

	protected void CallbackAfterControlsSetupClosed()
	{
		// Re-shows this window first, then lets an active mission's steering react to any changed
		// controls.
		gameObject.SetActive(true);

		if ( PlaneSteering.instance != null )
		{
			PlaneSteering.instance.AfterControlsSetupClosed();
		}
	}

	void OnClickMissionCode()
	{
		// Uses unscaled time so the gesture still works while game time is paused. Each click
		// within 0.4 s of the previous one counts; a slower click resets the count. Trace: after a
		// long pause, click 1 sets 0, clicks 2, 3 and 4 raise it to 1, 2 and 3, so four quick
		// clicks reveal the code.
		if ( Time.unscaledTime - prevClickCodeTime < 0.4f )
		{
			clickCodeCnt++;
			if ( clickCodeCnt >= 3 )
			{
				showMissionCode = true;
				if ( missionTestCode != null )
				{
					missionTestCode.gameObject.SetActive(showMissionCode);
				}
			}
		}
		else
		{
			clickCodeCnt = 0;
		}
		prevClickCodeTime = Time.unscaledTime;
	}
	
	/// <summary>
	/// ChromeOS counts as mobile only with the keyboard folded; a Google build for PC never shows
	/// mobile settings.
	/// </summary>
	public void Condition_CanShowMobileSettings(ShowWhenScriptConditionResult result)
	{
		if ( Platform.mobile && ! Platform.google_4_PC && ( ! Platform.google_ChromeOS || Platform.ChromeOS_keyboard_folded ) )
		{
			result.ret = true;
		}
		else
		{
			result.ret = false;
		}
	}
	
	/// <summary>
	/// The PC-side counterpart: PC builds, Google builds for PC, and ChromeOS with the keyboard
	/// unfolded.
	/// </summary>
	public void Condition_CanShowPCSettings(ShowWhenScriptConditionResult result)
	{
		if ( Platform.PC || Platform.google_4_PC || ( Platform.google_ChromeOS && ! Platform.ChromeOS_keyboard_folded ) )
		{
			result.ret = true;
		}
		else
		{
			result.ret = false;
		}
	}

	public void Condition_CanShowControllerSetupButton(ShowWhenScriptConditionResult result)
	{
		// True on any non-mobile build, on PC-like Google and ChromeOS setups, in the editor, or
		// on mobile with a joystick attached.
		if ( ! Platform.mobile
			|| Platform.google_4_PC
			|| ( Platform.google_ChromeOS && ! Platform.ChromeOS_keyboard_folded )
			|| Platform.editor
			|| ControllerInput.HaveAttachedJoystick() )
		{
			result.ret = true;
		}
		else
		{
			result.ret = false;
		}
	}

	public void Condition_CanShowControllerSetupButtonInMission(ShowWhenScriptConditionResult result)
	{
		// Same test as the base condition, additionally forced false outside a mission (no
		// PlaneSteering instance).
		Condition_CanShowControllerSetupButton(result);
		if ( PlaneSteering.instance == null )
		{
			result.ret = false;
		}
	}

	public void Condition_CanShowControllerSetupButtonInNotMission(ShowWhenScriptConditionResult result)
	{
		// Same test as the base condition, additionally forced false while a mission is running.
		Condition_CanShowControllerSetupButton(result);
		if ( PlaneSteering.instance != null )
		{
			result.ret = false;
		}
	}

	public void Condition_CanShowControllerSetupButtonWithVibration(ShowWhenScriptConditionResult result)
	{
		// Repeats the controller-setup platform test, then also requires an attached joystick that
		// supports vibration.
		if ( ! Platform.mobile
			|| Platform.google_4_PC
			|| ( Platform.google_ChromeOS && ! Platform.ChromeOS_keyboard_folded )
			|| Platform.editor
			|| ControllerInput.HaveAttachedJoystick() )
		{
			if ( ControllerInput.HaveAttachedJoystickSupportingVibration() )
			{
				result.ret = true;
			}
			else
			{
				result.ret = false;
			}
		}
		else
		{
			result.ret = false;
		}
	}

	public void Condition_CanShowControllerSetupButtonWithoutVibration(ShowWhenScriptConditionResult result)
	{
		// Repeats the controller-setup platform test, then requires that no attached joystick
		// supports vibration, so this and the previous condition never both return true.
		if ( ! Platform.mobile
			|| Platform.google_4_PC
			|| ( Platform.google_ChromeOS && ! Platform.ChromeOS_keyboard_folded )
			|| Platform.editor
			|| ControllerInput.HaveAttachedJoystick() )
		{
			if ( !ControllerInput.HaveAttachedJoystickSupportingVibration() )
			{
				result.ret = true;
			}
			else
			{
				result.ret = false;
			}
		}
		else
		{
			result.ret = false;
		}
	}

	/// <summary>
	/// Inverse of Condition_CanShowControllerSetupButton, computed by running it and flipping
	/// result.ret.
	/// </summary>
	public void Condition_CanNotShowControllerSetupButton(ShowWhenScriptConditionResult result)
	{
		Condition_CanShowControllerSetupButton(result);
		result.ret = ! result.ret;
	}

	public void Condition_CanShowControlsHelpersCheckbox(ShowWhenScriptConditionResult result)
	{
		if ( ! Platform.mobile
			|| Platform.google_4_PC
			|| ( Platform.google_ChromeOS && ! Platform.ChromeOS_keyboard_folded )
			|| Platform.editor
			|| ControllerInput.HaveAttachedJoystick() )
		{
			result.ret = true;
		}
		else
		{
			result.ret = false;
		}
	}

	public void Condition_CanShowVibrationCheckbox(ShowWhenScriptConditionResult result)
	{
		if ( ControllerInput.HaveAttachedJoystickSupportingVibration() )
		{
			result.ret = true;
		}
		else
		{
			result.ret = false;
		}
	}

	public void Condition_CanNotShowVibrationCheckbox(ShowWhenScriptConditionResult result)
	{
		Condition_CanShowVibrationCheckbox(result);
		result.ret = ! result.ret;
	}

	public void Condition_IsMissionScene(ShowWhenScriptConditionResult result)
	{
		// A live PlaneSteering instance is the marker of a mission scene across these conditions.
		result.ret = PlaneSteering.instance != null;
	}

	public void Condition_IsNotMissionScene(ShowWhenScriptConditionResult result)
	{
		Condition_IsMissionScene(result);
		result.ret = ! result.ret;
	}

	public void Condition_IsBaseScene(ShowWhenScriptConditionResult result)
	{
		result.ret = Player.IsInBase();
	}

	public void Condition_IsNotBaseScene(ShowWhenScriptConditionResult result)
	{
		Condition_IsBaseScene(result);
		result.ret = ! result.ret;
	}

	public void Condition_IsBaseOrMissionScene(ShowWhenScriptConditionResult result)
	{
		result.ret = PlaneSteering.instance != null || Player.IsInBase();
	}

	public void Condition_IsNotBaseOrMissionScene(ShowWhenScriptConditionResult result)
	{
		Condition_IsBaseOrMissionScene(result);
		result.ret = ! result.ret;
	}

	public void Condition_IsMainMenuScene(ShowWhenScriptConditionResult result)
	{
		// The main menu is whatever is neither a mission nor the base.
		result.ret = (PlaneSteering.instance == null) && ! Player.IsInBase();
	}

	public void Condition_IsNotMainMenuScene(ShowWhenScriptConditionResult result)
	{
		Condition_IsMainMenuScene(result);
		result.ret = ! result.ret;
	}

    public void GameCondition_CanShowEditAdsConsentWindow(ShowWhenScriptConditionResult result)
    {
        if (AdsManager.IsEditAdsConsentWindowAvailable())
        {
            result.ret = true;
        }
        else
        {
            result.ret = false;
        }
    }

    void OnClickTestKillAllEnemies()
    {
        if ( TestingHelper.instance != null )
		{
			TestingHelper.instance.KillEnemies();
		}
    }

    void OnClickTestReloadAll()
    {
        if ( TestingHelper.instance != null )
		{
			TestingHelper.instance.ReloadAll();
		}
    }

	void OnClickTestResetAll()
	{
		StartCoroutine(TestResetAllQuestion());
	}

	/// <summary>
	/// Waits frame by frame until the dialogue closes; on "no" it stops without resetting anything.
	/// </summary>
	IEnumerator TestResetAllQuestion()
	{
		Dialogue.ShowYesNo("Are you sure? It will reset all your saves locally and on the Cloud (if you are logged in). It includes social campaigns created by you!");
		while ( Dialogue.IsVisible() )
			yield return null;
		
		if ( ! Dialogue.result )
		{
			yield break;
		}
		
		if ( TestingHelper.instance != null )
		{
			TestingHelper.instance.TestResetAll();
		}
	}

    /// <summary>
    /// The argument is ignored; the checkbox's own isChecked is copied into TestingHelper, as in
    /// the other test switches below.
    /// </summary>
    void OnSwitchTestImmortal(bool on)
    {
        if ( TestingHelper.instance != null )
		{
			TestingHelper.instance.immortal = testCheckboxImmortal.isChecked;
		}
    }


    void OnSwitchTestSuperStrong(bool on)
    {
        if ( TestingHelper.instance != null )
		{
			TestingHelper.instance.superStrong = testCheckboxSuperStrong.isChecked;
		}
    }

    void OnSwitchTestFPS(bool on)
    {
        if ( TestingHelper.instance != null )
		{
			TestingHelper.instance.showFPS = testCheckboxFPS.isChecked;
		}
    }

    void OnSwitchTestColorSetup(bool on)
    {
        if ( TestingHelper.instance != null )
        {
            TestingHelper.instance.dontUseColorSetup = testCheckboxDisableColorSetup.isChecked;
        }
    }

    void ShowOptionUnavailableInfo(string msg)
    {
        Dialogue.Show(Trl.Get(msg));
    }


	void OnClickRestorePurchases()
	{
        if ( IAPManager.Instance() )
		{
			IAPManager.Instance().OnManualRestore();
			// After a restore starts, the button is hidden; if its parent object has the same
			// name, the parent is hidden too.
			if ( restorePurchasesButton != null )
			{
				restorePurchasesButton.SetActive(false);
				if ( restorePurchasesButton.transform.parent.gameObject.name == restorePurchasesButton.gameObject.name )
				{
					restorePurchasesButton.transform.parent.gameObject.SetActive(false);
				}
			}
		}

	}

	/// <summary>
	/// Fills the interface-language and voice-over labels and flags. Called from Start, OnEnable
	/// and after switching voice language.
	/// </summary>
	void FillCurrentLanguage()
	{
		if ( currentLanguageText != null )
		{
			LocalizationInfo[] locs = GameConfig.GetLocalizationsInfo();
			currentLanguageText.text = "";
	
			// Looks for the entry matching the current language code; if none matches, the label
			// stays empty.
			for ( int i=0 ; i<locs.Length ; i++ )
			{
				if ( locs[i].languageCode == Trl.GetCurrentLanguageCode() )
				{
					currentLanguageText.text = Trl.Get("tTextLanguage")
												+ " "
												+ locs[i].name;

					// Hack: can't change language during mission or base
					if ( PlaneSteering.instance != null || Player.IsInBase() )
					{
						Color c = currentLanguageText.color;
						c.a = 0.5f;
						currentLanguageText.color = c;
					}
					break;
				}
			}
		}

		if ( currentLanguageFlag != null )
		{
			// The flag material is loaded by language code; if no material is found, the flag
			// keeps its previous material.
			Material m = Resources.Load("LanguageFlags/UI_languages_flags_" + Trl.GetCurrentLanguageCode()) as Material;
			if ( m != null )
			{
				currentLanguageFlag.GetComponent<Renderer>().material = m;
			}

			// Hack: can't change language during mission or base
			if ( PlaneSteering.instance != null || Player.IsInBase() )
			{
				// Turning off the collider makes the flag unclickable, so the language cannot be
				// changed from here.
				BoxCollider bc = currentLanguageFlag.GetComponent<BoxCollider>();
				if ( bc != null )
				{
					bc.enabled = false;
				}
			}
		}

		// Voice overs
		if ( currentVoiceOversText != null )
		{
			// Label and flag both come from the radio directory name, which also builds the
			// translation key for the voice language name.
			currentVoiceOversText.text = Trl.Get("tVoiceLangiage") + " " + Trl.Get("tVoiceLanguage_"+Radio.GetRadioDir());
		}
		if ( currentVoiceOversFlag != null )
		{
			Material m = Resources.Load("LanguageFlags/UI_languages_flags_" + Radio.GetRadioDir()) as Material;
			if ( m != null )
			{
				currentVoiceOversFlag.GetComponent<Renderer>().material = m;
			}
		}
	}

	void OnClickSwitchVoiceOvers()
	{
		// Moves to the next voice-over language, then refreshes the labels so the change shows at
		// once.
		Radio.NextRadioDir();
		FillCurrentLanguage();
	}
	
	/// <summary>
	/// Rebuilds the resolution, monitor and quality widgets from the current* fields, first reading
	/// the system value for any field still at -1. Returns early if there is no resolution label or
	/// Unity reports no resolutions; in that case the quality widgets are not refreshed either.
	/// </summary>
	void FillResolutions()
	{
		if ( resolutionValue == null )
		{
			return;
		}
		if ( ! Platform.winStore )
		{
			if ( Screen.resolutions.Length == 0 )
				return;

			// currentFullScreen is 1 for fullscreen and 0 for windowed once set.
			if ( currentFullScreen < 0 )
				currentFullScreen = (Screen.fullScreen ? 1 : 0);
			
			checkboxFullScreen.isChecked = currentFullScreen==1;
			
			if ( currentResolutionWidth < 0 )
			{
				currentResolutionWidth = Screen.width;
				currentResolutionHeight = Screen.height;
			}
			// The index is recomputed on each fill, because the list below is rebuilt and indices
			// from earlier calls may not match it.
			currentResolutionIndex = -1;
	
			currentResolutions.Clear();
			for ( int i=0 ; i<Screen.resolutions.Length ; i++ )
			{
				// Filter refresh rates
				if ( i == 0
					|| Screen.resolutions[i].width != Screen.resolutions[i-1].width
					|| Screen.resolutions[i].height != Screen.resolutions[i-1].height )
				{
					currentResolutions.Add(Screen.resolutions[i]);
	
					if ( Screen.resolutions[i].width == currentResolutionWidth
						&& Screen.resolutions[i].height == currentResolutionHeight )
					{
						currentResolutionIndex = currentResolutions.Count-1;
					}
				}
			}
			
			// If the current size is not in the list (e.g. a 1000x700 window), the last entry is
			// selected and its size adopted as the choice.
			if ( currentResolutionIndex < 0
				&& currentResolutions.Count > 0 )
			{
				currentResolutionIndex = currentResolutions.Count-1;
				currentResolutionWidth = currentResolutions[currentResolutionIndex].width;
				currentResolutionHeight = currentResolutions[currentResolutionIndex].height;
			}
			
			resolutionValue.text = currentResolutionWidth.ToString() + " x " + currentResolutionHeight.ToString();
			resolutionValue.gameObject.SendMessage("TextChanged",SendMessageOptions.DontRequireReceiver);
			
			// Each arrow has an active and an "off" object, and exactly one of them is shown.
			// Example: with 3 entries and index 2, Prev is active and Next_off is shown.
			resolutionPrev.SetActive(currentResolutionIndex>0);
			resolutionPrev_off.SetActive(currentResolutionIndex<=0);
			resolutionNext.SetActive(currentResolutionIndex<currentResolutions.Count-1);
			resolutionNext_off.SetActive(currentResolutionIndex>=currentResolutions.Count-1);
			
			
	
			if ( currentMonitorIndex < 0 )
			{
				// The saved monitor index is used only on the first fill; an index outside the
				// attached displays (e.g. 2 with two displays) falls back to 0.
				currentMonitorIndex = PlayerPrefs.GetInt("UnitySelectMonitor");
			}
			if ( currentMonitorIndex < 0
				|| currentMonitorIndex >= Display.displays.Length )
			{
				currentMonitorIndex = 0;
			}
			// Monitors are shown 1-based, so index 0 is displayed as "1".
			monitorValue.text = Trl.GetFormat("tSettingsMonitorNameFormat",(currentMonitorIndex+1).ToString());
			monitorValue.gameObject.SendMessage("TextChanged",SendMessageOptions.DontRequireReceiver);
	
			monitorPrev.SetActive(currentMonitorIndex>0);
			monitorPrev_off.SetActive(currentMonitorIndex<=0);
			monitorNext.SetActive(currentMonitorIndex<Display.displays.Length-1);
			monitorNext_off.SetActive(currentMonitorIndex>=Display.displays.Length-1);


			if ( Platform.macOsStandalone || Platform.linuxStandalone )
			{
				monitorLabel.SetActive(false);
				monitorValue.gameObject.SetActive(false);
				monitorPrev.SetActive(false);
				monitorNext.SetActive(false);
				monitorPrev_off.SetActive(false);
				monitorNext_off.SetActive(false);
			}
		}
		else
		{
			// On this platform the fullscreen, resolution and monitor controls are all hidden;
			// only quality remains.
			checkboxFullScreen.gameObject.SetActive(false);
			textCheckboxFullScreen.gameObject.SetActive(false);
			resolutionLabel.SetActive(false);
			resolutionValue.gameObject.SetActive(false);
			resolutionPrev.SetActive(false);
			resolutionNext.SetActive(false);
			resolutionPrev_off.SetActive(false);
			resolutionNext_off.SetActive(false);

			monitorLabel.SetActive(false);
			monitorValue.gameObject.SetActive(false);
			monitorPrev.SetActive(false);
			monitorNext.SetActive(false);
			monitorPrev_off.SetActive(false);
			monitorNext_off.SetActive(false);
		}


		// The quality index is read from the active level when unset and clamped to 0 if it is
		// outside the defined names. Its label is looked up by the level's name.
		if ( currentQualityIndex <0 )
		{
			currentQualityIndex = QualitySettings.GetQualityLevel();
		}
		if ( currentQualityIndex < 0 || currentQualityIndex >= QualitySettings.names.Length )
		{
			currentQualityIndex = 0;
		}
		qualityValue.text = Trl.Get("tSettingsQuality_"+QualitySettings.names[currentQualityIndex]);
		qualityValue.gameObject.SendMessage("TextChanged",SendMessageOptions.DontRequireReceiver);

		qualityPrev.SetActive(currentQualityIndex>0);
		qualityPrev_off.SetActive(currentQualityIndex<=0);
		qualityNext.SetActive(currentQualityIndex<QualitySettings.names.Length-1);
		qualityNext_off.SetActive(currentQualityIndex>=QualitySettings.names.Length-1);

		// The apply button appears only while a staged change exists.
		buttonApplyResolution.SetActive(resolutionChanged);


        if ( Platform.editor )
        {
            // In the editor the controls are still laid out, but their labels are overwritten, and
            // every change handler returns early.
            resolutionValue.text = "NOT SUPPORTED";
            monitorValue.text = "IN";
            qualityValue.text = "EDITOR";
        }
	}

	/// <summary>
	/// Distinct screen sizes built by FillResolutions; currentResolutionIndex indexes this list.
	/// The int fields use -1 for "not yet read", and restartNewMonitorIndex uses -1 for "no monitor
	/// switch pending".
	/// </summary>
	List<Resolution> currentResolutions = new List<Resolution>();
    int currentFullScreen = -1;
    int currentResolutionIndex = -1;
    int currentResolutionWidth = -1;
    int currentResolutionHeight = -1;
    int currentMonitorIndex = -1;
    int currentQualityIndex = -1;
    int restartNewMonitorIndex = -1;

	void OnSwitchFullscreen(bool on)
	{
		if ( Platform.editor )
		{
			return;
		}

		// Flips 0 and 1 and ignores the argument; it depends on FillResolutions having already
		// loaded the fullscreen state.
		currentFullScreen = 1-currentFullScreen;
		
		resolutionChanged = true;
		
		FillResolutions();
	}
	
	void OnPrevResolution()
	{
		if ( Platform.editor )
		{
			return;
		}

		// The arrows stop at the list ends; stepping copies the new entry's size into the staged
		// width and height.
		if ( currentResolutionIndex <= 0 )
			return;
		
		currentResolutionIndex--;
		
		currentResolutionWidth = currentResolutions[currentResolutionIndex].width;
		currentResolutionHeight = currentResolutions[currentResolutionIndex].height;
		
		resolutionChanged = true;
		
		FillResolutions();
	}
	
	void OnNextResolution()
	{
		if ( Platform.editor )
		{
			return;
		}

		if ( currentResolutionIndex >= currentResolutions.Count-1 )
			return;
		
		currentResolutionIndex++;
		
		currentResolutionWidth = currentResolutions[currentResolutionIndex].width;
		currentResolutionHeight = currentResolutions[currentResolutionIndex].height;
		
		resolutionChanged = true;
		
		FillResolutions();
	}
	
	void OnPrevMonitor()
	{
		if ( Platform.editor )
		{
			return;
		}

		if ( currentMonitorIndex <= 0 )
			return;

		// Monitor changes require a restart, so they go through SwitchMonitor instead of staging
		// like resolution changes.
		SwitchMonitor(currentMonitorIndex-1);
	}
	
	void OnNextMonitor()
	{
		if ( Platform.editor )
		{
			return;
		}

		if ( currentMonitorIndex >= Display.displays.Length-1 )
			return;

		SwitchMonitor(currentMonitorIndex+1);
	}
	
	void SwitchMonitor(int newIndex)
	{
		// Stores the target and goes straight to the restart step with a confirmed result.
		restartNewMonitorIndex = newIndex;
		MonitorRestartMessageResult(true);
	}

	IEnumerator ShowSwitchMonitorMsg()
	{
		// Asks the user to confirm the restart; on "yes" it runs the same restart step as
		// SwitchMonitor.
		Dialogue.ShowYesNo(Trl.Get("tSettingsRestartMonitorChange"));
		
		while ( Dialogue.IsVisible() )
			yield return null;
		
		if ( ! Dialogue.result )
			yield break;
		
		MonitorRestartMessageResult(true);
	}
	
	void MonitorRestartMessageResult(bool ret)
	{
		// A declined request or an index outside the attached displays clears the pending switch
		// and does nothing more.
		if ( ! ret
			|| restartNewMonitorIndex < 0
			|| restartNewMonitorIndex >= Display.displays.Length )
		{
			restartNewMonitorIndex = -1;
			return;
		}
		currentMonitorIndex = restartNewMonitorIndex;
		restartNewMonitorIndex = -1;
		
		// Maximize window if necessary
		if ( (currentFullScreen > 0 && (currentResolutionWidth > Display.displays[currentMonitorIndex].systemWidth
											|| currentResolutionHeight > Display.displays[currentMonitorIndex].systemHeight))
			|| (currentFullScreen <= 0  && (currentResolutionWidth >= Display.displays[currentMonitorIndex].systemWidth
											|| currentResolutionHeight >= Display.displays[currentMonitorIndex].systemHeight)) )
		{
			currentFullScreen = 1;
			currentResolutionWidth = Display.displays[currentMonitorIndex].systemWidth;
			currentResolutionHeight = Display.displays[currentMonitorIndex].systemHeight;
		}
		
		SaveResolutionToPrefs();
		
		// Relaunches the executable found next to the data folder, e.g. a path ending "Game_Data"
		// becomes "Game.exe". It then saves a flag for the next start and quits this instance, so
		// the new monitor comes from the saved prefs.
		System.Diagnostics.Process.Start(Application.dataPath.Replace("_Data",".exe"));
		PlayerPrefs.SetInt("OpenSettingsOnStart",1);
		PlayerPrefs.Save();
		Application.Quit();
	}
	
	void OnPrevQuality()
	{
		if ( Platform.editor )
		{
			return;
		}

		if ( currentQualityIndex <= 0 )
			return;
		
		currentQualityIndex--;
		
		// Quality takes effect at once on this platform, because its apply path is hidden;
		// elsewhere the change waits for the apply button.
		if ( Platform.winStore )
		{
			SaveResolutionToPrefs();
		}
		else
		{
			resolutionChanged = true;
		}
		FillResolutions();
	}
	
	void OnNextQuality()
	{
		if ( Platform.editor )
		{
			return;
		}

		if ( currentQualityIndex >= QualitySettings.names.Length-1 )
			return;
		
		currentQualityIndex++;

		if ( Platform.winStore )
		{
			SaveResolutionToPrefs();
		}
		else
		{
			resolutionChanged = true;
		}
		FillResolutions();
	}
	
	bool resolutionChanged = false;
	void OnApplyResolutionChanges()
	{
		if ( Platform.editor )
		{
			return;
		}

		if ( ! resolutionChanged )
			return;
		
		StartCoroutine(ChangeResolution());
	}
	
	void SaveResolutionToPrefs()
	{
		// Screen prefs are written only off this platform; the fullscreen mode is stored as 1 when
		// fullscreen is chosen and 3 otherwise. Quality is always saved and applied right away.
		if ( ! Platform.winStore )
		{
			PlayerPrefs.SetInt("Screenmanager Fullscreen mode", currentFullScreen > 0 ? 1 : 3);

			PlayerPrefs.SetInt("Screenmanager Resolution Width", currentResolutionWidth);
			PlayerPrefs.SetInt("Screenmanager Resolution Height", currentResolutionHeight);

			PlayerPrefs.SetInt("UnitySelectMonitor",currentMonitorIndex);
		}

		PlayerPrefs.SetInt("UnityGraphicsQuality",currentQualityIndex);
		QualitySettings.SetQualityLevel(currentQualityIndex);
		
		PlayerPrefs.Save();
	}
	
	IEnumerator ChangeResolution()
	{
		SaveResolutionToPrefs();

		// Saves first so the prefs match what is applied, then asks Unity for the new mode.
		Screen.SetResolution(currentResolutionWidth, currentResolutionHeight, currentFullScreen>0);
		
		// Waiting two frames and two end-of-frames lets the mode change take effect, so the
		// re-read that follows sees the new Screen values.
		yield return null;
		yield return null;
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Resetting to -1 makes FillResolutions show what the system actually applied instead of
		// the requested values.
		currentFullScreen = -1;
		currentResolutionIndex = -1;
		currentResolutionWidth = -1;
		currentResolutionHeight = -1;
		currentMonitorIndex = -1;
		currentQualityIndex = -1;
		
		resolutionChanged = false;
		
		FillResolutions();
	}


	/// <summary>
	/// Pending name-change request; non-null means a request is in flight, and both callbacks clear
	/// it.
	/// </summary>
	ServerWWW requestPlayerName;
	void CancelRequestPlayerName()
	{
		if ( requestPlayerName )
		{
			requestPlayerName.CancelRequest();
			requestPlayerName = null;
		}
	}

	void OnChangePlayerName()
	{
		// Only one request at a time; further clicks are ignored until a callback arrives or the
		// request is cancelled.
		if ( requestPlayerName != null )
			return;

		if ( ! CloudSave_UserSession.IsLoggedIn() )
		{
			ShowPlayerNameMessage(Trl.Get("tCommunitySetPlayerNameNotLogged"),true);
			return;
		}

		// The trimmed text is written back to the field. An unchanged non-empty name ends
		// silently. An empty name passes the character check but fails the minimum length check.
		inputPlayerName.text = inputPlayerName.text.Trim();
		
		if ( inputPlayerName.text.Length > 0
			&& inputPlayerName.text  == CloudSave_UserSession.logged_player_name )
		{
			return;
		}

		// Order of checks: characters, then length, then bad words, so the first failure found
		// decides the message. Example: "Pilot_é1" reports "é".
		string invalidChars = CheckValidNameLetters(inputPlayerName.text);
		if ( invalidChars.Length > 0 )
		{
			ShowPlayerNameMessage(Trl.Get("tCommunityInvalidCharacterInPlayerNameMessage")+" "+invalidChars,true);
			return;
		}
		
		if ( inputPlayerName.text.Length < minNameLength )
		{
			ShowPlayerNameMessage(Trl.GetFormat("tCommunityTooShortPlayerNameMessageFormat",minNameLength.ToString()),true);
			return;
		}
		
		if ( inputPlayerName.text.Length > maxNameLength )
		{
			ShowPlayerNameMessage(Trl.GetFormat("tCommunityTooLongPlayerNameMessageFormat",maxNameLength.ToString()),true);
			return;
		}
		
		if ( ! FilterBadWordPlayerName(inputPlayerName.text) )
		{
			ShowPlayerNameMessage(Trl.Get("tCommunityInaapropriatePlayerNameMessage"),true);
			return;
		}
		
		// Sent only after every local check has passed; the reply arrives in one of the two
		// callbacks below.
		requestPlayerName = ServerWWW.ChangePlayerName(inputPlayerName.text,CallbackChangePlayerName,CallbackChangePlayerNameError);
	}

	void CallbackChangePlayerName(bool changed)
	{
		requestPlayerName = null;
		// false from the server means the name is taken, which is shown as an error.
		if ( changed )
		{
			ShowPlayerNameMessage(Trl.Get("tCommunityPlayerNameChangedOk"),false);
		}
		else
		{
			ShowPlayerNameMessage(Trl.Get("tCommunityPlayerNameAlreadyUsed"),true);
		}
	}
	
	void CallbackChangePlayerNameError(ServerWWWErrorCode e)
	{
		requestPlayerName = null;

		Debug.Log("CallbackChangePlayerNameError: "+e);
		// A session that expired on the server gets its own message; other error codes are shown
		// with the code appended.
		if ( e == ServerWWWErrorCode.CloudSaveNotLoggedIn )
		{
			ShowPlayerNameMessage(Trl.Get("tCommunityPlayerNameChangedFailedNotLoggedIn"),true);
		}
		else
		{
			ShowPlayerNameMessage(Trl.Get("tCommunityPlayerNameChangedFailed")+" ("+e+")",true);
		}
	}

	public static bool FilterBadWordPlayerName(string name)
	{
		// Returns false when the name matches the bad-word or punctuation filters, so true means
		// the name may be used.
		if ( Crosstales.BadWord.MultiManager.Contains(name,ManagerMask.BadWord | ManagerMask.Punctuation) )
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Returns each character that is not an ASCII letter, an ASCII digit or in
	/// allowedCharactersInNames, in order and with repeats; an empty result means the name is
	/// valid. Example: "Ace#é!é" returns "éé".
	/// </summary>
	public static string CheckValidNameLetters(string name)
	{
		string invalidChars = "";
		for ( int i=0 ; i<name.Length ; i++ )
		{
			if ( name[i] >= 'a' && name[i] <= 'z' )
			{
				continue;
			}
			if ( name[i] >= 'A' && name[i] <= 'Z' )
			{
				continue;
			}
			if ( name[i] >= '0' && name[i] <= '9' )
			{
				continue;
			}
			if ( allowedCharactersInNames.IndexOf(name[i]) >= 0 )
			{
				continue;
			}
			invalidChars += name[i];
		}
		return invalidChars;
	}

	protected void ShowPlayerNameMessage(string msg, bool error)
	{
		if ( playerNameChangeStatus != null )
		{
			playerNameChangeStatus.text = msg;
			// Error messages use the configured error colour; other messages use the colour
			// captured in Awake. The text object is then notified that its text changed.
			playerNameChangeStatus.color = error ? playerNameChangeErrorColor : playerNameChangeNormalColor;
			playerNameChangeStatus.gameObject.SendMessage("TextChanged");
		}
		
	}
}
