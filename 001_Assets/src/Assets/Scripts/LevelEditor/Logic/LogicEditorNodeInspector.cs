/*
 * Opens the inspector panel that fits the selected logic editor node. Show stores the node, and
 * Repaint hides other inspectors and branches on node type. Action nodes choose a panel by the
 * interfaces their action implements, and condition nodes by their condition enum. Cases with no
 * match fall back to LE_LI_Empty.
 */
using UnityEngine;


namespace LevelEditor
{
    public class LogicEditorNodeInspector : LevelEditorInspector
	{
		private LogicEditorNode node;

        public override void Show(object _entity)
        {
			// Throws InvalidCastException if the entity is not a LogicEditorNode.
			node = (LogicEditorNode)_entity;
			Repaint();
		}

		public void Repaint()
		{
			// Other inspectors are hidden first, so only the panel chosen below stays open.
			HideOther(this);

			// Any type other than Action is treated as a condition, and DrawCondition casts to
			// ConditionNode.
			if (node.node.type == Node.Type.Action)
			{
				DrawAction();
			}
			else
			{
				DrawCondition();
			}
		}

		private void DrawAction()
		{
			LogicAction action = ((ActionNode)node.node).action;

			// Checked in order, so an action implementing both picker interfaces gets the node
			// picker.
			if (action is ILogicNodePicker logic)
			{
				Find<LE_LI_Pick>().Show(node, logic);
			}
			else if (action is ILogicNumberPicker numberLogic)
			{
				Find<LE_LI_InputNumber>().Show(node, numberLogic);
			}
			else
			{
				// Otherwise looks up an inspector for the action's runtime type; that inspector
				// receives the action, not the node.
				LogicEditorInspector inspector = LogicEditorInspector.Find(action.GetType());
				if (inspector != null)
				{
					inspector.Show(action);
					return;
				}
				
				Find<LE_LI_Empty>().Show(node);
				return;
			}
		}

		private void DrawCondition()
		{
			ConditionNode conditionNode = (ConditionNode)node.node;
			switch (conditionNode.condition.condition)
			{
				case LogicCondition.eCondition.docked_in_fleet:
				case LogicCondition.eCondition.docked_in_other_fleet:
					// Offers dockable default space units, keeping only entries whose IsDockable
					// is true.
					Find<LE_LI_Pick>().Show(node, typeof(ILogicDockable), LE_LI_FilteredLogicList.DefaultSpaceUnits, 
						id => (id as ILogicDockable).IsDockable);
					break;
				
				case LogicCondition.eCondition.player_at_fleet:
					Find<LE_LI_Pick>().Show(node, typeof(SpaceLogicUnit), LE_LI_FilteredLogicList.SpaceWithJumpgates);
					break;
				
				case LogicCondition.eCondition.fleet_destroyed:
				case LogicCondition.eCondition.fleetAlive:
				case LogicCondition.eCondition.fleetArrived:
					Find<LE_LI_Pick>().Show(node, typeof(A_CreateFleet));
					break;
				
				case LogicCondition.eCondition.timeOver:
				case LogicCondition.eCondition.scoreOver:
				case LogicCondition.eCondition.timeDelay:
					// The prompt key comes from the condition name with its first letter
					// capitalised; if ToStringFast yields the member name, timeOver gives
					// "tEnterTimeOver".
					Find<LE_LI_InputNumber>().Show(node, "", "tEnter" + conditionNode.condition.condition.ToStringFast().UppercaseFirst(), false);
					break;
				
				case LogicCondition.eCondition.reputation:
					// The comparator panels from here down receive the condition object itself
					// rather than the node.
					Find<LE_LI_ReputationComparator>().Show(conditionNode.condition);
					break;
				
				case LogicCondition.eCondition.gold:
					Find<LE_LI_NumberComparator>().Show(conditionNode.condition, "tEnterGoldAmount");
					break;
				
				case LogicCondition.eCondition.playerShipCount:
					Find<LE_LI_NumberComparator>().Show(conditionNode.condition, "tEnterShipCount");
					break;
				
				case LogicCondition.eCondition.fleetHasShip:
					Find<LE_LI_FleetHasShip>().Show(conditionNode.condition);
					break;
				
				case LogicCondition.eCondition.jumpgateCompleted:
					Find<LE_LI_Pick>().Show(node, typeof(A_CreateJumpgate));
					break;
				
				case LogicCondition.eCondition.jumpgateProgress:
					Find<LE_LI_JumpgateProgressComparator>().Show(conditionNode.condition);
					break;
				
				case LogicCondition.eCondition.jumpgateConstructionParts:
					Find<LE_LI_JumpgatePartsComparator>().Show(conditionNode.condition);
					break;
				
				case LogicCondition.eCondition.playerCargo:
					Find<LE_LI_CargoComparator>().Show(conditionNode.condition);
					break;
				
				default:
					Find<LE_LI_Empty>().Show(node);
					break;
			}
		}
    }
}
