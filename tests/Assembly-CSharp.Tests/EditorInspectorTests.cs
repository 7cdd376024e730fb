using System;
using System.Linq;
using LevelEditor;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The level editor's map, menu, project windows and node inspectors.
	public class EditorInspectorTests
	{
		internal static LogicEditorNode NodeWith<T>() where T : LogicAction
		{
			// Throws when no node holds an action of type T.
			return LogicEditorManager.GetNodes().First(n => (n.node as ActionNode)?.action is T);
		}

		// The scene with more inspectors under the editor camera (LevelEditorInspector.Init finds them there).
		internal static LevelEditorScene SceneWith(params Type[] inspectors)
		{
			return LevelEditorScene.Build(more: s =>
			{
				EditorParts.MaterialStates(s.cameraObj.transform);
				// Added inactive under the inspectors object, where Init looks for them, then
				// filled with parts.
				Component[] added = inspectors.Select(t => LevelEditorScene.Go(t.Name, s.inspectors.transform, false).AddComponent(t)).ToArray();
				foreach (Component c in added) EditorParts.Fill(c, 0);
			});
		}

		// the editor scene builds the universe with a clickable star per system; a star click switches the map
		// to that system; the menu's tabs wait for a project, then open their windows.
		[Fact]
		public void StarClickSwitchesTheSystemAndMenuTabsOpenWindows()
		{
			TestWorld.Fresh();
			LevelEditorMenu menu = null;
			UI.RadioGroup tabs = null;
			LevelEditorScene scene = LevelEditorScene.Build(more: s =>
			{
				EditorParts.MaterialStates(s.cameraObj.transform); // awake before the menu
				menu = EditorParts.Menu(s, null, s.newProject, s.projectList, s.testingLoader);
				tabs = (UI.RadioGroup)LevelEditorScene.Get(menu, "btnGroup");
			});
			// The editor starts in S0.
			Assert.Equal("S0", Player.currentStarSystemID);
			StarSystem vega = SpaceMap.GetStarSystem("S2");
			Assert.True(vega.gameObject.activeInHierarchy);
			vega.gameObject.SendMessage("Click");
			Assert.Equal("S2", Player.currentStarSystemID);

			var logicTab = tabs.GetItem(tabs.FindItem("Logic"));
			// Tabs stay unclickable until a project exists.
			Assert.False(logicTab.GetComponent<Collider>().enabled); // no project yet
			tabs.GetItem(tabs.FindItem("Load")).Click();
			Assert.True(scene.projectList.gameObject.activeSelf);
			Project.Create("Menu Campaign");
			Assert.True(logicTab.GetComponent<Collider>().enabled);
			Assert.True(((GameObject)LevelEditorScene.Get(menu, "currentProjectView")).activeSelf);
			LevelEditorManager.SwitchUI(LevelEditorManager.UI.Logic);
			Assert.True(scene.logicUI.activeSelf);
			Assert.False(scene.menuUI.activeSelf);
		}

		// viewing a node opens the inspector of its action; the fleet inspector renames (an empty name refused),
		// steps the state and adds a ship; on closing, the change reaches the graph (saved with the project).
		[Fact]
		public void FleetInspectorEditsTheNodeAndSavesOnClose()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = SceneWith(typeof(LE_LI_Fleet), typeof(LE_LI_Empty), typeof(LevelEditorFleetShipDrawer));
			Project.Create("Fleet Inspector");
			scene.ShowLogic();
			LevelEditorGestureHandler.UserSelect(NodeWith<A_CreateFleet>());
			LogicEditorManager.ProcessNodeAction(LogicEditorManager.NodeOpenAction.View);
			var inspector = LevelEditorInspector.Find<LE_LI_Fleet>();
			Assert.True(inspector.gameObject.activeSelf);
			var fleet = (A_CreateFleet)NodeWith<A_CreateFleet>().LogicRef;

			var input = (MUI_InputText)LevelEditorScene.Get(inspector, "nameInput");
			// A name with ';' shows the validation mark and is not taken.
			input.OnTextChanged("Alfa;");
			Assert.True(((GameObject)LevelEditorScene.Get(inspector, "nameValidation")).activeSelf);
			input.OnTextChanged("Bravo");
			inspector.NextState();
			inspector.AddShip(eShip.corvette);
			// The frigate comes from the default node; NextState leaves the ships alone.
			Assert.Equal(new[] { eShip.frigate, eShip.corvette }, fleet.ships);

			// The hide button closes the inspector, and closing writes the edits back to the node.
			LevelEditorScene.Go("Hide", scene.root.transform).AddComponent<LevelEditorInspectorHide>().SendMessage("Click");
			Assert.False(inspector.gameObject.activeSelf);
			LogicEditorNode node = NodeWith<A_CreateFleet>();
			string title = ((TextMesh)LevelEditorScene.Get(node, "upperTitle")).text + ((TextMesh)LevelEditorScene.Get(node, "lowerTitle")).text;
			Assert.Contains("Bravo", title); // the node view renamed by AlterChange
		}

		// The click parameter of a tree line ("i|j|k"), as the new-node window gives its lines.
		static string TreeParam(UI.TreeViewItem root, object value)
		{
			// Depth-first search. It returns the index path, e.g. "2|0|3", or null when the value
			// is nowhere below root.
			for (int i = 0; i < root.items.Length; i++)
			{
				if (Equals(root.items[i].item, value)) return i.ToString();
				string sub = root.items[i].items == null ? null : TreeParam(root.items[i], value);
				if (sub != null) return i + "|" + sub;
			}
			return null;
		}

		// the new-node window lists the condition tree; Add without a choice does nothing; a chosen condition
		// becomes a node with its default settings.
		[Fact]
		public void NewNodeWindowAddsTheChosenCondition()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = SceneWith(typeof(LogicEditorNewNodeWindow));
			Project.Create("New Nodes");
			scene.ShowLogic();
			var window = LevelEditorInspector.Find<LogicEditorNewNodeWindow>();
			window.ShowCondition();
			window.Add();
			// Add without a choice leaves the project's 3 starting nodes.
			Assert.Equal(3, LogicEditorManager.GetNodes().Count);

			string param = TreeParam(NodeTypeListitem.ConditonTree.root, LogicCondition.eCondition.gold);
			// Selects each prefix in turn, e.g. "2", "2|0", "2|0|3", opening every branch down to
			// the item.
			foreach (string step in param.Split('|').Select((_, k) => string.Join("|", param.Split('|').Take(k + 1))))
				window.SelectItem(step);
			window.Add();
			LogicEditorNode added = LogicEditorManager.GetNodes().Last();
			Assert.Equal(LogicCondition.eCondition.gold, ((ConditionNode)added.node).condition.condition);
			Assert.False(window.gameObject.activeSelf);
		}

		// a node without its own inspector opens the empty one with the node's help; its error button comes up
		// when the node has errors, and a click shows them over the help.
		[Fact]
		public void NodeHelpAndErrorButtonsShowTheirBoxes()
		{
			TestWorld.Fresh();
			SimpleNodeErrorButton error = null;
			LevelEditorScene scene = LevelEditorScene.Build(more: s =>
			{
				GameObject go = LevelEditorScene.Go("LE_LI_Empty", s.inspectors.transform, false);
				EditorParts.Fill(go.AddComponent<LE_LI_Empty>(), 0);
				error = (SimpleNodeErrorButton)EditorParts.Fill(EditorParts.Button(typeof(SimpleNodeErrorButton), "Error", go.transform), 1);
				// The error button uses the help's background, so its box shows over the help.
				LevelEditorScene.Set(error, "windowBackground", LevelEditorScene.Get(LevelEditorScene.Get(go.GetComponent<LE_LI_Empty>(), "helper"), "windowBackground"));
			});
			Project.Create("Help");
			scene.ShowLogic();
			LogicEditorNode fleet = scene.AddAction<A_CreateFleet>(); // placed nowhere yet: an error of the node
			LevelEditorGestureHandler.UserSelect(fleet);
			LogicEditorManager.ProcessNodeAction(LogicEditorManager.NodeOpenAction.View);
			var inspector = LevelEditorInspector.Find<LE_LI_Empty>();
			SimpleNodeHelper helpBox = inspector.GetComponentsInChildren<SimpleNodeHelper>(true).Single();
			Assert.True(helpBox.IsVisible);
			Assert.Equal("Creates a fleet of ships at a location.", ((TextMesh)LevelEditorScene.Get(helpBox, "tm")).text);

			// The error button checks the node on a frame, so one frame must pass.
			EngineHost.RunFrames(1);
			Assert.True(error.gameObject.activeSelf);
			error.Click();
			SimpleNodeHelper errorBox = inspector.GetComponentsInChildren<SimpleNodeHelper>(true).Single(h => h != helpBox);
			Assert.True(errorBox.IsVisible); // over the help (the help button itself is hidden here)
			string errors = LogicManager.ValidateData(fleet);
			// Each error line gets "- ": "a\nb" shows as "- a\n- b".
			Assert.Equal("- " + errors.Replace("\n", "\n- "), ((TextMesh)LevelEditorScene.Get(errorBox, "tm")).text);
		}
	}
}
