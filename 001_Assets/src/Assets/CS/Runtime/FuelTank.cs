/*
 * Holds a ship's fuel capacity and its burn per 10 minutes, and does the fuel arithmetic based on
 * them.
 */
using UnityEngine;

public class FuelTank : MonoBehaviour 
{
	public int maxCapacity = 200;
	public int burn10min = 2;

	public int GetMaxTrustTime(int missing)
	{
		// The result uses integer division. For example, (200 - 50) / 2 = 75 periods of 10
		// minutes. Missing fuel above capacity gives 0.
		return Mathf.Max(0, maxCapacity - missing)/burn10min;
	}

	public int GetMissingFuelAfterTrust(int time10min, int missing)
	{
		int burn = time10min * burn10min;

		// The fuelConsumption skill reduces the burn by that percentage, truncated. A burn of 6
		// with a skill of 20 becomes 4.
		burn = (burn * (100 - Skills.GetValue(eSkill.fuelConsumption)))/100;
		// The burn is never less than 1, and the total is capped at maxCapacity.
		int m = missing + Mathf.Max(1, burn);

		if(m > maxCapacity)
			return maxCapacity;

		return m;
	}
}
