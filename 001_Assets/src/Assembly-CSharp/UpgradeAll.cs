/*
 * Gives every player ship one free upgrade in each selected parameter group, then refreshes the
 * ship shown in the base.
 */
using UnityEngine;

public class UpgradeAll : MonoBehaviour {
    void OnEnable()
    {
    }

    public static void UpgradeAllSpeedForFree() {
        UpgradeAllForFree(true, false, false);
    }

    public static void UpgradeAllHullForFree() {
        UpgradeAllForFree(false , true, false);
    }
    
    public static void UpgradeAllWeaponsForFree() {
        UpgradeAllForFree(false , false, true);
    }
    
    /// <summary>
    /// Walks the enum values from HP to shootTime. Hull covers HP, fuel and shield; speed covers
    /// battle speed, turning and boost; weapons covers shootTime. Values in that range outside
    /// these cases are never upgraded. Each call adds at most one upgrade per parameter and skips
    /// any parameter CanUpgrade refuses.
    /// </summary>
    public static void UpgradeAllForFree(bool speed, bool hull, bool weapons) {
        var playerShips = Player.GetAllShips();
        foreach (var playerShip in playerShips) {
            for (var p = eShipParam.HP; p <= eShipParam.shootTime; ++p) {

                bool enabled = false;
                switch (p) {
                    case eShipParam.HP:
                    case eShipParam.fuel:
                    case eShipParam.shield:
                        enabled = hull;
                        break;
                    case eShipParam.speed_battle:
                    case eShipParam.speed_turn:
                    case eShipParam.boost:
                        enabled = speed;
                        break;
                    case eShipParam.shootTime:
                        enabled = weapons;
                        break;
                }

                if (!enabled || !playerShip.CanUpgrade(p)) {
                    continue;
                }
                
                playerShip.AddUpgrade(p);
            }
        }
        
        PlayerShipsInBase.RefreshPlayerPlane();
    }
}
