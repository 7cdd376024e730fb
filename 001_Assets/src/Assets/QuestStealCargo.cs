/*
 * Runs a quest in which the player must destroy a named enemy transporter before it reaches a
 * destination station. Generate picks the start and destination stations and randomly decides
 * whether there is an escort. Activate spawns the transporter, plus the escort if there is one, in
 * the current star system and sends it on its way. IsFinished is polled while the quest runs: it
 * cancels the quest if the transporter arrives, and reports success once the transporter is gone.
 * The state round-trips through a pipe-separated save string.
 */
using UnityEngine;

public class QuestStealCargo : IQuest
{
	private string fleetID;

	private string escortFleetID;

	private string startFleetID;

	private string destignationFleetID;

	private eNation nation;

	private string fleetNameSaved;

	private readonly QuestFactory.QType qType = QuestFactory.QType.stealCargo;

	public int GetReward()
	{
		return Skills.GetModifiedQuestReward(130);
	}

	public bool CanDoubleReward()
	{
		return false;
	}

	/// <summary>
	/// parts[0] holds the quest type written by GetSaveString, so the fields start at index 1 and
	/// must stay in the same order as in GetSaveString.
	/// </summary>
	public void LoadFromString(string s)
	{
		string[] parts = s.Split('|');
		fleetID = parts[1];
		destignationFleetID = parts[2];
		nation = (eNation)int.Parse(parts[3]);
		escortFleetID = parts[4];
		fleetNameSaved = parts[5];
		startFleetID = parts[6];
	}

	public string GetSaveString()
	{
		return ((int)qType).ToString() + "|" + fleetID + "|" + destignationFleetID + "|" + ((int)nation).ToString() + "|" + escortFleetID + "|" + fleetNameSaved + "|" + startFleetID;
	}

	public bool Generate()
	{
		// No quest is produced unless the player is not at war with the syndicate and has at least
		// one enemy.
		if (Nations.AreEnemy(eNation.player, eNation.syndicate))
		{
			return false;
		}
		if (!Relations.HasEnemy(eNation.player))
		{
			return false;
		}
		if (!QuestHelper.Get2RandomStations(ref startFleetID, ref destignationFleetID))
		{
			return false;
		}
		// Reputation for success and failure goes to this nation, not to the nation that owns the
		// spawned transporter.
		nation = eNation.syndicate;
		// Stays empty until Activate assigns the fixed fleet ID.
		fleetID = "";
		fleetNameSaved = RandomNames.GetShipName();
		// The integer Random.Range excludes its upper bound, so this is a 50/50 choice; an empty
		// string means no escort, and every other method tests for that.
		escortFleetID = ((Random.Range(0, 2) == 0) ? "tQStealCargoEscort" : "");
		return true;
	}

	public void Activate()
	{
		QuestHelper.FindEmptySpaceLocations();
		Relations.GetRandomEnemyOf(eNation.player);
		string id = SpaceMap.GetDefaultStarSystem().id;
		// The current star system is made the default while the fleets are created, and the
		// previous default is restored at the end of the method.
		SpaceMap.SetDefaultStarSystem(SpaceMap.GetCurrentStarSystem().id);
		SpaceLocation location = SpaceMap.GetCurrentStarSystem().GetLocation(FleetManager.GetFleetByID(startFleetID).GetSpaceLocationID());
		fleetID = "QF_steal";
		eNation randomEnemyOf = Relations.GetRandomEnemyOf(eNation.player);
		// The transporter belongs to a random enemy of the player and is created as known, while
		// the escort is created hidden.
		Fleet fleet = QuestHelper.AddFleet(fleetID, location.id, eFleetState.known, randomEnemyOf);
		fleet.AddShips(ShipsManager.GetTransporterID(), 1, -1);
		fleet.SetName(fleetNameSaved);
		fleet.FlyToFleet(destignationFleetID);
		fleet.Move();
		if (escortFleetID != "")
		{
			Fleet fleet2 = QuestHelper.AddFleet(escortFleetID, location.id, eFleetState.hidden, randomEnemyOf);
			QuestHelper.FillRandomFighters(fleet2);
			// The escort follows the transporter rather than the station.
			fleet2.FlyToFleet(fleetID);
			fleet2.Move();
		}
		SpaceMap.SetDefaultStarSystem(id);
	}

	public string GetQuestLog()
	{
		Fleet fleetByID = FleetManager.GetFleetByID(fleetID);
		string replacement = "";
		if (fleetByID != null)
		{
			replacement = fleetByID.GetMyName();
		}
		return Trl.GetFormat("tQLog_StealCargo", replacement);
	}

	public bool IsFinished()
	{
		// On each poll, an existing escort is hidden and fleets are updated after battle.
		if (escortFleetID != "")
		{
			Fleet fleetByID = FleetManager.GetFleetByID(escortFleetID);
			if (fleetByID != null)
			{
				fleetByID.Hide();
				FleetManager.UpdateFleetsAfterBattle();
			}
		}
		Fleet fleetByID2 = FleetManager.GetFleetByID(fleetID);
		// If the transporter has reached its destination, QuestFailed cancels the quest, and this
		// poll does not report a finish.
		if (fleetByID2 != null && QuestFailed(fleetByID2))
		{
			return false;
		}
		if (fleetByID2 == null || !fleetByID2.IsAlive())
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Fails only when the transporter is alive, the destination still exists, and the distance is
	/// 2 or less; it then applies -5 reputation and reports the new value.
	/// </summary>
	private bool QuestFailed(Fleet f)
	{
		if (!f.IsAlive())
		{
			return false;
		}
		Fleet fleetByID = FleetManager.GetFleetByID(destignationFleetID);
		if (fleetByID == null)
		{
			return false;
		}
		if (f.DistanceTo(fleetByID.GetPosition()) > 2f)
		{
			return false;
		}
		Reputation.Add(nation, -5);
		CorporateStory.QuestFailed(this, Trl.GetFormat("tD_QFail_StealCargo", 5.ToString() ?? "", Reputation.Get(GetNation()).ToString() ?? "", Nations.GetName(GetNation())));
		Quest.Cancel();
		return true;
	}

	public void Cancel()
	{
		Fleet fleetByID = FleetManager.GetFleetByID(fleetID);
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
		CorporateStory.QuestCancel(this);
	}

	public void Close()
	{
		// A completed quest pays 130 credits adjusted by skills, and 1 reputation, or 2 if there
		// was an escort.
		Reputation.Add(nation, GetReputation());
		GoldManager.Add(GetReward());
		CorporateStory.QuestEnd(this, Trl.GetFormat("tD_QEnd_StealCargo", "<color=#FFD33B>" + GetReward().ToString() + Trl.credits_letter2 + "</color>", GetReputation().ToString() ?? "", Reputation.Get(GetNation()).ToString() ?? "", Nations.GetName(GetNation())));
	}

	public string GetTitle()
	{
		return Trl.Get("tQTitle_StealCargo");
	}

	public bool IsFleetObjective(Fleet f)
	{
		if (fleetID == f.GetID())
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
		return nation;
	}

	public int GetReputation()
	{
		if (!(escortFleetID == ""))
		{
			return 2;
		}
		return 1;
	}

	public string GetDescription()
	{
		Fleet startFleet = FleetManager.GetFleetByID(startFleetID);
		Fleet destinationFleet = FleetManager.GetFleetByID(destignationFleetID);
		// "X" stands in for a station that no longer exists.
		string startName = "X";
		string destinationName = "X";
		if (startFleet != null)
		{
			startName = startFleet.GetMyName();
		}
		if (destinationFleet != null)
		{
			destinationName = destinationFleet.GetMyName();
		}
		string description = Trl.GetFormat("tQ_StealCargo", "<color=white>" + fleetNameSaved + "</color>", startName, destinationName);
		if (escortFleetID != "")
		{
			description = description + "\n" + Trl.Get("tQ_StealCargo_Escort");
		}
		return description;
	}
}
