using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace GameTests
{
	// the MUI kit, windows, dialogues and input.
	public class MuiTests
	{
		/// <summary>
		/// Screen centre in pixels. Screen.width and Screen.height are ints, so the division
		/// truncates: a width of 1281 gives 640. The value is read once, when the class loads, and
		/// later screen size changes don't reach it.
		/// </summary>
		internal static readonly Vector3 centre = new Vector3(Screen.width / 2, Screen.height / 2, 0);

		// The UI camera with MUI_Input, looking along +z from the origin, as the menu scenes have it.
		internal static MUI_Input StartPointer()
		{
			GameObject cam = new GameObject("UICamera");
			// The object stays inactive while its components are added, so MUI_Input wakes only
			// once the orthographic Camera is already on it.
			cam.SetActive(false);
			cam.AddComponent<Camera>().orthographic = true;
			MUI_Input input = cam.AddComponent<MUI_Input>();
			cam.SetActive(true);
			// One frame lets MUI_Input start before the first press is sent.
			EngineHost.RunFrames(1);
			return input;
		}

		// A button on the MUI layer at a world position (its box collider is what the pointer hits).
		internal static GameObject Button(string name, Vector3 position)
		{
			GameObject go = new GameObject(name);
			// The pointer only hits colliders on the MUI layer, so a button on another layer gets
			// no Down, Up or Click.
			go.layer = LayerMask.NameToLayer("MUI");
			go.transform.position = position;
			go.AddComponent<BoxCollider>();
			return go;
		}

		/// <summary>
		/// The position and button state are set first, then one frame runs so MUI_Input reads them
		/// in its update.
		/// </summary>
		internal static void Press(Vector3 at)
		{
			InputHost.SetMousePosition(at);
			InputHost.SetMouseButton(0, true);
			EngineHost.RunFrames(1);
		}

		internal static void Release(Vector3 at)
		{
			InputHost.SetMousePosition(at);
			InputHost.SetMouseButton(0, false);
			EngineHost.RunFrames(1);
		}

		// a mouse click on a MUI collider becomes Down, Up and Click; the click shows and hides objects.
		[Fact]
		public void MouseClickOnMuiColliderRunsClickAction()
		{
			TestWorld.Fresh();
			StartPointer();
			GameObject button = Button("Button", new Vector3(0, 0, 5));
			MUI_click_ShowHideObjects showHide = button.AddComponent<MUI_click_ShowHideObjects>();
			showHide.objectToShow = new[] { new GameObject("Window") };
			showHide.objectToHide = new[] { new GameObject("Menu") };
			// The window starts hidden, so finding it active after the release proves the click
			// ran.
			showHide.objectToShow[0].SetActive(false);

			Press(centre);
			// The pressed object is held while the button is down and cleared on release.
			Assert.Same(button, MUI_Input.MUIObject);
			Release(centre);
			Assert.True(showHide.objectToShow[0].activeSelf);
			Assert.False(showHide.objectToHide[0].activeSelf);
			Assert.Null(MUI_Input.MUIObject);
		}

		// a press released off the button is no click; a touch tap works as the mouse does; a far drag starts dragging.
		[Fact]
		public void ReleaseOffButtonIsNoClickTouchTapClicksDragStarts()
		{
			TestWorld.Fresh();
			StartPointer();
			GameObject button = Button("Button", new Vector3(0, 0, 5));
			MUI_click_ShowHideObjects showHide = button.AddComponent<MUI_click_ShowHideObjects>();
			showHide.objectToShow = new[] { new GameObject("Window") };
			showHide.objectToHide = new GameObject[0];
			showHide.objectToShow[0].SetActive(false);

			Press(centre);
			// A 300 pixel move with the button held, over one frame, is enough to count as a drag.
			InputHost.SetMousePosition(centre + new Vector3(300, 0, 0));
			EngineHost.RunFrames(1);
			Assert.True(MUI_Input.drag);
			Release(centre + new Vector3(300, 0, 0));
			Assert.False(showHide.objectToShow[0].activeSelf);
			// The drag flag is checked only after one more frame than the release.
			EngineHost.RunFrames(1);
			Assert.False(MUI_Input.drag);

			// The window is still hidden after the dragged release, so showing it here comes from
			// the tap alone. Began and Ended fall on separate frames.
			InputHost.SetTouches(new Touch { fingerId = 0, position = centre, phase = TouchPhase.Began });
			EngineHost.RunFrames(1);
			InputHost.SetTouches(new Touch { fingerId = 0, position = centre, phase = TouchPhase.Ended });
			EngineHost.RunFrames(1);
			Assert.True(showHide.objectToShow[0].activeSelf);
		}

		// the mouse wheel gives a zoom value; a long press calls the long-press function with its parameter.
		[Fact]
		public void WheelZoomsAndLongPressCallsFunction()
		{
			TestWorld.Fresh();
			StartPointer();
			// zoomVal is not the raw axis value: 0.2 on the wheel reads as 0.5.
			InputHost.SetAxis("Mouse ScrollWheel", 0.2f);
			EngineHost.RunFrames(1);
			Assert.True(MUI_Input.zoom);
			Assert.Equal(0.5f, MUI_Input.zoomVal, 3);

			GameObject button = Button("Button", new Vector3(0, 0, 5));
			MUI_LongPress_CallFunction longPress = button.AddComponent<MUI_LongPress_CallFunction>();
			GameObject target = new GameObject("Target");
			MUI_click_CallFunction_Int setter = target.AddComponent<MUI_click_CallFunction_Int>();
			longPress.objectToCall = target;
			longPress.functionToCall = "MUI_SetParam";
			longPress.param = 7;
			Press(centre);
			// The button stays held for 40 frames with no release, to pass the long-press time.
			EngineHost.RunFrames(40);
			Assert.Equal(7, setter.param);
			Assert.True(MUI_Input.longdrag);
			Release(centre);
		}

		// click actions: a function with an int parameter, a UnityEvent, a URL (from the game config with "#").
		[Fact]
		public void ClickActionsCallFunctionInvokeEventOpenUrl()
		{
			TestWorld.Fresh();
			GameObject target = new GameObject("Target");
			MUI_click_ShowHideObjects shown = target.AddComponent<MUI_click_ShowHideObjects>();
			shown.objectToShow = new[] { new GameObject("Panel") };
			shown.objectToShow[0].SetActive(false);
			shown.objectToHide = new GameObject[0];

			GameObject intButton = new GameObject("IntButton");
			MUI_click_CallFunction_Int callInt = intButton.AddComponent<MUI_click_CallFunction_Int>();
			GameObject setterTarget = new GameObject("Setter");
			MUI_click_CallFunction_Int receiver = setterTarget.AddComponent<MUI_click_CallFunction_Int>();
			callInt.objectToCall = setterTarget;
			callInt.functionToCall = "MUI_SetParam";
			// The parameter is set on the button first, and Click then passes it to objectToCall's
			// function, which sets receiver.param to 3.
			intButton.SendMessage("MUI_SetParam", 3);
			intButton.SendMessage("Click");
			Assert.Equal(3, receiver.param);

			GameObject actionButton = new GameObject("ActionButton");
			MUI_click_Action action = actionButton.AddComponent<MUI_click_Action>();
			UnityEvent onClick = new UnityEvent();
			onClick.AddListener(shown.Click);
			// onClick is a private instance field. If the field name does not match, GetField
			// returns null and SetValue throws.
			typeof(MUI_click_Action).GetField("onClick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(action, onClick);
			actionButton.SendMessage("Click");
			Assert.True(shown.objectToShow[0].activeSelf);

			GameObject urlButton = new GameObject("UrlButton");
			urlButton.AddComponent<MUI_click_OpenUrl>();
			// With no SetUrl, Click opens the address from the game config.
			urlButton.SendMessage("Click");
			urlButton.SendMessage("SetUrl", "");
			urlButton.SendMessage("Click");	// empty address: nothing opened
			// Exactly one address is listed, so the click with an empty address added nothing.
			Assert.Equal(new[] { "https://play.google.com/store/apps/developer?id=Sample+Studio" }, EngineHost.OpenedURLs.ToArray());
		}
	
		// A component on a new object, its fields set before Awake as a scene or prefab has them.
		internal static T Make<T>(string name, Action<T> setup, Transform parent = null) where T : Component
		{
			GameObject go = new GameObject(name);
			// The object is kept inactive so that setup runs before the component's Awake.
			go.SetActive(false);
			// worldPositionStays false keeps the child's local position at zero under the parent.
			if (parent != null) go.transform.SetParent(parent, false);
			T c = go.AddComponent<T>();
			setup(c);
			go.SetActive(true);
			return c;
		}

		internal static GameObject Quad(string name, Transform parent, Vector3 localPos, Vector3 size, string material)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			go.transform.localPosition = localPos;
			// The mesh has only bounds, no vertices. Its bounds are the collider size, so the
			// renderer and the collider match.
			go.AddComponent<MeshFilter>().sharedMesh = new Mesh { bounds = new Bounds(Vector3.zero, size) };
			go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = material };
			go.AddComponent<BoxCollider>().size = size;
			return go;
		}

		internal static GameObject Child(GameObject parent, string name)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		internal static TextMesh Text(GameObject parent, string name, float width)
		{
			GameObject go = Child(parent, name);
			// wantedWidth has to be set before MUI_setup_LineBreak wakes, so the object is
			// activated only afterwards.
			go.SetActive(false);
			TextMesh tm = go.AddComponent<TextMesh>();
			go.AddComponent<MUI_setup_LineBreak>().wantedWidth = width;
			go.SetActive(true);
			return tm;
		}

		static GameObject ButtonWithLabel(GameObject parent, string name)
		{
			GameObject b = Child(parent, name);
			Text(b, "Label", 3);
			return b;
		}

		// The dialogue window of the scenes (inactive until shown).
		internal static Dialogue StartDialogue(int maxLines)
		{
			GameObject root = new GameObject("Dialogue");
			// Every field is assigned while the root is inactive, so Dialogue's Awake sees them
			// all.
			root.SetActive(false);
			Dialogue d = root.AddComponent<Dialogue>();
			d.maxLines = maxLines;
			d.picture = Child(root, "Picture").AddComponent<MeshRenderer>();
			d.buttonClose = ButtonWithLabel(root, "Close");
			d.buttonYes = ButtonWithLabel(root, "Yes");
			d.buttonNo = ButtonWithLabel(root, "No");
			d.buttonNext = ButtonWithLabel(root, "Next");
			d.buttonPrev = ButtonWithLabel(root, "Prev");
			// The message text is 30 wide, and the long text below wraps and pages at that width.
			d.textMessage = Text(root, "Message", 30);
			d.textPortrait = Text(root, "Portrait", 3);
			root.SetActive(true);
			return d;
		}

		// a long text is wrapped to the width and paged; Next/Prev page through; Close on the last page ends it.
		[Fact]
		public void DialogueWrapsPagesAndCloses()
		{
			TestWorld.Fresh();
			Dialogue d = StartDialogue(2);
			Assert.False(Dialogue.IsVisible());
			bool? closed = null;
			// 14 words at 2 lines per page give more than one page. On the first page Next shows
			// and Close does not.
			Dialogue.Show("one two three four five six seven eight nine ten eleven twelve thirteen fourteen", r => closed = r);
			Assert.True(Dialogue.IsVisible());
			Assert.True(d.buttonNext.activeSelf);
			Assert.False(d.buttonClose.activeSelf);
			string first = d.textMessage.text;
			Assert.Contains("\n", first);
			Assert.StartsWith("one two", first);

			int pages = 1;
			// The cap of 20 ends the loop if Next never hides.
			while (d.buttonNext.activeSelf && pages < 20)
			{
				d.Next();
				pages++;
			}
			Assert.True(pages > 1);
			Assert.True(d.buttonClose.activeSelf);
			Assert.EndsWith("fourteen", d.textMessage.text);
			d.Prev();
			Assert.True(d.buttonNext.activeSelf);
			Dialogue.Close();
			// Close reports false to the callback; false rather than null shows the callback ran.
			Assert.False(closed);
			Assert.False(Dialogue.IsVisible());
		}

		// a yes/no dialogue answers true on Yes.
		[Fact]
		public void DialogueYesNoAnswersYes()
		{
			TestWorld.Fresh();
			Dialogue d = StartDialogue(10);

			bool answer = false;
			Dialogue.ShowYesNo("Undock now?", "", "", r => answer = r);
			Assert.True(d.buttonYes.activeSelf);
			Assert.Equal("Undock now?", d.textMessage.text);
			d.Yes();
			Assert.True(answer);
			// The answer is also kept in the static result.
			Assert.True(Dialogue.result);
		}

		// a toast shows its text for its time, then hides; the message box shows OK for a message, Yes/No for a question.
		[Fact]
		public void MessageToastTimesOutAndMessageBoxShowsButtons()
		{
			TestWorld.Fresh();
			GameObject root = new GameObject("Message");
			root.SetActive(false);
			Message msg = root.AddComponent<Message>();
			msg.text = Child(root, "Text").AddComponent<TextMesh>();
			msg.bkg = Child(root, "Bkg");
			root.SetActive(true);
			Assert.False(Message.IsVisible());
			Message.Show("Docking permitted", 1f);
			// The toast takes two frames to appear.
			EngineHost.RunFrames(2);
			Assert.True(Message.IsVisible());
			Assert.True(msg.bkg.transform.localScale.x > 1f);	// background fitted around the text
			// Its 1 second has passed within these 60 frames.
			EngineHost.RunFrames(60);
			Assert.False(Message.IsVisible());

			GameObject boxRoot = new GameObject("MessageBox");
			boxRoot.SetActive(false);
			MessageBox box = boxRoot.AddComponent<MessageBox>();
			box.tm = Text(boxRoot, "Text", 5);
			// The order is OK, OKGold, Yes, No; the checks below use index 0 for OK and 2 and 3
			// for Yes and No.
			box.buttons = new[] { Child(boxRoot, "OK"), Child(boxRoot, "OKGold"), Child(boxRoot, "Yes"), Child(boxRoot, "No") };
			boxRoot.SetActive(true);
			Assert.False(MessageBox.IsOpen());
			MessageBox.Show("Not enough credits");
			Assert.True(box.buttons[0].activeSelf);
			Assert.False(box.buttons[2].activeSelf);
			MessageBox.ShowYesNo("Sell the ship?");
			Assert.True(box.buttons[2].activeSelf && box.buttons[3].activeSelf);
			Assert.False(box.buttons[0].activeSelf);
			boxRoot.SendMessage("Yes");	// the Yes button calls it
			Assert.True(MessageBox.yes);
		}
	
		// with no controllers, the controls still answer the keyboard: Escape opens the menu.
		[Fact]
		public void ControlsAnswerKeyboardWithoutControllers()
		{
			TestWorld.Fresh();
			Assert.False(ControllerInput.GetPause());	// creates the input object from its prefab
			// Four frames let the new input object start before the checks.
			EngineHost.RunFrames(4);
			Assert.False(ControllerInput.HaveAttachedJoystick());
			InputHost.SetKey(KeyCode.Escape, true);
			Assert.True(ControllerInput.GetMenu());
			EngineHost.RunFrames(1);
			Assert.False(ControllerInput.GetMenu());	// only on the frame the key goes down
		}

		// the menu key is asked for in the first frames, before the input object has its player: no request, no error.
		[Fact]
		public void MenuKeyBeforeControlsStartIsNotAnError()
		{
			TestWorld.Fresh();
			Assert.False(ControllerInput.GetPause());	// creates the input object from its prefab
			// No frame has run yet, so the input object has not started when the menu key is asked
			// for.
			Assert.False(ControllerInput.GetMenu());
		}
	}
}
