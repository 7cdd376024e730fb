/*
 * Interfaces for logic objects that copy their state from another entity.
 */
namespace LevelEditor
{
	public interface ILogicClonable
	{
		void CloneFrom(ILogicEntity obj);
	}

	public interface ILogicClonable<T> : ILogicClonable
	{
	}
}
