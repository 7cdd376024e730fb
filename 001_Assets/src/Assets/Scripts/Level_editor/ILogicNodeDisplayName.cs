/*
 * Supplies a display name as an array of strings.
 */
namespace LevelEditor
{
	public interface ILogicNodeDisplayName
	{
		string[] DisplayName { get; }
	}
}
