using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Main menu, settings, stored settings, scene change, windows and pause.
	public class MenuTests
	{
		// Receives what MUI checkboxes and MUI_Init send (as the scene's controller object would).
		class SettingsReceiver : MonoBehaviour
		{
			/// <summary>
			/// Set by OnDefaults, which MUI_Init calls through objectToCall/functionToCall when it
			/// starts.
			/// </summary>
			public bool initCalled;
			public bool lastValue;
			/// <summary>
			/// Counts OnChecked calls so the test can tell that one click sends exactly one
			/// message.
			/// </summary>
			public int calls;
			/// <summary>
			/// These method names must match the functionToCall strings set in the tests, because
			/// they are reached by name and not by reference.
			/// </summary>
			void OnDefaults() { initCalled = true; }
			void OnChecked(bool on) { lastValue = on; calls++; }
		}

		/// <summary>
		/// Puts the texts back to the default language so the English strings asserted below match
		/// whatever language an earlier test left set.
		/// </summary>
		internal static void EnglishTexts()
		{
			Trl.SetLanguage(Trl.defaultLang);
			Trl.Reload();
		}

		// The fade screen of the MUI camera.
		static Fade MakeFade()
		{
			// The object is inactive while its fields are filled, so Fade's Awake and OnEnable
			// only run on activation and already find screen and textM set.
			GameObject go = new GameObject("MUI_Camera");
			go.SetActive(false);
			Fade fade = go.AddComponent<Fade>();
			// Off so the menu does not start under a fade-in that would delay the timings the
			// tests measure.
			fade.fadeInOnAwake = false;
			fade.screen = new GameObject("FadeScreen").AddComponent<MeshRenderer>();
			fade.screen.transform.parent = go.transform;
			fade.textM = new GameObject("Hint").AddComponent<TextMesh>();
			go.SetActive(true);
			return fade;
		}

		// A scene object with the given components' public GameObject/TextMesh/CloudSave_Checkbox fields filled with new objects.
		internal static T MakeWithParts<T>(string name) where T : MonoBehaviour
		{
			// Created inactive so the component's Awake and OnEnable run only after the fields are
			// filled. The caller activates it.
			GameObject go = new GameObject(name);
			go.SetActive(false);
			T c = go.AddComponent<T>();
			// Only public instance fields of the three types below are filled. Fields of any other
			// type keep their defaults.
			foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, new GameObject(f.Name, typeof(MeshRenderer)));
				else if (f.FieldType == typeof(TextMesh))
					f.SetValue(c, new GameObject(f.Name).AddComponent<TextMesh>());
				else if (f.FieldType == typeof(CloudSave_Checkbox))
					f.SetValue(c, new GameObject(f.Name).AddComponent<CloudSave_Checkbox>());
			}
			// The object is returned inactive, and nothing on it has started until the caller
			// calls SetActive(true).
			return c;
		}

		static void RunSeconds(float seconds)
		{
			// Whole frames for the given time, plus 2 to make up for the truncation and leave one
			// frame for the timed action to land. If FrameTime were 0.02, 0.5 s would run 25 + 2 =
			// 27 frames.
			EngineHost.RunFrames((int)(seconds / EngineHost.FrameTime) + 2);
		}

		// the main menu shows the version, fails the licence check, and a new game fades into the campaign intro.
		[Fact]
		public void MainMenuStartsANewGameWithTheIntro()
		{
			TestWorld.Fresh();
			EnglishTexts();
			MakeFade();
			MainMenu menu = MakeWithParts<MainMenu>("MainMenu");
			GameObject label = new GameObject("StartContinue");
			label.AddComponent<TextMesh>();
			label.AddComponent<StartContinue>();
			menu.gameObject.SetActive(true);
			// Several frames so the menu's and the label's Start and first updates have run before
			// the texts are read.
			EngineHost.RunFrames(5);

			Assert.Equal("Ver. 1.0.0.0", menu.versionInfo.text);
			Assert.Equal("Start game", label.GetComponent<TextMesh>().text);

			menu.gameObject.SendMessage("OnStartGame");
			// The new game fades out first, and the intro only loads once the fade has run.
			RunSeconds(0.5f);
			Assert.Equal(new[] { "intro" }, EngineHost.SceneLoads.ToArray());
		}

		// Exit saves the settings and quits after the fade; a settings restart opens the settings window first.
		[Fact]
		public void MainMenuExitSavesAndQuits()
		{
			TestWorld.Fresh();
			EnglishTexts();
			MakeFade();
			// Set before the menu wakes, because that is when the flag is read.
			PlayerPrefs.SetInt("OpenSettingsOnStart", 1);
			MainMenu menu = MakeWithParts<MainMenu>("MainMenu");
			menu.gameObject.SetActive(true);
			EngineHost.RunFrames(2);
			Assert.True(menu.openSettingsOnStart.activeSelf);
			Assert.False(menu.mainScreen.activeSelf);
			// The flag is removed once it has been used, so the next start shows the main screen
			// again.
			Assert.False(PlayerPrefs.HasKey("OpenSettingsOnStart"));

			menu.gameObject.SendMessage("OnExit");
			EngineHost.RunFrames(2);
			// The quit waits for the fade, but the settings are written to PlayerPrefs at once.
			Assert.False(EngineHost.QuitRequested);
			Assert.True(PlayerPrefs.HasKey("MUI_data8"));
			RunSeconds(1.1f);
			Assert.True(EngineHost.QuitRequested);
		}

		// the player name goes to the server only when logged in, 4-15 allowed characters and no bad words.
		[Fact]
		public void SettingsPlayerNameIsCheckedBeforeTheServer()
		{
			TestWorld.Fresh();
			EnglishTexts();
			// Starts logged out, which is the first case checked below.
			CloudSave_UserSession.clearUserAndSession();
			WindowSettings settings = MakeWithParts<WindowSettings>("WindowSettings");
			GameObject input = new GameObject("InputPlayerName");
			input.SetActive(false);
			settings.inputPlayerName = input.AddComponent<MUI_InputText>();
			// With no resolution control, the window still has to start and handle the name.
			settings.resolutionValue = null; // the window of a platform without screen settings
			settings.gameObject.SetActive(true);
			EngineHost.RunFrames(2);
			TextMesh status = settings.playerNameChangeStatus;

			string Try(string name)
			{
				settings.inputPlayerName.text = name;
				settings.gameObject.SendMessage("OnChangePlayerName");
				return status.text;
			}

			Assert.Equal("Log in to the cloud to set your player name.", Try("Commander"));
			CloudSave_UserSession.logged_email = "pilot@example.org";
			CloudSave_UserSession.logged_password = "secret";
			CloudSave_UserSession.logged_player_name = "Pilot";
			Assert.Equal("Characters not allowed in the name: ł", Try("Michał"));
			// The name is trimmed before its length is checked: "Abc" has 3 characters, which is
			// below 4.
			Assert.Equal("The name is too short (at least 4 characters).", Try("   Abc  "));
			// "Commander_Shepard" has 17 characters, which is above 15.
			Assert.Equal("The name is too long (at most 15 characters).", Try("Commander_Shepard"));
			Assert.Equal("This name is not allowed.", Try("bullshit"));
			// Cleared so an empty result shows that this last try neither sent anything nor set a
			// message.
			status.text = "";
			Assert.Equal("", Try(" Pilot ")); // the name it has already: nothing sent
			// Logs out again so later tests start without a session.
			CloudSave_UserSession.clearUserAndSession();
		}

		// quality steps are shown in words and saved with Apply; the controls follow the platform.
		[Fact]
		public void SettingsQualityIsAppliedAndSaved()
		{
			TestWorld.Fresh();
			EnglishTexts();
			// Level 2 is the one this test expects to be named "Medium". Changing quality levels
			// changes these assertions.
			QualitySettings.SetQualityLevel(2);
			WindowSettings settings = MakeWithParts<WindowSettings>("WindowSettings");
			settings.gameObject.SetActive(true);
			EngineHost.RunFrames(2);
			Assert.Equal("Medium", settings.qualityValue.text);
			// The Apply button stays hidden until something is changed.
			Assert.False(settings.buttonApplyResolution.activeSelf);

			settings.gameObject.SendMessage("OnNextQuality");
			Assert.Equal("High", settings.qualityValue.text);
			Assert.True(settings.buttonApplyResolution.activeSelf);
			settings.gameObject.SendMessage("OnApplyResolutionChanges");
			// A few frames so the applied change reaches QualitySettings and PlayerPrefs.
			EngineHost.RunFrames(4);
			Assert.Equal(3, PlayerPrefs.GetInt("UnityGraphicsQuality"));
			Assert.Equal(3, QualitySettings.GetQualityLevel());
			Assert.True(settings.monitorValue.gameObject.activeSelf); // Windows: the monitor choice

			ShowWhenScriptConditionResult result = new ShowWhenScriptConditionResult();
			settings.Condition_CanShowPCSettings(result);
			Assert.True(result.ret);
			settings.Condition_CanShowMobileSettings(result);
			Assert.False(result.ret);
			// Puts the engine's quality back so later tests see the level they expect.
			QualitySettings.SetQualityLevel(2);
		}

		// stored settings: defaults on first run, a checkbox click flips its flag and tells its receiver, save keeps it.
		[Fact]
		public void CheckboxesAreStoredInPlayerPrefs()
		{
			TestWorld.Fresh();
			// Forces the defaults, because no stored record is read while ready is false. Slider 0
			// then defaults to 0.8.
			MUI_data.ready = false; // a first run: nothing read yet
			Assert.Equal(0.8f, MUI_data.GetFloat((eSlider)0));

			GameObject controller = new GameObject("Controller");
			SettingsReceiver receiver = controller.AddComponent<SettingsReceiver>();
			GameObject init = new GameObject("Init");
			init.SetActive(false);
			// Inactive while objectToCall and functionToCall are set. The call happens on
			// activation and is checked right after it, with no frames run.
			MUI_Init mi = init.AddComponent<MUI_Init>();
			mi.objectToCall = controller;
			mi.functionToCall = "OnDefaults";
			init.SetActive(true);
			Assert.True(receiver.initCalled);
			Assert.True(MUI_data.Get(eCheck.simple_camera)); // default on a 60 Hz screen

			GameObject box = new GameObject("Checkbox");
			box.SetActive(false);
			box.AddComponent<MeshRenderer>();
			MUI_Checkbox cb = box.AddComponent<MUI_Checkbox>();
			cb.stateNum = eCheck.simple_camera;
			cb.objectToCall = controller;
			cb.functionToCall = "OnChecked";
			// Once the box starts, the renderer shows this material while the flag is off.
			cb.materialOff = new Material() { name = "off" };
			box.SetActive(true);
			// The flag starts on, so the off material is not shown. Renderer.material returns an
			// instance whose name gets a suffix, hence the StartsWith check.
			Assert.False(box.GetComponent<Renderer>().material.name.StartsWith("off"));

			box.SendMessage("Click");
			Assert.False(MUI_data.Get(eCheck.simple_camera));
			Assert.Equal(1, receiver.calls);
			Assert.False(receiver.lastValue);
			Assert.StartsWith("off", box.GetComponent<Renderer>().material.name);
			new GameObject("Save").AddComponent<MUI_click_SaveData>().SendMessage("Click");
			// The stored string has one character per eCheck flag, at the flag's index. '0' means
			// off.
			Assert.Equal('0', PlayerPrefs.GetString("MUI_data8")[(int)eCheck.simple_camera]);

			// Changed only in memory, so the Load below has to bring the saved off value back.
			MUI_data.Set((int)eCheck.simple_camera, true);
			MUI_data.Load();
			Assert.False(MUI_data.Get(eCheck.simple_camera));
			// Restores the defaults so later tests do not inherit the saved off flag.
			MUI_data.Init();
		}

		// a damaged saved value keeps its default; a short record keeps the defaults of the missing flags.
		[Fact]
		public void DamagedStoredSettingsKeepDefaults()
		{
			TestWorld.Fresh();
			// The flag part holds a single character, so only flag 0 is read from it. Slider 0
			// reads 0.5, and the unparsable "abc" leaves slider 1 at its default.
			PlayerPrefs.SetString("MUI_data8", "1|0.5xabc");
			MUI_data.Load();
			Assert.Equal(0.5f, MUI_data.GetFloat((eSlider)0));
			Assert.Equal(1f, MUI_data.GetFloat((eSlider)1));
			Assert.True(MUI_data.Get((eCheck)0));
			Assert.True(MUI_data.Get((eCheck)1)); // default on
			// Clears the damaged record before Init restores the defaults for the tests that
			// follow.
			TestWorld.Fresh();
			MUI_data.Init();
		}

		// a scene change fades out with a hint, resets the time scale, allows one load at a time and then loads.
		[Fact]
		public void SceneChangeFadesThenLoadsOnce()
		{
			TestWorld.Fresh();
			EnglishTexts();
			Fade fade = MakeFade();
			// Set to 0 to show that the scene change puts the time scale back to 1.
			PauseManager.SetTimeScale(0);
			GameObject button = new GameObject("ToBase");
			MUI_click_LoadScene_Fade click = button.AddComponent<MUI_click_LoadScene_Fade>();
			click.sceneName = "base";
			click.fadeTime = 0.5f;
			button.SendMessage("Click");
			// A second load during a running fade is refused, so only "base" may ever load.
			Assert.False(MUI_click_LoadScene_Fade.LoadScane("mission", 0.1f));
			Assert.Equal(1f, Time.timeScale);
			EngineHost.RunFrames(2);
			Assert.True(Fade.IsFadingOut());
			Assert.StartsWith("Hint:", fade.textM.text);
			// Nothing loads while the fade is still running.
			Assert.Empty(EngineHost.SceneLoads);

			// 0.6 s is more than the 0.5 s fadeTime, so the load has happened by now.
			RunSeconds(0.6f);
			Assert.Equal(new[] { "base" }, EngineHost.SceneLoads.ToArray());
			// The loading flag is cleared after the load so that later scene changes are accepted.
			Assert.False(MUI_click_LoadScene_Fade.IsLoading());

			GameObject plain = new GameObject("ToMenu");
			plain.AddComponent<MUI_click_LoadScene>().sceneName = "";
			plain.SendMessage("Click"); // no scene name: nothing loaded
			Assert.Single(EngineHost.SceneLoads);
		}

		// show/hide/toggle windows, the back key clicks the front-most back button, leaving a mission goes to the menu.
		[Fact]
		public void WindowsOpenCloseAndBackKeyClicksFrontButton()
		{
			TestWorld.Fresh();
			GameObject w = new GameObject("Help");
			LevelEditor.LevelEditorHelp window = w.AddComponent<LevelEditor.LevelEditorHelp>();
			// The window starts hidden, so the show button has something to change.
			w.SetActive(false);
			GameObject buttons = new GameObject("Buttons");
			buttons.AddComponent<ClickShowWindow>().windows = new Window[] { window };
			buttons.SendMessage("Click");
			Assert.True(window.IsVisible);
			GameObject toggle = new GameObject("Toggle");
			toggle.AddComponent<ClickToggleWindow>().windows = new Window[] { window };
			toggle.SendMessage("Click");
			Assert.False(window.IsVisible);
			// Shown again so that the hide button has something to hide.
			toggle.SendMessage("Click");
			GameObject hide = new GameObject("Hide");
			hide.AddComponent<ClickHideWindow>().windows = new Window[] { window };
			hide.SendMessage("Click");
			Assert.False(window.IsVisible);

			GameObject back = new GameObject("Back");
			// This one is further away (z 5). If the back key clicked it, its ForceButton would
			// set the id to moreCampaigns.
			back.transform.position = new Vector3(0, 0, 5);
			back.AddComponent<MUI_backButton>();
			back.AddComponent<ForceButton>().forceButton = ForceButton.eButtonID.moreCampaigns;
			GameObject front = new GameObject("FrontBack");
			// The nearer back button (z 1) is the front-most one, so only this one may be clicked
			// by the back key.
			front.transform.position = new Vector3(0, 0, 1);
			front.AddComponent<MUI_backButton>();
			front.AddComponent<ClickShowWindow>().windows = new Window[] { window };
			// One frame so the back buttons have started before the key is pressed.
			EngineHost.RunFrames(1);
			InputHost.SetKey(MUI_Input.backKeyCode, true);
			EngineHost.RunFrames(1);
			Assert.True(window.IsVisible);
			// The id staying at none proves the back button behind was not clicked.
			Assert.Equal(ForceButton.eButtonID.none, ForceButton.id);

			GameObject exit = new GameObject("ExitMission");
			exit.AddComponent<ClickGameExit>().fadeTime = 0.1f;
			exit.SendMessage("Click");
			RunSeconds(0.2f);
			Assert.Equal(new[] { "menu" }, EngineHost.SceneLoads.ToArray());
		}

		// a forced deep-link button clicks its receiver when the next screen starts; quit quits.
		[Fact]
		public void ForcedButtonAndQuit()
		{
			TestWorld.Fresh();
			GameObject link = new GameObject("Link");
			// The click stores the id in ForceButton's static field, where it outlasts this
			// object.
			link.AddComponent<ForceButton>().forceButton = ForceButton.eButtonID.moreCampaigns;
			link.SendMessage("Click");
			GameObject target = new GameObject("MoreCampaigns");
			// A receiver with the matching id clicks its own object once it has run, and that
			// click reaches the quit component beside it.
			target.AddComponent<ForceButtonReceiver>().myID = ForceButton.eButtonID.moreCampaigns;
			target.AddComponent<MUI_click_ApplicationQuit>();
			EngineHost.RunFrames(1);
			Assert.True(EngineHost.QuitRequested);
			// The id is static, so it is reset here for the other tests.
			ForceButton.id = ForceButton.eButtonID.none;
		}

		// an open pausing window stops time and syncs transforms; closing it resumes; no tester, no dev pause button.
		[Fact]
		public void PauseWhileWindowIsOpen()
		{
			TestWorld.Fresh();
			GameObject manager = new GameObject("PauseManager");
			manager.SetActive(false);
			PauseManager pm = manager.AddComponent<PauseManager>();
			pm.devPauseButton = new GameObject("DevPause");
			manager.SetActive(true);
			EngineHost.RunFrames(1);
			// Unity's == is used because a destroyed object is not a C# null.
			Assert.True(pm.devPauseButton == null);

			GameObject window = new GameObject("PausingWindow");
			window.SetActive(false);
			// Added while inactive, so the pause only starts on activation, and the check right
			// after it needs no frames.
			window.AddComponent<PauseWhenActive>();
			window.SetActive(true);
			Assert.Equal(0f, Time.timeScale);
			Assert.True(Physics.autoSyncTransforms);
			window.SetActive(false);
			Assert.Equal(1f, Time.timeScale);
			// Closing the window undoes both the time scale and the transform sync.
			Assert.False(Physics.autoSyncTransforms);

			// Any value other than 1, to show that the refresh below sets it back with no pausing
			// window open.
			Time.timeScale = 0.3f;
			RefreshTimeScale refresh = new GameObject("Refresh").AddComponent<RefreshTimeScale>();
			refresh.refreshNow = true;
			EngineHost.RunFrames(1);
			Assert.Equal(1f, Time.timeScale);
		}

		// a saved game continues where it was docked; a finished one asks first (No keeps the menu); Cloud opens the cloud scene.
		[Fact]
		public void MainMenuContinuesASavedGameAndOpensTheCloud()
		{
			TestWorld.Fresh();
			EnglishTexts();
			CloudSave_UserSession.clearUserAndSession();
			// Starts with no saved game, so the save below is the only one there is.
			Player.DeleteAllSaves(false);
			new GameObject("Player").AddComponent<Player>();
			Player.AddShip(eShip.P_fighter_A);
			Player.PassTime(5);
			// The continue goes back to where the save was docked, which is why "base" loads
			// below.
			Player.DockToFleetID("station_1");
			Player.Save();
			MakeFade();
			// The question about a finished campaign needs a dialogue box in the scene.
			Dialogue dialogue = EconomyWorld.DialogueBox();
			MainMenu menu = MakeWithParts<MainMenu>("MainMenu");
			GameObject label = new GameObject("StartContinue");
			label.AddComponent<TextMesh>();
			label.AddComponent<StartContinue>();
			menu.gameObject.SetActive(true);
			EngineHost.RunFrames(5);
			Assert.Equal("Continue", label.GetComponent<TextMesh>().text);

			Player.finished = true;
			// With the campaign finished, the menu asks first and shows the campaign details
			// instead of loading.
			menu.OnStartGame2(true);
			EngineHost.RunFrames(1);
			Assert.True(Dialogue.IsVisible());
			Assert.True(menu.campaignDetailsScreen.activeSelf);
			Dialogue.Close(); // "Back"
			RunSeconds(1.1f);
			// After the back answer nothing loads, even once a full fade has had time to run.
			Assert.Empty(EngineHost.SceneLoads);

			Player.finished = false;
			menu.OnStartGame();
			RunSeconds(1.1f);
			Assert.Equal(new[] { "base" }, EngineHost.SceneLoads.ToArray());

			// A second menu, since the first one has already started a scene change.
			MainMenu menu2 = MakeWithParts<MainMenu>("MainMenu2");
			menu2.gameObject.SetActive(true);
			menu2.gameObject.SendMessage("OnCloud");
			RunSeconds(0.4f);
			// The cloud scene is loaded by the name in CloudSave_Config.
			Assert.Equal(CloudSave_Config.cloudSaveSceneName, EngineHost.SceneLoads.Last());
			Player.DeleteAllSaves(false);
			Player.Init(); // no saved game for the tests after this one
		}

		// leaving a mission while testing a level-editor project goes back to the editor.
		[Fact]
		public void GameExitWhileTestingGoesBackToTheEditor()
		{
			TestWorld.Fresh();
			MakeFade();
			LevelEditor.Project.IsTesting = true; // as the editor's Play sets it
			GameObject exit = new GameObject("ExitMission");
			exit.AddComponent<ClickGameExit>().fadeTime = 0.1f;
			exit.SendMessage("Click");
			RunSeconds(0.2f);
			// Reset before the assert, so that a failing assert does not leave the flag set for
			// other tests.
			LevelEditor.Project.IsTesting = false;
			Assert.Equal(new[] { "LevelEditor" }, EngineHost.SceneLoads.ToArray());
		}
	}
}
