/*
 * Three interaction states for UI elements: normal, disabled and active.
 */
namespace UI
{
	public enum InteractionState
	{
		Normal,
		Disabled,
		Active
	}
}
