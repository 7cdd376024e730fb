/*
 * Sets a newly chosen LogicCondition to default comparer and data for its condition kind. Gold and
 * player ship count compare Greater against the id "0". Reputation and cargo compare Greater with
 * eNation.num or eWare.num and 0 as data. Jumpgate progress and parts get empty data and Greater.
 */
using UnityEngine;
namespace LevelEditor
{
	public static class DefaultConditionSettings
	{
		/// <summary>
		/// The condition is changed in place. Kinds listed before default, and any unlisted kind,
		/// keep whatever values they already hold.
		/// </summary>
		public static void Apply(LogicCondition condition)
		{
			switch (condition.condition)
			{
				case LogicCondition.eCondition.gold:
				case LogicCondition.eCondition.playerShipCount:
				{
					condition.comparer = LogicCondition.Comparer.Greater;
					condition.id = "0";
					break;
				}
				case LogicCondition.eCondition.reputation:
				{
					condition.comparer = LogicCondition.Comparer.Greater;
					condition.SetData(eNation.num, 0);
					break;
				}
				case LogicCondition.eCondition.fleetHasShip:
				{
					condition.SetData(string.Empty, eShip.num);
					break;
				}
				case LogicCondition.eCondition.jumpgateProgress:
				case LogicCondition.eCondition.jumpgateConstructionParts:
				{
					condition.SetData(string.Empty, 0);
					condition.comparer = LogicCondition.Comparer.Greater;
					break;
				}
				case LogicCondition.eCondition.playerCargo:
				{
					condition.comparer = LogicCondition.Comparer.Greater;
					condition.SetData(eWare.num, 0);
					break;
				}
				case LogicCondition.eCondition.jumpgateCompleted:
				case LogicCondition.eCondition.playerUndocked:
				case LogicCondition.eCondition.playerDocked:
				case LogicCondition.eCondition.fleetAlive:
				case LogicCondition.eCondition.fleetArrived:
				default:
				{
					break;
				}
			}
		}
	}
}
