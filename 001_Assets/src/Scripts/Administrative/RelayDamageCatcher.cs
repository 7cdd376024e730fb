/*
 * Receives relayed HP and damage for its own hull: Register raises max HP, and Hit deals damage
 * that skips armor. Hit does nothing until Register has found a hull.
 */
using UnityEngine;

public class RelayDamageCatcher : MonoBehaviour {

    Hull hull;

    public void Register(int addHP)
    {
        if (hull == null) 
            hull = Hull.Get(transform);
        
        if (hull == null) 
            return;

        hull.IncreaseMaxHP(addHP);
    }

    public void Hit(int damage)
    {
        if (hull == null) 
            return;

        hull.HitNoArmor(damage);
    }
}
