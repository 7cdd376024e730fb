/*
 * Builds two static menus of the level editor's node kinds, one for actions and one for
 * conditions. Each menu is a tree of TreeViewItem folders whose leaves hold a label key and icons,
 * plus either a LogicAction type or a LogicCondition.eCondition value. Both arrays are wrapped in
 * TreeView instances once, when the class is first used. GetItem uses those trees to map an
 * existing Node back to its menu entry: action nodes by the runtime type of their action,
 * condition nodes by their condition's enum value.
 */
using System;
using System.Collections.Generic;
using UI;

namespace LevelEditor
{
    /// <summary>
    /// The class is static and holds only readonly fields, so the arrays and trees are shared by
    /// every caller. An item added or removed here changes what every user of Actions, Conditions,
    /// ActionTree and ConditonTree sees.
    /// </summary>
    public static class NodeTypeListitem
    {
        /// <summary>
        /// Action menu. Items built with a child array act as folders, and items built with a Type
        /// are leaves; that includes the three top-level leaves for dialogue, node state toggling
        /// and the single condition path. A leaf passes either one icon, or an EditorMain icon
        /// followed by a Status icon, before its type. For GetItem to resolve an action node, the
        /// exact runtime type of its action must appear here as a leaf, except A_Dialoque_Question,
        /// which is looked up under A_Dialoque.
        /// </summary>
        public static readonly UI.TreeViewItem[] Actions =
        {
      new UI.TreeViewItem("tFleet", LogicIcons.EditorMain.Fleet, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tCreateFleet", LogicIcons.Status.Plus, typeof(A_CreateFleet)),
        new UI.TreeViewItem("tCreateSpaceStation", LogicIcons.EditorMain.Station, LogicIcons.Status.Plus, typeof(A_Create_Space_Station)),
        new UI.TreeViewItem("tCreateGroundStation", LogicIcons.EditorMain.Mine, LogicIcons.Status.Plus, typeof(A_Create_Ground_Station)),
        new UI.TreeViewItem("tCreateFleetAtFleet", LogicIcons.EditorMain.FleetAtFleet, LogicIcons.Status.Plus, typeof(LogicActionCreateFleetAtFleet)),

        new UI.TreeViewItem("tSendFleet", LogicIcons.Status.ReachDestination, typeof(A_SendFleet)),

        new UI.TreeViewItem("tSetFleetNation", LogicIcons.Status.Finish, typeof(A_SetFleetNation)),
        new UI.TreeViewItem("tDestroyFleet", LogicIcons.Status.X, typeof(A_DestroyFleet)),
        new UI.TreeViewItem("tExplodeFleet", LogicIcons.Status.Explode, typeof(A_ExplodeFleet)),
        new UI.TreeViewItem("tFleetAddShip", LogicIcons.Status.PlusOne, typeof(A_FleetAddShip)),
        new UI.TreeViewItem("tSetFleetPurchasable", LogicIcons.EditorMain.Station, LogicIcons.Status.Shop, typeof(A_FleetPurchasable)),

        new UI.TreeViewItem("tChangeFleetColor", LogicIcons.Status.Paint, typeof(A_ChangeFleetColor)),
        new UI.TreeViewItem("tRestoreFleetColor", LogicIcons.Status.RemovePaint, typeof(A_RestoreFleetColor)),

        new UI.TreeViewItem("tSelectFleet", LogicIcons.EditorMain.Ping, LogicIcons.Status.Plus, typeof(A_SelectFleet)),
        new UI.TreeViewItem("tUnselectFleet", LogicIcons.EditorMain.Ping, LogicIcons.Status.X, typeof(A_UnselectFleet)),

        new UI.TreeViewItem("tProtectFleet", LogicIcons.Status.Protect, typeof(A_ProtectFleet))
      }),

      new UI.TreeViewItem("tJumpgate", LogicIcons.EditorMain.Jumpgate, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tCreateJumpgate", LogicIcons.Status.Plus, typeof(A_CreateJumpgate)),
        new UI.TreeViewItem("tChangeJumpgateProgress", LogicIcons.Status.Progress, typeof(A_JumpgateSetProgress)),
        new UI.TreeViewItem("tChangeJumpgateParts", LogicIcons.Status.Stack, typeof(A_JumpgateSetParts)),
        new UI.TreeViewItem("tShowWormholes", LogicIcons.EditorMain.Wormhole, LogicIcons.Status.Visible, typeof(A_ShowWormholes)),
        new UI.TreeViewItem("tHideWormholes", LogicIcons.EditorMain.Wormhole, LogicIcons.Status.NotVisible, typeof(A_HideWormholes)),
      }),

      new UI.TreeViewItem("tDockingBay", LogicIcons.EditorMain.Landway, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tBlockDocking", LogicIcons.Status.StopHand, typeof(A_BlockDocking)),
        new UI.TreeViewItem("tAllowDocking", LogicIcons.Status.ThumbUp, typeof(A_BlockDockingRemove)),
      }),

      new UI.TreeViewItem("tDialogue", LogicIcons.EditorMain.Dialog, typeof(A_Dialoque)),

      new UI.TreeViewItem("tQuestLog", LogicIcons.EditorMain.Questlog, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tLEQuestLogAdd", LogicIcons.Status.Plus, typeof(A_QuestLog_Add)),
        new UI.TreeViewItem("tLEQuestLogRemove", LogicIcons.Status.X, typeof(A_QuestLog_Remove)),
        new UI.TreeViewItem("tLEQuestLogClear", LogicIcons.Status.Erase, typeof(A_QuestLog_ClearAll))

      }),

      new UI.TreeViewItem("tShop",LogicIcons.EditorMain.ShopFolder, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tLEReloadAll", LogicIcons.EditorMain.Reload, typeof(A_ReloadAllForFree)),
        new UI.TreeViewItem("tLERepairAll", LogicIcons.EditorMain.Repair, typeof(A_RepairAll)),

        new UI.TreeViewItem("tLERefuelAll", LogicIcons.EditorMain.Refuel, typeof(A_RefuelAll)),
        new UI.TreeViewItem("tLEUpgradeAllSpeed", LogicIcons.EditorMain.UpgradeAllSpeed, typeof(A_UpgradeAllSpeed)),
        new UI.TreeViewItem("tLEUpgradeAllHull", LogicIcons.EditorMain.UpgradeAllHull, typeof(A_UpgradeAllHull)),
        new UI.TreeViewItem("tLEUpgradeAllWeapons", LogicIcons.EditorMain.UpgradeWeapons, typeof(A_UpgradeAllWeapons)),
        new UI.TreeViewItem("tLESetupAllShipsFull", LogicIcons.EditorMain.RefillAll, typeof(A_SetupAllFull)),

        new UI.TreeViewItem("tLEShopAddWare", LogicIcons.EditorMain.ShopWare, LogicIcons.Status.Plus, typeof(ShopAddGroupWare)),
        new UI.TreeViewItem("tLEShopAddShip", LogicIcons.EditorMain.ShipShop, LogicIcons.Status.Plus, typeof(ShopAddGroupShip)),
        new UI.TreeViewItem("tLEShopShipDiscount", LogicIcons.EditorMain.Discount, typeof(A_Shop_ShipPrice)),

        new UI.TreeViewItem("tLEShopAddPremiums", LogicIcons.EditorMain.PremiumShips, LogicIcons.Status.Plus, typeof(A_Shop_AddPremiumShips)),
        new UI.TreeViewItem("tLEShopAddStandards", LogicIcons.EditorMain.StandardShips, LogicIcons.Status.Plus, typeof(A_Shop_AddStandardShips))

      }),

      new UI.TreeViewItem("tPlayer", LogicIcons.EditorMain.Player, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tAddPlayerShip", LogicIcons.EditorMain.PlayerFleet, LogicIcons.Status.Plus, typeof(PlayerAddGroupShip)),
        new UI.TreeViewItem("tAddPlayerShipFleet", LogicIcons.EditorMain.AddShipToFleet, LogicIcons.Status.Plus, typeof(PlayerAddGroupShipFleet)),
        new UI.TreeViewItem("tSetPlayerPosition", LogicIcons.Status.Location, typeof(A_SetPlayerPosition)),
        new UI.TreeViewItem("tAddPlayerGold", LogicIcons.EditorMain.Credits, LogicIcons.Status.Plus, typeof(A_AddGold)),
        new UI.TreeViewItem("tAddPlayerReputation", LogicIcons.EditorMain.PlayerReputation, typeof(A_AddReputation)),

        new UI.TreeViewItem("tRemovePlayerCargo", LogicIcons.EditorMain.Cargo, LogicIcons.Status.X, typeof(A_RemovePlayerCargo))
      }),

      new UI.TreeViewItem("tFaction", LogicIcons.EditorMain.FactionFolder, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tSetRelationFriend", LogicIcons.EditorMain.Nations, LogicIcons.Status.Friend, typeof(LogicActionSetFriend)),
        new UI.TreeViewItem("tSetRelationEnemy", LogicIcons.EditorMain.Nations, LogicIcons.Status.Enemy, typeof(LogicActionSetEnemy)),

        new UI.TreeViewItem("tBeginWar", LogicIcons.EditorMain.Enemy, typeof(A_BeginWar)),
        new UI.TreeViewItem("tEndWar", LogicIcons.EditorMain.Friend, typeof(A_EndWar))
      }),

      new UI.TreeViewItem("tSideJobs", LogicIcons.EditorMain.SideJobsFolder, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tDisableSideJobs", LogicIcons.EditorMain.Jobs, LogicIcons.Status.StopHand, typeof(A_DisableStationJobs)),
        new UI.TreeViewItem("tEnableSideJobs", LogicIcons.EditorMain.Jobs, LogicIcons.Status.ThumbUp, typeof(A_EnableStationJobs)),
        new UI.TreeViewItem("tSetupSideJobs", LogicIcons.EditorMain.Corporation, typeof(A_SetupJobs)),
      }),

      new UI.TreeViewItem("tExpanseModule", LogicIcons.EditorMain.Expanse, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tEnableAutoExpanse", LogicIcons.Status.Tick, typeof(A_EnableAutoExpanse)),
        new UI.TreeViewItem("tDisableAutoExpanse", LogicIcons.Status.X, typeof(A_DisableAutoExpanse)),
        new UI.TreeViewItem("tBlockExpanseStar", LogicIcons.EditorMain.Constellation, LogicIcons.Status.StopHand, typeof(A_BlockExpanseStar)),

      }),

      new UI.TreeViewItem("tGeneralActions", LogicIcons.EditorMain.GeneralFolder, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tEnableTutorial", LogicIcons.Status.Plus, typeof(A_EnableTutorial)),
        new UI.TreeViewItem("tEnableMapTutorial", LogicIcons.Status.Plus, typeof(A_EnableMapTutorial)),
        new UI.TreeViewItem("tAddScore", LogicIcons.EditorMain.Score, LogicIcons.Status.Plus, typeof(A_Add_Score)),

        new UI.TreeViewItem("tBeginChapter", LogicIcons.EditorMain.Chapter, LogicIcons.Status.Play, typeof(A_BeginChapter)),
        new UI.TreeViewItem("tEndChapter", LogicIcons.EditorMain.Chapter, LogicIcons.Status.End, typeof(A_EndChapter)),

        new UI.TreeViewItem("tFinishCampaign", LogicIcons.EditorMain.Finish, typeof(A_FinishCampaign))

      }),

      new UI.TreeViewItem("tToggleNodeState", LogicIcons.EditorMain.Node, typeof(A_Node_Activate)),
      new UI.TreeViewItem("tSingleConditionPath", LogicIcons.EditorMain.ConnectNode, typeof(A_SingleConditionPath)),
    };

        /// <summary>
        /// Condition menu, with the same folder-and-leaf shape as Actions, but each leaf holds an
        /// eCondition value instead of a Type, and ConditonTree is searched by that value. A
        /// condition node whose enum value has no leaf here has no entry for GetItem to match.
        /// </summary>
        public static readonly UI.TreeViewItem[] Conditions =
        {
      new UI.TreeViewItem("tFleet", LogicIcons.EditorMain.Fleet, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tPlayerAtFleet", LogicIcons.EditorMain.Player, LogicIcons.Status.Location, LogicCondition.eCondition.player_at_fleet),
        new UI.TreeViewItem("tDockedAtFleet", LogicIcons.EditorMain.Hangar, LogicIcons.Status.Equal, LogicCondition.eCondition.docked_in_fleet),
        new UI.TreeViewItem("tDockedInOther", LogicIcons.EditorMain.Hangar, LogicIcons.Status.NotEqual, LogicCondition.eCondition.docked_in_other_fleet),
        new UI.TreeViewItem("tFleetDestroyed", LogicIcons.Status.X, LogicCondition.eCondition.fleet_destroyed),
        new UI.TreeViewItem("tFleetAlive", LogicIcons.Status.Tick, LogicCondition.eCondition.fleetAlive),
        new UI.TreeViewItem("tFleetHasShip", LogicIcons.Status.Question, LogicCondition.eCondition.fleetHasShip),
        new UI.TreeViewItem("tFleetReachedDest", LogicIcons.Status.ReachDestination, LogicCondition.eCondition.fleetArrived)
      }),

      new UI.TreeViewItem("tJumpgate", LogicIcons.EditorMain.Jumpgate, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tIsJumpgateCompleted", LogicIcons.Status.Tick, LogicCondition.eCondition.jumpgateCompleted),
        new UI.TreeViewItem("tJumpgateProgress", LogicIcons.Status.Progress, LogicCondition.eCondition.jumpgateProgress),
        new UI.TreeViewItem("tJumpgatePartsAmount", LogicIcons.Status.Stack, LogicCondition.eCondition.jumpgateConstructionParts),
      }),

      new UI.TreeViewItem("tNumbers", LogicIcons.EditorMain.NumbersFolder, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tLETimeOver", LogicIcons.EditorMain.TimeOver_2, LogicIcons.Status.Equal, LogicCondition.eCondition.timeOver),
        new UI.TreeViewItem("tLEScoreOver", LogicIcons.EditorMain.Score, LogicIcons.Status.Equal, LogicCondition.eCondition.scoreOver),
        new UI.TreeViewItem("tPlayerReputation", LogicIcons.EditorMain.Nations, LogicIcons.Status.Question, LogicCondition.eCondition.reputation),
        new UI.TreeViewItem("tPlayerGold", LogicIcons.EditorMain.Credits, LogicIcons.Status.Question, LogicCondition.eCondition.gold),
        new UI.TreeViewItem("tPlayerCargo", LogicIcons.EditorMain.Cargo, LogicIcons.Status.Question, LogicCondition.eCondition.playerCargo),
      }),

      new UI.TreeViewItem("tOther", LogicIcons.EditorMain.OtherFolder, new UI.TreeViewItem[]
      {
        new UI.TreeViewItem("tPlayerIsUndocked", LogicIcons.EditorMain.Hangar, LogicIcons.Status.X, LogicCondition.eCondition.playerUndocked),
        new UI.TreeViewItem("tPlayerIsDocked", LogicIcons.EditorMain.Hangar, LogicIcons.Status.Tick, LogicCondition.eCondition.playerDocked),
        new UI.TreeViewItem("tPlayerShipCount", LogicIcons.EditorMain.PlayerFleet, LogicIcons.Status.Stack, LogicCondition.eCondition.playerShipCount),

        new UI.TreeViewItem("tLENeedReload", LogicIcons.EditorMain.Reload, LogicIcons.Status.Question, LogicCondition.eCondition.need_reload),
        new UI.TreeViewItem("tLENeedRepair", LogicIcons.EditorMain.Repair, LogicIcons.Status.Question, LogicCondition.eCondition.needRepair),
        new UI.TreeViewItem("tLENeedRefuel", LogicIcons.EditorMain.Refuel, LogicIcons.Status.Question, LogicCondition.eCondition.needRefuel),

        new UI.TreeViewItem("tLETimeDelay", LogicIcons.EditorMain.Time, LogicIcons.Status.Progress, LogicCondition.eCondition.timeDelay),
      }),
    };

        /// <summary>
        /// Returns the entry from Actions or Conditions that matches an already placed node, as
        /// found by the Find method of the matching tree. Only Node.Type.Action is tested, so every
        /// other node type takes the condition branch.
        /// </summary>
        public static UI.TreeViewItem GetItem(Node _node)
        {
            // A node reaches this branch only when its type field is Action, and the cast below
            // relies on such a node being an ActionNode.
            if ((_node.type == Node.Type.Action))
            {
                LogicAction action = ((ActionNode)_node).action;
                // GetType gives the runtime type, so a subclass of a listed action is looked up
                // under its own type, not under its base class.
                Type actionType = action.GetType();
                // This uses "is" rather than an exact type comparison, so A_Dialoque_Question and
                // any class derived from it are redirected. The Actions list has no separate leaf
                // for question actions.
                if (action is A_Dialoque_Question)
                {
                    // Question nodes therefore resolve to the tDialogue leaf and show the same
                    // entry as plain dialogue nodes.
                    actionType = typeof(A_Dialoque);
                }
                // Searches the tree built from Actions for the leaf carrying actionType.
                return ActionTree.Find(actionType);
            }
            else
            {
                // Any node that is not an action is cast to ConditionNode, and the cast throws
                // InvalidCastException if the node is some other class. The lookup key is the
                // eCondition value held by the node's condition, matched against the values stored
                // in Conditions.
                return ConditonTree.Find(((ConditionNode)_node).condition.condition);
            }
        }

        /// <summary>
        /// Static field initializers run in textual order, so Actions and Conditions are already
        /// filled when these trees are built. Moving these declarations above the arrays would pass
        /// null to the TreeView constructor. Each tree is built once and then shared.
        /// </summary>
        public static readonly UI.TreeView ActionTree = new UI.TreeView(Actions);
        /// <summary>
        /// Tree over Conditions that GetItem searches by eCondition value for every non-action
        /// node.
        /// </summary>
        public static readonly UI.TreeView ConditonTree = new UI.TreeView(Conditions);
    }
}
