/*
 * Manages one weapon's fire rate, ammo and spawn points. Awake takes shootDelay from cannonType
 * and then searches the child hierarchy. Launchers collect "_Slot" transforms and fill them with
 * dummy missiles; guns collect a "_Barrel" and its "_Muzzle" children. Energy weapons then turn
 * ammo into a heat budget that Update refills over time. Shoot and ShootReturnTime check the
 * cooldown and ammo, then either launch a rocket from a slot or spawn a Missile at the barrel with
 * per-muzzle offsets and flash the muzzle materials. Callers set the target, reload or unload, and
 * read ammo as a percentage, a temperature or a missing count.
 */
using UnityEngine;
using System.Collections.Generic;

public class Cannon : MonoBehaviour
{
    public eCannonType cannonType;
    public eMissile missileType;
    public bool backCannon;
    
    private Transform missileCreatePos;
    private Material[] muzzleMats;
    private List<Vector3> mOffsets;
    
    private float nextShootTime;
    private Hull hull;
    private Transform target;
    private float shootDelay = 0.2f;
    public int maxAmmo = 12;
    private int overHeatTimeSec = 5;
    [HideInInspector]
    private int ammo = 8;
    private int activeBarrelsCount = 1;

    /// <summary>
    /// Seconds between shots for each cannon type; a type not listed here keeps the 0.5 default.
    /// </summary>
    public float GetShootDelay()
    {
        float d = 0.5f;
        switch (cannonType)
        {
            case eCannonType.laserGun:
                d = 0.2f;
                break;
            case eCannonType.plasmaGun:
                d = 0.2f;
                break;
            case eCannonType.ionCannon:
                d = 0.25f;
                break;
            case eCannonType.machinegun:
                d = 0.2f;
                break;
            case eCannonType.gun:
                d = 0.3f;
                break;
            case eCannonType.railgun:
                d = 1f;
                break;
            case eCannonType.rocket_sm:
                d = 0.3f;
                break;
            case eCannonType.rocket_med:
                d = 0.5f;
                break;
            case eCannonType.torpedo:
                d = 0.7f;
                break;
        }
        return d;
    }

    public void Awake()
    {
        shootDelay = GetShootDelay();

        // Caps the overheat time at 5 seconds before it is used to size an energy weapon's budget.
        overHeatTimeSec = Mathf.Min(overHeatTimeSec, 5);
        ammo = maxAmmo;

        nextShootTime = Time.time + shootDelay;
        hull = Hull.Get(transform);
        // Setup must run before the energy block below, because SetupMuzzles sets
        // activeBarrelsCount, which the budget formula uses.
        if (IsLauncher())
            SetupMissiles();
        else
            SetupMuzzles();

        if (IsEnergetic())
        {
            rechargeable = true;
            rechargeTime = Time.time;
            // Ammo becomes shots' worth of heat. For example, a laserGun with delay 0.2, 5 seconds
            // and 2 barrels gets 5*2/0.2 = 50. Each shot spends 2, so that gives 25 shots, or 5
            // seconds of continuous fire.
            maxAmmo = (int)(overHeatTimeSec * (float)activeBarrelsCount / shootDelay);
            ammo = maxAmmo;
        }
    }

    /// <summary>
    /// Same budget formula as Awake, but with a caller-given time that is not capped at 5. It also
    /// makes any cannon type rechargeable.
    /// </summary>
    public void SetShootTime(int i)
    {
        overHeatTimeSec = i;
        rechargeable = true;
        rechargeTime = Time.time;
        maxAmmo = (int)(overHeatTimeSec * (float)activeBarrelsCount / shootDelay);
        ammo = maxAmmo;
    }

    private void Start()
    {
        // Only the player's ship scales recharge by EnergyConfig.
        if (hull && hull.isPlayerShip)
            usePowerConfig = true;
    }

    public int GetShootingTime()
    {
        // Inverse of the budget formula: 50 ammo * 0.2 / 2 barrels gives 5 seconds.
        return Mathf.RoundToInt((maxAmmo * shootDelay) / activeBarrelsCount);
    }

    public int GetAmmo()
    {
        return ammo;
    }

    public int GetMissileType()
    {
        return (int)missileType;
    }

    public void SetMissileType(int t)
    {
        missileType = (eMissile)t;
        FillDummies();
    }

    public bool IsEnergetic()
    {
        return (cannonType == eCannonType.ionCannon || cannonType == eCannonType.laserGun || cannonType == eCannonType.plasmaGun);
    }
    public bool IsLauncher()
    {
        return (cannonType == eCannonType.rocket_sm || cannonType == eCannonType.rocket_med || cannonType == eCannonType.torpedo);
    }

    public bool IsKinetic()
    {
        return (cannonType == eCannonType.machinegun || cannonType == eCannonType.gun || cannonType == eCannonType.railgun);
    }

    //Missiles

    private List<Transform> ammoSlots;
    private GameObject[] dummies;

    private void SetupMissiles()
    {
        ammoSlots = new List<Transform>();
        AddAmmoSlots(transform);
		FillDummies();
    }

    /// <summary>
    /// Depth-first walk, so slot order follows the hierarchy order. LaunchRocket indexes this list
    /// by the remaining ammo.
    /// </summary>
    private void AddAmmoSlots(Transform t0)
    {
        if (t0.gameObject.name == "_Slot")
            ammoSlots.Add(t0);

        foreach (Transform t1 in t0)
            AddAmmoSlots(t1);
    }

	public void FillDummies()
	{
        // Does nothing without slots. rocket_sm launchers never get dummy models.
        if (ammoSlots == null || ammoSlots.Count < 1)
            return;

        if (cannonType == eCannonType.rocket_sm)
            return;

		// Destroys dummies from a previous fill so that a missile type change replaces them.
		if (dummies != null)
		{
			foreach (GameObject o in dummies)
			{
				if (o != null)
					Destroy(o);
			}
		}

        dummies = new GameObject[ammoSlots.Count];

        // If no prefab exists, the array stays all null, and LaunchRocket falls back to choosing a
        // slot by modulo.
        GameObject dummyPrefab = Missile.GetDummy(missileType, Player.IsInBase());
        if (dummyPrefab == null)
            return;
        dummyPrefab.SetActive(true);
		int i = 0;
        foreach (Transform slot in ammoSlots)
        {
			// Only as many slots as there are loaded rounds get a dummy. For example, ammo 3 with
			// 6 slots fills the first 3 slots found.
			if (slot != null && i<ammo)
			{
				dummies[i] = Instantiate(dummyPrefab, slot.position, slot.rotation);
				dummies[i].transform.parent = slot;
				i++;
			}
        }
	}

    private void NoAmmoRadio()
    {
        // Speaks only for the player's ship, and only once ammo is at or below zero. Energy types
        // match no case and stay silent.
        if (hull != PlayerSquadron.GetPlayerShipHull())
            return;

        if (ammo > 0)
            return;

        switch (cannonType)
        {
            case eCannonType.machinegun:
                Radio.Message(eRadio.Computer_No_Chaingun);
                break;
            case eCannonType.gun:
                Radio.Message(eRadio.Computer_No_Ammo);
                break;
            case eCannonType.railgun:
                Radio.Message(eRadio.Computer_No_Railgun);
                break;
            case eCannonType.torpedo:
                Radio.Message(eRadio.Computer_No_Torpedos);
                break;
            case eCannonType.rocket_sm:
            case eCannonType.rocket_med:
                Radio.Message(eRadio.Computer_No_Rockets);
                break;
        }
    }

	private float LaunchRocket(Vector3 targetPos)
    {
        if (hull == null)
            hull = Hull.Get(transform);

        nextShootTime = Time.time + shootDelay;

        // Decrementing first makes the new ammo value the index of the round being fired. With 4
        // loaded, the first launch uses slot 3, so dummies vanish from the last filled slot
        // backwards.
        ammo--;
        NoAmmoRadio();

        Transform t = null;

        if (dummies != null && ammo < dummies.Length && dummies[ammo] != null)
        {
            t = ammoSlots[ammo];
            Destroy(dummies[ammo]);
        }
        else if (ammoSlots.Count > 0 && ammoSlots[ammo % ammoSlots.Count] != null)
            t = ammoSlots[ammo % ammoSlots.Count];
        else
            t = transform;

        // Target was set by SetTarget before the call. Shoot clears it only after this returns.
        Missile.Setup(missileType, t.position, t.rotation, Vector3.zero, hull.party, hull.gameObject, target, null);

        if (PlaneSteering.IsCannonControlledByPlayer(this))
            ControllerInput.OnPlaneLaunchRocket();

        return nextShootTime;
	}

    //Machineguns

    private void Find_BarrelIn(Transform t0)
	{
        foreach (Transform t1 in t0)
		{
            // Recursion keeps scanning after a match at a deeper level, so with several "_Barrel"
            // objects a later one can replace an earlier one.
            if (t1.gameObject.name == "_Barrel")
			{
                missileCreatePos = t1;
                return;
			}
            else
                Find_BarrelIn(t1);
		}
    }

    private void SetupMuzzles()
    {
        mOffsets = new List<Vector3>();
        Find_BarrelIn(transform);

        // Without a "_Barrel", an empty child at the cannon's origin serves as the spawn point.
        if (missileCreatePos == null)
        {
            missileCreatePos = new GameObject().transform;
            missileCreatePos.parent = transform;
            missileCreatePos.localPosition = Vector3.zero;
            missileCreatePos.localRotation = Quaternion.identity;
        }

        // The barrel object stays hidden except during the short flash that AnimateMuzzle starts.
        missileCreatePos.gameObject.SetActive(false);

        List<Transform> muzzles = new List<Transform>();
        AddMuzzles(muzzles, transform);

        muzzleMats = new Material[muzzles.Count];
        int i = 0;

        if (muzzles.Count > 0)
		{
            foreach (Transform m in muzzles)
			{
                // Reparenting keeps each muzzle's world position, so localPosition below is
                // measured in barrel space.
                m.parent = missileCreatePos;

                Vector3 o = m.transform.localPosition;
                // Only the sideways and vertical spread is kept as a per-muzzle offset for
                // Missile.Setup. Every "_Muzzle" must carry a Renderer for the next line.
                o.z = 0;
                mOffsets.Add(o);

                muzzleMats[i++] = m.GetComponent<Renderer>().material;
            }
        }

        // Each shot spends one ammo per barrel, limited to 1..4. For example, 6 muzzles count as 4
        // and none counts as 1.
        activeBarrelsCount = Mathf.Clamp(mOffsets.Count, 1, 4);
    }

    private void AddMuzzles( List<Transform> muzzles, Transform t0)
    {
        if (t0.gameObject.name == "_Muzzle")
            muzzles.Add(t0);

        foreach (Transform t1 in t0)
            AddMuzzles(muzzles, t1);
    }

    private float rechargeTime;
    private float hideBarrelTime;
    private bool rechargeable;
    private bool blockRecharge;
    private bool usePowerConfig;
    private int rechargeVal;

    private void Update()
    {
        float t = Time.time;
        // Recharge runs only for energy weapons or after SetShootTime.
        if(rechargeable && t > rechargeTime)
            Recharge();

        // Hides the barrel once the 0.07 s flash set by AnimateMuzzle has passed.
        if (hideBarrelTime > 0 && t > hideBarrelTime)
        {
            missileCreatePos.gameObject.SetActive(false);
            hideBarrelTime = 0;
        }

    }

    public float GetAmmoPercentF()
    {
        return ((float)ammo) / maxAmmo;
    }

    public float GetTemperature()
    {
        // 0 when full and 1 when fully spent, so energy weapons read this as heat.
        return 1f - ((float)ammo) / maxAmmo;
    }

    private void Recharge()
    {
        // A shot since the last tick skips one refill, so heat only drops while the weapon is
        // idle.
        if (!blockRecharge)
        {
            if(ammo < maxAmmo)
            {
                if (usePowerConfig)
                {
                    // Tenths accumulate so fractional multipliers add up. For example, multiplier
                    // 0.75 with 2 barrels adds 15: that gives +1 ammo with 5 carried over, then 20
                    // gives +2 with 0 carried over.
                    rechargeVal += (int)(EnergyConfig.GetWeaponMul() * 10 * activeBarrelsCount);

                    ammo += rechargeVal / 10;
                    rechargeVal = rechargeVal % 10;
                }
                else
                    ammo += activeBarrelsCount;
            }
        }

        blockRecharge = false;
        // Ticks every two shot delays, counted from the previous tick rather than from now.
        rechargeTime = rechargeTime + shootDelay * 2f;
    }

    public void Reload()
    {
        ammo = maxAmmo;
    }

    public void Unload()
    {
        ammo = 0;
    }

    public void SetMissingAmmo(int i)
    {
        // A negative count means fully loaded. Otherwise the count is clamped: maxAmmo 12 with 5
        // missing gives 7, and 20 missing gives 0.
        if( i < 0 )
        {
            ammo = maxAmmo;
            return;
        }
        ammo = Mathf.Clamp(maxAmmo - i, 0, maxAmmo);
    }

    public int GetMissingAmmo()
    {
        if ( IsEnergetic() )
            return 0;

        return maxAmmo - ammo;
    }

    public bool NeedReload()
    {
        // Any type whose enum value is at or below plasmaGun never reports a reload need.
        if ((int)cannonType <= (int)eCannonType.plasmaGun)
            return false;

        return ammo < maxAmmo;
    }

    public int MissingAmmo()
    {
        if ((int)cannonType <= (int)eCannonType.plasmaGun)
            return 0;

        return maxAmmo - ammo;
    }

    public int GetBarrelsCount()
    {
        // Launchers have no offsets and report 1. Guns report the raw muzzle count, which is not
        // limited to 4.
        if (mOffsets == null)
            return 1;

        return mOffsets.Count;
    }

    public void OnEnable()
    {
        if (missileCreatePos != null)
            missileCreatePos.gameObject.SetActive(false);
    }

    public Hull GetHull()
    {
        return hull;
    }

    public void ParentBarrel(Transform t)
    {
        if ( missileCreatePos )
            missileCreatePos.parent = t;
    }

    public void SetTarget( Transform t )
    {
        target = t;
    }

    public bool CanShoot()
    {
        return nextShootTime < Time.time && ammo > 0;
    }

    public Vector3 GetBarrelForwardVector()
    {
        return missileCreatePos.forward;
    }

    public bool Shoot(Vector3 vTarget)
    {
        // Returns true whenever the cooldown has passed, even if ShootReturnTime then fires
        // nothing because ammo is out or the camera is too far away.
        if (nextShootTime > Time.time)
            return false;

        ShootReturnTime(vTarget);
        target = null;
        return true;
    }

    public float ShootReturnTime(Vector3 vTarget)
    {
        if (nextShootTime > Time.time || ammo < 1)
            return nextShootTime;

        if (IsLauncher())
            return LaunchRocket(vTarget);

        // Set before the distance check, so out-of-range attempts still pause recharge.
        blockRecharge = true;

        // More than 1500 units from the camera, nothing spawns, no ammo is spent and the cooldown
        // is not reset.
        if (Vector3.SqrMagnitude(PlaneCamera.t.position - transform.position) > 1500*1500)
            return nextShootTime;

        // Can go below zero: ammo 1 with 2 barrels leaves -1, and CanShoot is then false until
        // recharge or a reload.
        ammo -= activeBarrelsCount;

        if (IsKinetic())
            NoAmmoRadio();

        nextShootTime = Time.time + shootDelay;

        missileCreatePos.gameObject.SetActive(true);

        // Aims from the barrel toward the target point, keeping the barrel's up vector for roll.
        Quaternion r = Quaternion.LookRotation(vTarget - missileCreatePos.position, missileCreatePos.up);

        Missile.Setup(missileType, missileCreatePos.position, r, Vector3.zero, hull.party, hull.gameObject, null, mOffsets);

        AnimateMuzzle();

        target = null;

        if (cannonType == eCannonType.railgun && PlaneSteering.IsCannonControlledByPlayer(this))
            ControllerInput.OnPlaneShootGun();

        return nextShootTime;
    }

    public bool ShootBack(Vector3 vTarget, bool aim = true)
	{
        target = null;
        return Shoot(vTarget);
    }

    private void AnimateMuzzle()
    {
        // Update hides the barrel 0.07 s later. The shader receives the shot time to animate each
        // muzzle flash.
        hideBarrelTime = Time.time + 0.07f;
        for (int i = muzzleMats.Length-1; i >=0; i--)
            muzzleMats[i].SetFloat("_ShotTime", Time.timeSinceLevelLoad);
    }
}
