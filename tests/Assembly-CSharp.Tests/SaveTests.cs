using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Campaign save, common profile, player ships, ship record and pilot skills.
	public class SaveTests
	{
		static void NewGame()
		{
			TestWorld.Fresh();
			// Signed out and with no saves, nothing from an earlier test loads.
			CloudSave_UserSession.clearUserAndSession();
			Player.DeleteAllSaves(false);
			new GameObject("Player").AddComponent<Player>();
		}

		// a save written by the game loads back into the same state after the player loop restarts
		[Fact]
		public void CampaignSaveLoadsBackAfterARestart()
		{
			NewGame();
			Player.AddScore(250);
			Player.PassTime(12);
			Player.StartChapter(2);
			Player.FinishChapter(1);
			Player.AddShip(eShip.P_fighter_A).AddUpgrade(eShipParam.cargo);
			Skills.AddExperience(30);
			Player.Save();
			// Written after Save; it must outlive the restart below.
			ObscuredPrefs.SetString("DailyRewardDate", "2024-05-01");
			ObscuredPrefs.Save();
			string saved = Player.GetSaveString();

			EngineHost.Reset();
			// Cleared so the experience checked below comes only from loading the save.
			Skills.Init();
			new GameObject("Player").AddComponent<Player>(); // Awake → Init → Load

			Assert.True(Player.HasSave());
			Assert.Equal(250, Player.GetScore());
			Assert.Equal(12, Player.GetTime());
			Assert.Equal(1, Player.GetPlanesCount());
			Assert.Equal(1, Player.GetPlayerPlane(0).GetUpgrade(eShipParam.cargo));
			Assert.Equal(30, int.Parse(Skills.GetSaveString().Split('|')[0]));
			// The save's date field changes between writes, so it is left out of the comparison.
			Assert.Equal(CloudTests.WithoutDate(saved), CloudTests.WithoutDate(Player.GetSaveString()));
			Assert.Equal("2024-05-01", ObscuredPrefs.GetString("DailyRewardDate"));
		}

		// a save of another version is not loaded; a deleted save is gone; a testing save reads its part
		[Fact]
		public void SavesOfOtherVersionsDeletedAndTestingSaves()
		{
			NewGame();
			Player.AddScore(90);
			Player.Save();
			string save = SaveWrapper.GetString(Player.GetSaveKey());
			Assert.StartsWith("6;", save);

			// The version is one character, so swapping the first character gives a save of
			// another version; Init loads nothing from it.
			SaveWrapper.SetString(Player.GetSaveKey(), "5" + save.Substring(1));
			Player.Init();
			Assert.Equal(0, Player.GetScore());

			// A testing save is taken only if its version matches.
			Assert.True(Player.LoadTestingSave(save));
			Assert.Equal(90, Player.GetScore());
			Assert.False(Player.LoadTestingSave("5" + save.Substring(1)));

			// Deleting also resets the score held in memory.
			Player.DeleteSave();
			Assert.False(Player.HasSave());
			Assert.Equal(0, Player.GetScore());
		}

		// purchases, promo SKUs and bought ships are kept in the common profile
		[Fact]
		public void CommonProfileKeepsPurchasesAndPromoSkus()
		{
			NewGame();
			Player.SetPurchasedRemovedAds();
			Player.AddInAppPurchaseLog("sku_spacecommander_cash_1");
			Player.AddPurchasedPlaneSku("sku_spacecommander_ship_1");
			Player.AddPromoSku("sku_spacecommander_cash_2");
			Player.AddPromoSku("sku_spacecommander_cash_3");
			Player.RemovePromoSku("sku_spacecommander_cash_2");
			Assert.True(Player.HasCommonSave());

			// the profile is read again from its save
			Player.ImportCloudSave(Player.ExportCloudSave());
			Assert.True(Player.HasRemovedAds());
			Assert.True(Player.HaveInAppPurchase("sku_spacecommander_cash_1"));
			Assert.False(Player.HaveInAppPurchase("sku_spacecommander_cash_9"));
			Assert.True(Player.HavePurchasedPlaneSku("sku_spacecommander_ship_1"));
			Assert.Equal(new[] { "sku_spacecommander_cash_3" }, Player.GetAddPromoSku().ToArray());
		}

		// ships flying and docked, passing time, score never below zero
		[Fact]
		public void ShipsTimeAndScoreFollowThePlayer()
		{
			NewGame();
			Player.AddShip(eShip.P_fighter_A);
			Player.AddShipToStation(eShip.P_fighter_B, "station_1");
			// Only the ship added without a station flies.
			Assert.Single(Player.GetFlyingShips());
			Assert.Equal(2, Player.GetAllShips().Length);

			Player.PassTime(5);
			Player.PassTime(3);
			Assert.Equal(8, Player.GetTime());

			Player.AddScore(40);
			// 40 − 100 stops at 0.
			Player.AddScore(-100);
			Assert.Equal(0, Player.GetScore());
		}

		// a campaign's "upgrade all hulls" step before the player has a ship changes nothing (with ships: CampaignTests)
		[Fact]
		public void UpgradeAllStepBeforeAnyShipIsHarmless()
		{
			NewGame();
			new A_UpgradeAllHull().LogicAction_Execute();
			Assert.Empty(Player.GetAllShips());
		}

		// the ship record loads back into the same ship
		[Fact]
		public void ShipRecordLoadsBackIntoTheSameShip()
		{
			NewGame();
			PlayerShip ship = Player.AddShip(eShip.P_fighter_A);
			for (int i = 0; i < 4; i++)
				ship.AddUpgrade(eShipParam.speed_battle); // at most 3 levels
			ship.missingFuel = 15;
			ship.cargoSaveString = "3@20";
			string record = ship.GetSaveString();

			PlayerShip loaded = new PlayerShip();
			loaded.LoadFromString(record);
			// Four upgrades, three kept.
			Assert.Equal(3, loaded.GetUpgrade(eShipParam.speed_battle));
			Assert.Equal(15, loaded.GetMissingFuel());
			// The record reads back unchanged, cargo string included.
			Assert.Equal(record, loaded.GetSaveString());
		}

		// experience gives levels, levels give skill points, skills are kept as "xp|chars"
		[Fact]
		public void PilotLevelAndSkillsAreSaved()
		{
			NewGame();
			Skills.AddExperience(12); // (l+1)*l: level 3 at 12
			Assert.Equal(3, Skills.GetLevel());
			// One skill point per level: level 3 gives 3, and one upgrade leaves 2.
			Assert.Equal(3, Skills.GetSkillPoints());
			eSkill skill = (eSkill)0;
			Assert.True(Skills.CanUpgrade(skill));
			Skills.Upgrade(skill);
			Assert.Equal(2, Skills.GetSkillPoints());
			string save = Skills.GetSaveString();
			// Experience comes before the bar, the skill levels after it.
			Assert.Equal("12|BAAAAAAAAA", save);

			Skills.Init();
			Skills.LoadFromString(save);
			Assert.Equal(1, Skills.Get(skill));
			Skills.AddExperience(100000);
			// Experience beyond the top stops at level 40.
			Assert.Equal(40, Skills.GetLevel());
		}

		// the dialogue's text without the line breaks it was wrapped with
		static string Plain(string text) => text.Replace("\n", "").Replace(" ", "");

		// a click on a skill asks to train it with a free point (Yes trains, No keeps it); too low a level only tells the level needed
		[Fact]
		public void SkillClickTrainsTheSkillAfterYes()
		{
			NewGame();
			MenuTests.EnglishTexts();
			Dialogue dialogue = EconomyWorld.DialogueBox();
			Skills.AddExperience(12); // level 3, 3 points
			GameObject go = new GameObject("SkillAmmoPrice");
			go.SetActive(false);
			SkillTag tag = go.AddComponent<SkillTag>();
			tag.skill = eSkill.ammoPrice;
			tag.progress = go.AddComponent<MeshRenderer>();
			go.SetActive(true);

			go.SendMessage("Click");
			EngineHost.RunFrames(1);
			Assert.True(dialogue.buttonYes.activeSelf);
			Assert.Contains("Trainitto", Plain(dialogue.textPortrait.text));
			dialogue.Yes();
			EngineHost.RunFrames(2);
			Assert.Equal(1, Skills.Get(eSkill.ammoPrice));
			// One level fills a quarter of the progress bar.
			Assert.Equal(0.25f, tag.progress.material.GetFloat("_progress"));

			go.SendMessage("Click");
			EngineHost.RunFrames(1);
			// Closing the dialogue is the No answer: the level stays at 1.
			Dialogue.Close(); // No
			EngineHost.RunFrames(2);
			Assert.Equal(1, Skills.Get(eSkill.ammoPrice));

			// Upgraded without the dialogue, so the level checked at the end is 2; the Next only
			// closes the notice.
			Skills.Upgrade(eSkill.ammoPrice); // the next step needs level 6
			go.SendMessage("Click");
			EngineHost.RunFrames(1);
			Assert.False(dialogue.buttonYes.activeSelf);
			Assert.Contains("Needspilotlevel<color=white>6</color>", Plain(dialogue.textPortrait.text));
			dialogue.Next();
			EngineHost.RunFrames(2);
			Assert.Equal(2, Skills.Get(eSkill.ammoPrice));
		}
	}
}
