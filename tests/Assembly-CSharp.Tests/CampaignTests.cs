/*
 * Drives the campaign logic end to end through the game's static entry points and asserts on the
 * global state it changes, such as fleets, gold, nations, player ships, shops and the quest log.
 * Every test begins with TestWorld.Fresh, and most then call StartCampaign, because managers like
 * GoldManager, Player and LogicManager keep shared static state between calls. Single logic nodes
 * are driven through Run, which builds an action from its type, loads its ';' or '|' separated
 * save text and executes it. Within a test, later actions depend on earlier ones, for example the
 * gate actions on the gate created first, so the order of calls matters.
 */
using System;
using LevelEditor;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// Campaigns and the campaign logic runtime: built-in campaign "2" (LOGIC/Campaigns/2.txt) in the world of LOGIC/Universe.
	public class CampaignTests
	{
		// The game's start of a campaign: chosen, loaded, world built, logic stepped once.
		internal static void StartCampaign(string id = "2")
		{
			// The campaign is selected before it is loaded so the load reads that id, and the
			// world is built before the first step so nodes that place fleets find their star
			// systems.
			Player.SetCurrentCampaign(id);
			Player.LoadCurrentCampaign();
			SpaceMap.BuildWorld();
			// After this call the first test already sees gold 50, chapter 1 and fleets F1 and
			// ST1, so the opening state is in place before any test step.
			LogicManager.StepLogic();
		}

		// One logic node as CreateLogic makes it: the action of that type, its saved data loaded, then executed.
		internal static LogicAction Run(Type type, string save = null)
		{
			// Creating by Type gives the same concrete action class a node would hold, so the real
			// Load and Execute code is exercised rather than a hand-filled instance.
			LogicAction action = LogicAction.Create(type);
			// A null save skips Load and leaves the action's field defaults; actions with no
			// parameters, such as A_HideWormholes or A_BeginWar, run this way, while a given
			// string must follow that action's own field layout.
			if (save != null)
				((ILogicNodeSerializable)action).Load(save);
			// Execute runs exactly once per call; the action is returned, though the tests here
			// use only its side effects.
			action.LogicAction_Execute();
			return action;
		}

		// a built-in campaign started, stepped and finished through LogicManager.
		[Fact]
		public void BuiltInCampaignRunsFromStartToFinish()
		{
			TestWorld.Fresh();
			StartCampaign();

			// These values come from the loaded campaign and its first step, not from anything the
			// test sets.
			Assert.Equal(eNation.concordia, FleetManager.GetFleetFromAllSystems("F1").GetNation());
			Assert.True(FleetManager.GetFleetFromAllSystems("ST1").HasShip(eShip.station_A_landing_hangar));
			Assert.Equal(50, GoldManager.Get());
			Assert.Equal(1, Player.CurrentChapter);
			Assert.Equal("S1", SpaceMap.defaultStarSystemID); // the universe left S2; the nodes' "l" switched to S1

			LogicManager.StepLogic(); // gold 50 is not > 100: the chapter goes on
			Assert.False(Player.finished);

			// Gold goes from 50 to 150, which is over 100, so the next step finishes chapter 1.
			GoldManager.Add(100);
			LogicManager.StepLogic();
			Assert.True(Player.finished);
			Assert.Equal(1, Player.FinishedChapter);
			// The finished scene is not loaded by StepLogic itself: frames have to be pumped
			// through EngineHost before SceneLoads records it.
			EngineHost.RunFrames(100);
			Assert.Contains("finished", EngineHost.SceneLoads);
		}

		// the world of LOGIC/Universe (MonoBehaviour actions) and the jump-gate / wormhole actions.
		[Fact]
		public void WorldActionsBuildStarsPlanetsLocationsAndGates()
		{
			TestWorld.Fresh();
			StartCampaign();

			StarSystem s1 = SpaceMap.GetStarSystem("S1");
			Assert.Equal(3, SpaceMap.GetStarSystemsList().Count); // S0 (Sol, the editor's default), S1, S2
			Assert.Equal(eLocation.planet, s1.GetLocation("P1").location);
			Assert.True(s1.GetLocation("P1").HasRing());
			Assert.Equal(eLocation.hi_orbit, s1.GetLocation("P1_ho").location);
			Assert.Equal(eLocation.earth_europe, s1.GetLocation("P1_s").location);
			Assert.Equal(eLocation.space, s1.GetLocation("L1").location);
			Assert.Equal(eLocation.asteroidsField, s1.GetLocation("AF1").location);
			// The belt is found by its kind in s1.loc rather than by an id.
			Assert.Contains(s1.loc, l => l.location == eLocation.asteroidsBelt);
			Assert.True(s1.GetLocation("W1").IsWormhole);
			Assert.NotNull(SpaceMap.GetWormholeBetween("S2", "S1"));
			Assert.NotNull(SpaceMap.GetStarSystem("S2").GetLocation("P2"));

			new SetDefaultStarSystem { id = "S2" }.LogicAction_Execute(); // the serializer's per-node system switch
			Assert.Same(SpaceMap.GetStarSystem("S2"), SpaceMap.GetDefaultStarSystem());
			// The gate actions that follow all name G1, so they only have an effect after this
			// creation.
			Run(typeof(A_CreateJumpgate), "G1;W1;500;10;3");
			Assert.True(FleetManager.GetFleetFromAllSystems("G1").IsJumpgate());
			Run(typeof(A_JumpgateSetParts), "G1;4");
			Assert.Equal(4, JumpGates.Get("G1").GetPartsNum());
			Run(typeof(A_JumpgateSetProgress), "G1;100");
			Assert.Equal(100, JumpGates.Get("G1").GetPercent());
			// Hiding then showing checks both directions of the same wormhole flag and leaves them
			// visible.
			Run(typeof(A_HideWormholes));
			Assert.False(SpaceMap.CanShowWormholes());
			Run(typeof(A_ShowWormholes));
			Assert.True(SpaceMap.CanShowWormholes());
		}

		// The logic stepped after the current campaign changed runs the nodes of the new campaign.
		[Fact]
		public void LogicSteppedAfterCampaignChangeRunsTheNewCampaign()
		{
			TestWorld.Fresh();
			StartCampaign();
			// Switching the current campaign does not rebuild the world; the next StepLogic runs
			// campaign 1's nodes, so node 5 of campaign 2 is no longer found.
			Campaign.SetCurrent("1");
			LogicManager.StepLogic();
			Assert.Null(LogicManager.GetNode(5)); // campaign 1 has one node only
		}

		// fleets and stations made, changed, sent, marked and removed by the logic.
		[Fact]
		public void FleetActionsChangeTheFleetsTheyName()
		{
			TestWorld.Fresh();
			StartCampaign();

			// The new fleet F2 is placed at fleet ST1, which is why the two positions are compared
			// instead of a fixed point.
			Run(typeof(LogicActionCreateFleetAtFleet), "1;2;1;ST1;401;2;F2;Raiders;0");
			Assert.Equal(FleetManager.GetFleetFromAllSystems("ST1").GetPosition(), FleetManager.GetFleetFromAllSystems("F2").GetPosition());
			Run(typeof(A_Create_Ground_Station), "4;2;P1_s;100@110;GS1;Ground");
			Assert.True(FleetManager.GetFleetFromAllSystems("GS1").HasShip(eShip.station_G_landing_hangar));
			// Ship type 307 in the save is what the next assertion finds as a hellion.
			Run(typeof(A_FleetAddShip), "F1;307;2;0");
			Assert.True(FleetManager.GetFleetFromAllSystems("F1").HasShip(eShip.hellion));
			Run(typeof(A_SendFleet), "F1;ST1");
			Assert.Equal("ST1", FleetManager.GetFleetFromAllSystems("F1").GetDestFleetID());
			// Nation code 7 is read back as mars.
			Run(typeof(A_SetFleetNation), "F1;7");
			Assert.Equal(eNation.mars, FleetManager.GetFleetFromAllSystems("F1").GetNation());
			// This action separates its fields with '|' rather than ';'; FleetColor is asked with
			// eNation.num as the fallback for a fleet without an override.
			Run(typeof(A_ChangeFleetColor), "F1|1");
			Assert.Equal(eNation.pirates, FleetColor.GetNation("F1", eNation.num));
			// After the restore the fallback eNation.num comes back, so no colour override for F1
			// remains.
			Run(typeof(A_RestoreFleetColor), "F1");
			Assert.Equal(eNation.num, FleetColor.GetNation("F1", eNation.num));
			Run(typeof(A_ProtectFleet), "F1");
			Assert.True(ProtectFleet.Contains("F1"));
			Run(typeof(A_SelectFleet), "F1");
			Assert.True(FleetMapSelection.Exist("F1"));
			Run(typeof(A_UnselectFleet), "F1");
			Assert.False(FleetMapSelection.Exist("F1"));
			Run(typeof(A_FleetPurchasable), "ST1;900");
			Assert.Equal(900, StationsForSell.GetPrice("ST1"));
			// An exploded fleet may still be listed, so the check accepts either a dead fleet or
			// none at all.
			Run(typeof(A_ExplodeFleet), "F2");
			Assert.False(FleetManager.GetFleetFromAllSystems("F2")?.IsAlive() ?? false);
			// Unlike explode, destroy makes the lookup return null.
			Run(typeof(A_DestroyFleet), "F1");
			Assert.Null(FleetManager.GetFleetFromAllSystems("F1"));
			Run(typeof(A_FleetAddShip), "F1;307;2;0"); // the named fleet is gone: nothing to change, no exception
			Run(typeof(A_SetFleetNation), "F1;7");
			// The count is taken first so the check reads as a delta of one, whatever ships the
			// campaign gave.
			int ships = Player.GetPlanesCount();
			Run(typeof(A_AddPlayerShip), "470;F1"); // no station to dock at: the player gets the ship
			Assert.Equal(ships + 1, Player.GetPlanesCount());
		}

		// nation names and relations, reputation, war, docking blocks and expansion.
		[Fact]
		public void NationActionsChangeRelationsReputationWarDockingAndExpansion()
		{
			TestWorld.Fresh();
			StartCampaign();

			// Nation code 3 is concordia and 4 is union in the relation actions below.
			Run(typeof(A_Set_Nation_Name), "3;Concord");
			Assert.Equal("Concord", Nations.GetName(eNation.concordia));
			// The third field's meaning differs per action; only the resulting relation is
			// asserted, and the friend check reads the pair in reverse order.
			Run(typeof(A_Set_Relation), "3;4;1");
			Assert.True(Nations.AreEnemy(eNation.concordia, eNation.union));
			Run(typeof(LogicActionSetFriend), "3;4;1");
			Assert.False(Nations.AreEnemy(eNation.union, eNation.concordia));
			Run(typeof(LogicActionSetEnemy), "3;4;0");
			Assert.True(Nations.AreEnemy(eNation.concordia, eNation.union));
			// The reputation is read first so the check is a delta of 15 from whatever the
			// campaign set.
			int reputation = Reputation.Get(eNation.concordia);
			Run(typeof(A_AddReputation), "3;15");
			Assert.Equal(reputation + 15, Reputation.Get(eNation.concordia));
			Run(typeof(A_BeginWar));
			Assert.True(War.IsEnabled());
			Run(typeof(A_EndWar));
			Assert.False(War.IsEnabled());
			// The station is fetched once because DockingPermission takes the Fleet object, not
			// its id.
			Fleet station = FleetManager.GetFleetFromAllSystems("ST1");
			Run(typeof(A_BlockDocking), "ST1");
			Assert.True(DockingPermission.IsBlocked(station));
			Run(typeof(A_BlockDockingRemove), "ST1");
			Assert.False(DockingPermission.IsBlocked(station));
			Run(typeof(A_EnableAutoExpanse));
			// The expansion save text starts with "1|" when auto expansion is on and "0|" when it
			// is off.
			Assert.StartsWith("1|", ExpanseModule.GetSaveString());
			// The save text before blocking is kept: blocking S2 with "|1" must change it, and the
			// same action without the flag must restore it exactly.
			string open = ExpanseModule.GetSaveString();
			Run(typeof(A_BlockExpanseStar), "S2|1");
			Assert.NotEqual(open, ExpanseModule.GetSaveString());
			Run(typeof(A_BlockExpanseStar), "S2");
			Assert.Equal(open, ExpanseModule.GetSaveString());
			Run(typeof(A_DisableAutoExpanse));
			Assert.StartsWith("0|", ExpanseModule.GetSaveString());
		}

		// the player's credits, score, ships, place, cargo, service and upgrades.
		[Fact]
		public void PlayerActionsChangeCreditsScoreShipsAndPlace()
		{
			TestWorld.Fresh();
			StartCampaign();
			EconomyWorld.DialogueBox(); // the free service tells the player in a dialogue

			Run(typeof(A_AddGold), "25");
			// 50 from the campaign start plus 25 gives 75.
			Assert.Equal(75, GoldManager.Get());
			Run(typeof(A_Add_Score), "7");
			Assert.Equal(7, Player.GetScore());
			int ships = Player.GetPlanesCount();
			// Five ships are added: one with an empty dock field, one docked at ST1, two from the
			// '|' separated group (480 and 490) and one from the fleet variant; so ships+1 is the
			// ST1 one and ships+3 is the 490 entry.
			Run(typeof(A_AddPlayerShip), "470;");
			Run(typeof(A_AddPlayerShip), "470;ST1");
			Run(typeof(PlayerAddGroupShip), "ST1|480;|490;");
			Run(typeof(PlayerAddGroupShipFleet), "ST1|600;");
			Assert.Equal(ships + 5, Player.GetPlanesCount());
			Assert.Equal("ST1", Player.GetPlayerPlane(ships + 1).dockFleetID);
			Assert.Equal(eShip.P_bomber_A, Player.GetPlayerPlane(ships + 3).shipID);
			Run(typeof(A_SetPlayerPosition), "ST1;S1");
			Assert.Equal("S1", Player.currentStarSystemID);
			Assert.Equal(FleetManager.GetFleetFromAllSystems("ST1").GetPosition(), Player.spacePosition);

			// Index ships is the first ship added above; HP and fuel are lowered so the service
			// actions have something to clear.
			PlayerShip ship = Player.GetPlayerPlane(ships);
			ship.HP = 1;
			ship.missingFuel = 40;
			// Repair and refuel each clear only their own need; both needs are then set again so
			// SetupAllFull must clear them together.
			Run(typeof(A_RepairAll));
			Assert.Equal(0, ship.GetRepairCost());
			Run(typeof(A_RefuelAll));
			Assert.Equal(0, ship.GetMissingFuel());
			ship.HP = 1;
			ship.missingFuel = 40;
			Run(typeof(A_SetupAllFull));
			Assert.Equal(0, ship.GetRepairCost() + ship.GetMissingFuel());
			Run(typeof(A_ReloadAllForFree));
			Assert.False(ship.NeedReload());
			Run(typeof(A_UpgradeAllHull));
			Run(typeof(A_UpgradeAllSpeed));
			Run(typeof(A_UpgradeAllWeapons));
			// Each upgrade action raises its parameter from 0 to 1.
			Assert.Equal(1, ship.GetUpgrade(eShipParam.HP));
			Assert.Equal(1, ship.GetUpgrade(eShipParam.speed_battle));
			Assert.Equal(1, ship.GetUpgrade(eShipParam.shootTime));

			// Cargo lives as a save string on the ship, so it is parsed into a Shop, changed and
			// written back before the action reads it.
			Shop cargo = new Shop(ship.cargoSaveString, true);
			cargo.Add(eWare.water, 6);
			ship.cargoSaveString = cargo.GetSaveString();
			// The ware is passed by its enum number; taking 4 of 6 water leaves 2.
			Run(typeof(A_RemovePlayerCargo), (int)eWare.water + ";4");
			Assert.Equal(2, new Shop(ship.cargoSaveString, true).GetNum(eWare.water));
		}

		// station shops (ships, wares, prices) and the job boards.
		[Fact]
		public void ShopActionsFillStationShopsAndSwitchJobBoards()
		{
			TestWorld.Fresh();
			StartCampaign();

			Run(typeof(A_Shop_AddStandardShips), "ST1");
			ePlayerShip[] standard = ShopManager.GetShipShop("ST1").GetShips();
			Assert.True(standard.Length > 3);
			// Entries "470;2" and "480;1" add 2 and 1 ships, three more than the standard set.
			Run(typeof(ShopAddGroupShip), "ST1|470;2|480;1");
			Assert.Equal(standard.Length + 3, ShopManager.GetShipShop("ST1").GetShipsNum());
			// Run on F1 rather than ST1, so the premium list can be compared apart from the
			// standard one.
			Run(typeof(A_Shop_AddPremiumShips), "F1"); // the ships with a PremiumShip mark, apart from the standard ones
			ePlayerShip[] premium = ShopManager.GetShipShop("F1").GetShips();
			Assert.Equal(7, premium.Length);
			Assert.Contains((ePlayerShip)eShip.P_bomber_C, premium);
			Assert.DoesNotContain(standard, s => Array.IndexOf(premium, s) >= 0);
			Assert.StartsWith("F1@100@1@0@", ShopManager.GetShipShop("F1").GetSaveString());
			Run(typeof(ShopAddGroupWare), "ST1|" + (int)eWare.water + ";20");
			Assert.Equal(20, ShopManager.GetShop("ST1").GetNum(eWare.water));
			// The 80 is kept as a price percent, not an absolute price.
			Run(typeof(A_Shop_ShipPrice), "ST1;80");
			Assert.Equal(80, ShopManager.GetShipShop("ST1").GetShipPricePercent());

			Run(typeof(A_SetupJobs), "3"); // security and syndicate, no transport
			Assert.EndsWith("|3", CorporateStory.GetSaveString());
			Run(typeof(A_EnableStationJobs), "5");
			Assert.True(Quest.trans && Quest.security && !Quest.syndicate);
			// With no data, disabling clears all three job flags.
			Run(typeof(A_DisableStationJobs));
			Assert.False(Quest.trans || Quest.security || Quest.syndicate);
		}

		// dialogues and yes/no branches, quest log, chapters, node switches and tutorials.
		[Fact]
		public void StoryActionsShowDialoguesBranchAndSwitchNodes()
		{
			TestWorld.Fresh();
			StartCampaign();
			Dialogue box = EconomyWorld.DialogueBox();

			Run(typeof(A_Dialoque), "D1|0");
			// The dialogue shows only after frames run, so RunFrames comes before IsVisible.
			EngineHost.RunFrames(3);
			Assert.True(Dialogue.IsVisible());
			// Line breaks in the shown text are removed before the start is compared.
			Assert.StartsWith("Welcome,commander.", box.textMessage.text.Replace("\n", ""));
			Dialogue.Close();
			EngineHost.RunFrames(3);
			Assert.True(Player.HasSave()); // saved after the dialogue

			// Activating and then deactivating node 5 leaves it inactive, so the yes branch below
			// is what turns it on.
			Run(typeof(A_Node_Activate), "5|1");
			Assert.True(LogicManager.GetNode(5).isActive);
			Run(typeof(A_Node_Activate), "5|0");
			Assert.False(LogicManager.GetNode(5).isActive);
			Run(typeof(A_Dialoque_Question), "D2|0;5;0"); // yes: node 5, no: none
			EngineHost.RunFrames(3);
			Assert.True(Dialogue.IsVisible());
			// The result is set before Close so closing picks the yes branch; the node switch
			// happens once frames have run.
			Dialogue.result = true;
			Dialogue.Close();
			EngineHost.RunFrames(3);
			Assert.True(LogicManager.GetNode(5).isActive);
			// An A_SingleConditionPath with ID 9 is placed in node 5, after which running a path
			// action with ID 9 leaves node 5 inactive.
			LogicManager.GetNode(5).actions.Add(new A_SingleConditionPath { ID = 9 });
			Run(typeof(A_SingleConditionPath), "9");
			Assert.False(LogicManager.GetNode(5).isActive);

			// The entry is stored as id, text and further fields joined by '|', with the text
			// taken from the campaign string D2.
			Run(typeof(A_QuestLog_Add), "D2");
			Assert.Contains("D2|Will you help the station?|", QuestLog.GetSaveString());
			Run(typeof(A_QuestLog_Remove), "D2");
			Assert.DoesNotContain("D2|", QuestLog.GetSaveString());
			Run(typeof(A_QuestLog_ClearAll));
			Assert.Equal("", QuestLog.GetSaveString());
			// Beginning and ending CH2 set the current and then the finished chapter to 2.
			Run(typeof(A_BeginChapter), "CH2");
			Assert.Equal(2, Player.CurrentChapter);
			Run(typeof(A_EndChapter), "CH2");
			Assert.Equal(2, Player.FinishedChapter);

			Run(typeof(A_EnableTutorial));
			Assert.Equal((int)eTutorial.start, Tutorial.GetStep());
			// The UI object is kept inactive while its fields are filled, so Message and Tutorial
			// only wake once bkg, text and mapTutorial are set.
			GameObject ui = new GameObject("Message");
			ui.SetActive(false);
			Message message = ui.AddComponent<Message>();
			message.bkg = new GameObject("bkg");
			message.text = new GameObject("text").AddComponent<TextMesh>();
			message.mapTutorial = new GameObject("mapTutorial");
			ui.AddComponent<Tutorial>();
			ui.SetActive(true);
			Run(typeof(A_EnableMapTutorial));
			Assert.True(message.mapTutorial.activeSelf);
		}

		// every condition kind checked against the state it reads.
		[Fact]
		public void EachConditionKindIsCheckedAgainstGameState()
		{
			TestWorld.Fresh();
			StartCampaign();
			// Each setup step makes a condition's expected result hold: a ship docked at ST1, the
			// hangar for playerDocked, gate G1, a damaged and underfuelled ship, and ship 307 in
			// F1.
			Run(typeof(A_AddPlayerShip), "470;ST1");
			Player.DockToFleetID("ST1");
			new GameObject("Hangar").AddComponent<IsDocked>(); // the base scene: the player is in the hangar
			Run(typeof(A_SetPlayerPosition), "ST1;S1");
			Run(typeof(A_CreateJumpgate), "G1;W1;500;10;3");
			Player.GetPlayerPlane(0).HP = 1;
			Player.GetPlayerPlane(0).missingFuel = 10;
			Run(typeof(A_FleetAddShip), "F1;307;1;0");

			// The comparer Less is saved as 1 (see the Save check near the end) and Greater as 2,
			// so against 50 credits gold "40;1" asks 50 < 40 and is false while "40;2" is true.
			var cases = new (LogicCondition.eCondition kind, string save, bool expected)[]
			{
				(LogicCondition.eCondition.fleet_destroyed, "F1", false), (LogicCondition.eCondition.fleet_destroyed, "X9", true),
				(LogicCondition.eCondition.fleetAlive, "F1", true), (LogicCondition.eCondition.player_at_fleet, "ST1", true),
				(LogicCondition.eCondition.player_at_fleet, "F1", false), (LogicCondition.eCondition.docked_in_fleet, "ST1", true),
				(LogicCondition.eCondition.docked_in_other_fleet, "ST1", false), (LogicCondition.eCondition.playerDocked, "", true),
				(LogicCondition.eCondition.playerUndocked, "", false), (LogicCondition.eCondition.timeOver, "0", true),
				(LogicCondition.eCondition.timeOver, "5", false), (LogicCondition.eCondition.scoreOver, "0", false),
				(LogicCondition.eCondition.reputation, "3|1000;1", true), (LogicCondition.eCondition.gold, "40;2", true),
				(LogicCondition.eCondition.gold, "40;1", false), (LogicCondition.eCondition.fleetHasShip, "F1|307", true),
				(LogicCondition.eCondition.fleetHasShip, "F1|310", false), (LogicCondition.eCondition.jumpgateCompleted, "G1", false),
				(LogicCondition.eCondition.jumpgateProgress, "G1|5;2", true), (LogicCondition.eCondition.jumpgateConstructionParts, "G1|1;1", true),
				(LogicCondition.eCondition.playerCargo, "1|1;1", true), (LogicCondition.eCondition.fleetArrived, "F1", false),
				(LogicCondition.eCondition.playerShipCount, "0;2", true), (LogicCondition.eCondition.playerShipCount, "", false),
				(LogicCondition.eCondition.needRepair, "", true), (LogicCondition.eCondition.needRefuel, "", true),
				(LogicCondition.eCondition.need_reload, "", false), (LogicCondition.eCondition.timeDelay, "0", false),
			};
			// Mismatches are gathered rather than asserted one by one, so a single run reports
			// every failing kind and save.
			var wrong = new System.Collections.Generic.List<string>();
			foreach (var (kind, save, expected) in cases)
			{
				// A new condition per case keeps loaded fields from leaking into the next case.
				LogicCondition condition = new LogicCondition { condition = kind };
				condition.Load(save);
				if (condition.Check() != expected)
					wrong.Add(kind + " " + save);
			}
			Assert.Empty(wrong);
		}

		// the registry finds the built-in campaign and builds its logic object.
		[Fact]
		public void RegistryFindsBuiltInCampaignAndCreatesItsLogic()
		{
			TestWorld.Fresh();
			// No campaign is started here; the registry answers from its built-in data alone.
			Assert.Contains("2", Campaign.GetActiveCampaigns(Campaign.Type.Standard));
			CampaignData data = Campaign.Find("2");
			Assert.Equal("Frontier", data.name);
			Assert.Equal(2, data.intro.Length);
			Assert.Equal(Campaign.IntroType.Stars, data.introBkg);

			// Creating the logic object also makes campaign 2 current, so Current is the same data
			// object Find returned.
			GameObject logic = Campaign.Factory.Create("2");
			Assert.Same(data, Campaign.Current);
			Assert.NotNull(logic.GetComponent<LogicManager>());
			Assert.True(logic.GetComponentsInChildren<LogicNode>().Length > 2);
			Assert.Equal("Earn 100 credits to end the first chapter.", Campaign.GetText("Q1"));

			Campaign.SetCurrent("9"); // no such campaign: an error, no data
			Assert.Null(Campaign.Current);
			// The Social type is given for an id that was never saved here, so it is decided from
			// the id text itself.
			Assert.Equal(Campaign.Type.Social, Campaign.GetType("Social_0001"));
		}

		// a user-made campaign loads from its saved project JSON and runs; a world-building node
		// (MonoBehaviour action, LOGIC/Universe only) in it is dropped with an error, the rest runs.
		[Fact]
		public void SocialCampaignLoadsFromSavedJsonAndRuns()
		{
			TestWorld.Fresh();
			const string id = "Social_0001";
			// The node chain gives gold 10 at start, then waits for score over 5 before adding
			// 1000: 10 at score 0, then 1010 once the score is 6.
			string nodes = "[{\"t\":0,\"n\":[1],\"i\":8},{\"t\":0,\"n\":[2],\"i\":2,\"s\":\"10\"},"
				+ "{\"t\":1,\"n\":[3],\"i\":6,\"s\":\"5\"},{\"t\":0,\"n\":[],\"i\":2,\"s\":\"1000\"}]";
			// The project is stored under the loader's key and must also be registered with
			// AddEditorCampaignId before it is listed as active.
			SaveWrapper.SetString(SocialCampaignLoader.GetSavedCampaignKey(id), "{\"ld\":{\"u\":\"" + id + "\",\"r\":true,\"ch\":\"\","
				+ "\"loc\":{\"LangDef\":\"EN\",\"Lang_EN\":\"EN;tSC_Title;TG9zdCBDb2xvbnk=\"},"
				+ "\"s\":{\"nodes\":" + nodes + ",\"nations\":\"OOOOOOOOOOOOO\"}}}");
			Player.AddEditorCampaignId(id);
			Assert.Contains(id, Campaign.GetActiveCampaigns(Campaign.Type.Social));
			Assert.Equal("Lost Colony", CampaignLocalization.GetName(id));

			StartCampaign(id);
			Assert.Equal(Campaign.Type.Social, Campaign.Current.type);
			Assert.Equal(10, GoldManager.Get());
			LogicManager.StepLogic();
			Assert.Equal(10, GoldManager.Get()); // score 0 is not over 5
			Player.AddScore(6);
			LogicManager.StepLogic();
			Assert.Equal(1010, GoldManager.Get());
		}

		// the quest log filled by the logic, shown by its window and kept in the campaign save.
		[Fact]
		public void QuestLogWindowListsObjectivesFromLogic()
		{
			TestWorld.Fresh();
			StartCampaign();
			// The window is built inactive so its text mesh is set before it wakes and writes the
			// objectives.
			GameObject window = new GameObject("QuestLog");
			window.SetActive(false);
			QuestLogWindow log = window.AddComponent<QuestLogWindow>();
			log.tm = window.AddComponent<TextMesh>();
			window.SetActive(true);
			Assert.Contains("- Earn 100 credits to end the first chapter.", log.tm.text);

			string save = QuestLog.GetSaveString();
			// Reset and LoadFromString round-trip the save, showing the objective survives it.
			QuestLog.Reset();
			QuestLog.LoadFromString(save);
			QuestLog.Add("Q9", "bad;text"); // the save separators are refused
			QuestLog.Display(log.tm);
			// The count is of "\n- " separators, which must stay at one, so the entry with ';'
			// added no line.
			Assert.Equal(1, log.tm.text.Split("\n- ").Length - 1);
		}

		// conditions of a merged node (any one true), the loop guard, saving the active nodes, editor checks.
		[Fact]
		public void LogicNodeRulesAnyConditionLoopGuardAndSave()
		{
			TestWorld.Fresh();
			StartCampaign();
			// The message box is wired before activation so the loop guard's warning has a text
			// mesh and buttons to use.
			GameObject box = new GameObject("MessageBox");
			box.SetActive(false);
			MessageBox message = box.AddComponent<MessageBox>();
			message.tm = box.AddComponent<TextMesh>();
			message.buttons = new[] { new GameObject("ok"), new GameObject("gold"), new GameObject("yes"), new GameObject("no") };
			box.SetActive(true);
			LogicNode node = new GameObject("merged").AddComponent<LogicNode>();
			// With allConditionsTrue false one true condition is enough: gold over 1000 fails but
			// gold over 10 holds at 50.
			node.allConditionsTrue = false;
			node.conditions.Add(new LogicCondition { condition = LogicCondition.eCondition.gold, id = "1000", comparer = LogicCondition.Comparer.Greater });
			node.conditions.Add(new LogicCondition { condition = LogicCondition.eCondition.gold, id = "10", comparer = LogicCondition.Comparer.Greater });
			node.actions.Add(new A_AddGold { goldAmount = 1 });
			// Ten re-activated steps would add 10 gold; the guard lets 6 through and then disables
			// the node, so gold ends at 56.
			for (int i = 0; i < 10; i++)
			{
				node.isActive = true;
				node.StepLogic();
			}
			Assert.Equal(50 + 6, GoldManager.Get()); // the guard stops a node run more than 6 times in half a second
			Assert.False(node.isActive);
			Assert.StartsWith("Infinite loop", message.tm.text);

			Assert.Equal("5@", LogicManager.GetSaveString()); // only the gold condition node waits
			// A leading x on a saved node id marks that node disabled on load.
			LogicManager.LoadFromString("x5@");
			Assert.True(LogicManager.GetNode(5).disabled);

			LogicCondition empty = new LogicCondition { condition = LogicCondition.eCondition.fleetAlive };
			Assert.Equal("No fleet chosen.", empty.ValidateData());
			// Save writes id, '|', value, ';' and the comparer, so "G1", 40 and Less give
			// "G1|40;1".
			LogicCondition saved = new LogicCondition { condition = LogicCondition.eCondition.jumpgateProgress, comparer = LogicCondition.Comparer.Less };
			saved.SetData("G1", 40);
			Assert.Equal("G1|40;1", saved.Save());
			// A ';' in an id is refused because ';' separates fields in the saved data.
			Assert.Equal("The ID can't contain \";\".", LogicManager.CheckData_ID("a;b"));
		}

		// the editor writes an action's picked item back through Identifying (LogicHelper.SetIndexedIdentifiable):
		// the getter's "id:value" form must keep the id and the value.
		[Fact]
		public void IdentifyingKeepsItemAndValueWhenWrittenBack()
		{
			TestWorld.Fresh();
			// Each Identifying reads "id:value" and writing index 0 must replace only the id;
			// nations show as Nation plus the enum number, so mars keeps Nation7 while union
			// becomes Nation3.
			A_JumpgateSetParts parts = new A_JumpgateSetParts { fleetID = "G1", parts = 4 };
			LogicHelper.SetIndexedIdentifiable(parts, 0, "G2");
			A_JumpgateSetProgress progress = new A_JumpgateSetProgress { fleetID = "G1", progress = 50 };
			LogicHelper.SetIndexedIdentifiable(progress, 0, "G2");
			A_ChangeFleetColor color = new A_ChangeFleetColor { fleetID = "F1", nation = eNation.mars };
			LogicHelper.SetIndexedIdentifiable(color, 0, "F2");
			A_AddReputation reputation = new A_AddReputation { nation = eNation.union, amount = 5 };
			LogicHelper.SetIndexedIdentifiable(reputation, 0, "Nation3");
			Assert.Equal(("G2:4", "G2:50", "F2:Nation7", "Nation3:5"), (parts.Identifying, progress.Identifying, color.Identifying, reputation.Identifying));
		}
	}
}
