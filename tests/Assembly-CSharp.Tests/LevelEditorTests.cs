using System.Linq;
using JSON;
using LevelEditor;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The level editor: projects, the logic graph, its saving, compiling and test-play.
	public class LevelEditorTests
	{
		/// <summary>
		/// First throws when no node holds an action of type T, so a test stops here rather than on
		/// a null later. Condition nodes are skipped because the `as` cast gives null for them.
		/// </summary>
		static LogicEditorNode NodeWith<T>() where T : LogicAction
		{
			return LogicEditorManager.GetNodes().First(n => (n.node as ActionNode)?.action is T);
		}

		/// <summary>
		/// One frame with the button held, then one with it released, so a full click spans two
		/// frames.
		/// </summary>
		static void Tap()
		{
			InputHost.SetMouseButton(0, true);
			EngineHost.RunFrames(1);
			InputHost.SetMouseButton(0, false);
			EngineHost.RunFrames(1);
		}

		// The start fleet and the player placed in a system of the shipped universe, as the location picker sets them.
		static void PlaceStartInUniverse()
		{
			var fleet = (A_CreateFleet)NodeWith<A_CreateFleet>().LogicRef;
			fleet.createAtLocation = "L1";
			((ILogicLocalizable)fleet).SystemID = 1;
			((A_SetPlayerPosition)NodeWith<A_SetPlayerPosition>().LogicRef).starSystemID = "S1";
			// Saves so that the placement is part of the project that test-play starts.
			LogicEditorManager.SaveAll();
		}

		/// <summary>
		/// The logic graph of the stored project ("ld", then "s"), printed as text so that two
		/// saves can be compared as strings.
		/// </summary>
		static string SavedLogic(string id)
		{
			return new JSONObject(ProjectUtility.GetProjectData(id)).GetField("ld").GetField("s").Print();
		}

		// nodes added and linked, saved with Ctrl+S, the project opened again gives the same graph,
		// and it compiles into runtime nodes (the condition tied to the start chain, the action after it).
		[Fact]
		public void EditedGraphIsSavedReopenedAndCompiled()
		{
			// Every test starts from Fresh, because the static editor managers used here would
			// otherwise keep the previous test's graph.
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Alpha Campaign");
			string id = Project.Current.ID;
			// A new project already holds three start nodes, among them the start fleet named
			// "Alfa".
			Assert.Equal(3, LogicEditorManager.GetNodes().Count);
			Assert.Equal("Alfa", ((A_CreateFleet)NodeWith<A_CreateFleet>().LogicRef).fleetName);

			scene.ShowLogic();
			LogicEditorNode gold = scene.AddCondition(LogicCondition.eCondition.gold, "100");
			LogicEditorNode finish = scene.AddAction<A_FinishCampaign>();
			// The chain is start, then the gold condition, then the finish action. The compile
			// step below expects the condition after the start node.
			LogicEditorManager.ConnectNodes(NodeWith<PlayerAddGroupShip>(), gold);
			LogicEditorManager.ConnectNodes(gold, finish);
			// Saved through the shortcut rather than SaveAll, so the key binding is covered too.
			LevelEditorScene.CtrlKey(KeyCode.S);
			string saved = SavedLogic(id);
			Assert.Contains("\"i\":17", saved);

			Project.Unload();
			Project.Load(id);
			// The 3 start nodes plus the 2 added ones make 5.
			Assert.Equal(5, LogicEditorManager.GetNodes().Count);
			// Saving the reloaded graph must print the same text, so loading and saving keep this
			// graph unchanged.
			Assert.Equal(saved, LogicEditorSerializer.Save(scene.drawer.GetNodes()).Print());

			var holder = new GameObject("Campaign");
			// Compiles the project's logic into LogicNode components under holder, and returns
			// true on success.
			Assert.True(LogicEditorSerializer.CreateLogic(Project.Current.campaignData.logicData, holder.transform));
			LogicNode[] logic = holder.GetComponentsInChildren<LogicNode>(true);
			LogicNode start = logic.Single(n => n.actions.Any(a => a is A_CreateFleet));
			LogicNode end = logic.Single(n => n.conditions.Any(c => c.condition == LogicCondition.eCondition.gold && c.id == "100"));
			// Only the start node is active at first. The gold node waits until the start node's
			// A_Node_Activate, which carries end.id, turns it on.
			Assert.True(start.isActive);
			Assert.False(end.isActive);
			Assert.Contains(end.actions, a => a is A_FinishCampaign);
			Assert.Contains(start.actions, a => a is A_Node_Activate activate && activate.id == end.id);
		}
	
		// A node left without an action is not saved, nor the link to it: the project opens again.
		[Fact]
		public void LinkToNodeWithoutActionIsNotSaved()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Empty Node");
			string id = Project.Current.ID;
			scene.ShowLogic();
			// The new action node is linked from the start chain but never given an action.
			scene.drawer.ConnectNodes(NodeWith<PlayerAddGroupShip>(), scene.manager.AddNode((int)LogicEditorNode.Type.Action), default(Color), isInitialization: true, skipLogicalConnection: false);
			LevelEditorScene.CtrlKey(KeyCode.S);
			Project.Unload();
			Project.Load(id);
			// Back to the 3 start nodes: the empty node and its link were both dropped.
			Assert.Equal(3, LogicEditorManager.GetNodes().Count);
		}

		// test-play from the editor starts the project as the current campaign (mission scene), its logic runs;
		// back in the editor the project is reloaded and the test state can be kept and picked again.
		[Fact]
		public void TestPlayRunsTheProjectAndKeepsTheTestState()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Test Play");
			PlaceStartInUniverse();
			string id = Project.Current.ID;
			string fleetId = ((A_CreateFleet)NodeWith<A_CreateFleet>().LogicRef).fleetID;

			scene.testingLoader.BeginTest(); // no kept test states: plays at once
			// The scene load spreads over frames, so this waits up to 120 frames for "mission"
			// instead of a fixed count.
			for (int i = 0; i < 120 && !EngineHost.SceneLoads.Contains("mission"); i++) EngineHost.RunFrames(1);
			Assert.True(Project.IsTesting);
			Assert.Equal(id, Campaign.CurrentId);
			Assert.Contains("mission", EngineHost.SceneLoads);

			// The mission scene is driven by hand here. The map is built, then one logic step lets
			// A_CreateFleet create the fleet.
			SpaceMap.BuildWorld();
			LogicManager.StepLogic();
			Assert.Equal("Alfa", FleetManager.GetFleetFromAllSystems(fleetId).GetMyName());
			Player.Save();
			// With the second argument true, the save goes under the test key of this project id.
			Assert.True(SaveWrapper.HasKey(Player.GetSaveKey(id, true)));

			UnityEngine.SceneManagement.SceneManager.LoadScene("LevelEditor"); // the pause menu's exit while testing
			EngineHost.RunFrames(1);
			// emptySaves: false keeps the save written during test-play, which the saver window
			// then offers to keep.
			scene = LevelEditorScene.Build(emptySaves: false);
			Assert.False(Project.IsTesting);
			Assert.Equal(id, Project.Current.ID);
			Assert.True(scene.testingSaver.gameObject.activeSelf);
			string shown = ((TextMesh)LevelEditorScene.Get(scene.testingSaver, "tmLocation")).text;
			Assert.DoesNotContain("!###!", shown);

			((MUI_InputText)LevelEditorScene.Get(scene.testingSaver, "input")).text = "first run";
			scene.testingSaver.SaveTestSession();
			// Keeping a state moves it. The test save key is removed, and one entry is stored in
			// PlayerPrefs under KEY plus the project id.
			Assert.False(SaveWrapper.HasKey(Player.GetSaveKey(id, true)));
			JSONObject kept = new JSONObject(PlayerPrefs.GetString(LevelEditorTestingSaver.KEY + id));
			Assert.Equal(1, kept.Count);

			scene.testingLoader.BeginTest(); // kept states are listed
			Assert.True(scene.testingLoader.gameObject.activeSelf);
			// Picking entry 0 writes it back to the test save key and starts testing again.
			scene.testingLoader.Select(0);
			Assert.True(SaveWrapper.HasKey(Player.GetSaveKey(id, true)));
			Assert.True(Project.IsTesting);
		}

		// Ctrl+Z takes back the last change, Ctrl+Y brings it again.
		[Fact]
		public void UndoAndRedoRestoreTheGraph()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Undo Campaign");
			scene.ShowLogic();
			// AddAction makes two undo versions, one for the node and one for its action.
			scene.AddAction<A_AddGold>();
			LevelEditorScene.CtrlKey(KeyCode.Y); // nothing to redo: the graph stays
			// 3 start nodes plus the added one.
			Assert.Equal(4, LogicEditorManager.GetNodes().Count);

			LevelEditorScene.CtrlKey(KeyCode.Z); // the action set, then the node added: two versions
			LevelEditorScene.CtrlKey(KeyCode.Z);
			Assert.Equal(3, LogicEditorManager.GetNodes().Count);
			LevelEditorScene.CtrlKey(KeyCode.Y);
			LevelEditorScene.CtrlKey(KeyCode.Y);
			Assert.Equal(4, LogicEditorManager.GetNodes().Count);
			Assert.NotNull(NodeWith<A_AddGold>());

			for (int i = 0; i < 3; i++) LevelEditorScene.CtrlKey(KeyCode.Z); // nothing older than the first version
			Assert.Equal(3, LogicEditorManager.GetNodes().Count);
		}

		// a group made from selected nodes, collapsed, and a note are kept with the project.
		[Fact]
		public void GroupsAndNotesAreSavedWithTheProject()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Group Campaign");
			string id = Project.Current.ID;
			scene.ShowLogic();

			// CreateGroup starts a selection, and the nodes picked before DoneSelection join the
			// group.
			scene.groups.CreateGroup();
			LevelEditorGestureHandler.UserSelect(NodeWith<A_CreateFleet>());
			scene.groups.DoneSelection();
			NodeGroup group = NodeWith<A_CreateFleet>().nodeGroup;
			Assert.NotNull(group);
			var menu = LevelEditorInspector.Find<LogicEditorGroupMenu>();
			menu.Show(group);
			((MUI_InputText)LevelEditorScene.Get(menu, "input")).text = "ab"; // too short: refused
			menu.Accept();
			Assert.True(((GameObject)LevelEditorScene.Get(menu, "validationError")).activeSelf);
			((MUI_InputText)LevelEditorScene.Get(menu, "input")).text = "Start";
			menu.Accept();
			menu.Show(group);
			menu.Collapse();
			Assert.True(group.collapsed);

			LogicEditorNoteNode note = LogicEditorManager.CreateEditorNote(new Vector3(10, 4));
			note.title = "Todo";
			note.desc = "Add a shop";
			// Stores the group's name, its collapsed state and the note with the project.
			LogicEditorManager.SaveAll();

			Project.Unload();
			Project.Load(id);
			NodeGroup loaded = NodeWith<A_CreateFleet>().nodeGroup;
			Assert.Equal("Start", loaded.groupName);
			Assert.True(loaded.collapsed);
			// A group loaded as collapsed hides its nodes.
			Assert.False(NodeWith<A_CreateFleet>().IsVisible);
			LogicEditorNoteNode loadedNote = LogicEditorManager.GetItems<LogicEditorNoteNode>().Single();
			Assert.Equal(("Todo", "Add a shop"), (loadedNote.title, loadedNote.desc));
		}

		// a node cloned (its action deep-copied) lands where the player taps next.
		[Fact]
		public void ClonedNodeCopiesItsAction()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Clone Campaign");
			scene.ShowLogic();
			LogicEditorNode source = NodeWith<A_CreateFleet>();
			LevelEditorGestureHandler.UserSelect(source);
			// Clone does not copy at once; the copy waits for a tap that gives its place.
			LogicEditorManager.ProcessNodeAction(LogicEditorManager.NodeOpenAction.Clone);
			Tap(); // the release of the Clone button itself
			// Still 3, because the first tap only released the button.
			Assert.Equal(3, LogicEditorManager.GetNodes().Count);
			Tap(); // the place of the copy

			Assert.Equal(4, LogicEditorManager.GetNodes().Count);
			var copies = LogicEditorManager.GetNodes().Where(n => n.LogicRef is A_CreateFleet).Select(n => (A_CreateFleet)n.LogicRef).ToArray();
			Assert.Equal(2, copies.Length);
			// The ship list is a separate list with equal contents, while fleetID gets a fresh id
			// so the two fleets do not share one.
			Assert.NotSame(copies[0].ships, copies[1].ships);
			Assert.Equal(copies[0].ships, copies[1].ships);
			Assert.NotEqual(copies[0].fleetID, copies[1].fleetID);
		}
	
		// the new-project window refuses an empty or taken name, makes a user project, or a built-in one with the next free id.
		[Fact]
		public void NewProjectWindowChecksTheNameAndCreates()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			var input = (MUI_InputText)LevelEditorScene.Get(scene.newProject, "inputName");
			var label = (TextMesh)LevelEditorScene.Get(scene.newProject, "validationLabel");
			scene.newProject.Show();

			// A name of only spaces counts as empty.
			input.text = "  ";
			scene.newProject.Create();
			Assert.True(label.gameObject.activeSelf);
			Assert.Null(Project.Current);

			input.text = "Mars Run";
			scene.newProject.Create();
			Assert.Equal("Mars Run", Project.Current.Name);
			// A new project is Social unless SetStandardCampaign(true) was called.
			Assert.Equal(Campaign.Type.Social, Project.Current.campaignData.type);
			Assert.Equal("", input.text);

			input.text = "Mars Run";
			scene.newProject.Create();
			Assert.True(label.gameObject.activeSelf);
			// The taken name is refused. GetList counts only own projects, so there is still one.
			Assert.Single(Project.GetList());

			scene.newProject.SetStandardCampaign(true);
			input.text = "Inner Worlds";
			scene.newProject.Create();
			Assert.Equal(Campaign.Type.Standard, Project.Current.campaignData.type);
			Assert.Equal("3", Project.Current.ID); // LOGIC/Campaigns holds campaign 2
		}

		// the list shows the built-in and own projects with their status, opens one and deletes one after the question.
		[Fact]
		public void ProjectListOpensAndDeletesProjects()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			EconomyWorld.DialogueBox();
			Project.Create("First");
			string first = Project.Current.ID;
			Project.Create("Second");
			Project.Unload();

			scene.projectList.Show();
			var container = ((MUI_ClippedScroll)LevelEditorScene.Get(scene.projectList, "scroll")).container.transform;
			WindowItem[] lines = container.GetComponentsInChildren<WindowItem>(true);
			// Two own projects and one built-in project.
			Assert.Equal(3, lines.Length);
			Assert.Contains(lines, l => l.textMeshes[0].text == "First");
			Assert.False(lines.Single(l => l.textMeshes[0].text != "First" && l.textMeshes[0].text != "Second").objects[3].activeSelf); // built-in: no delete

			// Select and OnDelete take the index in the window's "projects" list, not the project
			// id.
			int idx = System.Array.IndexOf(((System.Collections.Generic.List<string>)LevelEditorScene.Get(scene.projectList, "projects")).ToArray(), first);
			scene.projectList.Select(idx);
			Assert.Equal("First", Project.Current.Name);
			// Opening a project records its "LEP<id>_LastOpen" key.
			Assert.True(SaveWrapper.HasKey("LEP" + first + "_LastOpen"));

			scene.projectList.OnDelete(idx);
			EngineHost.RunFrames(1);
			// Delete first asks a question. result = true answers yes, and the frames after Close
			// let the answer take effect.
			Dialogue.result = true;
			Dialogue.Close();
			EngineHost.RunFrames(2);
			Assert.Null(Project.Current);
			Assert.DoesNotContain(first, Project.GetList());
			// The project's data key "LEP" plus id is gone as well.
			Assert.False(SaveWrapper.HasKey("LEP" + first));
		}

		// without a cloud login publishing is refused; the export goes to the clipboard and imports as a new project;
		// an edited export is refused.
		[Fact]
		public void PublishNeedsLoginAndExportImportsOnlyUnchanged()
		{
			TestWorld.Fresh();
			// There is no cloud user or session, so publishing must be refused.
			CloudSave_UserSession.clearUserAndSession();
			LevelEditorScene scene = LevelEditorScene.Build();
			EconomyWorld.DialogueBox();
			Project.Create("Export Me");
			string id = Project.Current.ID;

			scene.publish.Show();
			Assert.True(Dialogue.IsVisible());
			Dialogue.Close();
			LevelEditorScene.Call(scene.publish, "OnPublish");
			Assert.True(Dialogue.IsVisible());
			Dialogue.Close();
			// A refused publish leaves the campaign not ready.
			Assert.False(Project.Current.campaignData.ready);

			LevelEditorScene.Call(scene.publish, "OnExport");
			Dialogue.Close();
			string exported = GUIUtility.systemCopyBuffer;
			Assert.StartsWith("<BEGIN_CAMPAIGN", exported);

			// The export is edited: newlines removed and one character inserted after the first
			// '#'. The import must refuse it, and the list stays at one.
			GUIUtility.systemCopyBuffer = exported.Replace("\n", "").Insert(exported.IndexOf('#') + 10, "A");
			LevelEditorScene.Call(scene.publish, "OnImport");
			Assert.Single(Project.GetList());
			Dialogue.Close();

			GUIUtility.systemCopyBuffer = exported;
			LevelEditorScene.Call(scene.publish, "OnImport");
			// An unchanged export imports as a new project with a new id, the same name and the 3
			// start nodes.
			Assert.Equal(2, Project.GetList().Length);
			Assert.NotEqual(id, Project.Current.ID);
			Assert.Equal("Export Me", Project.Current.Name);
			Assert.Equal(3, LogicEditorManager.GetNodes().Count);
		}

		// a condition on a fleet is fine after the node that creates the fleet, missing its content on a path without it.
		[Fact]
		public void PathCheckFindsTheFleetBeforeTheCondition()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Paths");
			LogicEditorNode fleetNode = scene.AddAction<A_CreateFleet>();
			LogicEditorManager.ConnectNodes(NodeWith<PlayerAddGroupShip>(), fleetNode);
			string fleetId = ((A_CreateFleet)fleetNode.LogicRef).fleetID;
			Assert.Equal("F1", fleetId); // "F" + the next id after the start fleet F0

			LogicEditorNode after = scene.AddCondition(LogicCondition.eCondition.fleetAlive, fleetId);
			LogicEditorManager.ConnectNodes(fleetNode, after);
			LogicEditorNode other = scene.AddCondition(LogicCondition.eCondition.gold, "10");
			LogicEditorNode loose = scene.AddCondition(LogicCondition.eCondition.fleetAlive, fleetId);
			LogicEditorManager.ConnectNodes(other, loose);

			// The fleet condition reached after the node that creates the fleet is OK. The one
			// reached only from the unlinked gold condition misses that content.
			Assert.Equal(PathValidator.Attribute.OK, PathValidator.Validate(after.node, fleetNode.node));
			Assert.Equal(PathValidator.Attribute.MissingContent, PathValidator.Validate(loose.node, fleetNode.node));
		}

		// links keep the rules: no node to itself, no double link, one action after an action.
		[Fact]
		public void LinksFollowTheRules()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			EconomyWorld.DialogueBox();
			Project.Create("Links");
			scene.ShowLogic();
			LogicEditorNode gold = scene.AddAction<A_AddGold>();
			LogicEditorNode score = scene.AddAction<A_Add_Score>();
			var alert = LevelEditorInspector.Find<LevelEditorAlert>();

			// A link from a node to itself is refused and gives null.
			Assert.Null(LogicEditorManager.ConnectNodes(gold, gold));
			Assert.NotNull(LogicEditorManager.ConnectNodes(gold, score));
			// Linking the same pair a second time is refused as well.
			Assert.Null(LogicEditorManager.ConnectNodes(gold, score));
			// A second action after an action is refused: the alert shows and gold keeps its
			// single next node.
			Assert.Null(LogicEditorManager.ConnectNodes(gold, scene.AddAction<A_RepairAll>()));
			Assert.True(alert.gameObject.activeSelf);
			Assert.Single(gold.node.next);
		}
	
		// the campaign's nation config (everyone against the pirates) is saved with the graph and compiled into the start relations.
		[Fact]
		public void NationConfigIsCompiledIntoStartRelations()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			Project.Create("Nations");
			// The defaults of a new project: concordia against pirates, but not against the
			// syndicate.
			Assert.True(LogicEditorNationConfig.AreEnemies(eNation.concordia, eNation.pirates));
			Assert.False(LogicEditorNationConfig.AreEnemies(eNation.concordia, eNation.syndicate));
			string id = Project.Current.ID;

			var holder = new GameObject("Campaign");
			// Compiled from the saved project JSON, so the nation config must be part of the saved
			// graph.
			LogicEditorSerializer.CreateLogic(new JSONObject(ProjectUtility.GetProjectData(id)).GetField("ld").GetField("s"), holder.transform);
			LogicNode nations = holder.GetComponentsInChildren<LogicNode>(true).Single(n => n.id == -1000);
			Assert.True(nations.isActive);
			Assert.Contains(nations.actions, a => a is A_Set_Relation r && r.enemy && (r.nationA, r.nationB) == (eNation.concordia, eNation.pirates));
			Assert.Contains(nations.actions, a => a is A_Set_Relation r && !r.enemy && (r.nationA, r.nationB) == (eNation.syndicate, eNation.concordia));
		}
	}
}
