/*
 * Runs a quest in which the player must destroy one or more enemy fleets placed in free locations
 * of the current star system. Generate picks a variant `ver` from 1 to 4, the number of fleets and
 * the gold reward, and lists the fleet IDs. LoadFromString and GetSaveString carry those values
 * through a pipe-separated string, and Activate later spawns the fleets under the listed IDs.
 * IsFinished, IsFleetObjective and Cancel find the fleets again by those IDs, so the ID list is
 * the quest's only link to its fleets.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestEliminate : IQuest {
	readonly QuestFactory.QType qType = QuestFactory.QType.eliminate;
	List<string> fleetsID;
	int ver;

	int goldReward;
	eNation nation;

	public int GetReward() {
		return Skills.GetModifiedQuestReward(goldReward);
	}
	public bool CanDoubleReward() {
		return true;
	}

	public void LoadFromString(string s) {
		string[] d = s.Split('|');
		goldReward = int.Parse(d[1]);
		nation = (eNation)int.Parse(d[2]);
		ver = int.Parse(d[3]);
		// Fields 0 to 3 are type, reward, nation and variant, and every later field is a fleet ID.
		// The countdown loop adds them last-first, so "t|r|n|v|A|B" loads as [B, A] and each
		// save/load round trip flips the order; callers here only test membership.
		int i = d.Length - 4;
		fleetsID = new List<string>(i);
		while(i-- > 0) {
			fleetsID.Add(d[i + 4]);
		}
	}
	public string GetSaveString() {
		string s = ((int)qType).ToString() + '|' + goldReward.ToString() + '|' + ((int)nation).ToString() + '|' + ver.ToString();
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
		// Integer Random.Range excludes its upper bound, so `ver` is 1 to 4. Only variant 3 draws
		// 2 to 4 fleets; the other variants use exactly one.
		ver=Random.Range(1,5);

		int c=1;
		if(ver==3) {
			c=Random.Range(2,5);
		}

		// Each fleet needs its own free location, so generation fails instead of spawning fewer
		// fleets.
		if(empty.Count<c) {
			return false;
		}
		fleetsID=new List<string>(c);

		for(int i = 0; i < c; i++) {
			fleetsID.Add("QElFl_" + i);
		}

		// Example: variant 3 with three fleets and security reputation 10 gives 3*290 + 3*2*10 =
		// 930. Variant 2 with reputation 10 gives 290 + 160 + 20 = 470, before GetReward applies
		// the skill modifier.
		goldReward=c*290;
		if(ver==2) {
			goldReward+=160;
		}
		if(ver==4) {
			goldReward+=200;
		}
		goldReward+=c*2*Reputation.Get(eNation.security);

		nation=eNation.security;
		return true;
	}
	public void Activate() {
		List<SpaceLocation> empty = QuestHelper.FindEmptySpaceLocations();
		eNation n=Relations.GetRandomEnemyOf(eNation.player);


		// The default star system is pointed at the current one while fleets are created, and
		// restored after the loop.
		string oldSys1=SpaceMap.GetDefaultStarSystem().id;

		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);
		foreach(string fid in fleetsID) {


			// Each picked location is removed from the list, so no two fleets share a spot.
			int r=Random.Range(0, empty.Count);
			SpaceLocation loc = empty[r];
			empty.RemoveAt(r);
			Fleet f = QuestHelper.AddFleet(fid, loc.id, eFleetState.known, n);

			if(ver==2) {
				f.AddShips(Random.Range(0,3)==0 ? eShip.hellion : eShip.lancelot, 1);

			}

			if(ver==4) {
				f.AddShips(ShipsManager.GetLightMilitaryShipID(), 1);

			}


			if(ver==3) {
				if(Random.Range(0,3)==0) {
					f.AddShips(eShip.corvette,1);
				}
			}

			// Two calls add two separate random fighter batches on top of any extra ship added for
			// the variant.
			QuestHelper.FillRandomFighters(f);
			QuestHelper.FillRandomFighters(f);
		}
		SpaceMap.SetDefaultStarSystem(oldSys1);
	}
	public string GetQuestLog() {
		return Trl.Get("tQLog_Eliminate_"+ver);
	}

	/// <summary>
	/// A fleet that FleetManager no longer knows counts as eliminated, the same as a dead one.
	/// </summary>
	public bool IsFinished() {
		foreach(string fid in fleetsID) {
			Fleet f = FleetManager.GetFleetByID(fid);
			if(f != null && f.IsAlive()) {
				return false;
			}
		}
		return true;
	}

	public void Cancel() {
		foreach(string fid in fleetsID) {
			Fleet f = FleetManager.GetFleetByID(fid);
			if(f != null) {
				f.Delete();
			}
		}
		FleetManager.Check();
		CorporateStory.QuestCancel(this);
	}

	public void Close() {
		Reputation.Add(nation, GetReputation());
		GoldManager.Add(GetReward());
		CorporateStory.QuestEnd(this, Trl.GetFormat("tD_QEnd_Eliminate",
			"<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>",
			GetReputation().ToString(),
			Reputation.Get(GetNation()).ToString(),
			Nations.GetName(GetNation())));
	}
	public string GetTitle() {
		return Trl.Get("tQTitle_Eliminate_"+ver); 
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
	/// Variant 1 gives 1 reputation point, and variants 2 to 4 give 2.
	/// </summary>
	public int GetReputation() {
		if(ver>1)
			return 2;
		return 1;
	}
	public string GetDescription() {
		return Trl.Get("tQ_Eliminate_" + ver);
	}
}
