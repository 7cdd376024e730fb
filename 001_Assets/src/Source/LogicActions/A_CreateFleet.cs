/*
 * Spawns a fleet built from parallel arrays of ship types, counts and model indices. It is placed
 * either at a location in the default star system or, with createAtFleet set, without that
 * location check and with the Fleet constructor's last flag cleared. Location, ID, name, state and
 * nation come from SpaceLogicUnit. Save flattens the arrays into '@'-joined lists inside a
 * semicolon record, and Load rebuilds them, then passes the same string on to the base class.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_CreateFleet : SpaceLogicUnit, ILogicNodeLiveable
{
	[Header("Fleet data")]
	public bool createAtFleet;

	/// <summary>
	/// ships, count and models are parallel arrays: index i describes count[i] ships of type
	/// ships[i] using model models[i]. ValidateData reports it when their lengths differ.
	/// </summary>
	public eShip[] ships = Array.Empty<eShip>();
	public int[] count = Array.Empty<int>();
    public int[] models = Array.Empty<int>();

    public int cashOnDestroy;
	public int scoreOnDestroy;

    public LifetimeType LifetimeType => LifetimeType.Lifetime;

    /// <summary>
    /// The fleet counts as dockable when SpaceLogicUnit.HasHangar reports true for its ship list.
    /// </summary>
    public override bool IsDockable => SpaceLogicUnit.HasHangar( ships);

    public bool HasShip(eShip ship) => Array.IndexOf(ships, ship) >= 0;

    public override void LogicAction_Execute()
    {
		// Without createAtFleet, the location must already exist in the default system; otherwise
		// the error is logged and no fleet is added.
		if(!createAtFleet && SpaceMap.GetDefaultStarSystem().GetLocation(createAtLocation) == null)
		{
			Debug.LogError(SpaceMap.GetDefaultStarSystem().id+":ss  A_createFleet location not found: "+createAtLocation);
			return;
		}
        
        FleetManager.Add(CreateFleet());
    }
	
	public override Fleet CreateFleet()
	{
		// An empty location yields no fleet.
		if (string.IsNullOrEmpty(createAtLocation))
			return null;

        Fleet fleet = new Fleet( fleetID, createAtLocation, state, !createAtFleet);
        fleet.SetExtraData(cashOnDestroy, scoreOnDestroy, fleetName);
        fleet.SetNation(nation);
        // The loop stops at the shorter of ships and count, and reads models at the same index.
        for (int i = 0; i < ships.Length && i < count.Length; i++)
		{
            fleet.AddShips(ships[i], count[i], models[i]);
        }

		return fleet;
	}
	
	public override string ValidateData()
	{
		string str = "";

		// Base errors come first, and each further problem is appended on its own line.
		str = base.ValidateData();
		
		if (ships.Length < 1 || count.Length < 1)
			str += (str.Length > 0 ? "\n" : "") + Trl.Get("tEditorError_AtLeastOneShipRequired");
		if (ships.Length != count.Length || ships.Length != models.Length)
			str += (str.Length > 0 ? "\n" : "") + Trl.Get("tEditorErrorInternal_ShipsCountDifferent");

        for (int i = 0; i < ships.Length; i++)
        {
			if(ShipsManager.GetPrefab(ships[i]) == null)
            	str += (str.Length > 0 ? "\n" : "") + Trl.Get("tEditorErrorInternal_BadShipPrefab") + " " + fleetID + " " + fleetName;
        }

		return str;
	}

	public override string Save()
    {
        string shipsStr = "";
        string countStr = "";
        string modelsStr = "";

        for (int i = 0; i < ships.Length; i++)
        {
            shipsStr += "@" + ((int) ships[i]).ToString();
            countStr += "@" + count[i].ToString();
            modelsStr += "@" + models[i].ToString();
        }
        // Each list is built with a leading '@' per item, and the first one is then cut off.
        // Example: ships [5, 7], counts [2, 1] and models [0, 3] give "5@7", "2@1" and "0@3".
        if (shipsStr.Length > 0) shipsStr = shipsStr.Substring(1);
        if(countStr.Length > 0) countStr = countStr.Substring(1);
        if (modelsStr.Length > 0) modelsStr = modelsStr.Substring(1);   

        // Field order is nation, state, createAtFleet as 0 or 1, location, ships, counts, fleetID,
        // fleetName, models; Load reads the same indices.
        return ((int) nation).ToString() + ";" + ( (int) state).ToString()  + ";"+ (createAtFleet ? 1 : 0 ).ToString()+";"+createAtLocation+";" + 
            shipsStr + ";" + countStr + ";" + fleetID + ";" + fleetName + ";" + modelsStr;

	}
	
	public override void Load(string save)
    {
        string[] data = save.Split(';');
        nation = (eNation) int.Parse(data[0]);
        state = (eFleetState) int.Parse(data[1]);
		createAtFleet = int.Parse(data[2]) == 0 ? false : true;
		createAtLocation = data[3];
        
        if (data[4].Length > 0) {
            string[] sShips = data[4].Split('@');
            ships = new eShip[sShips.Length];
            for (int i = 0; i < sShips.Length; i++) {
                ships[i] = (eShip) int.Parse(sShips[i]);
            }
        } else {
            ships = Array.Empty<eShip>();
        }
        
        if (data[5].Length > 0) {
            string[] sCount = data[5].Split('@');
            count = new int[sCount.Length];
            // models is sized from the counts and starts zero-filled, so a record with only eight
            // fields, or an empty ninth, leaves every model at 0.
            models = new int[sCount.Length];
            for (int i = 0; i < sCount.Length; i++) {
                count[i] = int.Parse(sCount[i]);
            }
        } else {
            count = Array.Empty<int>();
        }
        
        fleetID = data[6];
        fleetName = data[7];
        
        if (data.Length > 8 && data[8].Length > 0) {
            string[] sModels = data[8].Split('@');
            for (int i = 0; i < sModels.Length; i++) {
                models[i] = int.Parse(sModels[i]);
            }
        }
        
        // The full record is also handed to SpaceLogicUnit.Load.
        base.Load(save);
    }
}
