using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static GameTests.MuiTests;

namespace GameTests
{
	// scrolling, text input, panels, carousel, widgets, windows, conditional objects, pad and touch input.
	public class MuiKitTests
	{
		// dragging the pointer moves a MUI_Scroll within its size; the wheel scrolls it back; the wheel zooms a MUI_zoom panel.
		[Fact]
		public void DragAndWheelScrollWithinSizeAndWheelZooms()
		{
			TestWorld.Fresh();
			StartPointer();
			// The list can scroll 6 units and starts 3 in. The speed sets how far a wheel step
			// moves it.
			MUI_Scroll scroll = Make<MUI_Scroll>("List", s => { s.size = new Vector2(0, 6); s.startOffset = new Vector2(0, 3); s.speed = 10; });
			MUI_zoom zoom = Make<MUI_zoom>("Map", z => z.mid = 1.2f);
			EngineHost.RunFrames(1);
			// The zoom panel starts at its mid scale.
			Assert.Equal(1.2f, zoom.transform.localScale.x, 3);

			Press(centre);
			// 100 px a frame for ten frames, far more than the 6 units allowed, so the clamp at
			// the end is reached.
			for (int i = 1; i <= 10; i++)
			{
				InputHost.SetMousePosition(centre + new Vector3(0, 100 * i, 0));
				EngineHost.RunFrames(1);
			}
			Assert.True(MUI_Input.drag);
			Assert.Equal(6f, scroll.transform.localPosition.y, 3);	// clamped at the end of the list
			Release(centre + new Vector3(0, 1000, 0));
			EngineHost.RunFrames(1);

			// A wheel step scrolls the list back and zooms the map in, both from the same axis.
			InputHost.SetAxis("Mouse ScrollWheel", 0.2f);
			EngineHost.RunFrames(2);
			Assert.True(scroll.transform.localPosition.y < 6f);
			Assert.True(zoom.transform.localScale.x > 1.2f);
			// The axis is cleared so the wheel does not keep moving the list while ScrollTo is
			// checked.
			InputHost.SetAxis("Mouse ScrollWheel", 0f);
			// -100 is far outside the scroll range, and the position stays at 6.
			scroll.ScrollTo(0, -100);
			Assert.Equal(6f, scroll.transform.localPosition.y, 3);
		}

		// a clipped list swaps in the clipped materials with the clip area, turns off colliders of rows out of view,
		// and ScrollTo/EnsureVisible move the container within its margins.
		[Fact]
		public void ClippedScrollClipsRowsAndScrollsToThem()
		{
			TestWorld.Fresh();
			GameObject container = null;
			GameObject[] rows = new GameObject[10];
			// A 5 by 5 visible area. Rows are 1 high at y -0.5 - i, so rows 0 to 4 fill it and
			// rows 5 to 9 lie below it.
			MUI_ClippedScroll scroll = Make<MUI_ClippedScroll>("Scroll", s =>
			{
				s.scrollSize = new Vector2(5, 5);
				container = Child(s.gameObject, "Container");
				s.container = container;
				s.scrollbarVert = Child(s.gameObject, "Bar");
				s.scrollbarVert.AddComponent<MUI_ClippedScroll_Bar>();
				for (int i = 0; i < rows.Length; i++)
					rows[i] = Quad("Row" + i, container.transform, new Vector3(0, -0.5f - i, 0), new Vector3(4, 1, 0), "UI_Button");
			});
			EngineHost.RunFrames(1);
			Material m = rows[0].GetComponent<Renderer>().sharedMaterial;
			Assert.Equal("UI_Button_Clipped", m.name.Replace(" (Instance)", ""));
			// The clip area's bottom edge is at -5, the height of scrollSize.
			Assert.Equal(-5f, m.GetFloat("_ClipMinY"), 3);
			Assert.True(scroll.HaveClippedContentsY());
			Assert.True(scroll.scrollbarVert.activeSelf);
			Assert.True(rows[2].GetComponent<BoxCollider>().enabled);
			Assert.False(rows[8].GetComponent<BoxCollider>().enabled);

			// Bringing row 8 into view scrolls row 0 out, so its collider goes off.
			scroll.EnsureVisible(rows[8].transform.position);
			Assert.True(rows[8].GetComponent<BoxCollider>().enabled);
			Assert.False(rows[0].GetComponent<BoxCollider>().enabled);
			scroll.ScrollToTop();
			Assert.Equal(0f, container.transform.localPosition.y, 3);
			scroll.ScrollToBottom();
			Assert.True(scroll.IsScrolledToBottom());
		}

		// objects shown by a callback's answer, after a delay, while another is visible; deleted by a setting, by time, all but one.
		[Fact]
		public void ConditionalObjectsShowHideAndDelete()
		{
			TestWorld.Fresh();
			MUI_data.Init();
			GameObject condTarget = new GameObject("Offer");
			GameObject answerer = new GameObject("Answerer");
			ConditionAnswer answer = answerer.AddComponent<ConditionAnswer>();
			Make<ShowWhenScriptCondition>("Cond", c => { c.callbackObject = answerer; c.callbackFunction = "IsOfferOn"; c.target = condTarget; });
			Assert.False(condTarget.activeSelf);
			answer.on = true;
			EngineHost.RunFrames(20);	// checked every 0.2 s
			Assert.True(condTarget.activeSelf);

			GameObject later = new GameObject("Later");
			later.SetActive(false);
			Make<ShowGameObjectDelayed>("Delayed", d => { d.delayInSeconds = 1; d.objectToShow = new[] { later }; });
			GameObject hud = new GameObject("Hud");
			// A null entry in the list is allowed next to a real object.
			MUI_HideObjectsWhenVisible hider = Make<MUI_HideObjectsWhenVisible>("Window", h => h.objects = new[] { hud, null });
			Assert.False(hud.activeSelf);
			hider.gameObject.SetActive(false);
			Assert.True(hud.activeSelf);

			// eCheck flag 0 is off by default: the "delete when off" object goes, the "delete when on" one stays
			DeleteWhenCheck whenOff = Make<DeleteWhenCheck>("WhenOff", d => { d.check = (eCheck)0; d.notChecked = true; });
			// Without notChecked, it is deleted only while flag 0 is on.
			DeleteWhenCheck whenOn = Make<DeleteWhenCheck>("WhenOn", d => d.check = (eCheck)0);
			DeleteTimed timed = Make<DeleteTimed>("Timed", d => d.time = 0.5f);
			GameObject parent = new GameObject("Parent");
			// Two variants under the component. The asserts below show the component itself
			// deleted and one variant left under "Parent".
			DeleteAllButOne variants = Make<DeleteAllButOne>("Variants", d => { Child(d.gameObject, "A"); Child(d.gameObject, "B"); }, parent.transform);
			DetachOnStart detach = Make<DetachOnStart>("Detach", d => { }, parent.transform);
			EngineHost.RunFrames(2);
			Assert.False(later.activeSelf);
			// Deleted objects are checked with Unity's ==, because the C# reference itself is not
			// null.
			Assert.True(whenOff == null);
			Assert.False(whenOn == null);
			Assert.True(variants == null);
			Assert.Equal(1, parent.transform.childCount);	// one variant kept, the detached object gone from the parent
			Assert.Null(detach.transform.parent);
			// Enough frames for both the 1 s delay and the 0.5 s timer to have passed.
			EngineHost.RunFrames(60);
			Assert.True(later.activeSelf);
			Assert.True(timed == null);
		}

		// A text field as the scenes have it: the field object with its TextMesh child sized by MUI_setup_TextArea.
		static T Field<T>(string name, float w, float h, Action<T, TextMesh> setup, Transform parent = null) where T : Component
		{
			// Filled inside the Make callback, before setup is given the text mesh.
			TextMesh tm = null;
			return Make<T>(name, f =>
			{
				GameObject t = Child(f.gameObject, "Text");
				tm = t.AddComponent<TextMesh>();
				tm.characterSize = 0.1f;
				// W and H set the text area of the field's text, in the same way the scenes size
				// it.
				MUI_setup_TextArea area = t.AddComponent<MUI_setup_TextArea>();
				area.W = w;
				area.H = h;
				setup(f, tm);
			}, parent);
		}

		static void Type(string s)
		{
			// The input string is only read during the frame that follows.
			InputHost.SetInputString(s);
			EngineHost.RunFrames(1);
		}

		static void Key(KeyCode k)
		{
			// Held for one frame, then released, so it counts as one press.
			InputHost.SetKey(k, true);
			EngineHost.RunFrames(1);
			InputHost.SetKey(k, false);
		}

		// a clicked text field takes typed keys with a cursor (backspace, arrows), Enter ends; a password shows dots; the size limit shows n/limit.
		[Fact]
		public void TextFieldTakesKeysPasswordDotsAndSizeLimit()
		{
			TestWorld.Fresh();
			TextMesh limit = null;
			// A limit of 5 with a counter. Text past the limit is kept and only marked.
			MUI_InputText field = Field<MUI_InputText>("Name", 10, 1, (f, tm) => { f.textMesh = tm; f.sizeLimit = 5; f.textSizeLimit = limit = Child(f.gameObject, "Limit").AddComponent<TextMesh>(); });
			EngineHost.RunFrames(2);
			field.SendMessage("Click");
			EngineHost.RunFrames(1);
			field.SendMessage("ControllerClick");	// a pad click on the field already reading keys: still one reader
			EngineHost.RunFrames(1);
			// "Hello", then a backspace gives "Hell". Left arrow puts the cursor before the 'l',
			// so "X" gives "HelXl".
			Type("Hello");
			Type("\b");
			Key(KeyCode.LeftArrow);
			Type("X");
			Assert.Equal("HelXl", field.GetText());
			Assert.Equal("HelXl", field.textMesh.text);
			Assert.NotNull(field.transform.Find("Cursor"));
			// "!!" is inserted at the cursor, and the newline ends the input instead of being
			// added.
			Type("!!\n");
			Assert.Equal("HelX!!l", field.GetText());
			EngineHost.RunFrames(1);
			Assert.Null(field.transform.Find("Cursor"));	// input ended
			// 7 characters against a limit of 5. Typing is not cut off, only counted.
			Assert.Equal("7/5", limit.text);
			Assert.True(field.IsSizeLimitExceeded());
			Assert.Equal(field.colorSizeLimitExceeded, limit.color);

			MUI_InputText pass = Field<MUI_InputText>("Password", 10, 1, (f, tm) => { f.textMesh = tm; f.passwordInput = true; });
			EngineHost.RunFrames(2);
			// Set directly, without typing. The mask shows one dot per character.
			pass.text = "secret";
			Assert.Equal("••••••", pass.textMesh.text);
			Assert.Equal("secret", pass.GetText());
		}

		// the on-screen keyboard (opened by the field's MUI_Show_ScreenKeyboard on a pad click) fills the field: keys, SHIFT, BACKSPACE, ENTER.
		[Fact]
		public void ScreenKeyboardFillsField()
		{
			TestWorld.Fresh();
			MUI_InputText kbdInput = null;
			MUI_ScreenKeyboard kbd = Make<MUI_ScreenKeyboard>("Keyboard", k =>
			{
				// Every key needs a Label child, because SHIFT rewrites the labels, as the
				// assertion on "q/Label" shows.
				foreach (string key in new[] { "q", "w", "e", "r", "t", "y", "u", "i", "o", "p", "a", "s", "d", "f", "g", "h", "j", "k", "l", "z", "x", "c", "v", "b", "n", "m", "@", " ", ".", "SHIFT", "SYMBOLS" })
					Child(Child(k.gameObject, key), "Label").AddComponent<TextMesh>();
				kbdInput = Field<MUI_InputText>("Input", 10, 1, (f, tm) => f.textMesh = tm, k.transform);
				k.inputText = kbdInput;
				k.hideShowWindows = new GameObject[0];
			});
			// Hidden until the field opens it.
			kbd.gameObject.SetActive(false);
			MUI_InputText field = Field<MUI_InputText>("Email", 10, 1, (f, tm) =>
			{
				f.textMesh = tm;
				f.onlySoftwareKeyboard = true;
				Child(f.gameObject, "ShowKbd").AddComponent<MUI_Show_ScreenKeyboard>().screenKeyboard = kbd;
			});
			EngineHost.RunFrames(2);
			field.SendMessage("ControllerClick");
			Assert.True(kbd.gameObject.activeSelf);
			EngineHost.RunFrames(2);
			// SHIFT makes the next letter upper case ("P"). The second SHIFT turns it off again
			// for "i" and "x". BACKSPACE removes the "x".
			kbd.OnKeyPressed("SHIFT");
			Assert.Equal("Q", kbd.transform.Find("q/Label").GetComponent<TextMesh>().text);
			kbd.OnKeyPressed("p");
			kbd.OnKeyPressed("SHIFT");
			kbd.OnKeyPressed("i");
			kbd.OnKeyPressed("x");
			kbd.OnKeyPressed("BACKSPACE");
			kbd.OnKeyPressed("?");	// no such key: ignored
			EngineHost.RunFrames(2);
			// ENTER hands the typed "Pi" to the field and closes the keyboard.
			kbd.OnKeyPressed("ENTER");
			Assert.Equal("Pi", field.GetText());
			Assert.False(kbd.gameObject.activeSelf);
		}

		// a multiline field wraps typed text into lines, Return starts a line, the character limit cuts and the limit label counts.
		[Fact]
		public void MultilineFieldWrapsAndLimitsCharacters()
		{
			TestWorld.Fresh();
			TextMesh counter = null;
			// A width of 3 is narrow enough that the sentence has to wrap.
			MUI_MultilineInputText field = Field<MUI_MultilineInputText>("Notes", 3, 1f, (f, tm) => f.textMesh = tm);
			MUI_InputLimitText limiter = null;
			field.gameObject.SetActive(false);
			counter = Child(field.gameObject, "Count").AddComponent<TextMesh>();
			limiter = field.gameObject.AddComponent<MUI_InputLimitText>();
			// tmLimit and limit are not public, so they are set by reflection while the object is
			// still inactive.
			typeof(MUI_InputLimitText).GetField("tmLimit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(limiter, counter);
			typeof(MUI_InputLimitText).GetField("limit", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(limiter, 60);
			field.gameObject.SetActive(true);
			EngineHost.RunFrames(2);
			field.SendMessage("Click");
			EngineHost.RunFrames(1);
			Type("the quick brown fox jumps over the lazy dog");
			Assert.Contains("\n", field.textMesh.text);	// wrapped to the width
			Key(KeyCode.Return);
			Type("again and again and again");
			// 43 characters, a line break and 25 more make 69, which is cut to the limit of 60.
			// Wrapping breaks only affect the shown text, not GetText.
			Assert.Equal(60, field.GetText().Length);
			Assert.StartsWith("the quick brown fox jumps over the lazy dog\nagain", field.GetText());
			Assert.Equal("60/60", counter.text);
			field.text = "ab\ncd";	// cursor at the start: End goes before the line break
			Key(KeyCode.End);
			Type("X");
			Assert.Equal("abX\ncd", field.GetText());
		}

		// a long text is wrapped and paged (Next shows the following lines, Close on the last page), a too long label is cut with "...",
		// a text area shrinks its text to fit, a text under a stretched parent keeps its proportions.
		[Fact]
		public void TextIsPagedCutFittedAndUnstretched()
		{
			TestWorld.Fresh();
			GameObject next = new GameObject("Next"), close = new GameObject("Close");
			MUI_multipage_text pages = Make<MUI_multipage_text>("Story", m =>
			{
				// Two lines per page, each line at most 1.5 wide.
				m.maxLines = 2;
				m.buttonNext = next;
				m.buttonClose = close;
				m.gameObject.AddComponent<TextMesh>().characterSize = 0.1f;
				m.gameObject.AddComponent<MUI_setup_LineBreak>().wantedWidth = 1.5f;
			});
			pages.PrepareText("alpha beta gamma delta epsilon zeta eta theta iota kappa lambda");
			Assert.Equal(2, pages.GetComponent<TextMesh>().text.Split('\n').Length);
			Assert.StartsWith("alpha beta", pages.GetComponent<TextMesh>().text);
			Assert.True(next.activeSelf);
			// Pages on until the Close button shows, which happens only on the last page.
			while (next.activeSelf && !close.activeSelf)
				pages.SendMessage("Next");
			Assert.True(close.activeSelf);
			Assert.EndsWith("lambda", pages.GetComponent<TextMesh>().text);

			TextMesh label = Make<TextMesh>("Label", t => { t.characterSize = 0.1f; t.text = "Hello world"; });
			MUI_cut_TextArea cut = label.gameObject.AddComponent<MUI_cut_TextArea>();
			cut.W = 0.5f;	// "Hello" is 0.384 wide, "..." 0.144
			EngineHost.RunFrames(1);
			// "Hello" plus "..." is 0.384 + 0.144 = 0.528, which is more than 0.5, so one more
			// letter has to go.
			Assert.Equal("Hell...", label.text);
			label.text = "<b><i>Hello</i></b>";	// tags take no width
			cut.TextChanged();
			Assert.Equal("<b><i>Hello</i></b>", label.text);
			// Empty text stays empty instead of turning into "...".
			label.text = "";
			cut.TextChanged();
			Assert.Equal("", label.text);
			label.text = "Hello world >";	// a '>' with no tag before it is a visible character
			cut.TextChanged();
			Assert.Equal("Hell...", label.text);

			// A width limit of 5 on a long title, which can only fit if its character size shrinks
			// below 1.
			TextMesh title = Make<TextMesh>("Title", t => { t.text = "Very long window title"; t.gameObject.AddComponent<MUI_setup_TextArea>().W = 5; });
			EngineHost.RunFrames(1);
			// The extra 0.001 allows for float rounding.
			Assert.True(title.GetComponent<Renderer>().bounds.size.x <= 5.001f);
			Assert.True(title.characterSize < 1f);

			GameObject wide = new GameObject("Wide");
			wide.transform.localScale = new Vector3(4, 2, 1);
			MUI_setup_TextScale scaled = Make<MUI_setup_TextScale>("Caption", t => { }, wide.transform);
			EngineHost.RunFrames(1);
			Assert.Equal(0.5f, scaled.transform.localScale.x, 3);	// 4 x 0.5 = 2 x 1: no stretch
		}

		// an icon is placed beside its text; visible items close up in order when one is hidden.
		[Fact]
		public void IconFollowsTextAndItemsCloseUp()
		{
			TestWorld.Fresh();
			MUI_data.Init();
			TextMesh text = Make<TextMesh>("Price", t => { t.text = "1200"; t.anchor = TextAnchor.MiddleLeft; });
			AdjustIconToText icon = Make<AdjustIconToText>("Icon", a =>
			{
				a.textObject = text.gameObject;
				// A 1 by 1 mesh gives the icon a half width of 0.5. Its centre sits 0.5 right of
				// the text's edge, so the two touch.
				a.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, new Vector3(1, 1, 0)) };
				a.gameObject.AddComponent<MeshRenderer>();
			});
			EngineHost.RunFrames(2);
			Assert.Equal(text.GetComponent<Renderer>().bounds.max.x + 0.5f, icon.transform.position.x, 3);

			GameObject[] items = { new GameObject("A"), new GameObject("B"), new GameObject("C") };
			for (int i = 0; i < 3; i++)
				items[i].transform.localPosition = new Vector3(0, -i, 0);
			Make<VerticalItemsAlign>("List", v => v.items = items);
			EngineHost.RunFrames(1);
			items[0].SetActive(false);
			EngineHost.RunFrames(1);
			Assert.Equal(0f, items[1].transform.localPosition.y, 3);
			Assert.Equal(-1f, items[2].transform.localPosition.y, 3);
		}

		/// <summary>
		/// Created inactive so that the slicing components added next only run on activation.
		/// </summary>
		static GameObject Panel(string name, Vector3 scale, Transform parent = null)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			go.transform.parent = parent;
			go.transform.localScale = scale;
			go.AddComponent<MeshFilter>();
			go.AddComponent<MeshRenderer>();
			return go;
		}

		// a stretched frame keeps its corner and side borders unstretched (9- and 3-slice meshes); a background grows to take in its contents.
		[Fact]
		public void SlicedFramesKeepBordersAndBackgroundExtends()
		{
			TestWorld.Fresh();
			GameObject frame = Panel("Frame", new Vector3(4, 2, 1));
			frame.AddComponent<MUI_setup_SliceCorners>();
			GameObject hud = Panel("HudFrame", new Vector3(4, 2, 1));
			hud.AddComponent<MUI_update_SliceCornersNoAlloc>();
			GameObject bar = Panel("Bar", new Vector3(8, 1, 1));
			Material barMat = new Material { name = "UI_bar" };
			barMat.mainTexture = new Texture2D(64, 32);
			bar.GetComponent<Renderer>().sharedMaterial = barMat;
			bar.AddComponent<MUI_setup_SliceSides>().margin = 0.25f;
			frame.SetActive(true);
			hud.SetActive(true);
			bar.SetActive(true);
			EngineHost.RunFrames(1);
			Vector3[] v = frame.GetComponent<MeshFilter>().sharedMesh.vertices;
			// A 4 by 4 vertex grid for the nine slices.
			Assert.Equal(16, v.Length);
			// The scale is 4 wide, so a 0.2 corner is 0.2 / 4 = 0.05 in local x. On the 2-high y
			// axis it is 0.2 / 2.
			Assert.Equal(-0.5f + 0.2f / 4, v[1].x, 4);	// corner 0.2 wide in world units
			Assert.Equal(0.5f - 0.2f / 2, v[4].y, 4);
			Assert.Equal(new Vector3(4, 2, 0), frame.GetComponent<Renderer>().bounds.size);
			// The no-alloc version has to build the same vertices as the setup version.
			Assert.Equal(v[5], hud.GetComponent<MeshFilter>().sharedMesh.vertices[5]);
			Vector3[] sides = bar.GetComponent<MeshFilter>().sharedMesh.vertices;
			Assert.Equal(8, sides.Length);
			// The texture is 64 by 32, an aspect of 2. With a 0.25 margin the side is 0.5 in world
			// units, which is 0.5 / 8 = 0.0625 in local x.
			Assert.Equal(-0.5f + 0.25f * 2f / 8f, sides[1].x, 4);	// side as wide as the texture's aspect at bar height

			MUI_data.Init();
			GameObject window = new GameObject("Window");
			GameObject bkg = Panel("Bkg", new Vector3(4, 2, 1), window.transform);
			// Unit bounds, so the renderer's bounds equal the panel's scale.
			bkg.GetComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, Vector3.one) };
			GameObject line = Quad("LastLine", window.transform, new Vector3(0, -2, 0), new Vector3(3, 0.5f, 0), "UI");
			bkg.AddComponent<ExtendBackgroundSize>().includeObjects = new[] { line };
			bkg.SetActive(true);
			EngineHost.RunFrames(1);
			// The bottom edge reaches at least 0.2 below the last line.
			Assert.True(bkg.GetComponent<Renderer>().bounds.min.y <= line.GetComponent<Renderer>().bounds.min.y - 0.2f + 0.001f);
			Assert.Equal(1f, bkg.GetComponent<Renderer>().bounds.max.y, 3);	// top edge kept
		}

		// an anchor on the camera's side edge follows the screen's aspect; the device's turn sets the screen orientation where allowed.
		[Fact]
		public void AnchorFollowsAspectAndRotationFollowsDevice()
		{
			TestWorld.Fresh();
			GameObject cam = new GameObject("UICamera");
			// An orthographic size of 6 makes the visible half width 6 × aspect.
			cam.AddComponent<Camera>().orthographic = true;
			cam.GetComponent<Camera>().orthographicSize = 6;
			Screen.SetResolution(1920, 1080, true);
			MUI_setup_Anchor anchor = Make<MUI_setup_Anchor>("RightEdge", a => a.transform.localPosition = new Vector3(8, 0, 5), cam.transform);
			// The anchor is laid out for 4:3 and pushed out by the wider aspect: 8 × (1920 / 1080)
			// × 0.75 ≈ 10.667.
			Assert.Equal(8f * 1920 * 0.75f / 1080, anchor.transform.localPosition.x, 3);
			Screen.SetResolution(1440, 1080, true);
			// Many frames so the anchor has picked up the new resolution. At 4:3 it is back at 8.
			EngineHost.RunFrames(64);
			Assert.Equal(8f, anchor.transform.localPosition.x, 3);

			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Make<MUI_AutoRotation1>("Rotation", r => r.portrait = false);
			InputHost.SetDeviceOrientation(DeviceOrientation.LandscapeRight);
			EngineHost.RunFrames(1);
			Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
			InputHost.SetDeviceOrientation(DeviceOrientation.Portrait);	// not allowed
			EngineHost.RunFrames(1);
			Assert.Equal(ScreenOrientation.LandscapeRight, Screen.orientation);
			// Puts the 16:9 resolution back for the tests after this one.
			Screen.SetResolution(1920, 1080, true);
		}

		// a swipe to the left moves the carousel to the next page: OnIndexChanged, the page animates into place, its dot lights up.
		[Fact]
		public void SwipeMovesCarouselToNextPage()
		{
			TestWorld.Fresh();
			StartPointer();
			Transform[] pages = { new GameObject("P0").transform, new GameObject("P1").transform, new GameObject("P2").transform };
			MUI_SlideNavigation nav = Make<MUI_SlideNavigation>("Dots", n => n.dot = n.gameObject.AddComponent<MeshFilter>());
			int index = -1;
			MUI_Slide slide = Make<MUI_Slide>("Carousel", s =>
			{
				s.transform.position = new Vector3(0, 0, 10);
				s.primaryPosition = s.transform;
				// Pages are laid out 10 apart, so page 1 starts at x 10.
				s.size = 10;
				s.allowedDirection = MUI_Slide.Direction.Left | MUI_Slide.Direction.Right;
				s.initTransforms = pages;
				s.nav = nav;
			});
			slide.OnIndexChanged = i => index = i;
			Assert.Equal(10f, pages[1].position.x, 3);
			// Four vertices per dot: 3 pages × 4 = 12.
			Assert.Equal(12, nav.dot.mesh.vertexCount);	// one dot a page

			Press(centre);
			for (int i = 1; i <= 6; i++)
			{
				InputHost.SetMousePosition(centre - new Vector3(30 * i, 0, 0));	// 30 px a frame: a slow swipe of one page
				EngineHost.RunFrames(1);
			}
			Release(centre - new Vector3(180, 0, 0));
			// The new index is reported on release, before the page has moved.
			Assert.Equal(1, index);
			// Enough frames for the page animation to finish.
			EngineHost.RunFrames(120);
			Assert.Equal(0f, pages[1].position.x, 1);
			Assert.Equal(-10f, pages[0].position.x, 1);
			// Vertex 4 is the first vertex of dot 1, which is lit. The dots of the other pages
			// stay black.
			Assert.Equal(Color.green, nav.dot.mesh.colors[4]);
			Assert.Equal(Color.black, nav.dot.mesh.colors[0]);
		}

		/// <summary>
		/// Finds public or non-public instance fields. A wrong name makes GetField return null, and
		/// the call then throws.
		/// </summary>
		static void SetField(object target, string name, object value) =>
			target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).SetValue(target, value);

		static Material Mat(string name) => new Material { name = name };

		// The scene's material behaviour: button materials for the normal, disabled and active state.
		static void StartMaterialBehaviour()
		{
			UIMaterialInteractionBehaviour behaviour = ScriptableObject.CreateInstance<UIMaterialInteractionBehaviour>();
			behaviour.groups = new[] { new UI.MaterialGroup { name = "Button", states = new[] {
				new UI.MaterialStateGroup { state = UI.InteractionState.Normal, material = Mat("UI_button") },
				new UI.MaterialStateGroup { state = UI.InteractionState.Disabled, material = Mat("UI_button_disabled") },
				new UI.MaterialStateGroup { state = UI.InteractionState.Active, material = Mat("UI_button_active") } } } };
			GameObject go = new GameObject("MaterialBehaviour");
			// Inactive until materialBehaviour is set, so the component starts with it already in
			// place.
			go.SetActive(false);
			// Looked up by type name in Assembly-CSharp. If that name changes, GetType returns
			// null and the add fails.
			Component c = go.AddComponent(System.Type.GetType("UI.InteractionUtility, Assembly-CSharp"));
			SetField(c, "materialBehaviour", behaviour);
			go.SetActive(true);
		}

		static T UIButton<T>(string name, Transform parent) where T : UI.Button
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.AddComponent<MeshFilter>();
			// Starts with the material named like the Normal state in StartMaterialBehaviour.
			go.AddComponent<MeshRenderer>().sharedMaterial = Mat("UI_button");
			go.AddComponent<BoxCollider>();
			Child(go, "Label").AddComponent<TextMesh>().text = name;
			// Added last, so the button's Awake finds the renderer, collider and label already
			// there.
			return go.AddComponent<T>();
		}

		// a disabled button turns grey and unclickable; radio items keep one choice and report it; the combo box lists its items
		// and a click on one selects it and calls the owner with its index.
		[Fact]
		public void ButtonRadioAndComboBoxSelect()
		{
			TestWorld.Fresh();
			MUI_data.Init();
			StartMaterialBehaviour();
			GameObject panel = new GameObject("Panel");
			UI.Button ok = UIButton<UI.Button>("OK", panel.transform);
			int clicks = 0;
			ok.clickButton = () => clicks++;
			ok.SendMessage("Click");
			ok.Toggle(false);
			Assert.Equal("UI_button_disabled", ok.bkg.sharedMaterial.name);
			// A disabled button's label is half transparent.
			Assert.Equal(0.5f, ok.GetComponentInChildren<TextMesh>().color.a);
			Assert.False(ok.GetComponent<Collider>().enabled);
			ok.Toggle(true);
			Assert.Equal("UI_button", ok.bkg.sharedMaterial.name);
			// The only click was the one made before the button was disabled.
			Assert.Equal(1, clicks);

			UI.RadioGroup group = Make<UI.RadioGroup>("Radio", g =>
			{
				for (int i = 0; i < 3; i++)
					UIButton<UI.RadioItem>("Item" + i, g.transform);
			});
			// Init is called after the items have been added, so they are part of the group.
			group.Init();
			int chosen = -1;
			group.itemChanged = i => chosen = i;
			group.GetItem(1).SendMessage("Click");
			group.GetItem(2).SendMessage("Click");
			Assert.Equal(2, chosen);
			Assert.Equal(2, group.GetActiveItemIndex());
			Assert.Equal("UI_button_active", group.GetItem(2).bkg.sharedMaterial.name);
			Assert.Equal("UI_button", group.GetItem(1).bkg.sharedMaterial.name);
			// A name that is not there gives -1.
			Assert.Equal(-1, group.FindItem("Missing"));

			GameObject owner = new GameObject("Owner");
			MUI_click_CallFunction_Int result = owner.AddComponent<MUI_click_CallFunction_Int>();
			MUI_ComboBox combo = Make<MUI_ComboBox>("Combo", c =>
			{
				c.gameObject.AddComponent<MeshRenderer>();
				c.objectToCall = owner;
				// MUI_click_CallFunction_Int keeps the index it receives in param, which is
				// checked at the end.
				c.functionToCall = "MUI_SetParam";
				c.materialOff = Mat("UI_combo_open");
				c.selectedText = Child(c.gameObject, "Selected").AddComponent<TextMesh>();
				c.itemsList = Child(c.gameObject, "List");
				c.listBkg = Child(c.itemsList, "Bkg");
				c.listBkg.AddComponent<MeshFilter>();
				c.listBkg.AddComponent<MUI_setup_SliceCorners>();
				foreach (string n in new[] { "Item", "ItemNext" })
				{
					GameObject item = Child(c.itemsList, n);
					// The two templates are 1 apart, and the list items are spaced by the
					// difference between them.
					item.transform.localPosition = new Vector3(0, n == "Item" ? 0 : -1, 0);
					MUI_ComboBoxItem ci = item.AddComponent<MUI_ComboBoxItem>();
					ci.text = Child(item, "Text").AddComponent<TextMesh>();
					ci.checkIcon = Child(item, "Check");
					ci.checkIcon.AddComponent<MeshRenderer>();
					MUI_click_CallFunction_Int call = ci.checkIcon.AddComponent<MUI_click_CallFunction_Int>();
					// Each item's check icon sends its click back to the combo box.
					call.objectToCall = c.gameObject;
					call.functionToCall = "OnClickItem";
				}
				c.listItemPrefab = c.itemsList.transform.Find("Item").gameObject;
				c.listItemPrefabNext = c.itemsList.transform.Find("ItemNext").gameObject;
			});
			EngineHost.RunFrames(1);
			combo.AddItem("Easy");
			combo.AddItem("Normal");
			combo.AddItem("Hard");
			Assert.Equal("Easy", combo.selectedText.text);
			combo.SendMessage("Click");
			Assert.True(combo.IsOpen());
			Transform list = combo.itemsList.transform;
			Assert.Equal(3 + 3, list.childCount);	// background, the two templates and three items
			// Child 5 is the third item, after the background, the two templates and two items.
			MUI_ComboBoxItem hard = list.GetChild(5).GetComponent<MUI_ComboBoxItem>();
			Assert.Equal("Hard", hard.text.text);
			hard.checkIcon.SendMessage("Click");
			Assert.False(combo.IsOpen());
			Assert.Equal("Hard", combo.selectedText.text);
			// "Hard" is the third item added, so its index is 2.
			Assert.Equal(2, result.param);
		}

		// the tree dropdown opens its levels, a leaf click sets the field and reports the item; a value is found anywhere in the tree.
		[Fact]
		public void TreeDropdownSelectsLeafAndFindsValues()
		{
			TestWorld.Fresh();
			UI.UIDropdown dropdown = Make<UI.UIDropdown>("Dropdown", d =>
			{
				WindowItem field = Child(d.gameObject, "Field").AddComponent<WindowItem>();
				GameObject ft = Child(field.gameObject, "Text");
				field.textMeshes = new[] { ft.AddComponent<TextMesh>() };
				ft.AddComponent<MUI_setup_TextArea>();
				field.meshFilters = new[] { Child(field.gameObject, "Icon").AddComponent<MeshFilter>() };
				WindowItem prefab = Child(d.gameObject, "Item").AddComponent<WindowItem>();
				GameObject pt = Child(prefab.gameObject, "Text");
				prefab.textMeshes = new[] { pt.AddComponent<TextMesh>() };
				pt.AddComponent<MUI_setup_TextArea>();
				prefab.meshFilters = new[] { Child(prefab.gameObject, "Icon").AddComponent<MeshFilter>() };
				MUI_click_CallFunction_String call = prefab.gameObject.AddComponent<MUI_click_CallFunction_String>();
				call.objectToCall = d.gameObject;
				call.functionToCall = "SelectItem";
				prefab.objects = new[] { prefab.gameObject };
				// field and itemPrefab are private, so they are set by reflection inside the setup
				// callback.
				SetField(d, "field", field);
				SetField(d, "itemPrefab", prefab);
			});
			UI.TreeViewItem picked = null;
			dropdown.OnSelectItem = i => picked = i;
			dropdown.Build(new[] {
				new UI.TreeViewItem("Weapons", null, new[] { new UI.TreeViewItem("Lasers", null, new[] { new UI.TreeViewItem("Pulse laser", null, (object)1) }) }),
				new UI.TreeViewItem("Shield", null, (object)2) });
			dropdown.Show();
			Transform rootHolder = dropdown.transform.Find("Holder");
			Assert.True(rootHolder.gameObject.activeSelf);
			Assert.Equal(2, rootHolder.childCount);
			rootHolder.GetChild(0).SendMessage("Click");	// Weapons: opens its level
			Assert.False(rootHolder.gameObject.activeSelf);
			// A path of indices separated by '|'. "0|0" opens Lasers under Weapons, and "0|0|0"
			// picks the leaf.
			dropdown.SendMessage("SelectItem", "0|0");
			dropdown.SendMessage("SelectItem", "0|0|0");
			Assert.Equal("Pulse laser", picked.name);
			Assert.Equal("Pulse laser", dropdown.transform.Find("Field/Text").GetComponent<TextMesh>().text);

			dropdown.SetValue((object)2);	// after a two-deep subtree
			Assert.Equal("Shield", dropdown.transform.Find("Field/Text").GetComponent<TextMesh>().text);
			// A null value empties the field.
			dropdown.SetValue((object)null);
			Assert.Equal("", dropdown.transform.Find("Field/Text").GetComponent<TextMesh>().text);
		}

		// a window shown from another re-opens its caller on Hide; Active follows; list grids place prefab items, skipping filtered ones.
		[Fact]
		public void WindowHideReopensCallerAndGridPlacesItems()
		{
			TestWorld.Fresh();
			LevelEditor.LevelEditorHelp main = Make<LevelEditor.LevelEditorHelp>("Main", w => { });
			LevelEditor.LevelEditorHelp detail = Make<LevelEditor.LevelEditorHelp>("Detail", w => { });
			detail.gameObject.SetActive(false);
			main.Show("campaign");
			Assert.Same(main, Window.Active);
			// Switching hides main and remembers it as the caller of detail.
			Window.SwitchWindow(main, detail, "ship");
			Assert.False(main.IsVisible);
			Assert.Same(detail, Window.Active);
			detail.Hide();
			Assert.False(detail.IsVisible);
			Assert.True(main.IsVisible);
			Assert.Same(main, Window.Active);

			WindowItem prefab = Make<WindowItem>("Row", r => r.transform.localPosition = new Vector3(1, 2, 0));
			prefab.gameObject.SetActive(false);
			Transform holder = null;
			Window.CreateHolder(ref holder, main.transform);
			List<int> built = new List<int>();
			// 5 items in 2 columns, with a step of 3 in x and 1 in y from the prefab's position.
			// Item 2 is filtered out.
			int count = Window.BuildListGrid(5, 2, 3f, 1f, Window.GridAlignment.Side, holder, prefab.transform, prefab, i => i != 2, (i, c) => built.Add(i));
			Assert.Equal(4, count);
			Assert.Equal(new[] { 0, 1, 3, 4 }, built.ToArray());
			// The second cell: (1, 2) + (3, 0) = (4, 2).
			Assert.Equal(new Vector3(4, 2, 0), holder.GetChild(1).localPosition);
			// The third item built is item 3. It starts the second row at (1, 2) − (0, 1), because
			// the skipped item leaves no gap.
			Assert.Equal(new Vector3(1, 1, 0), holder.GetChild(2).localPosition);
			Window.EmptyHolder(holder);
			// Destroy only takes effect at the end of a frame, so the children are gone after it.
			EngineHost.RunFrames(1);
			Assert.Equal(0, holder.childCount);
		}

		// the help button shows the overlay with frames around the listed controls; a click on a frame shows its description.
		[Fact]
		public void HelpOverlayFramesControlsAndDescribesClickedOne()
		{
			TestWorld.Fresh();
			StartPointer().GetComponent<Camera>().nearClipPlane = 0.01f;	// the overlay sits 0.25 in front of the UI camera
			GameObject target = Button("Undock", new Vector3(3, 0, 5));
			target.GetComponent<BoxCollider>().size = new Vector3(2, 1, 0);
			WindowHelper helper = Make<WindowHelper>("Help", h =>
			{
				SetField(h, "clickableItems", new[] { new WindowHelper.Descriptor { target = target.GetComponent<Collider>(), desc = "Leave the station" } });
				SetField(h, "defaultDescriptor", new WindowHelper.Descriptor { desc = "Station menu" });
				SetField(h, "container", Child(h.gameObject, "Container").transform);
			});
			helper.gameObject.SetActive(false);
			WindowHelperButton open = new GameObject("HelpButton").AddComponent<WindowHelperButton>();
			SetField(open, "target", helper);
			open.SendMessage("Click");
			Assert.True(helper.gameObject.activeSelf);
			Transform container = helper.transform.Find("Container");
			Assert.True(container.GetChild(1).gameObject.activeSelf);	// the default description
			Transform frame = helper.transform.Find("Holder").GetChild(0);
			// The frame is centred on the button it surrounds.
			Assert.Equal(3f, frame.position.x, 3);

			Vector3 screen = centre + new Vector3(3f / 5f * Screen.height / 2, 0, 0);	// x 3 on the orthographic camera of size 5
			Press(screen);
			Release(screen);
			Assert.True(container.GetChild(0).gameObject.activeSelf);
			Assert.False(container.GetChild(1).gameObject.activeSelf);
			Assert.Equal("Leave the station", container.GetChild(0).GetComponentInChildren<TextMesh>().text);
			helper.SendMessage("Click");	// back to the frames
			helper.SendMessage("Click");	// nothing selected: closes
			Assert.False(helper.gameObject.activeSelf);
		}

		// a default frame around a control with no default text shows without an error.
		[Fact]
		public void HelpOverlayShowsDefaultFrameWithoutDefaultText()
		{
			TestWorld.Fresh();
			StartPointer().GetComponent<Camera>().nearClipPlane = 0.01f;
			GameObject target = Button("Undock", new Vector3(3, 0, 5));
			WindowHelper helper = Make<WindowHelper>("Help", h =>
			{
				// A target but no description. This must still show its frame.
				SetField(h, "defaultDescriptor", new WindowHelper.Descriptor { target = target.GetComponent<Collider>() });
				SetField(h, "container", Child(h.gameObject, "Container").transform);
			});
			helper.Show();
			Assert.True(helper.transform.Find("Holder").GetChild(0).gameObject.activeSelf);
		}

		// queued dialogues show one after another as each is closed.
		[Fact]
		public void QueuedDialoguesShowInTurn()
		{
			TestWorld.Fresh();
			Dialogue d = StartDialogue(10);
			List<string> closed = new List<string>();
			DialogueQueue.Add("Welcome aboard", r => closed.Add("first"));
			DialogueQueue.Add("Your first mission", r => closed.Add("second"));
			EngineHost.RunFrames(1);
			Assert.Equal("Welcome aboard", d.textMessage.text);
			EngineHost.RunFrames(2);
			Assert.Equal("Welcome aboard", d.textMessage.text);	// the next waits
			Dialogue.Close();
			EngineHost.RunFrames(1);
			Assert.Equal("Your first mission", d.textMessage.text);
			Dialogue.Close();
			// The close callbacks run in the order the dialogues were queued.
			Assert.Equal(new[] { "first", "second" }, closed.ToArray());
		}

		// a held dialogue waits behind its icon (the HUD hidden) until the icon is clicked; asking to show with none held does nothing.
		[Fact]
		public void HeldDialogueWaitsBehindIcon()
		{
			TestWorld.Fresh();
			typeof(DialogueHolder).GetField("dialogs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);	// a new game
			Dialogue d = StartDialogue(10);
			MeshRenderer hud = new GameObject("Hud").AddComponent<MeshRenderer>();
			DialogueHolder holder = Make<DialogueHolder>("Holder", h => { h.icon = new GameObject("Icon"); h.icon_PC = new GameObject("IconPC"); h.toHide = new[] { hud }; });
			Assert.False(holder.icon.activeSelf);
			DialogueHolder.Show();	// nothing held
			EngineHost.RunFrames(1);
			Assert.False(Dialogue.IsVisible());

			DialogueHolder.Add("Pirates spotted near the gate");
			Assert.True(holder.icon.activeSelf);
			Assert.False(hud.enabled);
			Assert.False(Dialogue.IsVisible());
			holder.ShowHoldedDialogue();	// the icon's click
			EngineHost.RunFrames(1);
			Assert.Equal("Pirates spotted near the gate", d.textMessage.text);
			Dialogue.Close();
			EngineHost.RunFrames(2);
			Assert.False(holder.icon.activeSelf);
			Assert.True(hud.enabled);
			Assert.False(DialogueHolder.IsActive());
		}

		// on a touch device a touch off the buttons places the stick; moving that finger (whatever its id) gives the stick axis; lifting hides it.
		[Fact]
		public void TouchStickFollowsItsFinger()
		{
			TestWorld.Fresh();
			MUI_data.Init();
			StartPointer();
			// The platform flag is static, so it is restored in the finally block even when an
			// assert fails.
			bool touchDevice = Platform.haveTouch;
			Platform.haveTouch = true;
			try
			{
				VirtualJoystick stick = Make<VirtualJoystick>("Joystick", j =>
				{
					j.pivot = Child(j.gameObject, "Pivot").transform;
					j.bkg = Child(j.pivot.gameObject, "Bkg").transform;
					j.stick = Child(j.pivot.gameObject, "Stick").transform;
				});
				EngineHost.RunFrames(1);
				Assert.False(stick.pivot.gameObject.activeSelf);
				Vector2 start = new Vector2(300, 300);
				// A finger id other than 0, so the stick has to follow the touch by its id.
				InputHost.SetTouches(new Touch { fingerId = 3, position = start, phase = TouchPhase.Began });
				EngineHost.RunFrames(1);
				Assert.True(stick.pivot.gameObject.activeSelf);
				// Moved sideways by 1/20 of the screen height, so the axis is positive in x and
				// zero in y.
				InputHost.SetTouches(new Touch { fingerId = 3, position = start + new Vector2(Screen.height / 20f, 0), phase = TouchPhase.Moved });
				EngineHost.RunFrames(1);
				Assert.True(stick.pivot.gameObject.activeSelf);
				Assert.True(VirtualJoystick.axis.x > 0.1f);
				Assert.Equal(0f, VirtualJoystick.axis.y, 3);
				// No touches at all means the finger was lifted.
				InputHost.SetTouches();
				EngineHost.RunFrames(1);
				Assert.False(stick.pivot.gameObject.activeSelf);
			}
			finally
			{
				Platform.haveTouch = touchDevice;
			}
		}
	}
}
