/*
 * Drives a turret and barrel for a Cannon. After a random 3 to 5 seconds, and then about every 1.1
 * s, it picks the nearest enemy hull of the allowed kinds and keeps it until that hull dies. Each
 * frame it yaws the turret about its up axis and pitches the barrel toward the target, firing once
 * the alignment is close enough. When the player controls the cannon, it only aims along the
 * camera's forward direction. Start turns it off in base or in the logic editor and, one frame
 * later, sets spread from the skill level.
 */
using UnityEngine;
using System.Collections;


public class CannonAI : MonoBehaviour
{
    public float rSpeed = 180;
    public Transform turret;
    public Transform barrel;
    public float maxElevation = 45;
    public Cannon cannon;
    public bool airTargets = true;
    public bool groundTargets = true;
    public bool moveBarrel = true;
    public Hull target;
    public bool frontOnly;

    private float elevation;
    private Hull hull;
    private float accuracy = 15;

    private const float FIND_TARGET_TIME = 1.1f;
    private float findTargetTime;

    FX_Effect ef;

    private float lastLaunchTime;

    public void Awake()
    {
        lastLaunchTime = 0;

        hull = Hull.Get(transform);
        if (turret == null)
            turret = transform;
        if (cannon == null)
            cannon = GetComponent<Cannon>();

        findTargetTime = Time.time + Random.Range(3f, 5f);
    }

    public IEnumerator Start()
    {
        if (Player.IsInBase())
        {
            enabled = false;
        }
        accuracy = 15;
        yield return null;
        // Spread radius in units around the aim point: level 10 gives 13, and level 18 or more
        // stops at 5.
        accuracy = Mathf.Max(5, 23 - Skills.GetLevel());

        if (LogicEditorManager.IsValid())
            enabled = false;
    }

    private bool IsControlledByPlayer()
    {
        return PlaneSteering.IsAICannonControlledByPlayer(cannon);
    }

    private void FindTarget()
    {
        if (target == null || !target.IsAlive())
        {
            if (!IsControlledByPlayer())
            {
                if (airTargets && groundTargets)
                    target = HullManager.GetNearestEnemyHull(hull);
                else if (airTargets)
                    target = HullManager.GetNearestEnemyAirHull(hull);
                else if (groundTargets)
                    target = HullManager.GetNearestEnemyGroundHull(hull);
            }
        }

        // The timer resets even when the current target is still alive; only a null or dead target
        // is replaced.
        findTargetTime = Time.time + FIND_TARGET_TIME;
    }

    public void Update()
    {
        if (!hull || !hull.IsAlive())
            return;

        if (IsControlledByPlayer())
            AimToPlayerTarget();
        else if (target) 
            AttackTarget();

        if (Time.time > findTargetTime)
            FindTarget();
    }

    private void AimToPlayerTarget()
    {
        if (!moveBarrel)
            return;
            
        // Aims at a point 20 units ahead of the barrel along the camera's forward direction. The
        // turn rate is five times the AI rate.
        Vector3 aimDirection = (barrel.position + PlaneCamera.t.forward * 20 - turret.position).normalized;

        float rS = rSpeed * Time.deltaTime * 5;
        // Yaw is proportional to the sideways component, so the turret slows as it lines up.
        turret.Rotate(0, Vector3.Dot(aimDirection, turret.right) * rS, 0);

        elevation = Mathf.Clamp(elevation - rS * Vector3.Dot(aimDirection, barrel.up), -maxElevation, maxElevation);
        Vector3 e = barrel.localEulerAngles;
        e.x = elevation;
        barrel.localEulerAngles = e;
    }

    public void AttackTarget()
    {
        // A fixed barrel that cannot fire yet does no work this frame.
        if(!moveBarrel && !cannon.CanShoot())
            return;

        if (IsControlledByPlayer())
        {
            target = null;
            return;
        }

        Vector3 toTarget = target.transform.position - turret.position;

        // Targets below the turret's plane, behind it when frontOnly is set, or beyond 500 units
        // are dropped. FindTarget then picks again.
        if (Vector3.Dot(toTarget, turret.up) < 0)
        {
            target = null;
            return;
        }

        if (frontOnly && Vector3.Dot(toTarget, transform.forward) < 0)
        {
            target = null;
            return;
        }

        float d = toTarget.magnitude;
        if (d > 500)
        {
            target = null;
            return;
        }

        toTarget /= d;

        float cos = Vector3.Dot(toTarget, barrel.forward);

        if (!moveBarrel)
        {
            // cos 0.8 is about 37 degrees.
            if (cos > 0.8f) // 37deg
                cannon.Shoot(target.transform.position + Random.insideUnitSphere * accuracy);

            return;
        }

        // Launchers fire within about 44 degrees (cos 0.72), at most once every 3 s, and hand the
        // target transform to the cannon first.
        if (cos > 0.72f && cannon.IsLauncher())
        {
            if (lastLaunchTime < Time.time)
            {
                lastLaunchTime = Time.time + 3.0f;
                cannon.SetTarget(target.transform);
                cannon.Shoot(target.transform.position);
            }
        }
        else if (cos > 0.92f)
            cannon.Shoot(target.transform.position + Random.insideUnitSphere * accuracy);

        float r = rSpeed * Time.deltaTime;
        turret.Rotate(0, Vector3.Dot(toTarget, turret.right) * r, 0);

        // The upper clamp of 1 lets the barrel pitch up to maxElevation but down by only 1 degree.
        elevation = Mathf.Clamp(elevation - r * Vector3.Dot(toTarget, barrel.up), -maxElevation, 1f);
        Vector3 e = barrel.localEulerAngles;
        e.x = elevation;
        barrel.localEulerAngles = e;
    }

    public float ClampAngle(float a)
    {
        // Maps angles above 180 to negative values, so 350 becomes -10.
        return a > 180 ? a - 360 : a;
    }
}
