/*
 * Keeps one shared crosshair in front of or behind the player's plane. Setup places it 200 units
 * along the plane's forward or backward axis and parents it to the plane. Each frame, the forward
 * crosshair only rescales with the camera field of view. The back crosshair follows the
 * rear-cannon joystick and blends toward the current aim target.
 */
using UnityEngine;

public class Crosshair : MonoBehaviour {
	public Material[] mat;
	public PlaneBody myPlane = null;
	eCrosshairType type;
	public static Crosshair instance = null;
	public static Transform t = null;
	Renderer _renderer = null;
	public float hMul = 1.1f;
	Vector3 aimTargetPos;
	float aimTargetMul;

	public void Awake() {
		_renderer = GetComponent<Renderer> ();
		instance = this;
		t = transform;
		if (myPlane != null) {
			Setup (myPlane, eCrosshairType.forward);
		}
	}

	public static void Hide() {
		instance._renderer.enabled = false;
	}

	public static bool IsBack() {
		if (!instance) {
			return false;
		}
		return (instance.type == eCrosshairType.back);
	}

	public static void Setup(PlaneBody p, eCrosshairType cType) {
		if (instance == null) {
			// When no instance exists, this spawns the Resources prefab, and its Awake assigns
			// instance before the next lines use it.
			Instantiate (Resources.Load ("Crosshair"));
		}
		instance._renderer.enabled = true;
		instance.type = cType;
		instance.myPlane = p;
		if (p == null) {
			return;
		}
		if (instance.type == eCrosshairType.back) {
			instance.transform.position = p.transform.position - p.transform.forward * 200;
			instance._renderer.material = instance.mat [1];
		} else {
			instance.transform.position = p.transform.position + p.transform.forward * 200;
			instance._renderer.material = instance.mat [1];
		}
		instance.transform.LookAt (p.transform.position);
		instance.transform.parent = p.transform;
	}

	public void Update() {
		if (type == eCrosshairType.back && myPlane != null) {
			if (AimComputer.GetAimTarget()) {
				instance.transform.position = myPlane.transform.position + myPlane.transform.forward * 40 + myPlane.transform.up * 10;
				instance.transform.LookAt (AimComputer.GetAimTarget().transform.position);
				instance.transform.position += instance.transform.forward * 260f;
				aimTargetPos = instance.transform.position;
				// The blend weight rises or falls by 2 per second and is clamped to 0..1, so the
				// crosshair takes half a second to fully reach or leave the target point.
				aimTargetMul += Time.deltaTime * 2f;
			} else {
				aimTargetMul -= Time.deltaTime * 2f;
			}
			aimTargetMul = Mathf.Clamp (aimTargetMul, 0, 1);

			instance.transform.position = myPlane.transform.position;
			instance.transform.rotation = myPlane.transform.rotation;
			Vector2 rotateInput = PlaneSteering.GetBackCannonJoystick ();
			// The input, scaled by -70 degrees per unit, tilts the crosshair away from the plane's
			// heading. The 200-unit backward offset is then taken along that tilted forward axis.
			instance.transform.Rotate(rotateInput.y * -70, rotateInput.x * -70, 0);
			instance.transform.position -= instance.transform.forward * 200;
			instance.transform.position = Vector3.Lerp (instance.transform.position, aimTargetPos, aimTargetMul);
			instance.transform.LookAt (PlaneCamera.t);
		} else {
			// With currentFOV 0.65 and a UI scale of 1, the scale is 0.2.
			transform.localScale = new Vector3 (1, 1, 1) * PlaneCamera.currentFOV * 0.2f / 0.65f * MUI_data.scale;
		}
	}
}
