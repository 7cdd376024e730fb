/*
 * Gives the player a ship, either into the player's own fleet or into a named fleet's hangar when
 * that fleet can take it.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public class A_AddPlayerShip : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
	public ePlayerShip ship;
	public string toFleet;
    public string Identifying { get => toFleet; set => toFleet = value; }

    public override void LogicAction_Execute()
    {
        // Game time is pushed to at least 1 before any ship is added.
        if(Player.GetTime() < 1)
            Player.PassTime( 1);
        
        if (toFleet == "")
            Player.AddShip( (eShip) ship);
        else
        {
            Fleet fleet = FleetManager.GetFleetFromAllSystems(toFleet);        
            // Falls back to the player's own fleet when the named fleet is missing, has no hangar,
            // or belongs to a nation that is an enemy of the player.
            if (fleet != null && fleet.HasHangar() && !Nations.AreEnemy(fleet.GetNation(), eNation.player))
                Player.AddShipToStation((eShip)ship, toFleet);                         
            else 
                Player.AddShip( (eShip) ship);
        }
    }
    
    public override string ValidateData()
    {
		// Ship enum values below 40 are rejected as bad prefabs.
		if ((int)ship < 40)
			return Trl.Get("tEditorErrorInternal_BadShipPrefab") + " " + ship.ToString();
		return "";
	}

    public string Save()
    {
        return ((int)ship).ToString()+";"+toFleet;
    }
    public virtual void Load(string save)
    {
        string[] data = save.Split(';');
        ship = (ePlayerShip) int.Parse(data[0]);
        toFleet = data[1];
    }
}
