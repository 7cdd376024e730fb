/*
 * Describes a picker by its picked type, list filter and title.
 */
using System;

namespace LevelEditor
{
	public interface ILogicNodePicker
	{
		Type PickType { get; }
		LE_LI_LogicList.FilterList FilterPickList { get; }
		string Title { get; }
	}
}
