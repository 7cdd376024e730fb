/*
 * Click checks that a ready ship exists and that the flying ships have enough fuel, then saves and
 * starts Undock. Undock asks for confirmation; if the player accepts, it undocks, saves again and
 * loads the mission scene. busy blocks further clicks while the question is pending and is cleared
 * only when the player declines.
 */
using UnityEngine;

using System.Diagnostics.CodeAnalysis;
using System.Collections;
using UnityEngine.SceneManagement;

public class UnockButton : MonoBehaviour {
    private bool busy = false;
    
    public void Start(){
        busy = false;
    }
    public void Click(){

        if (busy == true) return;
        
        if(PlayerShipsInBase.playerPlane == null){
            return;
        }
        
        if (!Player.HasShipReadyToFlyInBase()) {
            Dialogue.Show("tD_NoShipReadyToFly", null);
            return;
        }
        
        string s = GetShipsLowOnFuel();
        if (s != "") {
            RefuelAll.GetMissingFuelInAllships();
            Dialogue.Show(Trl.GetFormat("tD_NoFuelOnShips", "<color=white>" + s + "</color>"), null);
            return;
        }
        
        // Only a ship that can fly becomes the default plane; otherwise the previous default
        // stays.
        if (PlayerShipsInBase.playerPlane.CanFly()) {
            Player.SetDefaultPlane(PlayerShipsInBase.playerPlane);
        }

        DevLog.Log("Game: Undock click->Save");
        Player.Save();
        busy = true;
        StartCoroutine(Undock());
    }

    private IEnumerator Undock() {
        Dialogue.ShowYesNo("tD_UndockQuestion", "", "");
        // Polls every half second until the dialogue closes, then reads its result.
        while (Dialogue.IsVisible()) {
            yield return new WaitForSeconds(0.5f);
        }

        if (!Dialogue.result) {
            busy = false;
            yield break;
        }
        
        Radio.Stop();
        Radio.Message(eRadio.Player_Takeoff);
        
        Mission.startFromHangar = true;
        Player.Undock();
        DevLog.Log("Game: Undock->Save");
        Player.Save();

        MUI_click_LoadScene_Fade.LoadScane("mission", 1f);
    }

    /// <summary>
    /// Builds a comma-separated list of flyable ships whose fuel left after missingFuel is no more
    /// than burn10min. For example, capacity 100 with 85 missing leaves 15, so a ship with
    /// burn10min 20 is listed. Ships with no prefab or FuelTank are skipped, and an empty string
    /// means every ship passed.
    /// </summary>
    private string GetShipsLowOnFuel() {
        
        string s = "";
        PlayerShip[] ships = Player.GetFlyingShips();
        bool comma = false;
        foreach (var shipData in ships) {
            if (shipData == null || !shipData.CanFly()) {
                continue;
            }
            var p = shipData.GetPrefab();
            if (p == null) {
                continue;
            }
            FuelTank t = p.GetComponent<FuelTank>();
            if (t == null) {
                continue;
            }
            if (t.maxCapacity - shipData.missingFuel >
                t.burn10min) {
                continue;
            }

            if (comma) {
                s += ", ";
            }

            comma = true;
            s += p.GetComponent<PlaneBody>().GetPlaneName();
        }

        return s;
    }

}
