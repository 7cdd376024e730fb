using System;
namespace LevelEditor
{
	/// <summary>
	/// Add group of ships/wares to shop
	/// </summary>
	[Serializable]
	public class PlayerAddGroupShip : AddGroupShop<LogicActionAddPlayerShipNow>
	{
	}
}
