/*
 * Shows controller bindings in the UI. ControllerShortcut labels one action with text or a glyph,
 * and refreshes when control helpers toggle or a joystick is attached or removed. ControlsHelpLine
 * renders one action row. ControlsHelpWindow builds those rows from ControllerInput.helpActions
 * and stops time while it is open in flight. ControlsPadWindow writes each action into the
 * ControlsPadButton slots of a pad picture, matched through a button-name table.
 */
using UnityEngine;
using Rewired;
using System.Collections.Generic;
using System;

public class ControllerShortcut : MonoBehaviour {
	public ControllerInput.eAction action;
	public bool affectedByUiTransparency = false;
	public bool glyphColorFromText = false;
	public bool allowOnlyGlyph = false;
	public string format = "";
	protected TextMesh tm = null;
	protected Renderer r = null;
	/// <summary>
	/// Counts the frames left before UpdateText runs: 1 means the next Update, and 0 means no
	/// refresh is pending.
	/// </summary>
	protected int delayedUpdate = 0;
	protected GameObject glyphSubobject = null;
	protected bool canShowControlsHelpers = false;
	protected bool rendererEnabled = false;

	protected static GameObject prefabIcon = null;
	static Color defaultColor;
	protected bool checkChangedHaveJoystick = true;

	/// <summary>
	/// Shared by all instances. 0 means polling has not started; otherwise it holds the unscaled
	/// time of the next joystick poll.
	/// </summary>
	protected static float	lastCheckAttachedJoystickTime = 0;
	protected static bool	lastHaveJoystick = false;
	protected static int	lastHaveJoystickChangedFrame = 0;


	private void Awake() {
		tm = GetComponent<TextMesh> ();
		// Without a TextMesh the component stays inert, because tm stays null and UpdateText
		// returns at once.
		if (tm == null) {
			return;
		}
		tm.text = "";
		r = GetComponent<Renderer> ();
		SetEnabled (r, false);

		// Only the first instance to wake with the timer at 0 takes the initial joystick reading,
		// and it delays the first poll by one second.
		if(lastCheckAttachedJoystickTime == 0){
			lastCheckAttachedJoystickTime = Time.unscaledTime+1;
			lastHaveJoystick = ControllerInput.HaveAttachedJoystick();
		}
	}

	private void OnEnable () {
		delayedUpdate = 1;
	}

	private void OnDestroy () {
		// Any destroyed instance clears the shared timer, so the next Awake takes a fresh reading.
		lastCheckAttachedJoystickTime = 0;
	}

	private void Update () {
		if (delayedUpdate > 0) {
			--delayedUpdate;
			if (delayedUpdate == 0) {
				UpdateText ();
			}
		}
		else if (PlaneSteering.instance && canShowControlsHelpers != PlaneSteering.instance.CanShowControlsHelpers()) {
			
			// Helper visibility changed since the last refresh; this check is skipped while a
			// delayed refresh is pending.
			UpdateText ();
		}


		// Polls at most every half second of unscaled time, so polling continues while the game is
		// paused at time scale 0.
		if(lastCheckAttachedJoystickTime < Time.unscaledTime){
			lastCheckAttachedJoystickTime = Time.unscaledTime + 0.5f;
			if(lastHaveJoystick != ControllerInput.HaveAttachedJoystick()){
				lastHaveJoystick = ControllerInput.HaveAttachedJoystick();
				// Targeting the next frame lets every instance see the change, including instances
				// whose Update already ran this frame.
				lastHaveJoystickChangedFrame = Time.frameCount+1;
			}
		}
		if (checkChangedHaveJoystick && lastHaveJoystickChangedFrame == Time.frameCount) {
			delayedUpdate = 1;
		}
	}

	/// <summary>
	/// Builds the label from the action's first binding. It hides the label when helpers are off or
	/// no binding exists. It uses a glyph child when the binding comes with a glyph font, and plain
	/// or formatted text otherwise.
	/// </summary>
	public void UpdateText () {
		if (tm == null) {
			return;
		}
		if (PlaneSteering.instance) {
			canShowControlsHelpers = PlaneSteering.instance.CanShowControlsHelpers ();
		}
		else {
			canShowControlsHelpers = false;
		}
		if (!canShowControlsHelpers) {
			tm.text = "";
			SetEnabled (r, false);
			if (glyphSubobject != null) {
				glyphSubobject.SetActive (false);
			}
			return;
		}
		if (!ControllerInput.IsCreated ()) {
			ControllerInput.ForceCreate ();
			// Input is not ready yet, so the refresh is retried five frames later.
			delayedUpdate = 5;
			return;
		}
		Font font;
		string text;
		ControllerType controllerType;
		if (!ControllerInput.GetActionControlText (action, 0, out font, out text, out controllerType)) {
			tm.text = "";
			SetEnabled (r, false);
			if (glyphSubobject != null) {
				glyphSubobject.SetActive (false);
			}
			return;
		}

		if (font != null) {
			tm.text = "";
			SetEnabled (r, false);
			if (glyphSubobject == null) {
				if(prefabIcon == null){
					// The glyph prefab is loaded once and shared by all instances. Its color alpha
					// becomes the base value for UI transparency.
					prefabIcon = Resources.Load ("INPUT/GlyphText_Mission") as GameObject;
					var tmp = prefabIcon.GetComponent<TextMesh> ();
					if (tmp) {
						defaultColor = tmp.color;
					}
				}
				glyphSubobject = Instantiate(prefabIcon);
				glyphSubobject.SetActive (true);
				// The child is unparented first, and the parent setter keeps world scale. As a
				// result, the glyph's world scale ends up as the prefab scale times the UI scale.
				glyphSubobject.transform.parent = null;
				glyphSubobject.transform.localScale = prefabIcon.transform.localScale * MUI_data.scale;
				glyphSubobject.transform.parent = this.transform;
				glyphSubobject.transform.localPosition = Vector3.zero;
				gameObject.SendMessage ("ChangedContents", SendMessageOptions.DontRequireReceiver);
			}
			if (glyphSubobject != null) {
				glyphSubobject.SetActive (true);
				TextMesh tmGlyph = glyphSubobject.GetComponent<TextMesh> ();
				Renderer rGlyph = glyphSubobject.GetComponent<Renderer> ();
				tmGlyph.anchor = tm.anchor;
				tmGlyph.alignment = tm.alignment;
				tmGlyph.text = text;
				tmGlyph.font = font;
				rGlyph.material = font.material;
				if (glyphColorFromText) {
					tmGlyph.color = tm.color;
				}
				SetEnabled (rGlyph, true);
				if (affectedByUiTransparency) {
					Color c = tmGlyph.color;
					// The alpha comes from the prefab default rather than the current color, so
					// repeated refreshes do not compound the transparency.
					c.a = defaultColor.a * MUI_data.GetFloat (eSlider.UI_TRANSPARENT);
					tmGlyph.color = c;
				}
			}
		} else {
			if (allowOnlyGlyph) {
				tm.text = "";
			} else if (format.Length > 0) {


				string formatS = format;

				//translate maybe
				var posT = formatS.IndexOf('t');
				if (posT >= 0) {
					string strT;
					var posTE = formatS.IndexOf(' ', posT);
					if (posTE < 0) posTE = formatS.IndexOf('<', posT);
					if (posTE >= 0) {
						strT = formatS.Substring (posT, posTE - posT);
						formatS = formatS.Substring(0, posT) + Trl.Get(strT) + formatS.Substring(posTE);
					} else {
						strT = formatS.Substring(posT);
						formatS = formatS.Substring(0, posT) + Trl.Get(strT);
					}
				}



				tm.text = string.Format (formatS, text);
			} else {
				tm.text = text;
			}
			SetEnabled (r, true);
			if (glyphSubobject != null && glyphSubobject.activeSelf) {
				glyphSubobject.SetActive (false);
				gameObject.SendMessage ("ChangedContents", SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void SetEnabled(Renderer r, bool e){
		rendererEnabled = e;
		r.enabled = e;
	}

	/// <summary>
	/// A companion renderer or collider follows this label only by being switched off here; it is
	/// never switched back on.
	/// </summary>
	public void UpdateVisibleItem(Renderer r){
		if (!rendererEnabled) {
			r.enabled = false;
		}
	}
	public void UpdateVisibleItem(Collider c){
		if (!rendererEnabled) {
			c.enabled = false;
		}
	}

}

public class ControlsHelpLine : MonoBehaviour {
	public ControllerInput.eAction action;
	/// <summary>
	/// 0 covers the whole action; a positive or negative value covers one axis direction and picks
	/// the _Pos or _Neg name suffix.
	/// </summary>
	public int actionDir = 0;
	public TextMesh	textNormal;
	public TextMesh	textGlyph;
	public TextMesh	actionName;
	protected static GameObject prefabIcon = null;


	private void Awake () {
		textNormal.text = "";
		textGlyph.text = "";
	}

	private void OnEnable () {
		UpdateText ();
	}

	public void UpdateText () {
		Font font;
		string text;
		ControllerType controllerType;
		// With no binding, both texts are cleared and the action name is left unchanged.
		if (!ControllerInput.GetActionControlText (action, actionDir, out font, out text, out controllerType)) {
			textNormal.text = "";
			textGlyph.text = "";
			return;
		}

		if (font != null) {
			textNormal.text = "";
			textGlyph.text = text;
			textGlyph.font = font;
			textGlyph.GetComponent<Renderer> ().material = font.material;
		} else {
			textNormal.text = text;
            textNormal.gameObject.SendMessage("ChangedContents", SendMessageOptions.DontRequireReceiver);
            textGlyph.text = "";
		}

		if (actionName != null) {
			if (action == ControllerInput.eAction.FlyHorizontal && actionDir == 0) {
				actionName.text = Trl.Get ("tAI_Fly");
			} else {
				// A horizontal fly row with direction 0 uses the combined "tAI_Fly" key. Other
				// rows use "tAI_" plus the action's ACTION_BUTTONS entry and the direction suffix.
				actionName.text = Trl.Get ("tAI_" + ControllerInput.ACTION_BUTTONS[(int)action] + (actionDir > 0 ? "_Pos" : (actionDir < 0 ? "_Neg" : "")));
			}
            actionName.gameObject.SendMessage("ChangedContents", SendMessageOptions.DontRequireReceiver);
        }

		// The enclosing clipped scroll is told to re-measure, because the row contents changed.
		MUI_ClippedScroll scroll = GetComponentInParent<MUI_ClippedScroll> ();
		if (scroll != null) {
			scroll.ContentsChanged ();
		}
	}

	public void SetColor (Color c) {
		textNormal.color = c;
        textGlyph.color = c;
		if (actionName != null) {
			actionName.color = c;
		}
	}

}

public class ControlsHelpWindow : MonoBehaviour {
	public GameObject prefabLine;
	public GameObject nextLine;
	public GameObject offsetButton;
	List<GameObject> lines = new List<GameObject>();
	public GameObject backToSettings;
	public Color colorFirstLine;
	public GameObject wndPadInfo = null;

	/// <summary>
	/// True only when this window stopped time itself, so OnDisable restores time only in that
	/// case.
	/// </summary>
	bool	paused = false;
	Vector3	offsetButtonPos;
	MUI_ClippedScroll scroll = null;


	void Awake() {
		if (offsetButton != null) {
			offsetButtonPos = offsetButton.transform.localPosition;
		}
		scroll = gameObject.GetComponentInChildren<MUI_ClippedScroll>();
	}
	void OnEnable(){
		// Pauses only in flight, and only when time is not already stopped.
		if (PlaneSteering.instance != null && Time.timeScale != 0) {
			PauseManager.SetTimeScale (0);
			paused = true;
		}
		// When a standard gamepad drives the UI, the pad picture replaces the scrolling list, and
		// the scroll size is restored before the list is hidden.
		if (ControllerInput.HaveAttachedStandardGamepad () && ControllerInput.HaveUIInputFromJoystick() && wndPadInfo != null) {
			if (wndPadInfo != null) wndPadInfo.SetActive (true);
			if (scroll != null && scroll.gameObject.activeSelf) {
				scroll.RestoreOrgScrollSize();
				scroll.gameObject.SetActive (false);
			}
		} else {
			if (wndPadInfo != null) wndPadInfo.SetActive (false);
			if (scroll != null) scroll.gameObject.SetActive (true);
			FillLines ();
		}
	}
	void OnDisable(){
		if (paused) {
			PauseManager.SetTimeScale(1);
			paused = false;
		}
	}
	void OnClose () {
		// When opened in flight, deactivating the window triggers OnDisable, which resumes time;
		// control then returns to the in-game UI or the base menu.
		if (paused) {
			gameObject.SetActive (false);
			if (PlaneSteering.instance != null) {
                PlaneSteering.instance.ingameUI.SetActive(true);
				return;
			}
			if (BaseMenu.instance != null) {
				BaseMenu.instance.menuWindow.SetActive (true);
				return;
			}
		} else {
			this.gameObject.SetActive (false);
			backToSettings.SetActive (true);
		}
	}
	void FillLines () {
		if (prefabLine == null) {
			return;
		}
		for(int i=0 ; i<lines.Count ; i++){
			Destroy (lines [i]);
		}
		lines.Clear ();
		prefabLine.SetActive (false);
		nextLine.SetActive (false);
		Vector3 p = prefabLine.transform.position;
		// The row spacing is the vertical gap between the hidden template row and the hidden
		// next-row marker.
		float offs = nextLine.transform.position.y - p.y;
		for (int i = 0; i < ControllerInput.helpActions.Length; i++) {
			int actionDir = 0;
			if (ControllerInput.helpActions [i] == ControllerInput.eAction.UI_BaseCamera_AxisX) continue;
			// The fly axes are read by index parity: even indices get direction +1 and odd indices
			// -1. When a joystick drives the UI, only the even horizontal entry remains, as one
			// combined row with direction 0.
			if (ControllerInput.helpActions [i] == ControllerInput.eAction.FlyHorizontal || ControllerInput.helpActions [i] == ControllerInput.eAction.FlyVertical) {
				if (ControllerInput.HaveAttachedJoystick () && ControllerInput.HaveUIInputFromJoystick()) {
					if (ControllerInput.helpActions [i] != ControllerInput.eAction.FlyHorizontal || i % 2 != 0) {
						continue;
					}
					actionDir = 0;
				} else {
					actionDir = (i % 2 == 0) ? 1 : -1;
				}
			}
			// When a joystick drives the UI, power and pause rows are dropped unless they are
			// bound to a joystick control.
			if (ControllerInput.HaveAttachedJoystick () && ControllerInput.HaveUIInputFromJoystick()) {
				if (ControllerInput.helpActions [i] == ControllerInput.eAction.PowerShield ||
				    ControllerInput.helpActions [i] == ControllerInput.eAction.PowerWeapons ||
				    ControllerInput.helpActions [i] == ControllerInput.eAction.PowerEngine ||
				    ControllerInput.helpActions [i] == ControllerInput.eAction.Pause) {
					Font font;
					string text;
					ControllerType controllerType;
					if (!ControllerInput.GetActionControlText (ControllerInput.helpActions [i], actionDir, out font, out text, out controllerType) || controllerType != ControllerType.Joystick) {
						continue;
					}
				}
			}
			// The clone is inactive like the template. Setting action and actionDir before
			// SetActive(true) lets the row's OnEnable fill itself with those values.
			GameObject l = Instantiate(prefabLine, p, prefabLine.transform.rotation, prefabLine.transform.parent);
			lines.Add (l);
			p.y += offs;
			ControlsHelpLine c = l.GetComponent<ControlsHelpLine> ();
			c.action = ControllerInput.helpActions [i];
			c.actionDir = actionDir;
			// i indexes helpActions, so the highlight is applied only when the entry at index 0 is
			// not skipped.
			if (i == 0) {
				c.SetColor (colorFirstLine);
			}
			l.SetActive (true);
		}
		if (offsetButton != null) {
			Vector3 pos = offsetButtonPos;
			// p.y is the template y plus n spacings, and nextLine sits one spacing past the
			// template, so the button shifts by n-1 spacings. With a spacing of -0.5 and 4 rows,
			// the shift is -1.5 world units, which is divided by the UI scale to get local units.
			pos.y += (p.y - nextLine.transform.position.y) / MUI_data.scale;
			offsetButton.transform.localPosition = pos;
		}
		MUI_ClippedScroll scroll = gameObject.GetComponentInChildren<MUI_ClippedScroll>();
		if (scroll != null) {
			scroll.AutoAdjustToContents (true);
		}
	}

	public void OnShowControlsSetup () {
		// The window hides only if the setup screen actually opened; the callback shows it again.
		if(ControllerInput.OpenControlsSetup (CallbackAfterControlsSetupClosed)){
			this.gameObject.SetActive (false);
		}
	}

	protected void CallbackAfterControlsSetupClosed(){
		this.gameObject.SetActive (true);
		if (PlaneSteering.instance != null) {
			PlaneSteering.instance.AfterControlsSetupClosed ();
		}
	}
}

/// <summary>
/// Text slots for one button of the pad picture, matched by key. The stick-button slots separate a
/// stick click from the stick's other actions.
/// </summary>
public class ControlsPadButton : MonoBehaviour {
	public string	key;
	public TextMesh	text;
	public TextMesh	textGlyph;
	public TextMesh	textFirstIfStickButton = null;
	public TextMesh	textRestIfStickButton = null;
	public TextMesh	textGlyphFirstIfStickButton = null;
}

public class ControlsPadWindow : MonoBehaviour {
	/// <summary>
	/// Maps controller-specific button names, with spaces removed, to the common names used as
	/// ControlsPadButton keys. Names missing from the table are looked up unchanged.
	/// </summary>
	readonly Dictionary<string, string> buttons2Xbox = new Dictionary<string, string>()
	{
		{"Menu", "Start"},
		{"View", "Back"},
		{"ActionTopRow1", "X"},
		{"ActionTopRow2", "Y"},
		{"ActionBottomRow1", "A"},
		{"ActionBottomRow2", "B"},
		{"LeftShoulder1", "LeftShoulder"},
		{"LeftShoulder2", "LeftTrigger"},
		{"RightShoulder1", "RightShoulder"},
		{"RightShoulder2", "RightTrigger"},
		{"Center2", "Start"},
		{"Center3", "Back"},
		{"Button3", "X"},
		{"Button4", "Y"},
		{"Button1", "A"},
		{"Button2", "B"},
		{"Special", "Back"},
		{"Square", "X"},
		{"Triangle", "Y"},
		{"Cross", "A"},
		{"Circle", "B"},
		{"L1", "LeftShoulder"},
		{"L2", "LeftTrigger"},
		{"R1", "RightShoulder"},
		{"R2", "RightTrigger"},
		{"Select", "Back"},
		{"Options", "Start"},
		{"Share", "Back"},
		{"L", "LeftShoulder"},
		{"ZL", "LeftTrigger"},
		{"R", "RightShoulder"},
		{"ZR", "RightTrigger"},
		{"+Button", "Start"},
		{"-Button", "Back"},
		{"+ControlPad", "D-Pad"},
	};
	ControlsPadButton[] buttons = null;
	/// <summary>
	/// The first OnEnable runs before Start, so refilling on enable waits until Start has filled
	/// once.
	/// </summary>
	bool started = false;

	void Start () {
		FillButtons ();
		started = true;
	}

	void OnEnable () {
		if (started) {
			FillButtons ();
		}
	}

	int FindButtonByKey (string key) {
		for (int i = 0; i < buttons.Length; i++) {
			if (buttons [i].key == key) {
				return i;
			}
		}
		return -1;
	}
	void FillButtons () {
		// Collected once, before any button is hidden. GetComponentsInChildren without
		// includeInactive would miss the buttons deactivated below.
		if (buttons == null) {
			buttons = gameObject.GetComponentsInChildren<ControlsPadButton>();
		}
		for (int i = 0; i < buttons.Length; i++) {
			buttons [i].text.text = "";
			if (buttons [i].textGlyph != null) {
				buttons [i].textGlyph.text = "";
			}
			if (buttons [i].textFirstIfStickButton != null) {
				buttons [i].textFirstIfStickButton.text = "";
			}
			if (buttons [i].textRestIfStickButton != null) {
				buttons [i].textRestIfStickButton.text = "";
			}
			if (buttons [i].textGlyphFirstIfStickButton != null) {
				buttons [i].textGlyphFirstIfStickButton.text = "";
			}
		}
		for (int i = 0; i < ControllerInput.helpActions.Length; i++) {
			ControllerInput.eAction a = ControllerInput.helpActions [i];
			// Uses the same parity rule as the help list: only the even horizontal entry is kept,
			// standing for both fly axes.
			if ((a == ControllerInput.eAction.FlyHorizontal || a == ControllerInput.eAction.FlyVertical) && (a != ControllerInput.eAction.FlyHorizontal || i % 2 != 0)) {
				continue;
			}
			Font font;
			string keyS, textG;
			if (!ControllerInput.GetActionControlJoystickButton (a, 0, out keyS, out font, out textG)) {
				continue;
			}
			// For example, "Left Stick Button" becomes "LeftStickButton", and a bare "LeftStick"
			// is treated as the stick click as well.
			keyS = keyS.Replace(" ", "");
			if (keyS == "LeftStick") keyS = "LeftStickButton";
			if (keyS == "RightStick") keyS = "RightStickButton";

			// key2 keeps the full name, so stick clicks can still be recognised after every stick
			// binding collapses onto the same pad button.
			string key2 = keyS;

			// Prefix matches collapse per-direction names, such as "D-PadUp", onto one pad button.
			if (keyS.StartsWith ("+ControlPad")) keyS = "+ControlPad";
			if (keyS.StartsWith ("D-Pad")) keyS = "D-Pad";
			if (keyS.StartsWith ("LeftStick")) keyS = "LeftStick";
			if (keyS.StartsWith ("RightStick")) keyS = "RightStick";
			if (buttons2Xbox.ContainsKey (keyS)) {
				keyS = buttons2Xbox [keyS];
			}
			int j = FindButtonByKey (keyS);
			if (j < 0) {
				Debug.LogError ("Unknown button " + keyS);
				continue;
			}
			String aName;
			if (a == ControllerInput.eAction.FlyHorizontal) {
				aName = Trl.Get ("tAI_Fly");
			} else if (a == ControllerInput.eAction.UI_BaseCamera_AxisX) {
				continue;
			} else {
				aName = Trl.Get ("tAI_" + ControllerInput.ACTION_BUTTONS [(int)a]);
			}
			// A stick click with a glyph gets the dedicated slots. These slots are overwritten
			// rather than appended, so the last such action wins.
			if ((key2 == "LeftStickButton" || key2 == "RightStickButton") && font != null && buttons [j].textFirstIfStickButton != null && buttons [j].textGlyphFirstIfStickButton != null) {
				buttons [j].textFirstIfStickButton.text = aName;
				buttons [j].textGlyphFirstIfStickButton.font = font;
				buttons [j].textGlyphFirstIfStickButton.GetComponent<Renderer> ().material = font.material;
				buttons [j].textGlyphFirstIfStickButton.text = textG;
			} else {
				// Other actions on the same button are stacked one per line.
				if (buttons [j].text.text.Length > 0) {
					buttons [j].text.text += "\n";
				}
				buttons [j].text.text += Trl.Get("tAI_" + ControllerInput.ACTION_BUTTONS [(int)a]);
				if (buttons [j].textGlyph != null) {
					if (font != null) {
						buttons [j].textGlyph.font = font;
						buttons [j].textGlyph.GetComponent<Renderer> ().material = font.material;
					}
					if (buttons [j].textGlyph.text.Length > 0) {
						buttons [j].textGlyph.text += "\n";
					}
					buttons [j].textGlyph.text += textG;
				}
			}
		}

		for (int i = 0; i < buttons.Length; i++) {
			// Buttons with no action are hidden. When a stick click took the first slot, the
			// remaining actions move to the rest slot and the main text is cleared.
			if (buttons [i].text.text.Length > 0 || (buttons [i].textFirstIfStickButton != null && buttons [i].textFirstIfStickButton.text.Length > 0)) {
				buttons [i].gameObject.SetActive (true);
				if (buttons[i].textFirstIfStickButton != null && buttons[i].textFirstIfStickButton.text.Length > 0) {
					if (buttons [i].textRestIfStickButton != null) {
						buttons [i].textRestIfStickButton.text = buttons [i].text.text;
                        buttons[i].textRestIfStickButton.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
                        buttons[i].text.text = "";
					}
				} else {
                    buttons[i].text.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
                }
            } else {
				buttons [i].gameObject.SetActive (false);
			}
		}
	}

	public void OnShowControlsSetup () {
		if(ControllerInput.OpenControlsSetup (CallbackAfterControlsSetupClosed)){
			this.gameObject.SetActive (false);
		}
	}

	protected void CallbackAfterControlsSetupClosed(){
		this.gameObject.SetActive (true);
		if (PlaneSteering.instance != null) {
			PlaneSteering.instance.AfterControlsSetupClosed ();
		}
	}
}
