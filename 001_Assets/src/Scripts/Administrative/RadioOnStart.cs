/*
 * Two seconds after start, plays intro radio lines unless the player's time is below 1. A lone
 * ship gets one solo line. A squadron gets an intro followed by a comment chosen from the enemies
 * present. Pirate interception takes precedence in both cases. With no targets and a start from
 * the hangar, nothing plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RadioOnStart : MonoBehaviour
{
	IEnumerator Start () 
	{
        yield return new WaitForSeconds(2.0f);

		if(Player.GetTime() < 1)
			yield break;
		
        // Fewer than two ships counts as flying solo.
        if (PlayerSquadron.GetShipsCount() < 2)
            PlaySoloRadio();
        else
            PlaySquadronRadio();
	}

    /// <summary>
    /// Tries three cases in order: pirates intercepted, no targets (silent if the mission started
    /// from the hangar), and otherwise the solo intro.
    /// </summary>
    void PlaySoloRadio()
    {
        if (Pirates.WasIntercepted())
        {
            Radio.Message(eRadio.Player_Intro_Pirates_Solo);
            return;
        }

        if (Mission.GetTargetsCount() < 1)
        {
            if (Mission.startFromHangar)
                return;

            Radio.Message(eRadio.Player_Intro_No_Enemies);
        }
        else
            Radio.Message(eRadio.Player_Intro_Solo);
    }

    /// <summary>
    /// Same order as the solo case, but the pirate and normal intros are each followed by a second
    /// comment line.
    /// </summary>
    void PlaySquadronRadio()
    {
        if (Pirates.WasIntercepted())
        {
            Radio.Message(eRadio.Player_Intro_Pirates);
            Radio.Message(InterceptorsOrComment());
            return;
        }

        if (Mission.GetTargetsCount() < 1)
        {
            if (Mission.startFromHangar)
                return;

            Radio.Message(eRadio.Player_Intro_No_Enemies);
        }
        else
        {
            Radio.Message(eRadio.Player_Intro);
            Radio.Message(GetCommentByShips());
        }
    }

    /// <summary>
    /// The comment after a pirate intro, using the interceptor line when interceptors are present.
    /// </summary>
    eRadio InterceptorsOrComment()
    {
        if (Mission.AreInterceptorsPresent())
            return eRadio.Squadron_Intro_Comment_Interceptors;

        return eRadio.Squadron_Intro_Comment;
    }

    /// <summary>
    /// Chooses one comment from the enemy ship IDs in fixed priority: any station, big alien, small
    /// alien craft, dreadnought, cruiser, carrier, light carrier, outpost, depot, destroyer, heavy
    /// frigate, frigate, then the highest pirate class reached, else a generic comment. For
    /// example, a list with a frigate and a cruiser returns the cruiser line, and an empty list
    /// returns the generic comment.
    /// </summary>
    eRadio GetCommentByShips()
    {
        List<eShip> list = Mission.GetEnemyShipsIDList();
        if (list.Count < 1)
            return eRadio.Squadron_Intro_Comment;

        bool dread    = false;
        bool cruiser    = false;
        bool carrier    = false;
        bool lightCarrier = false;
        bool outpost = false;
        bool depot = false;
        bool dest = false;
        bool hfrig = false;
        bool frig = false;
        bool alien = false;
        bool alienBig = false;
        bool any_station = false;
        // Highest enum value seen across the list; the pirate class checks below compare against
        // it by enum order.
        eShip max_class = eShip.undefined;

        foreach (eShip s in list)
        {
            if (s > max_class)
                max_class = s;

            switch (s)
            {
                case eShip.dreadgnought:    dread  = true;    break;
                case eShip.cruiser:         cruiser = true; break;
                case eShip.carrier:         carrier = true; break;
                case eShip.lightCarrier:    lightCarrier = true; break;
                case eShip.outpost:         outpost = true; break;
                case eShip.depot:           depot = true; break;
                case eShip.destroyer:       dest = true; break;
                case eShip.frigate_heavy:   hfrig = true; break;
                case eShip.frigate:         frig = true; break;
                case eShip.alien_cruiser:   alienBig = true; break;

                case eShip.A_interceptor:
                    case eShip.A_fighter:
                    case eShip.A_heavy_fighter:
                    case eShip.A_gunboat:
                    case eShip.A_bomber: alien = true; break;
            }

            // Every enum value from trade_dock through survey_dock, inclusive, counts as a
            // station.
            if (s >= eShip.trade_dock && s <= eShip.survey_dock)
                any_station = true;
        }

        // Any station present overrides every ship comment with a docking-refused line.
        if (any_station)
            return eRadio.NPC_Docking_Not_Allowed;

        if (alienBig)
            return eRadio.Squadron_Intro_Alien_Big_Ship;

        if (alien)
            return eRadio.Squadron_Intro_Alien_Ship;

        if (dread)
            return eRadio.Squadron_Intro_Dreadnough;

        if (cruiser)
            return eRadio.Squadron_Intro_Cruiser;

        if (carrier)
            return eRadio.Squadron_Intro_Carrier;

        if (lightCarrier)
            return eRadio.Squadron_Intro_Light_Carrier;

        if (outpost)
            return eRadio.Squadron_Intro_Outpost;

        if (depot)
            return eRadio.Squadron_Intro_Depot;

        if (dest)
            return eRadio.Squadron_Intro_Comment_Destroyer;

        if (hfrig)
            return eRadio.Squadron_Intro_Comment_Heavy_Frigate;

        if (frig)
            return eRadio.Squadron_Intro_Comment_Frigate;

        // Checked from class 5 downward, so the highest class reached wins.
        if (max_class >= eShip.pirate_class_5)
            return eRadio.Squadron_Intro_Comment_Class_5;

        if (max_class >= eShip.pirate_class_4)
            return eRadio.Squadron_Intro_Comment_Class_4;

        if (max_class >= eShip.pirate_class_3)
            return eRadio.Squadron_Intro_Comment_Class_3;

        if (max_class >= eShip.pirate_class_2)
            return eRadio.Squadron_Intro_Comment_Class_2;

        if (max_class >= eShip.pirate_class_1)
            return eRadio.Squadron_Intro_Comment_Class_1;

        return eRadio.Squadron_Intro_Comment;
    }
}
