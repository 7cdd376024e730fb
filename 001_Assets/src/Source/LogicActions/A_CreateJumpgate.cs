/*
 * Places a jump gate as a one-ship fleet at a location and registers it in JumpGates with a price
 * and a percent. In the editor it reports A_CreateFleet as its mask type and "F" as its PID, and
 * its ID is fleetID. It names itself after the two systems joined by the wormhole at its location.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_CreateJumpgate : LogicAction, ILogicIdentifiable, ILogicNodeIdentifying, ILogicNodeSerializable, ILogicLocalizable, ILogicMaskType, ILogicNodeLiveable, ILogicNodeDisplayName, ILogicNationRef
{
	public string createAtLocation = "";

	public string fleetID = "";
    public int percent = 10;

	public eNation nation = eNation.num;

	public int price;

	public override string ValidateData()
	{
		// Only the first missing field is reported, and fleet ID is checked before location.
		if(string.IsNullOrEmpty(fleetID))
            return Trl.Get("tEditorError_NotAssignedFleet");

		if(string.IsNullOrEmpty(createAtLocation))
            return Trl.Get("tEditorError_NotAssignedLocation");

		return "";
	}

    public override void LogicAction_Execute()
    {
        Fleet gate = new Fleet( fleetID, createAtLocation, eFleetState.known, true);
        gate.SetNation( nation);

        // Model index -1 is passed for the single gate ship.
        gate.AddShips( eShip.jumpGate, 1, -1);
        gate.SetName( "tJumpgate");

        FleetManager.Add( gate);
		
		// A percent of 100 or more also adds the gate's ID to JumpedWormholes.
		if(percent >= 100)
			JumpedWormholes.Add( fleetID);
		
            
        JumpGates.Add( new JumpGate( fleetID, price, percent, 0));
    }

    public Type MaskType => typeof(A_CreateFleet);
    public string PID => "F";
    public string Name 
	{
		get
		{
			string[] disName = DisplayName;
			if(disName.Length == 0)
				return string.Empty;

			// Joins the two system names, for example "Alpha - Beta"; DisplayName has either zero
			// or two entries.
			return disName[0] + " - " + disName[1];
		}
		set
		{} 
	}

	/// <summary>
	/// SystemID is not part of Save, so Load leaves it unchanged.
	/// </summary>
	int ILogicLocalizable.SystemID { get ; set; }
	string ILogicLocalizable.LocationID { get => createAtLocation; set => createAtLocation = value; }
    public string Identifying { get => GetID(); set => SetID(value); }
	public LifetimeType LifetimeType => LifetimeType.Lifetime;
	public string[] DisplayName 
	{
		get
		{
			if(string.IsNullOrEmpty(createAtLocation))
				return Array.Empty<string>();

			// The system ID is built as "S" plus the numeric SystemID. The wormhole found at
			// createAtLocation supplies the far end, whichever side this system is on.
			var system = SpaceMap.GetStarSystem( "S"+((ILogicLocalizable)this).SystemID);

			string sys1 = system.GetMyName();
			var wh = SpaceMap.GetWormhole( system.id, createAtLocation); 
			if(wh == null) 
				return Array.Empty<string>();

			string sys2 = (wh.system_A_ID == system.id)
			            ? SpaceMap.GetStarSystem(wh.system_B_ID).GetMyName()
			            : SpaceMap.GetStarSystem(wh.system_A_ID).GetMyName();

			return new string[]{sys1, sys2};
		}
	}

	public eNation[] NationRef => new eNation[]{nation};

	public void SetID(string id)									{fleetID = id;}
	public string GetID()											{return fleetID;}
	public void Removed() 
	{
	}

	public string Save()
	{
		return $"{fleetID};{createAtLocation};{price};{percent};{(int)nation}";
	}
	public void Load(string save)
	{
		// An empty string leaves every field as it was. Otherwise fields follow Save's order:
		// fleetID, location, price, percent, nation.
		if(string.IsNullOrEmpty(save))
			return;
		
		string[] data = save.Split(';');
		fleetID = data[0];	
        createAtLocation = data[1];
		price = int.Parse(data[2]);
		percent = int.Parse(data[3]);
		
		nation = (eNation) int.Parse(data[4]);    
	}
}
