/*
 * Integration tests for the quest kinds the job board and inbox offer. Each test builds the
 * economy world, generates a job of one type, and accepts it through the details window. It then
 * round-trips the quest through its save string, reads its fields by position, and drives success
 * or failure with fleet actions and QuestChecks. AssertPaid compares gold and reputation with the
 * values before the job. Field positions differ by quest type and are taken from each test's own
 * assertions.
 */
using UnityEngine;
using Xunit;

namespace GameTests
{
	public class QuestTests
	{
		// a job of the wanted type as the board makes it for the corporation
		internal static T Generate<T>(eNation corp) where T : class, IQuest
		{
			// The factory picks the quest type itself, so it is asked up to 300 times. If the
			// wanted type never comes up, the result is null.
			for (int i = 0; i < 300; i++)
				if (QuestFactory.GenerateNewQuest(corp) is T q)
					return q;
			return null;
		}

		// the job board's details window: shown with the job, then its Accept button
		internal static void Accept(IQuest q)
		{
			QuestInfoWindow w = InfoWindow();
			w.SetQuest(q);
			// Accepting can open a dialogue. It is closed so the next step starts with no dialogue
			// shown.
			w.SendMessage("Accept");
			Dialogue.Close();
		}

		static QuestInfoWindow InfoWindow()
		{
			// Each TextMesh field the window writes to is created, so SetQuest has somewhere to
			// put its text.
			QuestInfoWindow w = new GameObject("QuestInfoWindow").AddComponent<QuestInfoWindow>();
			w.questsMenu = new GameObject("QuestsMenu");
			w.title = new GameObject("title").AddComponent<TextMesh>();
			w.client = new GameObject("client").AddComponent<TextMesh>();
			w.descr = new GameObject("descr").AddComponent<TextMesh>();
			w.reward = new GameObject("reward").AddComponent<TextMesh>();
			return w;
		}

		// the quest as a saved game brings it back
		static IQuest SaveAndLoad()
		{
			string save = Quest.GetSaveString();
			// Init clears the current quest, so only the loaded string can restore it.
			Quest.Init();
			Quest.LoadFromString(save);
			// (a job's fleet list comes back in reverse order)
			Assert.Equal(Sorted(save), Sorted(Quest.GetSaveString()));
			return Quest.GetCurrentQuest();
		}

		static string[] Sorted(string save)
		{
			// Splitting on both separators and sorting makes the comparison ignore the reversed
			// fleet order.
			string[] f = save.Split('|', '@');
			System.Array.Sort(f);
			return f;
		}

		static string[] Fields()
		{
			return Quest.GetCurrentQuest().GetSaveString().Split('|');
		}

		static Fleet F(string id)
		{
			return FleetManager.GetFleetByID(id);
		}

		// the ended job pays its reward and reputation and the game is saved
		static void AssertPaid(IQuest q, int gold, int rep)
		{
			Assert.False(Quest.IsQuestActive());
			// The gold passed in is the balance before the payout. It is 0 in tests that start
			// with no money.
			Assert.Equal(gold + q.GetReward(), GoldManager.Get());
			Assert.Equal(rep + q.GetReputation(), Reputation.Get(q.GetNation()));
			Assert.True(Player.HasSave());
		}

		[Fact]
		public void CargoDeliveryPaysPerUnitOnDocking()
		{
			EconomyWorld.Build(0);
			QuestCargo q = Generate<QuestCargo>(eNation.transport);
			Accept(q);
			Assert.Same(q, Quest.GetCurrentQuest());
			string[] f = SaveAndLoad().GetSaveString().Split('|');
			// In the saved fields, f[2] is the destination fleet, f[3] the ware and f[5] the most
			// units paid.
			eWare ware = (eWare)int.Parse(f[3]);
			int max = int.Parse(f[5]);
			// Three extra units are loaded. Only max units are paid and taken, so 3 stay in the
			// hold.
			EconomyWorld.LoadCargo(ware, max + 3);
			Player.DockToFleetID(f[2]);
			int rep = Reputation.Get(eNation.transport);
			EconomyWorld.QuestChecks(1);
			Assert.False(Quest.IsQuestActive());
			Assert.Equal(rep + 1, Reputation.Get(eNation.transport));
			Assert.Equal(q.GetReward() * max, GoldManager.Get());
			Assert.Equal(3, EconomyWorld.Cargo(ware));
			Assert.True(Player.HasSave());
		}
	
		[Fact]
		public void PassengerDeliveredToTheDestinationStation()
		{
			EconomyWorld.Build(0);
			Accept(Generate<QuestPassenger>(eNation.transport));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			// A passenger job may not create a fleet, leaving f[5] empty. If it does, that fleet
			// is hidden and heads for the destination.
			if (f[5] != "")
				Assert.True(F(f[5]).IsHidden() && F(f[5]).GetDestFleetID() == f[2]);
			Player.DockToFleetID(f[2]);
			EconomyWorld.QuestChecks(2);
			AssertPaid(q, 0, 1);
		}

		// with good standing the prisoner's friends offer triple pay at their carrier for -20 security reputation
		[Fact]
		public void PrisonerTwistPaysTripleAtTheSmugglersCarrier()
		{
			EconomyWorld.Build(0);
			// Security reputation is raised to 50 so the twist appears. The test later expects 30,
			// a loss of 20.
			Reputation.Set(eNation.security, 50);
			Accept(Generate<QuestPrisoner>(eNation.security));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			// Before the first docking, f[7] holds the id "QPrisonerNewDest". After docking, that
			// id names the syndicate carrier.
			Assert.Equal("QPrisonerNewDest", f[7]);
			Assert.Equal(f[2], F(f[5]).GetDestFleetID());
			int triple = q.GetReward() * 3;
			Player.DockToFleetID(f[2]);
			EconomyWorld.QuestChecks(1);
			Dialogue.Close();
			Assert.Equal(eNation.syndicate, F(f[7]).GetNation());
			Player.DockToFleetID(f[7]);
			EconomyWorld.QuestChecks(1);
			Assert.False(Quest.IsQuestActive());
			Assert.Equal(triple, GoldManager.Get());
			Assert.Equal(30, Reputation.Get(eNation.security));
		}

		[Fact]
		public void SmuggledCargoPaidPerUnitAtTheCarrier()
		{
			EconomyWorld.Build(0);
			Accept(Generate<QuestSmuggle>(eNation.syndicate));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			Assert.Equal(eNation.syndicate, F(f[2]).GetNation());
			eWare ware = (eWare)int.Parse(f[3]);
			EconomyWorld.LoadCargo(ware, 2);
			Player.DockToFleetID(f[2]);
			EconomyWorld.QuestChecks(1);
			Assert.False(Quest.IsQuestActive());
			Assert.Equal(q.GetReward() * 2, GoldManager.Get());
			// The smugglers' carrier is gone after payment.
			Assert.Null(F(f[2]));
		}

		[Fact]
		public void EscortedTransporterArrivesAfterTheHuntersAreGone()
		{
			EconomyWorld.Build(0);
			Reputation.Set(eNation.transport, 10);
			Accept(Generate<QuestEscort>(eNation.transport));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			// 50 + 140 per hunter fleet + transport reputation
			Assert.Equal(50 + (f.Length - 6) * 140 + 10, int.Parse(f[1]));
			Fleet escorted = F(f[3]);
			Assert.Equal(f[4], escorted.GetDestFleetID());
			// Fields from index 6 on are the hunters. Each one targets the escorted fleet f[3] and
			// is destroyed before the check.
			for (int i = 6; i < f.Length; i++)
			{
				Assert.Equal(f[3], F(f[i]).GetDestFleetID());
				F(f[i]).DestroyShips();
			}
			EconomyWorld.QuestChecks(1);
			AssertPaid(q, 0, 10);
			Assert.Null(F(f[3]));
		}

		[Fact]
		public void EliminateEndsWhenEveryEnemyFleetIsDestroyed()
		{
			EconomyWorld.Build(0);
			Reputation.Set(eNation.security, 10);
			Accept(Generate<QuestEliminate>(eNation.security));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			// c fleets: 290 each, +160 (version 2) or +200 (version 4), + 2 × security reputation each
			int c = f.Length - 4, ver = int.Parse(f[3]);
			// Worked example: c = 2, version 4 and reputation 10 give 580 + 200 + 40 = 820.
			Assert.Equal(c * 290 + (ver == 2 ? 160 : ver == 4 ? 200 : 0) + c * 2 * 10, int.Parse(f[1]));
			for (int i = 4; i < f.Length; i++)
			{
				Assert.True(F(f[i]).IsEnemy());
				// The check runs while at least one enemy fleet is still alive, so the quest must
				// stay active until the last one is destroyed.
				EconomyWorld.QuestChecks(1);
				Assert.True(Quest.IsQuestActive());
				F(f[i]).DestroyShips();
			}
			EconomyWorld.QuestChecks(1);
			AssertPaid(q, 0, 10);
		}

		[Fact]
		public void ProtectedStationSavedWhenTheAttackersAreDestroyed()
		{
			EconomyWorld.Build(0);
			// Docking at Sec first makes that station the one the job protects, as f[3] shows.
			Player.DockToFleetID(EconomyWorld.Sec);
			Accept(Generate<QuestProtect>(eNation.security));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			Assert.Equal(EconomyWorld.Sec, f[3]);
			for (int i = 4; i < f.Length; i++)
			{
				Assert.Equal(EconomyWorld.Sec, F(f[i]).GetDestFleetID());
				F(f[i]).DestroyShips();
			}
			EconomyWorld.QuestChecks(1);
			AssertPaid(q, 0, 1);
		}

		[Fact]
		public void RescuedShipPaysAndLeavingFails()
		{
			EconomyWorld.Build(0);
			Reputation.Set(eNation.security, 20);
			Accept(Generate<QuestRescue>(eNation.security));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			Fleet attackers = F(f[4]);
			// The attackers f[4] are enemies at the same location as the ship to rescue, f[3].
			Assert.True(attackers.IsEnemy() && F(f[3]).GetSpaceLocationID() == attackers.GetSpaceLocationID());
			attackers.DestroyShips();
			EconomyWorld.QuestChecks(1);
			AssertPaid(q, 0, 20);
			Assert.Null(F(f[3]));

			// the next one: the player flies elsewhere
			Accept(Generate<QuestRescue>(eNation.security));
			// The second job is not saved and reloaded. Docking at Trans puts the player
			// elsewhere, and the job fails with -7 security reputation.
			Player.DockToFleetID(EconomyWorld.Trans);
			int rep = Reputation.Get(eNation.security);
			EconomyWorld.QuestChecks(1);
			Assert.False(Quest.IsQuestActive());
			Assert.Equal(rep - 7, Reputation.Get(eNation.security));
		}

		[Fact]
		public void StolenCargoPaysAndArrivalFailsWithSyndicatePenalty()
		{
			EconomyWorld.Build(0);
			Reputation.Set(eNation.syndicate, 20);
			Accept(Generate<QuestStealCargo>(eNation.syndicate));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			// Here f[1] is the target fleet and f[2] its destination.
			Fleet target = F(f[1]);
			Assert.True(target.IsEnemy());
			Assert.Equal(f[2], target.GetDestFleetID());
			target.DestroyShips();
			EconomyWorld.QuestChecks(1);
			AssertPaid(q, 0, 20);

			Accept(Generate<QuestStealCargo>(eNation.syndicate));
			f = Fields();
			// Moving the target 1000 lets it arrive, so the job fails with -5 syndicate
			// reputation.
			F(f[1]).Move(1000f);
			int rep = Reputation.Get(eNation.syndicate);
			EconomyWorld.QuestChecks(1);
			Assert.False(Quest.IsQuestActive());
			Assert.Equal(rep - 5, Reputation.Get(eNation.syndicate));
		}

		[Fact]
		public void RansomPaidWhenTheEscortIsStoppedBeforeArrival()
		{
			EconomyWorld.Build(0);
			Accept(Generate<QuestRansom>(eNation.syndicate));
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			// f[4] heads for f[7], and f[5] escorts f[4]. Destroying the escort f[5] alone is
			// enough for payment.
			Assert.Equal(f[7], F(f[4]).GetDestFleetID());
			Assert.Equal(f[4], F(f[5]).GetDestFleetID());
			F(f[5]).DestroyShips();
			EconomyWorld.QuestChecks(1);
			AssertPaid(q, 0, 1);
		}
	
		// the inbox brings the war; joining sets the enemy and pays a bounty, then a war battle is offered
		[Fact]
		public void WarJoinedFromTheInboxThenWarBattlePays()
		{
			EconomyWorld.Build(0);
			War.Enable();
			new GameObject("War").AddComponent<War>();
			new GameObject("InboxMsgSender").AddComponent<InboxMsgSender>();
			// One frame lets the new components run their start-up so the war contract message is
			// in the inbox.
			EngineHost.RunFrames(1);
			EconomyWorld.ClickInbox(EconomyWorld.Message(InboxMessage.eType.warContract));
			EconomyWorld.Yes();
			Dialogue.Close();
			Assert.True(War.InProgress());
			Assert.True(Nations.AreEnemy(eNation.player, War.enemy));
			Assert.False(Nations.AreEnemy(eNation.player, War.friend));
			// Joining pays 5 gold for each remaining day of the war, and the contract message is
			// removed.
			Assert.Equal(War.DaysRemaining() * 5, GoldManager.Get());
			Assert.Null(EconomyWorld.Message(InboxMessage.eType.warContract));

			// the next docking: the war office offers a battle
			new GameObject("War").AddComponent<War>();
			EngineHost.RunFrames(1);
			EconomyWorld.ClickInbox(EconomyWorld.Message(InboxMessage.eType.warQuest));
			EconomyWorld.Yes();
			Dialogue.Close();
			IQuest q = SaveAndLoad();
			string[] f = Fields();
			Assert.Equal(War.enemy, F(f[4]).GetNation());
			Assert.InRange(int.Parse(f[1]), 600, 1500);
			// Gold and reputation with the friendly nation are recorded after the joining bounty,
			// so AssertPaid checks only the battle payout.
			int gold = GoldManager.Get(), rep = Reputation.Get(War.friend);
			F(f[4]).DestroyShips();
			EconomyWorld.QuestChecks(1);
			AssertPaid(q, gold, rep);
			Assert.Null(F(f[2]));
		}

		// the board offers jobs of the enabled corporations; accepting one shows it as active; cancelling costs 5 reputation
		[Fact]
		public void JobBoardListsAcceptsAndCancels()
		{
			EconomyWorld.Build(0);
			// Security jobs are switched on and reputation is set to 30, so the board lists
			// security work and the cancel cost can be read as 30 - 5.
			Quest.security = true;
			Reputation.Set(eNation.security, 30);
			GameObject go = new GameObject("QuestsListWindow");
			go.SetActive(false);
			QuestsListWindow w = go.AddComponent<QuestsListWindow>();
			w.prefab = new GameObject("QuestTag").AddComponent<QuestTag>();
			w.prefab.textName = new GameObject("name").AddComponent<TextMesh>();
			w.prefab.textName.transform.parent = w.prefab.transform;
			w.prefab.textReward = new GameObject("reward").AddComponent<TextMesh>();
			w.prefab.textReward.transform.parent = w.prefab.transform;
			w.prefab.questInfoWindow = InfoWindow();
			w.oneMissionText = new GameObject("one").AddComponent<TextMesh>();
			w.noJobsText = new GameObject("none").AddComponent<TextMesh>();
			go.SetActive(true);
			QuestTag[] tags = go.GetComponentsInChildren<QuestTag>();
			Assert.InRange(tags.Length, 1, 2);
			tags[0].SendMessage("GetQuest");
			QuestInfoWindow info = w.prefab.questInfoWindow;
			Assert.StartsWith("Client: Security", info.client.text);
			info.SendMessage("Accept");
			Dialogue.Close();
			Assert.Equal(eNation.security, Quest.GetCurrentQuest().GetNation());
			// Turning the window off and on refreshes the list. With a job active it shows the
			// one-mission text.
			go.SetActive(false);
			go.SetActive(true);
			Assert.True(w.oneMissionText.gameObject.activeSelf);

			w.CancelQuest();
			EconomyWorld.Yes();
			Assert.False(Quest.IsQuestActive());
			Assert.Equal(25, Reputation.Get(eNation.security));
		}
	}
}
