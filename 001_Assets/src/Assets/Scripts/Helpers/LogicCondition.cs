/*
 * Evaluates one trigger condition for the mission logic and keeps all of its parameters in the
 * single id string. Check switches on the condition kind and reads game state: fleets, dock
 * status, time, score, gold, reputation, jump gates and cargo. It uses id either as one plain
 * value or, through GetData, as two values joined by '|'. Threshold checks for gold, reputation,
 * jump gates, cargo and ship count go through Compare, whose result depends on comparer. Save and
 * Load round-trip id and comparer as 'id;comparer', and ValidateData reports editor errors for
 * kinds that need a fleet or jump gate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LevelEditor;

[Serializable]
public class LogicCondition : ILogicEntity, ILogicNodeSerializable, ILogicNodeIdentifying, ILogicNationRef
{
    /// <summary>
    /// Kinds handled by Check; num and T_IsGamePaused have no case there, so Check returns false
    /// for them.
    /// </summary>
    public enum eCondition
    {
        fleet_destroyed,
        player_at_fleet,
        docked_in_fleet,
        docked_in_other_fleet,
        need_reload,
        timeOver,
        scoreOver,
        reputation,
        gold,
        fleetHasShip,
        jumpgateCompleted,
        jumpgateProgress,
        jumpgateConstructionParts,
        playerCargo,
        playerUndocked,
        playerDocked,
        fleetAlive,
        fleetArrived,
        playerShipCount,
        needRepair,
        needRefuel,
        timeDelay,
        num,
        T_IsGamePaused
    }
    /// <summary>
    /// With NotSet, Compare returns false for every input, and Save leaves the comparer part out.
    /// </summary>
    public enum Comparer
    {
        NotSet,
        Less,
        Greater
    }

    /// <summary>
    /// Holds a fleet ID, a number read by ParseInt, or two values joined by SEPARATOR as written by
    /// SetData. It must not contain ';', because Load splits on it and keeps only the first part.
    /// </summary>
    public string id = "";
    public eCondition condition;
    public Comparer comparer;
    private const char SEPARATOR = '|';

    public string Identifying
    {
        get
        {
            return this.id;
        }

        set
        {
            this.id = value;
        }
    }

    public LogicCondition()
    {

    }
    public LogicCondition(LogicEditorNode node)
    {
        Node = node;
    }

    /// <summary>
    /// Only reputation conditions name a nation, read from the first part of id; every other kind
    /// reports eNation.num.
    /// </summary>
    public eNation[] NationRef
    {
        get
        {
            if (condition == eCondition.reputation)
            {
                GetData(out eNation nation, out int value, true);
                return new eNation[] { nation };
            }
            else
                return new eNation[] { eNation.num };
        }
    }

    public LogicEditorNode Node { get; private set; }

    public virtual void NodeRemoved()
    {
    }

    /// <summary>
    /// MemberwiseClone copies id, condition and comparer as field values, then the copy is bound to
    /// the given editor node instead of this one.
    /// </summary>
    public LogicCondition Copy(LogicEditorNode node)
    {
        LogicCondition copy = (LogicCondition)this.MemberwiseClone();
        //copy object members separately
        copy.Node = node;

        return copy;
    }
    /// <summary>
    /// Unparsable, empty or null text yields 0, so a missing number behaves as zero.
    /// </summary>
    int ParseInt(string s)
    {
        int value;
        if (int.TryParse(s, out value))
            return value;
        else
            return 0;
    }

    /// <summary>
    /// Some cases return directly; the rest set retVal and break. Example: condition gold, comparer
    /// Greater and id "500" is true only while GoldManager.Get() is above 500.
    /// </summary>
    public bool Check()
    {
        bool retVal = false;
        switch (condition)
        {
            case eCondition.fleet_destroyed:
                {
                    Fleet f = FleetManager.GetFleetFromAllSystems(id);
                    return f == null;
                }
            case eCondition.fleetAlive:
                {
                    Fleet f = FleetManager.GetFleetFromAllSystems(id);
                    return f != null;
                }

            case eCondition.player_at_fleet:
                {
                    return PlayerAtFleet();
                }

            case eCondition.docked_in_fleet:
                {
                    // Needs both: the player is inside a base, and the docked fleet's ID equals
                    // id.
                    retVal = Player.GetDockFleetID() == id && Player.IsInBase(); ;
                    break;
                }

            case eCondition.docked_in_other_fleet:
                {
                    // True when docked at any fleet whose ID differs from id.
                    retVal = Player.GetDockFleetID() != id && Player.IsInBase();
                    break;
                }
            case eCondition.playerUndocked:
                {
                    retVal = !Player.IsInBase();
                    break;
                }
            case eCondition.playerDocked:
                {
                    retVal = Player.IsInBase();
                    break;
                }

            case eCondition.need_reload:
                {
                    retVal = ReloadAmmo.NeedRelad();
                    break;
                }
            case eCondition.needRepair:
                {
                    retVal = RepairAll.GetRepairCost() > 0;
                    break;
                }
            case eCondition.needRefuel:
                {
                    retVal = RefuelAll.GetFuelCost(RefuelAll.GetMissingFuelInAllships()) > 0;
                    break;
                }
            case eCondition.timeOver:
                {
                    // timeOver and scoreOver ignore comparer and always test strictly greater than
                    // the number in id.
                    retVal = Player.GetTime() > ParseInt(id);
                    break;
                }

            case eCondition.scoreOver:
                {
                    retVal = Player.GetScore() > ParseInt(id);
                    break;
                }
            case eCondition.reputation:
                {
                    // Here id is 'nation|value', with the nation stored as its integer. For
                    // example, '3|50' with Greater is true when reputation with nation 3 exceeds
                    // 50.
                    GetData(out eNation nation, out int value, true);
                    retVal = Compare(Reputation.Get(nation), value);
                    break;
                }

            case eCondition.gold:
                {
                    retVal = Compare(GoldManager.Get(), ParseInt(id));
                    break;
                }
            case eCondition.fleetHasShip:
                {
                    // Here id is 'fleetId|shipInt'; a fleet that is not found makes the condition
                    // false.
                    GetData(out string strId, out eShip ship, true);
                    Fleet f = FleetManager.GetFleetFromAllSystems(strId);
                    retVal = f != null && f.HasShip(ship);
                    break;
                }
            case eCondition.jumpgateCompleted:
                {
                    retVal = JumpGates.Get(id).IsCompleted;
                    break;
                }
            case eCondition.jumpgateProgress:
                {
                    GetData(out string jumpGateId, out int value, true);
                    retVal = Compare(JumpGates.Get(jumpGateId).GetPercent(), value);
                    break;
                }
            case eCondition.jumpgateConstructionParts:
                {
                    GetData(out string jumpGateId, out int value, true);
                    retVal = Compare(JumpGates.Get(jumpGateId).GetPartsNum(), value);
                    break;
                }
            case eCondition.playerCargo:
                {
                    // Here id is 'wareInt|count', compared against the player's count of that
                    // ware.
                    GetData(out eWare ware, out int count, true);
                    retVal = Compare(PlayerCargoHelper.GetWareCount(ware), count);
                    break;
                }

            case eCondition.fleetArrived:
                {
                    Fleet f = FleetManager.GetFleetFromAllSystems(id);
                    retVal = f != null && f.DoesReachedDestination();
                    break;
                }
            case eCondition.playerShipCount:
                {
                    // An empty id means no count was set, so the condition stays false instead of
                    // comparing against 0.
                    if (string.IsNullOrEmpty(id))
                        retVal = false;
                    else
                        retVal = Compare(Player.GetPlanesCount(), ParseInt(id));
                    break;
                }
            case eCondition.timeDelay:
                {
                    // LogicManager starts a timer of id seconds on the first call and reports true
                    // once it has run out.
                    retVal = LogicManager.ConditionTimeDelay(this, ParseInt(id));
                    break;
                }
        }
        return retVal;
    }

    /// <summary>
    /// True only when comparer's direction matches the sign of x.CompareTo(y); equal values give
    /// false for both Less and Greater. Through the non-generic IComparable, y must have the same
    /// runtime type as x.
    /// </summary>
    bool Compare(IComparable x, IComparable y)
    {
        int result = x.CompareTo(y);
        if (comparer == Comparer.Greater && result > 0)
            return true;
        if (comparer == Comparer.Less && result < 0)
            return true;

        return false;
    }
    /// <summary>
    /// Returns null when comparer is NotSet.
    /// </summary>
    public string GetComparerChar()
    {
        if (comparer == Comparer.Greater)
            return ">";
        else if (comparer == Comparer.Less)
            return "<";

        return null;
    }

    public string GetComparerName()
    {
        if (comparer == Comparer.Greater)
            return Trl.Get("tComparatorGreater");
        else if (comparer == Comparer.Less)
            return Trl.Get("tComparatorLess");

        return null;
    }

    /// <summary>
    /// Splits id on '|'. A value-type target is parsed with ParseInt, and a reference target gets
    /// the raw text. An empty id gives defaults for both, and a single part gives a default second.
    /// With raiseError, missing parts are only logged and parsing goes on. Example: '7|120' read as
    /// &lt;string,int&gt; gives "7" and 120.
    /// </summary>
    public void GetData<T, U>(out T first, out U second, bool raiseError = false)
    {
        if (string.IsNullOrEmpty(id))
        {
            first = default(T);
            second = default(U);
            return;
        }
       
        string[] arr = id.Split(SEPARATOR);
        if (raiseError)
        {
            if (string.IsNullOrEmpty(arr[0]))
                Debug.LogError("First parameter not set on condition " + condition + " " + id);
            if (arr.Length < 2 || string.IsNullOrEmpty(arr[1]))
                Debug.LogError("Second parameter not set on condition " + condition + " " + id);
        }

        // A value-type T must be int or an int-backed enum, because the boxed int is unboxed
        // straight to T.
        if (typeof(T).IsValueType)
            first = (T)(object)ParseInt(arr[0]);
        else
            first = (T)(object)arr[0];

        if (arr.Length == 1)
        {
            second = default(U);
            return;
        }   
        if (typeof(U).IsValueType)
            second = (U)(object)ParseInt(arr[1]);
        else
            second = (U)(object)arr[1];
    }

    /// <summary>
    /// Inverse of GetData: enums are written as their integer, other values through ToString,
    /// joined by '|'. Enum types must be int-backed for the cast through object to succeed.
    /// </summary>
    public void SetData<T, U>(T first, U second)
    {
        if (typeof(T).IsEnum)
            id = ((int)(object)first).ToString() + SEPARATOR;
        else
            id = first.ToString() + SEPARATOR;
        
        if (typeof(U).IsEnum)
            id += ((int)(object)second).ToString();
        else
            id += second.ToString();
    }

    /// <summary>
    /// Refreshes FleetManager.fleetsAround first, so the scan reflects the player's current
    /// surroundings. It then matches each fleet's ID against id.
    /// </summary>
    bool PlayerAtFleet()
    {
        FleetManager.CalculateFleetsAroundPlayer();
        foreach (Fleet f in FleetManager.fleetsAround)
        {
            if (f.GetID() == id)
            {
                return true;
            }
        }

        return false;
    }

    
    /// <summary>
    /// Writes id alone, or 'id;n' where n is the comparer's integer when one is set; Load accepts
    /// both forms.
    /// </summary>
    public string Save()
    {
        string ret = id;
        if (comparer != Comparer.NotSet)
            ret += ";" + ((int)comparer).ToString();

        return ret;
    }

    /// <summary>
    /// Empty input changes nothing, and a single part sets only id while comparer keeps its value.
    /// Example: '2|40;2' sets id to '2|40' and comparer to Greater.
    /// </summary>
    public void Load(string save)
    {
        if (string.IsNullOrEmpty(save))
            return;

        string[] arr = save.Split(';');
        if (arr.Length == 1)
        {
            id = save;
            return;
        }

        id = arr[0];
        comparer = (Comparer)ParseInt(arr[1]);
    }
    /// <summary>
    /// Returns "" when valid, otherwise one translated error. Only kinds that reference a fleet or
    /// jump gate are checked, and for two-part ids only an empty first part fails here.
    /// </summary>
    public virtual string ValidateData()
    {
        if (condition == eCondition.fleet_destroyed
            || condition == eCondition.fleetAlive
            || condition == eCondition.player_at_fleet
            || condition == eCondition.docked_in_fleet
            || condition == eCondition.docked_in_other_fleet
            || condition == eCondition.fleetArrived)
        {
            if (string.IsNullOrEmpty(id))
            {
                return Trl.Get("tEditorError_NotAssignedFleet");
            }
        }
        else if (condition == eCondition.fleetHasShip)
        {
            GetData(out string strID, out eShip ship, true);
            if (string.IsNullOrEmpty(strID))
                return Trl.Get("tEditorError_NotAssignedFleet");
        }
        else if (condition == eCondition.jumpgateCompleted)
        {
            if(string.IsNullOrEmpty(id))
            {
                return Trl.Get("tEditorError_NotAssignedJumpgate");
            }
        }
        else if (condition == eCondition.jumpgateProgress)
        {
            GetData(out string jumpGateId, out int value, true);
            if (string.IsNullOrEmpty(jumpGateId))
            {
                return Trl.Get("tEditorError_NotAssignedJumpgate");
            }
        }
        else if (condition == eCondition.jumpgateConstructionParts)
        {
            GetData(out string jumpGateId, out int value, true);
            if (string.IsNullOrEmpty(jumpGateId))
            {
                return Trl.Get("tEditorError_NotAssignedJumpgate");
            }
        }

        return "";
    }

}
