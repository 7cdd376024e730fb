/*
 * Tests that open level-editor node inspectors the way a view of the node does, then drive them as
 * their buttons, lists and checkboxes would, and check what reaches the node's logic object and
 * its save string. Each test builds a fresh world and an editor scene holding the inspectors under
 * test and the pickers they open. It prepares the pickers' line prefabs, creates a project and
 * shows the logic view, and only then adds nodes. List choices go through LineParam, which finds a
 * line by its first text and reads the int parameter of its click component. Because it uses
 * Single, that text must appear on exactly one visible line.
 */
using System.Linq;
using LevelEditor;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The level editor's remaining node inspectors, each opened from its node as a view of the node does.
	public class EditorMoreInspectorTests
	{
		static T Inspect<T>(LogicEditorNode node) where T : LevelEditorInspector => EditorPickerTests.Inspect<T>(node);

		// The click parameter of the list line that shows the text.
		static int LineParam(LE_LI_List list, string text) =>
			list.GetComponentsInChildren<WindowItem>().Single(w => w.textMeshes[0].text == text).GetComponent<MUI_click_CallFunction_Int>().param;

		// the player's fleet ships (a ship added, then changed from the drawer), the removed cargo (ware picked,
		// count never below 0) and the shop's ship discount (a dockable unit picked, the price kept within 1-100 %).
		[Fact]
		public void FleetCargoAndDiscountInspectorsFillTheirNodes()
		{
			TestWorld.Fresh();
			// The ware and unit pickers, the fleet drawer and the fallback empty inspector sit
			// beside the three inspectors under test, because those inspectors are driven through
			// them below.
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_PlayerShipFleet), typeof(LE_LI_RemoveCargo), typeof(LE_LI_ShipShopDiscount),
				typeof(LE_LI_CustomList), typeof(LE_LI_FilteredLogicList), typeof(LE_LI_Fleet), typeof(LE_LI_Empty), typeof(LevelEditorFleetShipDrawer));
			var wares = LevelEditorInspector.Find<LE_LI_CustomList>();
			var units = LevelEditorInspector.Find<LE_LI_FilteredLogicList>();
			// The pickers' line prefabs are prepared before any list opens, so every line they
			// show carries the texts and click parameter that LineParam reads.
			EditorPickerTests.ListLine((WindowItem)LevelEditorScene.Get(wares, "listPrefab"));
			EditorPickerTests.ListLine((WindowItem)LevelEditorScene.Get(units, "listPrefab"));
			Project.Create("More Ships");
			scene.ShowLogic();

			LogicEditorNode fleetNode = scene.AddAction<PlayerAddGroupShipFleet>();
			var fleetInspector = Inspect<LE_LI_PlayerShipFleet>(fleetNode);
			var fleet = (PlayerAddGroupShipFleet)fleetNode.LogicRef;
			var drawer = LevelEditorInspector.Find<LevelEditorFleetShipDrawer>();
			// ShowAdd followed by a drawer choice adds a fighter. Select 0 then makes the next
			// drawer choice replace that first item, and Single proves no second item was added.
			LevelEditorScene.Call(fleetInspector, "ShowAdd");
			drawer.SetCurrentShip(eShip.P_fighter_B);
			drawer.Select();
			LevelEditorScene.Call(fleetInspector, "Select", 0);
			drawer.SetCurrentShip(eShip.P_fighter_C);
			drawer.Select();
			Assert.Equal(ePlayerShip.P_fighter_C, fleet.items.Single().ship);
			// The fleet's save string holds each item's own save, written after a "|" separator.
			Assert.Contains("|" + fleet.items[0].Save(), fleet.Save());

			LogicEditorNode cargoNode = scene.AddAction<A_RemovePlayerCargo>();
			var cargoInspector = Inspect<LE_LI_RemoveCargo>(cargoNode);
			var cargo = (A_RemovePlayerCargo)cargoNode.LogicRef;
			cargoInspector.ChooseWare();
			Assert.True(wares.gameObject.activeSelf);
			// After a ware is chosen, the list closes back to the cargo inspector, which the next
			// assert checks.
			LevelEditorScene.Call(wares, "Select", LineParam(wares, Ware.GetWareName((eWare)3)));
			Assert.True(cargoInspector.gameObject.activeSelf);
			// The count is clamped at zero: 5 then -10 gives 0 rather than -5, and +7 then gives
			// 7, saved as "ware;count".
			cargoInspector.Add(5);
			cargoInspector.Add(-10);
			Assert.Equal(0, cargo.count);
			cargoInspector.Add(7);
			Assert.Equal("3;7", cargo.Save());
			Assert.Equal("Minerals", ((TextMesh)LevelEditorScene.Get(cargoInspector, "tmName")).text);

			// A named station with a capital and a landing hangar, so the unit list shows it as
			// "Port".
			var port = (A_Create_Space_Station)scene.AddAction<A_Create_Space_Station>().LogicRef;
			port.fleetName = "Port";
			port.Segments = new[] { eShip.station_A_capital, eShip.station_A_landing_hangar };
			LogicEditorNode discountNode = scene.AddAction<A_Shop_ShipPrice>();
			var discountInspector = Inspect<LE_LI_ShipShopDiscount>(discountNode);
			var discount = (A_Shop_ShipPrice)discountNode.LogicRef;
			// Opening the discount inspector shows the unit list at once, without a separate
			// choose call.
			Assert.True(units.gameObject.activeSelf);
			LevelEditorScene.Call(units, "Select", LineParam(units, "Port"));
			Assert.True(discountInspector.gameObject.activeSelf && units.gameObject.activeSelf); // the list stays within the inspector
			// The price starts at 100 % and Add lowers it by the discount, so 30 gives 70 in the
			// save. Adding 200 more is clamped to a price of 1, and the label then shows the
			// discount, 99 %.
			discountInspector.Add(30);
			Assert.Equal(port.GetID() + ";70", discount.Save());
			discountInspector.Add(200);
			Assert.Equal(1, discount.pricePercent);
			Assert.Equal("99%", ((TextMesh)LevelEditorScene.Get(discountInspector, "tmCount")).text);
			Assert.Equal("Port", ((TextMesh)LevelEditorScene.Get(discountInspector, "tmName")).text);
		}

		// the nation relation (each side picked from its own list, the other side's nation left out), the job
		// flags (set and cleared by the checkboxes) and the quest-log entry (the text kept as the node's name).
		[Fact]
		public void RelationJobsAndQuestLogInspectorsFillTheirNodes()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_NationRelation), typeof(LE_LI_SetupJobs), typeof(LE_LI_QuestLog),
				typeof(LE_LI_QuestLogInput), typeof(LE_LI_Empty));
			var relationInspector = LevelEditorInspector.Find<LE_LI_NationRelation>();
			// The relation inspector's two side lists are made here as logic lists, each with its
			// own line prefab, and set into the listFrom and listTo fields.
			foreach (string side in new[] { "listFrom", "listTo" })
			{
				var list = EditorParts.Add<LE_LI_LogicList>(relationInspector.transform, true);
				EditorPickerTests.ListLine((WindowItem)LevelEditorScene.Get(list, "listPrefab"));
				LevelEditorScene.Set(relationInspector, side, list);
			}
			var jobsInspector = LevelEditorInspector.Find<LE_LI_SetupJobs>();
			// Each job checkbox gets a renderer with a material named after the box, and on click
			// it calls its own handler on the jobs inspector.
			foreach ((string box, string call) in new[] { ("cbSecurity", "CheckSecurity"), ("cbSyndicate", "CheckSyndicate"), ("cbTransCorp", "CheckTransCorp") })
			{
				var cb = (MUI_Checkbox)LevelEditorScene.Get(jobsInspector, box);
				cb.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = box };
				cb.objectToCall = jobsInspector.gameObject;
				cb.functionToCall = call;
			}
			Project.Create("More Story");
			scene.ShowLogic();

			LogicEditorNode relationNode = scene.AddAction<LogicActionSetEnemy>();
			Inspect<LE_LI_NationRelation>(relationNode);
			var relation = (A_Set_Relation)relationNode.LogicRef;
			var from = (LE_LI_LogicList)LevelEditorScene.Get(relationInspector, "listFrom");
			var to = (LE_LI_LogicList)LevelEditorScene.Get(relationInspector, "listTo");
			string[] Lines(LE_LI_LogicList l) => l.GetComponentsInChildren<WindowItem>().Select(w => w.textMeshes[0].text).ToArray();
			string a = Lines(from).First(), b;
			LevelEditorScene.Call(from, "Select", LineParam(from, a));
			// Choosing a nation on one side takes it out of the other side's list, and the pirates
			// line is not offered there either.
			Assert.DoesNotContain(a, Lines(to));
			Assert.DoesNotContain(Nations.GetName(eNation.pirates), Lines(to));
			b = Lines(to).First();
			LevelEditorScene.Call(to, "Select", LineParam(to, b));
			Assert.Equal((a, b), (Nations.GetName(relation.nationA), Nations.GetName(relation.nationB)));
			// The relation saves as "nationA;nationB;enemy", with the enemy flag written as 1 or
			// 0.
			Assert.Equal((int)relation.nationA + ";" + (int)relation.nationB + ";" + (relation.enemy ? 1 : 0), relation.Save());
			Assert.Equal(b, ((TextMesh)LevelEditorScene.Get(relationInspector, "tmB")).text);
			Assert.True(relationInspector.gameObject.activeSelf && from.gameObject.activeSelf && to.gameObject.activeSelf);

			LogicEditorNode jobsNode = scene.AddAction<A_SetupJobs>();
			Inspect<LE_LI_SetupJobs>(jobsNode);
			var jobs = (A_SetupJobs)jobsNode.LogicRef;
			A_SetupJobs.JobType was = jobs.jobType;
			var syndicate = (MUI_Checkbox)LevelEditorScene.Get(jobsInspector, "cbSyndicate");
			// Clicking the syndicate box twice flips its flag and then restores the original flags
			// exactly.
			syndicate.SendMessage("Click");
			Assert.NotEqual(was.HasFlag(A_SetupJobs.JobType.Syndicate), jobs.jobType.HasFlag(A_SetupJobs.JobType.Syndicate));
			syndicate.SendMessage("Click");
			Assert.Equal(was, jobs.jobType);
			((MUI_Checkbox)LevelEditorScene.Get(jobsInspector, "cbTransCorp")).SendMessage("Click");
			// After the transport box flips its flag with XOR, the saved text is the whole flag
			// set as an integer.
			Assert.Equal(((int)(was ^ A_SetupJobs.JobType.TransCorp)).ToString(), jobs.Save());

			LogicEditorNode questNode = scene.AddAction<A_QuestLog_Add>();
			var questInspector = Inspect<LE_LI_QuestLog>(questNode);
			var input = LevelEditorInspector.Find<LE_LI_QuestLogInput>();
			// The input starts empty. Save copies its text into the node's Name and closes the
			// inspector.
			Assert.Equal(string.Empty, input.GetText());
			input.input.text = "Find the lost freighter";
			questInspector.Save();
			Assert.False(questInspector.gameObject.activeSelf);
			Assert.Equal("Find the lost freighter", ((A_QuestLog_Add)questNode.LogicRef).Name);
		}

		// the number input of a time condition, and the cargo, reputation and jumpgate comparators: each picks
		// its item, flips ">"/"<", and keeps its amount within its range (never below 0; progress at most 100).
		[Fact]
		public void NumberAndComparatorInspectorsFillTheirConditions()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_InputNumber), typeof(LE_LI_CargoComparator), typeof(LE_LI_ReputationComparator),
				typeof(LE_LI_JumpgateProgressComparator), typeof(LE_LI_JumpgatePartsComparator), typeof(LE_LI_CustomList), typeof(LE_LI_LogicList), typeof(LE_LI_Empty));
			var wares = LevelEditorInspector.Find<LE_LI_CustomList>();
			var list = LevelEditorInspector.Find<LE_LI_LogicList>();
			EditorPickerTests.ListLine((WindowItem)LevelEditorScene.Get(wares, "listPrefab"));
			EditorPickerTests.ListLine((WindowItem)LevelEditorScene.Get(list, "listPrefab"));
			Project.Create("More Conditions");
			scene.ShowLogic();
			LogicCondition Condition(LogicEditorNode n) => ((ConditionNode)n.node).condition;

			LogicEditorNode delay = scene.AddCondition(LogicCondition.eCondition.timeDelay, "");
			var number = Inspect<LE_LI_InputNumber>(delay);
			// The delay is stored as text in the condition's id: 30 then -10 gives "20".
			number.Add(30);
			number.Add(-10);
			Assert.Equal("20", Condition(delay).id);

			LogicEditorNode cargoNode = scene.AddCondition(LogicCondition.eCondition.playerCargo, "");
			var cargo = Inspect<LE_LI_CargoComparator>(cargoNode);
			cargo.ChooseWare();
			LevelEditorScene.Call(wares, "Select", LineParam(wares, Ware.GetWareName((eWare)2)));
			Assert.True(cargo.gameObject.activeSelf);
			// The amount is clamped at zero: 10, then -20 gives 0, then +4 gives 4. This is the 4
			// that GetData returns.
			LevelEditorScene.Call(cargo, "Add", 10);
			LevelEditorScene.Call(cargo, "Add", -20);
			LevelEditorScene.Call(cargo, "Add", 4);
			LogicCondition.Comparer was = Condition(cargoNode).comparer;
			// ChangeComparator flips the comparer between ">" and "<", so it must differ from the
			// value read before the call.
			cargo.ChangeComparator();
			Assert.NotEqual(was, Condition(cargoNode).comparer);
			Condition(cargoNode).GetData(out eWare ware, out int count);
			Assert.Equal(((eWare)2, 4), (ware, count));

			LogicEditorNode reputationNode = scene.AddCondition(LogicCondition.eCondition.reputation, "");
			var reputation = Inspect<LE_LI_ReputationComparator>(reputationNode);
			reputation.ChooseNation();
			LevelEditorScene.Call(list, "Select", LineParam(list, Nations.GetName(eNation.pirates)));
			LevelEditorScene.Call(reputation, "Add", 40);
			Condition(reputationNode).GetData(out eNation nation, out int amount);
			Assert.Equal((eNation.pirates, 40), (nation, amount));
			Assert.Equal(Nations.GetName(eNation.pirates), ((TextMesh)LevelEditorScene.Get(reputation, "tmNation")).text);

			// The gate node is connected after the PlayerAddGroupShip node found in the project,
			// and each jumpgate condition is connected after the gate.
			LogicEditorNode gateNode = scene.AddAction<A_CreateJumpgate>();
			LogicEditorManager.ConnectNodes(EditorInspectorTests.NodeWith<PlayerAddGroupShip>(), gateNode);
			var gate = (A_CreateJumpgate)gateNode.LogicRef;
			foreach (var type in new[] { LogicCondition.eCondition.jumpgateProgress, LogicCondition.eCondition.jumpgateConstructionParts })
			{
				LogicEditorNode node = scene.AddCondition(type, "");
				LogicEditorManager.ConnectNodes(gateNode, node);
				LE_LI_Comparator comparator = type == LogicCondition.eCondition.jumpgateProgress
					? Inspect<LE_LI_JumpgateProgressComparator>(node) : Inspect<LE_LI_JumpgatePartsComparator>(node);
				LevelEditorScene.Call(comparator, "ChooseJumpgate");
				// The gate's single list line keeps its second object hidden, the state the inline
				// comment ties to the gate coming before the condition.
				Assert.False(list.GetComponentsInChildren<WindowItem>().Single().objects[1].activeSelf); // the gate comes before
				LevelEditorScene.Call(list, "Select", LineParam(list, gate.Name));
				// The same 150 is clamped to 100 for progress, while the parts count keeps 150.
				LevelEditorScene.Call(comparator, "Add", 150);
				Condition(node).GetData(out string id, out int value);
				Assert.Equal((gate.GetID(), type == LogicCondition.eCondition.jumpgateProgress ? 100 : 150), (id, value));
				Assert.Equal(gate.Name, ((TextMesh)LevelEditorScene.Get(comparator, "tmName")).text);
			}
		}
	}
}
