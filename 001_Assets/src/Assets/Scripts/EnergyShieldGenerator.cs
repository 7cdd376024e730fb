/*
 * Tracks a shield's capacity and switches its shield object. Hits subtract damage; at zero the
 * shield collapses until a once-a-second recharge takes it past half capacity. Start waits three
 * frames for the hull, names the shield object by party, and skips recharging in missions with
 * atmosphere, where the shield is off with no capacity. EnergyShield forwards its hits here, and
 * the getters return fill ratios for display.
 */
using System.Collections;
using UnityEngine;

public class EnergyShieldGenerator : MonoBehaviour
{
    public GameObject shieldObject;

    public int maxCapacity = 150;

    public int regeneration = 1;

    private int capacity;

    private bool on;

    private Hull hull;

    private int rechargeVal;

    private IEnumerator Start()
    {
        if (Player.IsInBase())
        {
            yield break;
        }
        if (shieldObject == null)
        {
            Debug.LogError("Missiong shieldObject in " + base.gameObject.name);
        }
        // A zero capacity removes both the shield object and this generator.
        if (maxCapacity == 0)
        {
            Object.Destroy(shieldObject);
            Object.Destroy(this);
            yield break;
        }
        shieldObject.GetComponent<EnergyShield>().SetGenerator(this);
        capacity = maxCapacity;
        ActivateShield();
        on = true;
        if (regeneration < 1)
        {
            regeneration = 1;
        }
        yield return null;
        yield return null;
        yield return null;
        hull = Hull.Get(base.transform);
        if ((bool)hull)
        {
            if (hull.party == eParty.enemy)
            {
                shieldObject.name = "e";
            }
            else
            {
                shieldObject.name = "p";
            }
        }
        if (Mission.hasAtmosphere)
        {
            capacity = 0;
            shieldObject.gameObject.SetActive(value: false);
        }
        else
        {
            StartCoroutine(Recharge());
        }
    }

    public void Hit(int damage)
    {
        if (GetHull() != null && GetHull().party == eParty.friend && TestingHelper.instance != null && TestingHelper.instance.immortal)
        {
            return;
        }
        if (GetHull() != null && GetHull().party == eParty.enemy && TestingHelper.instance != null && TestingHelper.instance.superStrong)
        {
            // Under the superStrong testing setting, each hit on an enemy generator deals at least
            // 300.
            damage = Mathf.Max(damage, 300);
        }
        if (on)
        {
            capacity -= damage;
            // Capacity is clamped to 0 after a collapse, so overflow damage does not delay the
            // recharge.
            if (capacity < 1)
            {
                DeactivateShield();
                capacity = 0;
                // Radio feedback plays only when this generator belongs to the player's ship hull.
                if (hull == PlayerSquadron.GetPlayerShipHull())
                {
                    Radio.Message(eRadio.Computer_Shields_Down);
                }
            }
            else if (hull == PlayerSquadron.GetPlayerShipHull())
            {
                RadioHelper.HitPlayer();
            }
        }
    }

    private IEnumerator Recharge()
    {
        while (true)
        {
            yield return new WaitForSeconds(1f);
            int rechargeAmount = regeneration;
            // While the shield is down, at least 4 capacity is restored per second.
            if (!on && rechargeAmount < 4)
            {
                rechargeAmount = 4;
            }
            if (hull.isPlayerShip)
            {
                // The player's rate is scaled by the shield multiplier in tenths, and the
                // remainder carries over. For example, rate 1 with multiplier 1.25 adds 12 tenths,
                // which gives 1 now and carries 2.
                rechargeVal += (int)(rechargeAmount * 10 * EnergyConfig.GetShieldMul());
                rechargeAmount = rechargeVal / 10;
                rechargeVal %= 10;
            }
            capacity = Mathf.Min(capacity + rechargeAmount, maxCapacity);
            // Reactivation needs more than integer half capacity. For example, with 150 the shield
            // returns at 76.
            if (!on && capacity > maxCapacity / 2)
            {
                ActivateShield();
            }
        }
    }

    private void ActivateShield()
    {
        on = true;
        shieldObject.SetActive(value: true);
    }

    private void DeactivateShield()
    {
        on = false;
        shieldObject.SendMessage("Deactivate");
    }

    private void OnDisable()
    {
        if (shieldObject != null)
        {
            shieldObject.SetActive(value: false);
        }
    }

    public bool IsOn()
    {
        return on;
    }

    public float GetPercentF()
    {
        return capacity * 1f / maxCapacity;
    }

    public float GetDamage()
    {
        return 1f - GetPercentF();
    }

    public float GetShieldForCrosshair()
    {
        if (!on)
        {
            return 0f;
        }
        return capacity * 1f / maxCapacity;
    }

    public float GetShieldForRadar()
    {
        if (!on)
        {
            return 0f;
        }
        // The radar ratio is measured against at least 160, so small shields show as partly full.
        // For example, 100 of 100 reads 0.625.
        int referenceCapacity = Mathf.Max(160, maxCapacity);
        return capacity * 1f / referenceCapacity;
    }

    public void RepairShield()
    {
        capacity = maxCapacity;
        if (!on)
        {
            ActivateShield();
        }
    }

    public Hull GetHull()
    {
        return hull;
    }

    private void OnDestroy()
    {
        // A shield still up plays its collapse effect when the generator is destroyed.
        if (on && shieldObject != null && shieldObject.activeSelf)
        {
            shieldObject.SendMessage("Deactivate");
        }
    }
}
