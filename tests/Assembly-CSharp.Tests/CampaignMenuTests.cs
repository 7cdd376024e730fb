using System;
using System.Reflection;
using UI;
using UnityEngine;
using Xunit;

namespace GameTests
{
	// The campaign menu: campaign list, campaign details and the campaign intro.
	public class CampaignMenuTests
	{
		// The menu scene's parts: the list, its line prefab and the details window, fields set as the scene sets them.
		sealed class Menu
		{
			/// <summary>
			/// Each field is set by BuildMenu before the menu object is activated.
			/// </summary>
			public CampaignList list;
			public CampaignDetails details;
			public MainMenu main;
			public WindowItem prefab;
			public Transform container;

			/// <summary>
			/// The i-th line the list has cloned into the scroll container.
			/// </summary>
			public WindowItem Line(int i) => container.GetChild(i).GetComponent<WindowItem>();
			public TextMesh Text(string field) => (TextMesh)Get(details, field);
			public GameObject Obj(object owner, string field) => (GameObject)Get(owner, field);
		}

		/// <summary>
		/// Reflection reaches private fields; a wrong field name makes GetField return null and the
		/// call throws.
		/// </summary>
		static object Get(object owner, string field) =>
			owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

		// A call the scene's button makes on the (then hidden) list, as a persistent listener does.
		static void Call(object owner, string method) =>
			owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(owner, null);

		static void Set(object owner, string field, object value) =>
			owner.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(owner, value);

		// Every still empty GameObject, TextMesh or Material field of the component gets its own object.
		static void Fill(Component c)
		{
			// Public and private instance fields alike, since the scene sets both.
			foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				// Fields already set are left alone, and so are those of Window and MonoBehaviour,
				// so only the component's own references are filled.
				if (f.GetValue(c) != null || f.DeclaringType == typeof(Window) || f.DeclaringType == typeof(MonoBehaviour))
					continue;
				if (f.FieldType == typeof(GameObject))
					f.SetValue(c, new GameObject(f.Name, typeof(MeshRenderer)));
				else if (f.FieldType == typeof(TextMesh))
					f.SetValue(c, Label(f.Name, c.transform));
				else if (f.FieldType == typeof(Material))
					f.SetValue(c, new Material { name = f.Name });
			}
		}

		static TextMesh Label(string name, Transform parent)
		{
			GameObject go = new GameObject(name, typeof(MeshRenderer));
			go.transform.parent = parent;
			TextMesh text = go.AddComponent<TextMesh>();
			go.AddComponent<MUI_setup_TextArea>();
			go.AddComponent<MUI_setup_LineBreak>().wantedWidth = 100; // one line in these tests
			return text;
		}

		// A button of the scene: a click on it calls the function on the target object.
		static GameObject Button(string name, GameObject target, string function)
		{
			GameObject go = new GameObject(name, typeof(MeshRenderer));
			var click = go.AddComponent<MUI_click_CallFunction>();
			click.objectToCall = target;
			click.functionToCall = function;
			return go;
		}

		/// <summary>
		/// One frame more than the seconds cover, since the cast drops the fraction; at a FrameTime
		/// of 1/60, 0.5 s gives 30 + 1 = 31 frames.
		/// </summary>
		static void RunSeconds(float seconds) => EngineHost.RunFrames((int)(seconds / EngineHost.FrameTime) + 1);

		// What the engine logs as errors and exceptions while the action runs (the stand-in writes them to the error console).
		static string ErrorsOf(Action action)
		{
			var errors = new System.IO.StringWriter();
			System.IO.TextWriter console = Console.Error;
			// The error console is swapped for a buffer and restored in finally, so a throwing
			// action cannot leave it redirected for later tests.
			Console.SetError(errors);
			try { action(); }
			finally { Console.SetError(console); }
			return errors.ToString();
		}

		static void Answer(bool yes)
		{
			// Two frames let the question box open before the answer is set.
			EngineHost.RunFrames(2);
			Assert.True(Dialogue.IsVisible());
			Dialogue.result = yes;
			Dialogue.Close();
			// Three frames let the menu act on the answer.
			EngineHost.RunFrames(3);
		}

		/// <summary>
		/// The material the clipped scroll's lines are drawn with.
		/// </summary>
		static Material Clipped()
		{
			Material m = new Material { name = "UI_Clipped" };
			m.SetFloat("_ClipMinX", 0);
			return m;
		}

		static Menu BuildMenu()
		{
			// The language is reset so the texts asserted below come from the default language.
			Trl.SetLanguage(Trl.defaultLang);
			Trl.Reload();
			var m = new Menu();
			GameObject mainGo = new GameObject("MainMenu");
			// Kept inactive until every part is wired; the main menu is activated last, while the
			// details and list stay hidden until shown.
			mainGo.SetActive(false);
			m.main = mainGo.AddComponent<MainMenu>();

			GameObject detailsGo = new GameObject("CampaignDetails");
			detailsGo.SetActive(false);
			m.details = detailsGo.AddComponent<CampaignDetails>();
			GameObject listGo = new GameObject("CampaignList");
			listGo.SetActive(false);
			m.list = listGo.AddComponent<CampaignList>();

			Fill(m.details);
			Set(m.details, "wndCampaignsList", listGo);
			m.main.mainScreen = new GameObject("MainScreen");
			m.main.campaignDetailsScreen = detailsGo;

			GameObject scrollGo = new GameObject("Scroll");
			scrollGo.transform.parent = listGo.transform;
			MUI_ClippedScroll scroll = scrollGo.AddComponent<MUI_ClippedScroll>();
			scroll.container = new GameObject("Container");
			scroll.container.transform.parent = scrollGo.transform;
			scroll.container.AddComponent<RadioGroup>();
			m.container = scroll.container.transform;

			GameObject line = new GameObject("CampaignLine");
			line.transform.parent = listGo.transform;
			m.prefab = line.AddComponent<WindowItem>();
			m.prefab.textMeshes = new[] { Label("Title", line.transform) };
			m.prefab.renderers = new Renderer[] { new GameObject("Author", typeof(MeshRenderer)).GetComponent<MeshRenderer>(),
				new GameObject("Status", typeof(MeshRenderer)).GetComponent<MeshRenderer>() };
			foreach (Renderer r in m.prefab.renderers) r.transform.parent = line.transform;
			foreach (Renderer r in line.GetComponentsInChildren<Renderer>(true)) r.sharedMaterial = Clipped(); // a line of a clipped scroll
			var click = line.AddComponent<MUI_click_CallFunction_String>();
			click.objectToCall = listGo;
			click.functionToCall = "Choose";
			// The line is a prefab: the list clones it, and the hidden original is not one of the
			// container's children.
			line.SetActive(false);

			Set(m.list, "details", m.details);
			Set(m.list, "prefab", m.prefab);
			Set(m.list, "scroll", scroll);
			Fill(m.list);
			GameObject camera = new GameObject("MUI_Camera");
			// The fade is set up on an inactive camera, and without a fade-in on wake nothing
			// covers the menu at start.
			camera.SetActive(false);
			Fade fade = camera.AddComponent<Fade>();
			fade.fadeInOnAwake = false;
			fade.screen = new GameObject("FadeScreen").AddComponent<MeshRenderer>();
			fade.textM = new GameObject("Hint").AddComponent<TextMesh>();
			camera.SetActive(true);
			Dialogue box = EconomyWorld.DialogueBox();
			box.textMessage.gameObject.AddComponent<MeshRenderer>(); // a text mesh is drawn by its renderer
			box.textPortrait.gameObject.AddComponent<MeshRenderer>();
			mainGo.SetActive(true);
			return m;
		}

		// the list shows the built-in campaign with its title and no status mark; a click on it opens its details.
		[Fact]
		public void CampaignListShowsCampaignsAndOpensDetailsOnClick()
		{
			TestWorld.Fresh();
			Menu m = BuildMenu();
			m.list.Show();
			EngineHost.RunFrames(2);

			// Only the built-in campaign is listed; the developer campaign stays hidden outside
			// test builds.
			Assert.Equal(1, m.container.childCount);
			WindowItem line = m.Line(0);
			Assert.Equal("Frontier", line.textMeshes[0].text);
			// The second renderer is the status mark, the first the author mark.
			Assert.False(line.renderers[1].gameObject.activeSelf);

			line.gameObject.SendMessage("Click");
			EngineHost.RunFrames(2);
			Assert.False(m.list.gameObject.activeSelf);
			Assert.True(m.details.gameObject.activeSelf);
			Assert.Equal("Frontier", m.Text("titleTm").text);
		}

		// status marks of saved, finished and current campaigns; developer campaigns only in test builds.
		[Fact]
		public void CampaignListMarksSavesAndHidesDeveloperCampaigns()
		{
			TestWorld.Fresh();
			Menu m = BuildMenu();
			// A started and saved campaign gives the line a status mark.
			CampaignTests.StartCampaign("2");
			Player.Save();
			m.list.Show();
			Renderer status = m.Line(0).renderers[1];
			Assert.True(status.gameObject.activeSelf);
			Assert.Same(Get(m.list, "activeSelMat"), status.sharedMaterial); // saved and current
			Assert.False(m.Line(0).renderers[0].gameObject.activeSelf); // no author mark on a built-in campaign

			Player.finished = true;
			Player.Save();
			Campaign.SetCurrent("1");
			// Hide and Show rebuild the lines from the new saves.
			m.list.Hide();
			m.list.Show();
			Assert.Equal(1, m.container.childCount); // campaign 1 is a developers' campaign
			Assert.Same(Get(m.list, "completedMat"), m.Line(0).renderers[1].sharedMaterial);

			// The flag is static and restored in finally, so later tests see a normal build even
			// if Show throws.
			Platform.test_build = true;
			try
			{
				m.list.Hide();
				m.list.Show();
			}
			finally { Platform.test_build = false; }
			Assert.Equal(2, m.container.childCount);
			Assert.Equal("Test Range", m.Line(0).textMeshes[0].text);
			Assert.False(m.Line(0).renderers[1].gameObject.activeSelf); // not played
		}

		// the level editor and the community campaigns open only after their terms of use are accepted.
		[Fact]
		public void TermsOfUseGateLevelEditorAndCommunityCampaigns()
		{
			TestWorld.Fresh();
			Menu m = BuildMenu();
			m.list.Show();
			GameObject terms = m.Obj(m.list, "termsOfUseWindow");
			GameObject community = m.Obj(m.list, "socialCampaignsWindow");
			// Both windows start hidden, so the asserts show that the clicks opened them.
			terms.SetActive(false);
			community.SetActive(false);

			m.list.gameObject.SendMessage("OnClickSocialCampaigns");
			Assert.True(terms.activeSelf);
			Assert.False(m.list.gameObject.activeSelf);
			Call(m.list, "OnAcceptTermsOfUse"); // the terms window's Accept button
			Assert.True(community.activeSelf);
			Assert.Equal(1, PlayerPrefs.GetInt("TermsOfUseAccepted_Campaigns"));

			m.list.Show();
			m.list.gameObject.SendMessage("OnClickLevelEditor");
			// Each terms flag is kept apart; accepting for the campaigns leaves the editor still
			// asking.
			Assert.False(PlayerPrefs.HasKey("TermsOfUseAccepted_Editor")); // accepted for the campaigns only
			Call(m.list, "OnAcceptTermsOfUse"); // the terms window's Accept button
			// The editor scene loads only after a delay that 1.2 s covers.
			RunSeconds(1.2f);
			Assert.Equal(new[] { "LevelEditor" }, EngineHost.SceneLoads.ToArray());
		}

		// the details of a campaign not played yet; Start makes it current and goes to its intro.
		[Fact]
		public void CampaignDetailsStartsTheChosenCampaignWithItsIntro()
		{
			TestWorld.Fresh();
			Menu m = BuildMenu();
			// A different campaign is current first, so OnChoose must switch to the shown one.
			Player.SetCurrentCampaign("1"); // another campaign chosen before
			Player.RaiseCommonChangesCounter(true);
			Player.LoadCurrentCampaign();
			m.details.Show("2");

			Assert.Equal("Frontier", m.Text("titleTm").text);
			Assert.Contains("Build a trading fleet", m.Text("taglineTm").text);
			Assert.Equal("Status: not played", m.Text("statusTm").text);
			Assert.True(m.Obj(m.details, "buttonChooseStart").activeSelf);
			Assert.False(m.Obj(m.details, "buttonChooseContinue").activeSelf);
			Assert.True(m.Obj(m.details, "buttonDeleteSaveInactive").activeSelf);
			Assert.False(m.Obj(m.details, "btnLeaderboard").activeSelf);
			Assert.False(m.Text("authorTm").gameObject.activeSelf);

			m.details.gameObject.SendMessage("OnChoose");
			Assert.Equal("2", Campaign.CurrentId);
			Assert.False(m.details.gameObject.activeSelf);
			RunSeconds(0.5f);
			Assert.Equal(new[] { "intro" }, EngineHost.SceneLoads.ToArray());
		}

		// a campaign in progress continues where it was; its save is deleted only after the question is answered yes;
		// a finished one asks before it goes on.
		[Fact]
		public void CampaignDetailsContinuesOrDeletesTheSave()
		{
			TestWorld.Fresh();
			Menu m = BuildMenu();
			CampaignTests.StartCampaign("2");
			// Time passed makes the save count as in progress.
			Player.PassTime(60);
			Player.Save();
			m.details.Show("2");
			Assert.Equal("Status: in progress - <color=#000000>active</color>", m.Text("statusTm").text);
			Assert.True(m.Obj(m.details, "buttonChooseContinue").activeSelf);
			Assert.True(m.Obj(m.details, "buttonDeleteSave").activeSelf);

			m.details.gameObject.SendMessage("OnDeleteSave");
			// Answering no must keep the save.
			Answer(false);
			Assert.True(Player.HasSave("2"));
			m.details.gameObject.SendMessage("OnDeleteSave");
			Answer(true);
			Assert.False(Player.HasSave("2"));
			Assert.True(m.Obj(m.details, "buttonChooseStart").activeSelf);

			CampaignTests.StartCampaign("2");
			Player.PassTime(60);
			Player.finished = true;
			Player.Save();
			m.details.Show("2");
			Assert.StartsWith("Status: <color=#000000>Campaign finished", m.Text("statusTm").text);
			m.details.gameObject.SendMessage("OnChoose");
			Answer(false); // do not play on: back to the details
			Assert.True(m.details.gameObject.activeSelf);
			// Declining to play on loads no scene.
			Assert.Empty(EngineHost.SceneLoads);
			m.details.gameObject.SendMessage("OnChoose");
			Answer(true);
			RunSeconds(1.1f);
			Assert.Equal(new[] { "mission" }, EngineHost.SceneLoads.ToArray());
		}

		// The intro scene: the loader with its parts as the scene sets them.
		static BaseLoaderFromMenu BuildIntro()
		{
			Trl.SetLanguage(Trl.defaultLang);
			Trl.Reload();
			GameObject root = new GameObject("Intro");
			root.SetActive(false);
			BaseLoaderFromMenu loader = root.AddComponent<BaseLoaderFromMenu>();
			GameObject planet = new GameObject("Planet");
			planet.transform.parent = root.transform;
			loader.planet = planet.AddComponent<LightPlanetInMenu>();
			loader.mr = planet.AddComponent<MeshRenderer>();
			loader.bkgStars = new GameObject("Stars");
			loader.bkgStars.transform.parent = root.transform;
			loader.prefab = Label("Paragraph", root.transform);
			loader.startButton = Button("Start", root, "StartNow");
			loader.startButton.transform.parent = root.transform;
			loader.tmStart = Label("StartText", loader.startButton.transform);
			loader.fadeCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
			loader.posOffset = 0.5f;
			root.SetActive(true);
			return loader;
		}

		// a new campaign shows its intro pages one after another at reading speed, then Start goes to the mission.
		[Fact]
		public void IntroShowsPagesAtReadingSpeedThenStarts()
		{
			TestWorld.Fresh();
			Player.SetCurrentCampaign("2");
			Player.LoadCurrentCampaign();
			BaseLoaderFromMenu loader = BuildIntro();
			EngineHost.RunFrames(1);
			// Unity names clones after the prefab, so the prefix keeps the clones and leaves out
			// the prefab itself.
			TextMesh[] pages = Array.FindAll(loader.GetComponentsInChildren<TextMesh>(true), t => t.name.StartsWith("Paragraph("));
			Assert.Equal(2, pages.Length);
			Assert.Equal("Your first ship waits in the hangar.", pages[0].text);
			Assert.True(loader.bkgStars.activeSelf); // campaign 2: stars, no planet
			Assert.False(loader.planet.gameObject.activeSelf);
			Assert.False(pages[0].gameObject.activeSelf);

			// The first page appears only after this opening delay; until then the button reads
			// Skip.
			RunSeconds(2.6f);
			Assert.True(pages[0].gameObject.activeSelf);
			Assert.False(pages[1].gameObject.activeSelf);
			Assert.Equal("Skip", loader.tmStart.text);
			RunSeconds(1f);
			Assert.Equal(1f, pages[0].GetComponent<MeshRenderer>().material.GetColor("_Color").a);
			RunSeconds(2.3f); // page 1 read: 6 words at 150 a minute and a full stop, 2.4 + 0.75 s
			Assert.True(pages[1].gameObject.activeSelf);
			Assert.True(pages[0].GetComponent<MeshRenderer>().material.GetColor("_Color").a < 1f);
			RunSeconds(4f);
			Assert.Equal("Start", loader.tmStart.text);
			Assert.True(loader.startButton.GetComponent<MeshRenderer>().enabled);
			Assert.Empty(EngineHost.SceneLoads);

			loader.startButton.SendMessage("Click");
			EngineHost.RunFrames(1);
			Assert.Equal(new[] { "mission" }, EngineHost.SceneLoads.ToArray());
		}

		// a campaign already under way skips the intro and goes straight to the mission.
		[Fact]
		public void IntroIsSkippedWhenTheCampaignIsUnderWay()
		{
			TestWorld.Fresh();
			Player.SetCurrentCampaign("2");
			Player.LoadCurrentCampaign();
			Player.PassTime(60);
			BaseLoaderFromMenu loader = BuildIntro();
			// Errors are caught while the loader starts; any exception fails the test, and the
			// message shows what was logged.
			string errors = ErrorsOf(() => EngineHost.RunFrames(2));
			Assert.Equal(new[] { "mission" }, EngineHost.SceneLoads.ToArray());
			Assert.True(!errors.Contains("Exception"), errors);
		}

		// A community campaign on the server, as its item comes in the community list.
		static ServerCustomCampaignItem CommunityItem(long guid) =>
			new ServerCustomCampaignItem { guid = guid, title = "Lost Colony", tagline = "Far out", player_name = "Ace", save = "" };

		// a community campaign not downloaded shows the list's title and author and offers the download; without the
		// server, or for a campaign the server no longer has, nothing changes; a published one is downloaded and installed.
		[Fact]
		public void CommunityCampaignDetailsDownloadTheCampaign()
		{
			TestWorld.Fresh();
			CloudSave_Screen cloud = CloudTests.CloudScene();
			Menu m = BuildMenu();
			// No server answers at this address, so the download ends without installing anything.
			CloudSave_Config.URLtoServer = "http://127.0.0.1:9/"; // no server
			m.details.Show(CommunityItem(77));
			Assert.Equal("Lost Colony", m.Text("titleTm").text);
			Assert.Equal("Author: Ace", m.Text("authorTm").text.Trim());
			Assert.True(m.Obj(m.details, "buttonDownloadSocial").activeSelf);
			Assert.False(m.Obj(m.details, "buttonChooseStart").activeSelf);
			m.details.gameObject.SendMessage("OnDownload");
			Answer(true);
			// The pending request field is cleared once the download ends, failed or not.
			TestServer.RunUntil(() => Get(m.details, "requestLevelSave") == null);
			Assert.False(Player.IsDownloadedSocialCampaignAdded(77));

			// The test server is disposed when the test ends.
			using var server = TestServer.Start();
			m.details.gameObject.SendMessage("OnDownload");
			Answer(true);
			string errors = ErrorsOf(() => TestServer.RunUntil(() => Get(m.details, "requestLevelSave") == null));
			Assert.DoesNotContain("NullReferenceException", errors); // not on the server: no campaign item
			Assert.False(Player.IsDownloadedSocialCampaignAdded(77));

			Assert.True(CloudTests.Login(cloud, true, "author@example.com", "secret1").GetResult());
			SaveWrapper.SetString("LEPAceCampaign01", "{\"ld\":{\"r\":true}}"); // a ready level-editor project is published with the saves
			Player.AddEditorCampaignId("AceCampaign01");
			CloudSave_Controller.Instance.TrySendChangedLocalSave();
			TestServer.RunUntil(() => server.Store.GetCampaigns().Count > 0);
			// The server assigns the campaign's guid on publishing, so it is read back from the
			// store.
			long guid = server.Store.GetCampaigns()[0].Guid;
			m.details.Show(CommunityItem(guid));
			m.details.gameObject.SendMessage("OnDownload");
			Answer(true);
			TestServer.RunUntil(() => Player.IsDownloadedSocialCampaignAdded(guid));
			Assert.True(m.Obj(m.details, "buttonChooseStart").activeSelf);
			Assert.True(m.Obj(m.details, "buttonUninstallSocial").activeSelf);
		}
	}
}
