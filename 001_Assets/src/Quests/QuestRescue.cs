/*
 * Runs a rescue quest for the security nation. Generate picks a ship type from 1 to 3, a name
 * index and a reward. Activate places the ship to protect and a hidden attacker fleet at the same
 * empty location. IsFinished fails the quest as soon as the player fleet's ID is none of the
 * start, attacker or protected IDs, and succeeds once the attacker is dead or missing. The type
 * selects both the ship added and the text keys, and nameID lets RandomNames rebuild the ship's
 * name after loading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class QuestRescue : IQuest {
	public int GetReward() {
		return Skills.GetModifiedQuestReward (goldReward);
	}

	public bool CanDoubleReward () {
		return true;
	}

	public void LoadFromString (string s) {
		string[] ss = s.Split ('|', StringSplitOptions.None);
		goldReward = int.Parse (ss [1]);
		nation = (eNation)int.Parse (ss [2]);

		protectFleetID = ss [3];
		fleetID = ss [4];
		startFleetID = ss [5];
		type = int.Parse (ss [6]);
		nameID = int.Parse (ss [7]);
	}

	public string GetSaveString() {
		return ((int)qType).ToString () + "|" +
			goldReward.ToString () + "|" +
			((int)nation).ToString () + "|" +
			protectFleetID + "|" +
			fleetID + "|" +
			startFleetID + "|" +
			type.ToString() + "|" +
			nameID.ToString();
	}

	public bool Generate() {
		// Range(0, 3) yields 0 to 2, so type is 1 to 3. Type, nation and nameID are set before the
		// checks, so they change even when Generate returns false.
		type = 1 + UnityEngine.Random.Range (0, 3);
		nation = eNation.security;
		nameID = RandomNames.GetRandomShipIndex ();

		if (Relations.HasEnemy (eNation.player) == false)
			return false;

		if (QuestHelper.FindEmptySpaceLocations ().Count < 1)
			return false;

		startFleetID = Player.GetDockFleetID ();

		fleetID = "QRescueFl_atacker";
		// For example, type 2 at reputation 15 gives 200 + 20 + 15 = 235.
		goldReward = 200 + type * 10 + Reputation.Get (GetNation ());

		protectFleetID = "qRescueFL" + UnityEngine.Random.Range (0, 2000).ToString ();

		return true;
	}

	public void Activate() {
		List<SpaceLocation> locations = QuestHelper.FindEmptySpaceLocations ();
		eNation nat = Relations.GetRandomEnemyOf (eNation.player);

		string originalDefStarSys = SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		int index = UnityEngine.Random.Range (0, locations.Count);
		SpaceLocation sl = locations [index];
		// The protected ship takes the nation of the fleet the player is docked at.
		Fleet f = QuestHelper.AddFleet (protectFleetID, sl.id, eFleetState.known, FleetManager.GetFleetByID(Player.GetDockFleetID()).GetNation ());
		if (type == 3) {
			// fuel
			f.AddShips (ShipsManager.GetFuelShipID(), 1);
		} else if( type == 2) {
			//transporter
			f.AddShips (ShipsManager.GetTransporterID(), 1);
		} else {
			// passenger ship
			f.AddShips (ShipsManager.GetPassengerShipID(), 1);
		}

		f.SetName (RandomNames.GetShipName (nameID));
		f = QuestHelper.AddFleet (fleetID, sl.id, eFleetState.hidden, nat);

		// Range(1, 3) gives the attacker one or two rounds of fighters.
		int i = UnityEngine.Random.Range (1, 3);
		while (i-- > 0) {
			QuestHelper.FillRandomFighters (f);
		}

		SpaceMap.SetDefaultStarSystem (originalDefStarSys);
	}

	public string GetQuestLog() {
		// The key carries the type, so type 2 reads tQLog_Rescue_2.
		return Trl.GetFormat ("tQLog_Rescue_" + type.ToString(), RandomNames.GetShipName(nameID));
	}

	readonly QuestFactory.QType qType = QuestFactory.QType.rescue;

	string fleetID;
	string protectFleetID;
	string startFleetID;

	int goldReward;
	int type;	// 1=passengers, 2=freighter, 3=tanker
	int nameID;

	eNation nation;

	public bool IsFinished ()
	{
		// we fail if we fly away from the three fleets (startFleetID, fleetID, protectFleetID)
		// we win if there are no more enemies

		Fleet pl = FleetManager.GetPlayerFleet();
		if (pl == null)
			return false;

		string id = pl.GetID ();
		// Any other player fleet ID fails the quest; FailQuest cancels it, so false is returned
		// rather than completion.
		if (id != fleetID && id != protectFleetID && id != startFleetID) {
			FailQuest();
			return false;
		}

		Fleet f = FleetManager.GetFleetByID (fleetID);
		if (f != null && f.IsAlive())
			return false;

		return true;
	}

	void FailQuest()
	{
		// Costs 7 reputation, the same number shown in the failure text.
		Reputation.Add (nation, -7);
		CorporateStory.QuestFailed (
			this, 
			Trl.GetFormat ("tD_QFail_Rescue", 
				"<color=white>" + RandomNames.GetShipName(nameID) + "</color>",
				"7",
				Reputation.Get (GetNation ()).ToString(),
				Nations.GetName (GetNation ())));

		Quest.Cancel ();
			
	}

	public void Cancel ()
	{
		Fleet f = FleetManager.GetFleetByID (protectFleetID);
		if (f != null)
			f.Delete ();
		f = FleetManager.GetFleetByID (fleetID);
		if (f != null)
			f.Delete ();

		FleetManager.Check ();
		CorporateStory.QuestCancel (this);
	}

	public void Close ()
	{
		Reputation.Add (nation, GetReputation ());
		GoldManager.Add (GetReward ());
		CorporateStory.QuestEnd (
			this, 
			Trl.GetFormat("tD_QEnd_Rescue", 
				"<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>", 
				GetReputation().ToString(), 
				Reputation.Get (GetNation ()).ToString(),
				Nations.GetName (GetNation ()),
				"<color=white>" + RandomNames.GetShipName(nameID) + "</color>"
		));

		// Reuses Cancel after paying out, so both quest fleets are deleted.
		Cancel ();
	}

	public string GetTitle ()
	{
		return Trl.Get ("tQTitle_Rescue_" + type.ToString());
	}

	public bool IsFleetObjective (Fleet f)
	{
		return protectFleetID == f.GetID ();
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

	public string GetDescription()
	{
		return Trl.GetFormat ("tQ_Rescue_"+type.ToString(), "<color=white>" + RandomNames.GetShipName (nameID) + "</color>");
	}
}
