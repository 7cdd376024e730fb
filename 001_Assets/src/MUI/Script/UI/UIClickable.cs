/*
 * Empty marker interface in the UI namespace; it declares no members.
 */
namespace UI
{
	public interface UIClickable
	{
	}
}
