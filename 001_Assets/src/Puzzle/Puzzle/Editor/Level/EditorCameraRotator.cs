/*
 * Orbits the camera around a pivot: each LateUpdate applies zoom and drag input to a target
 * distance and rotation, eases the actual rotation toward that target, and places the camera
 * cameraDistance behind the pivot.
 */
using UnityEngine;

namespace LevelEditor {
	public class EditorCameraRotator : MonoBehaviour {
		
		public Transform pivot;
		public float cameraDistance;
		public Vector2 cameraAngleLimit;
		public float cameraMinDistance = 1f;
		public float cameraMaxDistance = 10f;	
		Quaternion targetRot = Quaternion.identity;


		void LateUpdate() {
			if (MUI_Input.MUIObject != null)
				ResponseToUserInput();
			// Unscaled time keeps the easing moving even when Time.timeScale is zero.
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, Time.unscaledDeltaTime * 5);
			if (pivot != null)
				transform.position = pivot.position + transform.forward * -cameraDistance;
		}
		
		void ResponseToUserInput() {
			if (MUI_Input.zoom) {
				Vector2 vDrag = new Vector2(MUI_Input.zoomVal, MUI_Input.zoomVal);
				cameraDistance = Mathf.Clamp(cameraDistance - vDrag.x, cameraMinDistance, cameraMaxDistance);
			}
			if (MUI_Input.drag)
				SetRotationFromDrag();
		}

		void SetRotationFromDrag() {
			Vector2 vDrag;
			vDrag.x = MUI_Input.vDrag.x;
			vDrag.y = MUI_Input.vDrag.y;
			vDrag *= 0.5f;
			Vector3 euler = targetRot.eulerAngles;
			// eulerAngles reports pitch in 0..360, so 350 becomes -10 before clamping between
			// cameraAngleLimit.x and cameraAngleLimit.y.
			if (euler.x > 180)
				euler.x -= 360;
			float xAngle = Mathf.Clamp(euler.x - vDrag.y, cameraAngleLimit.x, cameraAngleLimit.y);
			float yAngle = euler.y + vDrag.x;
			targetRot.eulerAngles = new Vector3(xAngle, yAngle, 0);
		}
	}
}
