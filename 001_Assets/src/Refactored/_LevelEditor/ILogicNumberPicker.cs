/*
 * Describes a number picker: title, description and whether negatives are allowed.
 */
namespace LevelEditor
{
	public interface ILogicNumberPicker
	{
		string Title { get; }
		string Desc { get; }
		bool AllowNegativeValues { get; }
	}
}
