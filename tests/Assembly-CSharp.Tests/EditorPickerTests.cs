using System;
using System.Linq;
using LevelEditor;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The level editor's shop, ship, story and condition inspectors, pickers and map choosers.
	public class EditorPickerTests
	{
		// Opens the inspector of a new action node as a view of the node does.
		internal static T Inspect<T>(LogicEditorNode node) where T : LevelEditorInspector
		{
			// Selecting the node and then running View is the path a node view takes to open its
			// inspector.
			LevelEditorGestureHandler.UserSelect(node);
			LogicEditorManager.ProcessNodeAction(LogicEditorManager.NodeOpenAction.View);
			T inspector = LevelEditorInspector.Find<T>();
			Assert.True(inspector.gameObject.activeSelf);
			return inspector;
		}

		// The line of a pick list as the scene has it: a radio item with the path check's mark.
		internal static void ListLine(WindowItem line)
		{
			// The validation info is filled one level deep, like a part made directly under the
			// line.
			EditorParts.Fill(line.objects[0].AddComponent<LogicEditorValidationInfo>(), 1);
			line.gameObject.AddComponent<MeshRenderer>();
			// Every renderer, inactive ones included, starts on the enabled button material, so
			// the radio item has a known state to switch from.
			foreach (Renderer r in line.GetComponentsInChildren<Renderer>(true)) r.sharedMaterial = new Material { name = "ButtonEnabled" };
			line.gameObject.AddComponent<UI.RadioItem>();
			line.objects[1].AddComponent<MUI_click_CallFunction_String>();
			line.objects[1].SetActive(false); // the disabled mark, shown by DisableItem
		}

		// the shop's ship inspector adds a ship with its count from the ship drawer (the count goes to the new
		// line, not to the one chosen before), then changes the count of the chosen line; the line shows the count.
		[Fact]
		public void ShopShipInspectorAddsShipsWithCount()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_ShopShip), typeof(LE_LI_Fleet), typeof(LE_LI_Empty), typeof(LevelEditorFleetShipDrawer));
			Project.Create("Shop Ships");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<ShopAddGroupShip>();
			var inspector = Inspect<LE_LI_ShopShip>(node);
			var shop = (ShopAddGroupShip)node.LogicRef;
			var drawer = LevelEditorInspector.Find<LevelEditorFleetShipDrawer>();

			LevelEditorScene.Call(inspector, "ShowAdd");
			Assert.True(drawer.gameObject.activeSelf);
			drawer.SetCurrentShip(eShip.P_fighter_B);
			// The count starts at 1, so two AddCount calls give 3.
			drawer.AddCount();
			drawer.AddCount();
			drawer.Select();
			Assert.True(inspector.gameObject.activeSelf);
			Assert.Equal(ePlayerShip.P_fighter_B, shop.items.Single().ship);
			Assert.Equal(3, shop.items[0].amount);
			LevelEditorScene.Call(inspector, "ShowAdd");
			drawer.SetCurrentShip(eShip.P_fighter_C);
			// The drawer keeps the count 3 for the next ship; 3 - 1 = 2 goes to the new fighter C
			// line, and the B line keeps 3.
			drawer.SubCount();
			drawer.Select();
			Assert.Equal(new[] { (ePlayerShip.P_fighter_B, 3), (ePlayerShip.P_fighter_C, 2) }, shop.items.Select(i => (i.ship, i.amount)));

			LevelEditorScene.Call(inspector, "Select", 0);
			drawer.SubCount();
			drawer.Select();
			Assert.Equal(new[] { 2, 2 }, shop.items.Select(i => i.amount));
			var scroll = (MUI_ClippedScroll)LevelEditorScene.Get(inspector, "scroll");
			Assert.Equal("2", scroll.container.transform.GetChild(0).GetComponent<WindowItem>().textMeshes[1].text);

			drawer.Show(); // a fleet's drawer after the player's ships, the fleet unchanged: the list is redrawn
			var drawn = ((MUI_ClippedScroll)LevelEditorScene.Get(drawer, "scroll")).container.GetComponentsInChildren<WindowItem>().Select(w => w.textMeshes[0].text);
			Assert.DoesNotContain(ShipsManager.GetPrefab(eShip.P_fighter_B, true).GetComponent<PlaneBody>().GetPlaneName(), drawn);
		}
			// choosing the location opens the chooser on the map; a click near a wormhole
		// lists the locations there, a pick hands the id back and the inspector names the gate's two systems.
		[Fact]
		public void LocationChooserPicksTheWormholeOfTheJumpgate()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_CreateJumpgate), typeof(LE_LI_CustomList), typeof(LevelEditorLocationChooser), typeof(LE_LI_Empty));
			Project.Create("Gates");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<A_CreateJumpgate>();
			var inspector = Inspect<LE_LI_CreateJumpgate>(node);
			var gate = (A_CreateJumpgate)node.LogicRef;

			// Clicking the system makes it current, so the chooser and the location list work in
			// S1.
			SpaceMap.GetStarSystem("S1").gameObject.SendMessage("Click"); // the system with a wormhole
			inspector.ChangeLocation();
			var chooser = LevelEditorInspector.Find<LevelEditorLocationChooser>();
			Assert.True(chooser.gameObject.activeSelf);
			Assert.True(scene.levelUI.activeSelf);
			StarSystem system = SpaceMap.GetCurrentStarSystem();
			SpaceLocation hole = system.loc.First(l => l.IsWormhole && l.Accesible());
			// The chooser reads this point as the map click, placed on the wormhole.
			MUI_Input.hitPointMUI = hole.GetMapPosition();
			chooser.Click();
			var list = LevelEditorInspector.Find<LE_LI_CustomList>();
			Assert.True(list.IsVisible);
			var names = list.GetComponentsInChildren<WindowItem>().Select(w => w.textMeshes[0].text).ToList();
			// Select takes the line's index, found from the order of the shown names.
			LevelEditorScene.Call(list, "Select", names.IndexOf(SpaceLocationUtility.GetName(hole)));

			Assert.Equal(hole.id, gate.createAtLocation);
			Assert.True(inspector.gameObject.activeSelf);
			Wormhole w = SpaceMap.GetWormhole(system.id, hole.id);
			// The other system is whichever end of the wormhole is not the current one.
			string other = SpaceMap.GetStarSystem(w.system_A_ID == system.id ? w.system_B_ID : w.system_A_ID).GetMyName();
			Assert.Equal(system.GetMyName() + " - " + other, ((TextMesh)LevelEditorScene.Get(inspector, "tmLocation")).text);
		}
		// the editor map shows the fleets and the placed jumpgates of the current system; a click on a fleet's icon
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

			// The map stays inactive until its icon prefab is set, so the icons are built on
			// enable.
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

			// After switching systems, turning the map off and on rebuilds the icons.
			SpaceMap.GetStarSystem("S1").gameObject.SendMessage("Click"); // the gate's system
			map.SetActive(false);
			map.SetActive(true);
			// Destroy takes effect at the end of the frame, so one frame passes before the icons
			// are counted.
			EngineHost.RunFrames(1); // the old icons destroyed
			Assert.Equal(new[] { gate.fleetID }, map.transform.Find("Fleets").GetComponentsInChildren<FleetIcon>().Select(x => x.fleet.GetID()));
		}
		// a gold condition opens the number comparator (">" flips to "<", the amount never below 0); a fleet
		// condition opens the pick list of fleets: a fleet created only after the condition is disabled, a pick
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
			var comparator = Inspect<LE_LI_NumberComparator>(gold);
			LogicCondition goldCondition = ((ConditionNode)gold.node).condition;
			LogicCondition.Comparer was = goldCondition.comparer;
			comparator.ChangeComparator();
			Assert.NotEqual(was, goldCondition.comparer);
			// 250 is stored as the id string. Adding -1000 would give -750, so it stops at 0.
			LevelEditorScene.Call(comparator, "Add", 250);
			Assert.Equal("250", goldCondition.id);
			Assert.Equal(goldCondition.GetComparerName(), ((TextMesh)LevelEditorScene.Get(comparator, "tmComparator")).text);
			LevelEditorScene.Call(comparator, "Add", -1000);
			Assert.Equal("0", goldCondition.id);

			LogicEditorNode fleetNode = scene.AddAction<A_CreateFleet>();
			// Order: player's ships, then "Before", then the condition, then "Later". Only a fleet
			// made before the condition can be picked.
			LogicEditorManager.ConnectNodes(EditorInspectorTests.NodeWith<PlayerAddGroupShip>(), fleetNode);
			LogicEditorNode destroyed = scene.AddCondition(LogicCondition.eCondition.fleet_destroyed, "");
			LogicEditorManager.ConnectNodes(fleetNode, destroyed);
			LogicEditorNode later = scene.AddAction<A_CreateFleet>();
			LogicEditorManager.ConnectNodes(destroyed, later);
			((A_CreateFleet)fleetNode.LogicRef).fleetName = "Before";
			((A_CreateFleet)later.LogicRef).fleetName = "Later";
			LevelEditorGestureHandler.UserSelect(destroyed);
			LogicEditorManager.ProcessNodeAction(LogicEditorManager.NodeOpenAction.View);
			Assert.True(list.gameObject.activeSelf);
			WindowItem Line(LogicEditorNode n) => list.GetComponentsInChildren<WindowItem>().Single(w => w.textMeshes[0].text == ((A_CreateFleet)n.LogicRef).Name);
			Assert.True(Line(later).objects[1].activeSelf); // disabled with its reason
			Assert.False(Line(fleetNode).objects[1].activeSelf);
			LevelEditorScene.Call(list, "Select", Line(fleetNode).GetComponent<MUI_click_CallFunction_Int>().param);
			Assert.Equal(((A_CreateFleet)fleetNode.LogicRef).fleetID, ((ConditionNode)destroyed.node).condition.id);
			// A fleet pick closes the list, unlike the relation lists that stay open.
			Assert.False(list.gameObject.activeSelf);
		}
		// the reputation inspector picks the nation from the campaign's nations and keeps the amount within ±100.
		[Fact]
		public void ReputationInspectorPicksNationAndClampsAmount()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_AddReputation), typeof(LE_LI_LogicList), typeof(LE_LI_Empty));
			var list = LevelEditorInspector.Find<LE_LI_LogicList>();
			ListLine((WindowItem)LevelEditorScene.Get(list, "listPrefab"));
			Project.Create("Reputation");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<A_AddReputation>();
			var inspector = Inspect<LE_LI_AddReputation>(node);
			var action = (A_AddReputation)node.LogicRef;

			inspector.ChooseNation();
			Assert.True(list.gameObject.activeSelf);
			string pirates = Nations.GetName(eNation.pirates);
			WindowItem line = list.GetComponentsInChildren<WindowItem>().Single(w => w.textMeshes[0].text == pirates);
			LevelEditorScene.Call(list, "Select", line.GetComponent<MUI_click_CallFunction_Int>().param);
			Assert.Equal(eNation.pirates, action.nation);
			Assert.True(inspector.gameObject.activeSelf);
			Assert.Equal(pirates, ((TextMesh)LevelEditorScene.Get(inspector, "tmNation")).text);

			// 150 stops at 100. Then 100 - 300 = -200 stops at -100.
			inspector.Add(150);
			Assert.Equal(100, action.amount);
			inspector.Add(-300);
			Assert.Equal(-100, action.amount);
		}
		// the station designer names the station, adds modules from the style's part list (a second hangar not
		// offered), and a style change moves the modules to the other style.
		[Fact]
		public void StationDesignerAddsModulesAndChangesStyle()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_Station), typeof(LE_LI_CustomList), typeof(LE_LI_Empty));
			var list = LevelEditorInspector.Find<LE_LI_CustomList>();
			ListLine((WindowItem)LevelEditorScene.Get(list, "listPrefab"));
			var cam = (Camera)LevelEditorScene.Get(LevelEditorInspector.Find<LE_LI_Station>(), "cam");
			cam.gameObject.AddComponent<EditorCameraRotator>(); // the preview camera's turn
			Project.Create("Stations");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<A_Create_Space_Station>();
			var designer = Inspect<LE_LI_Station>(node);
			var station = (A_Create_Space_Station)node.LogicRef;
			((MUI_InputText)LevelEditorScene.Get(designer, "nameInput")).OnTextChanged("Orbital");
			Assert.Equal("Orbital", station.fleetName);

			string[] Lines() => list.GetComponentsInChildren<WindowItem>().Select(w => w.textMeshes[0].text).ToArray();
			string hangar = LogicStation.GetStationPartName(eShip.station_A_landing_hangar);
			designer.NewPart();
			Assert.Contains(hangar, Lines());
			LevelEditorScene.Call(list, "Select", list.GetComponentsInChildren<WindowItem>().Single(w => w.textMeshes[0].text == hangar).GetComponent<MUI_click_CallFunction_Int>().param);
			Assert.True(designer.gameObject.activeSelf);
			Assert.Equal(new[] { eShip.station_A_landing_hangar }, station.Segments);
			// With a hangar already fitted, the part list no longer offers one, and the first
			// offered line is then picked.
			designer.NewPart();
			Assert.DoesNotContain(hangar, Lines());
			LevelEditorScene.Call(list, "Select", 0);

			// The style change moves every module into style 1's part range.
			designer.NextStyle();
			var style1 = LogicStation.GetStationParts(LogicStation.Type.Space, 1);
			Assert.All(station.Segments, s => Assert.InRange(s, style1.start, style1.end));
			// The preview builder appears only after a few frames.
			EngineHost.RunFrames(4); // the 3D preview built from the modules
			Assert.NotNull(LevelEditorScene.Get(designer, "stationBuilder"));
		}
		// the shop's station pick lists only units a ship can dock at (a station without a hangar left out),
		// steps through the unit types, and the pick names the shop's station.
		[Fact]
		public void ShopStationPickListsDockableUnitsByType()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_ShopShip), typeof(LE_LI_FilteredLogicList), typeof(LE_LI_Empty));
			var list = LevelEditorInspector.Find<LE_LI_FilteredLogicList>();
			ListLine((WindowItem)LevelEditorScene.Get(list, "listPrefab"));
			Project.Create("Shop Station");
			scene.ShowLogic();
			var port = (A_Create_Space_Station)scene.AddAction<A_Create_Space_Station>().LogicRef;
			port.fleetName = "Port";
			port.Segments = new[] { eShip.station_A_capital, eShip.station_A_landing_hangar };
			// The farm station has no hangar, so no ship can dock there and the shop list leaves
			// it out.
			var farm = (A_Create_Space_Station)scene.AddAction<A_Create_Space_Station>().LogicRef;
			farm.fleetName = "Farm";
			farm.Segments = new[] { eShip.station_A_farm };
			LogicEditorNode node = scene.AddAction<ShopAddGroupShip>();
			var inspector = Inspect<LE_LI_ShopShip>(node);

			inspector.SelectStation();
			Assert.True(list.gameObject.activeSelf);
			string[] Lines() => list.GetComponentsInChildren<WindowItem>().Select(w => w.textMeshes[0].text).ToArray();
			Assert.Contains("Port", Lines());
			Assert.DoesNotContain("Farm", Lines());
			list.NextType(); // fleets only
			Assert.DoesNotContain("Port", Lines());
			list.NextType(); // space stations
			Assert.Equal(new[] { "Port" }, Lines());
			LevelEditorScene.Call(list, "Select", 0);
			Assert.Equal(port.GetID(), ((ShopAddGroupShip)node.LogicRef).Identifying);
			Assert.True(inspector.gameObject.activeSelf);
			Assert.Equal("Port", ((TextMesh)LevelEditorScene.Get(inspector, "shopNameTm")).text);

			list.Show(string.Empty, LE_LI_FilteredLogicList.SpaceWithJumpgates);
			list.NextType();
			// Stepping to the fifth type and then showing a four-type set sends the list back to
			// all units.
			list.NextType(); // jumpgates, the fifth type
			list.Show(string.Empty, LE_LI_FilteredLogicList.DefaultSpaceUnits); // four types: back to all units
			Assert.Contains("Port", Lines());
		}
		// the dialogue inspector starts with one empty page; pasted text fills its pages, Finish keeps it under the
		// node's text id (character mark and text), and the dialogue opens again with it.
		[Fact]
		public void DialogInspectorKeepsTheWrittenLines()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_Dialog), typeof(LE_LI_Empty));
			var inspector = LevelEditorInspector.Find<LE_LI_Dialog>();
			// The portrait and page prefabs get the sinks and the button the dialogue inspector
			// uses for its lines.
			var portrait = (WindowItem)LevelEditorScene.Get(inspector, "portraitPrefab"); // a line's portrait with its text sink
			portrait.gameObject.AddComponent<MultilineInputColliderSink>();
			portrait.objects[1].AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "ButtonEnabled" };
			portrait.objects[1].AddComponent<UI.Button>();
			portrait.objects[1].AddComponent<MUI_click_CallFunction_String>(); // edit the character
			((WindowItem)LevelEditorScene.Get(inspector, "linePrefab")).objects[1].AddComponent<MultilineInputColliderSinkSender>(); // a page
			foreach (string box in new[] { "questionCheckbox", "notificationCheckbox" })
				((Component)LevelEditorScene.Get(inspector, box)).gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = box };
			Project.Create("Story");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<A_Dialoque>();
			var dialog = (A_Dialoque)node.LogicRef;
			Inspect<LE_LI_Dialog>(node);
			Assert.Single(inspector.GetComponentsInChildren<MultilineInputColliderSinkSender>()); // one empty page
			GUIUtility.systemCopyBuffer = "Welcome, pilot.\nDock at the port.";
			inspector.PasteText(1);
			inspector.Finish();
			// The stored text is the character mark line followed by each line of text, every line
			// ending in "\n".
			Assert.Equal("#0\nWelcome, pilot.\nDock at the port.\n", LogicEditorDialogs.Get(dialog.textID));
			inspector.Hide();
			Inspect<LE_LI_Dialog>(node);
			Assert.Equal("Welcome, pilot.\nDock at the port.", inspector.GetComponentsInChildren<MultilineInputColliderSink>().Single().GetText());

			// Only exact "#Nova" mark lines are renamed. "#Nova_Two" only shares the prefix, and
			// "\#Nova" is escaped text.
			LogicEditorDialogs.Set("7", "#Nova_Two\nHi.\n#Nova\nSee \\#Nova there.\n"); // a renamed character: only its own marks change
			LevelEditorScene.Call(inspector, "AlterCharacterId", new DialogCharacter("#Nova"), "#Star");
			Assert.Equal("#Nova_Two\nHi.\n#Star\nSee \\#Nova there.\n", LogicEditorDialogs.Get("7"));
		}
		// the shop's ware inspector lists all 15 wares at 0; a ware's count goes up and never below 0 (its minus
		// button off at 0).
		[Fact]
		public void ShopWareInspectorCountsWaresFromZero()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_ShopWare), typeof(LE_LI_Empty));
			var inspector = LevelEditorInspector.Find<LE_LI_ShopWare>();
			GameObject minus = ((WindowItem)LevelEditorScene.Get(inspector, "prefab")).objects[0];
			minus.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = "ButtonEnabled" };
			minus.AddComponent<UI.Button>();
			Project.Create("Shop Wares");
			scene.ShowLogic();
			LogicEditorNode node = scene.AddAction<ShopAddGroupWare>();
			Inspect<LE_LI_ShopWare>(node);
			var shop = (ShopAddGroupWare)node.LogicRef;
			// The shop lists all 15 wares at count 0 from the start.
			Assert.Equal(15, shop.items.Count);
			Assert.All(shop.items, w => Assert.Equal(0, w.amount));

			// Sub at 0 leaves 0. Two Adds then give 2.
			inspector.Sub(2);
			Assert.Equal(0, shop.items[2].amount);
			inspector.Add(2);
			inspector.Add(2);
			Assert.Equal(2, shop.items[2].amount);
			var scroll = (MUI_ClippedScroll)LevelEditorScene.Get(inspector, "scroll");
			WindowItem line = scroll.container.transform.GetChild(2).GetComponent<WindowItem>();
			Assert.Equal("2", line.textMeshes[1].text);
			// The minus button is enabled on a line above 0 and disabled on a line at 0.
			Assert.Equal("ButtonEnabled", line.objects[0].GetComponent<Renderer>().sharedMaterial.name);
			Assert.Equal("ButtonDisabled", scroll.container.transform.GetChild(3).GetComponent<WindowItem>().objects[0].GetComponent<Renderer>().sharedMaterial.name);
		}
		// the player's ships: the last ship cannot be removed (an alert says so); the ship drawer offers no
		// unbought premium ship.
		[Fact]
		public void PlayerShipInspectorKeepsOneShipAndHidesPremium()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = EditorInspectorTests.SceneWith(typeof(LE_LI_PlayerShip), typeof(LE_LI_Fleet), typeof(LE_LI_Empty), typeof(LevelEditorFleetShipDrawer));
			Project.Create("Player Ships");
			scene.ShowLogic();
			LogicEditorNode node = EditorInspectorTests.NodeWith<PlayerAddGroupShip>();
			var inspector = Inspect<LE_LI_PlayerShip>(node);
			var ships = (PlayerAddGroupShip)node.LogicRef;
			var drawer = LevelEditorInspector.Find<LevelEditorFleetShipDrawer>();
			ePlayerShip first = ships.items.Single().ship;

			LevelEditorScene.Call(inspector, "Select", 0);
			// Removing the only ship is refused: the list keeps it and an alert opens.
			drawer.RemoveCurrent();
			Assert.Equal(first, ships.items.Single().ship);
			Assert.True(LevelEditorInspector.Find<LevelEditorAlert>().gameObject.activeSelf);

			// The first premium ship is found among the player ship values, read as eShip.
			eShip premium = Enum.GetValues(typeof(ePlayerShip)).Cast<eShip>().First(x => ShipsManager.GetPrefab(x).GetComponent<PremiumShip>() != null);
			LevelEditorScene.Call(inspector, "ShowAdd");
			// The premium ship is not offered, so Select adds the drawer's first ship as a second
			// item.
			drawer.SetCurrentShip(premium); // not offered: the drawer stays on its first ship
			drawer.Select();
			Assert.Equal(2, ships.items.Count);
			Assert.NotEqual((ePlayerShip)premium, ships.items[1].ship);
		}
}
}
