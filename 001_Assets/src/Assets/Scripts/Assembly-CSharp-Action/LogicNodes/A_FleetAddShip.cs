/*
 * Adds groups of ships to a fleet. Entry i of the three parallel arrays means count[i] ships of
 * type ships[i] with model models[i]. Execute and Save walk ships.Length, so count and models must
 * be at least that long.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_FleetAddShip : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying
{
    public string fleetID;
    /// <summary>
    /// Arrays start empty rather than null, so Save and Execute on a new node loop zero times.
    /// </summary>
    public eShip[] ships = new eShip[0];
    public int[] count = new int[0];
    public int[] models = new int[0];

    public string Identifying
    {
        get { return fleetID; }
        set
        {
            fleetID = value;
        }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
        {
            return Trl.Get("tEditorError_NotAssignedFleet");
        }

        // Validation needs a fleet and at least one ship entry; counts and models are not checked.
        if (ships.Length == 0)
            return Trl.Get("tEditorError_AtLeastOneShipRequired");

        return "";
    }

    public override void LogicAction_Execute()
    {
       Fleet fl = FleetManager.GetFleetFromAllSystems(fleetID);
        // If the fleet is not found in any system, nothing is added.
        if (fl == null)
            return;
        for (int i = 0; i < ships.Length; i++)
        {
            fl.AddShips(ships[i], count[i], models[i]);
        }
    }

    public string Save()
    {
        string shipsStr = "", countStr = "", modelStr = "";

        for (int i = 0; i < ships.Length; i++)
        {
            // Each array becomes an '@'-joined list. For example, ships [3,5], count [2,1] and
            // models [0,4] on fleet "F2" give "F2;3@5;2@1;0@4".
            shipsStr += "@" + ((int)ships[i]).ToString();
            countStr += "@" + count[i].ToString();
            modelStr += "@" + models[i].ToString();
        }

        // Removes the leading '@' that the loop adds before the first element.
        if (shipsStr.Length > 0)
            shipsStr = shipsStr.Substring(1);
        if (countStr.Length > 0)
            countStr = countStr.Substring(1);
        if (modelStr.Length > 0)
            modelStr = modelStr.Substring(1);


        return fleetID + ";" + shipsStr + ";" + countStr + ";" + modelStr;
    }

    public void Load(string save)
    {
        var arr = save.Split(';');

        fleetID = arr[0];

        // An empty section loads as an empty array rather than one unparsable empty string.
        string[] shipsArr = (arr[1].Length > 0 ? arr[1].Split('@') : new string[0]);
        string[] countArr = (arr[2].Length > 0 ? arr[2].Split('@') : new string[0]);
        string[] modelsArr = (arr[3].Length > 0 ? arr[3].Split('@') : new string[0]);

        ships = new eShip[shipsArr.Length];
        count = new int[countArr.Length];
        models = new int[modelsArr.Length];

        for (int i = 0; i < shipsArr.Length; i++)
        {
            ships[i] = (eShip)int.Parse(shipsArr[i]);
        }

        for (int i = 0; i < countArr.Length; i++)
        {
            count[i] = int.Parse(countArr[i]);
        }

        for (int i = 0; i < modelsArr.Length; i++)
        {
            models[i] = int.Parse(modelsArr[i]);
        }
    }


}
