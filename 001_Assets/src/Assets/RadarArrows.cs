/*
 * Shows a single arrow toward the closest enemy that is behind or off to the side of the camera.
 * Update clears the state each frame. During the frame, RadarSymbol offers candidates with
 * AddNearest or suppresses the arrow with Hide. LateUpdate then points the arrow if a candidate
 * remains.
 */
using UnityEngine;

[DefaultExecutionOrder(100)]	// LateUpdate after RadarSymbol and DockingTrigger have offered their targets
public class RadarArrows : MonoBehaviour
{
	private static RadarArrows instance;

	public static int direction = 0;

	public static Transform nearest = null;

	private static bool show = true;

	private static bool hangar = false;

	public GameObject arrow;

	public Color hangarColor;

	public static void AddNearest(Transform n)
	{
		// Offers are ignored while an aim target is set.
		if (AimComputer.GetAimTarget() != null)
		{
			return;
		}
		// Keeps whichever candidate is closer to the camera, comparing squared distances.
		if (nearest != null && (PlaneCamera.t.position - n.position).sqrMagnitude > (PlaneCamera.t.position - nearest.position).sqrMagnitude)
		{
			return;
		}
		nearest = n;
	}

	public static void AddNearestHangar(Transform n)
	{
		if (!instance)
		{
			return;
		}
		AddNearest(n);
		// The hangar colour is applied once and is reset only in Awake.
		if (!hangar)
		{
			instance.arrow.GetComponent<Renderer>().material.SetColor("_Color", instance.hangarColor);
			hangar = true;
		}
	}

	private void Awake()
	{
		instance = this;
		hangar = false;
	}

	public void Update()
	{
		direction = 0;
		nearest = null;
		show = true;
		arrow.SetActive(false);
	}

	public void LateUpdate()
	{
		if (nearest != null && !(PlaneCamera.t == null) && (PlaneSteering.instance == null || PlaneSteering.instance.ingameUI.activeInHierarchy))
		{
			Show();
		}
	}

	public static void Hide()
	{
		show = false;
	}

	public void Show()
	{
		if (show)
		{
			arrow.SetActive(true);
			Vector3 toCamera = PlaneCamera.t.position - nearest.position;
			// toCamera runs from the target to the camera, so a positive dot means the target lies
			// to the camera's left.
			direction = (int)Mathf.Sign(Vector3.Dot(PlaneCamera.t.right, toCamera));
			// The elevation is scaled linearly from y over the distance: a camera 100 above a
			// target about 141 away gives about 63.6°.
			float elevationAngle = 90f * toCamera.y / toCamera.magnitude;
			Vector3 localEulerAngles = base.transform.localEulerAngles;
			if (direction < 0)
			{
				localEulerAngles.z = 0f - elevationAngle;
			}
			else
			{
				localEulerAngles.z = 180f + elevationAngle;
			}
			base.transform.localEulerAngles = localEulerAngles;
		}
	}
}
