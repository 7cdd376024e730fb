using System;
using UnityEngine;
using Xunit;
using static GameTests.MuiTests;

namespace GameTests
{
	// editor layout tools, gamepad navigation, controls help, HUD layout editor, old input model, small show/hide scripts.
	public class ControlsTests
	{
		// Enter clicks the nearest OK button; objects shown and hidden on enable/disable, after a delay, by a setup
		// or a saved key; children deleted at load.
		[Fact]
		public void OkKeyAndShowHideScripts()
		{
			TestWorld.Fresh();
			// The OK key must reach only the nearer button at z 1. The far one at z 5 would hide
			// this one, so near staying active proves it got no click.
			GameObject near = Button("OKNear", new Vector3(0, 0, 1));
			near.AddComponent<MUI_OKButton>();
			MUI_click_ShowHideObjects clicked = near.AddComponent<MUI_click_ShowHideObjects>();
			clicked.objectToShow = new[] { new GameObject("Shown") };
			// Hidden first, so only the click can show it.
			clicked.objectToShow[0].SetActive(false);
			clicked.objectToHide = new GameObject[0];
			GameObject far = Button("OKFar", new Vector3(0, 0, 5));
			far.AddComponent<MUI_OKButton>();
			far.AddComponent<MUI_click_ShowHideObjects>().objectToHide = new[] { near };
			EngineHost.RunFrames(1);
			InputHost.SetKey(KeyCode.Return, true);
			EngineHost.RunFrames(1);
			InputHost.SetKey(KeyCode.Return, false);
			Assert.True(clicked.objectToShow[0].activeSelf);	// only the front button got the click
			Assert.True(near.activeSelf);

			GameObject a = new GameObject("A"), b = new GameObject("B");
			// The null in toHide must be skipped. With onDisable set, b stays shown while the
			// object is enabled and is hidden when it is disabled.
			ShowHideOnEnableDisable onOff = Make<ShowHideOnEnableDisable>("OnOff", s => { s.onDisable = true; s.toShow = new[] { a }; s.toHide = new[] { b, null }; });
			Assert.True(b.activeSelf);
			onOff.gameObject.SetActive(false);
			Assert.False(b.activeSelf);

			GameObject late = new GameObject("Late");
			late.SetActive(false);
			// The null entry must be skipped. With delayLoops 2, the object is still hidden after
			// 2 frames and shown by 4.
			Make<DelayedActivateObject>("Delay", d => { d.objects = new[] { late, null }; d.delayLoops = 2; });
			EngineHost.RunFrames(2);
			Assert.False(late.activeSelf);
			EngineHost.RunFrames(2);
			Assert.True(late.activeSelf);

			GameObject variant = new GameObject("Variant"), other = new GameObject("Other");
			MUI_setup_ShowHide setup = Make<MUI_setup_ShowHide>("Setup", s => { s.objectToShow = new[] { variant }; s.objectToHide = new[] { other }; });
			EngineHost.RunFrames(1);
			Assert.False(other.activeSelf);
			setup.SendMessage("MUISetupHideAll", true);
			Assert.False(variant.activeSelf);

			// Saved before the scripts' first frame, so the check at start finds it.
			PlayerPrefs.SetInt("Offer3", 1);
			GameObject offer = Make<MUI_HideWhenKeyPresent>("Offer", h => { }).gameObject;
			GameObject offer2 = Make<MUI_HideWhenKeyPresent>("Offer2", h => h.keyID = "").gameObject;	// no key name: stays
			EngineHost.RunFrames(1);
			Assert.False(offer.activeSelf);
			Assert.True(offer2.activeSelf);

			GameObject variants = new GameObject("Variants");
			variants.SetActive(false);
			// The children are added while the parent is inactive, so nothing is deleted until it
			// is activated.
			Child(variants, "V1"); Child(variants, "V2");
			variants.AddComponent<DeleteRandomChildren>();
			variants.SetActive(true);
			EngineHost.RunFrames(1);
			Assert.Equal(1, variants.transform.childCount);	// one child, chosen at random, stays

			ShowPCMapIcon noIcon = Make<ShowPCMapIcon>("MapIcon", s => { });
			EngineHost.RunFrames(1);
			// A destroyed Unity object compares equal to null.
			Assert.True(noIcon == null);	// no icon to pulse: the script removes itself
		}

		// at run time the grid removes itself; drawn as the editor draws gizmos it snaps an object to its left guide,
		// and the button creator styles its parent button and label.
		[Fact]
		public void EditorGridSnapsAndButtonCreatorStyles()
		{
			TestWorld.Fresh();
			GameObject window = new GameObject("Window");
			// The window is 4 wide, so its left edge is at -2 in world space.
			window.transform.localScale = new Vector3(4, 2, 1);
			GameObject icon = Child(window, "Icon");
			icon.transform.position = new Vector3(1, 0.5f, 0);
			MUI_window_grid grid = Child(window, "Grid").AddComponent<MUI_window_grid>();
			grid.lines = new[] { new MUI_window_grid_line { alignTo = MUI_window_grid_line.eAlign.left, margin = 0.25f, alignObject = icon } };
			// Runs the editor's gizmo path by hand: the snapping happens there, not in a run-time
			// frame.
			grid.SendMessage("OnDrawGizmos");
			Assert.Equal(-1.75f, icon.transform.position.x, 3);	// -4/2 + 0.25
			Assert.Equal(0.5f, icon.transform.position.y, 3);
			Assert.Equal("X = -1.750", grid.lines[0].GetPosInfo());
			// One run-time frame is enough for the grid to destroy itself.
			EngineHost.RunFrames(1);
			Assert.True(grid == null);

			GameObject button = new GameObject("Button");
			button.AddComponent<MeshRenderer>();
			TextMesh label = Child(button, "Label").AddComponent<TextMesh>();
			MUI_button_creator creator = Child(button, "Creator").AddComponent<MUI_button_creator>();
			// A zero height leaves the y scale at 1, as the (3, 1, 1) check shows.
			creator.buttonSize = new Vector2(3, 0);
			creator.buttonMaterial = new Material { name = "ButtonBlue" };
			creator.textPosX = 0.5f;
			creator.textColor = Color.yellow;
			creator.UpdateInEditor();
			Assert.Equal(new Vector3(3, 1, 1), button.transform.localScale);
			Assert.Equal(0.5f, label.transform.localPosition.x);
			Assert.Equal(Color.yellow, label.color);
			Assert.Equal(33, label.fontSize);
		}

		// the controls help lists one line per help action (both directions of flying) with its key or mouse button
		// and goes back to the settings; with no pad the pad picture shows no button.
		[Fact]
		public void ControlsHelpListsActionsAndPadWindowHidesUnmappedButtons()
		{
			TestWorld.Fresh();
			// The controller input gets its frames before the window opens, so the help can read
			// the action list.
			ControllerInput.ForceCreate();
			EngineHost.RunFrames(3);
			GameObject settings = new GameObject("Settings");
			// Both roots stay inactive until every field is set, so the window's enable code sees
			// a complete setup.
			settings.SetActive(false);
			GameObject root = new GameObject("ControlsHelp");
			root.SetActive(false);
			GameObject line = Child(root, "Line");
			ControlsHelpLine hl = line.AddComponent<ControlsHelpLine>();
			hl.textNormal = Child(line, "Normal").AddComponent<TextMesh>();
			hl.textGlyph = Child(line, "Glyph").AddComponent<TextMesh>();
			hl.textGlyph.gameObject.AddComponent<MeshRenderer>();
			GameObject next = Child(root, "NextLine");
			// The gap from the line to NextLine sets the spacing: line k sits at -0.5·k, so with 5
			// lines the last is at -2.
			next.transform.position = new Vector3(0, -0.5f, 0);
			ControlsHelpWindow help = root.AddComponent<ControlsHelpWindow>();
			help.prefabLine = line;
			help.nextLine = next;
			help.backToSettings = settings;
			root.SetActive(true);
			Assert.Equal(1f, Time.timeScale);	// not in a mission: no pause
			ControlsHelpLine[] lines = root.GetComponentsInChildren<ControlsHelpLine>();
			Assert.Equal(ControllerInput.helpActions.Length - 1, lines.Length);	// the base camera axis is left out
			ControlsHelpLine flyUp = Array.Find(lines, l => l.action == ControllerInput.eAction.FlyVertical && l.actionDir != 0);
			Assert.NotNull(flyUp);
			Assert.All(Array.FindAll(lines, l => l.actionDir == 0), l => Assert.NotEqual("", l.textNormal.text));
			Assert.Equal("M", Array.Find(lines, l => l.action == ControllerInput.eAction.Map).textNormal.text);
			Assert.Equal(-0.5f * (lines.Length - 1), lines[lines.Length - 1].transform.position.y, 3);	// stacked at the line spacing
			root.SendMessage("OnClose");
			Assert.False(root.activeSelf);
			Assert.True(settings.activeSelf);

			// No pad is connected, so "A" has no mapping: its old text is cleared and the button
			// hidden.
			GameObject pad = new GameObject("Pad");
			ControlsPadButton a = Child(pad, "A").AddComponent<ControlsPadButton>();
			a.key = "A";
			a.text = Child(a.gameObject, "Text").AddComponent<TextMesh>();
			a.text.text = "old";
			pad.AddComponent<ControlsPadWindow>();
			EngineHost.RunFrames(1);
			Assert.Equal("", a.text.text);
			Assert.False(a.gameObject.activeSelf);
		}
	

		/// <summary>
		/// Only the common list gets items; the other lists are empty, not null.
		/// </summary>
		static IngameUICustomize Customize(GameObject[] items) => Make<IngameUICustomize>("Customize", c =>
		{
			c.moveableItemsCommon = items;
			c.moveableItemsRegular = new GameObject[0];
			c.moveableItemsBackMode = new GameObject[0];
			c.alignTextMeshes = new TextMesh[0];
		});

		// a HUD item dragged near another snaps to its column, is saved on closing the editor and restored next time,
		// unless the screen changed.
		[Fact]
		public void HudItemDraggedSnapsAndLayoutIsRestored()
		{
			TestWorld.Fresh();
			Camera cam = StartPointer().GetComponent<Camera>();
			// Screen points at depth 5: a press far off the centre, then a drag to the centre.
			Vector3 from = new Vector3(100, 100, 5), to = centre + new Vector3(0, 0, 5);
			Vector3 start = cam.ScreenToWorldPoint(from), end = cam.ScreenToWorldPoint(to);
			GameObject hud = new GameObject("HUD");
			GameObject fire = Quad("Fire", hud.transform, start, new Vector3(1, 1, 0.1f), "Fire");
			// Placed 0.05 right and 0.5 above the drop point. The dragged item takes its x and
			// keeps the drop y.
			GameObject rocket = Quad("Rocket", hud.transform, end + new Vector3(0.05f, 0.5f, 0), new Vector3(1, 1, 0.1f), "Rocket");
			// The null entry checks that empty slots are skipped.
			IngameUICustomize customize = Customize(new[] { fire, rocket, null });
			IngameUIEditor editor = Make<IngameUIEditor>("Editor", e =>
			{
				e.customize = customize;
				e.checkboxRegular = new GameObject("Regular").AddComponent<CloudSave_Checkbox>();
				e.checkboxBackMode = new GameObject("Back").AddComponent<CloudSave_Checkbox>();
			});
			Assert.True(IngameUIEditor.IsEditing());
			Assert.Equal(LayerMask.NameToLayer("UIEditor"), fire.layer);
			Press(from);
			Press(to);
			Release(to);
			Assert.Equal(end.x + 0.05f, fire.transform.position.x, 3);	// snapped under the rocket button
			Assert.Equal(end.y, fire.transform.position.y, 3);
			editor.gameObject.SetActive(false);
			Assert.Equal(LayerMask.NameToLayer("MUI"), fire.layer);
			// Closing the editor writes the layout; the saved string starts with "0;".
			Assert.StartsWith("0;", PlayerPrefs.GetString("UICustomizeSave"));

			// Moved away, so the next Customize can only put it back from the save.
			fire.transform.localPosition = start;
			Customize(new[] { fire, rocket, null });
			Assert.Equal(end.x + 0.05f, fire.transform.localPosition.x, 3);	// restored

			fire.transform.localPosition = start;
			// A checksum for different screen values makes the saved layout be ignored.
			PlayerPrefs.SetString("UICustomizeChecksum", "1;3;0;0;800;600;96");	// saved on another screen
			Customize(new[] { fire, rocket, null });
			Assert.Equal(start.x, fire.transform.localPosition.x, 3);
		}

		// the old input model sets the steering flags from keys and from the HUD buttons.
		[Fact]
		public void OldInputModelSetsSteeringFlags()
		{
			TestWorld.Fresh();
			ControllerInput.ForceCreate();
			EngineHost.RunFrames(4);
			GameObject ship = new GameObject("Ship");
			ShipSteeringInterface ssi = ship.AddComponent<ShipSteeringInterface>();
			IO_Controller io = Make<IO_Controller>("IO", c => { c.ssi = ssi; c.ingameUI = new GameObject("ingameUI"); });
			// The HUD button path, sent directly rather than by a click.
			Make<IO_MUI>("HUDButtons", m => m.ssi = ssi).SendMessage("OpenMap");
			InputHost.SetKey(KeyCode.Escape, true);
			EngineHost.RunFrames(1);
			InputHost.SetKey(KeyCode.Escape, false);
			Assert.True(ssi.openMenu);
			Assert.True(ssi.openMap);
			Assert.False(ssi.fireRocket);
			// Cleared, so the second check sees only what the second Escape press sets.
			ssi.Clear();
			io.ingameUI.SetActive(false);	// no game input while the HUD is hidden
			InputHost.SetKey(KeyCode.Escape, true);
			EngineHost.RunFrames(1);
			InputHost.SetKey(KeyCode.Escape, false);
			Assert.False(ssi.openMenu);
		}
	

		// in a mission the keyboard and mouse maps bring the keys to the ship: D turns it, the left mouse button
		// fires plasma, R launches a rocket, M opens the map.
		[Fact]
		public void KeysTurnAndFireTheMissionShip()
		{
			TestWorld.Fresh();
			FlightTests.MissionScene(0, eShip.P_interceptor_A);
			PlaneSteering ps = PlaneSteering.instance;
			Make<IO_Controller>("IO", c => { c.ssi = ps.ssi; c.ingameUI = ps.ingameUI; });
			EngineHost.RunFrames(150);	// steering is enabled 2 s into the mission
			PlaneBody pb = PlayerSquadron.GetPlaneBody();
			float heading = pb.heading;
			Cannon plasma = pb.weapons.GetFirstCannon(eCannonType.plasmaGun, false);
			int shots = plasma.GetAmmo(), rockets = pb.weapons.GetAmmoCount(true);
			// All three are held for 30 frames. Rockets still drop by one, so a held key fires
			// once per press.
			foreach (KeyCode key in new[] { KeyCode.D, KeyCode.Mouse0, KeyCode.R })
				InputHost.SetKey(key, true);
			EngineHost.RunFrames(30);
			Assert.True(Mathf.DeltaAngle(heading, pb.heading) > 5f);
			Assert.True(plasma.GetAmmo() < shots);
			Assert.Equal(rockets - 1, pb.weapons.GetAmmoCount(true));	// a rocket a key press
			InputHost.SetKey(KeyCode.M, true);
			EngineHost.RunFrames(1);
			Assert.True(ps.map.activeSelf);
		}

		// with no pad the window only takes focus; with a pad plugged in it selects its top control, framed, and
		// moves the selection down by the arrow key, only to a control of its own.
		[Fact]
		public void PadSelectsTopControlOfFocusWindow()
		{
			TestWorld.Fresh();
			ControllerInput.ForceCreate();
			EngineHost.RunFrames(4);
			GameObject root = new GameObject("Window");
			root.SetActive(false);
			root.transform.position = new Vector3(0, 0, 5);
			// Top sits above bottom, so the pad's first selection is top.
			GameObject top = Button("Top", new Vector3(0, 1, 5)), bottom = Button("Bottom", new Vector3(0, -1, 5));
			top.transform.parent = bottom.transform.parent = root.transform;
			top.AddComponent<ControllerSelectable>();
			bottom.AddComponent<ControllerSelectable>();
			ControllerSelectionWindow window = root.AddComponent<ControllerSelectionWindow>();
			root.SetActive(true);
			EngineHost.RunFrames(3);
			Assert.Same(window, ControllerSelectionWindow.GetFocusWindow());
			window.SelectObject(bottom);
			Assert.Null(window.GetSelectedObject());	// no pad: nothing is selected

			Rewired.Player.ControllerHelper pads = Rewired.ReInput.players.GetPlayer(0).controllers;
			MUI_Input.lastMUIClickTimeUnscaled = 0;	// no pointer click since this engine started (static, kept from other tests)
			// The player's controller list is shared by all tests, so the finally block removes
			// the added pad.
			pads.Joysticks.Add(new Rewired.Joystick(Guid.NewGuid(), 0));
			try
			{
				EngineHost.RunFrames(3);
				Assert.True(ControllerInput.HaveUIInputFromJoystick());
				Assert.Same(top, window.GetSelectedObject());
				InputHost.SetKey(KeyCode.DownArrow, true);	// the keyboard's UI map moves the selection too
				EngineHost.RunFrames(1);
				Assert.Same(bottom, window.GetSelectedObject());
				// The selection frame is spawned under the selected control.
				Assert.NotNull(bottom.transform.Find("Selection(Clone)"));
				window.SelectObject(new GameObject("Elsewhere"));	// not in this window: ignored
				Assert.Same(bottom, window.GetSelectedObject());
			}
			finally
			{
				pads.Joysticks.Clear();
			}
		}
	}
}
