// Stand-in for UnityEngine (Unity engine): Input, Touch and the host's device state (InputHost); nothing is pressed unless the host says so.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static bool GetKey(KeyCode key) => InputHost.keys.Contains(key);
		public static bool GetKeyDown(KeyCode key) => InputHost.keysDown.Contains(key);
		public static bool GetKeyUp(KeyCode key) => InputHost.keysUp.Contains(key);
		public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
		public static bool GetMouseButtonUp(int button) => GetKeyUp(KeyCode.Mouse0 + button);
		// A locked cursor stays in the centre of the view.
		public static Vector3 mousePosition => Cursor.lockState == CursorLockMode.Locked ? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) : InputHost.mousePosition;
		public static float GetAxis(string axisName) => InputHost.axes.TryGetValue(axisName, out float v) ? v : 0f;
		public static int touchCount => InputHost.touches.Count;
		public static Touch[] touches => InputHost.touches.ToArray();
		public static Touch GetTouch(int index) => InputHost.touches[index];
		public static Vector3 acceleration => InputHost.acceleration;
		public static DeviceOrientation deviceOrientation => InputHost.deviceOrientation;
		public static string inputString => InputHost.inputString;
	}

	// The host's side (tests, example): sets the device state between frames. Down/Up flags and typed text last one frame;
	// EndFrame (called by the player loop at the end of each frame) clears them, ages touches and clears the per-frame mouse axes.
	public static class InputHost
	{
		internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
		internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		internal static readonly List<Touch> touches = new List<Touch>();
		internal static Vector3 mousePosition, acceleration;
		internal static DeviceOrientation deviceOrientation;
		internal static string inputString = "";
		static readonly string[] frameAxes = { "Mouse X", "Mouse Y", "Mouse ScrollWheel" };

		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed ? keys.Add(key) : keys.Remove(key))
				(pressed ? keysDown : keysUp).Add(key);
		}

		public static void SetMouseButton(int button, bool pressed) => SetKey(KeyCode.Mouse0 + button, pressed);
		public static void SetMousePosition(Vector3 position) => mousePosition = position;
		public static void SetAxis(string axisName, float value) => axes[axisName] = value;
		public static void SetAcceleration(Vector3 value) => acceleration = value;
		public static void SetDeviceOrientation(DeviceOrientation value) => deviceOrientation = value;
		public static void SetInputString(string text) => inputString = text ?? "";

		public static void SetTouches(params Touch[] current)
		{
			touches.Clear();
			touches.AddRange(current);
		}

		// The keyboard last opened by TouchScreenKeyboard.Open (null if none); Close ends it as the user would.
		public static TouchScreenKeyboard Keyboard => TouchScreenKeyboard.last;

		public static void CloseKeyboard(bool done)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.last;
			if (k == null) return;
			k.status = done ? TouchScreenKeyboard.Status.Done : TouchScreenKeyboard.Status.Canceled;
		}

		public static void EndFrame()
		{
			keysDown.Clear();
			keysUp.Clear();
			inputString = "";
			foreach (string a in frameAxes) axes.Remove(a);
			touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touches.Count; i++)
			{
				Touch t = touches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				touches[i] = t;
			}
		}

		public static void Reset()
		{
			keys.Clear();
			keysDown.Clear();
			keysUp.Clear();
			axes.Clear();
			touches.Clear();
			mousePosition = acceleration = Vector3.zero;
			deviceOrientation = DeviceOrientation.Unknown;
			inputString = "";
			TouchScreenKeyboard.last = null;
			TouchScreenKeyboard.hideInput = false;
			Cursor.lockState = CursorLockMode.None;
		}
	}
}
