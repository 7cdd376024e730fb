/*
 * Gathers a ship's cannons and hard points from its transform hierarchy at Awake, then each frame
 * turns fire requests from the sibling ShipInputInterface into volleys per cannon type, throttled
 * by per-type cooldown times. Cannons come from two sources: Cannon components placed directly
 * under the ship, and the active cannon of each hard point. The list is rebuilt whenever a hard
 * point's active cannon changes, and hard point selections round-trip through an '@'-separated
 * save string. The remaining public methods are queries and bulk actions over the cannon list,
 * such as ammo, reload and presence by type or by front or back side.
 */
using UnityEngine;
using System.Collections.Generic;

public class Weapons : MonoBehaviour 
{
	List<Cannon>	cannons;
	List<HardPoint>	hardPoints;

	ShipInputInterface	sii;

	/// <summary>
	/// Cooldown expiry times indexed by cannon type: the front slot is the enum value and the back
	/// slot is 9 higher, so a back-mounted type with value 2 uses slot 11. CanShoot and Shoot must
	/// agree on this mapping.
	/// </summary>
	float[] nextShootTime;

	void Awake()
	{
		sii = GetComponent<ShipInputInterface>();

		cannons = new List<Cannon>();
		hardPoints = new List<HardPoint>();

		// Every slot starts at 0, so any type can fire as soon as Time.time exceeds 0.
		int i = 18;
		nextShootTime = new float[i];
		while (i-- > 0)
		{
			nextShootTime[i] = 0;
		}

		// Hard points must be found and given their HardPoint component before cannons are
		// gathered: AddCannons stops at hard point objects, and AddCannonsFromHardPoints reads the
		// list filled here.
		AddHardPoints(transform);
		AddCannons(transform);
		AddCannonsFromHardPoints();
	}

	#region SHOOT
	void Update()
	{
		//Shooting incoming commands from interface.
		if(sii.firePlasma)
		{
			// One plasma request fires both plasma guns and laser guns, each only if its own
			// cooldown slot for the requested side has expired.
			if(CanShoot(eCannonType.plasmaGun, sii.fireBack))
			{
				Shoot(eCannonType.plasmaGun, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			if (CanShoot(eCannonType.laserGun, sii.fireBack))
			{
				Shoot(eCannonType.laserGun, sii.firePos, sii.fireTarget, sii.fireBack);
			}

			// Each flag is cleared even when nothing could fire, so a request is consumed once and
			// is not held until the cooldown ends.
			sii.firePlasma = false;
		}
		if(sii.fireIon)
		{
			if(CanShoot(eCannonType.ionCannon, sii.fireBack))
			{
				Shoot(eCannonType.ionCannon, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			sii.fireIon = false;
		}
		if(sii.fireGun)
		{
			if(CanShoot(eCannonType.gun, sii.fireBack))
			{
				Shoot(eCannonType.gun, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			if(CanShoot(eCannonType.railgun, sii.fireBack))
			{
				Shoot(eCannonType.railgun, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			if(CanShoot(eCannonType.machinegun, sii.fireBack))
			{
				Shoot(eCannonType.machinegun, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			sii.fireGun = false;
		}
		if(sii.fireRocket)
		{
			if(CanShoot(eCannonType.rocket_sm, sii.fireBack))
			{
				Shoot(eCannonType.rocket_sm, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			if(CanShoot(eCannonType.rocket_med, sii.fireBack))
			{
				Shoot(eCannonType.rocket_med, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			if(CanShoot(eCannonType.torpedo, sii.fireBack))
			{
				Shoot(eCannonType.torpedo, sii.firePos, sii.fireTarget, sii.fireBack);
			}
			sii.fireRocket = false;
		}
	}
	
	#endregion

	#region HARD POINTS
	/// <summary>
	/// Writes the hard point count, then each hard point's active cannon index, each followed by
	/// '@'. For example, two hard points with active indices 1 and 0 give "2@1@0@". A null list
	/// gives "0", which loads as zero hard points.
	/// </summary>
	public string GetHardPointsSaveString()
	{
		if(hardPoints == null)
		{
			return "0";
		}

		string s = hardPoints.Count.ToString()+ "@";

		foreach(HardPoint hp in hardPoints)
		{
			s+= hp.GetActiveCannonIndex().ToString()+"@";
		}

		return s;
	}

	/// <summary>
	/// Reverses GetHardPointsSaveString: ss[0] is the count and ss[i+1] is the cannon index for
	/// hard point i. The empty entry after the trailing '@' is never read, and an empty string is
	/// ignored.
	/// </summary>
	public void LoadHardPointsFromString(string s)
	{
		if(s.Length < 1)
		{
			return;
		}

		string[] ss = s.Split('@');

		int len = int.Parse(ss[0]);

		for(int i = 0; i < len; i++)
		{
			ActivateHardPointCannon(i, int.Parse(ss[i+1]));
		}
	}

	/// <summary>
	/// Acts only when the ship has no energetic or kinetic cannon and the first hard point has
	/// nothing active. It then activates that hard point's first candidate cannon, passing this
	/// component to SetActiveCannon.
	/// </summary>
	public void AttachDefaultCannonIfNoCannons()
	{
		if(HasEnergetic() || HasKinetic())
		{
			return;
		}

		if(hardPoints == null || hardPoints.Count < 1 || hardPoints[0] == null)
		{
			return;
		}

		if(hardPoints[0].GetActiveCannon() != null)
		{
			return;
		}

		if(hardPoints[0].GetCannonsList().Count > 0)
		{
			hardPoints[0].SetActiveCannon(hardPoints[0].GetCannonsList()[0], this);
		}
	}

	public List<HardPoint> GetHardPointsList()
	{
		return hardPoints;
	}

	public HardPoint GetFirstHardPoint()
	{
		if(hardPoints == null || hardPoints.Count < 1)
		{
			return null;
		}

		return hardPoints[0];
	}

	/// <summary>
	/// Returns the first hard point whose ContainsCannon accepts c, or null when c is null, no hard
	/// points exist, or none matches.
	/// </summary>
	public HardPoint GetHardPointForCannon(Cannon c)
	{
		if(c == null || hardPoints == null)
		{
			return null;
		}
		foreach(HardPoint hp in hardPoints)
		{
			if(hp != null)
			if(hp.ContainsCannon(c))
			{
				return hp;
			}
		}
		return null;
	}

	public List<Cannon> GetCannonsList()
	{
		return cannons;
	}

	/// <summary>
	/// Negative indices and hard point indices past the end of the list are ignored.
	/// </summary>
	void ActivateHardPointCannon(int hardPointIndex, int cannonIndex )
	{
		if(hardPointIndex < 0 || cannonIndex < 0)
		{
			return;
		}

		if(hardPointIndex >= hardPoints.Count)
		{
			return;
		}

		hardPoints[hardPointIndex].SetActiveCannon(cannonIndex, null);

		if(hardPointIndex >= hardPoints.Count)
		{
			return;
		}

		// Changing an active cannon makes the cached list stale, so it is rebuilt from scratch in
		// the same order as Awake: direct cannons first, then the active cannons of the hard
		// points.
		cannons.Clear();
		AddCannons(transform);
		AddCannonsFromHardPoints();
	}

	/// <summary>
	/// Searches depth-first for objects named "_HardPoint". Each match gets a new HardPoint
	/// component, and its children are not searched.
	/// </summary>
	void AddHardPoints(Transform t0)
	{
		if(t0.gameObject.name != "_HardPoint")
		{
			foreach(Transform t in t0)
			{
				AddHardPoints(t);
			}
		}
		else
		{
			HardPoint hp = t0.gameObject.AddComponent<HardPoint>();
			hardPoints.Add(hp);
		}
	}

	/// <summary>
	/// Appends each hard point's active cannon and skips hard points that have none. A null entry
	/// ends the loop.
	/// </summary>
	void AddCannonsFromHardPoints()
	{
		foreach(HardPoint hp in hardPoints)
		{
			if(hp == null)
			{
				return;
			}

			Cannon c = hp.GetActiveCannon();
			if(c == null)
			{
				continue;
			}
			
			cannons.Add(c);
		}
	}
	#endregion

	#region CANNONS

	public void RemoveCannon(Cannon c)
	{
		if(cannons == null)
		{
			return;
		}
		
		int i = cannons.IndexOf(c);
		if(i < 0)
		{
			return;
		}
		
		cannons.RemoveAt(i);
	}

	public void AddCannon(Cannon c)
	{
		cannons.Add(c);
	}

	/// <summary>
	/// Searches depth-first. A Cannon component ends the descent at that object, and hard point
	/// subtrees are skipped, so cannons mounted in hard points enter the list only through
	/// AddCannonsFromHardPoints.
	/// </summary>
	void AddCannons(Transform t0)
	{
		Cannon c = t0.gameObject.GetComponent<Cannon>();
		if(c != null)
		{
			cannons.Add(c);
			return;
		}

		if(t0.gameObject.name == "_HardPoint")
		{
			return;
		}

		foreach(Transform t in t0)
		{
			AddCannons(t);
		}
	}
	
	public bool Has(eCannonType cType)
	{
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cType)
			{
				return true;
			}
		}

		return false;
	}

	public bool Has(eCannonType cType, bool backCannon)
	{
		foreach (Cannon c in cannons)
		{
			if (c.cannonType == cType && c.backCannon == backCannon)
			{
				return true;
			}
		}

		return false;
	}

	public bool HasEnergetic()
	{
		foreach(Cannon c in cannons)
		{
			if(c.IsEnergetic())
			{
				return true;
			}
		}
		return false;
	}

	public bool HasKinetic()
	{
		foreach(Cannon c in cannons)
		{
			if(c.IsKinetic())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// True when the slot's expiry time is strictly before Time.time. It does not check that any
	/// cannon of the type exists.
	/// </summary>
	public bool CanShoot(eCannonType cType, bool backCannon = false)
	{
		int i = (int)cType;
		if(backCannon)
		{
			i += 9;
		}

		return nextShootTime[i] < Time.time;
	}

	public bool HasBackCannons()
	{
		foreach(Cannon c in cannons)
		{
			if(c.backCannon)
			{
				return true;
			}
		}

		return false;
	}

	public bool Contains(Cannon cannon)
	{
		foreach(Cannon c in cannons)
		{
			if(c == cannon)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Fires every non-null cannon that matches type and side, and stores the latest return time
	/// among them without ever lowering the stored value. For example, a stored 5.0 with cannons
	/// returning 6.2 and 6.5 becomes 6.5. With no matching cannon the slot is unchanged.
	/// </summary>
	void Shoot(eCannonType cType, Vector3 pos, Hull h = null, bool backCannon = false)
	{
		int i = (int)cType;
		if(backCannon)
		{
			i += 9;
		}

		float f = nextShootTime[i];
		foreach(Cannon c in cannons)
		{
			if(c != null)
			if(c.cannonType == cType && c.backCannon == backCannon)
			{
				// A given hull becomes the target of every firing cannon. Without one, back
				// cannons have their target cleared, while front cannons keep theirs.
				if(h != null)
				{
					c.SetTarget(h.transform);
				}
				else if(backCannon)
				{
					c.SetTarget(null);
				}

				f = Mathf.Max(f, c.ShootReturnTime(pos));
			}
		}

		nextShootTime[i] = f;
	}

	/// <summary>
	/// Matches cannons by type alone, on either side, aims each along its barrel forward vector,
	/// and records the cooldown in the front slot only.
	/// </summary>
	void Shoot(eCannonType cType)
	{
		int i = (int)cType;

		float f = nextShootTime[i];
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cType)
			{
				f = Mathf.Max(f, c.ShootReturnTime(c.GetBarrelForwardVector()));
			}
		}

		nextShootTime[i] = f;
	}

	public Cannon GetFirstCannon(eCannonType cannonType, bool backCannon = false)
	{
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cannonType && c.backCannon == backCannon)
			{
				return c;
			}
		}

		return null;
	}

	public Cannon GetFirstBackCannon()
	{
		foreach (Cannon c in cannons)
		{
			if (c.backCannon)
			{
				return c;
			}
		}

		return null;
	}

	/// <summary>
	/// Sums ammo on the chosen side: launchers when rocket is true, kinetic cannons otherwise.
	/// Cannons of any other kind are not counted.
	/// </summary>
	public int GetAmmoCount(bool rocket, bool backCannon = false)
	{
		int i = 0;
		if(rocket)
		{
			foreach(Cannon c in cannons)
			{
				if(c.IsLauncher())
				{
					if (c.backCannon == backCannon)
					{
						i += c.GetAmmo();
					}
				}
			}
		}
		else
		{
			foreach(Cannon c in cannons)
			{
				if(c.IsKinetic())
				{
					if (c.backCannon == backCannon)
					{
						i += c.GetAmmo();
					}
				}
			}
		}

		return i;
	}

	public bool HasAmmo(eCannonType cannonType, bool backCannon = false)
	{
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cannonType && c.backCannon == backCannon)
			{
				if(c.GetAmmo() > 0)
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool HasHomingRockets()
	{
		foreach(Cannon c in cannons)
		{
			if(c.IsLauncher() && Missile.IsHomingMissile(c.missileType))
			{
				return true;
			}
		}

		return false;
	}

	public bool HasLauncher(bool backCannon = false)
	{
		foreach(Cannon c in cannons)
		{
			if(c.IsLauncher() && c.backCannon == backCannon)
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Only launchers and kinetic cannons are checked, so an energetic cannon never makes this
	/// true.
	/// </summary>
	public bool HasAnyAmmoLeft()
	{
		foreach(Cannon c in cannons)
		{
			if(c.IsLauncher() || c.IsKinetic())
			{
				if(c.GetAmmo() > 0)
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Raises maxAmmo by t on every cannon of the type, on both sides, then reloads each one.
	/// </summary>
	public void ExtendShootTime(eCannonType cType, int t)
	{
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cType)
			{
				c.maxAmmo += t;
				c.Reload();
			}
		}
	}

	public void ReloadAll()
	{
		foreach(Cannon c in cannons)
		{
			if(c.NeedReload())
			{
				c.Reload();
			}
		}
	}

	public bool NeedReload(eCannonType cannonType, bool backCannon = false)
	{
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cannonType && c.backCannon == backCannon)
			{
				if(c.NeedReload())
				{
					return true;
				}
			}
		}

		return false;
	}

	public bool NeedReload()
	{
		foreach(Cannon c in cannons)
		{
			if(c.NeedReload())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds MissingAmmo across all matching cannons, so two launchers each missing 3 give 6.
	/// </summary>
	public int GetMissingAmmo(eCannonType cannonType, bool backCannon = false)
	{
		int i = 0;

		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cannonType && c.backCannon == backCannon)
			{
				i+= c.MissingAmmo();
			}
		}

		return i;
	}

	/// <summary>
	/// Returns the missileType of the first matching cannon, or eMissile.none when no cannon
	/// matches.
	/// </summary>
	public eMissile GetMissileType(eCannonType cannonType, bool backCannon = false)
	{
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cannonType && c.backCannon == backCannon)
			{
				return c.missileType;
			}
		}
		
		return eMissile.none;
	}

	public void Reload(eCannonType cannonType, bool backCannon = false)
	{
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cannonType && c.backCannon == backCannon)
			{
				c.Reload();
			}
		}
	}

	public int GetCannonsCount()
	{
		return cannons.Count;
	}

	/// <summary>
	/// The index must be from 0 to GetCannonsCount()-1; the List indexer throws otherwise.
	/// </summary>
	public Cannon GetCannon(int index)
	{
		return cannons[index];
	}

	/// <summary>
	/// Totals GetBarrelsCount over every cannon of the type, on both sides.
	/// </summary>
	public int GetBarrelsNum(eCannonType cannonType)
	{
		int i = 0;
		foreach(Cannon c in cannons)
		{
			if(c.cannonType == cannonType)
			{
				i += c.GetBarrelsCount();
			}
		}

		return i;
	}
	#endregion
}
