/*
 * Fleet-creating action that sets createAtFleet after construction and after loading. Its display
 * name is the fleet name, plus the target item's name when one is found.
 */
using System;
using UnityEngine;

namespace LevelEditor
{
	[Serializable]
	public class LogicActionCreateFleetAtFleet : A_CreateFleet, ILogicNodeDisplayName
	{
		public LogicActionCreateFleetAtFleet()
		{
			createAtFleet = true;
		}

		public string[] DisplayName
		{
			get
			{
				ILogicIdentifiable identifiable = LogicEditorManager.GetItem(createAtLocation);
				if (identifiable == null)
				{
					return new string[] { fleetName };
				}
				return new string[] { fleetName, identifiable.Name };
			}
		}

		public override void Load(string save)
		{
			base.Load(save);
			createAtFleet = true;
		}
	}
}
