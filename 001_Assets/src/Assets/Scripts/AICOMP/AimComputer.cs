/*
 * Shared, static aim assist for the player's plane. Aim is called every frame while assisting: it
 * locks a target, computes a lead-corrected aim point and a steering joystick, and sets throttle.
 * Update counts the lock down, so the lock clears when Aim stops being called. ModifyJoystick
 * blends the player's stick toward the computed one by aimMul. A y of -10000 in aimPos means "no
 * aim point", and GetAimPos then falls back to the crosshair.
 */
using UnityEngine;

public class AimComputer : MonoBehaviour
{
	/// <summary>
	/// Aim sets this to 2 and each Update lowers it by 1. A new target is searched only at 0, so a
	/// lock holds as long as Aim keeps being called.
	/// </summary>
	private static int aimMode = 0;

	private static Hull aimTarget;

	private static PlaneBody aimTargetPlane;

	private static Vector2 aimJoystick;

	/// <summary>
	/// Blend weight from 0 to 1 for the computed joystick. Aim raises it by 3 per second and Update
	/// lowers it by 1 per second.
	/// </summary>
	private static float aimMul = 0f;

	private static float aimArea = 0.97f;

	/// <summary>
	/// Sentinel y values: aimPosYnull marks an unset aim point, and any y above aimPosYmin counts
	/// as valid.
	/// </summary>
	public const float aimPosYnull = -10000f;

	public const float aimPosYmin = -9999f;

	private static Vector3 aimPos = new Vector3(0f, -10000f, 0f);

	private static Hull lastAimTarget = null;

	private static float targetDistance;

	private static float evadeTime = -1f;

	private void Update()
	{
		if (aimMode < 1)
		{
			aimPos.y = -10000f;
			aimTarget = null;
		}
		if (aimMode > 0)
		{
			aimMode--;
		}
		aimMul = Mathf.Max(0f, aimMul - Time.deltaTime);
	}

	public static float GetDistance()
	{
		return targetDistance;
	}

	public static Vector2 ModifyJoystick(Vector2 joystick)
	{
		// For example, with aimMul 0.5, player stick (1,0) and aim stick (0,0), the result is
		// (0.5,0).
		return Vector3.Lerp(joystick, aimJoystick, aimMul);
	}

	public static bool IsAiming()
	{
		if (aimMode > 0)
		{
			return aimTarget != null;
		}
		return false;
	}

	public static Vector3 GetAimPos()
	{
		if (Crosshair.t != null && aimPos.y < -9999f)
		{
			return Crosshair.t.position;
		}
		return aimPos;
	}

	public static void Disengage()
	{
		aimTarget = null;
		aimTargetPlane = null;
	}

	public static bool IsValidPos(Vector3 pos)
	{
		return pos.y > -9999f;
	}

	public static Hull GetAimTarget()
	{
		return aimTarget;
	}

	public static void Aim(PlaneBody plane, bool backCannonsMode)
	{
		if (plane == null)
		{
			return;
		}
		if (aimMode == 0)
		{
			aimTarget = HullManager.GetEnemyNearScreenCenter(660f, PlaneCamera.t.position, PlaneCamera.t.forward);
			if (aimTarget != null)
			{
				aimTargetPlane = PlaneBody.GetPlaneBody(aimTarget.transform);
			}
			else
			{
				aimTargetPlane = null;
			}
			if (aimTargetPlane != null)
			{
				L_O_D_Fighter lod = aimTargetPlane.GetComponent<L_O_D_Fighter>();
				if (lod != null)
				{
					lod.SetCloseLOD();
				}
			}
			// Any change of lock, including to or from null, restarts the blend from zero and
			// plays the lock-on cues.
			if (aimTarget != lastAimTarget)
			{
				aimMul = 0f;
				SoundManager.Play(eSoundFX.target_lock_on, PlaneCamera.t.gameObject);
				Radio.MessageIfFree(eRadio.Player_Target_Locked);
			}
			lastAimTarget = aimTarget;
		}
		aimMode = 2;
		if (aimTarget == null || !aimTarget.IsAlive())
		{
			aimJoystick = Vector2.zero;
			aimPos.y = -10000f;
			return;
		}
		Vector3 position = plane.transform.position;
		aimPos = aimTarget.transform.position + aimTarget.transform.up * aimTarget.centerUpOffset;
		// The vector points at a spot five centerUpOffsets above the target's origin. Its length
		// is used as the target distance.
		Vector3 normalized = aimPos - position + aimTarget.transform.up * aimTarget.centerUpOffset * 4f;
		float magnitude = normalized.magnitude;
		targetDistance = magnitude;
		if (aimTargetPlane != null)
		{
			// Lead: distance divided by 1300 is used as flight time. For example, 650 units at
			// speed 100 gives 0.5 s, so the aim point moves 52 units along the target's forward.
			float leadTime = magnitude / 1300f;
			aimPos += aimTargetPlane.transform.forward * (leadTime * aimTargetPlane.speed + 2f);
			normalized = (aimPos - position + aimTarget.transform.up * aimTarget.centerUpOffset * 4f).normalized;
			// Narrows the FOV with distance: 25 at close range, 15 at 500, and the floor of 8 from
			// 850 onward.
			PlaneCamera.SetFOVMin(Mathf.Max(8f, 25f - magnitude / 50f));
		}
		else
		{
			normalized /= magnitude;
			PlaneCamera.SetFOVMin(20f);
			plane.sii.trottle = 0.5f;
		}
		if ((bool)aimTargetPlane && aimTarget.centerUpOffset > 0f)
		{
			// Lifts the plane along the target's up at (distance-100)/20 units per second, clamped
			// to 1..15; at 300 units that is 10.
			plane.transform.position += aimTarget.transform.up * Mathf.Clamp((magnitude - 100f) / 20f, 1f, 15f) * Time.deltaTime;
		}
		if (backCannonsMode)
		{
			if (TestingHelper.IsTesterAccountLoggedIn() && MUI_data.Get(eCheck.Cheat))
			{
				PlaneSteering.ShootPlasmaNow();
			}
			// Back-cannon mode keeps the lock only while the target is within 500 and behind, and
			// never steers.
			if (magnitude > 500f)
			{
				aimMode = 0;
				aimTarget = null;
				aimPos.y = -10000f;
			}
			else if (Vector3.Dot(normalized, -plane.transform.forward) < 0.2f)
			{
				aimMode = 0;
				aimTarget = null;
				aimPos.y = -10000f;
			}
			aimJoystick = Vector2.zero;
			aimMul = 0f;
			return;
		}
		float forwardDot = Vector3.Dot(normalized, plane.transform.forward);
		// A non-plane target outside about 31° of the nose (dot 0.86) is dropped.
		if (forwardDot < 0.86f && aimTargetPlane == null)
		{
			aimTarget = null;
			aimPos.y = -10000f;
			return;
		}
		// Outside about 14° (aimArea 0.97), the aim point is invalidated but the target is kept.
		if (forwardDot < aimArea)
		{
			aimPos.y = -10000f;
		}
		if (TestingHelper.IsTesterAccountLoggedIn() && MUI_data.Get(eCheck.Cheat) && forwardDot > 0.86)
		{
			PlaneSteering.ShootPlasmaNow();
		}
		// The stick x is the negated sideways component. With the target behind, it is saturated
		// to ±1 so the turn is full; it is then multiplied by 5 and clamped.
		aimJoystick.x = 0f - Vector3.Dot(normalized, plane.transform.right);
		if (forwardDot < 0f)
		{
			aimJoystick.x = Mathf.Sign(aimJoystick.x);
		}
		aimJoystick.y = 0f - Vector3.Dot(normalized, plane.transform.up);
		if (Mathf.Abs(aimJoystick.x) > 0.7f)
		{
			plane.sii.trottle = 0.5f;
		}
		aimJoystick.x = Mathf.Clamp(aimJoystick.x * 5f, -1f, 1f);
		aimMul = Mathf.Min(1f, aimMul + Time.deltaTime * 3f);
		// Closer than 180, the plane slows. Ship systems use distance/200 clamped to 0.6..1 and
		// lose the lock below 100. Others use (distance-10)/180 clamped to 0.1..1, so 100 units
		// gives 0.5.
		if (magnitude < 180f)
		{
			if (aimTarget != null && aimTarget.IsShipSystem())
			{
				plane.sii.trottle = Mathf.Clamp(magnitude / 200f, 0.6f, 1f);
				if (magnitude < 100f)
				{
					aimTarget = null;
				}
			}
			else
			{
				plane.sii.trottle = Mathf.Clamp((magnitude - 10f) / 180f, 0.1f, 1f);
			}
		}
		// Every 2.9–4.5 s, the locked plane is told to evade.
		if (!(evadeTime >= Time.time))
		{
			evadeTime = Time.time + Random.Range(2.9f, 4.5f);
			if (aimTargetPlane != null)
			{
				aimTargetPlane.SendMessage("EvadeNow");
			}
		}
	}
}
