/*
 * Runs a quest in which a transport convoy flies from one random station to another while 1 to 4
 * enemy fighter fleets chase it. Generate picks the two stations, the attacker count, a convoy ID
 * and name, and the reward. Activate spawns the convoy at the start station with the nation of the
 * fleet the player is docked at, then sends every attacker toward it. IsFinished succeeds when the
 * convoy reaches its destination or when all attackers are gone, and QuestFailed can end the quest
 * first. Close pays out and then calls Cancel, which deletes the convoy and the attackers.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestEscort : IQuest {
	readonly QuestFactory.QType qType = QuestFactory.QType.escort;
	List<string> fleetsID;
	string protectFleetID;
	string startFleetID;
	string destignationFleetID;

	int goldReward;
	eNation nation;

	string fleetNameSaved;

	public int GetReward() {
		return Skills.GetModifiedQuestReward(goldReward);
	}
	public bool CanDoubleReward() {
		return true;
	}

	/// <summary>
	/// Fields 0 to 5 are type, reward, nation, convoy ID, destination ID and convoy name; the rest
	/// are attacker IDs, read back in reverse order. The start station ID is not in the string, so
	/// only Generate sets it.
	/// </summary>
	public void LoadFromString(string s) {
		string[] d = s.Split('|');
		goldReward = int.Parse(d[1]);
		nation = (eNation)int.Parse(d[2]);
		protectFleetID = d[3];
		destignationFleetID = d[4];
		fleetNameSaved=d[5];
		int i = d.Length - 6;
		fleetsID = new List<string>(i);
		while(i-- > 0) {
			fleetsID.Add(d[i + 6]);
		}
	}
	public string GetSaveString() {
		string s = ((int)qType).ToString() + '|' + goldReward.ToString() + '|' + ((int)nation).ToString() + '|' + protectFleetID + '|' + destignationFleetID + '|' +fleetNameSaved;
		foreach(string id in fleetsID) {
			s += '|' + id;
		}
		return s;
	}

	public bool Generate() {
		if(!Relations.HasEnemy(eNation.player)) {
			return false;
		}

		List<SpaceLocation> empty = QuestHelper.FindEmptySpaceLocations();
		// This draws 1 to 4 attackers, and each one needs a separate free location in Activate.
		int c = Random.Range(1, 5);
		if(empty.Count < c) {
			return false;
		}

		// Fails when fewer than two candidate stations exist or the chosen pair is closer than
		// 1500 units.
		if(!QuestHelper.Get2RandomStations(ref startFleetID, ref destignationFleetID)) {
			return false;
		}
		fleetsID = new List<string>(c);

		for(int i = 0; i < c; i++) {
			fleetsID.Add("QPrFl_" + i);
		}
		// Example: 3 attackers and transport reputation 20 give 50 + 420 + 20 = 490, before the
		// skill modifier.
		goldReward = 50 + c * 140 + Reputation.Get(eNation.transport);
		protectFleetID = "qEscortFL" + Random.Range(0, 2000);
		nation = eNation.transport;

		fleetNameSaved = RandomNames.GetShipName(-1);

		return true;
	}
	public void Activate() {
		List<SpaceLocation> empty = QuestHelper.FindEmptySpaceLocations();

		eNation n=Relations.GetRandomEnemyOf(eNation.player);
		string oldSys1=SpaceMap.GetDefaultStarSystem().id;

		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		// The player's dock fleet must exist when Activate runs, because its nation is read here
		// without a null check.
		eNation tnat= FleetManager.GetFleetByID(Player.GetDockFleetID()).GetNation();

		Fleet f = QuestHelper.AddFleet(protectFleetID, 
			FleetManager.GetFleetByID(startFleetID).GetSpaceLocationID(false), eFleetState.known,tnat);
		// The convoy gets 1 to 4 transporters, drawn independently of the attacker count.
		int c=Random.Range(1,5);
		while(c-- > 0) {
			f.AddShips(ShipsManager.GetTransporterID(), 1);
		}
		f.FlyToFleet(destignationFleetID);
		f.SetName(fleetNameSaved);
		f.Move(5f);

		foreach(string fid in fleetsID) {
			int r = Random.Range(0, empty.Count);
			SpaceLocation loc = empty[r];
			empty.RemoveAt(r);
			f = QuestHelper.AddFleet(fid, loc.id, eFleetState.known, n);

			// Each attacker gets one or two fighter batches and is ordered to fly toward the
			// convoy.
			c=Random.Range(1,3);
			while(c-- > 0)
				QuestHelper.FillRandomFighters(f);

			f.FlyToFleet(protectFleetID);

		}

		SpaceMap.SetDefaultStarSystem(oldSys1);
	}
	public string GetQuestLog() {
		string destName = "";
		string escortName = "";
		Fleet fe = FleetManager.GetFleetByID(protectFleetID);
		if(fe!=null)
			escortName=fe.GetMyName();

		Fleet fd = FleetManager.GetFleetByID(destignationFleetID);
		if(fd!=null)
			destName=fd.GetMyName();

		return Trl.GetFormat("tQLog_Escort", escortName, destName);
	}

	public bool IsFinished() {
		Fleet protectFleet = FleetManager.GetFleetByID(protectFleetID);

		// A missing convoy keeps the quest open rather than completing it.
		if(protectFleet==null)
			return false;


		// QuestFailed may itself fail and cancel the quest, so it runs before any success test.
		if(protectFleet != null && QuestFailed(protectFleet)) {
			return false;
		}

		// Arrival is tested against the destination the convoy currently reports, within
		// Fleet.mergeFleetDistance. If the convoy is spawned in the player's location, a living
		// attacker that is also spawned there still blocks completion.
		Fleet dest = FleetManager.GetFleetByID(protectFleet.GetDestFleetID());
		if(dest != null && protectFleet != null && protectFleet.DistanceTo(dest.GetPosition()) < Fleet.mergeFleetDistance) { //doleciala
			if(protectFleet.IsSpawnedInCurrentLocation()) {
				foreach(string fid in fleetsID) {
					Fleet f = FleetManager.GetFleetByID(fid);
					if(f != null && f.IsAlive() && f.IsSpawnedInCurrentLocation()) {
						return false;
					}
				}
			}
			return true;
		}
		// Before arrival, the quest also completes once every attacker is dead or gone.
		foreach(string fid in fleetsID) {
			Fleet f = FleetManager.GetFleetByID(fid);
			if(f != null && f.IsAlive()) {
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Failure is only detected while the convoy is not spawned in the current location. Then any
	/// living attacker within merge distance of it fails the quest.
	/// </summary>
	bool QuestFailed(Fleet fp) {
		if(fp.IsSpawnedInCurrentLocation()) {
			return false;
		}

		foreach(string fid in fleetsID) {
			Fleet f = FleetManager.GetFleetByID(fid);
			if(f != null && f.IsAlive() && (fp.DistanceTo(f.GetPosition()) < Fleet.mergeFleetDistance)) {
				FailQuest(fp.GetMyName());
				return true;
			}
		}
		return false;
	}


	/// <summary>
	/// Takes 6 reputation from the quest's nation; the "6" passed to the message must match that
	/// amount. Quest.Cancel then ends the current quest.
	/// </summary>
	void FailQuest(string fleetName) {
		Reputation.Add(nation, -6);

		CorporateStory.QuestFailed(this, Trl.GetFormat("tD_QFail_Escort",
			"<color=white>" + fleetName + "</color>",
			"6",
			Reputation.Get(GetNation()).ToString(),
			Nations.GetName(GetNation())));
		Quest.Cancel();
	}
	public void Cancel() {
		Fleet f = FleetManager.GetFleetByID(protectFleetID);
		if(f != null) {
			f.Delete();
		}

		foreach(string fid in fleetsID) {
			f = FleetManager.GetFleetByID(fid);
			if(f != null) {
				f.Delete();
			}
		}
		FleetManager.Check();
		CorporateStory.QuestCancel(this);
	}

	/// <summary>
	/// Returns the living attacker nearest to the convoy, and the later one in the list when
	/// distances tie. It returns null when the convoy is missing or no attacker is alive.
	/// QuestMapPath uses the result to aim its map path.
	/// </summary>
	public Fleet GetMostDangerousFleet() {
		Fleet protectFleet = FleetManager.GetFleetByID(protectFleetID);
		if(protectFleet == null) return null;
		float d = 1000000;
		Fleet nearest = null;
		foreach(string fid in fleetsID) {
			Fleet f = FleetManager.GetFleetByID(fid);
			if(f != null && f.IsAlive()) {
				float dist = protectFleet.DistanceTo(f.GetPosition());
				if(dist <= d) {
					d = dist;
					nearest = f;
				}
			}
		}
		return nearest;
	}

	public void Close() {
		Reputation.Add(nation, GetReputation());
		GoldManager.Add(GetReward());
		CorporateStory.QuestEnd(this, Trl.GetFormat("tD_QEnd_Escort",
			"<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>",
			GetReputation().ToString(),
			Reputation.Get(GetNation()).ToString(),
			Nations.GetName(GetNation())));
		// Cancel runs after the payout, so it removes the remaining quest fleets and also reports
		// a cancel to CorporateStory after QuestEnd.
		Cancel();
	}

	public string GetTitle() {
		string s = "";

		Fleet f = FleetManager.GetFleetByID(protectFleetID);
		if(f!=null) {
			s=f.GetMyName();
		}

		return Trl.GetFormat("tQTitle_Escort", s);
	}

	public bool IsFleetObjective(Fleet f) {
		foreach(string id in fleetsID) {
			if(id == f.GetID()) return true;
		}
		return false;
	}
	public bool CanJumpToFleet(Fleet f) {
		return true;
	}
	public eNation GetNation() {
		return nation;
	}
	/// <summary>
	/// Reputation equals the attacker count, from 1 to 4.
	/// </summary>
	public int GetReputation() {
		return fleetsID.Count;
	}
	public string GetDescription() {
		int c = fleetsID.Count;
		Debug.Log(fleetNameSaved);

		Fleet f = FleetManager.GetFleetByID(destignationFleetID);
		string d = "";
		if(f!=null) {
			d=f.GetMyName();
		}

		// A single attacker uses the singular text; more than one uses the plural text with the
		// count as a third argument.
		if(c == 1) {
			return Trl.GetFormat("tQ_Escort", "<color=white>" + fleetNameSaved + "</color>", d);
		} else {
			return Trl.GetFormat("tQ_Escort_many", "<color=white>" + fleetNameSaved + "</color>", d, c.ToString());
		}
	}

}
