/*
 * Base class for the logic-graph actions. It holds a non-serialized back-reference to the action's
 * editor node, can copy itself shallowly or through binary serialization, and builds concrete
 * actions by type through a factory. Subclasses implement LogicAction_Execute and may override
 * ValidateData, where an empty string means valid, and NodeRemoved, which is empty by default. The
 * factory maps each supported Type to a new instance through an explicit if chain, so a new action
 * class must be added there, or Create logs an error and returns null.
 */
using System;
using UnityEngine;
using LevelEditor;

[Serializable]
public abstract class LogicAction : ILogicAction, ILogicEntity
{
    #region Node-Ref
    /// <summary>
    /// NonSerialized, so the binary round trip in DeepCopy drops the node; every copy method and
    /// Create assign it again afterwards.
    /// </summary>
    [NonSerialized]
    LogicEditorNode _node = null;
    public LogicEditorNode Node => _node;
    #endregion

    #region Instantianting
    /// <summary>
    /// MemberwiseClone copies field values, so reference fields such as strings and arrays stay
    /// shared with the source; only the node is replaced.
    /// </summary>
    public LogicAction ShallowCopy(LogicEditorNode node)
    {
        LogicAction d = (LogicAction)MemberwiseClone();
        d._node = node;
        return d;
    }

    /// <summary>
    /// Writes this action into memory with BinaryFormatter and reads it back as an independent
    /// object graph. Every field type must be serializable for this to work, as the [Serializable]
    /// attributes on the subclasses provide.
    /// </summary>
    public LogicAction DeepCopy(LogicEditorNode node)
    {
        using (var stream = new System.IO.MemoryStream())
        {
            var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            bf.Serialize(stream, this);
            // Rewinds the stream so Deserialize starts reading at the beginning of what Serialize
            // just wrote.
            stream.Position = 0;
            LogicAction d = (LogicAction)bf.Deserialize(stream);
            d._node = node;
            return d;
        }
    }
    #endregion

    #region Instantiation Factory

    /// <summary>
    /// Typed shortcut: Create&lt;A_AddGold&gt;() returns the new action already cast; for a type
    /// the factory doesn't know it yields null, which the cast passes through.
    /// </summary>
    public static T Create<T>(LogicEditorNode node = null) where T : LogicAction
        => (T)Create(typeof(T), node);

    /// <summary>
    /// Builds the instance and attaches node only when construction succeeded, so an unknown type
    /// returns null with nothing assigned.
    /// </summary>
    public static LogicAction Create(Type type, LogicEditorNode node = null)
    {
        LogicAction desc = __Create(type);
        if (desc != null) desc._node = node; // null for the MonoBehaviour world actions (LOGIC/Universe only): their nodes are dropped
        return desc;
    }

    /// <summary>
    /// Compares t with each known action type in turn and returns a fresh instance from its
    /// parameterless constructor. Matching is by exact type, so a subclass of a listed type doesn't
    /// match its base's entry.
    /// </summary>
    private static LogicAction __Create(Type t)
    {
        if (t == typeof(A_AddGold))
            return new A_AddGold();

        if (t == typeof(A_AddPlayerShip))
            return new A_AddPlayerShip();

        if (t == typeof(A_Add_Score))
            return new A_Add_Score();

        if (t == typeof(A_BlockDocking))
            return new A_BlockDocking();

        if (t == typeof(A_BlockDockingRemove))
            return new A_BlockDockingRemove();

        if (t == typeof(A_CreateFleet))
            return new A_CreateFleet();

        if (t == typeof(A_Create_Space_Station))
            return new A_Create_Space_Station();

        if (t == typeof(A_Dialoque))
            return new A_Dialoque();

        if (t == typeof(A_Dialoque_Question))
            return new A_Dialoque_Question();

        if (t == typeof(A_FinishCampaign))
            return new A_FinishCampaign();

        if (t == typeof(A_Node_Activate))
            return new A_Node_Activate();

        if (t == typeof(A_QuestLog_Add))
            return new A_QuestLog_Add();

        if (t == typeof(A_QuestLog_ClearAll))
            return new A_QuestLog_ClearAll();

        if (t == typeof(A_QuestLog_Remove))
            return new A_QuestLog_Remove();

        if (t == typeof(A_ReloadAllForFree))
            return new A_ReloadAllForFree();

        if (t == typeof(A_SendFleet))
            return new A_SendFleet();

        if (t == typeof(A_SetPlayerPosition))
            return new A_SetPlayerPosition();

        if (t == typeof(A_Set_Nation_Name))
            return new A_Set_Nation_Name();

        if (t == typeof(A_Set_Relation))
            return new A_Set_Relation();

        if (t == typeof(A_Shop_AddShip))
            return new A_Shop_AddShip();

        if (t == typeof(A_Shop_AddWare))
            return new A_Shop_AddWare();

        if (t == typeof(A_Shop_ShipPrice))
            return new A_Shop_ShipPrice();

        if (t == typeof(ShopAddGroupWare))
            return new ShopAddGroupWare();

        if (t == typeof(ShopAddGroupShip))
            return new ShopAddGroupShip();

        if (t == typeof(A_Create_Ground_Station))
            return new A_Create_Ground_Station();

        if (t == typeof(PlayerAddGroupShip))
            return new PlayerAddGroupShip();

        if (t == typeof(PlayerAddGroupShipFleet))
            return new PlayerAddGroupShipFleet();

        if (t == typeof(LogicActionSetFriend))
            return new LogicActionSetFriend();

        if (t == typeof(LogicActionSetEnemy))
            return new LogicActionSetEnemy();

        if (t == typeof(A_AddReputation))
            return new A_AddReputation();

        if (t == typeof(A_SetFleetNation))
            return new A_SetFleetNation();

        if (t == typeof(A_FleetAddShip))
            return new A_FleetAddShip();

        if (t == typeof(A_DestroyFleet))
            return new A_DestroyFleet();

        if (t == typeof(A_CreateJumpgate))
            return new A_CreateJumpgate();

        if (t == typeof(A_JumpgateSetProgress))
            return new A_JumpgateSetProgress();

        if (t == typeof(A_JumpgateSetParts))
            return new A_JumpgateSetParts();

        if (t == typeof(A_RemovePlayerCargo))
            return new A_RemovePlayerCargo();

        if (t == typeof(A_EnableStationJobs))
            return new A_EnableStationJobs();

        if (t == typeof(A_DisableStationJobs))
            return new A_DisableStationJobs();

        if (t == typeof(A_SetupJobs))
            return new A_SetupJobs();

        if (t == typeof(A_EnableAutoExpanse))
            return new A_EnableAutoExpanse();

        if (t == typeof(A_DisableAutoExpanse))
            return new A_DisableAutoExpanse();

        if (t == typeof(A_ChangeFleetColor))
            return new A_ChangeFleetColor();

        if (t == typeof(A_RestoreFleetColor))
            return new A_RestoreFleetColor();

        if (t == typeof(A_EnableTutorial))
            return new A_EnableTutorial();

        if (t == typeof(A_SelectFleet))
            return new A_SelectFleet();

        if (t == typeof(A_UnselectFleet))
            return new A_UnselectFleet();

        if (t == typeof(LogicActionCreateFleetAtFleet))
            return new LogicActionCreateFleetAtFleet();

        if (t == typeof(LogicActionAddPlayerShipNow))
            return new LogicActionAddPlayerShipNow();

        if (t == typeof(LogicActionAddPlayerShipFleet))
            return new LogicActionAddPlayerShipFleet();

        if (t == typeof(A_BlockExpanseStar))
            return new A_BlockExpanseStar();

        if (t == typeof(A_FleetPurchasable))
            return new A_FleetPurchasable();

        if (t == typeof(A_ExplodeFleet))
            return new A_ExplodeFleet();

        if (t == typeof(A_ShowWormholes))
            return new A_ShowWormholes();

        if (t == typeof(A_HideWormholes))
            return new A_HideWormholes();

        if (t == typeof(A_RefuelAll))
            return new A_RefuelAll();

        if (t == typeof(A_RepairAll))
            return new A_RepairAll();

        if (t == typeof(A_SetupAllFull))
            return new A_SetupAllFull();

        if (t == typeof(A_Shop_AddPremiumShips))
            return new A_Shop_AddPremiumShips();

        if (t == typeof(A_Shop_AddStandardShips))
            return new A_Shop_AddStandardShips();

        if (t == typeof(A_BeginChapter))
            return new A_BeginChapter();

        if (t == typeof(A_EndChapter))
            return new A_EndChapter();

        if (t == typeof(A_SingleConditionPath))
            return new A_SingleConditionPath();

        if (t == typeof(A_ProtectFleet))
            return new A_ProtectFleet();

        if (t == typeof(A_EnableMapTutorial))
            return new A_EnableMapTutorial();

        if (t == typeof(A_BeginWar))
            return new A_BeginWar();

        if (t == typeof(A_EndWar))
            return new A_EndWar();

        if (t == typeof(A_UpgradeAllSpeed))
            return new A_UpgradeAllSpeed();

        if (t == typeof(A_UpgradeAllHull))
            return new A_UpgradeAllHull();

        if (t == typeof(A_UpgradeAllWeapons))
            return new A_UpgradeAllWeapons();

        // Unknown types, null included, end here: the error is logged and the caller receives
        // null.
        Debug.LogError("Invalid LogicAction type " + t);
        return null;
    }
    #endregion

    /// <summary>
    /// Performs the action's game effect; each concrete subclass must supply it.
    /// </summary>
    public abstract void LogicAction_Execute();

    /// <summary>
    /// Returns an error text for the editor, or an empty string when the data is acceptable; the
    /// base accepts everything.
    /// </summary>
    public virtual string ValidateData()
    {
        return string.Empty;
    }
    /// <summary>
    /// No-op by default; A_UnselectFleet overrides it to recount the map selection.
    /// </summary>
    public virtual void NodeRemoved()
    {
    }
}
