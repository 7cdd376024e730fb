/*
 * Adds a settable name, a PID, ID get/set and a removal callback.
 */
namespace LevelEditor
{
	public interface ILogicIdentifiable : ILogicNodeIdentifying
	{
		string Name { get; set; }
		string PID { get; }
		string GetID();
		void SetID(string id);
		void Removed();
	}
}
