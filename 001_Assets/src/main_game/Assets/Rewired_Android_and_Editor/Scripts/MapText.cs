/*
 * Each time it is enabled, shows on a text mesh either the player's score or the current day and
 * hour.
 */
using UnityEngine;

public class MapText : MonoBehaviour {

	public TextMesh text;
	public bool score=false;

	void OnEnable()
	{
		if(score) {
			if (Player.finished) text.text = Trl.GetFormat("tCampaignFinishedScore", Player.GetScore().ToString());
			else text.text = Trl.Get("tScore") + ": " + Player.GetScore().ToString();
		}
		else 
			text.text = Trl.Get("tDay") + ": " + (Player.GetTime() / 24).ToString() + "  " + (Player.GetTime() % 24).ToString() + ":00";
	}

    /// <summary>
    /// Splits hours into a day and an hour, e.g. 50 gives day 2 at 2:00.
    /// </summary>
    public static string GetDayTimeText(int time)
    {
        return Trl.Get("tDay") + ": " + (time / 24).ToString() + "  " + (time % 24).ToString() + ":00";
    }
				
}
