/*
 * Runs a delivery quest for the security nation. Generate picks a destination fleet, sets the
 * reward and, depending on relations, may mark IDs for an optional pirate fleet and an alternative
 * destination. Activate spawns only the pirates. IsFinished spawns the alternative destination
 * later, once, when the player fleet's ID matches the destination or pirate ID, and offers a
 * tripled bonus in a dialogue. Docking at the destination reports completion, and Close pays the
 * normal reward; docking at the alternative destination pays the bonus, costs reputation and
 * cancels the quest through FinishQuest2.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class QuestPrisoner : IQuest {
	/// <summary>
	/// Field 0 holds the quest type written by GetSaveString and is skipped; the other indices must
	/// stay in the order GetSaveString writes them.
	/// </summary>
	public void LoadFromString (string s) {
		string[] ss = s.Split ('|', StringSplitOptions.None);
		goldReward = System.Int32.Parse (ss [1]);
		destinationFleetID = ss [2];
		ticket = ss [3];
		startFleetID = ss [4];
		piratesFleetID = ss [5];
		addReward = int.Parse (ss [6]);
		newDestFleetID = ss [7];
	}

	public string GetSaveString() {
		return ((int)qType).ToString () + "|" + 
			goldReward.ToString() + "|" + 
			destinationFleetID + "|" + 
			ticket + "|" + 
			startFleetID + "|" +
			piratesFleetID + "|" +
			addReward.ToString() + "|" +
			newDestFleetID;
	}

	public int GetReward() {
		return Skills.GetModifiedQuestReward (goldReward);
	}

	public bool CanDoubleReward () {
		return true;
	}
		
	public bool Generate() {
		Fleet[] fls = FleetManager.GetAllFleets ();
		List<Fleet> dest = new List<Fleet> ();
		foreach( Fleet f in fls) {
			// A candidate needs a hangar and docking permission, must be known, must not be a
			// jumpgate, and must not be the fleet the player is docked at.
			if( f.HasHangar() &&
				DockingPermission.CanDockAtFleet (f) &&
				f.GetID() != Player.GetDockFleetID() &&
				f.IsKnown() && f.IsJumpgate() == false )
				dest.Add (f);
		}
		// With no candidate the quest cannot be offered.
		if (dest.Count < 1)
			return false;

		Fleet ff = dest [UnityEngine.Random.Range(0, dest.Count)];
		destinationFleetID = ff.GetID();
		startFleetID = Player.GetDockFleetID ();
		ticket = GetTicketNumber ();
		// An empty ID means that optional fleet is unused; Activate, IsFinished and Cancel all
		// test for the empty string.
		newDestFleetID = "";
		piratesFleetID = "";

        // if we're not at war and rep is good, then we have a chance to have pirates intercept us
        // and a chance to have security get the ticket to save us easier
        if ((Nations.AreEnemy(eNation.player, eNation.syndicate) == false) && (Reputation.Get(GetNation()) > reputationLost))
        {
            // The bonus route needs more than two empty space locations; with two or fewer,
            // neither optional fleet is set. In the else branch (at war with the syndicate, or
            // security reputation at or below reputationLost) pirates appear half of the time and
            // there is no alternative destination.
            if (QuestHelper.FindEmptySpaceLocations().Count > 2)
            {
                // chance to get quest bonus
                newDestFleetID = "QPrisonerNewDest";
                piratesFleetID = "QPrisonerPirates";
            }
        } else
        {
            // pirates just act normally
            if (UnityEngine.Random.Range(0, 2) == 0)
                piratesFleetID = "QPrisonerPirates";
        }

        float dist = (FleetManager.GetFleetByID (Player.GetDockFleetID ()).GetPosition () - ff.GetPosition ()).magnitude;
		// Integer arithmetic. For example, a 3000-unit trip at reputation 10 gives 70 + 20 + 20 =
		// 110.
		goldReward = 70 + (int)(dist / 150f) + Reputation.Get (GetNation ()) * 2;
		// Zero means the bonus has not been offered yet; IsFinished uses this together with
		// newDestFleetID.
		addReward = 0;
				
		return true;
	}

	public void Activate() {
		// Only the pirates are spawned here; the alternative destination fleet is created later,
		// in IsFinished.
		if (piratesFleetID != "") {
			CreatePiratesFleet ();
		}
	}

	public string GetQuestLog() {
		Fleet dest = FleetManager.GetFleetByID (destinationFleetID);
		return Trl.GetFormat ("tQLog_Prisoner", (dest != null) ? dest.GetMyName () : "<error>");
	}

	readonly QuestFactory.QType qType = QuestFactory.QType.prisoner;
	/// <summary>
	/// Reputation taken away on the alternative route, and also the level that security reputation
	/// must exceed for that route to be offered.
	/// </summary>
	readonly int reputationLost = 20;
	int goldReward;

	string startFleetID;
	string destinationFleetID;
	string piratesFleetID;
	string ticket;

	string newDestFleetID;
	int addReward;

	void CreatePiratesFleet() {
		// The default star system is set to the current one while the fleet is added, then
		// restored, so the switch does not outlast the call.
		string originalDefStarSys = SpaceMap.GetDefaultStarSystem().id;

		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		eNation nat = Relations.GetRandomEnemyOf (eNation.player);
		// The pirates start hidden at the destination's space location and fly to the destination
		// fleet.
		string locationID = FleetManager.GetFleetByID (destinationFleetID).GetSpaceLocationID(false);
		Fleet f = QuestHelper.AddFleet (piratesFleetID, locationID, eFleetState.hidden, nat);
		QuestHelper.FillRandomFighters (f);
		f.FlyToFleet (destinationFleetID);

		SpaceMap.SetDefaultStarSystem (originalDefStarSys);
	}

	/// <summary>
	/// Gets the name shown in the bonus dialogue and places a syndicate carrier with one to three
	/// corvettes at a random empty location.
	/// </summary>
	void CreateNewDestFleet(string fname) {
		string originalDefStarSys = SpaceMap.GetDefaultStarSystem().id;

		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		List<SpaceLocation> locations = QuestHelper.FindEmptySpaceLocations ();
		eNation nat = Relations.GetRandomEnemyOf (eNation.player);
		string locationID = locations[UnityEngine.Random.Range(0, locations.Count)].id;
		Fleet f = QuestHelper.AddFleet (newDestFleetID, locationID, eFleetState.known, eNation.syndicate);
		f.AddShips (ShipsManager.GetCarrierID (), 1);
		f.AddShips (eShip.corvette, UnityEngine.Random.Range (1, 4));
		f.SetName (fname);

		SpaceMap.SetDefaultStarSystem (originalDefStarSys);
	}

	static string[] ticketNo = new string[] { "DRF-",  "AAC-", "OPA-", "HTW-", "X-ALA-" };

	public bool IsFinished ()
	{
		// Runs at most once: setting addReward below makes the condition false on later calls, and
		// after loading too, because addReward is saved.
		if (addReward == 0 && newDestFleetID != "") {
			Fleet pl = FleetManager.GetPlayerFleet ();
			if (pl == null)
				return false;

			string id = pl.GetID ();

			if (id != destinationFleetID && id != piratesFleetID)
				return false;

			// The bonus is three times the current reward; a reward of 110 becomes 330.
			addReward = GetReward () * 3;
			string name = RandomNames.GetShipName ();
			Dialogue.Show (
				Trl.GetFormat (
					"tD_QMessage_Prisoner",
					"<color=white>" + name + "</color>",
					"<color=#FFD33B>" + addReward.ToString () + "</color>",
					reputationLost.ToString (),
					Nations.GetName (GetNation ())));

			CreateNewDestFleet (name);

			return false;
		}

		if (piratesFleetID != "") {
			Fleet f = FleetManager.GetFleetByID (piratesFleetID);
			if (f != null)
				f.Hide ();	// prevent from replying to jump call

		}
		if (Player.IsInBase () == false)
			return false;

		string curID = Player.GetDockFleetID ();

		// This path ends the quest through FinishQuest2, which cancels it, so it still returns
		// false instead of reporting completion.
		if (newDestFleetID != "" && curID == newDestFleetID) {
			FinishQuest2 ();
			return false;
		}
		return curID == destinationFleetID; 
	}

	/// <summary>
	/// Pays the tripled bonus, removes reputationLost from security and reports the quest to
	/// CorporateStory as failed before cancelling it.
	/// </summary>
	void FinishQuest2 ()
	{
		Reputation.Add (GetNation (), -reputationLost);
		GoldManager.Add (addReward);
		CorporateStory.QuestFailed(
			this, 
			Trl.GetFormat("tD_QEndAlternative_Prisoner", 
				"<color=#FFD33B>" + addReward.ToString() + Trl.credits_letter2 + "</color>", 
				reputationLost.ToString(), 
				Reputation.Get (GetNation ()).ToString(),
				Nations.GetName (GetNation ())
			));

		Quest.Cancel ();
	}

	public void Cancel ()
	{
		if (piratesFleetID != "") {
			Fleet f = FleetManager.GetFleetByID (piratesFleetID);
			if( f != null)
				f.Delete ();
		}
		if (newDestFleetID != "") {
			Fleet f = FleetManager.GetFleetByID (newDestFleetID);
			if( f != null)
				f.Delete ();
		}

		FleetManager.Check ();
		CorporateStory.QuestCancel (this);
	}

	public eNation GetNation ()
	{
		return eNation.security;
	}

	public int GetReputation ()
	{
		return 2;
	}

	public void Close ()
	{
		Reputation.Add (GetNation (), GetReputation ());
		GoldManager.Add (GetReward ());
		CorporateStory.QuestEnd (
			this, 
			Trl.GetFormat("tD_QEnd_Prisoner", 
				"<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>", 
				GetReputation().ToString(), 
				Reputation.Get (GetNation ()).ToString(),
				Nations.GetName (GetNation ())
		));

	}

	public string GetTitle ()
	{
		Fleet dest = FleetManager.GetFleetByID (destinationFleetID);
		return (dest != null) ? Trl.GetFormat("tQTitle_Prisoner", dest.GetMyName ()) : "<error>";
	}

	public string GetDescription()
	{
		Fleet dest = FleetManager.GetFleetByID (destinationFleetID);
		return (dest != null) ? 
			Trl.GetFormat ("tQ_Prisoner", 
				"<color=white>" + dest.GetMyName() + "</color>", 
				ticket) : "<error>";
	}

	public bool IsFleetObjective (Fleet f)
	{
		// Once the bonus has been accepted, only the alternative destination is an objective;
		// before that, only the original destination is.
		if (newDestFleetID != "" && addReward > 0)
			return f.GetID () == newDestFleetID;
		return f.GetID () == destinationFleetID;
	}

	public bool CanJumpToFleet (Fleet f)
	{
		return true;
	}

	string GetTicketNumber ()
	{
		// Unity's integer Random.Range excludes its upper bound, so a number from 1100 to 3998
		// follows one of the five prefixes.
		return ticketNo [UnityEngine.Random.Range (0, ticketNo.Length)] + UnityEngine.Random.Range (1100, 3999).ToString ();
	}
}
