/*
 * Exposes an array of Type values, GroupTypes, for picking node groups.
 */
using System;

namespace LevelEditor
{
	public interface ILogicNodeGroupPicker
	{
		Type[] GroupTypes { get; }
	}
}
