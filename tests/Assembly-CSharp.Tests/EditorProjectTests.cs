using JSON;
using LevelEditor;
using SpaceCommander.GameServer;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The level editor's project windows: overview and intro, publishing, translations, nations, characters.
	public class EditorProjectTests
	{
		/// <summary>
		/// Reads a member by name through LevelEditorScene.Get; the cast throws
		/// InvalidCastException if the member holds a value of another type.
		/// </summary>
		static T Field<T>(object o, string name) => (T)LevelEditorScene.Get(o, name);

		// A shown text without the breaks its text area put in.
		static string Plain(TextMesh t) => t.text.Replace("\n", "").Replace(" ", "");

		/// <summary>
		/// Parses the project as stored rather than reading the in-memory Project, so the asserts
		/// check what was actually written.
		/// </summary>
		static JSONObject SavedData(string id) => new JSONObject(ProjectUtility.GetProjectData(id)).GetField("ld");

		// the status line names the project in development; the overview (menu tab) refuses a tagline with a bad word
		// and saves a clean one; the intro window adds pages (up to ten), drops empty ones on Apply and saves them.
		[Fact]
		public void OverviewAndIntroSaveTaglineAndPages()
		{
			TestWorld.Fresh();
			LevelEditorProjectOverview overview = null;
			LevelEditorIntroWindow intro = null;
			LevelEditorProjectStatus status = null;
			LevelEditorScene.Build(more: s =>
			{
				EditorParts.MaterialStates(s.cameraObj.transform);
				overview = EditorParts.Add<LevelEditorProjectOverview>(s.menuUI.transform);
				Field<MUI_Checkbox>(overview, "cbLeaderboard").gameObject.AddComponent<MeshRenderer>();
				foreach (string f in new[] { "nameField", "taglineField", "introField", "introField2" })
					Field<TextMesh>(overview, f).gameObject.AddComponent<MUI_cut_TextArea>();
				intro = EditorParts.Add<LevelEditorIntroWindow>(s.menuUI.transform);
				var prefab = Field<WindowItem>(intro, "prefab");
				prefab.objects[0].AddComponent<MUI_MultilineInputText>();
				// The prefab itself sits in the scroll container as child 0, so the pages start at
				// child 1.
				prefab.transform.SetParent(Field<MUI_ClippedScroll>(intro, "scroll").container.transform, false);
				status = EditorParts.Add<LevelEditorProjectStatus>(s.menuUI.transform);
				// Registers the overview with the menu, so that OpenWindow(Overview) has a window
				// to open.
				EditorParts.Menu(s, overview);
			});
			Project.Create("Overview");
			string id = Project.Current.ID;
			LevelEditorMenu.OpenWindow(LevelEditorMenu.WindowType.Overview);
			Assert.True(overview.gameObject.activeSelf);
			status.gameObject.SetActive(true);
			Assert.Equal("Overview", Plain(Field<TextMesh>(status, "projectLabel")));
			// This reads "In development"; Plain removes the space.
			Assert.Equal("Indevelopment", Plain(Field<TextMesh>(status, "projectStatus")));
			var tagline = Field<MUI_MultilineInputText>(overview, "inputTagline");
			var tagError = Field<TextMesh>(overview, "tagValidationLabel");

			tagline.text = "what a shit campaign";
			overview.UpdateTagline();
			Assert.True(tagError.gameObject.activeSelf);
			// A refused tagline is not stored at all, so the project's tagline stays empty.
			Assert.Equal("", Project.Current.Tagline);
			// The surrounding spaces are trimmed before the tagline is saved.
			tagline.text = " Far out in space ";
			overview.UpdateTagline();
			Assert.False(tagError.gameObject.activeSelf);
			Assert.Equal("Far out in space", Project.Current.Tagline);

			intro.Show();
			Transform pages = Field<MUI_ClippedScroll>(intro, "scroll").container.transform;
			pages.GetChild(1).GetComponent<WindowItem>().objects[0].GetComponent<MUI_MultilineInputText>().text = "Page one";
			// Show starts with one page, and nine more make ten. At ten pages the Add button
			// hides.
			for (int i = 0; i < 9; i++) intro.AddPage();
			Assert.False(Field<GameObject>(intro, "btnAdd").activeSelf); // ten pages at most
			intro.RemovePage(3);
			pages.GetChild(2).GetComponent<WindowItem>().objects[0].GetComponent<MUI_MultilineInputText>().text = "Page two";
			// Apply drops the empty pages, so only the two filled ones remain, in their order.
			intro.Apply();
			Assert.Equal(new[] { "Page one", "Page two" }, Project.Current.campaignData.intro);
			// Reloading from storage shows that both the intro pages and the tagline survived the
			// save.
			Project.Load(id);
			Assert.Equal(new[] { "Page one", "Page two" }, Project.Current.campaignData.intro);
			Assert.Equal("Far out in space", Project.Current.Tagline);
		}

		// after a cloud login on the game server, a project without a tagline cannot be published (its error is
		// shown); with a tagline the Publish click saves it as published, and Unpublish takes it back.
		[Fact]
		public void PublishAfterLoginNeedsATagline()
		{
			CloudSave_Screen cloud = CloudTests.CloudScene();
			using GameServer server = TestServer.Start();
			Assert.True(CloudTests.Login(cloud, true, "maker@example.com", "secret1").GetResult());
			LevelEditorScene scene = LevelEditorScene.Build();
			EconomyWorld.DialogueBox();
			Project.Create("Published");
			string id = Project.Current.ID;
			scene.publish.Show();
			// Show checks the login and ban state first. A dialogue here would mean that check
			// failed.
			Assert.False(Dialogue.IsVisible()); // logged in, not banned
			// With no tagline, the errors button takes the place of Publish.
			Assert.True(Field<GameObject>(scene.publish, "showErrorsButton").activeSelf);
			Assert.False(Field<GameObject>(scene.publish, "buttonPublish").activeSelf);
			LevelEditorScene.Call(scene.publish, "OnShowErrors");
			Assert.True(Dialogue.IsVisible());
			Dialogue.Close();

			Project.Current.campaignData.tagline = "Far out";
			Project.Current.Save(false);
			// The buttons only follow the new tagline after Repaint; the window keeps the state it
			// had from Show.
			scene.publish.Repaint();
			Assert.False(Field<GameObject>(scene.publish, "showErrorsButton").activeSelf);
			Assert.True(Field<GameObject>(scene.publish, "buttonPublish").activeSelf);
			LevelEditorScene.Call(scene.publish, "OnPublish");
			// The stored data is read, so the published flag is known to have been saved, not just
			// set in memory.
			Assert.True(SavedData(id).GetField("r").b);
			Assert.True(Field<GameObject>(scene.publish, "buttonUnpublish").activeSelf);

			// Unpublish asks first. The dialogue gets one frame to open, result true before Close
			// counts as yes, and two more frames let the change apply.
			LevelEditorScene.Call(scene.publish, "OnUnpublish");
			EngineHost.RunFrames(1);
			Dialogue.result = true;
			Dialogue.Close();
			EngineHost.RunFrames(2);
			Assert.False(Project.Current.campaignData.ready);
		}

		// the base language exported as "//LANGUAGE=EN" text, changed and imported as "de", becomes a translation
		// saved with the project; an unknown language code is refused; the translation can be deleted.
		[Fact]
		public void TranslationImportedFromTheClipboardIsSaved()
		{
			TestWorld.Fresh();
			LevelEditorScene scene = LevelEditorScene.Build();
			EconomyWorld.DialogueBox();
			Project.Create("Lost Colony");
			string id = Project.Current.ID;
			scene.publish.Show();
			// Close the dialogue Show leaves open without a login, so each later Close matches the
			// dialogue of its own step.
			Dialogue.Close();

			// Export puts the base language on the system clipboard and shows a dialogue.
			LevelEditorScene.Call(scene.publish, "OnExportLanguage");
			Dialogue.Close();
			string exported = GUIUtility.systemCopyBuffer;
			Assert.Contains("//LANGUAGE=EN", exported);
			Assert.Contains("=Lost Colony", exported);

			// An unknown code must be refused, leaving no localization stored for it.
			GUIUtility.systemCopyBuffer = exported.Replace("//LANGUAGE=EN", "//LANGUAGE=QQ");
			LevelEditorScene.Call(scene.publish, "OnImportLanguage");
			Dialogue.Close();
			Assert.False(SocialCampaignLocalization.HaveLocalization("QQ"));

			// Both the header and the title line change; the title is then stored under the key
			// "Title_DE".
			GUIUtility.systemCopyBuffer = exported.Replace("//LANGUAGE=EN", "//LANGUAGE=DE").Replace("=Lost Colony", "=Verlorene Kolonie");
			LevelEditorScene.Call(scene.publish, "OnImportLanguage");
			Dialogue.Close();
			Assert.Equal(new[] { "DE" }, SocialCampaignLocalization.GetLanguages(false));
			Assert.Equal("Verlorene Kolonie", SavedData(id).GetField("loc").GetField("Title_DE").str);
			Assert.True(Field<TextMesh[]>(scene.publish, "translationsNames")[0].gameObject.activeSelf);

			// 0 is the row of the only translation.
			LevelEditorScene.Call(scene.publish, "OnDeleteTranslation", 0);
			Assert.Empty(SocialCampaignLocalization.GetLanguages(false));
			// Deleting removes the key from the stored data too, not only from the list.
			Assert.Null(SavedData(id).GetField("loc").GetField("Title_DE"));
		}

		// the nations window (menu tab) turns a nation off and on and renames it (a too short name refused); a nation a node
		// uses cannot be turned off (the usage box comes up); on closing, the setup is saved and comes back with the project.
		[Fact]
		public void NationWindowEnablesRenamesAndKeepsUsedNations()
		{
			TestWorld.Fresh();
			LogicEditorNationSetupWindow window = null;
			LevelEditorScene scene = LevelEditorScene.Build(more: s =>
			{
				EditorParts.MaterialStates(s.cameraObj.transform);
				window = EditorParts.Add<LogicEditorNationSetupWindow>(s.menuUI.transform);
				WindowItem line = LevelEditorScene.ListItem("Nation", window.transform, 1, 2);
				line.gameObject.AddComponent<MeshRenderer>();
				foreach (GameObject part in new[] { line.gameObject, line.objects[1] })
				{
					if (!part.GetComponent<MeshRenderer>()) part.AddComponent<MeshRenderer>();
					var button = part.AddComponent<UI.Button>();
					LevelEditorScene.Set(button, "materialEnabled", new Material { name = "ButtonEnabled" });
					LevelEditorScene.Set(button, "materialDisabled", new Material { name = "ButtonDisabled" });
				}
				line.objects[0].AddComponent<MeshRenderer>();
				line.objects[0].AddComponent<MUI_Checkbox>();
				// The hand-built line becomes the prefab that the window clones for each nation.
				LevelEditorScene.Set(window, "prefab", line);
				EditorParts.Menu(s, null, null, null, null, null, null, window);
			});
			Project.Create("Nations");
			string id = Project.Current.ID;
			LevelEditorMenu.OpenWindow(LevelEditorMenu.WindowType.Nations);
			Transform lines = Field<MUI_ClippedScroll>(window, "scroll").container.transform;
			// Unlike the intro window, the prefab is not a child here: child i is the line of
			// nation i.
			Assert.Equal(13, lines.childCount);
			// PrefetchNation sets the state that the next ToggleNation applies: false turns the
			// nation off, true turns it on.
			window.PrefetchNation(false);
			window.ToggleNation((int)eNation.union);
			Assert.False(Nations.Exist(eNation.union));
			window.PrefetchNation(true);
			window.ToggleNation((int)eNation.union);
			Assert.True(Nations.Exist(eNation.union));
			window.Select((int)eNation.union);
			var input = Field<MUI_InputText>(window, "input");
			// A two-letter name is refused; "Free Union" below is accepted.
			input.text = "Un";
			window.ApplyName();
			Assert.True(Field<TextMesh>(window, "validationLabel").gameObject.activeSelf);
			input.text = "Free Union";
			window.ApplyName();
			Assert.Equal("Free Union", lines.GetChild((int)eNation.union).GetComponent<WindowItem>().textMeshes[0].text);

			// A node that sets a fleet's nation puts union in use, so turning it off must bring up
			// the usage box and leave it on.
			var fleetNation = (A_SetFleetNation)scene.AddAction<A_SetFleetNation>().LogicRef;
			fleetNation.nation = eNation.union;
			window.PrefetchNation(false);
			window.ToggleNation((int)eNation.union);
			Assert.True(Field<GameObject>(window, "wndNationUsageInfo").activeSelf);
			Assert.True(Nations.Exist(eNation.union));

			// Hide saves the setup. Load then restores both the enabled state and the new name.
			window.Hide();
			Project.Load(id);
			Assert.True(Nations.Exist(eNation.union));
			Assert.Equal("Free Union", LogicEditorNationConfig.names[(int)eNation.union]);
		}

		// a new face is made and stepped through its parts; a name too short or taken is refused; the confirmed
		// character is in the custom list and is saved with the project ("id|face|name").
		[Fact]
		public void CreatedCharacterIsSavedWithTheProject()
		{
			TestWorld.Fresh();
			CreateCharacterWindow window = null;
			LevelEditorScene.Build(more: s =>
			{
				window = EditorParts.Add<CreateCharacterWindow>(s.menuUI.transform);
				// These two patterns fix which face parts the Next and Prev steps walk through;
				// the expected face id depends on them.
				LevelEditorScene.Set(window, "validPatterns", new[]
				{
					"[B]_B[A]_M[A-F]_N[A-E]_E[A-H]_A[A-D]_H[A-J]_C[A-H]",
					"[C]_B[A]_M[A-H]_N[A-F]_E[A-H]_A[A-D]_H[A-L]_C[A-L]",
				});
			});
			Project.Create("Faces");
			string id = Project.Current.ID;
			window.gameObject.SetActive(true);
			DialogCharacter dc = window.Create("#12345");
			LevelEditorScene.Call(window, "Next", 3);
			LevelEditorScene.Call(window, "Next", 3);
			LevelEditorScene.Call(window, "Prev", 2);
			Assert.Equal("BAFCAAAA", dc.materialID);
			window.SetNameFromID("");

			var input = Field<MUI_InputText>(window, "input");
			var error = Field<TextMesh>(window, "tmValidation").gameObject;
			// Each refused name shows the error and leaves the window open.
			foreach (string refused in new[] { "Ann", "MILITARY GUY", "A name that is far too long here" })
			{
				input.text = refused;
				window.Confirm();
				Assert.True(error.activeSelf);
				Assert.True(window.gameObject.activeSelf);
			}
			input.text = "Captain Nova";
			window.Confirm();
			Assert.False(window.gameObject.activeSelf);
			// The id is "#" plus the name with spaces turned to underscores: "Captain Nova" gives
			// "#Captain_Nova".
			Assert.Same(dc, DialogCharacterList.Get("#Captain_Nova"));

			Project.Current.Save(false);
			// Only the id and face are checked; the name follows the second bar.
			Assert.StartsWith("#Captain_Nova|BAFCAAAA|", SavedData(id).GetField("ch").str);
			Project.Load(id);
			Assert.Equal("BAFCAAAA", DialogCharacterList.Get("#Captain_Nova").materialID);
		}
	}
}
