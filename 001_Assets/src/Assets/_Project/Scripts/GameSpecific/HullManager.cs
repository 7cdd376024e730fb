/*
 * Holds every registered Hull in one static array and answers target queries over it. Live entries
 * stay packed in data[0..num-1], because Add fills the first free slot and Remove moves the last
 * entry into the gap. That packing lets the queries scan only the first num slots. The queries
 * differ in what they filter on (party, ground or air, hull type) and how they rank candidates: a
 * random start, the smallest squared distance, the smallest angle to a forward direction, or a
 * weighted score. lastForMissile is the only state kept between calls.
 */
using UnityEngine;

public class HullManager : MonoBehaviour {
	/// <summary>
	/// The array is created with 256 slots on the first Add, and num counts the filled slots at the
	/// front.
	/// </summary>
	public static Hull[] data;
	public static int num = 0;

	static Hull lastForMissile = null;

	public static void Add(Hull newP)
	{
		if(data == null)
		{
			data = new Hull[256];
			
			num = 0;
		}
		
		// When all 256 slots are taken, the hull is not registered and only an error is logged.
		if(num >= data.Length)
		{
			Debug.LogError("Too many hulls?");
			return;
		}
		
		for(int i=0; i<data.Length; i++)
		{
			if(data[i] == null)
			{
				data[i] = newP;
				num++;
				return;
			}
		}
	}

	public static void Remove(Hull h)
	{
		for(int i=0; i<num; i++)
		{
			if(data[i] == h)
			{
				// This is a swap-remove, so order is not preserved. With num 5 and the match at
				// index 1, data[1] takes data[4] and data[4] becomes null.
				num--;
				data[i] = data[num];
				data[num] = null;
				return;
			}
		}
	}

	public static Hull GetEnemyHull(Hull myHull)
	{
		if(data == null || myHull == null)
			return null;

		// The scan starts at a random index and wraps with modulo, so picks spread across hulls
		// instead of always favouring the lowest slots. With num 0, the loop never runs and the
		// method returns null.
		int rnd = Random.Range(0, num);
		Hull h = null;
		for(int i=0; i<num; i++)
		{
			h = data[(rnd + i) % num];
			if(h == null || h.party == myHull.party)
				continue;
			
			return h;
		}
		return null;
	}

	public static Hull GetEnemyGroundHull(Hull myHull)
	{
		if(data == null || myHull == null)
			return null;
		
		int rnd = Random.Range(0, num);
		Hull h = null;
		for(int i=0; i<num; i++)
		{
			h = data[(rnd + i) % num];
			// Hulls of party none are never chosen here.
			if(h == null || h.party == eParty.none || h.party == myHull.party || h.IsOnGround() == false)
				continue;
			
			return h;
		}
		return null;
	}

	public static Hull GetEnemyHullForAI(Hull myHull, bool attackFighters, bool attackCapitalShips)
	{
		if(data == null || myHull == null)
			return null;

		Vector3 p0 = myHull.transform.position;
		int rnd = Random.Range(0, num);
		Hull myEnemy = null;
		int dist = int.MaxValue;

		for(int i=0; i<num; i++)
		{
			Hull h = data[(rnd + i) % num];
			if(h == null || h.party == eParty.none || h.party == myHull.party)
				continue;

			// Fighter mode matches small ships. Capital-ship mode matches ship systems, not
			// capital ship hulls themselves.
			if(     (attackFighters &&   h.IsSmallShip())
			     || (attackCapitalShips && h.IsShipSystem()) )
			{
				// The score is distance in whole 600-unit steps plus 2 per current attacker. For
				// example, a target 1300 away with one attacker scores 2+2 = 4 and beats one 700
				// away with three attackers, which scores 1+6 = 7. On a tie, the earlier hull in
				// the random order is kept.
				int dist2 = (int)((p0 - h.transform.position).magnitude / 600f) + h.GetAttackersCnt() * 2;
				if(myEnemy == null || dist2 < dist)
				{
					myEnemy = h;
					dist = dist2;
				}
			}
		}

		return myEnemy;
	}

	public static Hull GetNearestEnemyHull(Hull myHull)
	{
		if(data == null || myHull == null)
			return null;
		
		Vector3 p0 = myHull.transform.position;
		Hull nearest = null;
		// Squared distances are compared without taking a square root. Because of this starting
		// bound, nothing farther than 10000 units is returned.
		int dist = 100000000;
		
		for(int i=0; i<num; i++)
		{
			Hull h = data[i];
			if(h == null || h.party == myHull.party)
				continue;

			float dist2 = (p0 - h.transform.position).sqrMagnitude;
			if(dist > dist2)
			{
				dist = (int)dist2;
				nearest = h;
			}
		}

		return nearest;
	}

	public static int CountEnemy()
	{
		if(data == null)
			return 0;
		
		int cnt = 0;
		foreach(Hull h in data)
		{
			// This scans the whole array and counts only enemies that are still alive.
			if(h != null && h.party == eParty.enemy && h.IsAlive())
			{
				cnt++;
			}
		}
		
		return cnt;
	}

	public static Hull GetNearestEnemyAirHull(Hull myHull)
	{
		if(data == null || myHull == null)
			return null;
		
		Vector3 p0 = myHull.transform.position;
		Hull nearest = null;
		int dist = 100000000;
		
		for(int i=0; i<num; i++)
		{
			Hull h = data[i];
			if(h != null && h.party != myHull.party && h.IsOnGround() == false)
			{
				float dist2 = (p0 - h.transform.position).sqrMagnitude;
				if(dist > dist2)
				{
					dist = (int)dist2;
					nearest = h;
				}
			}
		}
		
		return nearest;
	}

	public static Hull GetNearestEnemyForMissile(Transform t, eParty party)
	{
		if(data == null )
			return null;
		
		Vector3 p0 = t.position;
		Hull nearest = null;
		int dist = 100000000;
		
		for(int i=0; i<num; i++)
		{
			Hull h = data[i];
			// The previous result is skipped in this pass, so consecutive missiles spread over
			// different targets.
			if(h != null && h.party != party && h != lastForMissile)
			{
				float dist2 = (p0 - h.transform.position).sqrMagnitude;
				if(dist > dist2)
				{
					dist = (int)dist2;
					nearest = h;
				}
			}
		}

		// If no other hull qualified, the previous target is chosen again when it is still
		// registered, still hostile and still within the distance bound.
		if(nearest == null && lastForMissile != null)
		{
			for(int i=0; i<num; i++)
			{
				if(data[i] == lastForMissile && lastForMissile.party != party && dist > (p0 - lastForMissile.transform.position).sqrMagnitude)
					nearest = lastForMissile;
			}
		}

		// The result is remembered across calls, even when it is null.
		lastForMissile = nearest;
		return nearest;
	}

	public static Hull GetNearestEnemyGroundHull(Hull myHull)
	{
		if(data == null || myHull == null)
			return null;
		
		Vector3 p0 = myHull.transform.position;
		Hull nearest = null;
		int dist = 100000000;
		
		for(int i=0; i<num; i++)
		{
			Hull h = data[i];
			if(h != null && h.party != myHull.party && h.IsOnGround())
			{
				float dist2 = (p0 - h.transform.position).sqrMagnitude;
				if(dist > dist2)
				{
					dist = (int)dist2;
					nearest = h;
				}
			}
		}
		
		return nearest;
	}

	public static Hull GetEnemyHullInFront(Hull myHull, float range)
	{
		if(data == null || myHull == null)
			return null;

		eParty enemyParty;
		// Friendly hulls target enemies, and hulls of any other party target friends.
		if(myHull.party == eParty.friend)
			enemyParty = eParty.enemy;
		else
			enemyParty = eParty.friend;
		
		Vector3 p0 = myHull.transform.position;
		Vector3 forward = myHull.transform.forward;
		Hull nearest = null;
		// A dot product above 0.86 means the target lies within about 30 degrees of forward. The
		// winner is the hull closest to the forward direction, not the closest in distance.
		float minAngle = 0.86f; // less than 30 deg diff
		
		for(int i=0; i<num; i++)
		{
			Hull h = data[i];
			if(h != null && h.party == enemyParty)
			{
				Vector3 dir = h.transform.position - p0;
				// Hulls behind are rejected before any square root is taken.
				if(Vector3.Dot(dir, forward) < 0)
					continue;
				
				float dist = dir.magnitude;
				if(dist > range)
					continue;
				
				float d = Vector3.Dot(dir / dist, forward);
				if(minAngle < d)
				{
					minAngle = d;
					nearest = h;
				}
			}
		}
		
		return nearest;
	}

	public static Hull GetEnemyNearScreenCenter(float range, Vector3 camPos, Vector3 camForward)
	{
		if(data == null)
			return null;
		
		Hull nearest = null;
		float minAngle = 0.86f; // less than 30 deg diff

		for(int i=0; i<num; i++)
		{
			Hull h = data[i];
			// Capital-ship hulls are never picked by this method.
			if(h != null && h.party == eParty.enemy && h.type != eHull.capital_ship)
			{
				Vector3 dir = h.transform.position - camPos;
				if(Vector3.Dot(dir, camForward) < 0)
					continue;
				// A ship system is skipped when the camera-to-target direction points along its up
				// axis, meaning the camera is on its underside.
				if(h.type == eHull.ship_system && Vector3.Dot(dir, h.transform.up) > 0)
					continue;
				
				float dist = dir.magnitude;
				if(dist > range)
					continue;
				
				float d = Vector3.Dot(dir / dist, camForward);
				if(minAngle < d)
				{
					minAngle = d;
					nearest = h;
				}
			}
		}
		
		return nearest;
	}

	public static void HitAllInRange(Vector3 pos, float damage, float range, Hull hull)
	{
		if(data == null)
			return;
		
		// Range is squared once so it can be compared with sqrMagnitude.
		range *= range;

		for(int i=0; i<num; i++)
		{
			Hull h = data[i];
			// The hull passed in is excluded from the blast.
			if(h != null && h != hull)
			{
				float dist2 = (pos - h.transform.position).sqrMagnitude;
				if(dist2 < range)
				{
					float f0 = dist2 / range;
					// The falloff is 1 - (d²/r²)³. At half range, f0 = 0.25 and f ≈ 0.98; at 90%
					// of range, f0 = 0.81 and f ≈ 0.47. Damage goes through Hit, so armor and the
					// 1-damage floor still apply.
					float f = 1f - f0*f0*f0;
					h.Hit(f * damage);
				}
			}
		}
	}

}
