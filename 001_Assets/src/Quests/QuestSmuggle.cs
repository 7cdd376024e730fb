/*
 * Runs a smuggling quest for the syndicate. Generate picks a ware from medicines to weapons, a
 * per-unit reward and a cap on paid units, and Activate spawns a named carrier fleet at a random
 * empty location. IsFinished succeeds when the player is docked at that fleet holding at least one
 * unit of the ware; Close then clears cargo up to the cap and pays per unit. The fleet reference
 * is cached in destignationFleet, and when it is null, as after loading, it is looked up again by
 * ID before deletion.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestSmuggle : IQuest {
	public void LoadFromString (string s) {
		string[] ss = s.Split ('|', StringSplitOptions.None);
		goldReward = int.Parse (ss [1]);
		destinationFleetID = ss [2];
		cargo = (eWare)int.Parse (ss [3]);
		nation = (eNation)int.Parse (ss [4]);
		// A five-field string has no cap and keeps the default maxCargo of 3.
		if(ss.Length>5)
			maxCargo = int.Parse(ss[5]);
		destignationFleet = null;
	}

	public string GetSaveString() {
		return ((int)qType).ToString () + "|" +
			goldReward.ToString () + "|" +
			destinationFleetID + "|" +
			((int)cargo).ToString () + "|" +
			((int)nation).ToString () + "|" +
			maxCargo.ToString();
	}
		
	public int GetReward() {
		return Skills.GetModifiedQuestReward (goldReward);
	}

	public bool CanDoubleReward () {
		return false;
	}

	readonly QuestFactory.QType qType = QuestFactory.QType.smuggle;

	int goldReward;
	string destinationFleetID;
	eWare cargo;
	eNation nation;
	int maxCargo = 3;
	string fleetName = "Smuglers ship";

	Fleet destignationFleet;

	public bool Generate() {
		// Not offered while the player is at war with the syndicate, or when there are fewer than
		// two empty locations.
		if (Nations.AreEnemy (eNation.player, eNation.syndicate))
			return false;

		destignationFleet = null;

		if (QuestHelper.FindEmptySpaceLocations ().Count < 2)
			return false;

		fleetName = RandomNames.GetShipName ();
		nation = eNation.syndicate;
		// The ID includes the game time from Player.GetTime.
		destinationFleetID = "QSmugglersShip" + Player.GetTime ().ToString ();
		// The + 1 includes weapons, since Unity's integer Range excludes its upper bound.
		cargo = (eWare)UnityEngine.Random.Range ((int)eWare.medicines, (int)eWare.weapons + 1);

		int n = 13;
		// Integer division. For example, reputation 25 and price 50 give 30 + 2 + 65 = 97 per
		// unit.
		goldReward = 30 + Reputation.Get (GetNation ()) / 10 + n * Ware.GetPrice (cargo,0) / 10;

		// 3 to 6 units, plus one per 20 reputation.
		maxCargo = UnityEngine.Random.Range (3, 7) + Reputation.Get (GetNation ()) / 20;

		return true;
	}

	public void Activate() {
		string originalDefStarSys = SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		List<SpaceLocation> locations = QuestHelper.FindEmptySpaceLocations ();
		int index = UnityEngine.Random.Range (0, locations.Count);
		SpaceLocation sl = locations [index];
		locations.RemoveAt (index);

		Debug.Log ("Smuggle fleet at: " + sl.id);

		destignationFleet = QuestHelper.AddFleet (destinationFleetID, sl.id, eFleetState.known, nation);
		destignationFleet.AddShips (ShipsManager.GetCarrierID (), 1);
		destignationFleet.SetName (fleetName);

		SpaceMap.SetDefaultStarSystem (originalDefStarSys);
	}

	public string GetQuestLog() {
		Fleet f = FleetManager.GetFleetByID (destinationFleetID);
		return Trl.GetFormat ("tQLog_Smuggle", Ware.GetWareName (cargo), (f != null) ? f.GetMyName () : "");
	}

	public bool IsFinished ()
	{
		if (Player.IsInBase () == false)	// must dock at fleet with that ID
			return false;

		if (QuestHelper.GetCargoCount (cargo) < 1)
			return false;

		return Player.GetDockFleetID () == destinationFleetID;
	}

	public void Cancel ()
	{
		if (destignationFleet == null) {
			destignationFleet = FleetManager.GetFleetByID (destinationFleetID);
		}
		if (destignationFleet != null)
			destignationFleet.Delete ();
		CorporateStory.QuestCancel (this);
	}

	public void Close ()
	{
		Reputation.Add (nation, GetReputation ());

		int n = QuestHelper.GetCargoCount (cargo);
		// Pays only for units up to the cap; for example, a reward of 97, 8 units held and a cap
		// of 5 pay 485.
		n = Mathf.Min (maxCargo, n);
		QuestHelper.ClearCargo (cargo, maxCargo);
		GoldManager.Add (GetReward () * n);
		CorporateStory.QuestEnd (
			this, 
			Trl.GetFormat("tD_QEnd_Smuggle", 
				"<color=#FFD33B>" + (GetReward() * n).ToString() + Trl.credits_letter2 + "</color>", 
				GetReputation().ToString(),
				Reputation.Get (GetNation ()).ToString(),
				Nations.GetName (GetNation ())
		));

		if (destignationFleet == null) {
			destignationFleet = FleetManager.GetFleetByID (destinationFleetID);
		}
		if (destignationFleet != null)
			destignationFleet.Delete ();
	}

	public string GetTitle ()
	{
		return Trl.GetFormat ("tQTitle_Smuggle", Ware.GetWareName (cargo));
	}

	public string GetDescription()
	{
		string myFleetName = "XX";

		Fleet f = FleetManager.GetFleetByID (destinationFleetID);
		if (f != null) {
			myFleetName = f.GetMyName ();
		} else {
			// Falls back to the generated name when the fleet does not exist, for example before
			// Activate.
			myFleetName = fleetName;
		}

		return Trl.GetFormat("tQ_Smuggle", 
			Ware.GetWareName(cargo), 
			myFleetName,
			"<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter + "</color>",
			"<color=white>" + maxCargo.ToString() + "</color>");
	}

	public bool IsFleetObjective (Fleet f)
	{
		return f.GetID () == destinationFleetID;
	}

	public bool CanJumpToFleet (Fleet f)
	{
		return true;
	}

	public eNation GetNation ()
	{
		return nation;
	}

	public int GetReputation ()
	{
		return 1;
	}
}
