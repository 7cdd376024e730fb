/*
 * Declares a read-only LifetimeType property for logic nodes that implement it.
 */
namespace LevelEditor
{
	public interface ILogicNodeLiveable
	{
		LifetimeType LifetimeType { get; }
	}
}
