/*
 * Lets a UI object be triggered by a controller action and shows a glyph icon for that action next
 * to it. On Start it walks up the transform hierarchy to find its ControllerSelectionWindow. Each
 * Update, while that window has focus, it polls the action and sends "Click" to its own
 * GameObject. A static timestamp stops a second selectable from firing on the same frame. The icon
 * is rebuilt a few frames after enabling, and again whenever joystick UI input turns on or off.
 * CreateActionIcon places the icon against the object's graphic bounds and moves it to the other
 * side at most once if it would leave the camera view.
 */
using System;
using UnityEngine;
using Rewired;

public class ControllerSelectable : MonoBehaviour
{
	public bool disableSelection = false;
	public ControllerInput.eAction action;
	public eIconLocation iconLocation;
	public GameObject customSelection = null;
	public bool showActionIcon = true;
	public GameObject[] excludeSubobjectsFromBounds;
	public GameObject[] includeObjectsInVisibilityBounds;       // objects not on this GameObject that need to be visible on screen
	/// <summary>
	/// If any listed object is active in the hierarchy and has an enabled Collider, StepClick
	/// ignores the action.
	/// </summary>
	public GameObject[] disableSelectionIfColliderVisible;
	/// <summary>
	/// Raised with the icon each time UpdateActionIcon gets a non-null icon back, including when an
	/// existing icon is reused.
	/// </summary>
	public event Action<GameObject> ActionIconCreated;

	protected static eIconLocation defIconLocation = eIconLocation.TopLeft;
	/// <summary>
	/// Shared by all selectables. Because a click needs the current time to be strictly greater
	/// than this value, a second selectable polled later in the same frame sees an equal time and
	/// does not fire.
	/// </summary>
	public static float lastActionClickTime = 0;

	protected ControllerSelectionWindow parentWindow = null;

	protected GameObject iconSubobject = null;
	/// <summary>
	/// Frame countdown; the icon is updated on the frame it reaches 0, and change detection in
	/// Update is skipped while it is above 0.
	/// </summary>
	protected int delayedUpdateIcon = 0;
	/// <summary>
	/// Joystick state recorded at the last icon update; Update rebuilds the icon when the live
	/// state differs.
	/// </summary>
	protected bool haveJoystickUI = false;
	/// <summary>
	/// Loaded on first use and shared by every instance, including static callers of
	/// CreateActionIcon.
	/// </summary>
	protected static GameObject prefabIcon = null;
	protected bool enabledIfRendererDisabled = false;

	public enum eIconLocation
	{
		Default,
		Top,
		Right,
		Left,
		Bottom,
		TopLeft,
		TopRight,
		BottomRight,
		BottomLeft
	}

	void Awake()
	{
		if (customSelection != null)
		{
			customSelection.SetActive(false);
		}
	}

	void Start()
	{
		UpdateParentWindow();
	}

	void OnEnable()
	{
		if (ControllerInput.IsCreated() == false)
		{
			ControllerInput.ForceCreate();      // in case it's not ready first frame
			delayedUpdateIcon = 5;              // was causing icon to disappear at game start
		}
		else
		{
			delayedUpdateIcon = 1;
		}
	}

	void Update()
	{
		if (delayedUpdateIcon > 0)       // force next frame, makes sure collider bounds are current
		{
			delayedUpdateIcon--;
			if (delayedUpdateIcon == 0)
			{
				UpdateActionIcon();
			}
		}
		else if (parentWindow != null && (haveJoystickUI != ControllerInput.HaveUIInputFromJoystick()))
		{
			UpdateActionIcon();
		}

		// Without a parent window this never runs, so the object cannot be clicked by the action.
		if (parentWindow != null && parentWindow.IsFocusWindow())
		{
			StepClick();
		}
	}

	public void StepClick()
	{
		if (action != ControllerInput.eAction.none)
		{
			// Example: if lastActionClickTime is 10.0 and two selectables see their action on a
			// frame at time 10.5, the first sets the value to 10.5 and the second fails the 10.5 >
			// 10.5 test.
			if (IsDisabledIfColliderVisible() == false && (Time.unscaledTime > lastActionClickTime) && ControllerInput.GetUIActionDown(action))
			{
				lastActionClickTime = Time.unscaledTime;
				// Uses Unity's default SendMessage options, which require at least one component
				// with a Click method.
				gameObject.SendMessage("Click");
			}
		}
	}

	public GameObject GetIconSubobject()
	{
		return iconSubobject;
	}

	public bool IsDisabledIfColliderVisible()
	{       // for 3D menu tabs when background visible
		if (disableSelectionIfColliderVisible != null)
		{
			for (int i = 0; i < disableSelectionIfColliderVisible.Length; i++)
			{
				if (disableSelectionIfColliderVisible[i] != null && disableSelectionIfColliderVisible[i].activeInHierarchy == true)
				{
					// Only the first Collider on each object is checked.
					Collider pcu = disableSelectionIfColliderVisible[i].GetComponent<Collider>();
					if (pcu != null && pcu.enabled == true)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	public void SetEnabledIfRendererDisabled(bool on)
	{       // for SingleSelectBox (used by crafting puzzles) where the window itself is disabled
		enabledIfRendererDisabled = on;
	}

	public bool IsEnabledIfRendererDisabled()
	{       // for SingleSelectBox (used by crafting puzzles) where the window itself is disabled
		return enabledIfRendererDisabled;
	}

	protected void UpdateParentWindow()
	{		// check our parents until we find a window
		// The search starts at this object itself, so a window component on the same GameObject
		// counts.
		parentWindow = null;

		Transform t = gameObject.transform;
		while (t != null)
		{
			ControllerSelectionWindow w = t.gameObject.GetComponent<ControllerSelectionWindow>();
			if (w != null)
			{
				parentWindow = w;
				break;
			}
			t = t.parent;
		}

		if (parentWindow == null)
		{
			Debug.LogError(gameObject.name + " - no parent window");
		}
	}

	protected void DestroyActionIcon()
	{
		if (iconSubobject != null)
		{
			GameObject.Destroy(iconSubobject);
			iconSubobject = null;
		}
	}

	/// <summary>
	/// Reuses currIcon when given, otherwise instantiates the prefab. Returns null when the action
	/// has no control text or font for controller 0, or when the icon has no TextMesh.
	/// </summary>
	public static GameObject CreateActionIcon(GameObject onObject, ControllerInput.eAction action, eIconLocation iconLocation, GameObject currIcon, bool checkIsOnScreen = true, float addCornerOffset = 0f)
	{       // checkIsOnScreen makes sure the icon isn't going off to the left/right
		Font font;
		string text;
		ControllerType ct;
		if (ControllerInput.GetActionControlText(action, 0, out font, out text, out ct) == false || font == null)
		{
			return null;
		}

		if (prefabIcon == null)
		{
			prefabIcon = Resources.Load("INPUT/GlyphText_UI") as GameObject;
		}

		GameObject icon;

		if (currIcon != null)
		{
			icon = currIcon;
		}
		else
		{
			icon = GameObject.Instantiate(prefabIcon);
		}

		var it = icon.GetComponentInChildren<TextMesh>();
		if (it == null)
		{
			Debug.LogError("error - no TextMesh");
			return null;
		}
		Renderer itRend = it.gameObject.GetComponent<Renderer>();

		it.text = text;
		it.font = font;
		itRend.material = font.material;

		Vector3 iconPos = Vector3.zero;

		Bounds b = ControllerSelectionWindow.GetGraphicBounds(onObject, false);

		icon.SetActive(true);   // (temporarily) so bounds work
		icon.transform.parent = null;	// so the scale isn't impacted by parent scale
		icon.transform.localScale = prefabIcon.transform.localScale * MUI_data.scale;
		// Measured while unparented so the bounds reflect the icon's own scaled size, not its
		// parent's scale.
		Bounds iconBounds = itRend.bounds;

		icon.transform.parent = onObject.transform;    // (do after)

		if (iconLocation == eIconLocation.Default)
		{
			iconLocation = defIconLocation;
		}

		// cornerPos spaces edge placements and addCornerOffset spaces corner placements. Example:
		// Top with a bounds top of 3 and an icon height of 1 gives y = 3 + 1 * 0.2 = 3.2. With the
		// default addCornerOffset of 0, a corner icon is centred on the bounds corner.
		float cornerPos = 0.2f;         // small offset (0.2 bounds lengths)
		if (onObject.GetComponent<TextMesh>() != null)	// offset ok?
		{
			cornerPos = 0.5f;           // big offset (0.5 bounds lengths)
			addCornerOffset = Mathf.Max(addCornerOffset, 0.5f);
		}

		// The first pass computes a position and tests it against the camera view. If an edge
		// fails, the location is changed and the second pass recomputes the position without
		// testing, so the icon moves at most once.
		for (int t = 0; t < 2; t++)     // 2 tries (so we can place beside the where off-screen issue was causing placement)
		{
			switch (iconLocation)
			{		// in world space (relative to object center), get the spot above/right/left/below
				case eIconLocation.Top:
					iconPos.x = b.center.x;
					iconPos.y = b.max.y + iconBounds.size.y * cornerPos;
					break;
				case eIconLocation.Right:
					iconPos.x = b.max.x + iconBounds.size.x * cornerPos;
					iconPos.y = b.center.y;
					break;
				case eIconLocation.Left:
					iconPos.x = b.min.x - iconBounds.size.x * cornerPos;
					iconPos.y = b.center.y;
					break;
				case eIconLocation.Bottom:
					iconPos.x = b.center.x;
					iconPos.y = b.min.y - iconBounds.size.y * cornerPos;
					break;
				case eIconLocation.TopLeft:
					iconPos.x = b.min.x - iconBounds.size.x * addCornerOffset;
					iconPos.y = b.max.y + iconBounds.size.y * addCornerOffset;
					break;
				case eIconLocation.TopRight:
					iconPos.x = b.max.x + iconBounds.size.x * addCornerOffset;
					iconPos.y = b.max.y + iconBounds.size.y * addCornerOffset;
					break;
				case eIconLocation.BottomRight:
					iconPos.x = b.max.x + iconBounds.size.x * addCornerOffset;
					iconPos.y = b.min.y - iconBounds.size.y * addCornerOffset;
					break;
				case eIconLocation.BottomLeft:
					iconPos.x = b.min.x - iconBounds.size.x * addCornerOffset;
					iconPos.y = b.min.y - iconBounds.size.y * addCornerOffset;
					break;
			}

			if (checkIsOnScreen == false || t == 1)   // only do once (t == 1 is our last check)
			{
				break;
			}

			Camera cam = MUI_Input.GetCamera();
			// The visible rectangle is the frustum size at distance 1 centred on the camera's x
			// and y, compared with the icon's world x and y.
			Vector2 frustrumSz = cam.GetCameraFrustrumSizeAt(1);
			float camHMax = cam.transform.position.y + (frustrumSz.y / 2f);
			float camHMin = cam.transform.position.y - (frustrumSz.y / 2f);
			float camWMin = cam.transform.position.x - (frustrumSz.x / 2f);
			float camWMax = cam.transform.position.x + (frustrumSz.x / 2f);

			// Edges are tested in the order left, right, bottom, top, and only the first failing
			// edge acts. A location with no case here, such as Right when the left edge fails,
			// stays the same and gives the same position on the second pass.
			if ((iconPos.x - iconBounds.extents.x) < camWMin)
			{
				switch (iconLocation)
				{
					case eIconLocation.Top:
						iconLocation = eIconLocation.TopRight;
						break;
					case eIconLocation.Left:
						iconLocation = eIconLocation.Right;
						break;
					case eIconLocation.Bottom:
						iconLocation = eIconLocation.BottomRight;
						break;
					case eIconLocation.TopLeft:
						iconLocation = eIconLocation.TopRight;
						break;
					case eIconLocation.BottomLeft:
						iconLocation = eIconLocation.BottomRight;
						break;
				}
				continue;
			}

			if ((iconPos.x + iconBounds.extents.x) > camWMax)
			{
				switch (iconLocation)
				{
					case eIconLocation.Top:
						iconLocation = eIconLocation.TopLeft;
						break;
					case eIconLocation.Right:
						iconLocation = eIconLocation.Left;
						break;
					case eIconLocation.Bottom:
						iconLocation = eIconLocation.BottomLeft;
						break;
					case eIconLocation.TopRight:
						iconLocation = eIconLocation.TopLeft;
						break;
					case eIconLocation.BottomRight:
						iconLocation = eIconLocation.BottomLeft;
						break;
				}
				continue;
			}

			if ((iconPos.y - iconBounds.extents.y) < camHMin)
			{
				switch (iconLocation)
				{
					case eIconLocation.Right:
						iconLocation = eIconLocation.TopRight;
						break;
					case eIconLocation.Left:
						iconLocation = eIconLocation.TopLeft;
						break;
					case eIconLocation.Bottom:
						iconLocation = eIconLocation.Top;
						break;
					case eIconLocation.BottomRight:
						iconLocation = eIconLocation.TopRight;
						break;
					case eIconLocation.BottomLeft:
						iconLocation = eIconLocation.TopLeft;
						break;
				}
				continue;
			}

			if ((iconPos.y + iconBounds.extents.y) > camHMax)
			{
				switch (iconLocation)
				{
					case eIconLocation.Top:
						iconLocation = eIconLocation.Bottom;
						break;
					case eIconLocation.Right:
						iconLocation = eIconLocation.BottomRight;
						break;
					case eIconLocation.Left:
						iconLocation = eIconLocation.BottomLeft;
						break;
					case eIconLocation.TopLeft:
						iconLocation = eIconLocation.BottomLeft;
						break;
					case eIconLocation.TopRight:
						iconLocation = eIconLocation.BottomRight;
						break;
				}
				continue;
			}

			break;
		}

		// Places the icon 0.2 units further toward negative z than the object's own position.
		iconPos.z = onObject.transform.position.z - 0.2f;
		icon.transform.position = iconPos;

		return icon;
	}

	protected void UpdateActionIcon()
	{
		if (parentWindow == null)
		{
			return;
		}

		// Recorded before any early branch so Update compares against the state this icon was
		// built for.
		haveJoystickUI = ControllerInput.HaveUIInputFromJoystick();

		if (showActionIcon == false || action == ControllerInput.eAction.none)
		{
			DestroyActionIcon();
		}
		else if (haveJoystickUI == false)
		{
			DestroyActionIcon();
		}
		else
		{
			// The current icon is passed in so it is updated in place rather than a new one being
			// created on every refresh.
			GameObject newIconSubobject = CreateActionIcon(gameObject, action, iconLocation, iconSubobject);
			if (newIconSubobject != null)
			{
				iconSubobject = newIconSubobject;
				ActionIconCreated?.Invoke(iconSubobject);
			}
			else
			{
				// When creation fails, any icon left over from an earlier update is removed.
				DestroyActionIcon();
			}
		}
	}
}
