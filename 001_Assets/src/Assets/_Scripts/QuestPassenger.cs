/*
 * Runs a quest that carries a passenger from the station the player is docked at to a random
 * known, dockable station with a hangar. Generate sets a distance-based reward and, one time in
 * three, names a pirate fleet. Activate spawns those pirates hidden at the destination's location,
 * heading for the destination. IsFinished is polled. With pirates present, it first grants a
 * one-time bonus when the player fleet's ID matches the destination or pirate ID, then hides the
 * pirates. The quest completes when the player docks at the destination and fails when the player
 * docks anywhere other than start or destination.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestPassenger : IQuest {
	readonly QuestFactory.QType qType = QuestFactory.QType.passenger;
	int goldReward;
	string startFleetID;
	string destinationFleetID;
	string piratesFleetID;
	string ticket;
	int addReward;

	static string[] ticketNo = new string[5] { "DRF-", "AAC-", "OPA-", "HTW-", "X-ALA-" };

	public void LoadFromString(string s) {
		string[] d = s.Split('|');
		goldReward = int.Parse(d[1]);
		destinationFleetID = d[2];
		ticket = d[3];
		startFleetID = d[4];
		piratesFleetID = d[5];
		addReward=int.Parse(d[6]);
	}
	public string GetSaveString() {
		return ((int)qType).ToString() + '|' + goldReward.ToString() + '|' + destinationFleetID + '|' + ticket + '|' + startFleetID + '|' + piratesFleetID + '|' + addReward.ToString();
	}

	public int GetReward() {
		return Skills.GetModifiedQuestReward(goldReward);
	}
	public bool CanDoubleReward() {
		return true;
	}

	public bool Generate() {
		startFleetID = Player.GetDockFleetID();
		Fleet[] blist = FleetManager.GetAllFleets();
		List<Fleet> l = new List<Fleet>();
		foreach(Fleet f in blist) {
			if(f.HasHangar() && DockingPermission.CanDockAtFleet(f) && f.GetID() != startFleetID && f.IsKnown() && !f.IsJumpgate() ) {
				l.Add(f);
			}
		}
		if(l.Count < 1) {
			return false;
		}
		Fleet target = l[Random.Range(0, l.Count)];
		destinationFleetID = target.GetID();
		ticket = GetTicketNumber();

		Fleet source = FleetManager.GetFleetByID(startFleetID);
		if(source == null) return false;
		float dist = (source.GetPosition() - target.GetPosition()).magnitude;
		// Example: a distance of 3000 and transport reputation 20 give 30 + 15 + 10 = 55.
		goldReward = 30 + ((int)(dist / 200)) + Reputation.Get(GetNation()) / 2;

		addReward=0;

		// Integer Random.Range(0,3) yields 0, 1 or 2, so pirates appear one time in three. An
		// empty pirate ID means no pirates, and Activate then spawns nothing.
		if(Random.Range(0,3)==0) {
			piratesFleetID="QPassengerPirates";
		}else {
			piratesFleetID="";
		}

		return true;
	}
	public void Activate() {
		Fleet target = FleetManager.GetFleetByID(destinationFleetID);

		if(piratesFleetID=="")
			return ;

		string oldSys1=SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);

		eNation n=Relations.GetRandomEnemyOf(eNation.player);
		string l=FleetManager.GetFleetByID(destinationFleetID).GetSpaceLocationID(false);
		Fleet pirates = QuestHelper.AddFleet(piratesFleetID, l, eFleetState.hidden, n);
		QuestHelper.FillRandomFighters(pirates);
		pirates.FlyToFleet(destinationFleetID);

		SpaceMap.SetDefaultStarSystem(oldSys1);
	}
	public string GetQuestLog() {
		Fleet target = FleetManager.GetFleetByID(destinationFleetID);
		return Trl.GetFormat("tQLog_Passenger", (target != null) ? target.GetMyName() : "<error>");
	}

	public bool IsFinished() {
		// While pirates exist and no bonus is paid, polling returns false until the player fleet's
		// ID equals the destination or pirate ID. Then a bonus of 100 to 199 is set and shown, and
		// that call still returns false.
		if(addReward==0 && piratesFleetID!="") { //we didn't gave additional money yet
			Fleet pf=FleetManager.GetPlayerFleet();
			if(pf==null)
				return false;

			string pn=pf.GetID();
			Debug.Log(pn);
			if(pn!=destinationFleetID && pn!=piratesFleetID) {
				return false;				
			}

			addReward=Random.Range(100,200);
			Dialogue.Show( Trl.GetFormat("tD_QMessage_Passenger",
				"<color=#FFD33B>"+addReward.ToString()+"</color>"),
						null);
			return false;
		} else {
			// After the bonus, every call hides the pirate fleet if it still exists.
			if(piratesFleetID!="") { //we gaved additional money, hide pirates
				Fleet pf=FleetManager.GetFleetByID(piratesFleetID);
				if(pf!=null) {
					pf.Hide();
				}
			}
		}

		if(!Player.IsInBase()) {
			return false;
		}
		string dockFleet = Player.GetDockFleetID();
		// Docking at any base other than start or destination fails the quest, costing 5
		// reputation and cancelling it. Docking at the start just keeps waiting.
		if(dockFleet != destinationFleetID && dockFleet != startFleetID) {
			FailQuest();
			return false;
		}
		if(dockFleet != destinationFleetID) {
			return false;
		}

		return true;
	}

	public void Cancel() {
		if(piratesFleetID!="") {
			Fleet pirates = FleetManager.GetFleetByID(piratesFleetID);
			if(pirates != null)
				pirates.Delete();
		}
		FleetManager.Check();
		CorporateStory.QuestCancel(this);
	}
	public eNation GetNation() {
		return eNation.transport;
	}
	public int GetReputation() {
		// Earning the bonus raises the reputation gain from 1 to 3.
		if(addReward>0)
			return 3;
		return 1;
	}

	public void Close() {
		Reputation.Add(GetNation(), GetReputation());
		// The bonus is added to the base amount before GetReward applies the skill modifier, so
		// both parts scale together.
		goldReward+=addReward;
		GoldManager.Add(GetReward());
		CorporateStory.QuestEnd(this, Trl.GetFormat("tD_QEnd_Passenger",
			"<color=#FFD33B>"+ GetReward().ToString() + Trl.credits_letter2 + "</color>",
			GetReputation().ToString(),
			Reputation.Get(GetNation()).ToString(),
			Nations.GetName(GetNation())));
	}
	public string GetTitle() {
		Fleet f = FleetManager.GetFleetByID(destinationFleetID);
		if(f == null) {
			return "<error>";
		}
		return Trl.GetFormat("tQTitle_Passenger", f.GetMyName() );
	}

	public string GetDescription() {
		Fleet f = FleetManager.GetFleetByID(destinationFleetID);
		if(f == null) {
			return "<error>";
		}
		return Trl.GetFormat("tQ_Passenger",f.GetMyName(), ticket);
	}

	public bool IsFleetObjective(Fleet f) {
		return(f.GetID() == destinationFleetID);
	}

	public bool CanJumpToFleet(Fleet f) {
		return true;
	}

	string GetTicketNumber() {
		// Builds a prefix from the table followed by a number from 1100 to 3998.
		return ticketNo[Random.Range(0, ticketNo.Length)] + Random.Range(1100, 3999).ToString();
	}

	void FailQuest() {
		// The "5" shown in the message must match the 5 reputation points removed here.
		Reputation.Add(GetNation(), -5);
		Dialogue.Show( Trl.GetFormat("tD_QFail_Passenger",
			"<color=#FFD33B>"+ "0" + Trl.credits_letter2 + "</color>",
			"5",
			Reputation.Get(GetNation()).ToString(),
			Nations.GetName(GetNation())), null);
		Quest.Cancel();
	}
}
