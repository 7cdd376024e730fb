/*
 * Keeps this rig 4 units above its target with smoothed following, and zooms by scaling the rig
 * between 1 and 3. Drags turn it, with pitch held between 10 and 60. After each turn, UpdateDir
 * sends the target the world axis closest to the camera's flat facing.
 */
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;
    Vector3 offset = Vector3.up * 4;
    public float zoom = 1;

    public void Start()
    {
        transform.position = target.position + offset;
        Vector3 r = transform.localEulerAngles;
        r.x = 40;
        transform.localEulerAngles = r;
        UpdateDir();
    }

    Vector3 dir;
    public void Update()
    {
        if (MUI_Input.zoom)
        {
			zoom = Mathf.Clamp(zoom - MUI_Input.zoomVal, 1f, 3);
            transform.localScale = new Vector3(zoom, zoom, zoom);
		}
		if (MUI_Input.drag)
        {
            transform.Rotate(0, MUI_Input.vDrag.x, 0);
            transform.Rotate(-MUI_Input.vDrag.y, 0, 0, Space.Self);

            Vector3 r = transform.localEulerAngles;
            r.x = Mathf.Clamp(transform.localEulerAngles.x, 10, 60);
            transform.localEulerAngles = r;

            UpdateDir();
        }
        transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * 3);
    }

    public void UpdateDir()
    {
        Vector3 f = transform.forward;
        f.y = 0;
        f = f.normalized;
        float d0 = Vector3.Dot(f, new Vector3(1, 0, 0));
        // 0.71 is about cos 45°, so a flattened forward of (0.8, 0, 0.6) gives +X. Between the two
        // X sectors, the sign of right.x picks +Z or -Z.
        if (d0 > 0.71f)
        {
            dir = new Vector3(1, 0, 0);
        }
        else if (d0 < -0.71f)
        {
            dir = new Vector3(-1, 0, 0);
        }
        else
        {
            if (Vector3.Dot(transform.right, new Vector3(1, 0, 0)) > 0)
            {
                dir = new Vector3(0, 0, 1);
            }
            else
            {
                dir = new Vector3(0, 0, -1);
            }
        }
        target.gameObject.SendMessage("UpdateDir", dir);
    }
}
