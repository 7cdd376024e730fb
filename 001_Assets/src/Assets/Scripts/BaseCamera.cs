/*
 * Controls the base view camera: this transform is a pivot that drags or joystick sticks turn, and
 * the child cam sits zoom units behind it on local z. Update reads the shared MUI_Input and
 * ControllerInput state each frame. It does nothing while the lock counter kept by
 * IncreaseCameraLock and DecreaseCameraLock is above zero. UpdateViewParams re-bases the zoom
 * range on PlayerShipsInBase.planeBody and makes Update reapply zoom for the next 30 frames.
 */
using UnityEngine;

public class BaseCamera : MonoBehaviour
{

	public bool screenshots = false;

	static float viewV = 12;
	public Transform cam;


	static float zoom=20;
	public static int zoomMax = 200;
	public static int zoomMin = 70;

	public static int zoomHMax = 30;
	public static int zoomHMaxBig = 18;
	public static int zoomHMin = 0;
	static int zoomHMaxCurr = 15;

	/// <summary>
	/// Frames left in which zoom is reapplied without zoom input; it counts down only while the
	/// camera offset is not being edited.
	/// </summary>
	static int changeView = 0; 

	public float switchZoom = 17; 

	public static BaseCamera instance;
	bool blockView;
	int lockCameraCounter;
	int lastJoystickCameraZoomDir = 0;

	public static void SetPosition(Vector3 pos)
	{
		instance.transform.position = pos;
		instance.initPos = instance.transform.position;
	}

	public static void IncreaseCameraLock()
	{
		if (instance)
		{
			instance.lockCameraCounter++;
		}
	}

	public static void DecreaseCameraLock()
	{
		if (instance)
		{
			// The counter never goes below zero; an unmatched decrease is only logged.
			if (instance.lockCameraCounter > 0)
			{
				instance.lockCameraCounter--;
			}
			else
			{
				Debug.LogError("Invalid counter");
			}
		}
	}

	public void Awake()
	{
		instance = this;
		initPos = transform.position;
		viewV = transform.localEulerAngles.x;

		PlaneCamera.t = cam;
	}

	public static void UpdateViewParams()
	{
		zoomHMaxCurr = zoomHMax;

		changeView = 30;

		float zoomHMinOld = zoomHMin;

		if (PlayerShipsInBase.planeBody != null)
		{
			zoomHMin = (int)PlayerShipsInBase.planeBody.zoomBase;
			// A zero old minimum means no ship range has been applied yet, so zoom starts 2 above
			// the new minimum. Otherwise the height above the minimum is kept: old min 5, zoom 9
			// and new min 8 give min(8 + 4, 30) = 12.
			if (zoomHMinOld != 0)
			{
				zoom = Mathf.Min(zoomHMin + (zoom - zoomHMinOld), zoomHMaxCurr);

			}
			else
			{
				zoom = zoomHMin + 2;
			}

		}
	}

	Vector3 prevTestRotation;
	Vector3 initPos;
	float view2;

	public void Update()
	{
		Vector3 newPosZoom = Vector3.zero;
		if (lockCameraCounter > 0 || blockView)
		{
			return;
		}

		if (MUI_Input.drag && !MUI_Scroll.IsAnyScrollingInBoundary() && !MUI_ClippedScroll.IsAnyScrollingInBoundary()
			&& !TestingHelper.IsEditCameraOffset() && MUI_Input.movable == null)
		{
			transform.Rotate(0, MUI_Input.vDrag.x / 3, 0);
			viewV -= MUI_Input.vDrag.y / 3;
			// The pivot never pitches below 8 and the rest goes to the child cam, so viewV -20
			// gives pivot 8 and cam -28.
			viewV = Mathf.Clamp(viewV, -50, 70);
			Vector3 v = transform.localEulerAngles;
			v.x = Mathf.Max(viewV, 8);
			transform.localEulerAngles = v;

			view2 = viewV-8;
			view2 = Mathf.Clamp(view2, -60, 0);
			cam.localEulerAngles = new Vector3(view2, 0, 0);
		}

		if (MUI_Input.zoom || changeView > 0)
		{
			if (!TestingHelper.IsEditCameraOffset())
			{
				if (screenshots)
				{
					zoom = Mathf.Clamp(zoom - 0.2f * MUI_Input.zoomVal * zoom, 1, 50);
				}
				else
				{
					zoom = Mathf.Clamp(zoom - 0.2f * MUI_Input.zoomVal * zoom, zoomHMin, zoomHMaxCurr);
				}

				newPosZoom = cam.localPosition;
				newPosZoom.z = -zoom;
				cam.localPosition = newPosZoom;
				changeView--;
			}
		}

		// UNITY CONTROLLER
		if (ControllerInput.HaveUIInputFromJoystick())
		{
			Vector2 dirCameraLook = ControllerInput.GetUIBaseCameraVector();
			if (dirCameraLook != Vector2.zero)
			{
				transform.Rotate(0, dirCameraLook.x * Time.unscaledDeltaTime * 90, 0);
				viewV = Mathf.Clamp(viewV - dirCameraLook.y * Time.unscaledDeltaTime * 90 * (MUI_data.Get(eCheck.invert_y) ? -1 : 1), 8, 70);
				Vector3 v = transform.localEulerAngles;
				v.x = viewV;
				transform.localEulerAngles = v;
			}

			if (ControllerInput.GetUIBaseCameraZoom())
			{
				float zoomHMinOld = zoomHMin;
				float zoomHMaxCurrOld = zoomHMaxCurr;

				// Direction is set once per press, away from the nearer limit: zoom 10 in 0..30 is
				// nearer 0, so -1 makes it grow. Holding keeps that direction until release resets
				// it to 0.
				if (lastJoystickCameraZoomDir == 0)
				{
					if (Mathf.Abs(zoom - zoomHMinOld) > Mathf.Abs(zoom - zoomHMaxCurrOld))
					{
						lastJoystickCameraZoomDir = 1;
					}
					else
					{
						lastJoystickCameraZoomDir = -1;
					}
				}

				zoom = Mathf.Clamp(zoom - lastJoystickCameraZoomDir * Time.unscaledDeltaTime * 2.0f * zoom, zoomHMinOld, zoomHMaxCurrOld);

				newPosZoom = cam.localPosition;
				newPosZoom.z = -zoom;
				cam.localPosition = newPosZoom;
			}
			else
			{
				lastJoystickCameraZoomDir = 0;
			}
		}
	}
}
