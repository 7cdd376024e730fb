using System;
using LevelEditor;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace GameTests
{
	// Plain slips, each checked through the job that reaches it.
	public class SlipTests
	{
		// items added from the cloud wait while ship parts cannot be placed, and are granted at a later check.
		[Fact]
		public void CloudItemsAreCheckedAgainAfterShipPartsWereDeferred()
		{
			TestWorld.Fresh();
			Type managerType = Type.GetType("IAPManager, Assembly-CSharp");
			BillingStandIn.Reset();
			Player.DeleteAllSaves(false);
			Player.Init();
			new GameObject("Hangar").AddComponent<IsDocked>();
			// This is set before the manager is added, so the manager's first check sees the ship
			// part.
			CloudSave_UserSession.add_sku_items = IAPSku.sku_spacecommander_ship_part_1;
			Component manager = new GameObject("IAPManager").AddComponent(managerType);
			EngineHost.RunFrames(240);	// the store connects, the check waits 3 s, then defers the ship parts (not at an own station)
			Assert.Equal(0, GoldManager.Get());
			CloudSave_UserSession.add_sku_items = IAPSku.sku_spacecommander_cash_1;
			// The second check must grant both the deferred part and the credits, then empty the
			// list.
			manager.SendMessage("CheckAddItemsFromCloud");
			EngineHost.RunFrames(240);
			Assert.True(GoldManager.Get() > 0);
			Assert.Equal("", CloudSave_UserSession.add_sku_items);
		}

		// the logic list's path check traces back every branch that reaches the checked node (as the first version did),
		// not only the first one.
		[Fact]
		public void PathCheckTracesEveryBranchBackFromTheNode()
		{
			TestWorld.Fresh();
			var node = new ActionNode(null); var a = new ActionNode(null); var b = new ActionNode(null); var root = new ActionNode(null);
			root.AddNext(a); a.AddNext(node); b.AddNext(node);
			int paths = 0;
			var found = new System.Collections.Generic.List<Node>();
			// The first callback runs once per path. The second runs for each node found on the
			// way back.
			PathTracer_V2.Trace(node, _ => paths++, (n, _) => found.Add(n));
			Assert.Equal(PathTracer_V1.Trace(node).Count, paths);
			// Each branch is followed back to the root before the next one, giving a, root, then
			// b.
			Assert.Equal(new Node[] { a, root, b }, found);
		}

		// an empty text opens no dialogue.
		[Fact]
		public void EmptyDialogueIsNotShown()
		{
			TestWorld.Fresh();
			MuiTests.StartDialogue(10);
			Dialogue.Show("");
			Assert.False(Dialogue.IsVisible());
		}

		// at the player's own station the inbox brings no job market.
		[Fact]
		public void NoJobsMessageAtTheOwnStation()
		{
			EconomyWorld.Build();
			Quest.trans = true;
			EconomyWorld.Station("ST_OWN", "L5", eNation.player, "Own");
			Player.DockToFleetID("ST_OWN");
			new GameObject("InboxMsgSender").AddComponent<InboxMsgSender>();
			EngineHost.RunFrames(1);
			Assert.Null(EconomyWorld.Message(InboxMessage.eType.jobs));
		}
	}
}
