/*
 * Runs a quest around a spawned passenger ship travelling between two stations; fleetsID holds the
 * ship, its escort, the start station and the destination station, in that order. Generate needs
 * an enemy of the player and two stations from QuestHelper. Activate spawns the ship and a fighter
 * escort at the start station's location; the ship flies to the destination and the escort follows
 * the ship. IsFinished fails the quest if the living ship comes within 2 units of its destination
 * fleet, keeps the escort hidden while it lives, and succeeds once the escort is dead or gone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class QuestRansom : IQuest {
	public int GetReward() {
		return Skills.GetModifiedQuestReward (goldReward);
	}

	public bool CanDoubleReward () {
		return true;
	}

	public void LoadFromString (string s) {
		string[] ss = s.Split ('|', StringSplitOptions.None);
		goldReward = System.Int32.Parse (ss [1]);
		nation = (eNation)int.Parse (ss [2]);
		fleetNameSaved = ss [3];

		// Fields from index 4 onward are fleetsID in saved order, so positions 0 to 3 keep their
		// meaning after loading.
		int count = ss.Length - 4;
		fleetsID = new List<string> (count);
		for (int i = 0; i < count; i++) {
			fleetsID.Add (ss [i + 4]);
		}
	}

	public string GetSaveString() {
		string s = ((int)qType).ToString () + "|" +
		           goldReward.ToString () + "|" +
		           ((int)nation).ToString () + "|" +
				fleetNameSaved;

		foreach (string p in fleetsID) {
			s += ("|" + p);
		}

		return s;
	}

	public bool Generate() {
		if (Relations.HasEnemy(eNation.player)==false)
			return false;

		fleetsID = new  List<string>();
		fleetsID.Add("QRansom_ship_" + UnityEngine.Random.Range(0, 2000).ToString());
		fleetsID.Add("QRansom_escort_" + UnityEngine.Random.Range(0, 2000).ToString());

		// Get2RandomStations fills both IDs through ref; if it fails, the quest is not offered.
		if( QuestHelper.Get2RandomStations(ref startFleetID, ref destignationFleetID) == false )
			return false;

		fleetsID.Add(startFleetID);
		fleetsID.Add(destignationFleetID);

		nation = eNation.syndicate;

		// 130 to 199 (upper bound excluded) plus syndicate reputation.
		goldReward = UnityEngine.Random.Range(130, 200) + Reputation.Get(GetNation());
		fleetNameSaved = RandomNames.GetShipName ();

		return true;
	}

	public void Activate() {
		List<SpaceLocation> locations = QuestHelper.FindEmptySpaceLocations ();
		eNation nat = Relations.GetRandomEnemyOf (eNation.player);

		string originalDefStarSys = SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		string locID = FleetManager.GetFleetByID (startFleetID).GetSpaceLocationID (false);
		Fleet f = QuestHelper.AddFleet (fleetsID [0], locID, eFleetState.known, nat);
		f.AddShips (ShipsManager.GetPassengerShipID(), 1);
		// The ship takes the nation of the fleet the player is docked at, replacing the nation
		// given to AddFleet.
		f.SetNation(FleetManager.GetFleetByID(Player.GetDockFleetID()).GetNation());
		f.FlyToFleet(destignationFleetID);
		f.SetName (fleetNameSaved);
		f.Move (4f);

		f = QuestHelper.AddFleet (fleetsID [1], locID, eFleetState.known, nat);
		QuestHelper.FillRandomFighters (f);
		// The escort gets one round of fighters and, half of the time, a second.
		if (UnityEngine.Random.Range (0, 2) > 0) {
			QuestHelper.FillRandomFighters (f);
		}

		// The escort follows the ship by its ID, fleetsID[0].
		f.FlyToFleet (fleetsID [0]);
		f.Move (4f);

		SpaceMap.SetDefaultStarSystem (originalDefStarSys);
	}

	public string GetQuestLog() {
		Fleet f = FleetManager.GetFleetByID (fleetsID [3]);
		string name = "X";
		if (f != null) {
			name = f.GetMyName ();
		}
		Debug.Log (f);
		return Trl.GetFormat ("tQLog_Ransom", fleetNameSaved, name);
	}

	public bool IsFinished ()
	{
		Fleet f = FleetManager.GetFleetByID (fleetsID [0]);
		// QuestFailed both detects and carries out the failure, so a true result ends the check
		// here.
		if (f != null && QuestFailed (f)) {
			return false;
		}

		f = FleetManager.GetFleetByID (fleetsID [1]);
		if (f != null && f.IsAlive ()) {
			// player s not allowed to kill yet...
			f.Hide();
			FleetManager.UpdateFleetsAfterBattle ();
			return false;
		}

		return true;
	}

	bool QuestFailed( Fleet f)	// true when the quest is failed
	{
		// A dead ship, or one whose destination fleet is missing, cannot fail the quest.
		if (f.IsAlive () == false)
			return false;

		Fleet op = FleetManager.GetFleetByID (f.GetDestFleetID ());
		if (op == null)
			return false;

		// Failure triggers only within 2 units of the destination fleet; it costs 7 syndicate
		// reputation, matching the "7" passed to the text below.
		if (f.DistanceTo (op.GetPosition ()) > 2f)
			return false;

		// quest failed
		Reputation.Add (nation, -7);

		CorporateStory.QuestFailed(
			this, 
			Trl.GetFormat("tD_QFail_Ransom", 
				"7",
				Reputation.Get (GetNation()).ToString(),
				Nations.GetName (GetNation ())
			));

		Quest.Cancel ();
		return true;
	}

	public void Cancel ()
	{
		// Only the ship and the escort are deleted; entries 2 and 3 are the stations from Generate
		// and stay in place.
		Fleet f = FleetManager.GetFleetByID (fleetsID [0]);
		if (f != null)
			f.Delete ();
		f = FleetManager.GetFleetByID (fleetsID [1]);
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
			Trl.GetFormat("tD_QEnd_Ransom", 
				"<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>", 
				GetReputation().ToString(), 
				Reputation.Get (GetNation ()).ToString(),
				Nations.GetName (GetNation ())
		));
	}

	public string GetTitle ()
	{
		return Trl.Get ("tQTitle_Ransom");
	}

	public bool IsFleetObjective (Fleet f)
	{
		string id = f.GetID ();
		// Only the passenger ship counts as an objective.
		if ((fleetsID != null) && (fleetsID [0] == id))
			return true;
		return false;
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
		string name = "Y";
		string name2 = "Z";

		// "Y" and "Z" are shown when a station fleet is not found.
		Fleet f = FleetManager.GetFleetByID (fleetsID [2]);
		if (f != null)
			name = f.GetMyName ();

		f = FleetManager.GetFleetByID (fleetsID [3]);
		if (f != null)
			name2 = f.GetMyName ();

		return Trl.GetFormat ("tQ_Ransom",
			"<color=white>" + fleetNameSaved + "</color>", name, name2);
	}

	readonly QuestFactory.QType qType = QuestFactory.QType.ransom;
	int goldReward;
	List<string> fleetsID;
	eNation nation;
	string startFleetID;
	string destignationFleetID;

	string fleetNameSaved;
}
