/*
 * On-screen joystick for touch devices. A touch that begins off any MUI button becomes the tracked
 * finger, and the pivot is placed where it began. While that finger stays down, its offset from
 * the start point is written to the static axis and shown by the stick. The joystick hides and
 * drops the finger when it lifts, when there are no touches, or when the platform, the
 * UseVirtualJoystick setting, the editor or controller input rules it out.
 */
using UnityEngine;

public class VirtualJoystick : MonoBehaviour {
        /// <summary>
        /// Output of the stick: x and y lie within the unit circle, and z is 0.1 while a finger is
        /// tracked.
        /// </summary>
        public static Vector3 axis = Vector3.zero;
        public Transform pivot;
        public Transform bkg;
        public Transform stick;
        private bool used = false;
        // Use this for initialization
        public void Start () {
                used = false;
                Hide();
        }

        private int fingerID = -1;
        private float scale = 1f;
        private Vector2 startPos = new Vector2(-1, 0);

        // Update is called once per frame
        public void Update () {
                if (!Platform.haveTouch || !MUI_data.Get(eCheck.UseVirtualJoystick) || Platform.editor || (PlaneSteering.instance && PlaneSteering.instance.IsInputFromController())) {
                        Hide();
                        return;
                }
                
                axis = Vector2.zero;
                // The joystickSize setting enlarges the whole control. It also divides the drag
                // offset in Delta, so a larger stick needs a longer drag for full deflection.
                scale = 1f + MUI_data.GetFloat(eSlider.joystickSize);

                if (Input.touchCount < 1)
                {
                        if (used) Hide();
                        return;
                }
                //check if current finger id is still present
                if (fingerID >= 0) {
                        foreach (var touch in Input.touches) {
                                if (touch.fingerId == fingerID) {
                                        axis = Delta(touch.position);
                                        stick.localPosition = axis * scale;
                                        float bscale = 2f * scale;
                                        bkg.localScale = new Vector3(bscale, bscale, bscale);
                                        return;
                                }
                        }
                        {
                                // The tracked finger is gone; Hide clears fingerID so that a new
                                // touch can be picked up next frame.
                                if (used) Hide();
                                return;
                        }                        
                }
                //seek for touch having pressed state
                if (fingerID < 0) {
                        foreach (var touch in Input.touches) {
                                if (touch.phase == TouchPhase.Began) {
                                        //check if not over some button
                                        if (!HitButton(touch.position)) {
                                                fingerID = touch.fingerId;
                                                startPos = touch.position;
                                                pivot.localPosition = Screen2MUI(startPos);
                                                used = true;
                                                Show();
                                                return;
                                        }
                                }
                        }
                }
                // No new touch qualified this frame, so a joystick that is showing is hidden.
                if (used)
                        Hide();
        }
        
        public void Hide() {
                fingerID = -1;
	        if (pivot.gameObject.activeSelf)
	                pivot.gameObject.SetActive(false);
        }
        
        public void Show() {
                if (!pivot.gameObject.activeSelf)
                        pivot.gameObject.SetActive(true);
        }

        /// <summary>
        /// True when a ray from the MUI camera hits anything on the MUI layer within 100 units.
        /// </summary>
        public bool HitButton(Vector2 pos) {
                Ray r = MUI_Input.GetCamera().ScreenPointToRay(pos);
                RaycastHit hit;
                if (Physics.Raycast(r, out hit, 100, MUI_Input.GetMUIlayerMask()))
                {
                        return true;
                }

                return false;
        }

	        
        /// <summary>
        /// Measures the offset from startPos in tenths of the screen height, divides it by scale
        /// and clamps it to length 1. On a 1000-pixel-high screen with scale 1, a 50-pixel drag to
        /// the right gives (0.5, 0, 0.1).
        /// </summary>
        public Vector3 Delta(Vector2 pos) {
                Vector3 v = Vector3.zero;
                Vector2 vd = 10 * (pos - startPos) / Screen.height;
                vd /= scale;
                if (vd.sqrMagnitude > 1)
                        vd = vd.normalized;
                v.x = vd.x;
                v.y = vd.y;
                v.z = 0.1f;
        
                return v;
        }
        
        /// <summary>
        /// Maps screen pixels onto a plane at z 5 that spans -5 to 5 vertically and the same range
        /// times the aspect ratio horizontally; the centre of a 1920x1080 screen maps to (0, 0, 5).
        /// </summary>
        public Vector3 Screen2MUI(Vector2 pos) {
                Vector3 v = Vector3.zero;
                v.y = -5 + pos.y * 10 / Screen.height;
                float aspectScr = 1f * Screen.width / Screen.height;
                v.x = -5 * aspectScr + pos.x * 10 * aspectScr / Screen.width;
                v.z = 5;
                return v;
        }
}
