/*
 * On start, loads the mission scene when the player has no dock fleet ID or that station fleet is
 * missing or dead; otherwise it does nothing.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestoreFromDestroyedStation : MonoBehaviour 
{ 
	void Start () 
    {
        if (Player.GetDockFleetID() == "")
        {
            LoadMission();
            return;
        }

        Fleet station = FleetManager.GetFleetByID(Player.GetDockFleetID());
        if (station == null || !station.IsAlive())
        {
            LoadMission();
            return;
        }
	}

    void LoadMission()
    {
        SceneManager.LoadScene("mission");
    }
}
