/*
 * Holds a settable integer system ID and a string location ID.
 */
namespace LevelEditor
{
	public interface ILogicLocalizable
	{
		int SystemID { get; set; }
		string LocationID { get; set; }
	}
}
