using System;
using System.Linq;
using LevelEditor;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The level editor's shop, ship, story and condition inspectors, pickers and map choosers (issue 7).
	public class EditorPickerTests
	{
		// Opens the inspector of a new action node as a view of the node does.
		static T Inspect<T>(LevelEditorScene scene, LogicEditorNode node) where T : LevelEditorInspector
		{
			LevelEditorGestureHandler.UserSelect(node);
			LogicEditorManager.ProcessNodeAction(LogicEditorManager.NodeOpenAction.View);
			T inspector = LevelEditorInspector.Find<T>();
			Assert.True(inspector.gameObject.activeSelf);
			return inspector;
		}

		// The line of a pick list as the scene has it: a radio item with the path check's mark.
		static void ListLine(WindowItem line)
		{
			EditorParts.Fill(line.objects[0].AddComponent<LogicEditorValidationInfo>(), 1);
			line.gameObject.AddComponent<UI.RadioItem>();
		}

		// J53: the shop's ship inspector adds a ship with its count from the ship drawer, then changes the count of
		// the chosen line; the line shows the count.
		[Fact]
		public void ShopShipInspectorAddsShipsWithCount()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_ShopShip), typeof(LE_LI_Fleet), typeof(LE_LI_Empty), typeof(LevelEditorFleetShipDrawer));
			Project.Create("Shop Ships");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<ShopAddGroupShip>();
			var inspector = Inspect<LE_LI_ShopShip>(scene, node);
			var shop = (ShopAddGroupShip)node.LogicRef;
			var drawer = LevelEditorInspector.Find<LevelEditorFleetShipDrawer>();

			LevelEditorScene.Call(inspector, "ShowAdd");
			Assert.True(drawer.gameObject.activeSelf);
			drawer.SetCurrentShip(eShip.P_fighter_B);
			drawer.AddCount();
			drawer.AddCount();
			drawer.Select();
			Assert.True(inspector.gameObject.activeSelf);
			Assert.Equal(ePlayerShip.P_fighter_B, shop.items.Single().ship);
			Assert.Equal(3, shop.items[0].amount);

			LevelEditorScene.Call(inspector, "Select", 0);
			drawer.SubCount();
			drawer.Select();
			Assert.Equal(2, shop.items.Single().amount);
			var scroll = (MUI_ClippedScroll)LevelEditorScene.Get(inspector, "scroll");
			Assert.Equal("2", scroll.container.GetComponentsInChildren<WindowItem>().Single().textMeshes[1].text);
		}
			// J57 (and the jumpgate inspector): choosing the location opens the chooser on the map; a click near a wormhole
		// lists the locations there, a pick hands the id back and the inspector names the gate's two systems.
		[Fact]
		public void LocationChooserPicksTheWormholeOfTheJumpgate()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_CreateJumpgate), typeof(LE_LI_CustomList), typeof(LevelEditorLocationChooser), typeof(LE_LI_Empty));
			Project.Create("Gates");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<A_CreateJumpgate>();
			var inspector = Inspect<LE_LI_CreateJumpgate>(scene, node);
			var gate = (A_CreateJumpgate)node.LogicRef;

			SpaceMap.GetStarSystem("S1").gameObject.SendMessage("Click"); // the system with a wormhole
			inspector.ChangeLocation();
			var chooser = LevelEditorInspector.Find<LevelEditorLocationChooser>();
			Assert.True(chooser.gameObject.activeSelf);
			Assert.True(scene.levelUI.activeSelf);
			StarSystem system = SpaceMap.GetCurrentStarSystem();
			SpaceLocation hole = system.loc.First(l => l.IsWormhole && l.Accesible());
			MUI_Input.hitPointMUI = hole.GetMapPosition();
			chooser.Click();
			var list = LevelEditorInspector.Find<LE_LI_CustomList>();
			Assert.True(list.IsVisible);
			var names = list.GetComponentsInChildren<WindowItem>().Select(w => w.textMeshes[0].text).ToList();
			LevelEditorScene.Call(list, "Select", names.IndexOf(SpaceLocationUtility.GetName(hole)));

			Assert.Equal(hole.id, gate.createAtLocation);
			Assert.True(inspector.gameObject.activeSelf);
			Wormhole w = SpaceMap.GetWormhole(system.id, hole.id);
			string other = SpaceMap.GetStarSystem(w.system_A_ID == system.id ? w.system_B_ID : w.system_A_ID).GetMyName();
			Assert.Equal(system.GetMyName() + " - " + other, ((TextMesh)LevelEditorScene.Get(inspector, "tmLocation")).text);
		}
		// J58: the editor map shows the fleets and the placed jumpgates of the current system; a click on a fleet's icon
		// opens its inspector; a ping blinks the icon.
		[Fact]
		public void FleetMapShowsTheSystemsUnitsAndOpensTheFleet()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_Fleet), typeof(LE_LI_Empty), typeof(LevelEditorFleetShipDrawer));
			Project.Create("Fleet Map");
			scene.ShowLogic();
			var fleet = (A_CreateFleet)EditorInspectorTests.NodeWith<A_CreateFleet>().LogicRef;
			var gate = (A_CreateJumpgate)scene.AddAction<A_CreateJumpgate>().LogicRef;
			((ILogicLocalizable)gate).SystemID = 1;
			gate.createAtLocation = "W1";
			SpaceMap.GetStarSystem("S" + ((ILogicLocalizable)fleet).SystemID).gameObject.SendMessage("Click");

			GameObject map = LevelEditorScene.Go("FleetMap", scene.root.transform, false);
			var onMap = map.AddComponent<LevelEditorFleetOnMap>();
			GameObject icon = LevelEditorScene.Go("FleetIcon", map.transform);
			icon.AddComponent<MeshRenderer>();
			var fi = icon.AddComponent<FleetIcon>();
			fi.mat = Enumerable.Range(0, 10).Select(k => new Material((Shader)null)).ToArray();
			fi.path = LevelEditorScene.Go("Path", icon.transform);
			LevelEditorScene.Set(onMap, "fleetIconGO", icon);
			map.SetActive(true);
			FleetIcon[] icons = map.transform.Find("Fleets").GetComponentsInChildren<FleetIcon>();
			Assert.Equal(new[] { fleet.GetID() }, icons.Select(x => x.fleet.GetID()));

			icons[0].gameObject.SendMessage("Click");
			var inspector = LevelEditorInspector.Find<LE_LI_Fleet>();
			Assert.True(inspector.gameObject.activeSelf);
			Assert.Same(fleet, inspector.fleet);
			onMap.PingFleet(fleet.GetID());
			EngineHost.RunFrames(40); // after 0.6 s the icon turns white
			Assert.Equal(Color.white, icons[0].GetComponent<Renderer>().material.GetColor("_Color"));

			SpaceMap.GetStarSystem("S1").gameObject.SendMessage("Click"); // the gate's system
			map.SetActive(false);
			map.SetActive(true);
			EngineHost.RunFrames(1); // the old icons destroyed
			Assert.Equal(new[] { gate.fleetID }, map.transform.Find("Fleets").GetComponentsInChildren<FleetIcon>().Select(x => x.fleet.GetID()));
		}
		// J56: a gold condition opens the number comparator (">" flips to "<", the amount never below 0); a fleet
		// condition opens the pick list of fleets: a fleet not created on the way to the condition is disabled, a pick
		// of one created before sets the condition's id.
		[Fact]
		public void ConditionInspectorsCompareAndPick()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_NumberComparator), typeof(LE_LI_Pick), typeof(LE_LI_LogicList), typeof(LE_LI_Empty));
			var list = LevelEditorInspector.Find<LE_LI_LogicList>();
			ListLine((WindowItem)LevelEditorScene.Get(list, "listPrefab"));
			Project.Create("Conditions");
			scene.ShowLogic();
			LogicEditorNode gold = scene.AddCondition(LogicCondition.eCondition.gold, "");
			var comparator = Inspect<LE_LI_NumberComparator>(scene, gold);
			LogicCondition goldCondition = ((ConditionNode)gold.node).condition;
			LogicCondition.Comparer was = goldCondition.comparer;
			comparator.ChangeComparator();
			Assert.NotEqual(was, goldCondition.comparer);
			LevelEditorScene.Call(comparator, "Add", 250);
			Assert.Equal("250", goldCondition.id);
			Assert.Equal(goldCondition.GetComparerName(), ((TextMesh)LevelEditorScene.Get(comparator, "tmComparator")).text);
			LevelEditorScene.Call(comparator, "Add", -1000);
			Assert.Equal("0", goldCondition.id);

			LogicEditorNode fleetNode = scene.AddAction<A_CreateFleet>();
			LogicEditorManager.ConnectNodes(EditorInspectorTests.NodeWith<PlayerAddGroupShip>(), fleetNode);
			LogicEditorNode destroyed = scene.AddCondition(LogicCondition.eCondition.fleet_destroyed, "");
			LogicEditorManager.ConnectNodes(fleetNode, destroyed);
			LogicEditorNode loose = scene.AddAction<A_CreateFleet>();
			((A_CreateFleet)fleetNode.LogicRef).fleetName = "Before";
			((A_CreateFleet)loose.LogicRef).fleetName = "Loose";
			LevelEditorGestureHandler.UserSelect(destroyed);
			LogicEditorManager.ProcessNodeAction(LogicEditorManager.NodeOpenAction.View);
			Assert.True(list.gameObject.activeSelf);
			WindowItem Line(LogicEditorNode n) => list.GetComponentsInChildren<WindowItem>().Single(w => w.textMeshes[0].text == ((A_CreateFleet)n.LogicRef).Name);
			Assert.True(Line(loose).objects[1].activeSelf); // disabled with its reason
			Assert.False(Line(fleetNode).objects[1].activeSelf);
			LevelEditorScene.Call(list, "Select", Line(fleetNode).GetComponent<MUI_click_CallFunction_Int>().param);
			Assert.Equal(((A_CreateFleet)fleetNode.LogicRef).fleetID, ((ConditionNode)destroyed.node).condition.id);
			Assert.False(list.gameObject.activeSelf);
		}
}
}
