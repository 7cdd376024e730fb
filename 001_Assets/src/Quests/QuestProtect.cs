/*
 * Runs a defence quest for the security nation. Generate needs an enemy of the player and a docked
 * fleet that is not the player's, picks two to four attacker IDs and prices the reward per
 * attacker. Activate spawns each attacker at its own empty location and sends it at the fleet the
 * player was docked at during generation. IsFinished reports success once no attacker is alive,
 * the reputation gained equals the attacker count, and the attacker IDs fill the end of the save
 * string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuestProtect : IQuest {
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

		// Every field after index 3 is an attacker ID. The loop reads them from last to first, so
		// a saved QPrFl_0|QPrFl_1|QPrFl_2 loads as QPrFl_2, QPrFl_1, QPrFl_0; nothing here depends
		// on that order.
		int c = ss.Length - 4;
		fleetsID = new List<string> (c);
		while (c-- > 0) {
			fleetsID.Add (ss [c + 4]);
		}
	}

	public string GetSaveString() {
		string s = ((int)qType).ToString () + "|" +
			goldReward.ToString () + "|" +
			((int)nation).ToString () + "|" +
			protectFleetID;

		foreach (string p in fleetsID) {
			s += ("|" + p);
		}

		return s;
	}

	public bool Generate() {
		if (!Relations.HasEnemy (eNation.player))
			return false;

		Fleet f = FleetManager.GetFleetByID (Player.GetDockFleetID ());
		if( f == null || f.GetNation() == eNation.player  )
			return false;

		// Unity's integer Range excludes 5, giving 2 to 4 attackers. Enough empty locations are
		// needed for one per attacker, because Activate removes each location it uses.
		int count = UnityEngine.Random.Range (2, 5);

		if (QuestHelper.FindEmptySpaceLocations ().Count < count)
			return false;

		fleetsID = new List<string> (count);
		for (int i = 0; i < count; i++) {
			fleetsID.Add ("QPrFl_" + i);
		}

		nation = eNation.security;
		// For example, 3 attackers at reputation 10 give 3*240 + 3*10 = 750.
		goldReward = count * 240 + count * Reputation.Get (GetNation ());
		protectFleetID = Player.GetDockFleetID ();

		return true;
	}

	public void Activate() {
		List<SpaceLocation> locations = QuestHelper.FindEmptySpaceLocations ();
		eNation nat = Relations.GetRandomEnemyOf (eNation.player);

		string originalDefStarSys = SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		foreach (string n in fleetsID) {
			// Removing the chosen location keeps two attackers from sharing a spot.
			int index = UnityEngine.Random.Range (0, locations.Count);
			SpaceLocation sl = locations [index];
			locations.RemoveAt (index);
			Fleet f = QuestHelper.AddFleet (n, sl.id, eFleetState.known, nat);
			// Each attacker gets two rounds of fighters, and a one-in-three corvette once the
			// skill level is above 5.
			QuestHelper.FillRandomFighters (f);
			QuestHelper.FillRandomFighters (f);
			if (Skills.GetLevel () > 5 && UnityEngine.Random.Range (0, 3) == 0) {
				// rare corvette
				f.AddShips (eShip.corvette, 1);
			}
			f.FlyToFleet (protectFleetID);
		}

		SpaceMap.SetDefaultStarSystem (originalDefStarSys);
	}

	public string GetQuestLog() {
		Fleet f = FleetManager.GetFleetByID (protectFleetID);
		return Trl.GetFormat ("tQLog_Protect", (f != null) ? f.GetMyName () : "<error>" );
	}

	readonly QuestFactory.QType qType = QuestFactory.QType.protect;

	int goldReward;
	List<string> fleetsID;
	string protectFleetID;
	eNation nation;

	public bool IsFinished ()
	{
		// IDs with no fleet are skipped, so a missing attacker counts as defeated, as does an
		// empty list.
		foreach (string n in fleetsID) {
			Fleet f = FleetManager.GetFleetByID (n);
			if (f == null)	// ? should not happen
				continue;
			if (f.IsAlive ())
				return false;
		}
		return true;
	}

	public void Cancel ()
	{
		foreach (string n in fleetsID) {
			Fleet f = FleetManager.GetFleetByID (n);
			if (f != null)
				f.Delete ();
		}
		FleetManager.Check ();
		CorporateStory.QuestCancel (this);
	}

	public void Close ()
	{
		Reputation.Add (nation, GetReputation ());
		GoldManager.Add (GetReward ());
		CorporateStory.QuestEnd (
			this, 
			Trl.GetFormat("tD_QEnd_Protect", 
				"<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>", 
				GetReputation().ToString(), 
				Reputation.Get (GetNation ()).ToString(), 
				Nations.GetName (GetNation ())
		));
	}

	public string GetTitle ()
	{
		Fleet f = FleetManager.GetFleetByID (protectFleetID);
		return Trl.GetFormat ("tQTitle_Protect", (f != null) ? f.GetMyName () : "<error>");
	}

	public bool IsFleetObjective (Fleet f)
	{
		foreach (string n in fleetsID) {
			if (n == f.GetID ())
				return true;
		}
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
		return fleetsID.Count;
	}

	public string GetDescription()
	{
		int cnt = fleetsID.Count;
		Fleet f = FleetManager.GetFleetByID (protectFleetID);

		return Trl.GetFormat ("tQ_Protect", 
			"<color=white>" + (f != null ? f.GetMyName() : "<error>") + "</color>",
			cnt.ToString());
	}
}
