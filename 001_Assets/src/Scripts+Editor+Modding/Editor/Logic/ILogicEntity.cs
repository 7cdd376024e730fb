/*
 * Links an entity to its LogicEditorNode, with a removal callback and string-returning validation.
 */
namespace LevelEditor
{
	public interface ILogicEntity
	{
		LogicEditorNode Node { get; }
		void NodeRemoved();
		string ValidateData();
	}
}
