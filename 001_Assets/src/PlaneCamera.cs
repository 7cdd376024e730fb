/*
 * Chase camera for one target ship. InitPivot parents a pivot 50 units ahead of the target and
 * snaps the camera behind it. Each LateUpdate eases the field of view back toward 65, then either
 * sits in front of the target for the rear crosshair or moves toward the pivot by the target's
 * travel times speedMul, and looks at Crosshair.t. Static members hold the one instance through
 * which other code sets target, FOV and shake.
 */
using UnityEngine;

public class PlaneCamera : MonoBehaviour
{
    public Transform target;
    public float rotateSpeed = 50;
    public float dump = 5;
    public float zoom = 15;
    public float vOffset = 3;
    public static float currentFOV = 60;
    float fov = 65;
    public static Transform t;

    float speedMul = 1;

    Vector3 lastPos = Vector3.zero;
    Vector3 lastOffset = Vector3.zero;

    public static PlaneCamera instance;
    Vector3 offset;
    Vector3 newOffset;

    public static int shake = 0;
    /// <summary>
    /// MakeShake reads this from index shake-1 down to 0, so a shake of n plays the first n values
    /// backwards.
    /// </summary>
    public int[] shakeT = { -1, 1, -2, 3, -5, 6, -7, 8, -9, 9, -9, 9, -9 };

    Camera myCamera;

    public void Awake()
    {
        myCamera = GetComponent<Camera>();
        instance = this;
        t = transform;
        if (target != null)
            InitPivot();
    }

    public static void Shake(int i)
    {
        // The counter is raised only when the new value exceeds the current one by more than 1.
        if (i > shake + 1)
            shake = i;
    }

    public static void SetTarget(Transform target, float zoom)
    {
        instance.target = target;
        instance.zoom = zoom;
        instance.InitPivot();
    }

    public static bool IsPlayer(Transform target)
    {
        return instance != null && instance.target == target;
    }

    public static void LookForward()
    {
        instance.InitPivot();
    }

    public static void SetFOV(float fov)
    {
        instance.fov = fov;
    }

    public static void SetFOVMin(float fov)
    {
        instance.fov = Mathf.Min(fov, instance.fov);
    }

    public void InitPivot()
    {
        if (target == null)
            return;
        if (pivotC == null)
            pivotC = new GameObject().transform;
        pivotC.position = target.position + target.forward * 50 + target.up * vOffset;
        pivotC.rotation = target.rotation;
        pivotC.parent = target;
        lastPos = target.position;

        // Starts zoom units behind and 10 up, looking 250 units ahead.
        transform.position = target.position - target.forward * zoom + Vector3.up * 10;
        transform.LookAt(target.position + target.forward * 250);
        lastOffset = Vector3.zero;
        speedMul = 1;
    }

    public static void SetBomb(bool b)
    {
        if (!b)
            instance.InitPivot();
    }

    Transform pivotC;

    public void LateUpdate()
    {
        if (pivotC == null)
            return;
        transform.position -= lastOffset;

        if (target == null)
            return;

        fov = Mathf.Lerp(fov, 65, Time.deltaTime * 2);
        myCamera.fieldOfView = Mathf.Lerp(myCamera.fieldOfView, fov, Time.deltaTime * 2);
        currentFOV = myCamera.fieldOfView;

        if (Crosshair.t == null)
            return;

        PlaneBody playerPlane = PlayerSquadron.GetPlaneBody();
        if (Crosshair.IsBack())
        {
            lastOffset = Vector3.zero;
            float newZoom = zoom;
            float bulletMul = 1;
            Cannon bulletCannon = playerPlane.weapons.GetFirstBackCannon();
            if (bulletCannon != null)
                bulletMul = Vector3.Dot(bulletCannon.transform.up, target.up);
            // In rear view the camera sits zoom units in front, raised by how far the back
            // cannon's up matches the target's, and shifted by the back-cannon stick.
            transform.position = target.position + target.forward * newZoom + target.up * bulletMul * newZoom / 3 - target.right * PlaneSteering.GetBackCannonJoystick().x * newZoom;
            transform.LookAt(Crosshair.t.position);

            MakeShake();
            return;
        }

        //GO
        float movement = (target.position - lastPos).magnitude;
        lastPos = target.position;
        Vector3 directionCam = pivotC.position - transform.position;
        float d = directionCam.magnitude;
        if (d < 1)
            d = 1;
        directionCam /= d;

        float time = 0.07f * Time.deltaTime;
        // speedMul grows when the camera lags far behind the pivot and shrinks when close. Banking
        // lowers its range; for example a 64° bank gives 0.8 to 0.95.
        if (d > zoom + 165)
            speedMul += time;
        if (d > zoom + 65)
            speedMul += time;
        else
        if (d < zoom + 50)
            speedMul -= time;
        time = Mathf.Abs(ClampAngle(target.localEulerAngles.z)) / 320;
        speedMul = Mathf.Clamp(speedMul, 1 - time, 1.05f - time / 2);

        //mul
        transform.position += movement * speedMul * directionCam;
        transform.LookAt(Crosshair.t.position);

        MakeShake();
    }

    public void MakeShake()
    {
        if (shake < 1)
            return;
        shake--;
        // Each step tilts the camera by the table value times 0.08, scaled by fov/65.
        transform.Rotate(shakeT[shake] * 0.08f * fov / 65, 0, 0);
    }

    public float ClampAngle(float a)
    {
        if (a > 180)
            return a - 360;
        return a;
    }
}
