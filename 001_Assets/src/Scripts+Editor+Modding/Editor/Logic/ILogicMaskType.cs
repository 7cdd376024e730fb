using System;

namespace LevelEditor
{
	// An identifiable item that takes its ID from the counter of another type.
	public interface ILogicMaskType
	{
		/// <summary>
		/// A System.Type value, so it names a type rather than an instance.
		/// </summary>
		Type MaskType { get; }
	}
}
