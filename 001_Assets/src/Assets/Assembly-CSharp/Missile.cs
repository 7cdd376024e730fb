/*
 * Defines a pooled projectile that flies straight or homes, raycasts along each frame's movement
 * to find impacts, and damages hulls or energy shields. The static Setup takes a free instance
 * from MissileManager and places it at the shooter with the shooter's velocity added. It can
 * spread the bullet meshes from an offset list, then activates the missile. Update steers, moves
 * and raycasts until Hit or the range-based lifetime hides the missile, which makes it free in the
 * pool again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Missile : MonoBehaviour
{
    /// <summary>
    /// Damage multiplier per bullet, indexed by bulletsNum: a three-bullet volley of damage 10
    /// deals 10 × 3 × 0.8 = 24 before the range factor. The table covers volleys of up to four
    /// bullets.
    /// </summary>
    public static float[] damagePerBulletMul = new float[5] { 0f, 1f, 0.9f, 0.8f, 0.7f };
    public static bool muteSound = false;

    public eMissile type;

    public eMissileGroup group;

    public bool isHoming;

    public eFX expl;

    public eFX explTimeOut;

    public eFX explGround;

    public eFX explWater;

    public eFX explShield;

    public float shieldDamage;

    public float shieldThruMul;

    public bool doesCriticalStrike;

    public float price = 1f;

    public eSoundFX soundID = eSoundFX.shoot_plasma;

    public float speed = 200f;

    public float startSpeedMul = 1f;

    public float range = 600f;

    public float damage = 10f;

    public Transform[] bullets;

    private eParty party;

    private Vector3 vSpeed;

    private float time = 0.5f;

    public GameObject dummy;

    public GameObject dummyHiRes;

    private Transform target;

    private GameObject shooter;

    private float hullDamage;

    public GameObject smoke;

    public string myName = "";

    public Material icon;

    public bool flak;

    /// <summary>
    /// Compared with hit collider names in Update: "e" for enemy shots and "p" otherwise; a
    /// collider with that name is passed through.
    /// </summary>
    private string partyID = "e";

    private float shootTime;

    private float aimSpeed;

    private float lastGetHTime;

    private float lastGetH;

    /// <summary>
    /// Number of active bullet meshes; it scales damage and the number of impact effects.
    /// </summary>
    private int bulletsNum = 1;

    private float speedMul = 1f;

    /// <summary>
    /// Distance ahead of the target, along its forward axis, at which flak aims and from which it
    /// measures.
    /// </summary>
    private float flakForwardDistance = 200f;

    /// <summary>
    /// Only missiles with no group lose damage with flight time in Hit.
    /// </summary>
    public bool HasRangeDependentDamage()
    {
        if (group == eMissileGroup.none)
        {
            return true;
        }
        return false;
    }

    public GameObject GetShooter()
    {
        return shooter;
    }

    /// <summary>
    /// Enum values up to 12 count as energetic, so player shots of these types get the skill bonus
    /// in Hit.
    /// </summary>
    private bool IsEnergetic()
    {
        if ((int)type <= 12)
        {
            return true;
        }
        return false;
    }

    public bool HasTarget()
    {
        return target != null;
    }

    public void SetTarget(Transform t)
    {
        target = t;
    }

    public eParty GetParty()
    {
        return party;
    }

    /// <summary>
    /// Groups 1 to 3 count as rockets.
    /// </summary>
    public bool IsRocket()
    {
        if ((int)group > 0 && (int)group <= 3)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Goes through MissileManager.Get, so the lookup can add a pooled instance. Returns the
    /// high-resolution model only when it is both requested and assigned.
    /// </summary>
    public static GameObject GetDummy(eMissile type,
                                      bool hiResVersion = false)
    {
        Missile missile = MissileManager.Get(type);
        if (missile == null)
        {
            return null;
        }
        if (hiResVersion && !(missile.dummyHiRes == null))
        {
            return missile.dummyHiRes;
        }
        return missile.dummy;
    }

    public static float GetDamage(eMissile type)
    {
        return MissileManager.GetDamage(type);
    }

    public static bool IsHomingMissile(eMissile type)
    {
        Missile missile = MissileManager.Get(type);
        if (missile == null)
        {
            return false;
        }
        return missile.isHoming;
    }

    public bool Hidden()
    {
        return !base.gameObject.activeSelf;
    }

    public Material GetIcon()
    {
        return icon;
    }
    /// <summary>
    /// Caches the enum name on first use; GetTypeNameID shares the same cache.
    /// </summary>
    public string GetNameID()
    {
        if (myName == "")
        {
            myName = type.ToString() ?? "";
        }
        return myName;
    }

    public string GetShortName()
    {
        string nameID = GetNameID();
        // Prefers a translated short form keyed by the name plus _S, and falls back to the full
        // translated name.
        if (Trl.Has(nameID + "_S"))
        {
            return Trl.Get(nameID + "_S");
        }
        return Trl.Get(nameID);
    }

    public string GetTypeNameID()
    {
        if (myName == "")
        {
            myName = type.ToString() ?? "";
        }
        return myName;
    }

    public static Missile Get(eMissile type)
    {
        return MissileManager.Get(type);
    }

    public static void Setup(eMissile type,
                             Vector3 pos,
                             Quaternion rot,
                             Vector3 vel,
                             eParty p,
                             GameObject mp,
                             Transform targetT = null,
                             List<Vector3> o = null)
    {
        // Null means the pool had no free missile of this type, and nothing is fired.
        Missile missile = MissileManager.Get(type);
        if (!(missile == null))
        {
            missile.Setup(pos, rot, vel, p, mp, targetT);
            if (o != null)
            {
                missile.SetOffsets(o);
            }
            missile.Hide();
            missile.gameObject.SetActive(value: true);
        }
    }

    /// <summary>
    /// Bullet i takes offset i and bullets beyond the list are hidden; the list's count becomes
    /// bulletsNum, which feeds the damage table.
    /// </summary>
    private void SetOffsets(List<Vector3> o)
    {
        bulletsNum = o.Count;
        for (int i = 0; i < bullets.Length; i++)
        {
            if (i < bulletsNum)
            {
                bullets[i].localPosition = o[i];
            }
            bullets[i].gameObject.SetActive(i < bulletsNum);
        }
    }

    private void Awake()
    {
        if (dummy != null)
        {
            dummy.SetActive(value: true);
        }
        if (dummyHiRes != null)
        {
            dummyHiRes.SetActive(value: false);
        }
        // Without configured bullets, the dummy model or the missile itself becomes the single
        // bullet, so bullets[0] exists for Bum.
        if (bullets == null || bullets.Length < 1)
        {
            bullets = new Transform[1];
            if ((bool)dummy)
            {
                bullets[0] = dummy.transform;
            }
            else
            {
                bullets[0] = base.transform;
            }
        }
        // Starts inactive so the pool treats it as free.
        base.gameObject.SetActive(value: false);
    }

    private void Setup(Vector3 pos,
                       Quaternion rot,
                       Vector3 vel,
                       eParty p,
                       GameObject shooter,
                       Transform targetT)
    {
        shootTime = Time.time;
        hullDamage = damage;
        this.shooter = shooter;
        // Starts at startSpeedMul plus shooter speed divided by missile speed, e.g. 0.5 + 100 /
        // 200 = 1. It is used only by missiles whose startSpeedMul is below 1.
        speedMul = startSpeedMul + vel.magnitude / speed;
        aimSpeed = 0f;
        if (p == eParty.enemy)
        {
            partyID = "e";
        }
        else
        {
            partyID = "p";
        }
        base.gameObject.SetActive(value: true);
        party = p;
        base.transform.rotation = rot;
        // The spawn point is pushed 0 to 3 units forward at random.
        base.transform.position = pos + base.transform.forward * UnityEngine.Random.Range(0f, 3f);
        vSpeed = base.transform.forward * speed;
        // Lifetime uses base speed only: range 600 at speed 200 gives 3 seconds, whatever velocity
        // the shooter adds.
        time = Time.time + range / speed;
        vSpeed += vel;
        target = targetT;
        if (!muteSound)
        {
            SoundManager.Play(soundID, base.gameObject);
        }
    }

    private bool IsPlayer()
    {
        if (shooter == null)
        {
            return false;
        }
        // Counts as a player shot when the shooter's hull is the player ship's hull.
        return PlayerSquadron.GetPlayerShipHull() == Hull.Get(shooter.transform);
    }

    public void Hide()
    {
        base.gameObject.SetActive(value: false);
    }

    public void Hit(Collider other,
                    Vector3 hitPoint)
    {
        float rangeDamageMul = 1f;
        if (HasRangeDependentDamage())
        {
            // Ungrouped missiles hit harder when fresh: the factor is 3 at launch, 2 after 0.1 s,
            // 1 after 0.2 s, and 0.5 from 0.25 s on.
            rangeDamageMul = Mathf.Max(3f - (Time.time - shootTime) * 10f, 0.5f);
        }
        Hull hull = null;
        if (other != null)
        {
            hull = other.gameObject.GetComponent<Hull>();
            if (hull == null)
            {
                EnergyShield shield = other.gameObject.GetComponent<EnergyShield>();
                if ((bool)shield)
                {
                    // Shield-damaging missiles end on the shield, using the same bullet and range
                    // factors as hull hits, with the result truncated to an integer.
                    if (shieldDamage > 0f)
                    {
                        float shieldHitDamage = shieldDamage;
                        if (IsPlayer() && IsEnergetic())
                        {
                            shieldHitDamage = Skills.IncreaseEnergeticDamage(shieldHitDamage);
                        }
                        shield.Hit((int)(shieldHitDamage * bulletsNum * damagePerBulletMul[bulletsNum] * rangeDamageMul), hitPoint);
                        base.transform.position = hitPoint;
                        Bum(null, null, shield);
                        Hide();
                        return;
                    }
                    // Piercing missiles register a zero-damage shield hit and keep reduced hull
                    // damage. They then cast one frame ahead from the hit point for a hull or
                    // ground behind the shield. If nothing is found, the missile stays alive.
                    if (shieldThruMul > 0f)
                    {
                        shield.Hit(0, hitPoint);
                        hullDamage = damage * shieldThruMul;
                        base.transform.position = hitPoint;
                        RaycastHit hitInfo = default(RaycastHit);
                        float magnitude = vSpeed.magnitude;
                        if (Physics.Raycast(base.transform.position, vSpeed / magnitude, out hitInfo, magnitude * Time.deltaTime, Masks.hullGroundLayerMask) && hitInfo.collider.gameObject != shooter)
                        {
                            Hit(hitInfo.collider, hitInfo.point);
                        }
                        return;
                    }
                }
            }
        }
        // A shield collider that neither damages nor pierces leaves hull null, so the missile ends
        // below with a ground-style explosion.
        if (hull != null)
        {
            // Hulls of its own party are ignored, and the missile keeps flying.
            if (hull.party == party)
            {
                return;
            }
            base.transform.position = hitPoint;
            // Only small ships have the explosion follow them.
            Bum((hull.type == eHull.smallShip) ? hull.transform : null, hull);
            if (IsPlayer())
            {
                float hitDamage = hullDamage;
                if (IsEnergetic())
                {
                    hitDamage = Skills.IncreaseEnergeticDamage(hullDamage);
                }
                hull.Hit(hitDamage * bulletsNum * damagePerBulletMul[bulletsNum] * rangeDamageMul);
                ComboKill.Kill(hull, doesCriticalStrike);
            }
            else
            {
                hull.Hit(hullDamage * bulletsNum * damagePerBulletMul[bulletsNum] * rangeDamageMul);
            }
        }
        else
        {
            Bum(null, null);
        }
        Hide();
    }

    public void Bum(Transform t,
                    Hull hull,
                    EnergyShield es = null)
    {
        // On a hull hit, each bullet spawns one effect after being pulled halfway toward the
        // missile's centre.
        if (hull != null && expl != 0)
        {
            for (int i = 0; i < bulletsNum; i++)
            {
                bullets[i].localPosition *= 0.5f;
                FX_Effect fX_Effect = FX_Effect.Get(expl, bullets[i].position);
                if (hull != null && fX_Effect != null)
                {
                    fX_Effect.Follow(t);
                }
            }
            return;
        }
        if (es != null)
        {
            for (int j = 0; j < bulletsNum; j++)
            {
                bullets[j].localPosition *= 0.5f;
                FX_Effect fX_Effect2 = FX_Effect.Get(explShield, bullets[j].position);
                if (fX_Effect2 != null)
                {
                    fX_Effect2.transform.LookAt(es.transform);
                    fX_Effect2.Follow(es.transform);
                }
            }
            return;
        }
        // Other impacts choose their effect by context: layer 8 uses the main effect, heights
        // below 5 the water effect, and anything else the ground effect; a zero effect value
        // spawns nothing.
        if (base.transform.gameObject.layer == 8 && expl > eFX.nothing)
        {
            FX_Effect.Get(expl, base.transform.position);
        }
        else if (base.transform.position.y < 5f && explWater != 0)
        {
            FX_Effect.Get(explWater, base.transform.position);
        }
        else if (explGround != 0)
        {
            FX_Effect.Get(explGround, base.transform.position);
        }
    }

    public void Update()
    {
        // A zero frame time freezes the missile completely.
        if (Time.deltaTime != 0f)
        {
            if (Time.time > time)
            {
                if (explTimeOut != 0)
                {
                    FX_Effect.Get(explTimeOut, base.transform.position);
                }
                Hide();
            }
            bool homedOnTarget = false;
            if (isHoming && target != null)
            {
                Vector3 toTarget = target.position - base.transform.position;
                if (flak)
                {
                    // Flak aims at a point 200 units ahead of the target and detonates within 70
                    // units of it, without needing a collision.
                    toTarget += target.forward * flakForwardDistance;
                }
                float magnitude = toTarget.magnitude;
                if (flak && CheckFlak(magnitude))
                {
                    return;
                }
                // The aim point sits above the target by a tenth of the distance, capped at 50,
                // e.g. 30 units at distance 300.
                Vector3 position = target.position + target.up * Mathf.Min(50f, magnitude / 10f);
                if (flak)
                {
                    position += target.forward * flakForwardDistance;
                }
                toTarget = position - base.transform.position;
                Quaternion rotation = Quaternion.LookRotation(toTarget, Vector3.up);
                // Turn rate follows aimSpeed, which grows by 1 per second, or 3 per second within
                // 200 units, so homing tightens over time and near the target.
                base.transform.rotation = Quaternion.Lerp(base.transform.rotation, rotation, aimSpeed * Time.deltaTime * 4f);
                aimSpeed += Time.deltaTime;
                if (magnitude < 200f)
                {
                    aimSpeed += Time.deltaTime * 2f;
                }
                homedOnTarget = true;
            }
            // Slow-start missiles rebuild velocity from their heading each frame, dropping the
            // shooter's velocity, and raise speedMul by the frame time until it reaches 1;
            // starting from 0.5 takes about half a second.
            if (startSpeedMul < 1f)
            {
                vSpeed = base.transform.forward * speed * speedMul;
                if (speedMul < 1f)
                {
                    speedMul += Time.deltaTime;
                }
            }
            RaycastHit hitInfo = default(RaycastHit);
            float speedMagnitude = vSpeed.magnitude;
            int layerMask = Masks.hullGroundShieldLayerMask;
            // Missiles with less than 1 shield damage cast only against hulls and ground.
            if (shieldDamage < 1f)
            {
                layerMask = Masks.hullGroundLayerMask;
            }
            // The ray covers this frame's travel, so the impact is found before the move below.
            // The shooter and colliders named with the own party ID are skipped, and a missile
            // homing on a target reacts only to the target's own collider.
            if (Physics.Raycast(base.transform.position, vSpeed / speedMagnitude, out hitInfo, speedMagnitude * Time.deltaTime, layerMask) && !(hitInfo.collider.gameObject == shooter) && !(hitInfo.collider.gameObject.name == partyID) && (!homedOnTarget || hitInfo.collider.transform == target))
            {
                Hit(hitInfo.collider, hitInfo.point);
            }
            base.transform.position += vSpeed * Time.deltaTime;
        }
    }

    private bool CheckFlak(float dist)
    {
        // Within 70 units, deals 1 point of armour-ignoring damage if the target has a Hull, then
        // spawns the timeout effect and hides the missile.
        if (dist < 70f)
        {
            Hull hull = target.gameObject.GetComponent<Hull>();
            if ((bool)hull)
            {
                hull.HitNoArmor(1f);
            }
            FX_Effect.Get(explTimeOut, base.transform.position);
            Hide();
            return true;
        }
        return false;
    }

    public float GetGroundH()
    {
        if (base.transform == null)
        {
            return 0f;
        }
        // The height is reused for 0.5 s between raycasts.
        if (Time.time - lastGetHTime < 0.5f)
        {
            return lastGetH;
        }
        lastGetHTime = Time.time;
        Vector3 position = base.transform.position;
        // Casts 2000 units down from height 2000, so only ground between those heights is found; a
        // miss reports 0.
        position.y = 2000f;
        RaycastHit hitInfo = default(RaycastHit);
        if (Physics.Raycast(position, -Vector3.up, out hitInfo, 2000f, Masks.groundLayerMask))
        {
            lastGetH = hitInfo.point.y;
            return lastGetH;
        }
        lastGetH = 0f;
        return 0f;
    }

    public static Missile[] GetMissilesByGroup(eMissileGroup mg)
    {
        return MissileManager.GetMissilesByGroup(mg);
    }
}
