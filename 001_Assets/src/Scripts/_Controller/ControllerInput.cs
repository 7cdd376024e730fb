/*
 * Wraps one Rewired player (player 0) as a single scene object and exposes static queries the game
 * polls for flight, weapons and menu input, for control glyph text and for gamepad vibration. Any
 * static entry point may first create the object from a Resources prefab. The Rewired player is
 * only picked up two frames after Start, and every query returns false or zero until then. Each
 * frame, Update decides whether UI input is coming from a joystick by comparing the last joystick
 * activity time with the last MUI click. It also applies the accept-controllers setting and
 * keyboard/mouse availability to Rewired's map categories. Input queries refresh that joystick
 * timestamp, which in turn drives cursor hiding, glyph choice and mouse-steering fallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Rewired;
using Rewired.UI.ControlMapper;


/// <summary>
/// Static facade over a single instance. Static members go through the instance field and treat a
/// null instance, a disabled state or a missing Rewired player as no input.
/// </summary>
public class ControllerInput : MonoBehaviour
{
	/// <summary>
	/// First instance created wins. Awake leaves a later copy unregistered, and OnDestroy clears
	/// the field only when the registered object itself goes away.
	/// </summary>
	private static ControllerInput instance;
	
	/// <summary>
	/// Rewired action names indexed by (int)eAction, so this array must keep exactly the enum's
	/// order and length. Every lookup does ACTION_BUTTONS[(int)action], and a mismatch would
	/// silently query the wrong action.
	/// </summary>
	public static readonly string[] ACTION_BUTTONS = new string[] {
			"none",
			"FlyHorizontal",
			"FlyVertical",
			"Accelerate",
			"Aim",
			"ShootPlasma",
			"ShootGun",
			"ShootIon",
			"LaunchRocket",
			"SwitchBackCannons",
			"AutoDock",
			"PlanesList",
			"NextPlane",
			"Pause",
			"Menu",
			"Map",
			"PowerSetup",
			"UI_Selection_AxisX",
			"UI_Selection_AxisY",
			"UI_Selection_Up",
			"UI_Selection_Down",
			"UI_Selection_Left",
			"UI_Selection_Right",
			"UI_Action_OK",
			"UI_Action_Cancel",
			"UI_Action_Context1",
			"UI_Action_Context2",
			"UI_Action_Context3",
			"UI_Action_Context4",
			"UI_Action_Prev",
			"UI_Action_Next",
			"UI_BaseCamera_AxisX",
			"UI_BaseCamera_AxisY",
			"UI_BaseCamera_Zoom",
			"PowerShield",
			"PowerWeapons",
			"PowerEngine",
			"ShootGunOrIon",
			"ControlsHelp",
			"PrevPlane",
	};

	/// <summary>
	/// Values double as indices into ACTION_BUTTONS. Adding or reordering a value requires the same
	/// change there.
	/// </summary>
	public enum eAction {
		none,
		FlyHorizontal,
		FlyVertical,
		Accelerate,
		Aim,
		ShootPlasma,
		ShootGun,
		ShootIon,
		LaunchRocket,
		SwitchBackCannons,
		AutoDock,
		PlanesList,
		NextPlane,
		Pause,
		Menu,
		Map,
		PowerSetup,
		UI_Selection_AxisX,
		UI_Selection_AxisY,
		UI_Selection_Up,
		UI_Selection_Down,
		UI_Selection_Left,
		UI_Selection_Right,
		UI_Action_OK,
		UI_Action_Cancel,
		UI_Action_Context1,
		UI_Action_Context2,
		UI_Action_Context3,
		UI_Action_Context4,
		UI_Action_Prev,
		UI_Action_Next,
		UI_BaseCamera_AxisX,
		UI_BaseCamera_AxisY,
		UI_BaseCamera_Zoom,
		PowerShield,
		PowerWeapons,
		PowerEngine,
		ShootGunOrIon,
		ControlsHelp,
		PrevPlane,
	};

	/// <summary>
	/// Action list in display order. FlyVertical and FlyHorizontal each appear twice, so code
	/// iterating it gets two entries for each of them.
	/// </summary>
	public static readonly eAction[] helpActions = new eAction[] {
			eAction.ControlsHelp,
			eAction.FlyVertical,
            eAction.FlyVertical,
            eAction.FlyHorizontal,
			eAction.FlyHorizontal,
			eAction.Accelerate,
			eAction.Aim,
			eAction.ShootPlasma,
			eAction.ShootGunOrIon,
			eAction.ShootIon,
			eAction.LaunchRocket,
			eAction.SwitchBackCannons,
			eAction.PowerSetup,
			eAction.PowerShield,
			eAction.PowerWeapons,
			eAction.PowerEngine,
			eAction.PlanesList,
			eAction.NextPlane,
			eAction.PrevPlane,
			eAction.Pause,
			eAction.Menu,
			eAction.AutoDock,
			eAction.Map,
			eAction.UI_BaseCamera_AxisX,
	};

	/// <summary>
	/// Rewired map category ids passed to SetMapsEnabled, so gameplay and UI maps of a controller
	/// type are switched together.
	/// </summary>
	const int mapCategoryId_Gameplay = 0;
	const int mapCategoryId_UI = 1;

	const float hitVibrationLevel = 0.8f;
	const int   hitVibrationMotorIndex = 0;
	const float hitVibrationTime = 0.2f;

	const float shootGunVibrationLevel = 0.5f;
	const int   shootGunVibrationMotorIndex = 1;
	const float shootGunVibrationTime = 0.1f;
	
	const float rocketVibrationLevel = 1.0f;
	const int   rocketVibrationMotorIndex = 1;
	const float rocketVibrationTime = 0.2f;

	const int playerId = 0;  // Player 0

	/// <summary>
	/// Mirrors the last value written to Cursor.visible, so UpdateCursorVisible writes to Unity
	/// only when the wanted state changes.
	/// </summary>
	static bool cursorVisible = true;

	/// <summary>
	/// Cleared through SetEnabled. While false, every query returns no input.
	/// </summary>
	bool isEnabled = true;
	
	/// <summary>
	/// Set at the end of StartYielded. Until then rplayer is null, and Update skips the joystick
	/// and map bookkeeping.
	/// </summary>
	bool startedDelayed;
	Rewired.Player rplayer;
	ControlMapper controlMapper;
	LanguageData langDataOrg;
	/// <summary>
	/// When true, GetFlyVector fills any unmapped-to-stick fly axis from the mouse position.
	/// Joystick input turns it off and a periodic check can turn it back on.
	/// </summary>
	bool useMouseInput;
	float nextCheckRestoreMouseInput;
	Action callbackAfterClosed;

	/// <summary>
	/// Unscaled time of the last joystick input seen by any query, compared in Update against the
	/// last MUI click to choose the UI input source.
	/// </summary>
	float lastJoyInputTime;
	bool  uiInputFromJoystick;
	bool  lastHaveAttachedJoystick;
	bool  detectControllers;
	/// <summary>
	/// Unscaled time when gameplay input was last blocked (in-game UI inactive or a dialogue open).
	/// Gameplay queries ignore input for a short window after it.
	/// </summary>
	float lastMissionNoInputTime;
	bool  lastEnableKeyboardMouse;

	/// <summary>
	/// Registers only if no instance exists, so the static accessors keep using the first object.
	/// </summary>
	void Awake()
	{
		if (instance == null)
			instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Unity runs Awake during Instantiate for an active prefab, so instance is normally set when
	/// this returns. rplayer stays null until StartYielded completes, so callers still get no input
	/// for the first frames.
	/// </summary>
	static void CheckCreateFromPrefab()
	{
		if (instance == null)
			Instantiate(Resources.Load("INPUT/ControllerInput"));
	}

    void Start()
    {
		ControllerGlyphs.Init();
		StartCoroutine( StartYielded() );
	}
	
	/// <summary>
	/// Fields filled here (rplayer, controlMapper, the map states) are what every static query
	/// depends on.
	/// </summary>
	IEnumerator StartYielded()
	{
        yield return null; // allow the Lobby to be initialized + Datas
		yield return null;
		rplayer = ReInput.players.GetPlayer( playerId );

        // Only the first ControlMapper found is used. With none, localization, glyph text and the
        // controls screen all return early.
        ControlMapper[] cmaps = FindObjectsOfType<ControlMapper>();
        if (cmaps != null && cmaps.Length > 0)
            controlMapper = cmaps[0];

        UpdateLocalization();

        // A joystick present at startup is treated as the UI input source from the start.
        if ( HaveAttachedJoystick() )
		{
			lastHaveAttachedJoystick = true;
			lastJoyInputTime = Time.unscaledTime;
			uiInputFromJoystick = true;
		}else
			lastHaveAttachedJoystick = false;
		
		// The true argument forces both updates to apply their settings once, even when the cached
		// flags already match.
		UpdateEnableKeyboardMouse( true );

		UpdateDetectControllers( true );
		
		startedDelayed = true;
    }
    
    void Update()
    {
		// Done both here and in LateUpdate, so the no-input window restarts on any frame the UI is
		// hidden or a dialogue shows, whichever runs first.
		if (PlaneSteering.instance)
		{
			if (!PlaneSteering.instance.ingameUI.activeSelf ||
					Dialogue.IsVisible())
				lastMissionNoInputTime = Time.unscaledTime;
		}
		
		if ( startedDelayed )
		{
			if ( HaveAttachedJoystick() )
			{
				// A joystick that just appeared gets a fresh activity time, so it takes over UI
				// input even if the last MUI click was more recent.
				if (!lastHaveAttachedJoystick)
					lastJoyInputTime = Time.unscaledTime;

				// Whichever happened last, joystick input or an MUI click, decides the source. For
				// example, a stick push at 10.0 s after a click at 9.5 s makes joystick the source
				// until the next click.
				if (lastJoyInputTime > MUI_Input.lastMUIClickTimeUnscaled)
					uiInputFromJoystick = true;
				else
					uiInputFromJoystick = false;

				lastHaveAttachedJoystick = true;
			}else
			{
				uiInputFromJoystick = false;
				lastHaveAttachedJoystick = false;
			}
			
			UpdateDetectControllers();
			UpdateEnableKeyboardMouse();
        }
        
    }
    
    void LateUpdate()
    {
		if (PlaneSteering.instance)
		{
			if (!PlaneSteering.instance.ingameUI.activeSelf ||
					Dialogue.IsVisible())
				lastMissionNoInputTime = Time.unscaledTime;
		}

		UpdateCursorVisible();
    }
	
	/// <summary>
	/// Re-applies Rewired joystick maps only when the accept-controllers setting changes, or once
	/// at start. With the setting off, joystick maps in both categories are disabled and
	/// HaveAttachedJoystick reports false.
	/// </summary>
	void UpdateDetectControllers( bool fromStart = false )
	{
		if (!fromStart && detectControllers == MUI_data.Get( eCheck.acceptControllers ))
			return;

		detectControllers = MUI_data.Get( eCheck.acceptControllers );
		rplayer.controllers.maps.SetMapsEnabled( detectControllers, ControllerType.Joystick, mapCategoryId_Gameplay );
		rplayer.controllers.maps.SetMapsEnabled( detectControllers, ControllerType.Joystick, mapCategoryId_UI );
	}
	
	/// <summary>
	/// At start, accelerometer devices outside the editor get keyboard and mouse removed and
	/// disabled, and mouse steering turned off. Other devices just record both as enabled. After
	/// start, only ChromeOS is tracked, following the folded-keyboard state.
	/// </summary>
	void UpdateEnableKeyboardMouse( bool fromStart = false )
	{
		if (fromStart)
		{
			if (Platform.haveAccelerometer && !Platform.editor)
			{
				useMouseInput = false;
				if (rplayer != null)
				{
					rplayer.controllers.hasKeyboard = false;
					rplayer.controllers.maps.SetMapsEnabled( false, ControllerType.Keyboard, mapCategoryId_Gameplay );
					rplayer.controllers.maps.SetMapsEnabled( false, ControllerType.Keyboard, mapCategoryId_UI );
					rplayer.controllers.hasMouse = false;
					rplayer.controllers.maps.SetMapsEnabled( false, ControllerType.Mouse, mapCategoryId_Gameplay );
					rplayer.controllers.maps.SetMapsEnabled( false, ControllerType.Mouse, mapCategoryId_UI );
				}
				lastEnableKeyboardMouse = false;
			}else
			{
				useMouseInput = true;
				lastEnableKeyboardMouse = true;
			}

		}else
		if (Platform.google_ChromeOS)
		{
			bool enable = (!Platform.ChromeOS_keyboard_folded);
			if (lastEnableKeyboardMouse != enable)
			{
				// The cached flag is only updated when the Rewired player exists, so a change seen
				// too early is applied on a later frame.
				if (rplayer != null)
				{
					lastEnableKeyboardMouse = enable;
					rplayer.controllers.hasKeyboard = enable;
					rplayer.controllers.maps.SetMapsEnabled( enable, ControllerType.Keyboard, mapCategoryId_Gameplay );
					rplayer.controllers.maps.SetMapsEnabled( enable, ControllerType.Keyboard, mapCategoryId_UI );
					rplayer.controllers.hasMouse = enable;
					rplayer.controllers.maps.SetMapsEnabled( enable, ControllerType.Mouse, mapCategoryId_Gameplay );
					rplayer.controllers.maps.SetMapsEnabled( enable, ControllerType.Mouse, mapCategoryId_UI );
				}
			}
		}
	}
	
	/// <summary>
	/// Rebuilds ControlMapper texts from the translation table. The untouched language asset is
	/// cached on first call and each later call clones that original, so repeated language changes
	/// never start from an already translated copy.
	/// </summary>
	void UpdateLocalization()
	{
		if (controlMapper == null) return;

        if (langDataOrg == null)
            langDataOrg = (LanguageData) controlMapper.language;

        LanguageData langData = Instantiate( langDataOrg );
        // Every private string field of LanguageData is looked up as "tRI" plus the field name. A
        // field named "_title" would use key "tRI_title", and a missing key only logs an error and
        // keeps the original text.
        foreach (FieldInfo field in typeof(LanguageData).GetFields( BindingFlags.Instance | BindingFlags.NonPublic ))
        {
            if (field.FieldType == typeof(string))
            {
                string key = "tRI" + field.Name;
                if (Trl.Has( key ))
                    field.SetValue( langData, Trl.Get( key ) );
                else
                    Debug.LogError( "Rewired trl not found " + key );
            }
        }
        controlMapper.language = langData;

		// Action display names are private fields of InputAction and are written through
		// reflection. If any of the three fields cannot be found, action renaming is skipped
		// entirely.
		FieldInfo pinfDescriptiveName = typeof(InputAction).GetField("_descriptiveName", BindingFlags.Instance | BindingFlags.NonPublic);
		FieldInfo pinfPositiveDescriptiveName = typeof(InputAction).GetField("_positiveDescriptiveName", BindingFlags.Instance | BindingFlags.NonPublic);
		FieldInfo pinfNegativeDescriptiveName = typeof(InputAction).GetField("_negativeDescriptiveName", BindingFlags.Instance | BindingFlags.NonPublic);
		
		if (pinfDescriptiveName != null && pinfPositiveDescriptiveName != null && pinfNegativeDescriptiveName != null)
		{
			foreach (eAction action in System.Enum.GetValues(typeof(eAction)))
			{
				// Actions Rewired does not know, such as a name with no mapping, return null and
				// are skipped.
				InputAction inputAction = ReInput.mapping.GetAction( ACTION_BUTTONS[(int)action] );
				if (inputAction != null)
				{
					string s = "tAI_" + ACTION_BUTTONS[(int)action];
					if( Trl.Has(s) )
						pinfDescriptiveName.SetValue( inputAction, Trl.Get( s ) );

					// Positive and negative names are only replaced when Rewired already defines
					// one. The key for FlyHorizontal's positive side is "tAI_FlyHorizontal_Pos".
					if (inputAction.positiveDescriptiveName.Length > 0)
					{
						s = "tAI_" + ACTION_BUTTONS[(int)action] + "_Pos";
						if( Trl.Has(s) )
							pinfPositiveDescriptiveName.SetValue( inputAction, Trl.Get( s ) );
					}

					if (inputAction.negativeDescriptiveName.Length > 0)
					{
						s = "tAI_" + ACTION_BUTTONS[(int)action] + "_Neg";
						if( Trl.Has(s) )
							pinfNegativeDescriptiveName.SetValue( inputAction, Trl.Get( s ) );
					}
				}
			}
		}
		
	}

	/// <summary>
	/// True only once StartYielded has fetched the Rewired player, not merely when the object
	/// exists.
	/// </summary>
	public static bool IsCreated()
	{
		if (instance != null && instance.rplayer != null)
			return true;
		return false;
	}

	/// <summary>
	/// Creates the object if needed, so disabling before first use still sticks.
	/// </summary>
	public static void SetEnabled( bool enabled )
	{
		CheckCreateFromPrefab();
		if (instance == null) return;

		instance.isEnabled = enabled;
	}

	public static void ForceCreate()
	{
		CheckCreateFromPrefab();
	}

	public static void OnChangedLanguage()
	{
		if (instance != null)
			instance.UpdateLocalization();
	}

	/// <summary>
	/// Applies only to PC builds outside the editor. The cursor is hidden in two cases. The first
	/// is when a known standard gamepad drives the UI outside the menu and cloud-save scenes. The
	/// second, for any device, is when a mission is running with its in-game UI active or a hidden
	/// UI window shows, and no dialogue is open. In every other state it is shown.
	/// </summary>
	public static void UpdateCursorVisible()
	{
		if (Platform.PC && !Platform.editor)
		{
			bool visible;
			// Operator precedence groups this as gamepad && joystickUI && ((notMenu &&
			// notCloudSave) || missionCondition). The mission part repeats the next branch's test.
			if (HaveAttachedStandardGamepad() && HaveUIInputFromJoystick() &&
				(!string.Equals( SceneManager.GetActiveScene().name, "menu", StringComparison.OrdinalIgnoreCase )
				&& !string.Equals( SceneManager.GetActiveScene().name, CloudSave_Config.cloudSaveSceneName, StringComparison.OrdinalIgnoreCase ) ||
					(PlaneSteering.instance && (
						(Time.timeScale != 0 && PlaneSteering.instance.ingameUI.activeInHierarchy) ||
						HiddenUIWindow.IsVisible() ) && !Dialogue.IsVisible())))
				visible = false;
			else
			if (PlaneSteering.instance && (
						(Time.timeScale != 0 && PlaneSteering.instance.ingameUI.activeInHierarchy) ||
						HiddenUIWindow.IsVisible() ) && !Dialogue.IsVisible())
				visible = false;
			else
				visible = true;

			if (cursorVisible != visible)
			{
				cursorVisible = visible;
				Cursor.visible = visible;
			}
		}
	}
	
	public static bool HaveAttachedMouse()
	{
		CheckCreateFromPrefab();
        if (instance == null || !instance.isEnabled || instance.rplayer == null) return false;
		if (!instance.rplayer.controllers.hasMouse) return false;
		return true;
	}

	/// <summary>
	/// True when any mouse axis map carries either fly action, which is what lets GetFlyVector
	/// steer from the mouse position.
	/// </summary>
	public static bool HaveAttachedMouseWithMappedFlySteering()
	{
		CheckCreateFromPrefab();
        if (instance == null || !instance.isEnabled || instance.rplayer == null) return false;
		if (!instance.rplayer.controllers.hasMouse) return false;
		if (instance.rplayer.controllers.maps.GetFirstAxisMapWithAction( ControllerType.Mouse, ACTION_BUTTONS[(int)eAction.FlyHorizontal], true ) != null || 
			instance.rplayer.controllers.maps.GetFirstAxisMapWithAction( ControllerType.Mouse, ACTION_BUTTONS[(int)eAction.FlyVertical], true ) != null)
			return true;
		return false;
	}
	
	public static bool HaveUIInputFromJoystick()
	{
		if (instance == null) return false;
		return instance.uiInputFromJoystick;
	}
	
	/// <summary>
	/// Counts a joystick only if the accept-controllers setting is on, so turning it off makes
	/// every joystick-dependent query and glyph choice fall back to keyboard and mouse.
	/// </summary>
	public static bool HaveAttachedJoystick()
	{
		if (instance == null || !instance.isEnabled || instance.rplayer == null) return false;
		if (!instance.detectControllers) return false;
		if (instance.rplayer.controllers.joystickCount == 0) return false;
		return true;
	}

	public static bool HaveAttachedKeyboard()
	{
		if (instance == null || !instance.isEnabled || instance.rplayer == null) return false;
 		return instance.rplayer.controllers.hasKeyboard;
	}

	public static bool HaveAttachedJoystickWithMappedFlySteering()
	{
		if (!HaveAttachedJoystick()) return false;
		if (instance.rplayer.controllers.maps.GetFirstAxisMapWithAction( ControllerType.Joystick, ACTION_BUTTONS[(int)eAction.FlyHorizontal], true ) != null || 
			instance.rplayer.controllers.maps.GetFirstAxisMapWithAction( ControllerType.Joystick, ACTION_BUTTONS[(int)eAction.FlyVertical], true ) != null)
			return true;
		return false;
	}
	
	/// <summary>
	/// Checks only the first joystick, which is also the one vibrated.
	/// </summary>
	public static bool HaveAttachedJoystickSupportingVibration()
	{
		if (!HaveAttachedJoystick()) return false;
		if (!instance.rplayer.controllers.Joysticks[0].supportsVibration) return false;
		return true;
	}
	
	public static bool HaveAttachedStandardGamepad()
	{
        return GetCurrentStandardGamepadType().Length > 0;
    }

    /// <summary>
    /// Identifies the first joystick by its Rewired hardware type GUID in ControllerGlyphs' table.
    /// An unknown pad gives "", which HaveAttachedStandardGamepad reads as no standard gamepad.
    /// </summary>
    public static string GetCurrentStandardGamepadType()
    {
        if (!HaveAttachedJoystick()) return "";

        string type;
        if (ControllerGlyphs.standardGamepads.TryGetValue( instance.rplayer.controllers.Joysticks[0].hardwareTypeGuid, out type ))
            return type;

        return "";
    }

	/// <summary>
	/// Chooses the one binding to show for an action by device priority. A mouse button that exists
	/// scores 2 and a present keyboard scores 1. A joystick scores 3 while the UI is
	/// joystick-driven and 0 otherwise. Missing or disabled devices score -2, which can never win
	/// against the starting -1. Ties keep the first map found.
	/// </summary>
	public static bool GetActionControlText( eAction action, int dir, out Font glyphFont, out string text, out ControllerType controllerType )
	{
		glyphFont = null;
		text = "";
		controllerType = ControllerType.Keyboard;

		CheckCreateFromPrefab();
        // A non-null controlMapper implies rplayer was already set, since StartYielded assigns
        // rplayer first.
        if (instance == null || !instance.isEnabled || instance.controlMapper == null) return false;

		bool uiInput = (HaveAttachedJoystick() && HaveUIInputFromJoystick());

		ActionElementMap currentMap = null;
		int currentPriority = -1;
		foreach ( var aem in instance.rplayer.controllers.maps.ElementMapsWithAction( ACTION_BUTTONS[(int)action], true ) )
		{
			// With dir non-zero, only axis maps on the matching pole qualify, so dir 1 on
			// FlyHorizontal picks the positive-side binding and button maps are skipped.
			if (dir != 0 && (aem.elementType != ControllerElementType.Axis || (dir > 0 && aem.axisContribution != Pole.Positive) || (dir < 0 && aem.axisContribution != Pole.Negative)))
				continue;

			int newPriority;
			switch( aem.controllerMap.controllerType )
			{
			case ControllerType.Keyboard:
				if (instance.rplayer.controllers.hasKeyboard)
					newPriority = 1;
				else
					newPriority = -2;
				break;
			case ControllerType.Mouse:
				if (instance.rplayer.controllers.hasMouse && HasMouseButton( aem.elementIdentifierName ))
					newPriority = 2;
				else
					newPriority = -2;
				break;
			case ControllerType.Joystick:
				if (instance.detectControllers)
				{
					// Example: with keyboard and pad both bound and the last input a mouse click,
					// keyboard scores 1 and beats the pad's 0. After stick use the pad scores 3
					// and wins.
					newPriority = uiInput ? 3 : 0;
				}else
					newPriority = -2;
				break;
			default:
				newPriority = 0;
				break;
			}
			if (newPriority > currentPriority)
			{
				currentPriority = newPriority;
				currentMap = aem;
				// Set for each new leader, so the out value reflects the winning map even when no
				// text is found afterwards.
				controllerType = aem.controllerMap.controllerType;
			}				
		}

		if (currentMap == null) return false;

		// A glyph font character is preferred. Otherwise the translated element name is returned,
		// and an empty element name means failure.
		if (ControllerGlyphs.GetGlyph( currentMap, out glyphFont, out text ))
			return true;
		if (currentMap.elementIdentifierName.Length == 0) return false;
		text = TranslateControlKeyName( currentMap.elementIdentifierName );
		return true;
	}

	/// <summary>
	/// Returns the first joystick binding for the action matching dir. It returns true even when
	/// ControllerGlyphs finds no glyph, in which case glyphFont and glyphText stay as GetGlyph
	/// leaves them.
	/// </summary>
	public static bool GetActionControlJoystickButton( eAction action, int dir, out string elemIdName, out Font glyphFont, out string glyphText )
	{
		glyphFont = null;
		glyphText = "";
		elemIdName = "";

		CheckCreateFromPrefab();
        if (instance == null || !instance.isEnabled || instance.controlMapper == null) return false;
		
		foreach ( var aem in instance.rplayer.controllers.maps.ElementMapsWithAction( ACTION_BUTTONS[(int)action], true ) )
		{
			if( aem.controllerMap.controllerType != ControllerType.Joystick ) continue;
			if (dir != 0 && (aem.elementType != ControllerElementType.Axis || (dir > 0 && aem.axisContribution != Pole.Positive) || (dir < 0 && aem.axisContribution != Pole.Negative)))
				continue;
			if (aem != null)
			{
				elemIdName = aem.elementIdentifierName;
				ControllerGlyphs.GetGlyph( aem, out glyphFont, out glyphText );
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// Reads instance.rplayer without a null check, so it may only be called once the Rewired
	/// player exists. The left button always counts, and "Mouse Button N" needs at least N buttons.
	/// Any other name, such as an axis, returns false.
	/// </summary>
	public static bool HasMouseButton( string name )
	{
		if (instance.rplayer.controllers.Mouse == null) return false;
		if (name == "Left Mouse Button") return true;
		if (name == "Right Mouse Button") return instance.rplayer.controllers.Mouse.buttonCount >= 2;
		if (name == "Mouse Button 3") return instance.rplayer.controllers.Mouse.buttonCount >= 3;
		if (name == "Mouse Button 4") return instance.rplayer.controllers.Mouse.buttonCount >= 4;
		if (name == "Mouse Button 5") return instance.rplayer.controllers.Mouse.buttonCount >= 5;
		if (name == "Mouse Button 6") return instance.rplayer.controllers.Mouse.buttonCount >= 6;
		if (name == "Mouse Button 7") return instance.rplayer.controllers.Mouse.buttonCount >= 7;
		return false;
	}
	
	/// <summary>
	/// Translates each '+'-separated part of a key combination through "tKeyName_" keys with spaces
	/// removed. For example, "Left Shift" looks up "tKeyName_LeftShift", and a part with no
	/// translation is kept as written.
	/// </summary>
	public static string TranslateControlKeyName( string keyname )
	{
		if (keyname.Length == 0)
			return keyname;

		string[] keynames = keyname.Split( '+' );
		int len = keynames.Length;
		// A trailing empty part means the key itself is '+'. For example, "Shift++" splits into
		// "Shift", "", "". The middle part becomes "+" and the count drops to 2, giving "Shift" +
		// "+" + the name for "+".
		if ( len > 1 && keynames[len - 1] == "" )
		{
			keynames[len - 2] += "+";
			len--;
		}

		string result = "";
		for (int i = 0; i < len; i++)
		{
			if (result.Length > 0)
				result += "+";

			string keyNameId = "tKeyName_" + keynames[i].Replace( " ", "" );
			if (keynames[i].Length > 0 && Trl.Has( keyNameId ))
			{
				string keyName = Trl.Get( keyNameId );
				// Leading or trailing spaces of the raw part are restored around the translated
				// text.
				if( keynames[i][0] == ' ' )	// len >= 1
					keyName = " " + keyName;
				if( keynames[i][keynames[i].Length-1] == ' ' ) // Key "Space"
					keyName = keyName + " ";

				result += keyName;
			}else
				result += keynames[i];
		}

		return result;
	}

	/// <summary>
	/// Keyboard and mouse pages are hidden on consoles and on mobile builds other than the two
	/// PC-like platforms, outside the editor. The close handler is subscribed per open and
	/// unsubscribes itself, so each open raises one callback.
	/// </summary>
	public static bool OpenControlsSetup( Action callbackAfterClosed )
	{
		CheckCreateFromPrefab();
        if (instance == null || !instance.isEnabled || instance.controlMapper == null) return false;

		if (((Platform.mobile && !Platform.google_4_PC && !Platform.google_ChromeOS) || Platform.console) && !Platform.editor)
		{
			instance.controlMapper.showKeyboard = false;
			instance.controlMapper.showMouse = false;
		}
		instance.callbackAfterClosed = callbackAfterClosed;

		instance.controlMapper.onScreenClosed += instance.onControlMapperScreenClosed;
		instance.controlMapper.Open();
		return true;
	}

	/// <summary>
	/// Unsubscribes before calling back, and clears the callback afterwards so a later close
	/// without a new request calls nothing.
	/// </summary>
	protected void onControlMapperScreenClosed()
	{
		instance.controlMapper.onScreenClosed -= onControlMapperScreenClosed;

		if (callbackAfterClosed != null)
		{
			callbackAfterClosed();
			callbackAfterClosed = null;
		}
	}
	
	public static void OnStartMissionWithJoystickFlyInput()
	{
		if (instance != null)
			instance.useMouseInput = false;
	}
	
	/// <summary>
	/// Accelerometer devices keep mouse steering off even when a mission starts in mouse mode,
	/// matching the start-up rule.
	/// </summary>
	public static void OnStartMissionWithMouseFlyInput()
	{
		if (instance != null)
		{
			if (Platform.haveAccelerometer && !Platform.editor)
				instance.useMouseInput = false;
			else
				instance.useMouseInput = true;
		}
	}

	public static void OnStartMissionWithVJFlyInput()
	{
		if (instance != null)
		{
			instance.useMouseInput = false;
		}
	}
	
	public static void OnStartMissionWithAccelerometerFlyInput()
	{
		if (instance != null)
		{
			instance.useMouseInput = false;
		}
	}
	
	/// <summary>
	/// Reads both fly axes from Rewired. joyInput is set only when a non-zero axis currently comes
	/// from a joystick. If mouse steering is active, each axis still at exactly 0 with a mouse
	/// mapping is replaced by the mouse position.
	/// </summary>
	public static void GetFlyVector( out Vector2 fly, out bool joyInput )
	{
		CheckCreateFromPrefab();

		fly = Vector2.zero;
		joyInput = false;
        if (instance == null || !instance.isEnabled || instance.rplayer == null) return;

		float h = instance.rplayer.GetAxis( ACTION_BUTTONS[(int)eAction.FlyHorizontal] );
		float v = instance.rplayer.GetAxis( ACTION_BUTTONS[(int)eAction.FlyVertical] );
		if (instance.detectControllers)
		{
			if ((h != 0 && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)eAction.FlyHorizontal], ControllerType.Joystick )) ||
				(v != 0 && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)eAction.FlyVertical], ControllerType.Joystick )))
				joyInput = true;
		}
		
		// Only deflection beyond 0.1 counts as joystick activity for the UI-source decision,
		// though joyInput itself reacts to any non-zero value.
		if ((Mathf.Abs( h ) > 0.1f || Mathf.Abs( v ) > 0.1f) && joyInput)
			instance.lastJoyInputTime = Time.unscaledTime;

		if (instance.useMouseInput)
		{
			// Joystick movement switches mouse steering off and holds off the restore check for 1
			// s, so the resting mouse position does not override the stick.
			if (joyInput)
			{
				instance.useMouseInput = false;
				instance.nextCheckRestoreMouseInput = Time.unscaledTime + 1.0f;
			}
		}
			
		// After that the restore check runs every 0.1 s. Mouse steering returns on
		// non-accelerometer devices (or the editor) when no joystick has fly steering mapped, or
		// when the UI is not joystick-driven and the mouse has fly steering mapped.
		if (instance.nextCheckRestoreMouseInput < Time.unscaledTime)
		{
			instance.nextCheckRestoreMouseInput = Time.unscaledTime + 0.1f;
			if ((!Platform.haveAccelerometer || Platform.editor) && ( !HaveAttachedJoystickWithMappedFlySteering() || ( !HaveUIInputFromJoystick() && HaveAttachedMouseWithMappedFlySteering() ) ) )
				instance.useMouseInput = true;		
		}
		
		if (instance.useMouseInput)
		{
			bool mouseH = (instance.rplayer.controllers.maps.GetFirstAxisMapWithAction( ControllerType.Mouse, ACTION_BUTTONS[(int)eAction.FlyHorizontal], true ) != null);
			bool mouseV = (instance.rplayer.controllers.maps.GetFirstAxisMapWithAction( ControllerType.Mouse, ACTION_BUTTONS[(int)eAction.FlyVertical], true ) != null);
			
			float screenAspect = (float) Screen.width / Screen.height;
			// Maps the mouse to screen-height units centred on the screen. On 1920x1080, aspect is
			// about 1.78. A mouse at (1920, 540) gives x = 3.56 - 1.78 = 1.78, clamped to 1, and y
			// = 1 - 1 = 0.
			Vector3 mousePos = Input.mousePosition * 2 / Screen.height + new Vector3(-screenAspect, -1, 0);
			if (mouseH && h == 0)
				h = Mathf.Clamp( mousePos.x, -1, 1 );
			if (mouseV && v == 0)
				v = Mathf.Clamp( mousePos.y, -1, 1 );
		}
		fly = new Vector2( h, v );
	}

	/// <summary>
	/// Returns whether the action's button is held. With ui false during a mission, input is
	/// refused until 0.7 s (Accelerate) or 0.1 s (other actions) after the in-game UI was last
	/// hidden or a dialogue open. A press that began while a dialogue or menu was up therefore does
	/// not leak into gameplay.
	/// </summary>
	public static bool GetActionHold( eAction action, bool checkOpenControlMapper = true, bool ui = false )
	{
		CheckCreateFromPrefab();
		
		// No input at all reaches gameplay or UI while the in-game UI editor is active.
		if (IngameUIEditor.IsEditing()) return false;
		
        if (instance == null || !instance.isEnabled || instance.rplayer == null) return false;

		if (checkOpenControlMapper && instance.controlMapper != null && instance.controlMapper.isOpen) return false;

		if (!ui && PlaneSteering.instance)
		{
			if (!PlaneSteering.instance.ingameUI.activeSelf ||
					Dialogue.IsVisible())
				instance.lastMissionNoInputTime = Time.unscaledTime;

			if (Time.unscaledTime - instance.lastMissionNoInputTime <=
					(action == eAction.Accelerate ? 0.7f : 0.1f))
				return false;
		}

		if (instance.rplayer.GetButton( ACTION_BUTTONS[(int)action] ))
		{
			// A held joystick button keeps refreshing the activity time, keeping UI focus on the
			// joystick.
			if (instance.detectControllers && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)action], ControllerType.Joystick ))
				instance.lastJoyInputTime = Time.unscaledTime;
			return true;
		}else
			return false;
	}
	
	/// <summary>
	/// Same gating as GetActionHold but for the press edge, with a fixed 0.1 s block after the
	/// in-game UI returns.
	/// </summary>
	public static bool GetActionDown( eAction action, bool checkOpenControlMapper = true, bool ui = false )
	{
		CheckCreateFromPrefab();
		
		if (IngameUIEditor.IsEditing()) return false;
		
        if (instance == null || !instance.isEnabled || instance.rplayer == null) return false;
		if (checkOpenControlMapper && instance.controlMapper != null && instance.controlMapper.isOpen) return false;

		if (!ui && PlaneSteering.instance)
		{
			if (!PlaneSteering.instance.ingameUI.activeSelf ||
					Dialogue.IsVisible())
				instance.lastMissionNoInputTime = Time.unscaledTime;

			if (Time.unscaledTime - instance.lastMissionNoInputTime <= 0.1f)
				return false;
		}
		
		if (instance.rplayer.GetButtonDown( ACTION_BUTTONS[(int)action] ))
		{
			if (instance.detectControllers && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)action], ControllerType.Joystick ))
				instance.lastJoyInputTime = Time.unscaledTime;
			return true;
		}else
			return false;
	}
	
	public static bool GetAccelerate()
	{
		return GetActionHold( eAction.Accelerate );
	}

	public static bool GetAim()
	{
		return GetActionHold( eAction.Aim );
	}

	public static bool GetShootPlasma()
	{
		return GetActionHold( eAction.ShootPlasma );
	}

	public static bool GetShootGun()
	{
		return GetActionHold( eAction.ShootGun );
	}

	public static bool GetShootIon()
	{
		return GetActionHold( eAction.ShootIon );
	}
	
	public static bool GetShootGunOrIon()
	{
		return GetActionHold( eAction.ShootGunOrIon );
	}

	public static bool GetLaunchRocket()
	{
		return GetActionDown( eAction.LaunchRocket );
	}

	public static bool GetSwitchBackCannons()
	{
		return GetActionDown( eAction.SwitchBackCannons );
	}

	public static bool GetAutoDock()
	{
		return GetActionDown( eAction.AutoDock );
	}

	public static bool GetPlanesList()
	{
		return GetActionDown( eAction.PlanesList );
	}

	public static bool GetNextPlane()
	{
		return GetActionDown( eAction.NextPlane );
	}

	public static bool GetPrevPlane()
	{
		return GetActionDown( eAction.PrevPlane );
	}

	public static bool GetPause()
	{
		return GetActionDown( eAction.Pause );
	}

	/// <summary>
	/// Besides the Menu action, PC-like platforms with an unfolded keyboard accept MUI's back key.
	/// This applies only when no keyboard map binds Menu, so a rebound Menu key is not doubled by
	/// the back key.
	/// </summary>
	public static bool GetMenu()
	{
		if (GetActionDown( eAction.Menu ))
			return true;
		
		if (Platform.PC || 
				Platform.google_4_PC || 
				(Platform.google_ChromeOS && !Platform.ChromeOS_keyboard_folded))
		{
			if (!IngameUIEditor.IsEditing())
				if (instance != null && instance.rplayer != null)
				if (instance.rplayer.controllers.maps.GetFirstElementMapWithAction(ControllerType.Keyboard, ACTION_BUTTONS[(int)eAction.Menu], true) == null)
				if (MUI_Input.backKeyCode != KeyCode.None)
				if (Input.GetKeyDown( MUI_Input.backKeyCode ))
					return true;
		}

		return false;
	}

	public static bool GetControlsHelp()
	{
		return GetActionDown( eAction.ControlsHelp );
	}

	public static bool GetMap()
	{
		return GetActionDown( eAction.Map );
	}

	public static bool GetPowerSetup()
	{
		return GetActionDown( eAction.PowerSetup );
	}

	public static bool GetPowerShield()
	{
		return GetActionDown( eAction.PowerShield );
	}

	public static bool GetPowerWeapons()
	{
		return GetActionDown( eAction.PowerWeapons );
	}

	public static bool GetPowerEngine()
	{
		return GetActionDown( eAction.PowerEngine );
	}

	/// <summary>
	/// Vibrates only if the setting allows it, the level is positive, the first joystick supports
	/// vibration and the UI is joystick-driven. A player using keyboard and mouse with a pad
	/// plugged in feels nothing.
	/// </summary>
	protected static void StartVibration( int motorIndex, float level, float time )
	{
		if (!MUI_data.Get( eCheck.supportVibrations )) return;
		
		if (level <= 0) return;
		if (!HaveAttachedJoystickSupportingVibration()) return;
		if (!HaveUIInputFromJoystick()) return;

		// Clamps to the pad's last motor. Index 1 on a single-motor pad becomes 0.
		motorIndex = Mathf.Min(motorIndex, instance.rplayer.controllers.Joysticks[0].vibrationMotorCount-1);

	    instance.rplayer.SetVibration(motorIndex, level, time, false);
	}
	
	public static void OnPlaneHit()
	{
		StartVibration( hitVibrationMotorIndex, hitVibrationLevel, hitVibrationTime );
	}
	
	public static void OnPlaneShootGun()
	{
		StartVibration( shootGunVibrationMotorIndex, shootGunVibrationLevel, shootGunVibrationTime );
	}
	
	public static void OnPlaneLaunchRocket()
	{
		StartVibration( rocketVibrationMotorIndex, rocketVibrationLevel, rocketVibrationTime );
	}

	/// <summary>
	/// Returns raw axis values. Deflection beyond 0.05 from a joystick marks joystick activity so
	/// the UI switches to gamepad mode.
	/// </summary>
	public static Vector2 GetUISelectionVector( bool checkOpenControlMapper = true )
	{
		CheckCreateFromPrefab();
        if (instance == null || !instance.isEnabled || instance.rplayer == null) return new Vector2(0, 0);
		if (checkOpenControlMapper && instance.controlMapper != null && instance.controlMapper.isOpen) return new Vector2(0, 0);

		float h = instance.rplayer.GetAxis( ACTION_BUTTONS[(int)eAction.UI_Selection_AxisX] );
		float v = instance.rplayer.GetAxis( ACTION_BUTTONS[(int)eAction.UI_Selection_AxisY] );
		if (instance.detectControllers)
		{
			if ((Mathf.Abs(h) > 0.05f && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)eAction.UI_Selection_AxisX], ControllerType.Joystick )) ||
				(Mathf.Abs(v) > 0.05f && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)eAction.UI_Selection_AxisY], ControllerType.Joystick )))
				instance.lastJoyInputTime = Time.unscaledTime;
		}

		return new Vector2( h, v );
	}

	/// <summary>
	/// Unlike GetUISelectionVector, this is not blocked while the ControlMapper screen is open.
	/// </summary>
	public static Vector2 GetUIBaseCameraVector()
	{
		CheckCreateFromPrefab();
        if (instance == null || !instance.isEnabled || instance.rplayer == null) return new Vector2(0, 0);
		
		float h = instance.rplayer.GetAxis( ACTION_BUTTONS[(int)eAction.UI_BaseCamera_AxisX] );
		float v = instance.rplayer.GetAxis( ACTION_BUTTONS[(int)eAction.UI_BaseCamera_AxisY] );
		if (instance.detectControllers)
		{
			if ((Mathf.Abs(h) > 0.05f && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)eAction.UI_BaseCamera_AxisX], ControllerType.Joystick )) ||
				(Mathf.Abs(v) > 0.05f && instance.rplayer.IsCurrentInputSource( ACTION_BUTTONS[(int)eAction.UI_BaseCamera_AxisY], ControllerType.Joystick )))
				instance.lastJoyInputTime = Time.unscaledTime;
		}

		return new Vector2( h, v );
	}

	/// <summary>
	/// Passes ui = true, so UI actions skip the mission no-input window that gameplay actions obey.
	/// </summary>
	public static bool GetUIActionDown( eAction action, bool checkOpenControlMapper = true )
	{
		if (GetActionDown( action, checkOpenControlMapper, true ))
			return true;

		return false;
	}

	public static bool GetUIActionHold( eAction action, bool checkOpenControlMapper = true )
	{
		if (GetActionHold( action, checkOpenControlMapper, true ))
			return true;

		return false;
	}

	public static bool GetUISelectionUp( bool checkOpenControlMapper = true )
	{
		return GetUIActionDown( eAction.UI_Selection_Up, checkOpenControlMapper );
	}

	public static bool GetUISelectionHoldUp( bool checkOpenControlMapper = true )
	{
		return GetUIActionHold( eAction.UI_Selection_Up, checkOpenControlMapper );
	}

	public static bool GetUISelectionDown( bool checkOpenControlMapper = true )
	{
		return GetUIActionDown( eAction.UI_Selection_Down, checkOpenControlMapper );
	}

	public static bool GetUISelectionHoldDown( bool checkOpenControlMapper = true )
	{
		return GetUIActionHold( eAction.UI_Selection_Down, checkOpenControlMapper );
	}

	public static bool GetUISelectionLeft( bool checkOpenControlMapper = true )
	{
		return GetUIActionDown( eAction.UI_Selection_Left, checkOpenControlMapper );
	}

	public static bool GetUISelectionHoldLeft( bool checkOpenControlMapper = true )
	{
		return GetUIActionHold( eAction.UI_Selection_Left, checkOpenControlMapper );
	}

	public static bool GetUISelectionRight( bool checkOpenControlMapper = true )
	{
		return GetUIActionDown( eAction.UI_Selection_Right, checkOpenControlMapper );
	}

	public static bool GetUISelectionHoldRight( bool checkOpenControlMapper = true )
	{
		return GetUIActionHold( eAction.UI_Selection_Right, checkOpenControlMapper );
	}

	public static bool GetUIActionOK( bool checkOpenControlMapper = true )
	{
		return GetUIActionDown( eAction.UI_Action_OK, checkOpenControlMapper );
	}

	public static bool GetUIActionCancel( bool checkOpenControlMapper = true )
	{
		return GetUIActionDown( eAction.UI_Action_Cancel, checkOpenControlMapper );
	}

	public static bool GetUIActionContext1()
	{
		return GetUIActionDown( eAction.UI_Action_Context1 );
	}

	public static bool GetUIActionContext2()
	{
		return GetUIActionDown( eAction.UI_Action_Context2 );
	}

	public static bool GetUIActionContext3()
	{
		return GetUIActionDown( eAction.UI_Action_Context3 );
	}
	
	public static bool GetUIActionContext4()
	{
		return GetUIActionDown( eAction.UI_Action_Context4 );
	}

	public static bool GetUIActionPrev()
	{
		return GetUIActionDown( eAction.UI_Action_Prev );
	}

	public static bool GetUIActionPrevHold()
	{
		return GetUIActionHold( eAction.UI_Action_Prev );
	}

	public static bool GetUIActionNext()
	{
		return GetUIActionDown( eAction.UI_Action_Next );
	}

	public static bool GetUIActionNextHold()
	{
		return GetUIActionHold( eAction.UI_Action_Next );
	}
	
	/// <summary>
	/// Zoom is a hold query, true on every frame the bound input stays active, not only on the
	/// press edge.
	/// </summary>
	public static bool GetUIBaseCameraZoom()
	{
		return GetUIActionHold( eAction.UI_BaseCamera_Zoom );
	}
}
