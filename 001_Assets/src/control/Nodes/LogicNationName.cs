/*
 * Identifiable whose ID is the PID "Nation" followed by the eNation value as an integer.
 * Identifying reads and writes that same ID.
 */
using System;
namespace LevelEditor
{
	[Serializable]
	public class LogicNationName : LogicAction, ILogicIdentifiable, ILogicNodeIdentifying
	{
		public eNation nation;
		public string	nationName;

		public string Name
		{
			get => nationName;
			set => nationName = value;
		}

		public string PID
		{
			get { return "Nation"; }
		}

		public string Identifying
		{
			get => GetID();
			set => SetID(value);
		}

		public void SetID(string id)
		{
			// The number after the prefix is parsed back into the enum. "Nation3" sets nation to
			// the value 3.
			nation = (eNation) int.Parse(id.Substring(PID.Length));
		}

		public string GetID()
		{
			return PID + ((int) nation).ToString();
		}

		public void Removed()
		{
		}

		public override string ValidateData()
		{
			return "";
		}

		public override void LogicAction_Execute()
		{
		}
	}
}
