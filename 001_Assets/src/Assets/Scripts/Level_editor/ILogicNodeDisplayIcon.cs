/*
 * Supplies large and small icons as enum values, the form IconAtlas.GetMesh takes.
 */
using System;

namespace LevelEditor
{
	public interface ILogicNodeDisplayIcon
	{
		Enum LargeIcon { get; }
		Enum SmallIcon { get; }
	}
}
