using System;
using System.IO;
using CodeStage.AntiCheat.ObscuredTypes;
using SpaceCommander.GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// What the game fetches from and sends to the game server from the start and the menus (J2, J12).
	public class ServerPathTests
	{
		// The game reads its config once a run: this lets a test start it again from Resources and the cached copy.
		class ConfigRestart : GameConfig
		{
			public static void Forget()
			{
				isInitialized = false;
				isDownloadAttemptFinished = false;
				isDownloadConnectionSucceeded = false;
				newerApplicationVersionAvailable = "";
			}
		}

		// a config folder for the server: a newer config and a newer English text file
		static string ServerContent()
		{
			string dir = Path.Combine(Path.GetTempPath(), "spacecommander-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "GameConfig.txt"),
				"GameID=SpaceCommander\nConfigVersion=1.1.0\nApplicationVersion=1.2.0.0\nShowMissionTestCode=1\n" +
				"loc=locEN.txt 1.1.0 English Switch?\nloc=locDE.txt 1.0.0 Deutsch Umstellen?\n");
			File.WriteAllText(Path.Combine(dir, "locEN.txt"), ((TextAsset)Resources.Load("Localization/locEN", typeof(TextAsset))).text + "\ntServerGreeting=Hello from the server\n");
			return dir;
		}

		// J2: the game fetches a newer config and the newer text of its language from the server, and keeps both.
		[Fact]
		public void NewerConfigAndLanguageAreDownloadedAndKept()
		{
			TestWorld.Fresh();
			ConfigRestart.Forget();
			Trl.SetLanguage(Trl.defaultLang);
			using GameServer server = GameServer.Start(0, ServerContent());
			lock (UnityEngine.Networking.UnityWebRequest.TrustedServerCertificates)
				UnityEngine.Networking.UnityWebRequest.TrustedServerCertificates.Add(server.Certificate);
			CloudSave_Config.URLtoServer = server.BaseUrl;

			new GameObject("GameConfig").AddComponent<GameConfig>(); // its addresses follow the server setting
			TestServer.RunUntil(() => PlayerPrefs.HasKey("locEN_ver"));

			Assert.True(GameConfig.IsCurrentConfigDownloadConnectionSucceeded());
			Assert.True(GameConfig.GetConfigValueAsBool("ShowMissionTestCode"));
			Assert.Equal("1.2.0.0", GameConfig.GetNewerApplicationVersionAvailable());
			Assert.Equal("1.1.0", PlayerPrefs.GetString("locEN_ver"));
			Assert.Equal("Hello from the server", Trl.Get("tServerGreeting"));

			ConfigRestart.Forget(); // next run, server not asked yet: the cached copies are used
			Assert.True(GameConfig.GetConfigValueAsBool("ShowMissionTestCode"));
			Assert.Equal("1.1.0", GameConfig.GetLanguageDataVersion("EN"));
			Assert.Contains("tServerGreeting", GameConfig.GetLanguageData("EN"));
		}
	}
}
