/*
 * Interface for logic entities that also have a parameterless execute action.
 */
namespace LevelEditor
{
	public interface ILogicAction : ILogicEntity
	{
		void LogicAction_Execute();
	}
}
