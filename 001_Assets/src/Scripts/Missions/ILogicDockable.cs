/*
 * Lets a logic object report whether it can be docked.
 */
namespace LevelEditor
{
	public interface ILogicDockable
	{
		bool IsDockable { get; }
	}
}
