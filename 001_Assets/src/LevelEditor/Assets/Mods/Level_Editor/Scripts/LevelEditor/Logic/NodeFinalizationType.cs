/// <summary>
/// Flag set of action and condition parts; All combines both bits.
/// </summary>
[System.Flags]
public enum NodeFinalizationType
{
	None = 0,
	Action = 1,
	Condition = 2,
	All = Action | Condition
}
