/*
 * Lets a type expose the list of nations it refers to.
 */
namespace LevelEditor
{
	public interface ILogicNationRef
	{
		eNation[] NationRef { get; }
	}
}
