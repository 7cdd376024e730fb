/*
 * Changes a fleet's nation. The identifying value is "fleet:NationN" and the save format is
 * "fleet;N". eNation.num marks an unassigned nation, and NationRef exposes the one chosen nation.
 */
using UnityEngine;
using LevelEditor;

[System.Serializable]
public class A_SetFleetNation : LogicAction, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNationRef
{
    public string fleetID;
    public eNation nation = eNation.num;

    public string Identifying
    {
        get
        {
            // For fleet "F4" and nation value 2 this gives "F4:Nation2".
            return fleetID + ":" + "Nation" + ((int)nation).ToString();
        }
        set
        {
            if (value.Contains(":"))
            {
                var valueArr = value.Split(':');
                fleetID = valueArr[0];
                // Strips the "Nation" prefix and parses the rest, so "Nation2" gives nation 2.
                nation = (eNation)int.Parse(valueArr[1].Substring("Nation".Length));
            }
            else
            {
                // Without a colon, only the fleet id is taken and the nation is kept.
                fleetID = value;
            }
        }
    }

    public eNation[] NationRef
    {
        get
        {
            return new[]{nation};
        }
    }

    public override string ValidateData()
    {
        if (string.IsNullOrEmpty(fleetID))
        {
            return Trl.Get("tEditorError_NotAssignedFleet");
        }

        if (nation == eNation.num)
        {
            return Trl.Get("tEditorError_NotAssignedNation");
        }
        return "";
    }

    public override void LogicAction_Execute()
    {
        // If the fleet is not found in any system, the nation is left unchanged.
        Fleet fl = FleetManager.GetFleetFromAllSystems(fleetID);
        if (fl != null)
        {
            fl.SetNation(nation);
        }
    }

    public string Save()
    {
        return string.Format("{0};{1}", fleetID, (int)nation);
    }

    public void Load(string save)
    {
        var arr = save.Split(';');
        fleetID = arr[0];
        nation = (eNation)int.Parse(arr[1]);
    }

}
