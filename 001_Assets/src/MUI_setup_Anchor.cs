/*
 * Pins an object to a horizontal screen edge. Awake detects whether it sits on the left or right
 * edge of the parent camera's view. UpdatePos scales the original local x by the aspect ratio and,
 * for edge anchors, by the safe area. Every 30 frames Update checks for an aspect or safe-area
 * change; one poll later it repositions and broadcasts ContentsChanged.
 */
using UnityEngine;

public class MUI_setup_Anchor : MonoBehaviour {
	public bool hideOnStart=true;
	
	private Vector3	localPos;
	private int counter;
	private int delayUpdatePos;
	private int anchorX;
	private float currRatio=1.0f;
	private Rect currSafeArea;

	void Awake () {
		Renderer r = GetComponent<Renderer>();
		if (hideOnStart && r != null) {
			r.enabled = false;
		}
      	SphereCollider sc = GetComponent<SphereCollider>();
        if (sc != null) {
            Destroy(sc);
        }
		anchorX = 0;
        Camera camera = gameObject.GetComponentInParent<Camera>();
        if (camera != null) {
			float dir = transform.position.x - camera.transform.position.x;
			// Edge test: with orthographicSize 3, the 4:3 edge is 4 units from the camera and the
			// tolerance is 0.15.
			if (Mathf.Abs(Mathf.Abs(dir) - camera.orthographicSize/0.75f) < camera.orthographicSize * 0.05f) {
				if (dir < 0) {
					anchorX = -1;
				} else {
					anchorX = 1;
				}
			}
		}
		localPos = transform.localPosition;
		// Equals 1 at a 4:3 screen; 16:9 gives about 1.333, pushing x outward.
		currRatio = MUI_Screen.width * 0.75f/MUI_Screen.height;
		currSafeArea = Screen.safeArea;
		UpdatePos();
	}

	void Update() {
		counter++;
		if (counter < 30) {
			return;
		}
		counter = 0;
		float ratio = MUI_Screen.width * 0.75f/MUI_Screen.height;
		if (currRatio != ratio || currSafeArea != Screen.safeArea) {
			currRatio = ratio;
			currSafeArea = Screen.safeArea;
			// Decremented once in this same poll, so the repositioning runs at the next poll, and
			// any further change restarts the wait.
			delayUpdatePos = 2;
		}
		if (delayUpdatePos > 0) {
			delayUpdatePos --;
			if (delayUpdatePos == 0) {
				UpdatePos(true);
			}
		}
	}


	private void UpdatePos(bool fromChanged=false) {
		Vector3 retPos = localPos;
		if (anchorX < 0 && currSafeArea.xMin > 0) {
			// Example: a 2000-pixel screen with safe xMin 100 gives a factor of 1 - 100/1000 =
			// 0.9.
			retPos.x *= 1.0f - currSafeArea.xMin / (Screen.width / 2.0f);
		} else if (anchorX > 0 && currSafeArea.xMax < Screen.width) {
			retPos.x *= currSafeArea.xMax / (Screen.width / 2.0f) - 1.0f;
		}
		retPos.x *= currRatio;
		transform.localPosition = retPos;
		if (fromChanged) {
			gameObject.BroadcastMessage("ContentsChanged", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Builds a slash-separated path from the root down to go by recursing through parents.
	/// </summary>
	private static string FullObjectPath(GameObject go)
	{
		return go.transform.parent == null ? go.name : FullObjectPath(go.transform.parent.gameObject) + "/" + go.name;
	}


}
