/*
 * Runs a war quest at a random empty space location, where a War.enemy fleet is fought, often
 * alongside a War.friend fleet. Generate rolls a type from 1 to 7, and that type selects the gold
 * reward, the text keys and the fleet layout. Activate creates the enemy fleet, an escort for
 * types 2–5, and a friendly fleet for every type except 3 and 4, then fills them through
 * AddShipsToFleets. The quest finishes when the enemy main fleet is dead or gone. Close then pays
 * gold and War.friend reputation and offers a doubled reward.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestWarBattle : IQuest
{
	private string fleetID;

	private string escortFleetID;

	private string friendFleetID;

	private int goldReward;

	private int type;

	private bool blockGroundStation;

	private readonly QuestFactory.QType qType = QuestFactory.QType.warBattle;

	/// <summary>
	/// Indexed by type - 1: type 1 pays 1200, type 4 pays 600 and type 7 pays 1500, before skill
	/// modifiers are applied.
	/// </summary>
	private static readonly int[] reward = new int[7] { 1200, 900, 700, 600, 900, 1200, 1500 };

	public int GetReward()
	{
		return Skills.GetModifiedQuestReward(goldReward);
	}

	public bool CanDoubleReward()
	{
		return true;
	}

	/// <summary>
	/// blockGroundStation is not in the save string; Activate computes it again from the chosen
	/// location.
	/// </summary>
	public void LoadFromString(string s)
	{
		string[] parts = s.Split('|');
		goldReward = int.Parse(parts[1]);
		friendFleetID = parts[2];
		escortFleetID = parts[3];
		fleetID = parts[4];
		type = int.Parse(parts[5]);
	}

	public string GetSaveString()
	{
		return ((int)qType).ToString() + "|" + goldReward.ToString() + "|" + friendFleetID + "|" + escortFleetID + "|" + fleetID + "|" + type.ToString();
	}

	public bool Generate()
	{
		// Integer range 1–7, because the upper bound is excluded.
		type = Random.Range(1, 8);
		// Requires at least one empty location. The fleet IDs are fixed, so only one such quest
		// can have its fleets at a time.
		if (QuestHelper.FindEmptySpaceLocations().Count < 1)
		{
			return false;
		}
		fleetID = "WarEnemyFleet";
		escortFleetID = "WarEnemyFleetEscort";
		goldReward = reward[type - 1];
		friendFleetID = "WarFriendFleet";
		return true;
	}

	public void Activate()
	{
		List<SpaceLocation> locations = QuestHelper.FindEmptySpaceLocations();
		blockGroundStation = false;
		string id = SpaceMap.GetDefaultStarSystem().id;
		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);
		int index = Random.Range(0, locations.Count);
		SpaceLocation spaceLocation = locations[index];
		Fleet escortFleet = null;
		Fleet friendFleet = null;
		// On a cloud location, type 7 cannot receive a ground station and gets an outpost instead.
		blockGroundStation = spaceLocation.IsCloud();
		Fleet f = QuestHelper.AddFleet(fleetID, spaceLocation.id, eFleetState.known, War.enemy);
		f.SetName("tQ_enemyFleetName_" + type.ToString());
		// Escort and friendly fleets stay null for the types that leave them out; AddShipsToFleets
		// touches fee only in cases 2–5 and ff only in cases 1, 2, 5, 6 and 7.
		if (type > 1 && type < 6)
		{
			escortFleet = QuestHelper.AddFleet(escortFleetID, spaceLocation.id, eFleetState.hidden, War.enemy);
			escortFleet.SetName("tWarFleetEscort");
		}
		if (type != 3 && type != 4)
		{
			friendFleet = QuestHelper.AddFleet(friendFleetID, spaceLocation.id, eFleetState.known, War.friend);
			friendFleet.SetName("tQ_friendFleetName_" + type.ToString());
		}
		AddShipsToFleets(f, escortFleet, friendFleet);
		SpaceMap.SetDefaultStarSystem(id);
	}

	public string GetQuestLog()
	{
		return Trl.Get("tQLog_warBattle_" + type.ToString());
	}

	public bool IsFinished()
	{
		Fleet fleetByID = FleetManager.GetFleetByID(fleetID);
		if (fleetByID == null || !fleetByID.IsAlive())
		{
			return true;
		}
		// While the enemy fleet survives, each poll resyncs its ship list from its squadrons.
		fleetByID.UpdateShipsFromSquadrons();
		return false;
	}

	public void Cancel()
	{
		Fleet fleetByID = FleetManager.GetFleetByID(fleetID);
		if (fleetByID != null)
		{
			fleetByID.Delete();
		}
		fleetByID = FleetManager.GetFleetByID(friendFleetID);
		if (fleetByID != null)
		{
			fleetByID.Delete();
		}
		fleetByID = FleetManager.GetFleetByID(escortFleetID);
		if (fleetByID != null)
		{
			fleetByID.Delete();
		}
		FleetManager.Check();
	}

	public void Close()
	{
		Reputation.Add(GetNation(), GetReputation());
		GoldManager.Add(GetReward());
		Dialogue.Show(Trl.GetFormat("tD_QEnd_warBattle", "<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>", GetReputation().ToString() ?? "", Reputation.Get(GetNation()).ToString() ?? "", Nations.GetName(GetNation())));
		Quest.ShowDoubleRewardDialogue(GetReward(), GetReputation(), GetNation());
	}

	public string GetTitle()
	{
		return Trl.Get("tQTitle_warBattle_" + type.ToString());
	}

	/// <summary>
	/// Both the enemy fleet and the friendly fleet count as quest objectives; the escort does not.
	/// </summary>
	public bool IsFleetObjective(Fleet f)
	{
		if (fleetID == f.GetID())
		{
			return true;
		}
		if (friendFleetID == f.GetID())
		{
			return true;
		}
		return false;
	}

	public bool CanJumpToFleet(Fleet f)
	{
		return true;
	}

	public eNation GetNation()
	{
		return War.friend;
	}

	public int GetReputation()
	{
		return 1;
	}

	public string GetDescription()
	{
		return Trl.GetFormat("tQ_warBattle_" + type.ToString(), "<color=white>" + Nations.GetName(War.enemy) + "</color>");
	}

	/// <summary>
	/// fe is the enemy main fleet, fee the escort and ff the friendly fleet, and the type decides
	/// what each one receives.
	/// </summary>
	private void AddShipsToFleets(Fleet fe, Fleet fee, Fleet ff)
	{
		switch (type)
		{
		case 1:
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			AddFighterSqs(fe, 5);
			AddFighterSqs(ff, 2);
			ff.AddShips(GetRandomCapitalShip());
			ff.AddShips(GetRandomCapitalShip());
			ff.AddShips(GetRandomCapitalShip());
			break;
		case 2:
			fe.AddShips(eShip.outpost);
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			AddFighterSqs(fee, 4);
			AddFighterSqs(ff, 2);
			ff.AddShips(GetRandomCapitalShip());
			ff.AddShips(GetRandomCapitalShip());
			ff.AddShips(GetRandomCapitalShip());
			break;
		case 3:
			fe.AddShips(eShip.depot);
			fee.AddShips(GetRandomCapitalShip());
			fee.AddShips(GetRandomCapitalShip());
			AddFighterSqs(fee, 3);
			break;
		case 4:
			fe.AddShips(eShip.transporter);
			fe.AddShips(eShip.transporter);
			fe.AddShips(eShip.transporter);
			fee.AddShips(eShip.corvette);
			fee.AddShips(eShip.corvette);
			fee.AddShips(eShip.corvette);
			fee.AddShips(eShip.corvette);
			AddFighterSqs(fee, 2);
			break;
		case 5:
			fe.AddShips(eShip.transporter);
			fe.AddShips(eShip.transporter);
			fe.AddShips(eShip.transporter);
			fe.AddShips(eShip.transporter);
			fee.AddShips(eShip.corvette);
			fee.AddShips(eShip.corvette);
			fee.AddShips(eShip.corvette);
			fee.AddShips(eShip.corvette);
			AddFighterSqs(fee, 2);
			AddFighterSqs(ff, 2);
			ff.AddShips(eShip.corvette, 4);
			ff.AddShips(GetRandomCapitalShip());
			break;
		case 6:
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(eShip.corvette);
			fe.AddShips(eShip.corvette);
			fe.AddShips(eShip.corvette);
			fe.AddShips(eShip.corvette);
			fe.AddShips(eShip.corvette);
			AddFighterSqs(fe, 3);
			ff.AddShips(eShip.transporter);
			ff.AddShips(eShip.transporter);
			ff.AddShips(eShip.transporter);
			ff.AddShips(eShip.transporter);
			AddFighterSqs(ff, 2);
			break;
		case 7:
		{
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			fe.AddShips(GetRandomCapitalShip());
			AddFighterSqs(fe, 5);
			ff.AddShips(eShip.corvette, 4);
			ff.AddShips(GetRandomCapitalShip(), 2);
			AddFighterSqs(ff, 2);
			// In type 7 the friendly fleet grants docking, and it also gets a station.
			DockingPermission.Add(ff.GetID());
			// Values 0–3: 0 gives an outpost, 1 and 2 give hangar stations, and 3 gives a ground
			// station, or an outpost if the location is a cloud.
			int stationChoice = Random.Range(0, 4);
			switch (stationChoice)
			{
			case 0:
				ff.AddShips(eShip.outpost);
				break;
			case 1:
				BuildRandomStation(ff, eShip.station_B_landing_hangar);
				break;
			case 2:
				BuildRandomStation(ff, eShip.station_A_landing_hangar);
				break;
			default:
				if (stationChoice > 2 && !blockGroundStation)
				{
					BuildRandomStation(ff, eShip.station_G_landing_hangar);
				}
				else if (stationChoice > 2 && blockGroundStation)
				{
					ff.AddShips(eShip.outpost);
				}
				break;
			}
			break;
		}
		}
	}

	/// <summary>
	/// Adds 0–4 to frigate, so this relies on five capital ship values following one another in
	/// eShip, starting at frigate.
	/// </summary>
	private eShip GetRandomCapitalShip()
	{
		return eShip.frigate + Random.Range(0, 5);
	}

	private void AddFighterSqs(Fleet f, int squadronsNum)
	{
		for (int i = 0; i < squadronsNum; i++)
		{
			QuestHelper.FillRandomFighters(f);
		}
	}

	/// <summary>
	/// Adds one hangar plus 4–8 modules. Each module is one of the eight eShip values directly
	/// below the hangar, so this relies on the enum order; for example, 6 modules are six random
	/// picks from hangar-8 to hangar-1.
	/// </summary>
	private void BuildRandomStation(Fleet f, eShip hangar)
	{
		int moduleCount = Random.Range(4, 9);
		f.AddShips(hangar);
		for (int i = 0; i < moduleCount; i++)
		{
			f.AddShips((eShip)((int)hangar - Random.Range(1, 9)));
		}
	}
}
