/*
 * Player ship action whose Load only calls A_AddPlayerShip.
 */
using System;
namespace LevelEditor
{
	[Serializable]
	public class LogicActionAddPlayerShipNow : A_AddPlayerShip
	{
		public override void Load(string save)
		{
			base.Load(save);
		}
	}
}
