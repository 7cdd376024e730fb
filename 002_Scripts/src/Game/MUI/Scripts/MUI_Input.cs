/*
 * Handles pointer input for the MUI each frame. Update first checks wheel or pinch zoom, and only
 * when there is no zoom it tracks drags and raycasts on press and release. A press on the MUI
 * layer stores the hit object in MUIObject and sends it Down. The matching release sends Up, and
 * sends Click if the same object is still under the pointer. A miss falls back to scene layers in
 * layerMask, possibly through a second camera. Most state is static so other components can query
 * it, for example through WasNowClickDown and IsDraggingItem.
 */
using UnityEngine;

public class MUI_Input : MonoBehaviour
{
	public delegate void TriggerAction();

	public static KeyCode backKeyCode = KeyCode.Escape;

	public static KeyCode OKKeyCode = KeyCode.Return;

	public static bool longdrag = false;

	public static bool drag = false;

	public static bool zoom = false;

	public static Vector2 dragStart;

	public static Vector2 vDrag;

	public static float zoomVal = 0f;

	public static Vector3 hitPointMUI;

	public static float lastMUIClickTimeUnscaled;

	public static Vector3 hitPoint;

	public static GameObject hitObject;

	public static int hitIndexMUI;

	/// <summary>
	/// Scene layers for the fallback raycast; zero disables that fallback entirely.
	/// </summary>
	public static LayerMask layerMask = 0;

	/// <summary>
	/// Squared pixel distance a press must travel before it counts as a drag.
	/// </summary>
	private int dragTreshold = 4;

	private static bool wasDrag = false;

	/// <summary>
	/// When true, a release sends no Click; CastRay resets it only when a release ends with
	/// MUIObject still set.
	/// </summary>
	public static bool discardClick = false;

	/// <summary>
	/// pCamera is this object's camera and is used for MUI rays; pCamera2 is used for scene-layer
	/// rays and changes through SetCamera.
	/// </summary>
	private static Camera pCamera = null;

	private static Camera pCamera2 = null;

	private static bool lastUpdateClickDown = false;

	private static bool lastUpdateFingerUp = false;

	private Vector2 tapPos;

	public static GameObject MUIObject;

	public static GameObject lastUpMUIObject;

	/// <summary>
	/// Set on press from the hit object's MUI_Movable, and cleared on release after OnLeave.
	/// </summary>
	public static MUI_Movable movable = null;

	private static bool moveScrollbar = false;

	private static LayerMask MUIlayerMask = 0;

	/// <summary>
	/// Number of upcoming Updates in which zoom detection is skipped; Zoom decrements it.
	/// </summary>
	public static int blockZoom = 0;

	private bool tap;

	private float longDragTime;

	private const float longDragTimeDelay = 0.5f;

	public string[] initLayers;

	public Camera cam;

	public static TriggerAction beforeClick;

	public static TriggerAction dragBegin;

	public static TriggerAction dragEnd;

	private void Awake()
	{
		MUIlayerMask = LayerMask.GetMask("MUI");
		pCamera = GetComponent<Camera>();
		pCamera2 = pCamera;
		// Example: a screen height of 1080 gives 54, squared to 2916; tiny screens still get at
		// least 4.
		dragTreshold = MUI_Screen.height / 20;
		dragTreshold = Mathf.Max(dragTreshold * dragTreshold, 4);
		if (initLayers != null && initLayers.Length != 0)
		{
			string[] layers = initLayers;
			foreach (string layer in layers)
			{
				AddLayer(layer);
			}
		}
		if (cam != null)
		{
			SetCamera(cam);
		}
	}

	public static LayerMask GetMUIlayerMask()
	{
		return MUIlayerMask;
	}

	public static Camera GetCamera()
	{
		return pCamera;
	}

	public static void SetCamera(Camera c)
	{
		// A null camera puts scene rays back on pCamera.
		if (!c)
		{
			pCamera2 = pCamera;
		}
		else
		{
			pCamera2 = c;
		}
	}

	public static void ClearLayerMask()
	{
		layerMask = 0;
	}

	public static bool WasNowClickDown()
	{
		return lastUpdateClickDown;
	}

	public static bool WasNowFingerUp()
	{
		return lastUpdateFingerUp;
	}

	public static bool WasDragging()
	{
		return wasDrag;
	}

	public static Vector3 GetFingerPosition()
	{
		if (Input.touchCount > 0)
		{
			return Input.GetTouch(0).position;
		}
		return Input.mousePosition;
	}

	public static void AddLayer(string layer)
	{
		layerMask = ((int)layerMask | LayerMask.GetMask(layer));
	}

	public static void RemoveLayer(string layer)
	{
		LayerMask mask = LayerMask.GetMask(layer);
		// Subtracts only when the layer's bit is present, so removing a layer that is absent
		// leaves the mask unchanged.
		if (((int)layerMask & (int)mask) > 0)
		{
			layerMask = ((int)layerMask - (int)mask);
		}
	}

	/// <summary>
	/// True while a movable or scroll bar is held, or while a drag that started over a clipped
	/// scroll is in progress.
	/// </summary>
	public static bool IsDraggingItem()
	{
		if (movable != null || moveScrollbar)
		{
			return true;
		}
		if (drag && MUI_ClippedScroll.GetActiveScroll(dragStart) != null)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sets zoom and zoomVal from the mouse wheel (times 2.5) or from a two-finger pinch; when zoom
	/// is set, Update skips all drag and click handling for that frame.
	/// </summary>
	private void Zoom()
	{
		zoom = false;
		// Returning with zoom false lets the usual drag and click handling run this frame.
		if (blockZoom > 0)
		{
			blockZoom--;
			return;
		}
		zoomVal = Input.GetAxis("Mouse ScrollWheel") * 2.5f;
		// Wheel movement over a clipped scroll is left to the scroll, not zoom.
		if (zoomVal != 0f && MUI_ClippedScroll.GetActiveScroll(Input.mousePosition) != null)
		{
			zoomVal = 0f;
		}
		if (Mathf.Abs(zoomVal) > 0.1)
		{
			zoom = true;
		}
		else
		{
			if (Input.touchCount != 2 || Input.GetTouch(0).phase != TouchPhase.Moved || Input.GetTouch(1).phase != TouchPhase.Moved)
			{
				return;
			}
			Vector2 currentDelta = Input.GetTouch(0).position - Input.GetTouch(1).position;
			// Finger separation in the previous frame, rebuilt by subtracting each touch's
			// deltaPosition.
			Vector2 previousDelta = Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition);
			// Example: fingers spreading from 400 to 454 px apart on a 1080 px screen give 54 * 10
			// / 1080 = 0.5.
			zoomVal = (currentDelta.magnitude - previousDelta.magnitude) * 10f / Screen.height;
			zoom = true;
		}
	}

	private void Drag()
	{
		bool wasDragging = drag;
		// A held movable or scroll bar starts dragging after a 1 pixel move so it follows at once.
		int threshold = ((movable != null || moveScrollbar) ? 1 : dragTreshold);
		if (Input.touchCount == 1)
		{
			if (Input.GetTouch(0).phase == TouchPhase.Began)
			{
				dragStart = Input.GetTouch(0).position;
				longDragTime = Time.unscaledTime;
				// Returning on a touch that has just begun leaves movement checks for later
				// frames.
				return;
			}
		}
		else if (Input.touchCount > 1)
		{
			// A negative x marks dragStart invalid, so no move counts as a drag until a new single
			// press.
			dragStart.x = -1f;
			if (drag || longdrag)
			{
				wasDrag = true;
				if (dragEnd != null)
				{
					dragEnd();
				}
			}
			drag = (longdrag = false);
			return;
		}
		if (Input.GetMouseButtonDown(0))
		{
			dragStart = Input.mousePosition;
			longDragTime = Time.unscaledTime;
		}
		else
		{
			if (Input.touchCount == 1)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved && dragStart.x >= 0f)
				{
					// Offset from dragStart; because dragStart follows the pointer once dragging,
					// this becomes the per-frame delta.
					vDrag = Input.GetTouch(0).position - dragStart;
					if (!drag)
					{
						int currentThreshold = ((MUI_Scroll.IsAnyScrollActive() && movable == null && !moveScrollbar) ? dragTreshold : threshold);
						if (vDrag.sqrMagnitude >= currentThreshold)
						{
							drag = true;
							// Zeroed on the frame the drag starts, so the threshold distance is
							// not applied as a jump.
							vDrag = Vector2.zero;
							// A pressed object inside a sized MUI_Scroll gets Up and is dropped,
							// so the gesture scrolls instead of clicking.
							if ((bool)MUIObject && movable == null && !moveScrollbar && IsChildOfActiveScroll(Input.GetTouch(0).position, MUIObject))
							{
								MUIObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
								MUIObject = null;
							}
						}
					}
					// A touch held longer than 0.5 s unscaled without passing the threshold, on an
					// object with MUI_LongPress_CallFunction, fires LongPress once; longdrag stays
					// true until release. For touch this is checked only in frames where the
					// finger moves.
					if (!drag && !longdrag && Time.unscaledTime - longDragTime > longDragTimeDelay && (bool)MUIObject && (bool)MUIObject.GetComponent<MUI_LongPress_CallFunction>())
					{
						vDrag = Vector2.zero;
						drag = true;
						if (!longdrag && (bool)MUIObject)
						{
							MUI_LongPress_CallFunction longPress = MUIObject.GetComponent<MUI_LongPress_CallFunction>();
							if (longPress != null)
							{
								longPress.LongPress();
							}
						}
						longdrag = true;
					}
					if (drag)
					{
						dragStart = Input.GetTouch(0).position;
					}
				}
				else if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					// On lift, vDrag is cleared so movables get no stale delta.
					vDrag = Vector2.zero;
					if (drag)
					{
						dragStart = Input.GetTouch(0).position;
					}
				}
			}
			else if (Input.GetMouseButton(0) && dragStart.x >= 0f)
			{
				vDrag = (Vector2)Input.mousePosition - dragStart;
				if (!drag)
				{
					int currentThreshold = ((MUI_Scroll.IsAnyScrollActive() && movable == null && !moveScrollbar) ? dragTreshold : threshold);
					if (vDrag.sqrMagnitude >= currentThreshold)
					{
						drag = true;
						vDrag = Vector2.zero;
						if ((bool)MUIObject && movable == null && !moveScrollbar && IsChildOfActiveScroll(Input.mousePosition, MUIObject))
						{
							MUIObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
							MUIObject = null;
						}
					}
				}
				// Same long-press rule for the mouse, but here it is checked in every frame the
				// button is held.
				if (!drag && !longdrag && Time.unscaledTime - longDragTime > longDragTimeDelay && (bool)MUIObject && (bool)MUIObject.GetComponent<MUI_LongPress_CallFunction>())
				{
					vDrag = Vector2.zero;
					drag = true;
					if (!longdrag && (bool)MUIObject)
					{
						MUI_LongPress_CallFunction longPress = MUIObject.GetComponent<MUI_LongPress_CallFunction>();
						if (longPress != null)
						{
							longPress.LongPress();
						}
					}
					longdrag = true;
				}
				if (drag)
				{
					dragStart = Input.mousePosition;
				}
			}
			else
			{
				// No input is held: a running drag ends, which fires dragEnd and sets wasDrag for
				// this frame only.
				if (drag || longdrag)
				{
					wasDrag = true;
					if (dragEnd != null)
					{
						dragEnd();
					}
				}
				drag = (longdrag = false);
			}
		}
		// dragBegin and OnBeginMove fire only on the frame drag turns from false to true.
		if (!wasDragging && drag)
		{
			if (dragBegin != null)
			{
				dragBegin();
			}
			if (movable != null)
			{
				movable.OnBeginMove();
			}
		}
		if (drag && movable != null)
		{
			// Example: a 108 px move on a 1080 px screen passes 1 to OnDrag.
			movable.OnDrag(vDrag * 10f / MUI_Screen.height);
		}
	}

	/// <summary>
	/// True when go or one of its parents has a MUI_Scroll whose size is positive on either axis.
	/// </summary>
	private bool IsChildOfActiveScroll(Vector3 pt, GameObject go)
	{
		if (go == null)
		{
			return false;
		}
		MUI_Scroll scroll = go.GetComponentInParent<MUI_Scroll>();
		if (scroll != null && (scroll.size.x > 0f || scroll.size.y > 0f))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Takes the first touch that began this frame; the mouse is checked only when there are no
	/// touches.
	/// </summary>
	private bool FingerDown()
	{
		if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				if (Input.GetTouch(i).phase == TouchPhase.Began)
				{
					tapPos = Input.GetTouch(i).position;
					return true;
				}
			}
		}
		else if (Input.GetMouseButtonDown(0))
		{
			tapPos = Input.mousePosition;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Checks the mouse first, then the first touch that ended.
	/// </summary>
	private bool FingerUp()
	{
		if (Input.GetMouseButtonUp(0))
		{
			tapPos = Input.mousePosition;
			return true;
		}
		for (int i = 0; i < Input.touchCount; i++)
		{
			if (Input.GetTouch(i).phase == TouchPhase.Ended)
			{
				tapPos = Input.GetTouch(i).position;
				return true;
			}
		}
		return false;
	}

	private void Update()
	{
		// These flags describe only the current frame, so they are cleared before anything else
		// runs.
		lastUpdateClickDown = false;
		lastUpdateFingerUp = false;
		wasDrag = false;
		Zoom();
		if (!zoom)
		{
			Drag();
			if (drag && movable != null)
			{
				// While a movable is dragged, each frame casts from the mouse position and calls
				// its Move.
				tapPos = Input.mousePosition;
				CastRay(down: false, up: false, move: true);
			}
			// Press is handled before release, so a press and a release in the same frame both
			// reach CastRay.
			if (FingerDown())
			{
				lastUpMUIObject = null;
				lastUpdateClickDown = true;
				CastRay(down: true, up: false, move: false);
			}
			if (FingerUp())
			{
				lastUpdateFingerUp = true;
				moveScrollbar = false;
				CastRay(down: false, up: true, move: false);
				if (movable != null)
				{
					movable.OnLeave();
					movable = null;
				}
			}
		}
	}

	/// <summary>
	/// Performs one raycast at tapPos and turns it into Down, Click or Move messages, depending on
	/// which flag is set.
	/// </summary>
	private void CastRay(bool down, bool up, bool move)
	{
		// On every release the pressed object gets Up before the click test, even when the pointer
		// has left it.
		if (up && (bool)MUIObject)
		{
			MUIObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
		}
		if (up && beforeClick != null)
		{
			beforeClick();
		}
		Ray ray = pCamera.ScreenPointToRay(tapPos);
		RaycastHit hitInfo;
		if (Physics.Raycast(ray, out hitInfo, 100f, MUIlayerMask))
		{
			// MUI_Continous objects click themselves; this return skips all other handling,
			// including clearing MUIObject at the end.
			if (hitInfo.collider.gameObject.GetComponent<MUI_Continous>() != null)
			{
				lastMUIClickTimeUnscaled = Time.unscaledTime;
				return;
			}
			else if (down)
			{
				// The previously pressed object is released before it is replaced.
				if ((bool)MUIObject)
				{
					MUIObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
				}
				MUIObject = hitInfo.collider.gameObject;
				// MUI_Button objects are not tracked as pressed; only the click time is recorded.
				if ((bool)MUIObject.GetComponent<MUI_Button>())
				{
					MUIObject = null;
					lastMUIClickTimeUnscaled = Time.unscaledTime;
					return;
				}
				movable = MUIObject.GetComponent<MUI_Movable>();
				// These two values lower Drag's threshold to 1 for the rest of the press.
				moveScrollbar = MUIObject.GetComponent<MUI_ClippedScroll_Bar>() != null;
				hitPointMUI = hitInfo.point;
				MUIObject.SendMessage("Down", SendMessageOptions.DontRequireReceiver);
				if (movable != null)
				{
					movable.OnSelect();
				}
			}
			else if (move)
			{
				hitPointMUI = hitInfo.point;
				// Update passes move only when movable is set.
				movable.Move();
			}
			else if (up && !discardClick && MUIObject == hitInfo.collider.gameObject)
			{
				hitPointMUI = hitInfo.point;
				hitIndexMUI = hitInfo.triangleIndex;
				MUIObject.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
				lastMUIClickTimeUnscaled = Time.unscaledTime;
			}
			else if (up)
			{
				// A release over a different MUI object is recorded as lastUpMUIObject.
				lastUpMUIObject = hitInfo.collider.gameObject;
				hitIndexMUI = hitInfo.triangleIndex;
			}
		}
		else if ((int)layerMask > 0)
		{
			if (pCamera != pCamera2)
			{
				ray = pCamera2.ScreenPointToRay(tapPos);
			}
			if (Physics.Raycast(ray, out hitInfo, 500f, layerMask))
			{
				if (down)
				{
					// As with MUI objects, a scene object gets Click only when press and release
					// hit the same collider.
					hitObject = hitInfo.collider.gameObject;
					hitPoint = hitInfo.point;
				}
				else if (up && !discardClick && hitObject == hitInfo.collider.gameObject)
				{
					hitPoint = hitInfo.point;
					hitObject.SendMessage("Click", SendMessageOptions.DontRequireReceiver);
				}
			}
			// A release always forgets the pressed scene object, whether or not it was clicked.
			if (up && hitObject != null)
			{
				hitObject = null;
			}
		}
		if (up && (bool)MUIObject)
		{
			discardClick = false;
			MUIObject = null;
		}
	}

	/// <summary>
	/// True when the pressed MUI object is t itself or one of its descendants.
	/// </summary>
	public static bool IsWithinObject(Transform t)
	{
		if (MUIObject == null)
		{
			return false;
		}
		if (MUIObject.transform == t)
		{
			return true;
		}
		return MUIObject.transform.IsChildOf(t);
	}
}
