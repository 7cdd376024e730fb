/*
 * Relation actions that force enemy to true or false after the base Load runs.
 */
using System;
namespace LevelEditor
{
	[Serializable]
	public class LogicActionSetEnemy : A_Set_Relation
	{
		public override void Load(string save)
		{
			base.Load(save);
			enemy = true;
		}
	}

	[Serializable]
	public class LogicActionSetFriend : A_Set_Relation
	{
		public override void Load(string save)
		{
			base.Load(save);
			enemy = false;
		}
	}
}
