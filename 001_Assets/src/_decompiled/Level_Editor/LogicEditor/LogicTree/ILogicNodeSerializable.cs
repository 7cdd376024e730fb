/*
 * Declares a string-returning Save and a Load that takes a string.
 */
namespace LevelEditor
{
	public interface ILogicNodeSerializable
	{
		string Save();
		void Load(string save);
	}
}
