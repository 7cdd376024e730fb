using System;
using System.Collections.Generic;
using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Config, language texts and translation.
	public class LocalizationTests
	{
		// The game reads its config once a run: this lets a test start it again from Resources and the cached copy.
		class ConfigRestart : GameConfig
		{
			/// <summary>
			/// Clears GameConfig's static flags so that the next read loads the config again.
			/// </summary>
			public static void Forget()
			{
				isInitialized = false;
				isDownloadAttemptFinished = false;
				isDownloadConnectionSucceeded = false;
			}
		}

		// The config as shipped (Resources; no cached copy in the fresh PlayerPrefs).
		internal static void ShippedConfig()
		{
			ConfigRestart.Forget();
			// Called only so that GameConfig reads its config again after Forget.
			GameConfig.GetApplicationVersion();
		}

		// English as the chosen language, texts loaded afresh (as after a language change and Trl.Reload).
		static void EnglishTexts()
		{
			Trl.SetLanguage(Trl.defaultLang);
			Trl.Reload();
		}

		// Trl.Test leaves the texts unloaded and no language current, as at the start of a run.
		static void TextsAsAtStart()
		{
			Trl.Test(Trl.defaultLang);
		}

		/// <summary>
		/// The component is added to an inactive object, so serverUrl is set before Unity runs its
		/// Awake and OnEnable on activation.
		/// </summary>
		static GameConfig StartConfig(string serverUrl)
		{
			GameObject go = new GameObject("GameConfig");
			go.SetActive(false);
			GameConfig config = go.AddComponent<GameConfig>();
			config.serverUrl = serverUrl;
			go.SetActive(true);
			// Each of up to 300 frames sleeps 2 ms, so the download has real time to finish or
			// fail. Two more frames let the result be applied.
			for (int i = 0; i < 300 && !GameConfig.IsConfigDownloadAttemptFinished(); i++)
			{
				EngineHost.RunFrames(1);
				System.Threading.Thread.Sleep(2);
			}
			EngineHost.RunFrames(2);
			return config;
		}

		// config server down: the config from Resources, or the newer cached copy, stays in use.
		[Fact]
		public void ConfigKeepsResourcesAndCachedCopyWhenServerIsDown()
		{
			TestWorld.Fresh();
			ConfigRestart.Forget();
			AntiCheat.Initialize(); // the prefs key the cached copy was written with
			ObscuredPrefs.SetString(GameConfig.configFile, "GameID=SpaceCommander\nConfigVersion=1.0.5\nShowMissionTestCode=1\nloc=locEN.txt 1.0.0 English Switch?");
			// The download to this server must fail; the asserts expect no connection.
			StartConfig("http://127.0.0.1:9/SpaceCommander/Android");

			Assert.True(GameConfig.IsConfigDownloadAttemptFinished());
			Assert.False(GameConfig.IsCurrentConfigDownloadConnectionSucceeded());
			Assert.True(GameConfig.GetConfigValueAsBool("ShowMissionTestCode"));
			Assert.Equal("1.0.0.0", GameConfig.GetApplicationVersion());
			Assert.Equal("", GameConfig.GetNewerApplicationVersionAvailable());
			// The cached copy is removed and the shipped config read again, so later tests see the
			// shipped one.
			ObscuredPrefs.DeleteKey(GameConfig.configFile);
			ShippedConfig();
		}

		// a cached copy older than the shipped config is dropped; Resources values and languages are used.
		[Fact]
		public void OlderCachedConfigIsDroppedForTheShippedOne()
		{
			TestWorld.Fresh();
			ConfigRestart.Forget();
			AntiCheat.Initialize(); // the prefs key the cached copy was written with
			// The cached copy's ConfigVersion is older than the shipped one. The cached German
			// texts at version 0.9 must be dropped with it.
			ObscuredPrefs.SetString(GameConfig.configFile, "GameID=SpaceCommander\nConfigVersion=0.9\nShowMissionTestCode=1");
			PlayerPrefs.SetString("locDE", "tBack=Alt");
			PlayerPrefs.SetString("locDE_ver", "0.9");

			Assert.False(GameConfig.GetConfigValueAsBool("ShowMissionTestCode"));
			Assert.False(ObscuredPrefs.HasKey(GameConfig.configFile));
			Assert.False(PlayerPrefs.HasKey("locDE"));
			LocalizationInfo[] locs = GameConfig.GetLocalizationsInfo(true);
			Assert.Equal(new[] { "EN", "DE", "PL" }, Array.ConvertAll(locs, l => l.languageCode));
			// PL is listed but only marked as coming.
			Assert.True(locs[2].availableSoon);
			Assert.Equal("", GameConfig.GetConfigValue("NoSuchKey"));
			Assert.Equal(0, GameConfig.GetConfigValueAsInt("GameID")); // not a number: logged, 0
		}

		// texts by key, with translated "t" parameters; an unknown key comes back as itself.
		[Fact]
		public void TextsByKeyWithTranslatedParameters()
		{
			TestWorld.Fresh();
			EnglishTexts();

			Assert.Equal("Monitor 2", Trl.GetFormat("tSettingsMonitorNameFormat", "2"));
			// Parameters starting with "t" are translated themselves, so "tContinue" becomes
			// Continue.
			Assert.Equal("The translation into Continue is in progress and will be available soon.", Trl.GetFormat("tTranslationInProgress", "tContinue"));
			Assert.Equal("You have finished this campaign. Do you want to continue playing?", Trl.GetNoBreaks("tPlayFinishedCampaignInfo"));
			Assert.Equal("tNoSuchText", Trl.Get("tNoSuchText"));
			Assert.False(Trl.Has("tNoSuchText"));
			Assert.Equal("Ship  lost", Trl.GetFormat("Ship {1} lost", "x")); // placeholder without a parameter: logged, tag dropped
		}

		// the language chosen in PlayerPrefs, else the OS language if the game has it, else English; missing texts come from English.
		[Fact]
		public void LanguageComesFromPrefsThenOsThenEnglish()
		{
			TestWorld.Fresh();
			// The UI culture is put back in finally, so other tests keep their own OS language.
			CultureInfo before = CultureInfo.CurrentUICulture;
			try
			{
				CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
				TextsAsAtStart();
				Assert.Equal("DE", Trl.GetLanguage());
				Assert.Equal("Zurück", Trl.Get("tBack"));
				// A key with no German text falls back to English.
				Assert.Equal("The name is too long (at most 15 characters).", Trl.GetFormat("tCommunityTooLongPlayerNameMessageFormat", "15"));

				CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
				// Removed so that the language is chosen from the OS again.
				PlayerPrefs.DeleteKey(GameConfig.languagePlayerProfileKey);
				TextsAsAtStart();
				Assert.Equal("EN", Trl.GetLanguage());
				Assert.Equal("Back", Trl.Get("tBack"));

				PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey, "DE");
				TextsAsAtStart();
				Assert.Equal("DE", Trl.GetLanguage());
			}
			finally
			{
				CultureInfo.CurrentUICulture = before;
				EnglishTexts();
			}
		}

		// The message window of the menu scene (Dialogue with its buttons and texts).
		internal static TextMesh MakeDialogue()
		{
			// Built inactive so that every field is set before the Dialogue starts. The message
			// TextMesh is returned so tests can read the shown text.
			GameObject go = new GameObject("Dialogue");
			go.SetActive(false);
			Dialogue d = go.AddComponent<Dialogue>();
			d.picture = new GameObject("Picture").AddComponent<MeshRenderer>();
			d.buttonClose = new GameObject("Close");
			d.buttonNext = new GameObject("Next");
			d.buttonPrev = new GameObject("Prev");
			d.buttonYes = new GameObject("Yes");
			d.buttonNo = new GameObject("No");
			new GameObject("YesText").AddComponent<TextMesh>().transform.parent = d.buttonYes.transform;
			new GameObject("NoText").AddComponent<TextMesh>().transform.parent = d.buttonNo.transform;
			d.textPortrait = new GameObject("Portrait").AddComponent<TextMesh>();
			d.textPortrait.gameObject.AddComponent<MeshRenderer>();
			d.textPortrait.gameObject.AddComponent<MUI_setup_LineBreak>();
			d.textMessage = new GameObject("Message").AddComponent<TextMesh>();
			d.textMessage.gameObject.AddComponent<MeshRenderer>();
			d.textMessage.gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 1000;
			foreach (GameObject part in new[] { d.picture.gameObject, d.buttonClose, d.buttonNext, d.buttonPrev, d.buttonYes, d.buttonNo, d.textPortrait.gameObject, d.textMessage.gameObject })
				part.transform.parent = go.transform;
			go.SetActive(true);
			return d.textMessage;
		}

		// the language window lists the config's languages; a click on one re-translates the UI; an unready one only tells it is coming.
		[Fact]
		public void ChoosingALanguageRetranslatesTheUi()
		{
			TestWorld.Fresh();
			ShippedConfig();
			EnglishTexts();
			TextMesh message = MakeDialogue();
			GameObject label = new GameObject("Label");
			label.AddComponent<TextMesh>().text = "tBack";
			label.AddComponent<Translate>();

			// The window stays inactive until the button prefab and the spacing objects are set.
			GameObject window = new GameObject("LanguageSelWindow");
			window.SetActive(false);
			LanguageSelWindow sel = window.AddComponent<LanguageSelWindow>();
			GameObject button = new GameObject("LangButton");
			button.transform.parent = window.transform;
			LanguageSelButton lb = button.AddComponent<LanguageSelButton>();
			lb.flag = new GameObject("Flag").AddComponent<MeshRenderer>();
			lb.click = new GameObject("Click");
			MUI_click_CallFunction_String call = lb.click.AddComponent<MUI_click_CallFunction_String>();
			call.objectToCall = window;
			call.functionToCall = "SetLanguage";
			lb.selected = new GameObject("Selected");
			lb.text = new GameObject("Text").AddComponent<TextMesh>();
			foreach (GameObject part in new[] { lb.flag.gameObject, lb.click, lb.selected, lb.text.gameObject })
				part.transform.parent = button.transform;
			sel.langButtonPrefab = button;
			sel.langButtonPrefabDx = new GameObject("Dx");
			sel.langButtonPrefabDx.transform.position = new Vector3(2, 0, 0);
			sel.langButtonPrefabDy = new GameObject("Dy");
			sel.langButtonPrefabDy.transform.position = new Vector3(0, -1, 0);
			window.SetActive(true);
			EngineHost.RunFrames(2);

			LanguageSelButton[] buttons = window.GetComponentsInChildren<LanguageSelButton>();
			Assert.Equal(new[] { "EN", "DE", "PL" }, Array.ConvertAll(buttons, b => b.name));
			Assert.Equal("Deutsch", buttons[1].text.text);
			Assert.True(buttons[0].selected.activeSelf);
			Assert.Equal("Back", label.GetComponent<TextMesh>().text);

			// The click object's MUI_click_CallFunction_String calls SetLanguage on the window.
			buttons[1].click.SendMessage("Click");
			Assert.Equal("DE", Trl.GetLanguage());
			Assert.Equal("DE", PlayerPrefs.GetString(GameConfig.languagePlayerProfileKey));
			Assert.True(buttons[1].selected.activeSelf);
			Assert.False(buttons[0].selected.activeSelf);
			Assert.Equal("Zurück", label.GetComponent<TextMesh>().text);

			// PL is not ready. The language stays DE, and a dialogue names Polski.
			buttons[2].click.SendMessage("Click");
			Assert.Equal("DE", Trl.GetLanguage());
			Assert.True(Dialogue.IsVisible());
			Assert.Contains("Polski", message.text);
			// English is restored for the tests that follow.
			EnglishTexts();
		}

		// Translate and TranslateFormat put the text of their key on the TextMesh; ShowLanguageCondition hides what is not for the language.
		[Fact]
		public void UiTextsAndLanguageConditionsFollowTheLanguage()
		{
			TestWorld.Fresh();
			EnglishTexts();
			GameObject title = new GameObject("Title");
			title.AddComponent<TextMesh>().text = "tStartGame";
			title.AddComponent<Translate>();
			GameObject monitor = new GameObject("Monitor");
			monitor.AddComponent<TextMesh>().text = "tSettingsMonitorNameFormat";
			monitor.AddComponent<TranslateFormat>().param = "2";
			GameObject germanOnly = new GameObject("GermanOnly");
			// Inactive while being set up, so ShowLanguageCondition sees showForLanguage when it
			// starts.
			germanOnly.SetActive(false);
			MeshRenderer art = germanOnly.AddComponent<MeshRenderer>();
			germanOnly.AddComponent<ShowLanguageCondition>().showForLanguage = new[] { "DE" };
			germanOnly.SetActive(true);
			EngineHost.RunFrames(2);

			Assert.Equal("Start game", title.GetComponent<TextMesh>().text);
			Assert.Equal("Monitor 2", monitor.GetComponent<TextMesh>().text);
			Assert.False(art.enabled);
			Assert.Equal("tknown", eFleetState.known.ToTrlString()); // enum names are keys "t<name>"; no text: the key
			Assert.Equal("7", ((eFleetState)7).ToStringFast()); // a value without a name

			Trl.SetLanguage("DE");
			Trl.UpdateUIAfterChangedLanguage();
			// The condition is checked again when the object is enabled, not by
			// UpdateUIAfterChangedLanguage.
			germanOnly.SetActive(false);
			germanOnly.SetActive(true);
			Assert.Equal("Spiel starten", title.GetComponent<TextMesh>().text);
			Assert.True(art.enabled);
			EnglishTexts();
		}

		// the translator check lists keys missing from a language, and {} and # tags that differ from English.
		[Fact]
		public void TranslatorChecksFindMissingKeysAndBrokenTags()
		{
			TestWorld.Fresh();
			System.IO.TextWriter console = Console.Out;
			System.IO.StringWriter log = new System.IO.StringWriter();
			// Trl.Test prints its report to the console. Console.Out is swapped to capture it and
			// put back in finally.
			Console.SetOut(log);
			try { Trl.Test("DE"); }
			finally { Console.SetOut(console); }
			Assert.Contains("loc DE - ", log.ToString());
			Assert.Contains("\ntCredits\n", log.ToString()); // in English, not in German

			string errors;
			Assert.True(Trl.CheckValidTranslationTags("tA", "Monitor {0}", "Bildschirm {0}", out errors));
			Assert.False(Trl.CheckValidTranslationTags("tA", "Monitor {0}", "Bildschirm", out errors));
			Assert.Equal("tA- missing {0} tag in translation", errors);
			Assert.False(Trl.CheckValidTranslationTags("tA", "#A\nHi\n#B\nYo\n", "#B\nYo\n#A\nHi\n", out errors));
			Assert.Contains("wrong order", errors);
			Assert.True(Trl.CheckValidTranslationTags("tA", "Monitor {0}", "", out errors)); // not translated yet: nothing to check
			EnglishTexts();
		}

		// test builds read loc*.txt beside the build instead of the shipped texts.
		[Fact]
		public void TestBuildLoadsLocalizationBesideTheBuild()
		{
			TestWorld.Fresh();
			string dir = System.IO.Path.GetDirectoryName(Application.dataPath);
			string file = System.IO.Path.Combine(dir, "locXX.txt");
			System.IO.File.WriteAllText(file, "\u00A0\ntBack=Zurueck\u00A0(Test)\n"); // no-break spaces become spaces
			try
			{
				// This is not yet a test build, so the file is ignored.
				Assert.False(Trl.LoadTestedLocalization()); // release build: ignored
				// With this flag the texts beside the build are loaded, under the language "TEST".
				Platform.testVersionWithoutSaves = true;
				TextsAsAtStart();
				Assert.Equal("TEST", Trl.GetLanguage());
				Assert.Equal("Zurueck (Test)", Trl.Get("tBack"));
			}
			finally
			{
				// The flag is reset, the file removed and the texts reloaded, so later tests do
				// not see the TEST texts.
				Platform.testVersionWithoutSaves = false;
				System.IO.File.Delete(file);
				TextsAsAtStart();
				EnglishTexts();
			}
		}

		// standard campaign title, tagline and intro come from its locCamp texts; dialogue keys are "tSC<pid>_<id>".
		[Fact]
		public void CampaignTextsOfAStandardCampaign()
		{
			TestWorld.Fresh();
			EnglishTexts();
			Assert.Equal("Frontier", CampaignLocalization.GetName("2"));
			Assert.Equal("Build a trading fleet on the edge of known space.", CampaignLocalization.GetTagline("2"));
			Assert.Equal(new[] { "Your first ship waits in the hangar.", "Trade, fight and build your fleet." }, CampaignLocalization.GetIntro("2"));
			Assert.Equal("tSC2_77", StandardCampaignLocalization.FormatKey("2", "77"));
			Assert.Equal(new string[0], CampaignLocalization.GetIntro("6")); // no texts for that campaign
		}

		// a user-made campaign keeps its languages in the campaign JSON; the player's language wins, else the default one.
		[Fact]
		public void UserCampaignTextsAreKeptPerLanguage()
		{
			TestWorld.Fresh();
			EnglishTexts();
			SocialCampaignLocalization.Init();
			// The indented line continues tSC_5: it joins with a newline and loses its leading
			// space.
			SocialCampaignLocalization.ImportLocalization("EN", "tSC_Title=Pirate Coast\ntSC_5=Hello\n second line\n");
			// Returns how many texts were imported.
			Assert.Equal(2, SocialCampaignLocalization.ImportLocalization("DE", "tSC_Title=Piratenkueste\ntSC_5=Hallo\n"));
			// Keeps every language in one JSON, with fields such as "Title_DE".
			JSON.JSONObject json = SocialCampaignLocalization.Save(null);

			Trl.SetLanguage("DE");
			// Load picks the player's current language, here DE.
			SocialCampaignLocalization.Load(json);
			Assert.Equal("Hallo", SocialCampaignLocalization.GetTrl("5"));
			Assert.Equal("Piratenkueste", json.GetField("Title_DE").str);
			EnglishTexts();
			SocialCampaignLocalization.Load(json);
			Assert.Equal("Hello\nsecond line", SocialCampaignLocalization.GetTrl("5"));
			Assert.Equal("tSC_9", SocialCampaignLocalization.GetTrl("9")); // no such text
		}
	}
}
