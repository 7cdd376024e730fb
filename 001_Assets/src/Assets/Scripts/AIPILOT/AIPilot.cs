/*
 * Steers an AI-flown plane by writing a smoothed joystick, throttle and fire flags into its
 * ShipInputInterface. The FindTarget coroutine picks and drops targets on timers. Each Update runs
 * a priority chain (map edge, minimum height, evasion, then attack) and only the first matching
 * step steers. All steering goes through SetJoystick. The state field drives the attack phases: 0
 * approach, 1 break away, 2 reverse after circling.
 */
using System.Collections;
using UnityEngine;

public class AIPilot : MonoBehaviour
{
	private float time;

	public Hull target;

	public Vector2 myJoystick = Vector2.zero;

	private float setTargetTime;

	/// <summary>
	/// Circling is detected when the stick x summed over a 2 s window exceeds 40 in magnitude.
	/// </summary>
	private const float CircleFlightThreshold = 40f;

	private const float CircleFlightTimeThreshold = 2f;

	public eAI type;

	private int evasiveDir = 1;

	private PlaneBody targetPlane;

	private PlaneBody plane;

	private Hull hull;

	public int state;

	public bool flyUp;

	private bool isPlayerTeam;

	public bool attackFighters;

	public bool attackCapitalShips;

	public bool useProjectiles;

	private float lastCheckGroundTime;

	private float circleFlightTime;

	private float circleFlightSum;

	private ShipInputInterface sii;

	private float minAlt;

	private float evasiveTime;

	private float lastShootTime;

	public int perfectShot;

	public float bombDist;

	private void Awake()
	{
		if (plane == null)
		{
			plane = GetComponent<PlaneBody>();
		}
		hull = Hull.Get(base.transform);
		time = Random.Range(0, 30);
		if (type == eAI.fighter)
		{
			attackFighters = true;
		}
		// The coroutine waits 2–7 s before reading sii, so Start has assigned it by then.
		StartCoroutine(FindTarget());
		lastCheckGroundTime = Time.time + Random.Range(0.5f, 2f);
	}

	public void SetPlayerPlane(PlayerShip p)
	{
		if (p != null)
		{
			// For each setting, a negative value leaves the current one, 0 turns it off and a
			// positive value turns it on.
			if (p.attackFighters >= 0)
			{
				attackFighters = p.attackFighters > 0;
			}
			if (p.attackCapitalShips >= 0)
			{
				attackCapitalShips = p.attackCapitalShips > 0;
			}
			if (p.useProjectiles >= 0)
			{
				useProjectiles = p.useProjectiles > 0;
			}
		}
	}

	public void Start()
	{
		sii = GetComponent<ShipInputInterface>();
		if (Player.IsInBase())
		{
			base.enabled = false;
		}
		// Enemy pilots always attack everything with all weapons, whatever was set before.
		if (hull.party == eParty.enemy)
		{
			attackFighters = true;
			attackCapitalShips = true;
			useProjectiles = true;
		}
	}

	private void OnDestroy()
	{
		SetTarget(null);
	}

	private void OnDisable()
	{
		SetTarget(null);
	}

	public bool CanBePlayedByPlayer(bool checkDist)
	{
		if (checkDist && base.transform != null)
		{
			return base.transform.position.z < 10000f;
		}
		return true;
	}

	public void SetPlayerTeam()
	{
		isPlayerTeam = true;
		_ = isPlayerTeam;
	}

	public void FlyHome()
	{
		// Takes the hull out of play: it becomes immune, is deactivated and parked at z 10000, and
		// this AI is removed.
		hull.immune = true;
		hull.gameObject.SetActive(value: false);
		hull.transform.position = new Vector3(0f, 0f, 10000f);
		Object.Destroy(this);
	}

	/// <summary>
	/// Keeps the target's attacker list in step: this pilot leaves the old target before joining
	/// the new one. The new target also starts the 45 s timeout and a fresh circling window.
	/// </summary>
	protected void SetTarget(Hull h)
	{
		if (target != null)
		{
			target.RemoveAttacker(this);
		}
		target = h;
		if (target != null)
		{
			target.AddAttacker(this);
			setTargetTime = Time.time;
			circleFlightTime = Time.time + 2f;
			circleFlightSum = 0f;
		}
	}

	public IEnumerator FindTarget()
	{
		yield return new WaitForSeconds(Random.Range(2f, 7f));
		while (true)
		{
			if (!hull.IsAlive())
			{
				SetTarget(null);
				break;
			}
			// While sii.controlledBy is nonzero, the pilot holds no target and checks again every
			// 3 s.
			if (sii.controlledBy != 0)
			{
				SetTarget(null);
				yield return new WaitForSeconds(3f);
				continue;
			}
			if (target == null)
			{
				// Only fighters and corvettes look for targets, and only if allowed to attack
				// something.
				if ((type == eAI.fighter || type == eAI.corvette) && (attackFighters || attackCapitalShips))
				{
					SetTarget(HullManager.GetEnemyHullForAI(hull, attackFighters, attackCapitalShips));
				}
				if (target != null)
				{
					targetPlane = target.GetComponent<PlaneBody>();
				}
				else
				{
					targetPlane = null;
				}
			}
			else if (Time.time - setTargetTime > 45f)
			{
				SetTarget(null);
			}
			// Each pass lasts about 3 s, checking the target's life once per second.
			yield return new WaitForSeconds(1f);
			if (target != null && !target.IsAlive())
			{
				SetTarget(null);
			}
			yield return new WaitForSeconds(1f);
			if (target != null && !target.IsAlive())
			{
				SetTarget(null);
			}
			yield return new WaitForSeconds(1f);
			if (target != null && !target.IsAlive())
			{
				SetTarget(null);
			}
		}
	}

	private void StepCheckGround()
	{
		if (!Location.HasTerrain())
		{
			return;
		}
		if (type == eAI.capitalShip)
		{
			// Capital ships climb 10 units per second while below minAlt. minAlt is refreshed at
			// most once per second as ground height plus 200 and never goes down.
			if (base.transform.position.y < minAlt)
			{
				Vector3 position = base.transform.position;
				position.y += Time.deltaTime * 10f;
				base.transform.position = position;
			}
			if (!(lastCheckGroundTime + 1f > Time.time))
			{
				lastCheckGroundTime = Time.time;
				minAlt = Mathf.Max(minAlt, plane.GetGroundH(500f) + 200f);
			}
		}
		else
		{
			float checkInterval = 1f;
			if (lastCheckGroundTime + checkInterval > Time.time)
			{
				return;
			}
			lastCheckGroundTime = Time.time;
		}
	}

	public void WasHit()
	{
		if (type == eAI.capitalShip || sii.controlledBy != 0)
		{
			return;
		}
		// A friendly pilot with damage above 0.85 radios and leaves.
		if (hull.party == eParty.friend && hull.GetDamage() > 0.85f)
		{
			Radio.Message(eRadio.Squadron_Flying_Away);
			FlyHome();
		}
		if (type != eAI.fighter)
		{
			return;
		}
		// A hit starts a new evasion only when none is running or the current one has at most 1 s
		// left.
		if (!(evasiveTime > Time.time + 1f))
		{
			EvadeNow();
		}
	}

	public void EvadeNow()
	{
		// Evasion lasts 1.8–2.7 s and turns opposite to the current stick x. Dogfighting pilots
		// also flip their stick at 80%.
		evasiveTime = Time.time + Random.Range(1.8f, 2.7f);
		if (myJoystick.x > 0f)
		{
			evasiveDir = -1;
		}
		else
		{
			evasiveDir = 1;
		}
		if (attackFighters)
		{
			myJoystick.x *= -0.8f;
		}
	}

	public void Update()
	{
		StepCheckGround();
		if (plane == null || hull == null || !hull.IsAlive())
		{
			return;
		}
		if (sii.controlledBy != 0)
		{
			return;
		}
		// The order sets priority: map edge, then minimum height, then evasion, then attack. Each
		// step returns once it steers.
		if (CheckBack())
		{
			return;
		}
		if (CheckMinH())
		{
			return;
		}
		if (evasiveTime > Time.time)
		{
			Evasive();
			return;
		}
		if (target != null && type != eAI.capitalShip)
		{
			if (target.IsOnGround())
			{
				AttackGroundTarget();
			}
			else
			{
				AttackAirTarget();
			}
			return;
		}
		// Pilots that may attack nothing start a new evasion once the last one ended more than 3 s
		// ago.
		if (!attackCapitalShips && !attackFighters && evasiveTime < Time.time - 3f)
		{
			EvadeNow();
		}
		time += Time.deltaTime;
		if (time > 60f)
		{
			time = 0f;
		}
		Vector2 zero = Vector2.zero;
		// Levels the nose: the pitch divided by 15, then scaled by 0.3.
		zero.y = (0f - plane.GetPitch()) / 15f;
		SetJoystick(zero * 0.3f);
	}

	public void SetJoystick(Vector2 j)
	{
		// Moves the stick toward the goal by delta×dt×k, with delta clamped to ±1 and k of 5
		// (flyUp), 2 (evading) or 1. For example, at 60 fps and k 1, from 0 toward 1 it gains
		// about 0.017 per frame.
		Vector2 delta = j - myJoystick;
		delta.x = Mathf.Clamp(delta.x, -1f, 1f);
		delta.y = Mathf.Clamp(delta.y, -1f, 1f);
		if (flyUp)
		{
			myJoystick += delta * Time.deltaTime * 5f;
		}
		else if (evasiveTime > Time.time)
		{
			myJoystick += delta * Time.deltaTime * 2f;
		}
		else
		{
			myJoystick += delta * Time.deltaTime;
		}
		sii.joystick = myJoystick;
	}

	public bool CheckBack()
	{
		Vector3 horizontalPos = base.transform.position;
		horizontalPos.y = 0f;
		// Inside 2000 units of the origin horizontally (squared 4,000,000), nothing happens.
		if (horizontalPos.sqrMagnitude < 4000000f)
		{
			return false;
		}
		horizontalPos /= horizontalPos.magnitude;
		// Already heading back toward the centre within about 37°: no correction.
		if (Vector3.Dot(base.transform.forward, -horizontalPos) > 0.8f)
		{
			return false;
		}
		float sideDot = Vector3.Dot(base.transform.right, horizontalPos);
		// Banks at 0.7, with the side chosen by which wing faces outward, levels pitch and drops
		// the target.
		SetJoystick(new Vector2((sideDot > 0f) ? 0.7f : (-0.7f), (0f - plane.GetPitch()) / 25f));
		plane.sii.trottle = 0.7f;
		SetTarget(null);
		return true;
	}

	public bool CheckMinH()
	{
		// Below 80 over terrain or a station, the pilot pulls up fully, and is clamped to 50 if
		// lower.
		if (base.transform.position.y < 80f && (Location.HasTerrain() || StationBuilder_G.Exist()))
		{
			SetJoystick(new Vector2(0f, -1f));
			if (base.transform.position.y < 50f)
			{
				Vector3 position = base.transform.position;
				position.y = 50f;
				base.transform.position = position;
			}
			return true;
		}
		return false;
	}

	public void Evasive()
	{
		SetJoystick(new Vector2(evasiveDir, (0f - plane.GetPitch()) / 25f));
	}

	public void Shoot(Vector3 aimPos)
	{
		// Fire flags are only set here and never cleared by this class.
		sii.firePlasma = true;
		sii.fireIon = true;
		if (useProjectiles)
		{
			sii.fireGun = true;
			sii.fireRocket = true;
		}
		sii.firePos = aimPos;
	}

	private bool IsCircleFlight()
	{
		// The check runs once per 2 s window, and the window always restarts. For example, a stick
		// x of -0.5 for 120 frames sums to -60, which counts as circling.
		if (Time.time - circleFlightTime > 0f)
		{
			if (Mathf.Abs(circleFlightSum) > 40f)
			{
				circleFlightSum = 0f;
				circleFlightTime = Time.time + 2f;
				return true;
			}
			circleFlightSum = 0f;
			circleFlightTime = Time.time + 2f;
		}
		return false;
	}

	public void AttackAirTarget()
	{
		Vector3 aimPoint = target.transform.position;
		Vector3 toTarget = aimPoint - base.transform.position;
		float magnitude = toTarget.magnitude;
		toTarget /= magnitude;
		float forwardDot = Vector3.Dot(toTarget, base.transform.forward);
		float rightDot = Vector3.Dot(toTarget, base.transform.right);
		// If the target is behind, the pilot turns hard toward its side and levels pitch.
		if (state == 0 && forwardDot < 0f)
		{
			SetJoystick(new Vector2(0f - Mathf.Sign(rightDot), (0f - plane.GetPitch()) / 45f));
			return;
		}
		Vector2 zero = Vector2.zero;
		zero.x = 0f - rightDot;
		zero.y = 0f - Vector3.Dot(toTarget, base.transform.up);
		if (state == 0)
		{
			// Fires within about 18°, under 350 units, and at most every 0.2 s. Friends lead by
			// distance/1300×speed; enemies scatter within 20 units.
			if (forwardDot > 0.95f && magnitude < 350f && Time.time > lastShootTime)
			{
				lastShootTime = Time.time + 0.2f;
				if (targetPlane != null && hull.party == eParty.friend)
				{
					aimPoint += target.transform.forward * (magnitude / 1300f) * targetPlane.speed;
				}
				else if (hull.party == eParty.enemy)
				{
					aimPoint += Random.insideUnitSphere * 20f;
				}
				Shoot(aimPoint);
				plane.sii.trottle = 0.8f;
			}
			if (magnitude < 400f)
			{
				circleFlightSum += zero.x;
				if (IsCircleFlight())
				{
					state = 2;
					return;
				}
			}
			else
			{
				circleFlightSum = 0f;
			}
			// Within 40 units, unless tailing a small ship on a similar heading, the pilot breaks
			// away.
			if (magnitude < 40f && (target.type != eHull.smallShip || Vector3.Dot(target.transform.forward, base.transform.forward) < 0.8f))
			{
				state = 1;
				return;
			}
			if (hull.party == eParty.enemy)
			{
				// Enemies steer at half strength, which makes them easier to outturn.
				zero *= 0.5f;
			}
		}
		else if (state == 1)
		{
			// Breaking away: flies opposite sideways at full throttle until 150 units off.
			zero.x *= -1f;
			plane.sii.trottle = 1.3f;
			if (magnitude > 150f)
			{
				state = 0;
			}
		}
		else if (state == 2)
		{
			// Circling break: IsCircleFlight pushed circleFlightTime 2 s ahead, so this reversal
			// lasts about 3 s.
			zero.x *= -1f;
			if (Time.time - circleFlightTime > 1f)
			{
				state = 0;
			}
		}
		SetJoystick(zero);
	}

	public void AttackGroundTarget()
	{
		Vector3 toTarget = target.transform.position - base.transform.position;
		float magnitude = toTarget.magnitude;
		toTarget /= magnitude;
		float forwardDot = Vector3.Dot(toTarget, base.transform.forward);
		float rightDot = Vector3.Dot(toTarget, base.transform.right);
		if (state == 0 && forwardDot < 0f)
		{
			if (rightDot == 0f)
			{
				rightDot = 1f;
			}
			SetJoystick(new Vector2(0f - Mathf.Sign(rightDot), (0f - plane.GetPitch()) / 45f));
			return;
		}
		// Ground fire: within about 16°, under 450 units, every 0.22 s, aimed at the target's
		// centre.
		if (forwardDot > 0.96f && magnitude < 450f && lastShootTime < Time.time)
		{
			lastShootTime = Time.time + 0.22f;
			Shoot(target.transform.position + target.transform.up * target.centerUpOffset);
		}
		Vector2 zero = Vector2.zero;
		zero.x = 0f - rightDot;
		zero.y = 0f - Vector3.Dot(toTarget, base.transform.up);
		if (state == 0)
		{
			plane.sii.trottle = 0.7f;
			if (magnitude < 100f)
			{
				// The pilot dives until 100 units, then pulls out until 700 away.
				state = 1;
			}
		}
		else
		{
			plane.sii.trottle = 1.3f;
			zero.x *= -1f;
			if (zero.y > 0f)
			{
				// Pull-out never pitches toward the ground.
				zero.y *= -1f;
			}
			if (magnitude > 700f)
			{
				state = 0;
			}
		}
		SetJoystick(zero);
	}
}
