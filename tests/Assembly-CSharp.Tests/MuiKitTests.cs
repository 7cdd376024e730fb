using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static GameTests.MuiTests;

namespace GameTests
{
	// Issue 13, second part: scrolling, text input, panels, carousel, widgets, windows, conditional objects, pad and touch input.
	public class MuiKitTests
	{
		// A component on a new object, its fields set before Awake as a scene or prefab has them.
		static T Make<T>(string name, Action<T> setup, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			if (parent != null) go.transform.parent = parent;
			T c = go.AddComponent<T>();
			setup(c);
			go.SetActive(true);
			return c;
		}

		static GameObject Quad(string name, Transform parent, Vector3 localPos, Vector3 size, string material)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = localPos;
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, size) };
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = material };
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		// J150: dragging the pointer moves a MUI_Scroll within its size; the wheel scrolls it back; the wheel zooms a MUI_zoom panel.
		[Fact]
		public void DragAndWheelScrollWithinSizeAndWheelZooms()
		{
			TestWorld.Fresh();
			StartPointer();
			MUI_Scroll scroll = Make<MUI_Scroll>("List", s => { s.size = new Vector2(0, 6); s.startOffset = new Vector2(0, 3); s.speed = 10; });
			MUI_zoom zoom = Make<MUI_zoom>("Map", z => z.mid = 1.2f);
			EngineHost.RunFrames(1);
			Assert.Equal(1.2f, zoom.transform.localScale.x, 3);

			Press(centre);
			for (int i = 1; i <= 10; i++)
			{
				InputHost.SetMousePosition(centre + new Vector3(0, 100 * i, 0));
				EngineHost.RunFrames(1);
			}
			Assert.True(MUI_Input.drag);
			Assert.Equal(6f, scroll.transform.localPosition.y, 3);	// clamped at the end of the list
			Release(centre + new Vector3(0, 1000, 0));
			EngineHost.RunFrames(1);

			InputHost.SetAxis("Mouse ScrollWheel", 0.2f);
			EngineHost.RunFrames(2);
			Assert.True(scroll.transform.localPosition.y < 6f);
			Assert.True(zoom.transform.localScale.x > 1.2f);
			InputHost.SetAxis("Mouse ScrollWheel", 0f);
			scroll.ScrollTo(0, -100);
			Assert.Equal(6f, scroll.transform.localPosition.y, 3);
		}

		// J150: a clipped list swaps in the clipped materials with the clip area, turns off colliders of rows out of view,
		// and ScrollTo/EnsureVisible move the container within its margins.
		[Fact]
		public void ClippedScrollClipsRowsAndScrollsToThem()
		{
			TestWorld.Fresh();
			GameObject container = null;
			GameObject[] rows = new GameObject[10];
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
			Assert.Equal(-5f, m.GetFloat("_ClipMinY"), 3);
			Assert.True(scroll.HaveClippedContentsY());
			Assert.True(scroll.scrollbarVert.activeSelf);
			Assert.True(rows[2].GetComponent<BoxCollider>().enabled);
			Assert.False(rows[8].GetComponent<BoxCollider>().enabled);

			scroll.EnsureVisible(rows[8].transform.position);
			Assert.True(rows[8].GetComponent<BoxCollider>().enabled);
			Assert.False(rows[0].GetComponent<BoxCollider>().enabled);
			scroll.ScrollToTop();
			Assert.Equal(0f, container.transform.localPosition.y, 3);
			scroll.ScrollToBottom();
			Assert.True(scroll.IsScrolledToBottom());
		}

		// J160: objects shown by a callback's answer, after a delay, while another is visible; deleted by a setting, by time, all but one.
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
			MUI_HideObjectsWhenVisible hider = Make<MUI_HideObjectsWhenVisible>("Window", h => h.objects = new[] { hud, null });
			Assert.False(hud.activeSelf);
			hider.gameObject.SetActive(false);
			Assert.True(hud.activeSelf);

			// eCheck flag 0 is off by default: the "delete when off" object goes, the "delete when on" one stays
			DeleteWhenCheck whenOff = Make<DeleteWhenCheck>("WhenOff", d => { d.check = (eCheck)0; d.notChecked = true; });
			DeleteWhenCheck whenOn = Make<DeleteWhenCheck>("WhenOn", d => d.check = (eCheck)0);
			DeleteTimed timed = Make<DeleteTimed>("Timed", d => d.time = 0.5f);
			GameObject parent = new GameObject("Parent");
			DeleteAllButOne variants = Make<DeleteAllButOne>("Variants", d => { Child(d.gameObject, "A"); Child(d.gameObject, "B"); }, parent.transform);
			DetachOnStart detach = Make<DetachOnStart>("Detach", d => { }, parent.transform);
			EngineHost.RunFrames(2);
			Assert.False(later.activeSelf);
			Assert.True(whenOff == null);
			Assert.False(whenOn == null);
			Assert.True(variants == null);
			Assert.Equal(1, parent.transform.childCount);	// one variant kept, the detached object gone from the parent
			Assert.Null(detach.transform.parent);
			EngineHost.RunFrames(60);
			Assert.True(later.activeSelf);
			Assert.True(timed == null);
		}

		// A text field as the scenes have it: the field object with its TextMesh child sized by MUI_setup_TextArea.
		static T Field<T>(string name, float w, float h, Action<T, TextMesh> setup, Transform parent = null) where T : Component
		{
			TextMesh tm = null;
			return Make<T>(name, f =>
			{
				GameObject t = Child(f.gameObject, "Text");
				tm = t.AddComponent<TextMesh>();
				tm.characterSize = 0.1f;
				MUI_setup_TextArea area = t.AddComponent<MUI_setup_TextArea>();
				area.W = w;
				area.H = h;
				setup(f, tm);
			}, parent);
		}

		static void Type(string s)
		{
			InputHost.SetInputString(s);
			EngineHost.RunFrames(1);
		}

		static void Key(KeyCode k)
		{
			InputHost.SetKey(k, true);
			EngineHost.RunFrames(1);
			InputHost.SetKey(k, false);
		}

		// J151: a clicked text field takes typed keys with a cursor (backspace, arrows), Enter ends; a password shows dots; the size limit shows n/limit.
		[Fact]
		public void TextFieldTakesKeysPasswordDotsAndSizeLimit()
		{
			TestWorld.Fresh();
			TextMesh limit = null;
			MUI_InputText field = Field<MUI_InputText>("Name", 10, 1, (f, tm) => { f.textMesh = tm; f.sizeLimit = 5; f.textSizeLimit = limit = Child(f.gameObject, "Limit").AddComponent<TextMesh>(); });
			EngineHost.RunFrames(2);
			field.SendMessage("Click");
			EngineHost.RunFrames(1);
			Type("Hello");
			Type("\b");
			Key(KeyCode.LeftArrow);
			Type("X");
			Assert.Equal("HelXl", field.GetText());
			Assert.Equal("HelXl", field.textMesh.text);
			Assert.NotNull(field.transform.Find("Cursor"));
			Type("!!\n");
			Assert.Equal("HelX!!l", field.GetText());
			EngineHost.RunFrames(1);
			Assert.Null(field.transform.Find("Cursor"));	// input ended
			Assert.Equal("7/5", limit.text);
			Assert.True(field.IsSizeLimitExceeded());
			Assert.Equal(field.colorSizeLimitExceeded, limit.color);

			MUI_InputText pass = Field<MUI_InputText>("Password", 10, 1, (f, tm) => { f.textMesh = tm; f.passwordInput = true; });
			EngineHost.RunFrames(2);
			pass.text = "secret";
			Assert.Equal("••••••", pass.textMesh.text);
			Assert.Equal("secret", pass.GetText());
		}

		// J151: the on-screen keyboard (opened by the field's MUI_Show_ScreenKeyboard on a pad click) fills the field: keys, SHIFT, BACKSPACE, ENTER.
		[Fact]
		public void ScreenKeyboardFillsField()
		{
			TestWorld.Fresh();
			MUI_InputText kbdInput = null;
			MUI_ScreenKeyboard kbd = Make<MUI_ScreenKeyboard>("Keyboard", k =>
			{
				foreach (string key in new[] { "q", "w", "e", "r", "t", "y", "u", "i", "o", "p", "a", "s", "d", "f", "g", "h", "j", "k", "l", "z", "x", "c", "v", "b", "n", "m", "@", " ", ".", "SHIFT", "SYMBOLS" })
					Child(Child(k.gameObject, key), "Label").AddComponent<TextMesh>();
				kbdInput = Field<MUI_InputText>("Input", 10, 1, (f, tm) => f.textMesh = tm, k.transform);
				k.inputText = kbdInput;
				k.hideShowWindows = new GameObject[0];
			});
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
			kbd.OnKeyPressed("SHIFT");
			Assert.Equal("Q", kbd.transform.Find("q/Label").GetComponent<TextMesh>().text);
			kbd.OnKeyPressed("p");
			kbd.OnKeyPressed("SHIFT");
			kbd.OnKeyPressed("i");
			kbd.OnKeyPressed("x");
			kbd.OnKeyPressed("BACKSPACE");
			kbd.OnKeyPressed("?");	// no such key: ignored
			EngineHost.RunFrames(2);
			kbd.OnKeyPressed("ENTER");
			Assert.Equal("Pi", field.GetText());
			Assert.False(kbd.gameObject.activeSelf);
		}

		// J151: a multiline field wraps typed text into lines, Return starts a line, the character limit cuts and the limit label counts.
		[Fact]
		public void MultilineFieldWrapsAndLimitsCharacters()
		{
			TestWorld.Fresh();
			TextMesh counter = null;
			MUI_MultilineInputText field = Field<MUI_MultilineInputText>("Notes", 3, 1f, (f, tm) => f.textMesh = tm);
			MUI_InputLimitText limiter = null;
			field.gameObject.SetActive(false);
			counter = Child(field.gameObject, "Count").AddComponent<TextMesh>();
			limiter = field.gameObject.AddComponent<MUI_InputLimitText>();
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
			Assert.Equal(60, field.GetText().Length);
			Assert.StartsWith("the quick brown fox jumps over the lazy dog\nagain", field.GetText());
			Assert.Equal("60/60", counter.text);
		}

		// J152: a long text is wrapped and paged (Next shows the following lines, Close on the last page), a too long label is cut with "...",
		// a text area shrinks its text to fit, a text under a stretched parent keeps its proportions.
		[Fact]
		public void TextIsPagedCutFittedAndUnstretched()
		{
			TestWorld.Fresh();
			GameObject next = new GameObject("Next"), close = new GameObject("Close");
			MUI_multipage_text pages = Make<MUI_multipage_text>("Story", m =>
			{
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
			while (next.activeSelf && !close.activeSelf)
				pages.SendMessage("Next");
			Assert.True(close.activeSelf);
			Assert.EndsWith("lambda", pages.GetComponent<TextMesh>().text);

			TextMesh label = Make<TextMesh>("Label", t => { t.characterSize = 0.1f; t.text = "Hello world"; });
			MUI_cut_TextArea cut = label.gameObject.AddComponent<MUI_cut_TextArea>();
			cut.W = 0.55f;	// "Hello" is 0.48 wide
			EngineHost.RunFrames(1);
			Assert.Equal("He...", label.text);
			label.text = "<b><i>Hello</i></b>";	// tags take no width
			cut.TextChanged();
			Assert.Equal("<b><i>Hello</i></b>", label.text);
			label.text = "";
			cut.TextChanged();
			Assert.Equal("", label.text);

			TextMesh title = Make<TextMesh>("Title", t => { t.text = "Very long window title"; t.gameObject.AddComponent<MUI_setup_TextArea>().W = 5; });
			EngineHost.RunFrames(1);
			Assert.True(title.GetComponent<Renderer>().bounds.size.x <= 5.001f);
			Assert.True(title.characterSize < 1f);

			GameObject wide = new GameObject("Wide");
			wide.transform.localScale = new Vector3(4, 2, 1);
			MUI_setup_TextScale scaled = Make<MUI_setup_TextScale>("Caption", t => { }, wide.transform);
			EngineHost.RunFrames(1);
			Assert.Equal(0.5f, scaled.transform.localScale.x, 3);	// 4 x 0.5 = 2 x 1: no stretch
		}

		// J152: an icon is placed beside its text; visible items close up in order when one is hidden.
		[Fact]
		public void IconFollowsTextAndItemsCloseUp()
		{
			TestWorld.Fresh();
			MUI_data.Init();
			TextMesh text = Make<TextMesh>("Price", t => { t.text = "1200"; t.anchor = TextAnchor.MiddleLeft; });
			AdjustIconToText icon = Make<AdjustIconToText>("Icon", a =>
			{
				a.textObject = text.gameObject;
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
	}
}
