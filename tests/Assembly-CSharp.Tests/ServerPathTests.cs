using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using SpaceCommander.GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// What the game fetches from and sends to the game server from the start and the menus.
	public class ServerPathTests
	{
		// The game reads its config once a run: this lets a test start it again from Resources and the cached copy.
		class ConfigRestart : GameConfig
		{
			public static void Forget()
			{
				// Deriving from GameConfig gives access to its static run flags; cleared, the next
				// GameConfig starts as on a first run.
				isInitialized = false;
				isDownloadAttemptFinished = false;
				isDownloadConnectionSucceeded = false;
				newerApplicationVersionAvailable = "";
			}

			// the shipped config again, for the tests after this one
			public static void Shipped()
			{
				TestWorld.Fresh();
				Forget();
				// The first read after Forget sets the config up again from the shipped copy.
				GetApplicationVersion();
			}
		}

		// a config folder for the server: a newer config and a newer English text file
		static string ServerContent()
		{
			// A new folder each call, so tests never share server files.
			string dir = Path.Combine(Path.GetTempPath(), "spacecommander-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "GameConfig.txt"),
				"GameID=SpaceCommander\nConfigVersion=1.1.0\nApplicationVersion=1.2.0.0\nShowMissionTestCode=1\n" +
				"loc=locEN.txt 1.1.0 English Switch?\nloc=locDE.txt 1.1.0 Deutsch Umstellen?\n");
			// Shipped text plus one extra key, so the downloaded file can be told from the shipped
			// one.
			File.WriteAllText(Path.Combine(dir, "locEN.txt"), ((TextAsset)Resources.Load("Localization/locEN", typeof(TextAsset))).text + "\ntServerGreeting=Hello from the server\n");
			File.WriteAllText(Path.Combine(dir, "locDE.txt"), ((TextAsset)Resources.Load("Localization/locDE", typeof(TextAsset))).text + "\ntServerGreeting=Hallo vom Server\n");
			return dir;
		}

		// the game server serving the given folder, trusted, the game's server setting pointing at it
		static GameServer ServerWith(string contentFolder)
		{
			// Port 0 lets the system pick a free port.
			GameServer server = GameServer.Start(0, contentFolder);
			// The certificate list is static and shared by tests; the lock keeps additions from
			// overlapping.
			lock (UnityEngine.Networking.UnityWebRequest.TrustedServerCertificates)
				UnityEngine.Networking.UnityWebRequest.TrustedServerCertificates.Add(server.Certificate);
			// Must be set before a GameConfig is created, which reads it at start.
			CloudSave_Config.URLtoServer = server.BaseUrl;
			return server;
		}

		// the game fetches a newer config and the newer text of its language from the server, and keeps both.
		[Fact]
		public void NewerConfigAndLanguageAreDownloadedAndKept()
		{
			TestWorld.Fresh();
			ConfigRestart.Forget();
			// The default language makes the first text download the English file.
			Trl.SetLanguage(Trl.defaultLang);
			using GameServer server = ServerWith(ServerContent());

			new GameObject("GameConfig").AddComponent<GameConfig>(); // its addresses follow the server setting
			TestServer.RunUntil(() => PlayerPrefs.HasKey("locEN_ver"));

			Assert.True(GameConfig.IsCurrentConfigDownloadConnectionSucceeded());
			Assert.True(GameConfig.GetConfigValueAsBool("ShowMissionTestCode"));
			Assert.Equal("1.2.0.0", GameConfig.GetNewerApplicationVersionAvailable());
			Assert.Equal("1.1.0", PlayerPrefs.GetString("locEN_ver"));
			Assert.Equal("Hello from the server", Trl.Get("tServerGreeting"));

			GameConfig.instance.CheckUpdateChangedLanguage("DE"); // the player picks German: its newer text is fetched and set
			TestServer.RunUntil(() => PlayerPrefs.HasKey("locDE_ver"));
			Assert.Equal("DE", PlayerPrefs.GetString(GameConfig.languagePlayerProfileKey));
			Assert.Equal("Hallo vom Server", Trl.Get("tServerGreeting"));
			Trl.SetLanguage(Trl.defaultLang);

			ConfigRestart.Forget(); // next run, server not asked yet: the cached copies are used
			Assert.True(GameConfig.GetConfigValueAsBool("ShowMissionTestCode"));
			Assert.Equal("1.1.0", GameConfig.GetLanguageDataVersion("EN"));
			Assert.Contains("tServerGreeting", GameConfig.GetLanguageData("EN"));
			ConfigRestart.Shipped();
		}

		// a config of another game on the server is not taken; a server without the file is reached but changes nothing
		[Fact]
		public void ConfigOfAnotherGameOrMissingFileKeepsTheShippedConfig()
		{
			TestWorld.Fresh();
			ConfigRestart.Forget();
			string dir = ServerContent();
			// Another GameID: the server is reached, but nothing is taken or cached.
			File.WriteAllText(Path.Combine(dir, "GameConfig.txt"), "GameID=OtherGame\nConfigVersion=9.0.0\nShowMissionTestCode=1\n");
			using GameServer server = ServerWith(dir);
			new GameObject("GameConfig").AddComponent<GameConfig>();
			TestServer.RunUntil(GameConfig.IsConfigDownloadAttemptFinished);
			Assert.True(GameConfig.IsCurrentConfigDownloadConnectionSucceeded());
			Assert.False(GameConfig.GetConfigValueAsBool("ShowMissionTestCode"));
			Assert.False(ObscuredPrefs.HasKey(GameConfig.configFile));

			TestWorld.Fresh();
			ConfigRestart.Forget();
			File.Delete(Path.Combine(dir, "GameConfig.txt")); // the server answers 404
			CloudSave_Config.URLtoServer = server.BaseUrl; // a fresh start reads the setting again
			new GameObject("GameConfig").AddComponent<GameConfig>();
			TestServer.RunUntil(GameConfig.IsConfigDownloadAttemptFinished);
			Assert.True(GameConfig.IsCurrentConfigDownloadConnectionSucceeded());
			// The shipped version stays.
			Assert.Equal("1.0.0", GameConfig.GetConfigValue("ConfigVersion"));
			ConfigRestart.Shipped();
		}

		// German newly offered by the server's config to a German system: the main menu asks, and a Yes switches the game to it.
		[Fact]
		public void MainMenuOffersTheSystemLanguageTheServerNowHas()
		{
			TestWorld.Fresh();
			ConfigRestart.Forget();
			// Saved and restored in the finally, so later tests on this thread don't run under
			// German.
			System.Globalization.CultureInfo before = System.Globalization.CultureInfo.CurrentUICulture;
			try
			{
				System.Globalization.CultureInfo.CurrentUICulture = new System.Globalization.CultureInfo("de-DE");
				PlayerPrefs.SetString(GameConfig.languagePlayerProfileKey, "EN");
				PlayerPrefs.SetInt("locDE_syschecked", 1); // an earlier start, when German was not offered
				Trl.SetLanguage(Trl.defaultLang);
				using GameServer server = ServerWith(ServerContent());
				new GameObject("GameConfig").AddComponent<GameConfig>();
				MainMenu menu = MenuTests.MakeWithParts<MainMenu>("MainMenu");
				menu.newLanguageChangeScreen.SetActive(false); // hidden in the scene
				menu.gameObject.SetActive(true);
				// The question appears only once the server's config lists German.
				TestServer.RunUntil(() => menu.newLanguageChangeScreen.activeSelf);
				Assert.Equal("Umstellen?", menu.newLanguageChangeText.text);
				// The main screen stays hidden while the question shows.
				Assert.False(menu.mainScreen.activeSelf);

				menu.SendMessage("OnApplyNewLanguageChange");
				Assert.Equal("DE", PlayerPrefs.GetString(GameConfig.languagePlayerProfileKey));
				Assert.Equal("DE", Trl.GetCurrentLanguageCode());
			}
			finally
			{
				System.Globalization.CultureInfo.CurrentUICulture = before;
				Trl.SetLanguage(Trl.defaultLang);
				ConfigRestart.Shipped();
			}
		}

		// a valid new name in the settings window is sent through ServerWWW and kept by the server; a name another player has is refused.
		[Fact]
		public void SettingsWindowChangesThePlayerNameOnTheServer()
		{
			CloudSave_Screen screen = CloudTests.CloudScene();
			MenuTests.EnglishTexts();
			using GameServer server = TestServer.Start();
			Assert.True(CloudTests.Login(screen, true, "first@example.com", "secret1").GetResult());
			WindowSettings settings = MenuTests.MakeWithParts<WindowSettings>("WindowSettings");
			GameObject input = new GameObject("InputPlayerName");
			input.SetActive(false);
			settings.inputPlayerName = input.AddComponent<MUI_InputText>();
			settings.resolutionValue = null;
			settings.gameObject.SetActive(true);
			EngineHost.RunFrames(2);
			TextMesh status = settings.playerNameChangeStatus;

			string Change(string name)
			{
				// Cleared so the wait ends only on the answer to this request.
				status.text = "";
				settings.inputPlayerName.text = name;
				settings.gameObject.SendMessage("OnChangePlayerName");
				TestServer.RunUntil(() => status.text != "");
				return status.text;
			}

			Assert.Equal("Your player name has been changed.", Change("Maverick"));
			Assert.Equal("Maverick", server.Store.FindAccount("first@example.com").PlayerName);
			Assert.Equal("Maverick", CloudSave_UserSession.logged_player_name);

			CloudSave_UserSession.clearUserAndSession();
			Assert.True(CloudTests.Login(screen, true, "second@example.com", "secret2").GetResult());
			// Names are compared without case, so a lower-case copy is refused too.
			Assert.Equal("This name is already used by another player.", Change("maverick"));
			// The refused name is not stored; the account keeps an empty name.
			Assert.Equal("", server.Store.FindAccount("second@example.com").PlayerName);
			// Signed out, so later tests start without a session.
			CloudSave_UserSession.clearUserAndSession();
		}
	}
}
