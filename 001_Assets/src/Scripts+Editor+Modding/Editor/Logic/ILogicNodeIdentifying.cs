/*
 * A single read-write string property, Identifying, for identifying logic nodes.
 */
namespace LevelEditor
{
	public interface ILogicNodeIdentifying
	{
		string Identifying { get; set; }
	}
}
